using System.Collections.Generic;
using System.Linq;

namespace Selvivik.Controls.Util
{
    /// <summary>
    /// Text for message boxes built from a list of validation messages.
    /// </summary>
    public static class MessageUtils
    {
        /// <summary>
        /// One message a line, blank entries left out; an empty or null list gives an empty string.
        /// </summary>
        public static string ConvertToDisplayString(List<string> messages)
        {
            if (messages == null)
                return string.Empty;
            return string.Join("\n", messages.Where(m => !string.IsNullOrWhiteSpace(m)).Select(m => m.Trim()));
        }
    }
}
