/*
 * Provides the shared sign-in page layout: an image pane beside a form column whose centred
 * container shows a logo above whatever the caller passes as ChildContent, followed by a localized
 * caption footer. The whole tree is built by hand in BuildRenderTree with fixed sequence numbers,
 * and every OpenElement or OpenComponent is matched by a Close call in nesting order.
 */
using Evberel.ChannelPortal.Components.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace Evberel.ChannelPortal.Client.Pages.Account.Components;

public class SignInTemplate : ComponentBase
{
    [Parameter, EditorRequired] public RenderFragment ChildContent { get; set; } = null!;
    [Inject] private IStringLocalizer<SignInTemplate> _localizer { get; set; } = null!;

    /// <summary>
    /// Output nests as page div, then image div, then form column; the column holds a spacer, the
    /// form container, a second spacer and the caption row.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "sign-in-template__page");
        builder.AddMarkupContent(2, "<div><img id=\"registration-image\" src=\"/images/SkiImages/unsplash-ski-4.jpg\" class=\"sign-in-template__image\" alt=\"Ski image for forgot password page.\"></div>");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "sign-in-template__form ");
        builder.AddMarkupContent(5, "<div class=\"sign-in-template__spacer\"></div>");

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "sign-in-template__form-container");
        builder.AddMarkupContent(16, "<img class=\"sign-in-template__logo mx-auto d-block\" src=\"/icons/Valvirel-Horizontal-Logo.svg\" alt=\"\">");
        // Caller content goes after the logo, inside the form container, so every page using this
        // template gets the same logo above its own form.
        builder.AddContent(8, ChildContent);
        builder.CloseElement();

        builder.AddMarkupContent(9, "<div class=\"sign-in-template__spacer\"></div>");

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "text-center m-3");
        builder.OpenComponent<Text>(12);
        builder.AddAttribute(13, "Typography", Typography.Caption);
        builder.AddAttribute(14, "ChildContent", (RenderFragment)(textBuilder =>
        {
            // The full English sentence is the lookup key; Value gives the localized text, which
            // is the key itself when no resource entry matches.
            textBuilder.AddContent(15, _localizer["Powered by Trader - © 2022 Olympic Software N.Z. Limited. All Rights Reserved."].Value);
        }));
        builder.CloseComponent();
        builder.CloseElement();

        // The first call closes the form column and the second closes the outer page div; dropping
        // either leaves the tree unbalanced.
        builder.CloseElement();
        builder.CloseElement();
    }
}
