using TraderX.Core.Shared.Serialization;

namespace Evberel.ChannelPortal.Client.Services;

/// <summary>
/// The app's cookie store for the state contexts; they call none of its members.
/// </summary>
public class CookieStorage : ICookieStorage
{
}
