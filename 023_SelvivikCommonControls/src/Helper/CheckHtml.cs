using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace Selvivik.Entities
{
    /// <summary>
    /// Tells whether what a BI server returned is an error page rather than the report: HTML
    /// markup in data that should have none, or an error page printed into a PDF.
    /// </summary>
    public static class CheckHtml
    {
        static readonly Regex HtmlTag = new Regex(@"<\s*/?\s*(html|head|body|title|div|span|table|form|script|meta|h[1-6]|p|br)\b[^>]*>", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        static readonly string[] ErrorPageTexts = { "An error has occurred", "Server Error", "Error Codes:", "HTTP Error", "Internal Server Error", "Page Not Found", "Access Denied", "Session has expired", "Unable to connect" };

        /// <summary>
        /// True when the text holds an HTML element, e.g. "&lt;html&gt;&lt;body&gt;Login&lt;/body&gt;&lt;/html&gt;".
        /// </summary>
        public static bool ContainsHTML(string text)
        {
            return !string.IsNullOrEmpty(text) && HtmlTag.IsMatch(text);
        }

        /// <summary>
        /// True when the text of a PDF is an error page: HTML markup or a server's error message.
        /// </summary>
        public static bool CheckPDFErrors(string text)
        {
            if (string.IsNullOrEmpty(text))
                return false;
            return ContainsHTML(text) || ErrorPageTexts.Any(e => text.IndexOf(e, StringComparison.OrdinalIgnoreCase) >= 0);
        }
    }
}
