using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Selvivik.Entities
{
    public partial class Repository
    {
        /// <summary>
        /// The kind of node a model tree entry stands for ("eModel.DBSchema", "eModel.DBTable",
        /// "eModel.DBObject"), set where a data model's tables are listed as nodes.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public string TreeModelType { get; set; }
    }
}
