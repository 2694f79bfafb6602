/*
 * Renders the frame of one modal. It has a focusable backdrop, an inner anchor that stops clicks
 * from reaching the backdrop, and a content box with an optional title bar and close button around
 * ChildContent. Layout classes come from flags on ModalRequest, and Dismissing adds a class while
 * the modal closes. Escape, backdrop clicks and the close button all end in ModalInstance.Cancel,
 * but DisableDismiss blocks the first two. The backdrop takes focus on first render so key presses
 * reach its handler.
 */
using System.Threading.Tasks;
using Evberel.ChannelPortal.Components.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Evberel.ChannelPortal.Components.Client
{
    public class Modal : ComponentBase
    {
        [Parameter]
        public ModalRequest ModalRequest { get; set; } = default!;

        [Parameter]
        public ModalInstance? ModalInstance { get; set; } = default!;

        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        [Parameter]
        public bool Dismissing { get; set; } = false;

        private ElementReference? _elementReference;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // Empty flag strings leave extra spaces. With only Fullscreen set, the class is
            // "evberel-modal  evberel-modal--fullscreen".
            builder.AddAttribute(1, "class", "evberel-modal " + _dismissing + " " + _fullscreen);
            // A tabindex of -1 lets the div receive focus from code, as OnAfterRenderAsync does,
            // without joining the tab order.
            builder.AddAttribute(2, "tabindex", "-1");
            builder.AddAttribute(3, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKey));
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseModal));
            builder.AddElementReferenceCapture(5, value => _elementReference = value);

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "evberel-modal__anchor");
            // Stops clicks inside the dialog from bubbling to the backdrop's onclick, so only
            // clicks outside the content call CloseModal.
            builder.AddEventStopPropagationAttribute(8, "onclick", true);

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "evberel-modal__content " + _noPadding + " " + _scrollbar);

            // With a null Title, neither the header nor the close button is rendered, whatever
            // HideClose says.
            if (this.ModalRequest.Title != null)
            {
                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "evberel-modal__header d-flex flex-row align-content-center justify-content-between gap-4");
                builder.OpenComponent<Text>(13);
                builder.AddAttribute(14, "Class", "evberel-text--primary");
                builder.AddAttribute(15, "Typography", Typography.Subheading1);
                builder.AddAttribute(16, "ChildContent", (RenderFragment)(content => content.AddContent(17, this.ModalRequest.Title)));
                builder.CloseComponent();

                if (!this.ModalRequest.HideClose)
                {
                    builder.OpenElement(18, "button");
                    // Calls Cancel directly instead of going through CloseModal, so this button
                    // closes the modal even when DisableDismiss is set.
                    builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, this.ModalInstance!.Cancel));
                    builder.AddAttribute(20, "class", "evberel-modal__close " + _fixedIcon);
                    builder.AddMarkupContent(21, "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"24\" height=\"24\" fill=\"var(--evberel-primary-400)\" viewBox=\"0 0 16 16\"><path d=\"M16 8A8 8 0 1 1 0 8a8 8 0 0 1 16 0zM5.354 4.646a.5.5 0 1 0-.708.708L7.293 8l-2.647 2.646a.5.5 0 0 0 .708.708L8 8.707l2.646 2.647a.5.5 0 0 0 .708-.708L8.707 8l2.647-2.646a.5.5 0 0 0-.708-.708L8 7.293 5.354 4.646z\"></path></svg>");
                    builder.CloseElement();
                }

                builder.CloseElement();
            }

            builder.AddContent(22, ChildContent);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        void OnKey(KeyboardEventArgs? eventArgs)
        {
            // Lowercases Code before comparing, so "Escape" matches. Null event args or a null
            // Code leave the modal open.
            if (eventArgs?.Code?.ToLower() == "escape")
                CloseModal();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
                await _elementReference!.Value.FocusAsync();

            await base.OnAfterRenderAsync(firstRender);
        }

        void CloseModal()
        {
            // Escape and backdrop clicks both route through here, so DisableDismiss blocks them
            // both.
            if (!this.ModalRequest.DisableDismiss)
                this.ModalInstance!.Cancel.Invoke();
        }

        string _dismissing => Dismissing ? "evberel-modal--dismissing" : "";

        string _noPadding => this.ModalRequest.Fullscreen ? "evberel-modal__content--no-padding" : "";

        string _fullscreen => this.ModalRequest.Fullscreen ? "evberel-modal--fullscreen" : "";

        string _fixedIcon => this.ModalRequest.Fullscreen ? "evberel-modal__close--fixed" : "";

        string _scrollbar => this.ModalRequest.Scrollbar ? "evberel-modal--scrollbar" : "";
    }
}
