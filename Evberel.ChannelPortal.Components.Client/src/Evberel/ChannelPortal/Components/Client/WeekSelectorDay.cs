/*
 * Renders one clickable day cell with a three-letter weekday label above the day of the month, and
 * picks its CSS classes from Active and Disabled. A click on the outer element goes through
 * SetDate, which calls the parent's OnSetDate only when the day is not disabled, so disabled cells
 * still receive clicks but do nothing.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Evberel.ChannelPortal.Components.Client
{
    public class WeekSelectorDay : ComponentBase
    {
        [Parameter] 
        public DateTime Date { get; set; }

        [Parameter] 
        public bool Active { get; set; }

        [Parameter] 
        public bool Disabled { get; set; }

        [Parameter] 
        public EventCallback OnSetDate { get; set; }

        private string _cssClass => Active ? "week-selector__item--active" : "";
        /// <summary>
        /// Active and inactive day labels use different base classes rather than an added modifier
        /// class.
        /// </summary>
        private string _dayClass => Active ? "week-selector__item__day--active" : "week-selector__item__day";
    
        private string _disabledClass => Disabled ? "week-selector__item--disabled" : "";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", $"d-flex flex-column week-selector__item {_cssClass} {_disabledClass}");
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SetDate));

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", $"text-center {_dayClass}");
            builder.OpenComponent<Text>(5);
            builder.AddAttribute(6, "DisableMargin", true);
            builder.AddAttribute(7, "Typography", Typography.Label3);
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(content =>
                content.AddContent(9, Date.DayOfWeek.ToString().ToUpper()[..3])));
            builder.CloseComponent();
            builder.CloseElement();

            builder.AddMarkupContent(10, "\r\n    ");

            builder.OpenComponent<Text>(11);
            builder.AddAttribute(12, "DisableMargin", true);
            builder.AddAttribute(13, "Class", "text-center");
            builder.AddAttribute(14, "Typography", Typography.Subheading1);
            builder.AddAttribute(15, "ChildContent", (RenderFragment)(content =>
                content.AddContent(16, Date.Day)));
            builder.CloseComponent();

            builder.CloseElement();
        }
    
        private async Task SetDate()
        {
            // This is the only guard against selecting a disabled day, because the click handler
            // stays attached to the element.
            if (Disabled)
                return;
        
            await OnSetDate.InvokeAsync();
        }
    }
}
