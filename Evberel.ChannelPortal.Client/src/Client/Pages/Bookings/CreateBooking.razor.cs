/*
 * Renders and drives a page that creates or edits a booking: guests, their product lines, a travel
 * date, an agent reference and a primary contact, with all markup built by hand in
 * BuildRenderTree. InitializePage loads bootstrap configuration and subscribes handlers to store
 * events. It then either loads an existing booking by BookingId or creates a new basket stamped
 * with the acting user's agent details. In create mode, OnInitializedAsync then asks for a first
 * guest and saves a draft. Adding or removing guests and products and changing the travel date go
 * through the basket service, and handlers such as BasketUpdated copy the store's booking back
 * into _bookingDetails and re-render. Saving, confirming and deleting share the _saveInProgress
 * flag and the save activity monitor, and failed validation fills the error list drawn under the
 * guests card.
 */
using Evberel.ChannelPortal.Client.Pages.Auditing;
using Evberel.ChannelPortal.Client.Pages.BookingDetails.Components;
using Evberel.ChannelPortal.Client.Pages.Bookings.Components;
using Evberel.ChannelPortal.Client.Services;
using Evberel.ChannelPortal.Client.Shared;
using Evberel.ChannelPortal.Client.Shared.ActivityMonitor;
using Evberel.ChannelPortal.Client.Shared.Components.Atoms;
using Evberel.ChannelPortal.Client.Shared.Components.Modals;
using Evberel.ChannelPortal.Client.Shared.Components.Molecules;
using Evberel.ChannelPortal.Client.Shared.Helpers;
using Evberel.ChannelPortal.Client.Shared.Layouts;
using Evberel.ChannelPortal.Client.State.Basket;
using Evberel.ChannelPortal.Client.State.Booking;
using Evberel.ChannelPortal.Client.State.Components;
using Evberel.ChannelPortal.Client.State.Pattern;
using Evberel.ChannelPortal.Client.State.Product;
using Evberel.ChannelPortal.Client.State.Reservation;
using Evberel.ChannelPortal.Client.State.User;
using Evberel.ChannelPortal.Components.Client;
using Evberel.ChannelPortal.Components.Client.Models;
using Evberel.ChannelPortal.Components.Shared;
using Evberel.ChannelPortal.ViewModel.Shared;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Evberel.ChannelPortal.ViewModel.Shared.Models.EProduct;
using Evberel.ChannelPortal.ViewModel.Shared.Models.Product;
using Evberel.ChannelPortal.ViewModel.Shared.StateManagement.Services;
using Humanizer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using TraderX.Core.Essentials.Client.Components;
using TraderX.Core.Essentials.Shared.Services;
using TraderX.Core.Shared.Client.StateManagement;

namespace Evberel.ChannelPortal.Client.Pages.Bookings;

/// <summary>
/// Both Authorize attributes apply, so the user must be signed in and must also satisfy the
/// IsSellerBookingManager policy. The create route leaves BookingId null, which selects create
/// mode. The edit route binds the id from the path, and SaveAsDraft and MoveToDraft navigate to it
/// once a booking exists.
/// </summary>
[Authorize]
[Layout(typeof(MainLayout))]
[Authorize(Policy = "IsSellerBookingManager")]
[Route("/bookings/create")]
[Route("/bookings/edit/{BookingId}")]
public class CreateBooking : ComponentBase, IDisposable
{
    /// <summary>
    /// Passed as the Markup of the Icon shown at the start of the warning card in
    /// BuildBookingHeader.
    /// </summary>
    private const string FlagIconMarkup =
        "<path d=\"M10.11 2.38074L9.70996 0.380737H0.709961V17.3807H2.70996V10.3807H8.30996L8.70996 12.3807H15.71V2.38074H10.11Z\" fill=\"currentColor\"/>";

    /// <summary>
    /// Passed as the Markup of the Icon that follows the Add Guest label in the link button at the
    /// foot of the guests card.
    /// </summary>
    private const string AddGuestIconMarkup =
        "    <rect width=\"24\" height=\"24\" fill=\"currentColor\" rx=\"12\"/>\r\n    <path fill=\"#fff\" d=\"M20 14h-6v6h-4v-6H4v-4h6V4h4v6h6v4Z\"/>\r\n  </g>\r\n  <defs>\r\n    <clipPath id=\"a\">\r\n      <path fill=\"#fff\" d=\"M0 0h24v24H0z\"/>\r\n    </clipPath>\r\n  </defs>";

    /// <summary>
    /// A value that is null or whitespace puts the page in create mode. RefreshReservations asserts
    /// it is non-null, so reservation refreshes only work on the edit route.
    /// </summary>
    [Parameter] public string? BookingId { get; set; }

    /// <summary>
    /// Feeds the browser title, the page header and the breadcrumb entry. It reads _isEditMode,
    /// which InitializePage sets, and the breadcrumb is added only after that runs, so the
    /// breadcrumb shows the mode of the loaded booking.
    /// </summary>
    private string _pageTitle => _isEditMode ? _localizer["Update Booking"] : _localizer["Add New Booking"];

    // States
    [Inject] private UserService _userService { get; set; } = null!;
    [Inject] private ProductService _productService { get; set; } = null!;
    [Inject] private NavigationManager _navigationManager { get; set; } = null!;
    [Inject] private GlobalServiceLayer _globalServiceLayer { get; set; } = null!;
    [Inject] private BootstrapService _bootstrapService { get; set; } = null!;
    [Inject] private BookingService _bookingService { get; set; } = null!;
    [Inject] private BasketService _basketService { get; set; } = null!;
    [Inject] private ReservationService _reservationService { get; set; } = null!;
    /// <summary>
    /// Holds the breadcrumb trail. The page appends its own title and URI once loading finishes,
    /// then copies the whole list into _items for the Breadcrumbs component.
    /// </summary>
    [Inject] private BreadcrumbsHandler _breadcrumbsHandler { get; set; } = null!;

    // Services
    [Inject] private IEvberelBannerService _bannerService { get; set; } = null!;
    [Inject] private IEvberelModalService _modalService { get; set; } = null!;
    [Inject] private ICultureProvider _cultureProvider { get; set; } = null!;
    [Inject] private IStringLocalizer<CreateBooking> _localizer { get; set; } = null!;

    // State Monitors
    private readonly ActivityMonitor _pageLoadActivityMonitor = new();
    /// <summary>
    /// Wraps the save, confirm, delete and reservation-refresh tasks. Its ActivityStatusView in the
    /// guests card shows a LoadingBar while one is running, while the page-load monitor gates the
    /// whole page body.
    /// </summary>
    private readonly ActivityMonitor _saveActivityMonitor = new();

    // Members
    private ViewModel.Shared.Models.BookingDetails _bookingDetails = new();
    /// <summary>
    /// Taken from the bootstrap info in InitializePage before anything else loads.
    /// </summary>
    private ChannelPortalBookingConfiguration _channelPortalBookingConfig = null!;
    /// <summary>
    /// Filled by the component reference capture in BuildGuestsCard, keyed by each guest's
    /// Reference. ToggleExpandAll and OpenAddProductModal use it to reach the rendered guest
    /// components.
    /// </summary>
    private Dictionary<Guid, CreateBookingGuest> _createBookingGuests = new();
    /// <summary>
    /// Cleared at the start of each validation run and refilled with messages from the
    /// EditContexts. It is drawn only while _validationFailed is true.
    /// </summary>
    private List<string> _globalBookingValidationErrors = new();
    /// <summary>
    /// Captured from the NavigationContentSetter rendered in BuildPageContent. ToggleAuditView asks
    /// it to refresh so the navigation actions reflect the new view.
    /// </summary>
    private NavigationContentSetter _navigationContentSetter = null!;
    private SubscriptionSet _subs = new();
    /// <summary>
    /// Acts as a re-entry guard. SaveAsDraft, ConfirmBooking and the delete flow set it on entry
    /// and clear it before returning, and NavigateToReservations refuses to start while it is set,
    /// so a second click during a save does nothing.
    /// </summary>
    private bool _saveInProgress;
    /// <summary>
    /// Set when a booking is loaded by id, after a first successful CreateBooking, or after
    /// MoveToDraft. It decides between UpdateBooking and CreateBooking, shows the Delete button and
    /// selects the page title.
    /// </summary>
    private bool _isEditMode;
    /// <summary>
    /// When true, BuildPageContent swaps the header, form and cards for the AuditBooking component,
    /// and the navigation button offers to switch back.
    /// </summary>
    private bool _showAuditPage;
    /// <summary>
    /// Set by both validation methods. NavigateToReservations reads it after SaveAsDraft to decide
    /// whether the save went through.
    /// </summary>
    private bool _validationFailed;
    /// <summary>
    /// Filled from the booking service on load and again on every travel date change. The warning
    /// card renders only when it is non-empty.
    /// </summary>
    private string? _bookingWarningMessage;
    /// <summary>
    /// Category list for the product picker. Its products are also flattened and passed to every
    /// guest component.
    /// </summary>
    private List<ECategoryProductResponse> _categoryProducts = new();

    /// <summary>
    /// Destination for non-sellers after a confirmation or deletion. Sellers go to the sales
    /// bookings list instead.
    /// </summary>
    private const string returnUrl = "/agent/bookings";

    /// <summary>
    /// Copied from the acting trading entity during InitializePage. It picks sales or agent routes
    /// after a confirmation, an update or a deletion.
    /// </summary>
    private bool _isSeller { get; set; }
    /// <summary>
    /// Null until OnInitializedAsync copies the breadcrumb list after page load.
    /// </summary>
    private List<KeyValuePair<string, string>> _items { get; set; } = null!;

    /// <summary>
    /// The render tree is written by hand, so every sequence number is a literal that stays the
    /// same across renders and Blazor's diffing can match frames. Each builder method keeps its own
    /// range: 0–5 here, 10–18 and 300–314 for the page layout, 20–56 for navigation actions, 60–79
    /// for the header, 100–169 for the form and 200–294 for the guests card.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, ChannelPortalExtensions.AdjustTitle(_pageTitle));
        }));
        builder.CloseComponent();

        // The whole page body is handed over as the Loaded fragment of a status view tied to the
        // page-load monitor, which wraps InitializePage in OnInitializedAsync.
        builder.OpenComponent<ChannelPortalActivityStatusView>(3);
        builder.AddAttribute(4, "Monitor", _pageLoadActivityMonitor);
        builder.AddAttribute(5, "Loaded", (RenderFragment)BuildPageContent);
        builder.CloseComponent();
    }

    /// <summary>
    /// The navigation setter comes first so the breadcrumbs and action buttons appear in both the
    /// booking view and the audit view. The null check and the audit check then decide how much of
    /// the rest is built.
    /// </summary>
    private void BuildPageContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<NavigationContentSetter>(10);
        builder.AddAttribute(11, "ChildContent", (RenderFragment)(navigation =>
        {
            navigation.OpenComponent<Breadcrumbs>(12);
            navigation.AddAttribute(13, "Items", _items);
            navigation.CloseComponent();

            navigation.OpenComponent<NavigationAction>(14);
            navigation.AddAttribute(15, "Actions", (RenderFragment)BuildNavigationActions);
            navigation.CloseComponent();
        }));
        // Keeps the setter instance so ToggleAuditView can call RefreshContent on it.
        builder.AddComponentReferenceCapture(16, value => _navigationContentSetter = (NavigationContentSetter)value);
        builder.CloseComponent();

        if (_bookingDetails is null)
        {
            return;
        }

        // In audit view only the navigation content and AuditBooking render. The header, form,
        // guests card and product list are skipped entirely.
        if (_showAuditPage)
        {
            builder.OpenComponent<AuditBooking>(17);
            builder.AddAttribute(18, "BookingId", BookingId);
            builder.CloseComponent();
            return;
        }

        BuildBookingHeader(builder);
        BuildBookingForm(builder);

        // A two-column row: the guests card takes 9 of 12 columns and the product list 3 on medium
        // and wider screens. Both columns stack at full width on small screens.
        builder.OpenElement(300, "div");
        builder.AddAttribute(301, "class", "row flex-grow-1");

        builder.OpenElement(302, "div");
        builder.AddAttribute(303, "class", "col-12 col-md-9");
        builder.OpenComponent<TextCard>(304);
        builder.AddAttribute(305, "Class", "h-100 align-content-between");
        builder.AddAttribute(306, "CardContent", (RenderFragment)BuildGuestsCard);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(307, "div");
        builder.AddAttribute(308, "class", "col-12 col-md-3");
        builder.OpenComponent<TextCard>(309);
        builder.AddAttribute(310, "Class", "h-100");
        builder.AddAttribute(311, "CardContent", (RenderFragment)(card =>
        {
            card.OpenComponent<CreateBookingProductList>(312);
            card.AddAttribute(313, "CategoryProducts", _categoryProducts);
            // Picking a product in the list calls AddProduct, which hands the product to the
            // product service. The add-to-guests modal itself is opened later by
            // OpenAddProductModal when ProductSelected is raised.
            card.AddAttribute(314, "ProductSelected",
                EventCallback.Factory.Create<EProductResponse>(this, AddProduct));
            card.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Always renders the audit toggle, adds Delete in edit mode, then adds buttons that depend on
    /// the booking status. The status buttons are skipped while _bookingDetails is null.
    /// </summary>
    private void BuildNavigationActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Button>(20);
        builder.AddAttribute(21, "Variant", Variant.Secondary);
        builder.AddAttribute(22, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleAuditView));
        builder.AddAttribute(23, "ChildContent", (RenderFragment)(content =>
        {
            // The label names the view the click switches to, not the current one.
            content.AddContent(24, _showAuditPage ? _localizer["Booking View"].Value : _localizer["Audit View"].Value);
        }));
        builder.CloseComponent();

        if (_isEditMode)
        {
            AddActionButton(builder, 25, OpenBookingDeletionConfirmationModal, _localizer["Delete Booking"], true);
        }

        if (_bookingDetails is null)
        {
            return;
        }

        // Pending gets only Save as Draft. Draft gets Save as Draft and Confirm. Confirmed gets
        // Move to Draft and Confirm. Any other status gets no status buttons.
        switch (_bookingDetails.Status)
        {
            case BookingStatus.Pending:
                // Start numbers are spaced five apart because AddActionButton uses sequence
                // through sequence+4. For Draft, the first button uses 35–39, the spacer 40, and
                // Confirm 41–45. For Confirmed, the numbers are 46–50, then 51, then 52–56.
                AddActionButton(builder, 30, SaveAsDraft, _localizer["Save as Draft"], true);
                break;
            case BookingStatus.Draft:
                AddActionButton(builder, 35, SaveAsDraft, _localizer["Save as Draft"], true);
                builder.AddMarkupContent(40, " ");
                AddActionButton(builder, 41, ConfirmBooking, _localizer["Confirm"], false);
                break;
            case BookingStatus.Confirmed:
                AddActionButton(builder, 46, MoveToDraft, _localizer["Move to Draft"], true);
                builder.AddMarkupContent(51, " ");
                AddActionButton(builder, 52, ConfirmBooking, _localizer["Confirm"], false);
                break;
        }
    }

    /// <summary>
    /// Uses sequence, sequence+1, sequence+3 and sequence+4, plus sequence+2 only when outlined.
    /// Skipping a number is allowed because sequence numbers only need to increase, so callers must
    /// leave at least five numbers between calls.
    /// </summary>
    private void AddActionButton(RenderTreeBuilder builder, int sequence, Func<Task> onClick, string text,
        bool outlined)
    {
        builder.OpenComponent<Button>(sequence);
        builder.AddAttribute(sequence + 1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        if (outlined)
        {
            builder.AddAttribute(sequence + 2, "Outlined", true);
        }
        builder.AddAttribute(sequence + 3, "ChildContent", (RenderFragment)(content =>
        {
            content.AddContent(sequence + 4, text);
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The status chip's colour and icon come from BookingDetailsExtensions. Its text is the enum
    /// name humanized and upper-cased, so a status of Confirmed displays as CONFIRMED.
    /// </summary>
    private void BuildBookingHeader(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ChannelPortalPageTitle>(60);
        builder.AddAttribute(61, "Title", _pageTitle);
        builder.AddAttribute(62, "EndContent", (RenderFragment)(end =>
        {
            end.OpenElement(63, "div");
            end.OpenComponent<Chip>(64);
            end.AddAttribute(65, "Status", BookingDetailsExtensions.AsChipStatus(_bookingDetails.Status));
            end.AddAttribute(66, "DisplayValue", _bookingDetails.Status.ToString().Humanize().ToUpper());
            end.AddAttribute(67, "Icon", BookingDetailsExtensions.AsIconMarkup(_bookingDetails.Status));
            end.CloseComponent();
            end.CloseElement();
        }));
        builder.CloseComponent();

        // The warning card is built only when the booking service returned a non-empty message.
        if (!string.IsNullOrEmpty(_bookingWarningMessage))
        {
            builder.OpenComponent<TextCard>(70);
            builder.AddAttribute(71, "Class", "mb-3");
            builder.AddAttribute(72, "Variant", EvberelTextCardColorVariants.Warning);
            builder.AddAttribute(73, "CardContent", (RenderFragment)(card =>
            {
                card.OpenElement(74, "span");
                card.OpenComponent<Icon>(75);
                card.AddAttribute(76, "Markup", FlagIconMarkup);
                card.AddAttribute(77, "Size", 16);
                card.CloseComponent();
                card.AddMarkupContent(78, " ");
                card.AddContent(79, _bookingWarningMessage);
                card.CloseElement();
            }));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// The EditForm with DataAnnotationsValidator gives inline messages for the agent reference and
    /// travel date inputs. SaveAsDraft and ConfirmBooking do not read this form's context; they
    /// build fresh EditContexts of their own.
    /// </summary>
    private void BuildBookingForm(RenderTreeBuilder builder)
    {
        builder.OpenComponent<EditForm>(100);
        builder.AddAttribute(101, "Model", _bookingDetails);
        builder.AddAttribute(102, "ChildContent", (RenderFragment<EditContext>)(context => form =>
        {
            form.OpenComponent<DataAnnotationsValidator>(103);
            form.CloseComponent();

            form.OpenElement(104, "div");
            form.AddAttribute(105, "class", "row align-items-center m-0 w-100");

            form.OpenElement(106, "div");
            form.AddAttribute(107, "class", "col-12 col-md-6 d-flex gap-3 p-0");

            form.OpenElement(108, "div");
            form.AddAttribute(109, "class", "flex-grow-1");
            form.OpenElement(110, "div");
            form.AddAttribute(111, "class", "d-flex gap-2 flex-sm-column flex-md-row");
            form.OpenComponent<Text>(112);
            form.AddAttribute(113, "DisableMargin", true);
            form.AddAttribute(114, "Class", "fw-bold");
            form.AddAttribute(115, "ChildContent", (RenderFragment)(label =>
            {
                label.AddContent(116, _localizer["Agent"].Value);
                label.AddContent(117, ": ");
            }));
            form.CloseComponent();
            form.OpenComponent<UserStateView>(118);
            form.AddAttribute(119, "ChildContent", (RenderFragment<UserState>)(userState => agent =>
            {
                // When the booking carries an agent trading entity id, the agent name links to
                // that business profile. Otherwise it is plain text.
                if (!string.IsNullOrWhiteSpace(_bookingDetails.AgentTradingEntityId))
                {
                    agent.OpenElement(120, "a");
                    agent.AddAttribute(121, "class", "evberel-text--primary fw-bold");
                    agent.AddAttribute(122, "href",
                        PageRoutes.GetBusinessProfileRoute(_bookingDetails.AgentTradingEntityId));
                    agent.AddContent(123, _bookingDetails.Agent);
                    agent.CloseElement();
                    return;
                }

                agent.OpenComponent<Text>(124);
                agent.AddAttribute(125, "DisableMargin", true);
                agent.AddAttribute(126, "ChildContent", (RenderFragment)(value =>
                {
                    value.AddContent(127, _bookingDetails.Agent);
                }));
                agent.CloseComponent();
            }));
            form.CloseComponent();
            form.CloseElement();
            form.CloseElement();

            form.OpenElement(130, "div");
            form.AddAttribute(131, "class", "flex-grow-1");
            form.OpenElement(132, "div");
            form.AddAttribute(133, "class", "d-flex gap-2 flex-sm-column flex-md-row");
            form.OpenComponent<Text>(134);
            form.AddAttribute(135, "DisableMargin", true);
            form.AddAttribute(136, "Class", "fw-bold");
            form.AddAttribute(137, "ChildContent", (RenderFragment)(label =>
            {
                label.AddContent(138, _localizer["Booking #"].Value);
                label.AddContent(139, ": ");
            }));
            form.CloseComponent();
            form.OpenComponent<Text>(140);
            form.AddAttribute(141, "DisableMargin", true);
            form.AddAttribute(142, "ChildContent", (RenderFragment)(value =>
            {
                value.AddContent(143, _bookingDetails.BookingReference);
            }));
            form.CloseComponent();
            form.CloseElement();
            form.CloseElement();

            form.CloseElement();

            form.OpenElement(150, "div");
            form.AddAttribute(151, "class", "col-12 col-md-6 d-flex gap-3 p-0");

            form.OpenElement(152, "div");
            form.AddAttribute(153, "class", "flex-grow-1");
            form.OpenComponent<TextInput>(154);
            form.AddAttribute(155, "DisplayName", "Agent Reference");
            // Two-way binding that writes straight into the local _bookingDetails. ValueExpression
            // and ValidateFor point at the same property, so validation messages attach to this
            // input.
            form.AddAttribute(156, "ValidateFor", (Expression<Func<string>>)(() => _bookingDetails.AgentReference));
            form.AddAttribute(157, "Value", _bookingDetails.AgentReference);
            form.AddAttribute(158, "ValueChanged",
                EventCallback.Factory.Create<string>(this, value => _bookingDetails.AgentReference = value));
            form.AddAttribute(159, "ValueExpression",
                (Expression<Func<string>>)(() => _bookingDetails.AgentReference));
            form.CloseComponent();
            form.CloseElement();

            form.OpenElement(160, "div");
            form.AddAttribute(161, "class", "flex-grow-1");
            form.OpenComponent<DateInput<DateTimeOffset>>(162);
            form.AddAttribute(163, "DisplayName", "Travel Date");
            form.AddAttribute(164, "Required", true);
            form.AddAttribute(165, "Value", _bookingDetails.TravelDate);
            form.AddAttribute(166, "ValueExpression",
                (Expression<Func<DateTimeOffset>>)(() => _bookingDetails.TravelDate));
            form.AddAttribute(167, "ValidateFor",
                (Expression<Func<DateTimeOffset>>)(() => _bookingDetails.TravelDate));
            // The chosen date is not written into _bookingDetails here. It goes to the basket
            // service, and the page's handler for ArrivalDateUpdated, TravelDateChanged, refreshes
            // the warning message and repricing.
            form.AddAttribute(168, "ValueChanged",
                EventCallback.Factory.Create<DateTimeOffset>(this,
                    travelDate => _basketService.UpdateArrivalDate(travelDate)));
            // The earliest selectable date is 36500 days before the client's local current time.
            // It is formatted as yyyy-MM-dd, the form an HTML date input expects for min.
            form.AddAttribute(169, "min", (DateTime.Now - TimeSpan.FromDays(36500)).ToString("yyyy-MM-dd"));
            form.CloseComponent();
            form.CloseElement();

            form.CloseElement();

            form.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Lays out the guests card from top to bottom. First come a heading row with the optional
    /// reservation timer and expand toggle, then the save loading bar. Next is either one
    /// CreateBookingGuest per guest or an empty-state hint. The card ends with the total, the Add
    /// Guest link and any booking-level validation errors.
    /// </summary>
    private void BuildGuestsCard(RenderTreeBuilder builder)
    {
        builder.OpenElement(200, "div");
        builder.AddAttribute(201, "class", "d-flex flex-column h-100 flex-grow-1");

        builder.OpenElement(202, "div");
        builder.AddAttribute(203, "class", "d-flex flex-column mb-3");
        builder.OpenElement(204, "div");
        builder.AddAttribute(205, "class", "d-flex justify-content-between align-items-center");
        builder.OpenComponent<Text>(206);
        builder.AddAttribute(207, "Typography", Typography.Heading);
        builder.AddAttribute(208, "Class", "evberel-text--primary");
        builder.AddAttribute(209, "DisableMargin", true);
        builder.AddAttribute(210, "ChildContent", (RenderFragment)(heading =>
        {
            heading.AddContent(211, _localizer["Guests"].Value);
        }));
        builder.CloseComponent();

        builder.OpenElement(212, "div");
        builder.AddAttribute(213, "class", "d-flex gap-2 align-items-center");
        // The expiry timer appears only when some product line has temporary reservations. It
        // receives every reservation of every guest's product lines, flattened into one sequence,
        // and its refresh calls RefreshReservations.
        if (_bookingDetails.GuestBookingDetails.Any(g => g.ProductDetails.Any(p => p.HasTemporaryReservations)))
        {
            builder.OpenComponent<ReservationExpiryTimer>(214);
            builder.AddAttribute(215, "Reservations", _bookingDetails.GuestBookingDetails
                .SelectMany(g => g.ProductDetails)
                .SelectMany(product => product.Reservations));
            builder.AddAttribute(216, "OnRefresh", EventCallback.Factory.Create(this, RefreshReservations));
            builder.CloseComponent();
        }
        // The expand/collapse toggle is shown once at least one guest has a product line.
        if (_bookingDetails.GuestBookingDetails.Any(g => g.ProductDetails.Any()))
        {
            builder.OpenComponent<Button>(217);
            builder.AddAttribute(218, "Outlined", true);
            builder.AddAttribute(219, "Size", ButtonSize.Small);
            builder.AddAttribute(220, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleExpandAll));
            builder.AddAttribute(221, "ChildContent", (RenderFragment)(content =>
            {
                // All over the captured components chooses the label. With three captured guests
                // of which two are expanded, it reads Expand All. An empty dictionary makes All
                // true, so it reads Collapse All.
                content.AddContent(222, _createBookingGuests.Values.All(g => g.IsExpanded)
                    ? _localizer["Collapse All"].Value
                    : _localizer["Expand All"].Value);
            }));
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenComponent<ActivityStatusView>(223);
        builder.AddAttribute(224, "Monitor", _saveActivityMonitor);
        builder.AddAttribute(225, "Loading", (RenderFragment)(loading =>
        {
            loading.OpenComponent<LoadingBar>(226);
            loading.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();

        if (_bookingDetails.GuestBookingDetails.Any())
        {
            // Each guest's callbacks close over that guest's Reference, so the shared handlers
            // know which guest a quantity change, line removal or reservation link belongs to.
            foreach (var guest in _bookingDetails.GuestBookingDetails)
            {
                builder.OpenElement(230, "div");
                builder.AddAttribute(231, "class", "mb-3");
                builder.OpenComponent<CreateBookingGuest>(232);
                builder.AddAttribute(233, "Guest", guest);
                // When PrimaryContactDetails is null, the null-conditional yields null and the
                // comparison is false, so no guest is marked primary.
                builder.AddAttribute(234, "IsPrimaryContact",
                    guest.Reference == _bookingDetails.PrimaryContactDetails?.GuestReference);
                builder.AddAttribute(235, "BookingStatus", _bookingDetails.Status);
                builder.AddAttribute(236, "EditGuest", EventCallback.Factory.Create<Guid>(this, EditGuest));
                builder.AddAttribute(237, "DeleteGuest", EventCallback.Factory.Create<Guid>(this, RemoveGuest));
                builder.AddAttribute(238, "QuantityChanged",
                    EventCallback.Factory.Create<(decimal, BookingProductDetail)>(this,
                        change => OnQuantityChanged(change.Item1, change.Item2)));
                builder.AddAttribute(239, "ValueExceeded",
                    EventCallback.Factory.Create<(QuantityExceededEvent, string)>(this,
                        exceeded => OnQuantityValueExceeded(exceeded.Item1, guest.Reference, exceeded.Item2)));
                builder.AddAttribute(240, "RemoveProduct",
                    EventCallback.Factory.Create<string>(this,
                        lineReference => RemoveProductFromGuest(guest.Reference, lineReference)));
                builder.AddAttribute(241, "ReservationLinkClicked",
                    EventCallback.Factory.Create<int>(this,
                        coreProductId => NavigateToReservations(guest.Reference, coreProductId)));
                // The flat product list is rebuilt from every category on each render and passed
                // to every guest component.
                builder.AddAttribute(242, "Products",
                    _categoryProducts.SelectMany(p => p.EProductResponses).ToList());
                builder.AddAttribute(243, "OnExpandChanged", EventCallback.Factory.Create(this, StateHasChanged));
                // The capture overwrites the dictionary entry on each render, so the entry holds
                // the component instance currently rendered for that guest reference.
                builder.AddComponentReferenceCapture(244,
                    value => _createBookingGuests[guest.Reference] = (CreateBookingGuest)value);
                builder.CloseComponent();
                builder.CloseElement();
            }
        }
        else
        {
            builder.OpenElement(250, "div");
            builder.AddAttribute(251, "class",
                "w-100 d-flex justify-content-center evberel-text--tertiary align-items-center");
            builder.OpenComponent<Text>(252);
            builder.AddAttribute(253, "Typography", Typography.Subtitle);
            builder.AddAttribute(254, "ChildContent", (RenderFragment)(content =>
            {
                content.AddContent(255, "[ ");
                content.AddContent(256, _localizer["Please add guests before choosing a product"].Value);
                content.AddContent(257, " ]");
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.OpenElement(260, "div");
        builder.AddAttribute(261, "class", "d-flex justify-content-end p-2 gap-5");
        builder.OpenComponent<Text>(262);
        builder.AddAttribute(263, "ChildContent", (RenderFragment)(content =>
        {
            content.AddContent(264, _localizer["Total:"].Value);
        }));
        builder.CloseComponent();
        builder.OpenComponent<Text>(265);
        builder.AddAttribute(266, "ChildContent", (RenderFragment)(content =>
        {
            // GetBookingTotal asks the booking model for its total, and the culture provider
            // formats it as currency.
            content.AddContent(267, _cultureProvider.FormatCurrency(GetBookingTotal()));
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(270, "div");
        builder.AddAttribute(271, "class", "w-100 d-flex justify-content-end");
        builder.OpenComponent<Button>(272);
        builder.AddAttribute(273, "Variant", Variant.Link);
        // The Add Guest link opens the guest modal without pre-ticking the primary contact option.
        // Only the automatic first-guest prompt passes true.
        builder.AddAttribute(274, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddGuest(false)));
        builder.AddAttribute(275, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<Text>(276);
            content.AddAttribute(277, "Typography", Typography.Caption);
            content.AddAttribute(278, "Class", "evberel-text--primary");
            content.AddAttribute(279, "ChildContent", (RenderFragment)(label =>
            {
                label.AddContent(280, _localizer["Add Guest"].Value);
            }));
            content.CloseComponent();
            content.AddMarkupContent(281, " ");
            content.OpenComponent<Icon>(282);
            content.AddAttribute(283, "Markup", AddGuestIconMarkup);
            content.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();

        // Messages collected by the last failed validation appear under the card. A later
        // successful validation clears both the flag and the list.
        if (_validationFailed && _globalBookingValidationErrors.Any())
        {
            foreach (var error in _globalBookingValidationErrors)
            {
                builder.OpenComponent<Text>(290);
                builder.AddAttribute(291, "Class", "evberel-text--danger text-font-secondary");
                builder.AddAttribute(292, "Typography", Typography.Caption);
                builder.AddAttribute(293, "ChildContent", (RenderFragment)(content =>
                {
                    content.AddContent(294, error);
                }));
                builder.CloseComponent();
            }
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Loads everything under the page-load monitor, then records the breadcrumb. In create mode it
    /// then asks for the first guest and saves a draft straight away.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await _pageLoadActivityMonitor.RunTask(InitializePage());
        // This runs after InitializePage so that _pageTitle already reflects _isEditMode when the
        // breadcrumb entry is recorded.
        _breadcrumbsHandler.Add(new KeyValuePair<string, string>(_pageTitle, _navigationManager.Uri));
        _items = _breadcrumbsHandler.List();

        // In create mode the page re-renders so the loaded page and breadcrumbs are current before
        // the first-guest modal is awaited.
        if (string.IsNullOrWhiteSpace(BookingId))
        {
            StateHasChanged();
            await AddFirstGuestThenSaveAsDraft();
        }

        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Loads the bootstrap booking configuration and subscribes to store events. It then loads or
    /// creates the booking, fetches the product catalogue and fetches the booking warning. The
    /// steps run in that order because the product lookup and the warning both read the booking
    /// just set.
    /// </summary>
    private async Task InitializePage()
    {
        _channelPortalBookingConfig =
            (await _bootstrapService.BootstrapInfoWrapper.LazyGet()).ChannelPortalBookingConfiguration;

        // Each Subscribe call pairs a subscription with its matching Unsubscribe and keeps the
        // pair in _subs. Dispose disposes _subs when the page goes away.
        _subs.Subscribe(
            () =>
            {
                _globalServiceLayer.Subscribe(OpenAddProductModal, ProductEvents.ProductSelected);
            },
            () =>
            {
                _globalServiceLayer.Unsubscribe(OpenAddProductModal, ProductEvents.ProductSelected);
            });
        _subs.Subscribe(
            () =>
            {
                _globalServiceLayer.Subscribe(ConfirmedBookingSuccess, BasketEvents.BookingConfirmed);
            },
            () =>
            {
                _globalServiceLayer.Unsubscribe(ConfirmedBookingSuccess, BasketEvents.BookingConfirmed);
            });
        _subs.Subscribe(
            () =>
            {
                _globalServiceLayer.Subscribe(UpdateConfirmedBookingSuccess, BasketEvents.ConfirmedBookingUpdated);
            },
            () =>
            {
                _globalServiceLayer.Unsubscribe(UpdateConfirmedBookingSuccess, BasketEvents.ConfirmedBookingUpdated);
            });
        _subs.Subscribe(
            () =>
            {
                // Four events share the BasketUpdated handler: basket changes, guest additions,
                // guest removals and reservation refreshes. Each one reloads _bookingDetails from
                // the basket store.
                _globalServiceLayer.Subscribe(BasketUpdated, BasketEvents.BasketUpdated,
                    BasketEvents.GuestAdded,
                    BasketEvents.GuestRemoved,
                    ReservationEvents.ReservationsRefreshed);
            },
            () =>
            {
                _globalServiceLayer.Unsubscribe(BasketUpdated, BasketEvents.BasketUpdated,
                    BasketEvents.GuestAdded, BasketEvents.GuestRemoved,
                    ReservationEvents.ReservationsRefreshed);
            });
        _subs.Subscribe(
            () =>
            {
                _globalServiceLayer.Subscribe(TravelDateChanged, BasketEvents.ArrivalDateUpdated);
            },
            () =>
            {
                _globalServiceLayer.Unsubscribe(TravelDateChanged, BasketEvents.ArrivalDateUpdated);
            });

        _isSeller = _userService.StoreState.ActingTradingEntity.IsSeller;

        // Edit path: the booking is loaded and then repriced with the price-change modal enabled,
        // so prices that moved since the last save are reported while the page loads.
        if (!string.IsNullOrWhiteSpace(BookingId))
        {
            _isEditMode = true;
            _bookingDetails = await _basketService.GetBooking(BookingId);
            await UpdateBasketPricing(true);
        }
        else
        {
            // Create path: a fresh basket is created, then stamped with the acting entity's name,
            // the user's display name, Seller or Buyer from the entity flag, and the entity id.
            // The stamped booking replaces the one from CreateBasket.
            _bookingDetails = await _basketService.CreateBasket();
            var userState = _userService.StoreState;
            _bookingDetails = _basketService.UpdateAgentInformation(userState.ActingTradingEntity.Name,
                userState.DisplayName, userState.ActingTradingEntity.IsSeller ? "Seller" : "Buyer",
                userState.ActingTradingEntity.Id);
        }

        // Products are looked up for the booking's agent trading entity, falling back to the
        // acting entity when that is null. A null response becomes an empty list.
        _categoryProducts =
        (await _productService.GetCategoryProducts(
            _bookingDetails?.AgentTradingEntityId ?? _userService.StoreState.ActingTradingEntity.Id))?.ToList() ??
                new();


        _bookingWarningMessage = await _bookingService.GetBookingDetailsWarningMessage(_bookingDetails);
    }

    /// <summary>
    /// Validates only the primary contact, copies it to the basket service, then updates or creates
    /// the booking under the save monitor. A first create switches to edit mode and moves to the
    /// edit route for the new id. _saveInProgress blocks re-entry and is cleared both on validation
    /// failure and at the end.
    /// </summary>
    private async Task SaveAsDraft()
    {
        if (_saveInProgress)
        {
            return;
        }
        _saveInProgress = true;

        var validationPassed = await ValidateFormsForDraftBooking();

        //  If the user tried to save but the validation fails they broke a rule and should be modaled as such
        if (!validationPassed)
        {
            _saveInProgress = false;
            return;
        }

        // Primary contact details are edited directly on the local _bookingDetails by AddGuest and
        // EditGuest, so they are copied to the basket service before the save request.
        await _basketService.UpdatePrimaryContactDetails(_bookingDetails.PrimaryContactDetails);

        if (_isEditMode)
        {
            _bookingDetails = await _saveActivityMonitor.RunTask(_basketService.UpdateBooking());
        }
        else
        {
            _bookingDetails = await _saveActivityMonitor.RunTask(_basketService.CreateBooking());
            _isEditMode = true;
            // Navigating to the edit route binds the new id to BookingId, so later visits and
            // RefreshReservations work against the created booking.
            _navigationManager.NavigateTo(PageRoutes.GetBookingEditRoute(_bookingDetails.Id));
        }

        // A booking still Confirmed after the save gets the confirmed-edit message. Any other
        // status gets the draft message.
        var message = _bookingDetails.Status == BookingStatus.Confirmed
            ? _localizer["Booking Successfully Saved As Confirmed Edit"].Value
            : _localizer["Booking Successfully Saved As Draft"].Value;

        if (_bookingDetails is not null)
        {
            _bannerService.Open(message, BannerVariant.Success);
        }

        _saveInProgress = false;
    }

    /// <summary>
    /// Asks for confirmation, because the modal warns that pricing is recalculated at current
    /// rates. It then validates the primary contact, copies it to the basket service and moves the
    /// booking back to draft.
    /// </summary>
    private async Task MoveToDraft()
    {
        var options = new Dictionary<string, object>
        {
            {
                "ConfirmationMessage",
                _localizer["Are you sure you want to move this booking back to Draft? Pricing will be recalculated at the current rates."].Value
            },
            { "ButtonText", _localizer["Move to Draft"].Value }
        };

        var modalResult = await _modalService.Open(
            new ModalRequest(typeof(ConfirmationModal), _localizer["Move to Draft"], false, true, options));

        if (modalResult.Cancelled)
        {
            return;
        }

        // Proceeds only when the modal returned the boolean true. A missing, non-boolean or false
        // result is treated like a cancel.
        if (modalResult.Result is not bool confirm || !confirm)
        {
            return;
        }

        var validationPassed = await ValidateFormsForDraftBooking();

        //  If the user tried to remove the booking from confirmed with invalid details you failed them.
        if (!validationPassed)
        {
            return;
        }

        await _basketService.UpdatePrimaryContactDetails(_bookingDetails.PrimaryContactDetails);
        var booking = await _basketService.MoveToDraft();

        // Only a non-null booking from MoveToDraft updates the page: it shows a banner, moves to
        // the edit route and replaces _bookingDetails. A null result leaves the page unchanged.
        if (booking is not null)
        {
            _bannerService.Open(_localizer["Booking Successfully Moved To Draft"], BannerVariant.Success);
            _navigationManager.NavigateTo(PageRoutes.GetBookingEditRoute(booking.Id));
            _isEditMode = true;
            _bookingDetails = booking;
        }
    }

    /// <summary>
    /// Shares the _saveInProgress guard with saving and confirming, so deletion cannot start during
    /// a save. The guard is cleared whether or not the user confirmed.
    /// </summary>
    private async Task OpenBookingDeletionConfirmationModal()
    {
        if (_saveInProgress)
        {
            return;
        }

        _saveInProgress = true;

        var options = new Dictionary<string, object>
        {
            {
                "Message",
                _localizer["Are you sure you want to delete this booking?"].Value
            },
        };

        var modalResult = await _modalService.Open(
            new ModalRequest(typeof(BookingDeletionConfirmationModal), _localizer["Delete Booking"], false, false, options));

        // Only Cancelled is checked here; any result that is not a cancel leads to deletion under
        // the save monitor.
        if (!modalResult.Cancelled)
        {
            await _saveActivityMonitor.RunTask(DeleteBooking());
        }

        _saveInProgress = false;
    }

    /// <summary>
    /// A non-null response counts as success: it shows a banner and leaves for the bookings list
    /// chosen by _isSeller.
    /// </summary>
    private async Task DeleteBooking()
    {
        var response = await _basketService.DeleteBooking();

        if (response is not null)
        {
            _bannerService.Open(_localizer["Booking Deleted"], BannerVariant.Success);
            NavigateToBookings();
        }
    }

    /// <summary>
    /// The guest modal opens pre-ticked as primary contact, and SaveAsDraft runs whether or not a
    /// guest was added. Primary contact validation then decides whether a booking is created.
    /// </summary>
    private async Task AddFirstGuestThenSaveAsDraft()
    {
        await AddGuest(true);
        await SaveAsDraft();
    }

    /// <summary>
    /// Opens the guest modal and, when it returns a CreateGuestDetailsRequest, adds one guest under
    /// a new reference. If the modal's Make Primary Contact option was ticked, its details are
    /// copied into the local primary contact.
    /// </summary>
    private async Task AddGuest(bool primaryContact = false)
    {
        var modalResult =
            await OpenGuestModal("Add Guest", isPrimaryContact: primaryContact);

        if (!modalResult.Cancelled)
        {
            var request = modalResult.Result as CreateGuestDetailsRequest;
            if (request is not null)
            {
                // The reference is generated on the client. It later keys the primary contact, the
                // guest component dictionary and every guest-scoped callback.
                var guestReference = Guid.NewGuid();

                // Sent as a one-element list. DateOfBirth is read with .Value, so the modal must
                // return a date of birth, or an InvalidOperationException is thrown.
                await _basketService.AddGuests(new List<BookingGuestDetail>
                {
                    new()
                    {
                        FirstName = request?.GuestFirstName,
                        LastName = request?.GuestLastName,
                        Email = request?.GuestEmail,
                        PhoneNumber = request?.GuestPhoneNumber,
                        DateOfBirth = request.DateOfBirth.Value,
                        Reference = guestReference
                    }
                });

                // The primary contact is held on the local _bookingDetails and only reaches the
                // basket service through UpdatePrimaryContactDetails in SaveAsDraft or
                // MoveToDraft.
                if (request.MakePrimaryContact)
                {
                    _bookingDetails.PrimaryContactDetails.GuestReference = guestReference;
                    _bookingDetails.PrimaryContactDetails.GuestFirstName = request.GuestFirstName;
                    _bookingDetails.PrimaryContactDetails.GuestLastName = request.GuestLastName;
                    _bookingDetails.PrimaryContactDetails.GuestEmail = request.GuestEmail;
                    _bookingDetails.PrimaryContactDetails.GuestPhone = request.GuestPhoneNumber;
                }
            }
        }
    }

    /// <summary>
    /// Builds a prefilled CreateGuestDetailsRequest and opens AddGuestModal with a localized title.
    /// Empty strings are the defaults for a blank add; EditGuest passes the current values.
    /// </summary>
    private Task<ModalResult> OpenGuestModal(string modalTitle, string? guestFirstName = "",
        string? guestLastName = "", DateTime? dateOfBirth = null, string? guestEmail = "",
        string? guestPhoneNumber = "", bool isPrimaryContact = false)
    {
        var options = new Dictionary<string, object>
        {
            {
                "GuestDetails",
                new CreateGuestDetailsRequest
                {
                    GuestFirstName = guestFirstName,
                    GuestLastName = guestLastName,
                    DateOfBirth = dateOfBirth,
                    GuestEmail = guestEmail,
                    GuestPhoneNumber = guestPhoneNumber,
                    MakePrimaryContact = isPrimaryContact
                }
            }
        };

        return _modalService.Open(
            new ModalRequest(typeof(AddGuestModal), _localizer[modalTitle], false, true, options));
    }


    /// <summary>
    /// Edits a guest in place, updates or clears the primary contact, then reprices and revalidates
    /// that guest's products. An unknown reference returns without opening the modal.
    /// </summary>
    private async Task EditGuest(Guid reference)
    {
        var guest = _bookingDetails.GuestBookingDetails.FirstOrDefault(g => g.Reference == reference);

        if (guest is null) return;

        // The modal's primary contact option starts ticked when this guest is the current primary
        // contact.
        var makePrimaryContact = reference == _bookingDetails.PrimaryContactDetails.GuestReference;
        var modalResult = await OpenGuestModal("Edit Guest", guest.FirstName, guest.LastName, guest.DateOfBirth,
            guest.Email, guest.PhoneNumber, makePrimaryContact);


        if (!modalResult.Cancelled)
        {
            var request = modalResult.Result as CreateGuestDetailsRequest;
            if (request is not null)
            {
                // The found guest object is mutated directly; the basket service is not called
                // with the new details here.
                guest.FirstName = request?.GuestFirstName;
                guest.LastName = request?.GuestLastName;
                guest.Email = request?.GuestEmail;
                guest.PhoneNumber = request?.GuestPhoneNumber;
                guest.DateOfBirth = request.DateOfBirth.Value;

                // If the option is unticked, the primary contact is cleared only when no other
                // guest holds it. For example, if guest A was primary and is saved unticked, no
                // other guest matches, so the contact is reset. If guest B is primary and A is
                // edited unticked, B matches and the contact is kept.
                if (request.MakePrimaryContact)
                {
                    _bookingDetails.PrimaryContactDetails.GuestReference = reference;
                    _bookingDetails.PrimaryContactDetails.GuestFirstName = request.GuestFirstName;
                    _bookingDetails.PrimaryContactDetails.GuestLastName = request.GuestLastName;
                    _bookingDetails.PrimaryContactDetails.GuestEmail = request.GuestEmail;
                    _bookingDetails.PrimaryContactDetails.GuestPhone = request.GuestPhoneNumber;
                }
                else if (!_bookingDetails.GuestBookingDetails.Any(g =>
                             g.Reference == _bookingDetails.PrimaryContactDetails.GuestReference &&
                             g.Reference != reference))
                {
                    _bookingDetails.PrimaryContactDetails = new PrimaryGuestBookingDetails();
                }

                // Repricing may show the price-change modal. Validation then reloads this guest's
                // product errors, because a new date of birth can change which products are valid.
                await UpdateBasketPricing();

                await ValidateGuestProducts(guest.Reference);
            }
        }
    }

    /// <summary>
    /// Asks for confirmation naming the guest and removes the guest through the basket service
    /// unless cancelled. An unknown reference does nothing.
    /// </summary>
    private async Task RemoveGuest(Guid reference)
    {
        var guest = _bookingDetails.GuestBookingDetails.FirstOrDefault(g => g.Reference == reference);
        if (guest is not null)
        {
            var options = new Dictionary<string, object>
            {
                {
                    "ConfirmationMessage",
                    _localizer["Are you sure you want to remove {0}?", guest.FullName].Value
                },
                { "ButtonText", _localizer["Remove"].Value }
            };

            var result = await _modalService.Open(
                new ModalRequest(typeof(ConfirmationModal), _localizer["Remove Guest"], false, true, options));

            if (!result.Cancelled)
            {
                await _basketService.RemoveGuest(reference);
            }

            // Re-renders whether the removal was confirmed or cancelled.
            StateHasChanged();
        }
    }

    /// <summary>
    /// Only records the selected product in the product service. The page's ProductSelected handler
    /// receives the product state and opens the modal.
    /// </summary>
    private async Task AddProduct(EProductResponse product)
    {
        await _productService.AssignSelectedProduct(product);
    }

    /// <summary>
    /// Removes one line by its basket line reference, then reprices with the price-change modal
    /// enabled.
    /// </summary>
    private async Task RemoveProductFromGuest(Guid guestId, string basketLineReference)
    {
        await _basketService.RemoveProductFromGuest(guestId, basketLineReference);
        await UpdateBasketPricing();
    }

    /// <summary>
    /// Runs when ProductSelected is raised. It ignores stores that are not a ProductState and
    /// requires at least one guest. It then fetches the variants valid for each guest, opens the
    /// add-to-guests modal, adds the chosen lines and reprices.
    /// </summary>
    private async void OpenAddProductModal(IStore store)
    {
        if (store is not ProductState productState)
        {
            return;
        }
        if (_bookingDetails.GuestBookingDetails.Any())
        {
            // One entry per guest carries that guest's date of birth and the same selected product
            // id, along with the booking's travel date. The service can then answer per guest.
            var validVariantResponse = await _basketService.GetValidVariantsForGuestProducts(
                new VariantsForGuestProductsRequest
                {
                    Guests = _bookingDetails.GuestBookingDetails.Select(g =>
                        new GuestInfoForProductVariants
                        {
                            GuestReference = g.Reference,
                            GuestDateOfBirth = g.DateOfBirth,
                            EProductId = productState.SelectedProduct!.Id,
                        }).ToList(),
                    BookingTravelDate = _bookingDetails.TravelDate.Date
                });

            // When the variants cannot be fetched, an error modal is shown and no product modal
            // opens.
            if (!validVariantResponse.Success)
            {
                await _modalService.Open(new ModalRequest(typeof(ErrorMessageModal),
                    _localizer["Product Validation Warning"],
                    false,
                    true,
                    new Dictionary<string, object>
                    {
                        {
                            "ErrorMessages", new List<string>
                            {
                                "Product variant information could not be fetched."
                            }
                        }
                    }));
                return;
            }

            var options = new Dictionary<string, object>
            {
                { "Product", productState.SelectedProduct },
                { "Variants", validVariantResponse.Result.VariantsForGuestProducts },
                { "Guests", _bookingDetails.GuestBookingDetails },
                { "BookingStatus", _bookingDetails.Status }
            };

            var modalResult = await _modalService.Open(
                new ModalRequest(typeof(AddProductToGuestsModal),
                    productState.SelectedProduct.Name, false, true, options, false, true));

            if (!modalResult.Cancelled)
            {
                var request = modalResult.Result as AddProductBasketRequests;
                if (request is not null)
                {
                    // A guest that is already added but has no product. This is the first product for a guest.
                    var firstProductGuests = _bookingDetails.GuestBookingDetails
                        .Where(g => (g.ProductDetails is null || !g.ProductDetails.Any()) &&
                                    request.BasketRequests.Select(r => r.GuestReference).Contains(g.Reference))
                        .Select(g => g.Reference)
                        .ToList();

                    // firstProductGuests is taken before this call because after AddProducts those
                    // guests already have lines and could no longer be told apart.
                    await _basketService.AddProducts(request.BasketRequests);

                    // Repricing here passes false, so adding products never opens the price-change
                    // modal.
                    await UpdateBasketPricing(false);


                    // Guests receiving their first product are expanded so the new line is
                    // visible. Guests that already had lines keep their current state.
                    foreach (var guest in _createBookingGuests
                                 .Where(g => firstProductGuests.Contains(g.Key))
                                 .Select(g => g.Value))
                    {
                        guest.Expand();
                    }
                }
            }
        }
        else
        {
            // Shown instead of the modal when the booking has no guests yet.
            await _bannerService.Open(
                _localizer["You must add at least one guest before adding a product"].Value,
                BannerVariant.Warning);
        }
    }

    /// <summary>
    /// Keeps every guest that has no saved, non-new line for the selected product. A guest with a
    /// saved line for product 5 is dropped for product 5. A guest whose only product-5 line is new,
    /// or who has no lines, is kept.
    /// </summary>
    private List<BookingGuestDetail> GetFilteredGuestBookingDetails(EProductResponse selectedProduct)
    {
        var filteredGuestDetails = new List<BookingGuestDetail>();

        foreach (var guestBookingDetail in _bookingDetails.GuestBookingDetails)
        {
            var guestProductDetails = guestBookingDetail.ProductDetails
                .Where(p => !p.NewLine);

            if (guestProductDetails.Any() &&
                guestProductDetails.Any(detail => detail.EProductId == selectedProduct.Id))
            {
                continue;
            }

            filteredGuestDetails.Add(guestBookingDetail);
        }

        return filteredGuestDetails;
    }

    /// <summary>
    /// Only the Zero event leads anywhere: it asks whether to remove the line. Any other exceeded
    /// value is ignored.
    /// </summary>
    private async Task OnQuantityValueExceeded(QuantityExceededEvent quantityExceeded,
        Guid guestId,
        string lineReference)
    {
        if (quantityExceeded == QuantityExceededEvent.Zero)
        {
            await OpenProductLineRemovalConfirmationModal(guestId, lineReference);
        }

        return;
    }

    /// <summary>
    /// Writes the new quantity onto the line object, then reprices with the price-change modal
    /// enabled.
    /// </summary>
    private async Task OnQuantityChanged(decimal quantity, BookingProductDetail product)
    {
        product.Quantity = quantity;
        await UpdateBasketPricing();
    }

    /// <summary>
    /// Passes the line reference into the removal modal. On confirmation, it removes the line whose
    /// reference the modal returns.
    /// </summary>
    private async Task OpenProductLineRemovalConfirmationModal(Guid guestId, string basketLineReference)
    {
        var options = new Dictionary<string, object>
        {
            { "BasketLineReference", basketLineReference },
            {
                "Message",
                _localizer["Are you sure you want to remove this product?"].Value
            }
        };

        var result = await _modalService.Open(
            new ModalRequest(typeof(ProductRemovalConfirmationModal), _localizer["Remove Product"], false, true,
                options));

        if (!result.Cancelled)
        {
            // The removal uses the string the modal returns, not the original argument; a
            // non-string result removes nothing.
            if (result.Result is string bookingLineReference)
            {
                await RemoveProductFromGuest(guestId, bookingLineReference);
            }
        }
    }

    private decimal GetBookingTotal()
    {
        return _bookingDetails.GetBookingTotal();
    }

    /// <summary>
    /// Saves the booking first so the reservation page has a stored booking. It does nothing while
    /// another save is running.
    /// </summary>
    private async Task NavigateToReservations(Guid? guestId = null, int? coreProductId = null)
    {
        if (_saveInProgress)
        {
            return;
        }

        await SaveAsDraft();

        // An empty Id means the save did not produce a booking, and failed validation means the
        // save was refused, so in either case the page stays put.
        if (!string.IsNullOrWhiteSpace(_bookingDetails.Id) && !_validationFailed)
        {
            // With both a guest and a core product id, it opens the reservations for that product
            // line; otherwise it opens the booking's reservation page.
            if (guestId is not null && coreProductId is not null)
            {
                _navigationManager.NavigateTo(
                    PageRoutes.GetBookingReservationRoute(_bookingDetails.Id, guestId.Value, coreProductId.Value));
            }
            else
            {
                _navigationManager.NavigateTo(
                    PageRoutes.GetBookingReservationRoute(_bookingDetails.Id));
            }
        }
    }

    /// <summary>
    /// Expects the reference of an existing guest; the null-forgiving access throws if none
    /// matches. It clears that guest's line errors, asks the basket service to validate them, shows
    /// any messages, and attaches each message back onto its line.
    /// </summary>
    private async Task ValidateGuestProducts(Guid guestReference)
    {
        var guest = _bookingDetails.GuestBookingDetails
            .FirstOrDefault(g => g.Reference == guestReference);

        //  Reset error messaging as building back up
        foreach (var product in guest!.ProductDetails)
        {
            // Errors from the previous run are cleared first, so only this run's results remain on
            // the lines.
            product.Errors = new();
        }

        // The callback runs when validation data cannot be fetched; it shows a generic warning
        // instead of specific errors.
        var validationResult =
            await _basketService.ValidateGuestProducts(new ValidateGuestProductsRequest
            {
                Guest = guest,
                BookingTravelDate = _bookingDetails.TravelDate.DateTime
            },
                async errors =>
                {
                    await _modalService.Open(new ModalRequest(typeof(ErrorMessageModal),
                        _localizer["Product Validation Warning"],
                        false,
                        true,
                        new Dictionary<string, object>
                        {
                            {
                                "ErrorMessages", new List<string>
                                {
                                    "Product validation information could not be fetched. Guest products may or may not be valid."
                                }
                            }
                        }));
                });

        // The modal lists each distinct message once, even when several lines share it.
        if (validationResult.ErrorMessages.Any())
        {
            //  Show product validation error modal
            await _modalService.Open(new ModalRequest(typeof(ErrorMessageModal),
                _localizer["Product Validation Warning"],
                false,
                true,
                new Dictionary<string, object>
                {
                    {
                        "ErrorMessages", validationResult.ErrorMessages.Select(message => message.Error)
                            .Distinct()
                            .ToList()
                    }
                }));

            //  Populate product details with related errors
            foreach (var error in validationResult.ErrorMessages)
            {
                // Each error goes to the first line with the same CoreProductId, and duplicates
                // are removed. Two identical messages for core product 7 leave one entry on that
                // line. Errors with no matching line are dropped.
                var product = guest.ProductDetails.FirstOrDefault(product => product.CoreProductId == error.CoreProductId);
                if (product is not null)
                {
                    product.Errors ??= new();
                    product.Errors.Add(error.Error);
                    product.Errors = product.Errors.Distinct().ToList();
                }
            }
        }
    }


    /// <summary>
    /// Sellers go to the sales bookings list; everyone else goes to returnUrl.
    /// </summary>
    private void NavigateToBookings()
    {
        _navigationManager.NavigateTo(_isSeller
            ? "/sales/bookings"
            : returnUrl);
    }

    /// <summary>
    /// Draft saves check only the primary contact's data annotations. On failure it records the
    /// messages, sets _validationFailed and shows a warning banner.
    /// </summary>
    private async Task<bool> ValidateFormsForDraftBooking()
    {
        _validationFailed = false;
        _globalBookingValidationErrors.Clear();

        //  Booking Information
        var primaryGuestValidationContext = new EditContext(_bookingDetails.PrimaryContactDetails);
        primaryGuestValidationContext.EnableDataAnnotationsValidation();
        var isValid = primaryGuestValidationContext.Validate();

        if (!isValid)
        {
            _validationFailed = true;
            _globalBookingValidationErrors.AddRange(primaryGuestValidationContext.GetValidationMessages());
            await _bannerService.Open(
                _localizer["The booking is invalid. Please resolve all errors before saving the booking."],
                BannerVariant.Warning);
        }

        return isValid;
    }

    /// <summary>
    /// Confirmation needs three checks to pass: a valid primary contact, a valid booking model, and
    /// every guest having at least one product line. For example, two guests where one has no lines
    /// fail with the extra guests-must-have-products message. No guests at all passes the product
    /// check, because All is true on an empty list.
    /// </summary>
    private async Task<bool> ValidateFormsForConfirmedBooking()
    {
        _validationFailed = false;
        _globalBookingValidationErrors.Clear();

        //  Booking Information
        var primaryGuestValidationContext = new EditContext(_bookingDetails.PrimaryContactDetails);
        primaryGuestValidationContext.EnableDataAnnotationsValidation();
        var primaryGuestContextIsValid = primaryGuestValidationContext.Validate();

        //  Booking Information
        var bookingDetailsValidationContext = new EditContext(_bookingDetails);
        bookingDetailsValidationContext.EnableDataAnnotationsValidation();
        var bookingDetailsValid = bookingDetailsValidationContext.Validate();
        var guestsHaveProducts = _bookingDetails.GuestBookingDetails.All(g => g.ProductDetails.Any());

        var isValid = primaryGuestContextIsValid && bookingDetailsValid && guestsHaveProducts;

        if (!isValid)
        {
            _validationFailed = true;
            _globalBookingValidationErrors.AddRange(primaryGuestValidationContext.GetValidationMessages());
            _globalBookingValidationErrors.AddRange(bookingDetailsValidationContext.GetValidationMessages());

            if (!guestsHaveProducts)
            {
                _globalBookingValidationErrors.Add(_localizer["All guests must have products assigned to them."]);
            }

            await _bannerService.Open(
                _localizer["The booking is invalid. Please resolve all errors before confirming the booking."],
                BannerVariant.Warning);
        }

        return isValid;
    }

    /// <summary>
    /// Validates for confirmation, then asks the basket service to confirm under the save monitor.
    /// On success, navigation is left to the BookingConfirmed handler, ConfirmedBookingSuccess.
    /// </summary>
    private async Task ConfirmBooking()
    {
        if (_saveInProgress)
        {
            return;
        }
        _saveInProgress = true;
        var validationPassed = await ValidateFormsForConfirmedBooking();

        //  If the user tried to save but the validation fails they broke a rule and should be modaled as such
        if (!validationPassed)
        {
            _saveInProgress = false;
            return;
        }

        // The callback receives the error response and shows its distinct error messages in a
        // modal.
        await _saveActivityMonitor.RunTask(_basketService.ConfirmBooking(async response =>
        {
            await _modalService.Open(new ModalRequest(
                typeof(ErrorMessageModal),
                _localizer["Error Confirming Booking"],
                false,
                true,
                new Dictionary<string, object>
                {
                    { "ErrorMessages", response.Errors.Distinct().ToList() }
                }
            ));
        }));
        // Whatever the outcome, the page takes the basket store's current booking so the status
        // and buttons match it.
        _bookingDetails = _basketService.StoreState.BookingDetails;
        _saveInProgress = false;
    }

    /// <summary>
    /// If every captured guest is expanded, all collapse; otherwise all expand. With three guests
    /// of which two are expanded, the click expands the third and leaves the rest open.
    /// </summary>
    private void ToggleExpandAll()
    {
        var allExpanded = _createBookingGuests.All(g => g.Value.IsExpanded);

        if (allExpanded)
        {
            foreach (var guest in _createBookingGuests.Values)
            {
                guest.Collapse();
            }

            return;
        }

        foreach (var guest in _createBookingGuests.Values)
        {
            guest.Expand();
        }
    }

    /// <summary>
    /// Asks the basket service to reprice and, when the flag is set and any per-product summaries
    /// came back, shows the recorded total against the current one. It always re-renders
    /// afterwards.
    /// </summary>
    private async Task UpdateBasketPricing(bool openBookingPriceChangedConfirmationModal = true)
    {
        var summaries = await _basketService.UpdateBasketPricing();

        if (openBookingPriceChangedConfirmationModal)
        {
            if (summaries.Any())
            {
                await OpenBookingPriceChangedConfirmationModal(_bookingDetails.RecordedTotal,
                    _bookingDetails.Total,
                    summaries);
            }
        }

        StateHasChanged();
    }

    /// <summary>
    /// Used by BasketUpdated: when the booking's TotalChanged flag is set, shows the price-change
    /// modal from the booking's own recorded total, current total and summaries.
    /// </summary>
    private async void CheckBookingPriceChanged()
    {
        if (_bookingDetails is not null)
        {
            if (_bookingDetails.TotalChanged)
            {
                await OpenBookingPriceChangedConfirmationModal(
                    _bookingDetails.RecordedTotal,
                    _bookingDetails.Total,
                    _bookingDetails.ProductPriceChangeSummaries);
            }
        }
    }

    private async Task OpenBookingPriceChangedConfirmationModal(decimal pastBookingTotal, decimal currentBookingTotal,
        List<BookingProductPriceChangeSummary> productPriceChangeSummaries)
    {
        await _modalService.Open(new ModalRequest(typeof(BookingPriceChangedConfirmationModal),
            _localizer["Prices Changed"], false, true, new Dictionary<string, object>
            {
                { "PastBookingTotal", pastBookingTotal },
                { "CurrentBookingTotal", currentBookingTotal },
                { "BookingProductPriceChangeSummaries", productPriceChangeSummaries }
            }));
    }

    /// <summary>
    /// Replaces the local booking with the store's copy, checks for a price change and re-renders.
    /// Any local edits that were not sent to the basket service are replaced by the store's values.
    /// </summary>
    private async void BasketUpdated(IStore store)
    {
        _bookingDetails = _basketService.StoreState.BookingDetails;
        CheckBookingPriceChanged();
        StateHasChanged();
    }

    /// <summary>
    /// After a confirmed booking is updated, it shows a banner and opens the booking's details
    /// page. Sellers get the sales route; agents get the agent route.
    /// </summary>
    private async void UpdateConfirmedBookingSuccess(IStore store)
    {
        _bannerService.Open(_localizer["Update Confirmed Booking Successfully"], BannerVariant.Success);
        _navigationManager.NavigateTo(_isSeller
            ? PageRoutes.GetSalesBookingDetailsRoute(_bookingDetails.Id)
            : PageRoutes.GetAgentBookingDetailsRoute(_bookingDetails.Id));
    }

    /// <summary>
    /// After confirmation, it shows a banner and leaves for the bookings list chosen by _isSeller.
    /// </summary>
    private async void ConfirmedBookingSuccess(IStore store)
    {
        _bannerService.Open(_localizer["Booking Successfully Confirmed"], BannerVariant.Success);
        _navigationManager.NavigateTo(_isSeller
            ? "/sales/bookings"
            : returnUrl);
    }

    /// <summary>
    /// Refreshes the warning message for the new date before repricing, with the price-change modal
    /// enabled.
    /// </summary>
    private async void TravelDateChanged(IStore store)
    {
        _bookingWarningMessage = await _bookingService.GetBookingDetailsWarningMessage(_bookingDetails);
        await UpdateBasketPricing();
    }

    /// <summary>
    /// Flips between the booking and audit views. RefreshContent is called so the navigation
    /// actions, built inside the setter's content, show the new label.
    /// </summary>
    private void ToggleAuditView()
    {
        _showAuditPage = !_showAuditPage;
        _navigationContentSetter.RefreshContent();
    }

    /// <summary>
    /// Refreshes the booking's reservations under the save monitor, then reloads the booking by
    /// BookingId, which must be set.
    /// </summary>
    private async Task RefreshReservations()
    {
        await _saveActivityMonitor.RunTask(
            _reservationService.RefreshReservations(new RefreshReservationsRequest { BookingId = BookingId! }));
        _bookingDetails = await _basketService.GetBooking(BookingId!);
    }

    /// <summary>
    /// Disposing _subs disposes the subscription pairs registered in InitializePage.
    /// </summary>
    public void Dispose()
    {
        _subs.Dispose();
    }
}
