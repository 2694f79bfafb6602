/*
 * Lists the answer formats for product questions: text, dropdown, multi-select, date-time.
 */
using System.Text.Json.Serialization;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models.EProduct
{
    public enum EProductQuestionType
    {
        FreeformText,
        DropdownSelect,
        MultiSelect,
        DateTime
    }
}
