/*
 * Puts whatever ChildContent it receives inside a single evberel-modal__actions div; with no
 * ChildContent the div renders empty.
 */
using Microsoft.AspNetCore.Components.Rendering;

namespace Evberel.ChannelPortal.Components.Client;

/// <summary>
/// Footer row that holds a modal's buttons.
/// </summary>
public class ModalActions : ComponentBase
{
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "evberel-modal__actions");
        builder.AddContent(2, ChildContent);
        builder.CloseElement();
    }
}
