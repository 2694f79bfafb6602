/*
 * Adds a shortcut that sends the navigation manager to the site root.
 */
using Microsoft.AspNetCore.Components;

namespace Evberel;

public static class NavigationManagerExtensions
{
    public static void NavigateHome(this NavigationManager navigationManager)
    {
        navigationManager.NavigateTo("/");
    }
}
