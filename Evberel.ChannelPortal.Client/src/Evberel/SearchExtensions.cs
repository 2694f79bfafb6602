/*
 * Reads and rewrites the query string of the current or a given address for search pages, covering
 * search term, page, sort field, sort direction and a single filter parameter. The shared key
 * properties tie the readers and the writers to the same parameter names. The filter parameter
 * holds segments joined by commas, each one key=value. Each filter writer decodes the existing
 * segments, changes the list, encodes it again and passes it to the platform's query rewriter,
 * which returns a new address string and leaves other parameters as they were.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.WebUtilities;

namespace Evberel
{
    public static class SearchExtensions
    {
        public static string SearchUrlKey { get; } = "searchTerm";
        public static string SortUrlKey { get; } = "sortBy";
        public static string FilterUrlKey { get; } = "filterBy";
        public static string SortDirectionKey { get; } = "sortDirection";
        public static string PageUrlKey { get; } = "page";

        /// <summary>
        /// Parses all available query parameters.
        /// </summary>
        /// <returns>A dictionary of those URL parameters</returns>
        public static Dictionary<string, string> ParseQueryParameters(this NavigationManager navigationManager)
        {
            // Each value is turned into a string. When a key repeats, its values come out joined
            // by commas.
            return QueryHelpers
                .ParseQuery(new Uri(navigationManager.Uri).Query)
                .ToDictionary(k => k.Key, v => v.Value.ToString());
        }


        /// <summary>
        ///  Parses the search query parameters.
        /// </summary>
        /// <returns>A tuple - searchTerm, page, sortBy, sortDirection</returns>
        public static (string searchTerm, int page, string sortBy, string sortDirection) GetSearchParametersFromUrl(this NavigationManager navigationManager)
        {
            var queryDictionary = QueryHelpers.ParseQuery(new Uri(navigationManager.Uri).Query);
            // A missing, non-numeric or overflowing page value, such as "page=abc", falls back
            // to 1.
            var page = queryDictionary.TryGetValue(PageUrlKey, out var pageValue) && int.TryParse(pageValue, out var parsedPage) ? parsedPage : 1;
            // Casting the parsed value to string joins repeated values with commas. A missing key
            // gives an empty string rather than null.
            var sortBy = queryDictionary.TryGetValue(SortUrlKey, out var queryValue) ? (string)queryValue : "";
            var sortDirection = queryDictionary.TryGetValue(SortDirectionKey, out queryValue) ? (string)queryValue : "";
            var searchTerm = queryDictionary.TryGetValue(SearchUrlKey, out queryValue) ? (string)queryValue : "";

            return (searchTerm, page, sortBy, sortDirection);
        }

        /// <summary>
        ///  Updates the search query parameters.
        /// </summary>
        public static string UpdateSearchParametersForUrl(this NavigationManager navigationManager, string searchTerm, int page, string sortBy, string sortDirection, string uri = null)
        {
            // An empty string passed as uri is kept and not replaced, unlike the filter methods,
            // which test for null or empty.
            uri = uri ?? navigationManager.Uri;
            var queryParameters = new Dictionary<string, object>
            {
                { SearchUrlKey, searchTerm },
                { PageUrlKey, page },
                { SortUrlKey, sortBy },
                { SortDirectionKey, sortDirection }
            };

            // All four parameters are written every time, so any not given here are overwritten. A
            // null string value makes the platform drop that parameter.
            return navigationManager.GetUriWithQueryParameters(uri, queryParameters);
        }

        /// <summary>
        /// A single decoded filter segment. The key is the text before the first '=' and the value
        /// is the text after the last '='.
        /// </summary>
        public class AppliedFilter
        {
            public string Key { get; set; }
            public string Value { get; set; }
        }

        /// <summary>
        /// Decode filters from the specified uri.
        /// </summary>
        /// <returns>IsEmpty and a collection of AppliedFilters</returns>
        public static (bool, List<AppliedFilter> AppliedFilters) DecodeFiltersFromUrl(this NavigationManager navigationManager, string uri = null)
        {
            var appliedFilters = new List<AppliedFilter>();

            var queryDictionary = QueryHelpers.ParseQuery(new Uri(string.IsNullOrEmpty(uri) ? navigationManager.Uri : uri).Query);

            // This flag turns false whenever the filter parameter is present, even if no segment
            // in it decodes. With "filterBy=x" it is false and the list is empty.
            var isEmpty = true;

            if (queryDictionary.TryGetValue(FilterUrlKey, out var filters))
            {
                isEmpty = false;
                // Repeated filter parameters come through the cast as one comma-joined string, so
                // "filterBy=a=1&filterBy=b=2" yields segments "a=1" and "b=2".
                foreach (var filter in ((string)filters).Split(','))
                {
                    if (TryDecodeSegment(filter, out var keyValuePair))
                    {
                        var filterKey = keyValuePair.Key;
                        var filterValue = keyValuePair.Value;
                        appliedFilters.Add(new AppliedFilter { Key = filterKey, Value = filterValue });
                    }
                }
            }

            return (isEmpty, appliedFilters);
        }

        public static string AddFilterToUrl(this NavigationManager navigationManager, string key, string value, string uri = null)
        {
            var appliedFilters = navigationManager.DecodeFiltersFromUrl(uri: uri).AppliedFilters;

            // Any earlier filter with this key is dropped first, so each key appears once and the
            // updated one moves to the end of the list.
            appliedFilters.RemoveAll(f => f.Key == key);
            appliedFilters.Add(new AppliedFilter { Key = key, Value = value });

            var encodedFilters = appliedFilters.Select(f => EncodeFilterSegment(f.Key, f.Value));

            var queryParams = new Dictionary<string, object>();

            // The list always holds the filter just added, so this check always passes here.
            if (encodedFilters.Any())
                queryParams.Add(FilterUrlKey, string.Join(',', encodedFilters));

            return navigationManager.GetUriWithQueryParameters(string.IsNullOrEmpty(uri) ? navigationManager.Uri : uri, queryParams);
        }

        public static string AddFiltersToUrl(this NavigationManager navigationManager, Dictionary<string, string> filterKeysAndValues, string uri = null)
        {
            var appliedFilters = navigationManager.DecodeFiltersFromUrl(uri: uri).AppliedFilters;

            // Keys are applied in dictionary order, and a later entry replaces an earlier filter
            // with the same key.
            foreach (var filter in filterKeysAndValues)
            {
                appliedFilters.RemoveAll(f => f.Key == filter.Key);
                appliedFilters.Add(new AppliedFilter { Key = filter.Key, Value = filter.Value });
            }

            var encodedFilters = appliedFilters.Select(f => EncodeFilterSegment(f.Key, f.Value));

            var queryParams = new Dictionary<string, object>();

            // With no existing and no new filters, nothing is passed to the rewriter, so any
            // filter parameter already in the address stays as it is.
            if (encodedFilters.Any())
                queryParams.Add(FilterUrlKey, string.Join(',', encodedFilters));

            return navigationManager.GetUriWithQueryParameters(uri ?? navigationManager.Uri, queryParams);
        }

        /// <summary>
        /// This overload always works on the navigation manager's current address and takes no uri.
        /// </summary>
        public static string RemoveFiltersFromUrl(this NavigationManager navigationManager, IEnumerable<string> keys)
        {
            var appliedFilters = navigationManager.DecodeFiltersFromUrl().AppliedFilters;
            appliedFilters.RemoveAll(f => keys.Contains(f.Key));

            var encodedFilters = appliedFilters.Select(f => EncodeFilterSegment(f.Key, f.Value));

            var queryParams = new Dictionary<string, object> ();
            // An empty string is written when nothing is left, so the old filter parameter is
            // overwritten rather than left in place.
            queryParams.Add(FilterUrlKey, encodedFilters.Any() ? string.Join(',', encodedFilters) : string.Empty);

            return navigationManager.GetUriWithQueryParameters(navigationManager.Uri, queryParams);
        }


        public static string RemoveFilterFromUrl(this NavigationManager navigationManager, string key, string uri = null)
        {
            var appliedFilters = navigationManager.DecodeFiltersFromUrl(uri: uri).AppliedFilters;
            appliedFilters.RemoveAll(f => f.Key == key);

            var encodedFilters = appliedFilters.Select(f => EncodeFilterSegment(f.Key, f.Value));

            var queryParams = new Dictionary<string, object>();
            queryParams.Add(FilterUrlKey, encodedFilters.Any() ? string.Join(',', encodedFilters) : string.Empty);

            return navigationManager.GetUriWithQueryParameters(string.IsNullOrEmpty(uri) ? navigationManager.Uri : uri, queryParams);
        }

        /// <summary>
        /// Key and value are joined as they are. A comma or '=' inside either one changes how the
        /// segment splits when decoded again.
        /// </summary>
        private static string EncodeFilterSegment(string key, string value)
        {
            return $"{key}={value}";
        }

        private static bool TryDecodeSegment(string segment, out KeyValuePair<string, string> keyValuePair)
        {
            if (segment.Contains('='))
            {
                // For "a=b=c" the parts are a, b and c, giving key "a" and value "c". For "a=" the
                // value is empty.
                var kv = segment.Split('=');
                keyValuePair = new KeyValuePair<string, string>(kv.First(), kv.Last());

                return true;
            }

            // A segment with no '=', including an empty one, gives empty key and value and is
            // skipped by the caller.
            keyValuePair = new KeyValuePair<string, string>(string.Empty, string.Empty);
            return false;
        }
    }
}
