/*
 * Binds a currency text box to a value of type TValue. Both the text shown and the text typed pass
 * through GetValueToConvert, which reformats anything readable as a decimal using the culture
 * provider. The result goes to CurrentValueAsString, whose parsing strips dollar signs and
 * converts with Convert.ChangeType.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TraderX.Core.Essentials.Shared.Services;

namespace Evberel.ChannelPortal.Components.Client;

public class CurrencyInput<TValue> : BaseInput<TValue>
{
    [Inject] private ICultureProvider _cultureProvider { get; set; }

    [Parameter]
    public string Class { get; set; } = "";

    private string? _formattedValue
    {
        get => GetValueToConvert(CurrentValueAsString);
        set
        {
            CurrentValueAsString = GetValueToConvert(value);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BaseInputWrapper<TValue>>(0);
        builder.AddAttribute(1, "Parent", this);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(3, "input");
            content.AddAttribute(4, "class", Class + " " + CssClass + " ");
            // Selects the whole text when the box is clicked.
            content.AddAttribute(5, "onClick", "this.select();");
            content.AddAttribute(6, "value", BindConverter.FormatValue(_formattedValue));
            content.AddAttribute(7, "onchange", EventCallback.Factory.CreateBinder(this, value => _formattedValue = value, _formattedValue));
            content.SetUpdatesAttributeName("value");
            content.CloseElement();
        }));
        builder.CloseComponent();
    }

    protected override bool TryParseValueFromString(
        string? value,
        out TValue? result,
        [NotNullWhen(false)] out string? validationErrorMessage)
    {
        // Only the dollar sign is removed before conversion.
        value = value?.Replace("$", "");

        try
        {
            result = (TValue)Convert.ChangeType(value, typeof(TValue));
            validationErrorMessage = null;
            return true;
        }
        catch (Exception)
        {
            // A failed conversion leaves the result at default and reports an empty message.
            validationErrorMessage = "";
            result = default;
            return false;
        }
    }

    string GetValueToConvert(string? formatted)
    {
        // An empty value is shown as zero: "" becomes "$0.00", parses to 0 and is then formatted
        // by the culture provider.
        if (string.IsNullOrEmpty(formatted))
            formatted = "$0.00";

        // Text such as "$12.5" parses to 12.5 and is reformatted. Text that is not a decimal once
        // the dollar signs are removed is returned unchanged.
        if (decimal.TryParse(formatted?.Replace("$", "") ?? "0", out var parsedVal))
            return _cultureProvider.FormatCurrency(parsedVal);
        else
            return formatted;
    }
}
