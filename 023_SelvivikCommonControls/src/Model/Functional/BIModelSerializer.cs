using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Selvivik.Data;

namespace Selvivik.Entities.Base
{
    /// <summary>
    /// Saves a connection as its id and name only (no credentials go into the file) and reads it
    /// back as the connection of the program's connection tree with that id. A connection the tree
    /// no longer holds comes back with only its saved id and name.
    /// </summary>
    public class BIModelSerializer : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(BIModel).IsAssignableFrom(objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            BIModel model = value as BIModel;
            if (model == null)
            {
                writer.WriteNull();
                return;
            }
            new JObject(new JProperty("Id", model.Id), new JProperty("Name", model.Name)).WriteTo(writer);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;
            JObject saved = JObject.Load(reader);
            int id = saved.Value<int?>("Id") ?? 0;
            string name = saved.Value<string>("Name");
            IEnumerable<BIModel> roots = TreeModelData.Instance.Collection ?? new BIModelCollection();
            BIModel found = roots.Concat(roots.Where(r => r.Children != null).SelectMany(r => r.Children))
                .FirstOrDefault(m => m.Id == id);
            return found ?? new BIModel() { Id = id, Name = name };
        }
    }
}
