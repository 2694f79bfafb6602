/*
 * Catches exceptions thrown by child components and logs each one. For exception types treated as
 * an expired session, it sends the browser to the logout page through a full-page JavaScript
 * navigation, then clears the error state. Any other exception is passed to the standard
 * ErrorBoundary handling.
 */
using Evberel.ChannelPortal.ViewModel.Shared.Exceptions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;

namespace Evberel.ChannelPortal.Client.Shared.Helpers;

public class ChannelPortalErrorBoundary : ErrorBoundary
{
    [Inject]
    private IJSRuntime _jsRuntime { get; set; }

    [Inject]
    private NavigationManager _navigationManager { get; set; }

    [Inject]
    private ILogger<ChannelPortalErrorBoundary> _logger { get; set; }

    /// <summary>
    /// Renders only ChildContent and never any error UI, so the children are drawn again even after
    /// an exception is caught.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddContent(0, ChildContent);
    }

    protected override async Task OnErrorAsync(Exception exception)
    {
        _logger.LogError(exception, $"Error caught in {nameof(ChannelPortalErrorBoundary)}. {exception.GetType()} - {exception.Message}.");

        if (SessionHasTimedOut(exception))
        {
            await Load(_navigationManager.BaseUri + "logout");
            // Recover clears the caught exception so the boundary renders its children again; it
            // runs only after the logout navigation call has been awaited.
            Recover();
        }
        else
        {
            await base.OnErrorAsync(exception);
        }
    }

    private bool SessionHasTimedOut(Exception exception)
    {
        if (exception is HostException) return true;
        if (exception is AccessTokenNotAvailableException) return true;
        if (exception is Microsoft.AspNetCore.Components.NavigationException) return true;

        return false;
    }

    private async Task Load(string url)
    {
        await _jsRuntime.InvokeVoidAsync("window.location.assign", url);
    }
}
