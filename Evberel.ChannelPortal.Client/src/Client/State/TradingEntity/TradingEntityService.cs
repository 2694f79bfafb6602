/*
 * Wraps the trading-entity API calls for the client state layer. Most calls go through the shared
 * response handler, and the caller supplies an error callback. The create, list and status-toggle
 * calls publish a trading-entity event when the handler returns a non-null result, so subscribers
 * can react. Lookups and updates publish nothing. Listing e-customers bypasses the handler and
 * returns the raw API response.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Evberel.ChannelPortal.Client.Services;
using Evberel.ChannelPortal.Client.State.Pattern;
using Evberel.ChannelPortal.ViewModel.Shared.Api;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Evberel.ChannelPortal.ViewModel.Shared.Models.TradingEntity;

namespace Evberel.ChannelPortal.Client.State.TradingEntity;

public class TradingEntityService : ServiceBase<TradingEntityState>
{
    private readonly ITradingEntityApi _tradingEntityApi;
    private readonly ResponseHandler _responseHandler;

    public TradingEntityService(GlobalServiceLayer serviceLayer, ITradingEntityApi tradingEntityApi,
        ResponseHandler responseHandler) : base(serviceLayer)
    {
        _tradingEntityApi = tradingEntityApi;
        _responseHandler = responseHandler;
    }

    /// <summary>
    /// Returns a copy of the current state record with only StoreState replaced by the given value;
    /// the with-expression leaves _state itself untouched.
    /// </summary>
    public override System.Func<StoreState, TradingEntityState> SetState => (storeState) => _state with { StoreState = storeState };

    public async Task<TradingEntityInfo> CreateTradingEntity(TradingEntityRequest request,
        System.Func<Response<TradingEntityInfo>, Task> onError)
    {
        // A null result counts as failure: the event below is skipped and the null goes back to
        // the caller unchanged.
        var result = await _responseHandler.HandleApiCall(_tradingEntityApi.CreateTradingEntity(request), onError);

        // Publish Trading Entity Created event on success
        if (result is not null)
        {
            Publish(TradingEntityEvents.TradingEntityCreated);
        }

        return result;
    }

    public async Task<List<TradingEntityInfo>> GetTradingEntities(
        System.Func<Response<List<TradingEntityInfo>>, Task> onError)
    {
        // The same null check as in creation applies, so an empty but non-null list still
        // publishes the loaded event.
        var result = await _responseHandler.HandleApiCall(_tradingEntityApi.ListTradingEntities(), onError);

        // Publish Trading Entity Loaded Event on successful response
        if (result is not null)
        {
            Publish(TradingEntityEvents.TradingEntitiesLoaded);
        }

        return result;

    }

    public async Task<TradingEntityInfo> GetAuthenticatedUserTradingIdentity()
    {
        // Passes neither an id nor an error callback, unlike the other lookups in this service.
        return await _responseHandler.HandleApiCall(_tradingEntityApi.GetTradingEntity());
    }

    public async Task<TradingEntityInfo> GetTradingEntityById(string tradingEntityId, System.Func<Response<TradingEntityInfo>, Task> onError)
    {
        return await _responseHandler.HandleApiCall(_tradingEntityApi.GetTradingEntityById(tradingEntityId), onError);
    }

    public async Task<TradingEntityUpdateInfo> UpdateTradingEntity(TradingEntityUpdateRequest request, System.Func<Response<TradingEntityUpdateInfo>, Task> onError)
    {
        // Unlike create and toggle, this update publishes no event even when it returns a result.
        return await _responseHandler.HandleApiCall(_tradingEntityApi.UpdateTradingEntityDetails(request), onError);
    }

    public async Task<TradingEntityInfo> ToggleTradingEntityStatus(TradingEntityToggleStatusRequest request, System.Func<Response<TradingEntityInfo>, Task> onError)
    {
        var result = await _responseHandler.HandleApiCall(_tradingEntityApi.ToggleTradingEntityEnabled(request), onError);

        // Publish Trading Entity Status Changed event on success
        if (result is not null)
        {
            Publish(TradingEntityEvents.TradingEntityStatusChanged);
        }

        return result;
    }

    public async Task<bool> UpdateUserRoleInfo(string userId, string tradingEntityId,
        List<string> roleIds, bool isAdmin)
    {
        // Packs the four arguments into one request object; roleIds is passed by reference, not
        // copied.
        var request = new TradingEntityUserRoleUpdateRequest
        {
            UserId = userId,
            TradingEntityId = tradingEntityId,
            IsAdmin = isAdmin,
            RoleIds = roleIds
        };
        // The bool comes straight from the handler, and no error callback is supplied.
        return await _responseHandler.HandleApiCall(_tradingEntityApi.UpdateUserRole(request));
    }

    public async Task<Response<List<ECustomerInfo>>> ListAllECustomers()
    {
        // Skips the response handler, so the caller gets the raw Response and must check it for
        // errors itself.
        return await _tradingEntityApi.ListAllECustomers();
    }

}
