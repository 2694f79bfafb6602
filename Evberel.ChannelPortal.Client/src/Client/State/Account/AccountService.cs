/*
 * Exposes account operations: password reset, password set and account detail update. Each wraps
 * an API call in ResponseHandler.HandleApiCall and runs it through the base class's RunAsync.
 * Callers may pass onError to react to a failed Response<bool>. The set and update methods report
 * the handler's boolean result. The state projection copies the current AccountState, replacing
 * only its StoreState.
 */
using Blazored.LocalStorage;
using Evberel.ChannelPortal.Client.Services;
using Evberel.ChannelPortal.Client.State.Pattern;
using Evberel.ChannelPortal.ViewModel.Shared.Api;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using System;
using System.Threading.Tasks;

namespace Evberel.ChannelPortal.Client.State.Account
{
    public class AccountService : ServiceBase<AccountState>
    {
        private readonly IAccountApi _accountApi;
        private readonly ResponseHandler _responseHandler;

        public AccountService(IAccountApi accountApi, ResponseHandler responseHandler, GlobalServiceLayer serviceLayer) : base(serviceLayer)
        {
            _accountApi = accountApi;
            _responseHandler = responseHandler;
        }

        /// <summary>
        /// A non-destructive with-copy: every AccountState member except StoreState keeps its
        /// current value.
        /// </summary>
        public override Func<StoreState, AccountState> SetState => storeState => _state with { StoreState = storeState };

        public async Task PasswordReset(ForgotPasswordRequest request)
        {
            await RunAsync(async () =>
            {
                // The handler's result is discarded, and no error callback is passed, so callers
                // get no success signal.
                await _responseHandler.HandleApiCall(_accountApi.PasswordReset(request), null, null, null);
            });
        }

        public async Task<bool> PasswordSet(PasswordSetRequest request, Func<Response<bool>, Task>? onError)
        {
            // The lambda assigns this local. It stays false unless the handler call completes and
            // returns true.
            bool success = false;
            await RunAsync(async () =>
            {
                success = await _responseHandler.HandleApiCall(_accountApi.PasswordSet(request), onError, null, null);
            });
            return success;
        }

        public async Task<bool> AccountDetailUpdate(AccountDetailUpdateRequest request, Func<Response<bool>, Task>? onError)
        {
            bool success = false;
            await RunAsync(async () =>
            {
                success = await _responseHandler.HandleApiCall(_accountApi.AccountDetailUpdate(request), onError, null, null);
            });
            return success;
        }
    }
}
