// Stand-in for the maker's framework (TraderX.Core), which can't be had: asks the back end who the
// current bearer token belongs to.
using TraderX.Core.Shared;
using TraderX.Core.UserAuthenticationModule.Shared.Models;

namespace TraderX.Core.UserAuthenticationModule.Shared;

public interface IAuthenticationApi
{
    Task<AuthenticationResult> Auth();
}

public class AuthenticationApiClient : IAuthenticationApi
{
    private readonly IHttpClientCaller _httpClientCaller;

    public AuthenticationApiClient(IHttpClientCaller httpClientCaller)
    {
        _httpClientCaller = httpClientCaller;
    }

    public Task<AuthenticationResult> Auth() => _httpClientCaller.SendAsync<AuthenticationResult>(HttpMethod.Get, "api/Authentication/Auth");
}
