namespace Selvivik.Data.Service_12C {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ConditionService", Namespace="urn://oracle.bi.webservices/v12")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AssessmentOverrideStatus))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AnnotationStatus))]
    public class ConditionService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback evaluateConditionOperationCompleted;
        
        private System.Threading.SendOrPostCallback evaluateInlineConditionOperationCompleted;
        
        private System.Threading.SendOrPostCallback getConditionCustomizableReportElementsOperationCompleted;
        
        public ConditionService(string url) {
            this.Url = url + "?SoapImpl=conditionService";
        }
        
        public event evaluateConditionCompletedEventHandler evaluateConditionCompleted;
        
        public event evaluateInlineConditionCompletedEventHandler evaluateInlineConditionCompleted;
        
        public event getConditionCustomizableReportElementsCompletedEventHandler getConditionCustomizableReportElementsCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#evaluateCondition", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="evaluateConditionResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("conditionIsTrue")]
        public bool evaluateCondition(string path, [System.Xml.Serialization.XmlElementAttribute("reportCustomizationParameters")] string[] reportCustomizationParameters, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("evaluateCondition", new object[] {
                        path,
                        reportCustomizationParameters,
                        sessionID});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginevaluateCondition(string path, string[] reportCustomizationParameters, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("evaluateCondition", new object[] {
                        path,
                        reportCustomizationParameters,
                        sessionID}, callback, asyncState);
        }
        
        public bool EndevaluateCondition(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void evaluateConditionAsync(string path, string[] reportCustomizationParameters, string sessionID) {
            this.evaluateConditionAsync(path, reportCustomizationParameters, sessionID, null);
        }
        
        public void evaluateConditionAsync(string path, string[] reportCustomizationParameters, string sessionID, object userState) {
            if ((this.evaluateConditionOperationCompleted == null)) {
                this.evaluateConditionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnevaluateConditionOperationCompleted);
            }
            this.InvokeAsync("evaluateCondition", new object[] {
                        path,
                        reportCustomizationParameters,
                        sessionID}, this.evaluateConditionOperationCompleted, userState);
        }
        
        private void OnevaluateConditionOperationCompleted(object arg) {
            if ((this.evaluateConditionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.evaluateConditionCompleted(this, new evaluateConditionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#evaluateInlineCondition", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="evaluateInlineConditionResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("conditionIsTrue")]
        public bool evaluateInlineCondition(string conditionXML, [System.Xml.Serialization.XmlElementAttribute("reportCustomizationParameters")] string[] reportCustomizationParameters, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("evaluateInlineCondition", new object[] {
                        conditionXML,
                        reportCustomizationParameters,
                        sessionID});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginevaluateInlineCondition(string conditionXML, string[] reportCustomizationParameters, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("evaluateInlineCondition", new object[] {
                        conditionXML,
                        reportCustomizationParameters,
                        sessionID}, callback, asyncState);
        }
        
        public bool EndevaluateInlineCondition(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void evaluateInlineConditionAsync(string conditionXML, string[] reportCustomizationParameters, string sessionID) {
            this.evaluateInlineConditionAsync(conditionXML, reportCustomizationParameters, sessionID, null);
        }
        
        public void evaluateInlineConditionAsync(string conditionXML, string[] reportCustomizationParameters, string sessionID, object userState) {
            if ((this.evaluateInlineConditionOperationCompleted == null)) {
                this.evaluateInlineConditionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnevaluateInlineConditionOperationCompleted);
            }
            this.InvokeAsync("evaluateInlineCondition", new object[] {
                        conditionXML,
                        reportCustomizationParameters,
                        sessionID}, this.evaluateInlineConditionOperationCompleted, userState);
        }
        
        private void OnevaluateInlineConditionOperationCompleted(object arg) {
            if ((this.evaluateInlineConditionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.evaluateInlineConditionCompleted(this, new evaluateInlineConditionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getConditionCustomizableReportElements", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="getConditionCustomizableReportElementsResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("customizableElement")]
        public string[] getConditionCustomizableReportElements(string path, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("getConditionCustomizableReportElements", new object[] {
                        path,
                        sessionID});
            return ((string[])(results[0]));
        }
        
        public System.IAsyncResult BegingetConditionCustomizableReportElements(string path, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getConditionCustomizableReportElements", new object[] {
                        path,
                        sessionID}, callback, asyncState);
        }
        
        public string[] EndgetConditionCustomizableReportElements(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string[])(results[0]));
        }
        
        public void getConditionCustomizableReportElementsAsync(string path, string sessionID) {
            this.getConditionCustomizableReportElementsAsync(path, sessionID, null);
        }
        
        public void getConditionCustomizableReportElementsAsync(string path, string sessionID, object userState) {
            if ((this.getConditionCustomizableReportElementsOperationCompleted == null)) {
                this.getConditionCustomizableReportElementsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetConditionCustomizableReportElementsOperationCompleted);
            }
            this.InvokeAsync("getConditionCustomizableReportElements", new object[] {
                        path,
                        sessionID}, this.getConditionCustomizableReportElementsOperationCompleted, userState);
        }
        
        private void OngetConditionCustomizableReportElementsOperationCompleted(object arg) {
            if ((this.getConditionCustomizableReportElementsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getConditionCustomizableReportElementsCompleted(this, new getConditionCustomizableReportElementsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
