/*
 * One variant's past and current price, named by product, for showing a price change.
 */
namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class BookingProductPriceChangeSummary
    {
        public int VariantId { get; set; }
        public string ProductName { get; set; }
        public decimal PastPrice { get; set; }
        public decimal CurrentPrice { get; set; }
    }
}
