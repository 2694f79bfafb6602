using System.Collections.Generic;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    /// <summary>
    /// A user of a trading entity. The users table shows every property but UserId as a column.
    /// </summary>
    public class TradingEntityUser
    {
        public string UserId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public bool IsAdmin { get; set; }
        /// <summary>
        /// "Active" for an enabled user.
        /// </summary>
        public string Status { get; set; }
        public List<string> RoleIds { get; set; } = new List<string>();
    }
}
