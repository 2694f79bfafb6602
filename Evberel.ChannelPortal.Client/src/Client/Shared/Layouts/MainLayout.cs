/*
 * Lays out the signed-in shell: a sidebar, a header area, the routed page body and a footer. The
 * layout passes itself down as a cascading value, so a page can reach it and call
 * SetNavigationContent. That call stores a fragment and rerenders the layout. When the stored
 * fragment is non-null, a navigation bar appears under the header. Passing null removes the bar on
 * the next render.
 */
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
        /// <summary>
        /// Fragment shown in the navigation bar. Null means no bar is rendered. Only
        /// SetNavigationContent changes it.
        /// </summary>
        private RenderFragment? _navigationContent;

        [Inject]
        private IBootstrapState _bootstrapState { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // Cascades this instance so nested pages and components can receive MainLayout and set
            // the navigation content.
            __builder.OpenComponent<CascadingValue<MainLayout>>(0);
            __builder.AddAttribute(1, "Value", this);
            // Sequence numbers stay fixed per source position, even inside the conditional block,
            // so the render diff can match elements between renders.
            __builder.AddAttribute(2, "ChildContent", (RenderFragment)((contentBuilder) =>
            {
                contentBuilder.OpenElement(3, "div");
                contentBuilder.AddAttribute(4, "class", "page");
                contentBuilder.AddAttribute(5, "b-29ziv26u77");
                contentBuilder.OpenElement(6, "div");
                contentBuilder.AddAttribute(7, "class", "sidebar pe-3");
                contentBuilder.AddAttribute(8, "b-29ziv26u77");
                contentBuilder.OpenComponent<Sidebar>(9);
                contentBuilder.CloseComponent();
                contentBuilder.CloseElement();
                contentBuilder.AddMarkupContent(10, "\r\n        ");
                contentBuilder.OpenElement(11, "main");
                contentBuilder.AddAttribute(12, "class", "main");
                contentBuilder.AddAttribute(13, "b-29ziv26u77");
                contentBuilder.OpenElement(14, "div");
                contentBuilder.AddAttribute(15, "class", "header");
                contentBuilder.AddAttribute(16, "b-29ziv26u77");
                contentBuilder.OpenComponent<Header>(17);
                contentBuilder.CloseComponent();
                // The bar wrapper is emitted only while a fragment is set. With null, sequences
                // 18–21 are skipped entirely, not rendered empty.
                if (_hasNavigationContent)
                {
                    contentBuilder.OpenElement(18, "div");
                    contentBuilder.AddAttribute(19, "class", "w-100 bg-white px-4 py-2 d-flex flex-row align-items-center navigation-actions");
                    contentBuilder.AddAttribute(20, "b-29ziv26u77");
                    contentBuilder.AddContent(21, _navigationContent);
                    contentBuilder.CloseElement();
                }
                contentBuilder.CloseElement();
                contentBuilder.AddMarkupContent(22, "\r\n            ");
                contentBuilder.OpenElement(23, "div");
                contentBuilder.AddAttribute(24, "class", "content flex-grow-1 pe-3 d-flex flex-column");
                contentBuilder.AddAttribute(25, "b-29ziv26u77");
                // The routed page renders inside the flexible content column, between the header
                // block and the footer.
                contentBuilder.AddContent(26, Body);
                contentBuilder.CloseElement();
                contentBuilder.OpenComponent<Footer>(27);
                contentBuilder.CloseComponent();
                contentBuilder.CloseElement();
                contentBuilder.CloseElement();
            }
            ));
            __builder.CloseComponent();
        }

        private bool _hasNavigationContent => _navigationContent != null;

        /// <summary>
        /// The field is not a component parameter, so assigning it alone would not rerender.
        /// StateHasChanged is what makes the new bar, or its removal, show up.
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
