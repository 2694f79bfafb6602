/*
 * Wraps its child content in a div with the evberel-multi-select-card and row classes, adding no
 * state or behaviour of its own.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Evberel.ChannelPortal.Components.Client;

public class MultiSelectCards : ComponentBase
{
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "evberel-multi-select-card row");
        builder.AddContent(2, ChildContent);
        builder.CloseElement();
    }
}
