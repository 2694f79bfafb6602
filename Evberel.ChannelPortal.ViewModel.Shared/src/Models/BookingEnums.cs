/*
 * Two enums, one for a booking's invoice status and one for search sort order.
 */
namespace Evberel.ChannelPortal.ViewModel.Shared.Models;

public enum BookingInvoiceStatus
{
    /// <summary>
    /// Paid is the first member, so it is the value 0 that an unset BookingInvoiceStatus takes.
    /// </summary>
    Paid,
    Unpaid
}

public enum BookingSearchSortDirection
{
    /// <summary>
    /// Ascending is the first member, so it is the default value of an unset sort direction.
    /// </summary>
    Ascending,
    Descending
}
