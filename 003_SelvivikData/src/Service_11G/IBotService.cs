namespace Selvivik.Data.Service_11G {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="IBotService", Namespace="urn://oracle.bi.webservices/v6")]
    public class IBotService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback executeIBotNowOperationCompleted;
        
        private System.Threading.SendOrPostCallback writeIBotOperationCompleted;
        
        private System.Threading.SendOrPostCallback subscribeOperationCompleted;
        
        private System.Threading.SendOrPostCallback unsubscribeOperationCompleted;
        
        private System.Threading.SendOrPostCallback moveIBotOperationCompleted;
        
        private System.Threading.SendOrPostCallback deleteIBotOperationCompleted;
        
        private System.Threading.SendOrPostCallback sendMessageOperationCompleted;
        
        /// <remarks/>
        public IBotService(string url) {
            this.Url = url + "?SoapImpl=ibotService";
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#writeIBot", RequestNamespace="urn://oracle.bi.webservices/v6", ResponseElementName="writeIBotResult", ResponseNamespace="urn://oracle.bi.webservices/v6", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: global::System.Xml.Serialization.XmlElementAttribute("jobID")]
        public int writeIBot(CatalogObject obj, string path, bool resolveLinks, bool allowOverwrite, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("writeIBot", new object[] {
                        obj,
                        path,
                        resolveLinks,
                        allowOverwrite,
                        sessionID});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginwriteIBot(CatalogObject obj, string path, bool resolveLinks, bool allowOverwrite, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("writeIBot", new object[] {
                        obj,
                        path,
                        resolveLinks,
                        allowOverwrite,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndwriteIBot(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public event writeIBotCompletedEventHandler writeIBotCompleted;
        
        /// <remarks/>
        public void writeIBotAsync(CatalogObject obj, string path, bool resolveLinks, bool allowOverwrite, string sessionID) {
            this.writeIBotAsync(obj, path, resolveLinks, allowOverwrite, sessionID, null);
        }
        
        /// <remarks/>
        public void writeIBotAsync(CatalogObject obj, string path, bool resolveLinks, bool allowOverwrite, string sessionID, object userState) {
            if ((this.writeIBotOperationCompleted == null)) {
                this.writeIBotOperationCompleted = new System.Threading.SendOrPostCallback(this.OnwriteIBotOperationCompleted);
            }
            this.InvokeAsync("writeIBot", new object[] {
                        obj,
                        path,
                        resolveLinks,
                        allowOverwrite,
                        sessionID}, this.writeIBotOperationCompleted, userState);
        }
        
        private void OnwriteIBotOperationCompleted(object arg) {
            if ((this.writeIBotCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.writeIBotCompleted(this, new writeIBotCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#executeIBotNow", RequestNamespace="urn://oracle.bi.webservices/v6", ResponseElementName="executeIBotNowResult", ResponseNamespace="urn://oracle.bi.webservices/v6", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void executeIBotNow(string path, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            this.Invoke("executeIBotNow", new object[] {
                        path,
                        sessionID});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginexecuteIBotNow(string path, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("executeIBotNow", new object[] {
                        path,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndexecuteIBotNow(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public event executeIBotNowCompletedEventHandler executeIBotNowCompleted;
        
        /// <remarks/>
        public void executeIBotNowAsync(string path, string sessionID) {
            this.executeIBotNowAsync(path, sessionID, null);
        }
        
        /// <remarks/>
        public void executeIBotNowAsync(string path, string sessionID, object userState) {
            if ((this.executeIBotNowOperationCompleted == null)) {
                this.executeIBotNowOperationCompleted = new System.Threading.SendOrPostCallback(this.OnexecuteIBotNowOperationCompleted);
            }
            this.InvokeAsync("executeIBotNow", new object[] {
                        path,
                        sessionID}, this.executeIBotNowOperationCompleted, userState);
        }
        
        private void OnexecuteIBotNowOperationCompleted(object arg) {
            if ((this.executeIBotNowCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.executeIBotNowCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#subscribe", RequestNamespace="urn://oracle.bi.webservices/v6", ResponseElementName="subscribeResult", ResponseNamespace="urn://oracle.bi.webservices/v6", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void subscribe(string path, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string customizationXml, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            this.Invoke("subscribe", new object[] {
                        path,
                        customizationXml,
                        sessionID});
        }
        
        /// <remarks/>
        public System.IAsyncResult Beginsubscribe(string path, string customizationXml, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("subscribe", new object[] {
                        path,
                        customizationXml,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void Endsubscribe(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public event subscribeCompletedEventHandler subscribeCompleted;
        
        /// <remarks/>
        public void subscribeAsync(string path, string customizationXml, string sessionID) {
            this.subscribeAsync(path, customizationXml, sessionID, null);
        }
        
        /// <remarks/>
        public void subscribeAsync(string path, string customizationXml, string sessionID, object userState) {
            if ((this.subscribeOperationCompleted == null)) {
                this.subscribeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsubscribeOperationCompleted);
            }
            this.InvokeAsync("subscribe", new object[] {
                        path,
                        customizationXml,
                        sessionID}, this.subscribeOperationCompleted, userState);
        }
        
        private void OnsubscribeOperationCompleted(object arg) {
            if ((this.subscribeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.subscribeCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#unsubscribe", RequestNamespace="urn://oracle.bi.webservices/v6", ResponseElementName="unsubscribeResult", ResponseNamespace="urn://oracle.bi.webservices/v6", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void unsubscribe(string path, string sessionID) {
            this.Invoke("unsubscribe", new object[] {
                        path,
                        sessionID});
        }
        
        /// <remarks/>
        public System.IAsyncResult Beginunsubscribe(string path, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("unsubscribe", new object[] {
                        path,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void Endunsubscribe(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public event unsubscribeCompletedEventHandler unsubscribeCompleted;
        
        /// <remarks/>
        public void unsubscribeAsync(string path, string sessionID) {
            this.unsubscribeAsync(path, sessionID, null);
        }
        
        /// <remarks/>
        public void unsubscribeAsync(string path, string sessionID, object userState) {
            if ((this.unsubscribeOperationCompleted == null)) {
                this.unsubscribeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnunsubscribeOperationCompleted);
            }
            this.InvokeAsync("unsubscribe", new object[] {
                        path,
                        sessionID}, this.unsubscribeOperationCompleted, userState);
        }
        
        private void OnunsubscribeOperationCompleted(object arg) {
            if ((this.unsubscribeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.unsubscribeCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#moveIBot", RequestNamespace="urn://oracle.bi.webservices/v6", ResponseElementName="moveIBotResult", ResponseNamespace="urn://oracle.bi.webservices/v6", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void moveIBot(string fromPath, string toPath, bool resolveLinks, bool allowOverwrite, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            this.Invoke("moveIBot", new object[] {
                        fromPath,
                        toPath,
                        resolveLinks,
                        allowOverwrite,
                        sessionID});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginmoveIBot(string fromPath, string toPath, bool resolveLinks, bool allowOverwrite, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("moveIBot", new object[] {
                        fromPath,
                        toPath,
                        resolveLinks,
                        allowOverwrite,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndmoveIBot(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public event moveIBotCompletedEventHandler moveIBotCompleted;
        
        /// <remarks/>
        public void moveIBotAsync(string fromPath, string toPath, bool resolveLinks, bool allowOverwrite, string sessionID) {
            this.moveIBotAsync(fromPath, toPath, resolveLinks, allowOverwrite, sessionID, null);
        }
        
        /// <remarks/>
        public void moveIBotAsync(string fromPath, string toPath, bool resolveLinks, bool allowOverwrite, string sessionID, object userState) {
            if ((this.moveIBotOperationCompleted == null)) {
                this.moveIBotOperationCompleted = new System.Threading.SendOrPostCallback(this.OnmoveIBotOperationCompleted);
            }
            this.InvokeAsync("moveIBot", new object[] {
                        fromPath,
                        toPath,
                        resolveLinks,
                        allowOverwrite,
                        sessionID}, this.moveIBotOperationCompleted, userState);
        }
        
        private void OnmoveIBotOperationCompleted(object arg) {
            if ((this.moveIBotCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.moveIBotCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#deleteIBot", RequestNamespace="urn://oracle.bi.webservices/v6", ResponseElementName="deleteIBotResult", ResponseNamespace="urn://oracle.bi.webservices/v6", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void deleteIBot(string path, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            this.Invoke("deleteIBot", new object[] {
                        path,
                        sessionID});
        }
        
        /// <remarks/>
        public System.IAsyncResult BegindeleteIBot(string path, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("deleteIBot", new object[] {
                        path,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EnddeleteIBot(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public event deleteIBotCompletedEventHandler deleteIBotCompleted;
        
        /// <remarks/>
        public void deleteIBotAsync(string path, string sessionID) {
            this.deleteIBotAsync(path, sessionID, null);
        }
        
        /// <remarks/>
        public void deleteIBotAsync(string path, string sessionID, object userState) {
            if ((this.deleteIBotOperationCompleted == null)) {
                this.deleteIBotOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeleteIBotOperationCompleted);
            }
            this.InvokeAsync("deleteIBot", new object[] {
                        path,
                        sessionID}, this.deleteIBotOperationCompleted, userState);
        }
        
        private void OndeleteIBotOperationCompleted(object arg) {
            if ((this.deleteIBotCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.deleteIBotCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#sendMessage", RequestNamespace="urn://oracle.bi.webservices/v6", ResponseElementName="sendMessageResult", ResponseNamespace="urn://oracle.bi.webservices/v6", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: global::System.Xml.Serialization.XmlElementAttribute("status")]
        public string sendMessage([System.Xml.Serialization.XmlElementAttribute("recipient")] string[] recipient, [System.Xml.Serialization.XmlElementAttribute("group")] string[] group, string subject, string body, string priority, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("sendMessage", new object[] {
                        recipient,
                        group,
                        subject,
                        body,
                        priority,
                        sessionID});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginsendMessage(string[] recipient, string[] group, string subject, string body, string priority, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("sendMessage", new object[] {
                        recipient,
                        group,
                        subject,
                        body,
                        priority,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndsendMessage(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public event sendMessageCompletedEventHandler sendMessageCompleted;
        
        /// <remarks/>
        public void sendMessageAsync(string[] recipient, string[] group, string subject, string body, string priority, string sessionID) {
            this.sendMessageAsync(recipient, group, subject, body, priority, sessionID, null);
        }
        
        /// <remarks/>
        public void sendMessageAsync(string[] recipient, string[] group, string subject, string body, string priority, string sessionID, object userState) {
            if ((this.sendMessageOperationCompleted == null)) {
                this.sendMessageOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsendMessageOperationCompleted);
            }
            this.InvokeAsync("sendMessage", new object[] {
                        recipient,
                        group,
                        subject,
                        body,
                        priority,
                        sessionID}, this.sendMessageOperationCompleted, userState);
        }
        
        private void OnsendMessageOperationCompleted(object arg) {
            if ((this.sendMessageCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.sendMessageCompleted(this, new sendMessageCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
