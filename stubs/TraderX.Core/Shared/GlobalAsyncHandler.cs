// Stand-in for the maker's framework (TraderX.Core), which can't be had: counts HTTP sends in flight.
namespace TraderX.Core.Shared.ApiClient;

public static class GlobalAsyncHandler
{
    private static int _pending;

    public static void AsyncStart() => Interlocked.Increment(ref _pending);

    public static void AsyncEnd() => Interlocked.Decrement(ref _pending);
}
