/*
 * Binds a list of values through BaseInput and lets child options tick values in and out of it. It
 * renders a button showing the chosen values and an options panel, and cascades itself to its
 * children; each MultiSelectDropdownOption reads IsSelected for its checkbox and calls Toggle on
 * change. Options must use the dropdown's exact ValueType, because the cascade is matched by that
 * generic type.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Components.Rendering;

namespace Evberel.ChannelPortal.Components.Client;

/// <summary>
/// Form field for a list of values: a button showing the chosen ones opens a list of
/// MultiSelectDropdownOption children, each ticked in or out of the list.
/// </summary>
public class MultiSelectDropdown<ValueType> : BaseInput<List<ValueType>>
{
    [Parameter] public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// Name shown for a chosen value; without it the value's own text is shown.
    /// </summary>
    [Parameter] public Func<ValueType, string>? GetDisplayName { get; set; }

    /// <summary>
    /// Flipped only by the toggle button; choosing a value leaves it unchanged.
    /// </summary>
    private bool _isOpen;

    internal bool IsSelected(ValueType value) => CurrentValue?.Contains(value) == true;

    internal void Toggle(ValueType value)
    {
        // Copies the list so CurrentValue gets a new instance and the old one is untouched; a null
        // list starts empty. Remove is false for an absent value, which is then added: on [A, B],
        // toggling B gives [A] and toggling C gives [A, B, C].
        var list = new List<ValueType>(CurrentValue ?? new List<ValueType>());
        if (!list.Remove(value))
            list.Add(value);
        CurrentValue = list;
    }

    /// <summary>
    /// Falls back to ToString when GetDisplayName is unset or returns null; values 1 and 2 give "1,
    /// 2", and a null or empty list gives an empty label.
    /// </summary>
    private string _summary => CurrentValue is { Count: > 0 }
        ? string.Join(", ", CurrentValue.Select(v => GetDisplayName?.Invoke(v) ?? v?.ToString()))
        : "";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BaseInputWrapper<List<ValueType>>>(0);
        builder.AddAttribute(1, "Parent", this);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(3, "div");
            content.AddAttribute(4, "class", "multi-select-dropdown");
            content.OpenElement(5, "button");
            content.AddAttribute(6, "type", "button");
            content.AddAttribute(7, "class", "multi-select-dropdown__toggle text-truncate " + CssClass);
            content.AddAttribute(8, "onclick", EventCallback.Factory.Create(this, () => _isOpen = !_isOpen));
            content.AddContent(9, _summary);
            content.CloseElement();
            content.AddMarkupContent(10, "<div class=\"input__select\"><svg xmlns=\"http://www.w3.org/2000/svg\" fill=\"none\" viewBox=\"0 0 28 28\"><circle cx=\"14\" cy=\"14\" r=\"14\" fill=\"var(--evberel-primary-20)\"></circle><path stroke=\"var(--evberel-primary-400)\" stroke-linecap=\"round\" stroke-linejoin=\"round\" stroke-width=\"1.4\" d=\"m9 12 5 5 5-5\"></path></svg></div>");
            content.OpenElement(11, "div");
            // The panel is always rendered; opening only adds the --open modifier class.
            content.AddAttribute(12, "class", "multi-select-dropdown__options" + (_isOpen ? " multi-select-dropdown__options--open" : ""));
            content.OpenComponent<CascadingValue<MultiSelectDropdown<ValueType>>>(13);
            content.AddAttribute(14, "Value", this);
            content.AddAttribute(15, "ChildContent", ChildContent);
            content.CloseComponent();
            content.CloseElement();
            content.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Throws for any text; in this component the list changes only through Toggle.
    /// </summary>
    protected override bool TryParseValueFromString(string? value, [MaybeNullWhen(false)] out List<ValueType> result, [NotNullWhen(false)] out string? validationErrorMessage)
        => throw new NotSupportedException("MultiSelectDropdown binds lists, not text.");
}

/// <summary>
/// One choice of MultiSelectDropdown, ticked while its Value is in the dropdown's list.
/// </summary>
public class MultiSelectDropdownOption<ValueType> : ComponentBase
{
    [CascadingParameter] public MultiSelectDropdown<ValueType>? Parent { get; set; }

    [Parameter] public ValueType Value { get; set; } = default!;

    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "label");
        builder.AddAttribute(1, "class", "checkbox multi-select-dropdown__option");
        builder.OpenElement(2, "input");
        builder.AddAttribute(3, "type", "checkbox");
        builder.AddAttribute(4, "class", "checkbox__box");
        builder.AddAttribute(5, "checked", Parent?.IsSelected(Value) == true);
        // Ignores the event's checked state and just flips membership; with no cascaded parent
        // nothing changes and the box stays unchecked.
        builder.AddAttribute(6, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, () => Parent?.Toggle(Value)));
        builder.CloseElement();
        builder.OpenComponent<Text>(7);
        builder.AddAttribute(8, "Typography", Typography.Label2);
        builder.AddAttribute(9, "DisableMargin", true);
        builder.AddAttribute(10, "ChildContent", ChildContent);
        builder.CloseComponent();
        builder.CloseElement();
    }
}
