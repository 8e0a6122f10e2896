namespace Selvivik.Data.Service_12C {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ReplicationService", Namespace="urn://oracle.bi.webservices/v12")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AnnotationStatus))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AssessmentOverrideStatus))]
    public class ReplicationService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback exportOperationCompleted;
        
        private System.Threading.SendOrPostCallback importOperationCompleted;
        
        private System.Threading.SendOrPostCallback markForReplicationOperationCompleted;
        
        private System.Threading.SendOrPostCallback purgeLogOperationCompleted;
        
        /// <remarks/>
        public event exportCompletedEventHandler exportCompleted;
        
        /// <remarks/>
        public event importCompletedEventHandler importCompleted;
        
        /// <remarks/>
        public event markForReplicationCompletedEventHandler markForReplicationCompleted;
        
        /// <remarks/>
        public event purgeLogCompletedEventHandler purgeLogCompleted;

        public ReplicationService(string url)
        {
            this.Url = url + "?SoapImpl=replicationService";
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#export", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="exportResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void export(string filename, CatalogItemsFilter filter, ExportFlags flag, bool exportSecurity, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            this.Invoke("export", new object[] {
                        filename,
                        filter,
                        flag,
                        exportSecurity,
                        sessionID});
        }
        
        /// <remarks/>
        public System.IAsyncResult Beginexport(string filename, CatalogItemsFilter filter, ExportFlags flag, bool exportSecurity, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("export", new object[] {
                        filename,
                        filter,
                        flag,
                        exportSecurity,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void Endexport(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void exportAsync(string filename, CatalogItemsFilter filter, ExportFlags flag, bool exportSecurity, string sessionID) {
            this.exportAsync(filename, filter, flag, exportSecurity, sessionID, null);
        }
        
        /// <remarks/>
        public void exportAsync(string filename, CatalogItemsFilter filter, ExportFlags flag, bool exportSecurity, string sessionID, object userState) {
            if ((this.exportOperationCompleted == null)) {
                this.exportOperationCompleted = new System.Threading.SendOrPostCallback(this.OnexportOperationCompleted);
            }
            this.InvokeAsync("export", new object[] {
                        filename,
                        filter,
                        flag,
                        exportSecurity,
                        sessionID}, this.exportOperationCompleted, userState);
        }
        
        private void OnexportOperationCompleted(object arg) {
            if ((this.exportCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.exportCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#import", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="importResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("error")]
        public ImportError[] import(string filename, ImportFlags flag, System.DateTime lastPurgedLog, bool updateReplicationLog, bool returnErrors, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] CatalogItemsFilter filter, [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)] [System.Xml.Serialization.XmlArrayItemAttribute("pathMapEntries", IsNullable=false)] PathMapEntry[] pathMap, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("import", new object[] {
                        filename,
                        flag,
                        lastPurgedLog,
                        updateReplicationLog,
                        returnErrors,
                        filter,
                        pathMap,
                        sessionID});
            return ((ImportError[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult Beginimport(string filename, ImportFlags flag, System.DateTime lastPurgedLog, bool updateReplicationLog, bool returnErrors, CatalogItemsFilter filter, PathMapEntry[] pathMap, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("import", new object[] {
                        filename,
                        flag,
                        lastPurgedLog,
                        updateReplicationLog,
                        returnErrors,
                        filter,
                        pathMap,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public ImportError[] Endimport(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ImportError[])(results[0]));
        }
        
        /// <remarks/>
        public void importAsync(string filename, ImportFlags flag, System.DateTime lastPurgedLog, bool updateReplicationLog, bool returnErrors, CatalogItemsFilter filter, PathMapEntry[] pathMap, string sessionID) {
            this.importAsync(filename, flag, lastPurgedLog, updateReplicationLog, returnErrors, filter, pathMap, sessionID, null);
        }
        
        /// <remarks/>
        public void importAsync(string filename, ImportFlags flag, System.DateTime lastPurgedLog, bool updateReplicationLog, bool returnErrors, CatalogItemsFilter filter, PathMapEntry[] pathMap, string sessionID, object userState) {
            if ((this.importOperationCompleted == null)) {
                this.importOperationCompleted = new System.Threading.SendOrPostCallback(this.OnimportOperationCompleted);
            }
            this.InvokeAsync("import", new object[] {
                        filename,
                        flag,
                        lastPurgedLog,
                        updateReplicationLog,
                        returnErrors,
                        filter,
                        pathMap,
                        sessionID}, this.importOperationCompleted, userState);
        }
        
        private void OnimportOperationCompleted(object arg) {
            if ((this.importCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.importCompleted(this, new importCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#markForReplication", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="markForReplicationResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void markForReplication(string item, bool replicate, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            this.Invoke("markForReplication", new object[] {
                        item,
                        replicate,
                        sessionID});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginmarkForReplication(string item, bool replicate, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("markForReplication", new object[] {
                        item,
                        replicate,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndmarkForReplication(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void markForReplicationAsync(string item, bool replicate, string sessionID) {
            this.markForReplicationAsync(item, replicate, sessionID, null);
        }
        
        /// <remarks/>
        public void markForReplicationAsync(string item, bool replicate, string sessionID, object userState) {
            if ((this.markForReplicationOperationCompleted == null)) {
                this.markForReplicationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnmarkForReplicationOperationCompleted);
            }
            this.InvokeAsync("markForReplication", new object[] {
                        item,
                        replicate,
                        sessionID}, this.markForReplicationOperationCompleted, userState);
        }
        
        private void OnmarkForReplicationOperationCompleted(object arg) {
            if ((this.markForReplicationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.markForReplicationCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#purgeLog", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="purgeLogResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void purgeLog([System.Xml.Serialization.XmlElementAttribute("items")] string[] items, System.DateTime timestamp, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            this.Invoke("purgeLog", new object[] {
                        items,
                        timestamp,
                        sessionID});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginpurgeLog(string[] items, System.DateTime timestamp, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("purgeLog", new object[] {
                        items,
                        timestamp,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndpurgeLog(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void purgeLogAsync(string[] items, System.DateTime timestamp, string sessionID) {
            this.purgeLogAsync(items, timestamp, sessionID, null);
        }
        
        /// <remarks/>
        public void purgeLogAsync(string[] items, System.DateTime timestamp, string sessionID, object userState) {
            if ((this.purgeLogOperationCompleted == null)) {
                this.purgeLogOperationCompleted = new System.Threading.SendOrPostCallback(this.OnpurgeLogOperationCompleted);
            }
            this.InvokeAsync("purgeLog", new object[] {
                        items,
                        timestamp,
                        sessionID}, this.purgeLogOperationCompleted, userState);
        }
        
        private void OnpurgeLogOperationCompleted(object arg) {
            if ((this.purgeLogCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.purgeLogCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
