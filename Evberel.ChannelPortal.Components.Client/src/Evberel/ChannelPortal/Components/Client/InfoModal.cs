/*
 * Renders a modal body as a Subheading1 title followed by a second Text holding the content.
 * Instance receives the ModalInstance cascaded by the modal provider when rendered inside it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Evberel.ChannelPortal.Components.Client;

public class InfoModal : ComponentBase
{
    [CascadingParameter] public ModalInstance Instance { get; set; } = default!;

    [Parameter]
    public string Title { get; set; } = default!;

    [Parameter]
    public string Content { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Text>(0);
        builder.AddAttribute(1, "Typography", Typography.Subheading1);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(title => title.AddContent(0, Title)));
        builder.CloseComponent();
        // Two line breaks are emitted as raw markup between the title and content.
        builder.AddMarkupContent(3, "\r\n\r\n");
        builder.OpenComponent<Text>(4);
        // The cast to MarkupString makes Blazor insert Content as HTML instead of encoding it as
        // text.
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(0, (MarkupString)Content)));
        builder.CloseComponent();
    }
}
