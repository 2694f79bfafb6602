/*
 * Record implementing IStore that holds reservation data; booking details, booking id and event
 * search result stay settable, while StoreState and ErrorMessage change only at creation or
 * through a with expression.
 */
namespace Evberel.ChannelPortal.Client.State.Reservation;

using Evberel.ChannelPortal.Client.State.Pattern;
using Evberel.ChannelPortal.ViewModel.Shared.Models;

public record ReservationState : IStore
{
	#region local declarations

	#endregion

	#region instance fields

	#endregion

	#region properties

	#region public

	public BookingDetails ReservationBookingDetails { get; set; }

	public string BookingId { get; set; }

	public EventSearchResult EventSearchResult { get; set; }

	public StoreState StoreState { get; init; }

	public string ErrorMessage { get; init; }

	#endregion

	#region internal

	#endregion

	#region private

	#endregion

	#endregion

	#region construction

	#endregion
}
