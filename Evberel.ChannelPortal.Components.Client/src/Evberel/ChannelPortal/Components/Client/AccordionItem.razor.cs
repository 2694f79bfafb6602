/*
 * Wraps its child content in a div with the accordion__item class, adding no state or behaviour of
 * its own.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Evberel.ChannelPortal.Components.Client;

public class AccordionItem : ComponentBase
{
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "accordion__item");
        builder.AddContent(2, ChildContent);
        builder.CloseElement();
    }
}
