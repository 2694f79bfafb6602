using Evberel.ChannelPortal.Client.State.Pattern;

namespace Evberel.ChannelPortal.Client.State.BookingAudit;

/// <summary>
/// Booking Audit State
/// </summary>
public record BookingAuditState
	: IStore
{
	/// <summary>
	/// Init-only; a status change produces a new BookingAuditState through with.
	/// </summary>
	public StoreState StoreState { get; init; } = StoreState.Begin;
}
