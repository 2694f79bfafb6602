using System;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    /// <summary>
    /// A booking search row. Tables make a column of each property in declaration order.
    /// </summary>
    public class BookingIndex
    {
        public string Id { get; set; }
        public string BookingNumber { get; set; }
        public string AgentReferenceNumber { get; set; }
        public string Agent { get; set; }
        public string AgentTradingEntityId { get; set; }
        public DateTimeOffset TravelDate { get; set; }
        public BookingStatus Status { get; set; }
        public string PrimaryContactName { get; set; }
        public int NumberOfGuests { get; set; }
        public decimal Total { get; set; }
    }
}
