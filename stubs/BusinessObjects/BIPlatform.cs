// Stand-in for the SAP BusinessObjects web-service SDK (BusinessObjects.DSWS.BIPlatform,
// BICatalog): no BusinessObjects server can be had here, so every query fails as an unreachable
// server does.
using System;
using System.Xml;

namespace BusinessObjects.DSWS.BIPlatform
{
    public class BIPlatform
    {
        private readonly Consumer consumer; private readonly string url;
        private BIPlatform(Consumer consumer, string url) { this.consumer = consumer; this.url = url; }
        public static BIPlatform GetInstance(Consumer consumer, string url) => new BIPlatform(consumer, url);
        /// <summary>
        /// Get never returns a ResponseHolder: it ignores the query and options and always throws
        /// the DSWSException from Consumer.Unreachable for the URL given to GetInstance, where the
        /// real SDK sends the query to the server.
        /// </summary>
        public ResponseHolder Get(string query, GetOptions options) => throw consumer.Unreachable(url);
    }

    public class GetOptions
    {
        public int PageSize { get; set; }
        public bool PageSizeSpecified { get; set; }
    }

    public class ResponseHolder
    {
        public Desktop.InfoObjects InfoObjects { get; set; }
    }

    public class InfoObjects
    {
        public XmlElement[] Any { get; set; }
        public InfoObject[] InfoObject { get; set; }
    }

    public class InfoObject
    {
        public int ID { get; set; }
        public string CUID { get; set; }
        public string Name { get; set; }
        public string ParentCUID { get; set; }
        public string Description { get; set; }
        public string Kind { get; set; }
    }

    public class Folder
    {
        public string Name { get; set; }
        public string UID { get; set; }
    }

    public enum InstanceRetrievalType { All, Latest }
}

namespace BusinessObjects.DSWS.BIPlatform.Desktop
{
    public class InfoObjects : global::BusinessObjects.DSWS.BIPlatform.InfoObjects { }
    public class InfoObject : global::BusinessObjects.DSWS.BIPlatform.InfoObject { }

    public class CustomProperties
    {
        public string nameID { get; set; }
        public object[] Items { get; set; }
    }

    public class CustomRelation
    {
        public object[] Items { get; set; }
    }

    public class CustomPropertiesDouble { public string nameID { get; set; } public double Value { get; set; } }
    public class CustomPropertiesString { public string nameID { get; set; } public string Value { get; set; } }
    public class CustomPropertiesBool { public string nameID { get; set; } public bool Value { get; set; } }
    public class CustomPropertiesDate { public string nameID { get; set; } public DateTime Value { get; set; } }
    public class CustomPropertiesInteger { public string nameID { get; set; } public int Value { get; set; } }
}

namespace BusinessObjects.DSWS.BICatalog
{
    using BusinessObjects.DSWS.BIPlatform;

    public class BICatalogObject
    {
        public string UID { get; set; }
        public string Name { get; set; }
        public string ObjectType { get; set; }
        public string Author { get; set; }
        public DateTime CreationDate { get; set; }
    }

    public enum SortType { name, NameAsc }

    public class BICatalog
    {
        private readonly Consumer consumer; private readonly string url;
        private BICatalog(Consumer consumer, string url) { this.consumer = consumer; this.url = url; }
        public static BICatalog GetInstance(Consumer consumer, string url) => new BICatalog(consumer, url);
        /// <summary>
        /// Each BICatalog method ignores its arguments and throws the same unreachable-server
        /// DSWSException, so this stub never yields a catalog, folder list, properties or rights.
        /// </summary>
        public BICatalogObject[] GetCatalog(string uid, int depth, SortType[] sort, object filter, object properties, object type, InstanceRetrievalType retrieval) => throw consumer.Unreachable(url);
        public Folder[] GetFolderList(string uid, int depth, SortType[] sort, object filter, object properties) => throw consumer.Unreachable(url);
        public object GetObjectProperties(string uid) => throw consumer.Unreachable(url);
        public object GetResourceRights(string uid) => throw consumer.Unreachable(url);
    }
}
