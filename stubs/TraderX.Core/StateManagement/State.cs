// Stand-in for the maker's framework (TraderX.Core), which can't be had: a single observable value,
// optionally kept in local storage by its StateContext.
using Blazored.LocalStorage;

namespace TraderX.Core.Shared.Client.StateManagement;

internal interface IStateBinding
{
    void Bind(ISyncLocalStorageService localStorage, string key);
}

public class State<T> : IStateBinding
{
    private T _item;
    private bool _persist;
    private ISyncLocalStorageService _localStorage;
    private string _key;

    public event Action Changed;

    public T GetItem() => _item;

    public void SetItem(T value)
    {
        _item = value;
        if (_persist)
        {
            if (value == null)
            {
                _localStorage.RemoveItem(_key);
            }
            else
            {
                _localStorage.SetItem(_key, value);
            }
        }

        Changed?.Invoke();
    }

    /// <summary>
    /// Persist(true) restores any stored value at once and stores later values.
    /// </summary>
    public void Persist(bool persist)
    {
        _persist = persist;
        if (_persist && _localStorage.ContainKey(_key))
        {
            _item = _localStorage.GetItem<T>(_key);
        }
    }

    void IStateBinding.Bind(ISyncLocalStorageService localStorage, string key)
    {
        _localStorage = localStorage;
        _key = key;
    }
}
