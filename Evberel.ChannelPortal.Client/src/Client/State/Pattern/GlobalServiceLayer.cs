/*
 * Keeps one shared registry of callbacks keyed by string and dispatches published stores to them.
 * Enum keys look like "TypeName.MemberName" and store keys are a type's full name, so the two
 * kinds of subscription sit in one dictionary but do not collide. Services register themselves
 * here as providers under their store type, and watcher components read the current store through
 * GetProvider. Subscribe and Unsubscribe must be called with the same callback instance and key
 * for removal to match.
 */
using Microsoft.Extensions.Logging;

namespace Evberel.ChannelPortal.Client.State.Pattern;

public class GlobalServiceLayer
{
    private readonly ILogger<GlobalServiceLayer> _logger;
    /// <summary>
    /// Per instance, unlike the callback registry; Dictionary.Add throws if a second provider
    /// registers the same type.
    /// </summary>
    private readonly Dictionary<Type, IService<IStore>> _providers = new();
    public GlobalServiceLayer(ILogger<GlobalServiceLayer> logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// Static, so every GlobalServiceLayer instance reads and writes the same lists, and callbacks
    /// stay until they are explicitly unsubscribed.
    /// </summary>
    private static readonly Dictionary<string, List<Action<IStore>>> _registeredCallbacks =
        new Dictionary<string, List<Action<IStore>>>();


    public void Subscribe(Action<IStore> callback, params Enum[] enumActions)
    {
        foreach (var enumAction in enumActions)
        {
            Subscribe(enumAction, callback);
        }
    }
    public void Unsubscribe(Action<IStore> callback, params Enum[] enumActions)    
    {
        foreach (var enumAction in enumActions)
        {
            Unsubscribe(enumAction, callback);
        }
    }

    public void RegisterProvider(Type type, IService<IStore> provider)
    {
        _providers.Add(type, provider); 
    }

    public IService<IStore> GetProvider(Type type)
    {
        if(!_providers.ContainsKey(type))
            throw new Exception($"No Store Provider for {type}.");
        
        return _providers[type];
    }
    
    // Subscribe to an Enum
    private void Subscribe(Enum enumAction, Action<IStore> callback)
    {
        var name = GetEnumName(enumAction);
        if(callback is null)
            throw new ArgumentNullException(nameof(callback));
        
        if (!_registeredCallbacks.ContainsKey(name))
            _registeredCallbacks.Add(name, new List<Action<IStore>>());
        
        // Adding the same callback twice stores it twice, so it runs twice per publish;
        // List.Remove takes out only one occurrence.
        _registeredCallbacks[name].Add(callback);
    }
    
    // Unsubscribe to an enum    
    private void Unsubscribe(Enum enumAction, Action<IStore> callback)
    {
        var name = GetEnumName(enumAction);
        if(callback is null)
            throw new ArgumentNullException(nameof(callback));
        
        // Throws only when nothing was ever subscribed under this key; removing a callback missing
        // from an existing list does nothing.
        if (!_registeredCallbacks.ContainsKey(name))
            throw new ArgumentNullException("Registered callbacks does not have " + name);
        
        _registeredCallbacks[name].Remove(callback);
    }

    // Subscribe to an event
    public void Subscribe(Action<IStore> callback, Type storeType)
    {
        // Matches Publish(IStore) only when the published instance's runtime type is exactly this
        // type, since that side uses GetType().FullName.
        var name = GetStoreName(storeType);
        
        if (!_registeredCallbacks.ContainsKey(name))
            _registeredCallbacks.Add(name, new List<Action<IStore>>());
        
        _registeredCallbacks[name].Add(callback);
    }
    
    // Unsubscribe to an event
    public void Unsubscribe(Action<IStore> callback, Type storeType)
    {
        var name = GetStoreName(storeType);
        
        if(callback is null)
            throw new ArgumentNullException(nameof(callback));
        
        if (!_registeredCallbacks.ContainsKey(name))
            throw new ArgumentNullException("Registered callbacks does not have " + name);
        
        _registeredCallbacks[name].Remove(callback);
    }
    
    // Publish an event
    public void Publish(IStore storeState, params Enum[] enumValues)
    {
        foreach (var enumValue in enumValues)
        {
            Publish(enumValue, storeState);
        }
    }

    public void Publish(params IStore[] storeStates)
    {
        foreach (var storeState in storeStates)
        {
            Publish(storeState);
        }
    }
    
    public void Publish(IStore storeState)
    {
        var name = GetStoreName(storeState);
        
        if(_registeredCallbacks.ContainsKey(name))
            _registeredCallbacks[name].ToList().ForEach(e=>e(storeState));
    }

    // Invoke callbacks registered to this Enum type
    private void Publish(Enum enumValue, IStore eventData)
    {
        var name = GetEnumName(enumValue);
        
        if(_registeredCallbacks.ContainsKey(name))
            _registeredCallbacks[name].ToList().ForEach(e=>e(eventData));
    }

    private string GetEnumName(Enum enumValue)
    {
        // For an enum Color with value Red this yields "Color.Red"; a value with no defined name
        // gives null from GetName and so "Color.".
        return enumValue.GetType().Name + "." + Enum.GetName(enumValue.GetType(), enumValue);
    }    
   
    private string GetStoreName(IStore store)
    {
        return store.GetType().FullName;
    }
    private string GetStoreName(Type storeType)
    {
        return storeType.FullName;
    }
   
}
