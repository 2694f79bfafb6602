using System.Collections.Generic;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class BookingBulkConfirmResult
    {
        /// <summary>
        /// Empty when every booking was confirmed.
        /// </summary>
        public List<BookingIdAndReferences> FailedBookings { get; set; } = new List<BookingIdAndReferences>();
    }
}
