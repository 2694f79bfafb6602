/*
 * Optional booking filters: a status list that starts empty, a travel date range whose ends may be
 * null, and a reference.
 */
using System;
using System.Collections.Generic;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class BookingSearchFilters
    {
        public List<BookingStatus> Statuses { get; set; } = new List<BookingStatus>();
        public DateTimeOffset? TravelDateFrom { get; set; }
        public DateTimeOffset? TravelDateTo { get; set; }
        public string BookingReference { get; set; }
    }
}
