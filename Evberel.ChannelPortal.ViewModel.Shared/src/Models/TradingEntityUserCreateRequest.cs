/*
 * New-user form; names and e-mail are required and the e-mail must pass the address check, while
 * TradingEntityId has no validation attribute.
 */
using System.ComponentModel.DataAnnotations;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class TradingEntityUserCreateRequest
    {
        public string TradingEntityId { get; set; }

        [Required(ErrorMessage = "First Name is required.")]
        public string FirstName { get; set; }

        [Required(ErrorMessage = "Last Name is required.")]
        public string LastName { get; set; }

        [Required(ErrorMessage = "Email Address is required.")]
        [EmailAddress(ErrorMessage = "Invalid Email Address.")]
        public string EmailAddress { get; set; }
    }
}
