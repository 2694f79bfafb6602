namespace Evberel.ChannelPortal.Client.Services;

/// <summary>
/// The breadcrumb trail as (localized page title, URI) pairs; pages add themselves and the sidebar
/// clears it.
/// </summary>
public class BreadcrumbsHandler
{
    private readonly List<KeyValuePair<string, string>> _items = new();

    /// <summary>
    /// A title already in the trail cuts the trail back to that entry, so revisiting a page does
    /// not grow it.
    /// </summary>
    public void Add(KeyValuePair<string, string> item)
    {
        var index = _items.FindIndex(i => i.Key == item.Key);
        if (index >= 0)
        {
            _items.RemoveRange(index, _items.Count - index);
        }

        _items.Add(item);
    }

    /// <summary>
    /// Replaces the URI of the entry with the same title.
    /// </summary>
    public void Update(KeyValuePair<string, string> item)
    {
        var index = _items.FindIndex(i => i.Key == item.Key);
        if (index >= 0)
        {
            _items[index] = item;
        }
    }

    public List<KeyValuePair<string, string>> List() => _items;

    public void Clear() => _items.Clear();
}
