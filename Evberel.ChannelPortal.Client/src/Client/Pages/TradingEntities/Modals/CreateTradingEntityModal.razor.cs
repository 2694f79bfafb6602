/*
 * Modal form that builds a trading entity request and returns it to whoever opened the modal. On
 * initialization it loads all customers and preselects the first one. The selector and submit
 * handler then update or return that same request object.
 */
using Evberel.ChannelPortal.Client.State.TradingEntity;
using Evberel.ChannelPortal.Components.Client;
using Evberel.ChannelPortal.ViewModel.Shared.Models.TradingEntity;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace Evberel.ChannelPortal.Client.Pages.TradingEntities.Modals;
public partial class CreateTradingEntityModal
{
    [CascadingParameter] public ModalInstance? Instance { get; set; }
    [Inject] private TradingEntityService? _tradingEntityService { get; set; }
    [Inject] private IStringLocalizer<CreateTradingEntityModal> _localizer { get; set; } = default!;
    private TradingEntityRequest _tradingEntity { get; set; } = new();
    private List<ECustomerInfo> _eCustomers { get; set; } = new();

    protected override async Task OnInitializedAsync()
    {
        var customerResp = await _tradingEntityService!.ListAllECustomers();
        _eCustomers = customerResp.Result!;

        if (_eCustomers is not null && _eCustomers.Any())
        {
            // With an empty list, CustomerId keeps the default that TradingEntityRequest gives it.
            _tradingEntity.CustomerId = _eCustomers.FirstOrDefault()!.Id;
        }
        
        await base.OnInitializedAsync();
    }

    private void UpdateTradingEntityCustomerId(int customerId)
    {
        _tradingEntity.CustomerId = customerId;
    }

    private void HandleValidSubmit()
    {
        // Hands the request to the cascaded modal instance as its close result.
        Instance!.Close(_tradingEntity);
    }
}
