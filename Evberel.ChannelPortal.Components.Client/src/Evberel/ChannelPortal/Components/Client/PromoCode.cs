/*
 * Keeps the typed code in _code and reports it only when the button is clicked; typing itself
 * raises nothing.
 */
using Microsoft.AspNetCore.Components.Rendering;

namespace Evberel.ChannelPortal.Components.Client;

/// <summary>
/// Code field with an apply button; the typed code is reported through ValueChanged on apply.
/// </summary>
public class PromoCode : ComponentBase
{
    [Parameter] public string? PlaceHolder { get; set; }

    [Parameter] public string? ButtonText { get; set; }

    [Parameter] public string? Value { get; set; }

    [Parameter] public EventCallback<string?> ValueChanged { get; set; }

    private string? _code;

    /// <summary>
    /// Runs on every parameter set, so a parent re-render replaces any typed but unapplied code
    /// with Value.
    /// </summary>
    protected override void OnParametersSet() => _code = Value;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "promo-code input d-flex gap-2");
        builder.OpenElement(2, "input");
        builder.AddAttribute(3, "class", "promo-code__input");
        builder.AddAttribute(4, "placeholder", PlaceHolder);
        builder.AddAttribute(5, "value", _code);
        builder.AddAttribute(6, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, args => _code = args.Value?.ToString()));
        builder.CloseElement();
        builder.OpenComponent<Button>(7);
        builder.AddAttribute(8, "Variant", Variant.Secondary);
        // Sends _code as it stands, without trimming or an empty check, so null or blank can be
        // reported; Value is not changed here and only updates when the parent passes it back.
        builder.AddAttribute(9, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ValueChanged.InvokeAsync(_code)));
        builder.AddAttribute(10, "ChildContent", (RenderFragment)(text => text.AddContent(11, ButtonText)));
        builder.CloseComponent();
        builder.CloseElement();
    }
}
