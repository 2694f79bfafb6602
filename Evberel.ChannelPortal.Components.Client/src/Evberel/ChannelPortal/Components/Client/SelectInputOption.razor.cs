/*
 * Renders one option element whose value attribute is Value and whose label is ChildContent, for
 * use inside a SelectInput of the same TValue, which cascades itself as Parent.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Evberel.ChannelPortal.Components.Client;

public class SelectInputOption<TValue> : ComponentBase
{
    [CascadingParameter]
    private SelectInput<TValue> Parent { get; set; } = default!;

    [Parameter]
    public RenderFragment ChildContent { get; set; } = default!;

    [Parameter]
    public TValue Value { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "option");
        builder.AddAttribute(1, "value", Value);
        builder.AddContent(2, ChildContent);
        builder.CloseElement();
    }
}
