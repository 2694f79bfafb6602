/*
 * Carries only the id of a basket.
 */
namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class ChannelPortalBasketInfo
    {
        public string BasketId { get; set; }
    }
}
