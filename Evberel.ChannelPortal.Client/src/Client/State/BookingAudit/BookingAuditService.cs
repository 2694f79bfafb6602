/*
 * Searches booking audit history. It sends the request to the audit API through the response
 * handler inside RunAsync and returns the result, or null if the lambda does not assign it. Its
 * state type is only rebuilt from the store state and is not otherwise used here.
 */
using System;
using System.Threading.Tasks;
using Evberel.ChannelPortal.Client.Services;
using Evberel.ChannelPortal.Client.State.Pattern;
using Evberel.ChannelPortal.ViewModel.Shared.Api;
using Evberel.ChannelPortal.ViewModel.Shared.Models.Audit;

namespace Evberel.ChannelPortal.Client.State.BookingAudit
{
    public class BookingAuditService : ServiceBase<BookingAuditState>
    {
        private readonly IBookingAuditHistoryApi _bookingAuditHistoryApi;
        private readonly ResponseHandler _responseHandler;

        public BookingAuditService(IBookingAuditHistoryApi bookingAuditHistoryApi, GlobalServiceLayer serviceLayer, ResponseHandler responseHandler) : base(serviceLayer)
        {
            _bookingAuditHistoryApi = bookingAuditHistoryApi;
            _responseHandler = responseHandler;
        }

        /// <summary>
        /// Builds the next audit state by copying the current _state and replacing StoreState.
        /// </summary>
        public override Func<StoreState, BookingAuditState> SetState
        {
            get { return storeState => _state with { StoreState = storeState }; }
        }

        public async Task<AuditActivitySearchResult> Search(BookingAuditSearchRequest request)
        {
            // Starts as null, so a lambda that does not complete its assignment leaves the caller
            // with null.
            AuditActivitySearchResult searchResult = null;
            await RunAsync(async () => { searchResult = await _responseHandler.HandleApiCall(_bookingAuditHistoryApi.SearchBookingAudits(request)); });
            return searchResult;
        }
    }
}
