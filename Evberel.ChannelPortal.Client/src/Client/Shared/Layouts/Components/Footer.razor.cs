/*
 * Renders the layout footer as a primary-coloured bar holding one localized "Terms and Conditions"
 * text, and keeps two version strings up to date. On initialization it reads the client deployment
 * version once and, if bootstrap data is present, takes the API version from it and subscribes to
 * its Changed event. The handler re-reads the API version and requests a re-render, and Dispose
 * detaches that same handler.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using TraderX.Core.Shared.Client.RenderMode;
using TraderX.Core.Shared.Extensions;
using Ei = Evberel.ChannelPortal.ViewModel.Shared.Enums.Icons;
using Evberel.ChannelPortal.ViewModel.Shared.State;
using Evberel.ChannelPortal.ViewModel.Shared.Extensions;
using Evberel.ChannelPortal.Components.Client;

namespace Evberel.ChannelPortal.Client.Shared.Layouts.Components;

public class Footer : ComponentBase, IDisposable
{
    [Inject]
    private IStringLocalizer<Footer> _localizer { get; set; }
    [Inject]
    private IRenderMode Mode { get; set; }
    [Inject]
    private IBootstrapState bootstrapState { get; set; }
    [Inject]
    private DeploymentVersionProvider deploymentVersionProvider { get; set; }
    private string? _clientVersion { get; set; }
    private string? _apiVersion { get; set; }

    /// <summary>
    /// Sequence numbers are fixed literals so Blazor's diff can match frames between renders; the
    /// nested ChildContent fragment uses its own builder.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "footer");
        builder.AddAttribute(1, "class", "evberel-bg--primary");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "w-100 px-4 py-1 text-white");
        builder.OpenComponent<Text>(4);
        builder.AddAttribute(5, "DisableMargin", true);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(content =>
            content.AddContent(7, (string)_localizer["Terms and Conditions"])));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        _clientVersion = deploymentVersionProvider.GetDeploymentVersion().Version;

        // With no bootstrap object, no subscription is made and the API version stays null.
        if (bootstrapState.Bootstrap is not null)
        {
            bootstrapState.Bootstrap.Changed += UpdateDeployment;
            _apiVersion = bootstrapState.Bootstrap.GetItem()?.ApplicationVersion;
        }

        await base.OnInitializedAsync();
    }

    private void UpdateDeployment()
    {
        // Runs only after the subscription above, so Bootstrap was non-null when attached; GetItem
        // may still return null, leaving the version null.
        _apiVersion = bootstrapState.Bootstrap.GetItem()?.ApplicationVersion;
        StateHasChanged();
    }

    public void Dispose()
    {
        // Same null check as at initialization, so a handler is only removed when one could have
        // been added.
        if (bootstrapState.Bootstrap is not null)
        {
            bootstrapState.Bootstrap.Changed -= UpdateDeployment;
        }
    }
}
