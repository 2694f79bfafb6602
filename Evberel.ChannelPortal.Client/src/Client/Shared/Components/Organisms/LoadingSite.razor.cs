/*
 * Renders a fixed full-area loading screen: a logo, a status line and a two-part loader.
 * Everything is emitted as one markup block with no parameters or state, so it never changes after
 * the first render. The Layout attribute pairs it with EmptyLayout.
 */
using Evberel.ChannelPortal.Client.Shared.Layouts;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace Evberel.ChannelPortal.Client.Shared.Components.Organisms;

[Layout(typeof(EmptyLayout))]
public class LoadingSite : ComponentBase
{
    [Inject]
    private IStringLocalizer<LoadingSite> _localizer { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // A single AddMarkupContent frame inserts the whole block as raw HTML, so edits must keep
        // the markup well formed, with the same bare attribute repeated on each element.
        builder.AddMarkupContent(0,
            "<div class=\"d-flex flex-grow-1 align-items-center justify-content-center overflow-hidden\" b-jbshzoyv91>" +
            "<div class=\"evberel-loading\" style=\"background: #2e374a\" b-jbshzoyv91>" +
            "<img class=\"evberel-loading__logo\" src=\"/icons/Valvirel-Horizontal-Logo.svg\" b-jbshzoyv91>\r\n        " +
            "<div class=\"evberel-loading__status\" b-jbshzoyv91>\r\n            Loading Channel Portal\r\n            " +
            "<div class=\"evberel-loader\" b-jbshzoyv91><div class=\"evberel-loader__primary\" b-jbshzoyv91></div>\r\n                " +
            "<div class=\"evberel-loader__secondary\" style=\"background: #8de6cd\" b-jbshzoyv91></div></div></div></div></div>");
    }
}
