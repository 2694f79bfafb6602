/*
 * Typed client for the sales-side booking endpoints: searching bookings, loading one booking by id
 * and exporting search results as CSV text. Each call goes through the injected IHttpClientCaller
 * to a path under /api/ViewModel/SalesBookingDetails and returns the server's Response envelope.
 */
using TraderX.Core.Shared;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;

namespace Evberel.ChannelPortal.ViewModel.Shared.Api.Clients;

public class SalesBookingDetailsApiClient: ISalesBookingDetailsApi
{
    private readonly IHttpClientCaller _httpClientCaller;

    public SalesBookingDetailsApiClient(IHttpClientCaller httpClientCaller)
    {
        _httpClientCaller = httpClientCaller;
    }

    /// <summary>
    /// Converts a value with ToString and URL-encodes it for a query string; for example "A
    /// B&amp;C" becomes "A+B%26C". A null value throws NullReferenceException before encoding.
    /// </summary>
    private string enc(object value) => HttpUtility.UrlEncode(value.ToString());

    public async Task<Response<BookingSearchResult>> SearchBookings(BookingSearchRequest request)
    {
        return await _httpClientCaller.SendAsync<BookingSearchRequest, Response<BookingSearchResult>>(HttpMethod.Post, path: $"/api/ViewModel/SalesBookingDetails/SearchBookings", request);
    }
    
    public async Task<Response<BookingDetails>> GetBookingDetails(string bookingId)
    {
        // A GET has no body, so the id goes in the query string and is encoded first; unencoded,
        // an id containing & or = would split into extra parameters.
        return await _httpClientCaller.SendAsync<Response<BookingDetails>>(HttpMethod.Get, path: $"/api/ViewModel/SalesBookingDetails/BookingDetails?bookingId={enc(bookingId)}");
    }

    public async Task<Response<string>> GetBookingCsvTable(BookingSearchRequest request)
    {
        // Takes the same BookingSearchRequest as SearchBookings, but the reply payload is a single
        // string holding the table.
        return await _httpClientCaller.SendAsync<BookingSearchRequest, Response<string>>(HttpMethod.Post, path: $"/api/ViewModel/SalesBookingDetails/GetBookingCsvTable", request);
    }
}
