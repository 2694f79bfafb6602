/*
 * Edits a number bound through BaseInput using two step buttons and a number field. The buttons go
 * through Step, which checks the limits, converts the decimal back to TValue and sets
 * CurrentValue; the field binds its text to CurrentValueAsString instead. Min and Max reach the
 * field only as HTML attributes, so Step's checks cover the buttons alone.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Microsoft.AspNetCore.Components.Rendering;

namespace Evberel.ChannelPortal.Components.Client;

/// <summary>
/// Number field with minus and plus buttons for whole steps of one. A step past a limit keeps the
/// value and raises ValueExceeded: Zero when it would reach zero or less, otherwise Min or Max.
/// </summary>
public class QuantityInput<TValue> : BaseInput<TValue>
{
    [Parameter] public decimal? Min { get; set; }

    [Parameter] public decimal? Max { get; set; }

    [Parameter] public bool Disabled { get; set; }

    [Parameter] public EditorSize Size { get; set; }

    [Parameter] public EventCallback<QuantityExceededEvent> ValueExceeded { get; set; }

    /// <summary>
    /// Reads the value as a decimal whatever TValue is; a null value reads as 0.
    /// </summary>
    private decimal _current => Convert.ToDecimal(CurrentValue, CultureInfo.InvariantCulture);

    private async Task Step(decimal amount)
    {
        var next = _current + amount;
        // The upper limit is checked first and only when Max is set: at 5 with Max 5, plus gives
        // 6, raises Max and leaves the value at 5.
        if (Max.HasValue && next > Max)
        {
            await ValueExceeded.InvokeAsync(QuantityExceededEvent.Max);
            return;
        }
        // Without Min the floor is 0, so the buttons cannot go below zero. Reaching zero or less
        // raises Zero even when Min is set: with Min 2, 2 minus 1 gives 1 and raises Min; with Min
        // 1, 1 minus 1 gives 0 and raises Zero. A step landing exactly on Min is allowed.
        if (next < (Min ?? 0))
        {
            await ValueExceeded.InvokeAsync(next <= 0 ? QuantityExceededEvent.Zero : QuantityExceededEvent.Min);
            return;
        }
        // For a nullable TValue such as int? the underlying int is the target, since ChangeType
        // cannot produce a Nullable type directly.
        var type = Nullable.GetUnderlyingType(typeof(TValue)) ?? typeof(TValue);
        CurrentValue = (TValue)Convert.ChangeType(next, type, CultureInfo.InvariantCulture);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BaseInputWrapper<TValue>>(0);
        builder.AddAttribute(1, "Parent", this);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(3, "div");
            content.AddAttribute(4, "class", "quantity-input" + (Size == EditorSize.Small ? " quantity-input--small" : ""));
            content.OpenElement(5, "button");
            content.AddAttribute(6, "type", "button");
            content.AddAttribute(7, "class", "quantity-input__button");
            content.AddAttribute(8, "disabled", Disabled);
            content.AddAttribute(9, "onclick", EventCallback.Factory.Create(this, () => Step(-1)));
            content.AddContent(10, "−");
            content.CloseElement();
            content.OpenElement(11, "input");
            content.AddAttribute(12, "type", "number");
            content.AddAttribute(13, "class", "quantity-input__value " + CssClass);
            content.AddAttribute(14, "disabled", Disabled);
            content.AddAttribute(15, "min", Min);
            content.AddAttribute(16, "max", Max);
            content.AddAttribute(17, "value", CurrentValueAsString);
            content.AddAttribute(18, "onchange", EventCallback.Factory.CreateBinder(this, value => CurrentValueAsString = value, CurrentValueAsString));
            // Declares that the binder updates the value attribute, so the renderer keeps the
            // shown text in line with CurrentValueAsString.
            content.SetUpdatesAttributeName("value");
            content.CloseElement();
            content.OpenElement(19, "button");
            content.AddAttribute(20, "type", "button");
            content.AddAttribute(21, "class", "quantity-input__button");
            content.AddAttribute(22, "disabled", Disabled);
            content.AddAttribute(23, "onclick", EventCallback.Factory.Create(this, () => Step(1)));
            content.AddContent(24, "+");
            content.CloseElement();
            content.CloseElement();
        }));
        builder.CloseComponent();
    }

    protected override bool TryParseValueFromString(string? value, [MaybeNullWhen(false)] out TValue result, [NotNullWhen(false)] out string? validationErrorMessage)
    {
        if (BindConverter.TryConvertTo(value, CultureInfo.InvariantCulture, out result))
        {
            validationErrorMessage = null;
            return true;
        }
        // Names the field by DisplayName when set, else by the bound field's name, e.g. "The
        // Quantity field must be a number."
        validationErrorMessage = $"The {DisplayName ?? FieldIdentifier.FieldName} field must be a number.";
        return false;
    }
}
