/*
 * Contract for sales booking lookups: search, one booking's details and a CSV export of the same
 * search, implemented over HTTP by SalesBookingDetailsApiClient.
 */
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using System.Threading.Tasks;

namespace Evberel.ChannelPortal.ViewModel.Shared.Api;

public interface ISalesBookingDetailsApi
{
    Task<Response<BookingSearchResult>> SearchBookings(BookingSearchRequest request);
    Task<Response<BookingDetails>> GetBookingDetails(string bookingId);
    Task<Response<string>> GetBookingCsvTable(BookingSearchRequest request);
}
