/*
 * Renders a labelled native radio input from its parameters alone. The label wraps both the input
 * and a Text block holding ChildContent, so clicking the caption targets the input, and Name
 * groups inputs in the browser.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Evberel.ChannelPortal.Components.Client;

public class Radio : ComponentBase
{
   protected override void BuildRenderTree(RenderTreeBuilder __builder)
   {
      __builder.OpenElement(0, "label");
      // Disabled adds the radio--disabled modifier; otherwise the class ends with a trailing
      // space, which has no effect.
      __builder.AddAttribute(1, "class", "radio " + (_class));
      __builder.OpenElement(2, "input");
      // Blazor writes a bool attribute only when it is true, so false leaves the input enabled or
      // unchecked.
      __builder.AddAttribute(3, "disabled", (Disabled));
      __builder.AddAttribute(4, "type", "radio");
      __builder.AddAttribute(5, "class", "radio__circle");
      __builder.AddAttribute(6, "checked", (Checked));
      __builder.AddAttribute(7, "name", Name);
      __builder.CloseElement();
      __builder.AddMarkupContent(8, "\r\n    ");
      __builder.OpenComponent<Text>(9);
      __builder.AddAttribute(10, nameof(Text.Typography), Typography.Label2);
      __builder.AddAttribute(11, nameof(Text.ChildContent), (RenderFragment)((textBuilder) =>
      {
         textBuilder.AddContent(12, ChildContent);
      }));
      __builder.CloseComponent();
      __builder.CloseElement();
   }

   [Parameter]
   public string? Name { get; set; }

   [Parameter]
   public RenderFragment? ChildContent { get; set; }

   [Parameter]
   public bool Checked { get; set; }
   [Parameter]
   public EventCallback<bool> CheckedChanged { get; set; }

   [Parameter]
   public bool Disabled { get; set; }

   private string _class => Disabled ? "radio--disabled" : "";
}
