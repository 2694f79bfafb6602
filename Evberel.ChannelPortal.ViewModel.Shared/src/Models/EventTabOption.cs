/*
 * Describes one event tab tied to a Core product, with its names, display order, index, component
 * flag and tab key.
 */
using System.Collections.Generic;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class EventTabOption
    {
        public string Name { get; set; }
        public List<string> Names { get; set; } = new List<string>();
        public int CoreProductId { get; set; }
        public int DisplayOrder { get; set; }
        /// <summary>
        /// Defaults to 1, so a tab allows one reservation unless set higher.
        /// </summary>
        public int MaxReservations { get; set; } = 1;
        public int Index { get; set; }
        public bool IsComponentProduct{ get; set; }
        public string TabKey { get; set; }
    }
}
