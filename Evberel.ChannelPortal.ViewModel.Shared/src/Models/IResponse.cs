/*
 * Defines a response that carries a typed result, a list of errors and a read-only success flag.
 */
using System.Collections.Generic;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public interface IResponse<TResult>
    {
        TResult Result { get; set; }
        List<string> Errors { get; set; }
        bool Success { get; }
    }
}
