/*
 * Pairs a guest's reference and birth date with an EProductId.
 */
using System;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class GuestInfoForProductVariants
    {
        public Guid GuestReference { get; set; }
        public DateTime GuestDateOfBirth { get; set; }
        public int EProductId { get; set; }
    }
}
