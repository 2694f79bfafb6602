using System;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class BookingReservation
    {
        public int ReservationId { get; set; }
        public int EventId { get; set; }
        /// <summary>
        /// The unit of the product line this reservation belongs to.
        /// </summary>
        public int Index { get; set; }
        /// <summary>
        /// The component product reserved, or null when the line's own product is.
        /// </summary>
        public int? CoreProductId { get; set; }
        public int ComponentIndex { get; set; }
        public string ActivityName { get; set; }
        public DateTimeOffset? ReservationStartTime { get; set; }
        public DateTimeOffset? ReservationEndTime { get; set; }
        /// <summary>
        /// Temporary reservations lapse at ExpiresAtUtc; permanent ones (of a confirmed booking) don't.
        /// </summary>
        public bool Permanent { get; set; }
        public DateTime? ExpiresAtUtc { get; set; }
    }
}
