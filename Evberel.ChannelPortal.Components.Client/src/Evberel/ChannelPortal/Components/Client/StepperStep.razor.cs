using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Evberel.ChannelPortal.Components.Client;

/// <summary>
/// Step descriptor that renders nothing itself. It only registers with its parent Stepper.
/// </summary>
public class StepperStep : ComponentBase, IDisposable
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
      // Requires an enclosing Stepper, or this throws. A removed step unregisters in Dispose, so a
      // re-created step is listed once.
      Stepper!.AddStep(this);
      base.OnInitialized();
   }

   protected override void BuildRenderTree(RenderTreeBuilder __builder)
   {
   }

   public void Dispose()
   {
      Stepper?.RemoveStep(this);
   }
}
