/*
 * Holds a whole-day threshold for time warnings and the message shown with it.
 */
namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class ChannelPortalBookingConfiguration
    {
        public int TimeWarningThresholdDays { get; set; }

        public string TimeWarningMessage { get; set; }
    }
}
