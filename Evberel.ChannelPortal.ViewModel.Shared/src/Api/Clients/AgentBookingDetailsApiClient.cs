/*
 * Wraps the agent booking endpoints as typed async calls, each one request through the injected
 * IHttpClientCaller with a Response<T> envelope coming back. Searches, validation, variant lookup,
 * pricing and bulk actions post a request object as body. Reading one booking is a GET with the id
 * URL-encoded into the query string. The Booking route takes POST, PUT and DELETE. The class keeps
 * no state besides the caller, so calls need no particular order.
 */
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using TraderX.Core.Shared;
using System;
using System.Collections.Generic;
using TraderX.Core.Shared.Models;

namespace Evberel.ChannelPortal.ViewModel.Shared.Api.Clients;

public class AgentBookingDetailsApiClient : IAgentBookingDetailsApi
{
    private readonly IHttpClientCaller _httpClientCaller;

    public AgentBookingDetailsApiClient(IHttpClientCaller httpClientCaller)
    {
        _httpClientCaller = httpClientCaller;
    }

    /// <summary>
    /// URL-encodes the value's ToString text so an id holding characters such as '&amp;', '=' or
    /// spaces stays a single query value; for example "A B&amp;C" becomes "A+B%26C". A null
    /// argument throws NullReferenceException at ToString.
    /// </summary>
    private string enc(object value)
        => HttpUtility.UrlEncode(value.ToString());

    /// <summary>
    /// Both searches post the same request type and return the same result type, differing only in
    /// route.
    /// </summary>
    public async Task<Response<BookingSearchResult>> SearchBookings(BookingSearchRequest request) => await _httpClientCaller.SendAsync<BookingSearchRequest, Response<BookingSearchResult>>(HttpMethod.Post, "/api/ViewModel/AgentBookingDetails/SearchBookings", request);

    public async Task<Response<BookingSearchResult>> SearchUpcomingInvoices(BookingSearchRequest request) => await _httpClientCaller.SendAsync<BookingSearchRequest, Response<BookingSearchResult>>(HttpMethod.Post, "/api/ViewModel/AgentBookingDetails/SearchUpcomingInvoices", request);

    /// <summary>
    /// GET with the encoded id in the query string; the flat variant below differs only in its
    /// route.
    /// </summary>
    public async Task<Response<BookingDetails>> GetBookingDetails(string bookingId) => await _httpClientCaller.SendAsync<Response<BookingDetails>>(HttpMethod.Get, $"/api/ViewModel/AgentBookingDetails/BookingDetails?bookingId={enc(bookingId)}");

    public async Task<Response<BookingDetails>> GetFlatBookingDetails(string bookingId) => await _httpClientCaller.SendAsync<Response<BookingDetails>>(HttpMethod.Get, $"/api/ViewModel/AgentBookingDetails/FlatBookingDetails?bookingId={enc(bookingId)}");

    /// <summary>
    /// Create, update and delete share the Booking route and are told apart only by the HTTP
    /// method; even DELETE carries the whole booking as body, not just its id.
    /// </summary>
    public async Task<Response<BookingDetails>> CreateBooking(BookingDetails booking) => await _httpClientCaller.SendAsync<BookingDetails, Response<BookingDetails>>(HttpMethod.Post, $"/api/ViewModel/AgentBookingDetails/Booking", booking);

    public async Task<Response<BookingDetails>> UpdateBooking(BookingDetails booking) => await _httpClientCaller.SendAsync<BookingDetails, Response<BookingDetails>>(HttpMethod.Put, $"/api/ViewModel/AgentBookingDetails/Booking", booking);

    public async Task<Response<BookingDetails>> DeleteBooking(BookingDetails booking) => await _httpClientCaller.SendAsync<BookingDetails, Response<BookingDetails>>(HttpMethod.Delete, $"/api/ViewModel/AgentBookingDetails/Booking", booking);

    /// <summary>
    /// The id collection itself is the body, and the reply is a single bool rather than an outcome
    /// per booking.
    /// </summary>
    public async Task<Response<bool>> BulkUpdateStatusToDraft(IEnumerable<string> bookingIds) => await _httpClientCaller.SendAsync<IEnumerable<string>, Response<bool>>(HttpMethod.Post, "/api/ViewModel/AgentBookingDetails/BulkUpdateStatusToDraft", bookingIds);

    /// <summary>
    /// One POST to a route named for both update and confirm, answered with a BookingDetails.
    /// </summary>
    public async Task<Response<BookingDetails>> TryUpdateAndConfirmBooking(BookingDetails bookingDetails) => await _httpClientCaller.SendAsync<BookingDetails, Response<BookingDetails>>(HttpMethod.Post, $"/api/ViewModel/AgentBookingDetails/TryUpdateAndConfirmBooking", bookingDetails);

    public async Task<Response<BookingBulkConfirmResult>> BulkConfirmBooking(BookingBulkConfirmRequest request) => await _httpClientCaller.SendAsync<BookingBulkConfirmRequest, Response<BookingBulkConfirmResult>>(HttpMethod.Post, "/api/ViewModel/AgentBookingDetails/BulkConfirmBooking", request);

    /// <summary>
    /// PUT to the separate ConfirmedBooking route, not the Booking route that UpdateBooking uses.
    /// </summary>
    public async Task<Response<BookingDetails>> UpdateConfirmedBooking(BookingDetails booking) => await _httpClientCaller.SendAsync<BookingDetails, Response<BookingDetails>>(HttpMethod.Put, $"/api/ViewModel/AgentBookingDetails/ConfirmedBooking", booking);

    /// <summary>
    /// POST with no body, as is CreateBasket below; the reference comes back as a string inside the
    /// envelope.
    /// </summary>
    public async Task<Response<string>> GenerateBookingReference() => await _httpClientCaller.SendAsync<Response<string>>(HttpMethod.Post, $"/api/ViewModel/AgentBookingDetails/GenerateBookingReference");

    public async Task<Response<ChannelPortalBasketInfo>> CreateBasket() => await _httpClientCaller.SendAsync<Response<ChannelPortalBasketInfo>>(HttpMethod.Post, $"/api/ViewModel/AgentBookingDetails/Basket");

    /// <summary>
    /// RemoveGuest answers with a whole BookingDetails rather than a flag, while the two
    /// guest-product calls below have their own result types.
    /// </summary>
    public async Task<Response<BookingDetails>> RemoveGuest(RemoveGuestRequest request) => await _httpClientCaller.SendAsync<RemoveGuestRequest, Response<BookingDetails>>(HttpMethod.Post, $"/api/ViewModel/AgentBookingDetails/RemoveGuest", request);

    public async Task<Response<ValidateGuestProductsResult>> ValidateGuestProducts(ValidateGuestProductsRequest request) => await _httpClientCaller.SendAsync<ValidateGuestProductsRequest, Response<ValidateGuestProductsResult>>(HttpMethod.Post, $"/api/ViewModel/AgentBookingDetails/ValidateGuestProducts", request);

    public async Task<Response<VariantsForGuestProductsInfo>> GetVariantsForGuestProducts(VariantsForGuestProductsRequest request) => await _httpClientCaller.SendAsync<VariantsForGuestProductsRequest, Response<VariantsForGuestProductsInfo>>(HttpMethod.Post, $"/api/ViewModel/AgentBookingDetails/GetVariantsForGuestProducts", request);

    /// <summary>
    /// GET with no parameters; the result is a DateTimeOffset, so its offset travels with it.
    /// </summary>
    public async Task<Response<DateTimeOffset>> GetUpcomingBookingInvoiceDateTime() => await _httpClientCaller.SendAsync<Response<DateTimeOffset>>(HttpMethod.Get, $"/api/ViewModel/AgentBookingDetails/UpcomingBookingInvoiceDateTime");

    /// <summary>
    /// POST rather than GET because the full booking is the body; the reply is a sequence of
    /// BasketLinePriceResponse.
    /// </summary>
    public async Task<Response<IEnumerable<BasketLinePriceResponse>>> GetBasketPricing(BookingDetails booking) => await _httpClientCaller.SendAsync<BookingDetails, Response<IEnumerable<BasketLinePriceResponse>>>(HttpMethod.Post, $"/api/ViewModel/AgentBookingDetails/Pricing", booking);
}
