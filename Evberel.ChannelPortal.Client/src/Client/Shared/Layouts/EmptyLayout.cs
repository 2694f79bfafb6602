/*
 * Renders a page body with no surrounding markup, so a page using this layout gets no header,
 * sidebar or footer.
 */
using Evberel.ChannelPortal.Client.Shared.Layouts.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.Localization;

namespace Evberel.ChannelPortal.Client.Shared.Layouts
{
    public class EmptyLayout : LayoutComponentBase
    {

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.AddContent(0, Body);
        }
   }
}
