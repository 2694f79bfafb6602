/*
 * Names the e-product and Core product whose events are searched; Filters starts as a new, empty
 * filter set.
 */
namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class EventSearchRequest
    {
        public int EProductId { get; set; }
        public int CoreProductId { get; set; }
        public EventSearchFilters Filters { get; set; } = new EventSearchFilters();
    }
}
