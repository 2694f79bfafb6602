/*
 * Renders a collapsible section made of a header button and a body. The body goes into an
 * AnimatedExpander whose Open parameter follows the private _expanded flag. That flag is taken
 * from InitiallyExpanded once, in OnInitialized, so later changes to that parameter do not reopen
 * or close the section. After that, only ToggleExpanded changes the flag. The CSS modifier
 * properties are worked out again on every render from the flag and the boolean parameters.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Evberel.ChannelPortal.Components.Client;

public class Accordion : ComponentBase
{
    [Parameter] public RenderFragment Header { get; set; }

    [Parameter] public RenderFragment Body { get; set; }

    [Parameter] public bool InitiallyExpanded { get; set; }

    [Parameter] public bool DisableExpansion { get; set; }

    [Parameter] public bool FilledIcon { get; set; }

    [Parameter] public bool DisableMargin { get; set; }
    
    [Parameter] public bool DisableActiveHeaderColour { get; set; }

    [Parameter] public bool PlusIcon { get; set; }

    /// <summary>
    /// Holds the open state for the life of the component and is the only input to _headerClass,
    /// _rotateClass, _iconClass, the plus-icon choice and the expander's Open value.
    /// </summary>
    private bool _expanded;

    /// <summary>
    /// Empty while collapsed, and also empty while expanded when DisableActiveHeaderColour is set;
    /// for example, expanded with that flag false gives "accordion__header--active".
    /// </summary>
    private string _headerClass => !_expanded ? "" : DisableActiveHeaderColour ? "" : "accordion__header--active";
    private string _rotateClass => !_expanded ? "" : "accordion__header__icon--rotate";

    private string _iconClass => !_expanded ? "" : "accordion__header__icon--active";

    private string _iconFill => !FilledIcon ? "" : "accordion__header__icon--filled";

    private string _marginDisabled => !DisableMargin ? "" : "accordion--no-margin";

    protected override void OnInitialized()
    {
        _expanded = InitiallyExpanded;

        base.OnInitialized();
    }

    public void ToggleExpanded()
    {
        // With DisableExpansion set, a click leaves the state as it was, so an accordion that
        // starts expanded with expansion disabled stays open.
        _expanded = DisableExpansion ? _expanded : !_expanded;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "accordion " + _marginDisabled);

        builder.OpenElement(2, "button");
        builder.AddAttribute(3, "class", "accordion__header " + _headerClass);
        // The callback is bound to this component as its receiver, so Blazor re-renders the
        // accordion after each click and the new flag reaches the classes and the expander.
        builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleExpanded));

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", PlusIcon ? "accordion__header--text-container" : "");
        builder.AddContent(7, Header);
        builder.CloseElement();

        // When expansion is disabled, the icon container is left out completely, not just hidden.
        if (!DisableExpansion)
        {
            builder.OpenElement(8, "div");
            // Empty modifiers leave extra spaces between class names; browsers ignore these in a
            // class list.
            builder.AddAttribute(9, "class", "accordion__header__icon " + _iconClass + " " + _iconFill + " " + _rotateClass);

            if (PlusIcon)
            {
                // The plus variant picks its SVG markup from the current state, so the icon is
                // rebuilt on each render.
                var plusMarkup = _expanded
                    ? "<path d=\"M8.50064 15.7907V1.20737\" stroke=\"#FFFFFF00\" stroke-width=\"2\" stroke-linecap=\"round\" stroke-linejoin=\"round\"/><path d=\"M15.7923 8.49902H1.20898\" stroke=\"currentColor\" stroke-width=\"2\" stroke-linecap=\"round\" stroke-linejoin=\"round\"/>"
                    : "<path fill=\"currentColor\" d=\"M19,13H13V19H11V13H5V11H11V5H13V11H19V13Z\"></path>";

                builder.OpenComponent<Icon>(10);
                builder.AddAttribute(11, "Markup", plusMarkup);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<Icon>(12);
                builder.AddAttribute(13, "Markup", "<path fill=\"currentColor\" d=\"M7.41 8 12 12.58 16.59 8 18 9.41l-6 6-6-6L7.41 8Z\"/>");
                builder.CloseComponent();
            }

            builder.CloseElement();
        }

        builder.CloseElement();
        builder.AddMarkupContent(14, "\r\n    ");

        // The body stays in the render tree whether open or closed, and AnimatedExpander alone
        // decides how Open affects its display.
        builder.OpenComponent<AnimatedExpander>(15);
        builder.AddAttribute(16, "Open", _expanded);
        builder.AddAttribute(17, "ChildContent", (RenderFragment)(body => body.AddContent(18, Body)));
        builder.CloseComponent();

        builder.CloseElement();
    }
}
