/*
 * Wraps the agent and sales booking APIs for the client. Each query or update sends its API call
 * through the response handler inside RunAsync, stores the result in a local, and returns that
 * local. If the wrapped lambda does not finish its assignment, callers get the local's initial
 * null or false. Agent calls cover details, search, upcoming invoices, confirmation and resetting
 * to draft; sales calls cover details, search and CSV export. Warning text combines a booking's
 * status and travel date with a threshold and message from the bootstrap configuration.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evberel.ChannelPortal.Client.Services;
using Evberel.ChannelPortal.Client.State.Pattern;
using Evberel.ChannelPortal.ViewModel.Shared.Api;
using Evberel.ChannelPortal.ViewModel.Shared.Extensions;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Evberel.ChannelPortal.ViewModel.Shared.StateManagement.Services;
using Microsoft.Extensions.Localization;
using TraderX.Core.Essentials.Shared.Services;

namespace Evberel.ChannelPortal.Client.State.Booking
{
    public class BookingService : ServiceBase<BookingState>
    {
        private readonly IAgentBookingDetailsApi _agentBookingDetailsApi;
        private readonly ISalesBookingDetailsApi _salesBookingDetailsApi;
        private readonly ICultureProvider _cultureProvider;
        private readonly IStringLocalizer<BookingService> _stringLocalizer;
        private readonly ResponseHandler _responseHandler;
        private readonly BootstrapService _bootstrapService;

        public BookingService(IAgentBookingDetailsApi agentBookingDetailsApi, ISalesBookingDetailsApi salesBookingDetailsApi, ICultureProvider cultureProvider, IStringLocalizer<BookingService> stringLocalizer, ResponseHandler responseHandler, BootstrapService bootstrapService, GlobalServiceLayer serviceLayer) : base(serviceLayer)
        {
            _agentBookingDetailsApi = agentBookingDetailsApi;
            _salesBookingDetailsApi = salesBookingDetailsApi;
            _cultureProvider = cultureProvider;
            _stringLocalizer = stringLocalizer;
            _responseHandler = responseHandler;
            _bootstrapService = bootstrapService;
        }

        /// <summary>
        /// Gives the base a function that builds a new state from a copy of the current _state,
        /// with only StoreState replaced.
        /// </summary>
        public override Func<StoreState, BookingState> SetState
        {
            get { return storeState => _state with { StoreState = storeState }; }
        }

        public async Task<BookingDetails?> GetAgentBookingDetails(string id)
        {
            // Starts as null so the method returns null when the lambda's assignment never
            // completes; the other query methods below follow the same pattern.
            BookingDetails? bookingDetails = null;
            await RunAsync(async () => { bookingDetails = await _responseHandler.HandleApiCall(_agentBookingDetailsApi.GetBookingDetails(id)); });
            return bookingDetails;
        }

        public async Task<BookingDetails?> GetSalesBookingDetails(string id)
        {
            BookingDetails? bookingDetails = null;
            await RunAsync(async () => { bookingDetails = await _responseHandler.HandleApiCall(_salesBookingDetailsApi.GetBookingDetails(id)); });
            return bookingDetails;
        }

        public async Task<BookingSearchResult> SearchAgentBookings(BookingSearchRequest request)
        {
            BookingSearchResult bookingSearchResult = null;
            await RunAsync(async () => { bookingSearchResult = await _responseHandler.HandleApiCall(_agentBookingDetailsApi.SearchBookings(request)); });
            return bookingSearchResult;
        }

        public async Task<BookingSearchResult> SearchSalesBookings(BookingSearchRequest request)
        {
            BookingSearchResult bookingSearchResult = null;
            await RunAsync(async () => { bookingSearchResult = await _responseHandler.HandleApiCall(_salesBookingDetailsApi.SearchBookings(request)); });
            return bookingSearchResult;
        }

        public async Task<string?> GetBookingDetailsWarningMessage(BookingDetails? bookingDetails)
        {
            // A null booking yields an empty string, unlike the null returned below for a status
            // that takes no warning.
            if (bookingDetails == null) return string.Empty;

            // The bootstrap info is awaited before the status check, so it is fetched even for
            // bookings that end up with no warning.
            var bootstrapInfo = await _bootstrapService.BootstrapInfoWrapper.LazyGet();
            var channelPortalBookingConfiguration = bootstrapInfo.ChannelPortalBookingConfiguration;

            var warningMessage = string.Empty;

            // Only Draft and ContractorConfirmed bookings can get a warning; for every other
            // status the result is null rather than empty.
            if (bookingDetails.Status != BookingStatus.Draft && bookingDetails.Status != BookingStatus.ContractorConfirmed) return null;
            // The second test also catches travel dates earlier than now that are still today,
            // which then fall into the zero-day branch.
            if (bookingDetails.TravelDate.CalendarDayIsWithinDaysFromNow(channelPortalBookingConfiguration.TimeWarningThresholdDays) || bookingDetails.TravelDate < DateTime.Now)
            {
                // Counts calendar days, so a negative value means a day before today, and 0 means
                // today.
                var daysBetween = bookingDetails.TravelDate.GetCalendarDayDifference(DateTimeOffset.Now);
                if (daysBetween < 0)
                    warningMessage += _stringLocalizer["Past travel date of {0}. This booking cannot be confirmed. ", _cultureProvider.FormatDate(bookingDetails.TravelDate, "d")];
                else
                {
                    // For example, 3 becomes "3 days", 1 becomes "1 day", and 0 becomes "Less than
                    // 24 hours".
                    var daysWarning = daysBetween switch
                    {
                        > 1 => $"{daysBetween} days",
                        1 => $"{daysBetween} day",
                        _ => "Less than 24 hours"
                    };
                    // With 3 days this appends the localized "3 days until <short date>. ", and
                    // then the configured warning text follows; past dates get neither piece.
                    warningMessage += _stringLocalizer["{0} until {1}. ", daysWarning, _cultureProvider.FormatDate(bookingDetails.TravelDate, "d")];
                    warningMessage += _stringLocalizer["{0} ", channelPortalBookingConfiguration.TimeWarningMessage];
                }
            }

            // Added whatever the travel date, so a ContractorConfirmed booking always gets at
            // least this sentence.
            if (bookingDetails.Status == BookingStatus.ContractorConfirmed)
                warningMessage += _stringLocalizer["This booking must be re-confirmed to be included in invoicing. "];

            return warningMessage;
        }

        public async Task<DateTimeOffset?> GetAgentUpcomingBookingInvoiceDateTime()
        {
            DateTimeOffset? upcomingBookingInvoiceDateTime = null;
            await RunAsync(async () => { upcomingBookingInvoiceDateTime = await _responseHandler.HandleApiCall(_agentBookingDetailsApi.GetUpcomingBookingInvoiceDateTime()); });
            return upcomingBookingInvoiceDateTime;
        }

        public async Task<BookingSearchResult> SearchAgentUpcomingInvoices(BookingSearchRequest request)
        {
            BookingSearchResult searchResult = null;
            await RunAsync(async () => { searchResult = await _responseHandler.HandleApiCall(_agentBookingDetailsApi.SearchUpcomingInvoices(request)); });
            return searchResult;
        }

        public async Task UpdateStatusToConfirmedEdit(BookingDetails bookingDetails)
        {
            // The caller's object is changed before the request is sent, so it shows
            // ContractorConfirmed even if the update does not go through.
            bookingDetails.Status = BookingStatus.ContractorConfirmed;
            await RunAsync(async () => { await _responseHandler.HandleApiCall(_agentBookingDetailsApi.UpdateBooking(bookingDetails)); });
        }

        public async Task<bool> BulkUpdateStatusToDraft(List<string> selectedBookings, Func<Response<bool>, Task> onError)
        {
            var success = false;
            // onError is handed to the response handler for failed responses; success stays false
            // unless the call's result is assigned.
            await RunAsync(async () => { success = await _responseHandler.HandleApiCall(_agentBookingDetailsApi.BulkUpdateStatusToDraft(selectedBookings), onError); });
            return success;
        }

        public async Task<BookingBulkConfirmResult> BulkConfirmBooking(List<string> selectedBookings)
        {
            BookingBulkConfirmResult confirmResult = null;
            await RunAsync(async () =>
            {
                // Only the IDs are sent; the request is built inside the lambda, so building it is
                // also covered by RunAsync.
                var confirmRequest = new BookingBulkConfirmRequest { BookingIds = selectedBookings };
                confirmResult = await _responseHandler.HandleApiCall(_agentBookingDetailsApi.BulkConfirmBooking(confirmRequest));
            });
            return confirmResult;
        }

        /// <summary>
        /// Uses the sales API, and returns null when the lambda does not assign the CSV text.
        /// </summary>
        public async Task<string> GetBookingCsvTable(BookingSearchRequest request)
        {
            string bookingCsvTable = null;
            await RunAsync(async () => { bookingCsvTable = await _responseHandler.HandleApiCall(_salesBookingDetailsApi.GetBookingCsvTable(request)); });
            return bookingCsvTable;
        }
    }
}
