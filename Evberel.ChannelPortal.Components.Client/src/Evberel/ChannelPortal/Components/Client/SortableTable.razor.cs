/*
 * Adapts an in-memory list to the Table<T> component, which asks for rows through the Search
 * function passed to it. Search sorts Items by the requested property and direction and returns
 * every row, while the other parameters are forwarded unchanged. A reference to the rendered table
 * is captured so Update can refresh it, and each new parameter set triggers that refresh.
 */
using Evberel.ChannelPortal.Components.Client.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Evberel.ChannelPortal.Components.Client;

public class SortableTable<T> : ComponentBase
{
    [Parameter]
    public List<T> Items { get; set; } = default!;

    [Parameter]
    public bool EnableSelection { get; set; } = default!;

    [Parameter]
    public Func<T, string>? IdFunc { get; set; } = default!;

    [Parameter]
    public bool EnableRowMenu { get; set; } = default!;

    [Parameter]
    public RenderFragment<T>? ExpandableTemplate { get; set; } = default!;

    [Parameter]
    public RenderFragment ChildContent { get; set; } = default!;

    [Parameter]
    public EventCallback<List<string>> SelectedIdsChanged { get; set; } = default!;

    [Parameter]
    public RenderFragment<T>? DropdownOptions { get; set; } = default!;

    [Parameter]
    public List<string> Hide { get; set; } = default!;

    public Table<T>? InternalTable { get; private set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Table<T>>(0);
        builder.AddAttribute(1, "Search", new Func<TableSearchRequest, Task<TableSearchResult<T>>>(Search));
        builder.AddAttribute(2, "EnableSelection", EnableSelection);
        builder.AddAttribute(3, "IdFunc", IdFunc);
        builder.AddAttribute(4, "EnableRowMenu", EnableRowMenu);
        builder.AddAttribute(5, "SelectedIdsChanged", EventCallback.Factory.Create(this, SelectedIdsChanged));
        builder.AddAttribute(6, "DropdownOptions", DropdownOptions);
        builder.AddAttribute(7, "ExpandableTemplate", ExpandableTemplate);
        builder.AddAttribute(8, "ChildContent", ChildContent);
        builder.AddAttribute(9, "Hide", Hide);
        // The reference is set only once the table has rendered, so on the first
        // OnParametersSetAsync InternalTable is still null and Update does nothing;
        // ToggleRowExpansion must not be called before that first render.
        builder.AddComponentReferenceCapture(10, table => InternalTable = (Table<T>)table);
        builder.CloseComponent();
    }

    public async Task Update()
    {
        if (InternalTable != null)
            await InternalTable.Refresh();
    }

    public void ToggleRowExpansion(T item)
    {
        InternalTable!.ExpandRow(item);
    }

    protected override async Task OnParametersSetAsync()
    {
        await Update();
    }

    /// <summary>
    /// Only SortBy and SortDirection are read from the request. SortBy must name a public property
    /// of T whose values are mutually comparable, and any direction other than Ascending sorts
    /// descending. Example: three items with SortBy "Name" and Ascending give the three rows
    /// ordered by Name and TotalElements 3. A blank SortBy keeps the original order, and null Items
    /// yield an empty list with TotalElements 0.
    /// </summary>
    private async Task<TableSearchResult<T>> Search(TableSearchRequest request)
    {
        var returnValue = Items;

        if (!string.IsNullOrWhiteSpace(request.SortBy))
            returnValue =
                request.SortDirection == TableSortDirection.Ascending
                    ? returnValue?.OrderBy(
                        rowItem => typeof(T).GetProperty(request.SortBy)!.GetValue(rowItem)!
                    ).ToList()
                    : returnValue?.OrderByDescending(
                        rowItem => typeof(T).GetProperty(request.SortBy)!.GetValue(rowItem)!
                    ).ToList();

        return new TableSearchResult<T>
        {
            TotalElements = Items is null ? 0 : Items.Count,
            Content = returnValue ?? new List<T>()
        };
    }
}
