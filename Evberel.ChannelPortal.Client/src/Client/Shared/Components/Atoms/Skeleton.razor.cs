/*
 * Renders a placeholder box whose size comes from the Width and Height CSS strings, filled by a
 * span carrying the skeleton class.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Evberel.ChannelPortal.Client.Shared.Components.Atoms;

public class Skeleton : ComponentBase
{
    [Parameter]
    public string Width { get; set; }

    [Parameter]
    public string Height { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // Values are inserted verbatim as CSS, so Width "120px" gives "width: 120px; height:
        // ...;"; a null value concatenates as an empty string.
        builder.AddAttribute(1, "style", "width: " + Width + "; height: " + Height + ";");
        builder.OpenElement(2, "span");
        builder.AddAttribute(3, "class", "skeleton w-100 h-100");
        builder.CloseElement();
        builder.CloseElement();
    }
}
