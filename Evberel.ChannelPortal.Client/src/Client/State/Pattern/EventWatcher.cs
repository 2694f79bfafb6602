/*
 * Renders its child content as given and re-renders only when the service layer publishes the enum
 * value in Watch. It subscribes on initialization and removes the same callback under the same
 * value on dispose.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Evberel.ChannelPortal.Client.State.Pattern;

public class EventWatcher : ComponentBase, IDisposable
{
    [Parameter]
    [EditorRequired]
    public Enum Watch { get; set; }

    [Parameter]
    public RenderFragment? ChildContent { get; set; }
        
    [Inject]
    public GlobalServiceLayer ServiceLayer { get; set; }
        
    /// <summary>
    /// Starts false, so a parent re-rendering or changing parameters does not redraw the content;
    /// Blazor still renders a component the first time regardless of ShouldRender.
    /// </summary>
    bool _shouldRender;
    protected override bool ShouldRender() => _shouldRender;

    protected override void OnInitialized()
    {
        ServiceLayer.Subscribe(Callback, new[]{Watch});
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddContent(0, ChildContent);
    }

    protected override void OnAfterRender(bool firstRender)
    {
        // Reset after each render, so only the next publish can trigger another redraw.
        _shouldRender = false;
    }

    private void Callback(IStore state)
    {
        _shouldRender = true;
        StateHasChanged();
    }

    public void Dispose()
    {
        ServiceLayer.Unsubscribe(Callback, new[]{Watch});
    }
}
