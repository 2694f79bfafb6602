/*
 * Renders a button with a fixed info icon and an optional text label. A click opens InfoModal
 * through the injected modal service and passes this component's Title and Content as that modal's
 * parameters. The request sets no title and hides the close button, but it stays dismissable.
 * Clicking the button changes none of this component's own state.
 */
using System;
using System.Collections.Generic;
using Evberel.ChannelPortal.Components.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Evberel.ChannelPortal.Components.Client
{
    public class InfoButton : ComponentBase
    {
        [Parameter]
        public string? Title { get; set; } = default!;

        [Parameter]
        public string? Content { get; set; } = default!;

        [Parameter]
        public int Size { get; set; } = 18;

        [Parameter]
        public string? ButtonText { get; set; } = default!;

        [Inject]
        IEvberelModalService EvberelModalService { get; set; } = default!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "class", "info-button");
            builder.AddAttribute(2, "onclick", (Action)OpenInfoModal);
            builder.OpenComponent<Icon>(3);
            builder.AddAttribute(4, "Markup", "<path d=\"M1 12C1 5.925 5.925 1 12 1s11 4.925 11 11-4.925 11-11 11S1 18.075 1 12Zm1.76 0c0 5.101 4.139 9.24 9.24 9.24s9.24-4.14 9.24-9.24S17.1 2.76 12 2.76 2.76 6.9 2.76 12Z\" fill=\"currentColor\"/> <path d=\"M10.815 7.656a1.185 1.185 0 1 0 2.37 0 1.185 1.185 0 0 0-2.37 0Zm1.777 2.764h-1.184a.198.198 0 0 0-.198.198v6.713c0 .109.089.198.198.198h1.184a.198.198 0 0 0 .198-.198v-6.713a.198.198 0 0 0-.198-.198Z\" fill=\"currentColor\"/>");
            builder.AddAttribute(5, "Size", Size);
            builder.CloseComponent();

            // Without non-blank ButtonText, only the icon is rendered inside the button.
            if (!string.IsNullOrWhiteSpace(ButtonText))
            {
                builder.OpenElement(6, "span");
                builder.OpenComponent<Text>(7);
                builder.AddAttribute(8, "Typography", Typography.Label2);
                builder.AddAttribute(9, "ChildContent", (RenderFragment)(content => content.AddContent(10, ButtonText)));
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Declared async void so it can be bound as an Action. The click handler returns as soon
        /// as Open yields and does not wait for the modal.
        /// </summary>
        private async void OpenInfoModal()
        {
            // Title and Content are added even when null, so both keys are always present in the
            // parameters.
            var parameters = new Dictionary<string, object>();
            parameters.Add("Title", this.Title);
            parameters.Add("Content", this.Content);

            await this.EvberelModalService.Open(
                new ModalRequest(
                    typeof(InfoModal),
                    title: null,
                    showCloseButton: false,
                    dismissable: true,
                    parameters: parameters
                )
            );
        }
    }
}
