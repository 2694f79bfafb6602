using System;
using System.ComponentModel.DataAnnotations;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    /// <summary>
    /// The booking's primary contact, copied from one of its guests; an empty one fails validation.
    /// </summary>
    public class PrimaryGuestBookingDetails
    {
        [Required(ErrorMessage = "A primary contact is required.")]
        public Guid? GuestReference { get; set; }
        [Required(ErrorMessage = "Primary contact first name is required.")]
        public string GuestFirstName { get; set; }
        [Required(ErrorMessage = "Primary contact last name is required.")]
        public string GuestLastName { get; set; }
        public string GuestEmail { get; set; }
        public string GuestPhone { get; set; }
    }
}
