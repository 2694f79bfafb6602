using Evberel.ChannelPortal.Components.Shared.Controls.FormElements;
using Microsoft.AspNetCore.Components;
using TraderX.Core.Essentials.Shared.Models;
using TraderX.Core.Shared.EnumExtensions;

namespace Evberel.ChannelPortal.Components.Client.StoryBook
{
    [Layout(typeof(EmptyLayout))]
    [Route("/storybook")]
    public partial class StoryBook : ComponentBase
    {
        /// <summary>
        /// Backing state for the showcase controls; each field holds the value the demonstrated
        /// control last reported, starting unset.
        /// </summary>
        private byte _currentTheme;
        private string? _promoCode;
        private string? _selectedRadioItem;
        private int _selectedId;
    }
}
