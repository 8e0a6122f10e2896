using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Selvivik.Entities
{
    public partial class DBModel
    {
        private readonly Dictionary<string, object> _params = new Dictionary<string, object>();

        /// <summary>
        /// Values a model tree node carries about the object it stands for (its owner, table
        /// name and data type).
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public Dictionary<string, object> Params { get { return _params; } }
    }
}
