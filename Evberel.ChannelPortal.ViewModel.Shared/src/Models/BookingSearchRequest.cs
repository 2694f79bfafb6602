/*
 * Paged, sorted booking search with a free-text pattern; Filters starts as an empty
 * BookingSearchFilters, so callers set only the fields they need.
 */
namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class BookingSearchRequest
    {
        public string SearchPattern { get; set; }
        public string SortField { get; set; }
        public BookingSearchSortDirection SortDirection { get; set; }
        /// <summary>
        /// 1-based.
        /// </summary>
        public int Page { get; set; }
        public int PageSize { get; set; }
        public BookingSearchFilters Filters { get; set; } = new BookingSearchFilters();
    }
}
