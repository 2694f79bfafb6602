/*
 * Renders one section per guest on a booking: a divider, a detail grid whose left panel shows the
 * guest's fields, and a table of that guest's products. BuildRenderTree walks
 * BookingDetail.GuestBookingDetails. It hands each guest to RenderGuestPanel, and each guest's
 * ProductDetails to a SimpleTable whose columns come from RenderProductColumns. AddGridItem and
 * AddColumn wrap each component in a region so their local sequence numbers can restart at zero.
 * Dates and money are formatted through the injected culture provider, and labels come from the
 * localizer. The Reservation, Date and Time columns all read OrderedReservations, so their stacked
 * lines match up row by row.
 */
using Evberel.ChannelPortal.Components.Client;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using System.Collections.Generic;
using System.Linq;
using TraderX.Core.Essentials.Shared.Services;

namespace Evberel.ChannelPortal.Client.Pages.BookingDetails.Components
{
    public class BookingDetailsGuestsTable : ComponentBase
    {
        /// <summary>
        /// Added as a valueless attribute to each plain div this component opens. It follows the
        /// form of Blazor's scoped-CSS attribute, so isolated styles can match these hand-built
        /// elements.
        /// </summary>
        private const string ScopeAttribute = "b-cgjdpncbpz";

        /// <summary>
        /// SVG path markup passed as the Icon of the primary-contact Chip in RenderGuestPanel.
        /// </summary>
        private const string PrimaryContactIcon = "<path fill=\"currentColor\" d=\"M16.23 18 12 15.45 7.77 18l1.12-4.81-3.73-3.23 4.92-.42L12 5l1.92 4.53 4.92.42-3.73 3.23L16.23 18ZM12 2C6.47 2 2 6.5 2 12A10 10 0 1 0 12 2Z\"/>";

        /// <summary>
        /// The null! initializer only quiets nullable warnings. BuildRenderTree checks for null
        /// before any guest is rendered.
        /// </summary>
        [Parameter] public Evberel.ChannelPortal.ViewModel.Shared.Models.BookingDetails BookingDetail { get; set; } = null!;

        /// <summary>
        /// Each comma-separated name here matches a Name given to AddColumn in
        /// RenderProductColumns.
        /// </summary>
        private string ColumnsToShow = "ProductFullName,Reservation,Date,Time,Quantity,UnitPrice,LineTotal";

        /// <summary>
        /// The cast truncates toward zero, so 2.9 shows as "2" and -1.5 as "-1". A value outside
        /// the int range throws OverflowException.
        /// </summary>
        private string QuantityDisplay(decimal quantity)
        {
            return $"{(int)quantity}";
        }

        [Inject] private ICultureProvider _cultureProvider { get; set; } = null!;
        [Inject] private IStringLocalizer<BookingDetailsGuestsTable> _localizer { get; set; } = null!;

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // The outer div is always emitted, so a null booking or one with no guests renders as
            // an empty div.
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, ScopeAttribute);
            if (BookingDetail is not null && BookingDetail.GuestBookingDetails.Any())
            {
                // Every iteration reuses sequence numbers 2 to 15, so the diff matches the
                // repeated blocks by their position.
                foreach (var guestBooking in BookingDetail.GuestBookingDetails)
                {
                    __builder.OpenComponent<Divider>(2);
                    __builder.AddAttribute(3, "Class", "my-4");
                    __builder.AddAttribute(4, "Style", "opacity:0.2");
                    __builder.CloseComponent();

                    __builder.OpenComponent<BookingDetailsGrid>(5);
                    // The fragment captures this guest and only runs when BookingDetailsGrid
                    // renders its LeftPanel.
                    __builder.AddAttribute(6, "LeftPanel", RenderGuestPanel(guestBooking));
                    __builder.CloseComponent();

                    __builder.OpenElement(7, "div");
                    __builder.AddAttribute(8, "class", "my-4 booking-details-guests-table");
                    __builder.AddAttribute(9, ScopeAttribute);
                    __builder.OpenComponent<SimpleTable<BookingProductDetail>>(10);
                    __builder.AddAttribute(11, "Show", ColumnsToShow);
                    __builder.AddAttribute(12, "FixedWidth", false);
                    __builder.AddAttribute(13, "DisableClickableHeaders", true);
                    __builder.AddAttribute(14, "Items", guestBooking.ProductDetails);
                    // Every guest's table gets the same column definitions; only Items changes
                    // between guests.
                    __builder.AddAttribute(15, "ChildContent", RenderProductColumns());
                    __builder.CloseComponent();
                    __builder.CloseElement();
                }
            }
            __builder.CloseElement();
        }

        /// <summary>
        /// Runs inside the guarded loop, which is why BookingDetail is dereferenced here without a
        /// null check.
        /// </summary>
        private RenderFragment RenderGuestPanel(BookingGuestDetail guestBooking) => builder =>
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex");
            builder.AddAttribute(2, ScopeAttribute);
            builder.OpenComponent<Text>(3);
            builder.AddAttribute(4, "Typography", Typography.H6);
            builder.AddAttribute(5, "Class", "text-primary align-self-center");
            builder.AddAttribute(6, "DisableMargin", true);
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(content =>
            {
                content.AddContent(0, _localizer["Guest"].Value);
                content.AddContent(1, " ");
                // DisplayOrder is shifted by one for display, so a guest with DisplayOrder 0 reads
                // "Guest 1".
                content.AddContent(2, guestBooking.DisplayOrder + 1);
            }));
            builder.CloseComponent();
            // The chip shows only for the guest whose Reference equals the primary contact's
            // GuestReference. With no primary contact details, the left side is null.
            if (BookingDetail.PrimaryContactDetails?.GuestReference == guestBooking.Reference)
            {
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "ms-4");
                builder.AddAttribute(10, ScopeAttribute);
                builder.OpenComponent<Chip>(11);
                builder.AddAttribute(12, "DisplayValue", _localizer["PRIMARY CONTACT"].Value);
                builder.AddAttribute(13, "Icon", PrimaryContactIcon);
                builder.AddAttribute(14, "IconSize", 20);
                builder.AddAttribute(15, "Size", ChipSize.Small);
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.CloseElement();

            // Sequences 16 to 20 continue after the header's 0 to 15. Each call opens its own
            // region for the grid item.
            AddGridItem(builder, 16, _localizer["First Name"].Value, guestBooking.FirstName);
            AddGridItem(builder, 17, _localizer["Last Name"].Value, guestBooking.LastName);
            AddGridItem(builder, 18, _localizer["Email Address"].Value, guestBooking.Email);
            // "d" requests the short date pattern from the culture provider.
            AddGridItem(builder, 19, _localizer["Date of Birth"].Value, _cultureProvider.FormatDate(guestBooking.DateOfBirth, "d"));
            AddGridItem(builder, 20, _localizer["Phone Number"].Value, guestBooking.PhoneNumber);
        };

        private static void AddGridItem(RenderTreeBuilder builder, int sequence, string label, string value)
        {
            // The region gives the inner 0 to 2 sequence numbers their own space, so they can be
            // reused on every call.
            builder.OpenRegion(sequence);
            builder.OpenComponent<BookingDetailsGridItem>(0);
            builder.AddAttribute(1, "Label", label);
            builder.AddAttribute(2, "Value", value);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private RenderFragment RenderProductColumns() => builder =>
        {
            // Only this first column omits InsertAfterColumn. Each later column names the one
            // before it, giving the chain ProductFullName, Reservation, Date, Time, Quantity,
            // UnitPrice, LineTotal.
            AddColumn(builder, 0, "ProductFullName", "Product", null, "top", context => content =>
            {
                content.OpenElement(0, "div");
                content.AddAttribute(1, "class", "py-2");
                content.AddAttribute(2, ScopeAttribute);
                content.AddContent(3, context.ProductFullName);
                content.CloseElement();
            });

            AddColumn(builder, 1, "Reservation", null, "ProductFullName", null, context => content =>
            {
                foreach (var reservation in OrderedReservations(context))
                {
                    content.OpenElement(0, "div");
                    content.AddAttribute(1, "class", "py-2");
                    content.AddAttribute(2, ScopeAttribute);
                    content.AddContent(3, reservation.ActivityName);
                    content.CloseElement();
                }
            });

            AddColumn(builder, 2, "Date", null, "Reservation", null, context => content =>
            {
                foreach (var reservation in OrderedReservations(context))
                {
                    // A reservation with no start time keeps a blank line, so the lines stay level
                    // with the Reservation column.
                    content.OpenElement(0, "div");
                    content.AddAttribute(1, "class", "py-2");
                    content.AddAttribute(2, ScopeAttribute);
                    content.AddContent(3, reservation.ReservationStartTime.HasValue ? _cultureProvider.FormatDate(reservation.ReservationStartTime.Value, "d") : "\u00A0");
                    content.CloseElement();
                }
            });

            AddColumn(builder, 3, "Time", null, "Date", null, context => content =>
            {
                foreach (var reservation in OrderedReservations(context))
                {
                    // The times show only when both ends are known. A reservation missing either
                    // one keeps a blank line, so the lines stay level with the Reservation column.
                    content.OpenElement(0, "div");
                    content.AddAttribute(1, "class", "py-2");
                    content.AddAttribute(2, ScopeAttribute);
                    if (reservation.ReservationStartTime.HasValue && reservation.ReservationEndTime.HasValue)
                    {
                        // This formats with the current thread culture rather than the culture
                        // provider. "hh:mm tt" is a 12-hour clock with a two-digit hour, so 14:05
                        // shows as "02:05 PM" under an English culture.
                        content.AddContent(3, reservation.ReservationStartTime.Value.ToString("hh:mm tt"));
                        content.AddContent(4, " - ");
                        content.AddContent(5, reservation.ReservationEndTime.Value.ToString("hh:mm tt"));
                    }
                    else
                    {
                        // Sequence 6 is kept apart from 3 to 5 so the two branches never share a
                        // frame number.
                        content.AddContent(6, "\u00A0");
                    }
                    content.CloseElement();
                }
            });

            AddColumn(builder, 4, "Quantity", null, "Time", "center", context => content =>
            {
                // Quantity goes through QuantityDisplay, so any fractional part is dropped before
                // display.
                content.AddContent(0, QuantityDisplay(context.Quantity));
            });

            AddColumn(builder, 5, "UnitPrice", "Price", "Quantity", null, context => content =>
            {
                // Unit price and line total are shown as given and are not recomputed from
                // quantity here.
                content.AddContent(0, _cultureProvider.FormatCurrency(context.UnitPrice));
            });

            AddColumn(builder, 6, "LineTotal", "Total", "UnitPrice", null, context => content =>
            {
                content.AddContent(0, _cultureProvider.FormatCurrency(context.LineTotal));
            });
        };

        /// <summary>
        /// All three reservation-based columns call this, so the same reservation lands on the same
        /// line in each column.
        /// </summary>
        private static IEnumerable<BookingReservation> OrderedReservations(BookingProductDetail context)
        {
            if (context.Reservations is null)
            {
                return Enumerable.Empty<BookingReservation>();
            }

            // OrderBy on a nullable start time puts reservations without one first. The sort is
            // stable, so ties keep their source order.
            return context.Reservations.OrderBy(s => s.ReservationStartTime);
        }

        /// <summary>
        /// Any optional argument passed as null is left off entirely, so the column keeps its own
        /// default for that parameter.
        /// </summary>
        private static void AddColumn(RenderTreeBuilder builder, int sequence, string name, string? displayName, string? insertAfterColumn, string? alignment, RenderFragment<BookingProductDetail> content)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<SimpleTableColumn<BookingProductDetail>>(0);
            builder.AddAttribute(1, "Name", name);
            // Sequence numbers 2 to 4 stay fixed even when a parameter is skipped, so the frames
            // keep stable numbers between renders.
            if (displayName is not null)
            {
                builder.AddAttribute(2, "DisplayName", displayName);
            }
            if (insertAfterColumn is not null)
            {
                builder.AddAttribute(3, "InsertAfterColumn", insertAfterColumn);
            }
            if (alignment is not null)
            {
                builder.AddAttribute(4, "Alignment", alignment);
            }
            // The RenderFragment is called once per BookingProductDetail row to produce that row's
            // cell for this column.
            builder.AddAttribute(5, "ChildContent", content);
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
