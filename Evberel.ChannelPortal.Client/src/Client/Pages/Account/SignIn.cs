/*
 * Renders the sign-in page with an email and password form, sends the credentials to the user
 * service and navigates away when login succeeds. BuildRenderTree binds the form to
 * _signInRequest. EditForm runs data-annotation validation and calls HandleValidSubmit only when
 * the model is valid. HandleValidSubmit sets _disabled and _error around the login call and
 * re-renders on each change. On success, the RedirectUrl query value is followed only when
 * TryResolveLocalUrl finds that it resolves under the app's base URI; otherwise navigation goes to
 * the root.
 */
using System;
using System.Linq.Expressions;
using Evberel.ChannelPortal.Client.Pages.Account.Components;
using Evberel.ChannelPortal.Client.Shared.Layouts;
using Evberel.ChannelPortal.Client.State.User;
using Evberel.ChannelPortal.Components.Client;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using TraderX.Core.LocalAuthenticationModule.Shared;

namespace Evberel.ChannelPortal.Client.Pages.Account
{
    [Layout(typeof(EmptyLayout))]
    [Route("/sign-in")]
    public class SignIn : ComponentBase
    {
        /// <summary>
        /// Filled from the matching query-string value; it is null or empty when the query omits
        /// it, and HandleValidSubmit then falls back to the root.
        /// </summary>
        [Parameter, SupplyParameterFromQuery]
        public string RedirectUrl { get; set; }

        [Inject] private UserService _userService { get; set; }
        [Inject] private NavigationManager _navigationManager { get; set; }
        [Inject] private IStringLocalizer<SignIn> _localizer { get; set; }

        /// <summary>
        /// One instance serves as the form Model. The ValueChanged callbacks write into it in
        /// place, so HandleValidSubmit reads the same values that validation checked.
        /// </summary>
        private SignInRequest _signInRequest = new();
        /// <summary>
        /// Passed to the submit button's Disabled parameter; it is true only while a login call is
        /// awaited.
        /// </summary>
        private bool _disabled = false;

        /// <summary>
        /// Controls whether the failure message renders. Each submit clears it, and it is set again
        /// only after a failed login.
        /// </summary>
        private bool _error = false;

        /// <summary>
        /// The sequence numbers are fixed literals that the renderer uses to match elements between
        /// renders. Each must stay constant for its position in the code, and gaps in the numbering
        /// do no harm.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder =>
                titleBuilder.AddContent(2, ((string)_localizer["Sign In"]).AdjustTitle())));
            builder.CloseComponent();

            builder.OpenComponent<SignInTemplate>(4);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(templateBuilder =>
            {
                templateBuilder.OpenComponent<EditForm>(6);
                templateBuilder.AddAttribute(7, "Model", _signInRequest);
                // The handler is async void, so the callback sees it finish at its first await.
                // The explicit StateHasChanged calls inside the handler make the later UI updates
                // render.
                templateBuilder.AddAttribute(8, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmit));
                templateBuilder.AddAttribute(9, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
                {
                    formBuilder.OpenComponent<DataAnnotationsValidator>(10);
                    formBuilder.CloseComponent();

                    formBuilder.OpenComponent<TextCard>(12);
                    formBuilder.AddAttribute(13, "CardContent", (RenderFragment)(cardBuilder =>
                    {
                        cardBuilder.AddMarkupContent(14, "<div class=\"mb-4 d-flex justify-content-center\"><img src=\"/icons/company-logos/EvmeLia.svg\"></div>");

                        cardBuilder.OpenElement(15, "div");
                        cardBuilder.AddAttribute(16, "class", "mb-2");
                        cardBuilder.OpenComponent<TextInput>(17);
                        cardBuilder.AddAttribute(18, "id", "email");
                        cardBuilder.AddAttribute(19, "type", "email");
                        cardBuilder.AddAttribute(20, "DisplayName", (string)_localizer["Email Address"]);
                        // ValidateFor and ValueExpression both point at Email, which ties
                        // validation messages and the bound value to the same model field.
                        cardBuilder.AddAttribute(21, "ValidateFor", (Expression<Func<string>>)(() => _signInRequest.Email));
                        cardBuilder.AddAttribute(22, "Value", _signInRequest.Email);
                        cardBuilder.AddAttribute(23, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _signInRequest.Email = value));
                        cardBuilder.AddAttribute(24, "ValueExpression", (Expression<Func<string>>)(() => _signInRequest.Email));
                        cardBuilder.CloseComponent();
                        cardBuilder.CloseElement();

                        cardBuilder.OpenElement(26, "div");
                        cardBuilder.AddAttribute(27, "class", "mb-2");
                        cardBuilder.OpenComponent<TextInput>(28);
                        cardBuilder.AddAttribute(29, "id", "password");
                        cardBuilder.AddAttribute(30, "type", "password");
                        cardBuilder.AddAttribute(31, "DisplayName", (string)_localizer["Password"]);
                        // Same binding as the email input, applied to Password.
                        cardBuilder.AddAttribute(32, "ValidateFor", (Expression<Func<string>>)(() => _signInRequest.Password));
                        cardBuilder.AddAttribute(33, "Value", _signInRequest.Password);
                        cardBuilder.AddAttribute(34, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _signInRequest.Password = value));
                        cardBuilder.AddAttribute(35, "ValueExpression", (Expression<Func<string>>)(() => _signInRequest.Password));
                        cardBuilder.CloseComponent();
                        cardBuilder.CloseElement();

                        // Rendered only after a failed login. It stays visible until the next
                        // submit resets _error.
                        if (_error)
                        {
                            cardBuilder.OpenElement(36, "span");
                            cardBuilder.AddAttribute(37, "class", "text-danger");
                            cardBuilder.OpenComponent<Text>(38);
                            cardBuilder.AddAttribute(39, "Class", "my-2");
                            cardBuilder.AddAttribute(40, "Typography", Typography.Body);
                            cardBuilder.AddAttribute(41, "ChildContent", (RenderFragment)(textBuilder =>
                                textBuilder.AddContent(42, (string)_localizer["Login failed. Incorrect username or password."])));
                            cardBuilder.CloseComponent();
                            cardBuilder.CloseElement();
                        }

                        cardBuilder.OpenElement(43, "div");
                        cardBuilder.AddAttribute(44, "class", "d-flex flex-column flex-grow-1 justify-content-end gap-2");

                        cardBuilder.OpenElement(45, "div");
                        cardBuilder.AddAttribute(46, "class", "d-flex justify-content-end my-2");
                        cardBuilder.OpenComponent<NavLink>(47);
                        cardBuilder.AddAttribute(48, "class", "btn-link");
                        cardBuilder.AddAttribute(49, "href", "/forgot-password");
                        cardBuilder.AddAttribute(50, "ChildContent", (RenderFragment)(linkBuilder =>
                            linkBuilder.AddContent(51, (string)_localizer["Forgot Password?"])));
                        cardBuilder.CloseComponent();
                        cardBuilder.CloseElement();

                        // A Submit button makes EditForm validate the model, and HandleValidSubmit
                        // runs only when validation passes.
                        cardBuilder.OpenComponent<Button>(53);
                        cardBuilder.AddAttribute(54, "Type", ButtonType.Submit);
                        cardBuilder.AddAttribute(55, "Disabled", _disabled);
                        cardBuilder.AddAttribute(56, "CssClass", "d-flex w-100 justify-content-center");
                        cardBuilder.AddAttribute(57, "ChildContent", (RenderFragment)(buttonBuilder =>
                            buttonBuilder.AddContent(58, (string)_localizer["SIGN IN"])));
                        cardBuilder.CloseComponent();

                        cardBuilder.CloseElement();
                    }));
                    formBuilder.CloseComponent();
                }));
                templateBuilder.CloseComponent();

                templateBuilder.OpenElement(60, "div");
                templateBuilder.AddAttribute(61, "class", "text-center mw-100 m-3");
                templateBuilder.OpenComponent<Text>(62);
                templateBuilder.AddAttribute(63, "Typography", Typography.Body);
                templateBuilder.AddAttribute(64, "ChildContent", (RenderFragment)(textBuilder =>
                {
                    // The sentence, a space and the link text are localized separately, so each
                    // language must phrase the sentence to lead into the link.
                    textBuilder.AddContent(65, (string)_localizer["By signing in you signify acceptance of the Terms and Conditions of use available"]);
                    textBuilder.AddContent(66, " ");
                    textBuilder.OpenElement(67, "a");
                    textBuilder.AddAttribute(68, "href", "/corporate/terms");
                    textBuilder.AddAttribute(69, "target", "_blank");
                    textBuilder.AddContent(70, (string)_localizer["here."]);
                    textBuilder.CloseElement();
                }));
                templateBuilder.CloseComponent();
                templateBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }

        private async void HandleValidSubmit()
        {
            // Rendering before the await shows the disabled button and hides any earlier error
            // while the login call is pending.
            _disabled = true;
            _error = false;
            StateHasChanged();

            // Login yields a boolean, and only true leads to navigation.
            var success = await _userService.Login(_signInRequest.Email, _signInRequest.Password);

            if (success)
            {
                // Blank values skip resolution entirely. Any value that fails TryResolveLocalUrl
                // leads to the root, the same as a missing one.
                if (!string.IsNullOrWhiteSpace(RedirectUrl) && TryResolveLocalUrl(RedirectUrl, out var redirectTarget))
                {
                    // redirect with replace false as a fudge, ensuring errors are shown if the redirect is "invalid"
                    _navigationManager.NavigateTo(redirectTarget, false);
                }
                else
                {
                    // redirect with replace false as a fudge, ensuring errors are shown if the redirect is "invalid"
                    _navigationManager.NavigateTo("/", false);
                }
            }
            else
            {
                // The user stays on the page with the same field values, and the failure message
                // shows.
                _error = true;
            }
            // Runs on both outcomes. On success it still re-enables the button, which covers the
            // case where navigation leaves this page rendered.
            _disabled = false;
            StateHasChanged();
        }

        /// <summary>
        /// Combines url with the base URI and accepts it only when the result is an absolute URI
        /// beginning with that base. A relative path such as orders resolves beneath the base and
        /// passes. An absolute URL or a protocol-relative //otherhost path resolves to another host
        /// and fails the prefix check.
        /// </summary>
        private bool TryResolveLocalUrl(string url, out string target)
        {
            // The out value stays null on every false return, so callers must check the result
            // before using it.
            target = null;
            var baseUri = _navigationManager.BaseUri;
            // The two-argument overload combines a relative url with the base and also accepts an
            // absolute url unchanged. It returns false when the two cannot be combined.
            if (!Uri.TryCreate(new Uri(baseUri), url, out var resolved))
            {
                return false;
            }
            // The comparison is ordinal and ignores case, so a differently cased scheme or host in
            // the resolved URI still matches the base.
            if (!resolved.AbsoluteUri.StartsWith(baseUri, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            // The absolute form is returned so NavigateTo receives a full URI inside the app, not
            // the raw query value.
            target = resolved.AbsoluteUri;
            return true;
        }
    }
}
