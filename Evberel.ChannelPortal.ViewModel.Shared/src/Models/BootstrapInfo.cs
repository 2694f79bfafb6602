/*
 * Bundles the application version with the guest and booking configuration objects so they travel
 * together in one payload.
 */
namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class BootstrapInfo
    {
        public string ApplicationVersion { get; set; }
        public ChannelPortalGuestConfiguration ChannelPortalGuestConfiguration { get; set; }
        public ChannelPortalBookingConfiguration ChannelPortalBookingConfiguration { get; set; }
    }
}
