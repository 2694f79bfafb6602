/*
 * Renders a string input field bound to CurrentValue, wrapped in a BaseInputWrapper that receives
 * this component plus the DisableLabel and SuppressValidationMessage flags. Placeholder, Disabled
 * and Readonly become attributes of the input element.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Evberel.ChannelPortal.Components.Client;

public class TextInput : BaseInput<string>
{
    [Parameter]
    public string? Placeholder { get; set; }

    [Parameter]
    public bool Disabled { get; set; }

    [Parameter]
    public bool DisableLabel { get; set; }

    [Parameter]
    public bool SuppressValidationMessage { get; set; }

    [Parameter]
    public bool Readonly { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BaseInputWrapper<string>>(0);
        builder.AddAttribute(1, "Parent", this);
        builder.AddAttribute(2, "DisableLabel", DisableLabel);
        builder.AddAttribute(3, "SuppressValidationMessage", SuppressValidationMessage);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(inputBuilder =>
        {
            inputBuilder.OpenElement(5, "input");
            inputBuilder.AddAttribute(6, "class", CssClass);
            inputBuilder.AddAttribute(7, "placeholder", Placeholder);
            inputBuilder.AddAttribute(8, "disabled", Disabled);
            inputBuilder.AddAttribute(9, "readonly", Readonly);
            // Extra attributes are added after class, placeholder, disabled and readonly, so a
            // matching extra attribute replaces those, while value and onchange come later and
            // always win over any extra ones.
            inputBuilder.AddMultipleAttributes(10, AdditionalAttributes);
            inputBuilder.AddAttribute(11, "value", BindConverter.FormatValue(CurrentValue));
            inputBuilder.AddAttribute(12, "onchange", EventCallback.Factory.CreateBinder(this, value => CurrentValue = value, CurrentValue));
            inputBuilder.SetUpdatesAttributeName("value");
            inputBuilder.CloseElement();
        }));
        builder.CloseComponent();
    }

    protected override bool TryParseValueFromString(
        string value,
        [MaybeNullWhen(false)] out string result,
        [NotNullWhen(false)] out string? validationErrorMessage
    )
    {
        // Every string is accepted unchanged, an empty one included, so this input never reports a
        // parse error.
        result = value;
        validationErrorMessage = null;

        return true;
    }
}
