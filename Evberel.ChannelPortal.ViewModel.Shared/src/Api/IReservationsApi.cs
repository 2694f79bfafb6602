/*
 * Contract for event reservations on a booking: searching events, creating and releasing
 * reservations, applying a reservation to all guests and refreshing reservations. Apart from
 * Search, every call replies with the booking as BookingDetails.
 */
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using System.Threading.Tasks;


namespace Evberel.ChannelPortal.ViewModel.Shared.Api;

public interface IReservationsApi
{
    Task<Response<EventSearchResult>> Search(EventSearchRequest request);
    Task<Response<BookingDetails>> CreateReservation(CreateReservationRequest request);
    Task<Response<BookingDetails>> ReleaseReservation(ReleaseReservationRequest request);
    Task<Response<BookingDetails>> ReleaseAllReservations(ReleaseAllReservationsRequest request);
    Task<Response<BookingDetails>> TryApplyReservationToAllGuests(ApplyReservationToAllRequest request);
    Task<Response<BookingDetails>> RefreshReservations(RefreshReservationsRequest request);
}
