/*
 * Contract for product lookups: listing category products for a customer trading entity, fetching
 * one or many products by integer id, and requesting a price.
 */
using Evberel.ChannelPortal.ViewModel.Shared.Models.Product;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Evberel.ChannelPortal.ViewModel.Shared.Models.EProduct;

namespace Evberel.ChannelPortal.ViewModel.Shared.Api;

public interface IEProductApi
{
    Task<Response<IEnumerable<ECategoryProductResponse>>> GetCategoryProducts(string customerTradingEntityId);
    Task<Response<EProductResponse>> GetEProductById(int id);
    Task<Response<IEnumerable<EProductResponse>>> GetManyEProductsByIds(IEnumerable<int> ids);
    /// <summary>
    /// The price is a decimal, which avoids binary floating-point rounding on money amounts.
    /// </summary>
    Task<Response<decimal>> GetPrice(EProductPriceRequest request);
}
