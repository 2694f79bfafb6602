/*
 * Sets a user's admin flag and role ids within one trading entity; RoleIds has no initializer and
 * stays null unless set.
 */
using System.Collections.Generic;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class TradingEntityUserRoleUpdateRequest
    {
        public string TradingEntityId { get; set; }
        public string UserId { get; set; }
        public bool IsAdmin { get; set; }
        public List<string> RoleIds { get; set; }
    }
}
