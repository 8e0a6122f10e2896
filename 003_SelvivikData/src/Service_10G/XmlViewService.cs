namespace Selvivik.Data.Service_10G {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    using System.ComponentModel;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.1432")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="XmlViewService", Namespace="com.siebel.analytics.web/soap/v5")]
    public class XmlViewService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback getResultsOperationCompleted;
        
        private System.Threading.SendOrPostCallback executeXMLQueryOperationCompleted;
        
        private System.Threading.SendOrPostCallback executeSQLQueryOperationCompleted;
        
        private System.Threading.SendOrPostCallback fetchNextOperationCompleted;
        
        private System.Threading.SendOrPostCallback cancelQueryOperationCompleted;
        
        /// <remarks/>
        public XmlViewService(string url)
        {
            this.Url = url + "?SoapImpl=xmlViewService";
        }

        /// <remarks/>
        public event getResultsCompletedEventHandler getResultsCompleted;

        /// <remarks/>
        public event executeXMLQueryCompletedEventHandler executeXMLQueryCompleted;
        
        /// <remarks/>
        public event executeSQLQueryCompletedEventHandler executeSQLQueryCompleted;
        
        /// <remarks/>
        public event fetchNextCompletedEventHandler fetchNextCompleted;
        
        /// <remarks/>
        public event cancelQueryCompletedEventHandler cancelQueryCompleted;

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getResults", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="getResultsResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public object getResults(ReportRef report, string outputFormat, bool encodeInString, ReportParams reportParams, string sessionID) {
            object[] results = this.Invoke("getResults", new object[] {
                        report,
                        outputFormat,
                        encodeInString,
                        reportParams,
                        sessionID});
            return ((object)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetResults(ReportRef report, string outputFormat, bool encodeInString, ReportParams reportParams, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getResults", new object[] {
                        report,
                        outputFormat,
                        encodeInString,
                        reportParams,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public object EndgetResults(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((object)(results[0]));
        }

        /// <remarks/>
        public void getResultsAsync(ReportRef report, string outputFormat, bool encodeInString, ReportParams reportParams, string sessionID) {
            this.getResultsAsync(report, outputFormat, encodeInString, reportParams, sessionID, null);
        }

        /// <remarks/>
        public void getResultsAsync(ReportRef report, string outputFormat, bool encodeInString, ReportParams reportParams, string sessionID, object userState) {
            if ((this.getResultsOperationCompleted == null)) {
                this.getResultsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetResultsOperationCompleted);
            }
            this.InvokeAsync("getResults", new object[] {
                        report,
                        outputFormat,
                        encodeInString,
                        reportParams,
                        sessionID}, this.getResultsOperationCompleted, userState);
        }
        
        private void OngetResultsOperationCompleted(object arg) {
            if ((this.getResultsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getResultsCompleted(this, new getResultsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#executeXMLQuery", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="executeXMLQueryResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public QueryResults executeXMLQuery(ReportRef report, XMLQueryOutputFormat outputFormat, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] XMLQueryExecutionOptions executionOptions, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] ReportParams reportParams, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("executeXMLQuery", new object[] {
                        report,
                        outputFormat,
                        executionOptions,
                        reportParams,
                        sessionID});
            return ((QueryResults)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginexecuteXMLQuery(ReportRef report, XMLQueryOutputFormat outputFormat, XMLQueryExecutionOptions executionOptions, ReportParams reportParams, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("executeXMLQuery", new object[] {
                        report,
                        outputFormat,
                        executionOptions,
                        reportParams,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public QueryResults EndexecuteXMLQuery(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((QueryResults)(results[0]));
        }
        
        /// <remarks/>
        public void executeXMLQueryAsync(ReportRef report, XMLQueryOutputFormat outputFormat, XMLQueryExecutionOptions executionOptions, ReportParams reportParams, string sessionID) {
            this.executeXMLQueryAsync(report, outputFormat, executionOptions, reportParams, sessionID, null);
        }
        
        /// <remarks/>
        public void executeXMLQueryAsync(ReportRef report, XMLQueryOutputFormat outputFormat, XMLQueryExecutionOptions executionOptions, ReportParams reportParams, string sessionID, object userState) {
            if ((this.executeXMLQueryOperationCompleted == null)) {
                this.executeXMLQueryOperationCompleted = new System.Threading.SendOrPostCallback(this.OnexecuteXMLQueryOperationCompleted);
            }
            this.InvokeAsync("executeXMLQuery", new object[] {
                        report,
                        outputFormat,
                        executionOptions,
                        reportParams,
                        sessionID}, this.executeXMLQueryOperationCompleted, userState);
        }
        
        private void OnexecuteXMLQueryOperationCompleted(object arg) {
            if ((this.executeXMLQueryCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.executeXMLQueryCompleted(this, new executeXMLQueryCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#executeSQLQuery", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="executeSQLQueryResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public QueryResults executeSQLQuery(string sql, XMLQueryOutputFormat outputFormat, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] XMLQueryExecutionOptions executionOptions, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("executeSQLQuery", new object[] {
                        sql,
                        outputFormat,
                        executionOptions,
                        sessionID});
            return ((QueryResults)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginexecuteSQLQuery(string sql, XMLQueryOutputFormat outputFormat, XMLQueryExecutionOptions executionOptions, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("executeSQLQuery", new object[] {
                        sql,
                        outputFormat,
                        executionOptions,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public QueryResults EndexecuteSQLQuery(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((QueryResults)(results[0]));
        }
        
        /// <remarks/>
        public void executeSQLQueryAsync(string sql, XMLQueryOutputFormat outputFormat, XMLQueryExecutionOptions executionOptions, string sessionID) {
            this.executeSQLQueryAsync(sql, outputFormat, executionOptions, sessionID, null);
        }
        
        /// <remarks/>
        public void executeSQLQueryAsync(string sql, XMLQueryOutputFormat outputFormat, XMLQueryExecutionOptions executionOptions, string sessionID, object userState) {
            if ((this.executeSQLQueryOperationCompleted == null)) {
                this.executeSQLQueryOperationCompleted = new System.Threading.SendOrPostCallback(this.OnexecuteSQLQueryOperationCompleted);
            }
            this.InvokeAsync("executeSQLQuery", new object[] {
                        sql,
                        outputFormat,
                        executionOptions,
                        sessionID}, this.executeSQLQueryOperationCompleted, userState);
        }
        
        private void OnexecuteSQLQueryOperationCompleted(object arg) {
            if ((this.executeSQLQueryCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.executeSQLQueryCompleted(this, new executeSQLQueryCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#fetchNext", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="fetchNextResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public QueryResults fetchNext(string queryID, string sessionID) {
            object[] results = this.Invoke("fetchNext", new object[] {
                        queryID,
                        sessionID});
            return ((QueryResults)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginfetchNext(string queryID, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("fetchNext", new object[] {
                        queryID,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public QueryResults EndfetchNext(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((QueryResults)(results[0]));
        }
        
        /// <remarks/>
        public void fetchNextAsync(string queryID, string sessionID) {
            this.fetchNextAsync(queryID, sessionID, null);
        }
        
        /// <remarks/>
        public void fetchNextAsync(string queryID, string sessionID, object userState) {
            if ((this.fetchNextOperationCompleted == null)) {
                this.fetchNextOperationCompleted = new System.Threading.SendOrPostCallback(this.OnfetchNextOperationCompleted);
            }
            this.InvokeAsync("fetchNext", new object[] {
                        queryID,
                        sessionID}, this.fetchNextOperationCompleted, userState);
        }
        
        private void OnfetchNextOperationCompleted(object arg) {
            if ((this.fetchNextCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.fetchNextCompleted(this, new fetchNextCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#cancelQuery", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="cancelQueryResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void cancelQuery(string queryID, string sessionID) {
            this.Invoke("cancelQuery", new object[] {
                        queryID,
                        sessionID});
        }
        
        /// <remarks/>
        public System.IAsyncResult BegincancelQuery(string queryID, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("cancelQuery", new object[] {
                        queryID,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndcancelQuery(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void cancelQueryAsync(string queryID, string sessionID) {
            this.cancelQueryAsync(queryID, sessionID, null);
        }
        
        /// <remarks/>
        public void cancelQueryAsync(string queryID, string sessionID, object userState) {
            if ((this.cancelQueryOperationCompleted == null)) {
                this.cancelQueryOperationCompleted = new System.Threading.SendOrPostCallback(this.OncancelQueryOperationCompleted);
            }
            this.InvokeAsync("cancelQuery", new object[] {
                        queryID,
                        sessionID}, this.cancelQueryOperationCompleted, userState);
        }
        
        private void OncancelQueryOperationCompleted(object arg) {
            if ((this.cancelQueryCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.cancelQueryCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
