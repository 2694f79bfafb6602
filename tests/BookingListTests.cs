/*
 * Drives the agent's booking pages end to end under bUnit. Each test signs in, opens a route
 * through the rendered App, waits with WaitForAssertion until the markup or the navigation address
 * shows the expected state, then acts on elements found by CSS selector. The private helpers
 * support that flow: BookingId turns a seeded agent reference into its server id through the
 * booking search API, while Button, AgentReferences and SelectRow read and operate the rendered
 * table. Filters, sorting and search are checked twice, as rows on the page and as query text in
 * the address the page rewrites.
 */
using AngleSharp.Dom;
using Evberel.ChannelPortal.Client;
using Evberel.ChannelPortal.Components.Shared;
using Evberel.ChannelPortal.ViewModel.Shared.Api;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace Evberel.ChannelPortal.Tests;

/// <summary>
/// Jobs J6-J10: the agent's booking list (/agent/bookings), bulk confirm, booking details, print and audit history, as the
/// seeded agent. Seeded bookings used: ACME-102 (Pending, 20 days out), ACME-103 (Confirmed), ACME-104 (ConfirmedPending),
/// ACME-107 (Draft dated in the past, which the server refuses to confirm).
/// </summary>
public class BookingListTests : PortalTest
{

    /// <summary>
    /// Signs in first because the search API is called as the agent, and that sign-in stays in
    /// force for the page the caller opens next. The pattern must match exactly one booking among
    /// the first ten results, since Single throws on none or several.
    /// </summary>
    private async Task<string> BookingId(string agentReference)
    {
        await SignInAs(Agent);
        var found = await Api<IAgentBookingDetailsApi>().SearchBookings(new BookingSearchRequest { Page = 1, PageSize = 10, SearchPattern = agentReference });
        return found.Result.Content.Single().Id;
    }


    /// <summary>
    /// Takes the last button in document order whose trimmed text matches, ignoring case, so a
    /// label that appears more than once resolves to the latest one. It throws if no button
    /// matches, which inside WaitForAssertion just means "retry after the next render".
    /// </summary>
    private static IElement Button(IRenderedComponent<App> page, string text) =>
        page.FindAll("button").Last(b => b.TextContent.Trim().Equals(text, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// Reads the third cell of every body row, which these tests treat as the agent reference
    /// column. An empty table gives an empty list, and J7 relies on that after confirming.
    /// </summary>
    private static List<string> AgentReferences(IRenderedComponent<App> page) =>
        page.FindAll("tbody tr").Select(r => r.QuerySelectorAll("td")[2].TextContent.Trim()).ToList();

    /// <summary>
    /// Finds the one row whose text contains the reference and raises a change event with true on
    /// its checkbox. Contains is a substring test, so a reference that prefixes another, such as
    /// ACME-10 against ACME-102, would match two rows and make Single throw.
    /// </summary>
    private static void SelectRow(IRenderedComponent<App> page, string agentReference) =>
        Do(page, () => page.FindAll("tbody tr").Single(r => r.TextContent.Contains(agentReference)).QuerySelector("input[type=checkbox]"),
            e => e.ChangeAsync(new ChangeEventArgs { Value = true }));

    /// <summary>
    /// Filter values sit percent-encoded in the address (= as %3D, commas as %2C), so it is decoded
    /// before being compared with the readable filterBy text. UnescapeDataString leaves +
    /// untouched, so status lists still read Draft+Pending. Sort and search parts are compared
    /// without decoding.
    /// </summary>
    private static string Address(string uri) => Uri.UnescapeDataString(uri);

    [Fact]
    public async Task J6_TheListWritesItsDefaultsSortsByColumnAndItsLinksLeaveTheFiltersBehind()
    {
        await SignInAs(Agent);
        // The default filter follows the local clock, so the expected date is built from
        // DateTime.Now in the yyyy-MM-dd form that both the date input and the address use.
        var today = DateTime.Now.Date.ToString("yyyy-MM-dd");

        var page = Open("/agent/bookings");

        page.WaitForAssertion(() =>
        {
            // With no query, the page writes its defaults into the address: travel from today,
            // plus the five active statuses joined by +.
            Assert.Contains($"filterBy=travelDateFrom={today},status=Incomplete+PendingPayment+OnTrip+CollectDetails+DataCaptured", Address(Navigation.Uri));
            Assert.Equal(new[] { "ACME-115", "ACME-112", "ACME-114", "ACME-116", "ACME-117", "ACME-113" }, AgentReferences(page));
        }, Wait);
        // The first date input, travel-from, must show the same default that was written to the
        // address.
        Assert.Equal(today, page.FindAll("input[type=date]")[0].GetAttribute("value"));

        // The first click sorts ascending by agent reference and the second switches to
        // descending. After that, the six default rows must come back in reverse reference order.
        Click(page, () => page.FindAll("th button").First(b => b.TextContent.Contains("Agent Reference")));
        page.WaitForAssertion(() =>
        {
            Assert.Contains("sortBy=AgentReferenceNumber&sortDirection=Asc", Navigation.Uri);
            Assert.Contains(page.FindAll("th button"), b => b.TextContent.Contains("Agent Reference"));
        }, Wait);
        Click(page, () => page.FindAll("th button").First(b => b.TextContent.Contains("Agent Reference")));
        page.WaitForAssertion(() =>
        {
            Assert.Contains("sortBy=AgentReferenceNumber&sortDirection=Desc", Navigation.Uri);
            Assert.Equal(new[] { "ACME-117", "ACME-116", "ACME-115", "ACME-114", "ACME-113", "ACME-112" }, AgentReferences(page));
        }, Wait);

        // The row link must be a bare details route with no query string, so following it leaves
        // the list's filters behind, as the final EndsWith confirms.
        var details = page.Find("tbody tr a").GetAttribute("href");
        Assert.Matches("^/agent/booking/b-[0-9]+$", details);
        Navigation.NavigateTo(details);
        page.WaitForAssertion(() => Assert.Contains("Booking Made By", page.Markup), Wait);
        Assert.EndsWith(details, Navigation.Uri);
    }

    [Fact]
    public async Task FiltersSortAndSearchAreReadBackFromTheAddressAndWrittenBackUnchanged()
    {
        await SignInAs(Agent);
        // The window runs from five days back to 25 days ahead. It is wide enough to take in both
        // a booking 20 days out and a Draft dated in the past.
        var from = DateTime.Now.Date.AddDays(-5).ToString("yyyy-MM-dd");
        var to = DateTime.Now.Date.AddDays(25).ToString("yyyy-MM-dd");
        var filters = $"filterBy=travelDateFrom={from},travelDateTo={to},status=Draft+Pending+Incomplete";
        var sort = "sortBy=TravelDate&sortDirection=Desc";

        // The address is opened encoded, in the same form the page writes, together with a sort
        // and a partial search term. Every control is then expected to be filled back from it.
        var page = Open($"/agent/bookings?filterBy=travelDateFrom%3D{from}%2CtravelDateTo%3D{to}%2Cstatus%3DDraft%2BPending%2BIncomplete&{sort}&searchTerm=ACME-1");

        page.WaitForAssertion(() => Assert.Equal(new[] { "ACME-113", "ACME-102", "ACME-112", "ACME-101", "ACME-107" }, AgentReferences(page)), Wait);
        Assert.Equal(new[] { from, to }, page.FindAll("input[type=date]").Select(i => i.GetAttribute("value")));
        Assert.Equal("ACME-1", page.Find("input[placeholder=Search]").GetAttribute("value"));
        // The multi-select toggle joins the chosen statuses with a comma and a space, in the order
        // they appear in the query.
        Assert.Equal("Draft, Pending, Incomplete", page.Find(".multi-select-dropdown__toggle").TextContent);

        // Pressing Filter with nothing changed moves to page 1 and must write filters, sort and
        // search back exactly as they were read.
        Click(page, () => Button(page, "Filter"));

        page.WaitForAssertion(() => Assert.Contains("page=1", Navigation.Uri), Wait);
        Assert.Contains(filters, Address(Navigation.Uri));
        Assert.Contains(sort, Navigation.Uri);
        Assert.Contains("searchTerm=ACME-1", Navigation.Uri);
    }

    [Fact]
    public async Task J7_ConfirmingTheSelectedBookingsShowsTheBannerAndRefreshesTheTable()
    {
        await SignInAs(Agent);
        var banners = new List<string>();
        // Every banner message raised through the service is recorded, so the success message can
        // be checked by its text rather than by markup.
        Api<IEvberelBannerService>().BannerRequested += (_, request) => banners.Add(request.Request.Message);
        // The filter keeps Pending bookings only, so a single seeded row is expected.
        var page = Open("/agent/bookings?filterBy=status%3DPending");
        page.WaitForAssertion(() => Assert.Equal(new[] { "ACME-102" }, AgentReferences(page)), Wait);

        SelectRow(page, "ACME-102");
        page.WaitForAssertion(() => Assert.False(Button(page, "Confirm Selected Bookings").HasAttribute("disabled")), Wait);
        // Disabled as soon as it is pressed, so a second press can't send the same bookings again.
        await page.InvokeAsync(() =>
        {
            // The click task is discarded so the disabled state can be checked in the same
            // dispatcher turn, before the confirm call has completed.
            _ = Button(page, "Confirm Selected Bookings").ClickAsync(new MouseEventArgs());
            Assert.True(Button(page, "Confirm Selected Bookings").HasAttribute("disabled"));
        });

        // After success the table reloads with the same Pending filter. The confirmed booking is
        // no longer Pending, so no rows remain.
        page.WaitForAssertion(() =>
        {
            Assert.Contains("Bookings confirmed", banners);
            Assert.Empty(AgentReferences(page));
        }, Wait);
    }

    [Fact]
    public async Task AFailingConfirmReachesTheErrorModalWithALinkToTheEditor()
    {
        // The id is looked up before the page is opened because the error modal links the refused
        // booking by id.
        var id = await BookingId("ACME-107");
        var page = Open("/agent/bookings?filterBy=status%3DDraft%2BPending");
        page.WaitForAssertion(() => Assert.Equal(new[] { "ACME-107", "ACME-101", "ACME-102" }, AgentReferences(page)), Wait);

        // Only the past-dated draft is selected, so the modal's tally should read 0 of 1.
        SelectRow(page, "ACME-107");
        page.WaitForAssertion(() => Assert.False(Button(page, "Confirm Selected Bookings").HasAttribute("disabled")), Wait);
        Click(page, () => Button(page, "Confirm Selected Bookings"));

        page.WaitForAssertion(() =>
        {
            var modal = page.Find(".evberel-modal");
            Assert.Contains("0/1 bookings successfully confirmed. 1 bookings could not be confirmed.", modal.TextContent);
            Assert.Equal($"/bookings/edit/{id}", modal.QuerySelector("a").GetAttribute("href"));
        }, Wait);
    }

    [Fact]
    public async Task J8_DetailsShowTheBookingAndEditMovesAConfirmedPendingBookingIntoTheEditor()
    {
        var id = await BookingId("ACME-104");
        var page = Open($"/agent/booking/{id}");

        page.WaitForAssertion(() => Assert.Contains("Booking Made By", page.Markup), Wait);
        var text = page.Find("main").TextContent;
        foreach (var expected in new[] { "ACME-104", "CONFIRMED PENDING", "Alex Agent", "Mia", "Wilson", "mia@guest.test", "City Pass - Adult" })
            Assert.Contains(expected, text);
        Assert.Equal("/business-profile/te-acme", page.FindAll("main a").First(a => a.TextContent == "Acme Travel").GetAttribute("href"));

        // Pressing Edit does more than navigate: it also changes the stored status. That is why
        // the API is queried afterwards, and what was ConfirmedPending must now report
        // ContractorConfirmed.
        Click(page, () => Button(page, "Edit"));

        page.WaitForAssertion(() => Assert.EndsWith($"/bookings/edit/{id}", Navigation.Uri), Wait);
        Assert.Equal(BookingStatus.ContractorConfirmed, (await Api<IAgentBookingDetailsApi>().GetBookingDetails(id)).Result.Status);
    }

    [Fact]
    public async Task J9_PrintConfirmationOpensThePrintRouteWhichShowsTheSummaryAndPrints()
    {
        var id = await BookingId("ACME-103");
        var page = Open($"/agent/booking/{id}");
        page.WaitForAssertion(() => Assert.Contains("Booking Made By", page.Markup), Wait);
        var print = page.FindAll("a").Single(a => a.TextContent.Contains("Print Confirmation"));
        // A target of _blank matters only in a browser. Here the href is followed inside the same
        // rendered App, within InvokeAsync, because it changes navigation state.
        Assert.Equal("_blank", print.GetAttribute("target"));

        await page.InvokeAsync(() => Navigation.NavigateTo(print.GetAttribute("href")));

        page.WaitForAssertion(() =>
        {
            Assert.Contains("Emma Jones", page.Markup);
            Assert.Contains("Ava Jones", page.Markup);
            Assert.Contains("Morning Sailing", page.Markup);
        }, Wait);
        // The page prints a moment after its last render, so no render follows to wake WaitForAssertion.
        Assert.True(SpinWait.SpinUntil(() => JSInterop.Invocations["print"].Any(), Wait));
    }

    [Fact]
    public async Task J10_TheAuditViewFiltersByOperationAndShowsTheDetails()
    {
        var id = await BookingId("ACME-103");
        var page = Open($"/agent/booking/{id}");
        page.WaitForAssertion(() => Assert.Contains("Booking Made By", page.Markup), Wait);

        Click(page, () => Button(page, "View Audit"));
        // This booking has two audit entries, and opening the audit view adds page=1 to the
        // address.
        page.WaitForAssertion(() => Assert.Contains("2 Results", page.Markup), Wait);
        Assert.EndsWith("?page=1", Navigation.Uri);

        // FILTER runs the same search as Enter: nobody called Sam changed this booking.
        Do(page, () => page.Find("input[placeholder='User']"), e => e.ChangeAsync(new ChangeEventArgs { Value = "Sam" }));
        Click(page, () => Button(page, "Filter"));
        page.WaitForAssertion(() => Assert.Contains("0 Results", page.Markup), Wait);
        Do(page, () => page.Find("input[placeholder='User']"), e => e.ChangeAsync(new ChangeEventArgs { Value = "" }));
        Click(page, () => Button(page, "Filter"));
        page.WaitForAssertion(() => Assert.Contains("2 Results", page.Markup), Wait);

        // Ticking the Confirm Booking operation narrows the two entries to one. "1 Result" is
        // checked by Contains, so "1 Results" would also pass.
        Do(page, () => page.FindAll("label").First(l => l.TextContent.Trim() == "Confirm Booking").QuerySelector("input"),
            e => e.ChangeAsync(new ChangeEventArgs { Value = true }));
        page.WaitForAssertion(() => Assert.Contains("1 Result", page.Markup), Wait);

        // After filtering, exactly one Details button remains. It opens the entry in a modal,
        // whose text must include the total.
        Click(page, () => page.FindAll("td button").Single(b => b.TextContent.Trim() == "Details"));
        page.WaitForAssertion(() => Assert.Contains("Total 194.00", page.Find(".evberel-modal").TextContent), Wait);
    }
}
