/*
 * Renders the sales bookings page by building the Blazor render tree by hand: an SEO renderer, the
 * page title, a navigation bar with breadcrumbs and a CSV export button, and a BookingListTable
 * that fetches its rows through the Search callback. Each table search stores its request, and
 * DownloadCsv later exports with that same request. While the export runs, _loading is set and the
 * captured NavigationContentSetter is refreshed, which disables the button and shows a spinner.
 * OnInitialized registers the breadcrumb, and each search updates it with the current URI.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Humanizer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using TraderX.Core.SEOModule.Shared.Client;
using TraderX.Core.SEOModule.Shared.Helpers;
using Evberel.ChannelPortal.Components.Client;
using Evberel.ChannelPortal.Client.Services;
using Evberel.ChannelPortal.Client.State.Booking;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Evberel.ChannelPortal.Client.Shared.Components.Molecules;
using Evberel.ChannelPortal.Client.Pages.BookingList.Components;
using Evberel.ChannelPortal.Client.Shared.Helpers;
using Evberel.ChannelPortal.Client.Shared.Layouts;
using Evberel.ChannelPortal.Client.State.User;

namespace Evberel.ChannelPortal.Client.Pages.BookingList
{
    /// <summary>
    /// Page listing sales bookings with CSV export of the current search; users failing the
    /// IsUserStateEvmeLia check are sent to /not-found once initialization runs.
    /// </summary>
    [SEOHint("SalesBookingList")]
    [Authorize]
    [Layout(typeof(MainLayout))]
    [Route("/sales/bookings")]
    public class SalesBookingList : ComponentBase
    {
        [Inject]
        private BreadcrumbsHandler _breadcrumbsHandler { get; set; } = null!;
        [Inject]
        private IJSRuntime _jsRuntime { get; set; } = default!;
        [Inject]
        private BookingService _bookingService { get; set; } = null!;
        [Inject]
        private IStringLocalizer<SalesBookingList> _localizer { get; set; } = null!;
        [Inject]
        private UserService _userService { get; set; } = null!;
        [Inject]
        private NavigationManager _navigationManager { get; set; } = null!;

        /// <summary>
        /// The single export-in-progress flag. ExportProgress reads it for both the button's
        /// Disabled value and the spinner's visibility.
        /// </summary>
        private bool _loading { get; set; }
        /// <summary>
        /// Assigned by the reference capture in BuildRenderTree, so it is set once the page has
        /// rendered. That is also when the export button first exists.
        /// </summary>
        private NavigationContentSetter _contentSetter = null!;

        /// <summary>
        /// Starts as a default request, so an export before any search sends an empty request.
        /// </summary>
        private BookingSearchRequest _bookingSearchRequest = new BookingSearchRequest();
        private string _pageTitle => _localizer["Sales Booking"];
        /// <summary>
        /// Null until OnInitialized fills it from the breadcrumbs handler.
        /// </summary>
        private List<KeyValuePair<string, string>> _items { get; set; } = null!;

        /// <summary>
        /// Sequence numbers are fixed literals per source position so Blazor can diff renders. Gaps
        /// between them are allowed, but a number must not be reused for a different node.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SEORenderer>(0);
            builder.AddAttribute(1, "Scope", "SalesBookingList");
            builder.CloseComponent();

            builder.OpenComponent<PageTitle>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(titleBuilder =>
                titleBuilder.AddContent(5, _pageTitle.AdjustTitle())));
            builder.CloseComponent();

            builder.OpenComponent<NavigationContentSetter>(7);
            builder.AddAttribute(8, "ChildContent", (RenderFragment)BuildNavigationContent);
            // The captured reference lets DownloadCsv re-render just the navigation content
            // instead of the whole page.
            builder.AddComponentReferenceCapture(28, value => _contentSetter = (NavigationContentSetter)value);
            builder.CloseComponent();

            builder.OpenComponent<BookingListTable>(30);
            // The table decides when to call Search. The page only supplies the delegate that
            // turns a request into results.
            builder.AddAttribute(31, "Search", new Func<BookingSearchRequest, Task<BookingSearchResult>>(Search));
            // A comma-separated list of column names. The custom cells built in BuildTableContent
            // use Name values that match entries here.
            builder.AddAttribute(32, "Show", "BookingNumber,AgentReferenceNumber,Agent,TravelDate,Status,PrimaryContactName,NumberOfGuests,Total");
            builder.AddAttribute(33, "TableContent", (RenderFragment)BuildTableContent);
            builder.CloseComponent();
        }

        private void BuildNavigationContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Breadcrumbs>(9);
            builder.AddAttribute(10, "Items", _items);
            builder.CloseComponent();

            builder.OpenComponent<NavigationAction>(12);
            builder.AddAttribute(13, "Actions", (RenderFragment)(actionsBuilder =>
            {
                actionsBuilder.OpenComponent<Button>(14);
                // The callback is created with this page as receiver, so the page re-renders after
                // the handler finishes.
                actionsBuilder.AddAttribute<MouseEventArgs>(15, "OnClick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, async () => await DownloadCsv()));
                actionsBuilder.AddAttribute(16, "Outlined", true);
                // Read at render time, so a change to _loading only shows after the navigation
                // content is re-rendered.
                actionsBuilder.AddAttribute(17, "Disabled", ExportProgress());
                actionsBuilder.AddAttribute(18, "ChildContent", (RenderFragment)(buttonBuilder =>
                {
                    buttonBuilder.OpenElement(19, "div");
                    buttonBuilder.AddAttribute(20, "class", "d-flex align-items-center");

                    buttonBuilder.OpenElement(21, "span");
                    buttonBuilder.AddAttribute(22, "class", "ps-2");
                    buttonBuilder.AddContent(23, _localizer["Export Bookings As Csv"].Value);
                    buttonBuilder.CloseElement();

                    buttonBuilder.OpenElement(25, "div");
                    // When idle, " d-none" is appended, giving "spinner-border text-secondary
                    // d-none" and hiding the spinner. During export, the class is just
                    // "spinner-border text-secondary ".
                    buttonBuilder.AddAttribute(26, "class", "spinner-border text-secondary " + (ExportProgress() ? "" : " d-none"));
                    buttonBuilder.AddAttribute(27, "role", "status");
                    buttonBuilder.CloseElement();

                    buttonBuilder.CloseElement();
                }));
                actionsBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildTableContent(RenderTreeBuilder builder)
        {
            // The booking number links to its details route, built from the booking Id.
            AddColumn(builder, 34, "BookingNumber", null, context => cellBuilder =>
            {
                cellBuilder.OpenElement(37, "a");
                cellBuilder.AddAttribute(38, "class", "evberel-text--primary fw-bold");
                cellBuilder.AddAttribute(39, "href", PageRoutes.GetSalesBookingDetailsRoute(context.Id));
                cellBuilder.AddContent(40, context.BookingNumber);
                cellBuilder.CloseElement();
            });

            AddColumn(builder, 42, "Agent", null, context => cellBuilder =>
            {
                // A link to the business profile is rendered only when the trading entity id is
                // non-blank. Otherwise the agent name is shown as plain text.
                if (!string.IsNullOrWhiteSpace(context.AgentTradingEntityId))
                {
                    cellBuilder.OpenElement(45, "a");
                    cellBuilder.AddAttribute(46, "class", "evberel-text--primary fw-bold");
                    cellBuilder.AddAttribute(47, "href", PageRoutes.GetBusinessProfileRoute(context.AgentTradingEntityId));
                    cellBuilder.AddContent(48, context.Agent);
                    cellBuilder.CloseElement();
                }
                else
                {
                    cellBuilder.AddContent(49, context.Agent);
                }
            });

            AddColumn(builder, 51, "Status", null, context => cellBuilder =>
            {
                cellBuilder.OpenComponent<Chip>(54);
                cellBuilder.AddAttribute(55, "Status", context.Status.AsChipStatus());
                // The enum name is humanized and then upper-cased. For example, a value named like
                // PartiallyPaid becomes "Partially paid" and then "PARTIALLY PAID".
                cellBuilder.AddAttribute(56, "DisplayValue", context.Status.ToString().Humanize().ToUpper());
                cellBuilder.AddAttribute(57, "Icon", context.Status.AsIconMarkup());
                cellBuilder.CloseComponent();
            });

            // Formatted as a two-digit day, a two-digit month and a four-digit year.
            AddColumn(builder, 59, "TravelDate", null, context => cellBuilder =>
                cellBuilder.AddContent(62, context.TravelDate.ToString("dd/MM/yyyy")));

            AddColumn(builder, 64, "NumberOfGuests", "right", context => cellBuilder =>
                cellBuilder.AddContent(68, context.NumberOfGuests));

            AddColumn(builder, 70, "Total", "right", context => cellBuilder =>
                cellBuilder.AddContent(74, context.Total));
        }

        /// <summary>
        /// Each column uses four sequence numbers: sequence for the component, +1 for Name, +2 for
        /// Alignment and +3 for ChildContent. For example, the NumberOfGuests column at 64 uses 64
        /// to 67, so callers must space their starting numbers at least four apart.
        /// </summary>
        private static void AddColumn(RenderTreeBuilder builder, int sequence, string name, string? alignment, RenderFragment<BookingIndex> content)
        {
            builder.OpenComponent<SimpleTableColumn<BookingIndex>>(sequence);
            builder.AddAttribute(sequence + 1, "Name", name);
            // Alignment is set only when one is given, so the columns without it keep the table
            // column's own default.
            if (alignment != null)
                builder.AddAttribute(sequence + 2, "Alignment", alignment);
            builder.AddAttribute(sequence + 3, "ChildContent", content);
            builder.CloseComponent();
        }

        protected override void OnInitialized()
        {
            // The breadcrumb is added before the user check, so it is registered even for users
            // who are then redirected.
            _breadcrumbsHandler.Add(new KeyValuePair<string, string>(_pageTitle, _navigationManager.Uri));
            _items = _breadcrumbsHandler.List();

            // Users failing the check are sent to /not-found without a forced reload and without
            // replacing the history entry.
            if (!_userService.IsUserStateEvmeLia())
                _navigationManager.NavigateTo("/not-found", false, false);
        }

        private async Task<BookingSearchResult> Search(BookingSearchRequest request)
        {
            // Storing the request lets DownloadCsv export the same filters and paging the table
            // last used.
            _bookingSearchRequest = request;
            // Refreshes the breadcrumb so it points at the page URI as it stands when the search
            // runs.
            _breadcrumbsHandler.Update(new KeyValuePair<string, string>(_pageTitle, _navigationManager.Uri));

            var bookingSearchResult = await _bookingService.SearchSalesBookings(request);
            // A null service result is replaced with an empty result, so the table always receives
            // an object.
            return bookingSearchResult ?? new BookingSearchResult();
        }

        private async Task DownloadCsv()
        {
            // The flag is set and the navigation content is refreshed before the first await, so
            // the disabled button and spinner appear while the CSV is fetched.
            _loading = true;
            _contentSetter.RefreshContent();
            var content = await _bookingService.GetBookingCsvTable(_bookingSearchRequest);
            // The CSV text is encoded as UTF-8 bytes, the form passed to the browser-side download
            // function.
            var csvBytes = Encoding.UTF8.GetBytes(content);

            // The file name uses the local date, giving names such as SalesBooking_ followed by
            // year-month-day and .csv.
            await _jsRuntime.InvokeVoidAsync("BlazorDownloadFile",
                $"SalesBooking_{DateTime.Now.ToString("yyyy-MM-dd")}.csv",
                "text/plain",
                csvBytes);
            // Cleared only after both awaits complete. The refresh that follows re-enables the
            // button and hides the spinner.
            _loading = false;
            _contentSetter.RefreshContent();
        }

        private bool ExportProgress() => _loading;
    }
}
