/*
 * Sends guest details and the booking travel date to look up product variants for those guests.
 */
using System;
using System.Collections.Generic;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class VariantsForGuestProductsRequest
    {
        public List<GuestInfoForProductVariants> Guests { get; set; }
        public DateTime BookingTravelDate { get; set; }
    }
}
