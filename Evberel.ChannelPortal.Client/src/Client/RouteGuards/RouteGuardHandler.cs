using Evberel.ChannelPortal.Client.State.User;
using Microsoft.AspNetCore.Authorization;

namespace Evberel.ChannelPortal.Client.RouteGuards;

/// <summary>
/// Lets a signed-in user through a guarded route when the user's acting trading entity and
/// permissions pass the guard's check.
/// </summary>
public abstract class RouteGuardHandler<TRequirement> : AuthorizationHandler<TRequirement>
    where TRequirement : IAuthorizationRequirement
{
    private readonly UserService _userService;

    protected RouteGuardHandler(UserService userService)
    {
        _userService = userService;
    }

    protected abstract bool IsAllowed(UserState userState);

    protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, TRequirement requirement)
    {
        var userState = _userService.GetState();
        if (context.User.Identity?.IsAuthenticated == true && userState?.ActingTradingEntity is not null && IsAllowed(userState))
        {
            context.Succeed(requirement);
        }

        return Task.CompletedTask;
    }
}
