using Evberel.ChannelPortal.Components.Client;
using Evberel.ChannelPortal.Components.Shared;
using Evberel.ChannelPortal.ViewModel.Shared.Exceptions;
using Evberel.ChannelPortal.ViewModel.Shared.Models;

namespace Evberel.ChannelPortal.Client.Services;

/// <summary>
/// Awaits an API call and routes its outcome: the result on success, otherwise the failure
/// callbacks, or a default error banner when the caller passed neither.
/// </summary>
public class ResponseHandler
{
    private readonly IEvberelBannerService _bannerService;

    public ResponseHandler(IEvberelBannerService bannerService)
    {
        _bannerService = bannerService;
    }

    public async Task<T> HandleApiCall<T>(Task<Response<T>> apiCall,
                                          Func<Response<T>, Task>? onError = null,
                                          Func<Response<T>, Task>? onFailure = null,
                                          Func<T, Task>? onSuccess = null)
    {
        Response<T> response;
        try
        {
            response = await apiCall;
        }
        catch (BadRequestException exception)
        {
            // A 400 carries an ErrorResponse; its field messages (or its message) become the errors.
            var errors = exception.ErrorResponse?.Errors?.Select(e => e.Message).ToList();
            response = new Response<T>(errors is { Count: > 0 } ? errors : new List<string> { exception.ErrorResponse?.Message ?? exception.Message });
        }

        if (response is not null && response.Success)
        {
            if (onSuccess is not null)
            {
                await onSuccess(response.Result);
            }

            return response.Result;
        }

        // A 401 or 204 gives no body; the callbacks still get a response to read.
        response ??= new Response<T>();
        if (onError is null && onFailure is null && response.Errors?.Any() == true)
        {
            // Not awaited: the banner's task ends only when the banner closes.
            _ = _bannerService.Open(response.Errors.First(), BannerVariant.Error);
        }

        if (onError is not null)
        {
            await onError(response);
        }

        if (onFailure is not null)
        {
            await onFailure(response);
        }

        return default;
    }
}
