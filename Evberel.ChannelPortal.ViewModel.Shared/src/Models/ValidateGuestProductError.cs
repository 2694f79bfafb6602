/*
 * One validation error message, tied to the Core product it concerns.
 */
namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class ValidateGuestProductError
    {
        public int CoreProductId { get; set; }

        public string Error { get; set; }
    }
}
