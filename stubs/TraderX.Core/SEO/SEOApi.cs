// Stand-in for the maker's framework (TraderX.Core), which can't be had: reads a scope's head metadata
// from the back end.
using TraderX.Core.SEOModule.Shared.Models;
using TraderX.Core.Shared;

namespace TraderX.Core.SEOModule.Shared.Services
{
    public interface ISEOApi
    {
        Task<List<SEOEntry>> GetEntries(string scope);
    }
}

namespace TraderX.Core.SEOModule.Shared.Services.Clients
{
    public class SEOApiClient : Services.ISEOApi
    {
        private readonly IHttpClientCaller _httpClientCaller;

        public SEOApiClient(IHttpClientCaller httpClientCaller)
        {
            _httpClientCaller = httpClientCaller;
        }

        public Task<List<SEOEntry>> GetEntries(string scope) => _httpClientCaller.SendAsync<List<SEOEntry>>(HttpMethod.Get, $"api/SEO/{Uri.EscapeDataString(scope)}");
    }
}
