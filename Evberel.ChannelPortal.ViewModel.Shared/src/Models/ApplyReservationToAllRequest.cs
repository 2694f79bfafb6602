using System;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    /// <summary>
    /// Copies the reservations of one guest's line unit to the other guests holding the same product.
    /// </summary>
    public class ApplyReservationToAllRequest
    {
        public string BookingId { get; set; }
        public Guid GuestReference { get; set; }
        public string BasketLineId { get; set; }
        public int Index { get; set; }
    }
}
