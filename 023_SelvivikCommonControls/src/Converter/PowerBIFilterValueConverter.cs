using System;
using Newtonsoft.Json;
using Selvivik.Entities;

namespace Selvivik.CommonControls.Converter
{
    /// <summary>
    /// Reads a saved Power BI filter value given as IPBIFilterValue into PowerBIFilter, the class
    /// that implements it.
    /// </summary>
    public class PowerBIFilterValueConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(IPBIFilterValue);
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return serializer.Deserialize<PowerBIFilter>(reader);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
