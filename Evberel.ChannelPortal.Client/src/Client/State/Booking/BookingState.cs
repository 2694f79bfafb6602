using Evberel.ChannelPortal.Client.State.Pattern;

namespace Evberel.ChannelPortal.Client.State.Booking;

/// <summary>
/// Booking State
/// </summary>
public record BookingState
	: IStore
{
	/// <summary>
	/// Defaults to Begin, so a new BookingState needs no setup.
	/// </summary>
	public StoreState StoreState { get; init; } = StoreState.Begin;
}
