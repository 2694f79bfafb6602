/*
 * Lists the states a booking can be in and pairs each with the text it is serialized as.
 * Single-word states keep their member name as text, while multi-word states such as ConfirmedEdit
 * map to spaced text like "Confirmed Edit".
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
	/// <summary>
	/// The EnumMember values hold the serialized text for each state, and the JsonProperty names the
	/// same label for GetPropertyName, so renaming a member leaves that text unchanged, but editing a
	/// label changes the stored and exchanged value.
	/// </summary>
	public enum BookingStatus
	{
		/// <summary>
		/// No explicit numbers are assigned, so values follow declaration order with Draft at 0;
		/// inserting a member above another shifts that member's integer value, which matters
		/// wherever the numeric form is stored.
		/// </summary>
		[JsonProperty("Draft")]
		[EnumMember(Value = "Draft")]
		Draft,

		[JsonProperty("Confirmed")]
		[EnumMember(Value = "Confirmed")]
		Confirmed,

		[JsonProperty("Confirmed Edit")]
		[EnumMember(Value = "Confirmed Edit")]
		ConfirmedEdit,

		[JsonProperty("Waiting Payment")]
		[EnumMember(Value = "Waiting Payment")]
		WaitingPayment,

		/// <summary>
		/// "Paid" and "Waiting Payment" here match the InvoiceStatus text exactly, so the same
		/// string names both a booking state and an invoice state.
		/// </summary>
		[JsonProperty("Paid")]
		[EnumMember(Value = "Paid")]
		Paid,

		[JsonProperty("Deleted")]
		[EnumMember(Value = "Deleted")]
		Deleted,

		[JsonProperty("New")]
		[EnumMember(Value = "New")]
		New,

		[JsonProperty("Pending")]
		[EnumMember(Value = "Pending")]
		Pending,

		[JsonProperty("In Progress")]
		[EnumMember(Value = "In Progress")]
		InProgress,

		[JsonProperty("Created")]
		[EnumMember(Value = "Created")]
		Created,

		[JsonProperty("Cancelled")]
		[EnumMember(Value = "Cancelled")]
		Cancelled,

		[JsonProperty("Contractor Confirmed")]
		[EnumMember(Value = "Contractor Confirmed")]
		ContractorConfirmed,

		[JsonProperty("Confirmed Pending")]
		[EnumMember(Value = "Confirmed Pending")]
		ConfirmedPending,

		[JsonProperty("Provisional")]
		[EnumMember(Value = "Provisional")]
		Provisional,

		[JsonProperty("Incomplete")]
		[EnumMember(Value = "Incomplete")]
		Incomplete,

		[JsonProperty("Pending Payment")]
		[EnumMember(Value = "Pending Payment")]
		PendingPayment,

		[JsonProperty("On Trip")]
		[EnumMember(Value = "On Trip")]
		OnTrip,

		[JsonProperty("Collect Details")]
		[EnumMember(Value = "Collect Details")]
		CollectDetails,

		[JsonProperty("Data Captured")]
		[EnumMember(Value = "Data Captured")]
		DataCaptured,

		[JsonProperty("Booking Update Required")]
		[EnumMember(Value = "Booking Update Required")]
		BookingUpdateRequired,

		[JsonProperty("Payment Required")]
		[EnumMember(Value = "Payment Required")]
		PaymentRequired,

		/// <summary>
		/// Invoiced is last, at 21, so new members appended after it keep all earlier values.
		/// </summary>
		[JsonProperty("Invoiced")]
		[EnumMember(Value = "Invoiced")]
		Invoiced
	}
}
