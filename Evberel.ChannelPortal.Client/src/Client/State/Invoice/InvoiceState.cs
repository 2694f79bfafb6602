/*
 * Immutable invoice store record whose only member tracks its store state.
 */
using Evberel.ChannelPortal.Client.State.Pattern;

namespace Evberel.ChannelPortal.Client.State.Invoice;

/// <summary>
/// Invoice State
/// </summary>
public record InvoiceState
	: IStore
{
	/// <summary>
	/// Init-only, so changing it requires a with-expression copy.
	/// </summary>
	public StoreState StoreState { get; init; } = StoreState.Begin;
}
