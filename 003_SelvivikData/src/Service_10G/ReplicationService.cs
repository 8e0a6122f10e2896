namespace Selvivik.Data.Service_10G {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.1432")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ReplicationService", Namespace="com.siebel.analytics.web/soap/v5")]
    public class ReplicationService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback exportOperationCompleted;
        
        private System.Threading.SendOrPostCallback importOperationCompleted;
        
        private System.Threading.SendOrPostCallback markForReplicationOperationCompleted;
        
        private System.Threading.SendOrPostCallback purgeLogOperationCompleted;
        
        public ReplicationService(string url) {
            this.Url = url + "?SoapImpl=replicationService";
        }
        
        public event exportCompletedEventHandler exportCompleted;
        
        public event importCompletedEventHandler importCompleted;
        
        public event markForReplicationCompletedEventHandler markForReplicationCompleted;
        
        public event purgeLogCompletedEventHandler purgeLogCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#export", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="exportResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void export(System.String filename, CatalogItemsFilter filter, ExportFlags flag, System.Boolean exportSecurity, System.String sessionID) {
            this.Invoke("export", new object[] {
                        filename,
                        filter,
                        flag,
                        exportSecurity,
                        sessionID});
        }
        
        public System.IAsyncResult Beginexport(System.String filename, CatalogItemsFilter filter, ExportFlags flag, System.Boolean exportSecurity, System.String sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("export", new object[] {
                        filename,
                        filter,
                        flag,
                        exportSecurity,
                        sessionID}, callback, asyncState);
        }
        
        public void Endexport(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void exportAsync(System.String filename, CatalogItemsFilter filter, ExportFlags flag, System.Boolean exportSecurity, System.String sessionID) {
            this.exportAsync(filename, filter, flag, exportSecurity, sessionID, null);
        }
        
        public void exportAsync(System.String filename, CatalogItemsFilter filter, ExportFlags flag, System.Boolean exportSecurity, System.String sessionID, object userState) {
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
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#import", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="importResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("error")]
        public ImportError[] import(System.String filename, ImportFlags flag, System.DateTime lastPurgedLog, System.Boolean updateReplicationLog, System.Boolean returnErrors, CatalogItemsFilter filter, [System.Xml.Serialization.XmlArrayItemAttribute("pathMapEntries", IsNullable=false)] PathMapEntry[] pathMap, System.String sessionID) {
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
        
        public System.IAsyncResult Beginimport(System.String filename, ImportFlags flag, System.DateTime lastPurgedLog, System.Boolean updateReplicationLog, System.Boolean returnErrors, CatalogItemsFilter filter, PathMapEntry[] pathMap, System.String sessionID, System.AsyncCallback callback, object asyncState) {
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
        
        public ImportError[] Endimport(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ImportError[])(results[0]));
        }
        
        public void importAsync(System.String filename, ImportFlags flag, System.DateTime lastPurgedLog, System.Boolean updateReplicationLog, System.Boolean returnErrors, CatalogItemsFilter filter, PathMapEntry[] pathMap, System.String sessionID) {
            this.importAsync(filename, flag, lastPurgedLog, updateReplicationLog, returnErrors, filter, pathMap, sessionID, null);
        }
        
        public void importAsync(System.String filename, ImportFlags flag, System.DateTime lastPurgedLog, System.Boolean updateReplicationLog, System.Boolean returnErrors, CatalogItemsFilter filter, PathMapEntry[] pathMap, System.String sessionID, object userState) {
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
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#markForReplication", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="markForReplicationResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void markForReplication(System.String item, System.Boolean replicate, System.String sessionID) {
            this.Invoke("markForReplication", new object[] {
                        item,
                        replicate,
                        sessionID});
        }
        
        public System.IAsyncResult BeginmarkForReplication(System.String item, System.Boolean replicate, System.String sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("markForReplication", new object[] {
                        item,
                        replicate,
                        sessionID}, callback, asyncState);
        }
        
        public void EndmarkForReplication(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void markForReplicationAsync(System.String item, System.Boolean replicate, System.String sessionID) {
            this.markForReplicationAsync(item, replicate, sessionID, null);
        }
        
        public void markForReplicationAsync(System.String item, System.Boolean replicate, System.String sessionID, object userState) {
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
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#purgeLog", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="purgeLogResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void purgeLog([System.Xml.Serialization.XmlElementAttribute("items")] string[] items, System.DateTime timestamp, System.String sessionID) {
            this.Invoke("purgeLog", new object[] {
                        items,
                        timestamp,
                        sessionID});
        }
        
        public System.IAsyncResult BeginpurgeLog(string[] items, System.DateTime timestamp, System.String sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("purgeLog", new object[] {
                        items,
                        timestamp,
                        sessionID}, callback, asyncState);
        }
        
        public void EndpurgeLog(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void purgeLogAsync(string[] items, System.DateTime timestamp, System.String sessionID) {
            this.purgeLogAsync(items, timestamp, sessionID, null);
        }
        
        public void purgeLogAsync(string[] items, System.DateTime timestamp, System.String sessionID, object userState) {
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
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
