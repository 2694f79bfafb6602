/*
 * Input for creating an agent together with its admin user, checked through data annotations: each
 * name and email is required, both emails must be well formed, and a customer must be chosen.
 */
using System.ComponentModel.DataAnnotations;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models.TradingEntity
{
    public class TradingEntityRequest
    {
        public string Id { get; set; }

        /// <summary>
        /// The error text calls this the Agent Name, so the wholesaler fields hold the agent's own
        /// details.
        /// </summary>
        [Required(ErrorMessage = "Agent Name is required.")]
        public string WholesalerName { get; set; }

        /// <summary>
        /// EmailAddress treats a null value as valid, so Required is what reports an empty address.
        /// </summary>
        [Required(ErrorMessage = "Agent Email Address is required.")]
        [EmailAddress(ErrorMessage = "Invalid Email Address.")]
        public string WholesalerEmailAddress { get; set; }

        /// <summary>
        /// The initial value is 0, and an int always has a value, so Range is what reports a
        /// missing customer.
        /// </summary>
        [Required(ErrorMessage = "A Customer must be selected.")]
        [Range(1, int.MaxValue, ErrorMessage = "A Customer must be selected.")]
        public int CustomerId { get; set; } = 0;

        [Required(ErrorMessage = "Admin First Name is required.")]
        public string UserFirstName { get; set; }

        [Required(ErrorMessage = "Admin Last Name is required.")]
        public string UserLastName { get; set; }

        [Required(ErrorMessage = "Admin Email Address is required.")]
        [EmailAddress(ErrorMessage = "Invalid Email Address.")]
        public string UserEmailAddress { get; set; }
    }
}
