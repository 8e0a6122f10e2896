/*
 * Re-serialises a JSON string with indentation by streaming its tokens from a reader straight into
 * an indented writer, without building an object model.
 */
using System.IO;
using Newtonsoft.Json;

namespace Selvivik.CommonControls.Model.Catalog
{
    public class JsonFormatting
    {
        /// <summary>
        /// Formatting the Json
        /// </summary>
        /// <param name="json"></param>
        /// <returns>Ident Json</returns>
        public static string Ident(string json)
        {
            using (var stringReader = new StringReader(json))
            using (var stringWriter = new StringWriter())
            {
                var jsonReader = new JsonTextReader(stringReader);
                var jsonWriter = new JsonTextWriter(stringWriter) { Formatting = Newtonsoft.Json.Formatting.Indented };
                // Copies the reader's tokens to the writer, and malformed JSON makes the reader
                // throw.
                jsonWriter.WriteToken(jsonReader);
                return stringWriter.ToString();
            }
        }
    }
}
