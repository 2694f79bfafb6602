/*
 * After the first render, pushes its child content into the cascaded MainLayout as navigation
 * content, and clears that content again on disposal; callers can invoke RefreshContent to push
 * the current ChildContent again after it changes.
 */
using Evberel.ChannelPortal.Client.Shared.Layouts;
using Microsoft.AspNetCore.Components;
using System;

namespace Evberel.ChannelPortal.Client.Shared.Helpers;
public class NavigationContentSetter : ComponentBase, IDisposable
{
    [CascadingParameter]
    public MainLayout Layout { get; set; }

    [Parameter]
    public RenderFragment ChildContent { get; set; }

    public void Dispose()
    {
        Layout.SetNavigationContent(null);
    }

    protected override void OnAfterRender(bool firstRender)
    {
        if (firstRender)
        {
            if (Layout is null)
            {
                throw new InvalidOperationException("NavigationContentSetter cannot be used outside of MainLayout");
            }

            RefreshContent();
        }
    }

    public void RefreshContent()
    {
        Layout.SetNavigationContent(ChildContent);
    }
}
