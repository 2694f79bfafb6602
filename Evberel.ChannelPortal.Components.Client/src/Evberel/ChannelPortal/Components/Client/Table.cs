/*
 * Renders a sortable, selectable table of T through a RenderTreeBuilder. On initialization it
 * checks the required parameters, builds columns from T's properties filtered by Hide and Show,
 * then loads the first page through Search. Child column components get the table through the
 * cascading value and call Register to replace or add columns, re-rendering each time. Header
 * clicks go through SortByProperty into Refresh, which stores the request and calls Search again.
 * Selection and expansion are kept as string id lists produced by IdFunc, and each selection
 * change reports the whole list through SelectedIdsChanged.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Evberel.ChannelPortal.Components.Client.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Evberel.ChannelPortal.Components.Client;

/// <summary>
/// Generic data table: columns come from T's public properties, can be hidden or overridden by
/// child TableColumn components, and rows come from the Search callback.
/// </summary>
public class Table<T> : ComponentBase where T : notnull
{
    /// <summary>
    /// SVG markup passed to the Icon component: the first marks the sorted column, and its wrapper
    /// class turns it for descending; the second marks sortable columns not currently sorted; the
    /// third is the row-menu button.
    /// </summary>
    private const string SortArrowIcon = "<g clip-path=\"url(#a)\">\r\n    <path fill=\"currentColor\" d=\"m4 12 1.41 1.41L11 7.83V20h2V7.83l5.58 5.59L20 12l-8-8-8 8Z\"/>\r\n  </g>\r\n  <defs>\r\n    <clipPath id=\"a\">\r\n      <path fill=\"currentColor\" d=\"M0 0h24v24H0z\"/>\r\n    </clipPath>\r\n  </defs>";
    private const string UnsortedIcon = "<circle cx=\"12\" cy=\"12\" r=\"2\" fill=\"currentColor\"/>";
    private const string RowMenuIcon = "<path fill=\"currentColor\" d=\"M12 16a2 2 0 1 1 0 4 2 2 0 0 1 0-4Zm0-6a2 2 0 1 1 0 4 2 2 0 0 1 0-4Zm0-6a2 2 0 1 1 0 4 2 2 0 0 1 0-4Z\"/>";

    /// <summary>
    /// Called with the current request on first load, on every Refresh and on every sort; its
    /// result replaces the rows shown. It is awaited without a catch, so an exception propagates
    /// out of the calling method.
    /// </summary>
    [Parameter]
    public Func<TableSearchRequest, Task<TableSearchResult<T>>> Search { get; set; } = default!;

    /// <summary>
    /// Property names matched exactly against PropertyName and removed from the generated columns;
    /// read only in GenerateColumns, so later changes do not alter the columns.
    /// </summary>
    [Parameter]
    public List<string> Hide { get; set; } = new List<string>();

    /// <summary>
    /// When non-empty, only generated columns named here are kept, applied after Hide; for example
    /// " Id,Name " is stored as Id and Name and read back as "Id, Name".
    /// </summary>
    [Parameter]
    public string Show
    {
        get => string.Join(", ", _show);
        // Comma-separated input; each name is trimmed, and null gives an empty list.
        set => _show = value?.Split(",").Select(p => p.Trim()).ToList() ?? new();
    }

    [Parameter]
    public bool EnableSelection { get; set; } = false;

    /// <summary>
    /// Key for selection, the selected-row class and expansion; ids are compared as strings, so two
    /// rows with the same id select and expand together.
    /// </summary>
    [Parameter]
    public Func<T, string> IdFunc { get; set; }

    [Parameter]
    public bool EnableRowMenu { get; set; } = false;

    [Parameter]
    public bool EnableStickyHeader { get; set; } = true;

    /// <summary>
    /// Rendered in an extra full-width row under each row whose id ExpandRow has added.
    /// </summary>
    [Parameter]
    public RenderFragment<T> ExpandableTemplate { get; set; }

    /// <summary>
    /// Receives the table's own list: SelectRow changes that same list in place, while
    /// SelectAllRows swaps in a new one.
    /// </summary>
    [Parameter]
    public EventCallback<List<string>> SelectedIdsChanged { get; set; }

    [Parameter]
    public RenderFragment ChildContent { get; set; }

    [Parameter]
    public RenderFragment<T> DropdownOptions { get; set; } = default!;

    /// <summary>
    /// Starts empty so a render before Search returns shows a header and no rows.
    /// </summary>
    private TableSearchResult<T> _result { get; set; } = new TableSearchResult<T>();
    private List<string> _show { get; set; } = new List<string>();
    /// <summary>
    /// Ids of selected rows; nothing in this class clears it when Refresh or a sort loads another
    /// page.
    /// </summary>
    private List<string> _selections { get; set; } = new List<string>();
    private List<string> _expandedRows { get; set; } = new List<string>();
    private List<TableColumn> _columns;
    private TableSearchRequest _request;

    /// <summary>
    /// Three states for the header checkbox: none selected is false, all rows on the page is true,
    /// any other count is null (mixed).
    /// </summary>
    private bool? _allSelected
    {
        get
        {
            // Only counts are compared, not which ids; for example 2 selected on a page of 5 rows
            // gives null.
            if (_selections.Count == 0)
                return false;
            if (_selections.Count != _result.Content.Count)
                return null;
            return true;
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Cascades this table so child TableColumn components can call Register.
        builder.OpenComponent<CascadingValue<Table<T>>>(0);
        builder.AddAttribute(1, "Value", this);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)RenderTable);
        builder.CloseComponent();
    }

    private void RenderTable(RenderTreeBuilder builder)
    {
        var headerClass = EnableStickyHeader ? "table__header--sticky" : "";

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", "overflow-x: auto");
        builder.OpenElement(2, "table");
        builder.AddAttribute(3, "class", "table");

        builder.OpenElement(4, "thead");
        builder.AddAttribute(5, "class", "table__header");
        builder.OpenElement(6, "tr");

        if (EnableSelection)
        {
            builder.OpenElement(7, "th");
            builder.AddAttribute(8, "class", headerClass);
            builder.OpenComponent<Checkbox>(9);
            builder.AddAttribute(10, "Value", _allSelected);
            // The checkbox's new value is ignored; SelectAllRows decides what to do from
            // _allSelected.
            builder.AddAttribute(11, "ValueChanged", EventCallback.Factory.Create<bool?>(this, _ => SelectAllRows()));
            builder.CloseComponent();
            builder.CloseElement();
        }

        // Header cells follow _columns order, as the body cells do, so Register replacements and
        // InsertAt decide column positions.
        foreach (var column in _columns)
        {
            builder.OpenElement(12, "th");
            builder.AddAttribute(13, "class", headerClass);
            if (column.Sortable)
            {
                builder.OpenElement(14, "button");
                builder.AddAttribute(15, "class", "table__header");
                // Each handler captures its own column, because a foreach variable is a fresh one
                // on every iteration.
                builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SortByProperty(column.PropertyName)));
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "d-flex flex-row align-content-center");
                builder.AddContent(19, column.Name);
                // Only the column named in the current request gets the arrow; flip-icon marks
                // descending and flip-icon--back ascending.
                if (_request.SortBy == column.PropertyName)
                {
                    builder.OpenElement(20, "div");
                    builder.AddAttribute(21, "class", _request.SortDirection == TableSortDirection.Descending ? "flip-icon" : "flip-icon--back");
                    builder.OpenComponent<Icon>(22);
                    builder.AddAttribute(23, "Markup", SortArrowIcon);
                    builder.CloseComponent();
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenComponent<Icon>(24);
                    builder.AddAttribute(25, "Markup", UnsortedIcon);
                    builder.CloseComponent();
                }
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(26, "div");
                builder.AddAttribute(27, "class", "table__header");
                builder.AddContent(28, column.Name);
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        if (EnableRowMenu)
        {
            builder.OpenElement(29, "th");
            builder.AddAttribute(30, "class", "last-column " + headerClass);
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(31, "tbody");
        foreach (var row in _result.Content)
        {
            builder.OpenElement(32, "tr");
            // Rows are marked selected only when IdFunc is supplied.
            builder.AddAttribute(33, "class", "table__row " + (IdFunc is not null && _selections.Contains(IdFunc(row)) ? "table__row--selected" : ""));

            if (EnableSelection)
            {
                builder.OpenElement(34, "td");
                builder.OpenComponent<Checkbox>(35);
                builder.AddAttribute(36, "Value", (bool?)_selections.Contains(IdFunc(row)));
                builder.AddAttribute(37, "ValueChanged", EventCallback.Factory.Create<bool?>(this, _ => SelectRow(row)));
                builder.CloseComponent();
                builder.CloseElement();
            }

            foreach (var column in _columns)
            {
                builder.OpenElement(38, "td");
                // Overridden columns with a template render it for the row; all others render the
                // object from GetValue as text content.
                if (column.Configuration == TableColumnConfiguration.Overriden && column.ChildContent is not null)
                    builder.AddContent(39, column.ChildContent(row));
                else
                    builder.AddContent(40, column.GetValue(row));
                builder.CloseElement();
            }

            if (EnableRowMenu)
            {
                builder.OpenElement(41, "td");
                builder.AddAttribute(42, "class", "last-column");
                builder.OpenComponent<Dropdown>(43);
                builder.AddAttribute(44, "Icon", RowMenuIcon);
                builder.AddAttribute(45, "Direction", DropdownDirection.Left);
                // DropdownOptions is called with this row, so each row's menu can offer
                // row-specific actions.
                builder.AddAttribute(46, "ChildContent", (RenderFragment)(menu => menu.AddContent(0, DropdownOptions(row))));
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.CloseElement();

            // Expansion needs both a template and IdFunc, since expanded rows are found by id.
            if (ExpandableTemplate is not null && IdFunc is not null && _expandedRows.Contains(IdFunc(row)))
            {
                builder.OpenElement(47, "tr");
                builder.AddAttribute(48, "class", "table__expandable-row");
                builder.OpenElement(49, "td");
                // colspan 100% lets the expanded cell span every column whatever their count.
                builder.AddAttribute(50, "colspan", "100%");
                builder.AddContent(51, ExpandableTemplate(row));
                builder.CloseElement();
                builder.CloseElement();
            }
        }
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();

        // Child content sits in a hidden div only so TableColumn children get created and register
        // themselves.
        builder.OpenElement(52, "div");
        builder.AddAttribute(53, "hidden");
        builder.AddContent(54, ChildContent);
        builder.CloseElement();
    }

    /// <summary>
    /// Reruns the stored request, keeping the current page and sort, for example after the data
    /// changed outside the table.
    /// </summary>
    public async Task Refresh()
    {
        await Refresh(_request);
    }

    /// <summary>
    /// Toggles: a second call on the same row collapses it. Needs IdFunc.
    /// </summary>
    public void ExpandRow(T item)
    {
        var id = IdFunc(item);
        if (_expandedRows.Contains(id))
        {
            _expandedRows.Remove(id);
            return;
        }

        _expandedRows.Add(id);
    }

    /// <summary>
    /// Parameter checks come first, so a missing IdFunc or DropdownOptions fails before any column
    /// is built or any search runs.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // Selection is tracked by id, so IdFunc is required with it.
        if (EnableSelection && IdFunc is null)
            throw new ArgumentNullException($"You must provide a way to get a unique identifier for {typeof(T).Name} via parameter '{nameof(IdFunc)}' if using '{nameof(EnableSelection)}'");

        if (EnableRowMenu && DropdownOptions is null)
            throw new ArgumentNullException($"You must provide a DropdownOptions RenderFragment via parameter 'DropdownOptions' if using 'EnableRowMenu'");

        // Columns must exist before any TableColumn child registers, since Register looks them up.
        GenerateColumns();

        // First page is the first 10 items with no sort.
        await Refresh(new TableSearchRequest{ Take = 10, Skip = 0 });
    }

    /// <summary>
    /// Reads _allSelected before replacing the list, so the choice rests on the selection as it was
    /// before the click.
    /// </summary>
    private void SelectAllRows()
    {
        // A mixed or empty selection selects every row of the current page; a full selection
        // clears it.
        if (!_allSelected.HasValue || !_allSelected.Value) 
            _selections = _result.Content.Select(IdFunc).ToList();
        else 
            _selections = new List<string>();
        // The callback is not awaited, so this method returns before the handler finishes.
        SelectedIdsChanged.InvokeAsync(_selections);
    }

    private void SelectRow(T item)
    {
        // Toggle: an id already present is removed, any other is added.
        var id = IdFunc(item);
        if (_selections.Contains(id))
            _selections.Remove(id);
        else
            _selections.Add(id);

        SelectedIdsChanged.InvokeAsync(_selections);
    }

    private async Task Refresh(TableSearchRequest request)
    {
        // The request is stored before the await, so a render during the search already shows the
        // new sort arrow.
        _request = request;
        _result = await Search(_request);
    }

    /// <summary>
    /// A new column starts descending; clicking the same column again flips between ascending and
    /// descending. Skip and Take are kept.
    /// </summary>
    private async Task SortByProperty(string property) => await Refresh(_request with
    {
        SortDirection = property != _request.SortBy
            ? TableSortDirection.Descending
            : _request.SortDirection == TableSortDirection.Ascending ? TableSortDirection.Descending : TableSortDirection.Ascending,
        SortBy = property
    });

    /// <summary>
    /// Every public property becomes a sortable column named after it; each cell looks the property
    /// up again by name when read.
    /// </summary>
    private void GenerateColumns()
    {
        var type = typeof(T);
        var properties = type.GetProperties();

        _columns = properties
            .Select(p => new TableColumn
            {
                Name = p.Name,
                PropertyName = p.Name,
                GetValue = source => type.GetProperty(p.Name).GetValue(source),
                Sortable = true,
                Configuration = TableColumnConfiguration.Generated
            })
            .ToList();


        // Hide runs before Show, so a name in both is dropped; with properties Id, Name and Price,
        // Hide ["Price"] and Show "Price, Name" leave only Name.
        if (Hide.Any())
            _columns = _columns.Where(c => !Hide.Contains(c.PropertyName)).ToList();

        if (_show.Any())
            _columns = _columns.Where(c => _show.Contains(c.PropertyName)).ToList();
    }

    /// <summary>
    /// Called by child column components during their own setup, which comes after GenerateColumns
    /// has filled _columns.
    /// </summary>
    internal void Register(TableColumn<T> column)
    {
        if (string.IsNullOrWhiteSpace(column.Name))
            throw new ArgumentNullException("You must supply a Name when using TableColumn.");

        // The alias, if given, becomes the header text, while Name still matches the property to
        // sort and replace by.
        var newColumn = new TableColumn
        {
            Configuration = TableColumnConfiguration.Overriden,
            Name = !string.IsNullOrWhiteSpace(column.Alias) ? column.Alias : column.Name,
            PropertyName = column.Name,
            Sortable = column.Sortable,
            GetValue = source => typeof(T).GetProperty(column.Name)?.GetValue(source),
            ChildContent = column.ChildContent
        };

        // A column for an existing property replaces it in place; otherwise it goes at InsertAt,
        // which must lie within the list, or at the end.
        int indexColumn = _columns.FindIndex(c => c.PropertyName == column.Name);
        // A column removed by Hide or Show is not found here, so registering it adds it again at
        // InsertAt or at the end instead of replacing it.
        if (indexColumn >= 0)
            _columns[indexColumn] = newColumn;
        else if (column.InsertAt.HasValue)
            _columns.Insert(column.InsertAt.Value, newColumn);
        else
            _columns.Add(newColumn);

        // Re-renders so the header and cells show the changed column set.
        StateHasChanged();
    }

    /// <summary>
    /// Column description shared by generated and registered columns: PropertyName is the key sent
    /// as SortBy and matched by Register, while Name is only the header text.
    /// </summary>
    internal class TableColumn
    {
        public string Name { get; set; }
        public string PropertyName { get; init; }
        /// <summary>
        /// For registered columns the lookup uses ?., so a Name that is not a property of T gives
        /// null cells rather than an exception.
        /// </summary>
        public Func<T, object?> GetValue { get; init; }
        public bool Sortable { get; init; }
        public TableColumnConfiguration Configuration { get; init; }
        public RenderFragment<T>? ChildContent { get; init; }
    }

    /// <summary>
    /// Only Overriden changes rendering, where it picks ChildContent over GetValue; the other
    /// values render the same way.
    /// </summary>
    internal enum TableColumnConfiguration
    {
        Generated = 0,
        Overriden = 1,
        Internal = 2
    }
}
