namespace Selvivik.Data.Service_11G
{
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.Web.Services;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="MetadataService", Namespace="urn://oracle.bi.webservices/v6")]
    public class MetadataService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback clearQueryCacheOperationCompleted;
        
        private System.Threading.SendOrPostCallback getSubjectAreasOperationCompleted;
        
        private System.Threading.SendOrPostCallback describeSubjectAreaOperationCompleted;
        
        private System.Threading.SendOrPostCallback describeTableOperationCompleted;
        
        private System.Threading.SendOrPostCallback describeColumnOperationCompleted;
        
        public MetadataService(string url) {
            this.Url =  url +"?SoapImpl=metadataService";
        }
        
        public event clearQueryCacheCompletedEventHandler clearQueryCacheCompleted;
        
        public event getSubjectAreasCompletedEventHandler getSubjectAreasCompleted;
        
        public event describeSubjectAreaCompletedEventHandler describeSubjectAreaCompleted;
        
        public event describeTableCompletedEventHandler describeTableCompleted;
        
        public event describeColumnCompletedEventHandler describeColumnCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#clearQueryCache", RequestNamespace="urn://oracle.bi.webservices/v6", ResponseElementName="clearQueryCacheResult", ResponseNamespace="urn://oracle.bi.webservices/v6", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("result", IsNullable=false)]
        public bool clearQueryCache(string sessionID) {
            object[] results = this.Invoke("clearQueryCache", new object[] {
                        sessionID});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginclearQueryCache(string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("clearQueryCache", new object[] {
                        sessionID}, callback, asyncState);
        }
        
        public bool EndclearQueryCache(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void clearQueryCacheAsync(string sessionID) {
            this.clearQueryCacheAsync(sessionID, null);
        }
        
        public void clearQueryCacheAsync(string sessionID, object userState) {
            if ((this.clearQueryCacheOperationCompleted == null)) {
                this.clearQueryCacheOperationCompleted = new System.Threading.SendOrPostCallback(this.OnclearQueryCacheOperationCompleted);
            }
            this.InvokeAsync("clearQueryCache", new object[] {
                        sessionID}, this.clearQueryCacheOperationCompleted, userState);
        }
        
        private void OnclearQueryCacheOperationCompleted(object arg) {
            if ((this.clearQueryCacheCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.clearQueryCacheCompleted(this, new clearQueryCacheCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getSubjectAreas", RequestNamespace="urn://oracle.bi.webservices/v6", ResponseElementName="getSubjectAreasResult", ResponseNamespace="urn://oracle.bi.webservices/v6", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("subjectArea", IsNullable=false)]
        public SASubjectArea[] getSubjectAreas([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("getSubjectAreas", new object[] {
                        sessionID});
            return ((SASubjectArea[])(results[0]));
        }
        
        public System.IAsyncResult BegingetSubjectAreas(string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getSubjectAreas", new object[] {
                        sessionID}, callback, asyncState);
        }
        
        public SASubjectArea[] EndgetSubjectAreas(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((SASubjectArea[])(results[0]));
        }
        
        public void getSubjectAreasAsync(string sessionID) {
            this.getSubjectAreasAsync(sessionID, null);
        }
        
        public void getSubjectAreasAsync(string sessionID, object userState) {
            if ((this.getSubjectAreasOperationCompleted == null)) {
                this.getSubjectAreasOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetSubjectAreasOperationCompleted);
            }
            this.InvokeAsync("getSubjectAreas", new object[] {
                        sessionID}, this.getSubjectAreasOperationCompleted, userState);
        }
        
        private void OngetSubjectAreasOperationCompleted(object arg) {
            if ((this.getSubjectAreasCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getSubjectAreasCompleted(this, new getSubjectAreasCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#describeSubjectArea", RequestNamespace="urn://oracle.bi.webservices/v6", ResponseElementName="describeSubjectAreaResult", ResponseNamespace="urn://oracle.bi.webservices/v6", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("subjectArea", IsNullable=false)]
        public SASubjectArea describeSubjectArea(string subjectAreaName, SASubjectAreaDetails detailsLevel, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("describeSubjectArea", new object[] {
                        subjectAreaName,
                        detailsLevel,
                        sessionID});
            return ((SASubjectArea)(results[0]));
        }
        
        public System.IAsyncResult BegindescribeSubjectArea(string subjectAreaName, SASubjectAreaDetails detailsLevel, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("describeSubjectArea", new object[] {
                        subjectAreaName,
                        detailsLevel,
                        sessionID}, callback, asyncState);
        }
        
        public SASubjectArea EnddescribeSubjectArea(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((SASubjectArea)(results[0]));
        }
        
        public void describeSubjectAreaAsync(string subjectAreaName, SASubjectAreaDetails detailsLevel, string sessionID) {
            this.describeSubjectAreaAsync(subjectAreaName, detailsLevel, sessionID, null);
        }
        
        public void describeSubjectAreaAsync(string subjectAreaName, SASubjectAreaDetails detailsLevel, string sessionID, object userState) {
            if ((this.describeSubjectAreaOperationCompleted == null)) {
                this.describeSubjectAreaOperationCompleted = new System.Threading.SendOrPostCallback(this.OndescribeSubjectAreaOperationCompleted);
            }
            this.InvokeAsync("describeSubjectArea", new object[] {
                        subjectAreaName,
                        detailsLevel,
                        sessionID}, this.describeSubjectAreaOperationCompleted, userState);
        }
        
        private void OndescribeSubjectAreaOperationCompleted(object arg) {
            if ((this.describeSubjectAreaCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.describeSubjectAreaCompleted(this, new describeSubjectAreaCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#describeTable", RequestNamespace="urn://oracle.bi.webservices/v6", ResponseElementName="describeTableResult", ResponseNamespace="urn://oracle.bi.webservices/v6", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("table", IsNullable=false)]
        public SATable describeTable(string subjectAreaName, string tableName, SATableDetails detailsLevel, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("describeTable", new object[] {
                        subjectAreaName,
                        tableName,
                        detailsLevel,
                        sessionID});
            return ((SATable)(results[0]));
        }
        
        public System.IAsyncResult BegindescribeTable(string subjectAreaName, string tableName, SATableDetails detailsLevel, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("describeTable", new object[] {
                        subjectAreaName,
                        tableName,
                        detailsLevel,
                        sessionID}, callback, asyncState);
        }
        
        public SATable EnddescribeTable(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((SATable)(results[0]));
        }
        
        public void describeTableAsync(string subjectAreaName, string tableName, SATableDetails detailsLevel, string sessionID) {
            this.describeTableAsync(subjectAreaName, tableName, detailsLevel, sessionID, null);
        }
        
        public void describeTableAsync(string subjectAreaName, string tableName, SATableDetails detailsLevel, string sessionID, object userState) {
            if ((this.describeTableOperationCompleted == null)) {
                this.describeTableOperationCompleted = new System.Threading.SendOrPostCallback(this.OndescribeTableOperationCompleted);
            }
            this.InvokeAsync("describeTable", new object[] {
                        subjectAreaName,
                        tableName,
                        detailsLevel,
                        sessionID}, this.describeTableOperationCompleted, userState);
        }
        
        private void OndescribeTableOperationCompleted(object arg) {
            if ((this.describeTableCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.describeTableCompleted(this, new describeTableCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#describeColumn", RequestNamespace="urn://oracle.bi.webservices/v6", ResponseElementName="describeColumnResult", ResponseNamespace="urn://oracle.bi.webservices/v6", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("column", IsNullable=false)]
        public SAColumn describeColumn(string subjectAreaName, string tableName, string columnName, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("describeColumn", new object[] {
                        subjectAreaName,
                        tableName,
                        columnName,
                        sessionID});
            return ((SAColumn)(results[0]));
        }
        
        public System.IAsyncResult BegindescribeColumn(string subjectAreaName, string tableName, string columnName, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("describeColumn", new object[] {
                        subjectAreaName,
                        tableName,
                        columnName,
                        sessionID}, callback, asyncState);
        }
        
        public SAColumn EnddescribeColumn(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((SAColumn)(results[0]));
        }
        
        public void describeColumnAsync(string subjectAreaName, string tableName, string columnName, string sessionID) {
            this.describeColumnAsync(subjectAreaName, tableName, columnName, sessionID, null);
        }
        
        public void describeColumnAsync(string subjectAreaName, string tableName, string columnName, string sessionID, object userState) {
            if ((this.describeColumnOperationCompleted == null)) {
                this.describeColumnOperationCompleted = new System.Threading.SendOrPostCallback(this.OndescribeColumnOperationCompleted);
            }
            this.InvokeAsync("describeColumn", new object[] {
                        subjectAreaName,
                        tableName,
                        columnName,
                        sessionID}, this.describeColumnOperationCompleted, userState);
        }
        
        private void OndescribeColumnOperationCompleted(object arg) {
            if ((this.describeColumnCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.describeColumnCompleted(this, new describeColumnCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
