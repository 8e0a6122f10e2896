#pragma warning disable 1591

namespace Selvivik.Data.Service_12C {
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AssessmentOverrideStatus))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AnnotationStatus))]
    [System.Web.Services.WebServiceBindingAttribute(Name="WebCatalogService", Namespace="urn://oracle.bi.webservices/v12")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class WebCatalogService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback deleteItemOperationCompleted;
        
        private System.Threading.SendOrPostCallback removeFolderOperationCompleted;
        
        private System.Threading.SendOrPostCallback createFolderOperationCompleted;
        
        private System.Threading.SendOrPostCallback createLinkOperationCompleted;
        
        private System.Threading.SendOrPostCallback moveItemOperationCompleted;
        
        private System.Threading.SendOrPostCallback copyItemOperationCompleted;
        
        private System.Threading.SendOrPostCallback copyItem2OperationCompleted;
        
        private System.Threading.SendOrPostCallback pasteItem2OperationCompleted;
        
        private System.Threading.SendOrPostCallback getSubItemsOperationCompleted;
        
        private System.Threading.SendOrPostCallback getItemInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback setItemPropertyOperationCompleted;
        
        private System.Threading.SendOrPostCallback maintenanceModeOperationCompleted;
        
        private System.Threading.SendOrPostCallback getMaintenanceModeOperationCompleted;
        
        private System.Threading.SendOrPostCallback readObjectsOperationCompleted;
        
        private System.Threading.SendOrPostCallback writeObjectsOperationCompleted;
        
        private System.Threading.SendOrPostCallback updateCatalogItemACLOperationCompleted;
        
        private System.Threading.SendOrPostCallback setOwnershipOperationCompleted;
        
        private System.Threading.SendOrPostCallback setItemAttributesOperationCompleted;
        
        private System.Threading.SendOrPostCallback getObjectTypesOperationCompleted;
        
        private System.Threading.SendOrPostCallback getObjectCategoriesOperationCompleted;
        
        private System.Threading.SendOrPostCallback getObjectCreateListOperationCompleted;
        
        private System.Threading.SendOrPostCallback getUserHomeDirPathOperationCompleted;
        
        /// <remarks/>
        public event deleteItemCompletedEventHandler deleteItemCompleted;
        
        /// <remarks/>
        public event removeFolderCompletedEventHandler removeFolderCompleted;
        
        /// <remarks/>
        public event createFolderCompletedEventHandler createFolderCompleted;
        
        /// <remarks/>
        public event createLinkCompletedEventHandler createLinkCompleted;
        
        /// <remarks/>
        public event moveItemCompletedEventHandler moveItemCompleted;
        
        /// <remarks/>
        public event copyItemCompletedEventHandler copyItemCompleted;
        
        /// <remarks/>
        public event copyItem2CompletedEventHandler copyItem2Completed;
        
        /// <remarks/>
        public event pasteItem2CompletedEventHandler pasteItem2Completed;
        
        /// <remarks/>
        public event getSubItemsCompletedEventHandler getSubItemsCompleted;
        
        /// <remarks/>
        public event getItemInfoCompletedEventHandler getItemInfoCompleted;
        
        /// <remarks/>
        public event setItemPropertyCompletedEventHandler setItemPropertyCompleted;
        
        /// <remarks/>
        public event maintenanceModeCompletedEventHandler maintenanceModeCompleted;
        
        /// <remarks/>
        public event getMaintenanceModeCompletedEventHandler getMaintenanceModeCompleted;
        
        /// <remarks/>
        public event readObjectsCompletedEventHandler readObjectsCompleted;
        
        /// <remarks/>
        public event writeObjectsCompletedEventHandler writeObjectsCompleted;
        
        /// <remarks/>
        public event updateCatalogItemACLCompletedEventHandler updateCatalogItemACLCompleted;
        
        /// <remarks/>
        public event setOwnershipCompletedEventHandler setOwnershipCompleted;
        
        /// <remarks/>
        public event setItemAttributesCompletedEventHandler setItemAttributesCompleted;
        
        /// <remarks/>
        public event getObjectTypesCompletedEventHandler getObjectTypesCompleted;
        
        /// <remarks/>
        public event getObjectCategoriesCompletedEventHandler getObjectCategoriesCompleted;
        
        /// <remarks/>
        public event getObjectCreateListCompletedEventHandler getObjectCreateListCompleted;
        
        /// <remarks/>
        public event getUserHomeDirPathCompletedEventHandler getUserHomeDirPathCompleted;
        
        /// <remarks/>
        public WebCatalogService(string url) {
            this.Url = url + "?SoapImpl=webCatalogService";
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#deleteItem", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="deleteItemResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void deleteItem(string path, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("deleteItem", new object[] {
                        path,
                        sessionID});
        }
        
        /// <remarks/>
        public System.IAsyncResult BegindeleteItem(string path, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("deleteItem", new object[] {
                        path,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EnddeleteItem(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void deleteItemAsync(string path, string sessionID) {
            this.deleteItemAsync(path, sessionID, null);
        }
        
        /// <remarks/>
        public void deleteItemAsync(string path, string sessionID, object userState) {
            if ((this.deleteItemOperationCompleted == null)) {
                this.deleteItemOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeleteItemOperationCompleted);
            }
            this.InvokeAsync("deleteItem", new object[] {
                        path,
                        sessionID}, this.deleteItemOperationCompleted, userState);
        }
        
        private void OndeleteItemOperationCompleted(object arg) {
            if ((this.deleteItemCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.deleteItemCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#removeFolder", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="removeFolderResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void removeFolder(string path, bool recursive, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("removeFolder", new object[] {
                        path,
                        recursive,
                        sessionID});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginremoveFolder(string path, bool recursive, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("removeFolder", new object[] {
                        path,
                        recursive,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndremoveFolder(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void removeFolderAsync(string path, bool recursive, string sessionID) {
            this.removeFolderAsync(path, recursive, sessionID, null);
        }
        
        /// <remarks/>
        public void removeFolderAsync(string path, bool recursive, string sessionID, object userState) {
            if ((this.removeFolderOperationCompleted == null)) {
                this.removeFolderOperationCompleted = new System.Threading.SendOrPostCallback(this.OnremoveFolderOperationCompleted);
            }
            this.InvokeAsync("removeFolder", new object[] {
                        path,
                        recursive,
                        sessionID}, this.removeFolderOperationCompleted, userState);
        }
        
        private void OnremoveFolderOperationCompleted(object arg) {
            if ((this.removeFolderCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.removeFolderCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#createFolder", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="createFolderResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void createFolder(string path, bool createIfNotExists, bool createIntermediateDirs, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("createFolder", new object[] {
                        path,
                        createIfNotExists,
                        createIntermediateDirs,
                        sessionID});
        }
        
        /// <remarks/>
        public System.IAsyncResult BegincreateFolder(string path, bool createIfNotExists, bool createIntermediateDirs, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("createFolder", new object[] {
                        path,
                        createIfNotExists,
                        createIntermediateDirs,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndcreateFolder(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void createFolderAsync(string path, bool createIfNotExists, bool createIntermediateDirs, string sessionID) {
            this.createFolderAsync(path, createIfNotExists, createIntermediateDirs, sessionID, null);
        }
        
        /// <remarks/>
        public void createFolderAsync(string path, bool createIfNotExists, bool createIntermediateDirs, string sessionID, object userState) {
            if ((this.createFolderOperationCompleted == null)) {
                this.createFolderOperationCompleted = new System.Threading.SendOrPostCallback(this.OncreateFolderOperationCompleted);
            }
            this.InvokeAsync("createFolder", new object[] {
                        path,
                        createIfNotExists,
                        createIntermediateDirs,
                        sessionID}, this.createFolderOperationCompleted, userState);
        }
        
        private void OncreateFolderOperationCompleted(object arg) {
            if ((this.createFolderCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.createFolderCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#createLink", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="createLinkResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void createLink(string path, string pathTarget, bool overwriteIfExists, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("createLink", new object[] {
                        path,
                        pathTarget,
                        overwriteIfExists,
                        sessionID});
        }
        
        /// <remarks/>
        public System.IAsyncResult BegincreateLink(string path, string pathTarget, bool overwriteIfExists, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("createLink", new object[] {
                        path,
                        pathTarget,
                        overwriteIfExists,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndcreateLink(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void createLinkAsync(string path, string pathTarget, bool overwriteIfExists, string sessionID) {
            this.createLinkAsync(path, pathTarget, overwriteIfExists, sessionID, null);
        }
        
        /// <remarks/>
        public void createLinkAsync(string path, string pathTarget, bool overwriteIfExists, string sessionID, object userState) {
            if ((this.createLinkOperationCompleted == null)) {
                this.createLinkOperationCompleted = new System.Threading.SendOrPostCallback(this.OncreateLinkOperationCompleted);
            }
            this.InvokeAsync("createLink", new object[] {
                        path,
                        pathTarget,
                        overwriteIfExists,
                        sessionID}, this.createLinkOperationCompleted, userState);
        }
        
        private void OncreateLinkOperationCompleted(object arg) {
            if ((this.createLinkCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.createLinkCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#moveItem", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="moveItemResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void moveItem(string pathSrc, string pathDest, int flagACL, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("moveItem", new object[] {
                        pathSrc,
                        pathDest,
                        flagACL,
                        sessionID});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginmoveItem(string pathSrc, string pathDest, int flagACL, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("moveItem", new object[] {
                        pathSrc,
                        pathDest,
                        flagACL,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndmoveItem(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void moveItemAsync(string pathSrc, string pathDest, int flagACL, string sessionID) {
            this.moveItemAsync(pathSrc, pathDest, flagACL, sessionID, null);
        }
        
        /// <remarks/>
        public void moveItemAsync(string pathSrc, string pathDest, int flagACL, string sessionID, object userState) {
            if ((this.moveItemOperationCompleted == null)) {
                this.moveItemOperationCompleted = new System.Threading.SendOrPostCallback(this.OnmoveItemOperationCompleted);
            }
            this.InvokeAsync("moveItem", new object[] {
                        pathSrc,
                        pathDest,
                        flagACL,
                        sessionID}, this.moveItemOperationCompleted, userState);
        }
        
        private void OnmoveItemOperationCompleted(object arg) {
            if ((this.moveItemCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.moveItemCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#copyItem", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="copyItemResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void copyItem(string pathSrc, string pathDest, int flagACL, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("copyItem", new object[] {
                        pathSrc,
                        pathDest,
                        flagACL,
                        sessionID});
        }
        
        /// <remarks/>
        public System.IAsyncResult BegincopyItem(string pathSrc, string pathDest, int flagACL, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("copyItem", new object[] {
                        pathSrc,
                        pathDest,
                        flagACL,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndcopyItem(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void copyItemAsync(string pathSrc, string pathDest, int flagACL, string sessionID) {
            this.copyItemAsync(pathSrc, pathDest, flagACL, sessionID, null);
        }
        
        /// <remarks/>
        public void copyItemAsync(string pathSrc, string pathDest, int flagACL, string sessionID, object userState) {
            if ((this.copyItemOperationCompleted == null)) {
                this.copyItemOperationCompleted = new System.Threading.SendOrPostCallback(this.OncopyItemOperationCompleted);
            }
            this.InvokeAsync("copyItem", new object[] {
                        pathSrc,
                        pathDest,
                        flagACL,
                        sessionID}, this.copyItemOperationCompleted, userState);
        }
        
        private void OncopyItemOperationCompleted(object arg) {
            if ((this.copyItemCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.copyItemCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#copyItem2", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="copyItem2Result", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("archive", DataType="base64Binary")]
        public byte[] copyItem2([System.Xml.Serialization.XmlElementAttribute("path")] string[] path, bool recursive, bool permissions, bool timestamps, bool useMtom, [System.Xml.Serialization.XmlElementAttribute("skipPath")] string[] skipPath, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("copyItem2", new object[] {
                        path,
                        recursive,
                        permissions,
                        timestamps,
                        useMtom,
                        skipPath,
                        sessionID});
            return ((byte[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegincopyItem2(string[] path, bool recursive, bool permissions, bool timestamps, bool useMtom, string[] skipPath, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("copyItem2", new object[] {
                        path,
                        recursive,
                        permissions,
                        timestamps,
                        useMtom,
                        skipPath,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public byte[] EndcopyItem2(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((byte[])(results[0]));
        }
        
        /// <remarks/>
        public void copyItem2Async(string[] path, bool recursive, bool permissions, bool timestamps, bool useMtom, string[] skipPath, string sessionID) {
            this.copyItem2Async(path, recursive, permissions, timestamps, useMtom, skipPath, sessionID, null);
        }
        
        /// <remarks/>
        public void copyItem2Async(string[] path, bool recursive, bool permissions, bool timestamps, bool useMtom, string[] skipPath, string sessionID, object userState) {
            if ((this.copyItem2OperationCompleted == null)) {
                this.copyItem2OperationCompleted = new System.Threading.SendOrPostCallback(this.OncopyItem2OperationCompleted);
            }
            this.InvokeAsync("copyItem2", new object[] {
                        path,
                        recursive,
                        permissions,
                        timestamps,
                        useMtom,
                        skipPath,
                        sessionID}, this.copyItem2OperationCompleted, userState);
        }
        
        private void OncopyItem2OperationCompleted(object arg) {
            if ((this.copyItem2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.copyItem2Completed(this, new copyItem2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#pasteItem2", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="pasteItem2Result", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void pasteItem2([System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] archive, string replacePath, int flagACL, int flagOverwrite, int flagReplaceReferences, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] PasteItem2Params options, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("pasteItem2", new object[] {
                        archive,
                        replacePath,
                        flagACL,
                        flagOverwrite,
                        flagReplaceReferences,
                        options,
                        sessionID});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginpasteItem2(byte[] archive, string replacePath, int flagACL, int flagOverwrite, int flagReplaceReferences, PasteItem2Params options, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("pasteItem2", new object[] {
                        archive,
                        replacePath,
                        flagACL,
                        flagOverwrite,
                        flagReplaceReferences,
                        options,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndpasteItem2(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void pasteItem2Async(byte[] archive, string replacePath, int flagACL, int flagOverwrite, int flagReplaceReferences, PasteItem2Params options, string sessionID) {
            this.pasteItem2Async(archive, replacePath, flagACL, flagOverwrite, flagReplaceReferences, options, sessionID, null);
        }
        
        /// <remarks/>
        public void pasteItem2Async(byte[] archive, string replacePath, int flagACL, int flagOverwrite, int flagReplaceReferences, PasteItem2Params options, string sessionID, object userState) {
            if ((this.pasteItem2OperationCompleted == null)) {
                this.pasteItem2OperationCompleted = new System.Threading.SendOrPostCallback(this.OnpasteItem2OperationCompleted);
            }
            this.InvokeAsync("pasteItem2", new object[] {
                        archive,
                        replacePath,
                        flagACL,
                        flagOverwrite,
                        flagReplaceReferences,
                        options,
                        sessionID}, this.pasteItem2OperationCompleted, userState);
        }
        
        private void OnpasteItem2OperationCompleted(object arg) {
            if ((this.pasteItem2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.pasteItem2Completed(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getSubItems", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="getSubItemsResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("itemInfo")]
        public ItemInfo[] getSubItems(string path, string mask, bool resolveLinks, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] GetSubItemsParams options, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("getSubItems", new object[] {
                        path,
                        mask,
                        resolveLinks,
                        options,
                        sessionID});
            return ((ItemInfo[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetSubItems(string path, string mask, bool resolveLinks, GetSubItemsParams options, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getSubItems", new object[] {
                        path,
                        mask,
                        resolveLinks,
                        options,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public ItemInfo[] EndgetSubItems(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ItemInfo[])(results[0]));
        }
        
        /// <remarks/>
        public void getSubItemsAsync(string path, string mask, bool resolveLinks, GetSubItemsParams options, string sessionID) {
            this.getSubItemsAsync(path, mask, resolveLinks, options, sessionID, null);
        }
        
        /// <remarks/>
        public void getSubItemsAsync(string path, string mask, bool resolveLinks, GetSubItemsParams options, string sessionID, object userState) {
            if ((this.getSubItemsOperationCompleted == null)) {
                this.getSubItemsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetSubItemsOperationCompleted);
            }
            this.InvokeAsync("getSubItems", new object[] {
                        path,
                        mask,
                        resolveLinks,
                        options,
                        sessionID}, this.getSubItemsOperationCompleted, userState);
        }
        
        private void OngetSubItemsOperationCompleted(object arg) {
            if ((this.getSubItemsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getSubItemsCompleted(this, new getSubItemsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getItemInfo", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="getItemInfoResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public ItemInfo getItemInfo(string path, bool resolveLinks, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("getItemInfo", new object[] {
                        path,
                        resolveLinks,
                        sessionID});
            return ((ItemInfo)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetItemInfo(string path, bool resolveLinks, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getItemInfo", new object[] {
                        path,
                        resolveLinks,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public ItemInfo EndgetItemInfo(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ItemInfo)(results[0]));
        }
        
        /// <remarks/>
        public void getItemInfoAsync(string path, bool resolveLinks, string sessionID) {
            this.getItemInfoAsync(path, resolveLinks, sessionID, null);
        }
        
        /// <remarks/>
        public void getItemInfoAsync(string path, bool resolveLinks, string sessionID, object userState) {
            if ((this.getItemInfoOperationCompleted == null)) {
                this.getItemInfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetItemInfoOperationCompleted);
            }
            this.InvokeAsync("getItemInfo", new object[] {
                        path,
                        resolveLinks,
                        sessionID}, this.getItemInfoOperationCompleted, userState);
        }
        
        private void OngetItemInfoOperationCompleted(object arg) {
            if ((this.getItemInfoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getItemInfoCompleted(this, new getItemInfoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#setItemProperty", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="setItemPropertyResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void setItemProperty([System.Xml.Serialization.XmlElementAttribute("path")] string[] path, [System.Xml.Serialization.XmlElementAttribute("lastModified")] System.DateTime[] lastModified, [System.Xml.Serialization.XmlElementAttribute("name")] string[] name, [System.Xml.Serialization.XmlElementAttribute("value")] string[] value, bool recursive, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("setItemProperty", new object[] {
                        path,
                        lastModified,
                        name,
                        value,
                        recursive,
                        sessionID});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginsetItemProperty(string[] path, System.DateTime[] lastModified, string[] name, string[] value, bool recursive, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("setItemProperty", new object[] {
                        path,
                        lastModified,
                        name,
                        value,
                        recursive,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndsetItemProperty(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void setItemPropertyAsync(string[] path, System.DateTime[] lastModified, string[] name, string[] value, bool recursive, string sessionID) {
            this.setItemPropertyAsync(path, lastModified, name, value, recursive, sessionID, null);
        }
        
        /// <remarks/>
        public void setItemPropertyAsync(string[] path, System.DateTime[] lastModified, string[] name, string[] value, bool recursive, string sessionID, object userState) {
            if ((this.setItemPropertyOperationCompleted == null)) {
                this.setItemPropertyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsetItemPropertyOperationCompleted);
            }
            this.InvokeAsync("setItemProperty", new object[] {
                        path,
                        lastModified,
                        name,
                        value,
                        recursive,
                        sessionID}, this.setItemPropertyOperationCompleted, userState);
        }
        
        private void OnsetItemPropertyOperationCompleted(object arg) {
            if ((this.setItemPropertyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.setItemPropertyCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#maintenanceMode", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="maintenanceModeResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void maintenanceMode(bool flag, string sessionID) {
            object[] results = this.Invoke("maintenanceMode", new object[] {
                        flag,
                        sessionID});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginmaintenanceMode(bool flag, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("maintenanceMode", new object[] {
                        flag,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndmaintenanceMode(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void maintenanceModeAsync(bool flag, string sessionID) {
            this.maintenanceModeAsync(flag, sessionID, null);
        }
        
        /// <remarks/>
        public void maintenanceModeAsync(bool flag, string sessionID, object userState) {
            if ((this.maintenanceModeOperationCompleted == null)) {
                this.maintenanceModeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnmaintenanceModeOperationCompleted);
            }
            this.InvokeAsync("maintenanceMode", new object[] {
                        flag,
                        sessionID}, this.maintenanceModeOperationCompleted, userState);
        }
        
        private void OnmaintenanceModeOperationCompleted(object arg) {
            if ((this.maintenanceModeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.maintenanceModeCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getMaintenanceMode", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="getMaintenanceModeResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", IsNullable=true)]
        public System.Nullable<bool> getMaintenanceMode(string sessionID) {
            object[] results = this.Invoke("getMaintenanceMode", new object[] {
                        sessionID});
            return ((System.Nullable<bool>)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetMaintenanceMode(string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getMaintenanceMode", new object[] {
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public System.Nullable<bool> EndgetMaintenanceMode(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Nullable<bool>)(results[0]));
        }
        
        /// <remarks/>
        public void getMaintenanceModeAsync(string sessionID) {
            this.getMaintenanceModeAsync(sessionID, null);
        }
        
        /// <remarks/>
        public void getMaintenanceModeAsync(string sessionID, object userState) {
            if ((this.getMaintenanceModeOperationCompleted == null)) {
                this.getMaintenanceModeOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetMaintenanceModeOperationCompleted);
            }
            this.InvokeAsync("getMaintenanceMode", new object[] {
                        sessionID}, this.getMaintenanceModeOperationCompleted, userState);
        }
        
        private void OngetMaintenanceModeOperationCompleted(object arg) {
            if ((this.getMaintenanceModeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getMaintenanceModeCompleted(this, new getMaintenanceModeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#readObjects", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="readObjectsResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("catalogObject")]
        public CatalogObject[] readObjects([System.Xml.Serialization.XmlElementAttribute("paths")] string[] paths, bool resolveLinks, ErrorDetailsLevel errorMode, ReadObjectsReturnOptions returnOptions, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("readObjects", new object[] {
                        paths,
                        resolveLinks,
                        errorMode,
                        returnOptions,
                        sessionID});
            return ((CatalogObject[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginreadObjects(string[] paths, bool resolveLinks, ErrorDetailsLevel errorMode, ReadObjectsReturnOptions returnOptions, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("readObjects", new object[] {
                        paths,
                        resolveLinks,
                        errorMode,
                        returnOptions,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public CatalogObject[] EndreadObjects(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((CatalogObject[])(results[0]));
        }
        
        /// <remarks/>
        public void readObjectsAsync(string[] paths, bool resolveLinks, ErrorDetailsLevel errorMode, ReadObjectsReturnOptions returnOptions, string sessionID) {
            this.readObjectsAsync(paths, resolveLinks, errorMode, returnOptions, sessionID, null);
        }
        
        /// <remarks/>
        public void readObjectsAsync(string[] paths, bool resolveLinks, ErrorDetailsLevel errorMode, ReadObjectsReturnOptions returnOptions, string sessionID, object userState) {
            if ((this.readObjectsOperationCompleted == null)) {
                this.readObjectsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnreadObjectsOperationCompleted);
            }
            this.InvokeAsync("readObjects", new object[] {
                        paths,
                        resolveLinks,
                        errorMode,
                        returnOptions,
                        sessionID}, this.readObjectsOperationCompleted, userState);
        }
        
        private void OnreadObjectsOperationCompleted(object arg) {
            if ((this.readObjectsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.readObjectsCompleted(this, new readObjectsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#writeObjects", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="writeObjectsResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("errorInfo")]
        public ErrorInfo[] writeObjects([System.Xml.Serialization.XmlElementAttribute("catalogObjects")] CatalogObject[] catalogObjects, bool allowOverwrite, bool createIntermediateDirs, ErrorDetailsLevel errorMode, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("writeObjects", new object[] {
                        catalogObjects,
                        allowOverwrite,
                        createIntermediateDirs,
                        errorMode,
                        sessionID});
            return ((ErrorInfo[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginwriteObjects(CatalogObject[] catalogObjects, bool allowOverwrite, bool createIntermediateDirs, ErrorDetailsLevel errorMode, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("writeObjects", new object[] {
                        catalogObjects,
                        allowOverwrite,
                        createIntermediateDirs,
                        errorMode,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public ErrorInfo[] EndwriteObjects(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ErrorInfo[])(results[0]));
        }
        
        /// <remarks/>
        public void writeObjectsAsync(CatalogObject[] catalogObjects, bool allowOverwrite, bool createIntermediateDirs, ErrorDetailsLevel errorMode, string sessionID) {
            this.writeObjectsAsync(catalogObjects, allowOverwrite, createIntermediateDirs, errorMode, sessionID, null);
        }
        
        /// <remarks/>
        public void writeObjectsAsync(CatalogObject[] catalogObjects, bool allowOverwrite, bool createIntermediateDirs, ErrorDetailsLevel errorMode, string sessionID, object userState) {
            if ((this.writeObjectsOperationCompleted == null)) {
                this.writeObjectsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnwriteObjectsOperationCompleted);
            }
            this.InvokeAsync("writeObjects", new object[] {
                        catalogObjects,
                        allowOverwrite,
                        createIntermediateDirs,
                        errorMode,
                        sessionID}, this.writeObjectsOperationCompleted, userState);
        }
        
        private void OnwriteObjectsOperationCompleted(object arg) {
            if ((this.writeObjectsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.writeObjectsCompleted(this, new writeObjectsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#updateCatalogItemACL", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="updateCatalogItemACLResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void updateCatalogItemACL([System.Xml.Serialization.XmlElementAttribute("path")] string[] path, ACL acl, UpdateCatalogItemACLParams options, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("updateCatalogItemACL", new object[] {
                        path,
                        acl,
                        options,
                        sessionID});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginupdateCatalogItemACL(string[] path, ACL acl, UpdateCatalogItemACLParams options, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("updateCatalogItemACL", new object[] {
                        path,
                        acl,
                        options,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndupdateCatalogItemACL(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void updateCatalogItemACLAsync(string[] path, ACL acl, UpdateCatalogItemACLParams options, string sessionID) {
            this.updateCatalogItemACLAsync(path, acl, options, sessionID, null);
        }
        
        /// <remarks/>
        public void updateCatalogItemACLAsync(string[] path, ACL acl, UpdateCatalogItemACLParams options, string sessionID, object userState) {
            if ((this.updateCatalogItemACLOperationCompleted == null)) {
                this.updateCatalogItemACLOperationCompleted = new System.Threading.SendOrPostCallback(this.OnupdateCatalogItemACLOperationCompleted);
            }
            this.InvokeAsync("updateCatalogItemACL", new object[] {
                        path,
                        acl,
                        options,
                        sessionID}, this.updateCatalogItemACLOperationCompleted, userState);
        }
        
        private void OnupdateCatalogItemACLOperationCompleted(object arg) {
            if ((this.updateCatalogItemACLCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.updateCatalogItemACLCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#setOwnership", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="setOwnershipResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void setOwnership([System.Xml.Serialization.XmlElementAttribute("path")] string[] path, Account owner, bool recursive, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("setOwnership", new object[] {
                        path,
                        owner,
                        recursive,
                        sessionID});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginsetOwnership(string[] path, Account owner, bool recursive, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("setOwnership", new object[] {
                        path,
                        owner,
                        recursive,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndsetOwnership(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void setOwnershipAsync(string[] path, Account owner, bool recursive, string sessionID) {
            this.setOwnershipAsync(path, owner, recursive, sessionID, null);
        }
        
        /// <remarks/>
        public void setOwnershipAsync(string[] path, Account owner, bool recursive, string sessionID, object userState) {
            if ((this.setOwnershipOperationCompleted == null)) {
                this.setOwnershipOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsetOwnershipOperationCompleted);
            }
            this.InvokeAsync("setOwnership", new object[] {
                        path,
                        owner,
                        recursive,
                        sessionID}, this.setOwnershipOperationCompleted, userState);
        }
        
        private void OnsetOwnershipOperationCompleted(object arg) {
            if ((this.setOwnershipCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.setOwnershipCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#setItemAttributes", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="setItemAttributesResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void setItemAttributes([System.Xml.Serialization.XmlElementAttribute("path")] string[] path, int value, int valueOff, bool recursive, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("setItemAttributes", new object[] {
                        path,
                        value,
                        valueOff,
                        recursive,
                        sessionID});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginsetItemAttributes(string[] path, int value, int valueOff, bool recursive, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("setItemAttributes", new object[] {
                        path,
                        value,
                        valueOff,
                        recursive,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndsetItemAttributes(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void setItemAttributesAsync(string[] path, int value, int valueOff, bool recursive, string sessionID) {
            this.setItemAttributesAsync(path, value, valueOff, recursive, sessionID, null);
        }
        
        /// <remarks/>
        public void setItemAttributesAsync(string[] path, int value, int valueOff, bool recursive, string sessionID, object userState) {
            if ((this.setItemAttributesOperationCompleted == null)) {
                this.setItemAttributesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsetItemAttributesOperationCompleted);
            }
            this.InvokeAsync("setItemAttributes", new object[] {
                        path,
                        value,
                        valueOff,
                        recursive,
                        sessionID}, this.setItemAttributesOperationCompleted, userState);
        }
        
        private void OnsetItemAttributesOperationCompleted(object arg) {
            if ((this.setItemAttributesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.setItemAttributesCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getObjectTypes", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="getObjectTypesResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("objectTypes")]
        public ObjectTypes[] getObjectTypes([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("getObjectTypes", new object[] {
                        sessionID});
            return ((ObjectTypes[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetObjectTypes(string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getObjectTypes", new object[] {
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public ObjectTypes[] EndgetObjectTypes(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ObjectTypes[])(results[0]));
        }
        
        /// <remarks/>
        public void getObjectTypesAsync(string sessionID) {
            this.getObjectTypesAsync(sessionID, null);
        }
        
        /// <remarks/>
        public void getObjectTypesAsync(string sessionID, object userState) {
            if ((this.getObjectTypesOperationCompleted == null)) {
                this.getObjectTypesOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetObjectTypesOperationCompleted);
            }
            this.InvokeAsync("getObjectTypes", new object[] {
                        sessionID}, this.getObjectTypesOperationCompleted, userState);
        }
        
        private void OngetObjectTypesOperationCompleted(object arg) {
            if ((this.getObjectTypesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getObjectTypesCompleted(this, new getObjectTypesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getObjectCategories", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="getObjectCategoriesResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("objectCategory")]
        public ObjectCategory[] getObjectCategories([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("getObjectCategories", new object[] {
                        sessionID});
            return ((ObjectCategory[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetObjectCategories(string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getObjectCategories", new object[] {
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public ObjectCategory[] EndgetObjectCategories(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ObjectCategory[])(results[0]));
        }
        
        /// <remarks/>
        public void getObjectCategoriesAsync(string sessionID) {
            this.getObjectCategoriesAsync(sessionID, null);
        }
        
        /// <remarks/>
        public void getObjectCategoriesAsync(string sessionID, object userState) {
            if ((this.getObjectCategoriesOperationCompleted == null)) {
                this.getObjectCategoriesOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetObjectCategoriesOperationCompleted);
            }
            this.InvokeAsync("getObjectCategories", new object[] {
                        sessionID}, this.getObjectCategoriesOperationCompleted, userState);
        }
        
        private void OngetObjectCategoriesOperationCompleted(object arg) {
            if ((this.getObjectCategoriesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getObjectCategoriesCompleted(this, new getObjectCategoriesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getObjectCreateList", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="getObjectCreateListResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("objectGroup")]
        public ObjectGroup[] getObjectCreateList([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("getObjectCreateList", new object[] {
                        sessionID});
            return ((ObjectGroup[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetObjectCreateList(string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getObjectCreateList", new object[] {
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public ObjectGroup[] EndgetObjectCreateList(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ObjectGroup[])(results[0]));
        }
        
        /// <remarks/>
        public void getObjectCreateListAsync(string sessionID) {
            this.getObjectCreateListAsync(sessionID, null);
        }
        
        /// <remarks/>
        public void getObjectCreateListAsync(string sessionID, object userState) {
            if ((this.getObjectCreateListOperationCompleted == null)) {
                this.getObjectCreateListOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetObjectCreateListOperationCompleted);
            }
            this.InvokeAsync("getObjectCreateList", new object[] {
                        sessionID}, this.getObjectCreateListOperationCompleted, userState);
        }
        
        private void OngetObjectCreateListOperationCompleted(object arg) {
            if ((this.getObjectCreateListCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getObjectCreateListCompleted(this, new getObjectCreateListCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getUserHomeDirPath", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="getUserHomeDirPathResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("path")]
        public string getUserHomeDirPath(string username, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("getUserHomeDirPath", new object[] {
                        username,
                        sessionID});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetUserHomeDirPath(string username, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getUserHomeDirPath", new object[] {
                        username,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndgetUserHomeDirPath(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void getUserHomeDirPathAsync(string username, string sessionID) {
            this.getUserHomeDirPathAsync(username, sessionID, null);
        }
        
        /// <remarks/>
        public void getUserHomeDirPathAsync(string username, string sessionID, object userState) {
            if ((this.getUserHomeDirPathOperationCompleted == null)) {
                this.getUserHomeDirPathOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetUserHomeDirPathOperationCompleted);
            }
            this.InvokeAsync("getUserHomeDirPath", new object[] {
                        username,
                        sessionID}, this.getUserHomeDirPathOperationCompleted, userState);
        }
        
        private void OngetUserHomeDirPathOperationCompleted(object arg) {
            if ((this.getUserHomeDirPathCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getUserHomeDirPathCompleted(this, new getUserHomeDirPathCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}

#pragma warning restore 1591
