/*
 * Lets a signed-out user request a password reset link by email. The page wraps an EditForm bound
 * to a ForgotPasswordRequest in the sign-in template; the text input writes into its Email, and
 * DataAnnotations validation gates submission so HandleValidSubmit runs only for a valid model.
 * Two flags drive the UI: _disabled turns off the submit button while a request is in flight, and
 * _sent shows a confirmation whose wording holds whether or not the address exists.
 */
using System.Linq.Expressions;
using Evberel.ChannelPortal.Client.Pages.Account.Components;
using Evberel.ChannelPortal.Client.Shared.Layouts;
using Evberel.ChannelPortal.Client.State.Account;
using Evberel.ChannelPortal.Client.State.Pattern;
using Evberel.ChannelPortal.Components.Client;
using Evberel.ChannelPortal.ViewModel.Shared;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace Evberel.ChannelPortal.Client.Pages.Account;

[Layout(typeof(EmptyLayout))]
[Route("/forgot-password")]
public class ForgotPassword : ComponentBase
{
    [Inject] private AccountService _accountService { get; set; } = null!;
    [Inject] private IStringLocalizer<ForgotPassword> _localizer { get; set; } = null!;
    /// <summary>
    /// Single model instance for the form. The input writes its Email and HandleValidSubmit sends
    /// it as-is, and it is kept across submits so the address stays in the field.
    /// </summary>
    private ForgotPasswordRequest _forgotPasswordRequest = new();
    private bool _disabled;
    /// <summary>
    /// False until a request completes. Each new submit resets it to false so the earlier
    /// confirmation disappears.
    /// </summary>
    private bool _sent;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.AddContent(2, ChannelPortalExtensions.AdjustTitle(_localizer["Forgot Password"].Value));
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\r\n\r\n");

        builder.OpenComponent<SignInTemplate>(4);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(templateBuilder =>
        {
            templateBuilder.OpenComponent<EditForm>(6);
            templateBuilder.AddAttribute(7, "Model", _forgotPasswordRequest);
            // The EditForm raises OnValidSubmit only after validation of the model succeeds.
            // Invalid input shows messages and never reaches the handler.
            templateBuilder.AddAttribute(8, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmit));
            templateBuilder.AddAttribute(9, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
            {
                formBuilder.OpenComponent<DataAnnotationsValidator>(10);
                formBuilder.CloseComponent();
                formBuilder.AddMarkupContent(11, "\r\n\t\t");

                formBuilder.OpenComponent<TextCard>(12);
                formBuilder.AddAttribute(13, "CardContent", (RenderFragment)(cardBuilder =>
                {
                    cardBuilder.OpenElement(14, "div");
                    cardBuilder.AddAttribute(15, "class", "d-flex mb-2");
                    cardBuilder.OpenComponent<NavLink>(16);
                    cardBuilder.AddAttribute(17, "class", "btn btn-link px-0");
                    // Plain navigation link back to the sign-in route; following it leaves the
                    // form state untouched.
                    cardBuilder.AddAttribute(18, "href", "/sign-in");
                    cardBuilder.AddAttribute(19, "ChildContent", (RenderFragment)(linkBuilder =>
                    {
                        linkBuilder.AddContent(20, _localizer["Return to Sign In"].Value);
                    }));
                    cardBuilder.CloseComponent();
                    cardBuilder.CloseElement();
                    cardBuilder.AddMarkupContent(21, "\r\n\t\t\t\t");

                    cardBuilder.OpenComponent<Text>(22);
                    cardBuilder.AddAttribute(23, "Class", "mb-2");
                    cardBuilder.AddAttribute(24, "Typography", Typography.Subtitle1);
                    cardBuilder.AddAttribute(25, "ChildContent", (RenderFragment)(textBuilder =>
                    {
                        textBuilder.AddContent(26, _localizer["Enter your email address below and we'll send you a link to reset your password."].Value);
                    }));
                    cardBuilder.CloseComponent();
                    cardBuilder.AddMarkupContent(27, "\r\n\t\t\t\t");

                    cardBuilder.OpenElement(28, "div");
                    cardBuilder.AddAttribute(29, "class", "mb-2");
                    cardBuilder.OpenComponent<TextInput>(30);
                    cardBuilder.AddAttribute(31, "id", "email");
                    cardBuilder.AddAttribute(32, "type", "email");
                    cardBuilder.AddAttribute(33, "Placeholder", _localizer["Email Address"].Value);
                    // ValidateFor and ValueExpression both point at Email, so the input's
                    // validation messages come from that model field.
                    cardBuilder.AddAttribute(34, "ValidateFor", (Expression<Func<string>>)(() => _forgotPasswordRequest.Email));
                    cardBuilder.AddAttribute(35, "Value", _forgotPasswordRequest.Email);
                    cardBuilder.AddAttribute(36, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _forgotPasswordRequest.Email = value));
                    cardBuilder.AddAttribute(37, "ValueExpression", (Expression<Func<string>>)(() => _forgotPasswordRequest.Email));
                    cardBuilder.CloseComponent();
                    cardBuilder.CloseElement();
                    cardBuilder.AddMarkupContent(38, "\r\n\r\n\t\t\t\t");

                    cardBuilder.OpenElement(39, "div");
                    cardBuilder.AddAttribute(40, "class", "d-flex flex-column flex-grow-1 justify-content-end gap-2");
                    // The confirmation frames have their own sequence numbers, so toggling _sent
                    // inserts or removes them without disturbing the button that follows.
                    if (_sent)
                    {
                        cardBuilder.OpenComponent<Text>(41);
                        cardBuilder.AddAttribute(42, "Class", "my-2");
                        cardBuilder.AddAttribute(43, "Typography", Typography.Body2);
                        cardBuilder.AddAttribute(44, "ChildContent", (RenderFragment)(sentBuilder =>
                        {
                            // The message is the same whether or not an account exists, so the
                            // page does not reveal which addresses are registered.
                            sentBuilder.AddContent(45, _localizer["If the email you have provided exists in our system, we have sent password reset instructions for your account."].Value);
                        }));
                        cardBuilder.CloseComponent();
                    }
                    cardBuilder.OpenComponent<Button>(46);
                    // A submit-type button triggers the EditForm's validation and, if the model is
                    // valid, OnValidSubmit. Disabling it blocks repeat submits while a request
                    // runs.
                    cardBuilder.AddAttribute(47, "Type", ButtonType.Submit);
                    cardBuilder.AddAttribute(48, "Disabled", _disabled);
                    cardBuilder.AddAttribute(49, "CssClass", "d-flex w-100 justify-content-center");
                    cardBuilder.AddAttribute(50, "ChildContent", (RenderFragment)(buttonBuilder =>
                    {
                        buttonBuilder.AddContent(51, _localizer["Send Link"].Value);
                    }));
                    cardBuilder.CloseComponent();
                    cardBuilder.CloseElement();
                }));
                formBuilder.CloseComponent();
            }));
            templateBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The handler renders explicitly around the await. The first render disables the button and
    /// hides the previous confirmation while the request runs; the second shows the result. A
    /// request that throws reaches the app's error boundary, which builds the page afresh.
    /// </summary>
    private async Task HandleValidSubmit()
    {
        _disabled = true;
        _sent = false;
        StateHasChanged();
        
        // Sends the whole request model, whose Email is the value that has just passed validation.
        await _accountService.PasswordReset(_forgotPasswordRequest);

        // Set only after the await returns, so the confirmation appears once PasswordReset
        // completes without throwing.
        _sent = true;
        _disabled = false;
        StateHasChanged();
    }
}
