/*
 * Frames pages for visitors who are not signed in. It uses a full-height flex column, topped by an
 * empty sticky header container, with the page body in a growing region below. It cascades itself
 * so nested components can receive the layout instance.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.Localization;

namespace Evberel.ChannelPortal.Client.Shared.Layouts
{
    public class UnAuthedLayout : LayoutComponentBase
    {
        [Inject]
        private IStringLocalizer<UnAuthedLayout> _localizer { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<CascadingValue<UnAuthedLayout>>(0);
            __builder.AddAttribute(1, "Value", this);
            __builder.AddAttribute(2, "ChildContent", (RenderFragment)((contentBuilder) =>
            {
                contentBuilder.OpenElement(3, "div");
                contentBuilder.AddAttribute(4, "class", "d-flex flex-column min-vh-100");
                // Static markup: the sticky header div has no content here and is emitted as one
                // fixed markup block.
                contentBuilder.AddMarkupContent(5, "<div class=\"d-flex flex-column w-100 mw-100 position-sticky top-0 header-content\"></div>\r\n    \r\n        ");
                contentBuilder.OpenElement(6, "div");
                contentBuilder.AddAttribute(7, "class", "d-flex flex-grow-1");
                // The flex-grow wrapper lets the page body fill the height left under the header.
                contentBuilder.AddContent(8, Body);
                contentBuilder.CloseElement();
                contentBuilder.CloseElement();
            }
            ));
            __builder.CloseComponent();
        }
    }
}
