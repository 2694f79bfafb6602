/*
 * Typed client for trading-entity administration: reading the current entity or one by id, reading
 * the caller's role, listing entities and customers, creating, updating and toggling an entity,
 * and changing user roles. Each method maps to one path under /api/ViewModel/TradingEntity and one
 * HTTP verb, sends through the shared IHttpClientCaller and returns the Response envelope it gets
 * back. GET calls that take an argument put it in an encoded query string, and POST and PUT calls
 * that take a request object send it as the body.
 */
using TraderX.Core.Shared;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using Evberel.ChannelPortal.ViewModel.Shared.Models.TradingEntity;

namespace Evberel.ChannelPortal.ViewModel.Shared.Api.Clients;

public class TradingEntityApiClient: ITradingEntityApi
{
    private readonly IHttpClientCaller _httpClientCaller;

    public TradingEntityApiClient(IHttpClientCaller httpClientCaller)
    {
        _httpClientCaller = httpClientCaller;
    }

    /// <summary>
    /// Only GetTradingEntityById uses this; its id is converted with ToString and URL-encoded, so a
    /// null id throws before any request is sent.
    /// </summary>
    private string enc(object value) => HttpUtility.UrlEncode(value.ToString());
    
    public async Task<Response<TradingEntityInfo>> GetTradingEntity()
    {
        // The path carries no id, so the server decides which entity comes back, unlike
        // GetTradingEntityById below.
        return await _httpClientCaller.SendAsync<Response<TradingEntityInfo>>(HttpMethod.Get, path: $"/api/ViewModel/TradingEntity/TradingEntity");
    }

    public async Task<Response<TradingEntityInfo>> GetTradingEntityById(string tradingEntityId)
    {
        return await _httpClientCaller.SendAsync<Response<TradingEntityInfo>>(HttpMethod.Get, path: $"/api/ViewModel/TradingEntity/TradingEntityById?tradingEntityId={enc(tradingEntityId)}");
    }
    
    public async Task<Response<TradingEntityUserRoleInfo>> GetCurrentUserRole()
    {
        return await _httpClientCaller.SendAsync<Response<TradingEntityUserRoleInfo>>(HttpMethod.Get, path: $"/api/ViewModel/TradingEntity/CurrentUserRole");
    }
    
    public async Task<Response<TradingEntityInfo>> CreateTradingEntity(TradingEntityRequest request)
    {
        // Shares its path with GetTradingEntity; only the verb, GET to read or POST to create,
        // selects the operation.
        return await _httpClientCaller.SendAsync<TradingEntityRequest, Response<TradingEntityInfo>>(HttpMethod.Post, path: $"/api/ViewModel/TradingEntity/TradingEntity", request);
    }

    public async Task<Response<List<TradingEntityInfo>>> ListTradingEntities()
    {
        // Uses the body-less SendAsync overload with POST; ListAllECustomers below follows the
        // same pattern.
        return await _httpClientCaller.SendAsync<Response<List<TradingEntityInfo>>>(HttpMethod.Post, path: $"/api/ViewModel/TradingEntity/ListTradingEntities");
    }
    
    public async Task<Response<List<ECustomerInfo>>> ListAllECustomers()
    {
        return await _httpClientCaller.SendAsync<Response<List<ECustomerInfo>>>(HttpMethod.Post, path: $"/api/ViewModel/TradingEntity/ListAllECustomers");
    }

    public async Task<Response<TradingEntityUpdateInfo>> UpdateTradingEntityDetails(TradingEntityUpdateRequest request)
    {
        // Uses PUT, and its reply type, TradingEntityUpdateInfo, differs from the
        // TradingEntityInfo returned by create and toggle.
        return await _httpClientCaller.SendAsync<TradingEntityUpdateRequest, Response<TradingEntityUpdateInfo>>(HttpMethod.Put, path: $"/api/ViewModel/TradingEntity/TradingEntityDetails", request);
    }
    
    public async Task<Response<TradingEntityInfo>> ToggleTradingEntityEnabled(TradingEntityToggleStatusRequest request)
    {
        return await _httpClientCaller.SendAsync<TradingEntityToggleStatusRequest, Response<TradingEntityInfo>>(HttpMethod.Post, path: $"/api/ViewModel/TradingEntity/ToggleTradingEntityEnabled", request);
    }

    public async Task<Response<bool>> UpdateUserRole(TradingEntityUserRoleUpdateRequest request)
    {
        // The reply holds only a bool, so a caller that needs the new role must fetch it again,
        // for example with GetCurrentUserRole.
        return await _httpClientCaller.SendAsync<TradingEntityUserRoleUpdateRequest, Response<bool>>(HttpMethod.Put, path: $"/api/ViewModel/TradingEntity/UserRole", request);
    }
}
