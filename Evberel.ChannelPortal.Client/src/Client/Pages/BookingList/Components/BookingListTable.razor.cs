/*
 * Keeps a booking table's filters, search term, sort and page in the page address and searches
 * from whatever the address holds. On first load and on each later address change within the same
 * path, HandleSearch decodes the address, builds a BookingSearchRequest and passes it to the
 * parent's Search delegate. User actions such as Enter or Refresh never search directly; they
 * write the current filters into a new address, and the navigation they cause triggers the search.
 * The LocationChanged subscription made on initialisation is removed in Dispose.
 */
using Evberel.ChannelPortal.ViewModel.Shared.Extensions;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Evberel.ChannelPortal.ViewModel.Shared.Models.Enums;
using Evberel.ChannelPortal.ViewModel.Shared.Models.Table;
using Evberel.ChannelPortal.ViewModel.Shared.StateManagement.Services;
using TraderX.Core.Shared.Client.StateManagement;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace Evberel.ChannelPortal.Client.Pages.BookingList.Components
{
    public partial class BookingListTable : IDisposable
    {
        [Inject] private BootstrapService _bootstrapService { get; set; } = null!;
        [Inject] private NavigationManager _navigationManager { get; set; } = null!;
        [Inject] private IStringLocalizer<BookingListTable> _localizer { get; set; } = null!;
        /// <summary>
        /// By default no row has its selection disabled; the parent can pass a rule per booking.
        /// </summary>
        [Parameter] public Func<BookingIndex, bool> DisableRowSelectionFunc { get; set; } = _ => false;

        [Parameter] public RenderFragment TableContent { get; set; }
        [Parameter] public RenderFragment MiddleContent { get; set; }

        [Parameter] public string Show { get; set; } = string.Empty;
        [Parameter] public Func<BookingSearchRequest, Task<BookingSearchResult>> Search { get; set; } = null!;
        [Parameter] public EventCallback<List<string>> SelectionChanged { get; set; }

        /// <summary>
        /// Wraps each search run, both on first load and on address changes.
        /// </summary>
        private ActivityMonitor _activityMonitor = new();

        private BookingSearchResult _searchResult = new();
        ChannelPortalBookingConfiguration _channelPortalBookingConfig { get; set; }

        private List<BookingStatus> _appliedBookingStatusFilters = new List<BookingStatus>();
        private DateTime? _appliedTravelDateFromFilter = null;
        private DateTime? _appliedTravelDateToFilter = null;
        private string _appliedReferenceNumberFilter = null;
        private string _searchTerm = null;

        private const string _bookingStatusFilterKey = "status";
        private const string _travelDateFromFilterKey = "travelDateFrom";
        private const string _travelDateToFilterKey = "travelDateTo";
        private const string _referenceNumberFilterKey = "reference";
        // Dates go into the address in one form whatever the browser's culture, so TryParse reads
        // them back.
        private const string _dateFormat = "yyyy-MM-dd";
        /// <summary>
        /// Captured once on initialisation; address changes to any other path are ignored by
        /// HandleLocationChanged.
        /// </summary>
        private string _path;
        /// <summary>
        /// Holds the request of the most recently started search; HandleSearch compares against it
        /// by reference to discard late results.
        /// </summary>
        private BookingSearchRequest _latestRequest;

        protected override async Task OnInitializedAsync()
        {
            _path = new Uri(_navigationManager.Uri).AbsolutePath;
            _navigationManager.LocationChanged += HandleLocationChanged;
            // The configuration is loaded before the first search, so HighlightBooking has its
            // warning threshold when rows are first returned.
            _channelPortalBookingConfig = (await _bootstrapService.BootstrapInfoWrapper.LazyGet()).ChannelPortalBookingConfiguration;
            await _activityMonitor.RunTask(HandleSearch());
            await base.OnInitializedAsync();
        }


        /// <summary>
        /// Only Incomplete and PendingPayment bookings can be highlighted; every other status gets
        /// an empty highlight with no column entries.
        /// </summary>
        public TableRowHighlight HighlightBooking(BookingIndex booking)
        {
            if (booking.Status != BookingStatus.Incomplete && booking.Status != BookingStatus.PendingPayment)
            {
                return new TableRowHighlight();
            }

            var tableColumnHighlights = new List<TableColumnHighlight>();

            //Compare the date to the date check.
            if (booking.TravelDate.CalendarDayIsWithinDaysFromNow(_channelPortalBookingConfig.TimeWarningThresholdDays) || booking.TravelDate < DateTime.Now)
            {
                int daysDifference = booking.TravelDate.GetCalendarDayDifference(DateTime.Now);
                // For example, a difference of 3 gives "in 3 days", 1 gives "in 1 day", 0 gives
                // "in less than 24 hours", and any negative value gives "in the past. ".
                string dateMessage = daysDifference switch // Use a switch expression to determine the string based on the number of days
                {
                    0 => $"in less than 24 hours",
                    1 => $"in {daysDifference} day",
                    < 0 => $"in the past. ",
                    _ => $"in {daysDifference} days"
                };

                tableColumnHighlights.Add(new TableColumnHighlight() { HighlightMessage = dateMessage, ColumnName = "TravelDate" });
            }
            if (booking.Status == BookingStatus.PendingPayment)
            {
                // PendingPayment bookings always get one extra entry with no column and no
                // message, even when the travel date is not near.
                tableColumnHighlights.Add(new TableColumnHighlight() { HighlightMessage = string.Empty, ColumnName = string.Empty });
            }
            return new TableRowHighlight() { ColumnHighlights = tableColumnHighlights };
        }

        private async void HandleLocationChanged(object sender, LocationChangedEventArgs args)
        {
            // Following a link out of the list raises this before the list is disposed; searching
            // then would write the list's default filters into the next page's address.
            if (new Uri(args.Location).AbsolutePath != _path)
                return;
            // Same-path changes include those made by ApplySearchFilters, so every filter change,
            // sort or page change in the address leads here.
            await _activityMonitor.RunTask(HandleSearch());
            StateHasChanged(); // Re-render the component in case the URL affects the view.
        }

        private async Task HandleSearch()
        {
            // The list is reused across searches, so it is emptied first; otherwise statuses from
            // earlier addresses would pile up.
            _appliedBookingStatusFilters.Clear(); //Reset the filters , no need to reserve the state here.

            var searchParams = SearchExtensions.GetSearchParametersFromUrl(_navigationManager);
            var searchTerm = searchParams.searchTerm;
            var page = searchParams.page;
            var sortBy = searchParams.sortBy;
            var sortDirection = searchParams.sortDirection;

            var decodedFilters = SearchExtensions.DecodeFiltersFromUrl(_navigationManager);
            var applyDefaultFilters = decodedFilters.Item1;
            var filtersDecoded = decodedFilters.Item2;

            // When the address asks for defaults, no search runs here: the defaults are written
            // into a new address, and the LocationChanged raised by that navigation calls
            // HandleSearch again with filters to decode.
            if (applyDefaultFilters)
            {
                var filters = new Dictionary<string, string>();
                var bookingStatuses = new List<BookingStatus>
                    {
                        BookingStatus.Incomplete,
                        BookingStatus.PendingPayment,
                        BookingStatus.OnTrip,
                        BookingStatus.CollectDetails,
                        BookingStatus.DataCaptured
                    };

                filters.Add(_travelDateFromFilterKey, DateTime.Now.Date.ToString(_dateFormat));
                // Enum names are joined with "+", for example "Incomplete+PendingPayment", and are
                // split on "+" again when read back.
                filters.Add(_bookingStatusFilterKey, string.Join("+", bookingStatuses));

                ApplySearchFilters(filters);
                return;
            }

            // Now you can handle the filters
            var travelDateFrom = filtersDecoded.FirstOrDefault(f => f.Key == _travelDateFromFilterKey);
            var travelDateTo = filtersDecoded.FirstOrDefault(f => f.Key == _travelDateToFilterKey);
            var bookingStatus = filtersDecoded.FirstOrDefault(f => f.Key == _bookingStatusFilterKey);
            var bookingReferenceNumber = filtersDecoded.FirstOrDefault(f => f.Key == _referenceNumberFilterKey);


            if (bookingStatus != null)
            {
                // Entries that do not parse as a BookingStatus are skipped without error, so
                // "OnTrip+Unknown" yields only OnTrip; an empty list is sent if none parse.
                foreach (var value in bookingStatus.Value.Split("+").Select(v => v.Trim()))
                {
                    if (Enum.TryParse(value, out BookingStatus status))
                    {
                        _appliedBookingStatusFilters.Add(status);
                    }
                }
            }

            // A missing or unparseable date leaves that bound null, so the search has no limit on
            // that side.
            _appliedTravelDateFromFilter = DateTime.TryParse(travelDateFrom?.Value, out var fromDate) ? fromDate : null;
            _appliedTravelDateToFilter = DateTime.TryParse(travelDateTo?.Value, out var toDate) ? toDate : null;
            // A missing reference becomes an empty string rather than null.
            _appliedReferenceNumberFilter = bookingReferenceNumber?.Value ?? string.Empty;

            var request = new BookingSearchRequest
            {
                SearchPattern = searchTerm,
                SortField = string.IsNullOrEmpty(sortBy) ? "TravelDate" : sortBy,
                SortDirection = sortDirection == "Desc" ? BookingSearchSortDirection.Descending : BookingSearchSortDirection.Ascending,
                Page = page,
                PageSize = 10,
                Filters = new BookingSearchFilters
                {
                    Statuses = _appliedBookingStatusFilters,
                    TravelDateFrom = _appliedTravelDateFromFilter,
                    TravelDateTo = _appliedTravelDateToFilter,
                    BookingReference = _appliedReferenceNumberFilter
                }
            };
            // Kept so that ApplyCurrentSearchFilters can carry the same search term into the next
            // address.
            _searchTerm = searchTerm;
            _latestRequest = request;
            var searchResult = await Search(request);
            // A search started later for a newer address has replaced the request; this older
            // result is dropped so it can't overwrite the newer one.
            if (request == _latestRequest)
                _searchResult = searchResult;
            //The filters are already applied no need to update the url.
        }

        /// <summary>
        /// Rebuilds the address from the filters last read by HandleSearch, keeping the address's
        /// current sort and search term; a null date becomes a null value, which ApplySearchFilters
        /// removes from the address.
        /// </summary>
        private void ApplyCurrentSearchFilters()
        {
            var filters = new Dictionary<string, string>();
            filters.Add(_travelDateFromFilterKey, _appliedTravelDateFromFilter?.ToString(_dateFormat));
            filters.Add(_travelDateToFilterKey, _appliedTravelDateToFilter?.ToString(_dateFormat));
            filters.Add(_bookingStatusFilterKey, string.Join("+", _appliedBookingStatusFilters));

            var searchParams = SearchExtensions.GetSearchParametersFromUrl(_navigationManager);
            var sortBy = searchParams.sortBy;
            var sortDirection = searchParams.sortDirection;
            ApplySearchFilters(filters, _searchTerm, sortBy, sortDirection);
        }
        /// <summary>
        /// Each helper call receives the address built so far and returns the extended one, so
        /// changes accumulate in order across the filters before navigation; it adds a history
        /// entry rather than replacing the current one.
        /// </summary>
        private void ApplySearchFilters(Dictionary<string, string> filters, string? searchTerm = null, string? sortBy = null, string? sortDirection = null)
        {
            string url = string.Empty;

            // Handle filters
            foreach (var filter in filters)
            {
                // Null or empty values remove that key, so a cleared date or an empty status list
                // drops out of the address instead of being written blank.
                if (string.IsNullOrEmpty(filter.Value))
                {
                    url = SearchExtensions.RemoveFilterFromUrl(_navigationManager, filter.Key, url);
                    continue;
                }
                url = SearchExtensions.AddFilterToUrl(_navigationManager, filter.Key, filter.Value, url);
            }

            // Always reset to page 1 when applying new filters
            const int resetPage = 1;
            // Any filter change sends the user back to page 1, since the old page number may not
            // exist in the new result set.
            url = SearchExtensions.UpdateSearchParametersForUrl(_navigationManager, searchTerm, resetPage, sortBy, sortDirection, url);

            // Navigate to the new URL
            _navigationManager.NavigateTo(url, forceLoad: false, replace: false);
        }

        public void Enter(KeyboardEventArgs e)
        {
            // Both the main and keypad Enter keys apply the filters; all other keys are ignored.
            if (e.Code is "Enter" or "NumpadEnter")
            {
                ApplyCurrentSearchFilters();
            }
        }


        /// <summary>
        /// Re-navigates with the current filters instead of calling Search, so the result passes
        /// through the same address-driven path.
        /// </summary>
        public void Refresh()
        {
            ApplyCurrentSearchFilters();
        }

        private void SelectedIdsChanged(List<string> ids)
        {
            // The call is not awaited, so this method returns before the parent's handler
            // finishes.
            SelectionChanged.InvokeAsync(ids);
        }

        public void Dispose()
        {
            // The NavigationManager outlives this component; without unsubscribing, address
            // changes would keep starting searches for a disposed table.
            _navigationManager.LocationChanged -= HandleLocationChanged;
        }
    }
}
