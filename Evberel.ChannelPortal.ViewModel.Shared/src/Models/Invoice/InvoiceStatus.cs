using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models.Invoice;

/// <summary>
/// Invoice labels reuse the booking text "Paid" and "Waiting Payment" with matching spelling and
/// spacing. EnumMember gives each label to string enum converters; JsonProperty gives it to
/// GetPropertyName.
/// </summary>
public enum InvoiceStatus
{
	[JsonProperty("Paid")]
	[EnumMember(Value = "Paid")]
	Paid,

	[JsonProperty("Waiting Payment")]
	[EnumMember(Value = "Waiting Payment")]
	WaitingPayment,

	[JsonProperty("Created")]
	[EnumMember(Value = "Created")]
	Created,

	[JsonProperty("Sent")]
	[EnumMember(Value = "Sent")]
	Sent
}
