/*
 * Renders a bound select element for a BaseInput<TValue>, inside a BaseInputWrapper that receives
 * this component as Parent. The input also cascades itself so SelectInputOption children can find
 * it, and the option elements come from ChildContent. The shown value is formatted from
 * CurrentValue, and a change event converts the chosen string back to TValue and assigns
 * CurrentValue.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Evberel.ChannelPortal.Components.Client;

public class SelectInput<TValue> : BaseInput<TValue>
{
    [Parameter]
    public RenderFragment ChildContent { get; set; } = default!;

    [Parameter]
    public bool Disabled { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BaseInputWrapper<TValue>>(0);
        builder.AddAttribute(1, "Parent", this);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(wrapperBuilder =>
        {
            wrapperBuilder.OpenComponent<CascadingValue<SelectInput<TValue>>>(3);
            wrapperBuilder.AddAttribute(4, "Value", this);
            wrapperBuilder.AddAttribute(5, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenElement(6, "select");
                contentBuilder.AddAttribute(7, "class", CssClass);
                contentBuilder.AddAttribute(8, "disabled", Disabled);
                contentBuilder.AddAttribute(9, "value", BindConverter.FormatValue<TValue>(CurrentValue));
                contentBuilder.AddAttribute(10, "onchange", EventCallback.Factory.CreateBinder<TValue>(this, value => CurrentValue = value, CurrentValue));
                // Marks the onchange binder as updating the value attribute, so the renderer keeps
                // the DOM value in step with what the user picked.
                contentBuilder.SetUpdatesAttributeName("value");
                contentBuilder.AddContent(11, ChildContent);
                contentBuilder.CloseElement();
                contentBuilder.AddMarkupContent(12, "\r\n        ");
                // Fixed inline SVG graphic placed after the select inside an input__select div.
                contentBuilder.AddMarkupContent(13, "<div class=\"input__select\"><svg xmlns=\"http://www.w3.org/2000/svg\" fill=\"none\" viewBox=\"0 0 28 28\"><circle cx=\"14\" cy=\"14\" r=\"14\" fill=\"var(--evberel-primary-20)\" transform=\"rotate(-180 14 14)\"></circle>\r\n                <path stroke=\"var(--evberel-primary-400)\" stroke-linecap=\"round\" stroke-linejoin=\"round\" stroke-width=\"1.4\" d=\"m9 12 5 5 5-5\"></path></svg></div>");
            }));
            wrapperBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override bool TryParseValueFromString(string value, out TValue result, out string validationErrorMessage)
    {
        // Parses with the invariant culture, so option values must be written
        // culture-independently; on failure the message uses DisplayName or else the field name,
        // for example "The Country field is not valid." when DisplayName is null and the field is
        // Country.
        if (BindConverter.TryConvertTo(value, System.Globalization.CultureInfo.InvariantCulture, out result!))
        {
            validationErrorMessage = null;
            return true;
        }
        validationErrorMessage = $"The {DisplayName ?? FieldIdentifier.FieldName} field is not valid.";
        return false;
    }
}
