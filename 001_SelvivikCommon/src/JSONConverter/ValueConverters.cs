using System;
using System.Globalization;
using Newtonsoft.Json;

namespace Selvivik.Common.JSONConverter
{
    /// <summary>Reads a JSON value of type T (or T?) from a number, a boolean or a string written in
    /// the invariant culture; a null or empty value gives null for T? and default(T) for T.</summary>
    public abstract class ValueConverter<T> : JsonConverter where T : struct
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(T) || objectType == typeof(T?);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            string text = reader.Value as string;
            if (reader.TokenType == JsonToken.Null || (text != null && text.Trim().Length == 0))
                return objectType == typeof(T) ? (object)default(T) : null;
            return text != null ? Parse(text.Trim()) : Convert.ChangeType(reader.Value, typeof(T), CultureInfo.InvariantCulture);
        }

        protected virtual object Parse(string text)
        {
            return Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(value);
        }
    }

    /// <summary>Booleans, also from "1"/"0" and "yes"/"no".</summary>
    public class BoolObjectConverter : ValueConverter<bool>
    {
        protected override object Parse(string text)
        {
            if (text == "1" || text.Equals("yes", StringComparison.OrdinalIgnoreCase)) return true;
            if (text == "0" || text.Equals("no", StringComparison.OrdinalIgnoreCase)) return false;
            return bool.Parse(text);
        }
    }

    public class DoubleConverter : ValueConverter<double> { }

    public class DecimalConverter : ValueConverter<decimal> { }

    public class IntConverter : ValueConverter<int> { }
}
