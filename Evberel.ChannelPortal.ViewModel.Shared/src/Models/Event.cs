using System;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    /// <summary>
    /// A reservable time slot of an activity.
    /// </summary>
    public class Event
    {
        public int Id { get; set; }
        public string Description { get; set; }
        public DateTimeOffset ReservationStartTime { get; set; }
        public DateTimeOffset ReservationEndTime { get; set; }
        public bool Available { get; set; }
        /// <summary>
        /// Null when the slot has no capacity limit.
        /// </summary>
        public int? Capacity { get; set; }
        public int RemainingCapacity { get; set; }
    }
}
