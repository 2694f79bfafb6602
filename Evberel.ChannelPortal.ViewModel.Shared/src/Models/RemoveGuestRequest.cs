using System;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    /// <summary>
    /// Removes one guest, with the guest's lines and reservations, from a saved booking.
    /// </summary>
    public class RemoveGuestRequest
    {
        public string BookingId { get; set; }
        public Guid GuestReference { get; set; }
    }
}
