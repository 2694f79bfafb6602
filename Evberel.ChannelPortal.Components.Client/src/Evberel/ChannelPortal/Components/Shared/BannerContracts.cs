using Evberel.ChannelPortal.Components.Client;

namespace Evberel.ChannelPortal.Components.Shared;

/// <summary>
/// Shows a banner: the provider listens to BannerRequested and completes the source when the
/// banner closes or times out.
/// </summary>
public interface IEvberelBannerService
{
    Task<BannerResult> Open(BannerRequest request);

    Task<BannerResult> Open(string message, BannerVariant bannerVariant = BannerVariant.Success);

    event EventHandler<BannerRequestSource>? BannerRequested;
}

/// <summary>
/// How long a banner stays when the caller gives no time.
/// </summary>
public interface IEvberelBannerDisplayTimeService
{
    Task<int> GetDefaultTimeInMilliseconds();
}

/// <summary>
/// A banner's text, style and time on screen in milliseconds (zero or less: until clicked).
/// </summary>
public record struct BannerRequest(string Message, BannerVariant BannerVariant, int Timeout = 5000);

public record BannerResult(object? Result, bool Cancelled);

public record BannerRequestSource(TaskCompletionSource<BannerResult> Source, BannerRequest Request);
