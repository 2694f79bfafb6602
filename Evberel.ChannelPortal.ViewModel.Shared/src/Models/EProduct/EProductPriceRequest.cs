/*
 * Asks for the price of a quantity of one e-product variant, optionally with an add-on.
 */
using System.ComponentModel.DataAnnotations;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models.EProduct
{
    public sealed class EProductPriceRequest
    {
        [Required]
        public int EProductId { get; set; }
        [Required]
        public int VariantId { get; set; }
        
        /// <summary>
        /// Nullable, so leaving it null means no add-on.
        /// </summary>
        public int? AddOnId { get; set; }
        [Required]
        public int Quantity { get; set; }
    }
}
