namespace Selvivik.Data.Service_12C {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="BulkDataExportService", Namespace="urn://oracle.bi.webservices/v12")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AnnotationStatus))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AssessmentOverrideStatus))]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public class BulkDataExportService : System.Web.Services.Protocols.SoapHttpClientProtocol {

        public BulkDataExportService(string url) {
			this.Url = url + "?SoapImpl=bulkDataExportService";
		}

        private System.Threading.SendOrPostCallback executeBulkDataAnalysisExportOperationCompleted;

        private System.Threading.SendOrPostCallback executeBulkDataSQLExportOperationCompleted;

        private System.Threading.SendOrPostCallback fetchNextBulkDataOperationCompleted;
        
        public event executeBulkDataAnalysisExportCompletedEventHandler executeBulkDataAnalysisExportCompleted;

        public event executeBulkDataSQLExportCompletedEventHandler executeBulkDataSQLExportCompleted;

        public event fetchNextBulkDataCompletedEventHandler fetchNextBulkDataCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#executeBulkDataAnalysisExport", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="executeBulkDataAnalysisExportResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public BulkDataExportResult executeBulkDataAnalysisExport(ReportRef report, BulkDataExportOutputFormat outputFormat, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] BulkDataExportExecutionOptions executionOptions, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] ReportParams reportParams, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("executeBulkDataAnalysisExport", new object[] {
                        report,
                        outputFormat,
                        executionOptions,
                        reportParams,
                        sessionID});
            return ((BulkDataExportResult)(results[0]));
        }
        
        public System.IAsyncResult BeginexecuteBulkDataAnalysisExport(ReportRef report, BulkDataExportOutputFormat outputFormat, BulkDataExportExecutionOptions executionOptions, ReportParams reportParams, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("executeBulkDataAnalysisExport", new object[] {
                        report,
                        outputFormat,
                        executionOptions,
                        reportParams,
                        sessionID}, callback, asyncState);
        }
        
        public BulkDataExportResult EndexecuteBulkDataAnalysisExport(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((BulkDataExportResult)(results[0]));
        }
        
        public void executeBulkDataAnalysisExportAsync(ReportRef report, BulkDataExportOutputFormat outputFormat, BulkDataExportExecutionOptions executionOptions, ReportParams reportParams, string sessionID) {
            this.executeBulkDataAnalysisExportAsync(report, outputFormat, executionOptions, reportParams, sessionID, null);
        }
        
        public void executeBulkDataAnalysisExportAsync(ReportRef report, BulkDataExportOutputFormat outputFormat, BulkDataExportExecutionOptions executionOptions, ReportParams reportParams, string sessionID, object userState) {
            if ((this.executeBulkDataAnalysisExportOperationCompleted == null)) {
                this.executeBulkDataAnalysisExportOperationCompleted = new System.Threading.SendOrPostCallback(this.OnexecuteBulkDataAnalysisExportOperationCompleted);
            }
            this.InvokeAsync("executeBulkDataAnalysisExport", new object[] {
                        report,
                        outputFormat,
                        executionOptions,
                        reportParams,
                        sessionID}, this.executeBulkDataAnalysisExportOperationCompleted, userState);
        }
        
        private void OnexecuteBulkDataAnalysisExportOperationCompleted(object arg) {
            if ((this.executeBulkDataAnalysisExportCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.executeBulkDataAnalysisExportCompleted(this, new executeBulkDataAnalysisExportCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#executeBulkDataSQLExport", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="executeBulkDataSQLExportResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public BulkDataExportResult executeBulkDataSQLExport(string sql, BulkDataExportOutputFormat outputFormat, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] BulkDataExportExecutionOptions executionOptions, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("executeBulkDataSQLExport", new object[] {
                        sql,
                        outputFormat,
                        executionOptions,
                        sessionID});
            return ((BulkDataExportResult)(results[0]));
        }
        
        public System.IAsyncResult BeginexecuteBulkDataSQLExport(string sql, BulkDataExportOutputFormat outputFormat, BulkDataExportExecutionOptions executionOptions, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("executeBulkDataSQLExport", new object[] {
                        sql,
                        outputFormat,
                        executionOptions,
                        sessionID}, callback, asyncState);
        }
        
        public BulkDataExportResult EndexecuteBulkDataSQLExport(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((BulkDataExportResult)(results[0]));
        }
        
        public void executeBulkDataSQLExportAsync(string sql, BulkDataExportOutputFormat outputFormat, BulkDataExportExecutionOptions executionOptions, string sessionID) {
            this.executeBulkDataSQLExportAsync(sql, outputFormat, executionOptions, sessionID, null);
        }
        
        public void executeBulkDataSQLExportAsync(string sql, BulkDataExportOutputFormat outputFormat, BulkDataExportExecutionOptions executionOptions, string sessionID, object userState) {
            if ((this.executeBulkDataSQLExportOperationCompleted == null)) {
                this.executeBulkDataSQLExportOperationCompleted = new System.Threading.SendOrPostCallback(this.OnexecuteBulkDataSQLExportOperationCompleted);
            }
            this.InvokeAsync("executeBulkDataSQLExport", new object[] {
                        sql,
                        outputFormat,
                        executionOptions,
                        sessionID}, this.executeBulkDataSQLExportOperationCompleted, userState);
        }
        
        private void OnexecuteBulkDataSQLExportOperationCompleted(object arg) {
            if ((this.executeBulkDataSQLExportCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.executeBulkDataSQLExportCompleted(this, new executeBulkDataSQLExportCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#fetchNextBulkData", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="fetchNextBulkDataResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public BulkDataExportResult fetchNextBulkData(string queryID, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> maxRowsPerPage, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("fetchNextBulkData", new object[] {
                        queryID,
                        maxRowsPerPage,
                        sessionID});
            return ((BulkDataExportResult)(results[0]));
        }
        
        public System.IAsyncResult BeginfetchNextBulkData(string queryID, System.Nullable<int> maxRowsPerPage, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("fetchNextBulkData", new object[] {
                        queryID,
                        maxRowsPerPage,
                        sessionID}, callback, asyncState);
        }
        
        public BulkDataExportResult EndfetchNextBulkData(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((BulkDataExportResult)(results[0]));
        }
        
        public void fetchNextBulkDataAsync(string queryID, System.Nullable<int> maxRowsPerPage, string sessionID) {
            this.fetchNextBulkDataAsync(queryID, maxRowsPerPage, sessionID, null);
        }
        
        public void fetchNextBulkDataAsync(string queryID, System.Nullable<int> maxRowsPerPage, string sessionID, object userState) {
            if ((this.fetchNextBulkDataOperationCompleted == null)) {
                this.fetchNextBulkDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnfetchNextBulkDataOperationCompleted);
            }
            this.InvokeAsync("fetchNextBulkData", new object[] {
                        queryID,
                        maxRowsPerPage,
                        sessionID}, this.fetchNextBulkDataOperationCompleted, userState);
        }
        
        private void OnfetchNextBulkDataOperationCompleted(object arg) {
            if ((this.fetchNextBulkDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.fetchNextBulkDataCompleted(this, new fetchNextBulkDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
