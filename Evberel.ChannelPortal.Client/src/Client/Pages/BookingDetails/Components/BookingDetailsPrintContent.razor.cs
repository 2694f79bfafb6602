/*
 * Renders a printable booking summary by hand-building a Blazor render tree instead of using Razor
 * markup. BuildRenderTree stops when no BookingDetail is set; otherwise it writes one summary
 * block followed by one block per guest. Each guest block then writes a product table, and each
 * product lists its reservations sorted by start time. The helpers that can run in a loop (grid
 * items, guest info, products, reservations) each wrap their output in a region, so their local
 * sequence numbers restart at zero and the same sequence can be reused on every iteration. Dates
 * go through the injected culture provider, and reservation times use the current thread culture.
 */
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TraderX.Core.Essentials.Shared.Services;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Evberel.ChannelPortal.Components.Client;
using Microsoft.Extensions.Localization;
using TraderX.Core.Essentials.Extensions;
using Humanizer;

namespace Evberel.ChannelPortal.Client.Pages.BookingDetails.Components;

public class BookingDetailsPrintContent : ComponentBase
{
    /// <summary>
    /// Every element gets this value as a bare attribute. The same literal also appears inside
    /// ProductTableHeader and the closing hr markup in RenderProduct, so all of them must be
    /// changed together.
    /// </summary>
    private const string CssScope = "b-uc9sjti4rb";
    private const string LongDateFormat = "d MMMM yyyy";
    /// <summary>
    /// "d" is the standard short date pattern, so its output depends on the culture that formats
    /// it.
    /// </summary>
    private const string ShortDateFormat = "d";
    /// <summary>
    /// 12-hour clock with AM/PM designator, so 14:05 prints as "02:05 PM" under an English culture.
    /// </summary>
    private const string TimeFormat = "hh:mm tt";

    /// <summary>
    /// These icon constants are raw SVG path markup handed to the Chip or Icon components as markup
    /// strings.
    /// </summary>
    private const string PrimaryContactIcon =
        "<path fill=\"currentColor\" d=\"M16.23 18 12 15.45 7.77 18l1.12-4.81-3.73-3.23 4.92-.42L12 5l1.92 4.53 4.92.42-3.73 3.23L16.23 18ZM12 2C6.47 2 2 6.5 2 12A10 10 0 1 0 12 2Z\"/>";

    private const string DateOfBirthIcon =
        "<path fill=\"currentColor\" d=\"M12,6C13.11,6 14,5.1 14,4C14,3.62 13.9,3.27 13.71,2.97L12,0L10.29,2.97C10.1,3.27 10,3.62 10,4A2,2 0 0,0 12,6M16.6,16L15.53,14.92L14.45,16C13.15,17.29 10.87,17.3 9.56,16L8.5,14.92L7.4,16C6.75,16.64 5.88,17 4.96,17C4.23,17 3.56,16.77 3,16.39V21A1,1 0 0,0 4,22H20A1,1 0 0,0 21,21V16.39C20.44,16.77 19.77,17 19.04,17C18.12,17 17.25,16.64 16.6,16M18,9H13V7H11V9H6A3,3 0 0,0 3,12V13.54C3,14.62 3.88,15.5 4.96,15.5C5.5,15.5 6,15.3 6.34,14.93L8.5,12.8L10.61,14.93C11.35,15.67 12.64,15.67 13.38,14.93L15.5,12.8L17.65,14.93C18,15.3 18.5,15.5 19.03,15.5C20.11,15.5 21,14.62 21,13.54V12A3,3 0 0,0 18,9Z\" />";

    private const string PhoneIcon =
        "<path fill=\"currentColor\" d=\"M12,3C7.46,3 3.34,4.78 0.29,7.67C0.11,7.85 0,8.1 0,8.38C0,8.66 0.11,8.91 0.29,9.09L2.77,11.57C2.95,11.75 3.2,11.86 3.5,11.86C3.75,11.86 4,11.75 4.18,11.58C4.97,10.84 5.87,10.22 6.84,9.73C7.17,9.57 7.4,9.23 7.4,8.83V5.73C8.85,5.25 10.39,5 12,5C13.59,5 15.14,5.25 16.59,5.72V8.82C16.59,9.21 16.82,9.56 17.15,9.72C18.13,10.21 19,10.84 19.82,11.57C20,11.75 20.25,11.85 20.5,11.85C20.8,11.85 21.05,11.74 21.23,11.56L23.71,9.08C23.89,8.9 24,8.65 24,8.37C24,8.09 23.88,7.85 23.7,7.67C20.65,4.78 16.53,3 12,3M9,7V10C9,10 3,15 3,18V22H21V18C21,15 15,10 15,10V7H13V9H11V7H9M12,12A4,4 0 0,1 16,16A4,4 0 0,1 12,20A4,4 0 0,1 8,16A4,4 0 0,1 12,12M12,13.5A2.5,2.5 0 0,0 9.5,16A2.5,2.5 0 0,0 12,18.5A2.5,2.5 0 0,0 14.5,16A2.5,2.5 0 0,0 12,13.5Z\" />";

    private const string EmailIcon =
        "<path fill=\"currentColor\" d=\"M20,8L12,13L4,8V6L12,11L20,6M20,4H4C2.89,4 2,4.89 2,6V18A2,2 0 0,0 4,20H20A2,2 0 0,0 22,18V6C22,4.89 21.1,4 20,4Z\" />";

    /// <summary>
    /// Inserted verbatim as markup, so these column labels are fixed text and do not pass through
    /// _localizer like the other labels. The column widths 6/2/4 match the product name row and the
    /// reservation columns in RenderReservation.
    /// </summary>
    private const string ProductTableHeader =
        "<div class=\"row text text-body\" b-uc9sjti4rb>" +
        "<div class=\"col-6\" b-uc9sjti4rb>Product</div> " +
        "<div class=\"col-2\" b-uc9sjti4rb>Date</div> " +
        "<div class=\"col-4\" b-uc9sjti4rb>Time</div>" +
        "</div> <hr b-uc9sjti4rb>";

    [Parameter] public global::Evberel.ChannelPortal.ViewModel.Shared.Models.BookingDetails BookingDetail { get; set; }

    /// <summary>
    /// The cast truncates toward zero, so 2.7 shows as "2". A quantity outside the int range throws
    /// OverflowException.
    /// </summary>
    private string QuantityDisplay(decimal quantity)
    {
        return $"{(int)quantity}";
    }

    [Inject] private ICultureProvider _cultureProvider { get; set; }
    [Inject] private IStringLocalizer<BookingDetailsPrintContent> _localizer { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Without a booking, nothing at all is rendered, including the summary.
        if (BookingDetail == null)
        {
            return;
        }

        RenderSummary(builder);

        foreach (var guest in BookingDetail.GuestBookingDetails)
        {
            RenderGuest(builder, guest);
        }
    }

    /// <summary>
    /// Builds a two-column row. The left col-8 column stacks label/value grid items, and the right
    /// col-4 column holds the barcode image with the booking reference printed under it.
    /// </summary>
    private void RenderSummary(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row booking-details-print--avoid-page-break");
        builder.AddAttribute(2, CssScope);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "col-8 d-flex flex-column gap-3");
        builder.AddAttribute(5, CssScope);

        // Each call takes a single sequence number because RenderGridItem opens a region, and the
        // numbering inside it starts again at zero.
        RenderGridItem(builder, 6, _localizer["Booking Number"].Value, BookingDetail.BookingReference);
        builder.AddMarkupContent(7, " ");
        RenderGridItem(builder, 8, _localizer["Agent Reference"].Value, BookingDetail.AgentReference);
        builder.AddMarkupContent(9, " ");

        builder.OpenComponent<BookingDetailsGridItem>(10);
        builder.AddAttribute(11, "Dense", false);
        builder.AddAttribute(12, "Label", _localizer["Status"].Value);
        // The status cell needs a chip rather than plain text, so it is built inline with a
        // ChildContent fragment instead of a Value string.
        builder.AddAttribute(13, "ChildContent", (RenderFragment)RenderStatusChip);
        builder.CloseComponent();
        builder.AddMarkupContent(14, " ");

        RenderGridItem(builder, 15, _localizer["Agent"].Value, BookingDetail.Agent);
        builder.AddMarkupContent(16, " ");
        RenderGridItem(builder, 17, _localizer["Booking Made By"].Value, BookingDetail.BookingMadeBy);
        builder.AddMarkupContent(18, " ");
        // Both dates use LongDateFormat, so for example the seventh of March 2024 prints as "7
        // March 2024" in English.
        RenderGridItem(builder, 19, _localizer["Booking Made On"].Value, _cultureProvider.FormatDate(BookingDetail.BookingDate, LongDateFormat));
        builder.AddMarkupContent(20, " ");
        RenderGridItem(builder, 21, _localizer["Travel Date"].Value, _cultureProvider.FormatDate(BookingDetail.TravelDate, LongDateFormat));

        builder.CloseElement();
        builder.AddMarkupContent(22, " ");

        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "col-4 text-center");
        builder.AddAttribute(25, CssScope);

        builder.OpenElement(26, "img");
        // The barcode string is used directly as the image source, so it must already be a URL or
        // data URI the browser can load.
        builder.AddAttribute(27, "src", BookingDetail.BookingReferenceBarcode);
        builder.AddAttribute(28, "width", "250");
        builder.AddAttribute(29, CssScope);
        builder.CloseElement();
        builder.AddMarkupContent(30, " ");

        builder.OpenComponent<Text>(31);
        builder.AddAttribute(32, "DisableMargin", true);
        builder.AddAttribute(33, "ChildContent", (RenderFragment)(content => content.AddContent(0, BookingDetail.BookingReference)));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Status drives three chip inputs. The mapped chip status and icon come from
    /// BookingDetailsExtensions. The label is the status text split into words by Humanizer and
    /// upper-cased, so a value printing as "OnHold" becomes "ON HOLD".
    /// </summary>
    private void RenderStatusChip(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", "max-width: fit-content");
        builder.AddAttribute(2, CssScope);
        builder.OpenComponent<Chip>(3);
        builder.AddAttribute(4, "Status", BookingDetailsExtensions.AsChipStatus(BookingDetail.Status));
        builder.AddAttribute(5, "DisplayValue", BookingDetail.Status.ToString().Humanize().ToUpper());
        builder.AddAttribute(6, "Icon", BookingDetailsExtensions.AsIconMarkup(BookingDetail.Status));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Regions isolate sequence numbers, so callers can place this several times in one parent with
    /// distinct outer numbers and the same inner 0–3.
    /// </summary>
    private static void RenderGridItem(RenderTreeBuilder builder, int sequence, string label, string value)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<BookingDetailsGridItem>(0);
        builder.AddAttribute(1, "Dense", false);
        builder.AddAttribute(2, "Label", label);
        builder.AddAttribute(3, "Value", value);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Writes one guest card: a divider, a header row with the name (plus a primary-contact chip
    /// when matched), a contact info grid, then the product table. The outer div carries the
    /// avoid-page-break class so a card stays together on a printed page where possible.
    /// </summary>
    private void RenderGuest(RenderTreeBuilder builder, BookingGuestDetail guest)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "booking-details-print--avoid-page-break");
        builder.AddAttribute(2, CssScope);

        builder.OpenComponent<Divider>(3);
        builder.AddAttribute(4, "Class", "my-4");
        builder.AddAttribute(5, "Style", "opacity:0.2");
        builder.CloseComponent();
        builder.AddMarkupContent(6, " ");

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "d-flex justify-content-between");
        builder.AddAttribute(9, CssScope);

        builder.OpenComponent<Text>(10);
        builder.AddAttribute(11, "Typography", Typography.H5);
        builder.AddAttribute(12, "Class", "text-primary align-self-center");
        builder.AddAttribute(13, "DisableMargin", true);
        builder.AddAttribute(14, "ChildContent", (RenderFragment)(content => content.AddContent(0, guest.FullName)));
        builder.CloseComponent();

        // The null-conditional means a booking without PrimaryContactDetails compares null with
        // guest.Reference. That is only true when the guest's Reference is also null.
        if (BookingDetail.PrimaryContactDetails?.GuestReference == guest.Reference)
        {
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "ms-4");
            builder.AddAttribute(17, CssScope);
            builder.OpenComponent<Chip>(18);
            builder.AddAttribute(19, "DisplayValue", _localizer["PRIMARY CONTACT"].Value);
            builder.AddAttribute(20, "Icon", PrimaryContactIcon);
            builder.AddAttribute(21, "IconSize", 20);
            builder.AddAttribute(22, "Size", ChipSize.Small);
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.AddMarkupContent(23, " ");

        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "d-flex mt-2");
        builder.AddAttribute(26, CssScope);

        builder.OpenElement(27, "div");
        builder.AddAttribute(28, "class", "booking-details-print__guest-info-grid w-100");
        builder.AddAttribute(29, CssScope);

        // Shows the short-formatted birth date followed by the age from CalculateAge in
        // parentheses, giving text such as "<date>, (34)".
        var dateOfBirth = $"{_cultureProvider.FormatDate(guest.DateOfBirth, ShortDateFormat)}, ({DateTimeExtensions.CalculateAge(guest.DateOfBirth)})";
        RenderGuestInfo(builder, 30, "booking-details-print__guest-dob", DateOfBirthIcon, dateOfBirth);
        builder.AddMarkupContent(31, " ");
        // Only a null phone or email falls back to the localized "N/A". An empty string is shown
        // as empty.
        RenderGuestInfo(builder, 32, "booking-details-print__guest-phone ", PhoneIcon, guest.PhoneNumber ?? _localizer["N/A"].Value);
        builder.AddMarkupContent(33, " ");
        RenderGuestInfo(builder, 34, "booking-details-print__guest-email ", EmailIcon, guest.Email ?? _localizer["N/A"].Value);

        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(35, "div");
        builder.AddAttribute(36, "class", "mt-4 booking-details-print-content-table");
        builder.AddAttribute(37, CssScope);

        builder.OpenElement(38, "div");
        builder.AddAttribute(39, "class", "container justify-content-start");
        builder.AddAttribute(40, CssScope);
        builder.AddMarkupContent(41, ProductTableHeader);

        // Every product reuses sequence 42. This is valid only because RenderProduct opens its own
        // region around its content.
        foreach (var product in guest.ProductDetails)
        {
            RenderProduct(builder, 42, product);
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Writes one icon-plus-text cell. The cssClass picks the cell's grid position, and the
    /// trailing spaces in the phone and email class names passed in are kept as given.
    /// </summary>
    private static void RenderGuestInfo(RenderTreeBuilder builder, int sequence, string cssClass, string iconMarkup, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", cssClass);
        builder.AddAttribute(2, CssScope);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "d-flex align-items-center gap-1");
        builder.AddAttribute(5, CssScope);

        builder.OpenComponent<Icon>(6);
        builder.AddAttribute(7, "Markup", iconMarkup);
        builder.CloseComponent();
        builder.AddMarkupContent(8, " ");

        builder.OpenComponent<Text>(9);
        builder.AddAttribute(10, "DisableMargin", true);
        builder.AddAttribute(11, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Each product produces a name-and-quantity row, a row of its reservations, and a closing hr.
    /// </summary>
    private void RenderProduct(RenderTreeBuilder builder, int sequence, BookingProductDetail product)
    {
        builder.OpenRegion(sequence);

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row");
        builder.AddAttribute(2, CssScope);
        builder.OpenElement(3, "pre");
        builder.AddAttribute(4, "class", "text text-body text-start");
        builder.AddAttribute(5, CssScope);
        builder.AddContent(6, product.ProductFullName);
        // A markup entity sits between the name and quantity. It goes through AddMarkupContent so
        // it renders as a character, not as escaped text.
        builder.AddMarkupContent(7, "  &#10005; ");
        builder.AddContent(8, QuantityDisplay(product.Quantity));
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(9, " ");

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "row");
        builder.AddAttribute(12, CssScope);

        // A null Reservations collection is skipped, but an empty reservations row is still
        // written.
        if (product.Reservations != null)
        {
            // OrderBy on a nullable start time places reservations with no start time before all
            // timed ones. The ordering is stable, so equal times keep their source order.
            foreach (var reservation in product.Reservations.OrderBy(s => s.ReservationStartTime))
            {
                // Reusing sequence 13 across iterations relies on RenderReservation opening its
                // own region.
                RenderReservation(builder, 13, reservation);
            }
        }

        builder.CloseElement();
        builder.AddMarkupContent(14, " <hr b-uc9sjti4rb>");

        builder.CloseRegion();
    }

    /// <summary>
    /// Fills the three columns set up by ProductTableHeader: activity name, start date and time
    /// range. A column's inner div is omitted when its data is missing, but the column div itself
    /// is always written so the row keeps its alignment.
    /// </summary>
    private void RenderReservation(RenderTreeBuilder builder, int sequence, BookingReservation reservation)
    {
        builder.OpenRegion(sequence);

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "col-6 text-start ps-4");
        builder.AddAttribute(2, CssScope);
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "py-2");
        builder.AddAttribute(5, CssScope);
        builder.AddContent(6, reservation.ActivityName);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(7, " ");

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "col-2");
        builder.AddAttribute(10, CssScope);
        // The date column needs only the start time.
        if (reservation.ReservationStartTime.HasValue)
        {
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "py-2");
            builder.AddAttribute(13, CssScope);
            builder.AddContent(14, _cultureProvider.FormatDate(reservation.ReservationStartTime.Value, ShortDateFormat));
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddMarkupContent(15, " ");

        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "col-4");
        builder.AddAttribute(18, CssScope);
        // The time range is shown only when both ends are present. A reservation with a start but
        // no end shows a date with an empty time column.
        if (reservation.ReservationStartTime.HasValue && reservation.ReservationEndTime.HasValue)
        {
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "py-2");
            builder.AddAttribute(21, CssScope);
            // Times use ToString with the current thread culture rather than _cultureProvider, so
            // the AM/PM designator can differ from the culture-provider dates on the same page.
            builder.AddContent(22, reservation.ReservationStartTime.Value.ToString(TimeFormat));
            builder.AddContent(23, " - ");
            builder.AddContent(24, reservation.ReservationEndTime.Value.ToString(TimeFormat));
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.CloseRegion();
    }
}
