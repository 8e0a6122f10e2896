using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Selvivik.Entities;

namespace Selvivik.CommonControls.Converter
{
    /// <summary>
    /// Reads the values of saved Tableau filters, which are stored without type names, back into
    /// their own classes by the fields each kind writes: formattedValue (categorical), min/max
    /// (quantitative), AnchorDate/Period (relative date), otherwise Value (hierarchical).
    /// </summary>
    public class FilterValueConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(IFilterValue);
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;
            JObject item = JObject.Load(reader);
            return item.ToObject(ValueType(item), serializer);
        }

        public static Type ValueType(JObject item)
        {
            Func<string, bool> has = name => item.Properties().Any(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
            if (has("formattedValue"))
                return typeof(CategoricalFilterValue);
            if (has("min") || has("max") || has("DomainMin"))
                return typeof(QuantitativeFilterValue);
            if (has("AnchorDate") || has("Period"))
                return typeof(RelativeDateFilterValue);
            return typeof(HierarchicalFilterValue);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
