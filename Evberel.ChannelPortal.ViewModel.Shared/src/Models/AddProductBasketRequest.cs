/*
 * Plain carrier for adding a product line for one guest: ids, quantity, unit price, age range and
 * whether reservations are needed; nothing here is validated.
 */
using System;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class AddProductBasketRequest
    {
        public Guid GuestReference { get; set; }
        public string GuestName { get; set; }
        public int Quantity { get; set; }
        public string ProductName { get; set; }
        public int CoreProductId { get; set; }
        public int EProductId { get; set; }
        public int VariantId { get; set; }
        public decimal UnitPrice { get; set; }
        public string AgeRange { get; set; }
        public bool RequiresReservations { get; set; }
    }
}
