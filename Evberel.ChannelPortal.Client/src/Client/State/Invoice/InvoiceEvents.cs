/*
 * Names two invoice changes: the invoice itself and its bookings' status.
 */
namespace Evberel.ChannelPortal.Client.State.Invoice;

public enum InvoiceEvents
{
    InvoiceUpdated,
    BookingsStatusChanged
}
