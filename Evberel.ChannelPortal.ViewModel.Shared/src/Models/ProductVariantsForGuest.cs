using System;
using System.Collections.Generic;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    /// <summary>
    /// The variants of a product that a guest may take, judged by age on the travel date.
    /// </summary>
    public class ProductVariantsForGuest
    {
        public Guid GuestReference { get; set; }
        public List<ValidVariantInfo> ValidVariants { get; set; } = new List<ValidVariantInfo>();
    }
}
