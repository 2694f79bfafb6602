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

/// <summary>
/// Handles the emailed reset link; the token arrives in the "t" query parameter and is sent back
/// with the new password.
/// </summary>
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
	/// Bound to the form and posted whole; Token is filled from the query string, never typed by
	/// the user.
	/// </summary>
	private PasswordSetRequest _passwordSetRequest = new PasswordSetRequest();
	/// <summary>
	/// Set only when the server reports "Invalid token.", and then the link to request a new reset
	/// email is shown.
	/// </summary>
	private bool tokenInvalid;
	/// <summary>
	/// Holds a localizer key, not display text; an empty value hides the error block.
	/// </summary>
	private string error = string.Empty;
	/// <summary>
	/// Starts true so the submit button stays off until a token is found, and is set again while a
	/// request is in flight to block double submits.
	/// </summary>
	private bool disabled = true;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<TraderX.Core.SEOModule.Shared.Client.SEORenderer>(0);
		builder.AddAttribute(1, "Scope", "PasswordSet");
		builder.CloseComponent();

		builder.AddMarkupContent(2, "\r\n\r\n");

		builder.OpenComponent<PageTitle>(3);
		builder.AddAttribute(4, "ChildContent", (RenderFragment)((builder2) =>
		{
			builder2.AddContent(5, ((string)_localizer["Password Reset"]).AdjustTitle());
		}
		));
		builder.CloseComponent();

		builder.AddMarkupContent(6, "\r\n\r\n");

		builder.OpenComponent<SignInTemplate>(7);
		builder.AddAttribute(8, "ChildContent", (RenderFragment)((builder2) =>
		{
			builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.EditForm>(9);
			builder2.AddAttribute(10, "Model", (object)_passwordSetRequest);
			builder2.AddAttribute(11, "OnValidSubmit", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Forms.EditContext>(this, HandleValidSubmit));
			builder2.AddAttribute(12, "ChildContent", (RenderFragment<Microsoft.AspNetCore.Components.Forms.EditContext>)((context) => ((builder3) =>
			{
				builder3.OpenComponent<Microsoft.AspNetCore.Components.Forms.DataAnnotationsValidator>(13);
				builder3.CloseComponent();
				builder3.AddMarkupContent(14, "\r\n\t\t");
				builder3.OpenComponent<TextCard>(15);
				builder3.AddAttribute(16, "CardContent", (RenderFragment)((builder4) =>
				{
					builder4.OpenElement(17, "div");
					builder4.AddAttribute(18, "class", "d-flex mb-2");
					builder4.OpenComponent<Microsoft.AspNetCore.Components.Routing.NavLink>(19);
					builder4.AddAttribute(20, "class", "btn btn-link px-0");
					builder4.AddAttribute(21, "href", "/sign-in");
					builder4.AddAttribute(22, "ChildContent", (RenderFragment)((builder5) =>
					{
						builder5.AddContent(23, (string)_localizer["Return to Sign In"]);
					}
					));
					builder4.CloseComponent();
					builder4.CloseElement();
					builder4.AddMarkupContent(24, "\r\n\r\n                ");
					builder4.OpenComponent<Text>(25);
					builder4.AddAttribute(26, "Class", "mb-2");
					builder4.AddAttribute(27, "Typography", (object)Typography.H6);
					builder4.AddAttribute(28, "ChildContent", (RenderFragment)((builder5) =>
					{
						builder5.AddContent(29, (string)_localizer["Password Reset"]);
					}
					));
					builder4.CloseComponent();
					builder4.AddMarkupContent(30, "\r\n\t\t\t\t");
					builder4.OpenElement(31, "div");
					builder4.AddAttribute(32, "class", "mb-2");
					builder4.OpenComponent<TextInput>(33);
					builder4.AddAttribute(34, "id", "newPassword");
					builder4.AddAttribute(35, "type", "password");
					builder4.AddAttribute(36, "Placeholder", (string)_localizer["New Password"]);
					builder4.AddAttribute(37, "ValidateFor", (object)(Expression<Func<string>>)(() => _passwordSetRequest.NewPassword));
					builder4.AddAttribute(38, "Value", _passwordSetRequest.NewPassword);
					builder4.AddAttribute(39, "ValueChanged", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback<string>(this, __value => _passwordSetRequest.NewPassword = __value, _passwordSetRequest.NewPassword)));
					builder4.AddAttribute(40, "ValueExpression", (object)(Expression<Func<string>>)(() => _passwordSetRequest.NewPassword));
					builder4.CloseComponent();
					builder4.CloseElement();
					builder4.AddMarkupContent(41, "\r\n                ");
					builder4.OpenElement(42, "div");
					builder4.AddAttribute(43, "class", "mb-2");
					builder4.OpenComponent<TextInput>(44);
					builder4.AddAttribute(45, "id", "confirmNewPassword");
					builder4.AddAttribute(46, "type", "password");
					builder4.AddAttribute(47, "Placeholder", (string)_localizer["Confirm New Password"]);
					builder4.AddAttribute(48, "ValidateFor", (object)(Expression<Func<string>>)(() => _passwordSetRequest.ConfirmNewPassword));
					builder4.AddAttribute(49, "Value", _passwordSetRequest.ConfirmNewPassword);
					builder4.AddAttribute(50, "ValueChanged", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback<string>(this, __value => _passwordSetRequest.ConfirmNewPassword = __value, _passwordSetRequest.ConfirmNewPassword)));
					builder4.AddAttribute(51, "ValueExpression", (object)(Expression<Func<string>>)(() => _passwordSetRequest.ConfirmNewPassword));
					builder4.CloseComponent();
					builder4.CloseElement();
					// Server messages are concatenated into this key, so a combined message with
					// no localized entry falls back to the raw text.
					if (!string.IsNullOrEmpty(error))
					{
						builder4.OpenComponent<Text>(52);
						builder4.AddAttribute(53, "Class", "my-2 text-danger");
						builder4.AddAttribute(54, "Typography", (object)Typography.Body2);
						builder4.AddAttribute(55, "ChildContent", (RenderFragment)((builder5) =>
						{
							builder5.AddContent(56, (string)_localizer[error]);
						}
						));
						builder4.CloseComponent();
						builder4.AddMarkupContent(57, "\r\n                    <br>");
						if (tokenInvalid)
						{
							builder4.OpenComponent<Microsoft.AspNetCore.Components.Routing.NavLink>(58);
							builder4.AddAttribute(59, "class", "btn-link");
							builder4.AddAttribute(60, "href", "/forgot-password");
							builder4.AddAttribute(61, "ChildContent", (RenderFragment)((builder5) =>
							{
								builder5.AddContent(62, (string)_localizer["Reset Password"]);
							}
							));
							builder4.CloseComponent();
						}
					}
					// Hidden field carries the token inside the form model so it is submitted
					// alongside the two passwords.
					builder4.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputText>(63);
					builder4.AddAttribute(64, "id", "token");
					builder4.AddAttribute(65, "type", "hidden");
					builder4.AddAttribute(66, "Value", _passwordSetRequest.Token);
					builder4.AddAttribute(67, "ValueChanged", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback<string>(this, __value => _passwordSetRequest.Token = __value, _passwordSetRequest.Token)));
					builder4.AddAttribute(68, "ValueExpression", (object)(Expression<Func<string>>)(() => _passwordSetRequest.Token));
					builder4.CloseComponent();
					builder4.AddMarkupContent(69, "\r\n                ");
					builder4.OpenElement(70, "div");
					builder4.AddAttribute(71, "class", "my-4");
					builder4.OpenComponent<Button>(72);
					builder4.AddAttribute(73, "Type", (object)ButtonType.Submit);
					builder4.AddAttribute(74, "Disabled", disabled);
					builder4.AddAttribute(75, "CssClass", "d-flex w-100 justify-content-center");
					builder4.AddAttribute(76, "ChildContent", (RenderFragment)((builder5) =>
					{
						builder5.AddContent(77, (string)_localizer["Set Password"]);
					}
					));
					builder4.CloseComponent();
					builder4.CloseElement();
				}
				));
				builder3.CloseComponent();
			}
			)));
			builder2.CloseComponent();
		}
		));
		builder.CloseComponent();
	}
	protected override async Task OnInitializedAsync()
	{
		// The link may carry other query parameters; only "t" matters. A present but empty "t"
		// still enables the form and the server then decides its validity.
		if (QueryHelpers.ParseQuery(_navigationManager.ToAbsoluteUri(_navigationManager.Uri).Query).TryGetValue("t", out StringValues new_token))
		{
			disabled = false;
			_passwordSetRequest.Token = new_token!;
		}
		else
		{
			// Without a token the button stays disabled, so this message is the only way forward
			// shown on the page.
			error = "Could not authenticate. Try navigating to this page from a new link.";
		}
	}
	private async Task HandleValidSubmit()
	{
		// Clear the previous error before the call so stale messages do not mix with the new
		// response.
		disabled = true;
		error = string.Empty;
		// The callback runs only on failure and rebuilds the error text; success is signalled by
		// the return value.
		if (await _accountService.PasswordSet(_passwordSetRequest, response => {
			error = "An error occurred while setting the password:";
			foreach (var message in response.Errors)
			{
				var displayMessage = message;
				// This exact server string is swapped for guidance and flags the token as
				// unusable; any other wording passes through unchanged.
				if (displayMessage == "Invalid token.")
				{
					displayMessage = "Invalid password reset token, please request a new one by clicking the reset password button.";
					tokenInvalid = true;
				}
				// Each message is padded with spaces, e.g. two errors give "…password: A  B " with
				// a doubled space between them.
				error += $" {displayMessage} ";
			}
			// Re-enable so the user can correct the passwords and retry; on success the button
			// stays disabled because the page navigates away.
			disabled = false;
			return Task.CompletedTask;
		}))
		{
			// The banner is opened before navigating so the confirmation is shown once the user is
			// back at sign-in.
			_ = _bannerService.Open(_localizer["Password changed"], BannerVariant.Success);
			_navigationManager.NavigateTo("/sign-in");
		}
	}
}
