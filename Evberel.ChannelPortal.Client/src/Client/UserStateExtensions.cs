/*
 * Checks whether a possibly null user state lists an exact permission; null state or permissions
 * yield false.
 */
using Evberel.ChannelPortal.Client.State.User;

namespace Evberel.ChannelPortal.Client
{
    public static class UserStateExtensions
    {
        public static bool ContainsPermission(this UserState userState, string permission)
        {
            return userState?.Permissions != null && userState.Permissions.Any(p => p == permission);
        }
    }
}
