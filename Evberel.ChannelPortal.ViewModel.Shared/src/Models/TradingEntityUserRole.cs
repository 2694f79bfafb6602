/*
 * A role that can be given to users, with its id, display name and description.
 */
namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class TradingEntityUserRole
    {
        public string RoleId { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
    }
}
