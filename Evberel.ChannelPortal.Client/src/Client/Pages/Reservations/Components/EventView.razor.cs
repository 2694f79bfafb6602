/*
 * Renders a Blazor tab strip that lets the user pick events for a product and each of its
 * reservable component units, then hands tab changes and card clicks to the parent through
 * callbacks. OnParametersSet rebuilds the tab list and the selected tab key from the parameters.
 * BuildRenderTree turns each tab into a panel, and each panel into a card of selectable event
 * options. Whether a card is active or disabled is worked out from
 * CurrentProductDetail.Reservations, matched by event id, core product id and component index.
 */
using Evberel.ChannelPortal.Components.Client;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Evberel.ChannelPortal.ViewModel.Shared.Models.EProduct;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace Evberel.ChannelPortal.Client.Pages.Reservations.Components;

public partial class EventView : ComponentBase
{
    [Parameter]
    public DateTime? SelectedDate { get; set; }

    [Parameter]
    public List<EProductComponentResponse> ComponentProducts { get; set; }

    [Parameter]
    public List<Event> Events { get; set; }

    [Parameter]
    public RenderFragment FilterContent { get; set; }

    [Parameter]
    public int? SelectedCoreProductId { get; set; }

    /// <summary>
    /// Defaults to 0; if the parent sets it to null, OnParametersSet falls back to the first tab.
    /// </summary>
    [Parameter]
    public int? SelectedIndex { get; set; } = 0;

    [Parameter]
    public EventCallback<(int coreProductId, int index)> EventTabSelected { get; set; }

    [Parameter]
    public EventCallback<(bool reserve, Event eventOption, int index, int coreProductId)> ReserveEvent { get; set; }

    [Parameter]
    public BookingProductDetail CurrentProductDetail { get; set; }

    [Parameter]
    public DateTimeOffset TravelDate { get; set; }

    [Parameter]
    public bool ParentHasActivities { get; set; }

    /// <summary>
    /// Rebuilt on every parameter update and read by BuildRenderTree; it is never empty-checked
    /// elsewhere.
    /// </summary>
    private List<EventTabOption> _eventTabOptions = new();

    protected override void OnParametersSet()
    {
      // A fresh list each time keeps tabs from piling up when the parent re-renders with new
      // parameters.
      _eventTabOptions = new List<EventTabOption>();

      // The parent product's own tab always uses index 0 in its key and comes before all component
      // tabs.
      if (ParentHasActivities)
      {
        _eventTabOptions.Add(new EventTabOption()
        {
          Name = CurrentProductDetail.ProductFullName,
          CoreProductId = CurrentProductDetail.CoreProductId,
          IsComponentProduct = false,
          TabKey = ReservationsHelper.GetTabKey(CurrentProductDetail.CoreProductId, 0),
          MaxReservations = CurrentProductDetail.MaxReservationsAllowed,
          Names = GetNames(CurrentProductDetail.EProductName, CurrentProductDetail.EProductVariantName)
        });
      }

      // ComponentProducts must not be null here. Only products with AllowReservation get tabs, one
      // per unit of Quantity; a Quantity of 0 or less adds none.
      foreach (EProductComponentResponse product in ComponentProducts.Where(product => product.AllowReservation))
      {
        for (int i = 0; i < product.Quantity; i++)
        {
          // Units are numbered only when there is more than one. With Quantity 3 and attribute
          // "Blue", the labels are "#1 Blue", "#2 Blue" and "#3 Blue"; with Quantity 1 the label
          // is just "Blue".
          string attributeLine = !string.IsNullOrEmpty(product.AttributeDescription) && product.Quantity != 1 ?
                            $"#{i + 1} {product.AttributeDescription}" :
                            product.AttributeDescription;

          _eventTabOptions.Add(new EventTabOption()
          {
            Name = product.Quantity == 1 ? product.Description : $"#{i + 1} {product.Description}",
            CoreProductId = product.CoreProductId,
            DisplayOrder = product.DisplayOrder,
            Index = i,
            IsComponentProduct = true,
            TabKey = ReservationsHelper.GetTabKey(product.CoreProductId, i),
            Names = GetNames(attributeLine, product.ProductSummaryDescription)
          });
        }
      }

      // Both values are needed to build a key; otherwise the first tab is chosen, or null when
      // there are no tabs.
      if (SelectedCoreProductId != null && SelectedIndex != null)
      {
        _selectedTabKey = ReservationsHelper.GetTabKey(SelectedCoreProductId.Value, SelectedIndex.Value);
      }
      else
      {
        _selectedTabKey = _eventTabOptions.FirstOrDefault()?.TabKey;
      }
      base.OnParametersSet();
    }

    /// <summary>
    /// Builds tab labels in order, skipping null or empty parts, so the result holds zero, one or
    /// two names.
    /// </summary>
    private List<string> GetNames(string firstName, string secondName)
    {
      List<string> names = new List<string>();

      if (!string.IsNullOrEmpty(firstName))
      {
        names.Add(firstName);
      }

      if (!string.IsNullOrEmpty(secondName))
      {
        names.Add(secondName);
      }

      return names;
    }

    private string _selectedTabKey;

    /// <summary>
    /// Records the new key locally, then ReservationsHelper.ParseTabKey splits it into the product
    /// id and index that the parent callback expects.
    /// </summary>
    private async void HandleTabSelected(string tabKey)
    {
      _selectedTabKey = tabKey;
      var (coreProductId, index) = ReservationsHelper.ParseTabKey(tabKey);
      await EventTabSelected.InvokeAsync((coreProductId, index));
    }

    /// <summary>
    /// Compares only the product id, so every unit tab of a multi-unit product gets true.
    /// </summary>
    private bool IsDefaultActive(int coreProductId)
    {
      return SelectedCoreProductId == coreProductId;
    }

    private async Task HandleReserveEvent(bool reserve, Event eventOption, int index, int coreProductId)
    {
      await ReserveEvent.InvokeAsync((reserve, eventOption, index, coreProductId));
    }

    /// <summary>
    /// Events not reserved in this tab get the capacity style; reserved ones get an empty class.
    /// </summary>
    private string GetCapacityClass(Event eventOption, EventTabOption tabOption)
    {
      if (!IsActive(eventOption, tabOption))
      {
        return "tabbed-activity-view__event-card__capacity";
      }

      return "";
    }

    /// <summary>
    /// An event counts as reserved for a tab only when event id, core product id and component
    /// index all match a reservation.
    /// </summary>
    private bool IsActive(Event eventOption, EventTabOption tabOption)
    {
      return CurrentProductDetail.Reservations.Any(reservation => reservation.EventId == eventOption.Id
                                                                  && reservation.CoreProductId == tabOption.CoreProductId
                                                                  && tabOption.Index == reservation.ComponentIndex);
    }

    private bool IsEventDisabled(Event eventOption, EventTabOption tabOption)
    {
      // A reserved event stays clickable so it can be released. Others are closed when the event
      // is unavailable or full, or when this tab already holds its maximum of reservations.
      if (IsActive(eventOption, tabOption))
      {
        return false;
      }

      // Counts every reservation held by this tab, whatever the event. With MaxReservations 2 and
      // two reservations, all other events in the tab are disabled.
      var reservedInTab = CurrentProductDetail.Reservations.Count(reservation => reservation.CoreProductId == tabOption.CoreProductId
                                                                                  && reservation.ComponentIndex == tabOption.Index);
      // Remaining capacity is checked only when Capacity has a value, so unlimited events are
      // closed only by Available or the tab limit.
      return !eventOption.Available
             || (eventOption.Capacity.HasValue && eventOption.RemainingCapacity <= 0)
             || reservedInTab >= tabOption.MaxReservations;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
      // With no tabs the component renders nothing at all.
      if (_eventTabOptions == null || !_eventTabOptions.Any())
      {
        return;
      }

      builder.OpenComponent<Tabs>(0);
      builder.AddAttribute(1, "LabelTypography", Typography.H5);
      builder.AddAttribute(2, "LabelVariant", Variant.Filled);
      // Tab changes go through HandleTabSelected, which both stores the key and notifies the
      // parent.
      builder.AddAttribute(3, "TabSelected", EventCallback.Factory.Create<string>(this, HandleTabSelected));
      builder.AddAttribute(4, "Scrollable", true);
      builder.AddAttribute(5, "SelectedTab", _selectedTabKey);
      builder.AddAttribute(6, "ChildContent", (RenderFragment)(tabsBuilder =>
      {
        // The sequence numbers stay fixed inside the loop, which is how Blazor's diffing expects
        // repeated content to be emitted.
        foreach (EventTabOption option in _eventTabOptions)
        {
          tabsBuilder.OpenComponent<TabsPanel>(7);
          tabsBuilder.AddAttribute(8, "Key", option.TabKey);
          tabsBuilder.AddAttribute(9, "Labels", option.Names);
          tabsBuilder.AddAttribute(10, "DefaultActive", IsDefaultActive(option.CoreProductId));
          tabsBuilder.AddAttribute(11, "ChildContent", (RenderFragment)(panelBuilder => BuildTabContent(panelBuilder, option)));
          tabsBuilder.CloseComponent();
        }
      }));
      builder.CloseComponent();
    }

    private void BuildTabContent(RenderTreeBuilder builder, EventTabOption option)
    {
      builder.OpenComponent<TextCard>(0);
      builder.AddAttribute(1, "CardContent", (RenderFragment)(cardBuilder =>
      {
        cardBuilder.OpenElement(2, "div");
        cardBuilder.AddAttribute(3, "class", "flex-column gap-3");

        cardBuilder.OpenElement(4, "div");
        cardBuilder.OpenComponent<Text>(5);
        cardBuilder.AddAttribute(6, "ChildContent", (RenderFragment)(textBuilder =>
        {
          // With MaxReservations 1 this reads "Select 1 event"; any other value uses the plural
          // "events".
          textBuilder.AddContent(7, _localizer["Select {0} ", option.MaxReservations].Value);
          textBuilder.AddContent(8, option.MaxReservations == 1 ? _localizer["event"].Value : _localizer["events"].Value);
        }));
        cardBuilder.CloseComponent();
        cardBuilder.CloseElement();

        // FilterContent appears in both branches so the filter stays visible even when no events
        // are listed.
        if (Events != null && Events.Any())
        {
          cardBuilder.AddContent(9, FilterContent);
          cardBuilder.OpenComponent<MultiSelectCards>(10);
          cardBuilder.AddAttribute(11, "ChildContent", (RenderFragment)(cardsBuilder =>
          {
            foreach (Event eventOption in Events)
            {
              cardsBuilder.OpenComponent<MultiSelectCardOption>(12);
              cardsBuilder.AddAttribute(13, "CssClass", "col-3 pb-4");
              // Each card's click passes its own event plus this tab's index and product id, so
              // the parent knows which unit the reservation belongs to.
              cardsBuilder.AddAttribute(14, "OnClicked", EventCallback.Factory.Create<bool>(this, reserve => HandleReserveEvent(reserve, eventOption, option.Index, option.CoreProductId)));
              cardsBuilder.AddAttribute(15, "Active", IsActive(eventOption, option));
              cardsBuilder.AddAttribute(16, "Disabled", IsEventDisabled(eventOption, option));
              cardsBuilder.AddAttribute(17, "ChildContent", (RenderFragment)(optionBuilder => BuildEventCard(optionBuilder, eventOption, option)));
              cardsBuilder.CloseComponent();
            }
          }));
          cardBuilder.CloseComponent();
        }
        else
        {
          cardBuilder.AddContent(18, FilterContent);
          cardBuilder.OpenComponent<Text>(19);
          cardBuilder.AddAttribute(20, "ChildContent", (RenderFragment)(textBuilder =>
          {
            // Tells apart "no date picked yet" and "date picked but the list is empty".
            if (!SelectedDate.HasValue)
            {
              textBuilder.AddContent(21, _localizer["Select a date to find events for this product."].Value);
            }
            else
            {
              textBuilder.AddContent(22, _localizer["No events found for this product."].Value);
            }
          }));
          cardBuilder.CloseComponent();
        }

        cardBuilder.CloseElement();
      }));
      builder.CloseComponent();
    }

    private void BuildEventCard(RenderTreeBuilder builder, Event eventOption, EventTabOption option)
    {
      builder.OpenElement(0, "div");
      builder.AddAttribute(1, "class", "d-flex flex-column");

      builder.OpenComponent<Text>(2);
      builder.AddAttribute(3, "DisableMargin", true);
      builder.AddAttribute(4, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(5, eventOption.Description)));
      builder.CloseComponent();

      builder.OpenElement(6, "ul");
      builder.AddAttribute(7, "class", "flex-grow-1 m-0 ps-1 list-unstyled");
      builder.OpenElement(8, "li");
      builder.OpenComponent<Text>(9);
      builder.AddAttribute(10, "DisableMargin", true);
      // Start and end times are shown on a 12-hour clock with an AM/PM marker.
      builder.AddAttribute(11, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(12,
        _localizer["{0} - {1}", eventOption.ReservationStartTime.ToString("hh:mm tt"), eventOption.ReservationEndTime.ToString("hh:mm tt")].Value)));
      builder.CloseComponent();
      builder.CloseElement();
      builder.CloseElement();

      string capacityText;
      // Cases: no capacity and unavailable gives "Unavailable"; no capacity but available gives
      // "Unlimited"; any set capacity shows the remaining count, even when the event is
      // unavailable.
      if (!eventOption.Available && !eventOption.Capacity.HasValue)
      {
        capacityText = _localizer["Unavailable"].Value;
      }
      else if (!eventOption.Capacity.HasValue)
      {
        capacityText = _localizer["Unlimited"].Value;
      }
      else
      {
        capacityText = _localizer["{0} Remaining", eventOption.RemainingCapacity].Value;
      }

      builder.OpenElement(13, "div");
      builder.AddAttribute(14, "class", GetCapacityClass(eventOption, option));
      builder.OpenElement(15, "div");
      builder.OpenComponent<Text>(16);
      builder.AddAttribute(17, "DisableMargin", true);
      builder.AddAttribute(18, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(19, capacityText)));
      builder.CloseComponent();
      builder.CloseElement();
      builder.CloseElement();

      builder.CloseElement();
    }

    /// <summary>
    /// Supplies every visible string in the component, including the formatted ones with
    /// placeholders.
    /// </summary>
    [Inject]
    private IStringLocalizer<EventView> _localizer { get; set; }
  }
