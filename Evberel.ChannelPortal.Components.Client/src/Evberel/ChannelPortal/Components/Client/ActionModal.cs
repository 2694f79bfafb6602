/*
 * Renders a confirmation dialog with a title, optional text, an optional bulleted list and an
 * action row. It must sit inside a component that cascades a ModalInstance. The primary button
 * calls Instance.Close with true. The cancel button, shown unless HideCancel is set, calls
 * Instance.Cancel. The content block can be left-aligned by setting TextCenter to false.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Evberel.ChannelPortal.Components.Client;

public class ActionModal : ComponentBase
{
    [CascadingParameter] public ModalInstance Instance { get; set; }

    [Parameter] public string Title { get; set; }

    [Parameter] public string Content { get; set; }

    [Parameter] public List<string> ListContent { get; set; }

    [Parameter] public string ActionText { get; set; } = "Confirm";

    [Parameter] public bool HideCancel { get; set; }

    [Parameter] public bool TextCenter { get; set; } = true;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", TextCenter ? "action-modal__text--center" : "");

        builder.OpenComponent<Text>(2);
        builder.AddAttribute(3, "Typography", Typography.Subheading1);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(title => title.AddContent(5, Title)));
        builder.CloseComponent();

        // Content that is null, empty or only whitespace renders no paragraph at all.
        if (!string.IsNullOrWhiteSpace(Content))
        {
            builder.OpenComponent<Text>(6);
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(content => content.AddContent(8, Content)));
            builder.CloseComponent();
        }

        // A null or empty list renders no ul element, so there are no empty list markers.
        if (ListContent != null && ListContent.Any())
        {
            builder.OpenElement(9, "ul");
            builder.AddAttribute(10, "class", "action-modal__list");

            foreach (var item in ListContent)
            {
                // Every item reuses the same sequence numbers and has no key, so Blazor matches
                // list entries by position when the list changes.
                builder.OpenElement(11, "li");
                builder.OpenComponent<Text>(12);
                builder.AddAttribute(13, "DisableMargin", true);
                builder.AddAttribute(14, "ChildContent", (RenderFragment)(entry => entry.AddContent(15, item)));
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        builder.CloseElement();
        builder.AddMarkupContent(16, "\r\n\r\n");

        builder.OpenComponent<ModalActions>(17);
        builder.AddAttribute(18, "ChildContent", (RenderFragment)(actions =>
        {
            actions.OpenComponent<Button>(19);
            // A lambda is used here because Close needs the true argument; Instance is only read
            // when the button is clicked.
            actions.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Instance.Close.Invoke(true)));
            actions.AddAttribute(21, "ChildContent", (RenderFragment)(action => action.AddContent(22, ActionText)));
            actions.CloseComponent();

            if (!HideCancel)
            {
                actions.OpenComponent<Button>(23);
                // Unlike the primary button, Instance.Cancel is read as a method group while
                // rendering, so Instance must be non-null at render time whenever the cancel
                // button is shown.
                actions.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Instance.Cancel));
                actions.AddAttribute(25, "Variant", Variant.Tertiary);
                actions.AddAttribute(26, "ChildContent", (RenderFragment)(cancel => cancel.AddContent(27, "Cancel")));
                actions.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }
}
