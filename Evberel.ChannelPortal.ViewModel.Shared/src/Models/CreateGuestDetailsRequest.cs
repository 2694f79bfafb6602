/*
 * Required attributes cover the names and date of birth, while Validate adds the conditional
 * e-mail and phone rules driven by the two configuration flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    /// <summary>
    /// The guest dialog's form model. E-mail and phone are required only when the portal's guest
    /// configuration says so.
    /// </summary>
    public class CreateGuestDetailsRequest : IValidatableObject
    {
        [Required(ErrorMessage = "First Name is required.")]
        public string GuestFirstName { get; set; }
        [Required(ErrorMessage = "Last Name is required.")]
        public string GuestLastName { get; set; }
        [Required(ErrorMessage = "Date Of Birth is required.")]
        public DateTime? DateOfBirth { get; set; }
        public string GuestEmail { get; set; }
        public string GuestPhoneNumber { get; set; }
        public bool MakePrimaryContact { get; set; }
        public bool ChannelPortalConfigEmailMandatory { get; set; }
        public bool ChannelPortalConfigPhoneNumberMandatory { get; set; }
        /// <summary>
        /// Read-only mirrors of the configuration flags; Validate reads these rather than the flags
        /// directly.
        /// </summary>
        public bool EmailMandatory => ChannelPortalConfigEmailMandatory;
        public bool PhoneMandatory => ChannelPortalConfigPhoneNumberMandatory;

        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // Blank or whitespace-only counts as missing, and the result names GuestEmail as the
            // failing member: with EmailMandatory true and GuestEmail "  ", this yields "Email is
            // required." The address format is not checked.
            if (EmailMandatory && string.IsNullOrWhiteSpace(GuestEmail))
            {
                yield return new ValidationResult("Email is required.", new[] { nameof(GuestEmail) });
            }

            if (PhoneMandatory && string.IsNullOrWhiteSpace(GuestPhoneNumber))
            {
                yield return new ValidationResult("Phone Number is required.", new[] { nameof(GuestPhoneNumber) });
            }
        }
    }
}
