namespace Selvivik.Data.Service_11G {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="XmlViewService", Namespace="urn://oracle.bi.webservices/v6")]
    public class XmlViewService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback executeXMLQueryOperationCompleted;
        
        private System.Threading.SendOrPostCallback upgradeXMLOperationCompleted;
        
        private System.Threading.SendOrPostCallback executeSQLQueryOperationCompleted;
        
        private System.Threading.SendOrPostCallback fetchNextOperationCompleted;
        
        private System.Threading.SendOrPostCallback cancelQueryOperationCompleted;
        
        private System.Threading.SendOrPostCallback getPromptedFiltersOperationCompleted;
        
        /// <remarks/>
        public XmlViewService(string url) {
            this.Url = url + "?SoapImpl=xmlViewService";
        }
        
        /// <remarks/>
        public event executeXMLQueryCompletedEventHandler executeXMLQueryCompleted;

        /// <remarks/>
        public event upgradeXMLCompletedEventHandler upgradeXMLCompleted;

        /// <remarks/>
        public event executeSQLQueryCompletedEventHandler executeSQLQueryCompleted;
        
        /// <remarks/>
        public event fetchNextCompletedEventHandler fetchNextCompleted;

        /// <remarks/>
        public event cancelQueryCompletedEventHandler cancelQueryCompleted;

        /// <remarks/>
        public event getPromptedFiltersCompletedEventHandler getPromptedFiltersCompleted;

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#executeXMLQuery", RequestNamespace="urn://oracle.bi.webservices/v6", ResponseElementName="executeXMLQueryResult", ResponseNamespace="urn://oracle.bi.webservices/v6", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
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
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#upgradeXML", RequestNamespace="urn://oracle.bi.webservices/v6", ResponseElementName="upgradeXMLResult", ResponseNamespace="urn://oracle.bi.webservices/v6", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public string upgradeXML(string xml, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("upgradeXML", new object[] {
                        xml,
                        sessionID});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginupgradeXML(string xml, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("upgradeXML", new object[] {
                        xml,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndupgradeXML(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void upgradeXMLAsync(string xml, string sessionID) {
            this.upgradeXMLAsync(xml, sessionID, null);
        }
        
        /// <remarks/>
        public void upgradeXMLAsync(string xml, string sessionID, object userState) {
            if ((this.upgradeXMLOperationCompleted == null)) {
                this.upgradeXMLOperationCompleted = new System.Threading.SendOrPostCallback(this.OnupgradeXMLOperationCompleted);
            }
            this.InvokeAsync("upgradeXML", new object[] {
                        xml,
                        sessionID}, this.upgradeXMLOperationCompleted, userState);
        }
        
        private void OnupgradeXMLOperationCompleted(object arg) {
            if ((this.upgradeXMLCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.upgradeXMLCompleted(this, new upgradeXMLCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#executeSQLQuery", RequestNamespace="urn://oracle.bi.webservices/v6", ResponseElementName="executeSQLQueryResult", ResponseNamespace="urn://oracle.bi.webservices/v6", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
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
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#fetchNext", RequestNamespace="urn://oracle.bi.webservices/v6", ResponseElementName="fetchNextResult", ResponseNamespace="urn://oracle.bi.webservices/v6", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public QueryResults fetchNext(string queryID, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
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
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#cancelQuery", RequestNamespace="urn://oracle.bi.webservices/v6", ResponseElementName="cancelQueryResult", ResponseNamespace="urn://oracle.bi.webservices/v6", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void cancelQuery(string queryID, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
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
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getPromptedFilters", RequestNamespace="urn://oracle.bi.webservices/v6", ResponseElementName="getPromptedFiltersResult", ResponseNamespace="urn://oracle.bi.webservices/v6", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("promptedFilter")]
        public string[] getPromptedFilters(ReportRef report, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("getPromptedFilters", new object[] {
                        report,
                        sessionID});
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetPromptedFilters(ReportRef report, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getPromptedFilters", new object[] {
                        report,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public string[] EndgetPromptedFilters(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        public void getPromptedFiltersAsync(ReportRef report, string sessionID) {
            this.getPromptedFiltersAsync(report, sessionID, null);
        }
        
        /// <remarks/>
        public void getPromptedFiltersAsync(ReportRef report, string sessionID, object userState) {
            if ((this.getPromptedFiltersOperationCompleted == null)) {
                this.getPromptedFiltersOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetPromptedFiltersOperationCompleted);
            }
            this.InvokeAsync("getPromptedFilters", new object[] {
                        report,
                        sessionID}, this.getPromptedFiltersOperationCompleted, userState);
        }
        
        private void OngetPromptedFiltersOperationCompleted(object arg) {
            if ((this.getPromptedFiltersCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getPromptedFiltersCompleted(this, new getPromptedFiltersCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
