using System;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models.Audit;

/// <summary>
/// Represents the index for the booking audit activities (the audit activities of Core/A2C that are mapped for a
/// matching 'reservation_id' for the supplied booking's Reservation (traderx_reservation_id metadata for Core).
/// Each entry defines an audit activity (typically Booking, BookingLine, BookingAddOn) related to an actual user action (e.g. Price update)
/// or a Core action (e.g tranasaction waitListing tasks (these typically have the change value of 'Async Process Performed').
/// </summary>
public class BookingAuditIndex
{
    /// <summary>
    /// Gets the id of this booking audit index instance.
    /// </summary>
    public string Id { get; set; }
    /// <summary>
    /// Gets the booking id. This is mapped from the 'traderx_booking_id' metadata in A2C.
    /// </summary>
    public string BookingId { get; set; }

    /// <summary>
    /// Gets the logged in user's username (e.g. the user's email address), or the
    /// name of the the internal Core task that performed the change (e.g. 'Booking Service.Listing, Confirming or Cancelling transaction').
    /// This is mapped from the 'ChangedBy' field in the A2C GetAuditLog response.
    /// </summary>
    public string ChangeBy { get; set; }
    /// <summary>
    /// Gets the booking action. This is typically one of the following values: 'Create', or 'Update'.
    /// </summary>
    public string BookingAction { get; set; }
    /// <summary>
    /// Gets the booking state.
    /// </summary>
    public string PreviousState { get; set; }
    /// <summary>
    /// Gets the booking state / updated state after the audit activity.
    /// </summary>
    public string CurrentState { get; set; }
    /// <summary>
    /// Gets the date of the booking audit (i.e. 'change date'), shown in format like: 31/03/2022 11:05 (AM etc).
    /// </summary>
    public DateTimeOffset ChangeDate { get; set; }
    /// <summary>
    /// Gets the modified by - typically show as 'Core (Booking)' or 'Core (BookingLine)' if this is a tranasaction Task object type/.
    /// This is mapped from the changeObject.Object.Type field.
    /// </summary>
    public string ModifiedBy { get; set; }
}
