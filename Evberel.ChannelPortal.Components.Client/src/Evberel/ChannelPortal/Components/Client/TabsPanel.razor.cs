/*
 * Registers itself with the enclosing Tabs on init and unregisters on disposal. It supplies the
 * labels, icon and secondary text for its header button, and renders ChildContent only while Tabs
 * reports it as the active panel.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;

namespace Evberel.ChannelPortal.Components.Client;

public class TabsPanel : ComponentBase, IDisposable
{
   [CascadingParameter]
   Tabs? Parent { get; set; }

   [Parameter]
   public string? Key { get; set; }

   [Parameter]
   public List<string> Labels { get; set; } = new List<string>();

   [Parameter]
   public string? SecondaryText { get; set; }

   [Parameter]
   public string? IconMarkup { get; set; }

   [Parameter]
   public int IconSize { get; set; } = 16;

   [Parameter]
   public RenderFragment? ChildContent { get; set; }

   [Parameter]
   public bool DefaultActive { get; set; }

   protected override void BuildRenderTree(RenderTreeBuilder __builder)
   {
      // Without an enclosing Tabs, the panel renders nothing.
      if (Parent?.ActivePanel == this)
      {
         __builder.AddContent(0, ChildContent);
      }
   }

   protected override void OnInitialized()
   {
      base.OnInitialized();
      // Registering may make this the active panel, which Tabs shows on its next render.
      Parent?.AddPanel(this);
   }

   public void Dispose()
   {
      Parent?.RemovePanel(this);
   }
}
