/*
 * Fetches the bootstrap information with one GET through the injected HTTP caller.
 */
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using TraderX.Core.Shared;

namespace Evberel.ChannelPortal.ViewModel.Shared.Api.Clients;

public class BootstrapApiClient : IBootstrapApi
{
    private readonly IHttpClientCaller _httpClientCaller;

    public BootstrapApiClient(IHttpClientCaller httpClientCaller)
    {
        _httpClientCaller = httpClientCaller;
    }

    private string enc(object value)
        => HttpUtility.UrlEncode(value.ToString());

    /// <summary>
    /// The result type is BootstrapInfo itself, not wrapped in Response&lt;T&gt; as in the other
    /// clients.
    /// </summary>
    public async Task<BootstrapInfo> GetBootstrap() => await _httpClientCaller.SendAsync<BootstrapInfo>(HttpMethod.Get, $"/api/ViewModel/BootstrapInfo/Bootstrap");
}
