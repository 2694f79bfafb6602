/*
 * Drives the agents list, the business-profile page, user registration and the roles modal end to
 * end as signed-in users, then checks both the rendered markup and what the back end stored. Each
 * test signs in, opens a page by address, waits until its data has rendered, and only then acts,
 * with the local Click and Fill helpers finding each element in the same renderer call as its
 * event. After a save, assertions wait at most BeforeTheBannerCloses, which proves the page
 * updates while the success banner is still on screen. Back-end state is read back through Api<T>
 * clients, or through Profile for a single trading entity.
 */
using AngleSharp.Dom;
using Evberel.ChannelPortal.Client;
using Evberel.ChannelPortal.Client.State.User;
using Evberel.ChannelPortal.ViewModel.Shared.Api;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Evberel.ChannelPortal.ViewModel.Shared.Models.TradingEntity;
using TraderX.Core.LocalAuthenticationModule.Shared;

namespace Evberel.ChannelPortal.Tests;

/// <summary>Jobs J31-J38: the agents list, business profiles, their users and roles (seeded: te-acme with Alex and Bea; te-globe, disabled, with Gus).</summary>
public class ProfileTests : PortalTest
{
    /// <summary>Well within the five seconds a banner stays: the page must not wait for its banner to close before it shows the change.</summary>
    private static readonly TimeSpan BeforeTheBannerCloses = TimeSpan.FromSeconds(3);
    /// <summary>
    /// Bea signs in as a user of te-acme who may view it but not edit it. Gus belongs to the
    /// disabled te-globe.
    /// </summary>
    private const string Bea = "bea@acme.test";
    private const string Gus = "gus@globe.test";

    /// <summary>Finds and clicks in one go on the renderer, since the page re-renders as its calls come back.</summary>
    private static void Click(IRenderedComponent<App> page, Func<IElement> find) => page.InvokeAsync(() => find().Click()).Wait();

    /// <summary>Finds and types in one go on the renderer, for the same reason.</summary>
    private static void Fill(IRenderedComponent<App> page, Func<IElement> find, object value) => page.InvokeAsync(() => find().Change(value)).Wait();

    /// <summary>
    /// Single throws when no row or several rows contain the text, so inside WaitForAssertion it
    /// keeps retrying until exactly one row matches. The text must be unique among all rows.
    /// </summary>
    private static IElement Row(IRenderedComponent<App> page, string text) => page.FindAll("tr").Single(r => r.TextContent.Contains(text));

    /// <summary>
    /// The match is exact after trimming, so "Register" doesn't pick "Register User". First throws
    /// when no button has the label.
    /// </summary>
    private static IElement Button(IElement scope, string label) => scope.QuerySelectorAll("button").First(b => b.TextContent.Trim() == label);

    /// <summary>
    /// Searches the whole page in document order, so the first match may sit in a table row or a
    /// modal.
    /// </summary>
    private static IElement Button(IRenderedComponent<App> page, string label) => page.FindAll("button").First(b => b.TextContent.Trim() == label);

    /// <summary>
    /// The API call is awaited first, and Result is the response's payload, read as the user
    /// currently signed in.
    /// </summary>
    private async Task<TradingEntityInfo> Profile(string id) => (await Api<ITradingEntityApi>().GetTradingEntityById(id)).Result;

    /// <summary>
    /// The default name belongs to te-acme's users. Other profiles pass a name from their own
    /// table, as te-globe passes Gus.
    /// </summary>
    private IRenderedComponent<App> OpenProfile(string id, string waitFor = "Alex")
    {
        var page = Open($"/business-profile/{id}");
        // Find throws until a table exists, so this retries until the user list has loaded and
        // shows the name, or fails after Wait.
        page.WaitForAssertion(() => Assert.Contains(waitFor, page.Find("table").TextContent), Wait);
        return page;
    }

    [Fact]
    public async Task J31_TheAgentsListShowsEachAgentWithItsProfileLinkAndStatusButton()
    {
        await SignInAs(Seller);
        var page = Open("/agents");

        // All four checks run in one retry, so a partly rendered list just waits for the next
        // render. Each button offers the action, so the enabled agent shows Disable and the
        // disabled one shows Enable.
        page.WaitForAssertion(() =>
        {
            Assert.Equal("/business-profile/te-acme", Row(page, "Acme Travel").QuerySelector("a").GetAttribute("href"));
            Assert.Contains("hello@globe.test", Row(page, "Globe Holidays").TextContent);
            Assert.NotNull(Button(Row(page, "Acme Travel"), "Disable"));
            Assert.NotNull(Button(Row(page, "Globe Holidays"), "Enable"));
        }, Wait);
    }

    [Fact]
    public async Task J32_CreatingAnAgentShowsTheBannerAndTheListShowsIt()
    {
        await SignInAs(Seller);
        var page = Open("/agents");
        // The list must have loaded before Create is clicked, so the click isn't lost in a
        // re-render.
        page.WaitForAssertion(() => Row(page, "Globe Holidays"), Wait);

        Click(page, () => Button(page, "Create"));
        // Waits until the modal's customer select has its options.
        page.WaitForAssertion(() => Assert.Contains("Sunrise Journeys", page.Find("select").TextContent), Wait);
        // Picks the option whose value is "3", which the check after the save expects back as
        // CustomerId.
        Fill(page, () => page.Find("select"), "3");
        // The inputs are found by position: agent name, agent email, then the user's first name,
        // last name and email. Adding an input before them would shift every index.
        Fill(page, () => page.FindAll("input")[0], "Zeta Trips");
        Fill(page, () => page.FindAll("input")[1], "office@zeta.test");
        Fill(page, () => page.FindAll("input")[2], "Zed");
        Fill(page, () => page.FindAll("input")[3], "Zeta");
        Fill(page, () => page.FindAll("input")[4], "zed@zeta.test");
        Click(page, () => Button(page, "Save"));

        page.WaitForAssertion(() =>
        {
            // The banner and the new row must both appear before BeforeTheBannerCloses runs out.
            Assert.Contains("Wholesaler created successfully", page.Markup);
            Assert.NotNull(Button(Row(page, "Zeta Trips"), "Disable"));
        }, BeforeTheBannerCloses);
        // Confirms the back end kept the chosen customer and exactly one user, the one from the
        // form.
        var zeta = (await Api<ITradingEntityApi>().ListTradingEntities()).Result.Single(e => e.Name == "Zeta Trips");
        Assert.Equal(3, zeta.CustomerId);
        Assert.Equal("Zed", Assert.Single(zeta.Users).FirstName);
    }

    [Theory]
    [InlineData("Acme Travel", "An agent named Acme Travel already exists.")]
    [InlineData("", "Agent Name is required.")]
    public async Task J32_ADuplicateNameOrAnEmptyRequiredFieldIsRefusedWithItsMessage(string name, string message)
    {
        await SignInAs(Seller);
        var page = Open("/agents");
        page.WaitForAssertion(() => Row(page, "Globe Holidays"), Wait);

        Click(page, () => Button(page, "Create"));
        page.WaitForAssertion(() => Assert.Contains("Sunrise Journeys", page.Find("select").TextContent), Wait);
        // The theory's name, which may be empty to test the required-field rule, is typed into the
        // first input.
        Fill(page, () => page.FindAll("input")[0], name);
        Fill(page, () => page.FindAll("input")[1], "office@new.test");
        Fill(page, () => page.FindAll("input")[2], "New");
        Fill(page, () => page.FindAll("input")[3], "Admin");
        Fill(page, () => page.FindAll("input")[4], "new@new.test");
        Click(page, () => Button(page, "Save"));

        page.WaitForAssertion(() => Assert.Contains(message, page.Markup), Wait);
        // The list still holds the two agents seeded, so the refused save created nothing.
        Assert.Equal(2, (await Api<ITradingEntityApi>().ListTradingEntities()).Result.Count);
    }

    [Fact]
    public void J32_ARequestWithNoCustomerChosenFailsTheModalsValidation()
    {
        // Every field is set except the customer.
        var request = new TradingEntityRequest
        {
            WholesalerName = "Zeta Trips", WholesalerEmailAddress = "office@zeta.test",
            UserFirstName = "Zed", UserLastName = "Zeta", UserEmailAddress = "zed@zeta.test"
        };
        var results = new List<System.ComponentModel.DataAnnotations.ValidationResult>();

        // Passing true checks all validation attributes, not just Required ones. The single result
        // then proves the customer is the only rule that fails.
        Assert.False(System.ComponentModel.DataAnnotations.Validator.TryValidateObject(request, new(request), results, true));
        Assert.Equal("A Customer must be selected.", Assert.Single(results).ErrorMessage);
    }

    [Fact]
    public async Task J33_DisablingAnAgentAfterConfirmingStopsItsUsersSigningIn()
    {
        await SignInAs(Seller);
        var page = Open("/agents");
        page.WaitForAssertion(() => Row(page, "Acme Travel"), Wait);

        Click(page, () => Button(Row(page, "Acme Travel"), "Disable"));
        // The confirmation text must show before Confirm is clicked, because the Confirm button
        // exists only in that dialog.
        page.WaitForAssertion(() => Assert.Contains("By confirming you will disable all users under the wholesaler.", page.Markup), Wait);
        Click(page, () => Button(page, "Confirm"));

        page.WaitForAssertion(() =>
        {
            Assert.Contains("All users under wholesaler disabled successfully", page.Markup);
            Assert.NotNull(Button(Row(page, "Acme Travel"), "Enable"));
        }, BeforeTheBannerCloses);
        // Agent belongs to Acme Travel, so a failed login proves the users under it were disabled.
        Assert.False(await Api<UserService>().Login(Agent, Password));
    }

    [Fact]
    public async Task J34_TheProfileShowsItsDetailsTheDisabledChipAndUsersSortedAsTheAddressSays()
    {
        await SignInAs(Seller);
        // te-globe's table shows Gus, not the default Alex, so the wait is told which name to look
        // for.
        var page = OpenProfile("te-globe", "Gus");
        Assert.Equal("Globe Holidays", page.Find("input[placeholder='Name']").GetAttribute("value"));
        Assert.Equal("hello@globe.test", page.Find("input[placeholder='Email']").GetAttribute("value"));
        Assert.Contains("DISABLED", page.Markup);

        // Navigating on the same rendered App switches profiles. The wait retries until te-acme's
        // data replaces te-globe's.
        Navigation.NavigateTo("/business-profile/te-acme");
        page.WaitForAssertion(() => Assert.Equal("accounts@acme.test", page.Find("input[placeholder='Additional Emails']").GetAttribute("value")), Wait);
        Assert.DoesNotContain("DISABLED", page.Markup);
        // Rows are queried again on each call, because sorting re-renders them.
        string[] FirstNames() => page.FindAll("tbody tr").Select(r => r.QuerySelector("td").TextContent.Trim()).ToArray();

        // The first click sorts ascending, and the page writes the sort into the address.
        Click(page, () => page.FindAll("th button").First(h => h.TextContent.Contains("First Name")));
        page.WaitForAssertion(() => Assert.Equal(new[] { "Alex", "Bea" }, FirstNames()), Wait);
        Assert.EndsWith("?sortBy=FirstName&sortDirection=Asc", Navigation.Uri);
        // A second click on the same header flips the direction to descending.
        Click(page, () => page.FindAll("th button").First(h => h.TextContent.Contains("First Name")));
        page.WaitForAssertion(() => Assert.Equal(new[] { "Bea", "Alex" }, FirstNames()), Wait);
        Assert.EndsWith("?sortBy=FirstName&sortDirection=Desc", Navigation.Uri);
        // The roles are a list, which can't be compared: their header is not a sort button.
        Assert.True(page.FindAll("th button").First(h => h.TextContent.Contains("Roles")).HasAttribute("disabled"));
    }

    [Fact]
    public async Task J35_EditingAndSavingTheProfileShowsTheBannerAndKeepsTheValues()
    {
        // Agent is on its own entity with edit rights, as WhoMayEditWhichProfile shows.
        await SignInAs(Agent);
        var page = OpenProfile("te-acme");

        Click(page, () => Button(page, "Edit"));
        Fill(page, () => page.Find("input[placeholder='Name']"), "Acme Travel & Tours");
        // Additional emails are one comma-separated string, stored and compared verbatim.
        Fill(page, () => page.Find("input[placeholder='Additional Emails']"), "accounts@acme.test, boss@acme.test");
        Click(page, () => Button(page, "Save"));

        page.WaitForAssertion(() =>
        {
            Assert.Contains("Trading entity details successfully updated.", page.Markup);
            // The Edit button showing again means the page has left edit mode after the save.
            Assert.NotNull(Button(page, "Edit"));
            Assert.Equal("Acme Travel & Tours", page.Find("input[placeholder='Name']").GetAttribute("value"));
        }, BeforeTheBannerCloses);
        var saved = await Profile("te-acme");
        Assert.Equal(("Acme Travel & Tours", "accounts@acme.test, boss@acme.test"), (saved.Name, saved.AdditionalEmails));
    }

    [Fact]
    public async Task J35_ARefusedSaveShowsTheReasonAndStaysInEditMode()
    {
        await SignInAs(Agent);
        var page = OpenProfile("te-acme");

        Click(page, () => Button(page, "Edit"));
        // Another seeded entity already uses this name, so the save must be refused.
        Fill(page, () => page.Find("input[placeholder='Name']"), "Globe Holidays");
        Click(page, () => Button(page, "Save"));

        page.WaitForAssertion(() => Assert.Contains("Error updating trading entity details. Another trading entity is named Globe Holidays.", page.Markup), Wait);
        // The field keeps the typed value, and the Cancel button means the page is still in edit
        // mode, while the back end keeps the old name.
        Assert.Equal("Globe Holidays", page.Find("input[placeholder='Name']").GetAttribute("value"));
        Assert.NotNull(Button(page, "Cancel"));
        Assert.Equal("Acme Travel", (await Profile("te-acme")).Name);
    }

    [Fact]
    public async Task J36_RegisteringAUserShowsTheBannerAndReturnsToTheProfileWhereTheUserIsListed()
    {
        await SignInAs(Agent);
        var page = OpenProfile("te-acme");
        Click(page, () => Button(page, "Register User"));
        // Register User navigates to the profile's nested register address rather than opening a
        // modal.
        page.WaitForAssertion(() => Assert.EndsWith("/business-profile/te-acme/register", Navigation.Uri), Wait);

        page.WaitForAssertion(() => page.Find("input[placeholder='First Name']"), Wait);
        Fill(page, () => page.Find("input[placeholder='First Name']"), "Cleo");
        Fill(page, () => page.Find("input[placeholder='Last Name']"), "Clerk");
        Fill(page, () => page.Find("input[placeholder='Email']"), "cleo@acme.test");
        Click(page, () => Button(page, "Register"));

        // Scoped to the success banner's element, so the same text elsewhere on the page wouldn't
        // pass.
        page.WaitForAssertion(() => Assert.Contains("Successfully created user.", page.Find(".banner--success").TextContent), Wait);
        // The page awaits the banner, which stays five seconds, before it goes back.
        page.WaitForAssertion(() =>
        {
            // The address and the new row are checked together, so the test passes only once the
            // profile has reloaded with the new user.
            Assert.EndsWith("/business-profile/te-acme", Navigation.Uri);
            Assert.Contains("Clerk", Row(page, "Cleo").TextContent);
        }, TimeSpan.FromSeconds(20));
    }

    [Fact]
    public async Task J36_ARefusedRegistrationShowsTheReasonAndKeepsWhatWasTyped()
    {
        await SignInAs(Agent);
        var page = Open("/business-profile/te-acme/register");
        page.WaitForAssertion(() => page.Find("input[placeholder='First Name']"), Wait);
        // Bea's address is already taken by a seeded user.
        Fill(page, () => page.Find("input[placeholder='First Name']"), "Bea");
        Fill(page, () => page.Find("input[placeholder='Last Name']"), "Again");
        Fill(page, () => page.Find("input[placeholder='Email']"), Bea);
        Click(page, () => Button(page, "Register"));

        page.WaitForAssertion(() => Assert.Contains("A user with this e-mail address already exists.", page.Markup), Wait);
        // The typed last name survives the refusal, and the address still ends in the register
        // path.
        Assert.Equal("Again", page.Find("input[placeholder='Last Name']").GetAttribute("value"));
        Assert.EndsWith("/register", Navigation.Uri);
    }

    [Fact]
    public async Task J37_DisablingAndEnablingAUserFlipsTheLabelAndTheBackEndKeepsIt()
    {
        await SignInAs(Agent);
        var page = OpenProfile("te-acme");

        // The button is looked up within Bea's row, so other users' buttons can't match.
        Click(page, () => Button(Row(page, "Bea"), "Disable"));
        page.WaitForAssertion(() => Assert.NotNull(Button(Row(page, "Bea"), "Enable")), Wait);
        // The back end reports the user's status as the text Disabled, and as Active after
        // enabling.
        Assert.Equal("Disabled", (await Profile("te-acme")).Users.Single(u => u.FirstName == "Bea").Status);

        Click(page, () => Button(Row(page, "Bea"), "Enable"));
        page.WaitForAssertion(() => Assert.NotNull(Button(Row(page, "Bea"), "Disable")), Wait);
        Assert.Equal("Active", (await Profile("te-acme")).Users.Single(u => u.FirstName == "Bea").Status);
    }

    [Fact]
    public async Task J38_TheRolesModalChangesRolesAndAdminFlagAndTheRowShowsThem()
    {
        await SignInAs(Agent);
        var page = OpenProfile("te-acme");

        // The roles button sits in the row's last cell, since its label isn't used to find it.
        Click(page, () => Row(page, "Bea").QuerySelector("td:last-child button"));
        page.WaitForAssertion(() => Assert.Contains("Manage Roles for Bea Booker", page.Markup), Wait);
        var boxes = page.FindAll("input[type=checkbox]");
        // Only the second of the four boxes starts checked. Given the asserts after the save, box
        // 0 is the admin flag and boxes 1 and 2 are the bookings and invoices roles.
        Assert.Equal(new[] { false, true, false, false }, boxes.Select(b => b.HasAttribute("checked")));
        // Each box is found again before its change, because the modal re-renders after every
        // change.
        Fill(page, () => page.FindAll("input[type=checkbox]")[0], true);
        Fill(page, () => page.FindAll("input[type=checkbox]")[2], true);
        Click(page, () => Button(page, "Save"));

        page.WaitForAssertion(() =>
        {
            Assert.Contains("Successfully updated roles for Bea Booker", page.Markup);
            Assert.Contains("Booking Manager, Invoice Manager", Row(page, "Bea").TextContent);
            Assert.Contains("True", Row(page, "Bea").TextContent);
        }, Wait);
        var bea = (await Profile("te-acme")).Users.Single(u => u.FirstName == "Bea");
        Assert.True(bea.IsAdmin);
        Assert.Equal(new[] { "bookings", "invoices" }, bea.RoleIds);
    }

    /// <summary>Editing needs the own entity and the business-account permission, or a seller managing agents on another entity; an agent can't open another's profile.</summary>
    [Theory]
    [InlineData(Agent, "te-acme", "edit")]
    [InlineData(Bea, "te-acme", "view")]
    [InlineData(Seller, "te-acme", "edit")]
    [InlineData(Seller, "te-evmelia", "edit")]
    [InlineData(Agent, "te-globe", "not-found")]
    [InlineData(Bea, "te-evmelia", "not-found")]
    public async Task WhoMayEditWhichProfile(string who, string profile, string may)
    {
        await SignInAs(who);
        var page = Open($"/business-profile/{profile}");

        page.WaitForAssertion(() =>
        {
            // An agent asking for another entity's profile is redirected, and returning ends this
            // attempt as passed.
            if (may == "not-found")
            {
                Assert.EndsWith("/not-found", Navigation.Uri);
                return;
            }
            Assert.Contains("Profile Details", page.Markup);
            // Edit and Register User appear together or not at all, so both follow the same
            // permission.
            Assert.Equal(may == "edit", page.FindAll("button").Any(b => b.TextContent.Trim() == "Edit"));
            Assert.Equal(may == "edit", page.FindAll("button").Any(b => b.TextContent.Trim() == "Register User"));
        }, Wait);
    }

    [Fact]
    public async Task ADisabledAgentsUsersCannotBeEnabledUntilTheAgentIsAndThenFollowIt()
    {
        await SignInAs(Seller);
        var page = OpenProfile("te-globe", "Gus");

        // A user of a disabled entity can't be enabled on its own: the page refuses and the button
        // still offers Enable.
        Click(page, () => Button(Row(page, "Gus"), "Enable"));
        page.WaitForAssertion(() => Assert.Contains("Enable the trading entity first.", page.Markup), Wait);
        Assert.NotNull(Button(Row(page, "Gus"), "Enable"));
        // The pattern match is also false when no result comes back, so this only proves the
        // sign-in did not succeed.
        Assert.False(await Api<ILocalAuthenticationApi>().SignIn(new() { Email = Gus, Password = Password }) is { Succeeded: true });

        var api = Api<ITradingEntityApi>();
        // Enabling the entity also turns its users Active, so Gus can sign in afterwards.
        await api.ToggleTradingEntityEnabled(new TradingEntityToggleStatusRequest { TradingEntityId = "te-globe", Disabled = false });
        Assert.Equal("Active", (await Profile("te-globe")).Users.Single().Status);
        Assert.True((await Api<ILocalAuthenticationApi>().SignIn(new() { Email = Gus, Password = Password })).Succeeded);

        // Disabling an entity disables all of its users, so users follow their entity in both
        // directions.
        await api.ToggleTradingEntityEnabled(new TradingEntityToggleStatusRequest { TradingEntityId = "te-acme", Disabled = true });
        Assert.All((await Profile("te-acme")).Users, u => Assert.Equal("Disabled", u.Status));
    }
}
