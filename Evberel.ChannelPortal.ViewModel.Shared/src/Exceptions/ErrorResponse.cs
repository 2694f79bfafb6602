/*
 * Error body shape: message, status code and an optional list of per-item errors.
 */
using System.Text.Json.Serialization;

namespace Evberel.ChannelPortal.ViewModel.Shared.Exceptions;

public class ErrorResponse
{
    public string Message { get; set; }
    public int StatusCode { get; set; }
    public List<ErrorMessage>? Errors { get; set; }
}
