using Evberel.ChannelPortal.Client.RouteGuards.Guard;
using Evberel.ChannelPortal.Client.State.User;
using Evberel.ChannelPortal.ViewModel.Shared.Models.Permissions;

namespace Evberel.ChannelPortal.Client.RouteGuards.Handler;

/// <summary>
/// Policy "IsSellerBookingManager": agents edit their own bookings; a seller needs the edit-booking permission.
/// </summary>
public class SellerManageBookingRouteGuardHandler : RouteGuardHandler<SellerManageBookingRouteGuard>
{
    public SellerManageBookingRouteGuardHandler(UserService userService) : base(userService)
    {
    }

    protected override bool IsAllowed(UserState userState)
        => userState.ActingTradingEntity.IsBuyer || (userState.ActingTradingEntity.IsSeller && userState.ContainsPermission(ViewModelPermissions.CanEditBooking));
}
