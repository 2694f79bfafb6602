/*
 * Shared table and card types: a colour variant enum, a sort direction, an immutable
 * skip-take-sort request and a generic result page whose Content starts as an empty list.
 */
namespace Evberel.ChannelPortal.Components.Client.Models;

public enum EvberelTextCardColorVariants
{
    Dark,
    Primary,
    Secondary,
    Transparent,
    Warning,
    Danger,
}

public enum TableSortDirection
{
    Ascending,
    Descending,
}

public record TableSearchRequest
{
    public int Skip { get; init; }
    public int Take { get; init; }
    public string? SortBy { get; init; }
    public TableSortDirection SortDirection { get; init; }
}

public class TableSearchResult<T>
{
    public int TotalElements { get; set; }
    public List<T> Content { get; set; } = new();
}
