using System;
using System.Collections.Generic;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models.Invoice;

/// <summary>
/// Provides a search filter for invoices data. For both completed invoices (batches) and upcoming invoices (batches),
/// only one of the properties here will be relevant, because they correspond with the API parameters which differ by query type.
/// </summary>
public class InvoiceSearchFilters
{
    /// <summary>
    /// Gets the queried statuses.
    /// </summary>
    public List<InvoiceStatus> Statuses { get; set; }
    /// <summary>
    /// Gets the start of the date range assessed for 'From' the invoices 'Date' (this is issued date so individual bookings may have been issued before this data with the invoice date being beyond the 'From' to mean the inclusion).
    /// </summary>
    public DateTimeOffset? InvoiceDateFrom { get; set; }
    /// <summary>
    /// Gets the end of the date range assessed for 'To' the invoices 'Date' (this is issued date so individual bookings may have been issued after this data with the invoice date being beyond the 'To' to mean the inclusion).
    /// </summary>
    public DateTimeOffset? InvoiceDateTo { get; set; }
    /// <summary>
    /// Gets the start of the date range for 'From' assess the invoices marked as paid date (this is the 'Date it was marked as Paid' and naturally only belongs to completed invoices, not upcoming invoices).
    /// </summary>
    public DateTimeOffset? MarkedAsPaidDateFrom { get; set; }
    /// <summary>
    /// Gets the end of the date range for 'To' assess the invoices marked as paid date (this is the 'Date it was marked as Paid' and naturally only belongs to completed invoices, not upcoming invoices).
    /// </summary>
    public DateTimeOffset? MarkedAsPaidDateTo { get; set; }
    /// <summary>
    /// Gets the start of the date range for 'From' assess the due date for payment in terms of the invoices 'Payment Due Date' (this is the 'Date the payment is due by' and naturally only belongs to completed invoices, not upcoming invoices).
    /// </summary>
    public DateTimeOffset? PaymentDueDateFrom { get; set; }
    /// <summary>
    /// Gets the end of the date range for ' To' assess the due date for payment in terms of the invoices 'Payment Due Date' (this is the 'Date the payment is due by' and naturally only belongs to completed invoices, not upcoming invoices).
    /// </summary>
    public DateTimeOffset? PaymentDueDateTo { get; set; }
}
