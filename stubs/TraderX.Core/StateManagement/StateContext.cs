// Stand-in for the maker's framework (TraderX.Core), which can't be had: binds the State<T> properties
// of a subclass to local storage under "TypeName.PropertyName".
using Blazored.LocalStorage;
using TraderX.Core.Shared.Serialization;

namespace TraderX.Core.Shared.Client.StateManagement;

public abstract class StateContext
{
    protected StateContext(ISyncLocalStorageService localStorage, ICookieStorage cookieStorage)
    {
        // Property initialisers of the subclass have already run, so the State<T> instances exist.
        foreach (var property in GetType().GetProperties())
        {
            if (property.GetValue(this) is IStateBinding state)
            {
                state.Bind(localStorage, $"{GetType().Name}.{property.Name}");
            }
        }
    }
}
