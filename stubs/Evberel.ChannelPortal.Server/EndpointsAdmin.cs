// Stand-in for the Channel Portal's back end, which can't be had: trading entities (agents), their users
// and roles, and invoice batches with their bookings.
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Evberel.ChannelPortal.ViewModel.Shared.Models.Invoice;
using Evberel.ChannelPortal.ViewModel.Shared.Models.TradingEntity;
using TraderX.Core.SearchReaderPattern;
using A = Evberel.ChannelPortal.ViewModel.Shared.Models.Audit.BookingAuditOperationDescriptions;
using P = Evberel.ChannelPortal.ViewModel.Shared.Models.Permissions.ViewModelPermissions;

namespace Evberel.ChannelPortal.Server;

public static partial class Endpoints
{
    private const string SellerOnly = "Only the seller can do this.";

    private static bool SellerManagesAgents(Store s) => s.Me.Entity.IsSeller && s.Me.Can(P.CanManageAgents);

    /// <summary>Moves batches and their bookings between paid and waiting for payment.</summary>
    private static Response<List<InvoiceIndex>> MarkBatches(Store s, List<string> ids, bool paid)
    {
        if (!s.Me.Entity.IsSeller || !s.Me.Can(paid ? P.CanMarkAsPaid : P.CanMarkAsWaitingPayment))
            return Fail<List<InvoiceIndex>>($"You do not have permission to mark invoice batches as {(paid ? "paid" : "unpaid")}.");
        var changed = new List<InvoiceIndex>();
        var errors = new List<string>();
        foreach (var id in ids ?? new())
        {
            var batch = s.Batches.FirstOrDefault(x => x.Info.Id == id);
            if (batch == null) { errors.Add($"Invoice batch {id} not found."); continue; }
            if (batch.Info.Status == (paid ? InvoiceStatus.Paid : InvoiceStatus.Sent)) { errors.Add($"Invoice batch {batch.Info.BatchNumber} is already {(paid ? "paid" : "unpaid")}."); continue; }
            SetBookings(s, batch, batch.BookingIds, paid);
            changed.Add(batch.Info);
        }
        return new Response<List<InvoiceIndex>>(changed.Count == 0 ? errors : new()) { Result = changed };
    }

    private static void SetBookings(Store s, Batch batch, IEnumerable<string> bookingIds, bool paid)
    {
        foreach (var b in s.Bookings.Where(b => bookingIds.Contains(b.Id)))
        {
            b.Status = paid ? BookingStatus.Paid : BookingStatus.WaitingPayment;
            s.Audit(b.Id, s.Me.Name, paid ? A.MarkAsPaid : A.MarkAsUnpaid, $"Invoice batch {batch.Info.BatchNumber}");
        }
        var allPaid = s.Bookings.Where(b => batch.BookingIds.Contains(b.Id)).All(b => b.Status == BookingStatus.Paid);
        batch.Info.Status = allPaid ? InvoiceStatus.Paid : InvoiceStatus.Sent;
        batch.Info.MarkedAsPaidDate = allPaid ? batch.Info.MarkedAsPaidDate ?? DateTimeOffset.UtcNow : null;
        s.Recount(batch);
    }

    private static bool Within(DateTimeOffset? value, DateTimeOffset? from, DateTimeOffset? to) =>
        (from == null || value?.Date >= from.Value.Date) && (to == null || value?.Date <= to.Value.Date);

    public static void MapAdmin(RouteGroupBuilder api, Store s)
    {
        const string te = "ViewModel/TradingEntity/";
        api.MapGet(te + "TradingEntity", () => Ok(s.Me.Entity));
        api.MapGet(te + "TradingEntityById", (string tradingEntityId) =>
            s.Entities.FirstOrDefault(e => e.Id == tradingEntityId && (e.Id == s.Me.Entity.Id || s.Me.Entity.IsSeller)) is { } e ? Ok(e) : Fail<TradingEntityInfo>("Trading entity not found."));
        api.MapGet(te + "CurrentUserRole", () => Ok(new TradingEntityUserRoleInfo()));

        api.MapPost(te + "TradingEntity", (TradingEntityRequest r) =>
        {
            if (!SellerManagesAgents(s)) return Fail<TradingEntityInfo>(SellerOnly);
            var fields = new[] { r.WholesalerName, r.WholesalerEmailAddress, r.UserFirstName, r.UserLastName, r.UserEmailAddress };
            if (fields.Any(string.IsNullOrWhiteSpace)) return Fail<TradingEntityInfo>("Agent name and e-mail and the admin's name and e-mail are required.");
            if (!s.Customers.Any(c => c.Id == r.CustomerId && c.Active)) return Fail<TradingEntityInfo>("Choose an active customer.");
            if (s.Entities.Any(e => string.Equals(e.Name, r.WholesalerName.Trim(), StringComparison.OrdinalIgnoreCase))) return Fail<TradingEntityInfo>($"An agent named {r.WholesalerName.Trim()} already exists.");
            if (s.UserByEmail(r.UserEmailAddress) != null) return Fail<TradingEntityInfo>("A user with the admin's e-mail address already exists.");
            var entity = new TradingEntityInfo
            {
                Id = $"te-{s.Next()}", Name = r.WholesalerName.Trim(), EmailAddress = r.WholesalerEmailAddress.Trim(), CustomerId = r.CustomerId, IsBuyer = true, AvailableRoles = s.Roles
            };
            s.Entities.Add(entity);
            s.AddUser(entity, r.UserFirstName.Trim(), r.UserLastName.Trim(), r.UserEmailAddress.Trim(), null, true);
            return Ok(entity);
        });

        api.MapPost(te + "ListTradingEntities", () => s.Me.Entity.IsSeller ? Ok(s.Entities.Where(e => e.IsBuyer).ToList()) : Fail<List<TradingEntityInfo>>(SellerOnly));
        api.MapPost(te + "ListAllECustomers", () => s.Me.Entity.IsSeller ? Ok(s.Customers.Where(c => c.Active).ToList()) : Fail(SellerOnly, new List<ECustomerInfo>()));

        api.MapPut(te + "TradingEntityDetails", (TradingEntityUpdateRequest r) =>
        {
            var entity = s.Entities.FirstOrDefault(e => e.Id == r.TradingEntityId);
            var allowed = entity != null && (entity.Id == s.Me.Entity.Id ? s.Me.Can(P.CanManageBusinessAccount) : SellerManagesAgents(s));
            if (!allowed) return Fail<TradingEntityUpdateInfo>("You may not edit this trading entity.");
            if (string.IsNullOrWhiteSpace(r.Name) || string.IsNullOrWhiteSpace(r.EmailAddress)) return Fail<TradingEntityUpdateInfo>("Name and e-mail address are required.");
            if (s.Entities.Any(e => e != entity && string.Equals(e.Name, r.Name.Trim(), StringComparison.OrdinalIgnoreCase))) return Fail<TradingEntityUpdateInfo>($"Another trading entity is named {r.Name.Trim()}.");
            entity.Name = r.Name.Trim();
            entity.EmailAddress = r.EmailAddress.Trim();
            entity.AdditionalEmails = r.AdditionalEmails?.Trim();
            foreach (var b in s.Bookings.Where(b => b.AgentTradingEntityId == entity.Id)) b.Agent = entity.Name;
            foreach (var batch in s.Batches.Where(b => b.AgentTradingEntityId == entity.Id)) batch.Info.Agent = entity.Name;
            return Ok(new TradingEntityUpdateInfo { Name = entity.Name, EmailAddress = entity.EmailAddress, AdditionalEmails = entity.AdditionalEmails });
        });

        api.MapPost(te + "ToggleTradingEntityEnabled", (TradingEntityToggleStatusRequest r) =>
        {
            if (!SellerManagesAgents(s)) return Fail<TradingEntityInfo>(SellerOnly);
            var entity = s.Entities.FirstOrDefault(e => e.Id == r.TradingEntityId);
            if (entity == null) return Fail<TradingEntityInfo>("Trading entity not found.");
            if (entity == s.Me.Entity) return Fail<TradingEntityInfo>("You cannot disable your own trading entity.");
            entity.IsTradingEntityDisabled = r.Disabled;
            entity.Users.ForEach(u => u.Status = r.Disabled ? "Disabled" : "Active");
            return Ok(entity);
        });

        api.MapPut(te + "UserRole", (TradingEntityUserRoleUpdateRequest r) =>
        {
            var entity = s.Entities.FirstOrDefault(e => e.Id == r.TradingEntityId);
            var user = entity?.Users.FirstOrDefault(u => u.UserId == r.UserId);
            if (user == null || !CanManageUsers(s, entity)) return Fail<bool>("User not found.");
            if (r.RoleIds?.FirstOrDefault(id => s.Roles.All(role => role.RoleId != id)) is { } unknown) return Fail<bool>($"Unknown role {unknown}.");
            if (user == s.Me.User && !r.IsAdmin && user.IsAdmin) return Fail<bool>("You cannot remove your own admin rights.");
            user.IsAdmin = r.IsAdmin;
            user.RoleIds = r.RoleIds ?? new();
            return Ok(true);
        });

        const string inv = "ViewModel/InvoiceBatching/";
        api.MapPost(inv + "MarkBatchAsPaid", (List<string> ids) => MarkBatches(s, ids, true));
        api.MapPost(inv + "MarkBatchAsWaitingPayment", (List<string> ids) => MarkBatches(s, ids, false));

        api.MapPost(inv + "SearchInvoiceBatches", (InvoiceBookingSearchRequest r) =>
        {
            if (!s.Me.Entity.IsSeller) return Fail<SearchResult<InvoiceIndex>>(SellerOnly);
            var f = r.Filters ?? new InvoiceSearchFilters();
            var pattern = r.SearchPattern?.Trim();
            var rows = s.Batches.Select(b => b.Info)
                .Where(i => f.Statuses?.Count > 0 != true || f.Statuses.Contains(i.Status))
                .Where(i => Within(i.Date, f.InvoiceDateFrom, f.InvoiceDateTo) && Within(i.MarkedAsPaidDate, f.MarkedAsPaidDateFrom, f.MarkedAsPaidDateTo) && Within(i.PaymentDueDate, f.PaymentDueDateFrom, f.PaymentDueDateTo))
                .Where(i => string.IsNullOrEmpty(pattern) || Store.Has(i.BatchNumber, pattern) || Store.Has(i.Agent, pattern));
            var (page, total) = Store.Page(rows, string.IsNullOrEmpty(r.SortField) ? nameof(InvoiceIndex.Date) : r.SortField, r.SortDirection, r.Page, r.PageSize);
            return Ok(new SearchResult<InvoiceIndex> { Content = page, TotalElements = total, PageSize = r.PageSize > 0 ? r.PageSize : 10 });
        });

        api.MapGet(inv + "BatchInformationByBatchId", (string batchId) =>
            s.Me.Entity.IsSeller && s.Batches.FirstOrDefault(b => b.Info.Id == batchId) is { } batch ? Ok(batch.Info) : Fail<InvoiceIndex>("Invoice batch not found."));

        api.MapPost(inv + "SearchBookingsByInvoiceBatchId", (InvoiceBookingSearchRequest r) =>
        {
            var batch = s.Batches.FirstOrDefault(b => b.Info.Id == r.SearchPattern);
            if (!s.Me.Entity.IsSeller || batch == null) return Fail<SearchResult<BookingIndex>>("Invoice batch not found.");
            var rows = s.Bookings.Where(b => batch.BookingIds.Contains(b.Id)).Select(Store.ToIndex);
            var (page, total) = Store.Page(rows, string.IsNullOrEmpty(r.SortField) ? nameof(BookingIndex.Id) : r.SortField, r.SortDirection, r.Page, r.PageSize);
            return Ok(new SearchResult<BookingIndex> { Content = page, TotalElements = total, PageSize = r.PageSize > 0 ? r.PageSize : 10 });
        });

        api.MapPut(inv + "BookingStatuses", (UpdateInvoiceBookingsRequest r) =>
        {
            var paid = r.Status == BookingStatus.Paid;
            if (!s.Me.Entity.IsSeller || !s.Me.Can(paid ? P.CanMarkAsPaid : P.CanMarkAsWaitingPayment)) return Fail<List<InvoiceIndex>>("You do not have permission to change these bookings.");
            if (r.Status is not (BookingStatus.Paid or BookingStatus.WaitingPayment)) return Fail<List<InvoiceIndex>>("Bookings of a batch can only be paid or waiting for payment.");
            var batch = s.Batches.FirstOrDefault(b => b.Info.Id == r.BatchId);
            if (batch == null) return Fail<List<InvoiceIndex>>("Invoice batch not found.");
            var ids = (r.BookingIds ?? new()).Where(batch.BookingIds.Contains).ToList();
            if (ids.Count == 0) return Fail<List<InvoiceIndex>>("None of these bookings are in the batch.");
            SetBookings(s, batch, ids, paid);
            return Ok(new List<InvoiceIndex> { batch.Info });
        });
    }
}
