/*
 * Modals open the same way as banners: ModalRequested carries the request and a
 * TaskCompletionSource, and Open awaits whatever result a subscriber sets, which may be null.
 */
using Evberel.ChannelPortal.Components.Shared;

namespace Evberel.ChannelPortal.Components.Client
{
    public class EvberelModalService : IEvberelModalService
    {
        public async Task<ModalResult?> Open(ModalRequest request)
        {
            var completion = new TaskCompletionSource<ModalResult?>();
            // If no handler is attached, the returned task never completes.
            ModalRequested?.Invoke(this, new ModalRequestSource(completion, request));

            return await completion.Task;
        }

        public event EventHandler<ModalRequestSource>? ModalRequested;
    }

    public class ModalInstance
    {
        public Action? Cancel { get; init; }
        public Action<object>? Close { get; init; }
    }
}
