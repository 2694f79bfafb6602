// Stand-in for the maker's framework (TraderX.Core), which can't be had: the content page at "/". It asks
// the back end for the page's layout and renders each entry with the registered ILayoutComponent whose
// type name matches, passing the entry's JSON as Model.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TraderX.Core.ContentManagement.Shared.Models;
using TraderX.Core.ContentManagement.Shared.Services.Render;
using TraderX.Core.Shared;

namespace TraderX.Core.ContentManagement.Client;

[Route("/")]
public class ContentPage : ComponentBase
{
    private List<(Type Type, string Model)> _blocks = new();

    [Inject] private IHttpClientCaller _httpClientCaller { get; set; }
    [Inject] private IEnumerable<ILayoutComponent> _layoutComponents { get; set; }

    protected override async Task OnInitializedAsync()
    {
        var layout = await _httpClientCaller.SendAsync<List<LayoutEntry>>(HttpMethod.Get, "api/ContentManagement/Layout?path=%2F") ?? new List<LayoutEntry>();
        var types = _layoutComponents.Select(c => c.GetType()).ToList();
        _blocks = layout
            .Select(entry => (Type: types.FirstOrDefault(t => t.Name == entry.ComponentName), entry.Model))
            .Where(block => block.Type != null)
            .ToList();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // One column, so that the layout's row container stacks the blocks.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex flex-column w-100");
        foreach (var block in _blocks)
        {
            builder.OpenComponent<DynamicComponent>(2);
            builder.AddAttribute(3, "Type", block.Type);
            builder.AddAttribute(4, "Parameters", new Dictionary<string, object> { ["Model"] = block.Model });
            builder.CloseComponent();
        }
        builder.CloseElement();
    }
}
