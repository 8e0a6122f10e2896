namespace Selvivik.Data.Service_10G {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.1432")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="MetadataService", Namespace="com.siebel.analytics.web/soap/v5")]
    public class MetadataService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback getSubjectAreasOperationCompleted;
        
        private System.Threading.SendOrPostCallback describeSubjectAreaOperationCompleted;
        
        private System.Threading.SendOrPostCallback describeTableOperationCompleted;
        
        private System.Threading.SendOrPostCallback describeColumnOperationCompleted;
        
        private getSubjectAreasCompletedEventHandler getSubjectAreasCompletedEventHandlerPrivate;

        private describeSubjectAreaCompletedEventHandler describeSubjectAreaCompletedEventHandlerPrivate;

        private describeTableCompletedEventHandler describeTableCompletedEventHandlerPrivate;

        private describeColumnCompletedEventHandler describeColumnCompletedEventHandlerPrivate;
        
        /// <remarks/>
        public MetadataService(string url) {
            this.Url = url + "?SoapImpl=metadataService";
        }
        
        /// <remarks/>
        public event getSubjectAreasCompletedEventHandler getSubjectAreasCompleted {
            add {
                getSubjectAreasCompletedEventHandler inv = getSubjectAreasCompletedEventHandlerPrivate;
                getSubjectAreasCompletedEventHandler prev;
                do {
                    prev = inv;
                    getSubjectAreasCompletedEventHandler next = (getSubjectAreasCompletedEventHandler)Delegate.Combine(prev, value);
                    inv = System.Threading.Interlocked.CompareExchange(ref getSubjectAreasCompletedEventHandlerPrivate, next, prev);
                } while (!ReferenceEquals(inv, prev));
            }
            remove {
                getSubjectAreasCompletedEventHandler inv = getSubjectAreasCompletedEventHandlerPrivate;
                getSubjectAreasCompletedEventHandler prev;
                do {
                    prev = inv;
                    getSubjectAreasCompletedEventHandler next = (getSubjectAreasCompletedEventHandler)Delegate.Remove(prev, value);
                    inv = System.Threading.Interlocked.CompareExchange(ref getSubjectAreasCompletedEventHandlerPrivate, next, prev);
                } while (!ReferenceEquals(inv, prev));
            }
        }
        
        /// <remarks/>
        public event describeSubjectAreaCompletedEventHandler describeSubjectAreaCompleted {
            add {
                describeSubjectAreaCompletedEventHandler inv = describeSubjectAreaCompletedEventHandlerPrivate;
                describeSubjectAreaCompletedEventHandler prev;
                do {
                    prev = inv;
                    describeSubjectAreaCompletedEventHandler next = (describeSubjectAreaCompletedEventHandler)Delegate.Combine(prev, value);
                    inv = System.Threading.Interlocked.CompareExchange(ref describeSubjectAreaCompletedEventHandlerPrivate, next, prev);
                } while (!ReferenceEquals(inv, prev));
            }
            remove {
                describeSubjectAreaCompletedEventHandler inv = describeSubjectAreaCompletedEventHandlerPrivate;
                describeSubjectAreaCompletedEventHandler prev;
                do {
                    prev = inv;
                    describeSubjectAreaCompletedEventHandler next = (describeSubjectAreaCompletedEventHandler)Delegate.Remove(prev, value);
                    inv = System.Threading.Interlocked.CompareExchange(ref describeSubjectAreaCompletedEventHandlerPrivate, next, prev);
                } while (!ReferenceEquals(inv, prev));
            }
        }
        
        /// <remarks/>
        public event describeTableCompletedEventHandler describeTableCompleted {
            add {
                describeTableCompletedEventHandler inv = describeTableCompletedEventHandlerPrivate;
                describeTableCompletedEventHandler prev;
                do {
                    prev = inv;
                    describeTableCompletedEventHandler next = (describeTableCompletedEventHandler)Delegate.Combine(prev, value);
                    inv = System.Threading.Interlocked.CompareExchange(ref describeTableCompletedEventHandlerPrivate, next, prev);
                } while (!ReferenceEquals(inv, prev));
            }
            remove {
                describeTableCompletedEventHandler inv = describeTableCompletedEventHandlerPrivate;
                describeTableCompletedEventHandler prev;
                do {
                    prev = inv;
                    describeTableCompletedEventHandler next = (describeTableCompletedEventHandler)Delegate.Remove(prev, value);
                    inv = System.Threading.Interlocked.CompareExchange(ref describeTableCompletedEventHandlerPrivate, next, prev);
                } while (!ReferenceEquals(inv, prev));
            }
        }
        
        /// <remarks/>
        public event describeColumnCompletedEventHandler describeColumnCompleted {
            add {
                describeColumnCompletedEventHandler inv = describeColumnCompletedEventHandlerPrivate;
                describeColumnCompletedEventHandler prev;
                do {
                    prev = inv;
                    describeColumnCompletedEventHandler next = (describeColumnCompletedEventHandler)Delegate.Combine(prev, value);
                    inv = System.Threading.Interlocked.CompareExchange(ref describeColumnCompletedEventHandlerPrivate, next, prev);
                } while (!ReferenceEquals(inv, prev));
            }
            remove {
                describeColumnCompletedEventHandler inv = describeColumnCompletedEventHandlerPrivate;
                describeColumnCompletedEventHandler prev;
                do {
                    prev = inv;
                    describeColumnCompletedEventHandler next = (describeColumnCompletedEventHandler)Delegate.Remove(prev, value);
                    inv = System.Threading.Interlocked.CompareExchange(ref describeColumnCompletedEventHandlerPrivate, next, prev);
                } while (!ReferenceEquals(inv, prev));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getSubjectAreas", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="getSubjectAreasResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("subjectArea")]
        public SASubjectArea[] getSubjectAreas(string sessionID) {
            object[] results = this.Invoke("getSubjectAreas", new object[] {
                        sessionID});
            return ((SASubjectArea[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetSubjectAreas(string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getSubjectAreas", new object[] {
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public SASubjectArea[] EndgetSubjectAreas(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((SASubjectArea[])(results[0]));
        }
        
        /// <remarks/>
        public void getSubjectAreasAsync(string sessionID) {
            this.getSubjectAreasAsync(sessionID, null);
        }
        
        /// <remarks/>
        public void getSubjectAreasAsync(string sessionID, object userState) {
            if ((this.getSubjectAreasOperationCompleted == null)) {
                this.getSubjectAreasOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetSubjectAreasOperationCompleted);
            }
            this.InvokeAsync("getSubjectAreas", new object[] {
                        sessionID}, this.getSubjectAreasOperationCompleted, userState);
        }
        
        private void OngetSubjectAreasOperationCompleted(object arg) {
            if ((this.getSubjectAreasCompletedEventHandlerPrivate != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getSubjectAreasCompletedEventHandlerPrivate(this, new getSubjectAreasCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#describeSubjectArea", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="describeSubjectAreaResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("subjectArea")]
        public SASubjectArea describeSubjectArea(string subjectAreaName, SASubjectAreaDetails detailsLevel, string sessionID) {
            object[] results = this.Invoke("describeSubjectArea", new object[] {
                        subjectAreaName,
                        detailsLevel,
                        sessionID});
            return ((SASubjectArea)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegindescribeSubjectArea(string subjectAreaName, SASubjectAreaDetails detailsLevel, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("describeSubjectArea", new object[] {
                        subjectAreaName,
                        detailsLevel,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public SASubjectArea EnddescribeSubjectArea(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((SASubjectArea)(results[0]));
        }
        
        /// <remarks/>
        public void describeSubjectAreaAsync(string subjectAreaName, SASubjectAreaDetails detailsLevel, string sessionID) {
            this.describeSubjectAreaAsync(subjectAreaName, detailsLevel, sessionID, null);
        }
        
        /// <remarks/>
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
            if ((this.describeSubjectAreaCompletedEventHandlerPrivate != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.describeSubjectAreaCompletedEventHandlerPrivate(this, new describeSubjectAreaCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#describeTable", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="describeTableResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("table")]
        public SATable describeTable(string subjectAreaName, string tableName, SATableDetails detailsLevel, string sessionID) {
            object[] results = this.Invoke("describeTable", new object[] {
                        subjectAreaName,
                        tableName,
                        detailsLevel,
                        sessionID});
            return ((SATable)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegindescribeTable(string subjectAreaName, string tableName, SATableDetails detailsLevel, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("describeTable", new object[] {
                        subjectAreaName,
                        tableName,
                        detailsLevel,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public SATable EnddescribeTable(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((SATable)(results[0]));
        }
        
        /// <remarks/>
        public void describeTableAsync(string subjectAreaName, string tableName, SATableDetails detailsLevel, string sessionID) {
            this.describeTableAsync(subjectAreaName, tableName, detailsLevel, sessionID, null);
        }
        
        /// <remarks/>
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
            if ((this.describeTableCompletedEventHandlerPrivate != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.describeTableCompletedEventHandlerPrivate(this, new describeTableCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#describeColumn", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="describeColumnResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("column")]
        public SAColumn describeColumn(string subjectAreaName, string tableName, string columnName, string sessionID) {
            object[] results = this.Invoke("describeColumn", new object[] {
                        subjectAreaName,
                        tableName,
                        columnName,
                        sessionID});
            return ((SAColumn)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegindescribeColumn(string subjectAreaName, string tableName, string columnName, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("describeColumn", new object[] {
                        subjectAreaName,
                        tableName,
                        columnName,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public SAColumn EnddescribeColumn(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((SAColumn)(results[0]));
        }
        
        /// <remarks/>
        public void describeColumnAsync(string subjectAreaName, string tableName, string columnName, string sessionID) {
            this.describeColumnAsync(subjectAreaName, tableName, columnName, sessionID, null);
        }
        
        /// <remarks/>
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
            if ((this.describeColumnCompletedEventHandlerPrivate != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.describeColumnCompletedEventHandlerPrivate(this, new describeColumnCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
