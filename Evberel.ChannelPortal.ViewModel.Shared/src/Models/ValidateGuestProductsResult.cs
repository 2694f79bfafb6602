/*
 * Holds per-product errors from guest product validation; the list starts empty rather than null.
 */
using System.Collections.Generic;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class ValidateGuestProductsResult
    {
        public List<ValidateGuestProductError> ErrorMessages{ get; set; } = new List<ValidateGuestProductError>();
    }
}
