namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class BasketLinePriceResponse
    {
        /// <summary>
        /// The BasketLineReference of the priced line.
        /// </summary>
        public string LineId { get; set; }
        public int Quantity { get; set; }
        /// <summary>
        /// Null when the line could not be priced.
        /// </summary>
        public decimal? UnitPrice { get; set; }
    }
}
