// Stand-in for the maker's framework (TraderX.Core), which can't be had: the signed-in token and result.
using TraderX.Core.UserAuthenticationModule.Shared.Models;

namespace TraderX.Core.Shared.Client.StateManagement;

public interface IAuthState
{
    State<string> Token { get; }
    State<AuthenticationResult> Auth { get; }
}
