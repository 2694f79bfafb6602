using Microsoft.AspNetCore.Components;
#nullable enable

namespace Evberel.ChannelPortal.Components.Client;

public partial class SimpleTableColumn<TItem>
{
    [Parameter]
    public RenderFragment<TItem>? ChildContent { get; set; }

    [Parameter, EditorRequired]
    public string Name { get; set; } = null!;

    [Parameter]
    public string? DisplayName { get; set; }

    [Parameter]
    public string? Alignment { get; set; }

    [Parameter]
    public string? InsertAfterColumn { get; set; }

    [Parameter]
    public bool DisableSort { get; set; }

    /// <summary>
    /// Gets or sets the owning SimpleTable.
    /// </summary>
    [CascadingParameter]
    public SimpleTable<TItem> Table { get; set; } = null!;

    /// <summary>
    /// Registers once, on first initialization. It needs an enclosing SimpleTable of the same TItem;
    /// otherwise Table stays null and Register throws.
    /// </summary>
    protected override void OnInitialized()
    {
        Table.Register(this);

        base.OnInitialized();
    }
}
