// Stand-in for the maker's framework (TraderX.Core), which can't be had: tells components whether they
// run interactively; on WebAssembly they always do.
namespace TraderX.Core.Shared.Client.RenderMode;

public enum RenderMode
{
    Interactive
}

public interface IRenderMode
{
    RenderMode RenderMode { get; }
}

internal class WebAssemblyRenderMode : IRenderMode
{
    public RenderMode RenderMode => RenderMode.Interactive;
}
