/*
 * Tests the seller's sales pages: booking search, CSV export, booking details and invoice batches.
 * The constructor adds MarkRecorder to the "API" HTTP client. MarkRecorder logs the path and body
 * of every request to mark batches and of every batch header load into _markRequests. OpenAs signs
 * in and subscribes to banner requests before opening a page, so banners raised during loading
 * land in _banners in order. BothBatches builds on OpenAs to reach the batch list with both seeded
 * batches visible. Tests then assert table columns, the address, the JavaScript download call and
 * the recorded requests.
 */
using System.Text;
using AngleSharp.Dom;
using Evberel.ChannelPortal.Client;
using Evberel.ChannelPortal.Components.Shared;
using Evberel.ChannelPortal.Server;
using Evberel.ChannelPortal.ViewModel.Shared.Api;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Http;

namespace Evberel.ChannelPortal.Tests;

/// <summary>
/// Jobs J25-J30: the sales booking list, CSV export, sales booking details and the invoice batches, as the seeded seller.
/// Seeded batches: INV-0001 (Sent; ACME-108, ACME-109) and INV-0002 (Paid; ACME-110, ACME-111).
/// </summary>
public class SalesTests : PortalTest
{
    /// <summary>
    /// Filled by MarkRecorder, which appends under a lock on the list. Each test class instance
    /// starts with an empty list.
    /// </summary>
    private readonly List<(string Path, string Body)> _markRequests = new();
    /// <summary>
    /// Only filled after OpenAs has subscribed to the banner service.
    /// </summary>
    private readonly List<string> _banners = new();

    public SalesTests()
    {
        // Records what the page sends to mark batches, and its loads of one batch's header, behind TokenHandler on the "API" client.
        Services.Configure<HttpClientFactoryOptions>("API", o => o.HttpMessageHandlerBuilderActions.Add(b => b.AdditionalHandlers.Add(new MarkRecorder(_markRequests))));
    }

    /// <summary>
    /// Records matching requests, then always forwards them unchanged to the next handler.
    /// </summary>
    private sealed class MarkRecorder(List<(string, string)> requests) : DelegatingHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // "/MarkBatch" matches both MarkBatchAsPaid and MarkBatchAsWaitingPayment. A request
            // with no content is recorded with an empty body.
            if (request.RequestUri!.AbsolutePath.Contains("/MarkBatch") || request.RequestUri.AbsolutePath.EndsWith("/BatchInformationByBatchId"))
            {
                var body = request.Content is null ? "" : await request.Content.ReadAsStringAsync(cancellationToken);
                lock (requests) requests.Add((request.RequestUri.AbsolutePath, body));
            }
            return await base.SendAsync(request, cancellationToken);
        }
    }

    /// <summary>
    /// The subscription is added before Open, so banners raised while the first page loads are
    /// caught too. Each call adds another handler.
    /// </summary>
    private async Task<IRenderedComponent<App>> OpenAs(string email, string address)
    {
        await SignInAs(email);
        Api<IEvberelBannerService>().BannerRequested += (_, request) => _banners.Add(request.Request.Message);
        return Open(address);
    }


    /// <summary>
    /// Sets a checkbox by firing a change event with the value true, through the shared Do helper.
    /// </summary>
    private static void Check(IRenderedComponent<App> page, Func<IElement> find) => Do(page, find, e => e.ChangeAsync(new ChangeEventArgs { Value = true }));

    /// <summary>
    /// Compares case-insensitively. Last picks the final match in document order when a label
    /// appears in more than one place.
    /// </summary>
    private static IElement Button(IRenderedComponent<App> page, string text) =>
        page.FindAll("button").Last(b => b.TextContent.Trim().Equals(text, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// The index is zero-based. A row with fewer cells than that throws.
    /// </summary>
    private static List<string> Column(IRenderedComponent<App> page, int index) =>
        page.FindAll("tbody tr").Select(r => r.QuerySelectorAll("td")[index].TextContent.Trim()).ToList();

    /// <summary>
    /// Single requires exactly one body row containing the text.
    /// </summary>
    private static IElement Row(IRenderedComponent<App> page, string text) => page.FindAll("tbody tr").Single(r => r.TextContent.Contains(text));

    /// <summary>
    /// Single throws unless the sales search finds exactly one booking for the reference.
    /// </summary>
    private async Task<string> SalesBookingId(string agentReference)
    {
        var found = await Api<ISalesBookingDetailsApi>().SearchBookings(new BookingSearchRequest { Page = 1, PageSize = 10, SearchPattern = agentReference });
        return found.Result.Content.Single().Id;
    }

    /// <summary>The batch list with both seeded batches shown: the Paid status added to the default Sent filter.</summary>
    private async Task<IRenderedComponent<App>> BothBatches(string email = Seller)
    {
        // By default only Sent batches are listed. Paid is then ticked in the status dropdown and
        // Filter is applied.
        var page = await OpenAs(email, "/sales/invoicebatches");
        page.WaitForAssertion(() => Assert.Equal(new[] { "INV-0001" }, Column(page, 1)), Wait);
        Click(page, () => page.Find(".multi-select-dropdown__toggle"));
        Check(page, () => page.FindAll(".multi-select-dropdown__option").Single(o => o.TextContent.Trim() == "Paid").QuerySelector("input"));
        Click(page, () => Button(page, "Filter"));
        page.WaitForAssertion(() => Assert.Equal(new[] { "INV-0001", "INV-0002" }, Column(page, 1)), Wait);
        return page;
    }

    /// <summary>
    /// The Draft filter lists bookings from more than one agent. In each row the first link goes to
    /// the sales booking, and the agent's name links to its business profile.
    /// </summary>
    [Fact]
    public async Task J25_TheSalesListShowsEveryAgentsBookingsWithTheAgentLinkedToItsProfile()
    {
        var page = await OpenAs(Seller, "/sales/bookings?filterBy=status%3DDraft");

        page.WaitForAssertion(() => Assert.Equal(new[] { "ACME-107", "ACME-101", "GLB-201" }, Column(page, 2)), Wait);
        var globe = Row(page, "GLB-201");
        Assert.Equal("/business-profile/te-globe", globe.QuerySelectorAll("a").Single(a => a.TextContent == "Globe Holidays").GetAttribute("href"));
        Assert.Equal($"/sales/booking/{await SalesBookingId("GLB-201")}", globe.QuerySelector("a").GetAttribute("href"));
    }

    /// <summary>
    /// 11 bookings match, and the page shows only 10 of them. The export must still contain all 11.
    /// </summary>
    [Fact]
    public async Task J26_ExportDownloadsTheWholeFilteredSearchAsCsvNotJustThePageOnScreen()
    {
        var page = await OpenAs(Seller, "/sales/bookings?filterBy=status%3DDraft%2BPending%2BConfirmed%2BPaid%2BWaitingPayment%2BIncomplete");
        page.WaitForAssertion(() => Assert.Equal(10, Column(page, 2).Count), Wait);
        page.WaitForAssertion(() => Assert.Contains("(1-10 of 11)", page.Markup), Wait);

        Click(page, () => Button(page, "Export Bookings As Csv"));

        // The download goes through the JavaScript function BlazorDownloadFile. Argument 0 is the
        // file name with today's date, and argument 2 is the UTF-8 bytes of the CSV.
        page.WaitForAssertion(() => Assert.NotEmpty(JSInterop.Invocations["BlazorDownloadFile"]), Wait);
        var download = JSInterop.Invocations["BlazorDownloadFile"].Single().Arguments;
        Assert.Equal($"SalesBooking_{DateTime.Now:yyyy-MM-dd}.csv", download[0]);
        // The trailing newline is trimmed, so the split does not end with an empty line.
        var lines = Encoding.UTF8.GetString((byte[])download[2]).TrimEnd('\n').Split('\n');
        Assert.StartsWith("Booking Number,Agent Reference,Agent,Travel Date,Status", lines[0]);
        // Column 1 of each data row is the agent reference, with its quotes stripped.
        Assert.Equal(new[] { "ACME-110", "ACME-111", "ACME-108", "ACME-109", "ACME-107", "ACME-101", "ACME-112", "ACME-103", "GLB-201", "ACME-102", "ACME-113" },
            lines.Skip(1).Select(l => l.Split(',')[1].Trim('"')));
    }

    [Fact]
    public async Task J27_SalesDetailsOfferAuditPrintAndEditWhichOpensTheEditor()
    {
        await SignInAs(Seller);
        var id = await SalesBookingId("ACME-103");
        var page = Open($"/sales/booking/{id}");
        page.WaitForAssertion(() => Assert.Contains("Booking Made By", page.Markup), Wait);
        Assert.Contains("Emma", page.Find("main").TextContent);
        Assert.Equal($"/sales/booking/{id}/print", page.FindAll("a").Single(a => a.TextContent.Contains("Print Confirmation")).GetAttribute("href"));

        Click(page, () => Button(page, "Audit View"));
        // The audit view of this booking shows two results.
        page.WaitForAssertion(() => Assert.Contains("2 Results", page.Markup), Wait);
        Click(page, () => Button(page, "Booking View"));
        page.WaitForAssertion(() => Assert.Contains("Booking Made By", page.Markup), Wait);

        Click(page, () => Button(page, "Edit"));
        // Edit opens the shared booking editor for the same id.
        page.WaitForAssertion(() => Assert.EndsWith($"/bookings/edit/{id}", Navigation.Uri), Wait);
    }

    /// <summary>
    /// Mark as Paid stays disabled until a batch is selected. The first click on the Batch Number
    /// header sorts ascending and writes that sort into the address; the second click reverses it.
    /// </summary>
    [Fact]
    public async Task J28_BatchesFilterBySortByColumnAndSelectionEnablesMarking()
    {
        var page = await BothBatches();
        Assert.True(Button(page, "Mark as Paid").HasAttribute("disabled"));

        Click(page, () => page.FindAll("th button").First(b => b.TextContent.Contains("Batch Number")));
        page.WaitForAssertion(() =>
        {
            Assert.Contains("sortBy=BatchNumber&sortDirection=Asc", Navigation.Uri);
            Assert.Equal(new[] { "INV-0001", "INV-0002" }, Column(page, 1));
        }, Wait);
        Click(page, () => page.FindAll("th button").First(b => b.TextContent.Contains("Batch Number")));
        page.WaitForAssertion(() => Assert.Equal(new[] { "INV-0002", "INV-0001" }, Column(page, 1)), Wait);

        Check(page, () => Row(page, "INV-0001").QuerySelector("input[type=checkbox]"));
        page.WaitForAssertion(() => Assert.False(Button(page, "Mark as Paid").HasAttribute("disabled")), Wait);
    }

    /// <summary>
    /// Marking the single selected Sent batch raises a per-batch banner and then a summary banner,
    /// in that order. The row then shows PAID.
    /// </summary>
    [Fact]
    public async Task J29_MarkingTheSelectedSentBatchPaidShowsTheBannersAndReloads()
    {
        var page = await BothBatches();
        Check(page, () => Row(page, "INV-0001").QuerySelector("input[type=checkbox]"));

        Click(page, () => Button(page, "Mark as Paid"));

        page.WaitForAssertion(() =>
        {
            Assert.Contains("PAID", Row(page, "INV-0001").TextContent);
            Assert.Equal(new[] { "Successfully marked the batch as paid.", "Successfully marked 1 batches as paid" }, _banners);
        }, Wait);
    }

    /// <summary>
    /// The header checkbox selects both batches, but each button must send only the batch in the
    /// matching status. Mark as Paid sends only the Sent batch; Mark as Unpaid sends only the Paid
    /// one.
    /// </summary>
    [Theory]
    [InlineData("Mark as Paid", "/MarkBatchAsPaid", "INV-0001")]
    [InlineData("Mark as Unpaid", "/MarkBatchAsWaitingPayment", "INV-0002")]
    public async Task OnlySelectedBatchesOfTheRightStatusAreSent(string button, string path, string sent)
    {
        var page = await BothBatches();
        // Maps each batch number to the last segment of its link, which is the id sent in the
        // body.
        var ids = page.FindAll("tbody tr a").ToDictionary(a => a.TextContent.Trim(), a => a.GetAttribute("href").Split('/').Last());
        Do(page, () => page.Find("thead input[type=checkbox]"), e => e.ChangeAsync(new ChangeEventArgs { Value = true }));
        page.WaitForAssertion(() => Assert.False(Button(page, button).HasAttribute("disabled")), Wait);

        Click(page, () => Button(page, button));

        page.WaitForAssertion(() => Assert.Contains(_banners, b => b.StartsWith("Successfully marked 1 batches")), Wait);
        // Single also proves that the list page loaded no batch header.
        var request = Assert.Single(_markRequests);
        Assert.EndsWith(path, request.Path);
        // The body is a JSON array holding the one id string.
        Assert.Equal($"[\"{ids[sent]}\"]", request.Body);
    }

    [Fact]
    public async Task J29_ASellerWithoutThePermissionIsRefusedByTheBackEndAndSeesTheErrorBanner()
    {
        var store = Server.Services.GetRequiredService<Store>();
        // Adds a second user to the seller entity with the arguments shown. The back end then
        // refuses that user's request to mark a batch.
        store.AddUser(store.Entities.Single(e => e.IsSeller), "Ivy", "Viewer", "ivy@evmelia.test", Password, false, "bookings");
        var page = await BothBatches("ivy@evmelia.test");
        Check(page, () => Row(page, "INV-0001").QuerySelector("input[type=checkbox]"));

        Click(page, () => Button(page, "Mark as Paid"));

        page.WaitForAssertion(() => Assert.Equal(new[] { "You do not have permission to mark invoice batches as paid." }, _banners), Wait);
        // After the refusal the batch keeps its SENT status.
        Assert.Contains("SENT", Row(page, "INV-0001").TextContent);
    }

    [Fact]
    public async Task J30_OneBatchShowsItsHeaderAndBookingsAndMarksAllOrTheSelectedOnes()
    {
        var page = await BothBatches();
        var batch = page.FindAll("tbody tr a").Single(a => a.TextContent.Trim() == "INV-0002").GetAttribute("href");
        Navigation.NavigateTo(batch);
        // The batch page shows a header with the booking count and agent, and a row for each
        // booking in the batch.
        page.WaitForAssertion(() => Assert.Contains("Number of Bookings: 2", page.Markup), Wait);
        Assert.Contains("Agent: Acme Travel", page.Markup);
        Assert.Equal(new[] { "PAID", "PAID" }, Column(page, 4));
        // Each booking links to a sales booking page whose id starts with "b-".
        Assert.All(page.FindAll("tbody tr a"), a => Assert.StartsWith("/sales/booking/b-", a.GetAttribute("href")));

        // Mark all as Unpaid changes both bookings to WAITING PAYMENT.
        Click(page, () => Button(page, "Mark all as Unpaid"));
        page.WaitForAssertion(() => Assert.Equal(new[] { "WAITING PAYMENT", "WAITING PAYMENT" }, Column(page, 4)), Wait);
        Assert.Contains("Successfully marked the batch as waiting payment.", _banners);

        Check(page, () => Row(page, "ACME-110").QuerySelector("input[type=checkbox]"));
        // Last picks the Mark as Paid button inside main that comes latest in the markup.
        Click(page, () => page.FindAll("main button").Last(b => b.TextContent.Trim().Equals("Mark as Paid", StringComparison.OrdinalIgnoreCase)));
        // Only the selected booking becomes PAID; the other stays WAITING PAYMENT.
        page.WaitForAssertion(() => Assert.Equal("PAID", Row(page, "ACME-110").QuerySelectorAll("td")[4].TextContent.Trim()), Wait);
        Assert.Contains("Successfully update bookings.", _banners);
        Assert.Equal("WAITING PAYMENT", Row(page, "ACME-111").QuerySelectorAll("td")[4].TextContent.Trim());
    }

    /// <summary>
    /// A batch page that is left before it has loaded must not reload its header later, when
    /// batches are marked on the list.
    /// </summary>
    [Fact]
    public async Task J30_ABatchLeftWhileItLoadsIsNotReloadedWhenBatchesAreMarkedLater()
    {
        var page = await BothBatches();
        var batch = page.FindAll("tbody tr a").Single(a => a.TextContent.Trim() == "INV-0001").GetAttribute("href");
        // The batch is opened and left again before its bookings and header have loaded.
        await page.InvokeAsync(async () =>
        {
            Navigation.NavigateTo(batch);
            // Yields up to 100 times, until the batch page has added its "Invoice Batch"
            // breadcrumb, and then leaves at once.
            for (var i = 0; i < 100 && !Api<Client.Services.BreadcrumbsHandler>().List().Any(b => b.Key == "Invoice Batch"); i++)
            {
                await Task.Yield();
            }
            Navigation.NavigateTo("/sales/invoicebatches");
        });
        // Its header is still asked for; nothing on the page renders once it comes.
        for (var i = 0; i < 100 && _markRequests.Count == 0; i++)
        {
            // Waits up to about ten seconds for the batch header request to be recorded.
            await Task.Delay(100);
        }
        // Back on the list, the default Sent filter shows only INV-0001.
        page.WaitForAssertion(() => Assert.Equal(new[] { "INV-0001" }, Column(page, 1)), Wait);

        Check(page, () => Row(page, "INV-0001").QuerySelector("input[type=checkbox]"));
        Click(page, () => Button(page, "Mark as Paid"));

        page.WaitForAssertion(() => Assert.Contains("Successfully marked 1 batches as paid", _banners), Wait);
        // Only the one header load from the abandoned visit is recorded. Marking the batch did not
        // make the left page load its header again.
        Assert.Single(_markRequests, r => r.Path.EndsWith("/BatchInformationByBatchId"));
    }
}
