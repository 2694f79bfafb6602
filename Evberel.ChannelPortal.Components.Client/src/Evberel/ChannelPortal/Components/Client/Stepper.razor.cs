/*
 * Draws a numbered progress bar from steps that register themselves. The component cascades itself
 * to ChildContent, and each StepperStep child calls AddStep on init and RemoveStep on dispose,
 * each of which triggers a re-render. Steps appear in registration order, and ActiveKey marks the
 * current one: steps before it get enabled links, while the current and later steps are styled as
 * disabled.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;

namespace Evberel.ChannelPortal.Components.Client;

public class Stepper : ComponentBase
{
   [Parameter]
   public RenderFragment? ChildContent { get; set; }

   [Parameter, EditorRequired]
   public string? ActiveKey { get; set; }

   [Parameter]
   public bool Compact { get; set; }

   /// <summary>
   /// Kept in the order AddStep is called; BuildRenderTree numbers the steps by this order.
   /// </summary>
   List<StepperStep> _steps = new();

   private string _class => Compact ? "stepper--compact" : "";

   /// <summary>
   /// Recomputed on every read. It is -1 when no step has ActiveKey, so no item is marked active
   /// and every link gets the disabled class.
   /// </summary>
   private int _activeIndex => _steps.FindIndex(s => s.Key == ActiveKey);

   internal void AddStep(StepperStep step)
   {
      _steps.Add(step);
      StateHasChanged();
   }

   internal void RemoveStep(StepperStep step)
   {
      _steps.Remove(step);
      StateHasChanged();
   }

   protected override void BuildRenderTree(RenderTreeBuilder __builder)
   {
      __builder.OpenElement(0, "div");
      __builder.AddAttribute(1, "class", "stepper " + (_class));
      for (int index = 0; index < _steps.Count; index++)
      {
         int stepIndex = index;
         StepperStep step = _steps[index];
         // Example with three steps and the active key on index 1: index 0 is active with an
         // enabled link, index 1 is active, last and disabled, and index 2 is neither active nor
         // enabled.
         string itemClass = ((stepIndex <= _activeIndex) ? "stepper__item--active" : "");
         string linkClass = ((stepIndex >= _activeIndex) ? "stepper__link stepper__link--disable" : "stepper__link");
         if (stepIndex == _activeIndex)
         {
            itemClass += " stepper__item--last";
         }

         __builder.OpenElement(2, "div");
         __builder.AddAttribute(3, "class", "stepper__item " + (itemClass));
         // Steps without Href render the same number badge, but without a NavLink around it.
         if (step.Href != null)
         {
            __builder.OpenComponent<NavLink>(4);
            __builder.AddAttribute(5, "href", step.Href);
            __builder.AddAttribute(6, "class", linkClass);
            __builder.AddAttribute(7, nameof(NavLink.ChildContent), (RenderFragment)((linkBuilder) =>
            {
               linkBuilder.OpenElement(8, "div");
               linkBuilder.AddAttribute(9, "class", "stepper__step");
               linkBuilder.OpenComponent<Text>(10);
               linkBuilder.AddAttribute(11, nameof(Text.Typography), Typography.Label3);
               linkBuilder.AddAttribute(12, nameof(Text.ChildContent), (RenderFragment)((textBuilder) =>
               {
                  // Displayed numbers are one-based, so index 0 shows 1.
                  textBuilder.AddContent(13, stepIndex + 1);
               }));
               linkBuilder.CloseComponent();
               linkBuilder.CloseElement();
            }));
            __builder.CloseComponent();
         }
         else
         {
            __builder.OpenElement(14, "div");
            __builder.AddAttribute(15, "class", "stepper__step");
            __builder.OpenComponent<Text>(16);
            __builder.AddAttribute(17, nameof(Text.Typography), Typography.Label3);
            __builder.AddAttribute(18, nameof(Text.ChildContent), (RenderFragment)((textBuilder) =>
            {
               textBuilder.AddContent(19, stepIndex + 1);
            }));
            __builder.CloseComponent();
            __builder.CloseElement();
         }

         __builder.OpenElement(20, "div");
         __builder.AddAttribute(21, "class", "stepper__name");
         __builder.OpenComponent<Text>(22);
         __builder.AddAttribute(23, nameof(Text.Typography), Typography.Label3);
         __builder.AddAttribute(24, nameof(Text.ChildContent), (RenderFragment)((textBuilder) =>
         {
            textBuilder.AddContent(25, step.Label);
         }));
         __builder.CloseComponent();
         __builder.CloseElement();
         __builder.CloseElement();
      }

      // IsFixed means children receive this instance once and are not re-notified; the reference
      // never changes, so nothing is lost.
      __builder.OpenComponent<CascadingValue<Stepper>>(26);
      __builder.AddAttribute(27, "Value", this);
      __builder.AddAttribute(28, "IsFixed", true);
      __builder.AddAttribute(29, "ChildContent", (RenderFragment)((contentBuilder) =>
      {
         contentBuilder.AddContent(30, ChildContent);
      }));
      __builder.CloseComponent();
      __builder.CloseElement();
   }
}
