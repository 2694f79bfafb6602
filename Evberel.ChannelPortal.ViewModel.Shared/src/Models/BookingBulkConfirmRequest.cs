/*
 * Booking ids to confirm together; the list starts empty, not null.
 */
using System.Collections.Generic;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class BookingBulkConfirmRequest
    {
        public List<string> BookingIds { get; set; } = new List<string>();
    }
}
