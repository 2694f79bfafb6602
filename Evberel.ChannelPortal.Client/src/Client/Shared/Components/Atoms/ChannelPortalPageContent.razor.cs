/*
 * Wraps whatever child content it is given in a single div styled with the account-page-content
 * and bg-white classes, adding no logic of its own.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Evberel.ChannelPortal.Client.Shared.Components.Atoms;

public class ChannelPortalPageContent : ComponentBase
{
    [Parameter]
    public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "account-page-content bg-white");
        builder.AddContent(2, ChildContent);
        builder.CloseElement();
    }
}
