/*
 * Wraps the invoice batching endpoints: a search for batches, a search for the bookings in a
 * batch, a lookup of one batch, status changes for whole batches, and a status change for bookings
 * within them. The batch mark calls post a list of batch ids and get InvoiceIndex entries back.
 * Both searches post an InvoiceBookingSearchRequest and return a SearchResult. The single lookup
 * is a GET and the booking status change is a PUT, each one request through the injected caller.
 */
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Evberel.ChannelPortal.ViewModel.Shared.Models.Invoice;
using Evberel.ChannelPortal.ViewModel.Shared.Models.Product;
using TraderX.Core.SearchReaderPattern;
using TraderX.Core.Shared;
using TraderX.Core.Shared.Models;

namespace Evberel.ChannelPortal.ViewModel.Shared.Api.Clients;

public class InvoiceBatchingApiClient : IInvoiceBatchingApi
{
    private readonly IHttpClientCaller _httpClientCaller;

    public InvoiceBatchingApiClient(IHttpClientCaller httpClientCaller)
    {
        _httpClientCaller = httpClientCaller;
    }

    private string enc(object value)
        => HttpUtility.UrlEncode(value.ToString());

    /// <summary>
    /// The two mark calls have the same shape and differ only in route.
    /// </summary>
    public async Task<Response<List<InvoiceIndex>>> MarkBatchAsPaid(List<string> batchIds) => await _httpClientCaller.SendAsync<List<string>, Response<List<InvoiceIndex>>>(HttpMethod.Post, $"/api/ViewModel/InvoiceBatching/MarkBatchAsPaid", batchIds);
    public async Task<Response<List<InvoiceIndex>>> MarkBatchAsWaitingPayment(List<string> batchIds) => await _httpClientCaller.SendAsync<List<string>, Response<List<InvoiceIndex>>>(HttpMethod.Post, $"/api/ViewModel/InvoiceBatching/MarkBatchAsWaitingPayment", batchIds);

    public async Task<Response<SearchResult<InvoiceIndex>>> SearchInvoiceBatches(InvoiceBookingSearchRequest request) => await _httpClientCaller.SendAsync<InvoiceBookingSearchRequest, Response<SearchResult<InvoiceIndex>>>(HttpMethod.Post, $"/api/ViewModel/InvoiceBatching/SearchInvoiceBatches", request);

    /// <summary>
    /// nameof(batchId) makes the query key the literal "batchId", so renaming the parameter changes
    /// the key that is sent; the value goes through enc, so "B 1" becomes "B+1".
    /// </summary>
    public async Task<Response<InvoiceIndex>> GetBatchInformationByBatchId(string batchId) => await _httpClientCaller.SendAsync<Response<InvoiceIndex>>(HttpMethod.Get, $"/api/ViewModel/InvoiceBatching/BatchInformationByBatchId?{nameof(batchId)}={enc(batchId)}");

    /// <summary>
    /// Takes the same request type as the batch search but returns BookingIndex entries.
    /// </summary>
    public async Task<Response<SearchResult<BookingIndex>>> SearchBookingsByInvoiceBatchId(InvoiceBookingSearchRequest request) => await _httpClientCaller.SendAsync<InvoiceBookingSearchRequest, Response<SearchResult<BookingIndex>>>(HttpMethod.Post, $"/api/ViewModel/InvoiceBatching/SearchBookingsByInvoiceBatchId", request);

    public async Task<Response<List<InvoiceIndex>>> UpdateBookingStatuses(UpdateInvoiceBookingsRequest request) => await _httpClientCaller.SendAsync<UpdateInvoiceBookingsRequest, Response<List<InvoiceIndex>>>(HttpMethod.Put, $"/api/ViewModel/InvoiceBatching/BookingStatuses", request);
}
