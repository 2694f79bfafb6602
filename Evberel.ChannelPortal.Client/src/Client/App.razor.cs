/*
 * Builds the application's root render tree by hand and prepares routing before it. The tree nests
 * an error boundary, then cascading authentication state, then the providers and the Router. The
 * Router scans this component's assembly plus the module assemblies gathered in
 * OnInitializedAsync. Matched routes go through AuthorizeRouteView with UnAuthedLayout as the
 * default, showing LoadingSite while authorization resolves and LoginRedirect when it is refused.
 * Unmatched addresses get an error message with a link home. Initialization fills the assembly
 * list, then awaits Bootstrapper.Bootstrap and then BootstrapState.Init, in that order.
 */
using System.Reflection;
using Evberel.ChannelPortal.Client.State;
using Evberel.ChannelPortal.Client.State.User;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;
using TraderX.Core.Essentials.Shared.Services;
using TraderX.Core.Shared;
using TraderX.Core.Shared.ClientModuleConfiguration;
using TraderX.Core.Shared.Client.RenderMode;
using TraderX.Core.Shared.Client;
using TraderX.Core.Shared.Client.StateManagement;
using TraderX.Core.UserAuthenticationModule.Shared;
using Evberel.ChannelPortal.ViewModel.Shared.State;
using Evberel.ChannelPortal.Client.Shared.Components.Organisms;
using Evberel.ChannelPortal.Client.Shared;
using Evberel.ChannelPortal.Client.Shared.Components.Molecules;
using Evberel.ChannelPortal.Client.Shared.Helpers;
using Evberel.ChannelPortal.Client.Shared.Layouts;
using Evberel.ChannelPortal.Components.Client;

namespace Evberel.ChannelPortal.Client;

public class App : ComponentBase
{
    /// <summary>
    /// Shared by reference with the Router as AdditionalAssemblies, so filling it in
    /// ApplicationBootstrapper changes what the Router scans without reassigning the attribute.
    /// </summary>
    readonly List<Assembly> _assemblies = new();
    private bool _bootstrapLoaded = false;
    [Inject] private UserService _userService { get; set; }
    [Inject] private IRenderMode RenderMode { get; set; }
    [Inject] private PersistentComponentState _persistingState { get; set; }
    [Inject] private IBootstrapState BootstrapState { get; set; }
    /// <summary>
    /// Every registered client module; only the assemblies of their types are used, to find
    /// routable components outside this assembly.
    /// </summary>
    [Inject] private IEnumerable<IClientConfigureModule> Modules { get; set; }
    [Inject] private IAuthState _authState { get; set; }
    [Inject] private IConfiguration Configuration { get; set; }
    [Inject] private IJSRuntime JS { get; set; }
    [Inject] private IBootstrapper Bootstrapper { get; set; }
    private PersistingComponentStateSubscription persistingSubscription;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals that increase in source order, which the renderer's
        // diffing relies on; gaps between them are harmless, but reusing or reordering them is
        // not.
        builder.OpenComponent<ChannelPortalErrorBoundary>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(boundaryBuilder =>
        {
            boundaryBuilder.OpenComponent<CascadingAuthenticationState>(2);
            boundaryBuilder.AddAttribute(3, "ChildContent", (RenderFragment)(authBuilder =>
            {
                // The modal and banner providers and stylesheet loader render on every page, ahead
                // of the Router; the head outlet is a root component of its own, in the page's head.
                authBuilder.OpenComponent<EvberelModalProvider>(4);
                authBuilder.CloseComponent();
                authBuilder.OpenComponent<EvberelBannerProvider>(6);
                authBuilder.CloseComponent();
                authBuilder.OpenComponent<StylesheetLoader>(8);
                authBuilder.CloseComponent();
                authBuilder.OpenComponent<Router>(12);
                authBuilder.AddAttribute(13, "AppAssembly", typeof(App).Assembly);
                authBuilder.AddAttribute(14, "AdditionalAssemblies", _assemblies);
                authBuilder.AddAttribute(15, "Found", (RenderFragment<RouteData>)(routeData => routeBuilder =>
                {
                    routeBuilder.OpenComponent<AuthorizeRouteView>(16);
                    routeBuilder.AddAttribute(17, "RouteData", routeData);
                    routeBuilder.AddAttribute(18, "DefaultLayout", typeof(UnAuthedLayout));
                    // Shown when the matched page needs authorization the current user lacks; the
                    // authentication state passed in is not used.
                    routeBuilder.AddAttribute(19, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => notAuthorizedBuilder =>
                    {
                        notAuthorizedBuilder.OpenComponent<LoginRedirect>(20);
                        notAuthorizedBuilder.CloseComponent();
                    }));
                    routeBuilder.AddAttribute(21, "Authorizing", (RenderFragment)(authorizingBuilder =>
                    {
                        authorizingBuilder.OpenComponent<LoadingSite>(22);
                        authorizingBuilder.CloseComponent();
                    }));
                    routeBuilder.CloseComponent();
                }));
                // Unmatched addresses are wrapped in UnAuthedLayout explicitly, because no route
                // data exists here to supply a layout.
                authBuilder.AddAttribute(23, "NotFound", (RenderFragment)(notFoundBuilder =>
                {
                    notFoundBuilder.OpenComponent<LayoutView>(24);
                    notFoundBuilder.AddAttribute(25, "Layout", typeof(UnAuthedLayout));
                    notFoundBuilder.AddAttribute(26, "ChildContent", (RenderFragment)(layoutBuilder =>
                    {
                        layoutBuilder.OpenComponent<ErrorMessage>(27);
                        layoutBuilder.AddAttribute(28, "ButtonText", "Go Home");
                        layoutBuilder.AddAttribute(29, "ErrorDialog", "Sorry, there's nothing at this address.");
                        layoutBuilder.AddAttribute(30, "Link", "/");
                        layoutBuilder.CloseComponent();
                    }));
                    notFoundBuilder.CloseComponent();
                }));
                authBuilder.CloseComponent();
            }));
            boundaryBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // Bootstrapping finishes before the base call, but the component may still render during
        // these awaits once ApplicationBootstrapper yields.
        await ApplicationBootstrapper();
        await base.OnInitializedAsync();
    }

    private async Task ApplicationBootstrapper()
    {
      
        // This runs before the first await, so the list is complete by the time a render can
        // happen while bootstrapping is pending. Distinct keeps one entry when several modules
        // share an assembly, and Program's assembly is dropped: for modules from assemblies A, A
        // and Program's, the list gets just A.
        _assemblies.AddRange(Modules.Select(s => s.GetType().Assembly).Distinct().Where(a => a != typeof(Program).Assembly));
        await Bootstrapper.Bootstrap();
        await BootstrapState.Init();

    }
}
