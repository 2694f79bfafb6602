/*
 * Tests the reservations page of a seeded draft booking by driving the rendered app and then
 * checking the back end separately. Every test first calls DraftBooking, which signs in as the
 * agent, so the sign-in always happens before Open renders the page. The page is steered in two
 * ways: by query values in the address (guest, line, componentproduct, componentproductindex,
 * filterBy), and by clicks that run on the renderer. The tests then check the markup and the
 * address. They also read event capacity and the stored booking through the APIs, so the page's
 * numbers are cross-checked against what the server actually holds.
 */
using Bunit;
using Evberel.ChannelPortal.Client;
using Evberel.ChannelPortal.Client.State.Reservation;
using Evberel.ChannelPortal.ViewModel.Shared.Api;
using Evberel.ChannelPortal.ViewModel.Shared.Models;

namespace Evberel.ChannelPortal.Tests;

/// <summary>Jobs J21-J24: the reservations page of the seeded Draft booking (Olivia: Harbour Cruise, Afternoon Sailing 3 days out; Noah: City Pass).</summary>
public class ReservationTests : PortalTest
{
    /// <summary>
    /// Fixed order used to map each rendered card back to a sailing name.
    /// FiltersAreReadBackFromTheAddress compares whole arrays, so the order of the cards on the
    /// page matters too.
    /// </summary>
    private static readonly string[] Sailings = { "Morning Sailing", "Afternoon Sailing", "Sunset Sailing" };

    /// <summary>
    /// Searches by agent reference with a page size of 10. Single throws unless exactly one booking
    /// matches. The full details are then loaded by that booking's id.
    /// </summary>
    private async Task<BookingDetails> DraftBooking()
    {
        await SignInAs(Agent);
        var found = await Api<IAgentBookingDetailsApi>().SearchBookings(new BookingSearchRequest { Page = 1, PageSize = 10, SearchPattern = "ACME-101" });
        return (await Api<IAgentBookingDetailsApi>().GetBookingDetails(found.Result.Content.Single().Id)).Result;
    }

    /// <summary>Gives Noah a Harbour Cruise line too, as the editor would, so that there is another guest to copy to.</summary>
    private async Task<BookingDetails> WithHarbourCruiseForNoah(BookingDetails booking)
    {
        // Assumes the booking has a second guest at index 1. A new Guid gives each call a fresh
        // line reference. The booking returned by UpdateBooking is what callers use afterwards, so
        // server-set fields such as RequiresReservations and CoreProductId are filled in.
        booking.GuestBookingDetails[1].ProductDetails.Add(new BookingProductDetail { VariantId = 1022, Quantity = 1, BasketLineReference = Guid.NewGuid().ToString(), Reservations = new() });
        return (await Api<IAgentBookingDetailsApi>().UpdateBooking(booking)).Result;
    }

    /// <summary>
    /// Reads the back end's view of one event on a day for core product 6001, independent of the
    /// page. Single throws if the description matches no event or several.
    /// </summary>
    private async Task<Event> EventOn(DateTime day, string name) =>
        (await Api<IReservationsApi>().Search(new EventSearchRequest { CoreProductId = 6001, Filters = new EventSearchFilters { Date = day } })).Result.Content.Single(e => e.Description == name);

    /// <summary>
    /// The whole "date=…" plus the extra text is escaped as one value, so "+" and "," in more are
    /// encoded too. The date is formatted with DateTime's default string form, the same form J21
    /// looks for in the address. For example, more ",1=11" puts an encoded ",1=11" after the date.
    /// </summary>
    private static string Filters(DateTime day, string more = "") => "filterBy=" + Uri.EscapeDataString($"date={day}" + more);

    /// <summary>
    /// Single fails if no card, or more than one card, contains the name.
    /// </summary>
    private static AngleSharp.Dom.IElement Card(IRenderedComponent<App> page, string name) =>
        page.FindAll("button.evberel-multi-select-card__option").Single(c => c.TextContent.Contains(name));

    /// <summary>
    /// CSS selector for the reservation summary blocks. J23 and the release tests count these
    /// blocks to see how many summaries the page shows.
    /// </summary>
    private const string Summary = ".p-3.bg-white";

    /// <summary>
    /// Matches an item by its upper-cased three-letter day name plus the day-of-month number. First
    /// returns the earliest matching item in document order.
    /// </summary>
    private static AngleSharp.Dom.IElement Day(IRenderedComponent<App> page, DateTime day) =>
        page.FindAll(".week-selector__item").First(d => d.TextContent.Contains(day.DayOfWeek.ToString().ToUpper()[..3]) && d.TextContent.Contains(day.Day.ToString()));

    /// <summary>
    /// Finds the tab by text containing the label, for example "#2 Time of day".
    /// </summary>
    private static void ClickTab(IRenderedComponent<App> page, string label) =>
        Click(page, () => page.FindAll("button.tabs__tab").First(t => t.TextContent.Contains(label)));

    /// <summary>Finds and clicks in one go on the renderer, since the page re-renders as its searches come back.</summary>
    private static void Click(IRenderedComponent<App> page, Func<AngleSharp.Dom.IElement> find) => page.InvokeAsync(() => find().Click()).Wait();

    /// <summary>
    /// The second guest gets a Harbour Cruise line first, so the guest selector has another guest
    /// with a reservable line to switch to.
    /// </summary>
    [Fact]
    public async Task J21_BrowseShowsTheDaysEventsWithCapacityAndKeepsTheChoicesInTheAddress()
    {
        var booking = await WithHarbourCruiseForNoah(await DraftBooking());
        // No query values are given, so everything later found in the address was put there by the
        // page itself.
        var page = Open($"/bookings/{booking.Id}/reservations");

        // The page opens on the booking's travel date. There the seeded hold leaves 19 places on
        // the afternoon sailing, the morning one shows 0 and the sunset one shows Unlimited.
        page.WaitForAssertion(() =>
        {
            Assert.Contains("0 Remaining", Card(page, "Morning Sailing").TextContent);
            Assert.Contains("02:00 PM - 04:00 PM", Card(page, "Afternoon Sailing").TextContent, StringComparison.OrdinalIgnoreCase);
            Assert.Contains("19 Remaining", Card(page, "Afternoon Sailing").TextContent);
            Assert.Contains("Unlimited", Card(page, "Sunset Sailing").TextContent);
            Assert.Contains("Select 1 event", page.Markup);
        }, Wait);
        // The page has filled in the first guest, their first line, component product 6001 and a
        // date filter by itself.
        var olivia = booking.GuestBookingDetails[0];
        Assert.Contains($"guest={olivia.Reference}", Navigation.Uri);
        Assert.Contains($"line={olivia.ProductDetails[0].BasketLineReference}", Navigation.Uri);
        Assert.Contains("componentproduct=6001", Navigation.Uri);
        Assert.Contains("filterBy=date", Navigation.Uri);
        // The Done link leads back to the editor of the same booking.
        Assert.Equal($"/bookings/edit/{booking.Id}", page.FindAll("a").First(a => a.TextContent.Contains("Done")).GetAttribute("href"));

        // The week selector moves the date in the address, and the page searches that day.
        Click(page, () => Day(page, booking.TravelDate.Date.AddDays(1)));
        // On the next day the morning sailing shows 20 remaining, which proves a new search ran
        // for that date.
        page.WaitForAssertion(() => Assert.Contains("20 Remaining", Card(page, "Morning Sailing").TextContent), Wait);
        Assert.Contains(Uri.EscapeDataString($"date={booking.TravelDate.Date.AddDays(1)}"), Navigation.Uri);

        // Choosing the tab labelled "#2 Time of day" writes componentproductindex=1 into the
        // address.
        ClickTab(page, "#2 Time of day");
        page.WaitForAssertion(() => Assert.Contains("componentproductindex=1", Navigation.Uri), Wait);

        // Another guest opens on their own first line that needs reservations (Noah's City Pass needs none).
        var noah = booking.GuestBookingDetails[1];
        // Single also checks that exactly one of the second guest's lines needs reservations.
        var noahsCruise = noah.ProductDetails.Single(p => p.RequiresReservations);
        // Fires a change event on the guest select with the second guest's reference. The page
        // should then move the address to that guest's reservable line.
        Do(page, () => page.Find("select"), e => e.ChangeAsync(new Microsoft.AspNetCore.Components.ChangeEventArgs { Value = noah.Reference.ToString() }));
        page.WaitForAssertion(() =>
        {
            Assert.Contains($"guest={noah.Reference}", Navigation.Uri);
            Assert.Contains($"line={noahsCruise.BasketLineReference}", Navigation.Uri);
            Assert.Contains($"coreproduct={noahsCruise.CoreProductId}", Navigation.Uri);
        }, Wait);
    }

    /// <summary>
    /// Moves the travel date forward to the next Sunday, or keeps it if it already is one, and
    /// gives it a time of 10:00 UTC. Example: a Wednesday is day 3, so (7 - 3) % 7 = 4 days later;
    /// a Sunday is day 0, so (7 - 0) % 7 = 0 and the date stays.
    /// </summary>
    [Fact]
    public async Task J21_TheWeekAfterATravelSundayWithATimePagesBackToThatSunday()
    {
        var booking = await DraftBooking();
        var sunday = booking.TravelDate.Date.AddDays((7 - (int)booking.TravelDate.DayOfWeek) % 7);
        booking.TravelDate = new DateTimeOffset(sunday.AddHours(10), TimeSpan.Zero);
        await Api<IAgentBookingDetailsApi>().UpdateBooking(booking);
        // The page is opened on the Monday after the travel Sunday.
        var page = Open($"/bookings/{booking.Id}/reservations?guest={booking.GuestBookingDetails[0].Reference}&{Filters(sunday.AddDays(1))}");
        // The shown week reaches the following Sunday, seven days after the travel Sunday.
        page.WaitForAssertion(() => Assert.NotNull(Day(page, sunday.AddDays(7))), Wait);

        // The back button of the week selector must be enabled, so that paging back to the travel
        // Sunday is possible.
        Assert.False(page.Find(".week-selector__icon button").HasAttribute("disabled"));
        Click(page, () => page.Find(".week-selector__icon button"));
        // After paging back, the travel Sunday must not be disabled, even though TravelDate
        // carries 10:00 rather than midnight.
        page.WaitForAssertion(() => Assert.DoesNotContain("--disabled", Day(page, sunday).ClassName), Wait);
    }

    /// <summary>
    /// Opens the page on the second guest, whose seeded lines need no reservation. The page must
    /// still let the user switch to a guest who has a line to reserve.
    /// </summary>
    [Fact]
    public async Task J21_AGuestWithoutALineToReserveCanChangeToAGuestWithOne()
    {
        var booking = await DraftBooking();
        var olivia = booking.GuestBookingDetails[0];
        var page = Open($"/bookings/{booking.Id}/reservations?guest={booking.GuestBookingDetails[1].Reference}");
        // The date filter appearing in the address shows that the page has finished setting itself
        // up for the second guest.
        page.WaitForAssertion(() => Assert.Contains("filterBy=date", Navigation.Uri), Wait);

        Do(page, () => page.Find("select"), e => e.ChangeAsync(new Microsoft.AspNetCore.Components.ChangeEventArgs { Value = olivia.Reference.ToString() }));

        // Switching to the first guest selects their first line.
        page.WaitForAssertion(() => Assert.Contains($"line={olivia.ProductDetails[0].BasketLineReference}", Navigation.Uri), Wait);
        Assert.Contains($"guest={olivia.Reference}", Navigation.Uri);
    }

    /// <summary>
    /// The text after the date is passed unchanged into the filter. The cards expected for each
    /// value are listed in the same order as Sailings.
    /// </summary>
    [Theory]
    [InlineData(",1=11", new[] { "Morning Sailing" })]
    [InlineData(",1=12", new[] { "Afternoon Sailing", "Sunset Sailing" })]
    [InlineData(",1=11+12", new[] { "Morning Sailing", "Afternoon Sailing", "Sunset Sailing" })]
    public async Task FiltersAreReadBackFromTheAddress(string attributeFilter, string[] shown)
    {
        var booking = await DraftBooking();
        // Two days after the travel date.
        var day = booking.TravelDate.Date.AddDays(2);
        var page = Open($"/bookings/{booking.Id}/reservations?guest={booking.GuestBookingDetails[0].Reference}&{Filters(day, attributeFilter)}");
        page.WaitForAssertion(() =>
        {
            // Maps each card to the first Sailings name its text contains. Assert.Equal then
            // checks both which cards are shown and their order.
            Assert.Equal(shown, page.FindAll("button.evberel-multi-select-card__option").Select(c => Sailings.First(c.TextContent.Contains)));
            // The long date shown on the page proves the day was read back from the filter in the
            // address.
            Assert.Contains(day.ToLongDateString(), page.Markup);
        }, Wait);
    }

    /// <summary>
    /// Reserving and releasing are checked both on the page and against the event capacity stored
    /// on the back end.
    /// </summary>
    [Fact]
    public async Task J22_ReserveAndReleaseByCardAndBySummary_CapacityFollowsOnTheBackEnd()
    {
        var booking = await DraftBooking();
        var day = booking.TravelDate.Date.AddDays(1);
        // Opens the first guest on componentproductindex 1, the day after travel, where the
        // afternoon sailing has 20 free places.
        var page = Open($"/bookings/{booking.Id}/reservations?guest={booking.GuestBookingDetails[0].Reference}&componentproductindex=1&componentproduct=6001&{Filters(day)}");
        page.WaitForAssertion(() => Assert.Contains("20 Remaining", Card(page, "Afternoon Sailing").TextContent), Wait);

        // Clicking a card that is not reserved creates a hold. The card turns active, capacity
        // drops to 19 and the summary lists the day as dd/MM/yyyy.
        Click(page, () => Card(page, "Afternoon Sailing"));
        page.WaitForAssertion(() =>
        {
            Assert.Contains("Successfully created a reservation", page.Markup);
            Assert.Contains("19 Remaining", Card(page, "Afternoon Sailing").TextContent);
            Assert.Contains("evberel-multi-select-card__option--active", Card(page, "Afternoon Sailing").ClassName);
            Assert.Contains(day.ToString("dd/MM/yyyy"), page.Find(Summary).TextContent);
        }, Wait);
        Assert.Equal(19, (await EventOn(day, "Afternoon Sailing")).RemainingCapacity);

        // Clicking the active card again releases the hold.
        Click(page, () => Card(page, "Afternoon Sailing"));
        page.WaitForAssertion(() => Assert.Contains("20 Remaining", Card(page, "Afternoon Sailing").TextContent), Wait);
        Assert.Equal(20, (await EventOn(day, "Afternoon Sailing")).RemainingCapacity);

        // The seeded reservation, 3 days out, released by the X in the summary.
        var travelDay = booking.TravelDate.Date;
        Assert.Equal(19, (await EventOn(travelDay, "Afternoon Sailing")).RemainingCapacity);
        // Picks the remove button whose grandparent row shows the travel date. Single requires
        // exactly one such row.
        Click(page, () => page.FindAll(Summary + " .col-1 button").Single(b => b.ParentElement.ParentElement.TextContent.Contains(travelDay.ToString("dd/MM/yyyy"))));
        // The element that follows .col-9 must no longer list the travel date.
        page.WaitForAssertion(() => Assert.DoesNotContain(travelDay.ToString("dd/MM/yyyy"), page.Find(".col-9 + *").TextContent), Wait);
        Assert.Equal(20, (await EventOn(travelDay, "Afternoon Sailing")).RemainingCapacity);

        // The full morning sailing of the travel date can't be chosen, and the back end refuses it.
        Click(page, () => Day(page, travelDay));
        // The morning sailing on the travel date has no places left, so its card is disabled.
        page.WaitForAssertion(() => Assert.True(Card(page, "Morning Sailing").HasAttribute("disabled")), Wait);
        var full = await EventOn(travelDay, "Morning Sailing");
        // Calls the service directly on the renderer to get past the disabled card. It returns
        // false and leaves an "is full" message in StoreState.
        var created = await page.InvokeAsync(() => Api<ReservationService>().CreateReservation(new CreateReservationRequest
        {
            BookingId = booking.Id, BookingLineReference = booking.GuestBookingDetails[0].ProductDetails[0].BasketLineReference, EventId = full.Id, CoreProductId = 6001, ComponentIndex = 1, TravelDate = booking.TravelDate
        }));
        Assert.False(created);
        Assert.Contains("is full", Api<ReservationService>().StoreState.ErrorMessage);
    }

    /// <summary>
    /// First checks that Apply to All is disabled with only one guest. Then a second guest with a
    /// reservable line is restored, and copying and removing holds are checked against capacity and
    /// the stored booking.
    /// </summary>
    [Fact]
    public async Task J23_ApplyToAllCopiesToTheOtherGuestAndRemoveAllReleases_ApplyDisabledWithOneGuest()
    {
        var booking = await DraftBooking();
        var url = $"/bookings/{booking.Id}/reservations";
        var noah = booking.GuestBookingDetails[1];
        booking.GuestBookingDetails.RemoveAt(1);
        // Removing the second guest and saving leaves a booking with one guest.
        booking = (await Api<IAgentBookingDetailsApi>().UpdateBooking(booking)).Result;
        var page = Open(url);
        page.WaitForAssertion(() => Assert.True(Button(page, "Apply to All").HasAttribute("disabled")), Wait);

        booking.GuestBookingDetails.Add(noah);
        await WithHarbourCruiseForNoah(booking);
        // Going to the root and back makes the page load again, so it sees the second guest that
        // was added through the API.
        await page.InvokeAsync(() => Navigation.NavigateTo("/"));
        await page.InvokeAsync(() => Navigation.NavigateTo(url));
        page.WaitForAssertion(() => Assert.False(Button(page, "Apply to All").HasAttribute("disabled")), Wait);
        // Apply to All copies the first guest's hold to the second guest. This gives two summaries
        // and cuts the travel-day afternoon capacity from 19 to 18.
        Click(page, () => Button(page, "Apply to All"));
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll(Summary).Count), Wait);
        Assert.Equal(18, (await EventOn(booking.TravelDate.Date, "Afternoon Sailing")).RemainingCapacity);

        // Remove All releases only the shown guest's hold. One summary stays, capacity goes back
        // to 19, and the second guest keeps their single hold in the stored booking.
        Click(page, () => Button(page, "Remove All"));
        page.WaitForAssertion(() => Assert.Single(page.FindAll(Summary)), Wait);
        Assert.Equal(19, (await EventOn(booking.TravelDate.Date, "Afternoon Sailing")).RemainingCapacity);
        var flat = (await Api<IAgentBookingDetailsApi>().GetFlatBookingDetails(booking.Id)).Result;
        Assert.Empty(flat.GuestBookingDetails[0].ProductDetails[0].Reservations);
        Assert.Single(flat.GuestBookingDetails[1].ProductDetails.Single(p => p.RequiresReservations).Reservations);
    }

    /// <summary>
    /// The countdown text starts with "00:3". Pressing REFRESH must push the hold's ExpiresAtUtc
    /// later, first on the reservations page and then in the booking editor.
    /// </summary>
    [Fact]
    public async Task J24_ExpiryTimerShowsOnThePageAndInTheEditor_RefreshExtendsTheHolds()
    {
        var booking = await DraftBooking();
        // This is the expiry of the first guest's first-line hold before any refresh.
        var before = ExpiresAt(await Api<IAgentBookingDetailsApi>().GetFlatBookingDetails(booking.Id));
        var page = Open($"/bookings/{booking.Id}/reservations");
        page.WaitForAssertion(() => Assert.Contains("Reservations expire in 00:3", page.Markup), Wait);

        Click(page, () => Button(page, "REFRESH"));
        page.WaitForAssertion(() => Assert.Contains("Successfully refreshed reservations", page.Markup), Wait);
        var refreshed = ExpiresAt(await Api<IAgentBookingDetailsApi>().GetFlatBookingDetails(booking.Id));
        // The refreshed expiry must be strictly later.
        Assert.True(refreshed > before);

        await page.InvokeAsync(() => Navigation.NavigateTo($"/bookings/edit/{booking.Id}"));
        page.WaitForAssertion(() => Assert.Contains("Reservations expire in 00:3", page.Markup), Wait);
        Click(page, () => Button(page, "REFRESH"));
        // The editor asks for the booking as it is kept (not flattened); the holds come back later again.
        page.WaitForAssertion(() => Assert.True(ExpiresAt(Api<ReservationService>().StoreState.ReservationBookingDetails) > refreshed), Wait);
        // In the stored (non-flattened) form, the first guest has a single product line.
        Assert.Single(Api<ReservationService>().StoreState.ReservationBookingDetails.GuestBookingDetails[0].ProductDetails);
    }

    /// <summary>
    /// Releasing the last hold must remove the countdown straight away, not after the release
    /// finishes.
    /// </summary>
    [Fact]
    public async Task J24_ReleasingTheLastHoldClearsTheCountdownAtOnce()
    {
        var booking = await DraftBooking();
        var page = Open($"/bookings/{booking.Id}/reservations");
        page.WaitForAssertion(() =>
        {
            Assert.Contains("Reservations expire in 00:3", page.Markup);
            Assert.Contains("evberel-multi-select-card__option--active", Card(page, "Afternoon Sailing").ClassName);
        }, Wait);

        await page.InvokeAsync(() =>
        {
            // The click task is discarded, not awaited, and the markup is checked inside the same
            // renderer call. So the countdown must already be gone by the time the click handler
            // first yields.
            _ = Card(page, "Afternoon Sailing").ClickAsync(new Microsoft.AspNetCore.Components.Web.MouseEventArgs());
            Assert.DoesNotContain("Reservations expire in", page.Markup);
        });
        page.WaitForAssertion(() => Assert.Contains("20 Remaining", Card(page, "Afternoon Sailing").TextContent), Wait);
    }

    /// <summary>
    /// Unwraps the API response, then reads the expiry as the other overload does.
    /// </summary>
    private static DateTime ExpiresAt(Response<BookingDetails> flat) => ExpiresAt(flat.Result);

    /// <summary>
    /// Reads the first guest's first line. Single requires exactly one hold, and Value throws if
    /// that hold has no expiry.
    /// </summary>
    private static DateTime ExpiresAt(BookingDetails booking) => booking.GuestBookingDetails[0].ProductDetails[0].Reservations.Single().ExpiresAtUtc.Value;

    /// <summary>
    /// Matches the trimmed text exactly and case-sensitively. First takes the earliest such button
    /// in document order.
    /// </summary>
    private static AngleSharp.Dom.IElement Button(IRenderedComponent<App> page, string label) =>
        page.FindAll("button").First(b => b.TextContent.Trim() == label);

    /// <summary>
    /// The seeded line already holds one event. A second hold on another event is accepted; a third
    /// is refused with "Only 2 reservation(s) can be made", and capacity stays as it was.
    /// </summary>
    [Fact]
    public async Task ReservingPastTheAllowedNumberIsRefused()
    {
        var booking = await DraftBooking();
        var line = booking.GuestBookingDetails[0].ProductDetails[0];
        // Opened on the travel date, where the seeded hold sits on tab #1.
        var page = Open($"/bookings/{booking.Id}/reservations?guest={booking.GuestBookingDetails[0].Reference}&{Filters(booking.TravelDate.Date)}");
        // Tab #1 holds its one event: the other cards are closed.
        page.WaitForAssertion(() => Assert.True(Card(page, "Sunset Sailing").HasAttribute("disabled")), Wait);

        var day = booking.TravelDate.Date.AddDays(1);
        var results = new List<bool>();
        // The order matters. The sunset booking fills the line's second place, so the afternoon
        // attempt that follows is the one over the limit.
        foreach (var name in new[] { "Sunset Sailing", "Afternoon Sailing" })
        {
            var ev = await EventOn(day, name);
            results.Add(await page.InvokeAsync(() => Api<ReservationService>().CreateReservation(new CreateReservationRequest
            {
                BookingId = booking.Id, BookingLineReference = line.BasketLineReference, EventId = ev.Id, CoreProductId = 6001, ComponentIndex = 1, TravelDate = booking.TravelDate
            })));
        }
        // The refused attempt must not take a place: the afternoon sailing that day still has 20.
        Assert.Equal(new[] { true, false }, results);
        page.WaitForAssertion(() => Assert.Contains("Only 2 reservation(s) can be made", page.Markup), Wait);
        Assert.Equal(20, (await EventOn(day, "Afternoon Sailing")).RemainingCapacity);
    }

    /// <summary>
    /// Each case pairs one guest's hold with another guest's identifiers. The single release uses
    /// the second guest's line with the first guest's reservation; the release-all uses the second
    /// guest's reference with the first guest's line.
    /// </summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task ReleasingWhatAnotherGuestHoldsIsRefused(bool all)
    {
        var booking = await WithHarbourCruiseForNoah(await DraftBooking());
        var olivia = booking.GuestBookingDetails[0];
        var held = olivia.ProductDetails[0].Reservations.Single();
        var noahsLine = booking.GuestBookingDetails[1].ProductDetails.Single(p => p.RequiresReservations).BasketLineReference;
        var page = Open($"/bookings/{booking.Id}/reservations");
        page.WaitForAssertion(() => Assert.Single(page.FindAll(Summary)), Wait);

        await page.InvokeAsync(() => all
            ? Api<ReservationService>().ReleaseAllGuestReservations(new ReleaseAllReservationsRequest { BookingId = booking.Id, GuestReference = booking.GuestBookingDetails[1].Reference, BasketLineId = olivia.ProductDetails[0].BasketLineReference })
            : Api<ReservationService>().ReleaseReservation(new ReleaseReservationRequest { BookingId = booking.Id, BookingLineId = noahsLine, EventId = held.EventId, ReservationId = held.ReservationId }));

        // The service reports an error, the stored hold keeps its id, capacity stays at 19 and the
        // page still shows one summary.
        Assert.NotEmpty(Api<ReservationService>().StoreState.ErrorMessage);
        var flat = (await Api<IAgentBookingDetailsApi>().GetFlatBookingDetails(booking.Id)).Result;
        Assert.Equal(held.ReservationId, flat.GuestBookingDetails[0].ProductDetails[0].Reservations.Single().ReservationId);
        Assert.Equal(19, (await EventOn(booking.TravelDate.Date, "Afternoon Sailing")).RemainingCapacity);
        page.WaitForAssertion(() => Assert.Single(page.FindAll(Summary)), Wait);
    }
}
