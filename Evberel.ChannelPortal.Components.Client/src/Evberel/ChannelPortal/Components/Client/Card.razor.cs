/*
 * Renders a card with a title slot, a content slot and an optional trailing slot, and pads the
 * content unless padding is disabled.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Evberel.ChannelPortal.Components.Client;

public class Card : ComponentBase
{
    [Parameter]
    public RenderFragment CardTitle { get; set; }

    [Parameter]
    public RenderFragment CardContent { get; set; }

    [Parameter]
    public RenderFragment AdditionalContent { get; set; }

    [Parameter]
    public bool PaddingDisabled { get; set; }

    private string? _class => !PaddingDisabled ? "evberel-card__content--padding" : "";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "evberel-card");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "evberel-card__title");
        builder.OpenComponent<Text>(4);
        builder.AddAttribute(5, "DisableMargin", true);
        builder.AddAttribute(6, "Typography", Typography.Label2);
        // The title fragment is rendered inside a Text component with Label2 typography and no
        // margin.
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(title => title.AddContent(8, CardTitle)));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(9, "\r\n    ");
        builder.OpenElement(10, "div");
        // The padding class is added unless PaddingDisabled is true.
        builder.AddAttribute(11, "class", "evberel-card__content " + _class);
        builder.AddContent(12, CardContent);
        builder.CloseElement();
        builder.AddMarkupContent(13, "\r\n    ");
        // Additional content sits inside the card after the content block, outside its padding.
        builder.AddContent(14, AdditionalContent);
        builder.CloseElement();
    }
}
