/*
 * Banners open by raising BannerRequested with the request and a TaskCompletionSource, and the
 * caller's task ends only when a subscriber completes that source. The string overload first gets
 * a default display time, then builds a request and delegates to the request overload.
 */
using Evberel.ChannelPortal.Components.Shared;
using System;
using System.Threading.Tasks;

namespace Evberel.ChannelPortal.Components.Client
{
    public class EvberelBannerService : IEvberelBannerService
    {
        private readonly IEvberelBannerDisplayTimeService _displayTimeService;

        public EvberelBannerService(IEvberelBannerDisplayTimeService displayTimeService)
        {
            _displayTimeService = displayTimeService;
        }

        public async Task<BannerResult> Open(BannerRequest request)
        {
            var completion = new TaskCompletionSource<BannerResult>();
            // With no subscriber attached, nothing completes the source, so the returned task
            // stays pending.
            BannerRequested?.Invoke(this, new BannerRequestSource(completion, request));

            return await completion.Task;
        }

        public async Task<BannerResult> Open(string message, BannerVariant bannerVariant = BannerVariant.Error)
        {
            // The display time is fetched from the injected service on every call, before the
            // request is built.
            var displayTime = await _displayTimeService.GetDefaultTimeInMilliseconds();

            var bannerRequest = new BannerRequest(message, bannerVariant, displayTime);

            return await Open(bannerRequest);
        }

        public event EventHandler<BannerRequestSource>? BannerRequested;
    }

    public class BannerInstance
    {
        public Action? Cancel { get; init; }
        public Action<object>? Close { get; init; }
    }
}
