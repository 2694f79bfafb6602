/*
 * Empty authorization requirement; handlers and policies recognise it by type alone.
 */
using Microsoft.AspNetCore.Authorization;

namespace Evberel.ChannelPortal.Client.RouteGuards.Guard;

public class SellerManageBookingRouteGuard : IAuthorizationRequirement
{
}
