/*
 * Exercises the portal's general pages and the shared modal and banner services through the
 * rendered App under bUnit. Page tests open a route, wait for the markup or the navigation address
 * to settle, then click or navigate on. The invoice tests also call BookingService directly, so
 * the page can be compared with what the back end returns and refusals can be checked without the
 * UI. The last two tests drive the modal and banner services inside the renderer's dispatcher with
 * InvokeAsync and await the returned tasks. They check which results come back cancelled when
 * requests replace or follow one another, and how long a timed banner stays open.
 */
using System.Diagnostics;
using AngleSharp.Dom;
using Evberel.ChannelPortal.Client;
using Evberel.ChannelPortal.Client.State.Booking;
using Evberel.ChannelPortal.Components.Client;
using Evberel.ChannelPortal.Components.Shared;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Microsoft.AspNetCore.Components.Web;

namespace Evberel.ChannelPortal.Tests;

/// <summary>
/// Jobs J39-J44: upcoming invoices, the home page, the corporate pages, not found, the storybook and the layout; and the
/// modal and banner services of the component library as App renders their providers.
/// </summary>
public class PagesTests : PortalTest
{
    /// <summary>
    /// A signed-in user without the invoice role. It is used to check that invoices are refused and
    /// that the sidebar shrinks.
    /// </summary>
    private const string BookingManager = "bea@acme.test";

    /// <summary>
    /// Returns the first element within the selector whose trimmed text matches exactly, case
    /// included. The selector can scope the search, for example to buttons inside the modal
    /// provider.
    /// </summary>
    private static IElement Button(IRenderedComponent<App> page, string selector, string text) =>
        page.FindAll(selector).First(b => b.TextContent.Trim() == text);

    [Fact]
    public async Task J39_UpcomingInvoicesListTheNextRunsBookingsUnderItsDate()
    {
        await SignInAs(Agent);
        // Expected references come from the API, called as the same agent. Both sides are sorted
        // because the test compares sets, not the page's order. PageSize 50 assumes every due
        // booking fits on one page.
        var due = (await Api<BookingService>().SearchAgentUpcomingInvoices(new BookingSearchRequest { Page = 1, PageSize = 50 })).Content
            .Select(b => b.AgentReferenceNumber).Order();
        var page = Open("/invoices");

        // The page opens on what the back end counts as due.
        page.WaitForAssertion(() =>
        {
            Assert.Contains("Next invoice run: ", page.Find(".account-page-title").TextContent);
            Assert.Equal(due, page.FindAll("tbody tr").Select(r => r.QuerySelectorAll("td")[2].TextContent.Trim()).Order());
        }, Wait);
    }

    [Fact]
    public async Task UpcomingInvoicesHoldOnlyTheCallersConfirmedBookingsNotYetInABatch()
    {
        await SignInAs(Agent);
        // Called directly so the set of seeded bookings counted as due is fixed independently of
        // the page.
        var result = await Api<BookingService>().SearchAgentUpcomingInvoices(new BookingSearchRequest { Page = 1, PageSize = 50 });
        var references = result.Content.Select(b => b.AgentReferenceNumber).ToList();

        Assert.DoesNotContain("ACME-103", references); // Confirmed, not yet in a status the run takes
        Assert.Contains("ACME-114", references);     // Pending Payment
        Assert.DoesNotContain("ACME-101", references); // Draft
        Assert.DoesNotContain("ACME-108", references); // already in batch INV-0001
        Assert.DoesNotContain("GLB-201", references);  // another agent's
    }

    [Fact]
    public async Task UpcomingInvoicesAreRefusedToAnAgentWithoutTheInvoiceRole()
    {
        await SignInAs(BookingManager);
        // Without the role, the service call returns null rather than throwing. The page then
        // redirects to sign-in, carrying its own path encoded as redirectUrl.
        Assert.Null(await Api<BookingService>().SearchAgentUpcomingInvoices(new BookingSearchRequest { Page = 1, PageSize = 10 }));

        var page = Open("/invoices");
        page.WaitForAssertion(() => Assert.Contains("/sign-in?redirectUrl=%2Finvoices", Navigation.Uri), Wait);
    }

    [Fact]
    public void J40_TheHomePageRendersTheServersLayoutAndItsFaqOpens()
    {
        // Opened without signing in, so the home page must render for an anonymous visitor.
        var page = Open("/");
        page.WaitForAssertion(() =>
        {
            Assert.Equal("Welcome", page.Find("h2").TextContent);                      // HTML block
            Assert.Equal("Getting started", page.Find("h3").TextContent);              // Markdown block
            Assert.Equal(4, page.FindAll("img[src^='data:image/svg']").Count);         // two banners, the image, the partner logo
            Assert.NotNull(page.Find("a[href='/corporate/about-us']"));               // footer link
        }, Wait);

        // bUnit's synchronous Click raises the header's handler. The wait then covers the
        // re-render that adds the open class.
        page.FindAll(".accordion__header")[0].Click();
        page.WaitForAssertion(() => Assert.Contains("held for", page.Find(".animated-expander--open").TextContent), Wait);
    }

    [Fact]
    public void J41_CorporatePagesShowTheirHeadingAndTitleAndTheirScopesMetadataInTheHead()
    {
        // HeadOutlet is rendered as a second root, once, and watched across every navigation that
        // follows, because title and meta tags land there rather than in App's markup.
        var head = Render<HeadOutlet>();
        var page = Open("/corporate/about-us");
        var pages = new (string Path, string Scope, string Title, string Heading)[]
        {
            ("/corporate/about-us", "AboutUs", "About Us", "About Us"),
            ("/corporate/contact-us", "ContactUs", "Contact Us", "Contact Us"),
            ("/corporate/cookies", "Cookies", "Cookies", "Cookies Policy"),
            ("/corporate/help", "Help", "Help", "Help & FAQ"),
            ("/corporate/privacy", "Privacy", "Privacy", "Privacy Policy"),
            ("/corporate/terms", "Terms", "Terms & Conditions", "Terms & Conditions")
        };
        // A single App instance is reused and each path is reached by navigation. This proves the
        // head updates on a route change, not only on first render.
        foreach (var corporate in pages)
        {
            Navigation.NavigateTo(corporate.Path);
            page.WaitForAssertion(() => Assert.Equal(corporate.Heading, page.Find("h1").TextContent), Wait);
            // The head is another root component: it is watched for its own renders.
            head.WaitForAssertion(() =>
            {
                // The title follows the visible title, while og:title carries the scope name.
                // Cookies shows that the heading can differ from both.
                Assert.Equal($"{corporate.Title} - Channel Portal", head.Find("title").TextContent);
                Assert.Equal($"Channel Portal - {corporate.Scope}", head.Find("meta[property='og:title']").GetAttribute("content"));
            }, Wait);
        }
    }

    [Fact]
    public void J42_NotFoundAndUnknownAddressesOfferTheWayHome()
    {
        var page = Open("/not-found");
        page.WaitForAssertion(() =>
        {
            Assert.Contains("Page Not Found", page.Markup);
            Assert.Equal("Home", page.Find("a[href='/']").TextContent);
        }, Wait);

        // An unknown path reaches the fallback, whose text and link label differ from the explicit
        // not-found route.
        Navigation.NavigateTo("/no/such/place");
        page.WaitForAssertion(() =>
        {
            Assert.Contains("Sorry, there's nothing at this address.", page.Markup);
            Assert.Equal("Go Home", page.Find("a[href='/']").TextContent);
        }, Wait);
    }

    [Fact]
    public void J43_TheStorybooksModalsAndBannersOpenAndClose()
    {
        var page = Open("/storybook");
        page.WaitForAssertion(() => Assert.Contains("Story Book", page.Markup), Wait);

        Button(page, "button", "Open Action Modal").Click();
        page.WaitForAssertion(() => Assert.Contains("Awesome modal content", page.Find("[data-context=evberel-modal-provider]").TextContent), Wait);
        Button(page, "[data-context=evberel-modal-provider] button", "Right On!").Click();
        // An empty provider means no modal is left after its action button was pressed.
        page.WaitForAssertion(() => Assert.Empty(page.Find("[data-context=evberel-modal-provider]").Children), Wait);

        // A double click closes the banner once, and the page keeps what was chosen on it.
        Click(page, () => page.FindAll(".advanced-dropdown__custom-select__option")[1]);
        // A dropdown option is chosen first to create page state that must survive the banner
        // closing.
        page.WaitForAssertion(() => Assert.StartsWith("Demi Dingo", page.Find(".advanced-dropdown__custom-select__placeholder").TextContent.Trim()), Wait);
        Button(page, "button", "Open Error Banner").Click();
        page.WaitForAssertion(() => Assert.Contains("Snap.", page.Find("[data-context=evberel-banner-provider]").TextContent), Wait);
        Do(page, () => page.Find(".banner"), async banner =>
        {
            await banner.ClickAsync(new MouseEventArgs());
            await banner.ClickAsync(new MouseEventArgs());
        });
        page.WaitForAssertion(() => Assert.Empty(page.Find("[data-context=evberel-banner-provider]").Children), Wait);
        // This is checked without waiting, so the selection must still be there once the banner's
        // renders have finished.
        Assert.StartsWith("Demi Dingo", page.Find(".advanced-dropdown__custom-select__placeholder").TextContent.Trim());
    }

    /// <summary>
    /// Each row pairs a user with the expected sidebar link texts in order, joined by |. Missing,
    /// extra or reordered menus all fail the single Equal.
    /// </summary>
    [Theory]
    [InlineData(Agent, "Bookings|Upcoming Invoices|Business Profile")]
    [InlineData(BookingManager, "Bookings|Business Profile")]
    [InlineData(Seller, "Sales Bookings|Invoice Batches|Manage Agents|Business Profile")]
    public async Task TheSidebarShowsOnlyTheMenusTheUserMayUse(string user, string menus)
    {
        await SignInAs(user);
        var page = Open("/account/settings");

        // The settings page is opened because its layout shows the sidebar for whichever user is
        // signed in.
        page.WaitForAssertion(() => Assert.Equal(menus, string.Join("|", page.FindAll(".sidebar a").Select(a => a.TextContent.Trim()))), Wait);
    }

    [Fact]
    public async Task J44_TheLayoutShowsTheUserBreadcrumbsActionsAndFooterAndItsButtonsLeadOn()
    {
        await SignInAs(Agent);
        var page = Open("/agent/bookings");
        page.WaitForAssertion(() =>
        {
            Assert.Contains("Alex Agent", page.Find(".header").TextContent);
            Assert.Equal("Bookings", page.Find(".navigation-actions .breadcrumb").TextContent);
            Assert.Contains("New Booking", page.Find(".navigation-actions").TextContent);
            Assert.Contains("Terms and Conditions", page.Find("footer").TextContent);
            Assert.NotEmpty(page.FindAll("table a"));
        }, Wait);

        // Following the first row's link reaches a details page, where the Bookings breadcrumb
        // becomes a link back.
        Navigation.NavigateTo(page.FindAll("table a")[0].GetAttribute("href"));
        page.WaitForAssertion(() => Assert.Equal("Bookings", page.Find(".navigation-actions .breadcrumb a").TextContent), Wait);

        // The header icons are taken by position: the first leads to account settings and the
        // second to sign-in.
        page.FindAll(".header .icon-button")[0].Click();
        page.WaitForAssertion(() => Assert.EndsWith("/account/settings", Navigation.Uri), Wait);
        page.FindAll(".header .icon-button")[1].Click();
        page.WaitForAssertion(() => Assert.EndsWith("/sign-in", Navigation.Uri), Wait);
    }

    [Fact]
    public async Task AModalOpenedThroughTheServiceClosesWithItsResult()
    {
        var page = Open("/corporate/help");
        page.WaitForAssertion(() => Assert.NotNull(page.Find("h1")), Wait);

        var modals = Api<IEvberelModalService>();
        // Builds an ActionModal request. Its dictionary supplies the modal's Title and ActionText
        // parameters, and the button text is the given action.
        ModalRequest Ask(string action) => new(typeof(ActionModal), null, false, true, new Dictionary<string, object> { { "Title", "Sure?" }, { "ActionText", action } });

        // The caller opens its next modal as soon as the answer comes: that one stays, until a modal opened over it
        // ends it as cancelled.
        Task<ModalResult> opened = null, next = null;
        // Opens the second modal in the same continuation that receives the first answer, so the
        // provider gets it while the first is still closing.
        async Task<ModalResult> AskTwice()
        {
            var answer = await modals.Open(Ask("Yes"));
            next = modals.Open(Ask("Next"));
            return answer;
        }
        // Service calls run through InvokeAsync because they change rendered state, which belongs
        // to the renderer's dispatcher.
        await page.InvokeAsync(() => { opened = AskTwice(); });
        // The click sits inside WaitForAssertion so it is retried until the Yes button has
        // rendered; Button throws until then.
        page.WaitForAssertion(() => Button(page, "[data-context=evberel-modal-provider] button", "Yes").Click(), Wait);
        Assert.Equal(new ModalResult(true, false), await opened.WaitAsync(Wait));
        await page.InvokeAsync(() => { opened = modals.Open(Ask("Last")); });
        // Opening Last over Next ends Next with ModalResult(null, true), while Last itself stays
        // open until its button is pressed.
        Assert.Equal(new ModalResult(null, true), await next.WaitAsync(Wait));

        page.WaitForAssertion(() => Button(page, "[data-context=evberel-modal-provider] button", "Last").Click(), Wait);
        Assert.Equal(new ModalResult(true, false), await opened.WaitAsync(Wait));
        // Once Last answers, the provider must be empty, so no earlier modal reappears from
        // underneath.
        page.WaitForAssertion(() => Assert.Empty(page.Find("[data-context=evberel-modal-provider]").Children), Wait);
    }

    [Fact]
    public async Task ABannerThroughTheServiceTimesOutAfterItsOwnTimeEvenWhenItReplacedOrFollowedAnother()
    {
        var page = Open("/corporate/help");
        page.WaitForAssertion(() => Assert.NotNull(page.Find("h1")), Wait);
        var banners = Api<IEvberelBannerService>();

        // The clock starts before the banners are opened, so the elapsed time covers Second's
        // whole life.
        var clock = Stopwatch.StartNew();
        Task<BannerResult> first = null, second = null;
        await page.InvokeAsync(() =>
        {
            first = banners.Open(new BannerRequest("First", BannerVariant.Information, 200));
            second = banners.Open(new BannerRequest("Second", BannerVariant.Success, 1500));
        });
        page.WaitForAssertion(() => Assert.Contains("Second", page.Find("[data-context=evberel-banner-provider]").TextContent), Wait);
        // Second replaces First, so First's task is already complete and cancelled. WaitAsync with
        // a zero timeout throws if it were still pending.
        Assert.True((await first.WaitAsync(TimeSpan.Zero)).Cancelled);

        await second.WaitAsync(Wait);
        // Second was given 1500 ms. The 1400 threshold allows 100 ms of slack and still proves it
        // outlived First's 200 ms.
        Assert.True(clock.ElapsedMilliseconds >= 1400, $"closed after {clock.ElapsedMilliseconds} ms");

        // One opened while the closed one fades out is not taken away with it.
        Task<BannerResult> third = null;
        // Third opens right after Second's task completes, while Second may still be fading out.
        // After 300 ms it must still be shown.
        await page.InvokeAsync(() => { third = banners.Open(new BannerRequest("Third", BannerVariant.Success, 1000)); });
        await Task.Delay(300);
        Assert.Contains("Third", page.Find("[data-context=evberel-banner-provider]").TextContent);
        await third.WaitAsync(Wait);
        page.WaitForAssertion(() => Assert.Empty(page.Find("[data-context=evberel-banner-provider]").Children), Wait);

        // One the caller opens as soon as its own closes by hand stays too.
        Task<BannerResult> next = null;
        async Task OneAfterAnother()
        {
            // Both of these banners are given a time of 0 and are closed by clicking them.
            await banners.Open(new BannerRequest("Fourth", BannerVariant.Information, 0));
            next = banners.Open(new BannerRequest("Next", BannerVariant.Success, 0));
        }
        await page.InvokeAsync(() => { _ = OneAfterAnother(); });
        page.WaitForAssertion(() => Assert.Contains("Fourth", page.Find("[data-context=evberel-banner-provider]").TextContent), Wait);
        page.Find(".banner").Click();
        // The fixed delay lets Next render and gives a removal time to happen. Next must still be
        // shown afterwards, after Fourth was closed by hand.
        await Task.Delay(300);
        Assert.Contains("Next", page.Find("[data-context=evberel-banner-provider]").TextContent);
        page.Find(".banner").Click();
        // Closing Next by hand reports it as cancelled, the same flag a replaced banner gets.
        Assert.True((await next.WaitAsync(Wait)).Cancelled);
    }
}
