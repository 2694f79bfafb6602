/*
 * Asks for confirmation by showing Message in a Text component, then a ModalActions bar with
 * localized "Cancel" and "Confirm" buttons. Cancel calls Cancel on the cascaded ModalInstance.
 * Confirm passes BasketLineReference to its Close method, so the value handed to Close is that
 * reference string rather than the true that ConfirmationModal passes.
 */
using Evberel.ChannelPortal.Components.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace Evberel.ChannelPortal.Client.Shared.Components.Modals;
public class ProductRemovalConfirmationModal : ComponentBase
{
    [CascadingParameter] public ModalInstance Instance { get; set; } = default!;

    /// <summary>
    /// This is read only at click time in Confirm. It is never rendered, and nothing here checks it
    /// for null or empty.
    /// </summary>
    [Parameter] public string BasketLineReference { get; set; } = default!;

    [Parameter] public string? Message { get; set; }

    [Inject] private IStringLocalizer<ProductRemovalConfirmationModal> _localizer { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Text>(0);
        // A null Message renders an empty Text component.
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(content => content.AddContent(2, Message)));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\r\n");

        builder.OpenComponent<ModalActions>(4);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(actions =>
        {
            actions.OpenElement(6, "div");
            actions.AddAttribute(7, "class", "d-flex flex-row justify-content-between align-items-center my-2 align-self-end gap-2");
            actions.OpenElement(8, "div");
            actions.AddAttribute(9, "class", "d-flex flex-row gap-2 ");

            actions.OpenComponent<Button>(10);
            actions.AddAttribute(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            // Marks the cancel button with the Secondary variant, where ConfirmationModal marks
            // its cancel button Outlined instead.
            actions.AddAttribute(12, "Variant", Variant.Secondary);
            actions.AddAttribute(13, "ChildContent", (RenderFragment)(label => label.AddContent(14, _localizer["Cancel"].Value)));
            actions.CloseComponent();
            actions.AddMarkupContent(15, "\r\n            ");

            actions.OpenComponent<Button>(16);
            actions.AddAttribute(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
            actions.AddAttribute(18, "ChildContent", (RenderFragment)(label => label.AddContent(19, _localizer["Confirm"].Value)));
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
        Instance.Close(BasketLineReference);
    }
}
