using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    /// <summary>
    /// A booking with its guests, their product lines and reservations; the editor's form model.
    /// </summary>
    public class BookingDetails
    {
        public string Id { get; set; }
        public string BasketId { get; set; }
        public string BookingReference { get; set; }
        /// <summary>
        /// Image source (for example a data URL) of the booking reference barcode.
        /// </summary>
        public string BookingReferenceBarcode { get; set; }
        public BookingStatus Status { get; set; }
        public string Type { get; set; }
        public string Agent { get; set; }
        public string AgentTradingEntityId { get; set; }
        public string AgentReference { get; set; }
        public string BookingMadeBy { get; set; }
        public DateTimeOffset BookingDate { get; set; }
        [Required(ErrorMessage = "Travel Date is required.")]
        public DateTimeOffset TravelDate { get; set; }
        public DateTimeOffset? PaymentDueDate { get; set; }
        public PrimaryGuestBookingDetails PrimaryContactDetails { get; set; } = new PrimaryGuestBookingDetails();
        public List<BookingGuestDetail> GuestBookingDetails { get; set; } = new List<BookingGuestDetail>();
        public decimal Total { get; set; }
        /// <summary>
        /// The total before the latest repricing.
        /// </summary>
        public decimal RecordedTotal { get; set; }
        /// <summary>
        /// Set by the back end when prices moved since the booking was saved; the summaries say which.
        /// </summary>
        public bool TotalChanged { get; set; }
        public List<BookingProductPriceChangeSummary> ProductPriceChangeSummaries { get; set; } = new List<BookingProductPriceChangeSummary>();

        /// <summary>
        /// Sums every guest's line totals at their current unit prices and quantities.
        /// </summary>
        public decimal GetBookingTotal()
        {
            return GuestBookingDetails.SelectMany(guest => guest.ProductDetails).Sum(product => product.LineTotal);
        }
    }
}
