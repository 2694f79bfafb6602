/*
 * Shows a countdown to the soonest expiry among a booking's non-permanent reservations, switches
 * to a red expired notice once no time remains, and always renders a refresh button that raises
 * OnRefresh to the parent. Each parameter update picks the earliest ExpiresAtUtc and replaces any
 * running timer with one that fires at once and then every minute. Each tick recomputes the
 * remaining time and asks for a render through InvokeAsync. BuildRenderTree reads _expiryTime and
 * _timeToNextExpiry, which only the parameter handler and the timer write, and Dispose stops the
 * timer when the component is removed.
 */
using Evberel.ChannelPortal.Components.Client;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using TraderX.Core.Essentials.Shared.Services;

namespace Evberel.ChannelPortal.Client.Pages.BookingDetails.Components;

public class ReservationExpiryTimer : ComponentBase, IDisposable
{
    [Parameter]
    public IEnumerable<BookingReservation> Reservations { get; set; }

    [Inject]
    private ICultureProvider _cultureProvider { get; set; }

    [Inject]
    private IStringLocalizer<CreateBookingGuest> _localizer { get; set; }

    [Parameter]
    public EventCallback OnRefresh { get; set; }

    /// <summary>
    /// Null means there is nothing to count down, which hides the expiry text in BuildRenderTree.
    /// </summary>
    private DateTime? _expiryTime;
    /// <summary>
    /// Remaining time until _expiryTime; a value of zero or less selects the expired branch when
    /// rendering.
    /// </summary>
    private TimeSpan _timeToNextExpiry;
    /// <summary>
    /// At most one timer is held at a time, because each parameter update disposes the previous one
    /// before creating another.
    /// </summary>
    private Timer _timer;

    protected override async Task OnParametersSetAsync()
    {
        // Only non-permanent reservations have an expiry. If there are none, the countdown and its
        // timer are cleared.
        if (Reservations == null ||
            !Reservations.Any() ||
            Reservations.All(reservation => reservation.Permanent))
        {
            _expiryTime = null;
            _timer?.Dispose();
            return;
        }

        // Earliest expiry among the non-permanent reservations; the guard above ensures at least
        // one such reservation exists.
        var soonestExpiry = Reservations?.Where(reservation => !reservation.Permanent)?.MinBy(p => p.ExpiresAtUtc);
        _expiryTime = soonestExpiry?.ExpiresAtUtc;

        if (_expiryTime.HasValue)
        {
            // Worked out now as well, so the first render does not show the expired message.
            _timeToNextExpiry = _expiryTime.Value.Subtract(DateTime.UtcNow);
            // The old timer is disposed before the replacement is created, so it does not keep
            // ticking against an earlier expiry.
            _timer?.Dispose();
            // Fires immediately and then once a minute, which matches the minute resolution of the
            // displayed text.
            _timer = new Timer(
                   async _ =>
                   {
                       // The remaining time is worked out again from the current UTC time on each
                       // tick, from this timer's own expiry, so a late tick after a clear still has one.
                       _timeToNextExpiry = soonestExpiry.ExpiresAtUtc.Value.Subtract(DateTime.UtcNow);

                       // Timer callbacks run outside the renderer's context, so the render request
                       // is dispatched through InvokeAsync.
                       await InvokeAsync(StateHasChanged);
                   },
                   null,
                   TimeSpan.Zero,
                   new TimeSpan(0, 1, 0));
        }

        StateHasChanged();

        await base.OnParametersSetAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (_expiryTime.HasValue)
        {
            // For example, 30 seconds left gives 0.5 minutes and still shows the countdown, while
            // exactly zero or a past expiry shows the expired notice.
            if (_timeToNextExpiry.TotalMinutes > 0)
            {
                builder.OpenElement(0, "div");
                builder.OpenComponent<Text>(1);
                builder.AddAttribute(2, "DisableMargin", true);
                builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
                {
                    content.AddContent(4, (string)_localizer["Reservations expire in {0}", GetExpiryText()]);
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(5, "div");
                builder.OpenComponent<Text>(6);
                builder.AddAttribute(7, "DisableMargin", true);
                builder.AddAttribute(8, "Class", "evberel-text--danger");
                builder.AddAttribute(9, "ChildContent", (RenderFragment)(content =>
                {
                    // Shows the expiry moment itself, converted to local time by the culture
                    // provider, rather than the time elapsed since it.
                    content.AddContent(10, (string)_localizer["Reservation expired {0}", _cultureProvider.FormatOffSetDateToLocal(_expiryTime.Value, "dd/MM/yyyy hh':'mm tt")]);
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }
        }

        // The refresh button is rendered whether or not an expiry is shown.
        builder.OpenElement(11, "div");
        builder.OpenComponent<Button>(12);
        builder.AddAttribute(13, "Variant", Variant.Text);
        builder.AddAttribute(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshReservations));
        builder.AddAttribute(15, "Type", ButtonType.Regular);
        builder.AddAttribute(16, "ChildContent", (RenderFragment)(buttonContent =>
        {
            buttonContent.OpenComponent<Icon>(17);
            buttonContent.AddAttribute(18, "Markup", "<path d=\"M12.25 3C8.71 3 5.7025 5.025 4.24 7.9725C4.045 8.37 4.2175 8.85 4.6225 9.015C4.9825 9.1575 5.395 9.015 5.56 8.67C6.7825 6.2025 9.2725 4.5075 12.25 4.5075C14.68 4.5075 16.8475 5.7 18.205 7.5075H16C15.5875 7.5075 15.25 7.845 15.25 8.2575C15.25 8.67 15.5875 9.0075 16 9.0075H19.66C20.125 9.0075 20.5 8.6325 20.5 8.1675V4.5C20.5 4.0875 20.1625 3.75 19.75 3.75C19.3375 3.75 19 4.0875 19 4.5V6.0675C17.3575 4.185 14.9275 3 12.25 3ZM19.8775 14.9925C19.5175 14.85 19.105 14.9925 18.94 15.3375C17.7175 17.805 15.2275 19.5 12.25 19.5C9.79 19.5 7.63 18.2925 6.2725 16.5H8.5C8.9125 16.5 9.25 16.1625 9.25 15.75C9.25 15.3375 8.9125 15 8.5 15H4.84C4.375 15 4 15.375 4 15.84V19.5C4 19.9125 4.3375 20.25 4.75 20.25C5.1625 20.25 5.5 19.9125 5.5 19.5V17.9325C7.1425 19.7925 9.5425 21 12.25 21C15.79 21 18.7975 18.975 20.26 16.0275C20.455 15.63 20.2825 15.15 19.8775 14.985V14.9925Z\" fill=\"currentColor\"/>");
            buttonContent.CloseComponent();
            buttonContent.AddMarkupContent(19, "\r\n        ");
            buttonContent.OpenComponent<Text>(20);
            buttonContent.AddAttribute(21, "Typography", Typography.caption);
            buttonContent.AddAttribute(22, "Class", "evberel-text--primary");
            buttonContent.AddAttribute(23, "ChildContent", (RenderFragment)(textContent =>
            {
                // The localised label is upper-cased after lookup.
                textContent.AddContent(24, _localizer["Refresh"].Value.ToUpper());
            }));
            buttonContent.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Hands the refresh to the parent; if the parent passes new Reservations, OnParametersSetAsync
    /// recomputes the expiry.
    /// </summary>
    private async Task RefreshReservations()
    {
        await OnRefresh.InvokeAsync();
    }

    private string GetExpiryText()
    {
        // Over 24 hours shows whole days after rounding, so 36 hours is 1.5 days and rounds to 2.
        if (_timeToNextExpiry.TotalHours > 24)
        {
            return _localizer["{0} days", MathF.Round((float)_timeToNextExpiry.TotalDays, 0)];
        }

        // Otherwise shows hours and minutes with one minute added, so a partial minute counts: 1 h
        // 29 min 30 s left becomes 1:30:30 and shows 01:30.
        return _timeToNextExpiry.Add(new TimeSpan(0, 1, 0)).ToString("hh':'mm");
    }

    public void Dispose()
    {
        // Stops further ticks once the component is removed.
        _timer?.Dispose();
    }
}
