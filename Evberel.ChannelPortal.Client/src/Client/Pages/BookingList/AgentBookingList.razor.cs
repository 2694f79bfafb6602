/*
 * Shows an agent's bookings in a table and lets the agent confirm several draft or pending
 * bookings in one request. When the page initialises, it records itself in the breadcrumb trail
 * and sends users who are not agents to the not-found page. The table asks the page for each page
 * of results through Search, and reports its selection through SelectedBookingsChanged. The
 * confirm button and breadcrumbs render inside the NavigationContentSetter subtree, so every
 * change to the selection or to the confirming flag must be followed by RefreshContent for the
 * button's disabled state to update. After a bulk confirm, the page clears its selection, reports
 * failures in a modal or success in a banner, and reloads the table.
 */
using Evberel.ChannelPortal.Client.Pages.BookingList.Components;
using Evberel.ChannelPortal.Client.Services;
using Evberel.ChannelPortal.Client.Shared.Components.Modals;
using Evberel.ChannelPortal.Client.Shared.Components.Molecules;
using Evberel.ChannelPortal.Client.Shared.Helpers;
using Evberel.ChannelPortal.Client.Shared.Layouts;
using Evberel.ChannelPortal.Client.State.Booking;
using Evberel.ChannelPortal.Client.State.User;
using Evberel.ChannelPortal.Components.Client;
using Evberel.ChannelPortal.Components.Shared;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Humanizer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using TraderX.Core.SEOModule.Shared.Client;
using TraderX.Core.SEOModule.Shared.Helpers;

namespace Evberel.ChannelPortal.Client.Pages.BookingList
{
    /// <summary>
    /// Sets the route, the layout and the SEO scope, which matches the Scope passed to SEORenderer
    /// below, and requires an authorised user before the page renders.
    /// </summary>
    [Route("/agent/bookings")]
    [Layout(typeof(MainLayout))]
    [SEOHint("AgentBookingList")]
    [Authorize]
    public class AgentBookingList : ComponentBase
    {
        [Inject]
        private IStringLocalizer<AgentBookingList> _localizer { get; set; } = null!;
        [Inject]
        private BookingService _bookingService { get; set; } = null!;
        [Inject]
        private UserService _userService { get; set; } = null!;
        [Inject]
        private NavigationManager _navigationManager { get; set; } = null!;
        [Inject]
        private IEvberelModalService _modalService { get; set; } = null!;
        [Inject]
        private IEvberelBannerService _bannerService { get; set; } = null!;
        [Inject]
        private BreadcrumbsHandler _breadcrumbsHandler { get; set; } = null!;

        /// <summary>
        /// Captured by reference when the component renders; BulkConfirmBookings calls Refresh on
        /// it to reload rows after confirming.
        /// </summary>
        private BookingListTable _bookingListTable = null!;
        /// <summary>
        /// Booking ids last reported by the table's SelectionChanged callback; these are sent for
        /// confirmation and then replaced with an empty list.
        /// </summary>
        private List<string> _selectedBookings = new();
        /// <summary>
        /// True only while BulkConfirmBookings awaits the service; DisableConfirmButton reads it so
        /// the button stays disabled during that time.
        /// </summary>
        private bool _confirming;
        private NavigationContentSetter _contentSetter = null!;

        private string _pageTitle => _localizer["Bookings"];

        /// <summary>
        /// Filled in OnInitialized from the breadcrumb handler, after this page's own entry is
        /// added, and passed to Breadcrumbs as Items.
        /// </summary>
        private List<KeyValuePair<string, string>> _items { get; set; } = null!;

        /// <summary>
        /// The sequence numbers passed to each builder call are fixed constants so Blazor's diff
        /// can match frames between renders; keep them unique and increasing within each builder
        /// when editing.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SEORenderer>(0);
            builder.AddAttribute(1, "Scope", "AgentBookingList");
            builder.CloseComponent();

            builder.OpenComponent<PageTitle>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(title =>
                title.AddContent(5, ChannelPortalExtensions.AdjustTitle(_pageTitle))));
            builder.CloseComponent();

            builder.OpenComponent<NavigationContentSetter>(7);
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(navigation =>
            {
                navigation.OpenComponent<Breadcrumbs>(9);
                navigation.AddAttribute(10, "Items", _items);
                navigation.CloseComponent();

                navigation.OpenComponent<NavigationAction>(12);
                navigation.AddAttribute(13, "Actions", (RenderFragment)(actions =>
                {
                    actions.OpenComponent<Button>(14);
                    actions.AddAttribute(15, "Variant", Variant.Primary);
                    actions.AddAttribute(16, "OnClick",
                        EventCallback.Factory.Create<MouseEventArgs>(this, BulkConfirmBookings));
                    // Evaluated on every render of the navigation subtree, which is why selection
                    // and confirm handlers refresh the setter instead of this page.
                    actions.AddAttribute(17, "Disabled", DisableConfirmButton());
                    actions.AddAttribute(18, "ChildContent", (RenderFragment)(content =>
                        content.AddContent(19, _localizer["Confirm Selected Bookings"].Value)));
                    actions.CloseComponent();

                    actions.OpenComponent<Button>(21);
                    actions.AddAttribute(22, "Href", "/bookings/create");
                    actions.AddAttribute(23, "ChildContent", (RenderFragment)(content =>
                    {
                        content.OpenComponent<Icon>(24);
                        content.AddAttribute(25, "Markup", "<path fill=\"currentColor\" d=\"M19,13H13V19H11V13H5V11H11V5H13V11H19V13Z\"></path>");
                        content.CloseComponent();
                        content.OpenElement(27, "span");
                        content.AddAttribute(28, "class", "ps-2");
                        content.AddContent(29, _localizer["New Booking"].Value);
                        content.CloseElement();
                    }));
                    actions.CloseComponent();
                }));
                navigation.CloseComponent();
            }));
            // Stores the setter so handlers can call RefreshContent; it is set only once the
            // component has rendered, and the button handlers that use it can only fire after
            // that.
            builder.AddComponentReferenceCapture(30, value => _contentSetter = (NavigationContentSetter)value);
            builder.CloseComponent();

            builder.OpenComponent<BookingListTable>(32);
            builder.AddAttribute(33, "Search", new Func<BookingSearchRequest, Task<BookingSearchResult>>(Search));
            // Columns named here without a SimpleTableColumn below, such as AgentReferenceNumber
            // and PrimaryContactName, get no custom cell template from this page.
            builder.AddAttribute(34, "Show", "BookingNumber,AgentReferenceNumber,TravelDate,Status,PrimaryContactName,NumberOfGuests,Total");
            // Returns true to block selection, so only Draft and Pending rows can be selected;
            // these are the same statuses that link to the edit route below.
            builder.AddAttribute(35, "DisableRowSelectionFunc",
                new Func<BookingIndex, bool>(b => b.Status != BookingStatus.Draft && b.Status != BookingStatus.Pending));
            builder.AddAttribute(36, "SelectionChanged",
                EventCallback.Factory.Create<List<string>>(this, SelectedBookingsChanged));
            builder.AddAttribute(37, "TableContent", (RenderFragment)(table =>
            {
                table.OpenComponent<SimpleTableColumn<BookingIndex>>(38);
                table.AddAttribute(39, "Name", "BookingNumber");
                table.AddAttribute(40, "ChildContent", (RenderFragment<BookingIndex>)(context => cell =>
                {
                    cell.OpenElement(41, "a");
                    cell.AddAttribute(42, "class", "evberel-text--primary fw-bold");
                    // Draft and Pending bookings open the edit page and all other statuses open
                    // the read-only agent details page, keyed by the booking Id.
                    cell.AddAttribute(43, "href",
                        context.Status == BookingStatus.Draft || context.Status == BookingStatus.Pending
                            ? PageRoutes.GetBookingEditRoute(context.Id)
                            : PageRoutes.GetAgentBookingDetailsRoute(context.Id));
                    cell.AddContent(44, context.BookingNumber);
                    cell.CloseElement();
                }));
                table.CloseComponent();

                table.OpenComponent<SimpleTableColumn<BookingIndex>>(46);
                table.AddAttribute(47, "Name", "Status");
                table.AddAttribute(48, "ChildContent", (RenderFragment<BookingIndex>)(context => cell =>
                {
                    cell.OpenComponent<Chip>(49);
                    cell.AddAttribute(50, "Status", BookingDetailsExtensions.AsChipStatus(context.Status));
                    // Splits the enum name into words and uppercases it, so a status named Draft
                    // shows as DRAFT.
                    cell.AddAttribute(51, "DisplayValue", context.Status.ToString().Humanize().ToUpper());
                    cell.AddAttribute(52, "Icon", BookingDetailsExtensions.AsIconMarkup(context.Status));
                    cell.CloseComponent();
                }));
                table.CloseComponent();

                table.OpenComponent<SimpleTableColumn<BookingIndex>>(54);
                table.AddAttribute(55, "Name", "TravelDate");
                table.AddAttribute(56, "ChildContent", (RenderFragment<BookingIndex>)(context => cell =>
                {
                    cell.OpenComponent<Text>(57);
                    cell.AddAttribute(58, "DisableMargin", true);
                    cell.AddAttribute(59, "ChildContent", (RenderFragment)(text =>
                        text.AddContent(60, context.TravelDate.ToString("dd/MM/yyyy"))));
                    cell.CloseComponent();
                }));
                table.CloseComponent();

                table.OpenComponent<SimpleTableColumn<BookingIndex>>(62);
                table.AddAttribute(63, "Name", "NumberOfGuests");
                table.AddAttribute(64, "Alignment", "right");
                table.AddAttribute(65, "ChildContent", (RenderFragment<BookingIndex>)(context => cell =>
                {
                    cell.OpenComponent<Text>(66);
                    cell.AddAttribute(67, "DisableMargin", true);
                    cell.AddAttribute(68, "ChildContent", (RenderFragment)(text =>
                        text.AddContent(69, context.NumberOfGuests)));
                    cell.CloseComponent();
                }));
                table.CloseComponent();

                table.OpenComponent<SimpleTableColumn<BookingIndex>>(71);
                table.AddAttribute(72, "Name", "Total");
                table.AddAttribute(73, "Alignment", "right");
                table.AddAttribute(74, "ChildContent", (RenderFragment<BookingIndex>)(context => cell =>
                {
                    cell.OpenComponent<Text>(75);
                    cell.AddAttribute(76, "DisableMargin", true);
                    cell.AddAttribute(77, "ChildContent", (RenderFragment)(text =>
                        text.AddContent(78, context.Total)));
                    cell.CloseComponent();
                }));
                table.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(79, value => _bookingListTable = (BookingListTable)value);
            builder.CloseComponent();
        }

        protected override void OnInitialized()
        {
            // The entry is added before List is read, so the trail passed to Breadcrumbs ends with
            // this page.
            _breadcrumbsHandler.Add(new KeyValuePair<string, string>(_pageTitle, _navigationManager.Uri));
            _items = _breadcrumbsHandler.List();

            // The breadcrumb entry is added even for non-agents, because this redirect comes after
            // it.
            if (!_userService.IsUserStateAgent())
            {
                _navigationManager.NavigateTo("/not-found");
            }
        }

        /// <summary>
        /// Called by BookingListTable for each search; it updates the breadcrumb link to the
        /// current URI, so returning via breadcrumbs lands on the same address, and it turns a null
        /// response into an empty result.
        /// </summary>
        private async Task<BookingSearchResult> Search(BookingSearchRequest request)
        {
            _breadcrumbsHandler.Update(new KeyValuePair<string, string>(_pageTitle, _navigationManager.Uri));
            var response = await _bookingService.SearchAgentBookings(request);

            return response ?? new BookingSearchResult();
        }


        private async Task BulkConfirmBookings()
        {
            // Disables the confirm button while the request is in flight. This prevents a second
            // click from submitting the same ids again. The button lives in the navigation
            // subtree, so the setter is asked to re-render it.
            _confirming = true;
            _contentSetter.RefreshContent();
            // The whole selection goes in one call; the result reports which bookings failed
            // instead of failing the whole request.
            var result = await _bookingService.BulkConfirmBooking(_selectedBookings);
            if (result.FailedBookings.Any())
            {
                // TotalBookings is read from _selectedBookings before the list is cleared below,
                // so the modal can show, for example, 2 failed out of 5.
                await _modalService.Open(new ModalRequest(typeof(BookingBulkConfirmationErrorModal), _localizer["Confirm Bookings"],
                    false, true, new Dictionary<string, object>
                    {
                        { nameof(BookingBulkConfirmationErrorModal.TotalBookings), _selectedBookings.Count() },
                        { nameof(BookingBulkConfirmationErrorModal.FailedBookings), result.FailedBookings }
                    }));
            }
            else
            {
                _bannerService.Open(_localizer["Bookings confirmed"], BannerVariant.Information);
            }
            // Runs on both outcomes: the selection is reset, the button is re-enabled, and the
            // table reloads so confirmed rows show their new status.
            _selectedBookings = new();
            _confirming = false;
            _contentSetter.RefreshContent();
            _bookingListTable.Refresh();
        }

        /// <summary>
        /// Replaces the stored selection with the table's list and re-renders the navigation
        /// content so the confirm button picks up the new count.
        /// </summary>
        private void SelectedBookingsChanged(List<string> bookingIds)
        {
            _selectedBookings = bookingIds;
            _contentSetter.RefreshContent();
        }

        /// <summary>
        /// Disabled when nothing is selected or a confirm is running; for example, with 0 selected
        /// it is disabled, and with 3 selected and no confirm running it is enabled.
        /// </summary>
        private bool DisableConfirmButton() =>
            _selectedBookings.Any() == false || _confirming;
    }
}
