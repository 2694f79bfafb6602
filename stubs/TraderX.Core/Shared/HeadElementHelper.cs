// Stand-in for the head-element helper package (Toolbelt), which the package mirror does not serve.
// Head metadata is written through Blazor's own HeadContent (see SEORenderer), so this registers nothing.
using Microsoft.Extensions.DependencyInjection;

namespace Toolbelt.Blazor.Extensions.DependencyInjection;

public static class HeadElementHelperServiceCollectionExtensions
{
    public static IServiceCollection AddHeadElementHelper(this IServiceCollection services) => services;
}
