/*
 * Shows a message and asks the user to confirm or cancel. Both buttons act on the cascaded
 * ModalInstance: Cancel calls its Cancel method, and Confirm calls Close with Message as the
 * argument, so the opener gets back the same text it passed in. An enclosing modal must cascade
 * Instance, because both handlers dereference it without a null check.
 */
using Evberel.ChannelPortal.Components.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace Evberel.ChannelPortal.Client.Shared.Components.Modals;

public class BookingDeletionConfirmationModal : ComponentBase
{
    [CascadingParameter]
    public ModalInstance? Instance { get; set; }
    [Parameter]
    public string Message { get; set; } = null!;
    [Inject]
    private IStringLocalizer<BookingDeletionConfirmationModal> _localizer { get; set; } = null!;
    private void Cancel()
    {
        Instance!.Cancel();
    }

    private void Confirm()
    {
        // The result passed back is Message itself rather than a flag, so a confirmed dialog hands
        // the caller the string it supplied.
        Instance!.Close(Message);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Text>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(content => content.AddContent(2, Message)));
        builder.CloseComponent();
        // Emits a literal line break as raw markup between the message and the action row.
        builder.AddMarkupContent(3, "\r\n");

        builder.OpenComponent<ModalActions>(4);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(actions =>
        {
            actions.OpenElement(6, "div");
            actions.AddAttribute(7, "class", "d-flex flex-row justify-content-between align-items-center my-2 align-self-end gap-2");
            actions.OpenElement(8, "div");
            actions.AddAttribute(9, "class", "d-flex flex-row gap-2 ");

            actions.OpenComponent<Button>(10);
            // Passing this as the receiver means Blazor calls StateHasChanged on this component
            // after the click handler runs.
            actions.AddAttribute(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddAttribute(12, "Variant", Variant.Secondary);
            actions.AddAttribute(13, "ChildContent", (RenderFragment)(label => label.AddContent(14, _localizer["Cancel"].Value)));
            actions.CloseComponent();
            actions.AddMarkupContent(15, "\r\n            ");

            // This button sets no Variant, so it keeps the Button component's default look, while
            // Cancel is marked Secondary.
            actions.OpenComponent<Button>(16);
            actions.AddAttribute(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
            actions.AddAttribute(18, "ChildContent", (RenderFragment)(label => label.AddContent(19, _localizer["Confirm"].Value)));
            actions.CloseComponent();

            actions.CloseElement();
            actions.CloseElement();
        }));
        builder.CloseComponent();
    }
}
