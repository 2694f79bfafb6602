// Stand-in for the maker's framework (TraderX.Core), which can't be had: renders the fragment that
// matches the monitor's state and re-renders when it changes; a missing fragment renders nothing.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TraderX.Core.Shared.Client.StateManagement;

namespace TraderX.Core.Essentials.Client.Components;

public class ActivityStatusView : ComponentBase, IDisposable
{
    private IStateMonitor _watched;

    [Parameter] public IStateMonitor Monitor { get; set; }
    [Parameter] public RenderFragment Initializing { get; set; }
    [Parameter] public RenderFragment Loading { get; set; }
    [Parameter] public RenderFragment Loaded { get; set; }

    protected override void OnParametersSet()
    {
        if (_watched != Monitor)
        {
            if (_watched != null)
            {
                _watched.StateChanged -= OnStateChanged;
            }

            _watched = Monitor;
            if (_watched != null)
            {
                _watched.StateChanged += OnStateChanged;
            }
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var fragment = (Monitor?.State ?? ActivityState.Loaded) switch
        {
            ActivityState.Initializing => Initializing,
            ActivityState.Loading => Loading,
            ActivityState.Loaded => Loaded,
            _ => null
        };
        builder.AddContent(0, fragment);
    }

    private void OnStateChanged() => InvokeAsync(StateHasChanged);

    public void Dispose()
    {
        if (_watched != null)
        {
            _watched.StateChanged -= OnStateChanged;
        }
    }
}
