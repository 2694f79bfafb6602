/*
 * Renders a titled card that groups RadioCardOption children into one radio set. The card cascades
 * itself to its children, which read its shared input name and Dark flag, ask IsItemSelected
 * whether they are active, and report clicks through SelectOption to the OptionSelected callback.
 * The card keeps no selection of its own: the consumer's IsSelected function decides what looks
 * active and is expected to change when OptionSelected fires.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Evberel.ChannelPortal.Components.Client;

public class RadioCard<TOption> : ComponentBase
{
    /// <summary>
    /// Per-instance name given to every radio input of this card, so the browser groups them
    /// together and keeps them apart from other cards' inputs.
    /// </summary>
    internal string name = "RadioCard" + Guid.NewGuid().ToString();

    [Parameter, EditorRequired]
    public EventCallback<TOption> OptionSelected { get; set; }

    [Parameter]
    public RenderFragment ChildContent { get; set; } = default!;

    [Parameter]
    public Func<TOption, bool>? IsSelected { get; set; } = default!;

    [Parameter]
    public string Title { get; set; } = default!;

    [Parameter]
    public bool Dark { get; set; }

    [Parameter]
    public string Class { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "radio-card " + Class + " " + (Dark ? "radio-card--dark" : ""));
        if (!string.IsNullOrWhiteSpace(Title))
        {
            builder.OpenElement(2, "span");
            builder.AddAttribute(3, "class", "radio-card__title");
            builder.OpenComponent<Text>(4);
            builder.AddAttribute(5, "DisableMargin", true);
            builder.AddAttribute(6, "Typography", Typography.Subheading1);
            builder.AddAttribute(7, "Class", "text-capitalize");
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(titleBuilder => titleBuilder.AddContent(9, Title)));
            builder.CloseComponent();
            builder.CloseElement();
        }
        builder.OpenComponent<CascadingValue<RadioCard<TOption>>>(10);
        builder.AddAttribute(11, "Value", this);
        builder.AddAttribute(12, "ChildContent", (RenderFragment)(contentBuilder => contentBuilder.AddContent(13, ChildContent)));
        builder.CloseComponent();
        builder.CloseElement();
    }

    internal async Task SelectOption(TOption option)
    {
        await OptionSelected.InvokeAsync(option);
    }

    internal bool IsItemSelected(TOption option)
    {
        // Without an IsSelected function, no option is ever shown as active.
        return IsSelected is null ? false : IsSelected(option);
    }
}
