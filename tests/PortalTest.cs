/*
 * Runs the portal's client app in a bUnit context against the server app that
 * WebApplicationFactory hosts in memory, so each test drives real pages through the real HTTP
 * pipeline. The constructor first fixes the culture and the JS interop mode, puts the in-memory
 * local storage in place and removes bUnit's authentication placeholders. It then repeats the
 * client's registrations, with the test server's handler as the primary handler of the "API"
 * client. The helpers open a page by navigating first and then rendering App, sign in through
 * UserService on the renderer's dispatcher, and do each element lookup in the same renderer call
 * as its event. xUnit builds a new instance for each test, so each test gets its own factory, and
 * it is disposed after the bUnit context.
 */
using System.Text.Json;
using Bunit;
using Evberel.ChannelPortal.Client;
using Evberel.ChannelPortal.Client.RouteGuards.Guard;
using Evberel.ChannelPortal.Client.RouteGuards.Handler;
using Evberel.ChannelPortal.Client.Services;
using Evberel.ChannelPortal.Client.Shared.TUICs;
using Evberel.ChannelPortal.Client.State;
using Evberel.ChannelPortal.Client.State.Account;
using Evberel.ChannelPortal.Client.State.Basket;
using Evberel.ChannelPortal.Client.State.Booking;
using Evberel.ChannelPortal.Client.State.BookingAudit;
using Evberel.ChannelPortal.Client.State.Invoice;
using Evberel.ChannelPortal.Client.State.Pattern;
using Evberel.ChannelPortal.Client.State.Product;
using Evberel.ChannelPortal.Client.State.Reservation;
using Evberel.ChannelPortal.Client.State.TradingEntity;
using Evberel.ChannelPortal.Client.State.User;
using Evberel.ChannelPortal.Components.Client;
using Evberel.ChannelPortal.Components.Shared;
using Evberel.ChannelPortal.ViewModel.Shared.Api;
using Evberel.ChannelPortal.ViewModel.Shared.Api.Clients;
using Evberel.ChannelPortal.ViewModel.Shared.Extensions;
using Evberel.ChannelPortal.ViewModel.Shared.State;
using Evberel.ChannelPortal.ViewModel.Shared.StateManagement.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Infrastructure;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using TraderX.Core.AuthenticationModule.Client;
using TraderX.Core.AuthenticationModule.Client.Local;
using TraderX.Core.ContentManagement.Client;
using TraderX.Core.ContentManagement.Shared.Services.Render;
using TraderX.Core.Essentials.Client.Services;
using TraderX.Core.Essentials.Client.Startup;
using TraderX.Core.Shared.Serialization;
using TraderX.Core.Essentials.Shared.Services;
using TraderX.Core.FilesModule.Shared;
using TraderX.Core.ImagesModule.Shared;
using TraderX.Core.LocalAuthenticationModule.Shared;
using TraderX.Core.SEOModule.Shared.Services;
using TraderX.Core.SEOModule.Shared.Services.Clients;
using TraderX.Core.Shared;
using TraderX.Core.Shared.Client.StateManagement;
using TraderX.Core.UserAuthenticationModule.Shared;

// The client's GlobalServiceLayer keeps its subscriptions in a static table, so apps of tests running at once would
// hear each other's sign-in and logout events: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Evberel.ChannelPortal.Tests;

/// <summary>
/// A test of a job: the client's services registered as Program.cs registers them, the browser's local storage kept in
/// memory, and the "API" HttpClient sent through TokenHandler to the back-end stand-in run in-process.
/// </summary>
public abstract class PortalTest : BunitContext
{
    /// <summary>
    /// SignInAs always sends this password, so every address passed to it must be seeded with it.
    /// </summary>
    public const string Password = "Passw0rd!";
    /// <summary>
    /// Seeded sign-in addresses: in ProfileTests, Agent may edit its own te-acme profile but not
    /// open te-globe, while Seller manages the agents list and may edit any profile.
    /// </summary>
    public const string Agent = "agent@acme.test";
    public const string Seller = "sales@evmelia.test";

    /// <summary>
    /// The in-memory host starts the first time Server.Server is read, which happens in the
    /// constructor when the handler factory is taken.
    /// </summary>
    protected readonly WebApplicationFactory<Program> Server = new();
    /// <summary>
    /// Also registered as the IJSRuntime, so tests can read or seed what the app keeps in
    /// localStorage through its Items.
    /// </summary>
    protected readonly BrowserStorage Storage;

    protected PortalTest()
    {
        // The default thread cultures also apply to the dispatcher's threads, so dates and numbers
        // render the same way on any machine, and text assertions don't depend on the host's
        // locale.
        System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("en-GB");
        System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = new System.Globalization.CultureInfo("en-GB");
        // In loose mode, JS calls that have no setup return default values instead of throwing, so
        // component interop other than localStorage needs no stubbing.
        JSInterop.Mode = JSRuntimeMode.Loose;
        Storage = new BrowserStorage((IJSInProcessRuntime)JSInterop.JSRuntime);
        // When a single service is resolved, the last registration of it wins, so every component
        // and service asking for IJSRuntime gets this wrapper and not bUnit's runtime.
        Services.AddSingleton<IJSRuntime>(Storage);
        // Gives the app a configuration that holds only this key, so code reading it gets "test"
        // and not null.
        Services.AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["Evberel:Version:Version"] = "test"
        }).Build());
        // bUnit's placeholders for authentication and authorization would win over the app's TryAdd registrations.
        foreach (var placeholder in Services.Where(d => d.ImplementationType?.Name.StartsWith("Placeholder") == true).ToList())
        {
            // The ToList above takes a snapshot first, because removing from the collection while
            // enumerating it would throw.
            Services.Remove(placeholder);
        }
        // The WebAssembly host's own services that App injects.
        Services.AddSingleton<ComponentStatePersistenceManager>();
        // App injects PersistentComponentState; this factory hands out the State of the single
        // manager registered above, so both refer to one object.
        Services.AddSingleton(sp => sp.GetRequiredService<ComponentStatePersistenceManager>().State);
        // CreateHandler is passed as a method group, so a new handler into this same in-memory
        // server is built each time the HttpClient factory needs a primary handler. No sockets are
        // used.
        AddChannelPortal(Services, Server.Server.CreateHandler);
    }

    /// <summary>The registrations of Program.Main, with the test server's handler under the "API" client.</summary>
    private static void AddChannelPortal(IServiceCollection services, Func<HttpMessageHandler> serverHandler)
    {
        // The configure modules that AddTraderPublicEssentials receives, which it sets up together
        // with the essentials.
        var moduleList = new ModuleList();
        moduleList
            .Add<AuthenticationClientConfigureModule>()
            .Add<ContentManagementConfigureModule>()
            .Add<EvberelComponentsClientConfigureModule>()
            .Add<LocalAuthenticationClientConfigureModule>();
        services.AddLocalization(options => options.ResourcesPath = "Resources");
        services.AddTraderCoreClient(null);
        services.AddScoped<ICultureProvider, DefaultCultureProvider>();
        services.AddScoped<IBootstrapper, Bootstrapper>();
        services.AddTraderPublicEssentials(null, moduleList);
        services.AddScoped<IAuthState, AuthState>();
        services.AddScoped<ICookieStorage, CookieStorage>();
        services.AddScoped<IAccountApi, AccountApiClient>();
        services.AddScoped<IBootstrapState, BootstrapState>();
        services.AddScoped<IBootstrapApi, BootstrapApiClient>();
        services.AddScoped<IAgentBookingDetailsApi, AgentBookingDetailsApiClient>();
        services.AddScoped<ISalesBookingDetailsApi, SalesBookingDetailsApiClient>();
        services.AddScoped<IBookingAuditHistoryApi, BookingAuditHistoryApiClient>();
        services.AddScoped<IAuthenticationApi, AuthenticationApiClient>();
        services.AddScoped<ILocalAuthenticationApi, LocalAuthenticationApiClient>();
        services.AddScoped<ITradingEntityApi, TradingEntityApiClient>();
        services.AddScoped<IUserApi, UserApiClient>();
        services.AddScoped<DeploymentVersionProvider>();
        services.AddScoped<BootstrapService>();
        services.AddScoped<IHttpClientCaller, ChannelPortalHttpClientCaller>();
        services.AddScoped<IFilesApi, FilesApiClient>();
        services.AddScoped<IEProductApi, EProductApiClient>();
        services.AddScoped<IImagesManagementApi, ImagesManagementApiClient>();
        services.AddScoped<IReservationsApi, ReservationsApiClient>();
        services.AddScoped<IInvoiceBatchingApi, InvoiceBatchingApiClient>();
        // Seven implementations share ILayoutComponent, so resolving IEnumerable<ILayoutComponent>
        // yields all of them in registration order, while resolving just one gives the last.
        services.AddScoped<ILayoutComponent, TUICFooter>();
        services.AddScoped<ILayoutComponent, FAQ>();
        services.AddScoped<ILayoutComponent, FullWidthImageBanner>();
        services.AddScoped<ILayoutComponent, HtmlComponent>();
        services.AddScoped<ILayoutComponent, MarkdownComponent>();
        services.AddScoped<ILayoutComponent, ImageComponent>();
        services.AddScoped<ILayoutComponent, ImageBanner>();
        services.AddScoped<IEvberelBannerDisplayTimeService, EvberelBannerDisplayTimeService>();
        services.AddScoped<ISEOApi, SEOApiClient>();
        services.AddScoped<ResponseHandler>();
        services.AddScoped<AccountService>();
        services.AddScoped<BasketService>();
        services.AddScoped<BookingService>();
        services.AddScoped<BookingAuditService>();
        services.AddScoped<GlobalServiceLayer>();
        services.AddScoped<InvoiceService>();
        services.AddScoped<ProductService>();
        services.AddScoped<ReservationService>();
        // AddHttpMessageHandler resolves TokenHandler from the container, so it must stay
        // registered. The client factory builds its handlers in a scope of its own, so this
        // instance is not the one components would resolve.
        services.AddScoped<TokenHandler>();
        services.AddScoped<TradingEntityService>();
        services.AddScoped<UserService>();
        services.AddScoped<BreadcrumbsHandler>();
        // Relative request paths resolve against this base address, and TestServer's handler
        // serves them in-process whatever the host is.
        services.AddHttpClient("API", client => client.BaseAddress = new Uri("http://localhost/"))
            .AddHttpMessageHandler<TokenHandler>()
            .ConfigurePrimaryHttpMessageHandler(serverHandler);
        // Services that inject a plain HttpClient get the named "API" client, with the token
        // handler and the server handler on it.
        services.AddScoped(sp => sp.GetRequiredService<IHttpClientFactory>().CreateClient("API"));
        // The authorization service runs every registered handler against each requirement, and a
        // policy passes only if some handler marks its requirement met.
        services.AddScoped<IAuthorizationHandler, SellerRouteGuardHandler>();
        services.AddScoped<IAuthorizationHandler, SellerManageBookingRouteGuardHandler>();
        services.AddScoped<IAuthorizationHandler, BuyerManagerRouteGuardHandler>();
        services.AddScoped<IAuthorizationHandler, BuyerInvoiceManagerRouteGuardHandler>();
        // Each policy holds exactly one requirement, so its outcome depends only on the handler
        // for that requirement type.
        services.AddAuthorizationCore(option =>
        {
            option.AddPolicy("IsSeller", policy => policy.Requirements.Add(new SellerRouteGuard()));
            option.AddPolicy("IsSellerBookingManager", policy => policy.Requirements.Add(new SellerManageBookingRouteGuard()));
            option.AddPolicy("IsBuyerManager", policy => policy.Requirements.Add(new BuyerManagerRouteGuard()));
            option.AddPolicy("IsBuyerInvoiceManager", policy => policy.Requirements.Add(new BuyerInvoiceManagerRouteGuard()));
        });
    }

    /// <summary>
    /// The longest time WaitForAssertion keeps re-checking after renders before it fails. Round
    /// trips through the in-memory server finish well within it.
    /// </summary>
    protected static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    /// <summary>Finds and acts in one go on the renderer (the page re-renders as its calls come back), without waiting for the handler.</summary>
    protected static void Do(IRenderedComponent<App> page, Func<AngleSharp.Dom.IElement> find, Func<AngleSharp.Dom.IElement, Task> act) =>
        page.InvokeAsync(() => { _ = act(find()); }).Wait();

    /// <summary>
    /// Dispatches the event through ClickAsync with default mouse arguments. ProfileTests declares
    /// a Click of the same signature that hides this one.
    /// </summary>
    protected static void Click(IRenderedComponent<App> page, Func<AngleSharp.Dom.IElement> find) =>
        Do(page, find, e => e.ClickAsync(new Microsoft.AspNetCore.Components.Web.MouseEventArgs()));

    /// <summary>
    /// bUnit's fake NavigationManager records the URI, so Open can set the start address before App
    /// renders, and tests can read where the app navigated.
    /// </summary>
    protected NavigationManager Navigation => Services.GetRequiredService<NavigationManager>();

    /// <summary>Starts the app at an address, as the browser does: App bootstraps and the router renders the page.</summary>
    protected IRenderedComponent<App> Open(string relativeUri)
    {
        // Navigating before rendering sets the address the router reads on its first render.
        // Navigating afterwards would be a second route change.
        Navigation.NavigateTo(relativeUri);
        // Rendering App runs its bootstrap and its router, and the returned component is what
        // tests query and wait on.
        return Render<App>();
    }

    /// <summary>Signs in through the app's own sign-in service, as the sign-in page does.</summary>
    protected async Task SignInAs(string email)
    {
        // Resolved from the same container the rendered components use, so the signed-in state
        // Login sets is the one the app reads.
        var userService = Services.GetRequiredService<UserService>();
        // Login raises state changes that components handle with re-renders, and those must run on
        // the renderer's dispatcher or StateHasChanged throws.
        await Renderer.Dispatcher.InvokeAsync(() => userService.Login(email, Password));
    }

    /// <summary>
    /// Lets tests check what the back end stored without going through the UI. These calls also
    /// pass through TokenHandler, so they act as the user currently signed in.
    /// </summary>
    protected T Api<T>() => Services.GetRequiredService<T>();

    protected override async ValueTask DisposeAsyncCore()
    {
        // Disposing the renderer and services first stops components calling the API before the
        // server they call is torn down.
        await base.DisposeAsyncCore();
        await Server.DisposeAsync();
    }
}

/// <summary>
/// The browser's localStorage, kept in memory; every other JavaScript call goes to bUnit's loose JS runtime.
/// </summary>
public sealed class BrowserStorage : IJSInProcessRuntime
{
    /// <summary>
    /// Receives every call that isn't a localStorage operation answered here.
    /// </summary>
    private readonly IJSInProcessRuntime _inner;
    /// <summary>
    /// Keys and values are strings, as in the browser's storage, and tests may read or seed them
    /// directly.
    /// </summary>
    public Dictionary<string, string> Items { get; } = new();

    public BrowserStorage(IJSInProcessRuntime inner) => _inner = inner;

    public TValue Invoke<TValue>(string identifier, params object[] args)
    {
        switch (identifier)
        {
            case "localStorage.getItem":
                // A missing key gives default(TValue), null for string, as the browser returns
                // null. The cast through object works only when TValue is string or object.
                return Items.TryGetValue((string)args[0], out var value) ? (TValue)(object)value : default;
            case "localStorage.setItem":
                // Stores the value's ToString text, so a non-string argument is kept as its .NET
                // text, and a null value is stored as null.
                Items[(string)args[0]] = args[1]?.ToString();
                return default;
            // Removing a key that isn't there does nothing, as in the browser.
            case "localStorage.removeItem":
                Items.Remove((string)args[0]);
                return default;
            case "localStorage.clear":
                Items.Clear();
                return default;
            case "localStorage.hasOwnProperty":
                // The caller must ask for bool, or the cast throws.
                return (TValue)(object)Items.ContainsKey((string)args[0]);
            case "localStorage.key":
                // An index past the end gives null through ElementAtOrDefault, as the browser
                // does. The order follows Dictionary enumeration, which is not guaranteed once
                // items have been removed.
                return (TValue)(object)Items.Keys.ElementAtOrDefault(Convert.ToInt32(args[0]));
            case "eval":
                // Any eval that expects an int is answered with the number of stored items,
                // whatever script it carries. An eval of any other type falls through to the inner
                // runtime.
                if (typeof(TValue) == typeof(int)) return (TValue)(object)Items.Count;
                break;
        }
        // Identifiers not matched above end here, including eval calls not answered above, and the
        // loose runtime returns default values for them.
        return _inner.Invoke<TValue>(identifier, args);
    }

    /// <summary>
    /// Storage calls complete at once from Invoke. An async eval is not intercepted, because it
    /// lacks the prefix.
    /// </summary>
    public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object[] args) =>
        identifier.StartsWith("localStorage.") ? ValueTask.FromResult(Invoke<TValue>(identifier, args)) : _inner.InvokeAsync<TValue>(identifier, args);

    /// <summary>
    /// The token is ignored for storage calls, since they finish synchronously and can't be
    /// cancelled.
    /// </summary>
    public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object[] args) =>
        identifier.StartsWith("localStorage.") ? ValueTask.FromResult(Invoke<TValue>(identifier, args)) : _inner.InvokeAsync<TValue>(identifier, cancellationToken, args);
}
