/*
 * Builds a header strip of buttons from TabsPanel children, which register through a cascaded
 * reference to this component, and shows a content area where only the active panel renders. The
 * active panel is set from three sources: the first registered panel, any panel flagged
 * DefaultActive, and SelectedTab, which is rechecked whenever parameters arrive. A click also sets
 * it and reports its key through TabSelected. With Scrollable set, arrow buttons call a JavaScript
 * module that is imported on init, must finish loading before scrolling works, and is released on
 * disposal.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.JSInterop;

namespace Evberel.ChannelPortal.Components.Client;

public class Tabs : ComponentBase, IAsyncDisposable
{
   [Parameter]
   public bool Even { get; set; }

   [Parameter]
   public Typography LabelTypography { get; set; } = Typography.Label3;

   [Parameter]
   public bool Scrollable { get; set; }

   [Parameter]
   public RenderFragment? ChildContent { get; set; }

   [Parameter]
   public bool FullWidth { get; set; }

   [Parameter]
   public Variant LabelVariant { get; set; }

   [Parameter]
   public EventCallback<string?> TabSelected { get; set; }

   [Parameter]
   public string? SelectedTab { get; set; }

   [Inject]
   private IJSRuntime? JS { get; set; }

   /// <summary>
   /// Read by each TabsPanel to decide whether to render its content; null until a panel registers.
   /// </summary>
   internal TabsPanel? ActivePanel { get; private set; }

   private string _contentClass => Even ? "tabs__tabs--even" : "";

   /// <summary>
   /// Lowercased name of the LabelVariant enum value, added to the strip, its inner row and each
   /// tab; _tabClass appends "--tab" and is used on the tab buttons only.
   /// </summary>
   private string _labelClass => "tabs__tabs--" + LabelVariant.ToString().ToLower();

   private string _tabClass => "tabs__tabs--" + LabelVariant.ToString().ToLower() + "--tab";

   /// <summary>
   /// Random per instance and rendered as the strip's id, so the scroll script finds this
   /// instance's strip even when several Tabs share a page.
   /// </summary>
   private string _id = Guid.NewGuid().ToString();

   private List<TabsPanel> _panels = new();

   private IJSObjectReference? _script;

   protected override async Task OnInitializedAsync()
   {
      // The module reference stays null until this import completes; ScrollLeft, ScrollRight and
      // DisposeAsync all depend on it.
      _script = await JS!.InvokeAsync<IJSObjectReference>("import", "/_content/Evberel.ChannelPortal.Components.Client/Components/Atoms/Tabs.razor.js");
      await base.OnInitializedAsync();
   }

   protected override async Task OnParametersSetAsync()
   {
      // Looks up by key only when no panel is active yet or the key differs, so a SelectedTab
      // echoed back from TabSelected does not repeat the lookup. Example: with panels "a" and "b",
      // "a" active and SelectedTab "b", "b" is selected; a key matching no panel keeps "a".
      if (ActivePanel == null || SelectedTab != ActivePanel.Key)
      {
         SetActiveByKey(SelectedTab);
      }

      await base.OnParametersSetAsync();
   }

   internal void AddPanel(TabsPanel panel)
   {
      _panels.Add(panel);
      // The first panel becomes active by default; a DefaultActive panel then overrides it, and
      // the last DefaultActive panel to register wins.
      if (_panels.Count == 1)
      {
         ActivePanel = panel;
      }
      if (panel.DefaultActive)
      {
         ActivePanel = panel;
      }

      // Re-renders so the header gains the new button.
      StateHasChanged();
   }

   async void ScrollRight()
   {
      // Passes this instance's id and 10 to the module's ScrollRight function; ScrollLeft does the
      // same with ScrollLeft.
      await _script!.InvokeVoidAsync("ScrollRight", _id, 10);
   }

   async void ScrollLeft()
   {
      await _script!.InvokeVoidAsync("ScrollLeft", _id, 10);
   }

   /// <summary>
   /// Sets the panel before invoking TabSelected, so a parent that passes the key back as
   /// SelectedTab finds it already active.
   /// </summary>
   private async void SetActive(TabsPanel panel)
   {
      ActivePanel = panel;
      await TabSelected.InvokeAsync(panel.Key);
      StateHasChanged();
   }

   private void SetActiveByKey(string? key)
   {
      // Falls back to the current panel when no key matches, so a key matching no panel keeps the
      // existing selection.
      ActivePanel = _panels.FirstOrDefault(panel => panel.Key == key) ?? ActivePanel;
      StateHasChanged();
   }

   protected override void BuildRenderTree(RenderTreeBuilder __builder)
   {
      __builder.OpenComponent<CascadingValue<Tabs>>(0);
      __builder.AddAttribute(1, "Value", this);
      __builder.AddAttribute(2, "IsFixed", true);
      // Fixed cascade: panels receive this instance once and read ActivePanel each time they
      // render.
      __builder.AddAttribute(3, "ChildContent", (RenderFragment)((contentBuilder) =>
      {
         contentBuilder.OpenElement(4, "div");
         contentBuilder.AddAttribute(5, "class", "tabs " + (FullWidth ? "tabs--full-width" : ""));
         contentBuilder.OpenElement(6, "div");
         contentBuilder.AddAttribute(7, "class", "d-flex");
         if (Scrollable)
         {
            contentBuilder.OpenComponent<Button>(8);
            contentBuilder.AddAttribute(9, "CssClass", "tabs__button");
            contentBuilder.AddAttribute(10, "OnClick", RuntimeHelpers.TypeCheck<EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ScrollLeft)));
            contentBuilder.AddAttribute(11, "ChildContent", (RenderFragment)((buttonBuilder) =>
            {
               buttonBuilder.OpenComponent<Icon>(12);
               buttonBuilder.AddAttribute(13, "Markup", RuntimeHelpers.TypeCheck<string?>(("<g clip-path=\"url(#clip0_63_12790)\">\r\n<path d=\"M15.41 7.91L10.83 12.5L15.41 17.09L14 18.5L7.99997 12.5L14 6.5L15.41 7.91Z\" fill=\"currentColor\"/>\r\n</g>\r\n<defs>\r\n<clipPath id=\"clip0_63_12790\">\r\n<rect width=\"100%\" height=\"100%\" fill=\"transparent\" transform=\"translate(24 0.5) rotate(90)\"/>\r\n</clipPath>\r\n</defs>")));
               buttonBuilder.CloseComponent();
            }));
            contentBuilder.CloseComponent();
         }
         contentBuilder.OpenElement(14, "div");
         contentBuilder.AddAttribute(15, "class", "tabs__tabs flex-grow-1 " + (_labelClass));
         contentBuilder.AddAttribute(16, "id", _id);
         contentBuilder.OpenElement(17, "div");
         contentBuilder.AddAttribute(18, "class", "d-flex " + (_contentClass) + " " + (_labelClass));

         foreach (var item in _panels)
         {
            contentBuilder.OpenElement(19, "button");
            // Each handler closes over its own loop item, so a click activates the panel whose
            // button was pressed.
            contentBuilder.AddAttribute(20, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () =>
            {
               SetActive(item);
            }));
            contentBuilder.AddAttribute(21, "class", "tabs__tab " + (_labelClass) + " " + (_tabClass) + " " + ((item == ActivePanel) ? "tabs__tab--active" : ""));
            contentBuilder.OpenElement(22, "div");
            // The icon is drawn only when markup is present; IconSize defaults to 16 in TabsPanel.
            if (!string.IsNullOrEmpty(item.IconMarkup))
            {
               contentBuilder.OpenComponent<Icon>(23);
               contentBuilder.AddAttribute(24, "Markup", RuntimeHelpers.TypeCheck<string?>((item.IconMarkup)));
               contentBuilder.AddAttribute(25, "Size", RuntimeHelpers.TypeCheck<int>((item.IconSize)));
               contentBuilder.CloseComponent();
            }

            contentBuilder.OpenElement(26, "div");
            contentBuilder.AddAttribute(27, "class", "d-flex flex-column");
            // Renders one stacked, truncated Text line per label; an empty Labels list renders a
            // button with no label text.
            foreach (string label in item.Labels)
            {
               contentBuilder.OpenComponent<Text>(28);
               contentBuilder.AddAttribute(29, "DisableMargin", RuntimeHelpers.TypeCheck<bool>(true));
               contentBuilder.AddAttribute(30, "Typography", RuntimeHelpers.TypeCheck<Typography>((LabelTypography)));
               contentBuilder.AddAttribute(31, "Class", "text-truncate");
               contentBuilder.AddAttribute(32, "ChildContent", (RenderFragment)((textBuilder) =>
               {
                  textBuilder.AddContent(33, label);
               }));
               contentBuilder.CloseComponent();
            }
            contentBuilder.CloseElement();
            if (!string.IsNullOrEmpty(item.SecondaryText))
            {
               contentBuilder.OpenElement(34, "div");
               contentBuilder.OpenComponent<Text>(35);
               contentBuilder.AddAttribute(36, "DisableMargin", RuntimeHelpers.TypeCheck<bool>(true));
               contentBuilder.AddAttribute(37, "Typography", RuntimeHelpers.TypeCheck<Typography>((LabelTypography)));
               contentBuilder.AddAttribute(38, "Class", "mx-1 evberel-text--tertiary");
               contentBuilder.AddAttribute(39, "ChildContent", (RenderFragment)((textBuilder) =>
               {
                  textBuilder.AddContent(40, item.SecondaryText);
               }));
               contentBuilder.CloseComponent();
               contentBuilder.CloseElement();
            }
            contentBuilder.CloseElement();
            contentBuilder.CloseElement();
         }
         contentBuilder.CloseElement();
         contentBuilder.CloseElement();
         if (Scrollable)
         {
            contentBuilder.OpenComponent<Button>(41);
            contentBuilder.AddAttribute(42, "CssClass", "tabs__button");
            contentBuilder.AddAttribute(43, "OnClick", RuntimeHelpers.TypeCheck<EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ScrollRight)));
            contentBuilder.AddAttribute(44, "ChildContent", (RenderFragment)((buttonBuilder) =>
            {
               buttonBuilder.OpenComponent<Icon>(45);
               buttonBuilder.AddAttribute(46, "Markup", RuntimeHelpers.TypeCheck<string?>(("<path fill=\"currentColor\" d=\"M8.59 16.59 13.17 12 8.59 7.41 10 6l6 6-6 6-1.41-1.41Z\"/>")));
               buttonBuilder.CloseComponent();
            }));
            contentBuilder.CloseComponent();
         }
         contentBuilder.CloseElement();
         contentBuilder.AddMarkupContent(47, "\r\n        ");
         contentBuilder.OpenElement(48, "div");
         contentBuilder.AddAttribute(49, "class", "tabs__content");
         // Every panel is placed here, but each one emits content only while it is ActivePanel, so
         // only one panel's content shows at a time.
         contentBuilder.AddContent(50, ChildContent);
         contentBuilder.CloseElement();
         contentBuilder.CloseElement();
      }));
      __builder.CloseComponent();
   }

   /// <summary>
   /// Called from a panel's Dispose; its button disappears on the next render.
   /// </summary>
   public void RemovePanel(TabsPanel tabsPanel)
   {
      _panels.Remove(tabsPanel);
      StateHasChanged();
   }

   public async ValueTask DisposeAsync()
   {
      // Skips disposal when the import never finished.
      if (_script != null)
         await _script.DisposeAsync();
   }
}
