/*
 * Renders the collapsible left navigation: a toggle button, one NavLink per entry in _links, and a
 * column of logo images. BuildLinks derives the links from the acting trading entity and the
 * permissions in the current UserState. OnInitialized takes that state from UserService, and
 * UpdateState replaces it whenever the global service layer raises AuthReady with a UserState.
 * _expandMenu decides the container class, whether link names are shown and which logo list is
 * drawn. Dispose must remove the AuthReady subscription that OnInitialized adds.
 */
using System;
using System.Collections.Generic;
using Evberel.ChannelPortal.Client.Services;
using Evberel.ChannelPortal.Client.Shared.Models;
using Evberel.ChannelPortal.Client.State.Pattern;
using Evberel.ChannelPortal.Client.State.User;
using Evberel.ChannelPortal.Components.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace Evberel.ChannelPortal.Client.Shared.Layouts.Components
{
    public class Sidebar : ComponentBase, IDisposable
    {
        /// <summary>
        /// Services are supplied by dependency injection before OnInitialized runs, which is where
        /// _globalServiceLayer and _userService are first used.
        /// </summary>
        [Inject] private BreadcrumbsHandler _breadcrumbsHandler { get; set; }
        [Inject] private UserService _userService { get; set; }
        [Inject] private GlobalServiceLayer _globalServiceLayer { get; set; }
        [Inject] private IStringLocalizer<Sidebar> _localizer { get; set; }

        /// <summary>
        /// Starts expanded; flipped only by ToggleCollapseMenu and read on every render to choose
        /// classes, label visibility and logo set.
        /// </summary>
        public bool _expandMenu = true;
        /// <summary>
        /// Latest user state; it may be null, which is why every derived property below uses
        /// null-conditional access with a false or empty fallback.
        /// </summary>
        UserState _userState;
        /// <summary>
        /// Rebuilt by BuildLinks and enumerated by BuildRenderTree; empty until OnInitialized runs.
        /// </summary>
        private List<NavigationLink> _links = new();

        /// <summary>
        /// Logo paths shown when the menu is expanded.
        /// </summary>
        List<string> _largeImages = new List<string>()
        {
            "icons/company-logos/RalriDor.svg",
            "icons/company-logos/Quavazo.svg",
            "icons/company-logos/ObteRo.svg"
        };

        /// <summary>
        /// Logo paths shown when the menu is collapsed; each entry pairs by position with the list
        /// above.
        /// </summary>
        List<string> _smallImages = new List<string>()
        {
            "icons/company-logos/small_ralridor.svg",
            "icons/company-logos/small_quavazo.svg",
            "icons/company-logos/small_obtero.svg"
        };

        /// <summary>
        /// Null when there is no user state or no acting entity, which makes both role flags false
        /// and the id empty.
        /// </summary>
        private ActingTradingEntityInfo? _actingTradingEntity => _userState?.ActingTradingEntity;
        private bool _isBuyer => _actingTradingEntity?.IsBuyer ?? false;
        private bool _isSeller => _actingTradingEntity?.IsSeller ?? false;

        /// <summary>
        /// An empty id means BuildLinks omits the Business Profile link.
        /// </summary>
        private string _actingTradingEntityId => _actingTradingEntity?.Id ?? string.Empty;

        /// <summary>
        /// Permission checks are exact string matches passed to UserState.ContainsPermission; with
        /// no user state each one evaluates to false.
        /// </summary>
        private bool _agentInvoiceManager => _userState?.ContainsPermission("Evberel.ChannelPortal.BookingModule.Security.BookingModulePermissions.CanViewUpcomingInvoices") ?? false;

        private bool _canManageAgents => _userState?.ContainsPermission("Evberel.ChannelPortal.ApplicationModule.Security.TradingEntityPermissions.CanManage") ?? false;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // The outer container switches between the sidebar and sidebar--collapsed classes
            // based on _expandMenu.
            builder.AddAttribute(1, "class", "vh-100 bg-white p-4 d-flex flex-column " + (_expandMenu ? "sidebar" : "sidebar--collapsed"));

            builder.OpenComponent<IconButton>(2);
            builder.AddAttribute(3, "Markup", "<path fill=\"currentColor\" fill-rule=\"evenodd\" d=\"M3.75 18a.75.75 0 0 1 .75-.75h15a.75.75 0 1 1 0 1.5h-15a.75.75 0 0 1-.75-.75Zm0-6a.75.75 0 0 1 .75-.75h15a.75.75 0 1 1 0 1.5h-15a.75.75 0 0 1-.75-.75Zm0-6a.75.75 0 0 1 .75-.75h15a.75.75 0 1 1 0 1.5h-15A.75.75 0 0 1 3.75 6Z\" clip-rule=\"evenodd\"/>");
            builder.AddAttribute(4, "IconClass", "evberel-text--primary");
            // Because the EventCallback is created with this component as receiver, the component
            // re-renders after the toggle without an explicit StateHasChanged.
            builder.AddAttribute(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleCollapseMenu));
            builder.CloseComponent();

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "d-flex flex-column align-content-center pt-2 h-100");
            // Every iteration reuses the same sequence numbers, as required for loops in a render
            // tree.
            foreach (var link in _links)
            {
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "py-3");

                builder.OpenComponent<NavLink>(10);
                builder.AddAttribute(11, "href", link.Href);
                builder.AddAttribute(12, "class", "text-decoration-none text-black");
                // NavLink swaps in ActiveClass when the current URL matches href, highlighting the
                // current page.
                builder.AddAttribute(13, "ActiveClass", "text-decoration-none text-primary");
                // Any click on a menu link empties the breadcrumbs before navigation continues.
                builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshBreadcrumbs));
                builder.AddAttribute(15, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(16, "div");
                    // When collapsed the wrapper gets no classes, and only the icon is drawn
                    // because the name block below is skipped.
                    content.AddAttribute(17, "class", _expandMenu ? "gap-2 d-flex flex-row no-wrap" : "");

                    content.OpenComponent<Icon>(18);
                    content.AddAttribute(19, "Markup", link.Icon);
                    content.CloseComponent();

                    if (_expandMenu)
                    {
                        content.OpenElement(20, "div");
                        content.AddContent(21, link.Name);
                        content.CloseElement();
                    }

                    content.CloseElement();
                }));
                builder.CloseComponent();

                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(22, "div");
            // Chooses the logo list on each render, so toggling the menu immediately swaps large
            // logos for small ones; every logo is drawn 25 high in both modes.
            foreach (var image in _expandMenu ? _largeImages : _smallImages)
            {
                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "py-2");
                builder.OpenElement(25, "img");
                builder.AddAttribute(26, "height", "25");
                builder.AddAttribute(27, "src", image);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// The AuthReady handler is registered before the current state is read, so an update
        /// published after the read still reaches UpdateState; the links are then built once from
        /// whatever state is available now.
        /// </summary>
        protected override void OnInitialized()
        {
            _globalServiceLayer.Subscribe(UpdateState, UserEvents.AuthReady);
            _userState = _userService.GetState();
            BuildLinks();
            base.OnInitialized();
        }

        /// <summary>
        /// Notifications whose store is not a UserState are ignored; for a UserState the links are
        /// rebuilt and StateHasChanged is called, because this callback arrives from the service
        /// layer rather than from a UI event on this component.
        /// </summary>
        private void UpdateState(IStore store)
        {
            if (store is UserState state)
            {
                _userState = state;
                BuildLinks();
                StateHasChanged();
            }
        }

        /// <summary>
        /// Builds the link list in a fixed order: buyer links, then seller links, then Business
        /// Profile. For example, an entity that is both buyer and seller, holds both permissions
        /// and has Id "abc" yields six links, ending with "/business-profile/abc"; with no user
        /// state the list stays empty.
        /// </summary>
        private void BuildLinks()
        {
            // A new list is assigned rather than appended to, so repeated AuthReady updates do not
            // duplicate entries.
            _links = new List<NavigationLink>();
            if (_isBuyer)
            {
                _links.Add(new NavigationLink()
                {
                    Icon = "<path fill-rule=\"evenodd\" clip-rule=\"evenodd\" d=\"M2.79053 6.99829C2.79053 6.16986 3.4621 5.49829 4.29053 5.49829H19.7094C20.5378 5.49829 21.2094 6.16986 21.2094 6.99829V20.5471C21.2094 21.3755 20.5378 22.0471 19.7094 22.0471H4.29053C3.4621 22.0471 2.79053 21.3755 2.79053 20.5471V6.99829Z\" stroke=\"currentColor\" stroke-width=\"1.5\" stroke-linecap=\"round\" stroke-linejoin=\"round\"/>\r\n<path d=\"M2.79053 10.5902H21.2094\" stroke=\"currentColor\" stroke-width=\"1.5\" stroke-linecap=\"round\" stroke-linejoin=\"round\"/>\r\n<path d=\"M7.70215 7.40772V2.95227\" stroke=\"currentColor\" stroke-width=\"1.5\" stroke-linecap=\"round\" stroke-linejoin=\"round\"/>\r\n<path d=\"M16.2979 7.40772V2.95227\" stroke=\"currentColor\" stroke-width=\"1.5\" stroke-linecap=\"round\" stroke-linejoin=\"round\"/>\r\n<path d=\"M6.7811 13.7726C6.61156 13.7726 6.47412 13.9151 6.47412 14.0908C6.47412 14.2666 6.61156 14.4091 6.7811 14.4091C6.95064 14.4091 7.08808 14.2666 7.08808 14.0908C7.08808 13.9151 6.95064 13.7726 6.7811 13.7726\" stroke=\"currentColor\" stroke-width=\"1.5\" stroke-linecap=\"round\" stroke-linejoin=\"round\"/>\r\n<path d=\"M6.7811 18.228C6.61156 18.228 6.47412 18.3705 6.47412 18.5463C6.47412 18.722 6.61156 18.8645 6.7811 18.8645C6.95064 18.8645 7.08808 18.722 7.08808 18.5463C7.08808 18.3705 6.95064 18.228 6.7811 18.228\" stroke=\"currentColor\" stroke-width=\"1.5\" stroke-linecap=\"round\" stroke-linejoin=\"round\"/>\r\n<path d=\"M11.9999 13.7726C11.8303 13.7726 11.6929 13.9151 11.6929 14.0908C11.6929 14.2666 11.8303 14.4091 11.9999 14.4091C12.1694 14.4091 12.3068 14.2666 12.3068 14.0908C12.3068 13.9151 12.1694 13.7726 11.9999 13.7726\" stroke=\"currentColor\" stroke-width=\"1.5\" stroke-linecap=\"round\" stroke-linejoin=\"round\"/>\r\n<path d=\"M11.9999 18.228C11.8303 18.228 11.6929 18.3705 11.6929 18.5463C11.6929 18.722 11.8303 18.8645 11.9999 18.8645C12.1694 18.8645 12.3068 18.722 12.3068 18.5463C12.3068 18.3705 12.1694 18.228 11.9999 18.228\" stroke=\"currentColor\" stroke-width=\"1.5\" stroke-linecap=\"round\" stroke-linejoin=\"round\"/>\r\n<path d=\"M17.2186 13.7726C17.0491 13.7726 16.9116 13.9151 16.9116 14.0908C16.9116 14.2666 17.0491 14.4091 17.2186 14.4091C17.3881 14.4091 17.5256 14.2666 17.5256 14.0908C17.5256 13.9151 17.3881 13.7726 17.2186 13.7726\" stroke=\"currentColor\" stroke-width=\"1.5\" stroke-linecap=\"round\" stroke-linejoin=\"round\"/>\r\n<path d=\"M17.2186 18.228C17.0491 18.228 16.9116 18.3705 16.9116 18.5463C16.9116 18.722 17.0491 18.8645 17.2186 18.8645C17.3881 18.8645 17.5256 18.722 17.5256 18.5463C17.5256 18.3705 17.3881 18.228 17.2186 18.228\" stroke=\"currentColor\" stroke-width=\"1.5\" stroke-linecap=\"round\" stroke-linejoin=\"round\"/>",
                    Name = _localizer["Bookings"],
                    Href = "/agent/bookings",
                });
                // Upcoming Invoices needs both the buyer role and the invoice permission; the
                // permission alone adds nothing.
                if (_agentInvoiceManager)
                {
                    _links.Add(new NavigationLink()
                    {
                        Icon = "<path fill=\"currentColor\" d=\"M4 4v18h16v2H4c-1.1 0-2-.9-2-2V4h2Zm11 3h5.5L15 1.5V7ZM8 0h8l6 6v12c0 1.11-.89 2-2 2H8a2 2 0 0 1-2-2V2c0-1.11.89-2 2-2Zm9 16v-2H8v2h9Zm3-4v-2H8v2h12Z\"/>",
                        Name = _localizer["Upcoming Invoices"],
                        Href = "/invoices",
                    });
                }
            }
            if (_isSeller)
            {
                // Sales Bookings reuses the Bookings icon markup and the Invoice Batches entry
                // reuses the Upcoming Invoices icon, but they point to separate seller routes.
                _links.Add(new NavigationLink()
                {
                    Icon = "<path fill-rule=\"evenodd\" clip-rule=\"evenodd\" d=\"M2.79053 6.99829C2.79053 6.16986 3.4621 5.49829 4.29053 5.49829H19.7094C20.5378 5.49829 21.2094 6.16986 21.2094 6.99829V20.5471C21.2094 21.3755 20.5378 22.0471 19.7094 22.0471H4.29053C3.4621 22.0471 2.79053 21.3755 2.79053 20.5471V6.99829Z\" stroke=\"currentColor\" stroke-width=\"1.5\" stroke-linecap=\"round\" stroke-linejoin=\"round\"/>\r\n<path d=\"M2.79053 10.5902H21.2094\" stroke=\"currentColor\" stroke-width=\"1.5\" stroke-linecap=\"round\" stroke-linejoin=\"round\"/>\r\n<path d=\"M7.70215 7.40772V2.95227\" stroke=\"currentColor\" stroke-width=\"1.5\" stroke-linecap=\"round\" stroke-linejoin=\"round\"/>\r\n<path d=\"M16.2979 7.40772V2.95227\" stroke=\"currentColor\" stroke-width=\"1.5\" stroke-linecap=\"round\" stroke-linejoin=\"round\"/>\r\n<path d=\"M6.7811 13.7726C6.61156 13.7726 6.47412 13.9151 6.47412 14.0908C6.47412 14.2666 6.61156 14.4091 6.7811 14.4091C6.95064 14.4091 7.08808 14.2666 7.08808 14.0908C7.08808 13.9151 6.95064 13.7726 6.7811 13.7726\" stroke=\"currentColor\" stroke-width=\"1.5\" stroke-linecap=\"round\" stroke-linejoin=\"round\"/>\r\n<path d=\"M6.7811 18.228C6.61156 18.228 6.47412 18.3705 6.47412 18.5463C6.47412 18.722 6.61156 18.8645 6.7811 18.8645C6.95064 18.8645 7.08808 18.722 7.08808 18.5463C7.08808 18.3705 6.95064 18.228 6.7811 18.228\" stroke=\"currentColor\" stroke-width=\"1.5\" stroke-linecap=\"round\" stroke-linejoin=\"round\"/>\r\n<path d=\"M11.9999 13.7726C11.8303 13.7726 11.6929 13.9151 11.6929 14.0908C11.6929 14.2666 11.8303 14.4091 11.9999 14.4091C12.1694 14.4091 12.3068 14.2666 12.3068 14.0908C12.3068 13.9151 12.1694 13.7726 11.9999 13.7726\" stroke=\"currentColor\" stroke-width=\"1.5\" stroke-linecap=\"round\" stroke-linejoin=\"round\"/>\r\n<path d=\"M11.9999 18.228C11.8303 18.228 11.6929 18.3705 11.6929 18.5463C11.6929 18.722 11.8303 18.8645 11.9999 18.8645C12.1694 18.8645 12.3068 18.722 12.3068 18.5463C12.3068 18.3705 12.1694 18.228 11.9999 18.228\" stroke=\"currentColor\" stroke-width=\"1.5\" stroke-linecap=\"round\" stroke-linejoin=\"round\"/>\r\n<path d=\"M17.2186 13.7726C17.0491 13.7726 16.9116 13.9151 16.9116 14.0908C16.9116 14.2666 17.0491 14.4091 17.2186 14.4091C17.3881 14.4091 17.5256 14.2666 17.5256 14.0908C17.5256 13.9151 17.3881 13.7726 17.2186 13.7726\" stroke=\"currentColor\" stroke-width=\"1.5\" stroke-linecap=\"round\" stroke-linejoin=\"round\"/>\r\n<path d=\"M17.2186 18.228C17.0491 18.228 16.9116 18.3705 16.9116 18.5463C16.9116 18.722 17.0491 18.8645 17.2186 18.8645C17.3881 18.8645 17.5256 18.722 17.5256 18.5463C17.5256 18.3705 17.3881 18.228 17.2186 18.228\" stroke=\"currentColor\" stroke-width=\"1.5\" stroke-linecap=\"round\" stroke-linejoin=\"round\"/>",
                    Name = _localizer["Sales Bookings"],
                    Href = "/sales/bookings",
                });

                _links.Add(new NavigationLink()
                {
                    Icon = "<path fill=\"currentColor\" d=\"M4 4v18h16v2H4c-1.1 0-2-.9-2-2V4h2Zm11 3h5.5L15 1.5V7ZM8 0h8l6 6v12c0 1.11-.89 2-2 2H8a2 2 0 0 1-2-2V2c0-1.11.89-2 2-2Zm9 16v-2H8v2h9Zm3-4v-2H8v2h12Z\"/>",
                    Name = _localizer["Invoice Batches"],
                    Href = "/sales/invoicebatches",
                });

                // Manage Agents is offered only to sellers that also hold the trading-entity
                // manage permission.
                if (_canManageAgents)
                {
                    _links.Add(new NavigationLink()
                    {
                        Icon = "<path fill = \"currentColor\" d=\"M20 6H4V4H20V6M19 12C17.09 12 15.37 12.76 14.11 14H14V14.11C12.76 15.37 12 17.09 12 19C12 19.34 12.03 19.67 12.08 20H4V14H3V12L4 7H20L21 12V12.3C20.37 12.11 19.7 12 19 12M12 14H6V18H12V14M23.8 20.4C23.9 20.4 23.9 20.5 23.8 20.6L22.8 22.3C22.7 22.4 22.6 22.4 22.5 22.4L21.3 22C21 22.2 20.8 22.3 20.5 22.5L20.3 23.8C20.3 23.9 20.2 24 20.1 24H18.1C18 24 17.9 23.9 17.8 23.8L17.6 22.5C17.3 22.4 17 22.2 16.8 22L15.6 22.5C15.5 22.5 15.4 22.5 15.3 22.4L14.3 20.7C14.2 20.6 14.3 20.5 14.4 20.4L15.5 19.6V18.6L14.4 17.8C14.3 17.7 14.3 17.6 14.3 17.5L15.3 15.8C15.4 15.7 15.5 15.7 15.6 15.7L16.8 16.2C17.1 16 17.3 15.9 17.6 15.7L17.8 14.4C17.8 14.3 17.9 14.2 18.1 14.2H20.1C20.2 14.2 20.3 14.3 20.3 14.4L20.5 15.7C20.8 15.8 21.1 16 21.4 16.2L22.6 15.7C22.7 15.7 22.9 15.7 22.9 15.8L23.9 17.5C24 17.6 23.9 17.7 23.8 17.8L22.7 18.6V19.6L23.8 20.4M20.5 19C20.5 18.2 19.8 17.5 19 17.5S17.5 18.2 17.5 19 18.2 20.5 19 20.5 20.5 19.8 20.5 19Z\" />",
                        Name = _localizer["Manage Agents"],
                        Href = "/agents",
                    });
                }
            }
            // Business Profile does not depend on buyer or seller role; any acting entity with a
            // non-blank id gets it, with the id embedded in the route.
            if (!string.IsNullOrWhiteSpace(_actingTradingEntityId))
            {
                _links.Add(new NavigationLink()
                {
                    Icon = "<path fill=\"currentColor\" fill-rule=\"evenodd\" d=\"M12 12c3 0 5-2 5-5s-2-5-5-5-5 2-5 5 2 5 5 5ZM3 22c0-5 4-8 9-8s9 3 9 8H3Z\" clip-rule=\"evenodd\"/>",
                    Name = _localizer["Business Profile"],
                    Href = $"/business-profile/{_actingTradingEntityId}",
                });
            }
        }

        /// <summary>
        /// Only flips the flag; the re-render comes from the EventCallback that invokes this
        /// method.
        /// </summary>
        private void ToggleCollapseMenu()
        {
            _expandMenu = !_expandMenu;
        }

        /// <summary>
        /// Removes the same handler and event that OnInitialized registered, so UpdateState no
        /// longer reaches this component once it is disposed.
        /// </summary>
        public void Dispose()
        {
            _globalServiceLayer.Unsubscribe(UpdateState, UserEvents.AuthReady);
        }

        /// <summary>
        /// Triggered from each menu link's click, so breadcrumbs from the previous page do not
        /// carry over to the newly selected section.
        /// </summary>
        private void RefreshBreadcrumbs()
        {
            _breadcrumbsHandler.Clear();
        }
    }
}
