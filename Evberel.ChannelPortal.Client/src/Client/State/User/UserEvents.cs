/*
 * Names sign-in lifecycle steps, from login and auth readiness through identity change to logout.
 */
namespace Evberel.ChannelPortal.Client.State.User;

public enum UserEvents
{
    LoggedIn,
    AuthReady,
    IdentityChanged,
    BeginLogout,
    LoggedOut
}
