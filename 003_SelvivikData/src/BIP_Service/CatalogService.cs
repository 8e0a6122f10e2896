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
    [System.Web.Services.WebServiceBindingAttribute(Name="CatalogServiceSoapBinding", Namespace="http://xmlns.oracle.com/oxp/service/v2")]
    public class CatalogService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        private System.Threading.SendOrPostCallback getObjectOperationCompleted;
        
        private System.Threading.SendOrPostCallback createObjectOperationCompleted;
        
        private System.Threading.SendOrPostCallback objectExistInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback uploadObjectInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback updateObjectInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback getFolderContentsInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback createFolderOperationCompleted;
        
        private System.Threading.SendOrPostCallback updateObjectOperationCompleted;
        
        private System.Threading.SendOrPostCallback getFolderContentsOperationCompleted;
        
        private System.Threading.SendOrPostCallback objectExistOperationCompleted;
        
        private System.Threading.SendOrPostCallback createFolderInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback createObjectInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback uploadObjectOperationCompleted;
        
        private System.Threading.SendOrPostCallback downloadObjectOperationCompleted;
        
        private System.Threading.SendOrPostCallback downloadObjectInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback getObjectInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback getObjectInfoInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback getObjectInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback copyObjectOperationCompleted;
        
        private System.Threading.SendOrPostCallback copyObjectInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback renameObjectOperationCompleted;
        
        private System.Threading.SendOrPostCallback renameObjectInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback deleteObjectOperationCompleted;
        
        private System.Threading.SendOrPostCallback deleteObjectInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback uploadXLIFFOperationCompleted;
        
        private System.Threading.SendOrPostCallback uploadXLIFFInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback downloadXLIFFOperationCompleted;
        
        private System.Threading.SendOrPostCallback downloadXLIFFInSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback getMobileAppStorePathOperationCompleted;
        
        private System.Threading.SendOrPostCallback getMobileAppStorePathInSessionOperationCompleted;
        
        public CatalogService(string _url)
        {
            this.Url = _url + "/services/v2/CatalogService";
        }

        public event getObjectCompletedEventHandler getObjectCompleted;
        
        public event createObjectCompletedEventHandler createObjectCompleted;
        
        public event objectExistInSessionCompletedEventHandler objectExistInSessionCompleted;
        
        public event uploadObjectInSessionCompletedEventHandler uploadObjectInSessionCompleted;
        
        public event updateObjectInSessionCompletedEventHandler updateObjectInSessionCompleted;
        
        public event getFolderContentsInSessionCompletedEventHandler getFolderContentsInSessionCompleted;
        
        public event createFolderCompletedEventHandler createFolderCompleted;
        
        public event updateObjectCompletedEventHandler updateObjectCompleted;
        
        public event getFolderContentsCompletedEventHandler getFolderContentsCompleted;
        
        public event objectExistCompletedEventHandler objectExistCompleted;
        
        public event createFolderInSessionCompletedEventHandler createFolderInSessionCompleted;
        
        public event createObjectInSessionCompletedEventHandler createObjectInSessionCompleted;
        
        public event uploadObjectCompletedEventHandler uploadObjectCompleted;
        
        public event downloadObjectCompletedEventHandler downloadObjectCompleted;
        
        public event downloadObjectInSessionCompletedEventHandler downloadObjectInSessionCompleted;
        
        public event getObjectInfoCompletedEventHandler getObjectInfoCompleted;
        
        public event getObjectInfoInSessionCompletedEventHandler getObjectInfoInSessionCompleted;
        
        public event getObjectInSessionCompletedEventHandler getObjectInSessionCompleted;
        
        public event copyObjectCompletedEventHandler copyObjectCompleted;
        
        public event copyObjectInSessionCompletedEventHandler copyObjectInSessionCompleted;
        
        public event renameObjectCompletedEventHandler renameObjectCompleted;
        
        public event renameObjectInSessionCompletedEventHandler renameObjectInSessionCompleted;
        
        public event deleteObjectCompletedEventHandler deleteObjectCompleted;
        
        public event deleteObjectInSessionCompletedEventHandler deleteObjectInSessionCompleted;
        
        public event uploadXLIFFCompletedEventHandler uploadXLIFFCompleted;
        
        public event uploadXLIFFInSessionCompletedEventHandler uploadXLIFFInSessionCompleted;
        
        public event downloadXLIFFCompletedEventHandler downloadXLIFFCompleted;
        
        public event downloadXLIFFInSessionCompletedEventHandler downloadXLIFFInSessionCompleted;
        
        public event getMobileAppStorePathCompletedEventHandler getMobileAppStorePathCompleted;
        
        public event getMobileAppStorePathInSessionCompletedEventHandler getMobileAppStorePathInSessionCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getObjectReturn", DataType="base64Binary")]
        public byte[] getObject(string objectAbsolutePath, string userID, string password) {
            object[] results = this.Invoke("getObject", new object[] {
                        objectAbsolutePath,
                        userID,
                        password});
            return ((byte[])(results[0]));
        }
        
        public System.IAsyncResult BegingetObject(string objectAbsolutePath, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getObject", new object[] {
                        objectAbsolutePath,
                        userID,
                        password}, callback, asyncState);
        }
        
        public byte[] EndgetObject(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((byte[])(results[0]));
        }
        
        public void getObjectAsync(string objectAbsolutePath, string userID, string password) {
            this.getObjectAsync(objectAbsolutePath, userID, password, null);
        }
        
        public void getObjectAsync(string objectAbsolutePath, string userID, string password, object userState) {
            if ((this.getObjectOperationCompleted == null)) {
                this.getObjectOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetObjectOperationCompleted);
            }
            this.InvokeAsync("getObject", new object[] {
                        objectAbsolutePath,
                        userID,
                        password}, this.getObjectOperationCompleted, userState);
        }
        
        private void OngetObjectOperationCompleted(object arg) {
            if ((this.getObjectCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getObjectCompleted(this, new getObjectCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("createObjectReturn")]
        public string createObject(string folderAbsolutePathURL, string objectName, string objectType, string objectDescription, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] objectData, string userID, string password) {
            object[] results = this.Invoke("createObject", new object[] {
                        folderAbsolutePathURL,
                        objectName,
                        objectType,
                        objectDescription,
                        objectData,
                        userID,
                        password});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BegincreateObject(string folderAbsolutePathURL, string objectName, string objectType, string objectDescription, byte[] objectData, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("createObject", new object[] {
                        folderAbsolutePathURL,
                        objectName,
                        objectType,
                        objectDescription,
                        objectData,
                        userID,
                        password}, callback, asyncState);
        }
        
        public string EndcreateObject(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        public void createObjectAsync(string folderAbsolutePathURL, string objectName, string objectType, string objectDescription, byte[] objectData, string userID, string password) {
            this.createObjectAsync(folderAbsolutePathURL, objectName, objectType, objectDescription, objectData, userID, password, null);
        }
        
        public void createObjectAsync(string folderAbsolutePathURL, string objectName, string objectType, string objectDescription, byte[] objectData, string userID, string password, object userState) {
            if ((this.createObjectOperationCompleted == null)) {
                this.createObjectOperationCompleted = new System.Threading.SendOrPostCallback(this.OncreateObjectOperationCompleted);
            }
            this.InvokeAsync("createObject", new object[] {
                        folderAbsolutePathURL,
                        objectName,
                        objectType,
                        objectDescription,
                        objectData,
                        userID,
                        password}, this.createObjectOperationCompleted, userState);
        }
        
        private void OncreateObjectOperationCompleted(object arg) {
            if ((this.createObjectCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.createObjectCompleted(this, new createObjectCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("objectExistInSessionReturn")]
        public bool objectExistInSession(string reportObjectAbsolutePath, string bipSessionToken) {
            object[] results = this.Invoke("objectExistInSession", new object[] {
                        reportObjectAbsolutePath,
                        bipSessionToken});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginobjectExistInSession(string reportObjectAbsolutePath, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("objectExistInSession", new object[] {
                        reportObjectAbsolutePath,
                        bipSessionToken}, callback, asyncState);
        }
        
        public bool EndobjectExistInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void objectExistInSessionAsync(string reportObjectAbsolutePath, string bipSessionToken) {
            this.objectExistInSessionAsync(reportObjectAbsolutePath, bipSessionToken, null);
        }
        
        public void objectExistInSessionAsync(string reportObjectAbsolutePath, string bipSessionToken, object userState) {
            if ((this.objectExistInSessionOperationCompleted == null)) {
                this.objectExistInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnobjectExistInSessionOperationCompleted);
            }
            this.InvokeAsync("objectExistInSession", new object[] {
                        reportObjectAbsolutePath,
                        bipSessionToken}, this.objectExistInSessionOperationCompleted, userState);
        }
        
        private void OnobjectExistInSessionOperationCompleted(object arg) {
            if ((this.objectExistInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.objectExistInSessionCompleted(this, new objectExistInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("uploadObjectInSessionReturn")]
        public string uploadObjectInSession(string reportObjectAbsolutePathURL, string objectType, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] objectZippedData, string bipSessionToken) {
            object[] results = this.Invoke("uploadObjectInSession", new object[] {
                        reportObjectAbsolutePathURL,
                        objectType,
                        objectZippedData,
                        bipSessionToken});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginuploadObjectInSession(string reportObjectAbsolutePathURL, string objectType, byte[] objectZippedData, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("uploadObjectInSession", new object[] {
                        reportObjectAbsolutePathURL,
                        objectType,
                        objectZippedData,
                        bipSessionToken}, callback, asyncState);
        }
        
        public string EnduploadObjectInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        public void uploadObjectInSessionAsync(string reportObjectAbsolutePathURL, string objectType, byte[] objectZippedData, string bipSessionToken) {
            this.uploadObjectInSessionAsync(reportObjectAbsolutePathURL, objectType, objectZippedData, bipSessionToken, null);
        }
        
        public void uploadObjectInSessionAsync(string reportObjectAbsolutePathURL, string objectType, byte[] objectZippedData, string bipSessionToken, object userState) {
            if ((this.uploadObjectInSessionOperationCompleted == null)) {
                this.uploadObjectInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnuploadObjectInSessionOperationCompleted);
            }
            this.InvokeAsync("uploadObjectInSession", new object[] {
                        reportObjectAbsolutePathURL,
                        objectType,
                        objectZippedData,
                        bipSessionToken}, this.uploadObjectInSessionOperationCompleted, userState);
        }
        
        private void OnuploadObjectInSessionOperationCompleted(object arg) {
            if ((this.uploadObjectInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.uploadObjectInSessionCompleted(this, new uploadObjectInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("updateObjectInSessionReturn")]
        public bool updateObjectInSession(string objectAbsolutePath, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] objectData, string bipSessionToken) {
            object[] results = this.Invoke("updateObjectInSession", new object[] {
                        objectAbsolutePath,
                        objectData,
                        bipSessionToken});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginupdateObjectInSession(string objectAbsolutePath, byte[] objectData, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("updateObjectInSession", new object[] {
                        objectAbsolutePath,
                        objectData,
                        bipSessionToken}, callback, asyncState);
        }
        
        public bool EndupdateObjectInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void updateObjectInSessionAsync(string objectAbsolutePath, byte[] objectData, string bipSessionToken) {
            this.updateObjectInSessionAsync(objectAbsolutePath, objectData, bipSessionToken, null);
        }
        
        public void updateObjectInSessionAsync(string objectAbsolutePath, byte[] objectData, string bipSessionToken, object userState) {
            if ((this.updateObjectInSessionOperationCompleted == null)) {
                this.updateObjectInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnupdateObjectInSessionOperationCompleted);
            }
            this.InvokeAsync("updateObjectInSession", new object[] {
                        objectAbsolutePath,
                        objectData,
                        bipSessionToken}, this.updateObjectInSessionOperationCompleted, userState);
        }
        
        private void OnupdateObjectInSessionOperationCompleted(object arg) {
            if ((this.updateObjectInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.updateObjectInSessionCompleted(this, new updateObjectInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getFolderContentsInSessionReturn")]
        public CatalogContents getFolderContentsInSession(string folderAbsolutePath, string bipSessionToken) {
            object[] results = this.Invoke("getFolderContentsInSession", new object[] {
                        folderAbsolutePath,
                        bipSessionToken});
            return ((CatalogContents)(results[0]));
        }
        
        public System.IAsyncResult BegingetFolderContentsInSession(string folderAbsolutePath, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getFolderContentsInSession", new object[] {
                        folderAbsolutePath,
                        bipSessionToken}, callback, asyncState);
        }
        
        public CatalogContents EndgetFolderContentsInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((CatalogContents)(results[0]));
        }
        
        public void getFolderContentsInSessionAsync(string folderAbsolutePath, string bipSessionToken) {
            this.getFolderContentsInSessionAsync(folderAbsolutePath, bipSessionToken, null);
        }
        
        public void getFolderContentsInSessionAsync(string folderAbsolutePath, string bipSessionToken, object userState) {
            if ((this.getFolderContentsInSessionOperationCompleted == null)) {
                this.getFolderContentsInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetFolderContentsInSessionOperationCompleted);
            }
            this.InvokeAsync("getFolderContentsInSession", new object[] {
                        folderAbsolutePath,
                        bipSessionToken}, this.getFolderContentsInSessionOperationCompleted, userState);
        }
        
        private void OngetFolderContentsInSessionOperationCompleted(object arg) {
            if ((this.getFolderContentsInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getFolderContentsInSessionCompleted(this, new getFolderContentsInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("createFolderReturn")]
        public string createFolder(string folderAbsolutePath, string userID, string password) {
            object[] results = this.Invoke("createFolder", new object[] {
                        folderAbsolutePath,
                        userID,
                        password});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BegincreateFolder(string folderAbsolutePath, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("createFolder", new object[] {
                        folderAbsolutePath,
                        userID,
                        password}, callback, asyncState);
        }
        
        public string EndcreateFolder(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        public void createFolderAsync(string folderAbsolutePath, string userID, string password) {
            this.createFolderAsync(folderAbsolutePath, userID, password, null);
        }
        
        public void createFolderAsync(string folderAbsolutePath, string userID, string password, object userState) {
            if ((this.createFolderOperationCompleted == null)) {
                this.createFolderOperationCompleted = new System.Threading.SendOrPostCallback(this.OncreateFolderOperationCompleted);
            }
            this.InvokeAsync("createFolder", new object[] {
                        folderAbsolutePath,
                        userID,
                        password}, this.createFolderOperationCompleted, userState);
        }
        
        private void OncreateFolderOperationCompleted(object arg) {
            if ((this.createFolderCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.createFolderCompleted(this, new createFolderCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("updateObjectReturn")]
        public bool updateObject(string objectAbsolutePath, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] objectData, string userID, string password) {
            object[] results = this.Invoke("updateObject", new object[] {
                        objectAbsolutePath,
                        objectData,
                        userID,
                        password});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginupdateObject(string objectAbsolutePath, byte[] objectData, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("updateObject", new object[] {
                        objectAbsolutePath,
                        objectData,
                        userID,
                        password}, callback, asyncState);
        }
        
        public bool EndupdateObject(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void updateObjectAsync(string objectAbsolutePath, byte[] objectData, string userID, string password) {
            this.updateObjectAsync(objectAbsolutePath, objectData, userID, password, null);
        }
        
        public void updateObjectAsync(string objectAbsolutePath, byte[] objectData, string userID, string password, object userState) {
            if ((this.updateObjectOperationCompleted == null)) {
                this.updateObjectOperationCompleted = new System.Threading.SendOrPostCallback(this.OnupdateObjectOperationCompleted);
            }
            this.InvokeAsync("updateObject", new object[] {
                        objectAbsolutePath,
                        objectData,
                        userID,
                        password}, this.updateObjectOperationCompleted, userState);
        }
        
        private void OnupdateObjectOperationCompleted(object arg) {
            if ((this.updateObjectCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.updateObjectCompleted(this, new updateObjectCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getFolderContentsReturn")]
        public CatalogContents getFolderContents(string folderAbsolutePath, string userID, string password) {
            object[] results = this.Invoke("getFolderContents", new object[] {
                        folderAbsolutePath,
                        userID,
                        password});
            return ((CatalogContents)(results[0]));
        }
        
        public System.IAsyncResult BegingetFolderContents(string folderAbsolutePath, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getFolderContents", new object[] {
                        folderAbsolutePath,
                        userID,
                        password}, callback, asyncState);
        }
        
        public CatalogContents EndgetFolderContents(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((CatalogContents)(results[0]));
        }
        
        public void getFolderContentsAsync(string folderAbsolutePath, string userID, string password) {
            this.getFolderContentsAsync(folderAbsolutePath, userID, password, null);
        }
        
        public void getFolderContentsAsync(string folderAbsolutePath, string userID, string password, object userState) {
            if ((this.getFolderContentsOperationCompleted == null)) {
                this.getFolderContentsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetFolderContentsOperationCompleted);
            }
            this.InvokeAsync("getFolderContents", new object[] {
                        folderAbsolutePath,
                        userID,
                        password}, this.getFolderContentsOperationCompleted, userState);
        }
        
        private void OngetFolderContentsOperationCompleted(object arg) {
            if ((this.getFolderContentsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getFolderContentsCompleted(this, new getFolderContentsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("objectExistReturn")]
        public bool objectExist(string reportObjectAbsolutePath, string userID, string password) {
            object[] results = this.Invoke("objectExist", new object[] {
                        reportObjectAbsolutePath,
                        userID,
                        password});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginobjectExist(string reportObjectAbsolutePath, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("objectExist", new object[] {
                        reportObjectAbsolutePath,
                        userID,
                        password}, callback, asyncState);
        }
        
        public bool EndobjectExist(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void objectExistAsync(string reportObjectAbsolutePath, string userID, string password) {
            this.objectExistAsync(reportObjectAbsolutePath, userID, password, null);
        }
        
        public void objectExistAsync(string reportObjectAbsolutePath, string userID, string password, object userState) {
            if ((this.objectExistOperationCompleted == null)) {
                this.objectExistOperationCompleted = new System.Threading.SendOrPostCallback(this.OnobjectExistOperationCompleted);
            }
            this.InvokeAsync("objectExist", new object[] {
                        reportObjectAbsolutePath,
                        userID,
                        password}, this.objectExistOperationCompleted, userState);
        }
        
        private void OnobjectExistOperationCompleted(object arg) {
            if ((this.objectExistCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.objectExistCompleted(this, new objectExistCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("createFolderInSessionReturn")]
        public string createFolderInSession(string folderAbsolutePath, string bipSessionToken) {
            object[] results = this.Invoke("createFolderInSession", new object[] {
                        folderAbsolutePath,
                        bipSessionToken});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BegincreateFolderInSession(string folderAbsolutePath, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("createFolderInSession", new object[] {
                        folderAbsolutePath,
                        bipSessionToken}, callback, asyncState);
        }
        
        public string EndcreateFolderInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        public void createFolderInSessionAsync(string folderAbsolutePath, string bipSessionToken) {
            this.createFolderInSessionAsync(folderAbsolutePath, bipSessionToken, null);
        }
        
        public void createFolderInSessionAsync(string folderAbsolutePath, string bipSessionToken, object userState) {
            if ((this.createFolderInSessionOperationCompleted == null)) {
                this.createFolderInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OncreateFolderInSessionOperationCompleted);
            }
            this.InvokeAsync("createFolderInSession", new object[] {
                        folderAbsolutePath,
                        bipSessionToken}, this.createFolderInSessionOperationCompleted, userState);
        }
        
        private void OncreateFolderInSessionOperationCompleted(object arg) {
            if ((this.createFolderInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.createFolderInSessionCompleted(this, new createFolderInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("createObjectInSessionReturn")]
        public string createObjectInSession(string folderAbsolutePathURL, string objectName, string objectType, string objectDescription, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] objectData, string bipSessionToken) {
            object[] results = this.Invoke("createObjectInSession", new object[] {
                        folderAbsolutePathURL,
                        objectName,
                        objectType,
                        objectDescription,
                        objectData,
                        bipSessionToken});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BegincreateObjectInSession(string folderAbsolutePathURL, string objectName, string objectType, string objectDescription, byte[] objectData, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("createObjectInSession", new object[] {
                        folderAbsolutePathURL,
                        objectName,
                        objectType,
                        objectDescription,
                        objectData,
                        bipSessionToken}, callback, asyncState);
        }
        
        public string EndcreateObjectInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        public void createObjectInSessionAsync(string folderAbsolutePathURL, string objectName, string objectType, string objectDescription, byte[] objectData, string bipSessionToken) {
            this.createObjectInSessionAsync(folderAbsolutePathURL, objectName, objectType, objectDescription, objectData, bipSessionToken, null);
        }
        
        public void createObjectInSessionAsync(string folderAbsolutePathURL, string objectName, string objectType, string objectDescription, byte[] objectData, string bipSessionToken, object userState) {
            if ((this.createObjectInSessionOperationCompleted == null)) {
                this.createObjectInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OncreateObjectInSessionOperationCompleted);
            }
            this.InvokeAsync("createObjectInSession", new object[] {
                        folderAbsolutePathURL,
                        objectName,
                        objectType,
                        objectDescription,
                        objectData,
                        bipSessionToken}, this.createObjectInSessionOperationCompleted, userState);
        }
        
        private void OncreateObjectInSessionOperationCompleted(object arg) {
            if ((this.createObjectInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.createObjectInSessionCompleted(this, new createObjectInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("uploadObjectReturn")]
        public string uploadObject(string reportObjectAbsolutePathURL, string objectType, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] objectZippedData, string userID, string password) {
            object[] results = this.Invoke("uploadObject", new object[] {
                        reportObjectAbsolutePathURL,
                        objectType,
                        objectZippedData,
                        userID,
                        password});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginuploadObject(string reportObjectAbsolutePathURL, string objectType, byte[] objectZippedData, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("uploadObject", new object[] {
                        reportObjectAbsolutePathURL,
                        objectType,
                        objectZippedData,
                        userID,
                        password}, callback, asyncState);
        }
        
        public string EnduploadObject(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        public void uploadObjectAsync(string reportObjectAbsolutePathURL, string objectType, byte[] objectZippedData, string userID, string password) {
            this.uploadObjectAsync(reportObjectAbsolutePathURL, objectType, objectZippedData, userID, password, null);
        }
        
        public void uploadObjectAsync(string reportObjectAbsolutePathURL, string objectType, byte[] objectZippedData, string userID, string password, object userState) {
            if ((this.uploadObjectOperationCompleted == null)) {
                this.uploadObjectOperationCompleted = new System.Threading.SendOrPostCallback(this.OnuploadObjectOperationCompleted);
            }
            this.InvokeAsync("uploadObject", new object[] {
                        reportObjectAbsolutePathURL,
                        objectType,
                        objectZippedData,
                        userID,
                        password}, this.uploadObjectOperationCompleted, userState);
        }
        
        private void OnuploadObjectOperationCompleted(object arg) {
            if ((this.uploadObjectCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.uploadObjectCompleted(this, new uploadObjectCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("downloadObjectReturn", DataType="base64Binary")]
        public byte[] downloadObject(string reportAbsolutePath, string userID, string password) {
            object[] results = this.Invoke("downloadObject", new object[] {
                        reportAbsolutePath,
                        userID,
                        password});
            return ((byte[])(results[0]));
        }
        
        public System.IAsyncResult BegindownloadObject(string reportAbsolutePath, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("downloadObject", new object[] {
                        reportAbsolutePath,
                        userID,
                        password}, callback, asyncState);
        }
        
        public byte[] EnddownloadObject(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((byte[])(results[0]));
        }
        
        public void downloadObjectAsync(string reportAbsolutePath, string userID, string password) {
            this.downloadObjectAsync(reportAbsolutePath, userID, password, null);
        }
        
        public void downloadObjectAsync(string reportAbsolutePath, string userID, string password, object userState) {
            if ((this.downloadObjectOperationCompleted == null)) {
                this.downloadObjectOperationCompleted = new System.Threading.SendOrPostCallback(this.OndownloadObjectOperationCompleted);
            }
            this.InvokeAsync("downloadObject", new object[] {
                        reportAbsolutePath,
                        userID,
                        password}, this.downloadObjectOperationCompleted, userState);
        }
        
        private void OndownloadObjectOperationCompleted(object arg) {
            if ((this.downloadObjectCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.downloadObjectCompleted(this, new downloadObjectCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("downloadObjectInSessionReturn", DataType="base64Binary")]
        public byte[] downloadObjectInSession(string reportAbsolutePath, string bipSessionToken) {
            object[] results = this.Invoke("downloadObjectInSession", new object[] {
                        reportAbsolutePath,
                        bipSessionToken});
            return ((byte[])(results[0]));
        }
        
        public System.IAsyncResult BegindownloadObjectInSession(string reportAbsolutePath, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("downloadObjectInSession", new object[] {
                        reportAbsolutePath,
                        bipSessionToken}, callback, asyncState);
        }
        
        public byte[] EnddownloadObjectInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((byte[])(results[0]));
        }
        
        public void downloadObjectInSessionAsync(string reportAbsolutePath, string bipSessionToken) {
            this.downloadObjectInSessionAsync(reportAbsolutePath, bipSessionToken, null);
        }
        
        public void downloadObjectInSessionAsync(string reportAbsolutePath, string bipSessionToken, object userState) {
            if ((this.downloadObjectInSessionOperationCompleted == null)) {
                this.downloadObjectInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OndownloadObjectInSessionOperationCompleted);
            }
            this.InvokeAsync("downloadObjectInSession", new object[] {
                        reportAbsolutePath,
                        bipSessionToken}, this.downloadObjectInSessionOperationCompleted, userState);
        }
        
        private void OndownloadObjectInSessionOperationCompleted(object arg) {
            if ((this.downloadObjectInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.downloadObjectInSessionCompleted(this, new downloadObjectInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getObjectInfoReturn")]
        public CatalogObjectInfo getObjectInfo(string objectAbsolutePath, string userID, string password) {
            object[] results = this.Invoke("getObjectInfo", new object[] {
                        objectAbsolutePath,
                        userID,
                        password});
            return ((CatalogObjectInfo)(results[0]));
        }
        
        public System.IAsyncResult BegingetObjectInfo(string objectAbsolutePath, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getObjectInfo", new object[] {
                        objectAbsolutePath,
                        userID,
                        password}, callback, asyncState);
        }
        
        public CatalogObjectInfo EndgetObjectInfo(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((CatalogObjectInfo)(results[0]));
        }
        
        public void getObjectInfoAsync(string objectAbsolutePath, string userID, string password) {
            this.getObjectInfoAsync(objectAbsolutePath, userID, password, null);
        }
        
        public void getObjectInfoAsync(string objectAbsolutePath, string userID, string password, object userState) {
            if ((this.getObjectInfoOperationCompleted == null)) {
                this.getObjectInfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetObjectInfoOperationCompleted);
            }
            this.InvokeAsync("getObjectInfo", new object[] {
                        objectAbsolutePath,
                        userID,
                        password}, this.getObjectInfoOperationCompleted, userState);
        }
        
        private void OngetObjectInfoOperationCompleted(object arg) {
            if ((this.getObjectInfoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getObjectInfoCompleted(this, new getObjectInfoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getObjectInfoInSessionReturn")]
        public CatalogObjectInfo getObjectInfoInSession(string objectAbsolutePath, string bipSessionToken) {
            object[] results = this.Invoke("getObjectInfoInSession", new object[] {
                        objectAbsolutePath,
                        bipSessionToken});
            return ((CatalogObjectInfo)(results[0]));
        }
        
        public System.IAsyncResult BegingetObjectInfoInSession(string objectAbsolutePath, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getObjectInfoInSession", new object[] {
                        objectAbsolutePath,
                        bipSessionToken}, callback, asyncState);
        }
        
        public CatalogObjectInfo EndgetObjectInfoInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((CatalogObjectInfo)(results[0]));
        }
        
        public void getObjectInfoInSessionAsync(string objectAbsolutePath, string bipSessionToken) {
            this.getObjectInfoInSessionAsync(objectAbsolutePath, bipSessionToken, null);
        }
        
        public void getObjectInfoInSessionAsync(string objectAbsolutePath, string bipSessionToken, object userState) {
            if ((this.getObjectInfoInSessionOperationCompleted == null)) {
                this.getObjectInfoInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetObjectInfoInSessionOperationCompleted);
            }
            this.InvokeAsync("getObjectInfoInSession", new object[] {
                        objectAbsolutePath,
                        bipSessionToken}, this.getObjectInfoInSessionOperationCompleted, userState);
        }
        
        private void OngetObjectInfoInSessionOperationCompleted(object arg) {
            if ((this.getObjectInfoInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getObjectInfoInSessionCompleted(this, new getObjectInfoInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getObjectInSessionReturn", DataType="base64Binary")]
        public byte[] getObjectInSession(string objectAbsolutePath, string bipSessionToken) {
            object[] results = this.Invoke("getObjectInSession", new object[] {
                        objectAbsolutePath,
                        bipSessionToken});
            return ((byte[])(results[0]));
        }
        
        public System.IAsyncResult BegingetObjectInSession(string objectAbsolutePath, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getObjectInSession", new object[] {
                        objectAbsolutePath,
                        bipSessionToken}, callback, asyncState);
        }
        
        public byte[] EndgetObjectInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((byte[])(results[0]));
        }
        
        public void getObjectInSessionAsync(string objectAbsolutePath, string bipSessionToken) {
            this.getObjectInSessionAsync(objectAbsolutePath, bipSessionToken, null);
        }
        
        public void getObjectInSessionAsync(string objectAbsolutePath, string bipSessionToken, object userState) {
            if ((this.getObjectInSessionOperationCompleted == null)) {
                this.getObjectInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetObjectInSessionOperationCompleted);
            }
            this.InvokeAsync("getObjectInSession", new object[] {
                        objectAbsolutePath,
                        bipSessionToken}, this.getObjectInSessionOperationCompleted, userState);
        }
        
        private void OngetObjectInSessionOperationCompleted(object arg) {
            if ((this.getObjectInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getObjectInSessionCompleted(this, new getObjectInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("copyObjectReturn")]
        public bool copyObject(string srcObjectAbsolutePath, string destFolderAbsolutePath, string newName, string userID, string password) {
            object[] results = this.Invoke("copyObject", new object[] {
                        srcObjectAbsolutePath,
                        destFolderAbsolutePath,
                        newName,
                        userID,
                        password});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BegincopyObject(string srcObjectAbsolutePath, string destFolderAbsolutePath, string newName, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("copyObject", new object[] {
                        srcObjectAbsolutePath,
                        destFolderAbsolutePath,
                        newName,
                        userID,
                        password}, callback, asyncState);
        }
        
        public bool EndcopyObject(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void copyObjectAsync(string srcObjectAbsolutePath, string destFolderAbsolutePath, string newName, string userID, string password) {
            this.copyObjectAsync(srcObjectAbsolutePath, destFolderAbsolutePath, newName, userID, password, null);
        }
        
        public void copyObjectAsync(string srcObjectAbsolutePath, string destFolderAbsolutePath, string newName, string userID, string password, object userState) {
            if ((this.copyObjectOperationCompleted == null)) {
                this.copyObjectOperationCompleted = new System.Threading.SendOrPostCallback(this.OncopyObjectOperationCompleted);
            }
            this.InvokeAsync("copyObject", new object[] {
                        srcObjectAbsolutePath,
                        destFolderAbsolutePath,
                        newName,
                        userID,
                        password}, this.copyObjectOperationCompleted, userState);
        }
        
        private void OncopyObjectOperationCompleted(object arg) {
            if ((this.copyObjectCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.copyObjectCompleted(this, new copyObjectCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("copyObjectInSessionReturn")]
        public bool copyObjectInSession(string srcObjectAbsolutePath, string destFolderAbsolutePath, string newName, string bipSessionToken) {
            object[] results = this.Invoke("copyObjectInSession", new object[] {
                        srcObjectAbsolutePath,
                        destFolderAbsolutePath,
                        newName,
                        bipSessionToken});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BegincopyObjectInSession(string srcObjectAbsolutePath, string destFolderAbsolutePath, string newName, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("copyObjectInSession", new object[] {
                        srcObjectAbsolutePath,
                        destFolderAbsolutePath,
                        newName,
                        bipSessionToken}, callback, asyncState);
        }
        
        public bool EndcopyObjectInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void copyObjectInSessionAsync(string srcObjectAbsolutePath, string destFolderAbsolutePath, string newName, string bipSessionToken) {
            this.copyObjectInSessionAsync(srcObjectAbsolutePath, destFolderAbsolutePath, newName, bipSessionToken, null);
        }
        
        public void copyObjectInSessionAsync(string srcObjectAbsolutePath, string destFolderAbsolutePath, string newName, string bipSessionToken, object userState) {
            if ((this.copyObjectInSessionOperationCompleted == null)) {
                this.copyObjectInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OncopyObjectInSessionOperationCompleted);
            }
            this.InvokeAsync("copyObjectInSession", new object[] {
                        srcObjectAbsolutePath,
                        destFolderAbsolutePath,
                        newName,
                        bipSessionToken}, this.copyObjectInSessionOperationCompleted, userState);
        }
        
        private void OncopyObjectInSessionOperationCompleted(object arg) {
            if ((this.copyObjectInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.copyObjectInSessionCompleted(this, new copyObjectInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("renameObjectReturn")]
        public bool renameObject(string objectAbsolutePath, string newName, string userID, string password) {
            object[] results = this.Invoke("renameObject", new object[] {
                        objectAbsolutePath,
                        newName,
                        userID,
                        password});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginrenameObject(string objectAbsolutePath, string newName, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("renameObject", new object[] {
                        objectAbsolutePath,
                        newName,
                        userID,
                        password}, callback, asyncState);
        }
        
        public bool EndrenameObject(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void renameObjectAsync(string objectAbsolutePath, string newName, string userID, string password) {
            this.renameObjectAsync(objectAbsolutePath, newName, userID, password, null);
        }
        
        public void renameObjectAsync(string objectAbsolutePath, string newName, string userID, string password, object userState) {
            if ((this.renameObjectOperationCompleted == null)) {
                this.renameObjectOperationCompleted = new System.Threading.SendOrPostCallback(this.OnrenameObjectOperationCompleted);
            }
            this.InvokeAsync("renameObject", new object[] {
                        objectAbsolutePath,
                        newName,
                        userID,
                        password}, this.renameObjectOperationCompleted, userState);
        }
        
        private void OnrenameObjectOperationCompleted(object arg) {
            if ((this.renameObjectCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.renameObjectCompleted(this, new renameObjectCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("renameObjectInSessionReturn")]
        public bool renameObjectInSession(string objectAbsolutePath, string newName, string bipSessionToken) {
            object[] results = this.Invoke("renameObjectInSession", new object[] {
                        objectAbsolutePath,
                        newName,
                        bipSessionToken});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginrenameObjectInSession(string objectAbsolutePath, string newName, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("renameObjectInSession", new object[] {
                        objectAbsolutePath,
                        newName,
                        bipSessionToken}, callback, asyncState);
        }
        
        public bool EndrenameObjectInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void renameObjectInSessionAsync(string objectAbsolutePath, string newName, string bipSessionToken) {
            this.renameObjectInSessionAsync(objectAbsolutePath, newName, bipSessionToken, null);
        }
        
        public void renameObjectInSessionAsync(string objectAbsolutePath, string newName, string bipSessionToken, object userState) {
            if ((this.renameObjectInSessionOperationCompleted == null)) {
                this.renameObjectInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnrenameObjectInSessionOperationCompleted);
            }
            this.InvokeAsync("renameObjectInSession", new object[] {
                        objectAbsolutePath,
                        newName,
                        bipSessionToken}, this.renameObjectInSessionOperationCompleted, userState);
        }
        
        private void OnrenameObjectInSessionOperationCompleted(object arg) {
            if ((this.renameObjectInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.renameObjectInSessionCompleted(this, new renameObjectInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("deleteObjectReturn")]
        public bool deleteObject(string objectAbsolutePath, string userID, string password) {
            object[] results = this.Invoke("deleteObject", new object[] {
                        objectAbsolutePath,
                        userID,
                        password});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BegindeleteObject(string objectAbsolutePath, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("deleteObject", new object[] {
                        objectAbsolutePath,
                        userID,
                        password}, callback, asyncState);
        }
        
        public bool EnddeleteObject(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void deleteObjectAsync(string objectAbsolutePath, string userID, string password) {
            this.deleteObjectAsync(objectAbsolutePath, userID, password, null);
        }
        
        public void deleteObjectAsync(string objectAbsolutePath, string userID, string password, object userState) {
            if ((this.deleteObjectOperationCompleted == null)) {
                this.deleteObjectOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeleteObjectOperationCompleted);
            }
            this.InvokeAsync("deleteObject", new object[] {
                        objectAbsolutePath,
                        userID,
                        password}, this.deleteObjectOperationCompleted, userState);
        }
        
        private void OndeleteObjectOperationCompleted(object arg) {
            if ((this.deleteObjectCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.deleteObjectCompleted(this, new deleteObjectCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("deleteObjectInSessionReturn")]
        public bool deleteObjectInSession(string objectAbsolutePath, string bipSessionToken) {
            object[] results = this.Invoke("deleteObjectInSession", new object[] {
                        objectAbsolutePath,
                        bipSessionToken});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BegindeleteObjectInSession(string objectAbsolutePath, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("deleteObjectInSession", new object[] {
                        objectAbsolutePath,
                        bipSessionToken}, callback, asyncState);
        }
        
        public bool EnddeleteObjectInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void deleteObjectInSessionAsync(string objectAbsolutePath, string bipSessionToken) {
            this.deleteObjectInSessionAsync(objectAbsolutePath, bipSessionToken, null);
        }
        
        public void deleteObjectInSessionAsync(string objectAbsolutePath, string bipSessionToken, object userState) {
            if ((this.deleteObjectInSessionOperationCompleted == null)) {
                this.deleteObjectInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeleteObjectInSessionOperationCompleted);
            }
            this.InvokeAsync("deleteObjectInSession", new object[] {
                        objectAbsolutePath,
                        bipSessionToken}, this.deleteObjectInSessionOperationCompleted, userState);
        }
        
        private void OndeleteObjectInSessionOperationCompleted(object arg) {
            if ((this.deleteObjectInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.deleteObjectInSessionCompleted(this, new deleteObjectInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("uploadXLIFFReturn")]
        public bool uploadXLIFF(string objectAbsolutePath, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] xliffData, string locale, string userID, string password) {
            object[] results = this.Invoke("uploadXLIFF", new object[] {
                        objectAbsolutePath,
                        xliffData,
                        locale,
                        userID,
                        password});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginuploadXLIFF(string objectAbsolutePath, byte[] xliffData, string locale, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("uploadXLIFF", new object[] {
                        objectAbsolutePath,
                        xliffData,
                        locale,
                        userID,
                        password}, callback, asyncState);
        }
        
        public bool EnduploadXLIFF(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void uploadXLIFFAsync(string objectAbsolutePath, byte[] xliffData, string locale, string userID, string password) {
            this.uploadXLIFFAsync(objectAbsolutePath, xliffData, locale, userID, password, null);
        }
        
        public void uploadXLIFFAsync(string objectAbsolutePath, byte[] xliffData, string locale, string userID, string password, object userState) {
            if ((this.uploadXLIFFOperationCompleted == null)) {
                this.uploadXLIFFOperationCompleted = new System.Threading.SendOrPostCallback(this.OnuploadXLIFFOperationCompleted);
            }
            this.InvokeAsync("uploadXLIFF", new object[] {
                        objectAbsolutePath,
                        xliffData,
                        locale,
                        userID,
                        password}, this.uploadXLIFFOperationCompleted, userState);
        }
        
        private void OnuploadXLIFFOperationCompleted(object arg) {
            if ((this.uploadXLIFFCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.uploadXLIFFCompleted(this, new uploadXLIFFCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("uploadXLIFFInSessionReturn")]
        public bool uploadXLIFFInSession(string objectAbsolutePath, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] xliffData, string locale, string bipSessionToken) {
            object[] results = this.Invoke("uploadXLIFFInSession", new object[] {
                        objectAbsolutePath,
                        xliffData,
                        locale,
                        bipSessionToken});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginuploadXLIFFInSession(string objectAbsolutePath, byte[] xliffData, string locale, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("uploadXLIFFInSession", new object[] {
                        objectAbsolutePath,
                        xliffData,
                        locale,
                        bipSessionToken}, callback, asyncState);
        }
        
        public bool EnduploadXLIFFInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void uploadXLIFFInSessionAsync(string objectAbsolutePath, byte[] xliffData, string locale, string bipSessionToken) {
            this.uploadXLIFFInSessionAsync(objectAbsolutePath, xliffData, locale, bipSessionToken, null);
        }
        
        public void uploadXLIFFInSessionAsync(string objectAbsolutePath, byte[] xliffData, string locale, string bipSessionToken, object userState) {
            if ((this.uploadXLIFFInSessionOperationCompleted == null)) {
                this.uploadXLIFFInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnuploadXLIFFInSessionOperationCompleted);
            }
            this.InvokeAsync("uploadXLIFFInSession", new object[] {
                        objectAbsolutePath,
                        xliffData,
                        locale,
                        bipSessionToken}, this.uploadXLIFFInSessionOperationCompleted, userState);
        }
        
        private void OnuploadXLIFFInSessionOperationCompleted(object arg) {
            if ((this.uploadXLIFFInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.uploadXLIFFInSessionCompleted(this, new uploadXLIFFInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("downloadXLIFFReturn", DataType="base64Binary")]
        public byte[] downloadXLIFF(string objectAbsolutePath, string locale, string userID, string password) {
            object[] results = this.Invoke("downloadXLIFF", new object[] {
                        objectAbsolutePath,
                        locale,
                        userID,
                        password});
            return ((byte[])(results[0]));
        }
        
        public System.IAsyncResult BegindownloadXLIFF(string objectAbsolutePath, string locale, string userID, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("downloadXLIFF", new object[] {
                        objectAbsolutePath,
                        locale,
                        userID,
                        password}, callback, asyncState);
        }
        
        public byte[] EnddownloadXLIFF(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((byte[])(results[0]));
        }
        
        public void downloadXLIFFAsync(string objectAbsolutePath, string locale, string userID, string password) {
            this.downloadXLIFFAsync(objectAbsolutePath, locale, userID, password, null);
        }
        
        public void downloadXLIFFAsync(string objectAbsolutePath, string locale, string userID, string password, object userState) {
            if ((this.downloadXLIFFOperationCompleted == null)) {
                this.downloadXLIFFOperationCompleted = new System.Threading.SendOrPostCallback(this.OndownloadXLIFFOperationCompleted);
            }
            this.InvokeAsync("downloadXLIFF", new object[] {
                        objectAbsolutePath,
                        locale,
                        userID,
                        password}, this.downloadXLIFFOperationCompleted, userState);
        }
        
        private void OndownloadXLIFFOperationCompleted(object arg) {
            if ((this.downloadXLIFFCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.downloadXLIFFCompleted(this, new downloadXLIFFCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("downloadXLIFFInSessionReturn", DataType="base64Binary")]
        public byte[] downloadXLIFFInSession(string objectAbsolutePath, string locale, string bipSessionToken) {
            object[] results = this.Invoke("downloadXLIFFInSession", new object[] {
                        objectAbsolutePath,
                        locale,
                        bipSessionToken});
            return ((byte[])(results[0]));
        }
        
        public System.IAsyncResult BegindownloadXLIFFInSession(string objectAbsolutePath, string locale, string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("downloadXLIFFInSession", new object[] {
                        objectAbsolutePath,
                        locale,
                        bipSessionToken}, callback, asyncState);
        }
        
        public byte[] EnddownloadXLIFFInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((byte[])(results[0]));
        }
        
        public void downloadXLIFFInSessionAsync(string objectAbsolutePath, string locale, string bipSessionToken) {
            this.downloadXLIFFInSessionAsync(objectAbsolutePath, locale, bipSessionToken, null);
        }
        
        public void downloadXLIFFInSessionAsync(string objectAbsolutePath, string locale, string bipSessionToken, object userState) {
            if ((this.downloadXLIFFInSessionOperationCompleted == null)) {
                this.downloadXLIFFInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OndownloadXLIFFInSessionOperationCompleted);
            }
            this.InvokeAsync("downloadXLIFFInSession", new object[] {
                        objectAbsolutePath,
                        locale,
                        bipSessionToken}, this.downloadXLIFFInSessionOperationCompleted, userState);
        }
        
        private void OndownloadXLIFFInSessionOperationCompleted(object arg) {
            if ((this.downloadXLIFFInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.downloadXLIFFInSessionCompleted(this, new downloadXLIFFInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getMobileAppStorePathReturn")]
        public string getMobileAppStorePath(string userID, string password) {
            object[] results = this.Invoke("getMobileAppStorePath", new object[] {
                        userID,
                        password});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BegingetMobileAppStorePath(string userID, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getMobileAppStorePath", new object[] {
                        userID,
                        password}, callback, asyncState);
        }
        
        public string EndgetMobileAppStorePath(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        public void getMobileAppStorePathAsync(string userID, string password) {
            this.getMobileAppStorePathAsync(userID, password, null);
        }
        
        public void getMobileAppStorePathAsync(string userID, string password, object userState) {
            if ((this.getMobileAppStorePathOperationCompleted == null)) {
                this.getMobileAppStorePathOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetMobileAppStorePathOperationCompleted);
            }
            this.InvokeAsync("getMobileAppStorePath", new object[] {
                        userID,
                        password}, this.getMobileAppStorePathOperationCompleted, userState);
        }
        
        private void OngetMobileAppStorePathOperationCompleted(object arg) {
            if ((this.getMobileAppStorePathCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getMobileAppStorePathCompleted(this, new getMobileAppStorePathCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="http://xmlns.oracle.com/oxp/service/v2", ResponseNamespace="http://xmlns.oracle.com/oxp/service/v2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("getMobileAppStorePathInSessionReturn")]
        public string getMobileAppStorePathInSession(string bipSessionToken) {
            object[] results = this.Invoke("getMobileAppStorePathInSession", new object[] {
                        bipSessionToken});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BegingetMobileAppStorePathInSession(string bipSessionToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getMobileAppStorePathInSession", new object[] {
                        bipSessionToken}, callback, asyncState);
        }
        
        public string EndgetMobileAppStorePathInSession(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        public void getMobileAppStorePathInSessionAsync(string bipSessionToken) {
            this.getMobileAppStorePathInSessionAsync(bipSessionToken, null);
        }
        
        public void getMobileAppStorePathInSessionAsync(string bipSessionToken, object userState) {
            if ((this.getMobileAppStorePathInSessionOperationCompleted == null)) {
                this.getMobileAppStorePathInSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetMobileAppStorePathInSessionOperationCompleted);
            }
            this.InvokeAsync("getMobileAppStorePathInSession", new object[] {
                        bipSessionToken}, this.getMobileAppStorePathInSessionOperationCompleted, userState);
        }
        
        private void OngetMobileAppStorePathInSessionOperationCompleted(object arg) {
            if ((this.getMobileAppStorePathInSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getMobileAppStorePathInSessionCompleted(this, new getMobileAppStorePathInSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
