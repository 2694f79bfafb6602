// Stand-in for the maker's framework (TraderX.Core), which can't be had: tracks the tasks a page runs
// so that ActivityStatusView can show loading, loaded or failed.
namespace TraderX.Core.Shared.Client.StateManagement;

public enum ActivityState
{
    Initializing,
    Loading,
    Loaded,
    Failed
}

public interface IStateMonitor
{
    ActivityState State { get; }
    event Action StateChanged;
}

public class ActivityMonitor : IStateMonitor
{
    private int _running;

    public ActivityState State { get; private set; } = ActivityState.Initializing;
    public event Action StateChanged;

    public async Task RunTask(Task task)
    {
        await RunTask(Wrap(task));
    }

    public async Task<T> RunTask<T>(Task<T> task)
    {
        _running++;
        SetState(ActivityState.Loading);
        try
        {
            var result = await task;
            _running--;
            if (_running == 0)
            {
                SetState(ActivityState.Loaded);
            }

            return result;
        }
        catch
        {
            _running--;
            SetState(ActivityState.Failed);
            throw;
        }
    }

    private static async Task<bool> Wrap(Task task)
    {
        await task;
        return true;
    }

    private void SetState(ActivityState state)
    {
        State = state;
        StateChanged?.Invoke();
    }
}
