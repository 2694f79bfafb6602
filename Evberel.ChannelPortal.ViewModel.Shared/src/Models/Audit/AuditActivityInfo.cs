using System;
using System.Collections.Generic;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models.Audit
{
    /// <summary>
    /// Provides grouped audit activity for a booking. The property values for each audit 'activity' entry here 'rolls up' the detail of each of
    /// the A2C audit activity response items (each related to a specific change in a property of a booking entity). Each property
    /// record in an audit activity will be related to a single audit activity response item. The 'Details' here (i.e. the collection of changes)
    /// gives information regarding the 'before' and 'after' values of fields for a grouped set of changes extracted from an A2C audit record. 
    /// </summary>
    public class AuditActivityInfo
    {
        /// <summary>
        /// Gets the user that was responsible for the grouped activity. This will match the 'ChangedBy' field from the A2C API response.
        /// This is also prefixed with 'Core' if the activity change object type is a 'BookingLine'.
        /// </summary>
        public string User { get; set; }
        /// <summary>
        /// Gets the date/time of the change (i.e. the DateTime when the audit activity began)  
        /// </summary>
        public DateTimeOffset AuditDateTime { get; set; }

        /// <summary>
        /// Gets the details of the 'Update' operation for the activity (Update for a booking or booking line may correspond to the state/status changing or a price change).
        /// </summary>
        public string OperationDescription { get; set; }
        /// <summary>
        /// Gets a list of the activity details belonging to this grouped activity. Items may be some of the following examples:
        /// 'NumberOfAdults before: 2, after: 0'
        /// 'PaxLoad before: 0, after: 3'
        /// 'UnitPriceExclAdditionalService before: 0, after: 150'
        /// 'ComponentSaleStatus before: OpenSale, after: ReservationCompleted'
        ///  (NOTE: Change record includes "objectType: Booking" or "objectType: BookingLine" and audit status does include "updateAction: Create" / "Update". (Only use Update audit records).
        /// Create operations shouldn't utilised as this does not correspond with an Update of the state.)
        /// </summary>
        public List<string> Details { get; set; } = new List<string>();
    }
}
