/*
 * Renders each string in ErrorMessages in its own div-wrapped Text block, followed by a
 * ModalActions bar with one localized "Close" button. That button's handler calls Cancel on the
 * cascaded ModalInstance, not Close. An empty list renders only the button bar, and a null list
 * throws when the loop counts it.
 */
using Evberel.ChannelPortal.Components.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using System.Collections.Generic;
using System.Linq;

namespace Evberel.ChannelPortal.Client.Shared.Components.Modals;
public class ErrorMessageModal : ComponentBase
{
    [CascadingParameter] public ModalInstance Instance { get; set; } = default!;

    [Parameter] public List<string> ErrorMessages { get; set; } = default!;

    [Inject] private IStringLocalizer<ErrorMessageModal> _localizer { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Each pass reuses sequence numbers 0 to 3, which Blazor allows inside a loop. Without
        // keys, messages are matched to the previous render by position.
        for (int index = 0; index < ErrorMessages.Count(); index++)
        {
            // Copying the element into a local gives each ChildContent lambda its own message.
            // Capturing index instead would read its final value, equal to Count, when the
            // fragment later runs.
            string message = ErrorMessages.ElementAt(index);
            builder.OpenElement(0, "div");
            builder.OpenComponent<Text>(1);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(content => content.AddContent(3, message)));
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.OpenComponent<ModalActions>(4);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(actions =>
        {
            actions.OpenElement(6, "div");
            actions.AddAttribute(7, "class", "d-flex flex-row justify-content-between align-items-center my-2 align-self-end gap-2");
            actions.OpenElement(8, "div");
            actions.AddAttribute(9, "class", "d-flex flex-row gap-2 ");

            actions.OpenComponent<Button>(10);
            actions.AddAttribute(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            actions.AddAttribute(12, "ChildContent", (RenderFragment)(label => label.AddContent(13, _localizer["Close"].Value)));
            actions.CloseComponent();

            actions.CloseElement();
            actions.CloseElement();
        }));
        builder.CloseComponent();
    }

    private void Close()
    {
        Instance.Cancel();
    }
}
