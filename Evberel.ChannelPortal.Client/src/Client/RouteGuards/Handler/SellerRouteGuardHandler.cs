using Evberel.ChannelPortal.Client.RouteGuards.Guard;
using Evberel.ChannelPortal.Client.State.User;
using Evberel.ChannelPortal.ViewModel.Shared.Models.Permissions;

namespace Evberel.ChannelPortal.Client.RouteGuards.Handler;

/// <summary>
/// Policy "IsSeller": a seller who may manage agents, as the sidebar's "Manage Agents" link requires.
/// </summary>
public class SellerRouteGuardHandler : RouteGuardHandler<SellerRouteGuard>
{
    public SellerRouteGuardHandler(UserService userService) : base(userService)
    {
    }

    protected override bool IsAllowed(UserState userState)
        => userState.ActingTradingEntity.IsSeller && userState.ContainsPermission(ViewModelPermissions.CanManageAgents);
}
