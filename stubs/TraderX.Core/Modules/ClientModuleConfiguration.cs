// Stand-in for the maker's framework (TraderX.Core), which can't be had: a client module and the
// builder it registers its services on.
using Microsoft.Extensions.DependencyInjection;

namespace TraderX.Core.Shared.ClientModuleConfiguration;

public interface IClientConfigureModule
{
    void Configure(ClientConfigurationBuilder builder);
    string ModuleName { get; }
    string ShortDescription { get; }
}

public class ClientConfigurationBuilder
{
    public ClientConfigurationBuilder(IServiceCollection services)
    {
        Services = services;
    }

    public IServiceCollection Services { get; }
}
