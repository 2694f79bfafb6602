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
            // Cascades the layout itself so pages under it can receive this instance as a
            // cascading parameter.
            __builder.OpenComponent<CascadingValue<UnAuthedLayout>>(0);
            __builder.AddAttribute(1, "Value", (object)this);
            __builder.AddAttribute(2, "ChildContent", (RenderFragment)((__builder2) =>
            {
                __builder2.OpenElement(3, "div");
                __builder2.AddAttribute(4, "class", "d-flex flex-column min-vh-100");
                // Empty sticky header placeholder kept at the top while the page scrolls.
                __builder2.AddMarkupContent(5, "<div class=\"d-flex flex-column w-100 mw-100 position-sticky top-0 header-content\"></div>\r\n    \r\n        ");
                __builder2.OpenElement(6, "div");
                // flex-grow-1 lets the body fill the height left under the header inside the
                // min-vh-100 column.
                __builder2.AddAttribute(7, "class", "d-flex flex-grow-1");
                __builder2.AddContent(8, Body);
                __builder2.CloseElement();
                __builder2.CloseElement();
            }
            ));
            __builder.CloseComponent();
        }
    }
}
