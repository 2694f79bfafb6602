/*
 * Renders the password-reset page, which lets a user set a new password using a token carried in
 * the link's "t" query value. OnInitializedAsync reads that token into the shared request model
 * and either enables the submit button or sets an error. The EditForm validates the two password
 * fields with data annotations and, only when they pass, calls HandleValidSubmit.
 * HandleValidSubmit sends the request through AccountService. On failure a callback rewrites the
 * error, tokenInvalid and disabled fields, which the next render reads. On success it shows a
 * banner and moves to sign-in.
 */
using System.Linq.Expressions;
using Evberel.ChannelPortal.Client.Pages.Account.Components;
using Evberel.ChannelPortal.Client.Shared.Layouts;
using Evberel.ChannelPortal.Client.State.Account;
using Evberel.ChannelPortal.Components.Client;
using Evberel.ChannelPortal.Components.Shared;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Humanizer;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Primitives;
using TraderX.Core.SEOModule.Shared.Helpers;

namespace Evberel.ChannelPortal.Client.Pages.Account;

[SEOHint("PasswordSet")]
[Layout(typeof(EmptyLayout))]
[Route("/account/password-reset")]
public class PasswordSet : ComponentBase
{
	[Inject] private IEvberelBannerService _bannerService { get; set; } = null!;
	[Inject] private IStringLocalizer<PasswordSet> _localizer { get; set; } = null!;
	[Inject] private AccountService _accountService { get; set; } = null!;
	[Inject] private NavigationManager _navigationManager { get; set; } = null!;

	/// <summary>
	/// Single model shared by the form and the service call. Token comes from the query string, and
	/// the two password fields come from the inputs.
	/// </summary>
	private PasswordSetRequest _passwordSetRequest = new PasswordSetRequest();
	/// <summary>
	/// Set to true only inside the failure callback and never set back to false here, so once set
	/// it lasts for the life of the component. It shows the forgot-password link whenever an error
	/// is displayed.
	/// </summary>
	private bool tokenInvalid;
	/// <summary>
	/// Holds either nothing or a message that is also used as a localizer key. The error block
	/// renders only when this is non-empty.
	/// </summary>
	private string error = string.Empty;
	/// <summary>
	/// Starts true so the form cannot be submitted before a token has been read from the URL.
	/// </summary>
	private bool disabled = true;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<TraderX.Core.SEOModule.Shared.Client.SEORenderer>(0);
		builder.AddAttribute(1, "Scope", "PasswordSet");
		builder.CloseComponent();

		builder.AddMarkupContent(2, "\r\n\r\n");

		builder.OpenComponent<PageTitle>(3);
		builder.AddAttribute(4, "ChildContent", (RenderFragment)((titleBuilder) =>
		{
			titleBuilder.AddContent(5, ((string)_localizer["Password Reset"]).AdjustTitle());
		}
		));
		builder.CloseComponent();

		builder.AddMarkupContent(6, "\r\n\r\n");

		builder.OpenComponent<SignInTemplate>(7);
		builder.AddAttribute(8, "ChildContent", (RenderFragment)((templateBuilder) =>
		{
			templateBuilder.OpenComponent<Microsoft.AspNetCore.Components.Forms.EditForm>(9);
			templateBuilder.AddAttribute(10, "Model", _passwordSetRequest);
			// EditForm invokes this only after the DataAnnotationsValidator below reports the
			// model valid, so HandleValidSubmit never sees a request that fails its attributes.
			templateBuilder.AddAttribute(11, "OnValidSubmit", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Forms.EditContext>(this, HandleValidSubmit));
			templateBuilder.AddAttribute(12, "ChildContent", (RenderFragment<Microsoft.AspNetCore.Components.Forms.EditContext>)((context) => ((formBuilder) =>
			{
				// Applies the validation attributes declared on PasswordSetRequest, such as any
				// rule linking NewPassword and ConfirmNewPassword. No password check is coded in
				// this component.
				formBuilder.OpenComponent<Microsoft.AspNetCore.Components.Forms.DataAnnotationsValidator>(13);
				formBuilder.CloseComponent();
				formBuilder.AddMarkupContent(14, "\r\n\t\t");
				formBuilder.OpenComponent<TextCard>(15);
				formBuilder.AddAttribute(16, "CardContent", (RenderFragment)((cardBuilder) =>
				{
					cardBuilder.OpenElement(17, "div");
					cardBuilder.AddAttribute(18, "class", "d-flex mb-2");
					cardBuilder.OpenComponent<Microsoft.AspNetCore.Components.Routing.NavLink>(19);
					cardBuilder.AddAttribute(20, "class", "btn btn-link px-0");
					cardBuilder.AddAttribute(21, "href", "/sign-in");
					cardBuilder.AddAttribute(22, "ChildContent", (RenderFragment)((textBuilder) =>
					{
						textBuilder.AddContent(23, (string)_localizer["Return to Sign In"]);
					}
					));
					cardBuilder.CloseComponent();
					cardBuilder.CloseElement();
					cardBuilder.AddMarkupContent(24, "\r\n\r\n                ");
					cardBuilder.OpenComponent<Text>(25);
					cardBuilder.AddAttribute(26, "Class", "mb-2");
					cardBuilder.AddAttribute(27, "Typography", Typography.H6);
					cardBuilder.AddAttribute(28, "ChildContent", (RenderFragment)((textBuilder) =>
					{
						textBuilder.AddContent(29, (string)_localizer["Password Reset"]);
					}
					));
					cardBuilder.CloseComponent();
					cardBuilder.AddMarkupContent(30, "\r\n\t\t\t\t");
					cardBuilder.OpenElement(31, "div");
					cardBuilder.AddAttribute(32, "class", "mb-2");
					cardBuilder.OpenComponent<TextInput>(33);
					cardBuilder.AddAttribute(34, "id", "newPassword");
					cardBuilder.AddAttribute(35, "type", "password");
					cardBuilder.AddAttribute(36, "Placeholder", (string)_localizer["New Password"]);
					// ValidateFor and ValueExpression name the same property, so validation
					// messages for NewPassword attach to this input.
					cardBuilder.AddAttribute(37, "ValidateFor", (Expression<Func<string>>)(() => _passwordSetRequest.NewPassword));
					cardBuilder.AddAttribute(38, "Value", _passwordSetRequest.NewPassword);
					cardBuilder.AddAttribute(39, "ValueChanged", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback<string>(this, __value => _passwordSetRequest.NewPassword = __value, _passwordSetRequest.NewPassword)));
					cardBuilder.AddAttribute(40, "ValueExpression", (Expression<Func<string>>)(() => _passwordSetRequest.NewPassword));
					cardBuilder.CloseComponent();
					cardBuilder.CloseElement();
					cardBuilder.AddMarkupContent(41, "\r\n                ");
					cardBuilder.OpenElement(42, "div");
					cardBuilder.AddAttribute(43, "class", "mb-2");
					cardBuilder.OpenComponent<TextInput>(44);
					cardBuilder.AddAttribute(45, "id", "confirmNewPassword");
					cardBuilder.AddAttribute(46, "type", "password");
					cardBuilder.AddAttribute(47, "Placeholder", (string)_localizer["Confirm New Password"]);
					cardBuilder.AddAttribute(48, "ValidateFor", (Expression<Func<string>>)(() => _passwordSetRequest.ConfirmNewPassword));
					cardBuilder.AddAttribute(49, "Value", _passwordSetRequest.ConfirmNewPassword);
					cardBuilder.AddAttribute(50, "ValueChanged", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback<string>(this, __value => _passwordSetRequest.ConfirmNewPassword = __value, _passwordSetRequest.ConfirmNewPassword)));
					cardBuilder.AddAttribute(51, "ValueExpression", (Expression<Func<string>>)(() => _passwordSetRequest.ConfirmNewPassword));
					cardBuilder.CloseComponent();
					cardBuilder.CloseElement();
					// The whole error string, including any text joined by HandleValidSubmit, is
					// passed to the localizer as one key. A combined message with no matching
					// entry is shown as the raw text.
					if (!string.IsNullOrEmpty(error))
					{
						cardBuilder.OpenComponent<Text>(52);
						cardBuilder.AddAttribute(53, "Class", "my-2 text-danger");
						cardBuilder.AddAttribute(54, "Typography", Typography.Body2);
						cardBuilder.AddAttribute(55, "ChildContent", (RenderFragment)((textBuilder) =>
						{
							textBuilder.AddContent(56, (string)_localizer[error]);
						}
						));
						cardBuilder.CloseComponent();
						cardBuilder.AddMarkupContent(57, "\r\n                    <br>");
						// Offers a new reset request only when the server rejected the token
						// itself.
						if (tokenInvalid)
						{
							cardBuilder.OpenComponent<Microsoft.AspNetCore.Components.Routing.NavLink>(58);
							cardBuilder.AddAttribute(59, "class", "btn-link");
							cardBuilder.AddAttribute(60, "href", "/forgot-password");
							cardBuilder.AddAttribute(61, "ChildContent", (RenderFragment)((textBuilder) =>
							{
								textBuilder.AddContent(62, (string)_localizer["Reset Password"]);
							}
							));
							cardBuilder.CloseComponent();
						}
					}
					// Hidden two-way binding that keeps Token part of the form model alongside the
					// visible fields.
					cardBuilder.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputText>(63);
					cardBuilder.AddAttribute(64, "id", "token");
					cardBuilder.AddAttribute(65, "type", "hidden");
					cardBuilder.AddAttribute(66, "Value", _passwordSetRequest.Token);
					cardBuilder.AddAttribute(67, "ValueChanged", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback<string>(this, __value => _passwordSetRequest.Token = __value, _passwordSetRequest.Token)));
					cardBuilder.AddAttribute(68, "ValueExpression", (Expression<Func<string>>)(() => _passwordSetRequest.Token));
					cardBuilder.CloseComponent();
					cardBuilder.AddMarkupContent(69, "\r\n                ");
					cardBuilder.OpenElement(70, "div");
					cardBuilder.AddAttribute(71, "class", "my-4");
					cardBuilder.OpenComponent<Button>(72);
					cardBuilder.AddAttribute(73, "Type", ButtonType.Submit);
					// Re-read on every render, so changes to disabled in OnInitializedAsync or
					// HandleValidSubmit take effect on the next render.
					cardBuilder.AddAttribute(74, "Disabled", disabled);
					cardBuilder.AddAttribute(75, "CssClass", "d-flex w-100 justify-content-center");
					cardBuilder.AddAttribute(76, "ChildContent", (RenderFragment)((textBuilder) =>
					{
						textBuilder.AddContent(77, (string)_localizer["Set Password"]);
					}
					));
					cardBuilder.CloseComponent();
					cardBuilder.CloseElement();
				}
				));
				formBuilder.CloseComponent();
			}
			)));
			templateBuilder.CloseComponent();
		}
		));
		builder.CloseComponent();
	}
	protected override async Task OnInitializedAsync()
	{
		// For /account/password-reset?t=abc123, Query is "?t=abc123", ParseQuery yields {"t":
		// "abc123"}, and the token becomes "abc123". If "t" appears twice, StringValues holds both
		// values and its string conversion joins them with a comma.
		if (QueryHelpers.ParseQuery(_navigationManager.ToAbsoluteUri(_navigationManager.Uri).Query).TryGetValue("t", out StringValues token))
		{
			// A token was found, so the submit button is enabled.
			disabled = false;
			_passwordSetRequest.Token = token!;
		}
		else
		{
			// Without "t", the button stays disabled and this message is the only way forward
			// shown to the user.
			error = "Could not authenticate. Try navigating to this page from a new link.";
		}
	}
	private async Task HandleValidSubmit()
	{
		// Disabling first blocks a second submit while the call is in flight. Clearing the error
		// removes the previous attempt's message.
		disabled = true;
		error = string.Empty;
		// The lambda handles failures. It rebuilds the error from response.Errors, flags token
		// errors, and re-enables the button. Success depends only on the returned bool.
		if (await _accountService.PasswordSet(_passwordSetRequest, response => {
			error = "An error occurred while setting the password:";
			// Each message is added as " message ", so two messages leave a double space between
			// them. For Errors ["Invalid token."], the error becomes the prefix plus the longer
			// invalid-token text, and tokenInvalid is true.
			foreach (var message in response.Errors)
			{
				var displayMessage = message;
				// Exact, case-sensitive match. A token error worded any other way is shown as is
				// and does not reveal the reset link.
				if (displayMessage == "Invalid token.")
				{
					displayMessage = "Invalid password reset token, please request a new one by clicking the reset password button.";
					tokenInvalid = true;
				}
				error += $" {displayMessage} ";
			}
			disabled = false;
			return Task.CompletedTask;
		}))
		{
			// The banner task is discarded rather than awaited, so navigation to sign-in starts
			// immediately.
			_ = _bannerService.Open(_localizer["Password changed"], BannerVariant.Success);
			_navigationManager.NavigateTo("/sign-in");
		}
	}
}
