using System;
using System.Collections.Generic;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models.Audit;

public class BookingAuditSearchFilters
{
    /// <summary>
    /// Operation descriptions (see BookingAuditOperationDescriptions) to keep; empty keeps all.
    /// </summary>
    public List<string> Actions { get; set; } = new List<string>();
    public DateTimeOffset? ChangeDateFrom { get; set; }
    public DateTimeOffset? ChangeDateTo { get; set; }
    public string ChangedBy { get; set; }
}
