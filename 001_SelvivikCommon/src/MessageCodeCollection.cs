using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Selvivik.Common
{
    /// <summary>
    /// The texts behind the message codes (0xBIV…) that the screens show and the log writes.
    /// A code with no text gives the code itself, so the place it comes from can still be found.
    /// </summary>
    public class MessageCodeCollection
    {
        private readonly Dictionary<string, string> messages;

        public MessageCodeCollection(Dictionary<string, string> messages)
        {
            this.messages = messages;
        }

        public int Count { get { return messages.Count; } }

        public string GetMessage(string code)
        {
            string text;
            return code != null && messages.TryGetValue(code, out text) ? text : code;
        }

        /// <summary>The text with each {name} replaced by the value given for that name.</summary>
        public string GetMessage(string code, Dictionary<string, string> values)
        {
            return Regex.Replace(GetMessage(code), @"\{(\w+)\}", m =>
            {
                string value;
                return values != null && values.TryGetValue(m.Groups[1].Value, out value) ? value : m.Value;
            });
        }

        /// <summary>The text preceded by its code; the texts ship in one language, whatever the culture.</summary>
        public string GetMessageWithCode(string code, string cultureName)
        {
            return code + ": " + GetMessage(code);
        }

        /// <summary>A message about the database; the same texts as GetMessage.</summary>
        public string GetDBMessage(string code)
        {
            return GetMessage(code);
        }
    }

    /// <summary>Links into the help, by section and topic; an empty text where none is known.</summary>
    public class HelpLinkCodeCollection
    {
        private readonly Dictionary<string, string> links;

        public HelpLinkCodeCollection(Dictionary<string, string> links)
        {
            this.links = links;
        }

        public string GetHelpLink(string section, string topic)
        {
            string link;
            return links.TryGetValue(section + "|" + topic, out link) || links.TryGetValue(section, out link) ? link : string.Empty;
        }
    }
}
