// Stand-in for the maker's framework (TraderX.Core), which can't be had: tracks the tasks a page runs
// so that ActivityStatusView can show loading, loaded or failed. A monitor is initializing until it runs
// a task; one that runs nothing while its page loads (an update monitor) is loaded once that load ends.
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
    private static int _finishedRuns;
    private readonly int _finishedRunsAtStart = _finishedRuns;
    private ActivityState _state = ActivityState.Initializing;
    private int _running;

    public ActivityState State => _state == ActivityState.Initializing && _finishedRuns != _finishedRunsAtStart ? ActivityState.Loaded : _state;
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
            _finishedRuns++;
            if (_running == 0)
            {
                SetState(ActivityState.Loaded);
            }

            return result;
        }
        catch
        {
            _running--;
            _finishedRuns++;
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
        _state = state;
        StateChanged?.Invoke();
    }
}
