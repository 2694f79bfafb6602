// Stand-in for the maker's framework (TraderX.Core), which can't be had: names the SEO scope of a page.
namespace TraderX.Core.SEOModule.Shared.Helpers;

[AttributeUsage(AttributeTargets.Class)]
public class SEOHintAttribute : Attribute
{
    public SEOHintAttribute(string scope)
    {
        Scope = scope;
    }

    public string Scope { get; }
}
