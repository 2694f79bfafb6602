/*
 * Renders a labeled multi-select dropdown for each reservation filter that has options, followed
 * by a Filter button, by building the render tree by hand. Selections are kept in a private copy
 * of AppliedFilters that is rebuilt on every parameter set. Dropdown changes write only to that
 * copy. The parent receives the copy only when the button is clicked. While rendering, each
 * dropdown looks up its option list and option display names in FilterOptions by filter key.
 */
using System.Linq.Expressions;
using Evberel.ChannelPortal.Components.Client;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace Evberel.ChannelPortal.Client.Pages.Reservations.Components;

public class ReservationFilters : ComponentBase
{
    [Inject]
    private IStringLocalizer<ReservationFilters> _localizer { get; set; } = default!;

    [Parameter]
    public List<ReservationFilter> FilterOptions { get; set; } = default!;

    [Parameter]
    public Dictionary<int, List<int>> AppliedFilters { get; set; } = default!;

    [Parameter]
    public EventCallback<Dictionary<int, List<int>>> AppliedFiltersChanged { get; set; }

    /// <summary>
    /// Working selections keyed by filter key. They are rebuilt from AppliedFilters in
    /// OnParametersSet, so unsent dropdown changes are lost whenever the parent supplies parameters
    /// again.
    /// </summary>
    private Dictionary<int, List<int>> _appliedFilters = default!;
    /// <summary>
    /// A single shared list serves as the EditForm model and the ValueExpression/ValidateFor target
    /// for every dropdown; the selected values themselves live in _appliedFilters.
    /// </summary>
    private List<int> _editModel = new();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex gap-3");

        if (FilterOptions != null)
        {
            // Filters whose Options list is empty get no label and no dropdown.
            foreach (var filter in FilterOptions.Where(f => f.Options.Any()))
            {
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "flex-grow-1 d-flex flex-column gap-1");

                builder.OpenComponent<Text>(4);
                builder.AddAttribute(5, "Class", "evberel-text--primary");
                builder.AddAttribute(6, "DisableMargin", true);
                builder.AddAttribute(7, "ChildContent", (RenderFragment)(textBuilder =>
                {
                    textBuilder.AddContent(8, filter.DisplayName);
                }));
                builder.CloseComponent();

                builder.OpenComponent<EditForm>(10);
                builder.AddAttribute(11, "Model", _editModel);
                // Each shown filter gets its own EditForm, and all of them use the same
                // _editModel.
                builder.AddAttribute(12, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
                {
                    formBuilder.OpenComponent<MultiSelectDropdown<int>>(13);
                    // The dropdown is seeded from the working copy, so it shows changes that have
                    // not yet been sent to the parent.
                    formBuilder.AddAttribute(14, "Value", GetAppliedValuesForFilter(filter.Key));
                    // The lambda captures the loop's filter, so each dropdown writes only to its
                    // own key in the working copy.
                    formBuilder.AddAttribute(15, "ValueChanged", EventCallback.Factory.Create<List<int>>(this, v => HandleAppliedFiltersChanged(filter.Key, v)));
                    formBuilder.AddAttribute(16, "ValueExpression", (Expression<Func<List<int>>>)(() => _editModel));
                    formBuilder.AddAttribute(17, "ValidateFor", (Expression<Func<List<int>>>)(() => _editModel));
                    formBuilder.AddAttribute(18, "GetDisplayName", (Func<int, string>)(optionId => GetFilterDisplayName(filter.Key, optionId)));
                    formBuilder.AddAttribute(19, "ChildContent", (RenderFragment)(optionsBuilder =>
                    {
                        foreach (var value in GetOptionsForFilter(filter.Key))
                        {
                            optionsBuilder.OpenComponent<MultiSelectDropdownOption<int>>(20);
                            optionsBuilder.AddAttribute(21, "Value", value.Id);
                            optionsBuilder.AddAttribute(22, "ChildContent", (RenderFragment)(optionBuilder =>
                            {
                                optionBuilder.AddContent(23, value.DisplayText);
                            }));
                            optionsBuilder.CloseComponent();
                        }
                    }));
                    formBuilder.CloseComponent();
                }));
                builder.CloseComponent();

                builder.CloseElement();
            }
        }

        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "d-flex align-self-center mt-2");

        builder.OpenComponent<Button>(26);
        // Clicking this button is the only way the parent is told about changed selections.
        builder.AddAttribute(27, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, FireAppliedFiltersChangedEvent));
        builder.AddAttribute(28, "Variant", Variant.Primary);
        builder.AddAttribute(29, "Size", ButtonSize.Medium);
        builder.AddAttribute(30, "Outlined", true);
        builder.AddAttribute(31, "CssClass", "h-50");
        builder.AddAttribute(32, "ChildContent", (RenderFragment)(buttonBuilder =>
        {
            buttonBuilder.OpenComponent<Icon>(33);
            buttonBuilder.AddAttribute(34, "Markup", "<path fill=\"currentColor\" d=\"M6,13H18V11H6M3,6V8H21V6M10,18H14V16H10V18Z\" />");
            buttonBuilder.CloseComponent();

            buttonBuilder.OpenElement(36, "span");
            buttonBuilder.AddAttribute(37, "class", "ps-2");
            buttonBuilder.AddContent(38, (string)_localizer["Filter"]);
            buttonBuilder.CloseElement();
        }));
        builder.CloseComponent();

        builder.CloseElement();

        builder.CloseElement();
    }

    protected override void OnParametersSet()
    {
        // ToDictionary makes a new dictionary, so adding or replacing entries does not touch the
        // parent's dictionary, but the value lists are the same instances.
        _appliedFilters = AppliedFilters.ToDictionary(k => k.Key, v => v.Value);
        base.OnParametersSet();
    }

    /// <summary>
    /// Handles the applied filter option values changes
    /// </summary>
    /// <param name="filterKey">Filter key an applied options have changed</param>
    /// <param name="filterValues">Filter value options applied</param>
    private void HandleAppliedFiltersChanged(int filterKey, List<int> filterValues)
    {
        // Add-or-replace: the dropdown's list replaces any earlier one instead of being merged.
        // For example, if key 3 holds [1,2] and the dropdown sends [2,5], key 3 then holds [2,5].
        if (_appliedFilters.ContainsKey(filterKey))
        {
            _appliedFilters[filterKey] = filterValues;
        }
        else
        {
            _appliedFilters.Add(filterKey, filterValues);
        }
    }

    /// <summary>
    /// Fires an event that notifies parent of applied filter values changing
    /// </summary>
    private async Task FireAppliedFiltersChangedEvent()
    {
        // The parent gets the working dictionary itself, not a copy.
        await AppliedFiltersChanged.InvokeAsync(this._appliedFilters);
    }

    /// <summary>
    /// Gets the applied option values for a filter by key
    /// </summary>
    /// <param name="filterKey">Key of the filter</param>
    /// <returns>Collection of selected option values</returns>
    private List<int> GetAppliedValuesForFilter(int filterKey)
    {
        // A filter with no entry gets a new empty list that is not stored, so nothing is added for
        // that key until its dropdown raises ValueChanged.
        if (!_appliedFilters.ContainsKey(filterKey))
        {
            return new List<int>();
        }

        return _appliedFilters[filterKey];
    }

    /// <summary>
    /// Gets the options for a filter by key
    /// </summary>
    /// <param name="filterKey">Key of the filter</param>
    /// <returns>Colleciton of options to select from</returns>
    private List<ReservationFilterOption> GetOptionsForFilter(int filterKey)
    {
        // Returns an empty list when FilterOptions is null, when no filter has the key, or when
        // that filter's Options is null.
        return this.FilterOptions?.FirstOrDefault(f => f.Key == filterKey)?.Options ?? new List<ReservationFilterOption>();
    }

    /// <summary>
    /// Gets the display name of an option value for a filter
    /// </summary>
    /// <param name="filterKey">Key of the filter</param>
    /// <param name="optionId">Option value</param>
    /// <returns>Display name of the option value</returns>
    private string GetFilterDisplayName(int filterKey, int optionId)
    {
        // Any missing link in the chain (FilterOptions, the filter key, Options or the option id)
        // gives an empty string instead of throwing.
        return this.FilterOptions?.FirstOrDefault(f => f.Key == filterKey)?.Options?.FirstOrDefault(option => option.Id == optionId)?.DisplayText ?? string.Empty;
    }
}
