namespace Selvivik.Data.Service_12C {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="SchedulerService", Namespace="urn://oracle.bi.webservices/v12")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AssessmentOverrideStatus))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AnnotationStatus))]
    public class SchedulerService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback getJobReferencesOperationCompleted;
        
        private System.Threading.SendOrPostCallback getJobOperationCompleted;
        
        private System.Threading.SendOrPostCallback getJobInstanceReferencesOperationCompleted;
        
        private System.Threading.SendOrPostCallback getJobInstanceOperationCompleted;
        
        private System.Threading.SendOrPostCallback cancelJobInstanceOperationCompleted;
        
        private System.Threading.SendOrPostCallback suspendServiceOperationCompleted;
        
        private System.Threading.SendOrPostCallback exportServiceOperationCompleted;
        
        private System.Threading.SendOrPostCallback deleteServiceOperationCompleted;
        
        private System.Threading.SendOrPostCallback importServiceOperationCompleted;
        
        private System.Threading.SendOrPostCallback resumeServiceOperationCompleted;
        
        private System.Threading.SendOrPostCallback resetServiceOperationCompleted;
        
        private System.Threading.SendOrPostCallback removeJobsOperationCompleted;
        
        private System.Threading.SendOrPostCallback purgeJobInstancesOperationCompleted;
        
        private System.Threading.SendOrPostCallback setConsecutiveFailureLimitOperationCompleted;

        /// <remarks/>
        public SchedulerService(string url) {
            this.Url = url + "?SoapImpl=schedulerService";
        }

        /// <remarks/>
        public event getJobReferencesCompletedEventHandler getJobReferencesCompleted;
        
        /// <remarks/>
        public event getJobCompletedEventHandler getJobCompleted;
        
        /// <remarks/>
        public event getJobInstanceReferencesCompletedEventHandler getJobInstanceReferencesCompleted;
        
        /// <remarks/>
        public event getJobInstanceCompletedEventHandler getJobInstanceCompleted;
        
        /// <remarks/>
        public event cancelJobInstanceCompletedEventHandler cancelJobInstanceCompleted;
        
        /// <remarks/>
        public event suspendServiceCompletedEventHandler suspendServiceCompleted;
        
        /// <remarks/>
        public event exportServiceCompletedEventHandler exportServiceCompleted;
        
        /// <remarks/>
        public event deleteServiceCompletedEventHandler deleteServiceCompleted;
        
        /// <remarks/>
        public event importServiceCompletedEventHandler importServiceCompleted;
        
        /// <remarks/>
        public event resumeServiceCompletedEventHandler resumeServiceCompleted;
        
        /// <remarks/>
        public event resetServiceCompletedEventHandler resetServiceCompleted;
        
        /// <remarks/>
        public event removeJobsCompletedEventHandler removeJobsCompleted;
        
        /// <remarks/>
        public event purgeJobInstancesCompletedEventHandler purgeJobInstancesCompleted;
        
        /// <remarks/>
        public event setConsecutiveFailureLimitCompletedEventHandler setConsecutiveFailureLimitCompleted;

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getJobReferences", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="getJobReferencesResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("jobReference")]
        public uint[] getJobReferences([System.Xml.Serialization.XmlArrayItemAttribute("userID", IsNullable=false)] string[] jobFilter, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("getJobReferences", new object[] {
                        jobFilter,
                        sessionID});
            return ((uint[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetJobReferences(string[] jobFilter, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getJobReferences", new object[] {
                        jobFilter,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public uint[] EndgetJobReferences(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((uint[])(results[0]));
        }
        
        /// <remarks/>
        public void getJobReferencesAsync(string[] jobFilter, string sessionID) {
            this.getJobReferencesAsync(jobFilter, sessionID, null);
        }
        
        /// <remarks/>
        public void getJobReferencesAsync(string[] jobFilter, string sessionID, object userState) {
            if ((this.getJobReferencesOperationCompleted == null)) {
                this.getJobReferencesOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetJobReferencesOperationCompleted);
            }
            this.InvokeAsync("getJobReferences", new object[] {
                        jobFilter,
                        sessionID}, this.getJobReferencesOperationCompleted, userState);
        }
        
        private void OngetJobReferencesOperationCompleted(object arg) {
            if ((this.getJobReferencesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getJobReferencesCompleted(this, new getJobReferencesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getJob", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="getJobResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("job")]
        public Job getJob(uint jobReference, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("getJob", new object[] {
                        jobReference,
                        sessionID});
            return ((Job)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetJob(uint jobReference, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getJob", new object[] {
                        jobReference,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public Job EndgetJob(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Job)(results[0]));
        }
        
        /// <remarks/>
        public void getJobAsync(uint jobReference, string sessionID) {
            this.getJobAsync(jobReference, sessionID, null);
        }
        
        /// <remarks/>
        public void getJobAsync(uint jobReference, string sessionID, object userState) {
            if ((this.getJobOperationCompleted == null)) {
                this.getJobOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetJobOperationCompleted);
            }
            this.InvokeAsync("getJob", new object[] {
                        jobReference,
                        sessionID}, this.getJobOperationCompleted, userState);
        }
        
        private void OngetJobOperationCompleted(object arg) {
            if ((this.getJobCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getJobCompleted(this, new getJobCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getJobInstanceReferences", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="getJobInstanceReferencesResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("jobReferenceAndInstanceReferences")]
        public JobReferenceAndInstanceReferences[] getJobInstanceReferences(JobInstanceFilter jobInstanceFilter, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("getJobInstanceReferences", new object[] {
                        jobInstanceFilter,
                        sessionID});
            return ((JobReferenceAndInstanceReferences[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetJobInstanceReferences(JobInstanceFilter jobInstanceFilter, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getJobInstanceReferences", new object[] {
                        jobInstanceFilter,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public JobReferenceAndInstanceReferences[] EndgetJobInstanceReferences(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((JobReferenceAndInstanceReferences[])(results[0]));
        }
        
        /// <remarks/>
        public void getJobInstanceReferencesAsync(JobInstanceFilter jobInstanceFilter, string sessionID) {
            this.getJobInstanceReferencesAsync(jobInstanceFilter, sessionID, null);
        }
        
        /// <remarks/>
        public void getJobInstanceReferencesAsync(JobInstanceFilter jobInstanceFilter, string sessionID, object userState) {
            if ((this.getJobInstanceReferencesOperationCompleted == null)) {
                this.getJobInstanceReferencesOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetJobInstanceReferencesOperationCompleted);
            }
            this.InvokeAsync("getJobInstanceReferences", new object[] {
                        jobInstanceFilter,
                        sessionID}, this.getJobInstanceReferencesOperationCompleted, userState);
        }
        
        private void OngetJobInstanceReferencesOperationCompleted(object arg) {
            if ((this.getJobInstanceReferencesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getJobInstanceReferencesCompleted(this, new getJobInstanceReferencesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getJobInstance", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="getJobInstanceResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("jobInstance")]
        public JobInstance getJobInstance(uint jobReference, ulong jobInstanceReference, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("getJobInstance", new object[] {
                        jobReference,
                        jobInstanceReference,
                        sessionID});
            return ((JobInstance)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetJobInstance(uint jobReference, ulong jobInstanceReference, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getJobInstance", new object[] {
                        jobReference,
                        jobInstanceReference,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public JobInstance EndgetJobInstance(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((JobInstance)(results[0]));
        }
        
        /// <remarks/>
        public void getJobInstanceAsync(uint jobReference, ulong jobInstanceReference, string sessionID) {
            this.getJobInstanceAsync(jobReference, jobInstanceReference, sessionID, null);
        }
        
        /// <remarks/>
        public void getJobInstanceAsync(uint jobReference, ulong jobInstanceReference, string sessionID, object userState) {
            if ((this.getJobInstanceOperationCompleted == null)) {
                this.getJobInstanceOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetJobInstanceOperationCompleted);
            }
            this.InvokeAsync("getJobInstance", new object[] {
                        jobReference,
                        jobInstanceReference,
                        sessionID}, this.getJobInstanceOperationCompleted, userState);
        }
        
        private void OngetJobInstanceOperationCompleted(object arg) {
            if ((this.getJobInstanceCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getJobInstanceCompleted(this, new getJobInstanceCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#cancelJobInstance", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="cancelJobInstanceResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("cancelJobInstanceResponse")]
        public bool cancelJobInstance(uint jobReference, ulong jobInstanceReference, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("cancelJobInstance", new object[] {
                        jobReference,
                        jobInstanceReference,
                        sessionID});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegincancelJobInstance(uint jobReference, ulong jobInstanceReference, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("cancelJobInstance", new object[] {
                        jobReference,
                        jobInstanceReference,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public bool EndcancelJobInstance(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void cancelJobInstanceAsync(uint jobReference, ulong jobInstanceReference, string sessionID) {
            this.cancelJobInstanceAsync(jobReference, jobInstanceReference, sessionID, null);
        }
        
        /// <remarks/>
        public void cancelJobInstanceAsync(uint jobReference, ulong jobInstanceReference, string sessionID, object userState) {
            if ((this.cancelJobInstanceOperationCompleted == null)) {
                this.cancelJobInstanceOperationCompleted = new System.Threading.SendOrPostCallback(this.OncancelJobInstanceOperationCompleted);
            }
            this.InvokeAsync("cancelJobInstance", new object[] {
                        jobReference,
                        jobInstanceReference,
                        sessionID}, this.cancelJobInstanceOperationCompleted, userState);
        }
        
        private void OncancelJobInstanceOperationCompleted(object arg) {
            if ((this.cancelJobInstanceCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.cancelJobInstanceCompleted(this, new cancelJobInstanceCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#suspendService", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="suspendServiceResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void suspendService(uint timeoutSecs, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            this.Invoke("suspendService", new object[] {
                        timeoutSecs,
                        sessionID});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginsuspendService(uint timeoutSecs, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("suspendService", new object[] {
                        timeoutSecs,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndsuspendService(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void suspendServiceAsync(uint timeoutSecs, string sessionID) {
            this.suspendServiceAsync(timeoutSecs, sessionID, null);
        }
        
        /// <remarks/>
        public void suspendServiceAsync(uint timeoutSecs, string sessionID, object userState) {
            if ((this.suspendServiceOperationCompleted == null)) {
                this.suspendServiceOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsuspendServiceOperationCompleted);
            }
            this.InvokeAsync("suspendService", new object[] {
                        timeoutSecs,
                        sessionID}, this.suspendServiceOperationCompleted, userState);
        }
        
        private void OnsuspendServiceOperationCompleted(object arg) {
            if ((this.suspendServiceCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.suspendServiceCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#exportService", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="exportServiceResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("agentsExported")]
        public uint exportService(string exportFile, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("exportService", new object[] {
                        exportFile,
                        sessionID});
            return ((uint)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginexportService(string exportFile, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("exportService", new object[] {
                        exportFile,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public uint EndexportService(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((uint)(results[0]));
        }
        
        /// <remarks/>
        public void exportServiceAsync(string exportFile, string sessionID) {
            this.exportServiceAsync(exportFile, sessionID, null);
        }
        
        /// <remarks/>
        public void exportServiceAsync(string exportFile, string sessionID, object userState) {
            if ((this.exportServiceOperationCompleted == null)) {
                this.exportServiceOperationCompleted = new System.Threading.SendOrPostCallback(this.OnexportServiceOperationCompleted);
            }
            this.InvokeAsync("exportService", new object[] {
                        exportFile,
                        sessionID}, this.exportServiceOperationCompleted, userState);
        }
        
        private void OnexportServiceOperationCompleted(object arg) {
            if ((this.exportServiceCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.exportServiceCompleted(this, new exportServiceCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#deleteService", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="deleteServiceResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("agentsDeleted")]
        public uint deleteService([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("deleteService", new object[] {
                        sessionID});
            return ((uint)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegindeleteService(string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("deleteService", new object[] {
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public uint EnddeleteService(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((uint)(results[0]));
        }
        
        /// <remarks/>
        public void deleteServiceAsync(string sessionID) {
            this.deleteServiceAsync(sessionID, null);
        }
        
        /// <remarks/>
        public void deleteServiceAsync(string sessionID, object userState) {
            if ((this.deleteServiceOperationCompleted == null)) {
                this.deleteServiceOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeleteServiceOperationCompleted);
            }
            this.InvokeAsync("deleteService", new object[] {
                        sessionID}, this.deleteServiceOperationCompleted, userState);
        }
        
        private void OndeleteServiceOperationCompleted(object arg) {
            if ((this.deleteServiceCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.deleteServiceCompleted(this, new deleteServiceCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#importService", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="importServiceResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("agentsImported")]
        public uint importService(string importFile, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID, out uint agentsDeleted) {
            object[] results = this.Invoke("importService", new object[] {
                        importFile,
                        sessionID});
            agentsDeleted = ((uint)(results[1]));
            return ((uint)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginimportService(string importFile, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("importService", new object[] {
                        importFile,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public uint EndimportService(System.IAsyncResult asyncResult, out uint agentsDeleted) {
            object[] results = this.EndInvoke(asyncResult);
            agentsDeleted = ((uint)(results[1]));
            return ((uint)(results[0]));
        }
        
        /// <remarks/>
        public void importServiceAsync(string importFile, string sessionID) {
            this.importServiceAsync(importFile, sessionID, null);
        }
        
        /// <remarks/>
        public void importServiceAsync(string importFile, string sessionID, object userState) {
            if ((this.importServiceOperationCompleted == null)) {
                this.importServiceOperationCompleted = new System.Threading.SendOrPostCallback(this.OnimportServiceOperationCompleted);
            }
            this.InvokeAsync("importService", new object[] {
                        importFile,
                        sessionID}, this.importServiceOperationCompleted, userState);
        }
        
        private void OnimportServiceOperationCompleted(object arg) {
            if ((this.importServiceCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.importServiceCompleted(this, new importServiceCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#resumeService", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="resumeServiceResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void resumeService([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<bool> catchUp, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            this.Invoke("resumeService", new object[] {
                        catchUp,
                        sessionID});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginresumeService(System.Nullable<bool> catchUp, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("resumeService", new object[] {
                        catchUp,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndresumeService(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void resumeServiceAsync(System.Nullable<bool> catchUp, string sessionID) {
            this.resumeServiceAsync(catchUp, sessionID, null);
        }
        
        /// <remarks/>
        public void resumeServiceAsync(System.Nullable<bool> catchUp, string sessionID, object userState) {
            if ((this.resumeServiceOperationCompleted == null)) {
                this.resumeServiceOperationCompleted = new System.Threading.SendOrPostCallback(this.OnresumeServiceOperationCompleted);
            }
            this.InvokeAsync("resumeService", new object[] {
                        catchUp,
                        sessionID}, this.resumeServiceOperationCompleted, userState);
        }
        
        private void OnresumeServiceOperationCompleted(object arg) {
            if ((this.resumeServiceCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.resumeServiceCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#resetService", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="resetServiceResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void resetService([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<bool> deleteHistory, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<JobState> jobState, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            this.Invoke("resetService", new object[] {
                        deleteHistory,
                        jobState,
                        sessionID});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginresetService(System.Nullable<bool> deleteHistory, System.Nullable<JobState> jobState, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("resetService", new object[] {
                        deleteHistory,
                        jobState,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndresetService(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void resetServiceAsync(System.Nullable<bool> deleteHistory, System.Nullable<JobState> jobState, string sessionID) {
            this.resetServiceAsync(deleteHistory, jobState, sessionID, null);
        }
        
        /// <remarks/>
        public void resetServiceAsync(System.Nullable<bool> deleteHistory, System.Nullable<JobState> jobState, string sessionID, object userState) {
            if ((this.resetServiceOperationCompleted == null)) {
                this.resetServiceOperationCompleted = new System.Threading.SendOrPostCallback(this.OnresetServiceOperationCompleted);
            }
            this.InvokeAsync("resetService", new object[] {
                        deleteHistory,
                        jobState,
                        sessionID}, this.resetServiceOperationCompleted, userState);
        }
        
        private void OnresetServiceOperationCompleted(object arg) {
            if ((this.resetServiceCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.resetServiceCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#removeJobs", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="removeJobsResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("numberJobsRemoved")]
        public uint removeJobs([System.Xml.Serialization.XmlElementAttribute("jobReference")] uint[] jobReference, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("removeJobs", new object[] {
                        jobReference,
                        sessionID});
            return ((uint)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginremoveJobs(uint[] jobReference, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("removeJobs", new object[] {
                        jobReference,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public uint EndremoveJobs(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((uint)(results[0]));
        }
        
        /// <remarks/>
        public void removeJobsAsync(uint[] jobReference, string sessionID) {
            this.removeJobsAsync(jobReference, sessionID, null);
        }
        
        /// <remarks/>
        public void removeJobsAsync(uint[] jobReference, string sessionID, object userState) {
            if ((this.removeJobsOperationCompleted == null)) {
                this.removeJobsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnremoveJobsOperationCompleted);
            }
            this.InvokeAsync("removeJobs", new object[] {
                        jobReference,
                        sessionID}, this.removeJobsOperationCompleted, userState);
        }
        
        private void OnremoveJobsOperationCompleted(object arg) {
            if ((this.removeJobsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.removeJobsCompleted(this, new removeJobsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#purgeJobInstances", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="purgeJobInstancesResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void purgeJobInstances(PurgeJobInstancesFilter purgeJobInstancesFilter, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            this.Invoke("purgeJobInstances", new object[] {
                        purgeJobInstancesFilter,
                        sessionID});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginpurgeJobInstances(PurgeJobInstancesFilter purgeJobInstancesFilter, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("purgeJobInstances", new object[] {
                        purgeJobInstancesFilter,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndpurgeJobInstances(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void purgeJobInstancesAsync(PurgeJobInstancesFilter purgeJobInstancesFilter, string sessionID) {
            this.purgeJobInstancesAsync(purgeJobInstancesFilter, sessionID, null);
        }
        
        /// <remarks/>
        public void purgeJobInstancesAsync(PurgeJobInstancesFilter purgeJobInstancesFilter, string sessionID, object userState) {
            if ((this.purgeJobInstancesOperationCompleted == null)) {
                this.purgeJobInstancesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnpurgeJobInstancesOperationCompleted);
            }
            this.InvokeAsync("purgeJobInstances", new object[] {
                        purgeJobInstancesFilter,
                        sessionID}, this.purgeJobInstancesOperationCompleted, userState);
        }
        
        private void OnpurgeJobInstancesOperationCompleted(object arg) {
            if ((this.purgeJobInstancesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.purgeJobInstancesCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#setConsecutiveFailureLimit", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="setConsecutiveFailureLimitResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void setConsecutiveFailureLimit(uint consecutiveFailureLimit, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            this.Invoke("setConsecutiveFailureLimit", new object[] {
                        consecutiveFailureLimit,
                        sessionID});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginsetConsecutiveFailureLimit(uint consecutiveFailureLimit, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("setConsecutiveFailureLimit", new object[] {
                        consecutiveFailureLimit,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndsetConsecutiveFailureLimit(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void setConsecutiveFailureLimitAsync(uint consecutiveFailureLimit, string sessionID) {
            this.setConsecutiveFailureLimitAsync(consecutiveFailureLimit, sessionID, null);
        }
        
        /// <remarks/>
        public void setConsecutiveFailureLimitAsync(uint consecutiveFailureLimit, string sessionID, object userState) {
            if ((this.setConsecutiveFailureLimitOperationCompleted == null)) {
                this.setConsecutiveFailureLimitOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsetConsecutiveFailureLimitOperationCompleted);
            }
            this.InvokeAsync("setConsecutiveFailureLimit", new object[] {
                        consecutiveFailureLimit,
                        sessionID}, this.setConsecutiveFailureLimitOperationCompleted, userState);
        }
        
        private void OnsetConsecutiveFailureLimitOperationCompleted(object arg) {
            if ((this.setConsecutiveFailureLimitCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.setConsecutiveFailureLimitCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
