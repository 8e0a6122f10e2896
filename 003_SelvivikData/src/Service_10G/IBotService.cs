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
    [System.Web.Services.WebServiceBindingAttribute(Name="IBotService", Namespace="com.siebel.analytics.web/soap/v5")]
    public class IBotService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback executeIBotNowOperationCompleted;
        
        private executeIBotNowCompletedEventHandler executeIBotNowCompletedEventHandlerPrivate;
        
        /// <remarks/>
        public IBotService(string url) {
            this.Url = url + "?SoapImpl=ibotService";
        }
        
        /// <remarks/>
        public event executeIBotNowCompletedEventHandler executeIBotNowCompleted {
            add {
                executeIBotNowCompletedEventHandler inv = executeIBotNowCompletedEventHandlerPrivate;
                executeIBotNowCompletedEventHandler prev;
                do {
                    prev = inv;
                    executeIBotNowCompletedEventHandler next = (executeIBotNowCompletedEventHandler)Delegate.Combine(prev, value);
                    inv = System.Threading.Interlocked.CompareExchange(ref executeIBotNowCompletedEventHandlerPrivate, next, prev);
                } while (!ReferenceEquals(inv, prev));
            }
            remove {
                executeIBotNowCompletedEventHandler inv = executeIBotNowCompletedEventHandlerPrivate;
                executeIBotNowCompletedEventHandler prev;
                do {
                    prev = inv;
                    executeIBotNowCompletedEventHandler next = (executeIBotNowCompletedEventHandler)Delegate.Remove(prev, value);
                    inv = System.Threading.Interlocked.CompareExchange(ref executeIBotNowCompletedEventHandlerPrivate, next, prev);
                } while (!ReferenceEquals(inv, prev));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#executeIBotNow", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="executeIBotNowResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void executeIBotNow(string path, string sessionID) {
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
            if ((this.executeIBotNowCompletedEventHandlerPrivate != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.executeIBotNowCompletedEventHandlerPrivate(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
