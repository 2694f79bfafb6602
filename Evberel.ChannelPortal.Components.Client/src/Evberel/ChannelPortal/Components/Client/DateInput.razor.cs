/*
 * Renders a browser date, time or month input bound to a TValue, which must be DateTime,
 * DateTimeOffset, DateOnly or TimeOnly, nullable or not. OnParametersSet chooses the input type,
 * the text format and the error text from Type. FormatValueAsString writes values in that format,
 * and TryParseValueFromString reads them back with the invariant culture. A script module imported
 * at initialisation is asked to check the year length when parsing fails, and to remove its
 * listener, keyed by the input's id, on disposal.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace Evberel.ChannelPortal.Components.Client;

public class DateInput<TValue> : BaseInput<TValue>, IDisposable
{
    /// <summary>
    /// Used as the input's placeholder; it follows the same layout as DateFormat.
    /// </summary>
    private const string DateInputPlaceholder = "yyyy-mm-dd";

    /// <summary>
    /// Each format matches the value layout of one browser input type.
    /// </summary>
    private const string DateFormat = "yyyy-MM-dd";
    private const string DateTimeLocalFormat = "yyyy-MM-ddTHH:mm:ss";
    private const string MonthFormat = "yyyy-MM";
    private const string TimeFormat = "HH:mm:ss";

    private string? _typeAttributeValue;
    private string? _format;
    private string? _parsingErrorMessage;
    private bool _useFallbackDateInput;
    /// <summary>
    /// Unique per instance; it is both the input's id and the key the script uses for this input.
    /// </summary>
    private string _id = Guid.NewGuid().ToString();

    [Inject] private IJSRuntime _jsRuntime { get; set; }

    [Parameter]
    public InputDateType Type { get; set; }

    [Parameter]
    public string ParsingErrorMessage { get; set; } = string.Empty;

    /// <summary>
    /// Passed to the input as its max attribute.
    /// </summary>
    [Parameter]
    public string MaxDate { get; set; } = "9999-12-30";

    private IJSObjectReference? _module;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BaseInputWrapper<TValue>>(0);
        builder.AddAttribute(1, "Parent", this);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(3, "input");
            content.AddAttribute(4, "id", _id);
            content.AddAttribute(5, "type", _typeAttributeValue);
            content.AddAttribute(6, "value", BindConverter.FormatValue(CurrentValueAsString));
            content.AddAttribute(7, "placeholder", DateInputPlaceholder);
            content.AddAttribute(8, "max", MaxDate);
            content.AddAttribute(9, "onchange", EventCallback.Factory.CreateBinder(this, value => CurrentValueAsString = value, CurrentValueAsString));
            content.AddAttribute(10, "class", CssClass);
            // Added last, so a caller attribute with the same name as one set above replaces it.
            content.AddMultipleAttributes(11, AdditionalAttributes);
            content.CloseElement();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        _module = await _jsRuntime.InvokeAsync<IJSObjectReference>(
             "import", "/_content/Evberel.ChannelPortal.Components.Client/Components/Molecules/DateInput.razor.js");

        // Nullable types are checked by their underlying type, so DateTime? is accepted just like
        // DateTime.
        Type targetType = Nullable.GetUnderlyingType(typeof(TValue)) ?? typeof(TValue);

        // This check runs after the import has been awaited. An unsupported type throws; for
        // example, DateInput<string> fails with InvalidOperationException.
        if (targetType != typeof(DateTime) && targetType != typeof(DateTimeOffset) && targetType != typeof(DateOnly) && targetType != typeof(TimeOnly))
            throw new InvalidOperationException($"Unsupported {GetType()} type param '{targetType}'.");

        await base.OnInitializedAsync();
    }

    protected override bool TryParseValueFromString(string? value, out TValue? result, [NotNullWhen(false)] out string? validationErrorMessage)
    {
        // The invariant culture matches the fixed, culture-free layouts that FormatValueAsString
        // writes.
        if (BindConverter.TryConvertTo(value, CultureInfo.InvariantCulture, out result))
        {
            validationErrorMessage = null;
            return true;
        }
        else
        {
            // Not awaited, so the message below is returned before the script call finishes; it is
            // skipped if the import has not completed.
            _module?.InvokeVoidAsync("MaxYearLengthCheck", value, _id, DotNetObjectReference.Create(this));
            // The {0} in the message is filled with DisplayName, or with the field name when there
            // is none. With the default text and Type Date, it reads "The <name> field must be a
            // date."
            validationErrorMessage = string.Format(CultureInfo.InvariantCulture, _parsingErrorMessage, DisplayName ?? FieldIdentifier.FieldName);
            return false;
        }
    }

    /// <summary>
    /// The browser's date input accepts only the fixed form of its type (yyyy-MM-dd for a date).
    /// </summary>
    protected override string FormatValueAsString(TValue? value) => value switch
    {
        DateTime dateTime => dateTime.ToString(_format, CultureInfo.InvariantCulture),
        DateTimeOffset dateTimeOffset => dateTimeOffset.ToString(_format, CultureInfo.InvariantCulture),
        DateOnly dateOnly => dateOnly.ToString(_format, CultureInfo.InvariantCulture),
        TimeOnly timeOnly => timeOnly.ToString(_format, CultureInfo.InvariantCulture),
        _ => string.Empty
    };

    /// <inheritdoc />
    protected override void OnParametersSet()
    {
        (_typeAttributeValue, _format, string typeDisplayName) = Type switch
        {
            InputDateType.Date => ("date", DateFormat, "date"),
            InputDateType.DateTimeLocal => ("datetime-local", DateTimeLocalFormat, "date and time"),
            InputDateType.Month => ("month", MonthFormat, "year and month"),
            InputDateType.Time => ("time", TimeFormat, "time"),
            _ => ("text", DateFormat, "text"),
        };

        // A caller's message is used as it is, so it may contain {0} for the field name. The
        // doubled braces keep {0} literal in the default text.
        _parsingErrorMessage = string.IsNullOrEmpty(ParsingErrorMessage) ? $"The {{0}} field must be a {typeDisplayName}." : ParsingErrorMessage;
    }

    #region Javascript

    /// <summary>
    /// async void: the removal call is not awaited by disposal; skipped if the import never finished.
    /// The module is released after it.
    /// </summary>
    public async void Dispose()
    {
        if (_module != null)
        {
            // Removal is keyed by this instance's id.
            await _module.InvokeVoidAsync("JSRemoveYearMaxListener", _id);
            await _module.DisposeAsync();
        }
    }

    #endregion
}
