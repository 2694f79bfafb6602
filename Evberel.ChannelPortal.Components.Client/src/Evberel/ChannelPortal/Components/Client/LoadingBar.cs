/*
 * Renders a fixed div with role progressbar that wraps one inner bar div; it takes no parameters
 * or state, so every render emits the same markup.
 */
using Microsoft.AspNetCore.Components.Rendering;

namespace Evberel.ChannelPortal.Components.Client;

/// <summary>
/// Thin animated bar shown while something loads.
/// </summary>
public class LoadingBar : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "loading-bar");
        builder.AddAttribute(2, "role", "progressbar");
        builder.AddMarkupContent(3, "<div class=\"loading-bar__bar\"></div>");
        builder.CloseElement();
    }
}
