/*
 * One filter with an int key, a display name and its selectable options, which start as an empty
 * list.
 */
using System.Collections.Generic;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class ReservationFilter
    {
        public int Key { get; set; }
        public string DisplayName { get; set; }
        public List<ReservationFilterOption> Options { get; set; } = new List<ReservationFilterOption>();
    }
}
