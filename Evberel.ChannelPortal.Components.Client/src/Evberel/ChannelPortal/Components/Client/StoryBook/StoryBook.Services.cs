/*
 * Adds the banner and modal services to the StoryBook component through injection; the default!
 * initialisers only quiet nullable warnings, since Blazor assigns injected properties before the
 * component initialises.
 */
using Evberel.ChannelPortal.Components.Shared;
using Evberel.ChannelPortal.Components.Shared.Controls.FormElements;
using Microsoft.AspNetCore.Components;
using TraderX.Core.Essentials.Shared.Models;
using TraderX.Core.Shared.EnumExtensions;

namespace Evberel.ChannelPortal.Components.Client.StoryBook
{
    public partial class StoryBook : ComponentBase
    {
        /// <summary>
        /// Services the banner and modal demos open through.
        /// </summary>
        [Inject] private IEvberelBannerService BannerService { get; set; } = default!;
        [Inject] private IEvberelModalService ModalService { get; set; } = default!;
    }
}
