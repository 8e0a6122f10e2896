using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace Selvivik.Data.Service_12C
{
    /// <remarks/>
    [GeneratedCode("wsdl", "4.0.30319.33440")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [WebServiceBinding(Name="SAWSessionService", Namespace="urn://oracle.bi.webservices/v12")]
    public class SAWSessionService : SoapHttpClientProtocol {
        
        /// <remarks/>
        public SAWSessionService(string url) {
            this.Url = url + "?SoapImpl=nQSessionService";
        }
        
        /// <remarks/>
        [SoapDocumentMethod("#logon", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="logonResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElement("sessionID")]
        public string logon([XmlElement(IsNullable=true)] string name, [XmlElement(IsNullable=true)] string password) {
            object[] results = this.Invoke("logon", new object[] {
                        name,
                        password});
            return ((string)(results[0]));
        }

        /// <remarks/>
        [SoapDocumentMethod("#logoff", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="logoffResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void logoff(string sessionID) {
            this.Invoke("logoff", new object[] {
                        sessionID});
        }

        /// <remarks/>
        [SoapDocumentMethod("#getSessionEnvironment", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="getSessionEnvironmentResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElement("return")]
        public SessionEnvironment getSessionEnvironment(string sessionID) {
            object[] results = this.Invoke("getSessionEnvironment", new object[] {
                        sessionID});
            return ((SessionEnvironment)(results[0]));
        }

        /// <remarks/>
        [SoapDocumentMethod("#impersonate", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="impersonateResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElement("sessionID")]
        public string impersonate([XmlElement(IsNullable=true)] string name, [XmlElement(IsNullable=true)] string password, [XmlElement(IsNullable=true)] string impersonateID) {
            object[] results = this.Invoke("impersonate", new object[] {
                        name,
                        password,
                        impersonateID});
            return ((string)(results[0]));
        }
    }
}
