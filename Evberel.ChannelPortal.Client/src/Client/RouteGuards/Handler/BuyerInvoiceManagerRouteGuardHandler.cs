using Evberel.ChannelPortal.Client.RouteGuards.Guard;
using Evberel.ChannelPortal.Client.State.User;
using Evberel.ChannelPortal.ViewModel.Shared.Models.Permissions;

namespace Evberel.ChannelPortal.Client.RouteGuards.Handler;

/// <summary>
/// Policy "IsBuyerInvoiceManager": a buyer who may see upcoming invoices, as the sidebar's "Upcoming Invoices" link requires.
/// </summary>
public class BuyerInvoiceManagerRouteGuardHandler : RouteGuardHandler<BuyerInvoiceManagerRouteGuard>
{
    public BuyerInvoiceManagerRouteGuardHandler(UserService userService) : base(userService)
    {
    }

    protected override bool IsAllowed(UserState userState)
        => userState.ActingTradingEntity.IsBuyer && userState.ContainsPermission(ViewModelPermissions.CanViewUpcomingInvoices);
}
