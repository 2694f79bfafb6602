/*
 * Renders a page-navigation bar for a result list: a "Page X of Y" line, a "(from-to of total)"
 * range, and a list of links with previous and next arrows. The current page is read from the
 * "page" query-string value of the browser URL. Every link is the current URL with only that value
 * replaced, so paging works by navigation rather than by callbacks. CreatePagination rebuilds the
 * shared PaginationList and range fields when parameters are set and, in interactive mode, when
 * the location changes; BuildRenderTree only reads that state. Dispose removes the location
 * handler that OnInitializedAsync adds.
 */
using Evberel.ChannelPortal.Components.Client;
using Evberel.ChannelPortal.ViewModel.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Primitives;
using TraderX.Core.Shared.Client;
using TraderX.Core.Shared.Client.RenderMode;
using Microsoft.AspNetCore.WebUtilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Evberel.ChannelPortal.Client.Shared.Components.Molecules;

/// <summary>
/// Provides paged results UI element
/// </summary>
public class Pagination : Microsoft.AspNetCore.Components.ComponentBase, IDisposable
{
    [Inject]
    private IStringLocalizer<Pagination> _localizer { get; set; }

    [Inject]
    private NavigationManager NavigationManager { get; set; }

    [Inject]
    private IRenderMode RenderMode { get; set; }

    /// <summary>
    /// Zero-based index of the page being shown; the URL value is one-based, so "page=3" gives 2.
    /// </summary>
    private int _currentPage;
    private int _showingResultsFrom;
    private int _showingResultsTo;
    private string _baseUrl = "";
    /// <summary>
    /// Holds the model built by CreatePagination; it starts empty, so a first render shows no page
    /// links and both arrows disabled.
    /// </summary>
    private PaginationList _pagination = new PaginationList();

    /// <summary>
    ///  Maximum number of results to display per page
    /// </summary>
    [Parameter]
    public int PageSize { get; set; }

    /// <summary>
    ///  Total results the query will return
    /// </summary>
    [Parameter] 
    public int TotalElements { get; set; }

    /// <summary>
    /// Sequence numbers passed to the builder are fixed per call site and are what Blazor diffing
    /// matches on, so each literal must stay constant; the loop reuses 26 to 34 for every page
    /// item.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "aria-label", "Pagination");
        builder.AddAttribute(2, "class", "d-flex justify-content-between align-items-center flex-wrap");

        builder.OpenElement(3, "div");
        builder.OpenComponent<Text>(4);
        builder.AddAttribute(5, "DisableMargin", true);
        builder.AddAttribute(6, "Typography", Typography.Body1);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(content =>
            content.AddContent(8, _localizer["Page {0} of {1}", _pagination.CurrentPage, _pagination.TotalPages].Value)));
        builder.CloseComponent();
        builder.AddMarkupContent(9, "\r\n        ");
        builder.OpenComponent<Text>(10);
        builder.AddAttribute(11, "DisableMargin", true);
        builder.AddAttribute(12, "Typography", Typography.Body2);
        builder.AddAttribute(13, "ChildContent", (RenderFragment)(content =>
            content.AddContent(14, _localizer["({0}-{1} of {2})", _showingResultsFrom, _showingResultsTo, TotalElements].Value)));
        builder.CloseComponent();
        builder.CloseElement();

        builder.AddMarkupContent(15, "\r\n\t");
        builder.OpenElement(16, "ul");
        builder.AddAttribute(17, "class", "pagination justify-content-end ms-auto my-2");

        // Previous and Next are null on the first and last page; the else branches then render a
        // disabled button that does not navigate.
        if (_pagination.Previous != null)
        {
            builder.OpenElement(18, "li");
            builder.AddAttribute(19, "class", "page-item");
            builder.OpenComponent<NavLink>(20);
            builder.AddAttribute(21, "href", GetUrlForPage(_pagination.Previous.Page.ToString()));
            builder.AddAttribute(22, "class", "page-link evberel-text--primary");
            builder.AddAttribute(23, "ChildContent", (RenderFragment)(content =>
                content.AddMarkupContent(24, "<i class=\"bi bi-chevron-left\"></i>")));
            builder.CloseComponent();
            builder.CloseElement();
        }
        else
        {
            builder.AddMarkupContent(25, "<li class=\"page-item disabled\" tabindex=\"-1\"><button class=\"page-link\"><i class=\"bi bi-chevron-left\"></i></button></li>");
        }

        foreach (var page in _pagination.Pages)
        {
            // IsLast is set only on a trailing last-page item that has a gap before it, so its
            // ellipsis goes before it; IsFirst marks a leading page 1 with a gap after it, so its
            // ellipsis goes after it.
            if (page.IsLast)
            {
                builder.AddMarkupContent(26, "<li class=\"page-item\"><button class=\"page-link\" disabled tabindex=\"-1\">...</button></li>");
            }

            builder.OpenElement(27, "li");
            // Highlights the item whose number equals the one-based current page.
            builder.AddAttribute(28, "class", "page-item " + (page.Page == _currentPage + 1 ? "active" : ""));
            builder.OpenComponent<NavLink>(29);
            builder.AddAttribute(30, "class", "page-link evberel-text--primary");
            builder.AddAttribute(31, "href", GetUrlForPage(page.Page.ToString()));
            builder.AddAttribute(32, "ChildContent", (RenderFragment)(content => content.AddContent(33, page.Page)));
            builder.CloseComponent();
            builder.CloseElement();

            if (page.IsFirst)
            {
                builder.AddMarkupContent(34, "<li class=\"page-item\"><button class=\"page-link\" disabled tabindex=\"-1\">...</button></li>");
            }
        }

        if (_pagination.Next != null)
        {
            builder.OpenElement(35, "li");
            builder.AddAttribute(36, "class", "page-item");
            builder.OpenComponent<NavLink>(37);
            builder.AddAttribute(38, "href", GetUrlForPage(_pagination.Next.Page.ToString()));
            builder.AddAttribute(39, "class", "page-link evberel-text--primary");
            builder.AddAttribute(40, "ChildContent", (RenderFragment)(content =>
                content.AddMarkupContent(41, "<i class=\"bi bi-chevron-right\"></i>")));
            builder.CloseComponent();
            builder.CloseElement();
        }
        else
        {
            builder.AddMarkupContent(42, "<li class=\"page-item disabled\" tabindex=\"-1\"><button class=\"page-link\"><i class=\"bi bi-chevron-right\"></i></button></li>");
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {    
        // Outside interactive render mode this returns before subscribing to LocationChanged, so
        // the bar is then rebuilt only when parameters are set.
        if (RenderMode.RenderMode != TraderX.Core.Shared.Client.RenderMode.RenderMode.Interactive)
        {
            return;
        }

        var uri = new Uri(NavigationManager.Uri);

        // A non-numeric page value is ignored, and the current page stays as it was.
        if (QueryHelpers.ParseQuery(uri.Query).TryGetValue("page", out var page) && int.TryParse(page, out var pageNumber))
        {
            _currentPage = pageNumber - 1;
        }

        // Started fresh so CreatePagination fills a clean model.
        _pagination = new PaginationList();

        // Lets the bar rebuild after a link changes the URL even when the parent passes the same
        // PageSize and TotalElements.
        NavigationManager.LocationChanged += OnLocationChanged;

        await base.OnInitializedAsync();
    }

    private void OnLocationChanged(object sender, LocationChangedEventArgs e)
    {
        CreatePagination();
    }


    protected override async Task OnParametersSetAsync()
    {
        CreatePagination();
        await base.OnParametersSetAsync();
    }


    public void ResetPagination()
    {
        // Goes to the current URL with page=1 without a full reload (forceLoad false), adding a
        // history entry (replace false).
        NavigationManager.NavigateTo(GetUrlForPage("1"), false, false);
    }

    /// <summary>
    /// Example: on "/orders?status=open&amp;page=2", passing "5" returns
    /// "/orders?status=open&amp;page=5". Scheme, host and fragment are dropped because only
    /// AbsolutePath is kept.
    /// </summary>
    private string GetUrlForPage(string pageNumber)
    {
        var uri = new Uri(NavigationManager.Uri);
        var queryParams = QueryHelpers.ParseQuery(uri.Query);

        return QueryHelpers.AddQueryString(ConvertQuery(queryParams, uri.AbsolutePath), "page", pageNumber);
    }

    private string ConvertQuery(Dictionary<string, StringValues> keyValuePairs, string basePath)
    {
        var queryData = new Dictionary<string, string>();
        foreach (var kvp in keyValuePairs)
        {
            // The comparison ignores case, so "Page" or "PAGE" is removed too, and only a
            // lowercase "page" is appended afterwards.
            if (kvp.Key.ToLower() != "page")
            {
                // A key repeated in the query becomes one comma-joined value, since
                // StringValues.ToString joins multiple values with commas.
                queryData.Add(kvp.Key, kvp.Value.ToString());    
            }
        }
        
        return QueryHelpers.AddQueryString(basePath, queryData);
    }

    /// <summary>
    /// Creates the pagination model and adds the max page showing. 8 records display updown from the current page.
    /// </summary>
    private void CreatePagination()
    {
        // The page is re-read here as well because this runs on every location change, not only at
        // initialization.
        var uri = new Uri(NavigationManager.Uri);
        if (QueryHelpers.ParseQuery(uri.Query).TryGetValue("page", out var page) && int.TryParse(page, out var pageNumber))
        {
            _currentPage = pageNumber - 1;
        }

        // With no page size or no results, the model and range values are left as they were, so a
        // fresh component shows no page links and both arrows disabled.
        if (PageSize <= 0 || TotalElements <= 0)
        {
            return;
        }

        _pagination.Pages.Clear();
        _pagination.CurrentPage = _currentPage + 1;
        // Rounds up: 45 results at 20 per page gives 3 pages. Math.Max keeps the count at least 1.
        _pagination.TotalPages = Math.Max(1,(int)Math.Ceiling((double)TotalElements / PageSize));
        // Previous and Next hold one-based page numbers: on page 3 (_currentPage 2) Previous is 2
        // and Next is 4, and Next is null once the current page is the last.
        _pagination.Previous = _currentPage == 0 ? null : new PaginationItem { Page = _currentPage };
        _pagination.Next = _currentPage + 1 >= _pagination.TotalPages ? null : new PaginationItem { Page = _currentPage +2 };
        // The window starts four pages before the current page, or at page 1 for pages 1 to 4;
        // pagesToShow then holds the highest page number in the window, eight past the start,
        // capped at TotalPages. Example: 50 pages and page 10 give a start of 6 and an end of 14.
        var pageIndexToStart = _pagination.CurrentPage < 5 ? 1 : _pagination.CurrentPage - 4;
        var pagesToShow = 8 + pageIndexToStart;
        pagesToShow = _pagination.TotalPages < pagesToShow ? _pagination.TotalPages : pagesToShow; //less total pages than pages to display
        var minPage = pageIndexToStart + pagesToShow + 8;
        pageIndexToStart -= pageIndexToStart - minPage > 0 ? minPage : 0; //shuffle the page numbers to show more pages if on first pages

        //build the middle of the pagination
        if (pageIndexToStart > 1)//add first page 
        {
            // In the example, page 1 is added with IsFirst true because the window starts at 6,
            // leaving a gap; a window starting at 2 leaves no gap, so no ellipsis is drawn.
            _pagination.Pages.Add(new PaginationItem { Page = 1, IsFirst = pageIndexToStart != 2 });
        }

        // Adds each page from the window start to its end inclusive, pages 6 to 14 in the example.
        for (int i = pageIndexToStart; i < pagesToShow + 1; i++)
        {
            _pagination.Pages.Add(new PaginationItem { Page = i, Active = _pagination.CurrentPage + 1 == i });
        }

        // In the example 14 is below 50, so page 50 is appended with IsLast true because the item
        // before it, 14, is not 49.
        if (pagesToShow < _pagination.TotalPages)//add last page
        {
            _pagination.Pages.Add(new PaginationItem { Page = _pagination.TotalPages, IsLast = _pagination.Pages[_pagination.Pages.Count() - 1].Page != _pagination.TotalPages - 1 });
        }

        // For page 3 with PageSize 20 and 45 results, this gives 41 to 45. The upper value is
        // capped at TotalElements.
        _showingResultsFrom = _currentPage * PageSize + 1;
        _showingResultsTo = _currentPage * PageSize + PageSize > TotalElements ? TotalElements : _currentPage * PageSize + PageSize;
        // Needed because this also runs from the LocationChanged handler, outside the lifecycle
        // methods that re-render on their own.
        StateHasChanged();
    }

    public void Dispose()
    {
        NavigationManager.LocationChanged -= OnLocationChanged;
    }

    /// <summary>
    /// Rendering model: Pages holds only the numbered items in display order, with the arrows kept
    /// apart in Previous and Next; CurrentPage is one-based.
    /// </summary>
    internal class PaginationList
    {
        public PaginationItem Previous { get; set; }

        public PaginationItem Next { get; set; }

        public List<PaginationItem> Pages { get; set; } = new List<PaginationItem>();

        public int TotalPages { get; set; }

        public int CurrentPage { get; set; }
    }

    /// <summary>
    /// One numbered entry; Page is one-based, and IsFirst and IsLast mark items that an ellipsis
    /// follows or precedes.
    /// </summary>
    internal class PaginationItem
    {
        public bool IsFirst { get; set; }

        public bool IsLast { get; set; }

        public bool Active { get; set; }

        public int Page { get; set; }
    }
}
