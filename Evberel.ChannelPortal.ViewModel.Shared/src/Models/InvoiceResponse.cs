/*
 * Reports an invoice's id, a success flag and the booking ids involved.
 */
using System.Collections.Generic;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class InvoiceResponse
    {
        public string Id { get; set; }
        public bool Success { get; set; }
        public List<string> BookingIds { get; set; }
    }
}
