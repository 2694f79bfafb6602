using Newtonsoft.Json;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models.Invoice;

/// <summary>
/// Invoice labels reuse the booking text "Paid" and "Waiting Payment" with matching spelling and
/// spacing.
/// </summary>
public enum InvoiceStatus
{
	[JsonProperty("Paid")]
	Paid,

	[JsonProperty("Waiting Payment")]
	WaitingPayment,

	[JsonProperty("Created")]
	Created,

	[JsonProperty("Sent")]
	Sent
}
