#pragma warning disable 1591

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
    [System.Web.Services.WebServiceBindingAttribute(Name="JobManagementService", Namespace="com.siebel.analytics.web/soap/v5")]
    public class JobManagementService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback writeListFilesOperationCompleted;
        
        private System.Threading.SendOrPostCallback getJobInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback cancelJobOperationCompleted;
        
        private System.Threading.SendOrPostCallback getCountsOperationCompleted;
        
        private System.Threading.SendOrPostCallback purgeCacheOperationCompleted;
        
        private System.Threading.SendOrPostCallback prepareCacheOperationCompleted;
        
        private System.Threading.SendOrPostCallback saveResultSetOperationCompleted;
        
        private System.Threading.SendOrPostCallback deleteResultSetOperationCompleted;
        
        /// <remarks/>
        public JobManagementService(string url) {
            this.Url = url+ "?SoapImpl=jobManagementService";
        }

        /// <remarks/>
        public event writeListFilesCompletedEventHandler writeListFilesCompleted;
        
        /// <remarks/>
        public event getJobInfoCompletedEventHandler getJobInfoCompleted;
        
        /// <remarks/>
        public event cancelJobCompletedEventHandler cancelJobCompleted;
        
        /// <remarks/>
        public event getCountsCompletedEventHandler getCountsCompleted;
        
        /// <remarks/>
        public event purgeCacheCompletedEventHandler purgeCacheCompleted;
        
        /// <remarks/>
        public event prepareCacheCompletedEventHandler prepareCacheCompleted;
        
        /// <remarks/>
        public event saveResultSetCompletedEventHandler saveResultSetCompleted;
        
        /// <remarks/>
        public event deleteResultSetCompletedEventHandler deleteResultSetCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#writeListFiles", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="writeListFilesResult", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("jobInfo")]
        public JobInfo writeListFiles(ReportRef report, ReportParams reportParams, string segmentPath, TreeNodePath treeNodePath, SegmentationOptions segmentationOptions, string filesystem, [System.Xml.Serialization.XmlElementAttribute(DataType="integer")] string timeout, string sessionID) {
            object[] results = this.Invoke("writeListFiles", new object[] {
                        report,
                        reportParams,
                        segmentPath,
                        treeNodePath,
                        segmentationOptions,
                        filesystem,
                        timeout,
                        sessionID});
            return ((JobInfo)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginwriteListFiles(ReportRef report, ReportParams reportParams, string segmentPath, TreeNodePath treeNodePath, SegmentationOptions segmentationOptions, string filesystem, string timeout, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("writeListFiles", new object[] {
                        report,
                        reportParams,
                        segmentPath,
                        treeNodePath,
                        segmentationOptions,
                        filesystem,
                        timeout,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public JobInfo EndwriteListFiles(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((JobInfo)(results[0]));
        }
        
        /// <remarks/>
        public void writeListFilesAsync(ReportRef report, ReportParams reportParams, string segmentPath, TreeNodePath treeNodePath, SegmentationOptions segmentationOptions, string filesystem, string timeout, string sessionID) {
            this.writeListFilesAsync(report, reportParams, segmentPath, treeNodePath, segmentationOptions, filesystem, timeout, sessionID, null);
        }
        
        /// <remarks/>
        public void writeListFilesAsync(ReportRef report, ReportParams reportParams, string segmentPath, TreeNodePath treeNodePath, SegmentationOptions segmentationOptions, string filesystem, string timeout, string sessionID, object userState) {
            if ((this.writeListFilesOperationCompleted == null)) {
                this.writeListFilesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnwriteListFilesOperationCompleted);
            }
            this.InvokeAsync("writeListFiles", new object[] {
                        report,
                        reportParams,
                        segmentPath,
                        treeNodePath,
                        segmentationOptions,
                        filesystem,
                        timeout,
                        sessionID}, this.writeListFilesOperationCompleted, userState);
        }
        
        private void OnwriteListFilesOperationCompleted(object arg) {
            if ((this.writeListFilesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.writeListFilesCompleted(this, new writeListFilesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getJobInfo", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="getJobInfoResult", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("jobInfo")]
        public JobInfo getJobInfo([System.Xml.Serialization.XmlElementAttribute(DataType="integer")] string jobID, string sessionID) {
            object[] results = this.Invoke("getJobInfo", new object[] {
                        jobID,
                        sessionID});
            return ((JobInfo)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetJobInfo(string jobID, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getJobInfo", new object[] {
                        jobID,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public JobInfo EndgetJobInfo(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((JobInfo)(results[0]));
        }
        
        /// <remarks/>
        public void getJobInfoAsync(string jobID, string sessionID) {
            this.getJobInfoAsync(jobID, sessionID, null);
        }
        
        /// <remarks/>
        public void getJobInfoAsync(string jobID, string sessionID, object userState) {
            if ((this.getJobInfoOperationCompleted == null)) {
                this.getJobInfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetJobInfoOperationCompleted);
            }
            this.InvokeAsync("getJobInfo", new object[] {
                        jobID,
                        sessionID}, this.getJobInfoOperationCompleted, userState);
        }
        
        private void OngetJobInfoOperationCompleted(object arg) {
            if ((this.getJobInfoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getJobInfoCompleted(this, new getJobInfoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#cancelJob", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="cancelJobResult", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("jobInfo")]
        public JobInfo cancelJob([System.Xml.Serialization.XmlElementAttribute(DataType="integer")] string jobID, string sessionID) {
            object[] results = this.Invoke("cancelJob", new object[] {
                        jobID,
                        sessionID});
            return ((JobInfo)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegincancelJob(string jobID, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("cancelJob", new object[] {
                        jobID,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public JobInfo EndcancelJob(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((JobInfo)(results[0]));
        }
        
        /// <remarks/>
        public void cancelJobAsync(string jobID, string sessionID) {
            this.cancelJobAsync(jobID, sessionID, null);
        }
        
        /// <remarks/>
        public void cancelJobAsync(string jobID, string sessionID, object userState) {
            if ((this.cancelJobOperationCompleted == null)) {
                this.cancelJobOperationCompleted = new System.Threading.SendOrPostCallback(this.OncancelJobOperationCompleted);
            }
            this.InvokeAsync("cancelJob", new object[] {
                        jobID,
                        sessionID}, this.cancelJobOperationCompleted, userState);
        }
        
        private void OncancelJobOperationCompleted(object arg) {
            if ((this.cancelJobCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.cancelJobCompleted(this, new cancelJobCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getCounts", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="getCountsResult", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("jobInfo")]
        public JobInfo getCounts(string segmentPath, string treePath, SegmentationOptions segmentationOptions, string sessionID) {
            object[] results = this.Invoke("getCounts", new object[] {
                        segmentPath,
                        treePath,
                        segmentationOptions,
                        sessionID});
            return ((JobInfo)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetCounts(string segmentPath, string treePath, SegmentationOptions segmentationOptions, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getCounts", new object[] {
                        segmentPath,
                        treePath,
                        segmentationOptions,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public JobInfo EndgetCounts(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((JobInfo)(results[0]));
        }
        
        /// <remarks/>
        public void getCountsAsync(string segmentPath, string treePath, SegmentationOptions segmentationOptions, string sessionID) {
            this.getCountsAsync(segmentPath, treePath, segmentationOptions, sessionID, null);
        }
        
        /// <remarks/>
        public void getCountsAsync(string segmentPath, string treePath, SegmentationOptions segmentationOptions, string sessionID, object userState) {
            if ((this.getCountsOperationCompleted == null)) {
                this.getCountsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetCountsOperationCompleted);
            }
            this.InvokeAsync("getCounts", new object[] {
                        segmentPath,
                        treePath,
                        segmentationOptions,
                        sessionID}, this.getCountsOperationCompleted, userState);
        }
        
        private void OngetCountsOperationCompleted(object arg) {
            if ((this.getCountsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getCountsCompleted(this, new getCountsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#purgeCache", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="purgeCacheResult", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("jobInfo")]
        public JobInfo purgeCache(string segmentPath, string treePath, [System.ComponentModel.DefaultValueAttribute(false)] bool ignoreCacheRef, string sessionID) {
            object[] results = this.Invoke("purgeCache", new object[] {
                        segmentPath,
                        treePath,
                        ignoreCacheRef,
                        sessionID});
            return ((JobInfo)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginpurgeCache(string segmentPath, string treePath, bool ignoreCacheRef, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("purgeCache", new object[] {
                        segmentPath,
                        treePath,
                        ignoreCacheRef,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public JobInfo EndpurgeCache(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((JobInfo)(results[0]));
        }
        
        /// <remarks/>
        public void purgeCacheAsync(string segmentPath, string treePath, bool ignoreCacheRef, string sessionID) {
            this.purgeCacheAsync(segmentPath, treePath, ignoreCacheRef, sessionID, null);
        }
        
        /// <remarks/>
        public void purgeCacheAsync(string segmentPath, string treePath, bool ignoreCacheRef, string sessionID, object userState) {
            if ((this.purgeCacheOperationCompleted == null)) {
                this.purgeCacheOperationCompleted = new System.Threading.SendOrPostCallback(this.OnpurgeCacheOperationCompleted);
            }
            this.InvokeAsync("purgeCache", new object[] {
                        segmentPath,
                        treePath,
                        ignoreCacheRef,
                        sessionID}, this.purgeCacheOperationCompleted, userState);
        }
        
        private void OnpurgeCacheOperationCompleted(object arg) {
            if ((this.purgeCacheCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.purgeCacheCompleted(this, new purgeCacheCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#prepareCache", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="prepareCacheResult", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("jobInfo")]
        public JobInfo prepareCache(string segmentPath, string treePath, [System.ComponentModel.DefaultValueAttribute(false)] bool refresh, string sessionID) {
            object[] results = this.Invoke("prepareCache", new object[] {
                        segmentPath,
                        treePath,
                        refresh,
                        sessionID});
            return ((JobInfo)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginprepareCache(string segmentPath, string treePath, bool refresh, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("prepareCache", new object[] {
                        segmentPath,
                        treePath,
                        refresh,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public JobInfo EndprepareCache(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((JobInfo)(results[0]));
        }
        
        /// <remarks/>
        public void prepareCacheAsync(string segmentPath, string treePath, bool refresh, string sessionID) {
            this.prepareCacheAsync(segmentPath, treePath, refresh, sessionID, null);
        }
        
        /// <remarks/>
        public void prepareCacheAsync(string segmentPath, string treePath, bool refresh, string sessionID, object userState) {
            if ((this.prepareCacheOperationCompleted == null)) {
                this.prepareCacheOperationCompleted = new System.Threading.SendOrPostCallback(this.OnprepareCacheOperationCompleted);
            }
            this.InvokeAsync("prepareCache", new object[] {
                        segmentPath,
                        treePath,
                        refresh,
                        sessionID}, this.prepareCacheOperationCompleted, userState);
        }
        
        private void OnprepareCacheOperationCompleted(object arg) {
            if ((this.prepareCacheCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.prepareCacheCompleted(this, new prepareCacheCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#saveResultSet", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="saveResultSetResult", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("jobInfo")]
        public JobInfo saveResultSet(string segmentPath, TreeNodePath treeNodePath, string savedSegmentPath, SegmentationOptions segmentationOptions, string SRCustomLabel, [System.ComponentModel.DefaultValueAttribute(false)] bool appendStaticSegment, string sessionID) {
            object[] results = this.Invoke("saveResultSet", new object[] {
                        segmentPath,
                        treeNodePath,
                        savedSegmentPath,
                        segmentationOptions,
                        SRCustomLabel,
                        appendStaticSegment,
                        sessionID});
            return ((JobInfo)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginsaveResultSet(string segmentPath, TreeNodePath treeNodePath, string savedSegmentPath, SegmentationOptions segmentationOptions, string SRCustomLabel, bool appendStaticSegment, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("saveResultSet", new object[] {
                        segmentPath,
                        treeNodePath,
                        savedSegmentPath,
                        segmentationOptions,
                        SRCustomLabel,
                        appendStaticSegment,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public JobInfo EndsaveResultSet(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((JobInfo)(results[0]));
        }
        
        /// <remarks/>
        public void saveResultSetAsync(string segmentPath, TreeNodePath treeNodePath, string savedSegmentPath, SegmentationOptions segmentationOptions, string SRCustomLabel, bool appendStaticSegment, string sessionID) {
            this.saveResultSetAsync(segmentPath, treeNodePath, savedSegmentPath, segmentationOptions, SRCustomLabel, appendStaticSegment, sessionID, null);
        }
        
        /// <remarks/>
        public void saveResultSetAsync(string segmentPath, TreeNodePath treeNodePath, string savedSegmentPath, SegmentationOptions segmentationOptions, string SRCustomLabel, bool appendStaticSegment, string sessionID, object userState) {
            if ((this.saveResultSetOperationCompleted == null)) {
                this.saveResultSetOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsaveResultSetOperationCompleted);
            }
            this.InvokeAsync("saveResultSet", new object[] {
                        segmentPath,
                        treeNodePath,
                        savedSegmentPath,
                        segmentationOptions,
                        SRCustomLabel,
                        appendStaticSegment,
                        sessionID}, this.saveResultSetOperationCompleted, userState);
        }
        
        private void OnsaveResultSetOperationCompleted(object arg) {
            if ((this.saveResultSetCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.saveResultSetCompleted(this, new saveResultSetCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#deleteResultSet", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="deleteResultSetResult", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("jobInfo")]
        public JobInfo deleteResultSet(string targetLevel, [System.Xml.Serialization.XmlArrayItemAttribute("GUID", IsNullable=false)] string[] GUIDs, string segmentPath, string sessionID) {
            object[] results = this.Invoke("deleteResultSet", new object[] {
                        targetLevel,
                        GUIDs,
                        segmentPath,
                        sessionID});
            return ((JobInfo)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegindeleteResultSet(string targetLevel, string[] GUIDs, string segmentPath, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("deleteResultSet", new object[] {
                        targetLevel,
                        GUIDs,
                        segmentPath,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public JobInfo EnddeleteResultSet(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((JobInfo)(results[0]));
        }
        
        /// <remarks/>
        public void deleteResultSetAsync(string targetLevel, string[] GUIDs, string segmentPath, string sessionID) {
            this.deleteResultSetAsync(targetLevel, GUIDs, segmentPath, sessionID, null);
        }
        
        /// <remarks/>
        public void deleteResultSetAsync(string targetLevel, string[] GUIDs, string segmentPath, string sessionID, object userState) {
            if ((this.deleteResultSetOperationCompleted == null)) {
                this.deleteResultSetOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeleteResultSetOperationCompleted);
            }
            this.InvokeAsync("deleteResultSet", new object[] {
                        targetLevel,
                        GUIDs,
                        segmentPath,
                        sessionID}, this.deleteResultSetOperationCompleted, userState);
        }
        
        private void OndeleteResultSetOperationCompleted(object arg) {
            if ((this.deleteResultSetCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.deleteResultSetCompleted(this, new deleteResultSetCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}

#pragma warning restore 1591
