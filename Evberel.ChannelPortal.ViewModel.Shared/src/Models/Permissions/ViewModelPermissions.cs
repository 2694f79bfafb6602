#pragma warning disable 1591
namespace Evberel.ChannelPortal.ViewModel.Shared.Models.Permissions
{
    /// <summary>
    /// These are const strings, so their values are compiled into any assembly that uses them.
    /// Changing a key means rebuilding those callers too, or the old string stays in use.
    /// </summary>
    public class ViewModelPermissions
    {
        /// <summary>
        /// Gets the permission for being able to manage the business account.
        /// </summary>
        public const string CanManageBusinessAccount = "Evberel.ChannelPortal.ApplicationModule.Security.BusinessAccountPermissions.CanManage";

        /// <summary>
        /// Gets the permission for being able to manage users in the business account.
        /// </summary>
        public const string CanManageUsers = "Evberel.ChannelPortal.ApplicationModule.Security.BusinessAccountPermissions.CanManageUsers";

        /// <summary>
        /// Gets the permission for being able to manage agents (AKA Trading Entities).
        /// </summary>
        public const string CanManageAgents = "Evberel.ChannelPortal.ApplicationModule.Security.TradingEntityPermissions.CanManage";

        /// <summary>
        ///  Gets the permission for editing bookings.
        /// </summary>
        public const string CanEditBooking = "Evberel.ChannelPortal.BookingModule.Security.BookingModulePermissions.CanEditBooking";
        /// <summary>
        /// Gets the permission for viewing upcoming (i.e. not yet issued invoices)
        /// </summary>
        public const string CanViewUpcomingInvoices = "Evberel.ChannelPortal.BookingModule.Security.BookingModulePermissions.CanViewUpcomingInvoices";

        /// <summary>
        /// Gets the permission for being able to mark an Invoice as Paid.
        /// </summary>
        public const string CanMarkAsPaid = "Evberel.ChannelPortal.BookingModule.Security.BookingInvoiceBatchPermissions.CanMarkAsPaid";
        /// <summary>
        /// Gets the permission for being able to mark an Invoice as Waiting for Payment.
        /// </summary>
        public const string CanMarkAsWaitingPayment = "Evberel.ChannelPortal.BookingModule.Security.BookingInvoiceBatchPermissions.CanMarkAsWaitingPayment";
    }
}
#pragma warning restore 1591
