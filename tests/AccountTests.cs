/*
 * Tests of sign-in, password reset, sign-out, account settings and route policies drive the
 * rendered App through the shared test base. They open a route, change and submit form fields, and
 * wait up to Wait for the markup and the navigated URI to settle. Many then check the outcome
 * outside the UI: in the Store behind the test server (reset tokens, user records), or in the
 * local storage entry under AuthKey. The last group calls the client's TokenHandler,
 * ResponseHandler and authorization service directly, wrapping calls that touch components or
 * raise events in the renderer's dispatcher.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Net.Http.Json;
using System.Security.Claims;
using Evberel.ChannelPortal.Client;
using Evberel.ChannelPortal.Client.Services;
using Evberel.ChannelPortal.Client.State.Account;
using Evberel.ChannelPortal.Client.State.User;
using Evberel.ChannelPortal.Components.Shared;
using Evberel.ChannelPortal.Server;
using Evberel.ChannelPortal.ViewModel.Shared.Api;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.Tokens;
using TraderX.Core.LocalAuthenticationModule.Shared;

namespace Evberel.ChannelPortal.Tests;

public class AccountTests : PortalTest
{
    /// <summary>
    /// Local storage key of the sign-in token: tests seed it to start signed in and check that it
    /// is written on sign-in and removed on sign-out.
    /// </summary>
    private const string AuthKey = "ChannelPortal.Auth";
    /// <summary>
    /// A seeded user whose policy results in Policies differ from both Agent's and Seller's.
    /// </summary>
    private const string Booker = "bea@acme.test";

    /// <summary>
    /// Resolves the Store from the test server's own services, so a test reads back-end state
    /// directly rather than through the API.
    /// </summary>
    private Store BackEnd => Server.Services.GetRequiredService<Store>();
    private string UserIdOf(string email) => BackEnd.UserByEmail(email).UserId;
    /// <summary>
    /// Runs the call on the renderer's dispatcher, so code that changes component state or raises
    /// UI events runs where Blazor requires it.
    /// </summary>
    private Task<T> OnUi<T>(Func<Task<T>> call) => Renderer.Dispatcher.InvokeAsync(call);

    /// <summary>
    /// Builds an HS256 token whose email claim is Agent's, valid from two hours before expires
    /// until expires. The default key is not the back end's, so an unexpired token passes the
    /// client's own checks but is refused by the server. HmacSha256 needs a key of at least 32
    /// bytes, which is why the default string is that long.
    /// </summary>
    private static string Jwt(DateTime expires, string key = "a key the back end does not know, 32+ bytes") =>
        new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(claims: new[] { new Claim("email", Agent) },
            notBefore: expires.AddHours(-2), expires: expires,
            signingCredentials: new SigningCredentials(new SymmetricSecurityKey(System.Text.Encoding.UTF8.GetBytes(key)), SecurityAlgorithms.HmacSha256)));

    /// <summary>
    /// Both fields get change events before the submit, so the form's bound values are set when it
    /// is submitted.
    /// </summary>
    private static void SignInForm(IRenderedComponent<App> app, string email, string password)
    {
        app.Find("input#email").Change(email);
        app.Find("input#password").Change(password);
        app.Find("form").Submit();
    }

    /// <summary>
    /// Takes the first button in document order whose text contains the given text, so the text
    /// must not also occur in an earlier button.
    /// </summary>
    private static AngleSharp.Dom.IElement Button(IRenderedComponent<App> app, string text) =>
        app.FindAll("button").First(b => b.TextContent.Contains(text));

    [Fact]
    public void J1_SignInShowsFailureThenFollowsLocalRedirect()
    {
        // redirectUrl is "/agent/bookings" URL-encoded; after a good sign-in the app must navigate
        // to that path.
        var app = Open("/sign-in?redirectUrl=%2Fagent%2Fbookings");
        app.WaitForAssertion(() => app.Find("input#email"), Wait);

        // A wrong password must show the failure message and leave the browser on /sign-in.
        SignInForm(app, Agent, "wrong");
        app.WaitForAssertion(() => Assert.Contains("Login failed. Incorrect username or password.", app.Markup), Wait);
        Assert.Contains("/sign-in", Navigation.Uri);

        SignInForm(app, Agent, Password);
        app.WaitForAssertion(() =>
        {
            Assert.Contains("/agent/bookings", Navigation.Uri);
            Assert.Contains("Alex Agent", app.Find(".header").TextContent);
            Assert.Contains("Upcoming Invoices", app.Find(".sidebar").TextContent);
        }, Wait);
        // A successful sign-in leaves a non-empty token under AuthKey.
        Assert.False(string.IsNullOrEmpty(Storage.Items[AuthKey]));
    }

    [Fact]
    public async Task J1_StoredTokenKeepsUserSignedInOnReload()
    {
        // Signs in against the server API directly, bypassing the UI, and puts the returned token
        // in storage, so the app has to restore the session from storage alone when it opens.
        var signIn = await Server.CreateClient().PostAsJsonAsync("/api/LocalAuthentication/SignIn", new SignInRequest { Email = Seller, Password = Password });
        Storage.Items[AuthKey] = (await signIn.Content.ReadFromJsonAsync<SignInResponse>()).Token;

        var app = Open("/agents");

        app.WaitForAssertion(() =>
        {
            Assert.EndsWith("/agents", Navigation.Uri);
            Assert.Contains("Sam Seller", app.Find(".header").TextContent);
            Assert.Contains("Globe Holidays", app.Markup);
        }, Wait);
    }

    [Fact]
    public void J2_ForgotPasswordShowsNeutralMessageAndSendsLink()
    {
        var app = Open("/forgot-password");
        app.WaitForAssertion(() => app.Find("input#email"), Wait);

        app.Find("input#email").Change(Booker);
        app.Find("form").Submit();

        // The message is neutral, so only the Store shows that a reset token was actually created
        // for Booker.
        app.WaitForAssertion(() => Assert.Contains("If the email you have provided exists in our system", app.Markup), Wait);
        Assert.Contains(BackEnd.ResetTokens.Values, t => t.UserId == UserIdOf(Booker));
    }

    [Fact]
    public async Task J2_ARequestThatFailsLeavesTheFormUsable()
    {
        var app = Open("/forgot-password");
        app.WaitForAssertion(() => app.Find("input#email"), Wait);
        // The test server is disposed after the form has rendered, so the submit's request fails;
        // the submit button must become enabled again and the success text must not appear.
        await Server.DisposeAsync();

        app.Find("input#email").Change(Booker);
        app.Find("form").Submit();

        app.WaitForAssertion(() => Assert.False(app.Find("button[type=submit]").HasAttribute("disabled")), Wait);
        Assert.DoesNotContain("If the email you have provided exists in our system", app.Markup);
    }

    [Fact]
    public async Task J3_PasswordSetFromLinkLetsNewPasswordSignIn()
    {
        // Requests a reset through the client's AccountService, then takes Booker's token from the
        // Store as the reset link would carry it; Single throws if Booker has more than one.
        await Api<AccountService>().PasswordReset(new ForgotPasswordRequest { Email = Booker });
        var token = BackEnd.ResetTokens.Single(t => t.Value.UserId == UserIdOf(Booker)).Key;

        var app = Open($"/account/password-reset?t={token}");
        app.WaitForAssertion(() => app.Find("input#newPassword"), Wait);
        app.Find("input#newPassword").Change("NewPassw0rd!");
        app.Find("input#confirmNewPassword").Change("NewPassw0rd!");
        app.Find("form").Submit();

        app.WaitForAssertion(() =>
        {
            Assert.EndsWith("/sign-in", Navigation.Uri);
            Assert.Contains("Password changed", app.Markup);
        }, Wait);
        // The new password must work for a real login, run on the dispatcher.
        Assert.True(await OnUi(() => Api<UserService>().Login(Booker, "NewPassw0rd!")));
    }

    [Fact]
    public void J3_BadTokenOffersResetLink()
    {
        // A token the server doesn't know is refused only on submit, and the page then links to
        // /forgot-password.
        var app = Open("/account/password-reset?t=bogus");
        app.WaitForAssertion(() => app.Find("input#newPassword"), Wait);
        app.Find("input#newPassword").Change("NewPassw0rd!");
        app.Find("input#confirmNewPassword").Change("NewPassw0rd!");
        app.Find("form").Submit();

        app.WaitForAssertion(() =>
        {
            Assert.Contains("Invalid password reset token", app.Markup);
            Assert.NotNull(app.Find("a[href='/forgot-password']"));
        }, Wait);
    }

    [Fact]
    public void J3_NoTokenKeepsButtonDisabled()
    {
        // With no t parameter the page shows the error and keeps submit disabled before any input.
        var app = Open("/account/password-reset");

        app.WaitForAssertion(() =>
        {
            Assert.Contains("Could not authenticate", app.Markup);
            Assert.True(app.Find("button[type=submit]").HasAttribute("disabled"));
        }, Wait);
    }

    [Theory]
    [InlineData("header icon")]
    [InlineData("/logout")]
    [InlineData("401")]
    public async Task J4_LogoutClearsStateAndStoredToken(string how)
    {
        IRenderedComponent<App> app;
        if (how == "401")
        {
            // Unexpired, so the client accepts it; signed with another key, so the back end answers 401.
            Storage.Items[AuthKey] = Jwt(DateTime.UtcNow.AddHours(1));
            app = Open("/agent/bookings");
        }
        else
        {
            await SignInAs(Agent);
            app = Open(how == "/logout" ? "/logout" : "/account/settings");
            if (how == "header icon")
            {
                app.WaitForAssertion(() => Assert.Contains("Alex Agent", app.Find(".header").TextContent), Wait);
                // Relies on the sign-out button being the last icon button in the header.
                app.FindAll(".header button.icon-button").Last().Click();
            }
        }

        app.WaitForAssertion(() =>
        {
            Assert.EndsWith("/sign-in", Navigation.Uri);
            Assert.False(Storage.Items.ContainsKey(AuthKey));
            Assert.False(Api<UserService>().GetState().IsLoggedIn);
        }, Wait);
    }

    [Fact]
    public async Task J5_AccountSettingsSendsResetMailAndChangesName()
    {
        await SignInAs(Agent);
        var app = Open("/account/settings");
        // Input 1 holds the first name; waiting for "Alex" means the account details have loaded.
        // Inputs 1 and 2 are first and last name below.
        app.WaitForAssertion(() => Assert.Equal("Alex", app.FindAll("input")[1].GetAttribute("value")), Wait);

        Button(app, "Change Password").Click();
        // The reset mail shows only as a message, so the Store is checked for a token for Agent.
        app.WaitForAssertion(() => Assert.Contains("Password reset email sent", app.Markup), Wait);
        Assert.Contains(BackEnd.ResetTokens.Values, t => t.UserId == UserIdOf(Agent));

        app.FindAll("input")[1].Change("Alexa");
        app.FindAll("input")[2].Change("Agentina");
        Button(app, "Save").Click();
        app.WaitForAssertion(() =>
        {
            Assert.Contains("Name successfully changed", app.Markup);
            Assert.Contains("Alexa Agentina", app.Find(".header").TextContent);
        }, Wait);
    }

    [Fact]
    public async Task J5_EmptyFirstNameIsRefusedByTheForm()
    {
        await SignInAs(Agent);
        var app = Open("/account/settings");
        // Save sits in the header's navigation actions, which render after the page.
        app.WaitForAssertion(() => { Assert.Equal("Alex", app.FindAll("input")[1].GetAttribute("value")); Button(app, "Save"); }, Wait);

        app.FindAll("input")[1].Change("");
        Button(app, "Save").Click();

        app.WaitForAssertion(() => Assert.Contains("First Name is required.", app.Markup), Wait);
        // The form refuses before any request, so the stored first name is still Alex.
        Assert.Equal("Alex", BackEnd.UserByEmail(Agent).FirstName);
    }

    /// <summary>
    /// Expected result of each policy per user; null means no sign-in, an anonymous user, whom
    /// every policy refuses. Agent passes all but IsSeller, Booker only IsSellerBookingManager, and
    /// Seller IsSeller and IsSellerBookingManager.
    /// </summary>
    public static TheoryData<string, string, bool> Policies => new()
    {
        { Agent, "IsSeller", false }, { Agent, "IsSellerBookingManager", true }, { Agent, "IsBuyerManager", true }, { Agent, "IsBuyerInvoiceManager", true },
        { Booker, "IsSeller", false }, { Booker, "IsSellerBookingManager", true }, { Booker, "IsBuyerManager", false }, { Booker, "IsBuyerInvoiceManager", false },
        { Seller, "IsSeller", true }, { Seller, "IsSellerBookingManager", true }, { Seller, "IsBuyerManager", false }, { Seller, "IsBuyerInvoiceManager", false },
        { null, "IsSeller", false }, { null, "IsSellerBookingManager", false }, { null, "IsBuyerManager", false }, { null, "IsBuyerInvoiceManager", false },
    };

    [Theory]
    [MemberData(nameof(Policies))]
    public async Task RouteGuardAllowsExactlyTheUsersItNames(string email, string policy, bool allowed)
    {
        if (email != null) await SignInAs(email);
        var user = (await Api<AuthenticationStateProvider>().GetAuthenticationStateAsync()).User;

        // Evaluates the named policy against the principal the AuthenticationStateProvider
        // reports.
        var result = await OnUi(() => Api<IAuthorizationService>().AuthorizeAsync(user, policy));

        Assert.Equal(allowed, result.Succeeded);
    }

    [Fact]
    public async Task SignedInUserFailingPolicyIsSentWhereLoginRedirectSends()
    {
        // Agent fails IsSeller and is refused at /agents, which Seller can open in the
        // stored-token test. The refusal must give the same sign-in URL, with the path as
        // redirectUrl, that an anonymous visitor gets.
        await SignInAs(Agent);

        var app = Open("/agents");

        app.WaitForAssertion(() => Assert.EndsWith("/sign-in?redirectUrl=%2Fagents", Navigation.Uri), Wait);
    }

    [Theory]
    [InlineData(1, false)]
    [InlineData(-1, true)]
    [InlineData(0, true)]
    public void TokenHandlerExpiryCheck(int hoursLeft, bool expired)
    {
        // 1 hour left is valid and -1 is expired; 0 stands for a string that is not a JWT, which
        // must also count as expired.
        var token = hoursLeft == 0 ? "not.a.token" : Jwt(DateTime.UtcNow.AddHours(hoursLeft));

        Assert.Equal(expired, Api<Client.TokenHandler>().HasTokenExpired(token, out var validated));
        // The validated token comes out null exactly when the token counts as expired.
        Assert.Equal(expired, validated is null);
    }

    [Fact]
    public async Task ResponseHandlerErrorWithoutCallbacksOpensBannerWithFirstError()
    {
        var banners = new List<string>();
        Api<IEvberelBannerService>().BannerRequested += (_, request) => banners.Add($"{request.Request.BannerVariant}: {request.Request.Message}");

        // The server refuses the bogus token with "Invalid token."; with no callbacks,
        // HandleApiCall returns false and opens exactly one Error banner carrying that message.
        var result = await OnUi(() => Api<ResponseHandler>().HandleApiCall(Api<IAccountApi>().PasswordSet(new PasswordSetRequest { Token = "bogus", NewPassword = "x", ConfirmNewPassword = "x" })));

        Assert.False(result);
        Assert.Equal(new[] { "Error: Invalid token." }, banners);
    }

    [Fact]
    public async Task ResponseHandlerHandsFailuresToCallbacksInsteadOfBanner()
    {
        var banners = new List<string>();
        Api<IEvberelBannerService>().BannerRequested += (_, request) => banners.Add(request.Request.Message);
        var seen = new List<string>();
        // Records which callback ran and the response's errors joined by "|", so the order and
        // content of calls can be compared.
        Task Record(string name, Response<bool> response) { seen.Add($"{name}:{string.Join("|", response.Errors)}"); return Task.CompletedTask; }
        var handler = Api<ResponseHandler>();

        // A business failure (200 with errors), a 400 with an ErrorResponse body, and a 401 without a body.
        await OnUi(() => handler.HandleApiCall(Api<IAccountApi>().PasswordSet(new PasswordSetRequest { Token = "bogus" }), r => Record("error", r), r => Record("failure", r)));
        await OnUi(() => handler.HandleApiCall(Api<IAccountApi>().PasswordReset(null), r => Record("error", r)));
        await OnUi(() => handler.HandleApiCall(Api<IAccountApi>().AccountDetailUpdate(new AccountDetailUpdateRequest { FirstName = "A", LastName = "B" }), null, r => Record("failure", r)));

        // The business failure calls both callbacks, error first and failure second, each with
        // "Invalid token.", which accounts for seen[0] and seen[1].
        Assert.Equal("error:Invalid token.", seen[0]);
        Assert.Equal("failure:Invalid token.", seen[1]);
        // The 400 reaches only the error callback, with at least one error taken from its
        // ErrorResponse body.
        Assert.StartsWith("error:", seen[2]);
        Assert.NotEqual("error:", seen[2]);
        // The 401 carries no body, so the failure callback gets an empty error list.
        Assert.Equal("failure:", seen[3]);
        // Given callbacks, no failure opens a banner.
        Assert.Empty(banners);
    }
}
