/*
 * Exception carrying an ErrorResponse; only the ErrorResponse constructor sets that property, and
 * it leaves the base message at its default.
 */
using System.Runtime.Serialization;

namespace Evberel.ChannelPortal.ViewModel.Shared.Exceptions;

public class BadRequestException : Exception
{
    public ErrorResponse ErrorResponse { get; set; }

    public BadRequestException(ErrorResponse errorResponse)
    {
        ErrorResponse = errorResponse;
    }

    protected BadRequestException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
    {
    }

    /// <summary>
    /// With this constructor and the next one, ErrorResponse stays null.
    /// </summary>
    public BadRequestException(string? message) : base(message)
    {
    }

    public BadRequestException(string? message, Exception? innerException) : base(message, innerException)
    {
    }
}
