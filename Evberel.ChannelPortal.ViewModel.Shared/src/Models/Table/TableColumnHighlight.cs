/*
 * Names a table column and the message to highlight it with.
 */
namespace Evberel.ChannelPortal.ViewModel.Shared.Models.Table
{
    public class TableColumnHighlight
    {
        public string ColumnName { get; set; }
        public string HighlightMessage { get; set; }
    }
}
