using System;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.ComponentModel;
using System.Web.Services.Description;

namespace Selvivik.Data.Service_12C
{

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name = "MetadataService", Namespace = "urn://oracle.bi.webservices/v12")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AnnotationStatus))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AssessmentOverrideStatus))]
    public class MetadataService : System.Web.Services.Protocols.SoapHttpClientProtocol
    {

        private System.Threading.SendOrPostCallback clearQueryCacheOperationCompleted;

        private System.Threading.SendOrPostCallback getSubjectAreasOperationCompleted;

        private System.Threading.SendOrPostCallback getRelatedSubjectAreasOperationCompleted;

        private System.Threading.SendOrPostCallback describeSubjectAreaOperationCompleted;

        private System.Threading.SendOrPostCallback describeTableOperationCompleted;

        private System.Threading.SendOrPostCallback describeColumnOperationCompleted;

        private System.Threading.SendOrPostCallback reloadLogConfigurationOperationCompleted;

        private System.Threading.SendOrPostCallback reloadMetadataOperationCompleted;

        /// <remarks/>
        public event clearQueryCacheCompletedEventHandler clearQueryCacheCompleted;

        /// <remarks/>
        public event getSubjectAreasCompletedEventHandler getSubjectAreasCompleted;

        /// <remarks/>
        public event getRelatedSubjectAreasCompletedEventHandler getRelatedSubjectAreasCompleted;

        /// <remarks/>
        public event describeSubjectAreaCompletedEventHandler describeSubjectAreaCompleted;

        /// <remarks/>
        public event describeTableCompletedEventHandler describeTableCompleted;

        /// <remarks/>
        public event describeColumnCompletedEventHandler describeColumnCompleted;

        /// <remarks/>
        public event reloadLogConfigurationCompletedEventHandler reloadLogConfigurationCompleted;

        /// <remarks/>
        public event reloadMetadataCompletedEventHandler reloadMetadataCompleted;
        /// <remarks/>
        public MetadataService(string url)
        {
                this.Url = url + "?SoapImpl=metadataService";
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#clearQueryCache", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "clearQueryCacheResult", ResponseNamespace = "urn://oracle.bi.webservices/v12", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", IsNullable = true)]
        public System.Nullable<bool> clearQueryCache(string sessionID)
        {
            object[] results = this.Invoke("clearQueryCache", new object[] {
                        sessionID});
            return ((System.Nullable<bool>)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BeginclearQueryCache(string sessionID, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("clearQueryCache", new object[] {
                        sessionID}, callback, asyncState);
        }

        /// <remarks/>
        public System.Nullable<bool> EndclearQueryCache(System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Nullable<bool>)(results[0]));
        }

        /// <remarks/>
        public void clearQueryCacheAsync(string sessionID)
        {
            this.clearQueryCacheAsync(sessionID, null);
        }

        /// <remarks/>
        public void clearQueryCacheAsync(string sessionID, object userState)
        {
            if ((this.clearQueryCacheOperationCompleted == null))
            {
                this.clearQueryCacheOperationCompleted = new System.Threading.SendOrPostCallback(this.OnclearQueryCacheOperationCompleted);
            }
            this.InvokeAsync("clearQueryCache", new object[] {
                        sessionID}, this.clearQueryCacheOperationCompleted, userState);
        }

        private void OnclearQueryCacheOperationCompleted(object arg)
        {
            if ((this.clearQueryCacheCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.clearQueryCacheCompleted(this, new clearQueryCacheCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getSubjectAreas", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "getSubjectAreasResult", ResponseNamespace = "urn://oracle.bi.webservices/v12", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("subjectArea")]
        public SASubjectArea[] getSubjectAreas([System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string sessionID)
        {
            object[] results = this.Invoke("getSubjectAreas", new object[] {
                        sessionID});
            return ((SASubjectArea[])(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BegingetSubjectAreas(string sessionID, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("getSubjectAreas", new object[] {
                        sessionID}, callback, asyncState);
        }

        /// <remarks/>
        public SASubjectArea[] EndgetSubjectAreas(System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return ((SASubjectArea[])(results[0]));
        }

        /// <remarks/>
        public void getSubjectAreasAsync(string sessionID)
        {
            this.getSubjectAreasAsync(sessionID, null);
        }

        /// <remarks/>
        public void getSubjectAreasAsync(string sessionID, object userState)
        {
            if ((this.getSubjectAreasOperationCompleted == null))
            {
                this.getSubjectAreasOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetSubjectAreasOperationCompleted);
            }
            this.InvokeAsync("getSubjectAreas", new object[] {
                        sessionID}, this.getSubjectAreasOperationCompleted, userState);
        }

        private void OngetSubjectAreasOperationCompleted(object arg)
        {
            if ((this.getSubjectAreasCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getSubjectAreasCompleted(this, new getSubjectAreasCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getRelatedSubjectAreas", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "getRelatedSubjectAreasResult", ResponseNamespace = "urn://oracle.bi.webservices/v12", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("subjectArea")]
        public SASubjectArea[] getRelatedSubjectAreas(string subjectAreaName, bool includeXSAs, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string sessionID)
        {
            object[] results = this.Invoke("getRelatedSubjectAreas", new object[] {
                        subjectAreaName,
                        includeXSAs,
                        sessionID});
            return ((SASubjectArea[])(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BegingetRelatedSubjectAreas(string subjectAreaName, bool includeXSAs, string sessionID, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("getRelatedSubjectAreas", new object[] {
                        subjectAreaName,
                        includeXSAs,
                        sessionID}, callback, asyncState);
        }

        /// <remarks/>
        public SASubjectArea[] EndgetRelatedSubjectAreas(System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return ((SASubjectArea[])(results[0]));
        }

        /// <remarks/>
        public void getRelatedSubjectAreasAsync(string subjectAreaName, bool includeXSAs, string sessionID)
        {
            this.getRelatedSubjectAreasAsync(subjectAreaName, includeXSAs, sessionID, null);
        }

        /// <remarks/>
        public void getRelatedSubjectAreasAsync(string subjectAreaName, bool includeXSAs, string sessionID, object userState)
        {
            if ((this.getRelatedSubjectAreasOperationCompleted == null))
            {
                this.getRelatedSubjectAreasOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetRelatedSubjectAreasOperationCompleted);
            }
            this.InvokeAsync("getRelatedSubjectAreas", new object[] {
                        subjectAreaName,
                        includeXSAs,
                        sessionID}, this.getRelatedSubjectAreasOperationCompleted, userState);
        }

        private void OngetRelatedSubjectAreasOperationCompleted(object arg)
        {
            if ((this.getRelatedSubjectAreasCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getRelatedSubjectAreasCompleted(this, new getRelatedSubjectAreasCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#describeSubjectArea", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "describeSubjectAreaResult", ResponseNamespace = "urn://oracle.bi.webservices/v12", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("subjectArea")]
        public SASubjectArea describeSubjectArea(string subjectAreaName, SASubjectAreaDetails detailsLevel, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string sessionID)
        {
            object[] results = this.Invoke("describeSubjectArea", new object[] {
                        subjectAreaName,
                        detailsLevel,
                        sessionID});
            return ((SASubjectArea)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BegindescribeSubjectArea(string subjectAreaName, SASubjectAreaDetails detailsLevel, string sessionID, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("describeSubjectArea", new object[] {
                        subjectAreaName,
                        detailsLevel,
                        sessionID}, callback, asyncState);
        }

        /// <remarks/>
        public SASubjectArea EnddescribeSubjectArea(System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return ((SASubjectArea)(results[0]));
        }

        /// <remarks/>
        public void describeSubjectAreaAsync(string subjectAreaName, SASubjectAreaDetails detailsLevel, string sessionID)
        {
            this.describeSubjectAreaAsync(subjectAreaName, detailsLevel, sessionID, null);
        }

        /// <remarks/>
        public void describeSubjectAreaAsync(string subjectAreaName, SASubjectAreaDetails detailsLevel, string sessionID, object userState)
        {
            if ((this.describeSubjectAreaOperationCompleted == null))
            {
                this.describeSubjectAreaOperationCompleted = new System.Threading.SendOrPostCallback(this.OndescribeSubjectAreaOperationCompleted);
            }
            this.InvokeAsync("describeSubjectArea", new object[] {
                        subjectAreaName,
                        detailsLevel,
                        sessionID}, this.describeSubjectAreaOperationCompleted, userState);
        }

        private void OndescribeSubjectAreaOperationCompleted(object arg)
        {
            if ((this.describeSubjectAreaCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.describeSubjectAreaCompleted(this, new describeSubjectAreaCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#describeTable", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "describeTableResult", ResponseNamespace = "urn://oracle.bi.webservices/v12", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("table")]
        public SATable describeTable(string subjectAreaName, string tableName, SATableDetails detailsLevel, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string sessionID)
        {
            object[] results = this.Invoke("describeTable", new object[] {
                        subjectAreaName,
                        tableName,
                        detailsLevel,
                        sessionID});
            return ((SATable)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BegindescribeTable(string subjectAreaName, string tableName, SATableDetails detailsLevel, string sessionID, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("describeTable", new object[] {
                        subjectAreaName,
                        tableName,
                        detailsLevel,
                        sessionID}, callback, asyncState);
        }

        /// <remarks/>
        public SATable EnddescribeTable(System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return ((SATable)(results[0]));
        }

        /// <remarks/>
        public void describeTableAsync(string subjectAreaName, string tableName, SATableDetails detailsLevel, string sessionID)
        {
            this.describeTableAsync(subjectAreaName, tableName, detailsLevel, sessionID, null);
        }

        /// <remarks/>
        public void describeTableAsync(string subjectAreaName, string tableName, SATableDetails detailsLevel, string sessionID, object userState)
        {
            if ((this.describeTableOperationCompleted == null))
            {
                this.describeTableOperationCompleted = new System.Threading.SendOrPostCallback(this.OndescribeTableOperationCompleted);
            }
            this.InvokeAsync("describeTable", new object[] {
                        subjectAreaName,
                        tableName,
                        detailsLevel,
                        sessionID}, this.describeTableOperationCompleted, userState);
        }

        private void OndescribeTableOperationCompleted(object arg)
        {
            if ((this.describeTableCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.describeTableCompleted(this, new describeTableCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#describeColumn", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "describeColumnResult", ResponseNamespace = "urn://oracle.bi.webservices/v12", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("column")]
        public SAColumn describeColumn(string subjectAreaName, string tableName, string columnName, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string sessionID)
        {
            object[] results = this.Invoke("describeColumn", new object[] {
                        subjectAreaName,
                        tableName,
                        columnName,
                        sessionID});
            return ((SAColumn)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BegindescribeColumn(string subjectAreaName, string tableName, string columnName, string sessionID, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("describeColumn", new object[] {
                        subjectAreaName,
                        tableName,
                        columnName,
                        sessionID}, callback, asyncState);
        }

        /// <remarks/>
        public SAColumn EnddescribeColumn(System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return ((SAColumn)(results[0]));
        }

        /// <remarks/>
        public void describeColumnAsync(string subjectAreaName, string tableName, string columnName, string sessionID)
        {
            this.describeColumnAsync(subjectAreaName, tableName, columnName, sessionID, null);
        }

        /// <remarks/>
        public void describeColumnAsync(string subjectAreaName, string tableName, string columnName, string sessionID, object userState)
        {
            if ((this.describeColumnOperationCompleted == null))
            {
                this.describeColumnOperationCompleted = new System.Threading.SendOrPostCallback(this.OndescribeColumnOperationCompleted);
            }
            this.InvokeAsync("describeColumn", new object[] {
                        subjectAreaName,
                        tableName,
                        columnName,
                        sessionID}, this.describeColumnOperationCompleted, userState);
        }

        private void OndescribeColumnOperationCompleted(object arg)
        {
            if ((this.describeColumnCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.describeColumnCompleted(this, new describeColumnCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#reloadLogConfiguration", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "reloadLogConfigurationResult", ResponseNamespace = "urn://oracle.bi.webservices/v12", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void reloadLogConfiguration([System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] System.Nullable<LogReloadLevel> logLevel, LogReloadDomain domain, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string id, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string sessionID)
        {
            this.Invoke("reloadLogConfiguration", new object[] {
                        logLevel,
                        domain,
                        id,
                        sessionID});
        }

        /// <remarks/>
        public System.IAsyncResult BeginreloadLogConfiguration(System.Nullable<LogReloadLevel> logLevel, LogReloadDomain domain, string id, string sessionID, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("reloadLogConfiguration", new object[] {
                        logLevel,
                        domain,
                        id,
                        sessionID}, callback, asyncState);
        }

        /// <remarks/>
        public void EndreloadLogConfiguration(System.IAsyncResult asyncResult)
        {
            this.EndInvoke(asyncResult);
        }

        /// <remarks/>
        public void reloadLogConfigurationAsync(System.Nullable<LogReloadLevel> logLevel, LogReloadDomain domain, string id, string sessionID)
        {
            this.reloadLogConfigurationAsync(logLevel, domain, id, sessionID, null);
        }

        /// <remarks/>
        public void reloadLogConfigurationAsync(System.Nullable<LogReloadLevel> logLevel, LogReloadDomain domain, string id, string sessionID, object userState)
        {
            if ((this.reloadLogConfigurationOperationCompleted == null))
            {
                this.reloadLogConfigurationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnreloadLogConfigurationOperationCompleted);
            }
            this.InvokeAsync("reloadLogConfiguration", new object[] {
                        logLevel,
                        domain,
                        id,
                        sessionID}, this.reloadLogConfigurationOperationCompleted, userState);
        }

        private void OnreloadLogConfigurationOperationCompleted(object arg)
        {
            if ((this.reloadLogConfigurationCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.reloadLogConfigurationCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#reloadMetadata", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "reloadMetadataResult", ResponseNamespace = "urn://oracle.bi.webservices/v12", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", IsNullable = true)]
        public System.Nullable<bool> reloadMetadata([System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string sessionID)
        {
            object[] results = this.Invoke("reloadMetadata", new object[] {
                        sessionID});
            return ((System.Nullable<bool>)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BeginreloadMetadata(string sessionID, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("reloadMetadata", new object[] {
                        sessionID}, callback, asyncState);
        }

        /// <remarks/>
        public System.Nullable<bool> EndreloadMetadata(System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Nullable<bool>)(results[0]));
        }

        /// <remarks/>
        public void reloadMetadataAsync(string sessionID)
        {
            this.reloadMetadataAsync(sessionID, null);
        }

        /// <remarks/>
        public void reloadMetadataAsync(string sessionID, object userState)
        {
            if ((this.reloadMetadataOperationCompleted == null))
            {
                this.reloadMetadataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnreloadMetadataOperationCompleted);
            }
            this.InvokeAsync("reloadMetadata", new object[] {
                        sessionID}, this.reloadMetadataOperationCompleted, userState);
        }

        private void OnreloadMetadataOperationCompleted(object arg)
        {
            if ((this.reloadMetadataCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.reloadMetadataCompleted(this, new reloadMetadataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        public void CancelAsync(object userState)
        {
            base.CancelAsync(userState);
        }
    }
}
