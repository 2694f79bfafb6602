using System;
using System.Threading.Tasks;
using Evberel.ChannelPortal.Components.Client;
using Evberel.ChannelPortal.Components.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Evberel.ChannelPortal.Components.Client;

/// <summary>
/// Shows one banner at a time when the banner service asks, and completes the caller's task with
/// how it was closed.
/// </summary>
public class EvberelBannerProvider : ComponentBase, IDisposable
{
    [Inject] private NavigationManager _navigationManager { get; set; } = default!;
    [Inject] private IEvberelBannerService _evberelBannerService { get; set; } = default!;
    
    private BannerRequest? _request;
    private TaskCompletionSource<BannerResult>? _source;
    private BannerInstance? _instance;
    private bool _dismissing;
    /// <summary>
    /// The dismissing class is applied during the 100 ms before the banner is removed.
    /// </summary>
    private string _class => _dismissing ? "banner-holder--dismissing" : "";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "data-context", "evberel-banner-provider");
        if (_request.HasValue)
        {
            builder.OpenComponent<CascadingValue<BannerInstance>>(2);
            builder.AddAttribute(3, "Value", _instance);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)RenderBanner);
            builder.CloseComponent();
        }
        builder.CloseElement();
    }

    private void RenderBanner(RenderTreeBuilder builder)
    {
        var request = _request!.Value;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "banner-holder " + _class);
        builder.OpenComponent<Banner>(2);
        builder.AddAttribute(3, "BannerInstance", _instance);
        builder.AddAttribute(4, "Variant", request.BannerVariant);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(message => message.AddContent(0, request.Message)));
        builder.CloseComponent();
        builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        _evberelBannerService.BannerRequested += EvberelBannerServiceOnBannerRequested;
        base.OnInitialized();
    }

    /// <summary>
    /// async void because it is an event handler; a new request replaces the current one, and the
    /// previous caller's task completes as cancelled.
    /// </summary>
    private async void EvberelBannerServiceOnBannerRequested(object? sender, BannerRequestSource request)
    {
        // A banner that is fading out already has its result.
        var replaced = _dismissing ? null : _source;
        _dismissing = false;
        _source = request.Source;
        _request = request.Request;
        _instance = new BannerInstance {Cancel = CloseBanner, Close = CloseBanner};
        StateHasChanged();
        replaced?.SetResult(new BannerResult(null, true));

        // A timeout of zero or less keeps the banner until it is closed by hand.
        if (request.Request.Timeout > 0)
        {
            await Task.Delay(request.Request.Timeout);
            // If the banner was already closed, _source is null and this call does nothing; a
            // banner that has replaced this one keeps its own time.
            if (_source == request.Source)
                CloseBanner();
        }
    }

    /// <summary>
    /// Cancel path: completes with a null result marked as cancelled, and does nothing when no
    /// banner is open or it is already closing.
    /// </summary>
    public void CloseBanner()
    {
        //calling _source.SetResult  (set the result as empty banner result)
        if (_source is not null && !_dismissing)
        {
            _dismissing = true;
            StateHasChanged();
            RemoveBanner();
            // The result is set before the 100 ms removal delay, so the caller resumes while the
            // banner is still fading out; and last, so a banner the caller opens at once stays.
            _source.SetResult(new BannerResult(null, true));
        }
    }

    /// <summary>
    /// Close path with a caller-supplied result, marked as not cancelled.
    /// </summary>
    private void CloseBanner(object result)
    {
        if (_dismissing)
            return;

        _dismissing = true;
        StateHasChanged();
        RemoveBanner();
        _source!.SetResult(new BannerResult(result, false));
    }

    /// <summary>
    /// Waits 100 ms so the dismissing style can show before the banner leaves the tree; a banner
    /// that opened meanwhile stays.
    /// </summary>
    private async void RemoveBanner()
    {
        var closed = _source;
        await Task.Delay(100);
        if (_source != closed)
            return;
        _request = null;
        _source = null;
        _instance = null;
        StateHasChanged();
    }

    public void Dispose()
    {
        _evberelBannerService.BannerRequested -= EvberelBannerServiceOnBannerRequested;
    }
}
