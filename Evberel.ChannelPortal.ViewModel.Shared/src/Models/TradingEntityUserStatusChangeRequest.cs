/*
 * Enables or disables the user with the given id, according to Enable.
 */
namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class TradingEntityUserStatusChangeRequest
    {
        public string UserId { get; set; }
        public bool Enable { get; set; }
    }
}
