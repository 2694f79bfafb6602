namespace Evberel.ChannelPortal.ViewModel.Shared.StateManagement.Services;

/// <summary>
/// A state slot filled on first read: LazyGet returns the held item, or loads it once (callers
/// arriving meanwhile share that load) and stores it. A failed load is tried again on the next
/// call.
/// </summary>
public class LazyStateWrapper<T>
{
    private readonly TraderX.Core.Shared.Client.StateManagement.State<T> _state;
    private readonly Func<Task<T>> _load;
    private Task<T> _loading;

    public LazyStateWrapper(TraderX.Core.Shared.Client.StateManagement.State<T> state, Func<Task<T>> load)
    {
        _state = state;
        _load = load;
    }

    public async Task<T> LazyGet()
    {
        var item = _state.GetItem();
        if (item is not null)
        {
            return item;
        }

        _loading ??= _load();
        try
        {
            item = await _loading;
        }
        catch
        {
            _loading = null;
            throw;
        }

        _state.SetItem(item);

        return item;
    }
}
