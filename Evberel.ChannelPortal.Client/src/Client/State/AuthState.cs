/*
 * Holds the session's token and authentication result as State values backed by local and cookie
 * storage.
 */
using TraderX.Core.Shared.Client.StateManagement;
using TraderX.Core.Shared.Serialization;
using TraderX.Core.UserAuthenticationModule.Shared.Models;

namespace Evberel.ChannelPortal.Client.State;

public class AuthState : StateContext, IAuthState
{
    public State<string> Token { get; set; } = new State<string>();
    public State<AuthenticationResult> Auth { get; set; } = new State<AuthenticationResult>();
    public AuthState(Blazored.LocalStorage.ISyncLocalStorageService localStorage, ICookieStorage cookieStorage) : base(localStorage, cookieStorage)
    {
        // Only Token is marked for persistence; Auth is left unpersisted.
        Token.Persist(true);
    }
}
