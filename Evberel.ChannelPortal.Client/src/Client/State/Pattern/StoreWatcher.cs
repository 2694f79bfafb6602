/*
 * Renders content chosen by the current store of type T and re-renders whenever a store of exactly
 * that type is published. It reads the starting store from the provider registered for T and swaps
 * in each published store. Initializing covers a missing store or Begin, Loading covers Loading,
 * and anything else goes to Loaded or ChildContent with the store passed in.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;

namespace Evberel.ChannelPortal.Client.State.Pattern;

public class StoreWatcher<T> : ComponentBase, IDisposable where T: IStore
{
    T _context;

    [Parameter]
    public RenderFragment<T>? ChildContent{get; set;}
    
    [Parameter]
    public RenderFragment<T>? Loaded{get; set;}
    
    [Parameter]
    public RenderFragment? Loading{get; set;} 
    
    [Parameter]
    public RenderFragment? Initializing{get; set;}
        
        
    [Parameter]
    public Expression<Func<T>> Property{get; set;}
    [Inject]
    public GlobalServiceLayer ServiceLayer { get; set; }
    

    
    protected override void OnInitialized()
    {
        ServiceLayer.Subscribe(Callback, typeof(T));
        
        if(Loaded != null && ChildContent != null)
            throw new Exception("Don't supply both ChildContent RenderFragment and Loaded RenderFragment at the same time.");
            
        // GetProvider throws when no service for T has been constructed.
        if(ServiceLayer.GetProvider(typeof(T)).StoreState is T state)
            _context = state;

        base.OnInitialized();
    }
    
    private void Callback(IStore state)
    {
        if (state is T t)
            _context = t;
        
        StateHasChanged();
    }
    
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
    {
        // Traces: Begin with Initializing set shows Initializing; Begin with only Loading set
        // shows Loading; Loading with only Initializing set renders nothing; with neither supplied
        // it falls through.
        if(_context == null || _context.StoreState == StoreState.Loading || _context.StoreState == StoreState.Begin)
        {
            if (Loading != null || Initializing != null)
            {
                if (Initializing != null)
                    if (_context == null || _context.StoreState == StoreState.Begin)
                    {
                        builder.AddContent(0, Initializing);
                        return;
                    }
                
                if (Loading != null)
                    builder.AddContent(0, Loading);
                
                return;
            }
            
        }
        
        // Failed also lands here, so the loaded fragment must handle a failed store; a null store
        // with no waiting fragments renders an empty string.
        if(_context != null)
            builder.AddContent(0, Loaded?? ChildContent, _context);
        else
            builder.AddContent(0, "");
    }
    
    public void Dispose()
    {
        ServiceLayer.Unsubscribe(Callback, typeof(T));
    }
}
