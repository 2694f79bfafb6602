/*
 * Renders a button styled as text, showing Text through the Text component in Label2 typography
 * with the optional TextClass applied.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Evberel.ChannelPortal.Components.Client;

public class TextButton : ComponentBase
{
    [Parameter, EditorRequired]
    public string Text { get; set; } = default!;

    [Parameter]
    public EventCallback OnClick { get; set; } = default!;

    [Parameter]
    public string? TextClass { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "class", "text-button");
        builder.AddAttribute(2, "onclick", new Action(HandleOnClick));
        builder.OpenComponent<Text>(3);
        builder.AddAttribute(4, "Class", TextClass);
        builder.AddAttribute(5, "Typography", Typography.Label2);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(7, Text)));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Each click awaits the OnClick callback; when no callback is bound, InvokeAsync completes
    /// without doing anything, so the button is inert.
    /// </summary>
    private async void HandleOnClick() => await OnClick.InvokeAsync();
}
