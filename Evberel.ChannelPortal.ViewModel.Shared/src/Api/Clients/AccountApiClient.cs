/*
 * Sends account changes (a detail update, a password reset request and a password set) to the
 * server, each as one POST with the request object as body, and awaits a Response<bool> from the
 * injected caller.
 */
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using TraderX.Core.Shared;

namespace Evberel.ChannelPortal.ViewModel.Shared.Api.Clients;

public class AccountApiClient : IAccountApi
{
    /// <summary>
    /// Held for the client's lifetime and used by every call; the constructor does not check it for
    /// null.
    /// </summary>
    private readonly IHttpClientCaller _httpClientCaller;

    public AccountApiClient(IHttpClientCaller httpClientCaller)
    {
        _httpClientCaller = httpClientCaller;
    }

    private string enc(object value)
        => HttpUtility.UrlEncode(value.ToString());

    public async Task<Response<bool>> AccountDetailUpdate(AccountDetailUpdateRequest nameChangeRequest) => await _httpClientCaller.SendAsync<AccountDetailUpdateRequest, Response<bool>>(HttpMethod.Post, $"/api/ViewModel/Account/AccountDetailUpdate", nameChangeRequest);
    public async Task<Response<bool>> PasswordReset(ForgotPasswordRequest passwordReset) => await _httpClientCaller.SendAsync<ForgotPasswordRequest, Response<bool>>(HttpMethod.Post, $"/api/ViewModel/Account/PasswordReset", passwordReset);
    public async Task<Response<bool>> PasswordSet(PasswordSetRequest passwordSet) => await _httpClientCaller.SendAsync<PasswordSetRequest, Response<bool>>(HttpMethod.Post, $"/api/ViewModel/Account/PasswordSet", passwordSet);
}
