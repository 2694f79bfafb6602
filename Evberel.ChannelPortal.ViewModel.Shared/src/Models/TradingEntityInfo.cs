/*
 * Describes a trading entity for display and editing: identity, emails, seller and buyer flags,
 * customer id, disabled flag, its users and the roles they can be given.
 */
using System.Collections.Generic;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class TradingEntityInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string EmailAddress { get; set; }
        public bool IsSeller { get; set; }

        public bool IsBuyer { get; set; }

        public int CustomerId { get; set; }

        public bool IsTradingEntityDisabled { get; set; }

        public string AdditionalEmails { get; set; }

        /// <summary>
        /// Users and AvailableRoles both start as empty lists.
        /// </summary>
        public List<TradingEntityUser> Users { get; set; } = new();
        public List<TradingEntityUserRole> AvailableRoles { get; set; } = new();
    }
}
