// Stand-in for the Channel Portal's back end, which can't be had: event search and reservations (which
// take and give back event capacity), and the product catalogue.
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Evberel.ChannelPortal.ViewModel.Shared.Models.EProduct;
using Evberel.ChannelPortal.ViewModel.Shared.Models.Product;
using A = Evberel.ChannelPortal.ViewModel.Shared.Models.Audit.BookingAuditOperationDescriptions;

namespace Evberel.ChannelPortal.Server;

public static partial class Endpoints
{
    /// <summary>Adds a temporary reservation of the event to one unit (slot) of a line, or says why it can't.</summary>
    private static string Reserve(Store s, BookingDetails b, BookingProductDetail line, int slot, StoredEvent ev, int componentIndex)
    {
        var allowed = Store.Reservable(s.Variant(line.VariantId)).FirstOrDefault(c => c.CoreProductId == ev.CoreProductId);
        if (allowed.Count == 0) return $"{ev.Info.Description} is not part of {line.ProductFullName}.";
        if (slot < 0 || slot >= line.Quantity) return "There is no such unit on this booking line.";
        var inSlot = line.Reservations.Where(r => r.Index == slot && r.CoreProductId == ev.CoreProductId).ToList();
        if (inSlot.Any(r => r.EventId == ev.Info.Id)) return $"{ev.Info.Description} is already reserved for this guest.";
        if (inSlot.Count >= allowed.Count) return $"Only {allowed.Count} reservation(s) can be made for {line.ProductFullName}.";
        if (s.Take(ev) is { } full) return full;
        line.Reservations.Add(new BookingReservation
        {
            ReservationId = s.Next(), EventId = ev.Info.Id, Index = slot, CoreProductId = ev.CoreProductId, ComponentIndex = componentIndex, ActivityName = ev.Info.Description,
            ReservationStartTime = ev.Info.ReservationStartTime, ReservationEndTime = ev.Info.ReservationEndTime, Permanent = false, ExpiresAtUtc = DateTime.UtcNow.AddMinutes(Store.ReservationMinutes)
        });
        s.Audit(b.Id, s.Me.Name, A.ReservationCreate, $"{ev.Info.Description} {ev.Info.ReservationStartTime:yyyy-MM-dd HH:mm} for {line.ProductFullName}");
        return null;
    }

    private static (BookingDetails Booking, BookingGuestDetail Guest, BookingProductDetail Line, string Error) FindLine(Store s, string bookingId, string lineId)
    {
        var b = Find(s, bookingId);
        var guest = b?.GuestBookingDetails.FirstOrDefault(g => g.ProductDetails.Any(l => l.BasketLineReference == lineId));
        var line = guest?.ProductDetails.First(l => l.BasketLineReference == lineId);
        return (b, guest, line, b == null ? NotFound : line == null ? "Booking line not found." : Store.Locked(b));
    }

    private static Response<BookingDetails> Flat(Store s, BookingDetails b, IEnumerable<string> errors = null)
    {
        s.Reprice(b);
        return new Response<BookingDetails>(errors ?? Enumerable.Empty<string>()) { Result = s.Flatten(b) };
    }

    public static void MapReservations(RouteGroupBuilder api, Store s)
    {
        const string res = "ViewModel/Reservations/";
        api.MapPost(res + "Search", (EventSearchRequest r) =>
        {
            var f = r.Filters ?? new EventSearchFilters();
            var events = s.Events.Where(e => e.CoreProductId == r.CoreProductId)
                .Where(e => f.Date == null ? e.Info.ReservationStartTime >= DateTimeOffset.UtcNow.Date : e.Info.ReservationStartTime.Date == f.Date.Value.Date)
                .Where(e => (f.AppliedReservationFilters ?? new()).Values.All(options => options == null || options.Count == 0 || options.Intersect(e.OptionIds).Any()))
                .OrderBy(e => e.Info.ReservationStartTime)
                .Select(e => new Event
                {
                    Id = e.Info.Id, Description = e.Info.Description, ReservationStartTime = e.Info.ReservationStartTime, ReservationEndTime = e.Info.ReservationEndTime, Capacity = e.Info.Capacity,
                    RemainingCapacity = e.Info.RemainingCapacity, Available = e.Info.Available && e.Info.ReservationStartTime > DateTimeOffset.UtcNow
                });
            return Ok(new EventSearchResult { Content = events.ToList() });
        });

        api.MapPost(res + "Reservation", (CreateReservationRequest r) =>
        {
            var (b, _, line, error) = FindLine(s, r.BookingId, r.BookingLineReference);
            if (error != null) return b == null ? Fail<BookingDetails>(error) : Flat(s, b, new[] { error });
            var ev = s.Events.FirstOrDefault(e => e.Info.Id == r.EventId && (r.CoreProductId == null || e.CoreProductId == r.CoreProductId));
            var failed = ev == null ? "Event not found." : Reserve(s, b, line, r.LineIndex, ev, r.ComponentIndex);
            return failed == null ? Flat(s, b) : Flat(s, b, new[] { failed });
        });

        api.MapPost(res + "ReleaseReservation", (ReleaseReservationRequest r) =>
        {
            var (b, _, line, error) = FindLine(s, r.BookingId, r.BookingLineId);
            if (error != null) return b == null ? Fail<BookingDetails>(error) : Flat(s, b, new[] { error });
            var reservation = line.Reservations.FirstOrDefault(x => x.Index == r.LineIndex && (r.ReservationId != 0 ? x.ReservationId == r.ReservationId : x.EventId == r.EventId));
            if (reservation == null) return Flat(s, b, new[] { "Reservation not found." });
            s.Release(reservation);
            line.Reservations.Remove(reservation);
            s.Audit(b.Id, s.Me.Name, A.ReservationRelease, $"{reservation.ActivityName} {reservation.ReservationStartTime:yyyy-MM-dd HH:mm} for {line.ProductFullName}");
            return Flat(s, b);
        });

        api.MapPost(res + "ReleaseAllReservations", (ReleaseAllReservationsRequest r) =>
        {
            var (b, guest, line, error) = FindLine(s, r.BookingId, r.BasketLineId);
            if (error != null) return b == null ? Fail<BookingDetails>(error) : Flat(s, b, new[] { error });
            if (guest.Reference != r.GuestReference) return Flat(s, b, new[] { "The line does not belong to this guest." });
            var released = line.Reservations.Where(x => x.Index == r.Index).ToList();
            released.ForEach(s.Release);
            line.Reservations.RemoveAll(released.Contains);
            s.Audit(b.Id, s.Me.Name, A.ReservationReleaseAll, $"{released.Count} reservation(s) of {line.ProductFullName} for {guest.FullName}");
            return Flat(s, b);
        });

        api.MapPost(res + "TryApplyReservationToAllGuests", (ApplyReservationToAllRequest r) =>
        {
            var (b, guest, line, error) = FindLine(s, r.BookingId, r.BasketLineId);
            if (error != null) return b == null ? Fail<BookingDetails>(error) : Flat(s, b, new[] { error });
            var errors = new List<string>();
            foreach (var other in b.GuestBookingDetails.Where(g => g != guest))
            {
                var target = other.ProductDetails.FirstOrDefault(l => l.EProductId == line.EProductId);
                if (target == null) { errors.Add($"{other.FullName} has no {line.EProductName}."); continue; }
                foreach (var source in line.Reservations.Where(x => x.Index == r.Index))
                    if (Reserve(s, b, target, Math.Min(r.Index, (int)target.Quantity - 1), s.Events.First(e => e.Info.Id == source.EventId), source.ComponentIndex) is { } failed && !failed.Contains("already reserved"))
                        errors.Add($"{other.FullName}: {failed}");
            }
            s.Audit(b.Id, s.Me.Name, A.ReservationTryApplyAll, $"From {guest.FullName} for {line.ProductFullName}", errors.Count == 0 ? "Applied to all guests" : $"{errors.Count} problem(s)");
            return Flat(s, b, errors);
        });

        api.MapPost(res + "Refresh", (RefreshReservationsRequest r) =>
        {
            var b = Find(s, r.BookingId);
            if (b == null) return Fail<BookingDetails>(NotFound);
            foreach (var reservation in Store.Lines(b).SelectMany(l => l.Reservations).Where(x => !x.Permanent))
                reservation.ExpiresAtUtc = DateTime.UtcNow.AddMinutes(Store.ReservationMinutes);
            s.Reprice(b);
            return Ok(r.FlattenResponse ? s.Flatten(b) : b);
        });

        const string product = "ViewModel/EProduct/";
        api.MapGet(product + "CategoryProducts/{tradingEntityId}", (string tradingEntityId) =>
            tradingEntityId == s.Me.Entity.Id && s.Me.Entity.IsBuyer || s.Me.Entity.IsSeller && s.Entities.Any(e => e.Id == tradingEntityId && e.IsBuyer)
                ? Ok(s.Categories.AsEnumerable())
                : Fail<IEnumerable<ECategoryProductResponse>>("No products are sold to this trading entity."));
        api.MapGet(product + "EProductById/{id:int}", (int id) => s.Products.FirstOrDefault(p => p.Id == id) is { } p ? Ok(p) : Fail<EProductResponse>("Product not found."));
        api.MapPost(product + "GetManyEProductsByIds", (List<int> ids) => Ok(s.Products.Where(p => ids.Contains(p.Id)).ToList().AsEnumerable()));
        api.MapPost(product + "GetPrice", (EProductPriceRequest r) =>
        {
            var v = s.Variant(r.VariantId);
            if (v == null || s.ProductOf(r.VariantId).Id != r.EProductId) return Fail<decimal>("Product variant not found.");
            var addOn = v.EProductAddonInfos?.FirstOrDefault(a => a.Id == r.AddOnId);
            if (r.AddOnId != null && addOn == null) return Fail<decimal>("Add-on not found.");
            if (r.Quantity < v.MinPurchaseLimit || r.Quantity > v.MaxPurchaseLimit) return Fail<decimal>($"The quantity must be between {v.MinPurchaseLimit} and {v.MaxPurchaseLimit}.");
            return Ok((v.Price + (addOn?.Price ?? 0)) * r.Quantity);
        });
    }
}
