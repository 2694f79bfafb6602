/*
 * Edits a nullable bool with two checkboxes, one labelled by TrueContent and one by FalseContent,
 * wrapped in a BaseInputWrapper that receives this component. Both boxes draw their checked state
 * from Value, and each change handler turns its box's new state into a bool and sends it through
 * ValueChanged. Value null leaves both boxes unchecked, and no click can produce null again.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Evberel.ChannelPortal.Components.Client;

public class ToggleCheckbox : BaseInput<bool?>
{
    /// <summary>
    /// Set to true by either change handler and never reset in this class.
    /// </summary>
    private bool _changed;

    [Parameter]
    public RenderFragment? TrueContent { get; set; }

    [Parameter]
    public RenderFragment? FalseContent { get; set; }

    [Parameter]
    public bool Disabled { get; set; }

    [Parameter]
    public string? LabelClass { get; set; }

    private string _class => Disabled ? "checkbox--disabled" : string.Empty;

    private bool? _value => GetValue();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BaseInputWrapper<bool?>>(0);
        builder.AddAttribute(1, "Parent", this);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(wrapperBuilder =>
        {
            wrapperBuilder.OpenElement(3, "div");
            wrapperBuilder.AddAttribute(4, "class", "d-flex flex-row gap-3");

            wrapperBuilder.OpenElement(5, "label");
            wrapperBuilder.AddAttribute(6, "class", "checkbox " + _class);
            wrapperBuilder.OpenElement(7, "input");
            wrapperBuilder.AddAttribute(8, "disabled", Disabled);
            wrapperBuilder.AddAttribute(9, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, HandleTrueBoxChange));
            wrapperBuilder.AddAttribute(10, "type", "checkbox");
            wrapperBuilder.AddAttribute(11, "class", "checkbox__box");
            // Checked only when Value is true; GetValueOrDefault turns null into unchecked.
            wrapperBuilder.AddAttribute(12, "checked", _value.GetValueOrDefault());
            wrapperBuilder.CloseElement();
            wrapperBuilder.AddMarkupContent(13, "\r\n            ");
            wrapperBuilder.OpenComponent<Text>(14);
            wrapperBuilder.AddAttribute(15, "Typography", Typography.Label2);
            wrapperBuilder.AddAttribute(16, "Class", LabelClass);
            wrapperBuilder.AddAttribute(17, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(18, TrueContent)));
            wrapperBuilder.CloseComponent();
            wrapperBuilder.CloseElement();
            wrapperBuilder.AddMarkupContent(19, "\r\n        ");

            wrapperBuilder.OpenElement(20, "label");
            wrapperBuilder.AddAttribute(21, "class", "checkbox " + _class);
            wrapperBuilder.OpenElement(22, "input");
            wrapperBuilder.AddAttribute(23, "disabled", Disabled);
            wrapperBuilder.AddAttribute(24, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, HandleFalseBoxChange));
            wrapperBuilder.AddAttribute(25, "type", "checkbox");
            wrapperBuilder.AddAttribute(26, "class", "checkbox__box");
            // Checked only when Value is false: negating null stays null, which GetValueOrDefault
            // treats as unchecked, so Value true, false and null give this box unchecked, checked
            // and unchecked.
            wrapperBuilder.AddAttribute(27, "checked", (!_value).GetValueOrDefault());
            wrapperBuilder.CloseElement();
            wrapperBuilder.AddMarkupContent(28, "\r\n            ");
            wrapperBuilder.OpenComponent<Text>(29);
            wrapperBuilder.AddAttribute(30, "Typography", Typography.Label2);
            wrapperBuilder.AddAttribute(31, "Class", LabelClass);
            wrapperBuilder.AddAttribute(32, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(33, FalseContent)));
            wrapperBuilder.CloseComponent();
            wrapperBuilder.CloseElement();

            wrapperBuilder.CloseElement();
        }));
        builder.CloseComponent();
    }

    private bool? GetValue()
    {
        return Value;
    }

    /// <summary>
    /// The checkbox reports its new state as a bool, which becomes the new value directly: checking
    /// this box sends true, unchecking it sends false.
    /// </summary>
    private async Task HandleTrueBoxChange(ChangeEventArgs args)
    {
        var isChecked = (bool)args.Value!;
        _changed = true;
        // The value goes straight to ValueChanged; the boxes are drawn from Value, which these
        // handlers do not assign.
        await ValueChanged.InvokeAsync(isChecked);
    }

    /// <summary>
    /// Inverts the box state: checking the false box sends false and unchecking it sends true, so
    /// clearing either box flips the value to the other side rather than back to null.
    /// </summary>
    private async Task HandleFalseBoxChange(ChangeEventArgs args)
    {
        var isChecked = !(bool)args.Value!;
        _changed = true;
        await ValueChanged.InvokeAsync(isChecked);
    }

    protected override bool TryParseValueFromString(
        string value,
        [MaybeNullWhen(false)] out bool? result,
        [NotNullWhen(false)] out string? validationErrorMessage
    )
    {
        // Converts with the invariant culture and reports success for every string, so parsing
        // never yields a validation message; for example "true" gives true.
        BindConverter.TryConvertTo(
            value,
            System.Globalization.CultureInfo.InvariantCulture,
            out result!
        );
        validationErrorMessage = null;
        return true;
    }
}
