/*
 * Collects column highlights for one table row; the list starts empty, not null.
 */
using System.Collections.Generic;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models.Table
{
    public class TableRowHighlight
    {
        public List<TableColumnHighlight> ColumnHighlights { get; set; } = new List<TableColumnHighlight>();
    }
}
