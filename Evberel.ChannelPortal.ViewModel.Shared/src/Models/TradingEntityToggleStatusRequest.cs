/*
 * Asks to set a trading entity's disabled flag to the given value.
 */
namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class TradingEntityToggleStatusRequest
    {
        public bool Disabled { get; set; }
        public string TradingEntityId { get; set; }
    }
}
