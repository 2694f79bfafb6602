/*
 * Renders the about-us page at its route by building the render tree by hand rather than from
 * markup. It emits an SEORenderer scoped to "AboutUs", then a PageTitle, then a fixed heading. The
 * title text comes from the injected localizer and passes through AdjustTitle. The localizer is
 * the only state the component holds, and injection sets it before the first render.
 */
#pragma warning disable CS8618

namespace Evberel.ChannelPortal.Client.Pages.Corporate;

using Evberel.ChannelPortal;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using TraderX.Core.SEOModule.Shared.Client;
using TraderX.Core.SEOModule.Shared.Helpers;

[Route("/corporate/about-us")]
[SEOHint(nameof(ViewModel.SEO.SEOEntries.AboutUs))]
public class AboutUs : ComponentBase
{
    [Inject]
    private IStringLocalizer<AboutUs> _localizer { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The sequence numbers 0 to 7 must stay constant and in source order, since Blazor matches
        // frames between renders by these numbers.
        builder.OpenComponent<SEORenderer>(0);
        builder.AddAttribute(1, "Scope", "AboutUs");
        builder.CloseComponent();
        builder.AddMarkupContent(2, "\r\n");

        builder.OpenComponent<PageTitle>(3);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(title =>
            title.AddContent(5, ChannelPortalExtensions.AdjustTitle(_localizer["About Us"].Value))));
        builder.CloseComponent();
        builder.AddMarkupContent(6, "\r\n\r\n");

        builder.AddMarkupContent(7, "<h1>About Us</h1>");
    }
}
