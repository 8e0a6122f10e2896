/*
 * Adds to the BI model the catalog Folder path and one query service client per web service
 * version: 10g, 11g and 12c. Each client is built on first read for Url with any query string cut
 * off, then reused until replaced. JSON and XML serialization skip all three.
 */
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace Selvivik.Entities
{
    public partial class BIModel
    {
        /// <summary>
        /// The catalog folder path whose sub items are listed through the query service client of
        /// the connection's web service version (made for the connection's Url when first asked).
        /// </summary>
        public string Folder { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        public Selvivik.Data.Service_10G.DsQueryServiceClient_10G DsQueryServiceClient_10G
        {
            get { return dsQueryServiceClient_10G ?? (dsQueryServiceClient_10G = new Selvivik.Data.Service_10G.DsQueryServiceClient_10G(Url.Split('?')[0])); }
            // After this is set to null, the next read builds a new client from the Url current
            // then.
            set { dsQueryServiceClient_10G = value; }
        }
        private Selvivik.Data.Service_10G.DsQueryServiceClient_10G dsQueryServiceClient_10G;

        [JsonIgnore]
        [XmlIgnore]
        public Selvivik.Data.Service_11G.DsQueryServiceClient_11G DsQueryServiceClient_11G
        {
            get { return dsQueryServiceClient_11G ?? (dsQueryServiceClient_11G = new Selvivik.Data.Service_11G.DsQueryServiceClient_11G(Url.Split('?')[0])); }
            set { dsQueryServiceClient_11G = value; }
        }
        private Selvivik.Data.Service_11G.DsQueryServiceClient_11G dsQueryServiceClient_11G;

        [JsonIgnore]
        [XmlIgnore]
        public Selvivik.Data.Service_12C.DsQueryServiceClient_12C DsQueryServiceClient_12C
        {
            get { return dsQueryServiceClient_12C ?? (dsQueryServiceClient_12C = new Selvivik.Data.Service_12C.DsQueryServiceClient_12C(Url.Split('?')[0])); }
            set { dsQueryServiceClient_12C = value; }
        }
        private Selvivik.Data.Service_12C.DsQueryServiceClient_12C dsQueryServiceClient_12C;
    }
}
