namespace Evberel.ChannelPortal.ViewModel.Shared.Models.Audit
{
    /// <summary>
    /// Contains a list of operation descriptions for invoice batch based audit activities.
    /// </summary>
    public class InvoiceBatchAuditOperationDescriptions
    {
        // NOTE: these values are used as part of the Business Cental job that tracks BC posting integration progress.
        // So if altering here, they also need to be changed in the logic app that tracks prosting integration progress.
        /// <summary>
        /// The action describing when an invoice batch was created.
        /// </summary>
        public const string Create = "Create Invoice Batch";
        /// <summary>
        /// The action decribing when an audit invoice batch was marked as paid.
        /// </summary>
        public const string MarkAsPaid = "Mark Invoice Batch as Paid";
        /// <summary>
        /// The action describing when an audit invoice batch was marked as unpaid.
        /// </summary>
        public const string MarkAsUnpaid = "Mark Invoice Batch as Unpaid";
        /// <summary>
        /// The action describing when an audit invoice batch failed to integrate to Core.
        /// </summary>
        public const string FailToIntegrate = "Invoice Batch Failed to Integrate to Core";
    }
}
