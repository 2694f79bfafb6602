/*
 * Filters for an event search: an optional date and a map from an int key to the int ids chosen
 * for it, which starts empty.
 */
using System;
using System.Collections.Generic;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class EventSearchFilters
    {
        public DateTime? Date { get; set; }

        public Dictionary<int, List<int>> AppliedReservationFilters { get; set; } = new Dictionary<int, List<int>>();
    }
}
