/*
 * Holds a category's id and name, as listed in EProductResponse.ECategoryProductInfos.
 */
namespace Evberel.ChannelPortal.ViewModel.Shared.Models.EProduct
{
    public class EProductCategoryResponse
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
