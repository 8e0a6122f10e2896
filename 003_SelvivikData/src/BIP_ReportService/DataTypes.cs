namespace Selvivik.Data.BIP_ReportService {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xmlns.oracle.com/oxp/service/v2")]
    public partial class MobileAppDefinition {
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xmlns.oracle.com/oxp/service/v2")]
    public partial class ParamNameValue {
        
        /// <remarks/>
        public string name {
            get;
            set;
        }
        
        /// <remarks/>
        public string[] values {
            get;
            set;
        }
        
        /// <remarks/>
        public string UIType {
            get;
            set;
        }
        
        /// <remarks/>
        public string dateFrom {
            get;
            set;
        }
        
        /// <remarks/>
        public string dateTo {
            get;
            set;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xmlns.oracle.com/oxp/service/v2")]
    public partial class ParamNameValues {
        
        /// <remarks/>
        public ParamNameValue[] listOfParamNameValues {
            get;
            set;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xmlns.oracle.com/oxp/service/v2")]
    public partial class ReportDataChunk {
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xmlns.oracle.com/oxp/service/v2")]
    public partial class ReportDefinition {
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xmlns.oracle.com/oxp/service/v2")]
    public partial class ReportRequest {
        
        /// <remarks/>
        public string attributeFormat {
            get;
            set;
        }
        
        /// <remarks/>
        public string attributeLocale {
            get;
            set;
        }
        
        /// <remarks/>
        public bool byPassCache {
            get;
            set;
        }
        
        /// <remarks/>
        public bool flattenXML {
            get;
            set;
        }
        
        /// <remarks/>
        public ParamNameValues parameterNameValues {
            get;
            set;
        }
        
        /// <remarks/>
        public string reportAbsolutePath {
            get;
            set;
        }
        
        /// <remarks/>
        public int sizeOfDataChunkDownload {
            get;
            set;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xmlns.oracle.com/oxp/service/v2")]
    public partial class ReportResponse {
        
        /// <remarks/>
        public byte[] reportBytes {
            get;
            set;
        }
    }
}
