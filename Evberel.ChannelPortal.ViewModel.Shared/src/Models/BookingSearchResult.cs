/*
 * One page of booking index entries with an element count and the page size.
 */
using System.Collections.Generic;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class BookingSearchResult
    {
        public List<BookingIndex> Content { get; set; } = new List<BookingIndex>();
        public int TotalElements { get; set; }
        public int PageSize { get; set; }
    }
}
