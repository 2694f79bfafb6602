/*
 * Renders one labelled radio input that must sit inside a RadioCard of the same TOption, because
 * that card arrives as the cascading Parent and is used without a null check. The option takes its
 * input name, dark styling and active state from the parent and, on click, passes its Value to the
 * parent's SelectOption.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Evberel.ChannelPortal.Components.Client;

public class RadioCardOption<TOption> : ComponentBase
{
    [CascadingParameter]
    public RadioCard<TOption> Parent { get; set; } = default!;

    [Parameter]
    public RenderFragment ChildContent { get; set; } = default!;

    [Parameter]
    public TOption Value { get; set; } = default!;

    [Parameter]
    public bool Disabled { get; set; }

    private string _name => Parent.name;

    /// <summary>
    /// Example: a selected option in a dark card gets "radio-card__option--active bg-white"; an
    /// unselected one in a light card gets an empty string.
    /// </summary>
    private string _optionClass => (IsSelected() ? "radio-card__option--active" : "") + (_isDark ? " bg-white" : "");

    private bool _isDark => Parent.Dark;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "label");
        builder.AddAttribute(1, "class", "radio-card__option " + _optionClass);
        builder.OpenElement(2, "input");
        builder.AddAttribute(3, "type", "radio");
        builder.AddAttribute(4, "name", _name);
        builder.AddAttribute(5, "disabled", Disabled);
        builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
        builder.CloseElement();
        builder.AddMarkupContent(7, "\r\n    ");
        builder.AddContent(8, ChildContent);
        builder.CloseElement();
    }

    private Task OnClick()
    {
        return Parent.SelectOption(Value);
    }

    private bool IsSelected()
    {
        return Parent.IsItemSelected(Value);
    }
}
