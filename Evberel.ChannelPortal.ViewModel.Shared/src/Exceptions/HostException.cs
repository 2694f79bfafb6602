/*
 * Exception pairing an HTTP status code with a message, which CreateAsync fills with a response
 * body's text.
 */
namespace Evberel.ChannelPortal.ViewModel.Shared.Exceptions
{
    public class HostException: Exception
    {
        public HostException(string message, System.Net.HttpStatusCode statusCode) : base(message) 
        {
            StatusCode = statusCode;
        }

        public static async Task<HostException> CreateAsync(HttpResponseMessage httpResponseMessage)
        {
            var statusCode = httpResponseMessage.StatusCode;
            // Reads the whole body as the message; the ! only silences the nullable warning, so a
            // null Content throws.
            return new HostException(await httpResponseMessage.Content!.ReadAsStringAsync(), statusCode);
        }

        public System.Net.HttpStatusCode StatusCode { get; set; }
    }
}
