/*
 * Wraps ActivityStatusView so that pages only have to supply the loaded content. The Monitor and
 * three fragments are forwarded to it, and when a caller leaves out Initializing or Loading, a
 * shared page skeleton is shown in that state instead. The fallback is chosen inside each fragment
 * at render time, so an Initializing or Loading set later takes effect on the next render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TraderX.Core.Essentials.Client.Components;
using TraderX.Core.Shared.Client.StateManagement;

namespace Evberel.ChannelPortal.Client.Shared.ActivityMonitor
{
    public class ChannelPortalActivityStatusView : ComponentBase
    {
        [Parameter, EditorRequired]
        public IStateMonitor Monitor { get; set; }
        [Parameter, EditorRequired]
        public RenderFragment Loaded { get; set; }
        [Parameter]
        public RenderFragment Initializing { get; set; }
        [Parameter]
        public RenderFragment Loading { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Each call site has its own fixed sequence number so the renderer's diff can match
            // frames between renders. The numbers do not have to be contiguous, only constant for
            // each call site.
            builder.OpenComponent<ActivityStatusView>(0);
            builder.AddAttribute(1, "Monitor", Monitor);
            builder.AddAttribute(2, "Initializing", (RenderFragment)(content =>
            {
                // This check runs every time the fragment renders, so an omitted parameter falls
                // back to the skeleton rather than rendering nothing.
                if (Initializing != null)
                    content.AddContent(3, Initializing);
                else
                    content.AddContent(4, _basicPageSkeleton);
            }));
            builder.AddAttribute(5, "Loading", (RenderFragment)(content =>
            {
                if (Loading != null)
                    content.AddContent(6, Loading);
                else
                    content.AddContent(7, _basicPageSkeleton);
            }));
            builder.AddAttribute(8, "Loaded", (RenderFragment)(content =>
            {
                // Loaded is EditorRequired and is passed through unchanged. Unlike the other two
                // fragments it has no fallback.
                content.AddContent(9, Loaded);
            }));
            builder.CloseComponent();
        }
        
        /// <summary>
        /// The skeleton has a padded header row and a body block. The header holds one 100x50
        /// placeholder on the left and a group of two on the right, pushed apart by
        /// justify-content-between. Below it, a full-width block 500px tall stands in for the page
        /// body.
        /// </summary>
        private RenderFragment _basicPageSkeleton = builder =>
        {
            builder.OpenElement(10, "div");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "py-4 d-flex justify-content-between align-items-center");
            builder.OpenComponent<Evberel.ChannelPortal.Client.Shared.Components.Atoms.Skeleton>(13);
            builder.AddAttribute(14, "Width", "100px");
            builder.AddAttribute(15, "Height", "50px");
            builder.CloseComponent();
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "d-flex gap-4");
            builder.OpenComponent<Evberel.ChannelPortal.Client.Shared.Components.Atoms.Skeleton>(19);
            builder.AddAttribute(20, "Width", "100px");
            builder.AddAttribute(21, "Height", "50px");
            builder.CloseComponent();
            builder.OpenComponent<Evberel.ChannelPortal.Client.Shared.Components.Atoms.Skeleton>(23);
            builder.AddAttribute(24, "Width", "100px");
            builder.AddAttribute(25, "Height", "50px");
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenComponent<Evberel.ChannelPortal.Client.Shared.Components.Atoms.Skeleton>(27);
            builder.AddAttribute(28, "Width", "100%");
            builder.AddAttribute(29, "Height", "500px");
            builder.CloseComponent();
            builder.CloseElement();
        };
    }
}
