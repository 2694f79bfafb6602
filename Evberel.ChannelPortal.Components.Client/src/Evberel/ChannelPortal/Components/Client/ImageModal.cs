/*
 * Renders a modal body as one img element with the image-modal class, taking its source and alt
 * text from parameters. When rendered inside the modal provider, Instance receives the
 * ModalInstance that the provider cascades.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Evberel.ChannelPortal.Components.Client;

public class ImageModal : ComponentBase
{
    [CascadingParameter] public ModalInstance Instance { get; set; } = default!;

    [Parameter]
    public string MobileImageSource { get; set; } = default!;
    [Parameter]
    public string DesktopImageSource { get; set; } = default!;
    [Parameter]
    public string AltText { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "img");
        builder.AddAttribute(1, "class", "image-modal");
        // The mobile source is used as the src; if it is null, Blazor leaves the attribute out.
        builder.AddAttribute(2, "src", MobileImageSource);
        builder.AddAttribute(3, "alt", AltText);
        builder.CloseElement();
    }
}
