/*
 * Contract for the agent-side booking workflow: searching bookings and upcoming invoices, loading
 * bookings, creating, updating, deleting and confirming them singly or in bulk, managing guests,
 * variants and baskets, and pricing. Most operations take or return a whole BookingDetails rather
 * than individual fields.
 */
using System.Collections.Generic;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using System.Threading.Tasks;

namespace Evberel.ChannelPortal.ViewModel.Shared.Api;

public interface IAgentBookingDetailsApi
{
    Task<Response<BookingSearchResult>> SearchBookings(BookingSearchRequest request);
    Task<Response<BookingSearchResult>> SearchUpcomingInvoices(BookingSearchRequest request);
    Task<Response<BookingDetails>> GetBookingDetails(string bookingId);
    Task<Response<BookingDetails>> GetFlatBookingDetails(string bookingId);
    Task<Response<BookingDetails>> CreateBooking(BookingDetails booking);
    Task<Response<BookingDetails>> UpdateBooking(BookingDetails booking);
    Task<Response<BookingDetails>> DeleteBooking(BookingDetails booking);
    /// <summary>
    /// Takes only ids and replies with one bool for the batch, unlike BulkConfirmBooking, which
    /// replies with a BookingBulkConfirmResult.
    /// </summary>
    Task<Response<bool>> BulkUpdateStatusToDraft(IEnumerable<string> bookingIds);
    Task<Response<BookingDetails>> TryUpdateAndConfirmBooking(BookingDetails bookingDetails);
    Task<Response<BookingBulkConfirmResult>> BulkConfirmBooking(BookingBulkConfirmRequest request);
    Task<Response<BookingDetails>> UpdateConfirmedBooking(BookingDetails booking);
    Task<Response<string>> GenerateBookingReference();
    Task<Response<ChannelPortalBasketInfo>> CreateBasket();
    Task<Response<BookingDetails>> RemoveGuest(RemoveGuestRequest request);
    Task<Response<ValidateGuestProductsResult>> ValidateGuestProducts(ValidateGuestProductsRequest request);
    Task<Response<VariantsForGuestProductsInfo>> GetVariantsForGuestProducts(VariantsForGuestProductsRequest request);
    /// <summary>
    /// Replies with a single DateTimeOffset, which keeps the UTC offset along with the instant.
    /// </summary>
    Task<Response<System.DateTimeOffset>> GetUpcomingBookingInvoiceDateTime();
    /// <summary>
    /// Pricing comes back as a sequence of BasketLinePriceResponse for the booking passed in.
    /// </summary>
    Task<Response<IEnumerable<BasketLinePriceResponse>>> GetBasketPricing(BookingDetails booking);
}
