/*
 * Renders the /logout page inside the empty layout, with a localized browser title as its only
 * output. On first initialization it asks the injected UserService to begin logging out, passing
 * in the service's own StoreState.
 */
using Evberel.ChannelPortal.Client.Shared.Layouts;
using Evberel.ChannelPortal.Client.State.User;
using Evberel.ChannelPortal.Components.Client;
using Humanizer;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace Evberel.ChannelPortal.Client.Pages.Account;

[Layout(typeof(EmptyLayout))]
[Route("/logout")]
public class Logout : ComponentBase
{
	[Inject] private UserService _userService { get; set; } = null!;
	[Inject] private IStringLocalizer<Logout> _localizer { get; set; } = null!;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<PageTitle>(0);
		builder.AddAttribute(1, "ChildContent", (RenderFragment)((titleBuilder) =>
		{
			titleBuilder.AddContent(2, ((string)_localizer["Logout"]).AdjustTitle());
		}
		));
		builder.CloseComponent();
	}
	protected override async Task OnInitializedAsync()
	{
		// Runs before the base call, and the component renders nothing else, so anything the user
		// sees after logout comes from BeginLogout.
		_userService.BeginLogout(_userService.StoreState);

		await base.OnInitializedAsync();
	}
}
