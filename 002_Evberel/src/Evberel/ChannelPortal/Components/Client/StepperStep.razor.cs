using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Evberel.ChannelPortal.Components.Client;

/// <summary>
/// Step descriptor that renders nothing itself. It only registers with its parent Stepper.
/// </summary>
public class StepperStep : ComponentBase
{
   [CascadingParameter]
   public Stepper? Stepper { get; set; }

   [Parameter]
   public string? Label { get; set; }

   [Parameter, EditorRequired]
   public string? Key { get; set; }

   [Parameter]
   public string? Href { get; set; }

   protected override void OnInitialized()
   {
      // Requires an enclosing Stepper, or this throws. Steps are never removed, so re-created
      // steps register again.
      Stepper!.AddStep(this);
      base.OnInitialized();
   }

   protected override void BuildRenderTree(RenderTreeBuilder __builder)
   {
   }
}
