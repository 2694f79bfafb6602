using Evberel.ChannelPortal.Components.Shared;

namespace Evberel.ChannelPortal.Components.Client;

/// <summary>
/// Banners opened with only a message stay five seconds.
/// </summary>
public class EvberelBannerDisplayTimeService : IEvberelBannerDisplayTimeService
{
    public Task<int> GetDefaultTimeInMilliseconds() => Task.FromResult(5000);
}
