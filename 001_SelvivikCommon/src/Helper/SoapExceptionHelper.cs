/*
 * Turns a SOAP fault into one line of text. The instance form wraps an exception and hands it to
 * the static ConvertToString. That method starts from the message and appends code, actor and
 * detail, each only when it is present.
 */
using System.Text;
using System.Web.Services.Protocols;

namespace Selvivik.Common.Helper
{
    /// <summary>The fault of a SOAP call as one text: message, fault code, actor and the detail the server sent.</summary>
    public class SoapExceptionHelper
    {
        private readonly SoapException exception;

        public SoapExceptionHelper(SoapException exception)
        {
            this.exception = exception;
        }

        public override string ToString()
        {
            return ConvertToString(exception);
        }

        public static string ConvertToString(SoapException exception)
        {
            // A null fault gives an empty string, so a helper built with null also prints as
            // empty.
            if (exception == null)
                return string.Empty;
            var text = new StringBuilder(exception.Message);
            if (exception.Code != null && !exception.Code.IsEmpty)
                text.Append(" [Code: ").Append(exception.Code.Name).Append(']');
            if (!string.IsNullOrEmpty(exception.Actor))
                text.Append(" [Actor: ").Append(exception.Actor).Append(']');
            // The detail's text is trimmed, so indented detail XML gives, for example, "Failed
            // [Code: Server] Detail: timeout" without the surrounding whitespace.
            if (exception.Detail != null && !string.IsNullOrEmpty(exception.Detail.InnerText))
                text.Append(" Detail: ").Append(exception.Detail.InnerText.Trim());
            return text.ToString();
        }
    }
}
