using System.Collections.Generic;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models.Invoice;

/// <summary>
/// Provides invoice details for a specific batchId
/// </summary>
public  class UpdateInvoiceBookingsRequest
{
    /// <summary>
    /// The batch id to be updated
    /// </summary>
    public string BatchId { get; set; }

    /// <summary>
    /// The list of booking ids that belong to the selected batch to be updated
    /// </summary>
    public List<string> BookingIds { get; set; }

    /// <summary>
    /// Status to Update the bookings to
    /// </summary>
    public BookingStatus Status { get; set; }
}
