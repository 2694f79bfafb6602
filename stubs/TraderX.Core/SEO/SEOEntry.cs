// Stand-in for the maker's framework (TraderX.Core), which can't be had: one head meta tag of a scope.
// Name gives <meta name>, Property gives <meta property>; Content is the value.
namespace TraderX.Core.SEOModule.Shared.Models;

public class SEOEntry
{
    public string Name { get; set; }
    public string Property { get; set; }
    public string Content { get; set; }
}
