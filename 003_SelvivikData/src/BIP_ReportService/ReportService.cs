using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
namespace Selvivik.Data.BIP_ReportService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ReportServiceSoapBinding", Namespace="http://xmlns.oracle.com/oxp/service/v2")]
    public class ReportService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        private System.Threading.SendOrPostCallback getTemplateOperationCompleted;
        
        private System.Threading.SendOrPostCallback createReportOperationCompleted;
        
        private System.Threading.SendOrPostCallback getReportDefinitionInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback updateReportDefinitionInSessionOperationCompleted;

        private System.Threading.SendOrPostCallback removeObjectFromCacheInSessionOperationCompleted;

        private System.Threading.SendOrPostCallback updateTemplateForReportInSessionOperationCompleted;

        private System.Threading.SendOrPostCallback getReportParametersOperationCompleted;

        private System.Threading.SendOrPostCallback runReportOperationCompleted;

        private System.Threading.SendOrPostCallback getTemplateAvailableLocalesOperationCompleted;

        private System.Threading.SendOrPostCallback runReportInSessionOperationCompleted;

        private System.Threading.SendOrPostCallback runDataModelOperationCompleted;

        private System.Threading.SendOrPostCallback runDataModelInSessionOperationCompleted;

        private System.Threading.SendOrPostCallback getReportDefinitionOperationCompleted;

        private System.Threading.SendOrPostCallback getMobileAppDefinitionOperationCompleted;

        private System.Threading.SendOrPostCallback getMobileAppDefinitionInSessionOperationCompleted;

        private System.Threading.SendOrPostCallback getReportSampleDataOperationCompleted;

        private System.Threading.SendOrPostCallback getReportSampleDataInSessionOperationCompleted;

        private System.Threading.SendOrPostCallback getXDOSchemaOperationCompleted;

        private System.Threading.SendOrPostCallback getXDOSchemaInSessionOperationCompleted;

        private System.Threading.SendOrPostCallback getTemplateAvailableLocalesInSessionOperationCompleted;

        private System.Threading.SendOrPostCallback getTemplateAvailableXLIFFsOperationCompleted;

        private System.Threading.SendOrPostCallback getTemplateAvailableXLIFFsInSessionOperationCompleted;

        private System.Threading.SendOrPostCallback getTemplateInSessionOperationCompleted;

        private System.Threading.SendOrPostCallback getReportParametersInSessionOperationCompleted;

        private System.Threading.SendOrPostCallback getTemplateParametersOperationCompleted;

        private System.Threading.SendOrPostCallback getTemplateParametersInSessionOperationCompleted;

        private System.Threading.SendOrPostCallback getListOfSubjectAreaOperationCompleted;

        private System.Threading.SendOrPostCallback getListOfSubjectAreaInSessionOperationCompleted;

        private System.Threading.SendOrPostCallback createReportInSessionOperationCompleted;

        private System.Threading.SendOrPostCallback updateReportDefinitionOperationCompleted;

        private System.Threading.SendOrPostCallback removeObjectFromCacheOperationCompleted;

        private System.Threading.SendOrPostCallback updateMobileAppDefinitionOperationCompleted;

        private System.Threading.SendOrPostCallback updateMobileAppDefinitionInSessionOperationCompleted;

        private System.Threading.SendOrPostCallback uploadTemplateForReportOperationCompleted;

        private System.Threading.SendOrPostCallback uploadTemplateForReportInSessionOperationCompleted;

        private System.Threading.SendOrPostCallback updateTemplateForReportOperationCompleted;

        private System.Threading.SendOrPostCallback removeTemplateForReportOperationCompleted;

        private System.Threading.SendOrPostCallback removeTemplateForReportInSessionOperationCompleted;

        private System.Threading.SendOrPostCallback uploadXLIFFForReportOperationCompleted;

        private System.Threading.SendOrPostCallback updateXLIFFForReportInSessionOperationCompleted;

        private System.Threading.SendOrPostCallback updateXLIFFForReportOperationCompleted;

        private System.Threading.SendOrPostCallback uploadXLIFFForReportInSessionOperationCompleted;

        private System.Threading.SendOrPostCallback uploadReportDataChunkOperationCompleted;

        private System.Threading.SendOrPostCallback uploadReportDataChunkInSessionOperationCompleted;

        private System.Threading.SendOrPostCallback downloadReportDataChunkOperationCompleted;

        private System.Threading.SendOrPostCallback downloadReportDataChunkInSessionOperationCompleted;

        public ReportService(string _url) {
            this.Url = _url + "/services/v2/ReportService";
        }
        
        public event getTemplateCompletedEventHandler getTemplateCompleted;
        
        public event createReportCompletedEventHandler createReportCompleted;
        
        public event getReportDefinitionInSessionCompletedEventHandler getReportDefinitionInSessionCompleted;
        
        public event updateReportDefinitionInSessionCompletedEventHandler updateReportDefinitionInSessionCompleted;

        public event removeObjectFromCacheInSessionCompletedEventHandler removeObjectFromCacheInSessionCompleted;

        public event updateTemplateForReportInSessionCompletedEventHandler updateTemplateForReportInSessionCompleted;

        public event getReportParametersCompletedEventHandler getReportParametersCompleted;

        public event runReportCompletedEventHandler runReportCompleted;

        public event getTemplateAvailableLocalesCompletedEventHandler getTemplateAvailableLocalesCompleted;

        public event runReportInSessionCompletedEventHandler runReportInSessionCompleted;

        public event runDataModelCompletedEventHandler runDataModelCompleted;

        public event runDataModelInSessionCompletedEventHandler runDataModelInSessionCompleted;

        public event getReportDefinitionCompletedEventHandler getReportDefinitionCompleted;

        public event getMobileAppDefinitionCompletedEventHandler getMobileAppDefinitionCompleted;

        public event getMobileAppDefinitionInSessionCompletedEventHandler getMobileAppDefinitionInSessionCompleted;

        public event getReportSampleDataCompletedEventHandler getReportSampleDataCompleted;

        public event getReportSampleDataInSessionCompletedEventHandler getReportSampleDataInSessionCompleted;

        public event getXDOSchemaCompletedEventHandler getXDOSchemaCompleted;

        public event getXDOSchemaInSessionCompletedEventHandler getXDOSchemaInSessionCompleted;

        public event getTemplateAvailableLocalesInSessionCompletedEventHandler getTemplateAvailableLocalesInSessionCompleted;

        public event getTemplateAvailableXLIFFsCompletedEventHandler getTemplateAvailableXLIFFsCompleted;

        public event getTemplateAvailableXLIFFsInSessionCompletedEventHandler getTemplateAvailableXLIFFsInSessionCompleted;

        public event getTemplateInSessionCompletedEventHandler getTemplateInSessionCompleted;

        public event getReportParametersInSessionCompletedEventHandler getReportParametersInSessionCompleted;

        public event getTemplateParametersCompletedEventHandler getTemplateParametersCompleted;

        public event getTemplateParametersInSessionCompletedEventHandler getTemplateParametersInSessionCompleted;

        public event getListOfSubjectAreaCompletedEventHandler getListOfSubjectAreaCompleted;

        public event getListOfSubjectAreaInSessionCompletedEventHandler getListOfSubjectAreaInSessionCompleted;

        public event createReportInSessionCompletedEventHandler createReportInSessionCompleted;

        public event updateReportDefinitionCompletedEventHandler updateReportDefinitionCompleted;

        public event removeObjectFromCacheCompletedEventHandler removeObjectFromCacheCompleted;

        public event updateMobileAppDefinitionCompletedEventHandler updateMobileAppDefinitionCompleted;

        public event updateMobileAppDefinitionInSessionCompletedEventHandler updateMobileAppDefinitionInSessionCompleted;

        public event uploadTemplateForReportCompletedEventHandler uploadTemplateForReportCompleted;

        public event uploadTemplateForReportInSessionCompletedEventHandler uploadTemplateForReportInSessionCompleted;

        public event updateTemplateForReportCompletedEventHandler updateTemplateForReportCompleted;

        public event removeTemplateForReportCompletedEventHandler removeTemplateForReportCompleted;

        public event removeTemplateForReportInSessionCompletedEventHandler removeTemplateForReportInSessionCompleted;

        public event uploadXLIFFForReportCompletedEventHandler uploadXLIFFForReportCompleted;

        public event updateXLIFFForReportInSessionCompletedEventHandler updateXLIFFForReportInSessionCompleted;

        public event updateXLIFFForReportCompletedEventHandler updateXLIFFForReportCompleted;

        public event uploadXLIFFForReportInSessionCompletedEventHandler uploadXLIFFForReportInSessionCompleted;

        public event uploadReportDataChunkCompletedEventHandler uploadReportDataChunkCompleted;

        public event uploadReportDataChunkInSessionCompletedEventHandler uploadReportDataChunkInSessionCompleted;

        public event downloadReportDataChunkCompletedEventHandler downloadReportDataChunkCompleted;

        public event downloadReportDataChunkInSessionCompletedEventHandler downloadReportDataChunkInSessionCompleted;

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getTemplateReturn", DataType="base64Binary")]
        public byte[] getTemplate(string reportAbsolutePath, string templateID, string locale, string userID, string password) {
            object[] results = this.Invoke("getTemplate", new object[] {
                        reportAbsolutePath,
                        templateID,
                        locale,
                        userID,
                        password});
            return ((byte[])(results[0]));
        }
        
        public System.IAsyncResult BegingetTemplate(string reportAbsolutePath, string templateID, string locale, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getTemplate", new object[] {
                        reportAbsolutePath,
                        templateID,
                        locale,
                        userID,
                        password}, callback, asyncState);
        }
        
        public byte[] EndgetTemplate(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((byte[])(results[0]));
        }
        
        public void getTemplateAsync(string reportAbsolutePath, string templateID, string locale, string userID, string password) {
            this.getTemplateAsync(reportAbsolutePath, templateID, locale, userID, password, null);
        }
        
        public void getTemplateAsync(string reportAbsolutePath, string templateID, string locale, string userID, string password, object userState) {
            if ((this.getTemplateOperationCompleted == null)) {
                this.getTemplateOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetTemplateOperationCompleted);
            }
            this.InvokeAsync("getTemplate", new object[] {
                        reportAbsolutePath,
                        templateID,
                        locale,
                        userID,
                        password}, this.getTemplateOperationCompleted, userState);
        }
        
        private void OngetTemplateOperationCompleted(object arg) {
            if ((this.getTemplateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getTemplateCompleted(this, new getTemplateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("createReportReturn")]
        public string createReport(string reportName, string folderAbsolutePathURL, string dataModelURL, string templateFileName, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] templateData, string XLIFFFileName, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] XLIFFData, bool updateFlag, string userID, string password) {
            object[] results = this.Invoke("createReport", new object[] {
                        reportName,
                        folderAbsolutePathURL,
                        dataModelURL,
                        templateFileName,
                        templateData,
                        XLIFFFileName,
                        XLIFFData,
                        updateFlag,
                        userID,
                        password});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BegincreateReport(string reportName, string folderAbsolutePathURL, string dataModelURL, string templateFileName, byte[] templateData, string XLIFFFileName, byte[] XLIFFData, bool updateFlag, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("createReport", new object[] {
                        reportName,
                        folderAbsolutePathURL,
                        dataModelURL,
                        templateFileName,
                        templateData,
                        XLIFFFileName,
                        XLIFFData,
                        updateFlag,
                        userID,
                        password}, callback, asyncState);
        }
        
        public string EndcreateReport(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        public void createReportAsync(string reportName, string folderAbsolutePathURL, string dataModelURL, string templateFileName, byte[] templateData, string XLIFFFileName, byte[] XLIFFData, bool updateFlag, string userID, string password) {
            this.createReportAsync(reportName, folderAbsolutePathURL, dataModelURL, templateFileName, templateData, XLIFFFileName, XLIFFData, updateFlag, userID, password, null);
        }
        
        public void createReportAsync(string reportName, string folderAbsolutePathURL, string dataModelURL, string templateFileName, byte[] templateData, string XLIFFFileName, byte[] XLIFFData, bool updateFlag, string userID, string password, object userState) {
            if ((this.createReportOperationCompleted == null)) {
                this.createReportOperationCompleted = new System.Threading.SendOrPostCallback(this.OncreateReportOperationCompleted);
            }
            this.InvokeAsync("createReport", new object[] {
                        reportName,
                        folderAbsolutePathURL,
                        dataModelURL,
                        templateFileName,
                        templateData,
                        XLIFFFileName,
                        XLIFFData,
                        updateFlag,
                        userID,
                        password}, this.createReportOperationCompleted, userState);
        }
        
        private void OncreateReportOperationCompleted(object arg) {
            if ((this.createReportCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.createReportCompleted(this, new createReportCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getReportDefinitionInSessionReturn")]
        public ReportDefinition getReportDefinitionInSession(string reportAbsolutePath, string bipSessionToken) {
            object[] results = this.Invoke("getReportDefinitionInSession", new object[] {
                        reportAbsolutePath,
                        bipSessionToken});
            return ((ReportDefinition)(results[0]));
        }
        
        public System.IAsyncResult BegingetReportDefinitionInSession(string reportAbsolutePath, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getReportDefinitionInSession", new object[] {
                        reportAbsolutePath,
                        bipSessionToken}, callback, asyncState);
        }
        
        public ReportDefinition EndgetReportDefinitionInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ReportDefinition)(results[0]));
        }
        
        public void getReportDefinitionInSessionAsync(string reportAbsolutePath, string bipSessionToken) {
            this.getReportDefinitionInSessionAsync(reportAbsolutePath, bipSessionToken, null);
        }
        
        public void getReportDefinitionInSessionAsync(string reportAbsolutePath, string bipSessionToken, object userState) {
            if ((this.getReportDefinitionInSessionOperationCompleted == null)) {
                this.getReportDefinitionInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetReportDefinitionInSessionOperationCompleted);
            }
            this.InvokeAsync("getReportDefinitionInSession", new object[] {
                        reportAbsolutePath,
                        bipSessionToken}, this.getReportDefinitionInSessionOperationCompleted, userState);
        }
        
        private void OngetReportDefinitionInSessionOperationCompleted(object arg) {
            if ((this.getReportDefinitionInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getReportDefinitionInSessionCompleted(this, new getReportDefinitionInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("updateReportDefinitionInSessionReturn")]
        public bool updateReportDefinitionInSession(string reportAbsPath, ReportDefinition newReportDefn, string bipSessionToken) {
            object[] results = this.Invoke("updateReportDefinitionInSession", new object[] {
                        reportAbsPath,
                        newReportDefn,
                        bipSessionToken});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginupdateReportDefinitionInSession(string reportAbsPath, ReportDefinition newReportDefn, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("updateReportDefinitionInSession", new object[] {
                        reportAbsPath,
                        newReportDefn,
                        bipSessionToken}, callback, asyncState);
        }
        
        public bool EndupdateReportDefinitionInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void updateReportDefinitionInSessionAsync(string reportAbsPath, ReportDefinition newReportDefn, string bipSessionToken) {
            this.updateReportDefinitionInSessionAsync(reportAbsPath, newReportDefn, bipSessionToken, null);
        }
        
        public void updateReportDefinitionInSessionAsync(string reportAbsPath, ReportDefinition newReportDefn, string bipSessionToken, object userState) {
            if ((this.updateReportDefinitionInSessionOperationCompleted == null)) {
                this.updateReportDefinitionInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnupdateReportDefinitionInSessionOperationCompleted);
            }
            this.InvokeAsync("updateReportDefinitionInSession", new object[] {
                        reportAbsPath,
                        newReportDefn,
                        bipSessionToken}, this.updateReportDefinitionInSessionOperationCompleted, userState);
        }
        
        private void OnupdateReportDefinitionInSessionOperationCompleted(object arg) {
            if ((this.updateReportDefinitionInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.updateReportDefinitionInSessionCompleted(this, new updateReportDefinitionInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("removeObjectFromCacheInSessionReturn")]
        public bool removeObjectFromCacheInSession(string objectPath, string bipSessionToken) {
            object[] results = this.Invoke("removeObjectFromCacheInSession", new object[] {
                        objectPath,
                        bipSessionToken});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginremoveObjectFromCacheInSession(string objectPath, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("removeObjectFromCacheInSession", new object[] {
                        objectPath,
                        bipSessionToken}, callback, asyncState);
        }
        
        public bool EndremoveObjectFromCacheInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void removeObjectFromCacheInSessionAsync(string objectPath, string bipSessionToken) {
            this.removeObjectFromCacheInSessionAsync(objectPath, bipSessionToken, null);
        }
        
        public void removeObjectFromCacheInSessionAsync(string objectPath, string bipSessionToken, object userState) {
            if ((this.removeObjectFromCacheInSessionOperationCompleted == null)) {
                this.removeObjectFromCacheInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnremoveObjectFromCacheInSessionOperationCompleted);
            }
            this.InvokeAsync("removeObjectFromCacheInSession", new object[] {
                        objectPath,
                        bipSessionToken}, this.removeObjectFromCacheInSessionOperationCompleted, userState);
        }
        
        private void OnremoveObjectFromCacheInSessionOperationCompleted(object arg) {
            if ((this.removeObjectFromCacheInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.removeObjectFromCacheInSessionCompleted(this, new removeObjectFromCacheInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("updateTemplateForReportInSessionReturn")]
        public bool updateTemplateForReportInSession(string reportAbsolutePath, string templateName, string locale, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] templateData, string bipSessionToken) {
            object[] results = this.Invoke("updateTemplateForReportInSession", new object[] {
                        reportAbsolutePath,
                        templateName,
                        locale,
                        templateData,
                        bipSessionToken});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginupdateTemplateForReportInSession(string reportAbsolutePath, string templateName, string locale, byte[] templateData, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("updateTemplateForReportInSession", new object[] {
                        reportAbsolutePath,
                        templateName,
                        locale,
                        templateData,
                        bipSessionToken}, callback, asyncState);
        }
        
        public bool EndupdateTemplateForReportInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void updateTemplateForReportInSessionAsync(string reportAbsolutePath, string templateName, string locale, byte[] templateData, string bipSessionToken) {
            this.updateTemplateForReportInSessionAsync(reportAbsolutePath, templateName, locale, templateData, bipSessionToken, null);
        }
        
        public void updateTemplateForReportInSessionAsync(string reportAbsolutePath, string templateName, string locale, byte[] templateData, string bipSessionToken, object userState) {
            if ((this.updateTemplateForReportInSessionOperationCompleted == null)) {
                this.updateTemplateForReportInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnupdateTemplateForReportInSessionOperationCompleted);
            }
            this.InvokeAsync("updateTemplateForReportInSession", new object[] {
                        reportAbsolutePath,
                        templateName,
                        locale,
                        templateData,
                        bipSessionToken}, this.updateTemplateForReportInSessionOperationCompleted, userState);
        }
        
        private void OnupdateTemplateForReportInSessionOperationCompleted(object arg) {
            if ((this.updateTemplateForReportInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.updateTemplateForReportInSessionCompleted(this, new updateTemplateForReportInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getReportParametersReturn")]
        public ParamNameValues getReportParameters(ReportRequest reportRequest, string userID, string password) {
            object[] results = this.Invoke("getReportParameters", new object[] {
                        reportRequest,
                        userID,
                        password});
            return ((ParamNameValues)(results[0]));
        }
        
        public System.IAsyncResult BegingetReportParameters(ReportRequest reportRequest, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getReportParameters", new object[] {
                        reportRequest,
                        userID,
                        password}, callback, asyncState);
        }
        
        public ParamNameValues EndgetReportParameters(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ParamNameValues)(results[0]));
        }
        
        public void getReportParametersAsync(ReportRequest reportRequest, string userID, string password) {
            this.getReportParametersAsync(reportRequest, userID, password, null);
        }
        
        public void getReportParametersAsync(ReportRequest reportRequest, string userID, string password, object userState) {
            if ((this.getReportParametersOperationCompleted == null)) {
                this.getReportParametersOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetReportParametersOperationCompleted);
            }
            this.InvokeAsync("getReportParameters", new object[] {
                        reportRequest,
                        userID,
                        password}, this.getReportParametersOperationCompleted, userState);
        }
        
        private void OngetReportParametersOperationCompleted(object arg) {
            if ((this.getReportParametersCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getReportParametersCompleted(this, new getReportParametersCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("runReportReturn")]
        public ReportResponse runReport(ReportRequest reportRequest, string userID, string password) {
            object[] results = this.Invoke("runReport", new object[] {
                        reportRequest,
                        userID,
                        password});
            return ((ReportResponse)(results[0]));
        }
        
        public System.IAsyncResult BeginrunReport(ReportRequest reportRequest, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("runReport", new object[] {
                        reportRequest,
                        userID,
                        password}, callback, asyncState);
        }
        
        public ReportResponse EndrunReport(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ReportResponse)(results[0]));
        }
        
        public void runReportAsync(ReportRequest reportRequest, string userID, string password) {
            this.runReportAsync(reportRequest, userID, password, null);
        }
        
        public void runReportAsync(ReportRequest reportRequest, string userID, string password, object userState) {
            if ((this.runReportOperationCompleted == null)) {
                this.runReportOperationCompleted = new System.Threading.SendOrPostCallback(this.OnrunReportOperationCompleted);
            }
            this.InvokeAsync("runReport", new object[] {
                        reportRequest,
                        userID,
                        password}, this.runReportOperationCompleted, userState);
        }
        
        private void OnrunReportOperationCompleted(object arg) {
            if ((this.runReportCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.runReportCompleted(this, new runReportCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getTemplateAvailableLocalesReturn")]
        public string[] getTemplateAvailableLocales(string reportAbsolutePath, string templateID, string userID, string password) {
            object[] results = this.Invoke("getTemplateAvailableLocales", new object[] {
                        reportAbsolutePath,
                        templateID,
                        userID,
                        password});
            return ((string[])(results[0]));
        }
        
        public System.IAsyncResult BegingetTemplateAvailableLocales(string reportAbsolutePath, string templateID, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getTemplateAvailableLocales", new object[] {
                        reportAbsolutePath,
                        templateID,
                        userID,
                        password}, callback, asyncState);
        }
        
        public string[] EndgetTemplateAvailableLocales(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string[])(results[0]));
        }
        
        public void getTemplateAvailableLocalesAsync(string reportAbsolutePath, string templateID, string userID, string password) {
            this.getTemplateAvailableLocalesAsync(reportAbsolutePath, templateID, userID, password, null);
        }
        
        public void getTemplateAvailableLocalesAsync(string reportAbsolutePath, string templateID, string userID, string password, object userState) {
            if ((this.getTemplateAvailableLocalesOperationCompleted == null)) {
                this.getTemplateAvailableLocalesOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetTemplateAvailableLocalesOperationCompleted);
            }
            this.InvokeAsync("getTemplateAvailableLocales", new object[] {
                        reportAbsolutePath,
                        templateID,
                        userID,
                        password}, this.getTemplateAvailableLocalesOperationCompleted, userState);
        }
        
        private void OngetTemplateAvailableLocalesOperationCompleted(object arg) {
            if ((this.getTemplateAvailableLocalesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getTemplateAvailableLocalesCompleted(this, new getTemplateAvailableLocalesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("runReportInSessionReturn")]
        public ReportResponse runReportInSession(ReportRequest reportRequest, string bipSessionToken) {
            object[] results = this.Invoke("runReportInSession", new object[] {
                        reportRequest,
                        bipSessionToken});
            return ((ReportResponse)(results[0]));
        }
        
        public System.IAsyncResult BeginrunReportInSession(ReportRequest reportRequest, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("runReportInSession", new object[] {
                        reportRequest,
                        bipSessionToken}, callback, asyncState);
        }
        
        public ReportResponse EndrunReportInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ReportResponse)(results[0]));
        }
        
        public void runReportInSessionAsync(ReportRequest reportRequest, string bipSessionToken) {
            this.runReportInSessionAsync(reportRequest, bipSessionToken, null);
        }
        
        public void runReportInSessionAsync(ReportRequest reportRequest, string bipSessionToken, object userState) {
            if ((this.runReportInSessionOperationCompleted == null)) {
                this.runReportInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnrunReportInSessionOperationCompleted);
            }
            this.InvokeAsync("runReportInSession", new object[] {
                        reportRequest,
                        bipSessionToken}, this.runReportInSessionOperationCompleted, userState);
        }
        
        private void OnrunReportInSessionOperationCompleted(object arg) {
            if ((this.runReportInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.runReportInSessionCompleted(this, new runReportInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("runDataModelReturn")]
        public ReportResponse runDataModel(ReportRequest reportRequest, string userID, string password) {
            object[] results = this.Invoke("runDataModel", new object[] {
                        reportRequest,
                        userID,
                        password});
            return ((ReportResponse)(results[0]));
        }
        
        public System.IAsyncResult BeginrunDataModel(ReportRequest reportRequest, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("runDataModel", new object[] {
                        reportRequest,
                        userID,
                        password}, callback, asyncState);
        }
        
        public ReportResponse EndrunDataModel(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ReportResponse)(results[0]));
        }
        
        public void runDataModelAsync(ReportRequest reportRequest, string userID, string password) {
            this.runDataModelAsync(reportRequest, userID, password, null);
        }
        
        public void runDataModelAsync(ReportRequest reportRequest, string userID, string password, object userState) {
            if ((this.runDataModelOperationCompleted == null)) {
                this.runDataModelOperationCompleted = new System.Threading.SendOrPostCallback(this.OnrunDataModelOperationCompleted);
            }
            this.InvokeAsync("runDataModel", new object[] {
                        reportRequest,
                        userID,
                        password}, this.runDataModelOperationCompleted, userState);
        }
        
        private void OnrunDataModelOperationCompleted(object arg) {
            if ((this.runDataModelCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.runDataModelCompleted(this, new runDataModelCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("runDataModelInSessionReturn")]
        public ReportResponse runDataModelInSession(ReportRequest reportRequest, string bipSessionToken) {
            object[] results = this.Invoke("runDataModelInSession", new object[] {
                        reportRequest,
                        bipSessionToken});
            return ((ReportResponse)(results[0]));
        }
        
        public System.IAsyncResult BeginrunDataModelInSession(ReportRequest reportRequest, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("runDataModelInSession", new object[] {
                        reportRequest,
                        bipSessionToken}, callback, asyncState);
        }
        
        public ReportResponse EndrunDataModelInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ReportResponse)(results[0]));
        }
        
        public void runDataModelInSessionAsync(ReportRequest reportRequest, string bipSessionToken) {
            this.runDataModelInSessionAsync(reportRequest, bipSessionToken, null);
        }
        
        public void runDataModelInSessionAsync(ReportRequest reportRequest, string bipSessionToken, object userState) {
            if ((this.runDataModelInSessionOperationCompleted == null)) {
                this.runDataModelInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnrunDataModelInSessionOperationCompleted);
            }
            this.InvokeAsync("runDataModelInSession", new object[] {
                        reportRequest,
                        bipSessionToken}, this.runDataModelInSessionOperationCompleted, userState);
        }
        
        private void OnrunDataModelInSessionOperationCompleted(object arg) {
            if ((this.runDataModelInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.runDataModelInSessionCompleted(this, new runDataModelInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getReportDefinitionReturn")]
        public ReportDefinition getReportDefinition(string reportAbsolutePath, string userID, string password) {
            object[] results = this.Invoke("getReportDefinition", new object[] {
                        reportAbsolutePath,
                        userID,
                        password});
            return ((ReportDefinition)(results[0]));
        }
        
        public System.IAsyncResult BegingetReportDefinition(string reportAbsolutePath, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getReportDefinition", new object[] {
                        reportAbsolutePath,
                        userID,
                        password}, callback, asyncState);
        }
        
        public ReportDefinition EndgetReportDefinition(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ReportDefinition)(results[0]));
        }
        
        public void getReportDefinitionAsync(string reportAbsolutePath, string userID, string password) {
            this.getReportDefinitionAsync(reportAbsolutePath, userID, password, null);
        }
        
        public void getReportDefinitionAsync(string reportAbsolutePath, string userID, string password, object userState) {
            if ((this.getReportDefinitionOperationCompleted == null)) {
                this.getReportDefinitionOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetReportDefinitionOperationCompleted);
            }
            this.InvokeAsync("getReportDefinition", new object[] {
                        reportAbsolutePath,
                        userID,
                        password}, this.getReportDefinitionOperationCompleted, userState);
        }
        
        private void OngetReportDefinitionOperationCompleted(object arg) {
            if ((this.getReportDefinitionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getReportDefinitionCompleted(this, new getReportDefinitionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getMobileAppDefinitionReturn")]
        public MobileAppDefinition getMobileAppDefinition(string reportAbsolutePath, string userID, string password) {
            object[] results = this.Invoke("getMobileAppDefinition", new object[] {
                        reportAbsolutePath,
                        userID,
                        password});
            return ((MobileAppDefinition)(results[0]));
        }
        
        public System.IAsyncResult BegingetMobileAppDefinition(string reportAbsolutePath, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getMobileAppDefinition", new object[] {
                        reportAbsolutePath,
                        userID,
                        password}, callback, asyncState);
        }
        
        public MobileAppDefinition EndgetMobileAppDefinition(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((MobileAppDefinition)(results[0]));
        }
        
        public void getMobileAppDefinitionAsync(string reportAbsolutePath, string userID, string password) {
            this.getMobileAppDefinitionAsync(reportAbsolutePath, userID, password, null);
        }
        
        public void getMobileAppDefinitionAsync(string reportAbsolutePath, string userID, string password, object userState) {
            if ((this.getMobileAppDefinitionOperationCompleted == null)) {
                this.getMobileAppDefinitionOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetMobileAppDefinitionOperationCompleted);
            }
            this.InvokeAsync("getMobileAppDefinition", new object[] {
                        reportAbsolutePath,
                        userID,
                        password}, this.getMobileAppDefinitionOperationCompleted, userState);
        }
        
        private void OngetMobileAppDefinitionOperationCompleted(object arg) {
            if ((this.getMobileAppDefinitionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getMobileAppDefinitionCompleted(this, new getMobileAppDefinitionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getMobileAppDefinitionInSessionReturn")]
        public MobileAppDefinition getMobileAppDefinitionInSession(string reportAbsolutePath, string bipSessionToken) {
            object[] results = this.Invoke("getMobileAppDefinitionInSession", new object[] {
                        reportAbsolutePath,
                        bipSessionToken});
            return ((MobileAppDefinition)(results[0]));
        }
        
        public System.IAsyncResult BegingetMobileAppDefinitionInSession(string reportAbsolutePath, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getMobileAppDefinitionInSession", new object[] {
                        reportAbsolutePath,
                        bipSessionToken}, callback, asyncState);
        }
        
        public MobileAppDefinition EndgetMobileAppDefinitionInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((MobileAppDefinition)(results[0]));
        }
        
        public void getMobileAppDefinitionInSessionAsync(string reportAbsolutePath, string bipSessionToken) {
            this.getMobileAppDefinitionInSessionAsync(reportAbsolutePath, bipSessionToken, null);
        }
        
        public void getMobileAppDefinitionInSessionAsync(string reportAbsolutePath, string bipSessionToken, object userState) {
            if ((this.getMobileAppDefinitionInSessionOperationCompleted == null)) {
                this.getMobileAppDefinitionInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetMobileAppDefinitionInSessionOperationCompleted);
            }
            this.InvokeAsync("getMobileAppDefinitionInSession", new object[] {
                        reportAbsolutePath,
                        bipSessionToken}, this.getMobileAppDefinitionInSessionOperationCompleted, userState);
        }
        
        private void OngetMobileAppDefinitionInSessionOperationCompleted(object arg) {
            if ((this.getMobileAppDefinitionInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getMobileAppDefinitionInSessionCompleted(this, new getMobileAppDefinitionInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getReportSampleDataReturn", DataType="base64Binary")]
        public byte[] getReportSampleData(string reportAbsolutePath, string userID, string password) {
            object[] results = this.Invoke("getReportSampleData", new object[] {
                        reportAbsolutePath,
                        userID,
                        password});
            return ((byte[])(results[0]));
        }
        
        public System.IAsyncResult BegingetReportSampleData(string reportAbsolutePath, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getReportSampleData", new object[] {
                        reportAbsolutePath,
                        userID,
                        password}, callback, asyncState);
        }
        
        public byte[] EndgetReportSampleData(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((byte[])(results[0]));
        }
        
        public void getReportSampleDataAsync(string reportAbsolutePath, string userID, string password) {
            this.getReportSampleDataAsync(reportAbsolutePath, userID, password, null);
        }
        
        public void getReportSampleDataAsync(string reportAbsolutePath, string userID, string password, object userState) {
            if ((this.getReportSampleDataOperationCompleted == null)) {
                this.getReportSampleDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetReportSampleDataOperationCompleted);
            }
            this.InvokeAsync("getReportSampleData", new object[] {
                        reportAbsolutePath,
                        userID,
                        password}, this.getReportSampleDataOperationCompleted, userState);
        }
        
        private void OngetReportSampleDataOperationCompleted(object arg) {
            if ((this.getReportSampleDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getReportSampleDataCompleted(this, new getReportSampleDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getReportSampleDataInSessionReturn", DataType="base64Binary")]
        public byte[] getReportSampleDataInSession(string reportAbsolutePath, string bipSessionToken) {
            object[] results = this.Invoke("getReportSampleDataInSession", new object[] {
                        reportAbsolutePath,
                        bipSessionToken});
            return ((byte[])(results[0]));
        }
        
        public System.IAsyncResult BegingetReportSampleDataInSession(string reportAbsolutePath, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getReportSampleDataInSession", new object[] {
                        reportAbsolutePath,
                        bipSessionToken}, callback, asyncState);
        }
        
        public byte[] EndgetReportSampleDataInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((byte[])(results[0]));
        }
        
        public void getReportSampleDataInSessionAsync(string reportAbsolutePath, string bipSessionToken) {
            this.getReportSampleDataInSessionAsync(reportAbsolutePath, bipSessionToken, null);
        }
        
        public void getReportSampleDataInSessionAsync(string reportAbsolutePath, string bipSessionToken, object userState) {
            if ((this.getReportSampleDataInSessionOperationCompleted == null)) {
                this.getReportSampleDataInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetReportSampleDataInSessionOperationCompleted);
            }
            this.InvokeAsync("getReportSampleDataInSession", new object[] {
                        reportAbsolutePath,
                        bipSessionToken}, this.getReportSampleDataInSessionOperationCompleted, userState);
        }
        
        private void OngetReportSampleDataInSessionOperationCompleted(object arg) {
            if ((this.getReportSampleDataInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getReportSampleDataInSessionCompleted(this, new getReportSampleDataInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getXDOSchemaReturn", DataType="base64Binary")]
        public byte[] getXDOSchema(string reportAbsolutePath, string locale, string userID, string password) {
            object[] results = this.Invoke("getXDOSchema", new object[] {
                        reportAbsolutePath,
                        locale,
                        userID,
                        password});
            return ((byte[])(results[0]));
        }
        
        public System.IAsyncResult BegingetXDOSchema(string reportAbsolutePath, string locale, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getXDOSchema", new object[] {
                        reportAbsolutePath,
                        locale,
                        userID,
                        password}, callback, asyncState);
        }
        
        public byte[] EndgetXDOSchema(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((byte[])(results[0]));
        }
        
        public void getXDOSchemaAsync(string reportAbsolutePath, string locale, string userID, string password) {
            this.getXDOSchemaAsync(reportAbsolutePath, locale, userID, password, null);
        }
        
        public void getXDOSchemaAsync(string reportAbsolutePath, string locale, string userID, string password, object userState) {
            if ((this.getXDOSchemaOperationCompleted == null)) {
                this.getXDOSchemaOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetXDOSchemaOperationCompleted);
            }
            this.InvokeAsync("getXDOSchema", new object[] {
                        reportAbsolutePath,
                        locale,
                        userID,
                        password}, this.getXDOSchemaOperationCompleted, userState);
        }
        
        private void OngetXDOSchemaOperationCompleted(object arg) {
            if ((this.getXDOSchemaCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getXDOSchemaCompleted(this, new getXDOSchemaCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getXDOSchemaInSessionReturn", DataType="base64Binary")]
        public byte[] getXDOSchemaInSession(string reportAbsolutePath, string locale, string bipSessionToken) {
            object[] results = this.Invoke("getXDOSchemaInSession", new object[] {
                        reportAbsolutePath,
                        locale,
                        bipSessionToken});
            return ((byte[])(results[0]));
        }
        
        public System.IAsyncResult BegingetXDOSchemaInSession(string reportAbsolutePath, string locale, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getXDOSchemaInSession", new object[] {
                        reportAbsolutePath,
                        locale,
                        bipSessionToken}, callback, asyncState);
        }
        
        public byte[] EndgetXDOSchemaInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((byte[])(results[0]));
        }
        
        public void getXDOSchemaInSessionAsync(string reportAbsolutePath, string locale, string bipSessionToken) {
            this.getXDOSchemaInSessionAsync(reportAbsolutePath, locale, bipSessionToken, null);
        }
        
        public void getXDOSchemaInSessionAsync(string reportAbsolutePath, string locale, string bipSessionToken, object userState) {
            if ((this.getXDOSchemaInSessionOperationCompleted == null)) {
                this.getXDOSchemaInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetXDOSchemaInSessionOperationCompleted);
            }
            this.InvokeAsync("getXDOSchemaInSession", new object[] {
                        reportAbsolutePath,
                        locale,
                        bipSessionToken}, this.getXDOSchemaInSessionOperationCompleted, userState);
        }
        
        private void OngetXDOSchemaInSessionOperationCompleted(object arg) {
            if ((this.getXDOSchemaInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getXDOSchemaInSessionCompleted(this, new getXDOSchemaInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getTemplateAvailableLocalesInSessionReturn")]
        public string[] getTemplateAvailableLocalesInSession(string reportAbsolutePath, string templateID, string bipSessionToken) {
            object[] results = this.Invoke("getTemplateAvailableLocalesInSession", new object[] {
                        reportAbsolutePath,
                        templateID,
                        bipSessionToken});
            return ((string[])(results[0]));
        }
        
        public System.IAsyncResult BegingetTemplateAvailableLocalesInSession(string reportAbsolutePath, string templateID, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getTemplateAvailableLocalesInSession", new object[] {
                        reportAbsolutePath,
                        templateID,
                        bipSessionToken}, callback, asyncState);
        }
        
        public string[] EndgetTemplateAvailableLocalesInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string[])(results[0]));
        }
        
        public void getTemplateAvailableLocalesInSessionAsync(string reportAbsolutePath, string templateID, string bipSessionToken) {
            this.getTemplateAvailableLocalesInSessionAsync(reportAbsolutePath, templateID, bipSessionToken, null);
        }
        
        public void getTemplateAvailableLocalesInSessionAsync(string reportAbsolutePath, string templateID, string bipSessionToken, object userState) {
            if ((this.getTemplateAvailableLocalesInSessionOperationCompleted == null)) {
                this.getTemplateAvailableLocalesInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetTemplateAvailableLocalesInSessionOperationCompleted);
            }
            this.InvokeAsync("getTemplateAvailableLocalesInSession", new object[] {
                        reportAbsolutePath,
                        templateID,
                        bipSessionToken}, this.getTemplateAvailableLocalesInSessionOperationCompleted, userState);
        }
        
        private void OngetTemplateAvailableLocalesInSessionOperationCompleted(object arg) {
            if ((this.getTemplateAvailableLocalesInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getTemplateAvailableLocalesInSessionCompleted(this, new getTemplateAvailableLocalesInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getTemplateAvailableXLIFFsReturn")]
        public string[] getTemplateAvailableXLIFFs(string reportAbsolutePath, string templateID, string userID, string password) {
            object[] results = this.Invoke("getTemplateAvailableXLIFFs", new object[] {
                        reportAbsolutePath,
                        templateID,
                        userID,
                        password});
            return ((string[])(results[0]));
        }
        
        public System.IAsyncResult BegingetTemplateAvailableXLIFFs(string reportAbsolutePath, string templateID, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getTemplateAvailableXLIFFs", new object[] {
                        reportAbsolutePath,
                        templateID,
                        userID,
                        password}, callback, asyncState);
        }
        
        public string[] EndgetTemplateAvailableXLIFFs(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string[])(results[0]));
        }
        
        public void getTemplateAvailableXLIFFsAsync(string reportAbsolutePath, string templateID, string userID, string password) {
            this.getTemplateAvailableXLIFFsAsync(reportAbsolutePath, templateID, userID, password, null);
        }
        
        public void getTemplateAvailableXLIFFsAsync(string reportAbsolutePath, string templateID, string userID, string password, object userState) {
            if ((this.getTemplateAvailableXLIFFsOperationCompleted == null)) {
                this.getTemplateAvailableXLIFFsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetTemplateAvailableXLIFFsOperationCompleted);
            }
            this.InvokeAsync("getTemplateAvailableXLIFFs", new object[] {
                        reportAbsolutePath,
                        templateID,
                        userID,
                        password}, this.getTemplateAvailableXLIFFsOperationCompleted, userState);
        }
        
        private void OngetTemplateAvailableXLIFFsOperationCompleted(object arg) {
            if ((this.getTemplateAvailableXLIFFsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getTemplateAvailableXLIFFsCompleted(this, new getTemplateAvailableXLIFFsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getTemplateAvailableXLIFFsInSessionReturn")]
        public string[] getTemplateAvailableXLIFFsInSession(string reportAbsolutePath, string templateID, string bipSessionToken) {
            object[] results = this.Invoke("getTemplateAvailableXLIFFsInSession", new object[] {
                        reportAbsolutePath,
                        templateID,
                        bipSessionToken});
            return ((string[])(results[0]));
        }
        
        public System.IAsyncResult BegingetTemplateAvailableXLIFFsInSession(string reportAbsolutePath, string templateID, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getTemplateAvailableXLIFFsInSession", new object[] {
                        reportAbsolutePath,
                        templateID,
                        bipSessionToken}, callback, asyncState);
        }
        
        public string[] EndgetTemplateAvailableXLIFFsInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string[])(results[0]));
        }
        
        public void getTemplateAvailableXLIFFsInSessionAsync(string reportAbsolutePath, string templateID, string bipSessionToken) {
            this.getTemplateAvailableXLIFFsInSessionAsync(reportAbsolutePath, templateID, bipSessionToken, null);
        }
        
        public void getTemplateAvailableXLIFFsInSessionAsync(string reportAbsolutePath, string templateID, string bipSessionToken, object userState) {
            if ((this.getTemplateAvailableXLIFFsInSessionOperationCompleted == null)) {
                this.getTemplateAvailableXLIFFsInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetTemplateAvailableXLIFFsInSessionOperationCompleted);
            }
            this.InvokeAsync("getTemplateAvailableXLIFFsInSession", new object[] {
                        reportAbsolutePath,
                        templateID,
                        bipSessionToken}, this.getTemplateAvailableXLIFFsInSessionOperationCompleted, userState);
        }
        
        private void OngetTemplateAvailableXLIFFsInSessionOperationCompleted(object arg) {
            if ((this.getTemplateAvailableXLIFFsInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getTemplateAvailableXLIFFsInSessionCompleted(this, new getTemplateAvailableXLIFFsInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getTemplateInSessionReturn", DataType="base64Binary")]
        public byte[] getTemplateInSession(string reportAbsolutePath, string templateID, string locale, string bipSessionToken) {
            object[] results = this.Invoke("getTemplateInSession", new object[] {
                        reportAbsolutePath,
                        templateID,
                        locale,
                        bipSessionToken});
            return ((byte[])(results[0]));
        }
        
        public System.IAsyncResult BegingetTemplateInSession(string reportAbsolutePath, string templateID, string locale, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getTemplateInSession", new object[] {
                        reportAbsolutePath,
                        templateID,
                        locale,
                        bipSessionToken}, callback, asyncState);
        }
        
        public byte[] EndgetTemplateInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((byte[])(results[0]));
        }
        
        public void getTemplateInSessionAsync(string reportAbsolutePath, string templateID, string locale, string bipSessionToken) {
            this.getTemplateInSessionAsync(reportAbsolutePath, templateID, locale, bipSessionToken, null);
        }
        
        public void getTemplateInSessionAsync(string reportAbsolutePath, string templateID, string locale, string bipSessionToken, object userState) {
            if ((this.getTemplateInSessionOperationCompleted == null)) {
                this.getTemplateInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetTemplateInSessionOperationCompleted);
            }
            this.InvokeAsync("getTemplateInSession", new object[] {
                        reportAbsolutePath,
                        templateID,
                        locale,
                        bipSessionToken}, this.getTemplateInSessionOperationCompleted, userState);
        }
        
        private void OngetTemplateInSessionOperationCompleted(object arg) {
            if ((this.getTemplateInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getTemplateInSessionCompleted(this, new getTemplateInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getReportParametersInSessionReturn")]
        public ParamNameValues getReportParametersInSession(ReportRequest reportRequest, string bipSessionToken) {
            object[] results = this.Invoke("getReportParametersInSession", new object[] {
                        reportRequest,
                        bipSessionToken});
            return ((ParamNameValues)(results[0]));
        }
        
        public System.IAsyncResult BegingetReportParametersInSession(ReportRequest reportRequest, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getReportParametersInSession", new object[] {
                        reportRequest,
                        bipSessionToken}, callback, asyncState);
        }
        
        public ParamNameValues EndgetReportParametersInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ParamNameValues)(results[0]));
        }
        
        public void getReportParametersInSessionAsync(ReportRequest reportRequest, string bipSessionToken) {
            this.getReportParametersInSessionAsync(reportRequest, bipSessionToken, null);
        }
        
        public void getReportParametersInSessionAsync(ReportRequest reportRequest, string bipSessionToken, object userState) {
            if ((this.getReportParametersInSessionOperationCompleted == null)) {
                this.getReportParametersInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetReportParametersInSessionOperationCompleted);
            }
            this.InvokeAsync("getReportParametersInSession", new object[] {
                        reportRequest,
                        bipSessionToken}, this.getReportParametersInSessionOperationCompleted, userState);
        }
        
        private void OngetReportParametersInSessionOperationCompleted(object arg) {
            if ((this.getReportParametersInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getReportParametersInSessionCompleted(this, new getReportParametersInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getTemplateParametersReturn")]
        public ParamNameValue[] getTemplateParameters(string reportAbsolutePath, string templateID, string userID, string password) {
            object[] results = this.Invoke("getTemplateParameters", new object[] {
                        reportAbsolutePath,
                        templateID,
                        userID,
                        password});
            return ((ParamNameValue[])(results[0]));
        }
        
        public System.IAsyncResult BegingetTemplateParameters(string reportAbsolutePath, string templateID, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getTemplateParameters", new object[] {
                        reportAbsolutePath,
                        templateID,
                        userID,
                        password}, callback, asyncState);
        }
        
        public ParamNameValue[] EndgetTemplateParameters(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ParamNameValue[])(results[0]));
        }
        
        public void getTemplateParametersAsync(string reportAbsolutePath, string templateID, string userID, string password) {
            this.getTemplateParametersAsync(reportAbsolutePath, templateID, userID, password, null);
        }
        
        public void getTemplateParametersAsync(string reportAbsolutePath, string templateID, string userID, string password, object userState) {
            if ((this.getTemplateParametersOperationCompleted == null)) {
                this.getTemplateParametersOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetTemplateParametersOperationCompleted);
            }
            this.InvokeAsync("getTemplateParameters", new object[] {
                        reportAbsolutePath,
                        templateID,
                        userID,
                        password}, this.getTemplateParametersOperationCompleted, userState);
        }
        
        private void OngetTemplateParametersOperationCompleted(object arg) {
            if ((this.getTemplateParametersCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getTemplateParametersCompleted(this, new getTemplateParametersCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getTemplateParametersInSessionReturn")]
        public ParamNameValue[] getTemplateParametersInSession(string reportAbsolutePath, string templateID, string bipSessionToken) {
            object[] results = this.Invoke("getTemplateParametersInSession", new object[] {
                        reportAbsolutePath,
                        templateID,
                        bipSessionToken});
            return ((ParamNameValue[])(results[0]));
        }
        
        public System.IAsyncResult BegingetTemplateParametersInSession(string reportAbsolutePath, string templateID, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getTemplateParametersInSession", new object[] {
                        reportAbsolutePath,
                        templateID,
                        bipSessionToken}, callback, asyncState);
        }
        
        public ParamNameValue[] EndgetTemplateParametersInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ParamNameValue[])(results[0]));
        }
        
        public void getTemplateParametersInSessionAsync(string reportAbsolutePath, string templateID, string bipSessionToken) {
            this.getTemplateParametersInSessionAsync(reportAbsolutePath, templateID, bipSessionToken, null);
        }
        
        public void getTemplateParametersInSessionAsync(string reportAbsolutePath, string templateID, string bipSessionToken, object userState) {
            if ((this.getTemplateParametersInSessionOperationCompleted == null)) {
                this.getTemplateParametersInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetTemplateParametersInSessionOperationCompleted);
            }
            this.InvokeAsync("getTemplateParametersInSession", new object[] {
                        reportAbsolutePath,
                        templateID,
                        bipSessionToken}, this.getTemplateParametersInSessionOperationCompleted, userState);
        }
        
        private void OngetTemplateParametersInSessionOperationCompleted(object arg) {
            if ((this.getTemplateParametersInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getTemplateParametersInSessionCompleted(this, new getTemplateParametersInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getListOfSubjectAreaReturn")]
        public string[] getListOfSubjectArea(string userID, string password, string connectionName) {
            object[] results = this.Invoke("getListOfSubjectArea", new object[] {
                        userID,
                        password,
                        connectionName});
            return ((string[])(results[0]));
        }
        
        public System.IAsyncResult BegingetListOfSubjectArea(string userID, string password, string connectionName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getListOfSubjectArea", new object[] {
                        userID,
                        password,
                        connectionName}, callback, asyncState);
        }
        
        public string[] EndgetListOfSubjectArea(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string[])(results[0]));
        }
        
        public void getListOfSubjectAreaAsync(string userID, string password, string connectionName) {
            this.getListOfSubjectAreaAsync(userID, password, connectionName, null);
        }
        
        public void getListOfSubjectAreaAsync(string userID, string password, string connectionName, object userState) {
            if ((this.getListOfSubjectAreaOperationCompleted == null)) {
                this.getListOfSubjectAreaOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetListOfSubjectAreaOperationCompleted);
            }
            this.InvokeAsync("getListOfSubjectArea", new object[] {
                        userID,
                        password,
                        connectionName}, this.getListOfSubjectAreaOperationCompleted, userState);
        }
        
        private void OngetListOfSubjectAreaOperationCompleted(object arg) {
            if ((this.getListOfSubjectAreaCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getListOfSubjectAreaCompleted(this, new getListOfSubjectAreaCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getListOfSubjectAreaInSessionReturn")]
        public string[] getListOfSubjectAreaInSession(string bipSessionToken, string connectionName) {
            object[] results = this.Invoke("getListOfSubjectAreaInSession", new object[] {
                        bipSessionToken,
                        connectionName});
            return ((string[])(results[0]));
        }
        
        public System.IAsyncResult BegingetListOfSubjectAreaInSession(string bipSessionToken, string connectionName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getListOfSubjectAreaInSession", new object[] {
                        bipSessionToken,
                        connectionName}, callback, asyncState);
        }
        
        public string[] EndgetListOfSubjectAreaInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string[])(results[0]));
        }
        
        public void getListOfSubjectAreaInSessionAsync(string bipSessionToken, string connectionName) {
            this.getListOfSubjectAreaInSessionAsync(bipSessionToken, connectionName, null);
        }
        
        public void getListOfSubjectAreaInSessionAsync(string bipSessionToken, string connectionName, object userState) {
            if ((this.getListOfSubjectAreaInSessionOperationCompleted == null)) {
                this.getListOfSubjectAreaInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetListOfSubjectAreaInSessionOperationCompleted);
            }
            this.InvokeAsync("getListOfSubjectAreaInSession", new object[] {
                        bipSessionToken,
                        connectionName}, this.getListOfSubjectAreaInSessionOperationCompleted, userState);
        }
        
        private void OngetListOfSubjectAreaInSessionOperationCompleted(object arg) {
            if ((this.getListOfSubjectAreaInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getListOfSubjectAreaInSessionCompleted(this, new getListOfSubjectAreaInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("createReportInSessionReturn")]
        public string createReportInSession(string reportName, string folderAbsolutePathURL, string dataModelURL, string templateFileName, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] templateData, string XLIFFFileName, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] XLIFFData, bool updateFlag, string bipSessionToken) {
            object[] results = this.Invoke("createReportInSession", new object[] {
                        reportName,
                        folderAbsolutePathURL,
                        dataModelURL,
                        templateFileName,
                        templateData,
                        XLIFFFileName,
                        XLIFFData,
                        updateFlag,
                        bipSessionToken});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BegincreateReportInSession(string reportName, string folderAbsolutePathURL, string dataModelURL, string templateFileName, byte[] templateData, string XLIFFFileName, byte[] XLIFFData, bool updateFlag, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("createReportInSession", new object[] {
                        reportName,
                        folderAbsolutePathURL,
                        dataModelURL,
                        templateFileName,
                        templateData,
                        XLIFFFileName,
                        XLIFFData,
                        updateFlag,
                        bipSessionToken}, callback, asyncState);
        }
        
        public string EndcreateReportInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        public void createReportInSessionAsync(string reportName, string folderAbsolutePathURL, string dataModelURL, string templateFileName, byte[] templateData, string XLIFFFileName, byte[] XLIFFData, bool updateFlag, string bipSessionToken) {
            this.createReportInSessionAsync(reportName, folderAbsolutePathURL, dataModelURL, templateFileName, templateData, XLIFFFileName, XLIFFData, updateFlag, bipSessionToken, null);
        }
        
        public void createReportInSessionAsync(string reportName, string folderAbsolutePathURL, string dataModelURL, string templateFileName, byte[] templateData, string XLIFFFileName, byte[] XLIFFData, bool updateFlag, string bipSessionToken, object userState) {
            if ((this.createReportInSessionOperationCompleted == null)) {
                this.createReportInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OncreateReportInSessionOperationCompleted);
            }
            this.InvokeAsync("createReportInSession", new object[] {
                        reportName,
                        folderAbsolutePathURL,
                        dataModelURL,
                        templateFileName,
                        templateData,
                        XLIFFFileName,
                        XLIFFData,
                        updateFlag,
                        bipSessionToken}, this.createReportInSessionOperationCompleted, userState);
        }
        
        private void OncreateReportInSessionOperationCompleted(object arg) {
            if ((this.createReportInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.createReportInSessionCompleted(this, new createReportInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("updateReportDefinitionReturn")]
        public bool updateReportDefinition(string reportAbsPath, ReportDefinition newReportDefn, string userID, string password) {
            object[] results = this.Invoke("updateReportDefinition", new object[] {
                        reportAbsPath,
                        newReportDefn,
                        userID,
                        password});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginupdateReportDefinition(string reportAbsPath, ReportDefinition newReportDefn, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("updateReportDefinition", new object[] {
                        reportAbsPath,
                        newReportDefn,
                        userID,
                        password}, callback, asyncState);
        }
        
        public bool EndupdateReportDefinition(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void updateReportDefinitionAsync(string reportAbsPath, ReportDefinition newReportDefn, string userID, string password) {
            this.updateReportDefinitionAsync(reportAbsPath, newReportDefn, userID, password, null);
        }
        
        public void updateReportDefinitionAsync(string reportAbsPath, ReportDefinition newReportDefn, string userID, string password, object userState) {
            if ((this.updateReportDefinitionOperationCompleted == null)) {
                this.updateReportDefinitionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnupdateReportDefinitionOperationCompleted);
            }
            this.InvokeAsync("updateReportDefinition", new object[] {
                        reportAbsPath,
                        newReportDefn,
                        userID,
                        password}, this.updateReportDefinitionOperationCompleted, userState);
        }
        
        private void OnupdateReportDefinitionOperationCompleted(object arg) {
            if ((this.updateReportDefinitionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.updateReportDefinitionCompleted(this, new updateReportDefinitionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("removeObjectFromCacheReturn")]
        public bool removeObjectFromCache(string objectPath, string userID, string password) {
            object[] results = this.Invoke("removeObjectFromCache", new object[] {
                        objectPath,
                        userID,
                        password});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginremoveObjectFromCache(string objectPath, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("removeObjectFromCache", new object[] {
                        objectPath,
                        userID,
                        password}, callback, asyncState);
        }
        
        public bool EndremoveObjectFromCache(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void removeObjectFromCacheAsync(string objectPath, string userID, string password) {
            this.removeObjectFromCacheAsync(objectPath, userID, password, null);
        }
        
        public void removeObjectFromCacheAsync(string objectPath, string userID, string password, object userState) {
            if ((this.removeObjectFromCacheOperationCompleted == null)) {
                this.removeObjectFromCacheOperationCompleted = new System.Threading.SendOrPostCallback(this.OnremoveObjectFromCacheOperationCompleted);
            }
            this.InvokeAsync("removeObjectFromCache", new object[] {
                        objectPath,
                        userID,
                        password}, this.removeObjectFromCacheOperationCompleted, userState);
        }
        
        private void OnremoveObjectFromCacheOperationCompleted(object arg) {
            if ((this.removeObjectFromCacheCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.removeObjectFromCacheCompleted(this, new removeObjectFromCacheCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("updateMobileAppDefinitionReturn")]
        public bool updateMobileAppDefinition(string reportAbsPath, MobileAppDefinition newMobileAppDefn, string userID, string password) {
            object[] results = this.Invoke("updateMobileAppDefinition", new object[] {
                        reportAbsPath,
                        newMobileAppDefn,
                        userID,
                        password});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginupdateMobileAppDefinition(string reportAbsPath, MobileAppDefinition newMobileAppDefn, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("updateMobileAppDefinition", new object[] {
                        reportAbsPath,
                        newMobileAppDefn,
                        userID,
                        password}, callback, asyncState);
        }
        
        public bool EndupdateMobileAppDefinition(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void updateMobileAppDefinitionAsync(string reportAbsPath, MobileAppDefinition newMobileAppDefn, string userID, string password) {
            this.updateMobileAppDefinitionAsync(reportAbsPath, newMobileAppDefn, userID, password, null);
        }
        
        public void updateMobileAppDefinitionAsync(string reportAbsPath, MobileAppDefinition newMobileAppDefn, string userID, string password, object userState) {
            if ((this.updateMobileAppDefinitionOperationCompleted == null)) {
                this.updateMobileAppDefinitionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnupdateMobileAppDefinitionOperationCompleted);
            }
            this.InvokeAsync("updateMobileAppDefinition", new object[] {
                        reportAbsPath,
                        newMobileAppDefn,
                        userID,
                        password}, this.updateMobileAppDefinitionOperationCompleted, userState);
        }
        
        private void OnupdateMobileAppDefinitionOperationCompleted(object arg) {
            if ((this.updateMobileAppDefinitionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.updateMobileAppDefinitionCompleted(this, new updateMobileAppDefinitionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("updateMobileAppDefinitionInSessionReturn")]
        public bool updateMobileAppDefinitionInSession(string reportAbsPath, MobileAppDefinition newMobileAppDefn, string bipSessionToken) {
            object[] results = this.Invoke("updateMobileAppDefinitionInSession", new object[] {
                        reportAbsPath,
                        newMobileAppDefn,
                        bipSessionToken});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginupdateMobileAppDefinitionInSession(string reportAbsPath, MobileAppDefinition newMobileAppDefn, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("updateMobileAppDefinitionInSession", new object[] {
                        reportAbsPath,
                        newMobileAppDefn,
                        bipSessionToken}, callback, asyncState);
        }
        
        public bool EndupdateMobileAppDefinitionInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void updateMobileAppDefinitionInSessionAsync(string reportAbsPath, MobileAppDefinition newMobileAppDefn, string bipSessionToken) {
            this.updateMobileAppDefinitionInSessionAsync(reportAbsPath, newMobileAppDefn, bipSessionToken, null);
        }
        
        public void updateMobileAppDefinitionInSessionAsync(string reportAbsPath, MobileAppDefinition newMobileAppDefn, string bipSessionToken, object userState) {
            if ((this.updateMobileAppDefinitionInSessionOperationCompleted == null)) {
                this.updateMobileAppDefinitionInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnupdateMobileAppDefinitionInSessionOperationCompleted);
            }
            this.InvokeAsync("updateMobileAppDefinitionInSession", new object[] {
                        reportAbsPath,
                        newMobileAppDefn,
                        bipSessionToken}, this.updateMobileAppDefinitionInSessionOperationCompleted, userState);
        }
        
        private void OnupdateMobileAppDefinitionInSessionOperationCompleted(object arg) {
            if ((this.updateMobileAppDefinitionInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.updateMobileAppDefinitionInSessionCompleted(this, new updateMobileAppDefinitionInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("uploadTemplateForReportReturn")]
        public bool uploadTemplateForReport(string reportAbsolutePath, string templateName, string templateType, string locale, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] templateData, string userID, string password) {
            object[] results = this.Invoke("uploadTemplateForReport", new object[] {
                        reportAbsolutePath,
                        templateName,
                        templateType,
                        locale,
                        templateData,
                        userID,
                        password});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginuploadTemplateForReport(string reportAbsolutePath, string templateName, string templateType, string locale, byte[] templateData, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("uploadTemplateForReport", new object[] {
                        reportAbsolutePath,
                        templateName,
                        templateType,
                        locale,
                        templateData,
                        userID,
                        password}, callback, asyncState);
        }
        
        public bool EnduploadTemplateForReport(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void uploadTemplateForReportAsync(string reportAbsolutePath, string templateName, string templateType, string locale, byte[] templateData, string userID, string password) {
            this.uploadTemplateForReportAsync(reportAbsolutePath, templateName, templateType, locale, templateData, userID, password, null);
        }
        
        public void uploadTemplateForReportAsync(string reportAbsolutePath, string templateName, string templateType, string locale, byte[] templateData, string userID, string password, object userState) {
            if ((this.uploadTemplateForReportOperationCompleted == null)) {
                this.uploadTemplateForReportOperationCompleted = new System.Threading.SendOrPostCallback(this.OnuploadTemplateForReportOperationCompleted);
            }
            this.InvokeAsync("uploadTemplateForReport", new object[] {
                        reportAbsolutePath,
                        templateName,
                        templateType,
                        locale,
                        templateData,
                        userID,
                        password}, this.uploadTemplateForReportOperationCompleted, userState);
        }
        
        private void OnuploadTemplateForReportOperationCompleted(object arg) {
            if ((this.uploadTemplateForReportCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.uploadTemplateForReportCompleted(this, new uploadTemplateForReportCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("uploadTemplateForReportInSessionReturn")]
        public bool uploadTemplateForReportInSession(string reportAbsolutePath, string templateName, string templateType, string locale, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] templateData, string bipSessionToken) {
            object[] results = this.Invoke("uploadTemplateForReportInSession", new object[] {
                        reportAbsolutePath,
                        templateName,
                        templateType,
                        locale,
                        templateData,
                        bipSessionToken});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginuploadTemplateForReportInSession(string reportAbsolutePath, string templateName, string templateType, string locale, byte[] templateData, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("uploadTemplateForReportInSession", new object[] {
                        reportAbsolutePath,
                        templateName,
                        templateType,
                        locale,
                        templateData,
                        bipSessionToken}, callback, asyncState);
        }
        
        public bool EnduploadTemplateForReportInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void uploadTemplateForReportInSessionAsync(string reportAbsolutePath, string templateName, string templateType, string locale, byte[] templateData, string bipSessionToken) {
            this.uploadTemplateForReportInSessionAsync(reportAbsolutePath, templateName, templateType, locale, templateData, bipSessionToken, null);
        }
        
        public void uploadTemplateForReportInSessionAsync(string reportAbsolutePath, string templateName, string templateType, string locale, byte[] templateData, string bipSessionToken, object userState) {
            if ((this.uploadTemplateForReportInSessionOperationCompleted == null)) {
                this.uploadTemplateForReportInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnuploadTemplateForReportInSessionOperationCompleted);
            }
            this.InvokeAsync("uploadTemplateForReportInSession", new object[] {
                        reportAbsolutePath,
                        templateName,
                        templateType,
                        locale,
                        templateData,
                        bipSessionToken}, this.uploadTemplateForReportInSessionOperationCompleted, userState);
        }
        
        private void OnuploadTemplateForReportInSessionOperationCompleted(object arg) {
            if ((this.uploadTemplateForReportInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.uploadTemplateForReportInSessionCompleted(this, new uploadTemplateForReportInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("updateTemplateForReportReturn")]
        public bool updateTemplateForReport(string reportAbsolutePath, string templateName, string locale, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] templateData, string userID, string password) {
            object[] results = this.Invoke("updateTemplateForReport", new object[] {
                        reportAbsolutePath,
                        templateName,
                        locale,
                        templateData,
                        userID,
                        password});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginupdateTemplateForReport(string reportAbsolutePath, string templateName, string locale, byte[] templateData, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("updateTemplateForReport", new object[] {
                        reportAbsolutePath,
                        templateName,
                        locale,
                        templateData,
                        userID,
                        password}, callback, asyncState);
        }
        
        public bool EndupdateTemplateForReport(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void updateTemplateForReportAsync(string reportAbsolutePath, string templateName, string locale, byte[] templateData, string userID, string password) {
            this.updateTemplateForReportAsync(reportAbsolutePath, templateName, locale, templateData, userID, password, null);
        }
        
        public void updateTemplateForReportAsync(string reportAbsolutePath, string templateName, string locale, byte[] templateData, string userID, string password, object userState) {
            if ((this.updateTemplateForReportOperationCompleted == null)) {
                this.updateTemplateForReportOperationCompleted = new System.Threading.SendOrPostCallback(this.OnupdateTemplateForReportOperationCompleted);
            }
            this.InvokeAsync("updateTemplateForReport", new object[] {
                        reportAbsolutePath,
                        templateName,
                        locale,
                        templateData,
                        userID,
                        password}, this.updateTemplateForReportOperationCompleted, userState);
        }
        
        private void OnupdateTemplateForReportOperationCompleted(object arg) {
            if ((this.updateTemplateForReportCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.updateTemplateForReportCompleted(this, new updateTemplateForReportCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("removeTemplateForReportReturn")]
        public bool removeTemplateForReport(string reportAbsolutePath, string templateFileName, string userID, string password) {
            object[] results = this.Invoke("removeTemplateForReport", new object[] {
                        reportAbsolutePath,
                        templateFileName,
                        userID,
                        password});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginremoveTemplateForReport(string reportAbsolutePath, string templateFileName, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("removeTemplateForReport", new object[] {
                        reportAbsolutePath,
                        templateFileName,
                        userID,
                        password}, callback, asyncState);
        }
        
        public bool EndremoveTemplateForReport(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void removeTemplateForReportAsync(string reportAbsolutePath, string templateFileName, string userID, string password) {
            this.removeTemplateForReportAsync(reportAbsolutePath, templateFileName, userID, password, null);
        }
        
        public void removeTemplateForReportAsync(string reportAbsolutePath, string templateFileName, string userID, string password, object userState) {
            if ((this.removeTemplateForReportOperationCompleted == null)) {
                this.removeTemplateForReportOperationCompleted = new System.Threading.SendOrPostCallback(this.OnremoveTemplateForReportOperationCompleted);
            }
            this.InvokeAsync("removeTemplateForReport", new object[] {
                        reportAbsolutePath,
                        templateFileName,
                        userID,
                        password}, this.removeTemplateForReportOperationCompleted, userState);
        }
        
        private void OnremoveTemplateForReportOperationCompleted(object arg) {
            if ((this.removeTemplateForReportCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.removeTemplateForReportCompleted(this, new removeTemplateForReportCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("removeTemplateForReportInSessionReturn")]
        public bool removeTemplateForReportInSession(string reportAbsolutePath, string templateFileName, string bipSessionToken) {
            object[] results = this.Invoke("removeTemplateForReportInSession", new object[] {
                        reportAbsolutePath,
                        templateFileName,
                        bipSessionToken});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginremoveTemplateForReportInSession(string reportAbsolutePath, string templateFileName, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("removeTemplateForReportInSession", new object[] {
                        reportAbsolutePath,
                        templateFileName,
                        bipSessionToken}, callback, asyncState);
        }
        
        public bool EndremoveTemplateForReportInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void removeTemplateForReportInSessionAsync(string reportAbsolutePath, string templateFileName, string bipSessionToken) {
            this.removeTemplateForReportInSessionAsync(reportAbsolutePath, templateFileName, bipSessionToken, null);
        }
        
        public void removeTemplateForReportInSessionAsync(string reportAbsolutePath, string templateFileName, string bipSessionToken, object userState) {
            if ((this.removeTemplateForReportInSessionOperationCompleted == null)) {
                this.removeTemplateForReportInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnremoveTemplateForReportInSessionOperationCompleted);
            }
            this.InvokeAsync("removeTemplateForReportInSession", new object[] {
                        reportAbsolutePath,
                        templateFileName,
                        bipSessionToken}, this.removeTemplateForReportInSessionOperationCompleted, userState);
        }
        
        private void OnremoveTemplateForReportInSessionOperationCompleted(object arg) {
            if ((this.removeTemplateForReportInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.removeTemplateForReportInSessionCompleted(this, new removeTemplateForReportInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("uploadXLIFFForReportReturn")]
        public bool uploadXLIFFForReport(string reportAbsolutePath, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] xliffData, string layoutFileName, string locale, string userID, string password) {
            object[] results = this.Invoke("uploadXLIFFForReport", new object[] {
                        reportAbsolutePath,
                        xliffData,
                        layoutFileName,
                        locale,
                        userID,
                        password});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginuploadXLIFFForReport(string reportAbsolutePath, byte[] xliffData, string layoutFileName, string locale, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("uploadXLIFFForReport", new object[] {
                        reportAbsolutePath,
                        xliffData,
                        layoutFileName,
                        locale,
                        userID,
                        password}, callback, asyncState);
        }
        
        public bool EnduploadXLIFFForReport(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void uploadXLIFFForReportAsync(string reportAbsolutePath, byte[] xliffData, string layoutFileName, string locale, string userID, string password) {
            this.uploadXLIFFForReportAsync(reportAbsolutePath, xliffData, layoutFileName, locale, userID, password, null);
        }
        
        public void uploadXLIFFForReportAsync(string reportAbsolutePath, byte[] xliffData, string layoutFileName, string locale, string userID, string password, object userState) {
            if ((this.uploadXLIFFForReportOperationCompleted == null)) {
                this.uploadXLIFFForReportOperationCompleted = new System.Threading.SendOrPostCallback(this.OnuploadXLIFFForReportOperationCompleted);
            }
            this.InvokeAsync("uploadXLIFFForReport", new object[] {
                        reportAbsolutePath,
                        xliffData,
                        layoutFileName,
                        locale,
                        userID,
                        password}, this.uploadXLIFFForReportOperationCompleted, userState);
        }
        
        private void OnuploadXLIFFForReportOperationCompleted(object arg) {
            if ((this.uploadXLIFFForReportCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.uploadXLIFFForReportCompleted(this, new uploadXLIFFForReportCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("updateXLIFFForReportInSessionReturn")]
        public bool updateXLIFFForReportInSession(string reportAbsolutePath, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] xliffData, string layoutFileName, string locale, string bipSessionToken) {
            object[] results = this.Invoke("updateXLIFFForReportInSession", new object[] {
                        reportAbsolutePath,
                        xliffData,
                        layoutFileName,
                        locale,
                        bipSessionToken});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginupdateXLIFFForReportInSession(string reportAbsolutePath, byte[] xliffData, string layoutFileName, string locale, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("updateXLIFFForReportInSession", new object[] {
                        reportAbsolutePath,
                        xliffData,
                        layoutFileName,
                        locale,
                        bipSessionToken}, callback, asyncState);
        }
        
        public bool EndupdateXLIFFForReportInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void updateXLIFFForReportInSessionAsync(string reportAbsolutePath, byte[] xliffData, string layoutFileName, string locale, string bipSessionToken) {
            this.updateXLIFFForReportInSessionAsync(reportAbsolutePath, xliffData, layoutFileName, locale, bipSessionToken, null);
        }
        
        public void updateXLIFFForReportInSessionAsync(string reportAbsolutePath, byte[] xliffData, string layoutFileName, string locale, string bipSessionToken, object userState) {
            if ((this.updateXLIFFForReportInSessionOperationCompleted == null)) {
                this.updateXLIFFForReportInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnupdateXLIFFForReportInSessionOperationCompleted);
            }
            this.InvokeAsync("updateXLIFFForReportInSession", new object[] {
                        reportAbsolutePath,
                        xliffData,
                        layoutFileName,
                        locale,
                        bipSessionToken}, this.updateXLIFFForReportInSessionOperationCompleted, userState);
        }
        
        private void OnupdateXLIFFForReportInSessionOperationCompleted(object arg) {
            if ((this.updateXLIFFForReportInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.updateXLIFFForReportInSessionCompleted(this, new updateXLIFFForReportInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("updateXLIFFForReportReturn")]
        public bool updateXLIFFForReport(string reportAbsolutePath, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] xliffData, string layoutFileName, string locale, string userID, string password) {
            object[] results = this.Invoke("updateXLIFFForReport", new object[] {
                        reportAbsolutePath,
                        xliffData,
                        layoutFileName,
                        locale,
                        userID,
                        password});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginupdateXLIFFForReport(string reportAbsolutePath, byte[] xliffData, string layoutFileName, string locale, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("updateXLIFFForReport", new object[] {
                        reportAbsolutePath,
                        xliffData,
                        layoutFileName,
                        locale,
                        userID,
                        password}, callback, asyncState);
        }
        
        public bool EndupdateXLIFFForReport(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void updateXLIFFForReportAsync(string reportAbsolutePath, byte[] xliffData, string layoutFileName, string locale, string userID, string password) {
            this.updateXLIFFForReportAsync(reportAbsolutePath, xliffData, layoutFileName, locale, userID, password, null);
        }
        
        public void updateXLIFFForReportAsync(string reportAbsolutePath, byte[] xliffData, string layoutFileName, string locale, string userID, string password, object userState) {
            if ((this.updateXLIFFForReportOperationCompleted == null)) {
                this.updateXLIFFForReportOperationCompleted = new System.Threading.SendOrPostCallback(this.OnupdateXLIFFForReportOperationCompleted);
            }
            this.InvokeAsync("updateXLIFFForReport", new object[] {
                        reportAbsolutePath,
                        xliffData,
                        layoutFileName,
                        locale,
                        userID,
                        password}, this.updateXLIFFForReportOperationCompleted, userState);
        }
        
        private void OnupdateXLIFFForReportOperationCompleted(object arg) {
            if ((this.updateXLIFFForReportCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.updateXLIFFForReportCompleted(this, new updateXLIFFForReportCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("uploadXLIFFForReportInSessionReturn")]
        public bool uploadXLIFFForReportInSession(string reportAbsolutePath, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] xliffData, string layoutFileName, string locale, string bipSessionToken) {
            object[] results = this.Invoke("uploadXLIFFForReportInSession", new object[] {
                        reportAbsolutePath,
                        xliffData,
                        layoutFileName,
                        locale,
                        bipSessionToken});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginuploadXLIFFForReportInSession(string reportAbsolutePath, byte[] xliffData, string layoutFileName, string locale, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("uploadXLIFFForReportInSession", new object[] {
                        reportAbsolutePath,
                        xliffData,
                        layoutFileName,
                        locale,
                        bipSessionToken}, callback, asyncState);
        }
        
        public bool EnduploadXLIFFForReportInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void uploadXLIFFForReportInSessionAsync(string reportAbsolutePath, byte[] xliffData, string layoutFileName, string locale, string bipSessionToken) {
            this.uploadXLIFFForReportInSessionAsync(reportAbsolutePath, xliffData, layoutFileName, locale, bipSessionToken, null);
        }
        
        public void uploadXLIFFForReportInSessionAsync(string reportAbsolutePath, byte[] xliffData, string layoutFileName, string locale, string bipSessionToken, object userState) {
            if ((this.uploadXLIFFForReportInSessionOperationCompleted == null)) {
                this.uploadXLIFFForReportInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnuploadXLIFFForReportInSessionOperationCompleted);
            }
            this.InvokeAsync("uploadXLIFFForReportInSession", new object[] {
                        reportAbsolutePath,
                        xliffData,
                        layoutFileName,
                        locale,
                        bipSessionToken}, this.uploadXLIFFForReportInSessionOperationCompleted, userState);
        }
        
        private void OnuploadXLIFFForReportInSessionOperationCompleted(object arg) {
            if ((this.uploadXLIFFForReportInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.uploadXLIFFForReportInSessionCompleted(this, new uploadXLIFFForReportInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("uploadReportDataChunkReturn")]
        public string uploadReportDataChunk(string fileID, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] reportDataChunk, string reportRawDataChunk, string userID, string password) {
            object[] results = this.Invoke("uploadReportDataChunk", new object[] {
                        fileID,
                        reportDataChunk,
                        reportRawDataChunk,
                        userID,
                        password});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginuploadReportDataChunk(string fileID, byte[] reportDataChunk, string reportRawDataChunk, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("uploadReportDataChunk", new object[] {
                        fileID,
                        reportDataChunk,
                        reportRawDataChunk,
                        userID,
                        password}, callback, asyncState);
        }
        
        public string EnduploadReportDataChunk(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        public void uploadReportDataChunkAsync(string fileID, byte[] reportDataChunk, string reportRawDataChunk, string userID, string password) {
            this.uploadReportDataChunkAsync(fileID, reportDataChunk, reportRawDataChunk, userID, password, null);
        }
        
        public void uploadReportDataChunkAsync(string fileID, byte[] reportDataChunk, string reportRawDataChunk, string userID, string password, object userState) {
            if ((this.uploadReportDataChunkOperationCompleted == null)) {
                this.uploadReportDataChunkOperationCompleted = new System.Threading.SendOrPostCallback(this.OnuploadReportDataChunkOperationCompleted);
            }
            this.InvokeAsync("uploadReportDataChunk", new object[] {
                        fileID,
                        reportDataChunk,
                        reportRawDataChunk,
                        userID,
                        password}, this.uploadReportDataChunkOperationCompleted, userState);
        }
        
        private void OnuploadReportDataChunkOperationCompleted(object arg) {
            if ((this.uploadReportDataChunkCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.uploadReportDataChunkCompleted(this, new uploadReportDataChunkCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("uploadReportDataChunkInSessionReturn")]
        public string uploadReportDataChunkInSession(string fileID, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] reportDataChunk, string reportRawDataChunk, string bipSessionToken) {
            object[] results = this.Invoke("uploadReportDataChunkInSession", new object[] {
                        fileID,
                        reportDataChunk,
                        reportRawDataChunk,
                        bipSessionToken});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginuploadReportDataChunkInSession(string fileID, byte[] reportDataChunk, string reportRawDataChunk, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("uploadReportDataChunkInSession", new object[] {
                        fileID,
                        reportDataChunk,
                        reportRawDataChunk,
                        bipSessionToken}, callback, asyncState);
        }
        
        public string EnduploadReportDataChunkInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        public void uploadReportDataChunkInSessionAsync(string fileID, byte[] reportDataChunk, string reportRawDataChunk, string bipSessionToken) {
            this.uploadReportDataChunkInSessionAsync(fileID, reportDataChunk, reportRawDataChunk, bipSessionToken, null);
        }
        
        public void uploadReportDataChunkInSessionAsync(string fileID, byte[] reportDataChunk, string reportRawDataChunk, string bipSessionToken, object userState) {
            if ((this.uploadReportDataChunkInSessionOperationCompleted == null)) {
                this.uploadReportDataChunkInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnuploadReportDataChunkInSessionOperationCompleted);
            }
            this.InvokeAsync("uploadReportDataChunkInSession", new object[] {
                        fileID,
                        reportDataChunk,
                        reportRawDataChunk,
                        bipSessionToken}, this.uploadReportDataChunkInSessionOperationCompleted, userState);
        }
        
        private void OnuploadReportDataChunkInSessionOperationCompleted(object arg) {
            if ((this.uploadReportDataChunkInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.uploadReportDataChunkInSessionCompleted(this, new uploadReportDataChunkInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("downloadReportDataChunkReturn")]
        public ReportDataChunk downloadReportDataChunk(string fileID, int beginIdx, int size, string userID, string password) {
            object[] results = this.Invoke("downloadReportDataChunk", new object[] {
                        fileID,
                        beginIdx,
                        size,
                        userID,
                        password});
            return ((ReportDataChunk)(results[0]));
        }
        
        public System.IAsyncResult BegindownloadReportDataChunk(string fileID, int beginIdx, int size, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("downloadReportDataChunk", new object[] {
                        fileID,
                        beginIdx,
                        size,
                        userID,
                        password}, callback, asyncState);
        }
        
        public ReportDataChunk EnddownloadReportDataChunk(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ReportDataChunk)(results[0]));
        }
        
        public void downloadReportDataChunkAsync(string fileID, int beginIdx, int size, string userID, string password) {
            this.downloadReportDataChunkAsync(fileID, beginIdx, size, userID, password, null);
        }
        
        public void downloadReportDataChunkAsync(string fileID, int beginIdx, int size, string userID, string password, object userState) {
            if ((this.downloadReportDataChunkOperationCompleted == null)) {
                this.downloadReportDataChunkOperationCompleted = new System.Threading.SendOrPostCallback(this.OndownloadReportDataChunkOperationCompleted);
            }
            this.InvokeAsync("downloadReportDataChunk", new object[] {
                        fileID,
                        beginIdx,
                        size,
                        userID,
                        password}, this.downloadReportDataChunkOperationCompleted, userState);
        }
        
        private void OndownloadReportDataChunkOperationCompleted(object arg) {
            if ((this.downloadReportDataChunkCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.downloadReportDataChunkCompleted(this, new downloadReportDataChunkCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("downloadReportDataChunkInSessionReturn")]
        public ReportDataChunk downloadReportDataChunkInSession(string fileID, int beginIdx, int size, string bipSessionToken) {
            object[] results = this.Invoke("downloadReportDataChunkInSession", new object[] {
                        fileID,
                        beginIdx,
                        size,
                        bipSessionToken});
            return ((ReportDataChunk)(results[0]));
        }
        
        public System.IAsyncResult BegindownloadReportDataChunkInSession(string fileID, int beginIdx, int size, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("downloadReportDataChunkInSession", new object[] {
                        fileID,
                        beginIdx,
                        size,
                        bipSessionToken}, callback, asyncState);
        }
        
        public ReportDataChunk EnddownloadReportDataChunkInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ReportDataChunk)(results[0]));
        }
        
        public void downloadReportDataChunkInSessionAsync(string fileID, int beginIdx, int size, string bipSessionToken) {
            this.downloadReportDataChunkInSessionAsync(fileID, beginIdx, size, bipSessionToken, null);
        }
        
        public void downloadReportDataChunkInSessionAsync(string fileID, int beginIdx, int size, string bipSessionToken, object userState) {
            if ((this.downloadReportDataChunkInSessionOperationCompleted == null)) {
                this.downloadReportDataChunkInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OndownloadReportDataChunkInSessionOperationCompleted);
            }
            this.InvokeAsync("downloadReportDataChunkInSession", new object[] {
                        fileID,
                        beginIdx,
                        size,
                        bipSessionToken}, this.downloadReportDataChunkInSessionOperationCompleted, userState);
        }
        
        private void OndownloadReportDataChunkInSessionOperationCompleted(object arg) {
            if ((this.downloadReportDataChunkInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.downloadReportDataChunkInSessionCompleted(this, new downloadReportDataChunkInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
