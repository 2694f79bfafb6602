/*
 * Shows the agent's bookings that fall into the next invoice run, with that run's date as a
 * subtitle. OnInitializedAsync registers a breadcrumb for the current address and copies the
 * breadcrumb list before its only await, so the first render already has breadcrumbs. The invoice
 * date arrives later, and the page then re-renders with the subtitle. Rows are loaded by
 * BookingListTable through Search, which is handed to it as a callback. Each call points the
 * breadcrumb at the current address and forwards the request to BookingService.
 */
using Evberel.ChannelPortal.Client.Pages.BookingList.Components;
using Evberel.ChannelPortal.Client.Services;
using Evberel.ChannelPortal.Client.Shared.Components.Atoms;
using Evberel.ChannelPortal.Client.Shared.Helpers;
using Evberel.ChannelPortal.Client.Shared.Layouts;
using Evberel.ChannelPortal.Client.State.Booking;
using Evberel.ChannelPortal.Components.Client;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace Evberel.ChannelPortal.Client.Pages.BookingList;

/// <summary>
/// The agent's bookings due in the next invoice run (the sidebar's "Upcoming Invoices"), with the
/// date of that run in the title.
/// </summary>
[Route("/invoices")]
[Layout(typeof(MainLayout))]
[Authorize(Policy = "IsBuyerInvoiceManager")]
public class AgentUpcomingInvoices : ComponentBase
{
    [Inject] private IStringLocalizer<AgentUpcomingInvoices> _localizer { get; set; } = null!;
    [Inject] private BookingService _bookingService { get; set; } = null!;
    [Inject] private NavigationManager _navigationManager { get; set; } = null!;
    [Inject] private BreadcrumbsHandler _breadcrumbsHandler { get; set; } = null!;

    private DateTimeOffset? _invoiceDateTime;
    /// <summary>
    /// Set in OnInitializedAsync before its await, so it is filled by the time the first render
    /// reads it.
    /// </summary>
    private List<KeyValuePair<string, string>> _items = null!;
    /// <summary>
    /// Looked up through the localizer on every read, so the browser title, the breadcrumb label
    /// and the heading all use the same localized text.
    /// </summary>
    private string _pageTitle => _localizer["Upcoming Invoices"];

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, _pageTitle.AdjustTitle())));
        builder.CloseComponent();

        builder.OpenComponent<NavigationContentSetter>(3);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(navigation =>
        {
            navigation.OpenComponent<Breadcrumbs>(5);
            navigation.AddAttribute(6, "Items", _items);
            navigation.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<ChannelPortalPageTitle>(7);
        builder.AddAttribute(8, "Title", _pageTitle);
        // Null until GetAgentUpcomingBookingInvoiceDateTime has returned, so no subtitle shows
        // while loading or when the service gives null. Otherwise the offset is converted to local
        // time and written day/month/year with a 24-hour clock.
        builder.AddAttribute(9, "SubTitle", _invoiceDateTime == null ? null
            : _localizer["Next invoice run: {0}", _invoiceDateTime.Value.ToLocalTime().ToString("dd/MM/yyyy HH:mm")].Value);
        builder.CloseComponent();

        builder.OpenComponent<BookingListTable>(10);
        builder.AddAttribute(11, "Search", new Func<BookingSearchRequest, Task<BookingSearchResult>>(Search));
        // Comma-separated names of the columns the table shows. The two SimpleTableColumn entries
        // below supply custom cells for BookingNumber and TravelDate.
        builder.AddAttribute(12, "Show", "BookingNumber,AgentReferenceNumber,TravelDate,Status,PrimaryContactName,NumberOfGuests,Total");
        builder.AddAttribute(13, "TableContent", (RenderFragment)(table =>
        {
            table.OpenComponent<SimpleTableColumn<BookingIndex>>(14);
            table.AddAttribute(15, "Name", "BookingNumber");
            table.AddAttribute(16, "ChildContent", (RenderFragment<BookingIndex>)(context => cell =>
            {
                cell.OpenElement(17, "a");
                cell.AddAttribute(18, "class", "evberel-text--primary fw-bold");
                // Each booking number links to that booking's agent details page, built from the
                // row's Id.
                cell.AddAttribute(19, "href", PageRoutes.GetAgentBookingDetailsRoute(context.Id));
                cell.AddContent(20, context.BookingNumber);
                cell.CloseElement();
            }));
            table.CloseComponent();

            table.OpenComponent<SimpleTableColumn<BookingIndex>>(21);
            table.AddAttribute(22, "Name", "TravelDate");
            table.AddAttribute(23, "ChildContent", (RenderFragment<BookingIndex>)(context => cell =>
                cell.AddContent(24, context.TravelDate.ToString("dd/MM/yyyy"))));
            table.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // Add here and Update in Search both pass the localized page title with the current
        // address.
        _breadcrumbsHandler.Add(new KeyValuePair<string, string>(_pageTitle, _navigationManager.Uri));
        _items = _breadcrumbsHandler.List();
        // The only await in initialisation, so the page renders once before it completes and again
        // after.
        _invoiceDateTime = await _bookingService.GetAgentUpcomingBookingInvoiceDateTime();
    }

    private async Task<BookingSearchResult> Search(BookingSearchRequest request)
    {
        // Keeps the breadcrumb on the filtered address, as the bookings list does.
        _breadcrumbsHandler.Update(new KeyValuePair<string, string>(_pageTitle, _navigationManager.Uri));
        // A null result is replaced by an empty BookingSearchResult, so the table never receives
        // null.
        return await _bookingService.SearchAgentUpcomingInvoices(request) ?? new BookingSearchResult();
    }
}
