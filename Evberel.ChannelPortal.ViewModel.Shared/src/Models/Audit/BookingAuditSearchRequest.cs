/*
 * Paged, sorted audit search for one booking id; Filters starts as an empty filter object rather
 * than null.
 */
namespace Evberel.ChannelPortal.ViewModel.Shared.Models.Audit;

public class BookingAuditSearchRequest
{
    public string BookingId { get; set; }
    public string SortField { get; set; }
    public BookingSearchSortDirection SortDirection { get; set; }
    public int Page { get; set; }
    public int PageSize { get; set; }
    public BookingAuditSearchFilters Filters { get; set; } = new BookingAuditSearchFilters();
}
