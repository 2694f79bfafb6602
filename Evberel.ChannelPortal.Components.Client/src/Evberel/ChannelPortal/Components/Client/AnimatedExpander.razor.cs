/*
 * Wraps child content in a div whose open class follows Open, and raises Opened once each time
 * Open changes from false to true.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Evberel.ChannelPortal.Components.Client;

public class AnimatedExpander : ComponentBase
{
    [Parameter]
    public RenderFragment ChildContent { get; set; }

    [Parameter]
    public bool Open { get; set; }

    [Parameter]
    public EventCallback Opened { get; set; }

    private string? _class => Open ? "animated-expander--open" : "";

    /// <summary>
    /// Records that Opened was raised for the current opening. It is cleared when Open goes false
    /// so the next opening raises it again; for example, Open values true, true, false, true raise
    /// it twice.
    /// </summary>
    private bool _openedSent = false;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "animated-expander " + _class);
        builder.AddContent(2, ChildContent);
        builder.CloseElement();
    }

    protected override async Task OnParametersSetAsync()
    {
        if (Open && !_openedSent)
        {
            _openedSent = true;
            await Opened.InvokeAsync();
        }
        else if (!Open && _openedSent)
        {
            _openedSent = false;
        }
    }
}
