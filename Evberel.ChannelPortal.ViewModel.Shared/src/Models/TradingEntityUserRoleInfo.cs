namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    /// <summary>
    /// Result of GetCurrentUserRole, which nothing in the portal reads yet, so it has no members.
    /// </summary>
    public class TradingEntityUserRoleInfo
    {
    }
}
