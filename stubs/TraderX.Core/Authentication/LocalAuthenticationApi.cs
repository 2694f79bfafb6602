// Stand-in for the maker's framework (TraderX.Core), which can't be had: e-mail and password sign-in.
using System.ComponentModel.DataAnnotations;
using TraderX.Core.Shared;

namespace TraderX.Core.LocalAuthenticationModule.Shared;

public class SignInRequest
{
    [Required]
    public string Email { get; set; }
    [Required]
    public string Password { get; set; }
}

public class SignInResponse
{
    public bool Succeeded { get; set; }
    public string Token { get; set; }
}

public interface ILocalAuthenticationApi
{
    Task<SignInResponse> SignIn(SignInRequest request);
}

public class LocalAuthenticationApiClient : ILocalAuthenticationApi
{
    private readonly IHttpClientCaller _httpClientCaller;

    public LocalAuthenticationApiClient(IHttpClientCaller httpClientCaller)
    {
        _httpClientCaller = httpClientCaller;
    }

    public Task<SignInResponse> SignIn(SignInRequest request) => _httpClientCaller.SendAsync<SignInRequest, SignInResponse>(HttpMethod.Post, "api/LocalAuthentication/SignIn", request);
}
