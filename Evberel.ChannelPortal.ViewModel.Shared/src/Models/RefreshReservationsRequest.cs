namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class RefreshReservationsRequest
    {
        public string BookingId { get; set; }
        /// <summary>
        /// Return the booking with one line per unit, as the reservations page shows it.
        /// </summary>
        public bool FlattenResponse { get; set; }
    }
}
