// Stand-in for the Channel Portal's back end, which can't be had: the data the store starts with, so that
// every page and job of the client has something to show (sign-ins are listed in the README).
using System.Text.Json;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Evberel.ChannelPortal.ViewModel.Shared.Models.Audit;
using Evberel.ChannelPortal.ViewModel.Shared.Models.EProduct;
using Evberel.ChannelPortal.ViewModel.Shared.Models.Enums;
using Evberel.ChannelPortal.ViewModel.Shared.Models.Invoice;
using Evberel.ChannelPortal.ViewModel.Shared.Models.Product;
using Evberel.ChannelPortal.ViewModel.Shared.Models.TradingEntity;

namespace Evberel.ChannelPortal.Server;

public partial class Store
{
    public const string Password = "Passw0rd!";
    public static readonly string[] SeoScopes = { "AboutUs", "ContactUs", "Cookies", "Help", "Privacy", "Terms", "PasswordSet", "BusinessProfile", "AgentBookingList", "SalesBookingList" };
    public List<(string Path, string ComponentName, string Model)> Layouts { get; } = new();

    private void Seed()
    {
        var now = DateTimeOffset.UtcNow;
        var seller = new TradingEntityInfo { Id = "te-evmelia", Name = "EvmeLia Tours", EmailAddress = "bookings@evmelia.test", IsSeller = true, AvailableRoles = Roles };
        var acme = new TradingEntityInfo { Id = "te-acme", Name = "Acme Travel", EmailAddress = "office@acme.test", AdditionalEmails = "accounts@acme.test", IsBuyer = true, CustomerId = 1, AvailableRoles = Roles };
        var globe = new TradingEntityInfo { Id = "te-globe", Name = "Globe Holidays", EmailAddress = "hello@globe.test", IsBuyer = true, CustomerId = 2, IsTradingEntityDisabled = true, AvailableRoles = Roles };
        Entities.AddRange(new[] { seller, acme, globe });
        var sam = AddUser(seller, "Sam", "Seller", "sales@evmelia.test", Password, true);
        var alex = AddUser(acme, "Alex", "Agent", "agent@acme.test", Password, true);
        AddUser(acme, "Bea", "Booker", "bea@acme.test", Password, false, "bookings");
        AddUser(globe, "Gus", "Globe", "gus@globe.test", Password, true).Status = "Disabled";
        Customers.AddRange(new ECustomerInfo[]
        {
            new() { Id = 1, Name = "Acme Travel Pty Ltd", BusinessCentralCustomerId = "C-1001", Active = true },
            new() { Id = 2, Name = "Globe Holidays Ltd", BusinessCentralCustomerId = "C-1002", Active = true },
            new() { Id = 3, Name = "Sunrise Journeys", BusinessCentralCustomerId = "C-1003", Active = true }
        });

        var category = new EProductCategoryResponse { Id = 1, Name = "Day Tours" };
        EProductVariantResponse V(int id, string name, string ages, int core, decimal price, bool reserve, params EProductComponentResponse[] components) => new()
        {
            Id = id, Name = name, AgeRange = ages, AgeGroupIds = new(), CoreProductId = core, Price = price, MinPurchaseLimit = 1, MaxPurchaseLimit = 10,
            DisplayOrder = id % 10, IsDefault = id % 10 == 1, RequiresReservation = reserve, HasActivities = reserve && components.Length == 0, ComponentProducts = components.ToList()
        };
        EProductComponentResponse[] Parts() => new EProductComponentResponse[]
        {
            new() { CoreProductId = 6001, Description = "Harbour Cruise", AllowReservation = true, Quantity = 2, Index = 0, ProductSummaryDescription = "Two harbour sailings", AttributeDescription = "Time of day" },
            new() { CoreProductId = 6002, Description = "Island Lunch", AllowReservation = false, Quantity = 1, Index = 1, DisplayOrder = 1, ProductSummaryDescription = "Lunch on the island" }
        };
        EProductResponse Product(int id, string name, EProductType type, string agentInfo, List<AttributeResponse> filters, params EProductVariantResponse[] variants)
        {
            foreach (var v in variants) v.ProductName = name;
            return new()
            {
                Id = id, Name = name, Type = type, Overview = $"{name} for agents' guests.", AgentInfo = agentInfo, Slug = name.ToLowerInvariant().Replace(' ', '-'),
                DisplayOrder = id - 100, DisplayPrice = variants.Max(v => v.Price), EProductVariantInfos = variants.ToList(), EProductQuestions = new(),
                ECategoryProductInfos = new() { category }, AvailableEventFilterAttributes = filters
            };
        }
        var timeOfDay = new AttributeResponse { Id = 1, Name = "Time of day", ValueOptions = new() { new() { Id = 11, Value = "Morning" }, new() { Id = 12, Value = "Afternoon" } } };
        Categories.Add(new()
        {
            Id = 1, Name = "Day Tours", DisplayOrder = 1, EProductResponses = new()
            {
                Product(101, "City Pass", EProductType.Pass, "<p>Guests show the pass at each attraction; no reservation needed.</p>", new(),
                    V(1011, "Adult", "18+", 5011, 49m, false), V(1012, "Child", "0-17", 5012, 25m, false)),
                Product(102, "Harbour Cruise & Island Tour", EProductType.Reservation, "<p>Reserve two sailings per guest. Lunch is included.</p>", new() { timeOfDay },
                    V(1021, "Adult", "18+", 5021, 129m, true, Parts()), V(1022, "Child", "3-17", 5022, 65m, true, Parts()))
            }
        });

        for (var day = 0; day < 28; day++)
        {
            var date = now.UtcDateTime.Date.AddDays(day);
            foreach (var (hour, name, option, capacity) in new[] { (9, "Morning Sailing", 11, (int?)20), (14, "Afternoon Sailing", 12, 20), (18, "Sunset Sailing", 12, null) })
            {
                var start = new DateTimeOffset(date.AddHours(hour), TimeSpan.Zero);
                var full = day == 3 && hour == 9;
                Events.Add(new StoredEvent
                {
                    CoreProductId = 6001, OptionIds = new[] { option },
                    Info = new Event { Id = Next(), Description = name, ReservationStartTime = start, ReservationEndTime = start.AddHours(2), Capacity = full ? 12 : capacity, RemainingCapacity = full ? 0 : capacity ?? 0, Available = !full }
                });
            }
        }

        BookingGuestDetail G(string first, string last, int bornYear, params BookingProductDetail[] lines) => new()
        {
            Reference = Guid.NewGuid(), FirstName = first, LastName = last, DateOfBirth = new DateTime(bornYear, 5, 17), Email = $"{first.ToLowerInvariant()}@guest.test", PhoneNumber = "+61 400 000 000", ProductDetails = lines.ToList()
        };
        BookingProductDetail L(int variantId, decimal quantity) => new() { VariantId = variantId, Quantity = quantity, BasketLineReference = Guid.NewGuid().ToString(), Confirmed = true, Reservations = new() };
        BookingDetails B(TradingEntityInfo te, BookingStatus status, int travelDays, string agentReference, params BookingGuestDetail[] guests)
        {
            var booked = now.AddDays(-Math.Max(5, 10 - travelDays));
            var b = new BookingDetails
            {
                Id = $"b-{Next()}", BasketId = Guid.NewGuid().ToString(), BookingReference = $"EV{Next()}", Status = status, Type = "Buyer", Agent = te.Name, AgentTradingEntityId = te.Id,
                BookingMadeBy = $"{te.Users[0].FirstName} {te.Users[0].LastName}", AgentReference = agentReference, BookingDate = booked, TravelDate = new DateTimeOffset(now.UtcDateTime.Date.AddDays(travelDays), TimeSpan.Zero),
                GuestBookingDetails = guests.ToList(), PrimaryContactDetails = new() { GuestReference = guests[0].Reference, GuestFirstName = guests[0].FirstName, GuestLastName = guests[0].LastName, GuestEmail = guests[0].Email, GuestPhone = guests[0].PhoneNumber }
            };
            b.BookingReferenceBarcode = Barcode(b.BookingReference);
            if (status is not (BookingStatus.Draft or BookingStatus.Pending)) b.PaymentDueDate = booked.Date.AddDays(30);
            Reprice(b);
            Bookings.Add(b);
            Audits.Add((b.Id, new AuditActivityInfo { User = b.BookingMadeBy, AuditDateTime = booked, OperationDescription = BookingAuditOperationDescriptions.Create, Details = new() { $"Reference {b.BookingReference}", $"{guests.Length} guest(s)", $"Total {b.Total:0.00}" } }));
            if (b.PaymentDueDate != null)
                Audits.Add((b.Id, new AuditActivityInfo { User = b.BookingMadeBy, AuditDateTime = booked.AddHours(2), OperationDescription = BookingAuditOperationDescriptions.Confirm, Details = new() { $"Total {b.Total:0.00}" } }));
            return b;
        }
        void Reserve(BookingDetails b, int guest, int slot, int eventIndexOnDay, bool permanent)
        {
            var line = b.GuestBookingDetails[guest].ProductDetails[0];
            var ev = Events.Where(e => e.Info.ReservationStartTime.Date == b.TravelDate.Date).ElementAt(eventIndexOnDay);
            Take(ev);
            line.Reservations.Add(new BookingReservation
            {
                ReservationId = Next(), EventId = ev.Info.Id, Index = slot, CoreProductId = ev.CoreProductId, ActivityName = ev.Info.Description, ReservationStartTime = ev.Info.ReservationStartTime,
                ReservationEndTime = ev.Info.ReservationEndTime, Permanent = permanent, ExpiresAtUtc = permanent ? null : DateTime.UtcNow.AddMinutes(ReservationMinutes)
            });
            Reprice(b);
        }

        var draft = B(acme, BookingStatus.Draft, 3, "ACME-101", G("Olivia", "Brown", 1985, L(1021, 1)), G("Noah", "Brown", 2015, L(1012, 1)));
        Reserve(draft, 0, 0, 1, false);
        // Booked when the adult pass cost 45.00: the editor's repricing shows the price change.
        var stale = B(acme, BookingStatus.Pending, 20, "ACME-102", G("Liam", "Smith", 1990, L(1011, 2)));
        Lines(stale).First().UnitPrice = 45m;
        stale.Total = stale.RecordedTotal = Lines(stale).Sum(l => l.LineTotal);
        var confirmed = B(acme, BookingStatus.Confirmed, 10, "ACME-103", G("Emma", "Jones", 1978, L(1021, 1)), G("Ava", "Jones", 2012, L(1022, 1)));
        foreach (var guest in new[] { 0, 1 }) { Reserve(confirmed, guest, 0, 0, true); Reserve(confirmed, guest, 0, 1, true); }
        B(acme, BookingStatus.ConfirmedPending, 30, "ACME-104", G("Mia", "Wilson", 1969, L(1011, 1)));
        B(acme, BookingStatus.Provisional, 14, "ACME-105", G("James", "Taylor", 1982, L(1011, 1)), G("Lucas", "Taylor", 2016, L(1012, 1)));
        B(acme, BookingStatus.ConfirmedEdit, 18, "ACME-106", G("Isla", "Martin", 1993, L(1011, 1)));
        B(acme, BookingStatus.Draft, -2, "ACME-107", G("Jack", "White", 1975, L(1011, 1)));
        // The statuses the agent's booking list filters on by default (travel from today).
        B(acme, BookingStatus.Incomplete, 4, "ACME-112", G("Ruby", "Clark", 1987, L(1011, 1)), G("Max", "Clark", 2018, L(1012, 1)));
        B(acme, BookingStatus.Incomplete, 25, "ACME-113", G("Ella", "Lewis", 1999, L(1011, 2)));
        B(acme, BookingStatus.PendingPayment, 6, "ACME-114", G("Oscar", "Walker", 1966, L(1011, 1)));
        B(acme, BookingStatus.OnTrip, 0, "ACME-115", G("Sofia", "Green", 1991, L(1011, 1)));
        B(acme, BookingStatus.CollectDetails, 9, "ACME-116", G("Ethan", "Baker", 1984, L(1011, 1)));
        B(acme, BookingStatus.DataCaptured, 16, "ACME-117", G("Lily", "Hill", 1979, L(1011, 1)), G("Finn", "Hill", 2011, L(1012, 1)));
        var waiting = new[] { B(acme, BookingStatus.WaitingPayment, -5, "ACME-108", G("Grace", "Lee", 1988, L(1011, 2))), B(acme, BookingStatus.WaitingPayment, -3, "ACME-109", G("Henry", "King", 1971, L(1011, 1), L(1012, 1))) };
        var paid = new[] { B(acme, BookingStatus.Paid, -25, "ACME-110", G("Chloe", "Hall", 1995, L(1011, 1))), B(acme, BookingStatus.Paid, -20, "ACME-111", G("Leo", "Young", 1960, L(1011, 3))) };
        B(globe, BookingStatus.Draft, 12, "GLB-201", G("Zoe", "Adams", 1980, L(1011, 1)));

        Batch MakeBatch(string number, InvoiceStatus status, DateTimeOffset date, DateTimeOffset? paidOn, BookingDetails[] bookings)
        {
            var batch = new Batch { AgentTradingEntityId = acme.Id, BookingIds = bookings.Select(b => b.Id).ToList(), Info = new InvoiceIndex { Id = $"ib-{Next()}", BatchNumber = number, Agent = acme.Name, Date = date, Status = status, MarkedAsPaidDate = paidOn, PaymentDueDate = date.AddDays(14) } };
            foreach (var b in bookings)
                Audits.Add((b.Id, new AuditActivityInfo { User = "System", AuditDateTime = date, OperationDescription = BookingAuditOperationDescriptions.Invoice, Details = new() { $"Invoice batch {number}" } }));
            Batches.Add(batch);
            Recount(batch);
            return batch;
        }
        MakeBatch("INV-0001", InvoiceStatus.Sent, now.AddDays(-2), null, waiting);
        MakeBatch("INV-0002", InvoiceStatus.Paid, now.AddDays(-30), now.AddDays(-15), paid);
        foreach (var b in paid)
            Audits.Add((b.Id, new AuditActivityInfo { User = $"{sam.FirstName} {sam.LastName}", AuditDateTime = now.AddDays(-15), OperationDescription = BookingAuditOperationDescriptions.MarkAsPaid, Details = new() { "Invoice batch INV-0002" } }));

        string Json(object o) => JsonSerializer.Serialize(o);
        string Svg(string text, string colour) => "data:image/svg+xml;base64," + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(
            $"<svg xmlns='http://www.w3.org/2000/svg' width='1200' height='360'><rect width='100%' height='100%' fill='{colour}'/><text x='50%' y='55%' font-size='56' text-anchor='middle' fill='white' font-family='sans-serif'>{text}</text></svg>"));
        Layouts.AddRange(new[]
        {
            ("/", "FullWidthImageBanner", Json(new { ImageUrl = Svg("Welcome to the Channel Portal", "#1d5c7a") })),
            ("/", "HtmlComponent", Json(new { HTML = "<h2>Welcome</h2><p>Make and manage bookings for your guests, reserve sailings and follow your invoices.</p>"
                + "<p><a href=\"/agent/bookings\">Agents: your bookings</a> &middot; <a href=\"/sales/bookings\">Sales staff: all bookings</a></p>" })),
            ("/", "MarkdownComponent", Json(new { Markdown = "### Getting started\n\n- **Agents**: open *Bookings* to create a booking.\n- **Sales staff**: open *Sales Bookings* and *Invoice Batches*." })),
            ("/", "ImageBanner", Json(new { Image = Svg("Harbour Cruise and Island Tour", "#2f7d4f"), Ratio = "10 / 3" })),
            ("/", "ImageComponent", Json(new { Url = Svg("City Pass", "#7a4b1d"), AspectRatio = "10 / 3", FitType = "cover" })),
            ("/", "FAQ", Json(new { FAQItems = new[] { new { Title = "How long is a reservation held?", Content = $"Temporary reservations are held for {ReservationMinutes} minutes; confirm the booking to keep them." }, new { Title = "When are invoices sent?", Content = "Confirmed bookings are invoiced in weekly batches." } } })),
            ("/", "TUICFooter", Json(new
            {
                InstagramLink = "https://instagram.example/evmelia", FacebookLink = "https://facebook.example/evmelia", YoutubeLink = "https://youtube.example/evmelia",
                Categories = new[] { new { SubCategories = new[] { new { Name = "About Us", Link = "/corporate/about-us", ExternalLink = false }, new { Name = "Contact Us", Link = "/corporate/contact-us", ExternalLink = false } } },
                                     new { SubCategories = new[] { new { Name = "Terms", Link = "/corporate/terms", ExternalLink = false }, new { Name = "Privacy", Link = "/corporate/privacy", ExternalLink = false } } } },
                Partners = new[] { new { Name = "Harbour Line", Link = "https://harbour.example", Logo = Svg("Harbour Line", "#444"), ExternalLink = true } }
            }))
        });
    }

    public void Recount(Batch batch)
    {
        var bookings = Bookings.Where(b => batch.BookingIds.Contains(b.Id)).ToList();
        batch.Info.NumberOfBookings = bookings.Count;
        batch.Info.Total = bookings.Sum(b => b.Total);
    }
}
