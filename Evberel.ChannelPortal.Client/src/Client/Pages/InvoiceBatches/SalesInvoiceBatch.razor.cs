/*
 * Shows the bookings of one invoice batch, chosen by the BatchId route value, and lets the user
 * change their statuses. On initialization it adds a breadcrumb, subscribes to navigation changes
 * and to invoice events on the global service layer, then loads a page of bookings and the batch
 * header under _activityMonitor. Paging and sorting are read from the current URL, so every
 * location change runs Search again. When the service layer raises BookingsStatusChanged or
 * InvoiceUpdated, ReloadTable refetches the header and bookings. Dispose removes both
 * subscriptions.
 */
using Evberel.ChannelPortal.Client.Services;
using Evberel.ChannelPortal.Client.Shared.Components.Atoms;
using Evberel.ChannelPortal.Client.Shared.Components.Molecules;
using Evberel.ChannelPortal.Client.Shared.Helpers;
using Evberel.ChannelPortal.Client.Shared.Layouts;
using Evberel.ChannelPortal.Client.State;
using Evberel.ChannelPortal.Client.State.Invoice;
using Evberel.ChannelPortal.Client.State.Pattern;
using Evberel.ChannelPortal.Client.State.Product;
using Evberel.ChannelPortal.Components.Client;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Evberel.ChannelPortal.ViewModel.Shared.Models.Invoice;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.Localization;
using TraderX.Core.Essentials.Shared.Services;
using TraderX.Core.SearchReaderPattern;
using TraderX.Core.Shared.Client.StateManagement;

namespace Evberel.ChannelPortal.Client.Pages.InvoiceBatches;

[Authorize]
[Route("/sales/invoicebatch/{BatchId}")]
[Layout(typeof(MainLayout))]
public partial class SalesInvoiceBatch : IDisposable
{
    [Inject] private BreadcrumbsHandler _breadcrumbsHandler { get; set; }
    [Inject] private NavigationManager _navigationManager { get; set; }
    [Inject] private GlobalServiceLayer _globalServiceLayer { get; set; }
    [Inject] private InvoiceService _invoiceService { get; set; }
    [Inject] private ICultureProvider _cultureProvider { get; set; }
    [Inject] private IStringLocalizer<SalesInvoiceBatch> _localizer { get; set; }
    [Parameter] public string BatchId { get; set; }
    /// <summary>
    /// Loading and status updates use separate monitors, so each busy state is tracked on its own.
    /// </summary>
    private ActivityMonitor _activityMonitor = new ActivityMonitor();
    private ActivityMonitor _updateBatchActivityMonitor = new ActivityMonitor();
    
    private SearchResult<BookingIndex> _searchResult = new SearchResult<BookingIndex>();
    private InvoiceIndex _invoice = new InvoiceIndex();
    
    /// <summary>
    /// Set only by UpdateSelectedBookingIds and null until that runs; UpdateBookingsStatus sends it
    /// unchanged.
    /// </summary>
    public List<string> _selectedBookingIds { get; set; }

    private string _pageTitle => _localizer["Invoice Batch"];

    private List<KeyValuePair<string, string>> _items { get; set; }

    private readonly string _show =
        "BookingNumber,AgentReferenceNumber,TravelDate,Status,PrimaryContactDetails,PrimaryContactName,NumberOfGuests,Total";

    protected override async Task OnInitializedAsync()
    {
        // The crumb stores the full current URI, query string included, so it leads back to the
        // same page and sort order.
        _breadcrumbsHandler.Add(new KeyValuePair<string, string>(_pageTitle, _navigationManager.Uri));
        _items = _breadcrumbsHandler.List();
        // Paging or sorting only changes the query string, so this component stays alive and
        // learns of the change through this event.
        _navigationManager.LocationChanged += HandleLocationChanged;
        await _activityMonitor.RunTask(InitializePage());
        await base.OnInitializedAsync();
    }


    private async Task InitializePage()
    {
        // The event subscription is made before the loads, so a Dispose that comes while they run
        // removes it. Bookings are searched before the batch header is fetched.
        _globalServiceLayer.Subscribe(ReloadTable, 
            InvoiceEvents.BookingsStatusChanged,
            InvoiceEvents.InvoiceUpdated);
        await Search();
        _invoice = await _invoiceService.GetInvoiceBatchById(BatchId);
    }

    /// <summary>
    /// Declared async void to fit the service layer callback, so no caller sees its exceptions. The
    /// store argument is ignored, and here the header is refetched before the search.
    /// </summary>
    private async void ReloadTable(IStore store)
    {
        _invoice = await _invoiceService.GetInvoiceBatchById(BatchId);
        await Search();
    }
    
    private async Task Search()
    {
        // The page number, sort field and sort direction are taken from the query string.
        var parameters = _navigationManager.GetSearchParametersFromUrl();

        // Only the exact text "Asc" sorts ascending; any other value, or none, sorts descending.
        // An empty sortBy falls back to "Id". The batch id goes in as SearchPattern, and the page
        // size is always 10.
        _searchResult = await _invoiceService.SearchBookingsByInvoiceId(new InvoiceBookingSearchRequest
        {
            Page = parameters.page,
            PageSize = 10,
            SortDirection = parameters.sortDirection == "Asc"
                ? BookingSearchSortDirection.Ascending
                : BookingSearchSortDirection.Descending,
            SearchPattern = BatchId,
            SortField = string.IsNullOrEmpty(parameters.sortBy) ? "Id" : parameters.sortBy
        });
        // Needed because Search also runs from event handlers that are outside Blazor's own render
        // cycle.
        StateHasChanged();
    }

    public async Task UpdateBookingsStatus(BookingStatus status)
    {
        // Only the selected bookings change. Nothing here reloads the table; it refreshes through
        // ReloadTable or a navigation.
        await _updateBatchActivityMonitor.RunTask(_invoiceService.UpdateBookingStatuses(
            new UpdateInvoiceBookingsRequest
            {
                BatchId = BatchId,
                BookingIds = _selectedBookingIds,
                Status = status
            }));
    }

    public async Task UpdateAllBookings(BookingStatus status)
    {
        // Only WaitingPayment and Paid act on the whole batch, which is sent as a one-item list;
        // any other status does nothing.
        switch (status)
        {
            case BookingStatus.WaitingPayment:
                await _updateBatchActivityMonitor.RunTask(_invoiceService.MarkBatchAsWaitingPayment(new List<string>()
                {
                    BatchId
                }));
                break;
            case BookingStatus.Paid:
                await _updateBatchActivityMonitor.RunTask(_invoiceService.MarkBatchAsPaid(new List<string>()
                {
                    BatchId
                }));
                break;
        }
    }
    
    
    /// <summary>
    /// Rows are keyed by booking Id, the same ids that the selection passes to
    /// UpdateSelectedBookingIds.
    /// </summary>
    private string GetRowId(BookingIndex item) => item.Id;

    private void UpdateSelectedBookingIds(List<string> ids)
    {
        _selectedBookingIds = ids;
    }

    private async void HandleLocationChanged(object? sender, LocationChangedEventArgs args)
    {
        // Runs under the same monitor as the first load, and the render that follows also shows
        // that monitor's finished state.
        await _activityMonitor.RunTask(Search());
        StateHasChanged();
    }
    
    public void Dispose()
    {
        _navigationManager.LocationChanged -= HandleLocationChanged;
        // The handler and both event names must match the Subscribe call exactly, or the
        // subscription stays in place.
        _globalServiceLayer.Unsubscribe(ReloadTable, 
            InvoiceEvents.BookingsStatusChanged,
            InvoiceEvents.InvoiceUpdated);
    }
}
