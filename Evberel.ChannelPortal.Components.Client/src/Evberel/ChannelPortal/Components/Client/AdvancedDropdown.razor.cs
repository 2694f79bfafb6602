/*
 * Renders a dropdown of caller-supplied items in two forms: a native select that carries the
 * change event, and an aria-hidden button with a custom list that shows the selected item and the
 * unselected choices. Each parameter set rebuilds a map from fresh GUID strings to items. Both
 * views pass those keys back, and HandleKeySelected looks them up to raise ItemSelected with the
 * item itself. Selection state stays with the caller through IsSelected, so the component only
 * reflects it on the next render. A script module imported during initialisation later receives
 * the container element, the component id and a .NET reference, and can call Close with that id to
 * collapse the list.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace Evberel.ChannelPortal.Components.Client;

public class AdvancedDropdown<TItem> : ComponentBase, IDisposable
{
    [Inject]
    private IJSRuntime _jsRuntime { get; set; }

    /// <summary>
    /// Text shown when no item is selected.
    /// </summary>
    [Parameter]
    public string PlaceholderText { get; set; } = "Select...";

    /// <summary>
    /// Defines how each item should be rendered in the dropdown.
    /// </summary>
    /// <example>
    /// <ItemTemplate>
    /// <Typography>@context.Text</Typography>
    /// </ItemTemplate>
    /// </example>
    [Parameter, EditorRequired]
    public RenderFragment<TItem> ItemTemplate { get; set; }

    /// <summary>
    /// Defines how the selected item should be rendered in the dropdown. (Optional)
    /// </summary>
    /// <example>
    /// <SelectedTemplate>
    /// <div>@context.Text</div>
    /// </SelectedTemplate>
    /// </example>
    [Parameter]
    public RenderFragment<TItem> SelectedTemplate { get; set; }

    /// <summary>
    /// The list of items a user can select from. This MUST be a <see langword="list"/>, and items must be unique.
    /// </summary>
    [Parameter, EditorRequired]
    public List<TItem> Items { get; set; }

    /// <summary>
    /// Triggered when a user selects an item. Exposes a strongly-typed parameter to receive you selected item.
    /// </summary>
    [Parameter, EditorRequired]
    public EventCallback<TItem> ItemSelected { get; set; }

    /// <summary>
    /// Provide a boolean flag indicating whether a given item is selected.
    /// </summary>
    [Parameter, EditorRequired]
    public Func<TItem, bool> IsSelected { get; set; }

    /// <summary>
    /// Unique per instance, so a Close call from the shared script can be matched to the dropdown
    /// it targets.
    /// </summary>
    private string _componentId = $"AdvancedDropdown{Guid.NewGuid().ToString()}";

    /// <summary>
    /// Added to the button's class only while the list is open.
    /// </summary>
    private string _customSelectClass => _isOpen ? "advanced-dropdown__custom-select--active" : "";

    private bool _isOpen = false;

    /// <summary>
    /// Keys are GUID strings rebuilt in OnParametersSet. They are both the option values the native
    /// select reports and the keys the custom options pass back.
    /// </summary>
    private Dictionary<string, TItem> _items;
    private ElementReference _customDropdownReference;

    private IJSObjectReference? _module;
    private DotNetObjectReference<AdvancedDropdown<TItem>>? _objectReference;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals so the renderer can match each element to its
        // counterpart between renders; the numbers inside loops repeat for every item.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "advanced-dropdown__container");
        builder.AddElementReferenceCapture(2, reference => _customDropdownReference = reference);

        builder.OpenElement(3, "select");
        builder.AddAttribute(4, "class", "advanced-dropdown advanced-dropdown__native-select");
        builder.AddAttribute(5, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, HandleItemChanged));
        // Has an empty value, so choosing the placeholder reaches HandleKeySelected with a blank
        // key and raises nothing.
        builder.OpenElement(6, "option");
        builder.AddAttribute(7, "value");
        builder.AddAttribute(8, "selected");
        builder.AddContent(9, PlaceholderText);
        builder.CloseElement();
        if (_items != null)
        {
            foreach (var entry in _items)
            {
                builder.OpenElement(10, "option");
                builder.AddAttribute(11, "value", entry.Key);
                // Marks each option that the caller's IsSelected accepts, which keeps the native
                // select in step with the custom view.
                builder.AddAttribute(12, "selected", IsItemSelected(entry.Value));
                builder.AddContent(13, ItemTemplate?.Invoke(entry.Value));
                builder.CloseElement();
            }
        }
        builder.CloseElement();
        builder.AddMarkupContent(14, "\r\n    ");

        builder.OpenElement(15, "button");
        builder.AddAttribute(16, "class", "advanced-dropdown advanced-dropdown__custom-select " + _customSelectClass);
        builder.AddAttribute(17, "onclick", EventCallback.Factory.Create(this, ToggleOpen));
        // The native select remains the accessible control; the custom button is hidden from
        // assistive technology.
        builder.AddAttribute(18, "aria-hidden", "true");
        if (IsAnyItemSelected())
        {
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "advanced-dropdown__custom-select__placeholder");
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "advanced-dropdown__selected-icon");
            builder.OpenComponent<Icon>(23);
            builder.AddAttribute(24, "Markup", "<path fill=\"currentColor\" fill-rule=\"evenodd\" d=\"M12 0a12 12 0 1 0 0 24 12 12 0 0 0 0-24Zm5.2 9.97a1.1 1.1 0 1 0-1.67-1.4l-4.7 5.63-2.42-2.43a1.1 1.1 0 0 0-1.54 1.55l3.27 3.27a1.1 1.1 0 0 0 1.6-.07l5.46-6.55Z\" clip-rule=\"evenodd\"/>");
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(25, "\r\n                ");
            // Falls back to ItemTemplate when no SelectedTemplate is given; the item shown is the
            // first one IsSelected accepts.
            builder.AddContent(26, SelectedTemplate?.Invoke(GetSelectedItem()) ?? ItemTemplate?.Invoke(GetSelectedItem()));
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "advanced-dropdown__custom-select__placeholder");
            builder.AddContent(29, PlaceholderText);
            builder.CloseElement();
        }

        builder.OpenElement(30, "div");
        builder.AddAttribute(31, "class", "advanced-dropdown__custom-select__options");
        if (_items != null)
        {
            // Only unselected items are offered, so the current choice appears only in the button.
            foreach (var item in _items.Where(i => !IsItemSelected(i.Value)))
            {
                builder.OpenElement(32, "div");
                builder.AddAttribute(33, "class", "advanced-dropdown__custom-select__option");
                builder.AddAttribute(34, "onclick", EventCallback.Factory.Create(this, () => HandleKeySelected(item.Key)));
                builder.AddContent(35, ItemTemplate?.Invoke(item.Value));
                builder.CloseElement();
                // A divider follows each option except one whose key is the last key in the full
                // map.
                if (item.Key != _items.Last().Key)
                    builder.AddMarkupContent(36, "<hr class=\"advanced-dropdown__divider\">");
            }
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Set once the script handler is registered, so registration happens only once per instance.
    /// </summary>
    private bool _handlerAdded;

    protected override async Task OnInitializedAsync()
    {
        // Because this is awaited, a first render can happen before the module exists;
        // registration therefore waits for OnAfterRenderAsync.
        _module = await _jsRuntime.InvokeAsync<IJSObjectReference>(
              "import", "/_content/Evberel.ChannelPortal.Components.Client/Components/Molecules/AdvancedDropdown.razor.js");

        await base.OnInitializedAsync();
    }

    /// <summary>
    /// The element reference is passed to script once it is captured and the script is loaded.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (_module != null && !_handlerAdded)
        {
            // Set before the await, so a render that finishes while the call is pending does not
            // register a second handler.
            _handlerAdded = true;
            // The reference is stored so that Dispose can release it.
            await _module.InvokeVoidAsync("AddDropdownClickHandler", _customDropdownReference, _componentId, _objectReference = DotNetObjectReference.Create(this));
        }
    }

    protected override void OnParametersSet()
    {
        // New keys are made on every parameter set. Items [A, B] become {g1: A, g2: B}, and the
        // next set gives new g values, so a key is valid only until then. A null Items leaves the
        // map null and both lists empty.
        _items = Items?.ToDictionary(_ => Guid.NewGuid().ToString(), i => i);
        base.OnParametersSet();
    }

    private void HandleItemChanged(ChangeEventArgs e)
    {
        // A null value becomes a null key, which HandleKeySelected ignores.
        HandleKeySelected(e.Value?.ToString());
    }

    private async void HandleKeySelected(string key)
    {
        if (string.IsNullOrWhiteSpace(key) || _items == null)
            return;

        // A key that is not in the current map, such as one from before a rebuild, is ignored.
        if (_items.TryGetValue(key, out var value))
            await ItemSelected.InvokeAsync(value);
    }

    [JSInvokable]
    public void Close(string id)
    {
        // Every dropdown registers with the same script, so calls for other ids are ignored.
        if (id != _componentId)
            return;

        _isOpen = false;
        StateHasChanged();
    }

    private void ToggleOpen()
    {
        _isOpen = !_isOpen;
        StateHasChanged();
    }

    private bool IsAnyItemSelected()
    {
        if (_items == null || IsSelected == null)
            return false;

        // Without IsSelected nothing counts as selected, and the placeholder is shown.
        return _items.Any(i => IsSelected(i.Value));
    }

    private TItem GetSelectedItem()
    {
        if (_items == null || IsSelected == null)
            return default;

        // With no match, FirstOrDefault returns a default pair, whose Value is default(TItem).
        return _items.FirstOrDefault(i => IsSelected(i.Value)).Value;
    }

    private bool IsItemSelected(TItem item)
    {
        return IsSelected?.Invoke(item) ?? false;
    }

    /// <summary>
    /// async void: the removal call is not awaited by disposal, and nothing happens if the import
    /// never finished. The object reference and the module are released after it.
    /// </summary>
    public async void Dispose()
    {
        if (_module != null)
        {
            await _module.InvokeVoidAsync("RemoveDropdownClickHandler", _componentId);
            _objectReference?.Dispose();
            await _module.DisposeAsync();
        }
    }
}
