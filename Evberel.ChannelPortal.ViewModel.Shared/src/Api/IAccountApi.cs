/*
 * Contract for account self-service: updating account details, requesting a password reset and
 * setting a password, each replying with a bool wrapped in Response.
 */
using System.Threading.Tasks;
using Evberel.ChannelPortal.ViewModel.Shared.Models;

namespace Evberel.ChannelPortal.ViewModel.Shared.Api;

public interface IAccountApi
{
    Task<Response<bool>> AccountDetailUpdate(AccountDetailUpdateRequest nameChangeRequest);
    Task<Response<bool>> PasswordReset(ForgotPasswordRequest passwordReset);
    Task<Response<bool>> PasswordSet(PasswordSetRequest passwordSet);
}
