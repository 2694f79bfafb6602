using System;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models.Invoice;

/// <summary>
/// Base type for InvoiceCopmleted and InvoiceUpcoming that just provide the properties common to them both.
/// </summary>
public class InvoiceIndex
{
    /// <summary>
    /// Gets the id of the invoice batch.
    /// </summary>
    public string Id { get; set; }
    /// <summary>
    /// Gets the batch number of the invoice.
    /// </summary>
    public string BatchNumber { get; set; }
    /// <summary>
    /// Gets the Agent name.
    /// </summary>
    public string Agent { get; set; }
    /// <summary>
    /// Gets the number of bookings in the invoice (this is the number of bookings not lines).
    /// </summary>
    public int NumberOfBookings { get; set; }
    /// <summary>
    /// Gets the date of the invoice (this will be the issued date in the case of a Completed Invoice). This is mapped from 'IssuedDate' field in core's online booking invoice batch header API response.
    /// </summary>
    public DateTimeOffset Date { get; set; }
    /// <summary>
    /// Gets the status of the invoice.
    /// </summary>
    public InvoiceStatus Status { get; set; }
    /// <summary>
    /// Gets the date the invoice was marked as paid. This is mapped from 'PaidDate' field in core's online booking invoice batch header API response.
    /// </summary>
    public DateTimeOffset? MarkedAsPaidDate { get; set; }
    /// <summary>
    /// Gets the date the invoice is due to be paid. This is mapped from ‘DueDate’ in core's online booking invoice batch header API response.
    /// </summary>
    public DateTimeOffset? PaymentDueDate { get; set; }
    /// <summary>
    /// Gets the total amount to be paid as part of the invoice. This is mapped from 'InvoiceAmount' field in core's online booking invoice batch header API response.
    /// </summary>
    public decimal Total { get; set; }
}
