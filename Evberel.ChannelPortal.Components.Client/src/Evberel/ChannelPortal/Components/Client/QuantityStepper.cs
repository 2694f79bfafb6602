/*
 * Keeps its number only in _value: no parameter sets it and nothing reports it, so the count
 * exists only on screen. Step refuses any move that would cross a set limit, and each button is
 * disabled by the same test one step ahead.
 */
using Microsoft.AspNetCore.Components.Rendering;

namespace Evberel.ChannelPortal.Components.Client;

/// <summary>
/// Minus and plus buttons around a number that moves by StepAmount and stays within Min and Max.
/// </summary>
public class QuantityStepper : ComponentBase
{
    [Parameter] public decimal? Min { get; set; }

    [Parameter] public decimal? Max { get; set; }

    [Parameter] public decimal StepAmount { get; set; } = 1;

    private decimal _value;

    /// <summary>
    /// Runs once, so a later change to Min does not move the value; with no Min it starts at 0.
    /// </summary>
    protected override void OnInitialized() => _value = Min ?? 0;

    private void Step(decimal amount)
    {
        var next = _value + amount;
        // Unset limits are not checked, so with no Min the value can go negative. With Min 0 and
        // StepAmount 2, a value of 1 cannot go down, since 1 - 2 = -1 is below 0.
        if ((Min.HasValue && next < Min) || (Max.HasValue && next > Max))
            return;
        _value = next;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "quantity-input");
        builder.OpenElement(2, "button");
        builder.AddAttribute(3, "type", "button");
        builder.AddAttribute(4, "class", "quantity-input__button");
        builder.AddAttribute(5, "disabled", Min.HasValue && _value - StepAmount < Min);
        builder.AddAttribute(6, "onclick", EventCallback.Factory.Create(this, () => Step(-StepAmount)));
        builder.AddContent(7, "−");
        builder.CloseElement();
        builder.OpenElement(8, "span");
        builder.AddAttribute(9, "class", "quantity-input__value");
        builder.AddContent(10, _value);
        builder.CloseElement();
        builder.OpenElement(11, "button");
        builder.AddAttribute(12, "type", "button");
        builder.AddAttribute(13, "class", "quantity-input__button");
        builder.AddAttribute(14, "disabled", Max.HasValue && _value + StepAmount > Max);
        builder.AddAttribute(15, "onclick", EventCallback.Factory.Create(this, () => Step(StepAmount)));
        builder.AddContent(16, "+");
        builder.CloseElement();
        builder.CloseElement();
    }
}
