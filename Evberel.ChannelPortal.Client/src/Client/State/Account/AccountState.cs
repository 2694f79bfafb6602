/*
 * Account slice of client state, holding only the shared store status.
 */
using Evberel.ChannelPortal.Client.State.Pattern;

namespace Evberel.ChannelPortal.Client.State.Account;

public record AccountState : IStore
{
    public StoreState StoreState { get; init; }
}
