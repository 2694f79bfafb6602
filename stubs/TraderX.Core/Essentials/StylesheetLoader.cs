// Stand-in for the maker's framework (TraderX.Core), which can't be had: the app links its own stylesheets
// (index.html and the scoped-CSS bundle), so there is nothing left for this loader to add.
using Microsoft.AspNetCore.Components;

namespace TraderX.Core.Shared.Client;

public class StylesheetLoader : ComponentBase
{
}
