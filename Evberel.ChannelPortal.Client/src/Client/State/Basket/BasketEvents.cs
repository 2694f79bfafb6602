/*
 * Names the basket changes: creation and loading, guests, products, contact details, arrival date
 * and confirmation.
 */
namespace Evberel.ChannelPortal.Client.State.Basket;

public enum BasketEvents
{
    BasketCreated,
    BasketLoaded,
    BasketUpdated,
    GuestAdded,
    GuestRemoved,
    ProductAdded,
    ProductRemoved,
    PrimaryContactDetailsUpdated,
    ArrivalDateUpdated,
    BookingConfirmed,
    ConfirmedBookingUpdated
}
