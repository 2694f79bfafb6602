/*
 * Renders a generic HTML table whose columns come from the public properties of TItem, plus extra
 * or overriding columns that child components register through the cascaded table instance. Sort
 * state is read from the page URL at start and on every navigation, and a header click writes a
 * new sort column or direction back into the query string, so the URL holds the sort state. Rows
 * can carry highlight data that tints the row and flags single cells with a message. When
 * SelectableItems is set, row and header checkboxes keep a list of ids made by IdFunc and report
 * it through SelectedIdsChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Humanizer;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Evberel.ChannelPortal.ViewModel.Shared.Models.Table;

namespace Evberel.ChannelPortal.Components.Client;

/// <summary>
/// Lets components nested in ChildContent infer TItem from this table instead of stating it
/// themselves.
/// </summary>
[CascadingTypeParameter(nameof(TItem))]
public class SimpleTable<TItem> : ComponentBase, IDisposable
{
    /// <summary>
    /// SVG markup for the Icon shown only in the header of the currently sorted column; the header
    /// wraps it in a flip class when the direction is "Desc".
    /// </summary>
    private const string SortArrowIconMarkup =
        "<g clip-path=\"url(#a)\">\r\n    <path fill=\"currentColor\" d=\"m4 12 1.41 1.41L11 7.83V20h2V7.83l5.58 5.59L20 12l-8-8-8 8Z\"/>\r\n  </g>\r\n  <defs>\r\n    <clipPath id=\"a\">\r\n      <path fill=\"currentColor\" d=\"M0 0h24v24H0z\"/>\r\n    </clipPath>\r\n  </defs>";

    private const string SortPlaceholderIconMarkup =
        "<circle cx=\"22\" cy=\"12\" r=\"2\" fill=\"currentColor\"/>";

    /// <summary>
    /// SVG markup for the Icon placed before the content of a highlighted cell.
    /// </summary>
    private const string HighlightFlagIconMarkup =
        "<path d=\"M10.11 2.38074L9.70996 0.380737H0.709961V17.3807H2.70996V10.3807H8.30996L8.70996 12.3807H15.71V2.38074H10.11Z\" fill=\"currentColor\"/>";

    [Parameter]
    public IEnumerable<TItem> Items { get; set; }

    [Parameter]
    public RenderFragment ChildContent { get; set; }

    [Parameter]
    public bool SelectableItems { get; set; }

    /// <summary>
    /// Comma separated column names to display; empty or whitespace shows every column, as
    /// ShouldShowColumn decides.
    /// </summary>
    [Parameter]
    public string Show { get; set; } = string.Empty;

    [Parameter]
    public bool DisableClickableHeaders { get; set; }

    [Parameter]
    public bool FixedWidth { get; set; }

    /// <summary>
    /// BuildRenderTree calls this once per row on every render and reads ColumnHighlights from the
    /// result, both to tint the row and to find flagged cells.
    /// </summary>
    [Parameter]
    public Func<TItem, TableRowHighlight> HighlightItem { get; set; } = item => new TableRowHighlight();

    /// <summary>
    /// Rows for which this returns true get a disabled checkbox and are left out of select-all and
    /// out of the count behind _allSelected.
    /// </summary>
    [Parameter]
    public Func<TItem, bool> DisableRowSelectionFunc { get; set; } = _ => false;

    [Inject]
    private NavigationManager _navigationManager { get; set; }

    /// <summary>
    /// Needed whenever SelectableItems is true, because each row's checkbox and every selection
    /// change call it to get the row's id.
    /// </summary>
    [Parameter]
    public Func<TItem, string> IdFunc { get; set; }

    [Parameter]
    public EventCallback<List<string>> SelectedIdsChanged { get; set; }

    /// <summary>
    /// Ids of selected rows, toggled by SelectRow and replaced wholesale by SelectAllRows and
    /// ClearSelection.
    /// </summary>
    private List<string> _selections = new List<string>();

    /// <summary>
    ///     Determines the state of the 'check all' checkbox:
    ///     null: Indeterminate - some rows are selected
    ///     false: no rows are selected
    ///     true: All rows are selected
    /// </summary>
    private bool? _allSelected
    {
        get
        {
            if (_selections.Count == 0)
                return false;

            // Example: five items with one disabled gives four selectable rows; four selections
            // returns true, two returns null.
            if (_selections.Count != Items.Where(i => !DisableRowSelectionFunc(i)).Count())
                return null;
            
            return true;
        }
    }

    /// <summary>
    /// Every column in display order: property columns from GenerateColumns first, then registered
    /// extra columns appended or inserted by Register.
    /// </summary>
    private List<SimpleTableColumn> _columns = new List<SimpleTableColumn>();

    /// <summary>
    /// Latest registration per column name, looked up by name for display name, alignment, sort
    /// disabling and custom cell content.
    /// </summary>
    private List<SimpleTableColumn<TItem>> _columnOverrideInformation = new List<SimpleTableColumn<TItem>>();

    /// <summary>
    /// Sort column and direction ("Asc" or "Desc") as read from the URL; null when the URL carries
    /// none.
    /// </summary>
    private string _sortBy;

    private string _sortDirection;

    private int _pageSize;

    private int _totalElements;

    /// <summary>
    /// Recomputed on each access, so the header and every row filter _columns against Show again.
    /// </summary>
    private List<SimpleTableColumn> _columnsToShow =>
        _columns.Where(c => ShouldShowColumn(c.ColumnName)).ToList();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The numbers passed to the builder let Blazor diff renders; each must stay constant for
        // its call site. ChildContent is rendered inside a cascading value of this instance, ahead
        // of the table, so nested column components can reach Register.
        builder.OpenComponent<CascadingValue<SimpleTable<TItem>>>(0);
        builder.AddAttribute(1, "Value", this);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(childBuilder => childBuilder.AddContent(3, ChildContent)));
        builder.CloseComponent();

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "style", "overflow-x: auto");
        builder.OpenElement(8, "table");
        builder.AddAttribute(9, "class", "simple-table " + (FixedWidth ? "simple-table__fixed" : ""));

        builder.OpenElement(11, "thead");
        builder.AddAttribute(12, "class", "simple-table__header");
        builder.OpenElement(14, "tr");
        if (SelectableItems)
        {
            builder.OpenElement(16, "td");
            builder.OpenComponent<BasicCheckbox>(18);
            builder.AddAttribute(19, "Value", _allSelected);
            builder.AddAttribute(20, "ValueChanged", EventCallback.Factory.Create<bool?>(this, _ => SelectAllRows()));
            builder.CloseComponent();
            builder.CloseElement();
        }

        foreach (var column in _columnsToShow)
        {
            builder.OpenElement(21, "th");
            builder.OpenElement(23, "button");
            builder.AddAttribute(24, "class", "simple-table__header");
            // A header button is disabled when headers are turned off for the whole table or the
            // column's registration sets DisableSort.
            builder.AddAttribute(25, "disabled", DisableClickableHeaders || IsColumnSortDisabled(column));
            builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleSortBy(column.ColumnName)));
            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "d-flex flex-row align-items-center gap-2 " + GetColumnAlignmentClass(column, true));

            builder.OpenComponent<Text>(31);
            builder.AddAttribute(32, "DisableMargin", true);
            builder.AddAttribute(33, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(34, GetColumnDisplayName(column))));
            builder.CloseComponent();

            // With clickable headers, the sorted column shows the arrow and every other column
            // shows the placeholder icon.
            if (!DisableClickableHeaders)
            {
                if (_sortBy == column.ColumnName)
                {
                    builder.OpenElement(35, "div");
                    builder.AddAttribute(36, "class", _sortDirection == "Desc" ? "simple-table__header--flip" : "");
                    builder.OpenComponent<Icon>(38);
                    builder.AddAttribute(39, "Markup", SortArrowIconMarkup);
                    builder.CloseComponent();
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(40, "div");
                    builder.AddAttribute(41, "class", "simple-table__header--sort-placeholder");
                    builder.OpenComponent<Icon>(43);
                    builder.AddAttribute(44, "Markup", SortPlaceholderIconMarkup);
                    builder.CloseComponent();
                    builder.CloseElement();
                }
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(46, "tbody");
        foreach (var item in Items)
        {
            var highlight = HighlightItem(item);

            builder.OpenElement(48, "tr");
            builder.AddAttribute(49, "class", "simple-table__row");
            // A row is tinted as soon as any of its cells has a highlight entry.
            builder.AddAttribute(50, "style", StyleForHighlight(highlight.ColumnHighlights.Any()));

            if (SelectableItems)
            {
                builder.OpenElement(52, "td");
                builder.OpenComponent<BasicCheckbox>(54);
                // Cast to bool? to match the nullable Value the header checkbox also uses for its
                // indeterminate state.
                builder.AddAttribute(55, "Value", (bool?)_selections.Contains(IdFunc(item)));
                builder.AddAttribute(56, "ValueChanged", EventCallback.Factory.Create<bool?>(this, _ => SelectRow(item)));
                builder.AddAttribute(57, "Disabled", DisableRowSelectionFunc(item));
                builder.CloseComponent();
                builder.CloseElement();
            }

            foreach (var column in _columnsToShow)
            {
                // Only the first highlight entry naming this column is used; later entries for the
                // same column are ignored.
                var columnHighlightInfo =
                    highlight.ColumnHighlights.FirstOrDefault(c => c.ColumnName == column.ColumnName);

                builder.OpenElement(58, "td");
                builder.AddAttribute(59, "class", GetColumnAlignmentClass(column, false));

                if (columnHighlightInfo != null)
                {
                    builder.OpenElement(61, "div");
                    builder.AddAttribute(62, "class", "d-flex flex-row align-items-center");

                    builder.OpenElement(64, "span");
                    builder.AddAttribute(65, "class", "evberel-text--danger");
                    builder.OpenComponent<Icon>(67);
                    builder.AddAttribute(68, "Markup", HighlightFlagIconMarkup);
                    builder.AddAttribute(69, "Size", 16);
                    builder.CloseComponent();
                    builder.CloseElement();

                    // Between the flag and the message the cell shows either the registered custom
                    // content or the plain value.
                    if (HasContentOverride(column))
                    {
                        builder.AddContent(70, RenderColumn(column, item));
                    }
                    else
                    {
                        builder.OpenElement(71, "span");
                        builder.OpenComponent<Text>(73);
                        builder.AddAttribute(74, "DisableMargin", true);
                        // For property columns GetValue reads the property through reflection, and
                        // AddContent renders the result as text.
                        builder.AddAttribute(75, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(76, column.GetValue(item))));
                        builder.CloseComponent();
                        builder.CloseElement();
                    }

                    builder.OpenElement(77, "span");
                    builder.AddAttribute(78, "class", "evberel-text--danger ms-2");
                    builder.OpenComponent<Text>(80);
                    builder.AddAttribute(81, "DisableMargin", true);
                    builder.AddAttribute(82, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(83, columnHighlightInfo.HighlightMessage)));
                    builder.CloseComponent();
                    builder.CloseElement();

                    builder.CloseElement();
                }
                else if (HasContentOverride(column))
                {
                    builder.AddContent(84, RenderColumn(column, item));
                }
                else
                {
                    builder.OpenElement(85, "span");
                    builder.OpenComponent<Text>(87);
                    builder.AddAttribute(88, "DisableMargin", true);
                    builder.AddAttribute(89, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(90, column.GetValue(item))));
                    builder.CloseComponent();
                    builder.CloseElement();
                }

                builder.CloseElement();
            }

            builder.CloseElement();
        }
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        // Subscribing first and then calling the handler with null arguments reads the sort state
        // already in the URL. GenerateColumns runs here, before ChildContent renders and calls
        // Register, so property columns exist when a registered column looks up InsertAfterColumn.
        _navigationManager.LocationChanged += HandleLocationChanged;
        HandleLocationChanged(null, null);
        GenerateColumns();
        base.OnInitialized();
    }

    private void GenerateColumns()
    {
        // Column order follows the order reflection returns the properties in.
        var properties = typeof(TItem).GetProperties();
        foreach (var property in properties)
        {
            _columns.Add(new SimpleTableColumn
            {
                ColumnName = property.Name,
                DisplayName = property.Name.Humanize(LetterCasing.Title),
                GetValue = item => property.GetValue(item)
            });
        }
        StateHasChanged();
    }

    private bool HasContentOverride(SimpleTableColumn column)
    {
        var columnOverrideInfo =
            _columnOverrideInformation.FirstOrDefault(c => c.Name == column.ColumnName);
        // A registration counts as custom content only if it has ChildContent; one that only sets
        // DisplayName or Alignment still renders the plain value.
        return columnOverrideInfo?.ChildContent != null;
    }
    
    private bool IsColumnSortDisabled(SimpleTableColumn column)
    {
        var columnOverrideInfo =
            _columnOverrideInformation.FirstOrDefault(c => c.Name == column.ColumnName);
        return columnOverrideInfo?.DisableSort ?? false;
    }

    private RenderFragment RenderColumn(SimpleTableColumn column, TItem value)
    {
        var columnOverrideInfo =
            _columnOverrideInformation.First(c => c.Name == column.ColumnName);

        return columnOverrideInfo.ChildContent?.Invoke(value);
    }

    private string GetColumnDisplayName(SimpleTableColumn column)
    {
        var columnOverrideInfo =
            _columnOverrideInformation.FirstOrDefault(c => c.Name == column.ColumnName);

        // A registered DisplayName wins; a null one falls back to the humanized property name.
        return columnOverrideInfo?.DisplayName ?? column.DisplayName;
    }

    private string GetColumnAlignmentClass(SimpleTableColumn column, bool isHeader = false)
    {
        var columnOverrideInfo =
            _columnOverrideInformation.FirstOrDefault(c => c.Name == column.ColumnName);

        // Example: "right" gives justify-content-end on the header's flex div and text-end on body
        // cells; "top" affects only body cells; any other value or null gives no class.
        return (columnOverrideInfo?.Alignment ?? column.Alignment) switch
        {
            "right" => isHeader ? "justify-content-end" : "text-end",
            "center" => isHeader ? "justify-content-center" : "text-center",
            "top" => isHeader ? "" : "align-top",
            _ => ""
        };
    }

    private void HandleLocationChanged(object sender, LocationChangedEventArgs args)
    {
        (_, _, var sortBy, var sortDirection) = _navigationManager.GetSearchParametersFromUrl();

        _sortBy = sortBy;
        _sortDirection = sortDirection;
        // Re-renders so the header arrow follows the URL; also runs once from OnInitialized with
        // null arguments.
        StateHasChanged();
    }

    private void HandleSortBy(string sortBy)
    {
        var queryParameters = new Dictionary<string, object>();
        // Example: sorted by "Name" ascending, clicking Name sets "Desc"; clicking Price sets
        // Price ascending. A null direction on the same column becomes "Asc".
        if (_sortBy == sortBy)
        {
            var newDirection = _sortDirection == "Asc" ? "Desc" : "Asc";
            queryParameters.Add(SearchExtensions.SortDirectionKey, newDirection);
        }
        else
        {
            queryParameters.Add(SearchExtensions.SortUrlKey, sortBy);
            queryParameters.Add(SearchExtensions.SortDirectionKey, "Asc");
        }
        // Only the URL changes here; the resulting LocationChanged event runs
        // HandleLocationChanged, which updates the fields and re-renders. Parameters not in the
        // dictionary, such as the sort key when only the direction changes, stay in the URL.
        _navigationManager.NavigateTo(_navigationManager.GetUriWithQueryParameters(queryParameters));
    }
    
    private bool ShouldShowColumn(string columnName)
    {
        if (string.IsNullOrWhiteSpace(Show))
            return true;

        // Example: Show "Name,Price" displays those two columns; entries are compared exactly and
        // case-sensitively without trimming, so "Name, Price" matches only Name.
        var columnsSplit = Show.Split(',').ToList();
        return columnsSplit.Contains(columnName);
    }

    /// <summary>
    /// Called by child column components that received this table as a cascading value; a new
    /// registration replaces any earlier one with the same name.
    /// </summary>
    internal void Register(SimpleTableColumn<TItem> column)
    {
        // Ensure the latest overriden content is used.
        _columnOverrideInformation.RemoveAll(c => c.Name == column.Name);
        _columnOverrideInformation.Add(column);

        // If this is a new column, and not one that exists in the object just add it to the end
        var availableColumns = typeof(TItem).GetProperties().Select(p => p.Name);
        // A registration named after a TItem property only overrides that column; any other name
        // becomes a new column carrying the registration's DisableSort.
        if (!availableColumns.Contains(column.Name))
        {
            var newColumn = new SimpleTableColumn
            {
                ColumnName = column.Name,
                DisableSort = column.DisableSort,
                DisplayName = column.Name.Humanize(LetterCasing.Title),
                GetValue = (_) => column.ChildContent
            };

            // If no column has the InsertAfterColumn name, FindIndex returns -1, so the new column
            // is inserted at index 0, first in the table.
            if (column.InsertAfterColumn != null)
                // Insert the column after the specified column
                _columns.Insert(
                    _columns.FindIndex(c => c.ColumnName == column.InsertAfterColumn) + 1, 
                    newColumn);
            else
                _columns.Add(newColumn);
        }
        
        StateHasChanged();
    }

    private string StyleForHighlight(bool shouldHighlight)
    {
        if (!shouldHighlight)
            return string.Empty;

        return "background-color:mistyrose;box-shadow: inset 0.25rem 0px 0px 0px red;";
    }

    private void SelectRow(TItem item)
    {
        // Toggles the row: a known id is removed, an unknown one added.
        var id = IdFunc(item);
        if (_selections.Contains(id))
            _selections.Remove(id);
        else
            _selections.Add(id);

        // Subscribers receive the whole selection list after each change.
        SelectedIdsChanged.InvokeAsync(_selections);
    }

    private void SelectAllRows()
    {
        // Only when every selectable row is selected does the header click clear; from none or
        // some selected it selects every enabled row, e.g. three of five selected becomes all
        // five.
        if (_allSelected.HasValue && _allSelected.Value)
            _selections = new List<string>();    // Clear all selections
        else
            _selections = Items.Where(i => !DisableRowSelectionFunc(i)).Select(IdFunc).ToList(); // Select all items

        SelectedIdsChanged.InvokeAsync(_selections);
    }
    
    /// <summary>
    /// Raises no SelectedIdsChanged and requests no re-render.
    /// </summary>
    public void ClearSelection() => _selections = new List<string>();

    /// <summary>
    /// A column as rendered, either made from a TItem property or added by a registration with a
    /// non-property name.
    /// </summary>
    internal class SimpleTableColumn
    {
        /// <summary>
        /// Not set on generated columns, so alignment comes only from registrations through
        /// GetColumnAlignmentClass.
        /// </summary>
        public string Alignment { get; set; }
        public string ColumnName { get; set; }
        public string DisplayName { get; set; }
        public RenderFragment<TItem> RenderTemplate { get; set; }
        public Func<TItem, object> GetValue { get; set; }
        public bool DisableSort { get; set; }
    }

    public void Dispose()
    {
        // Unsubscribing stops navigation from calling HandleLocationChanged, and so
        // StateHasChanged, on a disposed component.
        _navigationManager.LocationChanged -= HandleLocationChanged;
    }
}
