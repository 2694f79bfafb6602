/*
 * Names trading-entity events: one created, the list loaded, a status change.
 */
namespace Evberel.ChannelPortal.Client.State.TradingEntity;

public enum TradingEntityEvents
{
    TradingEntityCreated,
    TradingEntitiesLoaded,
    TradingEntityStatusChanged
}
