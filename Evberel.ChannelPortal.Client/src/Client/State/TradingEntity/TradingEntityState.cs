/*
 * Immutable record that holds only the shared store state for trading entities.
 */
using Evberel.ChannelPortal.Client.State.Pattern;

namespace Evberel.ChannelPortal.Client.State.TradingEntity;

public record TradingEntityState : IStore
{
    public StoreState StoreState { get; init; }
}
