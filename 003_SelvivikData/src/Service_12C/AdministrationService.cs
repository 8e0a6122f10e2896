namespace Selvivik.Data.Service_12C {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="AdministrationService", Namespace="urn://oracle.bi.webservices/v12")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AnnotationStatus))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AssessmentOverrideStatus))]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    public class AdministrationService : System.Web.Services.Protocols.SoapHttpClientProtocol {

        public AdministrationService(string url) {
			this.Url = url + "?SoapImpl=administrationService";
		}

        private System.Threading.SendOrPostCallback reloadLogConfigurationOperationCompleted;

        private System.Threading.SendOrPostCallback updateCSPWhitelistOperationCompleted;

        private System.Threading.SendOrPostCallback getCSPWhitelistOperationCompleted;

        private System.Threading.SendOrPostCallback deleteCSPWhitelistOperationCompleted;
        
        public event reloadLogConfigurationCompletedEventHandler reloadLogConfigurationCompleted;

        public event updateCSPWhitelistCompletedEventHandler updateCSPWhitelistCompleted;

        public event getCSPWhitelistCompletedEventHandler getCSPWhitelistCompleted;

        public event deleteCSPWhitelistCompletedEventHandler deleteCSPWhitelistCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#reloadLogConfiguration", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="reloadLogConfigurationResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void reloadLogConfiguration([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<LogReloadLevel> logLevel, LogReloadDomain domain, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string id, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
			this.Invoke("reloadLogConfiguration", new object[] {
						logLevel,
						domain,
						id,
						sessionID});
		}


        public System.IAsyncResult BeginreloadLogConfiguration(System.Nullable<LogReloadLevel> logLevel, LogReloadDomain domain, string id, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("reloadLogConfiguration", new object[] {
                        logLevel,
                        domain,
                        id,
                        sessionID}, callback, asyncState);
        }

        public void EndreloadLogConfiguration(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void reloadLogConfigurationAsync(System.Nullable<LogReloadLevel> logLevel, LogReloadDomain domain, string id, string sessionID) {
            this.reloadLogConfigurationAsync(logLevel, domain, id, sessionID, null);
        }
        
        public void reloadLogConfigurationAsync(System.Nullable<LogReloadLevel> logLevel, LogReloadDomain domain, string id, string sessionID, object userState) {
            if ((this.reloadLogConfigurationOperationCompleted == null)) {
                this.reloadLogConfigurationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnreloadLogConfigurationOperationCompleted);
            }
            this.InvokeAsync("reloadLogConfiguration", new object[] {
                        logLevel,
                        domain,
                        id,
                        sessionID}, this.reloadLogConfigurationOperationCompleted, userState);
        }
        
        private void OnreloadLogConfigurationOperationCompleted(object arg) {
            if ((this.reloadLogConfigurationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.reloadLogConfigurationCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#updateCSPWhitelist", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="updateCSPWhitelistResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void updateCSPWhitelist(string cspWhitelistXml, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            this.Invoke("updateCSPWhitelist", new object[] {
                        cspWhitelistXml,
                        sessionID});
        }
        
        public System.IAsyncResult BeginupdateCSPWhitelist(string cspWhitelistXml, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("updateCSPWhitelist", new object[] {
                        cspWhitelistXml,
                        sessionID}, callback, asyncState);
        }
        
        public void EndupdateCSPWhitelist(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void updateCSPWhitelistAsync(string cspWhitelistXml, string sessionID) {
            this.updateCSPWhitelistAsync(cspWhitelistXml, sessionID, null);
        }
        
        public void updateCSPWhitelistAsync(string cspWhitelistXml, string sessionID, object userState) {
            if ((this.updateCSPWhitelistOperationCompleted == null)) {
                this.updateCSPWhitelistOperationCompleted = new System.Threading.SendOrPostCallback(this.OnupdateCSPWhitelistOperationCompleted);
            }
            this.InvokeAsync("updateCSPWhitelist", new object[] {
                        cspWhitelistXml,
                        sessionID}, this.updateCSPWhitelistOperationCompleted, userState);
        }
        
        private void OnupdateCSPWhitelistOperationCompleted(object arg) {
            if ((this.updateCSPWhitelistCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.updateCSPWhitelistCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getCSPWhitelist", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="getCSPWhitelistResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("resultXml", IsNullable=true)]
        public string getCSPWhitelist([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("getCSPWhitelist", new object[] {
                        sessionID});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BegingetCSPWhitelist(string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getCSPWhitelist", new object[] {
                        sessionID}, callback, asyncState);
        }
        
        public string EndgetCSPWhitelist(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        public void getCSPWhitelistAsync(string sessionID) {
            this.getCSPWhitelistAsync(sessionID, null);
        }
        
        public void getCSPWhitelistAsync(string sessionID, object userState) {
            if ((this.getCSPWhitelistOperationCompleted == null)) {
                this.getCSPWhitelistOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetCSPWhitelistOperationCompleted);
            }
            this.InvokeAsync("getCSPWhitelist", new object[] {
                        sessionID}, this.getCSPWhitelistOperationCompleted, userState);
        }
        
        private void OngetCSPWhitelistOperationCompleted(object arg) {
            if ((this.getCSPWhitelistCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getCSPWhitelistCompleted(this, new getCSPWhitelistCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#deleteCSPWhitelist", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="deleteCSPWhitelistResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void deleteCSPWhitelist([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            this.Invoke("deleteCSPWhitelist", new object[] {
                        sessionID});
        }
        
        public System.IAsyncResult BegindeleteCSPWhitelist(string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("deleteCSPWhitelist", new object[] {
                        sessionID}, callback, asyncState);
        }
        
        public void EnddeleteCSPWhitelist(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void deleteCSPWhitelistAsync(string sessionID) {
            this.deleteCSPWhitelistAsync(sessionID, null);
        }
        
        public void deleteCSPWhitelistAsync(string sessionID, object userState) {
            if ((this.deleteCSPWhitelistOperationCompleted == null)) {
                this.deleteCSPWhitelistOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeleteCSPWhitelistOperationCompleted);
            }
            this.InvokeAsync("deleteCSPWhitelist", new object[] {
                        sessionID}, this.deleteCSPWhitelistOperationCompleted, userState);
        }
        
        private void OndeleteCSPWhitelistOperationCompleted(object arg) {
            if ((this.deleteCSPWhitelistCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.deleteCSPWhitelistCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
