/*
 * Renders one labelled row of booking details: a bold label in the left column and, in the right
 * column, the Value text followed by any ChildContent. Dense narrows the label column so the value
 * column gets more room.
 */
using Evberel.ChannelPortal.Components.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Evberel.ChannelPortal.Client.Pages.BookingDetails.Components;

public class BookingDetailsGridItem : ComponentBase
{
    [Parameter] public string Label { get; set; } = null!;
    [Parameter] public string Value { get; set; } = null!;
    [Parameter] public bool Dense { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row");

        builder.OpenElement(2, "div");
        // Both branches fill twelve Bootstrap columns: Dense gives 3 + 9, otherwise 6 + 6.
        builder.AddAttribute(3, "class", (Dense ? "col-3" : "col-6") + " d-flex my-auto");
        builder.OpenComponent<Text>(4);
        builder.AddAttribute(5, "DisableMargin", true);
        builder.AddAttribute(6, "Class", "fw-bold");
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(label => label.AddContent(8, Label)));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", Dense ? "col-9" : "col-6");
        // A null, empty or whitespace Value produces no Text component, so callers can pass only
        // ChildContent. ChildContent is added in both cases.
        if (!string.IsNullOrWhiteSpace(Value))
        {
            builder.OpenComponent<Text>(11);
            builder.AddAttribute(12, "DisableMargin", true);
            builder.AddAttribute(13, "ChildContent", (RenderFragment)(text => text.AddContent(14, Value)));
            builder.CloseComponent();
        }
        builder.AddContent(15, ChildContent);
        builder.CloseElement();

        builder.CloseElement();
    }
}
