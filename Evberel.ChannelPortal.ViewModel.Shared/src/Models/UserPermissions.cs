/*
 * Three flags for whether a user can manage trading entities, register entity users and manage
 * business account details.
 */
namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class UserPermissions
    {
        public bool CanManageTradingEntities { get; set; }

        public bool CanRegisterNewTradingEntityUsers { get; set; }

        public bool CanManageBusinessAccountDetails { get; set; }
    }
}
