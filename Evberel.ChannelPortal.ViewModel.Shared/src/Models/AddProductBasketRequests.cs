using System.Collections.Generic;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    /// <summary>
    /// What the product dialog returns: one request per guest given the product.
    /// </summary>
    public class AddProductBasketRequests
    {
        public List<AddProductBasketRequest> BasketRequests { get; set; } = new List<AddProductBasketRequest>();
    }
}
