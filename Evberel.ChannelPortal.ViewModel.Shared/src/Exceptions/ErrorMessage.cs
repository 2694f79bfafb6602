/*
 * Holds one error's message and name, as listed in ErrorResponse.Errors.
 */
namespace Evberel.ChannelPortal.ViewModel.Shared.Exceptions;

public class ErrorMessage
{
    public string Message { get; set; }
    public string Name { get; set; }
}
