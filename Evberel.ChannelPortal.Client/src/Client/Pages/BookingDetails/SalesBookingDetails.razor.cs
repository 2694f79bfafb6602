/*
 * Routable, authorized page that shows one sales booking, chosen by the Id route value.
 * Initialization checks the user, registers a breadcrumb, then loads the booking through an
 * ActivityMonitor, whose status view decides when RenderLoadedContent is shown. The loaded content
 * has title actions (audit toggle, print link, conditional edit button) and a body that shows
 * either the audit component or the details grid with the guests table. The body choice depends on
 * _showAuditPage. ToggleAuditView flips that flag and refreshes the captured
 * NavigationContentSetter. The edit button appears only when CanEdit accepts the user and booking,
 * and HandleEditButton may update the status before navigating.
 */
using Evberel.ChannelPortal.Client.Pages.Auditing;
using Evberel.ChannelPortal.Client.Pages.BookingDetails.Components;
using Evberel.ChannelPortal.Client.Services;
using Evberel.ChannelPortal.Client.Shared.ActivityMonitor;
using Evberel.ChannelPortal.Client.Shared.Components.Atoms;
using Evberel.ChannelPortal.Client.Shared.Helpers;
using Evberel.ChannelPortal.Client.Shared.Layouts;
using Evberel.ChannelPortal.Client.State.Booking;
using Evberel.ChannelPortal.Client.State.Components;
using Evberel.ChannelPortal.Client.State.User;
using Evberel.ChannelPortal.Components.Client;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Humanizer;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Localization;
using TraderX.Core.Essentials.Shared.Services;
using TraderX.Core.Shared.Client.StateManagement;
using Button = Evberel.ChannelPortal.Components.Client.Button;

namespace Evberel.ChannelPortal.Client.Pages.BookingDetails
{
    [Route("/sales/booking/{Id}")]
    [Authorize]
    [Layout(typeof(MainLayout))]
    public class SalesBookingDetails : ComponentBase
    {
        /// <summary>
        /// The format is a day without a leading zero, the full month name and a four-digit year.
        /// It is passed to the culture provider for every date on the page.
        /// </summary>
        private const string DateFormat = "d MMMM yyyy";

        /// <summary>
        /// SVG path elements handed to the Icon component as its Markup for the print button,
        /// rendered at size 16.
        /// </summary>
        private const string PrintIconMarkup =
            "  <path stroke=\"currentColor\" stroke-linecap=\"round\" stroke-linejoin=\"round\" d=\"M6.5 7.5h11\"/>\r\n" +
            "  <path stroke=\"currentColor\" stroke-linecap=\"round\" stroke-linejoin=\"round\" d=\"M16.5 7.5h-9v-7h7l2 2v5Z\" clip-rule=\"evenodd\"/>\r\n" +
            "  <path stroke=\"currentColor\" stroke-linecap=\"round\" stroke-linejoin=\"round\" d=\"M6.25 18.5H3.383a1 1 0 0 1-.992-.876L1.5 10.5h21l-.891 7.124a1 1 0 0 1-.992.876H17.25m-.75-13h3.323a1 1 0 0 1 .928.629L22.5 10.5h-21l1.749-4.371a1 1 0 0 1 .928-.629H7.5\"/>\r\n" +
            "  <path stroke=\"currentColor\" stroke-linecap=\"round\" stroke-linejoin=\"round\" d=\"M7 15.5h9.5l2 8H5l2-8v0Z\" clip-rule=\"evenodd\"/>\r\n" +
            "  <path stroke=\"currentColor\" stroke-linecap=\"round\" stroke-linejoin=\"round\" d=\"M19.5 12.75a.25.25 0 1 1 0 .5.25.25 0 0 1 0-.5m0 2.5a.25.25 0 1 1 0 .5.25.25 0 0 1 0-.5m-8 2.25H14m-5.5 2h6m-7 2H15\"/>";

        [Inject] private BreadcrumbsHandler _breadcrumbsHandler { get; set; }
        [Inject] private UserService _userService { get; set; }
        [Inject] private NavigationManager _navigationManager { get; set; }
        [Inject] private BookingService _bookingService { get; set; }
        [Inject] private ICultureProvider _cultureProvider { get; set; }
        [Inject] private IStringLocalizer<SalesBookingDetails> _localizer { get; set; }
        
        /// <summary>
        /// Each page instance has its own monitor. OnInitializedAsync runs the load through it, and
        /// ChannelPortalActivityStatusView reads it to choose what to display.
        /// </summary>
        private readonly ActivityMonitor _activityMonitor = new();
        [Parameter] public string Id { get; set; }
        /// <summary>
        /// Stays null until InitializePage finishes, and stays null for good when Id is blank.
        /// RenderPageContent and CanEdit both check for null.
        /// </summary>
        private Evberel.ChannelPortal.ViewModel.Shared.Models.BookingDetails _bookingDetail;
        /// <summary>
        /// Starts false, so the booking view is shown first.
        /// </summary>
        private bool _showAuditPage;
        /// <summary>
        /// Filled by the component reference capture in BuildRenderTree once the setter has
        /// rendered. ToggleAuditView calls it, which can only happen after a render.
        /// </summary>
        private NavigationContentSetter _navigationContentSetter;
        /// <summary>
        /// Looked up from the localizer on each access rather than stored.
        /// </summary>
        private string _pageTitle => _localizer["Booking Details"].Value;

        /// <summary>
        /// Set in OnInitializedAsync from the breadcrumbs handler and handed to the Breadcrumbs
        /// component.
        /// </summary>
        private List<KeyValuePair<string, string>> _items { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, ChannelPortalExtensions.AdjustTitle(_pageTitle))));
            builder.CloseComponent();

            builder.OpenComponent<NavigationContentSetter>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<Breadcrumbs>(5);
                content.AddAttribute(6, "Items", _items);
                content.CloseComponent();
            }));
            // The capture assigns the field whenever the setter component instance is created or
            // reused.
            builder.AddComponentReferenceCapture(7, setter => _navigationContentSetter = (NavigationContentSetter)setter);
            builder.CloseComponent();

            builder.OpenComponent<ChannelPortalActivityStatusView>(8);
            builder.AddAttribute(9, "Monitor", _activityMonitor);
            // The status view renders this fragment according to the monitor's state. None of the
            // page title, actions or body appear until then.
            builder.AddAttribute(10, "Loaded", (RenderFragment)RenderLoadedContent);
            builder.CloseComponent();
        }

        private void RenderLoadedContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ChannelPortalPageTitle>(0);
            builder.AddAttribute(1, "Title", _localizer["Booking Details"].Value);
            builder.AddAttribute(2, "EndContent", (RenderFragment)RenderTitleActions);
            builder.CloseComponent();

            builder.OpenComponent<ChannelPortalPageContent>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)RenderPageContent);
            builder.CloseComponent();
        }

        private void RenderTitleActions(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Button>(0);
            builder.AddAttribute(1, "Variant", Variant.Tertiary);
            // The callback is created with this page as receiver, so the page re-renders after the
            // toggle.
            builder.AddAttribute(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleAuditView));
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(label =>
                label.AddContent(4, _showAuditPage ? _localizer["Booking View"].Value : _localizer["Audit View"].Value)));
            builder.CloseComponent();

            builder.OpenComponent<Button>(5);
            builder.AddAttribute(6, "Outlined", true);
            builder.AddAttribute(7, "CssClass", "me-2");
            builder.AddAttribute(8, "OpenInNewPage", true);
            // The print route is built from the raw Id and opened in a new page. It does not
            // depend on whether the booking has loaded.
            builder.AddAttribute(9, "Href", PageRoutes.GetSalesBookingDetailsPrintRoute(Id));
            builder.AddAttribute(10, "ChildContent", (RenderFragment)(print =>
            {
                print.OpenComponent<Icon>(11);
                print.AddAttribute(12, "Markup", PrintIconMarkup);
                print.AddAttribute(13, "Size", 16);
                print.CloseComponent();
                print.OpenElement(14, "span");
                print.AddAttribute(15, "class", "ps-2");
                print.AddContent(16, _localizer["Print Confirmation"].Value);
                print.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<UserStateView>(17);
            // The predicate reads _bookingDetail at render time. It returns false while the
            // booking is null and is re-evaluated on later renders.
            builder.AddAttribute(18, "ShouldRender", (Func<UserState, bool>)(u => CanEdit(u, _bookingDetail)));
            builder.AddAttribute(19, "ChildContent", (RenderFragment<UserState>)(context => edit =>
            {
                edit.OpenComponent<Button>(20);
                edit.AddAttribute(21, "Variant", Variant.Primary);
                edit.AddAttribute(22, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleEditButton));
                edit.AddAttribute(23, "ChildContent", (RenderFragment)(text => text.AddContent(24, _localizer["Edit"].Value)));
                edit.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderPageContent(RenderTreeBuilder builder)
        {
            // Nothing is rendered in the body while the booking is missing, for example when Id is
            // blank.
            if (_bookingDetail == null)
            {
                return;
            }

            // The audit component replaces both the grid and the guests table. The early return
            // keeps them from rendering together.
            if (_showAuditPage)
            {
                builder.OpenComponent<AuditBooking>(0);
                builder.AddAttribute(1, "BookingId", Id);
                builder.CloseComponent();
                return;
            }

            // These sequence numbers continue after the audit branch, so the two branches never
            // share a sequence.
            builder.OpenComponent<BookingDetailsGrid>(2);
            builder.AddAttribute(3, "LeftPanel", (RenderFragment)RenderLeftPanel);
            builder.AddAttribute(4, "RightPanel", (RenderFragment)RenderRightPanel);
            builder.CloseComponent();

            builder.OpenComponent<BookingDetailsGuestsTable>(5);
            builder.AddAttribute(6, "BookingDetail", _bookingDetail);
            builder.CloseComponent();
        }

        private void RenderLeftPanel(RenderTreeBuilder builder)
        {
            // Each AddGridItem call gets its own sequence, which AddGridItem uses as a region.
            AddGridItem(builder, 0, _localizer["Booking Number"].Value, _bookingDetail.BookingReference);
            AddGridItem(builder, 1, _localizer["Agent Reference"].Value, _bookingDetail.AgentReference);

            builder.OpenComponent<BookingDetailsGridItem>(2);
            builder.AddAttribute(3, "Label", _localizer["Status"].Value);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(status =>
            {
                status.OpenElement(5, "div");
                status.AddAttribute(6, "style", "max-width: fit-content");
                status.OpenComponent<Chip>(7);
                status.AddAttribute(8, "Status", BookingDetailsExtensions.AsChipStatus(_bookingDetail.Status));
                // The enum name is humanized and then upper-cased, so ConfirmedEdit displays as
                // "CONFIRMED EDIT".
                status.AddAttribute(9, "DisplayValue", _bookingDetail.Status.ToString().Humanize().ToUpper());
                status.AddAttribute(10, "Icon", BookingDetailsExtensions.AsIconMarkup(_bookingDetail.Status));
                status.CloseComponent();
                status.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<UserStateView>(11);
            builder.AddAttribute(12, "ChildContent", (RenderFragment<UserState>)(userState => agent =>
            {
                // With a trading entity id, the agent name becomes a bold link to that business
                // profile. The return prevents the plain item below from also rendering.
                if (!string.IsNullOrWhiteSpace(_bookingDetail.AgentTradingEntityId))
                {
                    agent.OpenComponent<BookingDetailsGridItem>(13);
                    agent.AddAttribute(14, "Label", _localizer["Agent"].Value);
                    agent.AddAttribute(15, "ChildContent", (RenderFragment)(link =>
                    {
                        link.OpenElement(16, "a");
                        link.AddAttribute(17, "class", "evberel-text--primary fw-bold");
                        link.AddAttribute(18, "href", PageRoutes.GetBusinessProfileRoute(_bookingDetail.AgentTradingEntityId));
                        link.AddContent(19, _bookingDetail.Agent);
                        link.CloseElement();
                    }));
                    agent.CloseComponent();
                    return;
                }

                // Sequence 20 keeps the plain item distinct from the link branch at 13.
                AddGridItem(agent, 20, _localizer["Agent"].Value, _bookingDetail.Agent);
            }));
            builder.CloseComponent();
        }

        private void RenderRightPanel(RenderTreeBuilder builder)
        {
            AddGridItem(builder, 0, _localizer["Booking Made By"].Value, _bookingDetail.BookingMadeBy);
            AddGridItem(builder, 1, _localizer["Booking Made On"].Value, _cultureProvider.FormatDate(_bookingDetail.BookingDate, DateFormat));
            AddGridItem(builder, 2, _localizer["Travel Date"].Value, _cultureProvider.FormatDate(_bookingDetail.TravelDate, DateFormat));
            // A missing PaymentDueDate becomes an empty string, so BookingDetailsGridItem shows
            // only the label.
            AddGridItem(builder, 3, _localizer["Payment Due"].Value,
                _bookingDetail.PaymentDueDate.HasValue ? _cultureProvider.FormatDate(_bookingDetail.PaymentDueDate.Value, DateFormat) : "");
            // The total is formatted by the culture provider as currency.
            AddGridItem(builder, 4, _localizer["Total"].Value, _cultureProvider.FormatCurrency(_bookingDetail.Total));
        }

        /// <summary>
        /// OpenRegion gives each call its own sequence space, so the inner 0 to 2 can repeat across
        /// calls. The caller's sequence must still be unique within its own builder.
        /// </summary>
        private static void AddGridItem(RenderTreeBuilder builder, int sequence, string label, string value)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<BookingDetailsGridItem>(0);
            builder.AddAttribute(1, "Label", label);
            builder.AddAttribute(2, "Value", value);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// The steps run in this order. The user check can start navigation, but no return follows,
        /// so the breadcrumb and the load still run.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Users for whom IsUserStateEvmeLia returns false are sent to /not-found.
            if(!_userService.IsUserStateEvmeLia())
            {
                _navigationManager.NavigateTo("/not-found");
            }
            
            // The breadcrumb is added before List is read, so _items includes this page's entry
            // with its current URI.
            _breadcrumbsHandler.Add(new KeyValuePair<string, string>(_pageTitle, _navigationManager.Uri));
            _items = _breadcrumbsHandler.List();
            // Awaiting the load through the monitor lets the status view track loading and
            // failure, and initialization only completes after the fetch.
            await _activityMonitor.RunTask(InitializePage());
            await base.OnInitializedAsync();
        }

        private async Task InitializePage()
        {
            // A null, empty or whitespace Id skips the service call and leaves _bookingDetail
            // null.
            if (!string.IsNullOrWhiteSpace(Id))
            {
                _bookingDetail = await _bookingService.GetSalesBookingDetails(Id);
            }
        }

        /// <summary>
        /// Editing needs both an editable status and a selling, permitted user. For example, a
        /// Confirmed booking viewed by a seller lacking the permission returns false.
        /// </summary>
        private bool CanEdit(UserState userState, Evberel.ChannelPortal.ViewModel.Shared.Models.BookingDetails bookingDetails)
        {
            if (bookingDetails == null)
            {
                return false;
            }

            // Only Provisional, ConfirmedEdit and Confirmed qualify, and any other status hides
            // the edit button.
            var statusCanEdit = bookingDetails.Status == BookingStatus.Provisional
                      || bookingDetails.Status == BookingStatus.ConfirmedEdit
                      || bookingDetails.Status == BookingStatus.Confirmed;
            // The permission is matched by its full name string, so a renamed permission would
            // hide the button.
            var permissionToEdit = userState.ActingTradingEntity.IsSeller &&
                                   userState.ContainsPermission("Evberel.ChannelPortal.BookingModule.Security.BookingModulePermissions.CanEditBooking");
            return statusCanEdit && permissionToEdit;
        }

        private async Task HandleEditButton()
        {
            // A ConfirmedEdit booking has its status updated before the edit page opens. The
            // call is awaited, so navigation waits until it completes.
            if (_bookingDetail.Status == BookingStatus.ConfirmedEdit)
            {
                await _bookingService.UpdateStatusToConfirmedEdit(_bookingDetail);
            }
            
            // Navigation uses the route Id, not a value from the loaded booking.
            _navigationManager.NavigateTo(PageRoutes.GetBookingEditRoute(Id));
        }

        private void ToggleAuditView()
        {
            // The flag decides both the button label and which body RenderPageContent builds.
            _showAuditPage = !_showAuditPage;
            // The breadcrumbs are held by the navigation content setter, so they are refreshed
            // explicitly alongside the page's own re-render.
            _navigationContentSetter.RefreshContent();
        }
    }
}
