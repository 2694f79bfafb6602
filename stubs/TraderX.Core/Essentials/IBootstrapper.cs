// Stand-in for the maker's framework (TraderX.Core), which can't be had: the app's start-up hook.
namespace TraderX.Core.Essentials.Shared.Services;

public interface IBootstrapper : IDisposable
{
    Task Bootstrap();
}
