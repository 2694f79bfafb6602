/*
 * Defines the loading lifecycle shared by stores and the services that own them. A service built
 * on ServiceBase registers itself as the provider for its store type when constructed, keeps the
 * current store in _state, and wraps work in Run or RunAsync. Those methods replace _state with a
 * fresh store from SetState for Loading, then Loaded or Failed, and publish each one so store
 * watchers re-render.
 */
using Microsoft.Extensions.Logging;

namespace Evberel.ChannelPortal.Client.State.Pattern;

public enum StoreState
{
    Begin,
    Loading,
    Loaded,
    Failed
}


public interface IStore
{
    StoreState StoreState { get; init; }
    /// <summary>
    /// Begin and Loading both count as loading; as a default interface member it is reachable only
    /// through an IStore-typed reference.
    /// </summary>
    public bool IsLoading { get => StoreState == StoreState.Begin|| StoreState == StoreState.Loading; }
}

public interface IService<out T> where T :IStore
{
    /// <summary>
    /// Maps a status to the new store value; watchers pick what to show from the StoreState of
    /// whatever this returns.
    /// </summary>
    public Func<StoreState, T> SetState { get; }
    public new T StoreState { get; }
}


public abstract class ServiceBase<T> : IService<T> where T : IStore, new()
{
    protected T _state;
    protected readonly GlobalServiceLayer _serviceLayer;

    public ServiceBase(GlobalServiceLayer serviceLayer)
    {
        _serviceLayer = serviceLayer;
        // Registration in the constructor means constructing a second service for the same store
        // type throws from Dictionary.Add.
        _serviceLayer.RegisterProvider(typeof(T), (IService<IStore>)this);
        // Starts as Loaded rather than Begin, so a watcher that appears before any Run shows the
        // loaded content at once.
        _state = new T(){StoreState = Pattern.StoreState.Loaded};
    }

    public abstract Func<StoreState, T> SetState { get; }
    public T StoreState => _state;

    /// <summary>
    /// Sends the current store to enum subscribers such as EventWatcher without changing its
    /// status.
    /// </summary>
    protected void Publish(params Enum[] enumValues)
    {
        _serviceLayer.Publish(_state, enumValues);
    }
    
    /// <summary>
    /// Publishes Loading, runs the work, then publishes Loaded. If the work throws, Failed is
    /// published instead and the exception goes on to the caller.
    /// </summary>
    protected void Run(Action expression)
    {
        _state = SetState.Invoke(Pattern.StoreState.Loading);
        _serviceLayer.Publish(_state);
        try
        {
            expression();
        }
        catch
        {
            _state = SetState.Invoke(Pattern.StoreState.Failed);
            _serviceLayer.Publish(_state);
            throw;
        }
        _state = SetState.Invoke(Pattern.StoreState.Loaded);
        _serviceLayer.Publish(_state);
    }
    /// <summary>
    /// The Loading publish runs before the first await, so subscribers see it before the work
    /// starts; a thrown or faulted task leaves Failed published and the returned task faulted.
    /// </summary>
    protected async Task RunAsync(Func<Task> expression)
    {
        _state = SetState.Invoke(Pattern.StoreState.Loading);
        _serviceLayer.Publish(_state);
        try
        {
            await expression();
        }
        catch
        {
            _state = SetState.Invoke(Pattern.StoreState.Failed);
            _serviceLayer.Publish(_state);
            throw;
        }
        _state = SetState.Invoke(Pattern.StoreState.Loaded);
        _serviceLayer.Publish(_state);
    }

    protected T2 Run<T2>(Func<T2> expression)
    {
        _state = SetState.Invoke(Pattern.StoreState.Loading);
        _serviceLayer.Publish(_state);
        T2 result;
        try
        {
            result = expression();
        }
        catch
        {
            _state = SetState.Invoke(Pattern.StoreState.Failed);
            _serviceLayer.Publish(_state);
            throw;
        }
        _state = SetState.Invoke(Pattern.StoreState.Loaded);
        _serviceLayer.Publish(_state);
        // The caller gets the result only after Loaded has been published.
        return result;
    }
    
    protected async Task<T2> RunAsync<T2>(Func<Task<T2>> expression)
    {
        _state = SetState.Invoke(Pattern.StoreState.Loading);
        _serviceLayer.Publish(_state);
        T2 result;
        try
        {
            result = await expression();
        }
        catch
        {
            _state = SetState.Invoke(Pattern.StoreState.Failed);
            _serviceLayer.Publish(_state);
            throw;
        }
        _state = SetState.Invoke(Pattern.StoreState.Loaded);
        _serviceLayer.Publish(_state);
        return result;
    }
}
