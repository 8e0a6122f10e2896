using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Selvivik.Entities;

namespace Selvivik.CommonControls.Converter
{
    /// <summary>
    /// Reads a saved PDF export type (ReportSettings.MicroExportPDF_Type) whether it was written as
    /// an object with its Type or as the type's name alone.
    /// </summary>
    public class MicroExportPDFTypeConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(MicroExportPDFType);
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
            if (token.Type == JTokenType.Object)
                return new MicroExportPDFType { Type = (string)token["Type"] };
            return new MicroExportPDFType { Type = token.ToString() };
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
