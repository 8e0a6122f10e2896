namespace Selvivik.Data.Service_11G {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn://oracle.bi.webservices/v6")]
    public partial class ItemVecColPair {
        
        /// <remarks/>
        public ItemCol first {
            get;
            set;
        }
        
        /// <remarks/>
        public ItemInfoVecCol second {
            get;
            set;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn://oracle.bi.webservices/v6")]
    public partial class ItemCol {
        
        /// <remarks/>
        public ItemVec items {
            get;
            set;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn://oracle.bi.webservices/v6")]
    public partial class ItemInfoVecCol {
        
        /// <remarks/>
        public ItemInfoVec items {
            get;
            set;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn://oracle.bi.webservices/v6")]
    public partial class ItemVec {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("item")]
        public ItemInfo[] item {
            get;
            set;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn://oracle.bi.webservices/v6")]
    public partial class ItemInfoVec {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("itemInfo")]
        public ItemInfo[] itemInfo {
            get;
            set;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="DsQueryService", Namespace="urn://oracle.bi.webservices/v6")]
    public class DsQueryServiceClient_11G : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public DsQueryServiceClient_11G(string url) {
            this.Url = url + "?SoapImpl=dsQueryService";
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getSubItems", RequestNamespace="urn://oracle.bi.webservices/v6", ResponseNamespace="urn://oracle.bi.webservices/v6", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ItemVecColPair getSubItems(string sessionID, string path, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] GetSubItemsParams options) {
            object[] results = this.Invoke("getSubItems", new object[] {
                        sessionID,
                        path,
                        options});
            return ((ItemVecColPair)(results[0]));
        }
    }
}
