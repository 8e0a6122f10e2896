using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace Selvivik.Data.BIP_Service {
    [XmlType(Namespace="http://xmlns.oracle.com/oxp/service/v2")]
    [GeneratedCode("wsdl", "4.0.30319.33440")]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [Serializable]
    public class CatalogContents {
        
        private ItemData[] catalogContentsField;
        
        [XmlArray(IsNullable=true)]
        [XmlArrayItem("item", IsNullable=false)]
        public ItemData[] catalogContents {
            get {
                return this.catalogContentsField;
            }
            set {
                this.catalogContentsField = value;
            }
        }
    }

    [XmlType(Namespace="http://xmlns.oracle.com/oxp/service/v2")]
    [GeneratedCode("wsdl", "4.0.30319.33440")]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [Serializable]
    public class ItemData {
        
        private string absolutePathField;
        
        private System.Nullable<System.DateTime> creationDateField;
        
        private string displayNameField;
        
        private string fileNameField;
        
        private System.Nullable<System.DateTime> lastModifiedField;
        
        private string lastModifierField;
        
        private string ownerField;
        
        private string parentAbsolutePathField;
        
        private string typeField;
        
        [XmlElement(IsNullable=true)]
        public string absolutePath {
            get {
                return this.absolutePathField;
            }
            set {
                this.absolutePathField = value;
            }
        }
        
        [XmlElement(IsNullable=true)]
        public System.Nullable<System.DateTime> creationDate {
            get {
                return this.creationDateField;
            }
            set {
                this.creationDateField = value;
            }
        }
        
        [XmlElement(IsNullable=true)]
        public string displayName {
            get {
                return this.displayNameField;
            }
            set {
                this.displayNameField = value;
            }
        }
        
        [XmlElement(IsNullable=true)]
        public string fileName {
            get {
                return this.fileNameField;
            }
            set {
                this.fileNameField = value;
            }
        }
        
        [XmlElement(IsNullable=true)]
        public System.Nullable<System.DateTime> lastModified {
            get {
                return this.lastModifiedField;
            }
            set {
                this.lastModifiedField = value;
            }
        }
        
        [XmlElement(IsNullable=true)]
        public string lastModifier {
            get {
                return this.lastModifierField;
            }
            set {
                this.lastModifierField = value;
            }
        }
        
        [XmlElement(IsNullable=true)]
        public string owner {
            get {
                return this.ownerField;
            }
            set {
                this.ownerField = value;
            }
        }
        
        [XmlElement(IsNullable=true)]
        public string parentAbsolutePath {
            get {
                return this.parentAbsolutePathField;
            }
            set {
                this.parentAbsolutePathField = value;
            }
        }
        
        [XmlElement(IsNullable=true)]
        public string type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
    }

    [XmlType(Namespace="http://xmlns.oracle.com/oxp/service/v2")]
    [GeneratedCode("wsdl", "4.0.30319.33440")]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [Serializable]
    public class CatalogObjectInfo {
        
        private string accessPermissionsField;
        
        private string[] availableLocalesField;
        
        private long creationDateField;
        
        private string descriptionField;
        
        private string displayNameField;
        
        private long lastModifiedDateField;
        
        private string objectAbsolutePathField;
        
        private string objectNameField;
        
        private string objectSubTypeField;
        
        private string objectTypeField;
        
        private string ownerField;
        
        [XmlElement(IsNullable=true)]
        public string accessPermissions {
            get {
                return this.accessPermissionsField;
            }
            set {
                this.accessPermissionsField = value;
            }
        }
        
        [XmlArray(IsNullable=true)]
        [XmlArrayItem("item", IsNullable=false)]
        public string[] availableLocales {
            get {
                return this.availableLocalesField;
            }
            set {
                this.availableLocalesField = value;
            }
        }
        
        public long creationDate {
            get {
                return this.creationDateField;
            }
            set {
                this.creationDateField = value;
            }
        }
        
        [XmlElement(IsNullable=true)]
        public string description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        [XmlElement(IsNullable=true)]
        public string displayName {
            get {
                return this.displayNameField;
            }
            set {
                this.displayNameField = value;
            }
        }
        
        public long lastModifiedDate {
            get {
                return this.lastModifiedDateField;
            }
            set {
                this.lastModifiedDateField = value;
            }
        }
        
        [XmlElement(IsNullable=true)]
        public string objectAbsolutePath {
            get {
                return this.objectAbsolutePathField;
            }
            set {
                this.objectAbsolutePathField = value;
            }
        }
        
        [XmlElement(IsNullable=true)]
        public string objectName {
            get {
                return this.objectNameField;
            }
            set {
                this.objectNameField = value;
            }
        }
        
        [XmlElement(IsNullable=true)]
        public string objectSubType {
            get {
                return this.objectSubTypeField;
            }
            set {
                this.objectSubTypeField = value;
            }
        }
        
        [XmlElement(IsNullable=true)]
        public string objectType {
            get {
                return this.objectTypeField;
            }
            set {
                this.objectTypeField = value;
            }
        }
        
        [XmlElement(IsNullable=true)]
        public string owner {
            get {
                return this.ownerField;
            }
            set {
                this.ownerField = value;
            }
        }
    }

    [GeneratedCode("wsdl", "4.0.30319.33440")]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    public class getFolderContentsInSessionCompletedEventArgs : AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal getFolderContentsInSessionCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public CatalogContents Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((CatalogContents)(this.results[0]));
            }
        }
    }

    [GeneratedCode("wsdl", "4.0.30319.33440")]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    public class getFolderContentsCompletedEventArgs : AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal getFolderContentsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public CatalogContents Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((CatalogContents)(this.results[0]));
            }
        }
    }
    
    [DebuggerStepThrough]
    [GeneratedCode("wsdl", "4.0.30319.33440")]
    [DesignerCategory("code")]
    public class getObjectInfoCompletedEventArgs : AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal getObjectInfoCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public CatalogObjectInfo Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((CatalogObjectInfo)(this.results[0]));
            }
        }
    }

    [GeneratedCode("wsdl", "4.0.30319.33440")]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    public class getObjectInfoInSessionCompletedEventArgs : AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal getObjectInfoInSessionCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public CatalogObjectInfo Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((CatalogObjectInfo)(this.results[0]));
            }
        }
    }
}
