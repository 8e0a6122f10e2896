using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace Selvivik.Data.BIP_Service {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="SecurityServiceSoapBinding", Namespace="http://xmlns.oracle.com/oxp/service/v2")]
    public class SecurityService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public SecurityService(string _url)
        {
            this.Url = _url + "/services/v2/SecurityService";
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("loginReturn")]
        public string login(string userID, string password) {
            object[] results = this.Invoke("login", new object[] {
                        userID,
                        password});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("impersonateReturn")]
        public string impersonate(string adminUsername, string adminPassword, string username) {
            object[] results = this.Invoke("impersonate", new object[] {
                        adminUsername,
                        adminPassword,
                        username});
            return ((string)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("logoutReturn")]
        public bool logout(string bipSessionToken) {
            object[] results = this.Invoke("logout", new object[] {
                        bipSessionToken});
            return ((bool)(results[0]));
        }
    }
}
