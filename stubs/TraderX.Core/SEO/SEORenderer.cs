// Stand-in for the maker's framework (TraderX.Core), which can't be had: writes the head meta tags the
// back end holds for Scope.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using TraderX.Core.SEOModule.Shared.Models;
using TraderX.Core.SEOModule.Shared.Services;

namespace TraderX.Core.SEOModule.Shared.Client;

public class SEORenderer : ComponentBase
{
    private List<SEOEntry> _entries = new();
    private string _loadedScope;

    [Inject] private ISEOApi _seoApi { get; set; }

    [Parameter] public string Scope { get; set; }

    protected override async Task OnParametersSetAsync()
    {
        if (Scope != _loadedScope)
        {
            _loadedScope = Scope;
            _entries = await _seoApi.GetEntries(Scope) ?? new List<SEOEntry>();
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (_entries.Count == 0)
        {
            return;
        }

        builder.OpenComponent<HeadContent>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(head =>
        {
            foreach (var entry in _entries)
            {
                head.OpenElement(2, "meta");
                if (!string.IsNullOrEmpty(entry.Name))
                {
                    head.AddAttribute(3, "name", entry.Name);
                }
                if (!string.IsNullOrEmpty(entry.Property))
                {
                    head.AddAttribute(4, "property", entry.Property);
                }
                head.AddAttribute(5, "content", entry.Content);
                head.CloseElement();
            }
        }));
        builder.CloseComponent();
    }
}
