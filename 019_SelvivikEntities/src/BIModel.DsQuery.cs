using Newtonsoft.Json;
using System.Xml.Serialization;

namespace Selvivik.Entities
{
    public partial class BIModel
    {
        /// <summary>
        /// The catalog folder path whose sub items are listed through the query service client of
        /// the connection's web service version.
        /// </summary>
        public string Folder { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public Selvivik.Data.Service_10G.DsQueryServiceClient_10G DsQueryServiceClient_10G { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public Selvivik.Data.Service_11G.DsQueryServiceClient_11G DsQueryServiceClient_11G { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public Selvivik.Data.Service_12C.DsQueryServiceClient_12C DsQueryServiceClient_12C { get; set; }
    }
}
