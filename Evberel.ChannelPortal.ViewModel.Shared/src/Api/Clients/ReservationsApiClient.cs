/*
 * Wraps the reservation endpoints of the view-model HTTP API behind IReservationsApi, so callers
 * work with typed requests and replies instead of URLs. Each method POSTs its request object as
 * the body to a fixed path under /api/ViewModel/Reservations through the injected
 * IHttpClientCaller, and awaits the typed Response envelope. The class keeps no state besides that
 * caller, so its methods can be called in any order and need no setup beyond construction.
 */
using TraderX.Core.Shared;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;

namespace Evberel.ChannelPortal.ViewModel.Shared.Api.Clients;

public class ReservationsApiClient : IReservationsApi
{
    /// <summary>
    /// The shared transport for every request; it is set once in the constructor and never
    /// replaced.
    /// </summary>
    private readonly IHttpClientCaller _httpClientCaller;

    public ReservationsApiClient(IHttpClientCaller httpClientCaller)
    {
        _httpClientCaller = httpClientCaller;
    }

    private string enc(object value) => HttpUtility.UrlEncode(value.ToString());
    
    public async Task<Response<EventSearchResult>> Search(EventSearchRequest request)
    {
        // Search replies with an EventSearchResult, whereas the five other methods here all reply
        // with BookingDetails.
        return await _httpClientCaller.SendAsync<EventSearchRequest, Response<EventSearchResult>>(HttpMethod.Post, path: $"/api/ViewModel/Reservations/Search", request);
    }
    
    public async Task<Response<BookingDetails>> CreateReservation(CreateReservationRequest request)
    {
        // All request data travels in the POST body, so nothing in these paths needs URL encoding.
        return await _httpClientCaller.SendAsync<CreateReservationRequest, Response<BookingDetails>>(HttpMethod.Post, path: $"/api/ViewModel/Reservations/Reservation", request);
    }

    public async Task<Response<BookingDetails>> ReleaseReservation(ReleaseReservationRequest request)
    {
        return await _httpClientCaller.SendAsync<ReleaseReservationRequest, Response<BookingDetails>>(HttpMethod.Post, path: $"/api/ViewModel/Reservations/ReleaseReservation", request);
    }

    public async Task<Response<BookingDetails>> ReleaseAllReservations(ReleaseAllReservationsRequest request)
    {
        return await _httpClientCaller.SendAsync<ReleaseAllReservationsRequest, Response<BookingDetails>>(HttpMethod.Post, path: $"/api/ViewModel/Reservations/ReleaseAllReservations", request);
    }

    public async Task<Response<BookingDetails>> TryApplyReservationToAllGuests(ApplyReservationToAllRequest request)
    {
        return await _httpClientCaller.SendAsync<ApplyReservationToAllRequest, Response<BookingDetails>>(HttpMethod.Post, path: $"/api/ViewModel/Reservations/TryApplyReservationToAllGuests", request);
    }

    public async Task<Response<BookingDetails>> RefreshReservations(RefreshReservationsRequest request)
    {
        return await _httpClientCaller.SendAsync<RefreshReservationsRequest, Response<BookingDetails>>(HttpMethod.Post, path: $"/api/ViewModel/Reservations/Refresh", request);
    }
}
