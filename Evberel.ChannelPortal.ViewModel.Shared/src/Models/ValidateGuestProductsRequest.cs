/*
 * Asks to validate one guest's products against the booking travel date.
 */
using System;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class ValidateGuestProductsRequest
    {
        public BookingGuestDetail Guest { get; set; }
        public DateTime BookingTravelDate{ get; set; }
    }
}
