/*
 * Renders an ordered breadcrumb list from key/value pairs, using the key as link text and the
 * value as its href. The entry whose value equals the last pair's value is shown as the current
 * page and has no href.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Evberel.ChannelPortal.Components.Client;

public class Breadcrumbs : ComponentBase
{
    [Parameter] public List<KeyValuePair<string, string>> Items { get; set; }

    /// <summary>
    /// Set only in OnInitialized, from the Items given at that point.
    /// </summary>
    private string _lastItem = string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "ol");
        builder.AddAttribute(1, "class", "breadcrumb");
        if (Items != null)
        {
            foreach (var item in Items)
            {
                builder.OpenElement(2, "li");
                // Compared by value, so any earlier entry that shares the last entry's value is
                // also shown as current.
                builder.AddAttribute(3, "class", "breadcrumb-item " + (item.Value == _lastItem ? "active" : string.Empty));
                builder.AddAttribute(4, "aria-current", item.Value == _lastItem ? "page" : null);
                if (item.Value == _lastItem)
                {
                    builder.OpenElement(5, "a");
                    builder.AddAttribute(6, "style", "text-decoration:none;");
                    builder.AddContent(7, item.Key);
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(8, "a");
                    builder.AddAttribute(9, "style", "text-decoration:none;");
                    builder.AddAttribute(10, "href", item.Value);
                    builder.AddContent(11, item.Key);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
        }
        builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        // With no items this stays empty. An empty list gives a default pair whose null Value also
        // falls back to empty.
        _lastItem = Items?.LastOrDefault().Value ?? string.Empty;
        base.OnInitialized();
    }
}
