/*
 * Typed client for user endpoints: loading user details with no arguments, registering a user and
 * changing a user's status. Each call goes through the injected IHttpClientCaller to a path under
 * /api/ViewModel/User.
 */
using TraderX.Core.Shared;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;

namespace Evberel.ChannelPortal.ViewModel.Shared.Api.Clients;

public class UserApiClient: IUserApi
{
    private readonly IHttpClientCaller _httpClientCaller;

    public UserApiClient(IHttpClientCaller httpClientCaller)
    {
        _httpClientCaller = httpClientCaller;
    }

    private string enc(object value) => HttpUtility.UrlEncode(value.ToString());
    
    public async Task<Response<UserDetails>> GetUserDetails()
    {
        return await _httpClientCaller.SendAsync<Response<UserDetails>>(HttpMethod.Get, path: $"/api/ViewModel/User/UserDetails");
    }

    public async Task<Response<TradingEntityUserCreateRequest>> RegisterUser(TradingEntityUserCreateRequest request)
    {
        // The reply payload has the same type as the request, TradingEntityUserCreateRequest, not
        // UserDetails.
        return await _httpClientCaller.SendAsync<TradingEntityUserCreateRequest, Response<TradingEntityUserCreateRequest>>(HttpMethod.Post, path: $"/api/ViewModel/User/Register", request);
    }

    public async Task<Response<bool>> ChangeUserStatus(TradingEntityUserStatusChangeRequest request)
    {
        // The outcome comes back only as a bool inside the envelope.
        return await _httpClientCaller.SendAsync<TradingEntityUserStatusChangeRequest, Response<bool>>(HttpMethod.Post, path: $"/api/ViewModel/User/ChangeStatus", request);    
    }
}
