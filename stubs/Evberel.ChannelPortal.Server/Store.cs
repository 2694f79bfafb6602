// Stand-in for the Channel Portal's back end, which can't be had: the in-memory store, its seed and the
// booking rules (pricing, age checks, reservations and their expiry, confirmation checks, audit).
using System.Reflection;
using System.Text;
using System.Text.Json;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Evberel.ChannelPortal.ViewModel.Shared.Models.Audit;
using Evberel.ChannelPortal.ViewModel.Shared.Models.EProduct;
using Evberel.ChannelPortal.ViewModel.Shared.Models.Enums;
using Evberel.ChannelPortal.ViewModel.Shared.Models.Invoice;
using Evberel.ChannelPortal.ViewModel.Shared.Models.Product;
using Evberel.ChannelPortal.ViewModel.Shared.Models.TradingEntity;
using P = Evberel.ChannelPortal.ViewModel.Shared.Models.Permissions.ViewModelPermissions;

namespace Evberel.ChannelPortal.Server;

public record Caller(TradingEntityUser User, TradingEntityInfo Entity, HashSet<string> Perms)
{
    public bool Can(string permission) => Perms.Contains(permission);
    public string Name => $"{User.FirstName} {User.LastName}";
}

public class StoredEvent
{
    public Event Info { get; set; }
    public int CoreProductId { get; set; }
    public int[] OptionIds { get; set; }
}

public class Batch
{
    public InvoiceIndex Info { get; set; }
    public string AgentTradingEntityId { get; set; }
    public List<string> BookingIds { get; set; } = new();
}

public partial class Store
{
    public const int ReservationMinutes = 30;
    public readonly SemaphoreSlim Gate = new(1, 1);
    private static readonly AsyncLocal<Caller> _me = new();
    public Caller Me { get => _me.Value; set => _me.Value = value; }
    private readonly ILogger _log;
    private int _seq = 1000;

    public List<TradingEntityInfo> Entities { get; } = new();
    /// <summary>Sign-in e-mail and password per user id (a user without a password has not followed the link yet).</summary>
    public Dictionary<string, (string Email, string Password)> Logins { get; } = new();
    public Dictionary<string, (string UserId, DateTime Expires)> ResetTokens { get; } = new();
    public List<TradingEntityUserRole> Roles { get; } = new()
    {
        new() { RoleId = "bookings", DisplayName = "Booking Manager", Description = "Edits bookings." },
        new() { RoleId = "invoices", DisplayName = "Invoice Manager", Description = "Sees upcoming invoices; marks invoice batches paid or unpaid." },
        new() { RoleId = "admin", DisplayName = "Business Admin", Description = "Manages the business profile and its users." }
    };
    public List<ECustomerInfo> Customers { get; } = new();
    public List<ECategoryProductResponse> Categories { get; } = new();
    public List<StoredEvent> Events { get; } = new();
    public List<BookingDetails> Bookings { get; } = new();
    public List<Batch> Batches { get; } = new();
    public List<(string BookingId, AuditActivityInfo Info)> Audits { get; } = new();

    public Store(ILogger<Store> log)
    {
        _log = log;
        Seed();
    }

    public int Next() => ++_seq;
    public IEnumerable<TradingEntityUser> Users => Entities.SelectMany(e => e.Users);
    public TradingEntityUser UserByEmail(string email) => Users.FirstOrDefault(u => string.Equals(Logins[u.UserId].Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));
    public TradingEntityInfo EntityOf(string userId) => Entities.FirstOrDefault(e => e.Users.Any(u => u.UserId == userId));
    public IEnumerable<EProductResponse> Products => Categories.SelectMany(c => c.EProductResponses);
    public EProductVariantResponse Variant(int variantId) => Products.SelectMany(p => p.EProductVariantInfos).FirstOrDefault(v => v.Id == variantId);
    public EProductResponse ProductOf(int variantId) => Products.FirstOrDefault(p => p.EProductVariantInfos.Any(v => v.Id == variantId));

    /// <summary>Permissions come from the user's roles (an admin holds every role); some roles mean more for a seller.</summary>
    public static HashSet<string> PermissionsOf(TradingEntityInfo te, TradingEntityUser u)
    {
        var result = new HashSet<string>();
        foreach (var role in u.IsAdmin ? new List<string> { "bookings", "invoices", "admin" } : u.RoleIds ?? new())
        {
            if (role == "bookings") result.Add(P.CanEditBooking);
            if (role == "invoices" && te.IsSeller) { result.Add(P.CanMarkAsPaid); result.Add(P.CanMarkAsWaitingPayment); }
            if (role == "invoices" && te.IsBuyer) result.Add(P.CanViewUpcomingInvoices);
            if (role == "admin") { result.Add(P.CanManageBusinessAccount); result.Add(P.CanManageUsers); }
            if (role == "admin" && te.IsSeller) result.Add(P.CanManageAgents);
        }
        return result;
    }

    public TradingEntityUser AddUser(TradingEntityInfo te, string first, string last, string email, string password, bool admin, params string[] roles)
    {
        var user = new TradingEntityUser { UserId = $"u-{Next()}", FirstName = first, LastName = last, Status = "Active", IsAdmin = admin, RoleIds = roles.ToList() };
        te.Users.Add(user);
        Logins[user.UserId] = (email, password);
        if (password == null) SendPasswordLink(user);
        return user;
    }

    /// <summary>Stands in for the e-mail: the link to set a password is written to the log.</summary>
    public void SendPasswordLink(TradingEntityUser user)
    {
        var token = Guid.NewGuid().ToString("N");
        ResetTokens[token] = (user.UserId, DateTime.UtcNow.AddHours(24));
        _log.LogWarning("Password link for {Email}: /account/password-reset?t={Token}", Logins[user.UserId].Email, token);
    }

    public void Audit(string bookingId, string user, string operation, params string[] details) =>
        Audits.Add((bookingId, new AuditActivityInfo { User = user, AuditDateTime = DateTimeOffset.UtcNow, OperationDescription = operation, Details = details.ToList() }));

    public static int Age(DateTime dateOfBirth, DateTime at)
    {
        var age = at.Year - dateOfBirth.Year;
        return dateOfBirth.Date > at.Date.AddYears(-age) ? age - 1 : age;
    }

    /// <summary>Age ranges read "0-17" or "18+".</summary>
    public static bool AgeFits(string range, int age)
    {
        if (string.IsNullOrWhiteSpace(range)) return true;
        var parts = range.TrimEnd('+').Split('-');
        return age >= int.Parse(parts[0]) && (parts.Length < 2 || age <= int.Parse(parts[1]));
    }

    // ---- reservations ----

    /// <summary>The reservable parts of a variant and how many reservations each needs per unit.</summary>
    public static List<(int CoreProductId, int Count)> Reservable(EProductVariantResponse v)
    {
        if (v == null || !v.RequiresReservation) return new();
        var components = (v.ComponentProducts ?? new()).Where(c => c.AllowReservation).Select(c => (c.CoreProductId, c.Quantity ?? 1)).ToList();
        return components.Count > 0 ? components : new() { (v.CoreProductId, 1) };
    }

    public bool SlotComplete(BookingProductDetail line, int index) =>
        Reservable(Variant(line.VariantId)).All(c => line.Reservations.Count(r => r.Index == index && (r.CoreProductId ?? line.CoreProductId) == c.CoreProductId) >= c.Count);

    public void Release(BookingReservation r)
    {
        var ev = Events.FirstOrDefault(e => e.Info.Id == r.EventId);
        if (ev?.Info.Capacity != null) { ev.Info.RemainingCapacity++; ev.Info.Available = true; }
    }

    public string Take(StoredEvent ev)
    {
        if (ev.Info.ReservationStartTime < DateTimeOffset.UtcNow) return $"{ev.Info.Description} has already started.";
        if (ev.Info.Capacity == null) return null;
        if (ev.Info.RemainingCapacity <= 0) return $"{ev.Info.Description} on {ev.Info.ReservationStartTime:d MMM HH:mm} is full.";
        ev.Info.Available = --ev.Info.RemainingCapacity > 0;
        return null;
    }

    /// <summary>Temporary reservations give their place back when they expire.</summary>
    public void Sweep()
    {
        foreach (var b in Bookings)
            foreach (var line in Lines(b))
                foreach (var r in line.Reservations.Where(r => !r.Permanent && r.ExpiresAtUtc < DateTime.UtcNow).ToList())
                {
                    Release(r);
                    line.Reservations.Remove(r);
                    Audits.Add((b.Id, new AuditActivityInfo { User = "System", AuditDateTime = DateTimeOffset.UtcNow, OperationDescription = BookingAuditOperationDescriptions.ReservationRelease, Details = new() { $"{r.ActivityName} expired" } }));
                }
    }

    public static IEnumerable<BookingProductDetail> Lines(BookingDetails b) => b.GuestBookingDetails.SelectMany(g => g.ProductDetails);

    // ---- pricing and shapes ----

    /// <summary>
    /// Fills names, current prices, totals and reservation flags of every line from the catalogue. Lines that carried
    /// another price are summarised, and then TotalChanged is set with RecordedTotal holding the old total.
    /// </summary>
    public void Reprice(BookingDetails b)
    {
        var before = Lines(b).Sum(l => l.LineTotal);
        b.PrimaryContactDetails ??= new();
        b.ProductPriceChangeSummaries = new();
        foreach (var g in b.GuestBookingDetails)
        {
            if (g.Reference == Guid.Empty) g.Reference = Guid.NewGuid();
            g.ProductDetails ??= new();
            g.Errors = new();
            g.DisplayOrder = b.GuestBookingDetails.IndexOf(g);
            foreach (var line in g.ProductDetails)
            {
                var v = Variant(line.VariantId);
                var p = ProductOf(line.VariantId);
                line.BasketLineReference ??= Guid.NewGuid().ToString();
                line.Reservations ??= new();
                line.Errors = new();
                line.DisplayOrder = g.ProductDetails.IndexOf(line);
                if (v == null) { line.Errors.Add("This product is no longer sold."); continue; }
                if (line.UnitPrice != 0 && line.UnitPrice != v.Price && b.ProductPriceChangeSummaries.All(s => s.VariantId != v.Id))
                    b.ProductPriceChangeSummaries.Add(new() { ProductName = $"{p.Name} - {v.Name}", VariantId = v.Id, PastPrice = line.UnitPrice, CurrentPrice = v.Price });
                line.EProductId = p.Id;
                line.CoreProductId = v.CoreProductId;
                line.EProductName = p.Name;
                line.EProductVariantName = v.Name;
                line.ProductFullName = $"{p.Name} - {v.Name}";
                line.AgeRange = v.AgeRange;
                line.UnitPrice = v.Price;
                line.RequiresReservations = v.RequiresReservation;
                line.MaxReservationsAllowed = Reservable(v).Sum(c => c.Count);
                SetFlags(line, Enumerable.Range(0, (int)line.Quantity));
            }
        }
        b.Total = Lines(b).Sum(l => l.LineTotal);
        b.TotalChanged = b.ProductPriceChangeSummaries.Count > 0;
        b.RecordedTotal = b.TotalChanged ? before : b.Total;
    }

    private void SetFlags(BookingProductDetail line, IEnumerable<int> slots)
    {
        line.HasReservations = line.Reservations.Any();
        line.HasTemporaryReservations = line.Reservations.Any(r => !r.Permanent);
        line.AllReservationsCompleted = !line.RequiresReservations || slots.All(i => SlotComplete(line, i));
    }

    private static T Clone<T>(T value) => JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(value));

    /// <summary>The reservations page works on one line per unit: Index 0..n-1, each with its own reservations.</summary>
    public BookingDetails Flatten(BookingDetails b)
    {
        var flat = Clone(b);
        foreach (var g in flat.GuestBookingDetails)
            g.ProductDetails = g.ProductDetails.SelectMany(line => Enumerable.Range(0, Math.Max((int)line.Quantity, 1)).Select(i =>
            {
                var unit = Clone(line);
                unit.Index = i;
                unit.Quantity = 1;
                unit.Reservations = line.Reservations.Where(r => r.Index == i).ToList();
                SetFlags(unit, new[] { i });
                return unit;
            })).ToList();
        return flat;
    }

    public List<string> ConfirmationErrors(BookingDetails b)
    {
        var errors = new List<string>();
        if (Locked(b) != null) errors.Add(Locked(b));
        if (b.TravelDate.Date < DateTime.UtcNow.Date) errors.Add($"Booking {b.BookingReference}: the travel date is in the past.");
        if (b.GuestBookingDetails.Count == 0) errors.Add($"Booking {b.BookingReference} has no guests.");
        if (string.IsNullOrWhiteSpace(b.PrimaryContactDetails?.GuestFirstName)) errors.Add($"Booking {b.BookingReference} has no primary contact.");
        foreach (var g in b.GuestBookingDetails)
        {
            var name = $"{g.FirstName} {g.LastName}";
            if (g.ProductDetails.Count == 0) errors.Add($"{name} has no products.");
            foreach (var line in g.ProductDetails)
            {
                var v = Variant(line.VariantId);
                var age = Age(g.DateOfBirth, b.TravelDate.Date);
                if (v == null) errors.Add($"{line.ProductFullName} for {name} is no longer sold.");
                else if (!AgeFits(v.AgeRange, age)) errors.Add($"{line.ProductFullName} ({v.AgeRange}) does not suit {name}, who is {age} on the travel date.");
                else if (!line.AllReservationsCompleted) errors.Add($"Reservations for {line.ProductFullName} ({name}) are incomplete.");
            }
        }
        return errors;
    }

    public static string Locked(BookingDetails b) =>
        b.Status is BookingStatus.Paid or BookingStatus.WaitingPayment or BookingStatus.Invoiced or BookingStatus.Cancelled or BookingStatus.Deleted
            ? $"Booking {b.BookingReference} is {b.Status.GetPropertyName()} and can no longer be changed." : null;

    public void Confirm(BookingDetails b, string user)
    {
        b.Status = BookingStatus.Confirmed;
        b.PaymentDueDate ??= DateTimeOffset.UtcNow.Date.AddDays(30);
        foreach (var r in Lines(b).SelectMany(l => l.Reservations)) { r.Permanent = true; r.ExpiresAtUtc = null; }
        Reprice(b);
        Audit(b.Id, user, BookingAuditOperationDescriptions.Confirm, $"Total {b.Total:0.00}");
    }

    // ---- search rows ----

    public static BookingIndex ToIndex(BookingDetails b) => new()
    {
        Id = b.Id, BookingNumber = b.BookingReference, AgentReferenceNumber = b.AgentReference, Agent = b.Agent,
        AgentTradingEntityId = b.AgentTradingEntityId, TravelDate = b.TravelDate, Status = b.Status,
        PrimaryContactName = $"{b.PrimaryContactDetails?.GuestFirstName} {b.PrimaryContactDetails?.GuestLastName}".Trim(),
        NumberOfGuests = b.GuestBookingDetails.Count, Total = b.Total
    };

    /// <summary>Sorts by the named property of the row (unknown names keep the order) and cuts the 1-based page.</summary>
    public static (List<T> Rows, int Total) Page<T>(IEnumerable<T> rows, string sortField, object direction, int page, int pageSize)
    {
        var all = Sort(rows, sortField, direction).ToList();
        pageSize = pageSize > 0 ? pageSize : 10;
        return (all.Skip((Math.Max(page, 1) - 1) * pageSize).Take(pageSize).ToList(), all.Count);
    }

    public static IEnumerable<T> Sort<T>(IEnumerable<T> rows, string sortField, object direction)
    {
        var property = typeof(T).GetProperty(sortField ?? "", BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
        if (property == null) return rows;
        return Convert.ToInt32(direction) == 1 ? rows.OrderByDescending(x => property.GetValue(x)) : rows.OrderBy(x => property.GetValue(x));
    }

    public static bool Has(string value, string pattern) => value?.Contains(pattern, StringComparison.OrdinalIgnoreCase) == true;

    public static string Barcode(string text)
    {
        var x = 0;
        var bars = string.Concat(text.SelectMany(c => Convert.ToString(c, 2).PadLeft(8, '0')).Select(bit => (x += 2, bit) is var (pos, b) && b == '1' ? $"<rect x='{pos}' width='2' height='40'/>" : ""));
        return "data:image/svg+xml;base64," + Convert.ToBase64String(Encoding.UTF8.GetBytes($"<svg xmlns='http://www.w3.org/2000/svg' width='{x + 4}' height='40'>{bars}</svg>"));
    }
}
