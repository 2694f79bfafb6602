/*
 * Wraps the e-product endpoints through the injected caller, each call one request returning a
 * Response envelope. Category products for a customer trading entity and a single product by id
 * are GETs with the value placed in the URL path. The many-by-ids lookup and the price request are
 * POSTs with a body.
 */
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Evberel.ChannelPortal.ViewModel.Shared.Models.EProduct;
using Evberel.ChannelPortal.ViewModel.Shared.Models.Product;
using TraderX.Core.Shared;

namespace Evberel.ChannelPortal.ViewModel.Shared.Api.Clients;

public class EProductApiClient : IEProductApi
{
    private readonly IHttpClientCaller _httpClientCaller;

    public EProductApiClient(IHttpClientCaller httpClientCaller)
    {
        _httpClientCaller = httpClientCaller;
    }

    private string enc(object value)
        => HttpUtility.UrlEncode(value.ToString());

    public async Task<Response<IEnumerable<ECategoryProductResponse>>> GetCategoryProducts(string customerTradingEntityId) => await _httpClientCaller.SendAsync<Response<IEnumerable<ECategoryProductResponse>>>(HttpMethod.Get, $"/api/ViewModel/EProduct/CategoryProducts/{customerTradingEntityId}");

    public async Task<Response<EProductResponse>> GetEProductById(int id) => await _httpClientCaller.SendAsync<Response<EProductResponse>>(HttpMethod.Get, $"/api/ViewModel/EProduct/EProductById/{id}");

    /// <summary>
    /// Posted so any number of ids fits in the body; sending [3, 7] asks for an EProductResponse
    /// sequence covering both.
    /// </summary>
    public async Task<Response<IEnumerable<EProductResponse>>> GetManyEProductsByIds(IEnumerable<int> ids) => await _httpClientCaller.SendAsync<IEnumerable<int>, Response<IEnumerable<EProductResponse>>>(HttpMethod.Post, $"/api/ViewModel/EProduct/GetManyEProductsByIds", ids);

    /// <summary>
    /// The price comes back as a decimal inside the envelope.
    /// </summary>
    public async Task<Response<decimal>> GetPrice(EProductPriceRequest request) => await _httpClientCaller.SendAsync<EProductPriceRequest, Response<decimal>>(HttpMethod.Post, $"/api/ViewModel/EProduct/GetPrice", request);
}
