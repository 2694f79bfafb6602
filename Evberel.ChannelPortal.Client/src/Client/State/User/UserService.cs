/*
 * Keeps the signed-in user's state and drives sign-in, profile loading and sign-out through events
 * on the global service layer. A password sign-in or a stored, unexpired token sets the basic
 * state and publishes LoggedIn. The LoggedIn subscription then has the authentication state
 * provider perform a login whose task authenticates, loads user details and publishes AuthReady. A
 * BeginLogout event clears state and storage, publishes LoggedOut, logs the provider out and
 * navigates to the sign-in page. State changes replace _state rather than mutate it.
 */
using System.Security.Claims;
using System.Text.Json;
using Blazored.LocalStorage;
using Evberel.ChannelPortal.Client.Services;
using Evberel.ChannelPortal.Client.State.Pattern;
using Evberel.ChannelPortal.ViewModel.Shared.Api;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.IdentityModel.Tokens;
using TraderX.Core.AuthenticationModule.Client.Local.Models;
using TraderX.Core.LocalAuthenticationModule.Shared;
using TraderX.Core.UserAuthenticationModule.Shared;
using TraderX.Core.UserAuthenticationModule.Shared.Models;

namespace Evberel.ChannelPortal.Client.State.User;

/// <summary>
/// Copy of the acting trading entity's fields, filled from the user details response; IsBuyer and
/// IsSeller feed the extension methods at the end.
/// </summary>
public class ActingTradingEntityInfo
{
    public string Id { get; set; }
    public string Name { get; set; }
    public bool IsSeller { get; set; }
    public bool IsBuyer { get; set; }
}

public class UserService : ServiceBase<UserState>, IDisposable
{
    private readonly IAuthenticationApi _authenticationClient;
    private readonly ILocalAuthenticationApi _localAuthenticationClient;
    private readonly ITradingEntityApi _tradingEntityClient;
    private readonly IUserApi _userClient;
    private readonly ISyncLocalStorageService _localStorage;
    private readonly ResponseHandler _responseHandler;
    private readonly NavigationManager _navigationManager;
    private readonly LocalTraderAuthenticationStateProvider _localAuthenticationStateProvider;
    private readonly GlobalServiceLayer _globalServiceLayer;
    private readonly TokenHandler _tokenHandler;

    /// <summary>
    /// Local storage key for the raw token; if it is present at construction, a token login is
    /// attempted.
    /// </summary>
    private readonly string AuthKey = "ChannelPortal.Auth";
    /// <summary>
    /// Local storage key for the acting trading entity's id; written after details load and removed
    /// on logout.
    /// </summary>
    private readonly string TradingKey = "ChannelPortal.ActingEntity";

    public UserService(
        GlobalServiceLayer serviceLayer,
        IAuthenticationApi authenticationClient,
        ILocalAuthenticationApi localAuthenticationClient,
        ITradingEntityApi tradingEntityClient,
        IUserApi userClient,
        ISyncLocalStorageService localStorage,
        ResponseHandler responseHandler,
        AuthenticationStateProvider authenticationStateProvider,
        NavigationManager navigationManager,
        TokenHandler tokenHandler
    ) : base(serviceLayer)
    {
        _authenticationClient = authenticationClient;
        _localAuthenticationClient = localAuthenticationClient;
        _tradingEntityClient = tradingEntityClient;
        _userClient = userClient;
        _localStorage = localStorage;
        _responseHandler = responseHandler;
        // The cast requires the registered AuthenticationStateProvider to be a
        // LocalTraderAuthenticationStateProvider; any other type throws here at construction.
        _localAuthenticationStateProvider = (LocalTraderAuthenticationStateProvider)authenticationStateProvider;
        _navigationManager = navigationManager;
        _tokenHandler = tokenHandler;
        _globalServiceLayer = serviceLayer;
        _globalServiceLayer.Subscribe(FetchProfile, UserEvents.LoggedIn);
        _globalServiceLayer.Subscribe(BeginLogout, UserEvents.BeginLogout);
        // Subscriptions are made first so that the LoggedIn a successful token restore publishes
        // can reach FetchProfile.
        if (_localStorage.ContainKey(AuthKey))
        {
            LoginViaToken(_localStorage.GetItemAsString(AuthKey));
        }
    }

    /// <summary>
    /// Produces a copy of the current state with only StoreState replaced.
    /// </summary>
    public override Func<StoreState, UserState> SetState { get => storeState => _state with { StoreState = storeState }; }

    public UserState GetState()
    {
        return _state;
    }

    public async Task<bool> Login(string email, string password)
    {
        return await RunAsync(async () => {

            var result = await _localAuthenticationClient.SignIn(new SignInRequest{
                Email=email,
                Password=password
            });
            // On failure nothing changes and false is returned; on success the token is stored and
            // LoggedIn leads on to FetchProfile.
            if (result.Succeeded){
                var token = result.Token;
                _state = _state with { Email = email, IsLoggedIn = true, Token = token };

                _localStorage.SetItemAsString(AuthKey, token);

                Publish(UserEvents.LoggedIn);
                return true;
            } else {
                return false;
            }
        });
    }

    public void LoginViaToken(string token)
    {
        if (!string.IsNullOrWhiteSpace(token))
        {
            // A token that has expired or fails validation is removed from storage and the state
            // is left as it was; a blank token is ignored without touching storage.
            if (!_tokenHandler.HasTokenExpired(token, out var validatedToken) && validatedToken is not null)
            {
                _state = _state with
                {
                    Email = _tokenHandler.GetEmailFromTokenData(token),
                    IsLoggedIn = true,
                    Token = token
                };

                Publish(UserEvents.LoggedIn);
            } else {
                _localStorage.RemoveItem(AuthKey);
            }
        }
    }

    /// <summary>
    /// An event handler returning void; the provider receives the task from PerformCoreLogin, so
    /// AuthReady is published once details have loaded, just before that task completes with the
    /// auth result.
    /// </summary>
    public async void FetchProfile(IStore store)
    {
       await _localAuthenticationStateProvider.PerformLogin(PerformCoreLogin());
    }

    private async Task<AuthenticationResult> PerformCoreLogin()
    {
        var authenticationResult = await AuthAndFetchUserDetails();
        Publish(UserEvents.AuthReady);
        return authenticationResult;
    }

    /// <summary>
    /// Repeats the authentication and details fetch without going through the provider, and
    /// publishes IdentityChanged instead of AuthReady.
    /// </summary>
    public async Task RefreshIdentity()
    {
        await AuthAndFetchUserDetails();
        Publish(UserEvents.IdentityChanged);
    }
    public async Task<TradingEntityUserCreateRequest> RegisterUser(TradingEntityUserCreateRequest request, Func<TradingEntityUserCreateRequest, Task> onSuccess)
    {
        return await RunAsync(async () => {
            return await _responseHandler.HandleApiCall(_userClient.RegisterUser(request), null, null, onSuccess);
        });
    }
    
    /// <summary>
    /// LoggedOut is published after state and both storage keys are cleared but before the provider
    /// logs out; navigation to /sign-in then adds a history entry without a full page reload.
    /// </summary>
    public async void BeginLogout(IStore store)
    {
        await RunAsync(async () =>
        {
            _state = new UserState();
            _localStorage.RemoveItem(AuthKey);
            _localStorage.RemoveItem(TradingKey);

            Publish(UserEvents.LoggedOut);

            await _localAuthenticationStateProvider.Logout();

            _navigationManager.NavigateTo("/sign-in", false, false);
        });
    }

    public void Dispose()
    {
        // Removes the same handler and event pairs subscribed in the constructor.
        _globalServiceLayer.Unsubscribe(FetchProfile, UserEvents.LoggedIn);
        _globalServiceLayer.Unsubscribe(BeginLogout, UserEvents.BeginLogout);
    }
    private async Task<AuthenticationResult> AuthAndFetchUserDetails()
    {
        AuthenticationResult result = await _authenticationClient.Auth();
        // Display name and user id come from the auth result even when details fail to load; the
        // admin flag, acting entity and permissions change only if details arrive.
        _state = _state with { DisplayName = result?.DisplayName, UserId = result?.UserId };
        UserDetails? user = await _responseHandler.HandleApiCall<UserDetails>(_userClient.GetUserDetails(), null);

        if (user is not null)
        {
            _state = _state with
            {
                IsAdmin = user.IsTradingEntityAdmin,
                ActingTradingEntity = new ActingTradingEntityInfo()
                {
                    Id = user.TradingEntity.Id,
                    Name = user.TradingEntity.Name,
                    IsSeller = user.TradingEntity.IsSeller,
                    IsBuyer = user.TradingEntity.IsBuyer
                },
                Permissions = result.Permissions.Concat(user.TradingEntityPermissions).ToList()
            };
            _localStorage.SetItemAsString(TradingKey, user.TradingEntity.Id);

        }
        // The auth result is returned whether or not details were loaded.
        return result;
    }

    public async Task ToggleUserStatus(TradingEntityUserStatusChangeRequest request)
    {
        await RunAsync(async () => {
            await _responseHandler.HandleApiCall<bool>(_userClient.ChangeUserStatus(request), null);
        });
    }
}

public static class UserServiceExtensions
{
    /// <summary>
    /// Both read ActingTradingEntity directly, so they expect a details fetch to have filled it.
    /// </summary>
    public static bool IsUserStateAgent(this UserService userService) => userService.GetState().ActingTradingEntity.IsBuyer;
    public static bool IsUserStateEvmeLia(this UserService userService) => userService.GetState().ActingTradingEntity.IsSeller;
}
