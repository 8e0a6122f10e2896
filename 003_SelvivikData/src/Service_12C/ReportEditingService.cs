namespace Selvivik.Data.Service_12C {
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ReportEditingService", Namespace="urn://oracle.bi.webservices/v12")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AssessmentOverrideStatus))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AnnotationStatus))]
    public class ReportEditingService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback applyReportParamsOperationCompleted;
        
        private System.Threading.SendOrPostCallback generateReportSQLOperationCompleted;
        
        private System.Threading.SendOrPostCallback applyReportDefaultsOperationCompleted;
        
        private System.Threading.SendOrPostCallback getReportElementsOperationCompleted;
        
        private System.Threading.SendOrPostCallback getPromptElementsOperationCompleted;
        
        private System.Threading.SendOrPostCallback getReportColumnsOperationCompleted;

        public ReportEditingService(string url) {
            this.Url = url + "?SoapImpl=reportService";
        }
        
        public event applyReportParamsCompletedEventHandler applyReportParamsCompleted;
        
        public event generateReportSQLCompletedEventHandler generateReportSQLCompleted;
        
        public event applyReportDefaultsCompletedEventHandler applyReportDefaultsCompleted;
        
        public event getReportElementsCompletedEventHandler getReportElementsCompleted;
        
        public event getPromptElementsCompletedEventHandler getPromptElementsCompleted;
        
        public event getReportColumnsCompletedEventHandler getReportColumnsCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#applyReportParams", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="applyReportParamsResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public object applyReportParams(ReportRef reportRef, ReportParams reportParams, bool encodeInString, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("applyReportParams", new object[] {
                        reportRef,
                        reportParams,
                        encodeInString,
                        sessionID});
            return ((object)(results[0]));
        }
        
        public System.IAsyncResult BeginapplyReportParams(ReportRef reportRef, ReportParams reportParams, bool encodeInString, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("applyReportParams", new object[] {
                        reportRef,
                        reportParams,
                        encodeInString,
                        sessionID}, callback, asyncState);
        }
        
        public object EndapplyReportParams(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((object)(results[0]));
        }
        
        public void applyReportParamsAsync(ReportRef reportRef, ReportParams reportParams, bool encodeInString, string sessionID) {
            this.applyReportParamsAsync(reportRef, reportParams, encodeInString, sessionID, null);
        }
        
        public void applyReportParamsAsync(ReportRef reportRef, ReportParams reportParams, bool encodeInString, string sessionID, object userState) {
            if ((this.applyReportParamsOperationCompleted == null)) {
                this.applyReportParamsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnapplyReportParamsOperationCompleted);
            }
            this.InvokeAsync("applyReportParams", new object[] {
                        reportRef,
                        reportParams,
                        encodeInString,
                        sessionID}, this.applyReportParamsOperationCompleted, userState);
        }
        
        private void OnapplyReportParamsOperationCompleted(object arg) {
            if ((this.applyReportParamsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.applyReportParamsCompleted(this, new applyReportParamsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#generateReportSQL", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="generateReportSQLResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public string generateReportSQL(ReportRef reportRef, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] ReportParams reportParams, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("generateReportSQL", new object[] {
                        reportRef,
                        reportParams,
                        sessionID});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BegingenerateReportSQL(ReportRef reportRef, ReportParams reportParams, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("generateReportSQL", new object[] {
                        reportRef,
                        reportParams,
                        sessionID}, callback, asyncState);
        }
        
        public string EndgenerateReportSQL(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        public void generateReportSQLAsync(ReportRef reportRef, ReportParams reportParams, string sessionID) {
            this.generateReportSQLAsync(reportRef, reportParams, sessionID, null);
        }
        
        public void generateReportSQLAsync(ReportRef reportRef, ReportParams reportParams, string sessionID, object userState) {
            if ((this.generateReportSQLOperationCompleted == null)) {
                this.generateReportSQLOperationCompleted = new System.Threading.SendOrPostCallback(this.OngenerateReportSQLOperationCompleted);
            }
            this.InvokeAsync("generateReportSQL", new object[] {
                        reportRef,
                        reportParams,
                        sessionID}, this.generateReportSQLOperationCompleted, userState);
        }
        
        private void OngenerateReportSQLOperationCompleted(object arg) {
            if ((this.generateReportSQLCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.generateReportSQLCompleted(this, new generateReportSQLCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#applyReportDefaults", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="applyReportDefaultsResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("reportXml")]
        public string applyReportDefaults(ReportRef reportRefs, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("applyReportDefaults", new object[] {
                        reportRefs,
                        sessionID});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginapplyReportDefaults(ReportRef reportRefs, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("applyReportDefaults", new object[] {
                        reportRefs,
                        sessionID}, callback, asyncState);
        }
        
        public string EndapplyReportDefaults(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        public void applyReportDefaultsAsync(ReportRef reportRefs, string sessionID) {
            this.applyReportDefaultsAsync(reportRefs, sessionID, null);
        }
        
        public void applyReportDefaultsAsync(ReportRef reportRefs, string sessionID, object userState) {
            if ((this.applyReportDefaultsOperationCompleted == null)) {
                this.applyReportDefaultsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnapplyReportDefaultsOperationCompleted);
            }
            this.InvokeAsync("applyReportDefaults", new object[] {
                        reportRefs,
                        sessionID}, this.applyReportDefaultsOperationCompleted, userState);
        }
        
        private void OnapplyReportDefaultsOperationCompleted(object arg) {
            if ((this.applyReportDefaultsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.applyReportDefaultsCompleted(this, new applyReportDefaultsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getReportElements", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="getReportElementsResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("parameters", IsNullable=false)]
        [return: System.Xml.Serialization.XmlArrayAttribute("parameterADF", IsNullable=true)]
        public ReportADFParameter[] getReportElements(string path, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("getReportElements", new object[] {
                        path,
                        sessionID});
            return ((ReportADFParameter[])(results[0]));
        }
        
        public System.IAsyncResult BegingetReportElements(string path, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getReportElements", new object[] {
                        path,
                        sessionID}, callback, asyncState);
        }
        
        public ReportADFParameter[] EndgetReportElements(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ReportADFParameter[])(results[0]));
        }
        
        public void getReportElementsAsync(string path, string sessionID) {
            this.getReportElementsAsync(path, sessionID, null);
        }
        
        public void getReportElementsAsync(string path, string sessionID, object userState) {
            if ((this.getReportElementsOperationCompleted == null)) {
                this.getReportElementsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetReportElementsOperationCompleted);
            }
            this.InvokeAsync("getReportElements", new object[] {
                        path,
                        sessionID}, this.getReportElementsOperationCompleted, userState);
        }
        
        private void OngetReportElementsOperationCompleted(object arg) {
            if ((this.getReportElementsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getReportElementsCompleted(this, new getReportElementsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getPromptElements", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="getPromptElementsResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("promptsObj", IsNullable=true)]
        public PromptsObjectModel getPromptElements(ReportRef promptRef, string viewState, string viewID, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string portalPath, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string page, [System.Xml.Serialization.XmlElementAttribute("optionalParams")] NameValuePair[] optionalParams, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("getPromptElements", new object[] {
                        promptRef,
                        viewState,
                        viewID,
                        portalPath,
                        page,
                        optionalParams,
                        sessionID});
            return ((PromptsObjectModel)(results[0]));
        }
        
        public System.IAsyncResult BegingetPromptElements(ReportRef promptRef, string viewState, string viewID, string portalPath, string page, NameValuePair[] optionalParams, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getPromptElements", new object[] {
                        promptRef,
                        viewState,
                        viewID,
                        portalPath,
                        page,
                        optionalParams,
                        sessionID}, callback, asyncState);
        }
        
        public PromptsObjectModel EndgetPromptElements(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((PromptsObjectModel)(results[0]));
        }
        
        public void getPromptElementsAsync(ReportRef promptRef, string viewState, string viewID, string portalPath, string page, NameValuePair[] optionalParams, string sessionID) {
            this.getPromptElementsAsync(promptRef, viewState, viewID, portalPath, page, optionalParams, sessionID, null);
        }
        
        public void getPromptElementsAsync(ReportRef promptRef, string viewState, string viewID, string portalPath, string page, NameValuePair[] optionalParams, string sessionID, object userState) {
            if ((this.getPromptElementsOperationCompleted == null)) {
                this.getPromptElementsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetPromptElementsOperationCompleted);
            }
            this.InvokeAsync("getPromptElements", new object[] {
                        promptRef,
                        viewState,
                        viewID,
                        portalPath,
                        page,
                        optionalParams,
                        sessionID}, this.getPromptElementsOperationCompleted, userState);
        }
        
        private void OngetPromptElementsOperationCompleted(object arg) {
            if ((this.getPromptElementsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getPromptElementsCompleted(this, new getPromptElementsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getReportColumns", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="getReportColumnsResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("columns")]
        public ReportColumn[] getReportColumns(ReportRef reportRef, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("getReportColumns", new object[] {
                        reportRef,
                        sessionID});
            return ((ReportColumn[])(results[0]));
        }
        
        public System.IAsyncResult BegingetReportColumns(ReportRef reportRef, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getReportColumns", new object[] {
                        reportRef,
                        sessionID}, callback, asyncState);
        }
        
        public ReportColumn[] EndgetReportColumns(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ReportColumn[])(results[0]));
        }
        
        public void getReportColumnsAsync(ReportRef reportRef, string sessionID) {
            this.getReportColumnsAsync(reportRef, sessionID, null);
        }
        
        public void getReportColumnsAsync(ReportRef reportRef, string sessionID, object userState) {
            if ((this.getReportColumnsOperationCompleted == null)) {
                this.getReportColumnsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetReportColumnsOperationCompleted);
            }
            this.InvokeAsync("getReportColumns", new object[] {
                        reportRef,
                        sessionID}, this.getReportColumnsOperationCompleted, userState);
        }
        
        private void OngetReportColumnsOperationCompleted(object arg) {
            if ((this.getReportColumnsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getReportColumnsCompleted(this, new getReportColumnsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
