/*
 * Basket slice of client state: basket id, booking details and per-line validation results,
 * together with the shared store status.
 */
using Evberel.ChannelPortal.Client.State.Pattern;
using Evberel.ChannelPortal.ViewModel.Shared.Models;

namespace Evberel.ChannelPortal.Client.State.Basket;

public record BasketState : IStore
{
    public string BasketId { get; set; }
    public BookingDetails BookingDetails { get; set; }
    /// <summary>
    /// Unlike StoreState, which is init-only, these properties stay settable after construction.
    /// </summary>
    public IEnumerable<BasketLineValidationInfo> ValidationInfo { get; set; }

    public StoreState StoreState { get; init; }
}
