/*
 * Names reservation outcomes, mostly as success and failure pairs: booking set, search results,
 * add, remove, release-all, apply-all and refresh.
 */
namespace Evberel.ChannelPortal.Client.State.Reservation;

public enum ReservationEvents
{
    BookingIdSet,
    SearchResultChanged,
    ReservationAdded,
    ReservationFailedToBeAdded,
    ReservationRemoved,
    ReservationFailedToBeRemoved,
    ReleaseAllSucceeded,
    ReleaseAllFailed,
    ApplyAllSucceeded,
    ApplyAllFailed,
    ReservationsRefreshed,
    ReservationsFailedToBeRefreshed
}
