/*
 * Renders a centered error panel: an image from the site's images folder, a heading with
 * ErrorDialog, and a primary button that links to Link and is labelled with ButtonText. Each
 * parameter has a default, so the component can be placed with no arguments.
 */
using Evberel.ChannelPortal.Components.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Evberel.ChannelPortal.Client.Shared.Components.Organisms;

public class ErrorMessage : ComponentBase
{
    [Parameter]
    public string ErrorDialog { get; set; } = "Error Message";

    /// <summary>
    /// Image must be placed in the wwwroot/images/ folder
    /// </summary>
    [Parameter]
    public string ErrorImage { get; set; } = "empty/undraw_void_3ggu.svg";

    /// <summary>
    /// Link of where the button should direct to
    /// </summary>
    [Parameter]
    public string Link { get; set; } = "https://stackoverflow.com/";
    
    /// <summary>
    /// text of button
    /// </summary>
    [Parameter]
    public string ButtonText { get; set; } = "Error!";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex flex-column align-items-center h-100 w-100 m-auto");
        // AddAttribute with only a name adds a bare attribute; the same one is put on each plain
        // element here, while the Text and Button components do not receive it.
        builder.AddAttribute(2, "b-uh06viocud");

        builder.OpenElement(3, "img");
        builder.AddAttribute(4, "class", "p-4 w-50 align-self-center justify-content-center error-message-image");
        // ErrorImage is appended to a relative "images/" path with no separator check, so it is
        // given without a leading slash.
        builder.AddAttribute(5, "src", "images/" + ErrorImage);
        // ErrorDialog also serves as the image's alt text, so one value describes both image and
        // heading.
        builder.AddAttribute(6, "alt", ErrorDialog);
        builder.AddAttribute(7, "b-uh06viocud");
        builder.CloseElement();

        builder.AddMarkupContent(8, "\r\n    ");
        builder.OpenComponent<Text>(9);
        builder.AddAttribute(10, "Typography", Typography.H5);
        builder.AddAttribute(11, "Class", "pb-3");
        builder.AddAttribute(12, "ChildContent", (RenderFragment)(content => content.AddContent(13, ErrorDialog)));
        builder.CloseComponent();

        builder.AddMarkupContent(14, "\r\n    ");
        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "mb-4");
        builder.AddAttribute(17, "b-uh06viocud");
        builder.OpenComponent<Button>(18);
        builder.AddAttribute(19, "Href", Link);
        builder.AddAttribute(20, "Variant", Variant.Primary);
        builder.AddAttribute(21, "ChildContent", (RenderFragment)(content => content.AddContent(22, ButtonText)));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }
}
