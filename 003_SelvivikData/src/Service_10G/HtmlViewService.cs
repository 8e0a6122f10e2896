namespace Selvivik.Data.Service_10G
{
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
    [System.Web.Services.WebServiceBindingAttribute(Name="HtmlViewService", Namespace="com.siebel.analytics.web/soap/v5")]
    public class HtmlViewService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback startPageOperationCompleted;
        
        private System.Threading.SendOrPostCallback endPageOperationCompleted;
        
        private System.Threading.SendOrPostCallback addReportToPageOperationCompleted;
        
        private System.Threading.SendOrPostCallback getHeadersHtmlOperationCompleted;
        
        private System.Threading.SendOrPostCallback getCommonBodyHtmlOperationCompleted;
        
        private System.Threading.SendOrPostCallback getHtmlForReportOperationCompleted;
        
        private System.Threading.SendOrPostCallback setBridgeOperationCompleted;
        
        private System.Threading.SendOrPostCallback getHtmlForPageWithOneReportOperationCompleted;
        
        /// <remarks/>
        public HtmlViewService(string url) {
            this.Url = url + "?SoapImpl=htmlViewService";
        }
        
        /// <remarks/>
        public event startPageCompletedEventHandler startPageCompleted;
        
        /// <remarks/>
        public event endPageCompletedEventHandler endPageCompleted;
        
        /// <remarks/>
        public event addReportToPageCompletedEventHandler addReportToPageCompleted;
        
        /// <remarks/>
        public event getHeadersHtmlCompletedEventHandler getHeadersHtmlCompleted;
        
        /// <remarks/>
        public event getCommonBodyHtmlCompletedEventHandler getCommonBodyHtmlCompleted;
        
        /// <remarks/>
        public event getHtmlForReportCompletedEventHandler getHtmlForReportCompleted;
        
        /// <remarks/>
        public event setBridgeCompletedEventHandler setBridgeCompleted;
        
        /// <remarks/>
        public event getHtmlForPageWithOneReportCompletedEventHandler getHtmlForPageWithOneReportCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#startPage", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="startPageResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public string startPage([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] StartPageParams options, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("startPage", new object[] {
                        options,
                        sessionID});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginstartPage(StartPageParams options, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("startPage", new object[] {
                        options,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndstartPage(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void startPageAsync(StartPageParams options, string sessionID) {
            this.startPageAsync(options, sessionID, null);
        }
        
        /// <remarks/>
        public void startPageAsync(StartPageParams options, string sessionID, object userState) {
            if ((this.startPageOperationCompleted == null)) {
                this.startPageOperationCompleted = new System.Threading.SendOrPostCallback(this.OnstartPageOperationCompleted);
            }
            this.InvokeAsync("startPage", new object[] {
                        options,
                        sessionID}, this.startPageOperationCompleted, userState);
        }
        
        private void OnstartPageOperationCompleted(object arg) {
            if ((this.startPageCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.startPageCompleted(this, new startPageCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#endPage", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="endPageResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void endPage(string pageID, string sessionID) {
            this.Invoke("endPage", new object[] {
                        pageID,
                        sessionID});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginendPage(string pageID, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("endPage", new object[] {
                        pageID,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndendPage(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void endPageAsync(string pageID, string sessionID) {
            this.endPageAsync(pageID, sessionID, null);
        }
        
        /// <remarks/>
        public void endPageAsync(string pageID, string sessionID, object userState) {
            if ((this.endPageOperationCompleted == null)) {
                this.endPageOperationCompleted = new System.Threading.SendOrPostCallback(this.OnendPageOperationCompleted);
            }
            this.InvokeAsync("endPage", new object[] {
                        pageID,
                        sessionID}, this.endPageOperationCompleted, userState);
        }
        
        private void OnendPageOperationCompleted(object arg) {
            if ((this.endPageCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.endPageCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#addReportToPage", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="addReportToPageResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void addReportToPage(string pageID, string reportID, ReportRef report, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string reportViewName, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] ReportParams reportParams, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] ReportHTMLOptions options, string sessionID) {
            this.Invoke("addReportToPage", new object[] {
                        pageID,
                        reportID,
                        report,
                        reportViewName,
                        reportParams,
                        options,
                        sessionID});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginaddReportToPage(string pageID, string reportID, ReportRef report, string reportViewName, ReportParams reportParams, ReportHTMLOptions options, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("addReportToPage", new object[] {
                        pageID,
                        reportID,
                        report,
                        reportViewName,
                        reportParams,
                        options,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndaddReportToPage(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void addReportToPageAsync(string pageID, string reportID, ReportRef report, string reportViewName, ReportParams reportParams, ReportHTMLOptions options, string sessionID) {
            this.addReportToPageAsync(pageID, reportID, report, reportViewName, reportParams, options, sessionID, null);
        }
        
        /// <remarks/>
        public void addReportToPageAsync(string pageID, string reportID, ReportRef report, string reportViewName, ReportParams reportParams, ReportHTMLOptions options, string sessionID, object userState) {
            if ((this.addReportToPageOperationCompleted == null)) {
                this.addReportToPageOperationCompleted = new System.Threading.SendOrPostCallback(this.OnaddReportToPageOperationCompleted);
            }
            this.InvokeAsync("addReportToPage", new object[] {
                        pageID,
                        reportID,
                        report,
                        reportViewName,
                        reportParams,
                        options,
                        sessionID}, this.addReportToPageOperationCompleted, userState);
        }
        
        private void OnaddReportToPageOperationCompleted(object arg) {
            if ((this.addReportToPageCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.addReportToPageCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getHeadersHtml", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="getHeadersHtmlResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public string getHeadersHtml(string pageID, string sessionID) {
            object[] results = this.Invoke("getHeadersHtml", new object[] {
                        pageID,
                        sessionID});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetHeadersHtml(string pageID, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getHeadersHtml", new object[] {
                        pageID,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndgetHeadersHtml(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void getHeadersHtmlAsync(string pageID, string sessionID) {
            this.getHeadersHtmlAsync(pageID, sessionID, null);
        }
        
        /// <remarks/>
        public void getHeadersHtmlAsync(string pageID, string sessionID, object userState) {
            if ((this.getHeadersHtmlOperationCompleted == null)) {
                this.getHeadersHtmlOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetHeadersHtmlOperationCompleted);
            }
            this.InvokeAsync("getHeadersHtml", new object[] {
                        pageID,
                        sessionID}, this.getHeadersHtmlOperationCompleted, userState);
        }
        
        private void OngetHeadersHtmlOperationCompleted(object arg) {
            if ((this.getHeadersHtmlCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getHeadersHtmlCompleted(this, new getHeadersHtmlCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getCommonBodyHtml", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="getCommonBodyHtmlResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public string getCommonBodyHtml(string pageID, string sessionID) {
            object[] results = this.Invoke("getCommonBodyHtml", new object[] {
                        pageID,
                        sessionID});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetCommonBodyHtml(string pageID, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getCommonBodyHtml", new object[] {
                        pageID,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndgetCommonBodyHtml(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void getCommonBodyHtmlAsync(string pageID, string sessionID) {
            this.getCommonBodyHtmlAsync(pageID, sessionID, null);
        }
        
        /// <remarks/>
        public void getCommonBodyHtmlAsync(string pageID, string sessionID, object userState) {
            if ((this.getCommonBodyHtmlOperationCompleted == null)) {
                this.getCommonBodyHtmlOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetCommonBodyHtmlOperationCompleted);
            }
            this.InvokeAsync("getCommonBodyHtml", new object[] {
                        pageID,
                        sessionID}, this.getCommonBodyHtmlOperationCompleted, userState);
        }
        
        private void OngetCommonBodyHtmlOperationCompleted(object arg) {
            if ((this.getCommonBodyHtmlCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getCommonBodyHtmlCompleted(this, new getCommonBodyHtmlCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getHtmlForReport", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="getHtmlForReportResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public string getHtmlForReport(string pageID, string pageReportID, string sessionID) {
            object[] results = this.Invoke("getHtmlForReport", new object[] {
                        pageID,
                        pageReportID,
                        sessionID});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetHtmlForReport(string pageID, string pageReportID, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getHtmlForReport", new object[] {
                        pageID,
                        pageReportID,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndgetHtmlForReport(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void getHtmlForReportAsync(string pageID, string pageReportID, string sessionID) {
            this.getHtmlForReportAsync(pageID, pageReportID, sessionID, null);
        }
        
        /// <remarks/>
        public void getHtmlForReportAsync(string pageID, string pageReportID, string sessionID, object userState) {
            if ((this.getHtmlForReportOperationCompleted == null)) {
                this.getHtmlForReportOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetHtmlForReportOperationCompleted);
            }
            this.InvokeAsync("getHtmlForReport", new object[] {
                        pageID,
                        pageReportID,
                        sessionID}, this.getHtmlForReportOperationCompleted, userState);
        }
        
        private void OngetHtmlForReportOperationCompleted(object arg) {
            if ((this.getHtmlForReportCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getHtmlForReportCompleted(this, new getHtmlForReportCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#setBridge", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="setBridgeResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void setBridge(string bridge, string sessionID) {
            this.Invoke("setBridge", new object[] {
                        bridge,
                        sessionID});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginsetBridge(string bridge, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("setBridge", new object[] {
                        bridge,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndsetBridge(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void setBridgeAsync(string bridge, string sessionID) {
            this.setBridgeAsync(bridge, sessionID, null);
        }
        
        /// <remarks/>
        public void setBridgeAsync(string bridge, string sessionID, object userState) {
            if ((this.setBridgeOperationCompleted == null)) {
                this.setBridgeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsetBridgeOperationCompleted);
            }
            this.InvokeAsync("setBridge", new object[] {
                        bridge,
                        sessionID}, this.setBridgeOperationCompleted, userState);
        }
        
        private void OnsetBridgeOperationCompleted(object arg) {
            if ((this.setBridgeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.setBridgeCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getHtmlForPageWithOneReport", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="getHtmlForPageWithOneReportResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public string getHtmlForPageWithOneReport(string reportID, ReportRef report, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string reportViewName, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] ReportParams reportParams, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] ReportHTMLOptions reportOptions, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] StartPageParams pageParams, string sessionID) {
            object[] results = this.Invoke("getHtmlForPageWithOneReport", new object[] {
                        reportID,
                        report,
                        reportViewName,
                        reportParams,
                        reportOptions,
                        pageParams,
                        sessionID});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetHtmlForPageWithOneReport(string reportID, ReportRef report, string reportViewName, ReportParams reportParams, ReportHTMLOptions reportOptions, StartPageParams pageParams, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getHtmlForPageWithOneReport", new object[] {
                        reportID,
                        report,
                        reportViewName,
                        reportParams,
                        reportOptions,
                        pageParams,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndgetHtmlForPageWithOneReport(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void getHtmlForPageWithOneReportAsync(string reportID, ReportRef report, string reportViewName, ReportParams reportParams, ReportHTMLOptions reportOptions, StartPageParams pageParams, string sessionID) {
            this.getHtmlForPageWithOneReportAsync(reportID, report, reportViewName, reportParams, reportOptions, pageParams, sessionID, null);
        }
        
        /// <remarks/>
        public void getHtmlForPageWithOneReportAsync(string reportID, ReportRef report, string reportViewName, ReportParams reportParams, ReportHTMLOptions reportOptions, StartPageParams pageParams, string sessionID, object userState) {
            if ((this.getHtmlForPageWithOneReportOperationCompleted == null)) {
                this.getHtmlForPageWithOneReportOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetHtmlForPageWithOneReportOperationCompleted);
            }
            this.InvokeAsync("getHtmlForPageWithOneReport", new object[] {
                        reportID,
                        report,
                        reportViewName,
                        reportParams,
                        reportOptions,
                        pageParams,
                        sessionID}, this.getHtmlForPageWithOneReportOperationCompleted, userState);
        }
        
        private void OngetHtmlForPageWithOneReportOperationCompleted(object arg) {
            if ((this.getHtmlForPageWithOneReportCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getHtmlForPageWithOneReportCompleted(this, new getHtmlForPageWithOneReportCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
