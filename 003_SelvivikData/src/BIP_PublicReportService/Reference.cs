namespace Selvivik.Data.BIP_PublicReportService {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    using System.Web.Services;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xmlns.oracle.com/oxp/service/PublicReportService")]
    public class ReportRequest {
        
        private string attributeCalendarField;
        
        private string attributeFormatField;
        
        private string attributeLocaleField;
        
        private string attributeTemplateField;
        
        private string attributeTimezoneField;
        
        private bool byPassCacheField;
        
        private BIPDataSource dynamicDataSourceField;
        
        private bool flattenXMLField;
        
        private ParamNameValue[] parameterNameValuesField;
        
        private string reportAbsolutePathField;
        
        private byte[] reportDataField;
        
        private string reportOutputPathField;
        
        private string reportRawDataField;
        
        private int sizeOfDataChunkDownloadField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string attributeCalendar {
            get {
                return this.attributeCalendarField;
            }
            set {
                this.attributeCalendarField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string attributeFormat {
            get {
                return this.attributeFormatField;
            }
            set {
                this.attributeFormatField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string attributeLocale {
            get {
                return this.attributeLocaleField;
            }
            set {
                this.attributeLocaleField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string attributeTemplate {
            get {
                return this.attributeTemplateField;
            }
            set {
                this.attributeTemplateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string attributeTimezone {
            get {
                return this.attributeTimezoneField;
            }
            set {
                this.attributeTimezoneField = value;
            }
        }
        
        /// <remarks/>
        public bool byPassCache {
            get {
                return this.byPassCacheField;
            }
            set {
                this.byPassCacheField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public BIPDataSource dynamicDataSource {
            get {
                return this.dynamicDataSourceField;
            }
            set {
                this.dynamicDataSourceField = value;
            }
        }
        
        /// <remarks/>
        public bool flattenXML {
            get {
                return this.flattenXMLField;
            }
            set {
                this.flattenXMLField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        [System.Xml.Serialization.XmlArrayItemAttribute("item", IsNullable=false)]
        public ParamNameValue[] parameterNameValues {
            get {
                return this.parameterNameValuesField;
            }
            set {
                this.parameterNameValuesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string reportAbsolutePath {
            get {
                return this.reportAbsolutePathField;
            }
            set {
                this.reportAbsolutePathField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", IsNullable=true)]
        public byte[] reportData {
            get {
                return this.reportDataField;
            }
            set {
                this.reportDataField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string reportOutputPath {
            get {
                return this.reportOutputPathField;
            }
            set {
                this.reportOutputPathField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string reportRawData {
            get {
                return this.reportRawDataField;
            }
            set {
                this.reportRawDataField = value;
            }
        }
        
        /// <remarks/>
        public int sizeOfDataChunkDownload {
            get {
                return this.sizeOfDataChunkDownloadField;
            }
            set {
                this.sizeOfDataChunkDownloadField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xmlns.oracle.com/oxp/service/PublicReportService")]
    public class BIPDataSource {
        
        private JDBCDataSource jDBCDataSourceField;
        
        private FileDataSource fileDataSourceField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public JDBCDataSource JDBCDataSource {
            get {
                return this.jDBCDataSourceField;
            }
            set {
                this.jDBCDataSourceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public FileDataSource fileDataSource {
            get {
                return this.fileDataSourceField;
            }
            set {
                this.fileDataSourceField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xmlns.oracle.com/oxp/service/PublicReportService")]
    public class JDBCDataSource {
        
        private string jDBCDriverClassField;
        
        private string jDBCDriverTypeField;
        
        private string jDBCPasswordField;
        
        private string jDBCURLField;
        
        private string jDBCUserNameField;
        
        private string dataSourceNameField;
        
        private string postProcessFuncField;
        
        private string preProcessFuncField;
        
        private bool useProxyAuthField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string JDBCDriverClass {
            get {
                return this.jDBCDriverClassField;
            }
            set {
                this.jDBCDriverClassField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string JDBCDriverType {
            get {
                return this.jDBCDriverTypeField;
            }
            set {
                this.jDBCDriverTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string JDBCPassword {
            get {
                return this.jDBCPasswordField;
            }
            set {
                this.jDBCPasswordField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string JDBCURL {
            get {
                return this.jDBCURLField;
            }
            set {
                this.jDBCURLField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string JDBCUserName {
            get {
                return this.jDBCUserNameField;
            }
            set {
                this.jDBCUserNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string dataSourceName {
            get {
                return this.dataSourceNameField;
            }
            set {
                this.dataSourceNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string postProcessFunc {
            get {
                return this.postProcessFuncField;
            }
            set {
                this.postProcessFuncField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string preProcessFunc {
            get {
                return this.preProcessFuncField;
            }
            set {
                this.preProcessFuncField = value;
            }
        }
        
        /// <remarks/>
        public bool useProxyAuth {
            get {
                return this.useProxyAuthField;
            }
            set {
                this.useProxyAuthField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://xmlns.oracle.com/oxp/service/PublicReportService")]
    public class ReportDataChunk {
        
        private byte[] reportDataChunkField;
        
        private string reportDataFileIDField;
        
        private long reportDataOffsetField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", IsNullable=true)]
        public byte[] reportDataChunk {
            get {
                return this.reportDataChunkField;
            }
            set {
                this.reportDataChunkField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string reportDataFileID {
            get {
                return this.reportDataFileIDField;
            }
            set {
                this.reportDataFileIDField = value;
            }
        }
        
        /// <remarks/>
        public long reportDataOffset {
            get {
                return this.reportDataOffsetField;
            }
            set {
                this.reportDataOffsetField = value;
            }
        }
    }
}
