using Newtonsoft.Json;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
	/// <summary>
	/// The JsonProperty names hold the serialized text for each state, so renaming a member leaves
	/// that text unchanged, but editing a label changes the stored and exchanged value.
	/// </summary>
	public enum BookingStatus
	{
		[JsonProperty("Draft")]
		Draft,

		[JsonProperty("Confirmed")]
		Confirmed,

		[JsonProperty("Confirmed Edit")]
		ConfirmedEdit,

		[JsonProperty("Waiting Payment")]
		WaitingPayment,

		[JsonProperty("Paid")]
		Paid,

		[JsonProperty("Deleted")]
		Deleted,

		[JsonProperty("New")]
		New,

		[JsonProperty("Pending")]
		Pending,

		[JsonProperty("In Progress")]
		InProgress,

		[JsonProperty("Created")]
		Created,

		[JsonProperty("Cancelled")]
		Cancelled,

		[JsonProperty("Contractor Confirmed")]
		ContractorConfirmed,

		[JsonProperty("Confirmed Pending")]
		ConfirmedPending,

		[JsonProperty("Provisional")]
		Provisional,

		[JsonProperty("Incomplete")]
		Incomplete,

		[JsonProperty("Pending Payment")]
		PendingPayment,

		[JsonProperty("On Trip")]
		OnTrip,

		[JsonProperty("Collect Details")]
		CollectDetails,

		[JsonProperty("Data Captured")]
		DataCaptured,

		[JsonProperty("Booking Update Required")]
		BookingUpdateRequired,

		[JsonProperty("Payment Required")]
		PaymentRequired,

		[JsonProperty("Invoiced")]
		Invoiced
	}
}
