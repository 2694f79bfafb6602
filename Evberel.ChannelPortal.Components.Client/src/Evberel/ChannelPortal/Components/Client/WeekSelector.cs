/*
 * Renders one week as seven day cells, Monday to Sunday, with a back arrow and a forward arrow on
 * either side. The week shown is based on a private copy of BaseDate. OnParametersSetAsync resets
 * that copy and its Monday from the parameter, and the arrows move the copy by seven days without
 * telling the parent. Picking a day does not move the week; it only passes that date to OnSetDate,
 * so the parent must supply any new BaseDate.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Evberel.ChannelPortal.Components.Client
{
    public class WeekSelector : ComponentBase
    {
        private const string BackIconMarkup =
            "<g clip-path=\"url(#clip0_63_12790)\">\r\n" +
            "<path d=\"M15.41 7.91L10.83 12.5L15.41 17.09L14 18.5L7.99997 12.5L14 6.5L15.41 7.91Z\" fill=\"currentColor\"/>\r\n" +
            "</g>\r\n" +
            "<defs>\r\n" +
            "<clipPath id=\"clip0_63_12790\">\r\n" +
            "<rect width=\"100%\" height=\"100%\" fill=\"transparent\" transform=\"translate(24 0.5) rotate(90)\"/>\r\n" +
            "</clipPath>\r\n" +
            "</defs>";

        private const string ForwardIconMarkup =
            "<path fill=\"currentColor\" d=\"M8.59 16.59 13.17 12 8.59 7.41 10 6l6 6-6 6-1.41-1.41Z\"/>";

        [Parameter] 
        public DateTime BaseDate { get; set; }

        [Parameter] 
        public EventCallback<DateTime> OnSetDate { get; set; }

        [Parameter] 
        public DateTimeOffset EarliestSelectableDate { get; set; }

        /// <summary>
        /// First day of the displayed week, derived from _baseDate; each day cell and the
        /// back-arrow limit are computed from it.
        /// </summary>
        private DateTime Monday { get; set; }
    
        /// <summary>
        /// Working copy of BaseDate that the arrows move; it is overwritten whenever parameters are
        /// set again.
        /// </summary>
        private DateTime _baseDate { get; set; }

        /// <summary>
        /// Back is blocked when the day before this Monday is earlier than EarliestSelectableDate;
        /// calendar dates only are compared, as for the days themselves.
        /// </summary>
        private bool _backDisabled => (Monday.AddDays(-1)).Date < EarliestSelectableDate.Date;

        private string _backIconClass => _backDisabled ? "week-selector__icon--disabled" : "";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex align-items-center");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", $"week-selector__icon {_backIconClass}");
            builder.OpenComponent<IconButton>(4);
            builder.AddAttribute(5, "Markup", BackIconMarkup);
            builder.AddAttribute(6, "Size", 48);
            // Paging only changes local state; the callback's receiver is this component, so it
            // re-renders after AddDays finishes.
            builder.AddAttribute(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddDays(-7)));
            builder.AddAttribute(8, "Disabled", _backDisabled);
            builder.CloseComponent();
            builder.CloseElement();

            builder.AddMarkupContent(9, "\r\n    ");

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "d-flex flex-grow-1 py-2 my-3 week-selector");
            for (int i = 0; i < 7; i++)
            {
                // Declared inside the loop so each day's click handler captures its own date
                // rather than the last one.
                var currentDay = Monday.AddDays(i);
                builder.OpenComponent<WeekSelectorDay>(12);
                builder.AddAttribute(13, "Date", currentDay);
                // The highlight follows the BaseDate parameter, not the paged week, so after
                // paging away no cell is active.
                builder.AddAttribute(14, "Active", currentDay.Date.Equals(BaseDate.Date));
                builder.AddAttribute(15, "OnSetDate", EventCallback.Factory.Create(this, () => SetDate(currentDay)));
                builder.AddAttribute(16, "Disabled", currentDay.Date < EarliestSelectableDate.Date);
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.AddMarkupContent(17, "\r\n    ");

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "week-selector__icon");
            builder.OpenComponent<IconButton>(20);
            builder.AddAttribute(21, "Markup", ForwardIconMarkup);
            builder.AddAttribute(22, "Size", 48);
            // Forward paging has no upper limit and sets no Disabled attribute.
            builder.AddAttribute(23, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddDays(7)));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        protected override Task OnParametersSetAsync()
        {
            _baseDate = BaseDate;

            // Converts the Sunday-first DayOfWeek numbering to days since Monday: Sunday 0 becomes
            // 6, Monday 1 becomes 0, Wednesday 3 becomes 2, so a Wednesday base steps back two
            // days.
            var dayOfWeek = ((int)_baseDate.DayOfWeek + 6) % 7;
        
            Monday = _baseDate.AddDays(-dayOfWeek);
        
            return base.OnParametersSetAsync();
        }

        /// <summary>
        /// Moves the working date by the given number of days and recomputes Monday with the same
        /// mapping as OnParametersSetAsync; the parent is not notified.
        /// </summary>
        private async Task AddDays(int daysToAdd)
        {
            _baseDate = _baseDate.AddDays(daysToAdd);

            // Calculate the start of the week (Monday)
            var dayOfWeek = ((int)_baseDate.DayOfWeek + 6) % 7;
        
            Monday = _baseDate.AddDays(-dayOfWeek);
        }

        private async Task SetDate(DateTime currentDay)
        {
            // No disabled check here; WeekSelectorDay skips the call for disabled days.
            await OnSetDate.InvokeAsync(currentDay);
        }
    }
}
