using System.Collections.Generic;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models.Bootstrap
{
    /// <summary>
    /// Class used to map to settings required to containing site style configuration.
    /// </summary>
    public class SiteStyles
    {
        /// <summary>
        /// Gets the site's border radius (typically a small value e.g. 4)
        /// </summary>
        public int? BorderRadius { get; set; }
        /// <summary>
        /// Gets the site's primary font name.
        /// </summary>
        public string Font { get; set; }
        /// <summary>
        /// Gets the site's color palette.
        /// </summary>
        public Dictionary<string, string> ColorPalette { get; set; }
    }
}
