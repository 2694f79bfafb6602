/*
 * Locates where a reservation attaches (booking, line and component indexes, event, optional
 * product) and gives its travel date.
 */
using System;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class CreateReservationRequest
    {
        public string BookingId { get; set; }
        public string BookingLineReference { get; set; }
        public int LineIndex { get; set; }
        public int EventId { get; set; }
        public int? CoreProductId { get; set; }
        public int ComponentIndex { get; set; }
        public DateTimeOffset TravelDate { get; set; }
    }
}
