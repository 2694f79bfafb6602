/*
 * Holds two flags for whether a guest's phone number and email are required.
 */
namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class ChannelPortalGuestConfiguration
    {
        public bool IsGuestPhoneNumberRequired { get; set; }
        public bool IsGuestEmailRequired { get; set; }
    }
}
