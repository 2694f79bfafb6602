/*
 * Renders nothing and, on initialization, sends the browser to the sign-in page, carrying the
 * current location as an escaped redirectUrl.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Evberel.ChannelPortal.Client.Shared
{
    public class LoginRedirect : ComponentBase
    {
        [Inject]
        private NavigationManager _navigationManager { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
        }

        protected override void OnInitialized()
        {
            var relativeUrl = "/" + _navigationManager.Uri.Replace(_navigationManager.BaseUri, "");
            // Escaping keeps the path's own query inside one redirectUrl value. false means no
            // forced full page reload.
            _navigationManager.NavigateTo("/sign-in?redirectUrl=" + Uri.EscapeDataString(relativeUrl), false);
        }
    }
}
