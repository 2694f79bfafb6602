/*
 * Lets an agent reserve events for each guest's product lines on a booking. Page state lives in
 * the address: guest, basket line, line index, core product, component product and its index are
 * query parameters, and the date and attribute filters are filter entries. User actions (guest
 * select, tabs, date, filters) only navigate; HandleLocationChanged then runs Search, which
 * re-reads the address, queries events and picks the tab. InitialisePage subscribes to reservation
 * store events, loads the booking and product definitions, writes defaults for anything the
 * address lacks, runs the first search, and only then hooks LocationChanged. ReservationState
 * notifications replace the booking details, and Dispose undoes every hook through _subs.
 */
#pragma warning disable 1591
#pragma warning disable 0414
#pragma warning disable 0649
#pragma warning disable 0169

namespace Evberel.ChannelPortal.Client.Pages.Reservations
{
    #line hidden
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Authorization;
    using global::Microsoft.AspNetCore.Components;
    using global::Microsoft.AspNetCore.Components.Forms;
    using global::Microsoft.AspNetCore.Components.Routing;
    using global::Microsoft.AspNetCore.Components.Web;
    using global::Microsoft.Extensions.Localization;
    using global::Microsoft.JSInterop;
    using global::Blazored.LocalStorage;
    using global::Evberel.ChannelPortal.Client;
    using global::Evberel.ChannelPortal.Client.Services;
    using global::Evberel.ChannelPortal.Components.Client;
    using global::TraderX.Core.Essentials.Client;
    using global::Evberel.ChannelPortal.Components.Shared;
    using Evberel.ChannelPortal.Client.Shared;
    using global::Evberel.ChannelPortal.Client.Shared.Components.Atoms;
    using global::Evberel.ChannelPortal.Client.State.Basket;
    using global::Evberel.ChannelPortal.Client.Shared.Helpers;
    using global::Evberel.ChannelPortal.Client.State.Pattern;
using System.Collections.Generic;
using TraderX.Core.Shared.Client.StateManagement;
using TraderX.Core.Essentials.Shared;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using System.Threading;
using global::Evberel.ChannelPortal.ViewModel.Shared.Models;
using global::Evberel.ChannelPortal.ViewModel.Shared.Models.EProduct;
using global::Evberel.ChannelPortal.ViewModel.Shared.Models.Product;
using global::Evberel.ChannelPortal.Client.State.Product;
using global::Evberel.ChannelPortal.Client.State.Reservation;
using global::TraderX.Core.Shared.Client.StateManagement.States;

    /// <summary>
    /// Agent reservations page
    /// </summary>
    [Authorize]
    [Microsoft.AspNetCore.Components.LayoutAttribute(typeof(global::Evberel.ChannelPortal.Client.Shared.Layouts.MainLayout))]
    [Microsoft.AspNetCore.Components.RouteAttribute("/bookings/{BookingId}/reservations")]
    public class AgentReservations : ComponentBase, IDisposable
    {
        /// <summary>
        /// Built from the selected product's event filter attributes in InitialisePage only. Search
        /// does not rebuild it, and it stays null when no line or product is selected.
        /// </summary>
        private List<ReservationFilter> _filters;
        /// <summary>
        /// Definitions of every distinct product used by a line that requires reservations, loaded
        /// once in InitialisePage. Tab and variant lookups only find products in this list.
        /// </summary>
        private List<EProductResponse> _products;
        /// <summary>
        /// The last successful event search. A null result from the service leaves the previous
        /// events in place, and every tab's EventView reads this same list.
        /// </summary>
        private EventSearchResult _eventSearchResult;
        /// <summary>
        /// Loaded once with GetFlatBooking, then replaced whole by UpdateBookingDetails whenever
        /// ReservationState reports a change.
        /// </summary>
        private Evberel.ChannelPortal.ViewModel.Shared.Models.BookingDetails _bookingDetails;
        /// <summary>
        /// Mirrors the "date" filter in the address. InitialisePage gives it a value before the
        /// first search.
        /// </summary>
        private DateTime? _dateFilterValue;
        private int? _selectedComponentProductId;
        private Guid? _selectedGuestReference;
        private int? _selectedCoreProductId;
        private string _selectedBasketLineReference;
        /// <summary>
        /// Read from the "index" parameter; it is 0 rather than null when that parameter is absent
        /// or not a number.
        /// </summary>
        private int? _selectedIndex;
        private int? _selectedComponentProductIndex;
        /// <summary>
        /// Tab key in the "basketLineReference,index" form made by GetProductTabKey, passed to Tabs
        /// as SelectedTab.
        /// </summary>
        private string _selectedTab;
        /// <summary>
        /// Keyed by the guest reference followed directly by the product full name, with every
        /// entry true at load. ReservationSummary reads it and reports changes through
        /// UpdateExpandedProducts.
        /// </summary>
        private Dictionary<string, bool> _productsExpanded;

        #pragma warning disable 1998
        /// <summary>
        /// The outer ActivityStatusView follows _activityMonitor and shows skeleton placeholders
        /// until the page load finishes. Inside the loaded content, a second one follows
        /// _updatingActivityMonitor and adds a loading bar while a summary or timer action runs.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<Microsoft.AspNetCore.Components.Web.PageTitle>(0);
            __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((titleBuilder) => {
                titleBuilder.AddContent(2, ChannelPortalExtensions.AdjustTitle(_pageTitle));
            }
            ));
            __builder.CloseComponent();
            __builder.AddMarkupContent(3, "\r\n\r\n");
            __builder.OpenComponent<Evberel.ChannelPortal.Client.Shared.Helpers.NavigationContentSetter>(4);
            __builder.AddAttribute(5, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((navigationBuilder) => {
                navigationBuilder.OpenComponent<Evberel.ChannelPortal.Components.Client.Breadcrumbs>(6);
                // The breadcrumb list is taken in OnInitializedAsync before the page load starts.
                navigationBuilder.AddAttribute(7, "Items", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>>(_items));
                navigationBuilder.CloseComponent();
                navigationBuilder.AddMarkupContent(8, "\r\n    ");
                navigationBuilder.OpenComponent<Evberel.ChannelPortal.Client.Shared.Components.Molecules.NavigationAction>(9);
                navigationBuilder.AddAttribute(10, "Actions", (Microsoft.AspNetCore.Components.RenderFragment)((actionsBuilder) => {
                    actionsBuilder.OpenComponent<Button>(11);
                    // The Done button goes back to the booking's edit page, built from BookingId.
                    actionsBuilder.AddAttribute(12, "Href", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(_bookingLink));
                    actionsBuilder.AddAttribute(13, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((buttonBuilder) => {
                        buttonBuilder.AddContent(14, _localizer["Done"]);
                    }
                    ));
                    actionsBuilder.CloseComponent();
                }
                ));
                navigationBuilder.CloseComponent();
            }
            ));
            __builder.CloseComponent();
            __builder.AddMarkupContent(15, "\r\n\r\n");
            __builder.OpenComponent<global::TraderX.Core.Essentials.Client.Components.ActivityStatusView>(16);
            __builder.AddAttribute(17, "Monitor", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<TraderX.Core.Shared.Client.StateManagement.IStateMonitor>(_activityMonitor));
            __builder.AddAttribute(18, "Loaded", (Microsoft.AspNetCore.Components.RenderFragment)((loadedBuilder) => {
                loadedBuilder.OpenElement(19, "div");
                loadedBuilder.AddAttribute(20, "class", "d-flex flex-column");
                loadedBuilder.OpenElement(21, "div");
                loadedBuilder.AddAttribute(22, "class", "d-flex align-items-center");
                loadedBuilder.OpenComponent<Evberel.ChannelPortal.Client.Shared.Components.Atoms.ChannelPortalPageTitle>(23);
                loadedBuilder.AddAttribute(24, "Title", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(_localizer["Reservation For:"]));
                loadedBuilder.CloseComponent();
                loadedBuilder.AddMarkupContent(25, "\r\n                ");
                loadedBuilder.OpenElement(26, "div");
                loadedBuilder.AddAttribute(27, "class", "col-3");
                loadedBuilder.OpenComponent<Microsoft.AspNetCore.Components.Forms.EditForm>(28);
                // The form only wraps the guest selector; the booking is its model and nothing is
                // submitted.
                loadedBuilder.AddAttribute(29, "Model", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<object>(_bookingDetails));
                loadedBuilder.AddAttribute(30, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Forms.EditContext>)((context) => (formBuilder) => {
                    formBuilder.OpenComponent<SelectInput<Guid?>>(31);
                    formBuilder.AddAttribute(32, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<System.Guid>>(_selectedGuestReference));
                    // Choosing a guest calls GuestChanged, which only rewrites the address. Value
                    // follows _selectedGuestReference once Search has re-read it.
                    formBuilder.AddAttribute(33, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.Nullable<System.Guid>>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Nullable<System.Guid>>(this, GuestChanged)));
                    formBuilder.AddAttribute(34, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<System.Nullable<System.Guid>>>>(() => _selectedGuestReference));
                    formBuilder.AddAttribute(35, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((optionsBuilder) => {
                        foreach (BookingGuestDetail option in _bookingDetails.GuestBookingDetails)
                        {
                            // One option per guest, valued by the guest's Reference and labelled
                            // with the guest's full name.
                            __Blazor.Evberel.ChannelPortal.Client.Pages.Reservations.AgentReservations.TypeInference.CreateSelectInputOption_0<Guid>(optionsBuilder, 36, 37, option.Reference, 38, (Microsoft.AspNetCore.Components.RenderFragment)((optionBuilder) => {
                                optionBuilder.AddContent(39, option.FullName);
                            }
                            ));
                        }
                    }
                    ));
                    formBuilder.CloseComponent();
                }
                ));
                loadedBuilder.CloseComponent();
                loadedBuilder.CloseElement();
                loadedBuilder.AddMarkupContent(40, "\r\n                <div class=\"flex-grow-1\"></div>");
                // The expiry timer appears only if some product of some guest holds temporary
                // reservations. It then receives every reservation of every guest and product,
                // flattened into one sequence.
                if (_bookingDetails.GuestBookingDetails.Any(guest => guest.ProductDetails.Any(product => product.HasTemporaryReservations)))
                {
                    loadedBuilder.OpenComponent<Evberel.ChannelPortal.Client.Pages.BookingDetails.Components.ReservationExpiryTimer>(41);
                    loadedBuilder.AddAttribute(42, "Reservations", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.IEnumerable<Evberel.ChannelPortal.ViewModel.Shared.Models.BookingReservation>>(_bookingDetails.GuestBookingDetails.SelectMany(guest => guest.ProductDetails).SelectMany(product => product.Reservations)));
                    // A refresh from the timer goes to RefreshReservations, which runs under the
                    // updating monitor.
                    loadedBuilder.AddAttribute(43, "OnRefresh", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, RefreshReservations)));
                    loadedBuilder.CloseComponent();
                }
                loadedBuilder.CloseElement();
                loadedBuilder.AddMarkupContent(44, "\r\n            ");
                // Follows the summary and timer actions, not the page load.
                loadedBuilder.OpenComponent<global::TraderX.Core.Essentials.Client.Components.ActivityStatusView>(45);
                loadedBuilder.AddAttribute(46, "Monitor", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<TraderX.Core.Shared.Client.StateManagement.IStateMonitor>(_updatingActivityMonitor));
                loadedBuilder.AddAttribute(47, "Loading", (Microsoft.AspNetCore.Components.RenderFragment)((loadingBuilder) => {
                    loadingBuilder.OpenComponent<LoadingBar>(48);
                    loadingBuilder.CloseComponent();
                }
                ));
                loadedBuilder.CloseComponent();
                loadedBuilder.CloseElement();
                if (_bookingDetails is not null)
                {
                    loadedBuilder.OpenElement(49, "div");
                    loadedBuilder.AddAttribute(50, "class", "row");
                    loadedBuilder.OpenElement(51, "div");
                    loadedBuilder.AddAttribute(52, "class", "col-9 pe-0");
                    // _currentGuest falls back to the first guest when none is selected. A guest
                    // with no product lines gets no tabs.
                    if (_currentGuest?.ProductDetails != null && _currentGuest.ProductDetails.Any())
                    {
                        loadedBuilder.OpenComponent<Tabs>(53);
                        loadedBuilder.AddAttribute(54, "LabelTypography", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Evberel.ChannelPortal.Components.Client.Typography>(Typography.Body));
                        loadedBuilder.AddAttribute(55, "TabSelected", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.String>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, HandleProductSelected)));
                        loadedBuilder.AddAttribute(56, "Scrollable", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
                        loadedBuilder.AddAttribute(57, "SelectedTab", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(_selectedTab));
                        loadedBuilder.AddAttribute(58, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((tabsBuilder) => {
                            // Only lines that require reservations get a tab. A line whose product
                            // is not in _products is skipped without a tab.
                            foreach (var product in _currentGuest.ProductDetails.Where(p => p.RequiresReservations))
                            {
                                var eProduct = _products.FirstOrDefault(eProduct => eProduct.Id == product.EProductId);

                                if (eProduct is not null)
                                {
                                    // Variant found by the line's VariantId; null when the product
                                    // has no such variant.
                                    var eProductVariant = eProduct.EProductVariantInfos.FirstOrDefault(p => p.Id == product.VariantId);

                                    tabsBuilder.OpenComponent<TabsPanel>(59);
                                    tabsBuilder.AddAttribute(60, "Labels", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<System.String>>(new List<string> { product.ProductFullName }));
                                    // Same key form as _selectedTab, so the tab for the line and
                                    // index in the address is the selected one. TabSelected hands
                                    // this key back to HandleProductSelected.
                                    tabsBuilder.AddAttribute(61, "Key", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(GetProductTabKey(product)));
                                    tabsBuilder.AddAttribute(62, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((tabBuilder) => {
                                        tabBuilder.OpenComponent<TextCard>(63);
                                        tabBuilder.AddAttribute(64, "CardContent", (Microsoft.AspNetCore.Components.RenderFragment)((cardBuilder) => {
                                            cardBuilder.OpenElement(65, "div");
                                            cardBuilder.AddAttribute(66, "class", "d-flex flex-column gap-3");
                                            cardBuilder.OpenComponent<Text>(67);
                                            cardBuilder.AddAttribute(68, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((textBuilder) => {
                                                // Cast to MarkupString, so the product's agent
                                                // information renders as HTML rather than as escaped
                                                // text.
                                                textBuilder.AddContent(69, (Microsoft.AspNetCore.Components.MarkupString)eProduct.AgentInfo);
                                            }
                                            ));
                                            cardBuilder.CloseComponent();
                                            cardBuilder.AddMarkupContent(70, "\r\n\r\n                                                        ");
                                            cardBuilder.OpenComponent<Evberel.ChannelPortal.Client.Pages.Reservations.Components.ReservationFilters>(71);
                                            // Options come from _filters and the current choice
                                            // from _appliedFilters. A change goes through
                                            // AppliedFiltersChanged into the address, not into
                                            // these fields.
                                            cardBuilder.AddAttribute(72, "FilterOptions", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<Evberel.ChannelPortal.ViewModel.Shared.Models.ReservationFilter>>(_filters));
                                            cardBuilder.AddAttribute(73, "AppliedFilters", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.Dictionary<System.Int32, System.Collections.Generic.List<System.Int32>>>(_appliedFilters));
                                            cardBuilder.AddAttribute(74, "AppliedFiltersChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.Collections.Generic.Dictionary<System.Int32, System.Collections.Generic.List<System.Int32>>>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Collections.Generic.Dictionary<System.Int32, System.Collections.Generic.List<System.Int32>>>(this, AppliedFiltersChanged)));
                                            cardBuilder.CloseComponent();
                                            cardBuilder.AddMarkupContent(75, "\r\n\r\n                                                        ");
                                            cardBuilder.OpenComponent<Evberel.ChannelPortal.Client.Pages.Reservations.Components.EventView>(76);
                                            cardBuilder.AddAttribute(77, "SelectedDate", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<System.DateTime>>(_dateFilterValue));
                                            // Null when the variant was not found.
                                            cardBuilder.AddAttribute(78, "ComponentProducts", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<Evberel.ChannelPortal.ViewModel.Shared.Models.EProduct.EProductComponentResponse>>(eProductVariant?.ComponentProducts));
                                            cardBuilder.AddAttribute(79, "CurrentProductDetail", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Evberel.ChannelPortal.ViewModel.Shared.Models.BookingProductDetail>(product));
                                            // Every tab gets the same last search result, since
                                            // only one search result is kept.
                                            cardBuilder.AddAttribute(80, "Events", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<Evberel.ChannelPortal.ViewModel.Shared.Models.Event>>(_eventSearchResult?.Content));
                                            cardBuilder.AddAttribute(81, "SelectedCoreProductId", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<System.Int32>>(_selectedComponentProductId));
                                            cardBuilder.AddAttribute(82, "SelectedIndex", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<System.Int32>>(_selectedComponentProductIndex));
                                            // The EventView reports (component product id,
                                            // component index), which ComponentProductTabChanged
                                            // writes into the address.
                                            cardBuilder.AddAttribute(83, "EventTabSelected", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<(System.Int32, System.Int32)>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<(System.Int32, System.Int32)>(this, ((change) => {
    ComponentProductTabChanged(change.Item1, change.Item2);
}
))));
                                            cardBuilder.AddAttribute(84, "ParentHasActivities", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(eProductVariant.HasActivities));
                                            // The line reference and index come from this tab's
                                            // product line. Of the reported tuple, the first item
                                            // chooses reserve or release and the second is the
                                            // event; the fourth is passed on as coreProductId and
                                            // the third as componentIndex.
                                            cardBuilder.AddAttribute(85, "ReserveEvent", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<(System.Boolean, Evberel.ChannelPortal.ViewModel.Shared.Models.Event, System.Int32, System.Int32)>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<(System.Boolean, Evberel.ChannelPortal.ViewModel.Shared.Models.Event, System.Int32, System.Int32)>(this, async (v) => await ReserveEvent(v.Item1, v.Item2, product.BasketLineReference, product.Index, v.Item4, v.Item3))));
                                            cardBuilder.AddAttribute(86, "TravelDate", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.DateTimeOffset>(_bookingDetails.TravelDate));
                                            cardBuilder.AddAttribute(87, "FilterContent", (Microsoft.AspNetCore.Components.RenderFragment)((filterBuilder) => {
                                                filterBuilder.OpenComponent<EditForm>(88);
                                                filterBuilder.AddAttribute(89, "Model", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Object>(_dateFilterModel));
                                                filterBuilder.AddAttribute(90, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Forms.EditContext>)((context) => (formBuilder) => {
                                                    formBuilder.OpenElement(91, "div");
                                                    formBuilder.AddAttribute(92, "class", "row");
                                                    formBuilder.OpenElement(93, "div");
                                                    formBuilder.AddAttribute(94, "class", "col-4");
                                                    formBuilder.OpenComponent<DateInput<System.Nullable<System.DateTime>>>(95);
                                                    formBuilder.AddAttribute(96, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<System.DateTime>>(_dateFilterValue));
                                                    // Typing or clearing a date goes to SetDate, which
                                                    // adds or removes the "date" filter in the address.
                                                    formBuilder.AddAttribute(97, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.Nullable<System.DateTime>>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Nullable<System.DateTime>>(this, SetDate)));
                                                    formBuilder.AddAttribute(98, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<System.Nullable<System.DateTime>>>>(() => _dateFilterValue));
                                                    formBuilder.AddAttribute(99, "ValidateFor", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<System.Nullable<System.DateTime>>>>(() => _dateFilterValue));
                                                    // Passes a min attribute of the travel date, in
                                                    // yyyy-MM-dd form, to the date input.
                                                    formBuilder.AddAttribute(100, "min", _bookingDetails.TravelDate.ToString("yyyy-MM-dd"));
                                                    formBuilder.CloseComponent();
                                                    formBuilder.CloseElement();
                                                    formBuilder.CloseElement();
                                                    formBuilder.AddMarkupContent(101, "\r\n                                                                    ");
                                                    formBuilder.OpenComponent<WeekSelector>(102);
                                                    // Without a chosen date, the week selector starts
                                                    // from the current local time.
                                                    formBuilder.AddAttribute(103, "BaseDate", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.DateTime>(_dateFilterValue ?? DateTime.Now));
                                                    formBuilder.AddAttribute(104, "OnSetDate", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.DateTime>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.DateTime>(this, ((DateTime v) => { SetDate(v); }))));
                                                    // The earliest selectable date is the travel date,
                                                    // matching the min given to the date input.
                                                    formBuilder.AddAttribute(105, "EarliestSelectableDate", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.DateTimeOffset>(_bookingDetails.TravelDate));
                                                    formBuilder.CloseComponent();
                                                    formBuilder.AddMarkupContent(106, "\r\n                                                                    ");
                                                    formBuilder.OpenElement(107, "div");
                                                    formBuilder.AddAttribute(108, "class", "text-primary");
                                                    formBuilder.OpenComponent<Text>(109);
                                                    formBuilder.AddAttribute(110, "Class", "evberel-text--primary");
                                                    formBuilder.AddAttribute(111, "Typography", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Evberel.ChannelPortal.Components.Client.Typography>(Typography.Body));
                                                    formBuilder.AddAttribute(112, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((textBuilder) => {
                                                        // Long date form of the chosen date; empty when
                                                        // there is none.
                                                        textBuilder.AddContent(113, _dateFilterValue?.ToLongDateString());
                                                    }
                                                    ));
                                                    formBuilder.CloseComponent();
                                                    formBuilder.CloseElement();
                                                }
                                                ));
                                                filterBuilder.CloseComponent();
                                            }
                                            ));
                                            cardBuilder.CloseComponent();
                                            cardBuilder.CloseElement();
                                        }
                                        ));
                                        tabBuilder.CloseComponent();
                                    }
                                    ));
                                    tabsBuilder.CloseComponent();
                                }
                            }
                        }
                        ));
                        loadedBuilder.CloseComponent();
                    }
                    loadedBuilder.CloseElement();
                    loadedBuilder.AddMarkupContent(114, "\r\n                ");
                    // All three summary actions run through the updating monitor. The store
                    // subscriptions made in InitialisePage listen for the matching
                    // ReservationEvents and replace the booking details.
                    loadedBuilder.OpenComponent<Evberel.ChannelPortal.Client.Pages.Reservations.Components.ReservationSummary>(115);
                    loadedBuilder.AddAttribute(116, "OnApplyReservationToAll", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Evberel.ChannelPortal.ViewModel.Shared.Models.ApplyReservationToAllRequest>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Evberel.ChannelPortal.ViewModel.Shared.Models.ApplyReservationToAllRequest>(this, ApplyGuestsReservationsToAll)));
                    loadedBuilder.AddAttribute(117, "OnRemoveAllReservations", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Evberel.ChannelPortal.ViewModel.Shared.Models.ReleaseAllReservationsRequest>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Evberel.ChannelPortal.ViewModel.Shared.Models.ReleaseAllReservationsRequest>(this, RemoveAllGuestsReservations)));
                    loadedBuilder.AddAttribute(118, "OnRemoveReservation", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Evberel.ChannelPortal.ViewModel.Shared.Models.ReleaseReservationRequest>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Evberel.ChannelPortal.ViewModel.Shared.Models.ReleaseReservationRequest>(this, RemoveGuestsReservation)));
                    loadedBuilder.AddAttribute(119, "BookingDetails", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Evberel.ChannelPortal.ViewModel.Shared.Models.BookingDetails>(_bookingDetails));
                    // The summary reads this dictionary; changes come back through
                    // UpdateExpandedProducts.
                    loadedBuilder.AddAttribute(120, "ProductsExpanded", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.Dictionary<System.String, System.Boolean>>(_productsExpanded));
                    loadedBuilder.AddAttribute(121, "UpdateExpandedProducts", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<(System.String, System.Boolean)>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<(System.String, System.Boolean)>(this, UpdateExpandedProducts)));
                    loadedBuilder.CloseComponent();
                    loadedBuilder.CloseElement();
                }
                else
                {
                    loadedBuilder.OpenComponent<Text>(122);
                    loadedBuilder.AddAttribute(123, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((textBuilder) => {
                        textBuilder.AddContent(124, _localizer["Booking not found."]);
                    }
                    ));
                    loadedBuilder.CloseComponent();
                }
            }
            ));
            // Placeholders shown while the outer monitor is loading: two full-width bars, then a
            // three-quarter and a quarter block side by side.
            __builder.AddAttribute(125, "Loading", (Microsoft.AspNetCore.Components.RenderFragment)((loadingBuilder) => {
                loadingBuilder.OpenElement(126, "div");
                loadingBuilder.AddAttribute(127, "class", "mb-3 w-100");
                loadingBuilder.OpenComponent<Skeleton>(128);
                loadingBuilder.AddAttribute(129, "Width", "100%");
                loadingBuilder.AddAttribute(130, "Height", "50px");
                loadingBuilder.CloseComponent();
                loadingBuilder.CloseElement();
                loadingBuilder.AddMarkupContent(131, "\r\n        ");
                loadingBuilder.OpenElement(132, "div");
                loadingBuilder.AddAttribute(133, "class", "mb-3 w-100");
                loadingBuilder.OpenComponent<Skeleton>(134);
                loadingBuilder.AddAttribute(135, "Width", "100%");
                loadingBuilder.AddAttribute(136, "Height", "50px");
                loadingBuilder.CloseComponent();
                loadingBuilder.CloseElement();
                loadingBuilder.AddMarkupContent(137, "\r\n        ");
                loadingBuilder.OpenElement(138, "div");
                loadingBuilder.AddAttribute(139, "class", "d-flex w-100");
                loadingBuilder.OpenComponent<Skeleton>(140);
                loadingBuilder.AddAttribute(141, "Width", "75%");
                loadingBuilder.AddAttribute(142, "Height", "50vh");
                loadingBuilder.CloseComponent();
                loadingBuilder.AddMarkupContent(143, "\r\n            <div class=\"me-3\"></div>\r\n            ");
                loadingBuilder.OpenComponent<Skeleton>(144);
                loadingBuilder.AddAttribute(145, "Width", "25%");
                loadingBuilder.AddAttribute(146, "Height", "50vh");
                loadingBuilder.CloseComponent();
                loadingBuilder.CloseElement();
            }
            ));
            __builder.CloseComponent();
        }
        #pragma warning restore 1998
        /// <summary>
        /// Route value from the page address; InitialisePage loads nothing when it is blank.
        /// </summary>
        [global::Microsoft.AspNetCore.Components.ParameterAttribute] public string BookingId { get; set; }

        /// <summary>
        /// Target of the Done button.
        /// </summary>
        private string _bookingLink => "/bookings/edit/" + BookingId;

        /// <summary>
        /// Null when there is no booking, or when the selected reference matches none of its
        /// guests.
        /// </summary>
        private BookingGuestDetail _currentGuest => _selectedGuestReference is null
            ? _bookingDetails?.GuestBookingDetails.FirstOrDefault()
            : _bookingDetails?.GuestBookingDetails.FirstOrDefault(g => g.Reference == _selectedGuestReference.Value);

        /// <summary>
        /// Names used in the address. "date" goes through the SearchExtensions filter helpers. The
        /// other names are plain query parameters, read by ParseQueryParameters and written by
        /// GetUriWithQueryParameter(s).
        /// </summary>
        private string _dateFilterKey => "date";
        private string _selectedComponentProductKey => "componentproduct";
        private string _selectedGuestKey => "guest";
        private string _selectedCoreProductKey => "coreproduct";
        private string _selectedBasketLineReferenceKey => "line";
        private string _selectedIndexKey => "index";
        private string _selectedComponentProductIndexKey => "componentproductindex";

        /// <summary>
        /// Used both for the browser title and for the breadcrumb label.
        /// </summary>
        private string _pageTitle => _localizer["Add New Booking"];

        private List<KeyValuePair<string, string>> _items { get; set; }

        /// <summary>
        /// The breadcrumb is added before the load, so the first render already has it.
        /// InitialisePage runs under _activityMonitor, so the skeleton shows until it ends.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            _breadcrumbsHandler.Add(new KeyValuePair<string, string>(_pageTitle, _navigationManager.Uri));
            _items = _breadcrumbsHandler.List();
            await _activityMonitor.RunTask(InitialisePage());
            await base.OnInitializedAsync();
        }

        private async Task InitialisePage()
        {
            // Each Subscribe pairs a hook with its removal, so Dispose can undo all of them
            // through _subs. These two route failure events to the error banner and
            // ReservationAdded to the success banner.
            _subs.Subscribe(
                () => _globalServiceLayer.Subscribe(ToastFailedBanner, new Enum[] { ReservationEvents.ReservationFailedToBeAdded, ReservationEvents.ReservationFailedToBeRemoved }),
                () => _globalServiceLayer.Unsubscribe(ToastFailedBanner, new Enum[] { ReservationEvents.ReservationFailedToBeAdded, ReservationEvents.ReservationFailedToBeRemoved }));
            _subs.Subscribe(
                () => _globalServiceLayer.Subscribe(ToastSuccessBanner, new Enum[] { ReservationEvents.ReservationAdded }),
                () => _globalServiceLayer.Unsubscribe(ToastSuccessBanner, new Enum[] { ReservationEvents.ReservationAdded }));
            // Failure events replace the booking details as well as success events, so the page
            // takes the store's view after every outcome.
            _subs.Subscribe(
                () => _globalServiceLayer.Subscribe(UpdateBookingDetails, new Enum[]
                {
                    ReservationEvents.ReservationAdded,
                    ReservationEvents.ApplyAllSucceeded,
                    ReservationEvents.ApplyAllFailed,
                    ReservationEvents.ReleaseAllSucceeded,
                    ReservationEvents.ReleaseAllFailed,
                    ReservationEvents.ReservationsRefreshed,
                    ReservationEvents.ReservationRemoved
                }),
                () => _globalServiceLayer.Unsubscribe(UpdateBookingDetails, new Enum[]
                {
                    ReservationEvents.ReservationAdded,
                    ReservationEvents.ApplyAllSucceeded,
                    ReservationEvents.ApplyAllFailed,
                    ReservationEvents.ReleaseAllSucceeded,
                    ReservationEvents.ReleaseAllFailed,
                    ReservationEvents.ReservationsRefreshed,
                    ReservationEvents.ReservationRemoved
                }));

            // With no BookingId the method stops after the store subscriptions. No booking,
            // products or search are loaded, and LocationChanged is never hooked.
            if (string.IsNullOrWhiteSpace(BookingId))
            {
                return;
            }

            (_appliedFilters, _dateFilterValue, _selectedComponentProductId, _selectedGuestReference, _selectedCoreProductId, _selectedBasketLineReference, _selectedIndex, _selectedComponentProductIndex) = GetVariablesFromUrl();

            // The address state was read just before this, so the defaults below only fill what
            // the address left out.
            _bookingDetails = await _basketService.GetFlatBooking(BookingId);
            // Distinct is needed because a guest may hold several lines with the same full name,
            // and ToDictionary throws on a repeated key. Example: guest reference G with two lines
            // named P gives the single key "GP".
            _productsExpanded = _bookingDetails.GuestBookingDetails
                .SelectMany(guest => guest.ProductDetails.Select(product => guest.Reference + product.ProductFullName))
                .Distinct()
                .ToDictionary(key => key, _ => true);

            // Also runs under _activityMonitor, nested inside the page load.
            var products = await GetManyProductsByIds(_bookingDetails.GuestBookingDetails.SelectMany(g => g.ProductDetails).Where(p => p.RequiresReservations).Select(s => s.EProductId).Distinct());
            _products = products.ToList();

            // The default guest is the first one. The NavigateTo calls in this method only put
            // defaults into the address. They fire before HandleLocationChanged is hooked at the
            // end, so they do not start Search.
            if (_selectedGuestReference is null)
            {
                _selectedGuestReference = _bookingDetails.GuestBookingDetails.FirstOrDefault()?.Reference;
                _navigationManager.NavigateTo(_navigationManager.GetUriWithQueryParameter(_selectedGuestKey, _selectedGuestReference));
            }

            // Without a core product in the address, the guest's first line that requires
            // reservations is taken. With one, the first line of that core product is taken.
            if (_selectedBasketLineReference is null)
            {
                var productDetail = _bookingDetails.GuestBookingDetails
                    .FirstOrDefault(guest => guest.Reference == _selectedGuestReference)?.ProductDetails
                    ?.FirstOrDefault(detail => _selectedCoreProductId is null ? detail.RequiresReservations : detail.CoreProductId == _selectedCoreProductId);

                if (productDetail is not null)
                {
                    _selectedBasketLineReference = productDetail.BasketLineReference;
                    _navigationManager.NavigateTo(_navigationManager.GetUriWithQueryParameter(_selectedBasketLineReferenceKey, productDetail.BasketLineReference));
                }
            }

            // Looks up by basket line first, then falls back to the core product from the address.
            var selectedProductDetail = GetBookingProductDetail(_selectedBasketLineReference, _selectedCoreProductId);
            EProductResponse selectedProduct = null;
            if (selectedProductDetail is not null)
            {
                selectedProduct = _products.FirstOrDefault(product => product.Id == selectedProductDetail.EProductId);
                if (selectedProduct is not null)
                {
                    // Each event filter attribute becomes a filter keyed by the attribute id, the
                    // same integer GetVariablesFromUrl reads back as a filter key.
                    _filters = selectedProduct.AvailableEventFilterAttributes.Select(attributeFilter => new ReservationFilter
                    {
                        DisplayName = attributeFilter.Name,
                        Key = attributeFilter.Id,
                        Options = attributeFilter.ValueOptions.Select(option => new ReservationFilterOption
                        {
                            DisplayText = option.Value,
                            Id = option.Id
                        }).ToList()
                    }).ToList();
                }
            }

            // When the address names no component product, the first component of the line's
            // variant that allows reservation is chosen and written to the address.
            if (_selectedComponentProductId is null && selectedProductDetail is not null && selectedProduct is not null)
            {
                var selectedVariant = selectedProduct.EProductVariantInfos.FirstOrDefault(variant => variant.Id == selectedProductDetail.VariantId);
                if (selectedVariant?.ComponentProducts != null && selectedVariant.ComponentProducts.Any(componentProduct => componentProduct.AllowReservation))
                {
                    _selectedComponentProductId = selectedVariant.ComponentProducts.FirstOrDefault(componentProduct => componentProduct.AllowReservation).CoreProductId;
                    _navigationManager.NavigateTo(_navigationManager.GetUriWithQueryParameter(_selectedComponentProductKey, _selectedComponentProductId));
                }
            }

            // Default date: the day of the line's existing reservation, for the selected component
            // when there is one, or else the travel date. Example: a reservation starting
            // mid-afternoon yields midnight of that day.
            if (_dateFilterValue is null)
            {
                if (selectedProductDetail is not null && selectedProduct is not null && selectedProduct.EProductVariantInfos.FirstOrDefault(variant => variant.Id == selectedProductDetail.VariantId) is not null)
                {
                    var reservation = _selectedComponentProductId is null
                        ? selectedProductDetail.Reservations?.FirstOrDefault()
                        : selectedProductDetail.Reservations?.FirstOrDefault(r => r.CoreProductId == _selectedComponentProductId.Value);

                    if (reservation is not null)
                    {
                        // A missing start time gives the date of the type's default value.
                        _dateFilterValue = reservation.ReservationStartTime.GetValueOrDefault().Date;
                    }
                }

                _dateFilterValue ??= _bookingDetails.TravelDate.Date;

                // The date is written with the current culture's ToString and read back by
                // DateTime.TryParse in GetVariablesFromUrl, so both sides depend on the same
                // culture.
                _navigationManager.NavigateTo(SearchExtensions.AddFilterToUrl(_navigationManager, _dateFilterKey, _dateFilterValue.Value.Date.ToString(), null));
            }

            // Mirrors Search but only runs when a line is selected. The date check always passes
            // here, because the date was defaulted above.
            if (selectedProductDetail is not null)
            {
                var request = new EventSearchRequest
                {
                    EProductId = selectedProductDetail.EProductId,
                    CoreProductId = _selectedComponentProductId ?? selectedProductDetail.CoreProductId,
                    Filters = new EventSearchFilters
                    {
                        AppliedReservationFilters = _appliedFilters,
                        Date = _dateFilterValue
                    }
                };

                if (request.Filters.Date.HasValue)
                {
                    var result = await _reservationService.SearchReservations(request);
                    if (result is not null)
                    {
                        _eventSearchResult = result;
                    }
                }

                // Selects the tab of whichever line GetBookingProductDetail found.
                _selectedTab = GetProductTabKey(selectedProductDetail);
            }

            // Hooked last, so only navigations after the page has loaded trigger Search.
            _subs.Subscribe(
                () => { _navigationManager.LocationChanged += HandleLocationChanged; },
                () => { _navigationManager.LocationChanged -= HandleLocationChanged; });
        }

        /// <summary>
        /// Store callback. It takes the store's booking details and starts Search without awaiting
        /// it; Search calls StateHasChanged itself.
        /// </summary>
        private void UpdateBookingDetails(IStore store)
        {
            if (store is ReservationState reservationState)
            {
                _bookingDetails = reservationState.ReservationBookingDetails;
                Search();
            }
        }

        /// <summary>
        /// Only navigations not intercepted from link clicks are handled, which includes this
        /// page's NavigateTo calls. It is async void because the event handler returns no Task; the
        /// page re-renders after the search.
        /// </summary>
        private async void HandleLocationChanged(object sender, LocationChangedEventArgs args)
        {
            if (!args.IsNavigationIntercepted)
            {
                await _activityMonitor.RunTask(Search());
                StateHasChanged();
            }
        }

        /// <summary>
        /// All selections are re-read from the address before searching, so the address is what
        /// decides the result.
        /// </summary>
        private async Task Search()
        {
            (_appliedFilters, _dateFilterValue, _selectedComponentProductId, _selectedGuestReference, _selectedCoreProductId, _selectedBasketLineReference, _selectedIndex, _selectedComponentProductIndex) = GetVariablesFromUrl();

            var selectedProductDetail = GetBookingProductDetail(_selectedBasketLineReference, _selectedCoreProductId);
            // EProductId and CoreProductId become 0 when no line is found; the component product
            // takes precedence over the line's core product.
            var request = new EventSearchRequest
            {
                EProductId = selectedProductDetail?.EProductId ?? 0,
                CoreProductId = _selectedComponentProductId ?? selectedProductDetail?.CoreProductId ?? 0,
                Filters = new EventSearchFilters
                {
                    AppliedReservationFilters = _appliedFilters,
                    Date = _dateFilterValue
                }
            };

            // Without a date no search runs, and the previous events remain.
            if (request.Filters.Date.HasValue)
            {
                var result = await _reservationService.SearchReservations(request);
                if (result is not null)
                {
                    _eventSearchResult = result;
                }
            }

            // Picks the tab for the line and index in the address. With no match, GetProductTabKey
            // returns "temp,0", which is not the key of any product tab.
            _selectedTab = GetProductTabKey(_currentGuest.ProductDetails.FirstOrDefault(product => product.BasketLineReference == _selectedBasketLineReference && product.Index == _selectedIndex));
            StateHasChanged();
        }

        /// <summary>
        /// Searches only the selected guest's lines: first by basket line reference, then by core
        /// product if that fails and one is given. Returns null when the guest is not found or
        /// nothing matches.
        /// </summary>
        private BookingProductDetail GetBookingProductDetail(string basketLineReference, int? coreProductId)
        {
            var productDetail = _bookingDetails.GuestBookingDetails
                .FirstOrDefault(guest => guest.Reference == _selectedGuestReference)?.ProductDetails
                .FirstOrDefault(product => product.BasketLineReference == basketLineReference);

            if (productDetail is null && coreProductId.HasValue)
            {
                productDetail = _bookingDetails.GuestBookingDetails
                    .FirstOrDefault(guest => guest.Reference == _selectedGuestReference)?.ProductDetails
                    .FirstOrDefault(product => product.CoreProductId == coreProductId.Value);
            }

            return productDetail;
        }

        /// <summary>
        /// Reads all page state from the address. Filters whose key is an integer become attribute
        /// filters: key "12" with value "3+7+x" gives 12 → [3, 7]. Non-numeric parts are dropped,
        /// and non-numeric keys such as "date" are skipped here.
        /// </summary>
        private (Dictionary<int, List<int>> appliedFilters, DateTime? date, int? componentProductId, Guid? guestReference, int? coreProductId, string basketLineReference, int? index, int? componentProductIndex) GetVariablesFromUrl()
        {
            var filters = SearchExtensions.DecodeFiltersFromUrl(_navigationManager, null).Item2;
            var appliedFilters = filters
                .Where(f => int.TryParse(f.Key, out _))
                .ToDictionary(
                    f => int.Parse(f.Key),
                    f => f.Value.Split('+').Where(v => int.TryParse(v, out _)).Select(v => int.Parse(v)).ToList());

            DateTime? date = null;
            var dateFilter = filters.FirstOrDefault(f => f.Key == _dateFilterKey);
            // An unparsable date leaves the value null.
            if (dateFilter != null && DateTime.TryParse(dateFilter.Value, out var parsedDate))
            {
                date = parsedDate;
            }

            var queryParameters = SearchExtensions.ParseQueryParameters(_navigationManager);

            int? componentProductId = null;
            if (queryParameters.ContainsKey(_selectedComponentProductKey) && int.TryParse(queryParameters[_selectedComponentProductKey], out var parsedComponentProductId))
            {
                componentProductId = parsedComponentProductId;
            }

            Guid? guestReference = null;
            if (queryParameters.ContainsKey(_selectedGuestKey) && Guid.TryParse(queryParameters[_selectedGuestKey], out var parsedGuestReference))
            {
                guestReference = parsedGuestReference;
            }

            int? coreProductId = null;
            if (queryParameters.ContainsKey(_selectedCoreProductKey) && int.TryParse(queryParameters[_selectedCoreProductKey], out var parsedCoreProductId))
            {
                coreProductId = parsedCoreProductId;
            }

            string basketLineReference = null;
            // The line reference is taken as given, without checking it against the booking.
            if (queryParameters.ContainsKey(_selectedBasketLineReferenceKey) && queryParameters[_selectedBasketLineReferenceKey] != null)
            {
                basketLineReference = queryParameters[_selectedBasketLineReferenceKey];
            }

            // Defaults to 0, unlike the other numbers, so Search matches line index 0 when the
            // address has none.
            var index = 0;
            if (queryParameters.ContainsKey(_selectedIndexKey) && int.TryParse(queryParameters[_selectedIndexKey], out var parsedIndex))
            {
                index = parsedIndex;
            }

            int? componentProductIndex = null;
            if (queryParameters.ContainsKey(_selectedComponentProductIndexKey) && int.TryParse(queryParameters[_selectedComponentProductIndexKey], out var parsedComponentProductIndex))
            {
                componentProductIndex = parsedComponentProductIndex;
            }

            return (appliedFilters, date, componentProductId, guestReference, coreProductId, basketLineReference, index, componentProductIndex);
        }

        /// <summary>
        /// Reserve adds the reservation to the local line first so the page shows it at once, then
        /// asks the service. If that fails, it removes the same object and searches again. Release
        /// removes the reservation locally, then calls the service without checking the result.
        /// </summary>
        private async Task ReserveEvent(bool reserve, Event eventOption, string bookingLineId, int index, int? coreProductId, int componentIndex)
        {
            if (reserve)
            {
                var optimisticUpdate = new BookingReservation
                {
                    EventId = eventOption.Id,
                    Index = index,
                    CoreProductId = coreProductId,
                    ReservationStartTime = eventOption.ReservationStartTime,
                    ComponentIndex = componentIndex,
                    ActivityName = eventOption.Description
                };

                // The line is identified by basket reference and index within the current guest.
                _currentGuest.ProductDetails
                    .FirstOrDefault(detail => detail.BasketLineReference == bookingLineId && detail.Index == index)
                    .Reservations.Add(optimisticUpdate);

                var created = await _reservationService.CreateReservation(new CreateReservationRequest
                {
                    BookingLineReference = bookingLineId,
                    EventId = eventOption.Id,
                    BookingId = BookingId,
                    LineIndex = index,
                    CoreProductId = coreProductId,
                    TravelDate = _bookingDetails.TravelDate,
                    ComponentIndex = componentIndex
                });

                if (!created)
                {
                    _currentGuest.ProductDetails
                        .FirstOrDefault(detail => detail.BasketLineReference == bookingLineId && detail.Index == index)
                        .Reservations.Remove(optimisticUpdate);
                    // Re-reads the address and refreshes the events after the failed reservation.
                    await Search();
                }
            }
            else
            {
                // The first reservation of this event on that line.
                var reservation = _currentGuest.ProductDetails
                    .FirstOrDefault(detail => detail.BasketLineReference == bookingLineId && detail.Index == index)
                    .Reservations.FirstOrDefault(r => r.EventId == eventOption.Id);

                _currentGuest.ProductDetails
                    .FirstOrDefault(detail => detail.BasketLineReference == bookingLineId && detail.Index == index)
                    .Reservations.Remove(reservation);

                await _reservationService.ReleaseReservation(new ReleaseReservationRequest
                {
                    BookingLineId = bookingLineId,
                    EventId = eventOption.Id,
                    BookingId = BookingId,
                    LineIndex = index
                });
            }
        }

        /// <summary>
        /// Shows the store's error message. It is async void because it is registered as a store
        /// callback.
        /// </summary>
        private async void ToastFailedBanner(IStore store)
        {
            if (store is ReservationState reservationState)
            {
                await _bannerService.Open(reservationState.ErrorMessage, BannerVariant.Error);
            }
        }

        /// <summary>
        /// Shown on every ReservationAdded notification, whatever the store holds.
        /// </summary>
        private async void ToastSuccessBanner(IStore store)
        {
            await _bannerService.Open(_localizer["Successfully created a reservation"], BannerVariant.Success);
        }

        /// <summary>
        /// Lists with no values are removed from the address; the others are joined with '+', the
        /// form GetVariablesFromUrl splits. Example: {12: [3, 7], 5: []} removes key "5" and sets
        /// "12" to "3+7"; the navigation then triggers Search.
        /// </summary>
        private void AppliedFiltersChanged(Dictionary<int, List<int>> appliedFilters)
        {
            var filtersToApply = appliedFilters.Where(f => f.Value.Any());
            var filtersToRemove = appliedFilters.Where(f => !f.Value.Any()).Select(f => f.Key.ToString());

            var url = SearchExtensions.RemoveFiltersFromUrl(_navigationManager, filtersToRemove);
            url = SearchExtensions.AddFiltersToUrl(_navigationManager, filtersToApply.ToDictionary(k => k.Key.ToString(), v => string.Join('+', v.Value)), url);
            _navigationManager.NavigateTo(url);
        }

        /// <summary>
        /// Works out a matching line, core product and component product for the new guest. It
        /// writes them all to the address in one navigation, with the line index reset to 0.
        /// </summary>
        private void GuestChanged(Guid? guestReference)
        {
            // The reference must belong to a guest of this booking; First throws otherwise.
            var guest = _bookingDetails.GuestBookingDetails.First(g => g.Reference == guestReference);
            var selectedBasketLineReference = _selectedBasketLineReference;
            // No line is chosen yet when the guest the page opened on has none that needs
            // reservations; then there is no core product either, until a guest has such a line.
            var selectedCoreProductId = _bookingDetails.GuestBookingDetails
                .FirstOrDefault(g => g.ProductDetails.Any(p => p.BasketLineReference == _selectedBasketLineReference))
                ?.ProductDetails.First(p => p.BasketLineReference == _selectedBasketLineReference)
                .CoreProductId;

            // When the new guest shares the current line, the line and core product are kept.
            if (guest.ProductDetails.All(product => product.BasketLineReference != selectedBasketLineReference))
            {
                // The guest's first line that needs reservations, with its own core product.
                var line = guest.ProductDetails.FirstOrDefault(product => product.RequiresReservations);
                // Falls back to the guest's first line; a guest with no lines at all makes First
                // throw.
                selectedBasketLineReference = (line ?? guest.ProductDetails.First()).BasketLineReference;
                // Keeps the previous core product when the guest has no line that requires
                // reservations.
                selectedCoreProductId = line?.CoreProductId ?? selectedCoreProductId;
            }

            // The variant is found by core product across every loaded product.
            var selectedVariant = _products
                .SelectMany(product => product.EProductVariantInfos)
                .FirstOrDefault(variant => variant.CoreProductId == selectedCoreProductId);

            var selectedComponentProductId = _selectedComponentProductId;
            // A component product equal to the core product, or one that belongs to the variant,
            // stays. Otherwise the variant's first reservable component replaces it. If the
            // variant has no reservable component, the old value is kept.
            if (selectedComponentProductId != selectedCoreProductId)
            {
                if (selectedVariant?.ComponentProducts.Any(componentProduct => componentProduct.AllowReservation) == true
                    && selectedVariant.ComponentProducts.All(componentProduct => componentProduct.CoreProductId != selectedComponentProductId))
                {
                    selectedComponentProductId = selectedVariant.ComponentProducts.First(componentProduct => componentProduct.AllowReservation).CoreProductId;
                }
            }

            // GetUriWithQueryParameters drops parameters whose value is null, so a null line, core
            // or component product removes that entry from the address.
            _navigationManager.NavigateTo(_navigationManager.GetUriWithQueryParameters(new Dictionary<string, object>
            {
                { _selectedBasketLineReferenceKey, selectedBasketLineReference },
                { _selectedIndexKey, 0 },
                { _selectedComponentProductKey, selectedComponentProductId },
                { _selectedCoreProductKey, selectedCoreProductId },
                { _selectedGuestKey, guestReference }
            }));
        }

        /// <summary>
        /// Both values go into the address in one navigation, and Search then reads them.
        /// </summary>
        private void ComponentProductTabChanged(int componentProductId, int componentProductIndex = 0)
        {
            _navigationManager.NavigateTo(_navigationManager.GetUriWithQueryParameters(new Dictionary<string, object>
            {
                { _selectedComponentProductIndexKey, componentProductIndex },
                { _selectedComponentProductKey, componentProductId }
            }));
        }

        /// <summary>
        /// Changing the line sets only line, index and component product; guest, core product and
        /// date stay as they are.
        /// </summary>
        private void CoreProductTabChanged(string selectedBasketLineReference, int index, int? componentProductId = null)
        {
            _navigationManager.NavigateTo(_navigationManager.GetUriWithQueryParameters(new Dictionary<string, object>
            {
                { _selectedBasketLineReferenceKey, selectedBasketLineReference },
                { _selectedIndexKey, index },
                { _selectedComponentProductKey, componentProductId }
            }));
        }

        /// <summary>
        /// A date is written as midnight of its day; clearing the input removes the filter.
        /// </summary>
        private void SetDate(DateTime? dateTime)
        {
            var url = string.Empty;
            if (dateTime.HasValue)
            {
                url = SearchExtensions.AddFilterToUrl(_navigationManager, _dateFilterKey, dateTime.Value.Date.ToString(), null);
            }
            else
            {
                url = SearchExtensions.RemoveFilterFromUrl(_navigationManager, _dateFilterKey, null);
            }

            _navigationManager.NavigateTo(url);
        }

        /// <summary>
        /// Runs every removal registered in _subs: the store subscriptions and, once hooked,
        /// LocationChanged.
        /// </summary>
        public void Dispose()
        {
            _subs.Dispose();
        }

        /// <summary>
        /// Splits the tab key back into basket line and index, the form made by GetProductTabKey.
        /// </summary>
        private void HandleProductSelected(string tabId)
        {
            var detailsReference = tabId.Split(",").First();
            var index = int.Parse(tabId.Split(",").ElementAt(1));

            var selectedDetail = _currentGuest?.ProductDetails.FirstOrDefault(detail => detail.BasketLineReference == detailsReference && detail.Index == index);
            if (selectedDetail is not null)
            {
                // The component product passed on is the first one that allows reservation, or
                // null when there is none, which then removes it from the address.
                var selectedVariant = _products
                    .FirstOrDefault(product => product.Id == selectedDetail.EProductId)
                    .EProductVariantInfos.FirstOrDefault(variant => variant.Id == selectedDetail.VariantId);

                CoreProductTabChanged(
                    selectedDetail.BasketLineReference,
                    index,
                    selectedVariant?.ComponentProducts?.FirstOrDefault(componentProduct => componentProduct.AllowReservation)?.CoreProductId);
            }
        }

        /// <summary>
        /// Pairs the basket line reference with the index: reference L at index 2 gives "L,2". Null
        /// gives "temp,0".
        /// </summary>
        private static string GetProductTabKey(BookingProductDetail product)
        {
            if (product is not null)
            {
                return $"{product.BasketLineReference},{product.Index}";
            }

            return "temp,0";
        }

        /// <summary>
        /// Asks for the booking's reservations to be refreshed, with a flattened response.
        /// </summary>
        private async Task RefreshReservations()
        {
            await _updatingActivityMonitor.RunTask(_reservationService.RefreshReservations(new RefreshReservationsRequest
            {
                BookingId = BookingId,
                FlattenResponse = true
            }));
        }

        /// <summary>
        /// Each summary action runs under the updating monitor, so the loading bar shows while it
        /// is pending.
        /// </summary>
        private async Task RemoveGuestsReservation(ReleaseReservationRequest request)
        {
            await _updatingActivityMonitor.RunTask(_reservationService.ReleaseReservation(request));
        }

        private async Task RemoveAllGuestsReservations(ReleaseAllReservationsRequest request)
        {
            await _updatingActivityMonitor.RunTask(_reservationService.ReleaseAllGuestReservations(request));
        }

        private async Task ApplyGuestsReservationsToAll(ApplyReservationToAllRequest request)
        {
            await _updatingActivityMonitor.RunTask(_reservationService.TryApplyReservationToAllGuests(request));
        }

        /// <summary>
        /// The indexer adds the key if it is not there yet.
        /// </summary>
        private void UpdateExpandedProducts((string, bool) update)
        {
            _productsExpanded[update.Item1] = update.Item2;
        }

        /// <summary>
        /// Loads the products under _activityMonitor, so they count as part of the page load.
        /// </summary>
        private async Task<IEnumerable<EProductResponse>> GetManyProductsByIds(IEnumerable<int> productIds)
        {
            return await _activityMonitor.RunTask<IEnumerable<EProductResponse>>(_productService.GetManyProductsByIds(productIds));
        }

        [Inject]
        private Evberel.ChannelPortal.Client.Services.BreadcrumbsHandler _breadcrumbsHandler { get; set; }

        [Inject]
        private Evberel.ChannelPortal.Client.State.Pattern.GlobalServiceLayer _globalServiceLayer { get; set; }

        [Inject]
        private Evberel.ChannelPortal.Components.Shared.IEvberelBannerService _bannerService { get; set; }

        [Inject]
        private Evberel.ChannelPortal.Client.State.Product.ProductService _productService { get; set; }

        [Inject]
        private Evberel.ChannelPortal.Client.State.Basket.BasketService _basketService { get; set; }

        [Inject]
        private NavigationManager _navigationManager { get; set; }

        [Inject]
        private IStringLocalizer<AgentReservations> _localizer { get; set; }

        [Inject]
        private Evberel.ChannelPortal.Client.State.Reservation.ReservationService _reservationService { get; set; }

        /// <summary>
        /// Empty until the address is read.
        /// </summary>
        private Dictionary<int, List<int>> _appliedFilters = new Dictionary<int, List<int>>();
        /// <summary>
        /// The outer monitor covers the page load, product loading and searches started by
        /// navigation; the updating monitor covers summary and timer actions.
        /// </summary>
        private ActivityMonitor _activityMonitor = new ActivityMonitor();
        private ActivityMonitor _updatingActivityMonitor = new ActivityMonitor();
        private object _dateFilterModel = new object();
        /// <summary>
        /// Holds each subscription with its removal until Dispose.
        /// </summary>
        private SubscriptionSet _subs = new SubscriptionSet();
    }
}
namespace __Blazor.Evberel.ChannelPortal.Client.Pages.Reservations.AgentReservations
{
    #line hidden
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.AspNetCore.Components.Razor", "7.0.2.0")]
    internal static class TypeInference
    {
        /// <summary>
        /// Opens a SelectInputOption&lt;TValue&gt; with the given value and child content, so the
        /// caller chooses the option's type argument; the guest selector uses Guid.
        /// </summary>
        public static void CreateSelectInputOption_0<TValue>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, global::System.Object __arg0, int __seq1, global::Microsoft.AspNetCore.Components.RenderFragment __arg1)
        {
        __builder.OpenComponent<global::Evberel.ChannelPortal.Components.Client.SelectInputOption<TValue>>(seq);
        __builder.AddAttribute(__seq0, "Value", __arg0);
        __builder.AddAttribute(__seq1, "ChildContent", __arg1);
        __builder.CloseComponent();
        }
    }
}
#pragma warning restore 1591
