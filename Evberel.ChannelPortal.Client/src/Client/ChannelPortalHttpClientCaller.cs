/*
 * Wraps an HttpClient so typed API calls send JSON bodies and read JSON results with one shared
 * JsonSerializerOptions. Every public method funnels into the private SendAsync. That method
 * brackets the network call with GlobalAsyncHandler start and end calls, then maps error status
 * codes to exceptions or a logout navigation before any body is read. Only responses that get
 * through that mapping reach the result reading, which deserializes the body or falls back to
 * default.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;

using Evberel.ChannelPortal.ViewModel.Shared;
using Evberel.ChannelPortal.ViewModel.Shared.Exceptions;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;

using TraderX.Core.Shared;
using TraderX.Core.Shared.ApiClient;

namespace Evberel.ChannelPortal.Client;

public class ChannelPortalHttpClientCaller : IHttpClientCaller
{
    private readonly HttpClient _httpClient;
    private readonly JsonSerializerOptions _jsonSerializerOptions;
    private readonly NavigationManager _navigationManager;

    public ChannelPortalHttpClientCaller(
        HttpClient httpClient,
        JsonSerializerOptions jsonSerializerOptions,
        NavigationManager navigationManager)
    {
        _httpClient = httpClient;
        _jsonSerializerOptions = jsonSerializerOptions;
        _navigationManager = navigationManager;
    }

    public async Task<TResult> SendAsync<TRequest, TResult>(HttpMethod httpMethod, string requestUri, TRequest request)
    {
        var response = await SendAsync(CreateRequest(httpMethod, requestUri, request));
        return await HandleResponse<TResult>(response);
    }

    public async Task<TResult> SendAsync<TResult>(HttpMethod httpMethod, string requestUri)
    {
        var response = await SendAsync(new HttpRequestMessage(httpMethod, requestUri));
        TResult? result;
        // Mirrors HandleResponse: a 204, or any non-success code that was not thrown (such as a
        // 3xx or the 401 that triggers logout), yields default instead of a deserialization
        // attempt.
        if (!response.IsSuccessStatusCode || response.StatusCode == HttpStatusCode.NoContent)
        {
            result = default;
        }
        else
        {
            result = await response.Content.ReadFromJsonAsync<TResult>(_jsonSerializerOptions);
        }

        return result;
    }

    public async Task SendWithoutResponseAsync<TRequest>(HttpMethod httpMethod, string requestUri, TRequest request)
    {
        // The response still passes through the error mapping in SendAsync, so 400, 403 and 5xx
        // codes throw here even though no result is read.
        await SendAsync(new HttpRequestMessage(httpMethod, requestUri)
        {
            Content = JsonContent.Create(request, options: _jsonSerializerOptions)
        });
    }

    public async Task SendWithoutResponseAsync(HttpMethod httpMethod, string requestUri)
    {
        await SendAsync(new HttpRequestMessage(httpMethod, requestUri));
    }

    private HttpRequestMessage CreateRequest<TRequest>(HttpMethod httpMethod, string requestUri, TRequest request)
    {
        return new HttpRequestMessage(httpMethod, requestUri)
        {
            Content = JsonContent.Create(request, options: _jsonSerializerOptions)
        };
    }

    private async Task<TResult> HandleResponse<TResult>(HttpResponseMessage response)
    {
        TResult? result;
        if (!response.IsSuccessStatusCode || response.StatusCode == HttpStatusCode.NoContent)
        {
            result = default;
        }
        else
        {
            result = await response.Content.ReadFromJsonAsync<TResult>(_jsonSerializerOptions);
        }

        return result;
    }

    public async Task<TResult> SendWithCancellationTokenAsync<TRequest, TResult>(HttpMethod httpMethod, string requestUri, TRequest request, CancellationToken cancellationToken)
    {
        // Checked before sending and again after the response arrives, so a cancellation requested
        // after HttpClient returns still stops before the body is deserialized.
        cancellationToken.ThrowIfCancellationRequested();

        var response = await SendWithCancellationTokenAsync(CreateRequest(httpMethod, requestUri, request), cancellationToken);

        cancellationToken.ThrowIfCancellationRequested();

        return await HandleResponse<TResult>(response);
    }

    public Task<HttpResponseMessage> SendWithCancellationTokenAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        return SendAsync(request, cancellationToken);
    }

    private async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken = default)
    {
        GlobalAsyncHandler.AsyncStart();
        HttpResponseMessage response;
        // AsyncEnd sits in finally so every AsyncStart is balanced even when the send throws or is
        // cancelled.
        try
        {
            response = await _httpClient.SendAsync(request, cancellationToken);
        }
        catch (AccessTokenNotAvailableException)
        {
            throw;
        }
        finally
        {
            GlobalAsyncHandler.AsyncEnd();
        }

        // Error mapping runs outside the AsyncStart/AsyncEnd bracket, after the global end call
        // has already been made.
        await HandleErrorResponse(response);
        return response;
    }

    private async Task HandleErrorResponse(HttpResponseMessage response)
    {
        // A 400 body is read as an ErrorResponse, which reaches the caller inside
        // BadRequestException.
        if (response.StatusCode == HttpStatusCode.BadRequest)
        {
            throw new BadRequestException(await response.Content.ReadFromJsonAsync<ErrorResponse>(_jsonSerializerOptions));
        }
        else if (response.StatusCode > HttpStatusCode.BadRequest)
        {
            // Every code above 400 lands here, while codes below 400, including 3xx, fall through
            // without an exception.
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                // A 401 only navigates to logout and does not throw, so the caller continues and
                // HandleResponse returns default for it.
                _navigationManager.NavigateTo("/logout");
            }
            else if (response.StatusCode == HttpStatusCode.Forbidden)
            {
                throw new UnauthorizedAccessException(
                    $"User does not have permission to perform this action. ({response.RequestMessage?.RequestUri})");
            }
            else
            {
                // Any other code, for example 404 or 500, becomes the exception built from the
                // response.
                throw await HostException.CreateAsync(response);
            }
        }
    }
}
