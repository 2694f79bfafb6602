/*
 * Starts the Blazor WebAssembly client. It builds a host, mounts the root components and fills a
 * module list. It then registers localization, the core and essentials services, API clients,
 * state, layout components, app services, a token-carrying HTTP client and four authorization
 * policies, and runs the host. Everything is registered on builder.Services before Build, so the
 * container holds the complete set when the app starts. Each policy is tied to its requirement
 * here, and the matching handlers decide access from UserService's state.
 */
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Localization;

using Evberel.ChannelPortal.Client.RouteGuards;
using Evberel.ChannelPortal.Client.RouteGuards.Guard;
using System.Net.Http;
using Evberel.ChannelPortal.Client.RouteGuards.Handler;

using Evberel.ChannelPortal.Client.Services;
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

using Evberel.ChannelPortal.Components.Shared;
using Evberel.ChannelPortal.ViewModel.Shared.Api;
using Evberel.ChannelPortal.ViewModel.Shared.Api.Clients;
using Evberel.ChannelPortal.ViewModel.Shared.Extensions;
using Evberel.ChannelPortal.ViewModel.Shared.State;
using Evberel.ChannelPortal.ViewModel.Shared.StateManagement.Services;
using TraderX.Core.Essentials.Client.Serialization;
using TraderX.Core.Essentials.Client.Services;
using TraderX.Core.Essentials.Client.Startup;
using TraderX.Core.Essentials.Shared.Services;
using TraderX.Core.Shared;
using TraderX.Core.Shared.Client.StateManagement;
using TraderX.Core.Shared.Serialization;
using TraderX.Core.FilesModule.Shared;
using TraderX.Core.ImagesModule.Shared;
using TraderX.Core.ContentManagement.Shared.Services.Render;

using TraderX.Core.UserAuthenticationModule.Shared;  
using TraderX.Core.LocalAuthenticationModule.Shared;

using TraderX.Core.SEOModule.Shared.Services;
using TraderX.Core.SEOModule.Shared.Services.Clients;
using Evberel.ChannelPortal.Components.Client;
using Evberel.ChannelPortal.Client.State;
using Evberel.ChannelPortal.Client.Shared.TUICs;
using Toolbelt.Blazor.Extensions.DependencyInjection;
using TraderX.Core.AuthenticationModule.Client;
using TraderX.Core.AuthenticationModule.Client.Local;
using TraderX.Core.ContentManagement.Client;
using TraderX.Core.Essentials.Shared;
using TraderX.Core.FilesModule.Shared;
using TraderX.Core.ImagesModule.Shared;
using TraderX.Core.Shared.Client.StateManagement;
using TraderX.Core.Shared.Serialization;
using TraderX.Core.UserAuthenticationModule.Shared;
using TraderX.Core.LocalAuthenticationModule.Shared;
using TraderX.Core.Essentials.Client.Serialization;
using TraderX.Core.Essentials.Client.Startup;
using Microsoft.Extensions.Localization;

namespace Evberel.ChannelPortal.Client
{
    public class Program
    {
        /// <summary>
        /// Main calls this once, before the list is handed to AddTraderPublicEssentials, so a
        /// module has to be added in this chain to be in the list at that point.
        /// </summary>
        private static void RegisterModules(ModuleList moduleList)
        {
            // The order of modules here is the order they are added to the list passed to
            // AddTraderPublicEssentials.
            moduleList
                .Add<AuthenticationClientConfigureModule>()
                .Add<ContentManagementConfigureModule>()
                .Add<EvberelComponentsClientConfigureModule>()
                .Add<LocalAuthenticationClientConfigureModule>();
        }

        public static async Task Main(string[] args)
        {
            // CreateDefault sets HostEnvironment.BaseAddress to the app's base URI, which the
            // "API" HttpClient below uses as its BaseAddress.
            var builder = WebAssemblyHostBuilder.CreateDefault(args);
            // The selector "#app" mounts App into the host page's element with id app;
            // "head::after" makes HeadOutlet add its content after the existing children of head.
            builder.RootComponents.Add<App>("#app");
            builder.RootComponents.Add<HeadOutlet>("head::after");

            var moduleList = new ModuleList();
            RegisterModules(moduleList);

            // With ResourcesPath "Resources", an IStringLocalizer<T> such as the one
            // BookingDetailsGuestsTable injects looks for its resource files under the Resources
            // folder, named after T. A missing key returns the key itself, so an untranslated
            // label shows the text passed to the localizer.
            builder.Services.AddLocalization(options => options.ResourcesPath = "Resources");
            // Client core services are registered before the culture provider, bootstrapper and
            // essentials that follow.
            builder.Services.AddTraderCoreClient(builder);

            // In WebAssembly the app has one scope for its whole life, so each AddScoped service
            // here acts as a single shared instance; AuthState, BootstrapState and
            // BreadcrumbsHandler, for example, keep their data as the user moves between pages. If
            // an earlier call also registered ICultureProvider, this later line is the one
            // resolved for a single ICultureProvider.
            builder.Services.AddScoped<ICultureProvider, DefaultCultureProvider>();
            builder.Services.AddScoped<IBootstrapper, Bootstrapper>();
            builder.Services.AddTraderPublicEssentials(builder, moduleList);


            builder.Services.AddScoped<IAuthState, AuthState>();
            builder.Services.AddScoped<ICookieStorage, CookieStorage>();
            
            builder.Services.AddScoped<IAccountApi, AccountApiClient>();
            builder.Services.AddScoped<IBootstrapState, BootstrapState>();

            builder.Services.AddScoped<IBootstrapApi, BootstrapApiClient>();
            builder.Services.AddScoped<IAgentBookingDetailsApi, AgentBookingDetailsApiClient>();
            builder.Services.AddScoped<ISalesBookingDetailsApi, SalesBookingDetailsApiClient>();
            builder.Services.AddScoped<IBookingAuditHistoryApi, BookingAuditHistoryApiClient>();
            
            builder.Services.AddScoped<IAuthenticationApi, AuthenticationApiClient>();
            builder.Services.AddScoped<ILocalAuthenticationApi, LocalAuthenticationApiClient>();

            builder.Services.AddScoped<ITradingEntityApi, TradingEntityApiClient>();
            builder.Services.AddScoped<IUserApi, UserApiClient>();
            builder.Services.AddScoped<DeploymentVersionProvider>();
            builder.Services.AddScoped<BootstrapService>();
            builder.Services.AddHeadElementHelper();
            // Every API client that takes IHttpClientCaller goes through
            // ChannelPortalHttpClientCaller, so they all share its error and sign-out handling.
            builder.Services.AddScoped<IHttpClientCaller, ChannelPortalHttpClientCaller>();
            
            
            builder.Services.AddScoped<IFilesApi, FilesApiClient>();
            builder.Services.AddScoped<IEProductApi,EProductApiClient >();
            builder.Services.AddScoped<IImagesManagementApi, ImagesManagementApiClient>();
            builder.Services.AddScoped<IReservationsApi, ReservationsApiClient>();
            builder.Services.AddScoped<IInvoiceBatchingApi, InvoiceBatchingApiClient>();

            // Several ILayoutComponent types are registered under one interface; resolving
            // IEnumerable<ILayoutComponent> returns all of them in registration order.
            builder.Services.AddScoped<ILayoutComponent, TUICFooter>();
            builder.Services.AddScoped<ILayoutComponent, FAQ>();
            builder.Services.AddScoped<ILayoutComponent, FullWidthImageBanner>();
            builder.Services.AddScoped<ILayoutComponent, HtmlComponent>();
            builder.Services.AddScoped<ILayoutComponent, MarkdownComponent>();
            builder.Services.AddScoped<ILayoutComponent, ImageComponent>();
            builder.Services.AddScoped<ILayoutComponent, ImageBanner>();

            builder.Services.AddScoped<IEvberelBannerDisplayTimeService, EvberelBannerDisplayTimeService>();




            builder.Services.AddScoped<ISEOApi, SEOApiClient>();


            // The container resolves constructor dependencies when a service is first requested,
            // so the order of these AddScoped lines among themselves does not matter, only that
            // they come before Build.
            builder.Services.AddScoped<ResponseHandler>();
            builder.Services.AddScoped<AccountService>();
            builder.Services.AddScoped<BasketService>();
            builder.Services.AddScoped<BookingService>();

            builder.Services.AddScoped<BookingAuditService>();
            builder.Services.AddScoped<GlobalServiceLayer>();
            builder.Services.AddScoped<InvoiceService>();
            
            builder.Services.AddScoped<ProductService>();
            builder.Services.AddScoped<ReservationService>();

            // TokenHandler must be registered because AddHttpMessageHandler below resolves it for
            // every "API" client.
            builder.Services.AddScoped<TokenHandler>();
            builder.Services.AddScoped<TradingEntityService>();
            builder.Services.AddScoped<UserService>();
            // Being scoped, one breadcrumb trail is shared by every page and the sidebar, so an
            // entry added by one page stays until the sidebar clears it or a repeated title cuts
            // the trail back.
            builder.Services.AddScoped<BreadcrumbsHandler>();

          
            // The named client uses the app's own base address, and TokenHandler runs on every
            // request it sends.
            builder.Services.AddHttpClient("API", client => client.BaseAddress = new Uri(builder.HostEnvironment.BaseAddress)).AddHttpMessageHandler<TokenHandler>();
            // A plain HttpClient resolves to the "API" named client, so the caller above gets the
            // configured base address and the token handler.
            builder.Services.AddScoped(sp => sp.GetRequiredService<IHttpClientFactory>().CreateClient("API"));

            // Each guard requirement below needs its matching handler here; without one, that
            // policy never succeeds.
            builder.Services.AddScoped<IAuthorizationHandler, SellerRouteGuardHandler>();
            // Each of these handlers derives from RouteGuardHandler, which gets UserService from
            // the container and succeeds only for an authenticated user whose state has an acting
            // trading entity; anyone else fails every policy below.
            builder.Services.AddScoped<IAuthorizationHandler, SellerManageBookingRouteGuardHandler>();
            builder.Services.AddScoped<IAuthorizationHandler, BuyerManagerRouteGuardHandler>();
            builder.Services.AddScoped<IAuthorizationHandler, BuyerInvoiceManagerRouteGuardHandler>();

            // Repeated AddAuthorizationCore calls each add their own policy to the same options,
            // so all four policy names are available.
            builder.Services.AddAuthorizationCore(option =>
            {
                // Pages refer to this policy by the exact string "IsSeller", so renaming it breaks
                // their authorization.
                option.AddPolicy("IsSeller", policy =>
                {
                    // A policy passes only when each of its requirements has been marked
                    // succeeded, so with this single requirement "IsSeller" rests on
                    // SellerRouteGuardHandler: a seller holding the manage-agents permission.
                    policy.Requirements.Add(new SellerRouteGuard());
                });
            });
            builder.Services.AddAuthorizationCore(option =>
            {
                // Buyers pass this policy without any permission check; sellers need the
                // edit-booking permission, and an entity that is neither is refused.
                option.AddPolicy("IsSellerBookingManager", policy =>
                {
                    policy.Requirements.Add(new SellerManageBookingRouteGuard());
                });
            });
            builder.Services.AddAuthorizationCore(option =>
            {
                // A buyer passes as admin or with the manage-business-account permission; an
                // acting entity that is not a buyer never passes, even as admin.
                option.AddPolicy("IsBuyerManager", policy =>
                {
                    policy.Requirements.Add(new BuyerManagerRouteGuard());
                });
            });

            builder.Services.AddAuthorizationCore(option =>
            {
                // Unlike IsBuyerManager, admin status alone is not enough here: the buyer must
                // hold the upcoming-invoices permission.
                option.AddPolicy("IsBuyerInvoiceManager", policy =>
                {
                    policy.Requirements.Add(new BuyerInvoiceManagerRouteGuard());
                });
            });

            // Build fixes the service collection, so every registration has to come before it.
            // RunAsync's task completes only when the app shuts down, so code placed after this
            // line would not run while the app is in use.
            await builder.Build().RunAsync();
        }
    }

}
