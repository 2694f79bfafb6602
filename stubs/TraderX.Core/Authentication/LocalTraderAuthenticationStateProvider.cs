// Stand-in for the maker's framework (TraderX.Core), which can't be had: the authentication state that
// [Authorize] and the policies evaluate, built from the signed-in AuthenticationResult.
using System.Security.Claims;
using Microsoft.AspNetCore.Components.Authorization;
using TraderX.Core.AuthenticationModule.Shared;
using TraderX.Core.UserAuthenticationModule.Shared.Models;

namespace TraderX.Core.AuthenticationModule.Client.Local.Models;

public class LocalTraderAuthenticationStateProvider : AuthenticationStateProvider, ITraderAuthenticationProvider
{
    public const string PermissionClaimType = "Permission";

    private static readonly AuthenticationState Anonymous = new(new ClaimsPrincipal(new ClaimsIdentity()));

    private Task<AuthenticationState> _state = Task.FromResult(Anonymous);

    public override Task<AuthenticationState> GetAuthenticationStateAsync() => _state;

    /// <summary>
    /// While the login runs the state is pending; a failed login leaves the user anonymous and the
    /// failure reaches the caller.
    /// </summary>
    public async Task PerformLogin(Task<AuthenticationResult> login)
    {
        _state = ToState(login);
        NotifyAuthenticationStateChanged(_state);
        await login;
    }

    public Task Logout()
    {
        _state = Task.FromResult(Anonymous);
        NotifyAuthenticationStateChanged(_state);
        return Task.CompletedTask;
    }

    private static async Task<AuthenticationState> ToState(Task<AuthenticationResult> login)
    {
        AuthenticationResult result;
        try
        {
            result = await login;
        }
        catch
        {
            return Anonymous;
        }

        if (result == null)
        {
            return Anonymous;
        }

        var claims = new List<Claim>
        {
            new(ClaimTypes.Name, result.DisplayName ?? ""),
            new(ClaimTypes.NameIdentifier, result.UserId ?? "")
        };
        claims.AddRange((result.Permissions ?? new List<string>()).Select(p => new Claim(PermissionClaimType, p)));
        return new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity(claims, "TraderX")));
    }
}
