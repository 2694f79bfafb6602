/*
 * Holds the ProductVariantsForGuest entries returned for guests; the list starts empty rather than
 * null.
 */
using System.Collections.Generic;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class VariantsForGuestProductsInfo
    {
        public List<ProductVariantsForGuest> VariantsForGuestProducts { get; set; } = new List<ProductVariantsForGuest>();
    }
}
