using System;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    /// <summary>
    /// Releases every reservation of one guest's line unit.
    /// </summary>
    public class ReleaseAllReservationsRequest
    {
        public string BookingId { get; set; }
        public Guid GuestReference { get; set; }
        public string BasketLineId { get; set; }
        public int Index { get; set; }
    }
}
