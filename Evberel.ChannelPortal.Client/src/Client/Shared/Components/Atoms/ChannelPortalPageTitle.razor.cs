/*
 * Builds a page header row with a title column on the left and a slot for caller-supplied content
 * on the right. The title is always rendered as an H3 Text component, the subtitle only when one
 * is given, and EndContent is placed in its own flex container at the row's far end.
 */
using Evberel.ChannelPortal.Components.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Evberel.ChannelPortal.Client.Shared.Components.Atoms;

public class ChannelPortalPageTitle : ComponentBase
{
    [Parameter]
    public string Title { get; set; }

    [Parameter]
    public string SubTitle { get; set; }

    [Parameter]
    public RenderFragment EndContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex justify-content-between align-items-center account-page-title");

        // Inner column stacks the title above the optional subtitle; it is closed after the
        // subtitle block so both share it.
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "d-flex flex-column");

        builder.OpenComponent<Text>(4);
        builder.AddAttribute(5, "Typography", Typography.H3);
        builder.AddAttribute(6, "Class", "my-auto evberel-text--primary");
        builder.AddAttribute(7, "DisableMargin", true);
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(content => content.AddContent(9, Title)));
        builder.CloseComponent();

        // A null or empty SubTitle skips the whole subtitle block, so no empty wrapper div is left
        // under the title.
        if (!string.IsNullOrEmpty(SubTitle))
        {
            builder.OpenElement(10, "div");
            builder.OpenComponent<Text>(11);
            builder.AddAttribute(12, "Typography", Typography.Subtitle2);
            builder.AddAttribute(13, "Class", "evberel-text--secondary");
            builder.AddAttribute(14, "ChildContent", (RenderFragment)(content => content.AddContent(15, SubTitle)));
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.CloseElement();

        // EndContent is rendered even when null; the styled div is then emitted empty but still
        // takes part in the row layout.
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "my-auto d-flex align-items-center gap-4 pe-4");
        builder.AddContent(18, EndContent);
        builder.CloseElement();

        builder.CloseElement();
    }
}
