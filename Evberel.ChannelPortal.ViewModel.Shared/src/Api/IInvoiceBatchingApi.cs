/*
 * Contract for invoice batches: marking batches paid or awaiting payment, searching batches and
 * the bookings in a batch, and updating booking statuses. Its searches return the SearchResult
 * type from TraderX.Core.SearchReaderPattern.
 */
using Evberel.ChannelPortal.ViewModel.Shared.Models.Invoice;
using TraderX.Core.SearchReaderPattern;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Evberel.ChannelPortal.ViewModel.Shared.Models;

namespace Evberel.ChannelPortal.ViewModel.Shared.Api;

[SuppressMessage("ReSharper", "InconsistentNaming")]
public interface IInvoiceBatchingApi
{
    /// <summary>
    /// Takes several batch ids in one call and returns a list of InvoiceIndex entries.
    /// </summary>
    Task<Response<List<InvoiceIndex>>> MarkBatchAsPaid(List<string> batchIds);
    Task<Response<List<InvoiceIndex>>> MarkBatchAsWaitingPayment(List<string> batchIds);
    Task<Response<SearchResult<InvoiceIndex>>> SearchInvoiceBatches(InvoiceBookingSearchRequest request);
    Task<Response<InvoiceIndex>> GetBatchInformationByBatchId(string batchId);
    Task<Response<SearchResult<BookingIndex>>> SearchBookingsByInvoiceBatchId(InvoiceBookingSearchRequest request);
    Task<Response<List<InvoiceIndex>>> UpdateBookingStatuses(UpdateInvoiceBookingsRequest request);
}
