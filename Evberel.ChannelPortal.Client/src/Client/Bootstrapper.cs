/*
 * Restores a signed-in session at startup, or waits for one to appear. Bootstrap reads the stored
 * token. If the token is present and passes validation, it hands the Auth call to the trader
 * authentication provider; otherwise it listens for token changes. TokenOnChanged runs the same
 * login once a non-empty token arrives. PerformLogin completes AuthReady after Auth returns, and
 * the subscription set lets Dispose detach the Changed handler.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Threading.Tasks;
using Evberel.ChannelPortal.Client.Shared.Helpers;
using Evberel.ChannelPortal.ViewModel.Shared.State;
using Microsoft.IdentityModel.Tokens;
using TraderX.Core.AuthenticationModule.Shared;
using TraderX.Core.Essentials.Shared.Services;
using TraderX.Core.Shared.Client.StateManagement;
using TraderX.Core.UserAuthenticationModule.Shared;
using TraderX.Core.UserAuthenticationModule.Shared.Models;

namespace Evberel.ChannelPortal.Client;

public class Bootstrapper : IBootstrapper
{
    private readonly JwtSecurityTokenHandler _tokenHandler = new();
    private readonly ITraderAuthenticationProvider _traderAuthenticationProvider;
    private readonly IAuthState _authState;
    private readonly IAuthenticationApi _authenticationApi;
    private readonly IBootstrapState _bootstrapState;
    /// <summary>
    /// Set by TokenOnChanged on the first non-empty token it sees, so later token changes do not
    /// start another login.
    /// </summary>
    private bool _hasAuthed;
    /// <summary>
    /// Holds the attach and detach actions for the Changed handler, so Dispose can undo the
    /// attachment.
    /// </summary>
    private SubscriptionSet _subscriptions = new SubscriptionSet();
    
    public Bootstrapper(
        ITraderAuthenticationProvider traderAuthenticationProvider, 
        IAuthState authState,
        IAuthenticationApi authenticationApi,
        IBootstrapState bootstrapState)
    {
        _traderAuthenticationProvider = traderAuthenticationProvider;
        _authState = authState;
        _authenticationApi = authenticationApi;
        _bootstrapState = bootstrapState;
    }
    
    public async Task Bootstrap()
    {
        var token = _authState.Token.GetItem();
        // A null or empty token means no stored session, so control goes to the listening path
        // below.
        if (!string.IsNullOrEmpty(token))
        {
            try
            {
                // Validate token without verifying the key signature
                var validationParameters = new TokenValidationParameters
                {
                    ValidateIssuer = false,
                    ValidateIssuerSigningKey = false,
                    ValidateAudience = false,
                    
                    SignatureValidator = (s, parameters) => new JwtSecurityToken(s)
                };
                
                // Throws for a malformed or expired token, which sends control to the catch block,
                // so only a token that passes reaches the login call.
                _tokenHandler.ValidateToken(token, validationParameters, out var validatedToken);
                
                // Calling PerformLogin starts the Auth request right away, and the provider
                // receives the running task.
                await _traderAuthenticationProvider.PerformLogin(PerformLogin(token));
            }
            catch (Exception)
            {
                // Any failure while validating or logging in lands here. Expired or malformed
                // tokens are among them, because token lifetime is still checked by default. The
                // bad token is cleared first, then the Changed handler is attached as on the
                // no-token path, so a later sign-in still logs in.
                _authState.Token.SetItem(null);
                _subscriptions.Subscribe(
                    () => { _authState.Token.Changed += TokenOnChanged; },
                    () => { _authState.Token.Changed -= TokenOnChanged; });
            }
        }
        else
        {
            // With no stored token, the handler waits for a sign-in to set one.
            _subscriptions.Subscribe(
                () => { _authState.Token.Changed += TokenOnChanged; },
                () => { _authState.Token.Changed -= TokenOnChanged; });
        }
    }

    private async void TokenOnChanged()
    {
        var token = _authState.Token.GetItem();
        if (!string.IsNullOrEmpty(token) && !_hasAuthed)
        {
            // Set before the await, so a Changed event raised while the login is still running
            // does not start a second one.
            _hasAuthed = true;
            await _traderAuthenticationProvider.PerformLogin(PerformLogin(token));
        }
    }

    private async Task<AuthenticationResult> PerformLogin(string token)
    {
        var result = await _authenticationApi.Auth();
        // Reached only when Auth returns without throwing, so anything awaiting AuthReady waits
        // for that call to finish.
        _bootstrapState.AuthReady.SetResult();
        return result;
    }

    public void Dispose()
    {
        // Detaches the Changed handler if Bootstrap attached it.
        _subscriptions.Dispose();
    }
}
