/*
 * Holds readable labels for booking, reservation and invoice audit operations as constants, which
 * C# copies into each caller's code at compile time.
 */
namespace Evberel.ChannelPortal.ViewModel.Shared.Models.Audit;

public static class BookingAuditOperationDescriptions
	{
		public const string Create = "Create Booking";
		public const string Edit = "Edit Booking";
		public const string ReservationCreate = "Create Reservation";
		public const string ReservationRelease = "Release Reservation";
		public const string ReservationReleaseAll = "Release All Reservations";
		public const string ReservationTryApplyAll = "Try Apply Reservation to All Guests";
		public const string Confirm = "Confirm Booking";
		public const string Invoice = "Invoice Booking";
		/// <summary>
		/// Unlike the labels around it, this one names a failed outcome rather than an action
		/// taken.
		/// </summary>
		public const string InvoiceFail = "Invoice Creation Failed";
		public const string MarkAsPaid = "Mark Booking as Paid";
		public const string MarkAsUnpaid = "Mark Booking as Unpaid";
		public const string Delete = "Delete Booking";
	}
