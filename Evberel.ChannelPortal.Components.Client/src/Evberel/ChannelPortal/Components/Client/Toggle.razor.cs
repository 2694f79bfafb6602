/*
 * Renders a labelled checkbox styled as a switch: a wrapper holds the native input plus a slider
 * and ball overlay, followed by a Text caption from ChildContent. Checked is only read, so the
 * displayed state follows the parent, and user changes are reported through CheckedChanged.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Evberel.ChannelPortal.Components.Client;

public class Toggle : ComponentBase
{
   protected override void BuildRenderTree(RenderTreeBuilder __builder)
   {
      __builder.OpenElement(0, "label");
      __builder.AddAttribute(1, "class", "toggle " + (_class));
      __builder.OpenElement(2, "div");
      __builder.AddAttribute(3, "class", "toggle__wrapper");
      __builder.OpenElement(4, "input");
      __builder.AddAttribute(5, "disabled", (Disabled));
      // For a checkbox, Blazor's change event carries the new checked state as a bool, which the
      // cast unwraps and forwards to the parent.
      __builder.AddAttribute(6, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, (ChangeEventArgs e) => CheckedChanged.InvokeAsync((bool)(e.Value!))));
      __builder.AddAttribute(7, "type", "checkbox");
      __builder.AddAttribute(8, "class", "toggle__box");
      __builder.AddAttribute(9, "checked", (Checked));
      __builder.CloseElement();
      __builder.AddMarkupContent(10, "\r\n        ");
      __builder.AddMarkupContent(11, "<div class=\"toggle__slider\"><span class=\"toggle__ball\"></span></div>");
      __builder.CloseElement();
      __builder.AddMarkupContent(12, "\r\n    ");
      __builder.OpenComponent<Text>(13);
      __builder.AddAttribute(14, nameof(Text.Typography), Typography.Label2);
      __builder.AddAttribute(15, nameof(Text.ChildContent), (RenderFragment)((textBuilder) =>
      {
         textBuilder.AddContent(16, ChildContent);
      }));
      __builder.CloseComponent();
      __builder.CloseElement();
   }

   [Parameter]
   public RenderFragment? ChildContent { get; set; }

   [Parameter]
   public bool Checked { get; set; }
   [Parameter]
   public EventCallback<bool> CheckedChanged { get; set; }

   [Parameter]
   public bool Disabled { get; set; }

   /// <summary>
   /// Applied to the outer label, so the modifier covers both the switch and its caption.
   /// </summary>
   private string _class => Disabled ? "toggle--disabled" : "";

}
