using System.Threading.Tasks;
using Evberel.ChannelPortal.Client.Shared.Layouts.Components;
using Evberel.ChannelPortal.ViewModel.Shared.State;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;

namespace Evberel.ChannelPortal.Client.Shared.Layouts
{
    public class MainLayout : LayoutComponentBase
    {
        private RenderFragment? _navigationContent;

        [Inject]
        private IBootstrapState _bootstrapState { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // Cascades this layout so child pages can reach it, mainly to call
            // SetNavigationContent.
            __builder.OpenComponent<CascadingValue<MainLayout>>(0);
            __builder.AddAttribute(1, "Value", (object)this);
            __builder.AddAttribute(2, "ChildContent", (RenderFragment)((__builder2) =>
            {
                __builder2.OpenElement(3, "div");
                __builder2.AddAttribute(4, "class", "page");
                // The b- attributes scope this layout's CSS isolation styles; every element styled
                // by them needs the same attribute.
                __builder2.AddAttribute(5, "b-29ziv26u77");
                __builder2.OpenElement(6, "div");
                __builder2.AddAttribute(7, "class", "sidebar pe-3");
                __builder2.AddAttribute(8, "b-29ziv26u77");
                __builder2.OpenComponent<Sidebar>(9);
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(10, "\r\n        ");
                __builder2.OpenElement(11, "main");
                __builder2.AddAttribute(12, "class", "main");
                __builder2.AddAttribute(13, "b-29ziv26u77");
                __builder2.OpenElement(14, "div");
                __builder2.AddAttribute(15, "class", "header");
                __builder2.AddAttribute(16, "b-29ziv26u77");
                __builder2.OpenComponent<Header>(17);
                __builder2.CloseComponent();
                // The navigation bar is rendered only while a page has supplied content; passing
                // null removes it.
                if (_hasNavigationContent)
                {
                    __builder2.OpenElement(18, "div");
                    __builder2.AddAttribute(19, "class", "w-100 bg-white px-4 py-2 d-flex flex-row align-items-center navigation-actions");
                    __builder2.AddAttribute(20, "b-29ziv26u77");
                    // Sequence numbers inside the conditional block stay fixed so the diff
                    // algorithm matches elements across renders.
                    __builder2.AddContent(21, _navigationContent);
                    __builder2.CloseElement();
                }
                __builder2.CloseElement();
                __builder2.AddMarkupContent(22, "\r\n            ");
                // flex-grow-1 makes the body take the remaining space under the header.
                __builder2.OpenElement(23, "div");
                __builder2.AddAttribute(24, "class", "content flex-grow-1 pe-3 d-flex flex-column");
                __builder2.AddAttribute(25, "b-29ziv26u77");
                __builder2.AddContent(26, Body);
                __builder2.CloseElement();
                __builder2.OpenComponent<Footer>(27);
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.CloseElement();
            }
            ));
            __builder.CloseComponent();
        }

        private bool _hasNavigationContent => _navigationContent != null;

        /// <summary>
        /// Called by child pages; StateHasChanged is needed because the field change alone does not
        /// trigger a re-render of the layout.
        /// </summary>
        public void SetNavigationContent(RenderFragment? navigationContent)
        {
            _navigationContent = navigationContent;
            StateHasChanged();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
        }
    }
}
