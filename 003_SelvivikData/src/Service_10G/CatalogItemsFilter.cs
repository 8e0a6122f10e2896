namespace Selvivik.Data.Service_10G {
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="com.siebel.analytics.web/soap/v5")]
    public class CatalogItemsFilter {
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("items")]
        public string[] items {
            get;
            set;
        }
        
        /// <remarks/>
        public System.DateTime from {
            get;
            set;
        }
        
        /// <remarks/>
        public System.DateTime to {
            get;
            set;
        }
    }
}
