// Stand-in for the Channel Portal's back end, which can't be had: agent and sales booking endpoints,
// booking audit search and the bootstrap settings.
using System.Text;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Evberel.ChannelPortal.ViewModel.Shared.Models.Audit;
using Evberel.ChannelPortal.ViewModel.Shared.Models.Enums;
using Microsoft.AspNetCore.Mvc;
using A = Evberel.ChannelPortal.ViewModel.Shared.Models.Audit.BookingAuditOperationDescriptions;
using P = Evberel.ChannelPortal.ViewModel.Shared.Models.Permissions.ViewModelPermissions;

namespace Evberel.ChannelPortal.Server;

public static partial class Endpoints
{
    private const string NotFound = "Booking not found.";

    /// <summary>A booking the caller may see: its own entity's, or any for a seller (on agent routes only with CanEditBooking).</summary>
    private static BookingDetails Find(Store s, string id, bool sales = false)
    {
        var b = s.Bookings.FirstOrDefault(x => x.Id == id);
        return b != null && (b.AgentTradingEntityId == s.Me.Entity.Id || s.Me.Entity.IsSeller && (sales || s.Me.Can(P.CanEditBooking))) ? b : null;
    }

    private static List<BookingIndex> Rows(IEnumerable<BookingDetails> source, BookingSearchRequest r)
    {
        var f = r.Filters ?? new BookingSearchFilters();
        var pattern = r.SearchPattern?.Trim();
        var rows = source
            .Where(b => f.Statuses?.Count > 0 ? f.Statuses.Contains(b.Status) : b.Status is not (BookingStatus.Cancelled or BookingStatus.Deleted))
            .Where(b => f.TravelDateFrom == null || b.TravelDate.Date >= f.TravelDateFrom.Value.Date)
            .Where(b => f.TravelDateTo == null || b.TravelDate.Date <= f.TravelDateTo.Value.Date)
            .Where(b => string.IsNullOrEmpty(f.BookingReference) || Store.Has(b.BookingReference, f.BookingReference))
            .Select(Store.ToIndex)
            .Where(i => string.IsNullOrEmpty(pattern) || new[] { i.BookingNumber, i.AgentReferenceNumber, i.PrimaryContactName, i.Agent }.Any(v => Store.Has(v, pattern)));
        return Store.Sort(rows, string.IsNullOrEmpty(r.SortField) ? nameof(BookingIndex.TravelDate) : r.SortField, r.SortDirection).ToList();
    }

    private static Response<BookingSearchResult> Search(IEnumerable<BookingDetails> source, BookingSearchRequest r)
    {
        var (page, total) = Store.Page(Rows(source, r), null, 0, r.Page, r.PageSize);
        return Ok(new BookingSearchResult { Content = page, TotalElements = total, PageSize = r.PageSize > 0 ? r.PageSize : 10 });
    }

    /// <summary>
    /// Creates or updates a booking from what the editor sends. The store keeps its reservations; the prices sent
    /// only tell whether the editor showed old prices (then the booking comes back with TotalChanged).
    /// </summary>
    private static Response<BookingDetails> Save(Store s, BookingDetails incoming, bool create)
    {
        var b = create ? null : Find(s, incoming.Id);
        if (!create && b == null) return Fail<BookingDetails>(NotFound);
        if (b != null && Store.Locked(b) != null) return Fail(Store.Locked(b), b);
        var owner = s.Me.Entity.IsSeller ? s.Entities.FirstOrDefault(e => e.Id == incoming.AgentTradingEntityId && e.IsBuyer) : s.Me.Entity;
        if (create && owner == null) return Fail<BookingDetails>("Choose the agent this booking is for.");
        if (create)
        {
            b = new BookingDetails
            {
                Id = $"b-{s.Next()}", BasketId = incoming.BasketId ?? Guid.NewGuid().ToString(), Status = BookingStatus.Draft, Agent = owner.Name, AgentTradingEntityId = owner.Id,
                BookingReference = string.IsNullOrWhiteSpace(incoming.BookingReference) || s.Bookings.Any(x => x.BookingReference == incoming.BookingReference) ? $"EV{s.Next()}" : incoming.BookingReference,
                Type = s.Me.Entity.IsSeller ? "Seller" : "Buyer", BookingMadeBy = s.Me.Name, BookingDate = DateTimeOffset.UtcNow, GuestBookingDetails = new()
            };
            b.BookingReferenceBarcode = Store.Barcode(b.BookingReference);
            s.Bookings.Add(b);
        }
        var before = $"{b.Status}, {b.GuestBookingDetails.Count} guest(s), total {b.Total:0.00}";
        var oldLines = Store.Lines(b).ToList();
        var guests = incoming.GuestBookingDetails ?? new();
        foreach (var line in guests.SelectMany(g => g.ProductDetails ??= new()))
        {
            var old = oldLines.FirstOrDefault(o => o.BasketLineReference != null && o.BasketLineReference == line.BasketLineReference);
            line.Reservations = old?.Reservations.Where(r => r.Index < line.Quantity).ToList() ?? new();
            line.NewLine = false;
        }
        var kept = guests.SelectMany(g => g.ProductDetails).SelectMany(l => l.Reservations).ToHashSet();
        foreach (var gone in oldLines.SelectMany(l => l.Reservations).Where(r => !kept.Contains(r))) s.Release(gone);
        b.GuestBookingDetails = guests;
        b.PrimaryContactDetails = incoming.PrimaryContactDetails ?? new();
        b.AgentReference = incoming.AgentReference;
        b.TravelDate = incoming.TravelDate;
        if (!create && incoming.Status != b.Status && incoming.Status is BookingStatus.Draft or BookingStatus.Pending or BookingStatus.ContractorConfirmed or BookingStatus.ConfirmedEdit)
            b.Status = incoming.Status;
        s.Reprice(b);
        if (create) s.Audit(b.Id, s.Me.Name, A.Create, $"Reference {b.BookingReference}", $"{b.GuestBookingDetails.Count} guest(s)", $"Total {b.Total:0.00}");
        else s.Audit(b.Id, s.Me.Name, A.Edit, $"Before: {before}", $"After: {b.Status}, {b.GuestBookingDetails.Count} guest(s), total {b.Total:0.00}");
        return Ok(b);
    }

    private static Response<BookingDetails> SaveAndConfirm(Store s, BookingDetails incoming)
    {
        var saved = Save(s, incoming, string.IsNullOrEmpty(incoming.Id));
        if (!saved.Success) return saved;
        var errors = s.ConfirmationErrors(saved.Result);
        if (errors.Count > 0) return new Response<BookingDetails>(errors) { Result = saved.Result };
        s.Confirm(saved.Result, s.Me.Name);
        return saved;
    }

    public static void MapBookings(RouteGroupBuilder api, Store s)
    {
        const string agent = "ViewModel/AgentBookingDetails/";
        api.MapGet("ViewModel/BootstrapInfo/Bootstrap", () => new BootstrapInfo
        {
            ApplicationVersion = "stand-in-1.0",
            ChannelPortalGuestConfiguration = new() { IsGuestEmailRequired = true, IsGuestPhoneNumberRequired = false },
            ChannelPortalBookingConfiguration = new() { TimeWarningThresholdDays = 7, TimeWarningMessage = "Travel is less than a week away: confirm the booking soon." }
        }).Anon();

        api.MapPost(agent + "SearchBookings", (BookingSearchRequest r) => s.Me.Entity.IsBuyer
            ? Search(s.Bookings.Where(b => b.AgentTradingEntityId == s.Me.Entity.Id), r)
            : Fail<BookingSearchResult>("Only agents have agent bookings."));

        // The next invoice run takes the entity's bookings not yet in a batch, in the statuses a confirmed booking moves
        // through (those the bookings list shows by default, so the page opens on them).
        api.MapPost(agent + "SearchUpcomingInvoices", (BookingSearchRequest r) => s.Me.Entity.IsBuyer && s.Me.Can(P.CanViewUpcomingInvoices)
            ? Search(s.Bookings.Where(b => b.AgentTradingEntityId == s.Me.Entity.Id && b.Status is (BookingStatus.Incomplete or BookingStatus.PendingPayment
                or BookingStatus.OnTrip or BookingStatus.CollectDetails or BookingStatus.DataCaptured) && !s.Batches.Any(x => x.BookingIds.Contains(b.Id))), r)
            : Fail<BookingSearchResult>("You may not view upcoming invoices."));

        api.MapGet(agent + "BookingDetails", (string bookingId) => Find(s, bookingId) is { } b ? Ok(b) : Fail<BookingDetails>(NotFound));
        api.MapGet(agent + "FlatBookingDetails", (string bookingId) => Find(s, bookingId) is { } b ? Ok(s.Flatten(b)) : Fail<BookingDetails>(NotFound));
        api.MapPost(agent + "Booking", (BookingDetails b) => Save(s, b, true));
        api.MapPut(agent + "Booking", (BookingDetails b) => Save(s, b, false));
        api.MapPut(agent + "ConfirmedBooking", (BookingDetails b) => SaveAndConfirm(s, b));
        api.MapPost(agent + "TryUpdateAndConfirmBooking", (BookingDetails b) => SaveAndConfirm(s, b));

        api.MapDelete(agent + "Booking", ([FromBody] BookingDetails incoming) =>
        {
            var b = Find(s, incoming.Id);
            if (b == null) return Fail<BookingDetails>(NotFound);
            if (Store.Locked(b) != null) return Fail(Store.Locked(b), b);
            foreach (var line in Store.Lines(b)) { line.Reservations.ForEach(s.Release); line.Reservations.Clear(); }
            b.Status = BookingStatus.Cancelled;
            s.Audit(b.Id, s.Me.Name, A.Delete, $"Reference {b.BookingReference}");
            s.Reprice(b);
            return Ok(b);
        });

        api.MapPost(agent + "BulkUpdateStatusToDraft", (List<string> ids) =>
        {
            var errors = new List<string>();
            foreach (var id in ids)
            {
                var b = Find(s, id);
                if (b?.Status != BookingStatus.Confirmed) { errors.Add($"{b?.BookingReference ?? id} is not a confirmed booking."); continue; }
                b.Status = BookingStatus.Draft;
                s.Audit(b.Id, s.Me.Name, A.Edit, "Moved to draft");
            }
            return new Response<bool>(errors) { Result = errors.Count == 0 };
        });

        api.MapPost(agent + "BulkConfirmBooking", (BookingBulkConfirmRequest r) =>
        {
            var result = new BookingBulkConfirmResult { FailedBookings = new() };
            foreach (var id in r.BookingIds ?? new())
            {
                var b = Find(s, id);
                if (b != null && s.ConfirmationErrors(b).Count == 0) s.Confirm(b, s.Me.Name);
                else result.FailedBookings.Add(new BookingIdAndReferences { Id = id, BookingReference = b?.BookingReference ?? id, AgentReference = b?.AgentReference });
            }
            return Ok(result);
        });

        api.MapPost(agent + "GenerateBookingReference", () => Ok($"EV{s.Next()}"));
        api.MapPost(agent + "Basket", () => Ok(new ChannelPortalBasketInfo { BasketId = Guid.NewGuid().ToString() }));

        api.MapPost(agent + "RemoveGuest", (RemoveGuestRequest r) =>
        {
            var b = Find(s, r.BookingId);
            var guest = b?.GuestBookingDetails.FirstOrDefault(g => g.Reference == r.GuestReference);
            if (guest == null) return Fail<BookingDetails>("Guest not found.");
            if (Store.Locked(b) != null) return Fail(Store.Locked(b), b);
            foreach (var line in guest.ProductDetails) line.Reservations.ForEach(s.Release);
            b.GuestBookingDetails.Remove(guest);
            if (b.PrimaryContactDetails?.GuestReference == guest.Reference) b.PrimaryContactDetails = new();
            s.Reprice(b);
            s.Audit(b.Id, s.Me.Name, A.Edit, $"Removed guest {guest.FirstName} {guest.LastName}");
            return Ok(b);
        });

        api.MapPost(agent + "ValidateGuestProducts", (ValidateGuestProductsRequest r) =>
        {
            var result = new ValidateGuestProductsResult();
            var age = Store.Age(r.Guest.DateOfBirth, r.BookingTravelDate);
            foreach (var line in r.Guest.ProductDetails ?? new())
            {
                var v = s.Variant(line.VariantId);
                if (v == null) result.ErrorMessages.Add(new() { CoreProductId = line.CoreProductId, Error = $"{line.ProductFullName} is no longer sold." });
                else if (!Store.AgeFits(v.AgeRange, age)) result.ErrorMessages.Add(new() { CoreProductId = line.CoreProductId, Error = $"{v.ProductName} - {v.Name} is for ages {v.AgeRange}; {r.Guest.FirstName} is {age} on the travel date." });
            }
            return Ok(result);
        });

        api.MapPost(agent + "GetVariantsForGuestProducts", (VariantsForGuestProductsRequest r) =>
        {
            var result = new VariantsForGuestProductsInfo();
            foreach (var g in r.Guests ?? new())
            {
                var product = s.Products.FirstOrDefault(p => p.Id == g.EProductId);
                if (product == null) return Fail<VariantsForGuestProductsInfo>("Product not found.");
                var age = Store.Age(g.GuestDateOfBirth, r.BookingTravelDate);
                result.VariantsForGuestProducts.Add(new ProductVariantsForGuest
                {
                    GuestReference = g.GuestReference,
                    ValidVariants = product.EProductVariantInfos.Where(v => Store.AgeFits(v.AgeRange, age)).Select(v => new ValidVariantInfo { VariantId = v.Id, VariantName = $"{v.Name} ({v.AgeRange})" }).ToList()
                });
            }
            return Ok(result);
        });

        api.MapGet(agent + "UpcomingBookingInvoiceDateTime", () =>
        {
            // Invoice batches run every Monday at 06:00 UTC.
            var today = DateTime.UtcNow.Date;
            var days = ((int)DayOfWeek.Monday - (int)today.DayOfWeek + 7) % 7;
            return Ok(new DateTimeOffset(today.AddDays(days == 0 ? 7 : days).AddHours(6), TimeSpan.Zero));
        });

        api.MapPost(agent + "Pricing", (BookingDetails b) =>
        {
            if (b == null) return Fail<IEnumerable<BasketLinePriceResponse>>("Send the booking to price.");
            return Ok(Store.Lines(b).Select(line => new BasketLinePriceResponse { LineId = line.BasketLineReference, Quantity = (int)line.Quantity, UnitPrice = s.Variant(line.VariantId)?.Price }).ToList().AsEnumerable());
        });

        const string sales = "ViewModel/SalesBookingDetails/";
        api.MapPost(sales + "SearchBookings", (BookingSearchRequest r) => s.Me.Entity.IsSeller ? Search(s.Bookings, r) : Fail<BookingSearchResult>("Only the seller sees all bookings."));
        api.MapGet(sales + "BookingDetails", (string bookingId) => s.Me.Entity.IsSeller && Find(s, bookingId, true) is { } b ? Ok(b) : Fail<BookingDetails>(NotFound));
        api.MapPost(sales + "GetBookingCsvTable", (BookingSearchRequest r) =>
        {
            if (!s.Me.Entity.IsSeller) return Fail<string>("Only the seller sees all bookings.");
            static string Q(object v) => "\"" + (v?.ToString() ?? "").Replace("\"", "\"\"") + "\"";
            var csv = new StringBuilder("Booking Number,Agent Reference,Agent,Travel Date,Status,Primary Contact,Guests,Total\n");
            foreach (var i in Rows(s.Bookings, r))
                csv.AppendJoin(',', Q(i.BookingNumber), Q(i.AgentReferenceNumber), Q(i.Agent), Q(i.TravelDate.ToString("yyyy-MM-dd")), Q(i.Status.GetPropertyName()), Q(i.PrimaryContactName), i.NumberOfGuests, i.Total.ToString("0.00")).Append('\n');
            return Ok(csv.ToString());
        });

        api.MapPost("ViewModel/BookingAudit/SearchBookingAudits", (BookingAuditSearchRequest r) =>
        {
            if (Find(s, r.BookingId, true) == null) return Fail<AuditActivitySearchResult>(NotFound);
            var f = r.Filters ?? new BookingAuditSearchFilters();
            var rows = s.Audits.Where(a => a.BookingId == r.BookingId).Select(a => a.Info)
                .Where(a => f.Actions?.Count > 0 != true || f.Actions.Contains(a.OperationDescription))
                .Where(a => f.ChangeDateFrom == null || a.AuditDateTime.Date >= f.ChangeDateFrom.Value.Date)
                .Where(a => f.ChangeDateTo == null || a.AuditDateTime.Date <= f.ChangeDateTo.Value.Date)
                .Where(a => string.IsNullOrWhiteSpace(f.ChangedBy) || Store.Has(a.User, f.ChangedBy.Trim()));
            var (page, total) = Store.Page(rows, string.IsNullOrEmpty(r.SortField) ? nameof(AuditActivityInfo.AuditDateTime) : r.SortField, r.SortDirection, r.Page, r.PageSize);
            return Ok(new AuditActivitySearchResult { TotalItems = total, Items = page });
        });
    }
}
