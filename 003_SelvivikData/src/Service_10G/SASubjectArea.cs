namespace Selvivik.Data.Service_10G {
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="com.siebel.analytics.web/soap/v5")]
    public class SASubjectArea {
        /// <remarks/>
        public string name {
            get;
            set;
        }
        
        /// <remarks/>
        public string displayName {
            get;
            set;
        }
        
        /// <remarks/>
        public string description {
            get;
            set;
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("tables", IsNullable=true)]
        public SATable[] tables {
            get;
            set;
        }
    }
}
