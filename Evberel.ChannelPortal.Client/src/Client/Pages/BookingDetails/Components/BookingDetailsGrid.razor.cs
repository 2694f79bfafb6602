/*
 * Lays out two panels side by side in a Bootstrap row. Each panel is a half-width column (col-6)
 * that stacks its content vertically with gap-3 spacing. Only LeftPanel and RightPanel reach the
 * markup, and the caller supplies both as render fragments.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Evberel.ChannelPortal.Client.Pages.BookingDetails.Components;

public class BookingDetailsGrid : ComponentBase
{
    [Parameter] public RenderFragment LeftPanelHeader { get; set; } = null!;
    [Parameter] public RenderFragment LeftPanel { get; set; } = null!;
    [Parameter] public RenderFragment RightPanelHeader { get; set; } = null!;
    [Parameter] public RenderFragment RightPanel { get; set; } = null!;

    /// <summary>
    /// The sequence numbers are fixed literals, so Blazor's diffing matches each element to its
    /// counterpart across renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "col-6 d-flex flex-column gap-3");
        builder.AddContent(4, LeftPanel);
        builder.CloseElement();

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "col-6 d-flex flex-column gap-3");
        builder.AddContent(7, RightPanel);
        builder.CloseElement();

        builder.CloseElement();
    }
}
