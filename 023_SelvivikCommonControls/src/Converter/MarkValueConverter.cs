using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Selvivik.CommonControls.Converter
{
    /// <summary>
    /// Reads the value of a saved Tableau mark (TableauMark.Value, a string array) whether it was
    /// written as one value or as a list; numbers and dates are kept as their text.
    /// </summary>
    public class MarkValueConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(string[]);
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JToken token = JToken.Load(reader);
            if (token.Type == JTokenType.Null)
                return null;
            if (token.Type == JTokenType.Array)
                return token.Select(t => t.Type == JTokenType.Null ? null : t.ToString()).ToArray();
            return new[] { token.ToString() };
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
