using System;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models.EProduct
{
    public class EProductComponentResponse
    {
        public int CoreProductId { get; set; } 
        public string Description { get; set; }

        public int DisplayOrder { get; set; }
        
        /// <summary>
        /// Returns true if user has option to add Reservation for Products related to component Product
        /// </summary>
        public bool ReservationOptional { get; set; }
        
        /// <summary>
        /// Returns true if Products related to Component Product are allowed to add Reservations. Returns for TourProducts and TransportProducts
        /// </summary>
        public bool AllowReservation { get; set; }
        
        /// <summary>
        /// For TourProduct returns Capacity Units. For TRansportProducts returns max turns per quantity
        /// </summary>
        public int? Quantity{ get; set; }
        
        /// <summary>
        /// Kept apart from DisplayOrder; both are plain ints with no defaults.
        /// </summary>
        public int Index { get; set; }
        /// <summary>
        /// For tour products returns AttributeDescription. For transport products returns StartStopPoint descriptions
        /// </summary>
        public string ProductSummaryDescription { get; set; }
        
        /// <summary>
        /// Returned for TourProducts. Concatenated descriptions for attributes applied to the tour product
        /// seperated by the ';' char. For exampke "Tour language: English; Tour format: Dayride"
        /// </summary>
        public string AttributeDescription { get; set; }
    }
}
