/*
 * Wraps the list of events an event search returns; the list is not initialized.
 */
using System.Collections.Generic;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class EventSearchResult
    {
        public List<Event> Content { get; set; }
    }
}
