// Stand-in for the maker's framework (TraderX.Core), which can't be had: signs the app in from an
// authentication result.
using TraderX.Core.UserAuthenticationModule.Shared.Models;

namespace TraderX.Core.AuthenticationModule.Shared;

public interface ITraderAuthenticationProvider
{
    Task PerformLogin(Task<AuthenticationResult> login);
}
