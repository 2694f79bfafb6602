// Stand-in for the maker's framework (TraderX.Core), which can't be had: the HTTP caller contract the API clients use.
namespace TraderX.Core.Shared;

public interface IHttpClientCaller
{
    Task<TResult> SendAsync<TRequest, TResult>(HttpMethod httpMethod, string path, TRequest request);

    Task<TResult> SendAsync<TResult>(HttpMethod httpMethod, string path);
}
