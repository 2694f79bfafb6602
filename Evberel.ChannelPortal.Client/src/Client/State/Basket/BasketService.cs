/*
 * Keeps the agent's working basket as the BookingDetails in _state and changes it in place for
 * guests, products, primary contact and arrival date. After each change it publishes a
 * BasketEvents value. Creating, loading, confirming and deleting a booking go through the booking
 * API and the response handler, and a non-null result replaces _state.BookingDetails. Saving and
 * repricing instead send HTTP calls with a cancellation token, and each new call of either kind
 * cancels the previous one still running. The local mutators dereference _state.BookingDetails and
 * its guest list without null checks, so these must already be filled, for example by
 * CreateBasket, GetBooking or GetFlatBooking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Evberel.ChannelPortal.Client.Services;
using Evberel.ChannelPortal.Client.State.Pattern;
using Evberel.ChannelPortal.ViewModel.Shared.Api;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Microsoft.AspNetCore.Components;
using TraderX.Core.Shared;

namespace Evberel.ChannelPortal.Client.State.Basket
{
    public class BasketService : ServiceBase<BasketState>
    {
        /// <summary>
        /// Two separate sources let a pricing refresh and a booking save be cancelled
        /// independently. Each is replaced after it is cancelled, because a cancelled source cannot
        /// issue a live token again.
        /// </summary>
        CancellationTokenSource _updateBasketPricingRequestCTS = new CancellationTokenSource();
        CancellationTokenSource _saveBookingRequestCTS = new CancellationTokenSource();
        private readonly IAgentBookingDetailsApi _agentBookingDetailsApi;
        private readonly ResponseHandler _responseHandler;

        private readonly NavigationManager _navigationManager;
        private readonly ChannelPortalHttpClientCaller _cphttpClientCaller;
        

        public BasketService(GlobalServiceLayer serviceLayer, 
            IAgentBookingDetailsApi agentBookingDetailsApi,
            ResponseHandler responseHandler,NavigationManager navigationManager,
            IHttpClientCaller httpClientCaller) : base(serviceLayer)
        {
            _agentBookingDetailsApi = agentBookingDetailsApi;
            _responseHandler = responseHandler;
            _navigationManager = navigationManager;
            // The `as` cast gives null if the injected caller is another IHttpClientCaller
            // implementation, and SaveBookingApiCall and UpdateBasketPricing would then fail on
            // this field. Those two calls therefore need a ChannelPortalHttpClientCaller to be
            // registered.
            _cphttpClientCaller = httpClientCaller as ChannelPortalHttpClientCaller;
        }

        /// <summary>
        /// Returns a function that builds a non-destructive copy of the current state with only
        /// StoreState swapped, using the `with` expression.
        /// </summary>
        public override Func<StoreState, BasketState> SetState { get => storeState => _state with { StoreState = storeState }; }

        //doesn't require a service call
        //updates the state.basket information with the agent information supplied
        public BookingDetails UpdateAgentInformation(string agent, string agentUser, string agentType, string agentTradingEntityId)
        {
            //Update the state within the state
            _state.BookingDetails.Agent = agent;
            _state.BookingDetails.Type = agentType;
            _state.BookingDetails.BookingMadeBy = agentUser;
            _state.BookingDetails.AgentTradingEntityId = agentTradingEntityId;
            // Returns the same BookingDetails instance held in state, so changes the caller makes
            // to it also reach the state.
            return _state.BookingDetails;
        }

        public async Task<BookingDetails> CreateBasket()
        {

            await RunAsync(async () =>
            {
                //Here we create the basket for reguest
                var basketResponse = await _responseHandler.HandleApiCall(_agentBookingDetailsApi.CreateBasket());
                // This reference is awaited straight from the API without the response handler,
                // and its Result is read from the returned Response.
                var basketReference = (await _agentBookingDetailsApi.GenerateBookingReference()).Result;

                // If either the basket id or the reference is blank, the state is left as it was
                // and no event fires. The method then returns whatever BookingDetails was there
                // before, which may be null.
                if (basketResponse != null && !string.IsNullOrWhiteSpace(basketResponse?.BasketId) && !string.IsNullOrWhiteSpace(basketReference))
                {
                    _state.BookingDetails = new BookingDetails() { 
                        BasketId = basketResponse.BasketId, 
                        BookingReference = basketReference,
                        Status = BookingStatus.Created,
                        BookingDate = DateTimeOffset.Now,
                        TravelDate = DateTimeOffset.Now.AddDays(7).Date,
                        AgentReference = "",
                        GuestBookingDetails = new List<BookingGuestDetail>(),
                        PrimaryContactDetails = new PrimaryGuestBookingDetails()
                    };
                    Publish(BasketEvents.BasketCreated);
                }
            });

            return _state.BookingDetails;
        }

        public Task AddGuests(List<BookingGuestDetail> guests)
        {
            _state.BookingDetails.GuestBookingDetails.AddRange(guests);
            // Renumbers every guest, old and new, so that DisplayOrder equals the list position.
            // For example, two existing guests plus one added give 0, 1 and 2.
            _state.BookingDetails.GuestBookingDetails.ForEach(g => g.DisplayOrder = _state.BookingDetails.GuestBookingDetails.IndexOf(g));
            Publish(BasketEvents.GuestAdded);
            return Task.CompletedTask;
        }

        public Task RemoveGuest(Guid guestReference)
        {
            var guestToRemove = _state.BookingDetails.GuestBookingDetails.FirstOrDefault(g => g.Reference == guestReference);
            var updatedGuests = _state.BookingDetails.GuestBookingDetails;
            // When no guest has the reference, guestToRemove is null and Remove returns false. In
            // that case nothing changes and no event is published.
            if (updatedGuests.Remove(guestToRemove))
            {
                _state.BookingDetails.GuestBookingDetails = updatedGuests;
                
                // Clears the primary contact if it pointed at the guest just removed, so it never
                // refers to a guest who is missing.
                if(_state.BookingDetails.PrimaryContactDetails.GuestReference == guestToRemove.Reference)
                {
                    _state.BookingDetails.PrimaryContactDetails = new PrimaryGuestBookingDetails();
                }
                Publish(BasketEvents.GuestRemoved);
            }
            return Task.CompletedTask;
        }

        public async Task AddProducts(List<AddProductBasketRequest> products)
        {

            foreach (var product in products)
            {
                var guestDetails = _state.BookingDetails.GuestBookingDetails.FirstOrDefault(x => x.Reference == product.GuestReference);
                if (guestDetails != null)
                {
                    BookingProductDetail existingProduct = null;
                    // Outside Draft status, only lines still flagged NewLine can be matched. A
                    // product that was already saved is therefore left alone, and a further line
                    // for it is added instead. In Draft, any line with the same product and
                    // variant is reused.
                    if (_state.BookingDetails.Status != BookingStatus.Draft) 
                    {
                        existingProduct = guestDetails.ProductDetails.FirstOrDefault(p => p.NewLine && p.EProductId == product.EProductId && p.VariantId == product.VariantId);
                    }
                    else 
                    {
                        existingProduct = guestDetails.ProductDetails.FirstOrDefault(p => p.EProductId == product.EProductId && p.VariantId == product.VariantId);
                    }
                    


                    if (existingProduct != null)
                    {
                        // The incoming quantity replaces the existing one rather than adding to
                        // it.
                        existingProduct.Quantity = product.Quantity;
                        existingProduct.UnitPrice = product.UnitPrice;
                    }
                    else
                    {
                        guestDetails.ProductDetails.Add(new BookingProductDetail
                        {
                            Quantity = product.Quantity,
                            EProductId = product.EProductId,
                            VariantId = product.VariantId,
                            CoreProductId = product.CoreProductId,
                            ProductFullName = product.ProductName,
                            UnitPrice = product.UnitPrice,
                            AgeRange = product.AgeRange,
                            BasketLineReference = Guid.NewGuid().ToString(),
                            Confirmed = false,
                            NewLine = true,
                            RequiresReservations = product.RequiresReservations
                        });
                        
                        // Order is renumbered only when a line is added, because an update keeps
                        // the list's shape.
                        guestDetails.ProductDetails.ForEach(p => p.DisplayOrder = guestDetails.ProductDetails.IndexOf(p));
                    }
                }
            }
            // Published once per call, even if every product named an unknown guest and nothing
            // changed.
            Publish(BasketEvents.ProductAdded);
        }

        public async Task RemoveProductFromGuest(Guid guestId, string basketLineReference)
        {
            // The line is found across all guests but removed only from the list of the guest
            // given. If it belongs to a different guest, Remove returns false and nothing is
            // removed.
            var productToRemove = _state.BookingDetails.GuestBookingDetails
                .SelectMany(g => g.ProductDetails)
                .FirstOrDefault(p => p.BasketLineReference == basketLineReference);

            if(_state.BookingDetails.GuestBookingDetails.FirstOrDefault(g => g.Reference == guestId) is not null)
            {
                _state.BookingDetails.GuestBookingDetails?.FirstOrDefault(g => g.Reference == guestId)?.ProductDetails.Remove(productToRemove);
            }

            // The event is published whether or not anything was removed.
            Publish(BasketEvents.ProductRemoved);
        }

        //dev note: Method exists to return tha full response to the UI 
        //          so that Validation failures can be captured explicitly 
        //          hopefully this results in more meaningful messages to 
        //          agent users.
        public async Task<ValidateGuestProductsResult> ValidateGuestProducts(ValidateGuestProductsRequest request, Func<Response<ValidateGuestProductsResult>,Task> onError)
        {

            // The full Response reaches the caller's onError on failure, and on success the result
            // is returned.
            return await _responseHandler.HandleApiCall(_agentBookingDetailsApi.ValidateGuestProducts(request),onError);


        }

        public async Task UpdatePrimaryContactDetails(PrimaryGuestBookingDetails primaryContactDetails)
        {
            _state.BookingDetails.PrimaryContactDetails = primaryContactDetails;
            Publish(BasketEvents.PrimaryContactDetailsUpdated);
        }

        public async Task<DateTimeOffset> UpdateArrivalDate(DateTimeOffset arrivalDate)
        {
            // The value is stored exactly as given, with no cut to midnight as in CreateBasket.
            _state.BookingDetails.TravelDate = arrivalDate;
            Publish(BasketEvents.ArrivalDateUpdated);
            return _state.BookingDetails.TravelDate;
        }

        public async Task<BookingDetails> CreateBooking()
        {
            await RunAsync(async () =>
            {
                // Sends the local basket and replaces it with what the server returns. Unlike the
                // load methods, this publishes no event.
                var bookingDetails = await _responseHandler.HandleApiCall(_agentBookingDetailsApi.CreateBooking(_state.BookingDetails));

                if (bookingDetails is not null)
                {
                    _state.BookingDetails = bookingDetails;
                }
            });

            return _state.BookingDetails;
        }
        
        public async Task<BookingDetails> GetBooking(string bookingId)
        {
            await RunAsync(async () =>
            {
                var bookingDetails = await _responseHandler.HandleApiCall(_agentBookingDetailsApi.GetBookingDetails(bookingId));

                if (bookingDetails is not null)
                {
                    _state.BookingDetails = bookingDetails;
                    Publish(BasketEvents.BasketLoaded);
                }
            });

            return _state.BookingDetails;
        }
        
        public async Task<BookingDetails> GetFlatBooking(string bookingId)
        {
            await RunAsync(async () =>
            {
                // Same as GetBooking except for the API endpoint used.
                var bookingDetails = await _responseHandler.HandleApiCall(_agentBookingDetailsApi.GetFlatBookingDetails(bookingId));

                if (bookingDetails is not null)
                {
                    _state.BookingDetails = bookingDetails;
                    Publish(BasketEvents.BasketLoaded);
                }
            });

            return _state.BookingDetails;
        }
        

        public Task<BookingDetails> UpdateBooking()
        {
            return SaveBooking();
        }

        public async Task<BookingDetails> ConfirmBooking(Func<Response<BookingDetails>, Task> onError)
        {
            BookingDetails bookingDetails = null;

            await RunAsync(async () =>
            {
                // Cancels any save still in flight before the confirm request is sent.
                CancelIncompleteSaveRequest();

                // BookingConfirmed is published from the success callback, and failures go to the
                // caller's onError.
                bookingDetails = await _responseHandler.HandleApiCall(_agentBookingDetailsApi.TryUpdateAndConfirmBooking(_state.BookingDetails),onError,null, async (BookingDetails response) => 
                    {
                        Publish(BasketEvents.BookingConfirmed);
                    }
                );

                if (bookingDetails is not null)
                {
                    _state.BookingDetails = bookingDetails;
                }
            });

            // Returns the API result, or null on failure, rather than the state's BookingDetails
            // as the other methods do.
            return bookingDetails;
        }

        public async Task<BookingDetails> DeleteBooking()
        {
            await RunAsync(async () =>
            {
                CancelIncompleteSaveRequest();
                // The Cancelled status is written to local state before the request and stays
                // there even if the delete call fails.
                _state.BookingDetails.Status = BookingStatus.Cancelled;
                var bookingDetails = await _responseHandler.HandleApiCall(_agentBookingDetailsApi.DeleteBooking(_state.BookingDetails));
                if (bookingDetails is not null)
                {
                    _state.BookingDetails = bookingDetails;
                }
            });

            return _state.BookingDetails;
        }

        public async Task<BookingDetails> MoveToDraft()
        {
            // Draft is set locally before saving, so AddProducts matches lines the Draft way even
            // if the save fails.
            _state.BookingDetails.Status = BookingStatus.Draft;
            return await SaveBooking();
        }

        public async Task<Response<VariantsForGuestProductsInfo>> GetValidVariantsForGuestProducts(VariantsForGuestProductsRequest request)
        {
            // Skips RunAsync and the response handler, and hands back the raw Response.
            return await _agentBookingDetailsApi.GetVariantsForGuestProducts(request);
        }

        private async Task<BookingDetails> SaveBooking()
        {
            if (_state.BookingDetails is null)
            {
                return _state.BookingDetails;
            }


            await RunAsync(async () =>
            {
                // Cancelling first means the token read on the next line comes from the fresh
                // source, and only the previous request is aborted.
                CancelIncompleteSaveRequest();

                var bookingDetails = await _responseHandler.HandleApiCall(SaveBookingApiCall(_state.BookingDetails, _saveBookingRequestCTS.Token));
                if (bookingDetails is not null)
                {
                    _state.BookingDetails = bookingDetails;
                    // Only a successful save replaces the basket and raises BasketUpdated.
                    Publish(BasketEvents.BasketUpdated);
                }
            });

            return _state.BookingDetails;
        }

        public async Task<List<BookingProductPriceChangeSummary>> UpdateBasketPricing()
        {
            var priceSummary = new List<BookingProductPriceChangeSummary>();

            if (_state.BookingDetails is null)
            {
                return priceSummary;
            }


            await RunAsync(async () =>
            {
                // Supersedes any pricing request still running, in the same way as for saves.
                CancelIncompleteUpdateBasketPricingRequest();

                var basketPricing = await _responseHandler.HandleApiCall(UpdateBasketPricing(_state.BookingDetails, _updateBasketPricingRequestCTS.Token));
                if (basketPricing is not null)
                {
                    // Only SynchronizePricing changes state here, and only when the API returned a
                    // non-null result.
                    priceSummary = SynchronizePricing(basketPricing);
                }
            });

            return priceSummary;
        }

        /// <summary>
        /// Applies returned unit prices to matching basket lines and returns one change entry per
        /// variant. A line matches only if its reference and its quantity both equal the response,
        /// so a line whose quantity changed after the request is skipped. For example, two guests
        /// holding the same variant moving from 10 to 12 both get 12, and the summary holds a
        /// single 10→12 entry.
        /// </summary>
        private List<BookingProductPriceChangeSummary> SynchronizePricing(IEnumerable<BasketLinePriceResponse> basketPricing)
        {
            var priceSummary = new List<BookingProductPriceChangeSummary>();

            foreach (var basketLinePrice in basketPricing)
            {
                if (basketLinePrice.UnitPrice is not null)
                {
                    var guest = _state.BookingDetails.GuestBookingDetails.FirstOrDefault(g => g.ProductDetails.Any(p => p.BasketLineReference == basketLinePrice.LineId));
                    var matchingProductDetail = guest?.ProductDetails.FirstOrDefault(p => p.BasketLineReference == basketLinePrice.LineId && p.Quantity == basketLinePrice.Quantity);

                    if (matchingProductDetail is not null &&
                        matchingProductDetail.UnitPrice != basketLinePrice.UnitPrice)
                    {
                        var previousPrice = matchingProductDetail.UnitPrice;
                        matchingProductDetail.UnitPrice = basketLinePrice.UnitPrice.Value;

                        // The first change seen for a variant is the one reported, and later lines
                        // of that variant update prices silently.
                        if (!priceSummary.Any(p => p.VariantId == matchingProductDetail.VariantId))
                        {
                            priceSummary.Add(new BookingProductPriceChangeSummary
                            {
                                VariantId = matchingProductDetail.VariantId,
                                ProductName = matchingProductDetail.ProductFullName,
                                PastPrice = previousPrice,
                                CurrentPrice = basketLinePrice.UnitPrice.Value
                            });
                        }
                    }

                }
            }
            // The old total is kept before recomputing, and this runs even when no price changed.
            _state.BookingDetails.RecordedTotal = _state.BookingDetails.Total;
            _state.BookingDetails.Total = _state.BookingDetails.GetBookingTotal();
            return priceSummary;
        }
        
        private void CancelIncompleteUpdateBasketPricingRequest()
        {
            // A CancellationTokenSource token can always be cancelled, so every call cancels the
            // current source and replaces it.
            if (_updateBasketPricingRequestCTS.Token.CanBeCanceled)
            {
                _updateBasketPricingRequestCTS.Cancel();
                _updateBasketPricingRequestCTS = new CancellationTokenSource();
            }
        }

        private void CancelIncompleteSaveRequest()
        {
            if (_saveBookingRequestCTS.Token.CanBeCanceled)
            {
                _saveBookingRequestCTS.Cancel();
                _saveBookingRequestCTS = new CancellationTokenSource();
            }
        }

        private Task<Response<BookingDetails>> SaveBookingApiCall(BookingDetails bookingDetails, System.Threading.CancellationToken cancellationToken)
        {
            // Sends the whole basket as a PUT, and the given token lets a later save abort this
            // one.
            return _cphttpClientCaller.SendWithCancellationTokenAsync<BookingDetails, Response<BookingDetails>>(HttpMethod.Put, "/api/ViewModel/AgentBookingDetails/Booking", bookingDetails, cancellationToken);
        }

        private Task<Response<IEnumerable<BasketLinePriceResponse>>> UpdateBasketPricing(BookingDetails bookingDetails, System.Threading.CancellationToken cancellationToken)
        {
            // Posts the basket for repricing, and the response lists a price per basket line keyed
            // by LineId.
            return _cphttpClientCaller.SendWithCancellationTokenAsync<BookingDetails, Response<IEnumerable<BasketLinePriceResponse>>>(HttpMethod.Post, "/api/ViewModel/AgentBookingDetails/Pricing", bookingDetails, cancellationToken);
        }
    }
}
