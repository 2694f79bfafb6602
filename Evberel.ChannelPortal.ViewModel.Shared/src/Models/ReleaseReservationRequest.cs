/*
 * Identifies a reservation to release by event and reservation id, together with its booking,
 * booking line and line index.
 */
namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class ReleaseReservationRequest
    {
        public int EventId { get; set; }

        public int ReservationId { get; set; }

        public string BookingLineId { get; set; }
        
        public string BookingId { get; set; }
        
        public int LineIndex { get; set; }
    }
}
