using System.Collections.Generic;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models.Audit
{
    /// <summary>
    /// A class used to provide the result for a supplied audit activity query (a query that has been based on the grouping logic defined
    /// in <see cref="AuditActivityInfo"/>.
    /// </summary>
    public class AuditActivitySearchResult
    {
        /// <summary>
        /// Gets the total items existing for the query (used by view layer to calculate the number of pages which should be displayed).
        /// </summary>
        public int TotalItems { get; set; }
        /// <summary>
        /// Gets the collection of audit activity items from <see cref="AuditActivityInfo"/> that make up the page.
        /// </summary>
        public List<AuditActivityInfo> Items { get; set; } = new List<AuditActivityInfo>();
    }
}
