/*
 * Runs invoice-batch and booking operations for the client through an injected batching API,
 * routing every call through a response handler inside the inherited RunAsync. The three write
 * operations share one sequence: call the API, show an error banner from the error callback,
 * return early on a null or empty result, and otherwise publish an invoice event before showing a
 * success banner. The three read operations pass the handler's result straight back with no
 * banners or events. State is an InvoiceState record held in the inherited _state and rebuilt
 * through SetState whenever a new StoreState arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evberel.ChannelPortal.Client.Services;
using Evberel.ChannelPortal.Client.State.Pattern;
using Evberel.ChannelPortal.Client.State.Product;
using Evberel.ChannelPortal.Components.Client;
using Evberel.ChannelPortal.Components.Shared;
using Evberel.ChannelPortal.ViewModel.Shared.Api;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Evberel.ChannelPortal.ViewModel.Shared.Models.Invoice;
using Microsoft.Extensions.Localization;
using TraderX.Core.SearchReaderPattern;

namespace Evberel.ChannelPortal.Client.State.Invoice;

/// <summary>
/// Client state service for invoice batches; subscribers learn about successful changes through
/// InvoiceEvents published via the base class rather than from the returned lists.
/// </summary>
public class InvoiceService : ServiceBase<InvoiceState>
{
    /// <summary>
    /// Only the service layer goes to the base class; the other four dependencies are stored in
    /// fields and used by the API-calling methods.
    /// </summary>
    public InvoiceService(GlobalServiceLayer serviceLayer,
                          IInvoiceBatchingApi invoiceBatchingApi,
                          ResponseHandler responseHandler,
                          IEvberelBannerService bannerService,
                          IStringLocalizer<InvoiceService> localizer)
        : base(serviceLayer)
    {
        _invoiceBatchingApi = invoiceBatchingApi;
        _responseHandler = responseHandler;
        _bannerService = bannerService;
        _localizer = localizer;
    }

    /// <summary>
    /// Builds the next state from the current _state with a record with-expression, so only
    /// StoreState is replaced and every other InvoiceState property is carried over unchanged.
    /// </summary>
    public override Func<StoreState, InvoiceState> SetState => storeState => _state with
                                                                             {
                                                                                 StoreState = storeState
                                                                             };

    /// <summary>
    /// Returns the current _state reference as it stands, with no new record built.
    /// </summary>
    public InvoiceState GetState()
        => _state;

    /// <summary>
    /// Marks the given batches as paid and returns the updated invoice indexes. A null or empty
    /// list means nothing was confirmed, and no event or success banner follows.
    /// </summary>
    public async Task<List<InvoiceIndex>?> MarkBatchAsPaid(List<string> batchIds)
        => await RunAsync(async () =>
                          {
                              var response = await _responseHandler.HandleApiCall(_invoiceBatchingApi.MarkBatchAsPaid(batchIds),
                                                                                  null,
                                                                                  async response =>
                                                                                  {
                                                                                      // Shows the first server error if there is one; when
                                                                                      // Errors is null or empty, FirstOrDefault or the
                                                                                      // null-conditional yields null and the localized
                                                                                      // fallback text is shown. The 1000 value is passed
                                                                                      // as the banner Timeout.
                                                                                      await _bannerService.Open(new BannerRequest
                                                                                                                {
                                                                                                                    BannerVariant = BannerVariant.Error,
                                                                                                                    Message       = response.Errors?.FirstOrDefault() ?? _localizer["An error occurred while marking the batch as paid."].Value,
                                                                                                                    Timeout       = 1000
                                                                                                                });
                                                                                  });

                              // This guard keeps listeners from refreshing when nothing changed:
                              // for example, an empty list returns right away, skipping both
                              // Publish and the success banner.
                              if (response is null || !response.Any())
                              {
                                  return response;
                              }

                              // The event is published before the success banner is awaited, so
                              // subscribers are notified even while the banner is still opening.
                              Publish(InvoiceEvents.InvoiceUpdated);

                              await _bannerService.Open(new BannerRequest
                                                        {
                                                            BannerVariant = BannerVariant.Success,
                                                            Message       = _localizer["Successfully marked the batch as paid."].Value,
                                                            Timeout       = 1000
                                                        });

                              return response;
                          });

    /// <summary>
    /// Same sequence as MarkBatchAsPaid, but it calls the waiting-payment endpoint and uses its own
    /// error and success messages.
    /// </summary>
    public async Task<List<InvoiceIndex>?> MarkBatchAsWaitingPayment(List<string> batchIds)
        => await RunAsync(async () =>
                          {
                              var response = await _responseHandler.HandleApiCall(_invoiceBatchingApi.MarkBatchAsWaitingPayment(batchIds),
                                                                                  null,
                                                                                  async response =>
                                                                                  {
                                                                                      await _bannerService.Open(new BannerRequest
                                                                                                                {
                                                                                                                    BannerVariant = BannerVariant.Error,
                                                                                                                    Message       = response.Errors?.FirstOrDefault() ?? _localizer["An error occurred while marking the batch as waiting payment"].Value,
                                                                                                                    Timeout       = 1000
                                                                                                                });
                                                                                  });

                              // A null or empty result is returned unchanged, without an event or
                              // success banner.
                              if (response is null || !response.Any())
                              {
                                  return response;
                              }

                              Publish(InvoiceEvents.InvoiceUpdated);

                              await _bannerService.Open(new BannerRequest
                                                        {
                                                            BannerVariant = BannerVariant.Success,
                                                            Message       = _localizer["Successfully marked the batch as waiting payment."].Value,
                                                            Timeout       = 1000
                                                        });

                              return response;
                          });

    /// <summary>
    /// Read-only search with no error callback, so any error reporting comes from whatever
    /// HandleApiCall does without one. The null-forgiving operator only affects compiler nullable
    /// analysis and checks nothing at runtime.
    /// </summary>
    public async Task<SearchResult<InvoiceIndex>> SearchInvoiceBatches(InvoiceBookingSearchRequest request)
        => await RunAsync(async () => await _responseHandler.HandleApiCall(_invoiceBatchingApi.SearchInvoiceBatches(request)))!;

    /// <summary>
    /// Fetches one batch's information by id; like the other reads it publishes no event and opens
    /// no banner.
    /// </summary>
    public async Task<InvoiceIndex> GetInvoiceBatchById(string invoiceBatchId)
        => await RunAsync(async () => await _responseHandler.HandleApiCall(_invoiceBatchingApi.GetBatchInformationByBatchId(invoiceBatchId)))!;

    /// <summary>
    /// Searches the bookings that belong to an invoice batch, reusing the same request type as the
    /// batch search.
    /// </summary>
    public async Task<SearchResult<BookingIndex>> SearchBookingsByInvoiceId(InvoiceBookingSearchRequest request)
        => await RunAsync(async () => await _responseHandler.HandleApiCall(_invoiceBatchingApi.SearchBookingsByInvoiceBatchId(request)))!;

    /// <summary>
    /// Updates booking statuses with the same call, guard and banner sequence as the batch methods.
    /// The returned list holds invoice indexes, not bookings.
    /// </summary>
    public async Task<List<InvoiceIndex>?> UpdateBookingStatuses(UpdateInvoiceBookingsRequest request)
        => await RunAsync(async () =>
                          {
                              var response = await _responseHandler.HandleApiCall(_invoiceBatchingApi.UpdateBookingStatuses(request),
                                                                                  null,
                                                                                  async response =>
                                                                                  {
                                                                                      await _bannerService.Open(new BannerRequest
                                                                                                                {
                                                                                                                    BannerVariant = BannerVariant.Error,
                                                                                                                    Message       = response.Errors?.FirstOrDefault() ?? _localizer["An error occurred while attempting to update bookings."].Value,
                                                                                                                    Timeout       = 1000
                                                                                                                });
                                                                                  });

                              // An empty or null response returns early, so BookingsStatusChanged
                              // is raised only when at least one index comes back.
                              if (response is null || !response.Any())
                              {
                                  return response;
                              }

                              // Publishes BookingsStatusChanged instead of InvoiceUpdated, so this
                              // change reaches listeners of that event rather than those
                              // refreshing on invoice updates.
                              Publish(InvoiceEvents.BookingsStatusChanged);

                              await _bannerService.Open(new BannerRequest
                                                        {
                                                            BannerVariant = BannerVariant.Success,
                                                            Message       = _localizer["Successfully update bookings."].Value,
                                                            Timeout       = 1000
                                                        });

                              return response;
                          });

    #region Dependencies

    /// <summary>
    /// Set once in the constructor; each API method wraps one of its calls in
    /// _responseHandler.HandleApiCall.
    /// </summary>
    private readonly IInvoiceBatchingApi            _invoiceBatchingApi;
    private readonly ResponseHandler                _responseHandler;
    /// <summary>
    /// Used for both the error banners inside the handler callbacks and the success banners after a
    /// non-empty result.
    /// </summary>
    private readonly IEvberelBannerService          _bannerService;
    /// <summary>
    /// Resolves the fallback error texts and the success messages.
    /// </summary>
    private readonly IStringLocalizer<InvoiceService> _localizer;

    #endregion
}
