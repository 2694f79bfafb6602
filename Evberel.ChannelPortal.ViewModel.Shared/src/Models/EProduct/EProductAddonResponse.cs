/*
 * Carries one add-on's id, name, purchase limits, price, Core product id, overview text and
 * display order, as listed in a variant's EProductAddonInfos.
 */
namespace Evberel.ChannelPortal.ViewModel.Shared.Models.EProduct
{
    public class EProductAddonResponse
    {
        public int Id { get; set; }

        public string Name { get; set; }
        
        public int MinPurchaseLimit { get; set; }
        
        public int MaxPurchaseLimit { get; set; }
        
        public decimal Price { get; set; }
        
        public int CoreProductId { get; set; }
        
        public string Overview { get; set; }
        
        public int DisplayOrder { get; set; }
        
    }
}
