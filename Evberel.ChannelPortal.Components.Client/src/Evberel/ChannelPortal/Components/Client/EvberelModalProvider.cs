using System;
using System.Threading.Tasks;
using Evberel.ChannelPortal.Components.Client;
using Evberel.ChannelPortal.Components.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Evberel.ChannelPortal.Components.Client;

/// <summary>
/// Shows one modal at a time on request from the modal service, rendering the requested component
/// type with its parameters.
/// </summary>
public class EvberelModalProvider : ComponentBase, IDisposable
{
    [Inject] private NavigationManager _navigationManager { get; set; } = default!;
    [Inject] private IEvberelModalService _evberelModalService { get; set; } = default!;

    private ModalRequest? _request;
    private TaskCompletionSource<ModalResult>? _source;
    private ModalInstance? _instance;
    private bool _dismissing;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "data-context", "evberel-modal-provider");
        // Nothing but the empty wrapper renders while no modal is open.
        if (_request.HasValue)
        {
            builder.OpenComponent<CascadingValue<ModalInstance>>(2);
            builder.AddAttribute(3, "Value", _instance);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)RenderModal);
            builder.CloseComponent();
        }
        builder.CloseElement();
    }

    private void RenderModal(RenderTreeBuilder builder)
    {
        var request = _request!.Value;

        builder.OpenComponent<Modal>(0);
        builder.AddAttribute(1, "Dismissing", _dismissing);
        builder.AddAttribute(2, "ModalInstance", _instance);
        builder.AddAttribute(3, "ModalRequest", request);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(content =>
        {
            // DynamicComponent lets any component type be hosted; it receives this modal's
            // instance through the cascading value.
            content.OpenComponent<DynamicComponent>(0);
            content.AddAttribute(1, "Type", request.Component);
            content.AddAttribute(2, "Parameters", request.Parameters);
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override void OnInitialized()
    {
        _evberelModalService.ModalRequested += EvberelModalServiceOnModalRequested;
        base.OnInitialized();
    }

    /// <summary>
    /// A new request replaces an open modal, whose caller's task completes as cancelled; one that
    /// is being dismissed gets its result from RemoveModal.
    /// </summary>
    private void EvberelModalServiceOnModalRequested(object? sender, ModalRequestSource request)
    {
        var replaced = _dismissing ? null : _source;
        _source = request.Source;
        _request = request.Request;
        _dismissing = false;
        _instance = new ModalInstance {Cancel = CloseModal, Close = CloseModal};
        StateHasChanged();
        replaced?.SetResult(new ModalResult(null, true));
    }

    public void CloseModal()
    {
        // Ignores repeated close calls while a dismissal is under way, so the result is set only
        // once.
        if (_dismissing)
            return;

        _dismissing = true;
        StateHasChanged();
        RemoveModal(null, wasCancelled: true);
    }

    private void CloseModal(object result)
    {
        if (_dismissing)
            return;
        
        _dismissing = true;
        StateHasChanged();
        RemoveModal(result, wasCancelled: false);
    }

    /// <summary>
    /// The result is set only after the 200 ms delay, so the caller resumes once the modal has been
    /// removed, and a modal it opens at once stays. Dismissing is reset so the next modal can open;
    /// a modal that opened during the delay is left in place.
    /// </summary>
    private async void RemoveModal(object? result, bool wasCancelled)
    {
        var source = _source;
        await Task.Delay(200);        
        if (_source == source)
        {
            _request = null;
            _source = null;
            _instance = null;
            _dismissing = false;
            StateHasChanged();
        }
        source!.SetResult(new ModalResult(result, wasCancelled));
    }
    
    public void Dispose() 
    {
        _evberelModalService.ModalRequested -= EvberelModalServiceOnModalRequested;
    }
}
