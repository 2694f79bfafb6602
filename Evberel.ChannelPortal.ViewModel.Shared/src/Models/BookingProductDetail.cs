using System.Collections.Generic;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    /// <summary>
    /// One product line of a guest. On the reservations page each unit is its own line, told apart
    /// by Index.
    /// </summary>
    public class BookingProductDetail
    {
        public string BasketLineReference { get; set; }
        public int Index { get; set; }
        public int EProductId { get; set; }
        public int VariantId { get; set; }
        public int CoreProductId { get; set; }
        public string EProductName { get; set; }
        public string EProductVariantName { get; set; }
        public string ProductFullName { get; set; }
        public string AgeRange { get; set; }
        public decimal Quantity { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal LineTotal => UnitPrice * Quantity;
        public bool Confirmed { get; set; }
        /// <summary>
        /// A line added in this editing session and not yet saved.
        /// </summary>
        public bool NewLine { get; set; }
        public bool RequiresReservations { get; set; }
        public bool HasReservations { get; set; }
        public bool HasTemporaryReservations { get; set; }
        public bool AllReservationsCompleted { get; set; }
        public int MaxReservationsAllowed { get; set; }
        public int DisplayOrder { get; set; }
        public List<BookingReservation> Reservations { get; set; } = new List<BookingReservation>();
        public List<string> Errors { get; set; } = new List<string>();
    }
}
