/*
 * Wraps either a result or a list of error messages behind the IResponse interface.
 */
using System.Collections.Generic;
using System.Linq;
using TraderX.Core.Shared.Client.Interfaces;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class Response<TResult> : IResponse<TResult>
    {
        public List<string> Errors { get; set; } = new();

        public Response() { }

        public Response(TResult result) { Result = result; }

        public Response(string error)
        {
            Errors = new List<string>
            {
                error
            };
        }

        public Response(IEnumerable<string> errors)
        {
            Errors = errors.ToList();
        }

        public TResult Result { get; set; }
        /// <summary>
        /// True only with a non-null Result and no errors, and a null Errors list counts as none;
        /// the error constructors leave Result at its default. For a value-type TResult the null
        /// check always passes.
        /// </summary>
        public bool Success => Result != null && (Errors == null || !Errors.Any());
    }
}
