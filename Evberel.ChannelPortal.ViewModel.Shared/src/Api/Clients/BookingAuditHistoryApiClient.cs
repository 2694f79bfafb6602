/*
 * Exposes one call that posts a booking audit search request to the BookingAudit route and returns
 * an AuditActivitySearchResult in a Response envelope, through the injected HTTP caller.
 */
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Evberel.ChannelPortal.ViewModel.Shared.Models.Audit;
using TraderX.Core.Shared;

namespace Evberel.ChannelPortal.ViewModel.Shared.Api.Clients;

public class BookingAuditHistoryApiClient : IBookingAuditHistoryApi
{
    private readonly IHttpClientCaller _httpClientCaller;

    public BookingAuditHistoryApiClient(IHttpClientCaller httpClientCaller)
    {
        _httpClientCaller = httpClientCaller;
    }

    private string enc(object value)
        => HttpUtility.UrlEncode(value.ToString());

    /// <summary>
    /// POST lets the search criteria travel as a body instead of the query string.
    /// </summary>
    public async Task<Response<AuditActivitySearchResult>> SearchBookingAudits(BookingAuditSearchRequest request) => await _httpClientCaller.SendAsync<BookingAuditSearchRequest, Response<AuditActivitySearchResult>>(HttpMethod.Post, "/api/ViewModel/BookingAudit/SearchBookingAudits", request);
}
