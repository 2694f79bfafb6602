/*
 * A user's trading entity, admin flag for it, and the permission strings held there.
 */
using System.Collections.Generic;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class UserDetails
    {
        public UserTradingEntity TradingEntity { get; set; }

        public bool IsTradingEntityAdmin { get; set; }

        public List<string> TradingEntityPermissions { get; set; }
    }
}
