/*
 * Describes one column of a Table<T> and registers itself with the cascaded table once, when
 * initialized, so it must sit inside a table of the same T.
 */
using Microsoft.AspNetCore.Components;

namespace Evberel.ChannelPortal.Components.Client;

public class TableColumn<T> : ComponentBase
{
    [CascadingParameter]
    public Table<T> Table { get; set; } = default!;

    [Parameter, EditorRequired]
    public string Name { get; set; } = default!;

    [Parameter]
    public string? Alias { get; set; } = default!;

    [Parameter]
    public bool Sortable { get; set; } = default!;

    [Parameter]
    public int? InsertAt { get; set; } = default!;

    [Parameter]
    public RenderFragment<T>? ChildContent { get; set; } = default!;

    protected override void OnInitialized()
    {
        Table.Register(this);
    }
}
