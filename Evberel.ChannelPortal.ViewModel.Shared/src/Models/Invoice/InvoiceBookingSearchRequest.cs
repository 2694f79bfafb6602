namespace Evberel.ChannelPortal.ViewModel.Shared.Models.Invoice;

/// <summary>
/// Search of invoice batches, or of one batch's bookings (SearchPattern then holds the batch id).
/// </summary>
public class InvoiceBookingSearchRequest
{
    public string SearchPattern { get; set; }
    public string SortField { get; set; }
    public BookingSearchSortDirection SortDirection { get; set; }
    public int Page { get; set; }
    public int PageSize { get; set; }
    public InvoiceSearchFilters Filters { get; set; }
}
