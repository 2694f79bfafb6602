// Stand-in for the maker's framework (TraderX.Core), which can't be had: one page of search results.
namespace TraderX.Core.SearchReaderPattern;

public class SearchResult<T>
{
    public List<T> Content { get; set; } = new();
    public int PageSize { get; set; }
    public int TotalElements { get; set; }
}
