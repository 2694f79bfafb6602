/*
 * Renders its child content against the current user state and re-renders when user events deliver
 * a new one. On initialization it subscribes UpdateState to every UserEvents value and reads the
 * state from UserService; Dispose unsubscribes the same callback from the same event list.
 */
using System.Linq;
using Evberel.ChannelPortal.Client.State.Pattern;
using Evberel.ChannelPortal.Client.State.User;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;


namespace Evberel.ChannelPortal.Client.State.Components;

public class UserStateView : ComponentBase, IDisposable
{
    UserState _userState;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Calls the ShouldRender parameter delegate, not a base method; it defaults to true, and
        // false leaves the output empty.
        if (ShouldRender(_userState))
        {
            __builder.AddContent(0, ChildContent?.Invoke(_userState));
        }
    }


    [Inject] GlobalServiceLayer _globalServiceLayer { get; set; }
    [Inject] UserService _userService { get; set; }
    [Parameter] public RenderFragment<UserState> ChildContent { get; set; }
    [Parameter] public Func<UserState, bool> ShouldRender { get; set; } = (v) => { return true; };

    protected override void OnInitialized()
    {
        _globalServiceLayer.Subscribe(UpdateState, Enum.GetValues<UserEvents>().Cast<Enum>().ToArray());
        _userState = _userService.GetState();
        base.OnInitialized();
    }

    void UpdateState(IStore store)
    {
        // Stores that are not UserState are ignored. The call comes from the event layer rather
        // than a UI event, so the re-render is asked for here.
        if (store is UserState state)
        {
            _userState = state;
            StateHasChanged();
        }
    }

    public void Dispose()
    {
        // The event list is rebuilt exactly as in OnInitialized so each subscription made there is
        // removed.
        _globalServiceLayer.Unsubscribe(UpdateState, Enum.GetValues<UserEvents>().Cast<Enum>().ToArray());
    }
}
