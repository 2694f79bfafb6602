using Evberel.ChannelPortal.Components.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Evberel.ChannelPortal.Components.Client
{
    /// <summary>
    /// One menu entry. It renders a button when OnClick has a handler, otherwise a link when Href
    /// is set, otherwise a plain div.
    /// </summary>
    public class DropdownOption : ComponentBase
    {
        /// <summary>
        /// Html content within the dropdown option element
        /// </summary>
        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        /// <summary>
        /// Icon rendered on the left side of the option. Uses the markup of the svg. Do not inlude the svg xml tag.
        /// </summary>
        [Parameter]
        public string? Icon { get; set; }

        /// <summary>
        /// Sets the link destination of the option. Allows for regular <a> tag functionality, while adding custom styling and the ability to include an icon.
        /// </summary>
        [Parameter]
        public string? Href { get; set; } = default!;

        /// <summary>
        /// Optional click event for the component. This allows an option to be used as a normal <button> element.
        /// Note this cannot be used in combination with the Href property at this time.
        /// </summary>
        [Parameter]
        public EventCallback<MouseEventArgs> OnClick { get; set; } = default!;

        /// <summary>
        /// "True" to open the option in a new tab.
        /// </summary>
        [Parameter]
        public bool OpenInNewPage { get; set; }

        /// <summary>
        /// Null when not opening a new page, so Blazor leaves the target attribute out and the link
        /// opens in the same tab.
        /// </summary>
        string _target => OpenInNewPage ? "_blank" : null;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // OnClick is checked first, so an option with both OnClick and Href becomes a button
            // and Href is ignored.
            if (OnClick.HasDelegate)
            {
                builder.OpenElement(0, "button");
                builder.AddAttribute(1, "class", "dropdown__item dropdown__item__link");
                builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
                builder.OpenComponent<Icon>(3);
                builder.AddAttribute(4, "Markup", Icon);
                builder.CloseComponent();
                builder.AddMarkupContent(5, "\r\n        ");
                builder.AddContent(6, ChildContent);
                builder.CloseElement();
                return;
            }

            // An empty Href still takes this branch, because only null falls through to the div.
            if (Href != null)
            {
                builder.OpenElement(7, "a");
                builder.AddAttribute(8, "class", "dropdown__item dropdown__item__link");
                builder.AddAttribute(9, "href", Href);
                builder.AddAttribute(10, "target", _target);
                builder.OpenComponent<Icon>(11);
                builder.AddAttribute(12, "Markup", Icon);
                builder.CloseComponent();
                builder.AddMarkupContent(13, "\r\n        ");
                builder.AddContent(14, ChildContent);
                builder.CloseElement();
                return;
            }

            // Without a handler or a link the item is only display content, styled the same as the
            // others.
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "dropdown__item dropdown__item__link");
            builder.OpenComponent<Icon>(17);
            builder.AddAttribute(18, "Markup", Icon);
            builder.CloseComponent();
            builder.AddMarkupContent(19, "\r\n        ");
            builder.AddContent(20, ChildContent);
            builder.CloseElement();
        }
    }
}
