/*
 * Keeps its own expanded state, seeded once from InitiallyExpanded, and derives header, icon and
 * container CSS modifier classes from that state and the border parameters. ToggleExpanded flips
 * the state and then awaits Toggled, unless DisableExpansion is set; Expand and Collapse set the
 * state directly, bypassing both DisableExpansion and Toggled. The parent can read the state
 * through IsExpanded.
 */
using Microsoft.AspNetCore.Components;

namespace Evberel.ChannelPortal.Components.Client;

public partial class StackablePrimaryAccordion
{
    private bool _expanded;

    [Parameter]
    public RenderFragment? Header { get; set; }

    [Parameter]
    public RenderFragment? Body { get; set; }

    [Parameter]
    public bool InitiallyExpanded { get; set; }

    [Parameter]
    public bool DisableExpansion { get; set; }

    [Parameter]
    public bool DisableBorder { get; set; }

    [Parameter]
    public bool LastAccordion { get; set; }

    [Parameter]
    public EventCallback Toggled { get; set; }

    public bool IsExpanded => _expanded;

    private string? _headerClass
    {
        get
        {
            // With DisableExpansion set, the header never shows the active modifier, even if
            // Expand has set _expanded.
            if (!_expanded || DisableExpansion) { return ""; }

            return "stackable-primary-accordion__header--active";
        }
    }

    //default is border
    private string? _headerBorderClass
    {
        get
        {
            // Example: border enabled and not last gives noBottomBorder; border enabled and last
            // gives no modifier; DisableBorder gives noBorder whatever LastAccordion is.
            if (!DisableBorder)
            {
                if(!LastAccordion)
                    return "stackable-primary-accordion__header--noBottomBorder";

                return "";
            }

            return "stackable-primary-accordion__header--noBorder";
        }
    }

    private string? _rotateClass
    {
        get
        {
            if (!_expanded) { return ""; }

            return "stackable-primary-accordion__header__icon--rotate";
        }
    }

    private string? _iconClass
    {
        get
        {
            if (!_expanded) { return ""; }

            return "stackable-primary-accordion__header__icon--active";
        }
    }
    private object _accordionContainerClass
    {
        get
        {
            if (LastAccordion && _expanded)
            {
                return "stackable-primary-accordion__container--border";
            }

            return "";
        }
    }

    protected override void OnInitialized()
    {
        // Copied only on first initialization, so later changes to InitiallyExpanded don't reset
        // the state.
        _expanded = InitiallyExpanded;
        base.OnInitialized();
    }

    public async Task ToggleExpanded()
    {
        if (!DisableExpansion)
        {
            this._expanded = !this._expanded;
            // Toggled is awaited, so a failing handler reaches the renderer's error handling.
            await this.Toggled.InvokeAsync();
        }
    }

    public void Expand()
    {
        this._expanded = true;
    }

    public void Collapse()
    {
        this._expanded = false;
    }
}
