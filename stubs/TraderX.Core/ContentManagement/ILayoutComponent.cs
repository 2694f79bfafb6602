// Stand-in for the maker's framework (TraderX.Core), which can't be had: a block a content page is built from.
using TraderX.Core.ContentManagement.Shared.Models;

namespace TraderX.Core.ContentManagement.Shared.Services.Render;

public interface ILayoutComponent
{
    string Name { get; }
    string Schema { get; }
    string Model { get; set; }
    bool Preview { get; set; }
    Task<List<ComponentProperty>> GetProperties();
}
