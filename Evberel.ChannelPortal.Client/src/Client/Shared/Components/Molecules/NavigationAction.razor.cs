/*
 * Renders a two-part bar: an optional back-navigation text button on the left and a
 * caller-supplied group of actions on the right. The button appears only when both a target URL
 * and a label are supplied, showing an icon followed by the label. Actions are always wrapped in a
 * horizontal flex row, whether or not the button is shown.
 */
using Evberel.ChannelPortal.Components.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Evberel.ChannelPortal.Client.Shared.Components.Molecules;

public class NavigationAction : ComponentBase
{
    [Parameter] public RenderFragment Actions { get; set; }
    [Parameter] public string NavigationUrl { get; set; }
    [Parameter] public string NavigationLabel { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The left div is always emitted so that, inside a flex container, it takes up the free
        // space and keeps the actions column pushed aside even without a button.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "flex-grow-1");
        // Both values must contain non-whitespace text; if either is null, empty or blank, no
        // button is rendered and the left div stays empty.
        if (!string.IsNullOrWhiteSpace(NavigationUrl) && !string.IsNullOrWhiteSpace(NavigationLabel))
        {
            builder.OpenComponent<Button>(2);
            builder.AddAttribute(3, "Type", ButtonType.Button);
            builder.AddAttribute(4, "Href", NavigationUrl);
            builder.AddAttribute(5, "Variant", Variant.Text);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<Icon>(7);
                // Inline SVG inner markup handed to the Icon component; the clip-path id is
                // defined inside the same fragment.
                content.AddAttribute(8, "Markup", "<g clip-path=\"url(#clip0_63_12790)\">\r\n<path d=\"M15.41 7.91L10.83 12.5L15.41 17.09L14 18.5L7.99997 12.5L14 6.5L15.41 7.91Z\" fill=\"currentColor\"/>\r\n</g>\r\n<defs>\r\n<clipPath id=\"clip0_63_12790\">\r\n<rect width=\"100%\" height=\"100%\" fill=\"transparent\" transform=\"translate(24 0.5) rotate(90)\"/>\r\n</clipPath>\r\n</defs>");
                content.CloseComponent();
                // A literal space separates the icon from the label text inside the button.
                content.AddContent(9, " ");
                content.AddContent(10, NavigationLabel);
            }));
            builder.CloseComponent();
        }
        builder.CloseElement();

        // Right-hand block; Actions is placed in a flex row with a small gap, and a null Actions
        // leaves the row empty.
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "align-items-end");
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "d-flex flex-row gap-2");
        builder.AddContent(15, Actions);
        builder.CloseElement();
        builder.CloseElement();
    }
}
