/*
 * Contract for user details, registration and status changes, implemented over HTTP by
 * UserApiClient; registration replies with the create-request type and a status change replies
 * with a bool.
 */
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using System.Threading.Tasks;

namespace Evberel.ChannelPortal.ViewModel.Shared.Api;

public interface IUserApi
{
    Task<Response<UserDetails>> GetUserDetails();
    Task<Response<TradingEntityUserCreateRequest>> RegisterUser(TradingEntityUserCreateRequest request);
    Task<Response<bool>> ChangeUserStatus(TradingEntityUserStatusChangeRequest request);
}
