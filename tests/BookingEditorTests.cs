/*
 * Tests of the booking editor, most of them opening the seeded bookings named in the class summary
 * through the rendered App. They check the editor's markup, the navigated URI and, afterwards, the
 * booking as the API stores it. Helpers find elements by CSS and text. Change and Click take a
 * finder rather than an element, so the element is located when the action runs, after any
 * re-render. The last two tests skip the UI and call BasketService directly to check pricing and
 * price-change summaries.
 */
using AngleSharp.Dom;
using Evberel.ChannelPortal.Client;
using Evberel.ChannelPortal.Client.State.Basket;
using Evberel.ChannelPortal.ViewModel.Shared.Api;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace Evberel.ChannelPortal.Tests;

/// <summary>
/// Jobs J11-J20: the booking editor (/bookings/create, /bookings/edit/{id}) as the seeded agent. Seeded bookings used:
/// ACME-101 (Draft, 3 days out; Olivia: Harbour Cruise adult with one of two sailings held; Noah, born 2015: City Pass child),
/// ACME-102 (Pending; Liam: 2 City Pass adult recorded at 45.00, now 49.00), ACME-103 (Confirmed).
/// </summary>
public class BookingEditorTests : PortalTest
{

    /// <summary>
    /// Signs in as Agent and searches by agent reference; Single throws unless exactly one booking
    /// matches. The full booking is then loaded by id through Stored.
    /// </summary>
    private async Task<BookingDetails> Booking(string agentReference)
    {
        await SignInAs(Agent);
        var found = await Api<IAgentBookingDetailsApi>().SearchBookings(new BookingSearchRequest { Page = 1, PageSize = 10, SearchPattern = agentReference });
        return await Stored(found.Result.Content.Single().Id);
    }

    /// <summary>
    /// Reads the booking as the API holds it now, so a test sees what a save persisted rather than
    /// what the editor shows.
    /// </summary>
    private async Task<BookingDetails> Stored(string id) => (await Api<IAgentBookingDetailsApi>().GetBookingDetails(id)).Result;

    /// <summary>Opens the editor of a booking and waits until its guests show.</summary>
    private IRenderedComponent<App> Edit(BookingDetails booking)
    {
        var page = Open($"/bookings/edit/{booking.Id}");
        // Waiting for the first guest's first name means the booking has loaded before the test
        // acts on it.
        page.WaitForAssertion(() => Assert.Contains(booking.GuestBookingDetails[0].FirstName, page.Markup), Wait);
        return page;
    }


    private static void Change(IRenderedComponent<App> page, Func<IElement> find, string value) => Do(page, find, e => e.ChangeAsync(new ChangeEventArgs { Value = value }));

    /// <summary>
    /// Takes the last button inside within whose trimmed text equals text, ignoring case. An exact
    /// match keeps "Confirm" from matching longer labels. The last match favours a modal's button,
    /// rendered after the page's own, when both share a label.
    /// </summary>
    private static IElement Button(IRenderedComponent<App> page, string text, string within = "") =>
        page.FindAll($"{within} button").Last(b => b.TextContent.Trim().Equals(text, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// In the guest modal, input 0 is the primary-contact choice checked in J11; inputs 1 to 4 are
    /// the fields SaveGuest fills.
    /// </summary>
    private static IElement ModalInput(IRenderedComponent<App> page, int index) => page.FindAll(".evberel-modal input")[index];

    private static void ModalButton(IRenderedComponent<App> page, string text)
    {
        // The modal renders asynchronously, so the button is awaited first and then looked up
        // again for the click.
        page.WaitForAssertion(() => Button(page, text, ".evberel-modal"), Wait);
        Click(page, () => Button(page, text, ".evberel-modal"));
    }

    /// <summary>Fills the guest modal (first name, last name, birth date, e-mail) and presses Save.</summary>
    private static void SaveGuest(IRenderedComponent<App> page, string first, string last, DateTime born)
    {
        // This text appears only in the guest modal, so seeing it means the modal is open.
        page.WaitForAssertion(() => Assert.Contains("Make Primary Contact", page.Find(".evberel-modal").TextContent), Wait);
        Change(page, () => ModalInput(page, 1), first);
        Change(page, () => ModalInput(page, 2), last);
        // Date inputs take values in the yyyy-MM-dd form, e.g. 1980-05-01.
        Change(page, () => ModalInput(page, 3), born.ToString("yyyy-MM-dd"));
        Change(page, () => ModalInput(page, 4), $"{last.ToLowerInvariant()}@guest.test");
        Do(page, () => page.Find(".evberel-modal form"), f => f.SubmitAsync());
    }

    /// <summary>The buttons of a guest's header: 0 edit, 1 remove.</summary>
    private static IElement GuestButton(IRenderedComponent<App> page, string guest, int index) =>
        page.FindAll("div.d-flex.gap-3.py-2").Single(h => h.TextContent.Contains(guest)).QuerySelectorAll("button")[index];

    private static void ChooseProduct(IRenderedComponent<App> page, string product) =>
        Click(page, () => page.FindAll(".col-md-3 *").Last(e => e.TextContent.Trim() == product && e.Children.Length == 0));

    private static string Total(IRenderedComponent<App> page) =>
        page.FindAll(".justify-content-end.p-2.gap-5").Single().TextContent;

    /// <summary>
    /// For example "2 0" means the first guest has two product lines and the second none.
    /// </summary>
    private static string LineCounts(BookingDetails booking) => string.Join(" ", booking.GuestBookingDetails.Select(g => g.ProductDetails.Count));

    [Fact]
    public async Task J11_NewBookingAsksForThePrimaryGuestAndTheFirstSaveOpensTheEditor()
    {
        await SignInAs(Agent);
        var page = Open("/bookings/create");

        page.WaitForAssertion(() =>
        {
            // The first guest is preset as primary contact; the check accepts either a checked
            // attribute or the value True.
            Assert.True(ModalInput(page, 0).HasAttribute("checked") || ModalInput(page, 0).GetAttribute("value") == "True");
            Assert.Contains("Add New Booking", page.Markup);
            Assert.Contains("City Pass", page.Find(".col-md-3").TextContent);
        }, Wait);
        SaveGuest(page, "Ann", "Lee", new DateTime(1980, 5, 1));

        page.WaitForAssertion(() =>
        {
            // The first save creates the booking and moves to its edit route, whose id begins with
            // "b-"; the id is then read from the URI's last segment.
            Assert.Contains("/bookings/edit/b-", Navigation.Uri);
            Assert.Contains("Booking Successfully Saved As Draft", page.Markup);
        }, Wait);
        var saved = await Stored(Navigation.Uri.Split('/').Last());
        Assert.Equal(BookingStatus.Draft, saved.Status);
        Assert.Equal("Ann", saved.PrimaryContactDetails.GuestFirstName);
        Assert.Equal(saved.GuestBookingDetails.Single().Reference, saved.PrimaryContactDetails.GuestReference);
        // A new booking's travel date defaults to seven days from today.
        Assert.Equal(DateTimeOffset.Now.AddDays(7).Date, saved.TravelDate.Date);
    }

    [Fact]
    public async Task J12_OpeningADraftShowsItsStatusTheTimeWarningAndTheTravelDate()
    {
        var draft = await Booking("ACME-101");
        var page = Edit(draft);

        page.WaitForAssertion(() =>
        {
            Assert.Contains("DRAFT", page.Find(".chip").TextContent);
            // ACME-101 is three days out, so both the countdown and the under-a-week warning show.
            Assert.Contains("3 days until", page.Markup);
            Assert.Contains("Travel is less than a week away", page.Markup);
            Assert.Equal(draft.TravelDate.ToString("yyyy-MM-dd"), page.Find("input[type=date]").GetAttribute("value"));
        }, Wait);
    }

    [Fact]
    public async Task J12_PricesThatMovedSinceSavingOpenThePriceChangedModalWithBothTotals()
    {
        // Opened without Edit, because the price modal appears as the page loads. ACME-102 was
        // saved as 2 × 45.00 = 90.00 and now prices at 2 × 49.00 = 98.00; both totals must appear
        // in the modal, and the page total must be 98.00 once it is closed.
        var stale = await Booking("ACME-102");
        var page = Open($"/bookings/edit/{stale.Id}");

        page.WaitForAssertion(() =>
        {
            var modal = page.Find(".evberel-modal").TextContent;
            Assert.Contains("Prices Changed", modal);
            Assert.Contains("90.00", modal);
            Assert.Contains("98.00", modal);
            Assert.Contains("City Pass - Adult", modal);
        }, Wait);
        ModalButton(page, "Close");
        page.WaitForAssertion(() => Assert.Contains("98.00", Total(page)), Wait);
    }

    [Fact]
    public async Task J13_EditingAGuestRevalidatesTheirProductsAndRemovingAsksFirst()
    {
        var draft = await Booking("ACME-101");
        var page = Edit(draft);

        // Noah's City Pass is for children: born in 1990 he no longer fits it.
        Click(page, () => GuestButton(page, "Noah Brown", 0));
        page.WaitForAssertion(() => Assert.Contains("Edit Guest", page.Find(".evberel-modal").TextContent), Wait);
        // Only the birth date, input 3, changes.
        Change(page, () => ModalInput(page, 3), "1990-01-01");
        Do(page, () => page.Find(".evberel-modal form"), f => f.SubmitAsync());
        page.WaitForAssertion(() => Assert.Contains("Product Validation Warning", page.Find(".evberel-modal").TextContent), Wait);
        Assert.Contains("is for ages 0-17", page.Find(".evberel-modal").TextContent);
        ModalButton(page, "Close");
        // After Close the warning stays on Noah's product table, the last table because he is the
        // second guest.
        page.WaitForAssertion(() => Assert.Contains("is for ages 0-17", page.FindAll(".create-booking-guest__product-table").Last().TextContent), Wait);

        // Button 1 of a guest header removes the guest, after a confirmation modal.
        Click(page, () => GuestButton(page, "Noah Brown", 1));
        page.WaitForAssertion(() => Assert.Contains("Are you sure you want to remove Noah Brown?", page.Find(".evberel-modal").TextContent), Wait);
        ModalButton(page, "Remove");
        page.WaitForAssertion(() => Assert.DoesNotContain("Noah Brown", page.Markup), Wait);
        Assert.Contains("Olivia Brown", page.Markup);
    }

    [Theory]
    [InlineData("", 1990)]
    [InlineData("Tom", 2100)]
    public async Task J13_TheGuestModalRefusesAnEmptyFirstNameOrABirthDateInTheFuture(string first, int bornYear)
    {
        var draft = await Booking("ACME-101");
        var page = Edit(draft);

        Click(page, () => Button(page, "Add Guest"));
        SaveGuest(page, first, "Lee", new DateTime(bornYear, 1, 1));

        // Either input is refused in the modal, and the guest must not be added to the page.
        page.WaitForAssertion(() => Assert.Contains(first == "" ? "First Name is required." : "The date of birth is not correct.", page.Find(".evberel-modal").TextContent), Wait);
        Assert.DoesNotContain("Lee -", page.Markup);
    }

    [Fact]
    public async Task J14_AChosenProductOffersEachGuestTheirVariantAndLinesRepriceAndGoAfterAsking()
    {
        var draft = await Booking("ACME-101");
        var page = Edit(draft);
        // ACME-101 starts at 129 for Olivia's cruise plus 25 for Noah's child pass, 154.00.
        page.WaitForAssertion(() => Assert.Contains("154.00", Total(page)), Wait);

        ChooseProduct(page, "City Pass");
        page.WaitForAssertion(() =>
        {
            var modal = page.Find(".evberel-modal").TextContent;
            Assert.Contains("Apply to all guests", modal);
            Assert.Contains("Adult (18+)", modal);
            Assert.Contains("Child (0-17)", modal);
        }, Wait);
        // Apply to all: 2 for every guest (Olivia's new adult pass, Noah's child pass up from 1).
        Click(page, () => page.FindAll(".evberel-modal .quantity-input__button")[1]);
        Click(page, () => page.FindAll(".evberel-modal .quantity-input__button")[1]);
        ModalButton(page, "Apply");
        // 129 + 2 x 49 + 2 x 25
        page.WaitForAssertion(() => Assert.Contains("277.00", Total(page)), Wait);

        // Noah's child pass down to 1, then down to zero asks before it goes.
        Click(page, () => page.FindAll(".create-booking-guest__product-table").Last().QuerySelectorAll(".quantity-input__button")[0]);
        page.WaitForAssertion(() => Assert.Contains("252.00", Total(page)), Wait);
        // Lowering to zero asks first; confirming removes the line and another 25, giving 227.00.
        Click(page, () => page.FindAll(".create-booking-guest__product-table").Last().QuerySelectorAll(".quantity-input__button")[0]);
        page.WaitForAssertion(() => Assert.Contains("Are you sure you want to remove this product?", page.Find(".evberel-modal").TextContent), Wait);
        ModalButton(page, "Confirm");
        page.WaitForAssertion(() => Assert.Contains("227.00", Total(page)), Wait);
        // The basket state agrees: Olivia holds her cruise and the new adult pass, Noah nothing.
        Assert.Equal("2 0", LineCounts(Api<BasketService>().StoreState.BookingDetails));
    }

    [Fact]
    public async Task J14_AGuestsLineOfAnotherVariantThanTheirFirstValidOneKeepsItsQuantityInTheModal()
    {
        // Noah, now an adult, still holds his child City Pass.
        var draft = await Booking("ACME-101");
        // Noah's birth date is changed and saved through the API before the editor opens, so the
        // editor loads it as stored.
        draft.GuestBookingDetails[1].DateOfBirth = new DateTime(1990, 1, 1);
        var page = Edit((await Api<IAgentBookingDetailsApi>().UpdateBooking(draft)).Result);

        ChooseProduct(page, "City Pass");

        // The values are every quantity input of the modal in order; the held child line must keep
        // its quantity 1 in the modal instead of showing 0.
        page.WaitForAssertion(() => Assert.Equal(new[] { "0", "0", "1" },
            page.FindAll(".evberel-modal .quantity-input__value").Select(i => i.GetAttribute("value"))), Wait);
    }

    [Fact]
    public async Task J14_OnAConfirmedBookingOnlyTheNewlyAddedLineHasAnEditableQuantity()
    {
        var confirmed = await Booking("ACME-103");
        var page = Edit(confirmed);
        // On a confirmed booking no existing line shows a quantity input.
        page.WaitForAssertion(() => Assert.Empty(page.FindAll(".create-booking-guest__product-table .quantity-input")), Wait);

        ChooseProduct(page, "City Pass");
        page.WaitForAssertion(() => Assert.Contains("Apply to all guests", page.Find(".evberel-modal").TextContent), Wait);
        // Quantity button 1 raises the count, so each guest gets one City Pass line.
        Click(page, () => page.FindAll(".evberel-modal .quantity-input__button")[1]);
        ModalButton(page, "Apply");

        // After Apply every product table holds exactly one quantity input, that of its newly
        // added line.
        page.WaitForAssertion(() => Assert.All(page.FindAll(".create-booking-guest__product-table"), table =>
            Assert.Single(table.QuerySelectorAll(".quantity-input"))), Wait);
    }

    [Fact]
    public async Task J15_ANewTravelDateRecomputesTheWarningAndTheAgentReferenceIsKept()
    {
        var draft = await Booking("ACME-101");
        var page = Edit(draft);
        page.WaitForAssertion(() => Assert.Contains("3 days until", page.Markup), Wait);

        // Tomorrow gives "1 day until"; 30 days out removes the countdown entirely.
        Change(page, () => page.Find("input[type=date]"), DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"));
        page.WaitForAssertion(() => Assert.Contains("1 day until", page.Markup), Wait);
        Change(page, () => page.Find("input[type=date]"), DateTime.Today.AddDays(30).ToString("yyyy-MM-dd"));
        page.WaitForAssertion(() => Assert.DoesNotContain("until", page.Markup), Wait);
        // The agent reference is the only input without a type attribute.
        Change(page, () => page.Find("input:not([type])"), "ACME-101-B");

        Click(page, () => Button(page, "Save as Draft"));
        page.WaitForAssertion(() => Assert.Contains("Booking Successfully Saved As Draft", page.Markup), Wait);
        var saved = await Stored(draft.Id);
        Assert.Equal(DateTime.Today.AddDays(30), saved.TravelDate.Date);
        Assert.Equal("ACME-101-B", saved.AgentReference);
    }

    [Fact]
    public async Task J16_LaterSavesUpdateTheSameBooking()
    {
        var draft = await Booking("ACME-101");
        var page = Edit(draft);

        Click(page, () => Button(page, "Add Guest"));
        SaveGuest(page, "Tom", "Lee", new DateTime(1990, 1, 1));
        page.WaitForAssertion(() => Assert.Contains("Tom Lee", page.Markup), Wait);
        Click(page, () => Button(page, "Save as Draft"));

        page.WaitForAssertion(() => Assert.Contains("Booking Successfully Saved As Draft", page.Markup), Wait);
        // The save stays on the same edit route, so it updated the booking rather than creating a
        // new one; the guests are stored in the order added.
        Assert.EndsWith($"/bookings/edit/{draft.Id}", Navigation.Uri);
        var saved = await Stored(draft.Id);
        Assert.Equal(new[] { "Olivia", "Noah", "Tom" }, saved.GuestBookingDetails.Select(g => g.FirstName));
        // The sailing held for Olivia survives the save.
        Assert.Single(saved.GuestBookingDetails[0].ProductDetails[0].Reservations);
    }

    [Fact]
    public async Task J17_ConfirmingAValidBookingShowsTheBannerAndReturnsToTheList()
    {
        await SignInAs(Agent);
        // A booking the server can confirm: one guest with one product line, travel 20 days out,
        // and the primary contact pointing at the guest through the same Reference.
        var guest = new BookingGuestDetail { Reference = Guid.NewGuid(), FirstName = "Ann", LastName = "Lee", DateOfBirth = new DateTime(1980, 1, 1), Email = "ann@guest.test",
            ProductDetails = new() { new BookingProductDetail { VariantId = 1011, Quantity = 1, BasketLineReference = Guid.NewGuid().ToString() } } };
        var created = (await Api<IAgentBookingDetailsApi>().CreateBooking(new BookingDetails
        {
            TravelDate = DateTimeOffset.Now.AddDays(20).Date, GuestBookingDetails = new() { guest },
            PrimaryContactDetails = new() { GuestReference = guest.Reference, GuestFirstName = "Ann", GuestLastName = "Lee", GuestEmail = guest.Email }
        })).Result;
        var page = Edit(created);

        Click(page, () => Button(page, "Confirm"));

        page.WaitForAssertion(() =>
        {
            Assert.Contains("Booking Successfully Confirmed", page.Markup);
            Assert.Contains("/agent/bookings", Navigation.Uri);
        }, Wait);
        Assert.Equal(BookingStatus.Confirmed, (await Stored(created.Id)).Status);
    }

    [Fact]
    public async Task J17_AConfirmTheServerRefusesListsItsReasonsInTheErrorModal()
    {
        var draft = await Booking("ACME-101");
        var page = Edit(draft);

        // ACME-101's cruise has only one of its two sailings held, so the server refuses, and the
        // modal lists that reason.
        Click(page, () => Button(page, "Confirm"));

        page.WaitForAssertion(() =>
        {
            var modal = page.Find(".evberel-modal").TextContent;
            Assert.Contains("Error Confirming Booking", modal);
            Assert.Contains("Reservations for Harbour Cruise & Island Tour - Adult (Olivia Brown) are incomplete.", modal);
        }, Wait);
        // A refused confirm leaves the editor on the same booking, still a draft.
        Assert.EndsWith($"/bookings/edit/{draft.Id}", Navigation.Uri);
        Assert.Equal(BookingStatus.Draft, (await Stored(draft.Id)).Status);
    }

    [Theory]
    [InlineData("guest without product", "All guests must have products assigned to them.")]
    [InlineData("primary contact removed", "A primary contact is required.")]
    public async Task J17_TheClientRefusesToConfirmWithoutAPrimaryContactOrWithAGuestWithoutProducts(string change, string error)
    {
        var draft = await Booking("ACME-101");
        var page = Edit(draft);

        // Each change makes the booking invalid on the client: a new guest with no products, or
        // the primary contact removed.
        if (change == "guest without product")
        {
            Click(page, () => Button(page, "Add Guest"));
            SaveGuest(page, "Tom", "Lee", new DateTime(1990, 1, 1));
            page.WaitForAssertion(() => Assert.Contains("Tom Lee", page.Markup), Wait);
        }
        else
        {
            Click(page, () => GuestButton(page, "Olivia Brown", 1));
            ModalButton(page, "Remove");
            page.WaitForAssertion(() => Assert.DoesNotContain("Olivia Brown", page.Markup), Wait);
        }
        Click(page, () => Button(page, "Confirm"));

        page.WaitForAssertion(() =>
        {
            Assert.Contains("The booking is invalid. Please resolve all errors before confirming the booking.", page.Markup);
            Assert.Contains(error, page.Markup);
        }, Wait);
        // The refusal comes from the client alone: the server's error modal never opens, and the
        // stored booking keeps ACME-101's two guests because nothing was saved.
        Assert.DoesNotContain("Error Confirming Booking", page.Markup);
        Assert.Equal(2, (await Stored(draft.Id)).GuestBookingDetails.Count);
    }

    [Fact]
    public async Task J18_AConfirmedBookingMovesBackToDraftAfterTheConfirmationModal()
    {
        var confirmed = await Booking("ACME-103");
        var page = Edit(confirmed);

        // This click opens the confirmation modal; the modal's own button of the same name carries
        // out the move.
        Click(page, () => Button(page, "Move to Draft"));
        page.WaitForAssertion(() => Assert.Contains("Pricing will be recalculated at the current rates.", page.Find(".evberel-modal").TextContent), Wait);
        ModalButton(page, "Move to Draft");

        page.WaitForAssertion(() =>
        {
            Assert.Contains("Booking Successfully Moved To Draft", page.Markup);
            Assert.Contains("DRAFT", page.Find(".chip").TextContent);
        }, Wait);
        Assert.Equal(BookingStatus.Draft, (await Stored(confirmed.Id)).Status);
    }

    [Fact]
    public async Task J19_DeletingAfterTheConfirmationModalCancelsTheBookingAndReturnsToTheList()
    {
        var draft = await Booking("ACME-101");
        var page = Edit(draft);

        // Deleting asks first; once confirmed, the booking is stored as Cancelled rather than
        // removed.
        Click(page, () => Button(page, "Delete Booking"));
        page.WaitForAssertion(() => Assert.Contains("Are you sure you want to delete this booking?", page.Find(".evberel-modal").TextContent), Wait);
        ModalButton(page, "Confirm");

        page.WaitForAssertion(() =>
        {
            Assert.Contains("Booking Deleted", page.Markup);
            Assert.Contains("/agent/bookings", Navigation.Uri);
        }, Wait);
        Assert.Equal(BookingStatus.Cancelled, (await Stored(draft.Id)).Status);
    }

    [Fact]
    public async Task J20_ReserveSavesAndOpensTheReservationsOfThatGuestAndProduct()
    {
        var draft = await Booking("ACME-101");
        var page = Edit(draft);
        // The Reserve button may render after the guests, so the test waits for it.
        page.WaitForAssertion(() => Button(page, "Reserve"), Wait);

        Click(page, () => Button(page, "Reserve"));

        var olivia = draft.GuestBookingDetails[0];
        // Reserve saves first and then opens the reservations of the first guest for her first
        // line's core product.
        page.WaitForAssertion(() => Assert.Contains($"/bookings/{draft.Id}/reservations?guest={olivia.Reference}&coreproduct={olivia.ProductDetails[0].CoreProductId}", Navigation.Uri), Wait);
        Assert.Contains("Booking Successfully Saved As Draft", page.Markup);
    }

    [Fact]
    public async Task J20_ReserveStaysInTheEditorWhenTheDraftCantBeSaved()
    {
        var draft = await Booking("ACME-101");
        // Noah gets a second line through the API before the editor opens. Olivia is then removed
        // in the editor only, so the stored booking still has two guests.
        draft.GuestBookingDetails[1].ProductDetails.Add(new BookingProductDetail { VariantId = 1022, Quantity = 1, BasketLineReference = Guid.NewGuid().ToString(), Reservations = new() });
        var page = Edit((await Api<IAgentBookingDetailsApi>().UpdateBooking(draft)).Result);
        Click(page, () => GuestButton(page, "Olivia Brown", 1));
        ModalButton(page, "Remove");
        page.WaitForAssertion(() => Assert.DoesNotContain("Olivia Brown", page.Markup), Wait);

        Click(page, () => Button(page, "Reserve"));

        const string refused = "The booking is invalid. Please resolve all errors before saving the booking.";
        page.WaitForAssertion(() => Assert.Contains(refused, page.Markup), Wait);
        // The refusal message appears and then clears by itself; the test waits for both.
        page.WaitForAssertion(() => Assert.DoesNotContain(refused, page.Markup), Wait);
        Assert.EndsWith($"/bookings/edit/{draft.Id}", Navigation.Uri);
        Assert.Equal(2, (await Stored(draft.Id)).GuestBookingDetails.Count);
    }

    [Fact]
    public async Task PricingPricesEveryLineOfEveryGuestAndTotalsThem()
    {
        var draft = await Booking("ACME-101");
        var basket = Api<BasketService>();
        // Loads the booking into the basket, since the lines added next go onto that state.
        await basket.GetBooking(draft.Id);
        var (olivia, noah) = (draft.GuestBookingDetails[0].Reference, draft.GuestBookingDetails[1].Reference);
        // Added at no price, as if the catalogue had not been read.
        await basket.AddProducts(new()
        {
            new AddProductBasketRequest { GuestReference = olivia, EProductId = 101, VariantId = 1011, Quantity = 3 },
            new AddProductBasketRequest { GuestReference = noah, EProductId = 102, VariantId = 1022, Quantity = 2 }
        });

        // UpdateBasketPricing fills in the missing unit prices of all lines from current prices.
        await basket.UpdateBasketPricing();

        var booking = basket.StoreState.BookingDetails;
        Assert.Equal(new[] { 129m, 49m, 25m, 65m }, booking.GuestBookingDetails.SelectMany(g => g.ProductDetails).Select(p => p.UnitPrice));
        Assert.Equal(129m + 3 * 49m + 25m + 2 * 65m, booking.Total);
        // The client's own pricing call sends the booking as well.
        var prices = (await Api<IAgentBookingDetailsApi>().GetBasketPricing(booking)).Result.ToList();
        Assert.Equal(4, prices.Count);
        Assert.Contains(prices, p => p.Quantity == 3 && p.UnitPrice == 49m);
    }

    [Fact]
    public async Task PriceChangeSummariesHoldOneEntryPerChangedVariant()
    {
        var draft = await Booking("ACME-101");
        var basket = Api<BasketService>();
        await basket.GetBooking(draft.Id);
        var (olivia, noah) = (draft.GuestBookingDetails[0].Reference, draft.GuestBookingDetails[1].Reference);
        // Olivia and Noah both hold Harbour Cruise adult at an old 120.00; Noah's City Pass child was 20.00.
        await basket.AddProducts(new()
        {
            new AddProductBasketRequest { GuestReference = noah, EProductId = 102, VariantId = 1021, Quantity = 1, UnitPrice = 120m, ProductName = "Adult Harbour Cruise" }
        });
        var lines = basket.StoreState.BookingDetails.GuestBookingDetails.SelectMany(g => g.ProductDetails).ToList();
        // Both lines of variant 1021, Olivia's and the one just added for Noah, get the old price
        // 120; the 1012 line gets 20.
        lines.Where(l => l.VariantId == 1021).ToList().ForEach(l => l.UnitPrice = 120m);
        lines.Single(l => l.VariantId == 1012).UnitPrice = 20m;

        var summaries = await basket.UpdateBasketPricing();

        // Two summaries, not three: variant 1021 is on two lines but yields one entry, 120 to 129,
        // and 1012 yields 20 to 25.
        Assert.Equal(2, summaries.Count);
        Assert.Contains(summaries, s => s.VariantId == 1021 && s.PastPrice == 120m && s.CurrentPrice == 129m);
        Assert.Contains(summaries, s => s.VariantId == 1012 && s.PastPrice == 20m && s.CurrentPrice == 25m);
        // The first call brought the prices up to date, so a second finds nothing changed.
        Assert.Empty(await basket.UpdateBasketPricing());
    }
}
