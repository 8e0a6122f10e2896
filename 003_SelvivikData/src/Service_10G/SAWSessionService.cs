using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace Selvivik.Data.Service_10G
{
    /// <remarks/>
    [GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [WebServiceBinding(Name="SAWSessionService", Namespace="com.siebel.analytics.web/soap/v5")]
    public class SAWSessionService : SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback logonOperationCompleted;
        
        private System.Threading.SendOrPostCallback logonexOperationCompleted;
        
        private System.Threading.SendOrPostCallback logoffOperationCompleted;
        
        private System.Threading.SendOrPostCallback keepAliveOperationCompleted;
        
        private System.Threading.SendOrPostCallback getCurUserOperationCompleted;
        
        private System.Threading.SendOrPostCallback getSessionEnvironmentOperationCompleted;
        
        private System.Threading.SendOrPostCallback impersonateOperationCompleted;
        
        private System.Threading.SendOrPostCallback impersonateexOperationCompleted;
        
        /// <remarks/>
        public SAWSessionService(string url) {
            this.Url = url + "?SoapImpl=nQSessionService";
        }
        
        /// <remarks/>
        public event logonCompletedEventHandler logonCompleted;
        
        /// <remarks/>
        public event logonexCompletedEventHandler logonexCompleted;
        
        /// <remarks/>
        public event logoffCompletedEventHandler logoffCompleted;
        
        /// <remarks/>
        public event keepAliveCompletedEventHandler keepAliveCompleted;
        
        /// <remarks/>
        public event getCurUserCompletedEventHandler getCurUserCompleted;
        
        /// <remarks/>
        public event getSessionEnvironmentCompletedEventHandler getSessionEnvironmentCompleted;
        
        /// <remarks/>
        public event impersonateCompletedEventHandler impersonateCompleted;
        
        /// <remarks/>
        public event impersonateexCompletedEventHandler impersonateexCompleted;
        
        /// <remarks/>
        [SoapDocumentMethod("#logon", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="logonResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElement("sessionID")]
        public string logon([XmlElement(IsNullable=true)] string name, [XmlElement(IsNullable=true)] string password) {
            object[] results = this.Invoke("logon", new object[] {
                        name,
                        password});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult Beginlogon(string name, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("logon", new object[] {
                        name,
                        password}, callback, asyncState);
        }
        
        /// <remarks/>
        public string Endlogon(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void logonAsync(string name, string password) {
            this.logonAsync(name, password, null);
        }
        
        /// <remarks/>
        public void logonAsync(string name, string password, object userState) {
            if ((this.logonOperationCompleted == null)) {
                this.logonOperationCompleted = new System.Threading.SendOrPostCallback(this.OnlogonOperationCompleted);
            }
            this.InvokeAsync("logon", new object[] {
                        name,
                        password}, this.logonOperationCompleted, userState);
        }
        
        private void OnlogonOperationCompleted(object arg) {
            if ((this.logonCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.logonCompleted(this, new logonCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [SoapDocumentMethod("#logonex", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="logonexResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElement("return")]
        public AuthResult logonex([XmlElement(IsNullable=true)] string name, [XmlElement(IsNullable=true)] string password, [XmlElement(IsNullable=true)] SAWSessionParameters sessionparams) {
            object[] results = this.Invoke("logonex", new object[] {
                        name,
                        password,
                        sessionparams});
            return ((AuthResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult Beginlogonex(string name, string password, SAWSessionParameters sessionparams, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("logonex", new object[] {
                        name,
                        password,
                        sessionparams}, callback, asyncState);
        }
        
        /// <remarks/>
        public AuthResult Endlogonex(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((AuthResult)(results[0]));
        }
        
        /// <remarks/>
        public void logonexAsync(string name, string password, SAWSessionParameters sessionparams) {
            this.logonexAsync(name, password, sessionparams, null);
        }
        
        /// <remarks/>
        public void logonexAsync(string name, string password, SAWSessionParameters sessionparams, object userState) {
            if ((this.logonexOperationCompleted == null)) {
                this.logonexOperationCompleted = new System.Threading.SendOrPostCallback(this.OnlogonexOperationCompleted);
            }
            this.InvokeAsync("logonex", new object[] {
                        name,
                        password,
                        sessionparams}, this.logonexOperationCompleted, userState);
        }
        
        private void OnlogonexOperationCompleted(object arg) {
            if ((this.logonexCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.logonexCompleted(this, new logonexCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [SoapDocumentMethod("#logoff", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="logoffResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void logoff(string sessionID) {
            this.Invoke("logoff", new object[] {
                        sessionID});
        }
        
        /// <remarks/>
        public System.IAsyncResult Beginlogoff(string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("logoff", new object[] {
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void Endlogoff(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void logoffAsync(string sessionID) {
            this.logoffAsync(sessionID, null);
        }
        
        /// <remarks/>
        public void logoffAsync(string sessionID, object userState) {
            if ((this.logoffOperationCompleted == null)) {
                this.logoffOperationCompleted = new System.Threading.SendOrPostCallback(this.OnlogoffOperationCompleted);
            }
            this.InvokeAsync("logoff", new object[] {
                        sessionID}, this.logoffOperationCompleted, userState);
        }
        
        private void OnlogoffOperationCompleted(object arg) {
            if ((this.logoffCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.logoffCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [SoapDocumentMethod("#keepAlive", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="keepAliveResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void keepAlive([XmlElement("sessionID")] string[] sessionID) {
            this.Invoke("keepAlive", new object[] {
                        sessionID});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginkeepAlive(string[] sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("keepAlive", new object[] {
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndkeepAlive(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void keepAliveAsync(string[] sessionID) {
            this.keepAliveAsync(sessionID, null);
        }
        
        /// <remarks/>
        public void keepAliveAsync(string[] sessionID, object userState) {
            if ((this.keepAliveOperationCompleted == null)) {
                this.keepAliveOperationCompleted = new System.Threading.SendOrPostCallback(this.OnkeepAliveOperationCompleted);
            }
            this.InvokeAsync("keepAlive", new object[] {
                        sessionID}, this.keepAliveOperationCompleted, userState);
        }
        
        private void OnkeepAliveOperationCompleted(object arg) {
            if ((this.keepAliveCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.keepAliveCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [SoapDocumentMethod("#getCurUser", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="getCurUserResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElement("return")]
        public string getCurUser(string sessionID) {
            object[] results = this.Invoke("getCurUser", new object[] {
                        sessionID});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetCurUser(string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getCurUser", new object[] {
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndgetCurUser(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void getCurUserAsync(string sessionID) {
            this.getCurUserAsync(sessionID, null);
        }
        
        /// <remarks/>
        public void getCurUserAsync(string sessionID, object userState) {
            if ((this.getCurUserOperationCompleted == null)) {
                this.getCurUserOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetCurUserOperationCompleted);
            }
            this.InvokeAsync("getCurUser", new object[] {
                        sessionID}, this.getCurUserOperationCompleted, userState);
        }
        
        private void OngetCurUserOperationCompleted(object arg) {
            if ((this.getCurUserCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getCurUserCompleted(this, new getCurUserCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [SoapDocumentMethod("#getSessionEnvironment", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="getSessionEnvironmentResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElement("return")]
        public SessionEnvironment getSessionEnvironment(string sessionID) {
            object[] results = this.Invoke("getSessionEnvironment", new object[] {
                        sessionID});
            return ((SessionEnvironment)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetSessionEnvironment(string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getSessionEnvironment", new object[] {
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public SessionEnvironment EndgetSessionEnvironment(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((SessionEnvironment)(results[0]));
        }
        
        /// <remarks/>
        public void getSessionEnvironmentAsync(string sessionID) {
            this.getSessionEnvironmentAsync(sessionID, null);
        }
        
        /// <remarks/>
        public void getSessionEnvironmentAsync(string sessionID, object userState) {
            if ((this.getSessionEnvironmentOperationCompleted == null)) {
                this.getSessionEnvironmentOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetSessionEnvironmentOperationCompleted);
            }
            this.InvokeAsync("getSessionEnvironment", new object[] {
                        sessionID}, this.getSessionEnvironmentOperationCompleted, userState);
        }
        
        private void OngetSessionEnvironmentOperationCompleted(object arg) {
            if ((this.getSessionEnvironmentCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getSessionEnvironmentCompleted(this, new getSessionEnvironmentCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [SoapDocumentMethod("#impersonate", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="impersonateResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElement("sessionID")]
        public string impersonate([XmlElement(IsNullable=true)] string name, [XmlElement(IsNullable=true)] string password, [XmlElement(IsNullable=true)] string impersonateID) {
            object[] results = this.Invoke("impersonate", new object[] {
                        name,
                        password,
                        impersonateID});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult Beginimpersonate(string name, string password, string impersonateID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("impersonate", new object[] {
                        name,
                        password,
                        impersonateID}, callback, asyncState);
        }
        
        /// <remarks/>
        public string Endimpersonate(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void impersonateAsync(string name, string password, string impersonateID) {
            this.impersonateAsync(name, password, impersonateID, null);
        }
        
        /// <remarks/>
        public void impersonateAsync(string name, string password, string impersonateID, object userState) {
            if ((this.impersonateOperationCompleted == null)) {
                this.impersonateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnimpersonateOperationCompleted);
            }
            this.InvokeAsync("impersonate", new object[] {
                        name,
                        password,
                        impersonateID}, this.impersonateOperationCompleted, userState);
        }
        
        private void OnimpersonateOperationCompleted(object arg) {
            if ((this.impersonateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.impersonateCompleted(this, new impersonateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [SoapDocumentMethod("#impersonateex", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="impersonateexResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElement("return")]
        public AuthResult impersonateex(string name, string password, string impersonateID, [XmlElement(IsNullable=true)] SAWSessionParameters sessionparams) {
            object[] results = this.Invoke("impersonateex", new object[] {
                        name,
                        password,
                        impersonateID,
                        sessionparams});
            return ((AuthResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult Beginimpersonateex(string name, string password, string impersonateID, SAWSessionParameters sessionparams, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("impersonateex", new object[] {
                        name,
                        password,
                        impersonateID,
                        sessionparams}, callback, asyncState);
        }
        
        /// <remarks/>
        public AuthResult Endimpersonateex(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((AuthResult)(results[0]));
        }
        
        /// <remarks/>
        public void impersonateexAsync(string name, string password, string impersonateID, SAWSessionParameters sessionparams) {
            this.impersonateexAsync(name, password, impersonateID, sessionparams, null);
        }
        
        /// <remarks/>
        public void impersonateexAsync(string name, string password, string impersonateID, SAWSessionParameters sessionparams, object userState) {
            if ((this.impersonateexOperationCompleted == null)) {
                this.impersonateexOperationCompleted = new System.Threading.SendOrPostCallback(this.OnimpersonateexOperationCompleted);
            }
            this.InvokeAsync("impersonateex", new object[] {
                        name,
                        password,
                        impersonateID,
                        sessionparams}, this.impersonateexOperationCompleted, userState);
        }
        
        private void OnimpersonateexOperationCompleted(object arg) {
            if ((this.impersonateexCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.impersonateexCompleted(this, new impersonateexCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
