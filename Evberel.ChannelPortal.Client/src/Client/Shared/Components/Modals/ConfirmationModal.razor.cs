/*
 * Renders a confirmation prompt: ConfirmationMessage inside a Text component, followed by a
 * ModalActions bar with a cancel button and a confirm button. Cancel calls Cancel on the cascaded
 * ModalInstance, and Confirm passes true to its Close method. The component therefore needs an
 * ancestor that cascades a ModalInstance.
 */
using Evberel.ChannelPortal.Components.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace Evberel.ChannelPortal.Client.Shared.Components.Modals;
public class ConfirmationModal : ComponentBase
{
    [CascadingParameter] public ModalInstance Instance { get; set; } = default!;

    [Parameter] public string? ConfirmationMessage { get; set; }

    [Parameter] public string? ButtonText { get; set; }

    [Inject] private IStringLocalizer<ConfirmationModal> _localizer { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.OpenComponent<Text>(1);
        // The fragment reads ConfirmationMessage when it renders, so a null message yields an
        // empty Text component rather than an error.
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(message => message.AddContent(3, ConfirmationMessage)));
        builder.CloseComponent();
        builder.CloseElement();
        // This is whitespace-only markup between the message block and the actions, and it affects
        // spacing only.
        builder.AddMarkupContent(4, "\r\n\r\n");

        builder.OpenComponent<ModalActions>(5);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(actions =>
        {
            actions.OpenElement(7, "div");
            actions.AddAttribute(8, "class", "d-flex flex-row justify-content-between align-items-center my-2 align-self-end gap-2");
            actions.OpenElement(9, "div");
            actions.AddAttribute(10, "class", "d-flex flex-row gap-2 ");

            actions.OpenComponent<Button>(11);
            actions.AddAttribute(12, "Outlined", true);
            // Passing this as the receiver lets Blazor re-render this component after Cancel runs.
            actions.AddAttribute(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddAttribute(14, "ChildContent", (RenderFragment)(label => label.AddContent(15, _localizer["Cancel"].Value)));
            actions.CloseComponent();
            actions.AddMarkupContent(16, "\r\n            ");

            actions.OpenComponent<Button>(17);
            actions.AddAttribute(18, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
            // Only a null ButtonText falls back to the localized "Save"; an empty string still
            // wins and gives a blank label.
            actions.AddAttribute(19, "ChildContent", (RenderFragment)(label => label.AddContent(20, ButtonText ?? _localizer["Save"].Value)));
            actions.CloseComponent();

            actions.CloseElement();
            actions.CloseElement();
        }));
        builder.CloseComponent();
    }

    private void Cancel()
    {
        Instance.Cancel();
    }

    private void Confirm()
    {
        // This passes a plain true rather than a payload, unlike the reference string sent by
        // ProductRemovalConfirmationModal.
        Instance.Close(true);
    }
}
