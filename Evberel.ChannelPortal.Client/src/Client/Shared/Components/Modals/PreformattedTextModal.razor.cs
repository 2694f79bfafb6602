/*
 * Shows each entry of TextItems in its own pre element, keeping its whitespace and line breaks.
 * The entries sit in a padded div capped at 80% of the dynamic viewport height, which scrolls when
 * taller. It renders no buttons.
 */
using Evberel.ChannelPortal.Components.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using System.Collections.Generic;

namespace Evberel.ChannelPortal.Client.Shared.Components.Modals;
public class PreformattedTextModal : ComponentBase
{
    [CascadingParameter] public ModalInstance Instance { get; set; } = default!;

    [Parameter] public List<string> TextItems { get; set; } = default!;

    [Inject] private IStringLocalizer<PreformattedTextModal> _localizer { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "overflow-auto p-4");
        builder.AddAttribute(2, "style", "max-height:80dvh");
        // An empty list gives an empty scroll container, and a null list throws here.
        foreach (string textItem in TextItems)
        {
            builder.OpenElement(3, "pre");
            builder.AddContent(4, textItem);
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
