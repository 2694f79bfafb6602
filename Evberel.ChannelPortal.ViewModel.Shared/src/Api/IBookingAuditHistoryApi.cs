/*
 * Contract for searching booking audit activity; the result is an AuditActivitySearchResult
 * wrapped in Response.
 */
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Evberel.ChannelPortal.ViewModel.Shared.Models.Audit;
using System.Threading.Tasks;

namespace Evberel.ChannelPortal.ViewModel.Shared.Api;

public interface IBookingAuditHistoryApi
{
    Task<Response<AuditActivitySearchResult>> SearchBookingAudits(BookingAuditSearchRequest request);
}
