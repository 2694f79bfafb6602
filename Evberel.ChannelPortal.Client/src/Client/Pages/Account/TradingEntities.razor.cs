/*
 * Lists agents at /agents for signed-in sellers, with one button to create a new agent and a
 * per-row button to enable or disable it. On initialization the page adds its own breadcrumb,
 * subscribes to trading-entity created and status-changed events, and loads the list through an
 * activity monitor whose status view receives the loaded content. Create, disable and enable each
 * call TradingEntityService, show an error banner from the service's failure callback and show a
 * success banner when a result comes back. Later events reload the list through the subscription,
 * and Dispose removes that subscription using the same handler and event list.
 */
using Evberel.ChannelPortal.Client.Pages.TradingEntities.Modals;
using Evberel.ChannelPortal.Client.Shared.ActivityMonitor;
using Evberel.ChannelPortal.Client.Shared.Components.Atoms;
using Evberel.ChannelPortal.Client.Shared.Components.Modals;
using Evberel.ChannelPortal.Client.Shared.Components.Molecules;
using Evberel.ChannelPortal.Client.Shared.Helpers;
using Evberel.ChannelPortal.Client.Services;
using Evberel.ChannelPortal.Client.State.Pattern;
using Evberel.ChannelPortal.Client.State.TradingEntity;
using Evberel.ChannelPortal.Client.State.User;
using Evberel.ChannelPortal.Components.Client;
using Evberel.ChannelPortal.Components.Shared;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Evberel.ChannelPortal.ViewModel.Shared.Models.TradingEntity;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using TraderX.Core.Shared.Client.StateManagement;
using System.Resources;
using System.Collections.Generic;

namespace Evberel.ChannelPortal.Client.Pages.Account;

/// <summary>
/// Both attributes apply, so a user must be authenticated and also satisfy the IsSeller policy.
/// </summary>
[Authorize]
[Authorize(Policy = "IsSeller")]
[Route("/agents")]
[Layout(typeof(Shared.Layouts.MainLayout))]
public class TradingEntities : ComponentBase, IDisposable
{
    [Inject] private BreadcrumbsHandler _breadcrumbsHandler { get; set; } = null!;
    [Inject] private GlobalServiceLayer _globalServiceLayer { get; set; } = null!;
    [Inject] private TradingEntityService _tradingEntityService { get; set; } = null!;
    [Inject] private IEvberelModalService _modalService { get; set; } = null!;
    [Inject] private NavigationManager _navigationManager { get; set; } = null!;
    [Inject] private UserService _userService { get; set; } = null!;
    [Inject] private IEvberelBannerService _bannerService { get; set; } = null!;
    [Inject] private IStringLocalizer<TradingEntities> _localizer { get; set; } = null!;

    /// <summary>
    /// Shared with the status view in BuildRenderTree; the initial load runs through its RunTask.
    /// </summary>
    private ActivityMonitor _activityMonitor = new();
    /// <summary>
    /// Stays null until the first load returns a non-null list; a failed reload keeps the previous
    /// list.
    /// </summary>
    private List<TradingEntityInfo> _tradingEntities = null!;

    /// <summary>
    /// Evaluated on every read, so the breadcrumb label and page title use whatever culture is
    /// current at that moment.
    /// </summary>
    private string _pageTitle => _localizer["Agents"];
    /// <summary>
    /// Property names of TradingEntityInfo, comma separated; Name and IsTradingEntityDisabled also
    /// get custom cells in BuildColumns.
    /// </summary>
    private string _columnsToShow { get; } = "Name,EmailAddress,IsTradingEntityDisabled";
    /// <summary>
    /// Snapshot of the breadcrumb trail taken once in OnInitializedAsync, after this page's own
    /// entry is added.
    /// </summary>
    private List<KeyValuePair<string, string>> _items { get; set; } = null!;

    /// <summary>
    /// The page title is rendered directly, while everything else is handed to the status view as
    /// its Loaded fragment together with the monitor.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.AddContent(2, ChannelPortalExtensions.AdjustTitle(_pageTitle));
        }));
        builder.CloseComponent();

        builder.OpenComponent<ChannelPortalActivityStatusView>(3);
        builder.AddAttribute(4, "Monitor", _activityMonitor);
        // Each RenderFragment gets its own builder, so the sequence numbers inside
        // BuildLoadedContent start again at 0.
        builder.AddAttribute(5, "Loaded", (RenderFragment)BuildLoadedContent);
        builder.CloseComponent();
    }

    private void BuildLoadedContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<NavigationContentSetter>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)BuildNavigationContent);
        builder.CloseComponent();

        builder.OpenComponent<ChannelPortalPageTitle>(2);
        builder.AddAttribute(3, "Title", _localizer["Agents"].Value);
        builder.CloseComponent();

        builder.OpenComponent<ChannelPortalPageContent>(4);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)BuildTable);
        builder.CloseComponent();
    }

    private void BuildNavigationContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Breadcrumbs>(0);
        builder.AddAttribute(1, "Items", _items);
        builder.CloseComponent();

        builder.OpenComponent<NavigationAction>(2);
        builder.AddAttribute(3, "Actions", (RenderFragment)(actionsBuilder =>
        {
            actionsBuilder.OpenComponent<Button>(4);
            // Passing this as receiver makes the component re-render after CreateNewTradingEntity
            // finishes.
            actionsBuilder.AddAttribute(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CreateNewTradingEntity));
            actionsBuilder.AddAttribute(6, "ChildContent", (RenderFragment)(buttonBuilder =>
            {
                buttonBuilder.AddContent(7, _localizer["Create"].Value);
            }));
            actionsBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildTable(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SimpleTable<TradingEntityInfo>>(0);
        builder.AddAttribute(1, "Items", _tradingEntities);
        builder.AddAttribute(2, "Show", _columnsToShow);
        builder.AddAttribute(3, "DisableClickableHeaders", true);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)BuildColumns);
        builder.CloseComponent();
    }

    private void BuildColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SimpleTableColumn<TradingEntityInfo>>(0);
        builder.AddAttribute(1, "Name", "Name");
        // The context is the row's TradingEntityInfo; the name becomes a link to that entity's
        // business profile, built from its Id.
        builder.AddAttribute(2, "ChildContent", (RenderFragment<TradingEntityInfo>)(context => nameBuilder =>
        {
            nameBuilder.OpenElement(3, "a");
            nameBuilder.AddAttribute(4, "class", "evberel-text--primary fw-bold");
            nameBuilder.AddAttribute(5, "href", PageRoutes.GetBusinessProfileRoute(context.Id));
            nameBuilder.AddContent(6, context.Name);
            nameBuilder.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<SimpleTableColumn<TradingEntityInfo>>(7);
        // Uses the same property name that appears in _columnsToShow, with the header text
        // replaced by Status.
        builder.AddAttribute(8, "Name", "IsTradingEntityDisabled");
        builder.AddAttribute(9, "DisplayName", "Status");
        builder.AddAttribute(10, "ChildContent", (RenderFragment<TradingEntityInfo>)(context => statusBuilder => BuildStatusButton(statusBuilder, context)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Disabled entities get a solid Enable button; active ones get an outlined Disable button that
    /// asks for confirmation first. The two branches use different sequence ranges (0 to 8 and 9 to
    /// 18), so the renderer treats them as different frames when a row's status flips.
    /// </summary>
    private void BuildStatusButton(RenderTreeBuilder builder, TradingEntityInfo context)
    {
        if (context.IsTradingEntityDisabled)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "align-content-center py-2");
            builder.OpenComponent<Button>(2);
            builder.AddAttribute(3, "Size", ButtonSize.Small);
            builder.AddAttribute(4, "Disabled", !context.IsTradingEntityDisabled);
            builder.AddAttribute(5, "Variant", Variant.Primary);
            // The lambda captures this row's context, so the click acts on the Id of the row that
            // was rendered.
            builder.AddAttribute(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => EnableTradingEntity(context.Id)));
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(buttonBuilder =>
            {
                buttonBuilder.AddContent(8, _localizer["Enable"].Value);
            }));
            builder.CloseComponent();
            builder.CloseElement();
            return;
        }

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "align-content-center py-2");
        builder.OpenComponent<Button>(11);
        builder.AddAttribute(12, "Size", ButtonSize.Small);
        builder.AddAttribute(13, "Disabled", context.IsTradingEntityDisabled);
        builder.AddAttribute(14, "Variant", Variant.Primary);
        builder.AddAttribute(15, "Outlined", true);
        builder.AddAttribute(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => DisableAllUsersUnderTradingEntity(context.Id)));
        builder.AddAttribute(17, "ChildContent", (RenderFragment)(buttonBuilder =>
        {
            buttonBuilder.AddContent(18, _localizer["Disable"].Value);
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// The subscription is registered before the first load, so events raised while it runs still
    /// trigger a reload.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // The current URI is the breadcrumb target, so the crumb returns to this exact address.
        _breadcrumbsHandler.Add(new KeyValuePair<string, string>(_pageTitle, _navigationManager.Uri));
        _items = _breadcrumbsHandler.List();

        // Unsubscribe in Dispose must be given the same handler and these same two events.
        _globalServiceLayer.Subscribe(ReloadTradingEntities, new Enum[]
        {
            State.TradingEntity.TradingEntityEvents.TradingEntityCreated,
            State.TradingEntity.TradingEntityEvents.TradingEntityStatusChanged
        });

        // The null-conditional chain turns a missing state or missing acting entity into null, and
        // null fails the != true test, so such users are sent to the app's base address. Loading
        // below still runs afterwards.
        if (_userService.GetState()?.ActingTradingEntity?.IsSeller != true)
        {
            _navigationManager.NavigateTo("", false);
        }
        // Running the load through the monitor lets the status view follow its progress.
        await _activityMonitor.RunTask(GetTradingEntities());

        await base.OnInitializedAsync();
    }

    /// <summary>
    /// This is async void because the subscription takes a void handler. Exceptions here are not
    /// observed by any caller, and the reload runs outside the activity monitor, so no loading
    /// state is shown. It runs outside Blazor's own event dispatch, so the page is told to re-render.
    /// </summary>
    private async void ReloadTradingEntities(IStore store)
    {
        await GetTradingEntities();
        // InvokeAsync moves the re-render onto the renderer's synchronization context, because the
        // event callback can arrive from outside it.
        await InvokeAsync(StateHasChanged);
    }

    private async Task GetTradingEntities()
    {
        // The failure callback only shows a banner; the method decides what to keep from whether
        // the awaited result is null.
        var response = await _tradingEntityService.GetTradingEntities(async errors =>
        {
            await _bannerService.Open(new BannerRequest(_localizer["Unable to load wholesalers"], BannerVariant.Error));
        });

        // A null result leaves _tradingEntities unchanged, so a failed reload keeps showing the
        // previous rows.
        if (response is not null)
        {
            _tradingEntities = response;
        }
    }


    private async Task CreateNewTradingEntity()
    {
        // The modal opens with an empty parameter set. Only a non-cancelled result that is a
        // TradingEntityRequest goes on to the service; a result of any other type is ignored
        // without a message.
        var modalResult = await _modalService.Open(new ModalRequest(typeof(CreateTradingEntityModal), _localizer["Create New Agent"], false, true, new Dictionary<string, object?>(), false, false));

        if (!modalResult.Cancelled)
        {
            if (modalResult.Result is TradingEntityRequest tradingEntityRequest)
            {
                var result = await _tradingEntityService.CreateTradingEntity(tradingEntityRequest, async response =>
                {
                    // Only the first error message is shown; the null-forgiving operator assumes
                    // the list has at least one.
                    await _bannerService.Open(new BannerRequest(response.Errors.FirstOrDefault()!, BannerVariant.Error));
                });

                // A non-null result is the only case that shows the success banner.
                if (result != null)
                {
                    await _bannerService.Open(new BannerRequest(_localizer["Wholesaler created successfully"], BannerVariant.Success));
                }
            }
        }
    }

    private async Task DisableAllUsersUnderTradingEntity(string tradingEntityId)
    {
        // The confirmation modal receives its message and button text through the
        // ConfirmationMessage and ButtonText parameter keys, both localized.
        var modalResult = await _modalService.Open(new ModalRequest(
            typeof(ConfirmationModal),
            _localizer["Disable All Users Under Wholesaler"],
            false,
            true,
            new Dictionary<string, object?>
            {
                { "ConfirmationMessage", _localizer["By confirming you will disable all users under the wholesaler."].Value },
                { "ButtonText", _localizer["Confirm"].Value }
            },
            false,
            false));
            
        // Only a confirmed dialog sends the request; a cancel leaves the entity unchanged and
        // shows nothing.
        if (!modalResult.Cancelled)
        {
            // Disabled = true asks the service to turn the entity off. The success text describes
            // this as disabling every user under the wholesaler.
            var response = await _tradingEntityService.ToggleTradingEntityStatus(new TradingEntityToggleStatusRequest()
            {
                TradingEntityId = tradingEntityId,
                Disabled = true
            }, async response =>
            {
                await _bannerService.Open(new BannerRequest(response.Errors.FirstOrDefault()!, BannerVariant.Error));
            });
            
            if (response != null)
            {
                await _bannerService.Open(new BannerRequest(_localizer["All users under wholesaler disabled successfully"], BannerVariant.Success));
            }
        }
    }

    private async Task EnableTradingEntity(string tradingEntityId)
    {
        // Unlike disabling, enabling sends the request straight away with Disabled = false,
        // without a confirmation dialog.
        var response = await _tradingEntityService.ToggleTradingEntityStatus(new TradingEntityToggleStatusRequest()
        {
            TradingEntityId = tradingEntityId,
            Disabled = false
        }, async response =>
        {
            await _bannerService.Open(new BannerRequest(response.Errors.FirstOrDefault()!, BannerVariant.Error));
        });
        
        if (response != null)
        {
            await _bannerService.Open(new BannerRequest(_localizer["Wholesaler enabled successfully"], BannerVariant.Success));
        }
    }

    /// <summary>
    /// Removes the same handler for the same two events, so the global layer stops calling
    /// ReloadTradingEntities on a page that has been discarded.
    /// </summary>
    public void Dispose()
    {
        _globalServiceLayer.Unsubscribe(ReloadTradingEntities, new Enum[]
        {
            State.TradingEntity.TradingEntityEvents.TradingEntityCreated,
            State.TradingEntity.TradingEntityEvents.TradingEntityStatusChanged
        });
    }
}
