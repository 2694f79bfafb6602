/*
 * Describes one purchasable variant of an e-product: its age details, purchase limits, Core
 * product id, price, reservation and activity flags, with its add-ons and component products.
 */
using System.Collections.Generic;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models.EProduct
{
    public class EProductVariantResponse
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool IsDefault { get; set; }
        public string AgeRange { get; set; }
        public List<int> AgeGroupIds { get; set; }
        public string SubText { get; set; }
        public string ProductName { get; set; }
        public int MinPurchaseLimit { get; set; }
        public int MaxPurchaseLimit { get; set; }
        public int CoreProductId { get; set; }
        public decimal Price { get; set; }
        public int DisplayOrder { get; set; }
        public bool RequiresReservation { get; set; }
        public bool HasActivities { get; set; }
        /// <summary>
        /// Starts as an empty list, while ComponentProducts has no initializer and stays null
        /// unless set.
        /// </summary>
        public List<EProductAddonResponse> EProductAddonInfos { get; set; } = new List<EProductAddonResponse>();
        public List<EProductComponentResponse> ComponentProducts { get; set; }
    }
}
