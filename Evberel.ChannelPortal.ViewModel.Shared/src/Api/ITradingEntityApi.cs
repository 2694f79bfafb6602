/*
 * Contract for trading-entity administration, implemented over HTTP by TradingEntityApiClient:
 * reading entities and the current user's role, listing entities and customers, creating and
 * updating entities, toggling whether one is enabled and changing user roles.
 */
using System.Collections.Generic;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using System.Threading.Tasks;
using Evberel.ChannelPortal.ViewModel.Shared.Models.TradingEntity;

namespace Evberel.ChannelPortal.ViewModel.Shared.Api;

public interface ITradingEntityApi
{
    Task<Response<TradingEntityInfo>> GetTradingEntity();
    Task<Response<TradingEntityInfo>> GetTradingEntityById(string tradingEntityId);
    
    Task<Response<TradingEntityUserRoleInfo>> GetCurrentUserRole();

    Task<Response<TradingEntityInfo>> CreateTradingEntity(TradingEntityRequest request);

    Task<Response<List<TradingEntityInfo>>> ListTradingEntities();
    
    Task<Response<List<ECustomerInfo>>> ListAllECustomers();

    Task<Response<TradingEntityUpdateInfo>> UpdateTradingEntityDetails(TradingEntityUpdateRequest request);
    Task<Response<TradingEntityInfo>> ToggleTradingEntityEnabled(TradingEntityToggleStatusRequest request);

    Task<Response<bool>> UpdateUserRole(TradingEntityUserRoleUpdateRequest request);
}
