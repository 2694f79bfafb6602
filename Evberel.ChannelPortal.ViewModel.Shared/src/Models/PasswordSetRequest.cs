/*
 * Form for setting a password from a link; Compare fails when the confirmation differs from
 * NewPassword, while Token has no validation attribute.
 */
using System.ComponentModel.DataAnnotations;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class PasswordSetRequest
    {
        /// <summary>
        /// The token of the password link.
        /// </summary>
        public string Token { get; set; }

        [Required(ErrorMessage = "New Password is required.")]
        public string NewPassword { get; set; }

        [Required(ErrorMessage = "Confirm New Password is required.")]
        [Compare(nameof(NewPassword), ErrorMessage = "The passwords do not match.")]
        public string ConfirmNewPassword { get; set; }
    }
}
