/*
 * Keeps the client-side reservation state and updates it from calls to the reservations API. Each
 * public method sends one request through the response handler inside RunAsync (or Run), swaps in
 * a new ReservationState record and then publishes a ReservationEvents value. Error-path callbacks
 * store the first error text, and success callbacks clear it to an empty string. Booking details
 * are written onto the current record rather than through with, so they travel with the next copy.
 */
using Evberel.ChannelPortal.Client.Services;
using Evberel.ChannelPortal.Client.State.Pattern;
using Evberel.ChannelPortal.Components.Client;
using Evberel.ChannelPortal.Components.Shared;
using Evberel.ChannelPortal.ViewModel.Shared.Api;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Microsoft.Extensions.Localization;

namespace Evberel.ChannelPortal.Client.State.Reservation
{
    public class ReservationService : ServiceBase<ReservationState>
    {
        /// <summary>
        /// API client that every request method goes through, always wrapped in
        /// _responseHandler.HandleApiCall.
        /// </summary>
        private readonly IReservationsApi _reservationsApi;
        private readonly IStringLocalizer<ReservationService> _localizer;
        /// <summary>
        /// Turns each API call into a result or null, or routes it to the callbacks passed in the
        /// third and fourth positions.
        /// </summary>
        private readonly ResponseHandler _responseHandler;
        private readonly IEvberelBannerService _bannerService;

        public ReservationService(
            GlobalServiceLayer serviceLayer,
            IReservationsApi reservationsApi,
            IStringLocalizer<ReservationService> localizer,
            ResponseHandler responseHandler,
            IEvberelBannerService bannerService) : base(serviceLayer)
        {
            _reservationsApi = reservationsApi;
            _localizer = localizer;
            _responseHandler = responseHandler;
            _bannerService = bannerService;
        }

        /// <summary>
        /// Rebuilds the reservation state around a new StoreState and keeps BookingId, search
        /// results, error text and booking details from the current record.
        /// </summary>
        public override Func<StoreState, ReservationState> SetState => storeState => _state with { StoreState = storeState };

        public Task SetBookingId(string bookingId)
        {
            Run(() =>
            {
                _state = _state with { BookingId = bookingId };
            });
            // Publish is called after Run returns, so listeners see the new BookingId.
            Publish(ReservationEvents.BookingIdSet);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns the stored search result, so a call that yields null hands back the earlier
        /// result, which may itself be null.
        /// </summary>
        public async Task<EventSearchResult> SearchReservations(EventSearchRequest request)
        {
            await RunAsync(async () =>
            {
                var response = await _responseHandler.HandleApiCall(_reservationsApi.Search(request));

                // A null response leaves the state unchanged and publishes nothing.
                if (response is not null)
                {
                    _state = _state with { EventSearchResult = response };
                    Publish(ReservationEvents.SearchResultChanged);
                }
            });

            return _state.EventSearchResult;
        }

        public async Task<bool> CreateReservation(CreateReservationRequest request)
        {
            // Captured by the fourth callback and set to true only there, so an error response, or
            // a response routed to neither callback, makes the method return false.
            var succeeded = false;

            await RunAsync(async () =>
            {
                await _responseHandler.HandleApiCall(
                    _reservationsApi.CreateReservation(request),
                    _ => Task.CompletedTask,
                    response =>
                    {
                        // FirstOrDefault keeps only the first error, so the message is null when
                        // the Errors list is empty.
                        _state = _state with { ErrorMessage = response.Errors.FirstOrDefault() };
                        Publish(ReservationEvents.ReservationFailedToBeAdded);

                        return Task.CompletedTask;
                    },
                    response =>
                    {
                        // Clears the error text of an earlier failure, then sets the details on the
                        // copied record.
                        _state = _state with { ErrorMessage = string.Empty };
                        _state.ReservationBookingDetails = response;
                        succeeded = true;

                        Publish(ReservationEvents.ReservationAdded);

                        return Task.CompletedTask;
                    });
            });

            return succeeded;
        }

        /// <summary>
        /// Same pattern as CreateReservation, but null is passed in the second position and nothing
        /// is returned, so callers learn the outcome only from the published events.
        /// </summary>
        public async Task ReleaseReservation(ReleaseReservationRequest request)
        {
            await RunAsync(async () =>
            {
                await _responseHandler.HandleApiCall(
                    _reservationsApi.ReleaseReservation(request),
                    null,
                    response =>
                    {
                        _state = _state with { ErrorMessage = response.Errors.FirstOrDefault() };
                        Publish(ReservationEvents.ReservationFailedToBeRemoved);

                        return Task.CompletedTask;
                    },
                    response =>
                    {
                        _state = _state with { ErrorMessage = string.Empty };
                        _state.ReservationBookingDetails = response;

                        Publish(ReservationEvents.ReservationRemoved);

                        return Task.CompletedTask;
                    });
            });
        }

        public async Task ReleaseAllGuestReservations(ReleaseAllReservationsRequest request)
        {
            await RunAsync(async () =>
            {
                // This overload gets only the error callback, so success is judged here by a
                // non-null return rather than by a success callback.
                var bookingDetails = await _responseHandler.HandleApiCall(
                    _reservationsApi.ReleaseAllReservations(request),
                    null,
                    response =>
                    {
                        _state = _state with { ErrorMessage = response.Errors.FirstOrDefault() };
                        Publish(ReservationEvents.ReleaseAllFailed);

                        return Task.CompletedTask;
                    });
                
                if (bookingDetails is not null)
                {
                    // The details are set on the current record before the with copy, and the copy
                    // takes them over, so ErrorMessage and details change together in the new
                    // state.
                    _state.ReservationBookingDetails = bookingDetails;
                    _state = _state with { ErrorMessage = string.Empty };
                    Publish(ReservationEvents.ReleaseAllSucceeded);
                }
            });
        }

        /// <summary>
        /// Unlike release, the error path may also carry booking details, which are stored so the
        /// state matches what the server reports even when it reports a failure.
        /// </summary>
        public async Task TryApplyReservationToAllGuests(ApplyReservationToAllRequest request)
        {
            await RunAsync(async () =>
            {
                await _responseHandler.HandleApiCall(
                    _reservationsApi.TryApplyReservationToAllGuests(request),
                    null,
                    response =>
                    {
                        _state = _state with { ErrorMessage = response.Errors.FirstOrDefault() };
                        // Only a non-null Result replaces the details, so a bare error keeps the
                        // previous booking details.
                        if (response.Result is not null)
                        {
                            _state.ReservationBookingDetails = response.Result;
                        }

                        Publish(ReservationEvents.ApplyAllFailed);

                        return Task.CompletedTask;
                    },
                    bookingDetails =>
                    {
                        _state = _state with { ErrorMessage = string.Empty };

                        // A null success payload keeps the previous details, but the error is
                        // still cleared and ApplyAllSucceeded is still published.
                        if (bookingDetails is not null)
                        {
                            _state.ReservationBookingDetails = bookingDetails;
                        }

                        Publish(ReservationEvents.ApplyAllSucceeded);

                        return Task.CompletedTask;
                    });
            });
        }

        /// <summary>
        /// Mirrors TryApplyReservationToAllGuests: the error path keeps any returned details, and
        /// the success path also shows an info banner.
        /// </summary>
        public async Task RefreshReservations(RefreshReservationsRequest request)
        {
            await RunAsync(async () =>
            {
                await _responseHandler.HandleApiCall(
                    _reservationsApi.RefreshReservations(request),
                    null,
                    response =>
                    {
                        // The error text is copied before the optional details, so
                        // ReservationsFailedToBeRefreshed listeners see both.
                        _state = _state with { ErrorMessage = response.Errors.FirstOrDefault() };

                        if (response.Result is not null)
                        {
                            _state.ReservationBookingDetails = response.Result;
                        }

                        Publish(ReservationEvents.ReservationsFailedToBeRefreshed);

                        return Task.CompletedTask;
                    },
                    bookingDetails =>
                    {
                        _state = _state with { ErrorMessage = string.Empty };

                        if (bookingDetails is not null)
                        {
                            _state.ReservationBookingDetails = bookingDetails;
                        }

                        Publish(ReservationEvents.ReservationsRefreshed);

                        // The banner opens only on the success path, after the refresh event has
                        // been published; the text is looked up through the localizer with this
                        // English key.
                        _bannerService.Open(_localizer["Successfully refreshed reservations"], BannerVariant.Info);

                        return Task.CompletedTask;
                    });
            });
        }
    }
}
