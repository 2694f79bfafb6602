using Evberel.ChannelPortal.Client.RouteGuards.Guard;
using Evberel.ChannelPortal.Client.State.User;
using Evberel.ChannelPortal.ViewModel.Shared.Models.Permissions;

namespace Evberel.ChannelPortal.Client.RouteGuards.Handler;

/// <summary>
/// Policy "IsBuyerManager": a buyer who is admin of the business account or may manage it.
/// </summary>
public class BuyerManagerRouteGuardHandler : RouteGuardHandler<BuyerManagerRouteGuard>
{
    public BuyerManagerRouteGuardHandler(UserService userService) : base(userService)
    {
    }

    protected override bool IsAllowed(UserState userState)
        => userState.ActingTradingEntity.IsBuyer && (userState.IsAdmin || userState.ContainsPermission(ViewModelPermissions.CanManageBusinessAccount));
}
