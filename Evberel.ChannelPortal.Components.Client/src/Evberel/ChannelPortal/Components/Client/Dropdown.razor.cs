/*
 * Renders a toggle button, or an icon button when Icon is set, that shows or hides a positioned
 * menu of ChildContent. A click flips _isOpen through an EventCallback, which re-renders the
 * component, and the open panel is added to the render tree only while _isOpen is true. A
 * JavaScript module imported during initialization is handed the root element and a .NET object
 * reference once, after a later render, so script can call ForceClose. After every render while
 * open, the module is asked to check the viewport. Dispose releases the reference and the module.
 */
using System;
using System.Threading.Tasks;
using Evberel.ChannelPortal.Components.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Evberel.ChannelPortal.Components.Client
{
    public class Dropdown : ComponentBase, IDisposable
    {
        [Parameter]
        public RenderFragment? ChildContent { get; set; } = default!;

        [Parameter]
        public string? Icon { get; set; } = default!;

        [Parameter]
        public bool Disabled { get; set; } = default!;

        [Parameter]
        public ButtonSize Size { get; set; } = default!;

        [Parameter]
        public Variant Variant { get; set; } = default!;

        [Parameter]
        public DropdownDirection Direction { get; set; } = default!;

        [Parameter]
        public string Label { get; set; } = default!;

        [Parameter]
        public int IconSize { get; set; } = 28;

        [Parameter]
        public string ViewBoxSize { get; set; } = "0 0 28 28";

        /// <summary>
        /// Decides whether the container, arrow and menu are rendered. Only OnClick and ForceClose
        /// change it.
        /// </summary>
        bool _isOpen = false;

        public ElementReference? DropdownRef { get; set; } = default!;

        public ElementReference? DropdownContainerRef { get; set; } = default!;

        /// <summary>
        /// Suffix added to the container and arrow base classes. For Direction Top the container
        /// class becomes "dropdown__container dropdown__container--position-top".
        /// </summary>
        string? _cssPositionClass => DropDownPosition(Direction);

        bool _isClient = false;
        /// <summary>
        /// Guards the attach call so the close handler is registered with the module at most once
        /// per component instance.
        /// </summary>
        bool _hasAttached = false;

        /// <summary>
        /// Null until the import in OnInitializedAsync completes, which is why OnAfterRenderAsync
        /// and Dispose test it before use.
        /// </summary>
        IJSObjectReference script = default!;
        /// <summary>
        /// Created at the attach call and passed to the module; disposing it in Dispose ends script
        /// access to this instance.
        /// </summary>
        DotNetObjectReference<Dropdown>? _objectReference;
        [Inject] IJSRuntime JS { get; set; } = default!;

        /// <summary>
        /// Sequence numbers are fixed per source position so the diff can match elements between
        /// renders. Both toggle branches show Label as content and share OnClick.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dropdown");
            builder.AddElementReferenceCapture(2, value => DropdownRef = value);

            // A null, empty or whitespace Icon selects the text Button. Disabled, Size and Variant
            // are passed only on this branch.
            if (string.IsNullOrWhiteSpace(Icon))
            {
                builder.OpenComponent<Button>(3);
                builder.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
                builder.AddAttribute(5, "Disabled", Disabled);
                builder.AddAttribute(6, "CssClass", "dropdown-toggle w-100");
                builder.AddAttribute(7, "Size", Size);
                builder.AddAttribute(8, "Variant", Variant);
                builder.AddAttribute(9, "ChildContent", (RenderFragment)(content => content.AddContent(10, Label)));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<IconButton>(11);
                builder.AddAttribute(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
                builder.AddAttribute(13, "ButtonClass", "dropdown__button ");
                builder.AddAttribute(14, "Markup", Icon);
                builder.AddAttribute(15, "Size", IconSize);
                builder.AddAttribute(16, "ViewBox", ViewBoxSize);
                builder.AddAttribute(17, "IconAfterText", true);
                builder.AddAttribute(18, "ChildContent", (RenderFragment)(content => content.AddContent(19, Label)));
                builder.CloseComponent();
            }

            if (_isOpen)
            {
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "id", "open-dropdown");
                builder.AddAttribute(22, "class", "dropdown__container dropdown__container" + _cssPositionClass);
                builder.AddElementReferenceCapture(23, value => DropdownContainerRef = value);

                builder.OpenElement(24, "div");
                builder.AddAttribute(25, "id", "open-dropdown-arrow");
                builder.AddAttribute(26, "class", "dropdown__arrow dropdown__arrow" + _cssPositionClass);
                builder.OpenComponent<Icon>(27);
                builder.AddAttribute(28, "Markup", "<path fill=\"currentColor\" d=\"M12 10L24 24H0L12 10Z\"/>");
                builder.CloseComponent();
                builder.CloseElement();

                builder.AddMarkupContent(29, "\r\n            ");

                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "class", "dropdown__menu");
                builder.AddContent(32, ChildContent);
                builder.CloseElement();

                builder.CloseElement();
            }

            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            // Rendering can begin before this import finishes, so later steps check script for
            // null rather than assume it is set.
            script = await JS.InvokeAsync<IJSObjectReference>("import", "./_content/Evberel.ChannelPortal.Components.Client/Components/Molecules/Dropdown.razor.js");

            await base.OnInitializedAsync();
        }


        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // The first render is skipped. The attach waits for a later render that runs after the
            // import has finished and the root reference has been captured.
            if (script is not null && !firstRender)
            {
                if (DropdownRef.HasValue && !_hasAttached)
                {
                    _hasAttached = true;
                    await script.InvokeVoidAsync("AttachCloseEvent", DropdownRef, _objectReference = DotNetObjectReference.Create(this));
                }
            }

            // Runs after each render while open, including the render that first shows the panel.
            if (_isOpen && script is not null)
            {
                await script.InvokeVoidAsync("detectRenderOutsideOfViewPort");
            }
        }
        async Task OnClick()
        {
            // The EventCallback created with this component as receiver re-renders it after the
            // handler returns, so no StateHasChanged call is needed here.
            _isOpen = !_isOpen;
        }

        [JSInvokable]
        public void ForceClose()
        {
            // Reached through interop rather than an EventCallback, so StateHasChanged is needed
            // to remove the open panel from the render tree.
            _isOpen = false;
            StateHasChanged();
        }

        static string? DropDownPosition(DropdownDirection direction)
        {
            switch (direction)
            {
                case DropdownDirection.Bottom:
                    return "--position-bottom";
                case DropdownDirection.Top:
                    return "--position-top";
                case DropdownDirection.Left:
                    return "--position-left";
                case DropdownDirection.Right:
                    return "--position-right";
                // Unknown values give an empty suffix, so only the base class names are written.
                default:
                    return "";
            }
        }

        /// <summary>
        /// Both script calls are started but not awaited, so Dispose returns before they complete.
        /// Nothing is called when the import never finished. The object reference and the module are
        /// released after them.
        /// </summary>
        public void Dispose()
        {
            script?.InvokeVoidAsync("RemoveCloseEvent");
            script?.InvokeVoidAsync("removeEventListener");
            _objectReference?.Dispose();
            script?.DisposeAsync();
        }
    }
}
