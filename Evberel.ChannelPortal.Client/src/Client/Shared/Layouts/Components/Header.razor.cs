/*
 * Renders the top header bar: a static logo on the left, and on the right the signed-in user's
 * display name plus settings and logout icon buttons. The display name is read from the user
 * service on initialization and then kept current through the global service layer's
 * IdentityChanged event, which pushes a new UserState and triggers a re-render. Logout does not
 * call the authentication API itself; it publishes a BeginLogout event that other subscribers
 * handle. The IdentityChanged subscription made in OnInitialized must be matched by the
 * Unsubscribe in Dispose with the same handler and event.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using TraderX.Core.AuthenticationModule.Shared;
using Evberel.ChannelPortal.Client.State.Pattern;
using Evberel.ChannelPortal.Client.State.User;
using Evberel.ChannelPortal.Client.State.Basket;
using TraderX.Core.Shared.Extensions;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using TraderX.Core.UserAuthenticationModule.Shared.Models.LogoutModule;
using TraderX.Core.UserAuthenticationModule.Shared;
using Evberel.ChannelPortal.Components.Client;

namespace Evberel.ChannelPortal.Client.Shared.Layouts.Components;

public class Header : ComponentBase, IDisposable
{
    /// <summary>
    /// Inserted verbatim through AddMarkupContent, so it is not encoded and must stay well-formed
    /// HTML.
    /// </summary>
    private const string LogoMarkup = "<div class=\"flex-grow-1 align-self-center\"><img src=\"icons/company-logos/Fabrikam.svg\" height=\"50\"></div>";

    /// <summary>
    /// SVG path markup passed as the settings button's Markup parameter; it is used as-is.
    /// </summary>
    private const string SettingsIconMarkup = "<path fill=\"currentColor\" d=\"M9.20368 0C7.9832 0 6.8127 0.53849 5.94969 1.49701C5.08668 2.45553 4.60184 3.75556 4.60184 5.11111C4.60184 6.46666 5.08668 7.76669 5.94969 8.72521C6.8127 9.68373 7.9832 10.2222 9.20368 10.2222C10.4242 10.2222 11.5947 9.68373 12.4577 8.72521C13.3207 7.76669 13.8055 6.46666 13.8055 5.11111C13.8055 3.75556 13.3207 2.45553 12.4577 1.49701C11.5947 0.53849 10.4242 0 9.20368 0ZM17.2569 10.2222C17.1073 10.2222 16.9808 10.3372 16.9578 10.4906L16.7392 12.1772C16.3941 12.3433 16.0604 12.5478 15.7613 12.7778L14.3347 12.1389C14.2082 12.1389 14.0586 12.1389 13.9781 12.305L12.8276 14.5156C12.7586 14.6561 12.7816 14.8222 12.8967 14.9244L14.1161 15.9722C14.0931 16.1894 14.0816 16.3939 14.0816 16.6111C14.0816 16.8283 14.0931 17.0328 14.1161 17.25L12.8967 18.2978C12.7931 18.4 12.7586 18.5661 12.8276 18.7067L13.9781 20.9172C14.0471 21.0833 14.1967 21.0833 14.3347 21.0833L15.7613 20.4444C16.0604 20.6744 16.3826 20.8917 16.7392 21.045L16.9578 22.7317C16.9808 22.885 17.0958 23 17.2569 23H19.5578C19.6844 23 19.8109 22.885 19.8339 22.7317L20.0525 21.045C20.3977 20.8789 20.7083 20.6744 21.0189 20.4444L22.434 21.0833C22.5835 21.0833 22.7331 21.0833 22.8136 20.9172L23.9641 18.7067C24.0331 18.5661 23.9986 18.4 23.8951 18.2978L22.6641 17.25C22.6871 17.0328 22.7101 16.8283 22.7101 16.6111C22.7101 16.3939 22.6986 16.1894 22.6641 15.9722L23.8836 14.9244C23.9871 14.8222 24.0216 14.6561 23.9526 14.5156L22.8021 12.305C22.7331 12.1389 22.5835 12.1389 22.434 12.1389L21.0189 12.7778C20.7083 12.5478 20.3977 12.3306 20.041 12.1772L19.8224 10.4906C19.8109 10.3372 19.6844 10.2222 19.5578 10.2222H17.2569ZM9.20368 12.7778C4.11865 12.7778 0 15.065 0 17.8889V20.4444H11.1365C10.623 19.2469 10.3558 17.9375 10.3541 16.6111C10.3565 15.3273 10.6076 14.0592 11.0904 12.8928C10.4807 12.8161 9.84794 12.7778 9.20368 12.7778ZM18.4074 14.6944C19.3622 14.6944 20.1331 15.5506 20.1331 16.6111C20.1331 17.6717 19.3622 18.5278 18.4074 18.5278C17.441 18.5278 16.6817 17.6717 16.6817 16.6111C16.6817 15.5506 17.4525 14.6944 18.4074 14.6944Z\"/>";

    /// <summary>
    /// SVG path markup for the logout button's icon, passed the same way.
    /// </summary>
    private const string LogoutIconMarkup = "<path fill=\"currentColor\" d=\"M17 7l-1.41 1.41L18.17 11H8v2h10.17l-2.58 2.58L17 17l5-5zM4 5h8V3H4c-1.1 0-2 .9-2 2v14c0 1.1.9 2 2 2h8v-2H4V5z\"></path>";

    [Inject]
    private IAuthenticationApi _authenticationApi { get; set; }
    [Inject]
    private UserService _userService { get; set; }
    [Inject]
    private GlobalServiceLayer _globalServiceLayer { get; set; }
    [Inject]
    private ITraderAuthenticationProvider _traderAuthenticationProvider { get; set; }
    [Inject]
    private NavigationManager _navigationManager { get; set; }
    [Inject]
    private IJSRuntime _jsRuntime { get; set; }
    [Inject]
    private IStringLocalizer<Header> _localizer { get; set; }
    /// <summary>
    /// Holds the name shown in the authorized view; set on init and replaced on each
    /// IdentityChanged carrying a UserState.
    /// </summary>
    private string _userDisplayName { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "bg-white w-100 d-flex flex-row px-3 header");
        builder.AddMarkupContent(2, LogoMarkup);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "justify-content-end align-self-center");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "d-flex flex-row align-items-center");

        // The fragment reads _userDisplayName when it renders, not when it is created, so
        // StateHasChanged after an identity change shows the new name; it builds into its own
        // builder, so its sequence numbers only need to be stable within it.
        RenderFragment<AuthenticationState> authorized = context => userBuilder =>
        {
            userBuilder.OpenElement(10, "div");
            userBuilder.AddAttribute(11, "class", "d-flex");
            userBuilder.OpenComponent<Text>(12);
            userBuilder.AddAttribute(13, "DisableMargin", true);
            userBuilder.AddAttribute(14, "ChildContent", (RenderFragment)(nameBuilder =>
                nameBuilder.AddContent(15, _userDisplayName)));
            userBuilder.CloseComponent();
            userBuilder.CloseElement();
        };

        // AuthorizeView only renders the Authorized fragment for an authenticated user, so
        // anonymous visitors see no name but still get both icon buttons.
        builder.OpenComponent<AuthorizeView>(7);
        builder.AddAttribute(8, "Authorized", authorized);
        builder.CloseComponent();

        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "d-flex flex-row ps-4 gap-3");

        builder.OpenComponent<IconButton>(22);
        builder.AddAttribute(23, "Markup", SettingsIconMarkup);
        // Clicking navigates to the account settings route.
        builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _navigationManager.NavigateTo("/account/settings")));
        builder.CloseComponent();

        builder.OpenComponent<IconButton>(25);
        builder.AddAttribute(26, "Markup", LogoutIconMarkup);
        // Wraps Logout in an EventCallback bound to this component.
        builder.AddAttribute(27, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Logout));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        // Subscribed before the initial name is read; the handler reference passed here is what
        // Dispose uses to unsubscribe.
        _globalServiceLayer.Subscribe(OnIdentityChanged, UserEvents.IdentityChanged);
        _userDisplayName = _userService.GetState().DisplayName;
        base.OnInitialized();
    }

    /// <summary>
    /// Stores of any other type are ignored, leaving the current name and avoiding a re-render.
    /// </summary>
    private void OnIdentityChanged(IStore store)
    {
        if(store is UserState userState)
        {
            _userDisplayName = userState.DisplayName;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Publishes the user service's current store state with the BeginLogout event; the actual
    /// sign-out is carried out by whatever subscribes to that event.
    /// </summary>
    private async void Logout() => _globalServiceLayer.Publish(_userService.StoreState, UserEvents.BeginLogout);

    /// <summary>
    /// Unsubscribing stops the service layer from calling back into this disposed component on
    /// later identity changes.
    /// </summary>
    public void Dispose()
    {
        _globalServiceLayer.Unsubscribe(OnIdentityChanged, UserEvents.IdentityChanged);
    }
}
