/*
 * Registers the modal and banner services as scoped when the client module is configured, and
 * supplies the module's display name and short description.
 */
using Evberel.ChannelPortal.Components.Shared;
using Microsoft.Extensions.DependencyInjection;
using TraderX.Core.Shared;
using TraderX.Core.Shared.ClientModuleConfiguration;

namespace Evberel.ChannelPortal.Components.Client;

public class EvberelComponentsClientConfigureModule : IClientConfigureModule
{
	public void Configure( ClientConfigurationBuilder builder )
	{
		// Scoped lifetime gives one instance per DI scope.
		builder.Services.AddScoped< IEvberelModalService, EvberelModalService >();

		builder.Services.AddScoped< IEvberelBannerService, EvberelBannerService >();
	}

	public string ModuleName => "Evberel Components Client";

	public string ShortDescription => "Standard Components Library for Evberel.";
}
