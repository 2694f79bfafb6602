/*
 * Renders a top navigation bar with logo, link and extra content slots, plus a menu button that
 * opens a side menu panel. The single _menuOpen flag drives the menu's open class and the content
 * div's tabindex. The flag is changed by the menu button, the menu's close button, the Escape key
 * and any location change. After each render while the menu is open, focus moves to the menu
 * content div so that its keydown handler receives Escape. The LocationChanged handler is added in
 * OnInitialized and removed in Dispose.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;

namespace Evberel.ChannelPortal.Components.Client;

public class Navigation : ComponentBase, IDisposable
{
    [Inject] private NavigationManager _navigationManager { get; set; }

    [Parameter] public RenderFragment LogoContent { get; set; }

    [Parameter] public RenderFragment NavigationContent { get; set; }

    [Parameter] public RenderFragment NavigationLinkContent { get; set; }

    [Parameter] public RenderFragment MenuContent { get; set; }

    [Parameter] public RenderFragment MenuBottomContent { get; set; }

    [Parameter] public string AdditionalClass { get; set; } = "";

    [Parameter] public bool EnableTransparentNav { get; set; }

    [Parameter] public bool Fixed { get; set; }

    /// <summary>
    /// Starts false, so the menu is closed on first render.
    /// </summary>
    private bool _menuOpen { get; set; }

    private string _menuClass => _menuOpen ? "navigation__menu--open" : "";

    private string _navigationClass => Fixed ? "navigation--fixed" : "";

    /// <summary>
    /// The trailing space is part of the value, so it separates this class from any that follow.
    /// </summary>
    private string _transparentNavBar => EnableTransparentNav ? "navigation--transparent-bar " : "";

    /// <summary>
    /// Set by the element reference capture on the content div; that div is always rendered, so the
    /// capture runs on the first render, before any toggle can open the menu.
    /// </summary>
    private ElementReference? _elementReference;

    private void ToggleMenu()
    {
        _menuOpen = !_menuOpen;
    }

    /// <summary>
    /// The key code is lower-cased before comparison, so "Escape" matches; other keys, and Escape
    /// while the menu is closed, do nothing.
    /// </summary>
    private void OnKey(KeyboardEventArgs eventArgs)
    {
        if (eventArgs.Code.ToLower() == "escape" && _menuOpen)
            ToggleMenu();
    }

    /// <summary>
    /// Focus is requested after every render in which the menu is open, not only on the render that
    /// opened it.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (_menuOpen)
            await _elementReference.Value.FocusAsync();

        await base.OnAfterRenderAsync(firstRender);
    }
    
    protected override void OnInitialized()
    {
        _navigationManager.LocationChanged += NavigationManagerOnLocationChanged;
        
        base.OnInitialized();
    }

    /// <summary>
    /// This only clears the flag and does not request a render itself, so the menu shows as closed
    /// on this component's next render.
    /// </summary>
    private void NavigationManagerOnLocationChanged(object sender, LocationChangedEventArgs e)
    {
        if(_menuOpen)
            _menuOpen = false;
    }

    /// <summary>
    /// Removing the handler stops NavigationManager from holding on to this component and calling
    /// it after disposal.
    /// </summary>
    public void Dispose()
    {
        _navigationManager.LocationChanged -= NavigationManagerOnLocationChanged;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "navigation mw-100 " + _navigationClass + " " + AdditionalClass);

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "navigation__bar " + _transparentNavBar);

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "navigation__logo");
        builder.AddContent(6, LogoContent);
        builder.CloseElement();
        builder.AddMarkupContent(7, "\r\n        ");

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "navigation__items");
        builder.AddContent(10, NavigationLinkContent);
        builder.CloseElement();
        builder.AddMarkupContent(11, "\r\n        ");

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "navigation__items");
        builder.AddAttribute(14, "style", "width: unset; justify-content: end");
        builder.AddContent(15, NavigationContent);
        builder.AddMarkupContent(16, "\r\n            ");

        builder.OpenElement(17, "button");
        builder.AddAttribute(18, "class", "navigation__button");
        // The menu button and the close button inside the panel both call ToggleMenu, so either
        // one flips the same flag.
        builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleMenu));
        builder.OpenComponent<Icon>(20);
        builder.AddAttribute(21, "Markup", "<path fill=\"currentColor\" fill-rule=\"evenodd\" d=\"M3.75 18a.75.75 0 0 1 .75-.75h15a.75.75 0 1 1 0 1.5h-15a.75.75 0 0 1-.75-.75Zm0-6a.75.75 0 0 1 .75-.75h15a.75.75 0 1 1 0 1.5h-15a.75.75 0 0 1-.75-.75Zm0-6a.75.75 0 0 1 .75-.75h15a.75.75 0 1 1 0 1.5h-15A.75.75 0 0 1 3.75 6Z\" clip-rule=\"evenodd\"/>");
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(22, "\r\n    ");

        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "navigation__menu " + _menuClass);

        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "class", "navigation__menu-actions");
        builder.OpenComponent<Button>(27);
        builder.AddAttribute(28, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleMenu));
        builder.AddAttribute(29, "CssClass", "navigation__collapse-icon");
        builder.AddAttribute(30, "Size", ButtonSize.Small);
        builder.AddAttribute(31, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<Icon>(32);
            content.AddAttribute(33, "Markup", "<path fill=\"currentColor\" d=\"M.3 1.7A1 1 0 1 1 1.7.3L12 10.58 22.3.29a1 1 0 0 1 1.4 1.42L13.42 12l10.3 10.3a1 1 0 0 1-1.42 1.4L12 13.42 1.7 23.71a1 1 0 0 1-1.4-1.42L10.58 12 .29 1.7Z\"/>");
            content.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(34, "\r\n        ");

        builder.OpenElement(35, "div");
        builder.AddAttribute(36, "class", "navigation__content");
        // While open, tabindex -1 lets FocusAsync focus the div without adding it to the tab
        // order; while closed, the null value leaves the attribute out.
        builder.AddAttribute(37, "tabindex", _menuOpen ? "-1" : null);
        builder.AddAttribute(38, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKey));
        builder.AddElementReferenceCapture(39, value => _elementReference = value);
        builder.AddContent(40, MenuContent);
        builder.AddMarkupContent(41, "\r\n            <div class=\"navigation__spacer\"></div>\r\n            ");
        builder.AddContent(42, MenuBottomContent);
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }
}
