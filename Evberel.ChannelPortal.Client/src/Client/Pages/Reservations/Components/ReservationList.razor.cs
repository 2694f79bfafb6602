/*
 * Renders a list of booking reservations grouped by activity name, and forwards the user's remove
 * and apply actions to the parent component through callbacks. Each time parameters arrive,
 * OnParametersSetAsync sorts Reservations by start time and groups them by ActivityName into
 * GroupedReservations. BuildRenderTree then draws one block per group: a heading, then one row per
 * reservation with its date, its time and a remove button. Below the groups sit a Remove All
 * button and an Apply to All button. The component keeps no state of its own apart from the
 * grouping, which is rebuilt from the parameter on every parameter set.
 */
using Evberel.ChannelPortal.Components.Client;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace Evberel.ChannelPortal.Client.Pages.Reservations.Components;

public class ReservationList : ComponentBase
{
    #region [ Icons ]

    /// <summary>
    /// SVG element markup handed to the Icon component's Markup parameter. Its strokes use
    /// currentColor, so the icon takes the surrounding text colour.
    /// </summary>
    private const string CalendarIconMarkup =
        "<path fill-rule=\"evenodd\" clip-rule=\"evenodd\" d=\"M2.79053 6.99829C2.79053 6.16986 3.4621 5.49829 4.29053 5.49829H19.7094C20.5378 5.49829 21.2094 6.16986 21.2094 6.99829V20.5471C21.2094 21.3755 20.5378 22.0471 19.7094 22.0471H4.29053C3.4621 22.0471 2.79053 21.3755 2.79053 20.5471V6.99829Z\" stroke=\"currentColor\" stroke-width=\"1.5\" stroke-linecap=\"round\" stroke-linejoin=\"round\"/>\r\n" +
        "<path d=\"M2.79053 10.5902H21.2094\" stroke=\"currentColor\" stroke-width=\"1.5\" stroke-linecap=\"round\" stroke-linejoin=\"round\"/>\r\n" +
        "<path d=\"M7.70215 7.40772V2.95227\" stroke=\"currentColor\" stroke-width=\"1.5\" stroke-linecap=\"round\" stroke-linejoin=\"round\"/>\r\n" +
        "<path d=\"M16.2979 7.40772V2.95227\" stroke=\"currentColor\" stroke-width=\"1.5\" stroke-linecap=\"round\" stroke-linejoin=\"round\"/>\r\n" +
        "<path d=\"M6.7811 13.7726C6.61156 13.7726 6.47412 13.9151 6.47412 14.0908C6.47412 14.2666 6.61156 14.4091 6.7811 14.4091C6.95064 14.4091 7.08808 14.2666 7.08808 14.0908C7.08808 13.9151 6.95064 13.7726 6.7811 13.7726\" stroke=\"currentColor\" stroke-width=\"1.5\" stroke-linecap=\"round\" stroke-linejoin=\"round\"/>\r\n" +
        "<path d=\"M6.7811 18.228C6.61156 18.228 6.47412 18.3705 6.47412 18.5463C6.47412 18.722 6.61156 18.8645 6.7811 18.8645C6.95064 18.8645 7.08808 18.722 7.08808 18.5463C7.08808 18.3705 6.95064 18.228 6.7811 18.228\" stroke=\"currentColor\" stroke-width=\"1.5\" stroke-linecap=\"round\" stroke-linejoin=\"round\"/>\r\n" +
        "<path d=\"M11.9999 13.7726C11.8303 13.7726 11.6929 13.9151 11.6929 14.0908C11.6929 14.2666 11.8303 14.4091 11.9999 14.4091C12.1694 14.4091 12.3068 14.2666 12.3068 14.0908C12.3068 13.9151 12.1694 13.7726 11.9999 13.7726\" stroke=\"currentColor\" stroke-width=\"1.5\" stroke-linecap=\"round\" stroke-linejoin=\"round\"/>\r\n" +
        "<path d=\"M11.9999 18.228C11.8303 18.228 11.6929 18.3705 11.6929 18.5463C11.6929 18.722 11.8303 18.8645 11.9999 18.8645C12.1694 18.8645 12.3068 18.722 12.3068 18.5463C12.3068 18.3705 12.1694 18.228 11.9999 18.228\" stroke=\"currentColor\" stroke-width=\"1.5\" stroke-linecap=\"round\" stroke-linejoin=\"round\"/>\r\n" +
        "<path d=\"M17.2186 13.7726C17.0491 13.7726 16.9116 13.9151 16.9116 14.0908C16.9116 14.2666 17.0491 14.4091 17.2186 14.4091C17.3881 14.4091 17.5256 14.2666 17.5256 14.0908C17.5256 13.9151 17.3881 13.7726 17.2186 13.7726\" stroke=\"currentColor\" stroke-width=\"1.5\" stroke-linecap=\"round\" stroke-linejoin=\"round\"/>\r\n" +
        "<path d=\"M17.2186 18.228C17.0491 18.228 16.9116 18.3705 16.9116 18.5463C16.9116 18.722 17.0491 18.8645 17.2186 18.8645C17.3881 18.8645 17.5256 18.722 17.5256 18.5463C17.5256 18.3705 17.3881 18.228 17.2186 18.228\" stroke=\"currentColor\" stroke-width=\"1.5\" stroke-linecap=\"round\" stroke-linejoin=\"round\"/>";

    private const string ClockIconMarkup =
        "<circle cx=\"12\" cy=\"12.25\" r=\"9.25\" stroke=\"currentColor\" stroke-width=\"1.5\"/>\r\n" +
        "  <path stroke=\"currentColor\" stroke-linecap=\"round\" stroke-width=\"1.5\" d=\"M12 7.25v5m4.33 2.5L12 12.25\"/>";

    private const string CloseIconMarkup =
        " <path stroke=\"currentColor\" stroke-linecap=\"round\" stroke-linejoin=\"round\" stroke-width=\"2\" d=\"M6 18.44 18 6m0 12.44L6 6\"/>";

    #endregion

    #region [ Injects ]

    /// <summary>
    /// When a key has no resource, IStringLocalizer returns the key itself, so the button labels
    /// fall back to the English keys.
    /// </summary>
    [Inject]
    IStringLocalizer<ReservationList> _localizer { get; set; } = default!;

    #endregion

    #region [ Parameters ]

    /// <summary>
    /// Must be non-null when parameters are set, because OrderBy throws ArgumentNullException on a
    /// null source.
    /// </summary>
    [Parameter]
    public List<BookingReservation> Reservations { get; set; } = default!;

    /// <summary>
    /// If the parent leaves any of these callbacks unset, invoking it completes without doing
    /// anything.
    /// </summary>
    [Parameter]
    public EventCallback RemoveAllReservations { get; set; }

    [Parameter]
    public EventCallback<BookingReservation> RemoveReservation { get; set; }

    [Parameter]
    public EventCallback ApplyToAllClicked { get; set; }

    /// <summary>
    /// Only the Apply to All button reads this flag. Remove All is always enabled.
    /// </summary>
    [Parameter]
    public bool DisableApplyToAll { get; set; } = false;

    #endregion

    #region [ Properties ]

    /// <summary>
    /// Assigned in OnParametersSetAsync. Blazor runs that method before the first render, so
    /// BuildRenderTree never sees the default value.
    /// </summary>
    List<IGrouping<string, BookingReservation>> GroupedReservations { get; set; } = default!;

    #endregion

    #region [ Rendering ]

    /// <summary>
    /// Sequence numbers are fixed literals so the renderer's diff can match frames between renders.
    /// Loop iterations reuse the same numbers, so repeated rows are matched by their position.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "p-3 bg-white");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "d-flex flex-column gap-3 px-3");

        // Groups come out in the order their first reservation appeared in the sorted list,
        // because GroupBy keeps first-occurrence order.
        foreach (var reservationGroup in GroupedReservations)
        {
            // Turns the group into a list once, and the row loop below iterates that list.
            var groupReservations = reservationGroup.ToList();

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "d-flex flex-column gap-2");

            builder.OpenElement(6, "div");
            builder.OpenComponent<Text>(7);
            builder.AddAttribute(8, "DisableMargin", true);
            builder.AddAttribute(9, "Class", "fw-bold text-truncate");
            // The group key, which is the activity name, is shown as the heading above that
            // group's rows.
            builder.AddAttribute(10, "ChildContent", (RenderFragment)(content => content.AddContent(11, reservationGroup.Key)));
            builder.CloseComponent();
            builder.CloseElement();

            foreach (var reservation in groupReservations)
            {
                builder.OpenElement(12, "div");
                builder.AddAttribute(13, "class", "row");

                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "class", "d-flex gap-2 col-6");
                builder.OpenComponent<Icon>(16);
                builder.AddAttribute(17, "Markup", CalendarIconMarkup);
                builder.CloseComponent();
                // Adds whitespace text between the icon and the text so inline spacing matches a
                // hand-written template.
                builder.AddMarkupContent(18, "\r\n                        ");
                builder.OpenComponent<Text>(19);
                builder.AddAttribute(20, "DisableMargin", true);
                // A null start time renders an empty string. In this format, "/" is replaced by
                // the current culture's date separator.
                builder.AddAttribute(21, "ChildContent", (RenderFragment)(content =>
                    content.AddContent(22, reservation.ReservationStartTime.HasValue ? reservation.ReservationStartTime.Value.ToString("dd/MM/yyyy") : "")));
                builder.CloseComponent();
                builder.CloseElement();

                builder.AddMarkupContent(23, "\r\n                    ");

                builder.OpenElement(24, "div");
                builder.AddAttribute(25, "class", "d-flex gap-2 col-5");
                builder.OpenComponent<Icon>(26);
                builder.AddAttribute(27, "Markup", ClockIconMarkup);
                builder.CloseComponent();
                builder.AddMarkupContent(28, "\r\n                        ");
                builder.OpenComponent<Text>(29);
                builder.AddAttribute(30, "DisableMargin", true);
                // "hh" is a 12-hour clock and "tt" is the culture's AM/PM designator. For example,
                // 14:05 renders as "02:05 PM" under en-US and may have no designator in some
                // cultures.
                builder.AddAttribute(31, "ChildContent", (RenderFragment)(content =>
                    content.AddContent(32, reservation.ReservationStartTime.HasValue ? reservation.ReservationStartTime.Value.ToString("hh:mm tt") : "")));
                builder.CloseComponent();
                builder.CloseElement();

                builder.AddMarkupContent(33, "\r\n                    ");

                builder.OpenElement(34, "div");
                builder.AddAttribute(35, "class", "col-1");
                builder.OpenComponent<IconButton>(36);
                builder.AddAttribute(37, "Markup", CloseIconMarkup);
                // foreach gives each iteration a fresh variable, so each lambda captures its own
                // row's reservation. The callback's receiver is this component, so it re-renders
                // after the click.
                builder.AddAttribute(38, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnRemoveReservation(reservation)));
                builder.CloseComponent();
                builder.CloseElement();

                // Closes the row div. The next two CloseElement calls close the group div and then
                // the list container.
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        builder.CloseElement();

        builder.AddMarkupContent(39, "\r\n");

        builder.OpenElement(40, "div");
        builder.AddAttribute(41, "class", "d-flex gap-2 w-100 pt-3");

        builder.OpenComponent<Button>(42);
        builder.AddAttribute(43, "Size", ButtonSize.Medium);
        builder.AddAttribute(44, "Variant", Variant.Secondary);
        // Removes nothing itself. It only signals the parent, which owns the list and decides what
        // to remove.
        builder.AddAttribute(45, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveReservations));
        builder.AddAttribute(46, "CssClass", "flex-grow-1");
        builder.AddAttribute(47, "ChildContent", (RenderFragment)(content => content.AddContent(48, (string)_localizer["Remove All"])));
        builder.CloseComponent();

        builder.AddMarkupContent(49, "\r\n    ");

        builder.OpenComponent<Button>(50);
        builder.AddAttribute(51, "Size", ButtonSize.Medium);
        builder.AddAttribute(52, "Variant", Variant.Primary);
        // Maps the parameter onto the Button's Disabled parameter, so the parent controls when
        // applying is allowed.
        builder.AddAttribute(53, "Disabled", DisableApplyToAll);
        builder.AddAttribute(54, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ApplyToAll));
        builder.AddAttribute(55, "CssClass", "flex-grow-1");
        builder.AddAttribute(56, "ChildContent", (RenderFragment)(content => content.AddContent(57, (string)_localizer["Apply to All"])));
        builder.CloseComponent();

        builder.CloseElement();

        // Closes the outer white container opened first, which wraps both the groups and the
        // button bar.
        builder.CloseElement();
    }

    #endregion

    #region [ Life Cycle ]

    protected override Task OnParametersSetAsync()
    {
        // Sorts before grouping so rows inside each group, and the groups themselves, run by start
        // time. Null times sort first. For example, Yoga at 10:00, Swim at 09:00 and Yoga at 11:00
        // give Swim [09:00], then Yoga [10:00, 11:00].
        GroupedReservations = Reservations.OrderBy(reservation => reservation.ReservationStartTime)
                                            .GroupBy(reservation => reservation.ActivityName)
                                            .ToList();

        // No asynchronous work happens here; the base call just returns a completed task.
        return base.OnParametersSetAsync();
    }

    #endregion

    #region [ Events ]

    private async Task RemoveReservations()
    {
        // After the parent handles this, it re-renders and passes a new list. OnParametersSetAsync
        // then regroups it.
        await RemoveAllReservations.InvokeAsync();
    }

    private async Task OnRemoveReservation(BookingReservation reservation)
    {
        // Passes the same instance that was rendered, so the parent can find it by reference in
        // its own list.
        await RemoveReservation.InvokeAsync(reservation);
    }

    private async Task ApplyToAll()
    {
        await ApplyToAllClicked.InvokeAsync();
    }

    #endregion
}
