// Stand-in for the maker's framework (TraderX.Core), which can't be had: the cookie store handed to state contexts.
namespace TraderX.Core.Shared.Serialization;

public interface ICookieStorage
{
}
