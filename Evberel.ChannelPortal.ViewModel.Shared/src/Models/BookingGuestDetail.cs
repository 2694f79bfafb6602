using System;
using System.Collections.Generic;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class BookingGuestDetail
    {
        /// <summary>
        /// Made on the client when the guest is added; it ties the guest to the primary contact and
        /// to its product lines.
        /// </summary>
        public Guid Reference { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string FullName => $"{FirstName} {LastName}";
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public DateTime DateOfBirth { get; set; }
        public int DisplayOrder { get; set; }
        public List<BookingProductDetail> ProductDetails { get; set; } = new List<BookingProductDetail>();
        public List<string> Errors { get; set; } = new List<string>();
    }
}
