// Stand-in for the maker's framework (TraderX.Core), which can't be had: the client registrations the
// app calls from Program.cs. TryAdd everywhere, so the app's own registrations win.
using System.Text.Json;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using TraderX.Core.AuthenticationModule.Client.Local.Models;
using TraderX.Core.AuthenticationModule.Shared;
using TraderX.Core.Shared.Client.RenderMode;
using TraderX.Core.Shared.ClientModuleConfiguration;

namespace TraderX.Core.Essentials.Client.Startup;

public class ModuleList
{
    internal List<IClientConfigureModule> Modules { get; } = new();

    public ModuleList Add<TModule>() where TModule : IClientConfigureModule, new()
    {
        Modules.Add(new TModule());
        return this;
    }
}

public static class TraderClientServiceCollectionExtensions
{
    public static IServiceCollection AddTraderCoreClient(this IServiceCollection services, WebAssemblyHostBuilder builder)
    {
        services.AddBlazoredLocalStorage();
        services.TryAddSingleton(new JsonSerializerOptions(JsonSerializerDefaults.Web));
        services.TryAddSingleton<IRenderMode, WebAssemblyRenderMode>();
        return services;
    }

    public static IServiceCollection AddTraderPublicEssentials(this IServiceCollection services, WebAssemblyHostBuilder builder, ModuleList modules)
    {
        // One provider instance per scope serves both contracts.
        services.TryAddScoped<LocalTraderAuthenticationStateProvider>();
        services.TryAddScoped<AuthenticationStateProvider>(sp => sp.GetRequiredService<LocalTraderAuthenticationStateProvider>());
        services.TryAddScoped<ITraderAuthenticationProvider>(sp => sp.GetRequiredService<LocalTraderAuthenticationStateProvider>());

        var configurationBuilder = new ClientConfigurationBuilder(services);
        foreach (var module in modules.Modules)
        {
            services.TryAddEnumerable(ServiceDescriptor.Singleton(typeof(IClientConfigureModule), module));
            module.Configure(configurationBuilder);
        }

        return services;
    }
}
