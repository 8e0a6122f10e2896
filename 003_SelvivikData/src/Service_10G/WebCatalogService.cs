namespace Selvivik.Data.Service_10G {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.1432")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="WebCatalogService", Namespace="com.siebel.analytics.web/soap/v5")]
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
        
        private System.Threading.SendOrPostCallback readObjectOperationCompleted;
        
        private System.Threading.SendOrPostCallback readObjectsOperationCompleted;
        
        private System.Threading.SendOrPostCallback writeObjectOperationCompleted;
        
        private System.Threading.SendOrPostCallback writeReportOperationCompleted;
        
        private System.Threading.SendOrPostCallback writeDashboardOperationCompleted;
        
        private System.Threading.SendOrPostCallback writeDashboardPageOperationCompleted;
        
        private System.Threading.SendOrPostCallback writeDashboardPromptOperationCompleted;
        
        private System.Threading.SendOrPostCallback writeSavedFilterOperationCompleted;
        
        private System.Threading.SendOrPostCallback writeObjectsOperationCompleted;
        
        private System.Threading.SendOrPostCallback updateCatalogItemACLOperationCompleted;
        
        private System.Threading.SendOrPostCallback takeOwnershipOperationCompleted;
        
        private System.Threading.SendOrPostCallback setItemAttributesOperationCompleted;
        public WebCatalogService(string url) {
            this.Url = url + "?SoapImpl=webCatalogService";
        }
        
        public event deleteItemCompletedEventHandler deleteItemCompleted;
        
        public event removeFolderCompletedEventHandler removeFolderCompleted;
        
        public event createFolderCompletedEventHandler createFolderCompleted;
        
        public event createLinkCompletedEventHandler createLinkCompleted;
        
        public event moveItemCompletedEventHandler moveItemCompleted;
        
        public event copyItemCompletedEventHandler copyItemCompleted;
        
        public event copyItem2CompletedEventHandler copyItem2Completed;
        
        public event pasteItem2CompletedEventHandler pasteItem2Completed;
        
        public event getSubItemsCompletedEventHandler getSubItemsCompleted;
        
        public event getItemInfoCompletedEventHandler getItemInfoCompleted;
        
        public event setItemPropertyCompletedEventHandler setItemPropertyCompleted;
        
        public event readObjectCompletedEventHandler readObjectCompleted;
        
        public event readObjectsCompletedEventHandler readObjectsCompleted;
        
        public event writeObjectCompletedEventHandler writeObjectCompleted;
        
        public event writeReportCompletedEventHandler writeReportCompleted;
        
        public event writeDashboardCompletedEventHandler writeDashboardCompleted;
        
        public event writeDashboardPageCompletedEventHandler writeDashboardPageCompleted;
        
        public event writeDashboardPromptCompletedEventHandler writeDashboardPromptCompleted;
        
        public event writeSavedFilterCompletedEventHandler writeSavedFilterCompleted;
        
        public event writeObjectsCompletedEventHandler writeObjectsCompleted;
        
        public event updateCatalogItemACLCompletedEventHandler updateCatalogItemACLCompleted;
        
        public event takeOwnershipCompletedEventHandler takeOwnershipCompleted;
        
        public event setItemAttributesCompletedEventHandler setItemAttributesCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#deleteItem", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="deleteItemResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void deleteItem(string path, string sessionID) {
            this.Invoke("deleteItem", new object[] {
                        path,
                        sessionID});
        }
        
        public System.IAsyncResult BegindeleteItem(string path, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("deleteItem", new object[] {
                        path,
                        sessionID}, callback, asyncState);
        }
        
        public void EnddeleteItem(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void deleteItemAsync(string path, string sessionID) {
            this.deleteItemAsync(path, sessionID, null);
        }
        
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
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#removeFolder", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="removeFolderResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void removeFolder(string path, bool recursive, string sessionID) {
            this.Invoke("removeFolder", new object[] {
                        path,
                        recursive,
                        sessionID});
        }
        
        public System.IAsyncResult BeginremoveFolder(string path, bool recursive, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("removeFolder", new object[] {
                        path,
                        recursive,
                        sessionID}, callback, asyncState);
        }
        
        public void EndremoveFolder(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void removeFolderAsync(string path, bool recursive, string sessionID) {
            this.removeFolderAsync(path, recursive, sessionID, null);
        }
        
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
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#createFolder", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="createFolderResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void createFolder(string path, bool createIfNotExists, string sessionID) {
            this.Invoke("createFolder", new object[] {
                        path,
                        createIfNotExists,
                        sessionID});
        }
        
        public System.IAsyncResult BegincreateFolder(string path, bool createIfNotExists, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("createFolder", new object[] {
                        path,
                        createIfNotExists,
                        sessionID}, callback, asyncState);
        }
        
        public void EndcreateFolder(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void createFolderAsync(string path, bool createIfNotExists, string sessionID) {
            this.createFolderAsync(path, createIfNotExists, sessionID, null);
        }
        
        public void createFolderAsync(string path, bool createIfNotExists, string sessionID, object userState) {
            if ((this.createFolderOperationCompleted == null)) {
                this.createFolderOperationCompleted = new System.Threading.SendOrPostCallback(this.OncreateFolderOperationCompleted);
            }
            this.InvokeAsync("createFolder", new object[] {
                        path,
                        createIfNotExists,
                        sessionID}, this.createFolderOperationCompleted, userState);
        }
        
        private void OncreateFolderOperationCompleted(object arg) {
            if ((this.createFolderCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.createFolderCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#createLink", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="createLinkResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void createLink(string path, string pathTarget, bool overwriteIfExists, string sessionID) {
            this.Invoke("createLink", new object[] {
                        path,
                        pathTarget,
                        overwriteIfExists,
                        sessionID});
        }
        
        public System.IAsyncResult BegincreateLink(string path, string pathTarget, bool overwriteIfExists, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("createLink", new object[] {
                        path,
                        pathTarget,
                        overwriteIfExists,
                        sessionID}, callback, asyncState);
        }
        
        public void EndcreateLink(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void createLinkAsync(string path, string pathTarget, bool overwriteIfExists, string sessionID) {
            this.createLinkAsync(path, pathTarget, overwriteIfExists, sessionID, null);
        }
        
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
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#moveItem", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="moveItemResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void moveItem(string pathSrc, string pathDest, int flagACL, [System.Xml.Serialization.XmlIgnoreAttribute()] bool flagACLSpecified, string sessionID) {
            this.Invoke("moveItem", new object[] {
                        pathSrc,
                        pathDest,
                        flagACL,
                        flagACLSpecified,
                        sessionID});
        }
        
        public System.IAsyncResult BeginmoveItem(string pathSrc, string pathDest, int flagACL, bool flagACLSpecified, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("moveItem", new object[] {
                        pathSrc,
                        pathDest,
                        flagACL,
                        flagACLSpecified,
                        sessionID}, callback, asyncState);
        }
        
        public void EndmoveItem(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void moveItemAsync(string pathSrc, string pathDest, int flagACL, bool flagACLSpecified, string sessionID) {
            this.moveItemAsync(pathSrc, pathDest, flagACL, flagACLSpecified, sessionID, null);
        }
        
        public void moveItemAsync(string pathSrc, string pathDest, int flagACL, bool flagACLSpecified, string sessionID, object userState) {
            if ((this.moveItemOperationCompleted == null)) {
                this.moveItemOperationCompleted = new System.Threading.SendOrPostCallback(this.OnmoveItemOperationCompleted);
            }
            this.InvokeAsync("moveItem", new object[] {
                        pathSrc,
                        pathDest,
                        flagACL,
                        flagACLSpecified,
                        sessionID}, this.moveItemOperationCompleted, userState);
        }
        
        private void OnmoveItemOperationCompleted(object arg) {
            if ((this.moveItemCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.moveItemCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#copyItem", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="copyItemResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void copyItem(string pathSrc, string pathDest, int flagACL, [System.Xml.Serialization.XmlIgnoreAttribute()] bool flagACLSpecified, string sessionID) {
            this.Invoke("copyItem", new object[] {
                        pathSrc,
                        pathDest,
                        flagACL,
                        flagACLSpecified,
                        sessionID});
        }
        
        public System.IAsyncResult BegincopyItem(string pathSrc, string pathDest, int flagACL, bool flagACLSpecified, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("copyItem", new object[] {
                        pathSrc,
                        pathDest,
                        flagACL,
                        flagACLSpecified,
                        sessionID}, callback, asyncState);
        }
        
        public void EndcopyItem(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void copyItemAsync(string pathSrc, string pathDest, int flagACL, bool flagACLSpecified, string sessionID) {
            this.copyItemAsync(pathSrc, pathDest, flagACL, flagACLSpecified, sessionID, null);
        }
        
        public void copyItemAsync(string pathSrc, string pathDest, int flagACL, bool flagACLSpecified, string sessionID, object userState) {
            if ((this.copyItemOperationCompleted == null)) {
                this.copyItemOperationCompleted = new System.Threading.SendOrPostCallback(this.OncopyItemOperationCompleted);
            }
            this.InvokeAsync("copyItem", new object[] {
                        pathSrc,
                        pathDest,
                        flagACL,
                        flagACLSpecified,
                        sessionID}, this.copyItemOperationCompleted, userState);
        }
        
        private void OncopyItemOperationCompleted(object arg) {
            if ((this.copyItemCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.copyItemCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#copyItem2", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="copyItem2Result", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("archive")]
        public string copyItem2([System.Xml.Serialization.XmlElementAttribute("path")] string[] path, bool recursive, [System.Xml.Serialization.XmlIgnoreAttribute()] bool recursiveSpecified, bool permissions, [System.Xml.Serialization.XmlIgnoreAttribute()] bool permissionsSpecified, bool timestamps, [System.Xml.Serialization.XmlIgnoreAttribute()] bool timestampsSpecified, string sessionID) {
            object[] results = this.Invoke("copyItem2", new object[] {
                        path,
                        recursive,
                        recursiveSpecified,
                        permissions,
                        permissionsSpecified,
                        timestamps,
                        timestampsSpecified,
                        sessionID});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BegincopyItem2(string[] path, bool recursive, bool recursiveSpecified, bool permissions, bool permissionsSpecified, bool timestamps, bool timestampsSpecified, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("copyItem2", new object[] {
                        path,
                        recursive,
                        recursiveSpecified,
                        permissions,
                        permissionsSpecified,
                        timestamps,
                        timestampsSpecified,
                        sessionID}, callback, asyncState);
        }
        
        public string EndcopyItem2(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        public void copyItem2Async(string[] path, bool recursive, bool recursiveSpecified, bool permissions, bool permissionsSpecified, bool timestamps, bool timestampsSpecified, string sessionID) {
            this.copyItem2Async(path, recursive, recursiveSpecified, permissions, permissionsSpecified, timestamps, timestampsSpecified, sessionID, null);
        }
        
        public void copyItem2Async(string[] path, bool recursive, bool recursiveSpecified, bool permissions, bool permissionsSpecified, bool timestamps, bool timestampsSpecified, string sessionID, object userState) {
            if ((this.copyItem2OperationCompleted == null)) {
                this.copyItem2OperationCompleted = new System.Threading.SendOrPostCallback(this.OncopyItem2OperationCompleted);
            }
            this.InvokeAsync("copyItem2", new object[] {
                        path,
                        recursive,
                        recursiveSpecified,
                        permissions,
                        permissionsSpecified,
                        timestamps,
                        timestampsSpecified,
                        sessionID}, this.copyItem2OperationCompleted, userState);
        }
        
        private void OncopyItem2OperationCompleted(object arg) {
            if ((this.copyItem2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.copyItem2Completed(this, new copyItem2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#pasteItem2", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="pasteItem2Result", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void pasteItem2(string archive, string replacePath, int flagACL, int flagOverwrite, string sessionID) {
            this.Invoke("pasteItem2", new object[] {
                        archive,
                        replacePath,
                        flagACL,
                        flagOverwrite,
                        sessionID});
        }
        
        public System.IAsyncResult BeginpasteItem2(string archive, string replacePath, int flagACL, int flagOverwrite, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("pasteItem2", new object[] {
                        archive,
                        replacePath,
                        flagACL,
                        flagOverwrite,
                        sessionID}, callback, asyncState);
        }
        
        public void EndpasteItem2(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void pasteItem2Async(string archive, string replacePath, int flagACL, int flagOverwrite, string sessionID) {
            this.pasteItem2Async(archive, replacePath, flagACL, flagOverwrite, sessionID, null);
        }
        
        public void pasteItem2Async(string archive, string replacePath, int flagACL, int flagOverwrite, string sessionID, object userState) {
            if ((this.pasteItem2OperationCompleted == null)) {
                this.pasteItem2OperationCompleted = new System.Threading.SendOrPostCallback(this.OnpasteItem2OperationCompleted);
            }
            this.InvokeAsync("pasteItem2", new object[] {
                        archive,
                        replacePath,
                        flagACL,
                        flagOverwrite,
                        sessionID}, this.pasteItem2OperationCompleted, userState);
        }
        
        private void OnpasteItem2OperationCompleted(object arg) {
            if ((this.pasteItem2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.pasteItem2Completed(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getSubItems", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="getSubItemsResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("itemInfo")]
        public ItemInfo[] getSubItems(string path, string mask, bool resolveLinks, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] GetSubItemsParams options, string sessionID) {
            object[] results = this.Invoke("getSubItems", new object[] {
                        path,
                        mask,
                        resolveLinks,
                        options,
                        sessionID});
            return ((ItemInfo[])(results[0]));
        }
        
        public System.IAsyncResult BegingetSubItems(string path, string mask, bool resolveLinks, GetSubItemsParams options, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getSubItems", new object[] {
                        path,
                        mask,
                        resolveLinks,
                        options,
                        sessionID}, callback, asyncState);
        }
        
        public ItemInfo[] EndgetSubItems(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ItemInfo[])(results[0]));
        }
        
        public void getSubItemsAsync(string path, string mask, bool resolveLinks, GetSubItemsParams options, string sessionID) {
            this.getSubItemsAsync(path, mask, resolveLinks, options, sessionID, null);
        }
        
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
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getItemInfo", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="getItemInfoResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public ItemInfo getItemInfo(string path, bool resolveLinks, string sessionID) {
            object[] results = this.Invoke("getItemInfo", new object[] {
                        path,
                        resolveLinks,
                        sessionID});
            return ((ItemInfo)(results[0]));
        }
        
        public System.IAsyncResult BegingetItemInfo(string path, bool resolveLinks, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getItemInfo", new object[] {
                        path,
                        resolveLinks,
                        sessionID}, callback, asyncState);
        }
        
        public ItemInfo EndgetItemInfo(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ItemInfo)(results[0]));
        }
        
        public void getItemInfoAsync(string path, bool resolveLinks, string sessionID) {
            this.getItemInfoAsync(path, resolveLinks, sessionID, null);
        }
        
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
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#setItemProperty", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="setItemPropertyResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void setItemProperty([System.Xml.Serialization.XmlElementAttribute("path")] string[] path, [System.Xml.Serialization.XmlElementAttribute("name")] string[] name, [System.Xml.Serialization.XmlElementAttribute("value", IsNullable=true)] string[] value, bool recursive, string sessionID) {
            this.Invoke("setItemProperty", new object[] {
                        path,
                        name,
                        value,
                        recursive,
                        sessionID});
        }
        
        public System.IAsyncResult BeginsetItemProperty(string[] path, string[] name, string[] value, bool recursive, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("setItemProperty", new object[] {
                        path,
                        name,
                        value,
                        recursive,
                        sessionID}, callback, asyncState);
        }
        
        public void EndsetItemProperty(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void setItemPropertyAsync(string[] path, string[] name, string[] value, bool recursive, string sessionID) {
            this.setItemPropertyAsync(path, name, value, recursive, sessionID, null);
        }
        
        public void setItemPropertyAsync(string[] path, string[] name, string[] value, bool recursive, string sessionID, object userState) {
            if ((this.setItemPropertyOperationCompleted == null)) {
                this.setItemPropertyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsetItemPropertyOperationCompleted);
            }
            this.InvokeAsync("setItemProperty", new object[] {
                        path,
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
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#readObject", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="readObjectResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public CatalogObject readObject(string path, bool resolveLinks, string sessionID) {
            object[] results = this.Invoke("readObject", new object[] {
                        path,
                        resolveLinks,
                        sessionID});
            return ((CatalogObject)(results[0]));
        }
        
        public System.IAsyncResult BeginreadObject(string path, bool resolveLinks, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("readObject", new object[] {
                        path,
                        resolveLinks,
                        sessionID}, callback, asyncState);
        }
        
        public CatalogObject EndreadObject(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((CatalogObject)(results[0]));
        }
        
        public void readObjectAsync(string path, bool resolveLinks, string sessionID) {
            this.readObjectAsync(path, resolveLinks, sessionID, null);
        }
        
        public void readObjectAsync(string path, bool resolveLinks, string sessionID, object userState) {
            if ((this.readObjectOperationCompleted == null)) {
                this.readObjectOperationCompleted = new System.Threading.SendOrPostCallback(this.OnreadObjectOperationCompleted);
            }
            this.InvokeAsync("readObject", new object[] {
                        path,
                        resolveLinks,
                        sessionID}, this.readObjectOperationCompleted, userState);
        }
        
        private void OnreadObjectOperationCompleted(object arg) {
            if ((this.readObjectCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.readObjectCompleted(this, new readObjectCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#readObjects", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="readObjectsResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("catalogObject")]
        public CatalogObject[] readObjects([System.Xml.Serialization.XmlElementAttribute("paths")] string[] paths, bool resolveLinks, ErrorDetailsLevel errorMode, string sessionID) {
            object[] results = this.Invoke("readObjects", new object[] {
                        paths,
                        resolveLinks,
                        errorMode,
                        sessionID});
            return ((CatalogObject[])(results[0]));
        }
        
        public System.IAsyncResult BeginreadObjects(string[] paths, bool resolveLinks, ErrorDetailsLevel errorMode, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("readObjects", new object[] {
                        paths,
                        resolveLinks,
                        errorMode,
                        sessionID}, callback, asyncState);
        }
        
        public CatalogObject[] EndreadObjects(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((CatalogObject[])(results[0]));
        }
        
        public void readObjectsAsync(string[] paths, bool resolveLinks, ErrorDetailsLevel errorMode, string sessionID) {
            this.readObjectsAsync(paths, resolveLinks, errorMode, sessionID, null);
        }
        
        public void readObjectsAsync(string[] paths, bool resolveLinks, ErrorDetailsLevel errorMode, string sessionID, object userState) {
            if ((this.readObjectsOperationCompleted == null)) {
                this.readObjectsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnreadObjectsOperationCompleted);
            }
            this.InvokeAsync("readObjects", new object[] {
                        paths,
                        resolveLinks,
                        errorMode,
                        sessionID}, this.readObjectsOperationCompleted, userState);
        }
        
        private void OnreadObjectsOperationCompleted(object arg) {
            if ((this.readObjectsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.readObjectsCompleted(this, new readObjectsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#writeObject", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="writeObjectResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void writeObject(CatalogObject obj, string path, bool resolveLinks, bool allowOverwrite, string sessionID) {
            this.Invoke("writeObject", new object[] {
                        obj,
                        path,
                        resolveLinks,
                        allowOverwrite,
                        sessionID});
        }
        
        public System.IAsyncResult BeginwriteObject(CatalogObject obj, string path, bool resolveLinks, bool allowOverwrite, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("writeObject", new object[] {
                        obj,
                        path,
                        resolveLinks,
                        allowOverwrite,
                        sessionID}, callback, asyncState);
        }
        
        public void EndwriteObject(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void writeObjectAsync(CatalogObject obj, string path, bool resolveLinks, bool allowOverwrite, string sessionID) {
            this.writeObjectAsync(obj, path, resolveLinks, allowOverwrite, sessionID, null);
        }
        
        public void writeObjectAsync(CatalogObject obj, string path, bool resolveLinks, bool allowOverwrite, string sessionID, object userState) {
            if ((this.writeObjectOperationCompleted == null)) {
                this.writeObjectOperationCompleted = new System.Threading.SendOrPostCallback(this.OnwriteObjectOperationCompleted);
            }
            this.InvokeAsync("writeObject", new object[] {
                        obj,
                        path,
                        resolveLinks,
                        allowOverwrite,
                        sessionID}, this.writeObjectOperationCompleted, userState);
        }
        
        private void OnwriteObjectOperationCompleted(object arg) {
            if ((this.writeObjectCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.writeObjectCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#writeReport", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="writeReportResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void writeReport(CatalogObject obj, string path, bool resolveLinks, bool allowOverwrite, string sessionID) {
            this.Invoke("writeReport", new object[] {
                        obj,
                        path,
                        resolveLinks,
                        allowOverwrite,
                        sessionID});
        }
        
        public System.IAsyncResult BeginwriteReport(CatalogObject obj, string path, bool resolveLinks, bool allowOverwrite, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("writeReport", new object[] {
                        obj,
                        path,
                        resolveLinks,
                        allowOverwrite,
                        sessionID}, callback, asyncState);
        }
        
        public void EndwriteReport(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void writeReportAsync(CatalogObject obj, string path, bool resolveLinks, bool allowOverwrite, string sessionID) {
            this.writeReportAsync(obj, path, resolveLinks, allowOverwrite, sessionID, null);
        }
        
        public void writeReportAsync(CatalogObject obj, string path, bool resolveLinks, bool allowOverwrite, string sessionID, object userState) {
            if ((this.writeReportOperationCompleted == null)) {
                this.writeReportOperationCompleted = new System.Threading.SendOrPostCallback(this.OnwriteReportOperationCompleted);
            }
            this.InvokeAsync("writeReport", new object[] {
                        obj,
                        path,
                        resolveLinks,
                        allowOverwrite,
                        sessionID}, this.writeReportOperationCompleted, userState);
        }
        
        private void OnwriteReportOperationCompleted(object arg) {
            if ((this.writeReportCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.writeReportCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#writeDashboard", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="writeDashboardResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void writeDashboard(CatalogObject obj, string path, bool resolveLinks, bool allowOverwrite, string sessionID) {
            this.Invoke("writeDashboard", new object[] {
                        obj,
                        path,
                        resolveLinks,
                        allowOverwrite,
                        sessionID});
        }
        
        public System.IAsyncResult BeginwriteDashboard(CatalogObject obj, string path, bool resolveLinks, bool allowOverwrite, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("writeDashboard", new object[] {
                        obj,
                        path,
                        resolveLinks,
                        allowOverwrite,
                        sessionID}, callback, asyncState);
        }
        
        public void EndwriteDashboard(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void writeDashboardAsync(CatalogObject obj, string path, bool resolveLinks, bool allowOverwrite, string sessionID) {
            this.writeDashboardAsync(obj, path, resolveLinks, allowOverwrite, sessionID, null);
        }
        
        public void writeDashboardAsync(CatalogObject obj, string path, bool resolveLinks, bool allowOverwrite, string sessionID, object userState) {
            if ((this.writeDashboardOperationCompleted == null)) {
                this.writeDashboardOperationCompleted = new System.Threading.SendOrPostCallback(this.OnwriteDashboardOperationCompleted);
            }
            this.InvokeAsync("writeDashboard", new object[] {
                        obj,
                        path,
                        resolveLinks,
                        allowOverwrite,
                        sessionID}, this.writeDashboardOperationCompleted, userState);
        }
        
        private void OnwriteDashboardOperationCompleted(object arg) {
            if ((this.writeDashboardCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.writeDashboardCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#writeDashboardPage", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="writeDashboardPageResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void writeDashboardPage(CatalogObject obj, string path, bool resolveLinks, bool allowOverwrite, string sessionID) {
            this.Invoke("writeDashboardPage", new object[] {
                        obj,
                        path,
                        resolveLinks,
                        allowOverwrite,
                        sessionID});
        }
        
        public System.IAsyncResult BeginwriteDashboardPage(CatalogObject obj, string path, bool resolveLinks, bool allowOverwrite, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("writeDashboardPage", new object[] {
                        obj,
                        path,
                        resolveLinks,
                        allowOverwrite,
                        sessionID}, callback, asyncState);
        }
        
        public void EndwriteDashboardPage(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void writeDashboardPageAsync(CatalogObject obj, string path, bool resolveLinks, bool allowOverwrite, string sessionID) {
            this.writeDashboardPageAsync(obj, path, resolveLinks, allowOverwrite, sessionID, null);
        }
        
        public void writeDashboardPageAsync(CatalogObject obj, string path, bool resolveLinks, bool allowOverwrite, string sessionID, object userState) {
            if ((this.writeDashboardPageOperationCompleted == null)) {
                this.writeDashboardPageOperationCompleted = new System.Threading.SendOrPostCallback(this.OnwriteDashboardPageOperationCompleted);
            }
            this.InvokeAsync("writeDashboardPage", new object[] {
                        obj,
                        path,
                        resolveLinks,
                        allowOverwrite,
                        sessionID}, this.writeDashboardPageOperationCompleted, userState);
        }
        
        private void OnwriteDashboardPageOperationCompleted(object arg) {
            if ((this.writeDashboardPageCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.writeDashboardPageCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#writeDashboardPrompt", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="writeDashboardPromptResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void writeDashboardPrompt(CatalogObject obj, string path, bool resolveLinks, bool allowOverwrite, string sessionID) {
            this.Invoke("writeDashboardPrompt", new object[] {
                        obj,
                        path,
                        resolveLinks,
                        allowOverwrite,
                        sessionID});
        }
        
        public System.IAsyncResult BeginwriteDashboardPrompt(CatalogObject obj, string path, bool resolveLinks, bool allowOverwrite, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("writeDashboardPrompt", new object[] {
                        obj,
                        path,
                        resolveLinks,
                        allowOverwrite,
                        sessionID}, callback, asyncState);
        }
        
        public void EndwriteDashboardPrompt(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void writeDashboardPromptAsync(CatalogObject obj, string path, bool resolveLinks, bool allowOverwrite, string sessionID) {
            this.writeDashboardPromptAsync(obj, path, resolveLinks, allowOverwrite, sessionID, null);
        }
        
        public void writeDashboardPromptAsync(CatalogObject obj, string path, bool resolveLinks, bool allowOverwrite, string sessionID, object userState) {
            if ((this.writeDashboardPromptOperationCompleted == null)) {
                this.writeDashboardPromptOperationCompleted = new System.Threading.SendOrPostCallback(this.OnwriteDashboardPromptOperationCompleted);
            }
            this.InvokeAsync("writeDashboardPrompt", new object[] {
                        obj,
                        path,
                        resolveLinks,
                        allowOverwrite,
                        sessionID}, this.writeDashboardPromptOperationCompleted, userState);
        }
        
        private void OnwriteDashboardPromptOperationCompleted(object arg) {
            if ((this.writeDashboardPromptCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.writeDashboardPromptCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#writeSavedFilter", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="writeSavedFilterResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void writeSavedFilter(CatalogObject obj, string path, bool resolveLinks, bool allowOverwrite, string sessionID) {
            this.Invoke("writeSavedFilter", new object[] {
                        obj,
                        path,
                        resolveLinks,
                        allowOverwrite,
                        sessionID});
        }
        
        public System.IAsyncResult BeginwriteSavedFilter(CatalogObject obj, string path, bool resolveLinks, bool allowOverwrite, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("writeSavedFilter", new object[] {
                        obj,
                        path,
                        resolveLinks,
                        allowOverwrite,
                        sessionID}, callback, asyncState);
        }
        
        public void EndwriteSavedFilter(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void writeSavedFilterAsync(CatalogObject obj, string path, bool resolveLinks, bool allowOverwrite, string sessionID) {
            this.writeSavedFilterAsync(obj, path, resolveLinks, allowOverwrite, sessionID, null);
        }
        
        public void writeSavedFilterAsync(CatalogObject obj, string path, bool resolveLinks, bool allowOverwrite, string sessionID, object userState) {
            if ((this.writeSavedFilterOperationCompleted == null)) {
                this.writeSavedFilterOperationCompleted = new System.Threading.SendOrPostCallback(this.OnwriteSavedFilterOperationCompleted);
            }
            this.InvokeAsync("writeSavedFilter", new object[] {
                        obj,
                        path,
                        resolveLinks,
                        allowOverwrite,
                        sessionID}, this.writeSavedFilterOperationCompleted, userState);
        }
        
        private void OnwriteSavedFilterOperationCompleted(object arg) {
            if ((this.writeSavedFilterCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.writeSavedFilterCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#writeObjects", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="writeObjectsResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("errorInfo")]
        public ErrorInfo[] writeObjects([System.Xml.Serialization.XmlElementAttribute("catalogObjects")] CatalogObject[] catalogObjects, bool allowOverwrite, ErrorDetailsLevel errorMode, string sessionID) {
            object[] results = this.Invoke("writeObjects", new object[] {
                        catalogObjects,
                        allowOverwrite,
                        errorMode,
                        sessionID});
            return ((ErrorInfo[])(results[0]));
        }
        
        public System.IAsyncResult BeginwriteObjects(CatalogObject[] catalogObjects, bool allowOverwrite, ErrorDetailsLevel errorMode, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("writeObjects", new object[] {
                        catalogObjects,
                        allowOverwrite,
                        errorMode,
                        sessionID}, callback, asyncState);
        }
        
        public ErrorInfo[] EndwriteObjects(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ErrorInfo[])(results[0]));
        }
        
        public void writeObjectsAsync(CatalogObject[] catalogObjects, bool allowOverwrite, ErrorDetailsLevel errorMode, string sessionID) {
            this.writeObjectsAsync(catalogObjects, allowOverwrite, errorMode, sessionID, null);
        }
        
        public void writeObjectsAsync(CatalogObject[] catalogObjects, bool allowOverwrite, ErrorDetailsLevel errorMode, string sessionID, object userState) {
            if ((this.writeObjectsOperationCompleted == null)) {
                this.writeObjectsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnwriteObjectsOperationCompleted);
            }
            this.InvokeAsync("writeObjects", new object[] {
                        catalogObjects,
                        allowOverwrite,
                        errorMode,
                        sessionID}, this.writeObjectsOperationCompleted, userState);
        }
        
        private void OnwriteObjectsOperationCompleted(object arg) {
            if ((this.writeObjectsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.writeObjectsCompleted(this, new writeObjectsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#updateCatalogItemACL", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="updateCatalogItemACLResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void updateCatalogItemACL(string path, ACL acl, UpdateCatalogItemACLParams options, string sessionID) {
            this.Invoke("updateCatalogItemACL", new object[] {
                        path,
                        acl,
                        options,
                        sessionID});
        }
        
        public System.IAsyncResult BeginupdateCatalogItemACL(string path, ACL acl, UpdateCatalogItemACLParams options, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("updateCatalogItemACL", new object[] {
                        path,
                        acl,
                        options,
                        sessionID}, callback, asyncState);
        }
        
        public void EndupdateCatalogItemACL(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void updateCatalogItemACLAsync(string path, ACL acl, UpdateCatalogItemACLParams options, string sessionID) {
            this.updateCatalogItemACLAsync(path, acl, options, sessionID, null);
        }
        
        public void updateCatalogItemACLAsync(string path, ACL acl, UpdateCatalogItemACLParams options, string sessionID, object userState) {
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
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#takeOwnership", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="takeOwnershipResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void takeOwnership([System.Xml.Serialization.XmlElementAttribute("path")] string[] path, string name, bool recursive, string sessionID) {
            this.Invoke("takeOwnership", new object[] {
                        path,
                        name,
                        recursive,
                        sessionID});
        }
        
        public System.IAsyncResult BegintakeOwnership(string[] path, string name, bool recursive, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("takeOwnership", new object[] {
                        path,
                        name,
                        recursive,
                        sessionID}, callback, asyncState);
        }
        
        public void EndtakeOwnership(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void takeOwnershipAsync(string[] path, string name, bool recursive, string sessionID) {
            this.takeOwnershipAsync(path, name, recursive, sessionID, null);
        }
        
        public void takeOwnershipAsync(string[] path, string name, bool recursive, string sessionID, object userState) {
            if ((this.takeOwnershipOperationCompleted == null)) {
                this.takeOwnershipOperationCompleted = new System.Threading.SendOrPostCallback(this.OntakeOwnershipOperationCompleted);
            }
            this.InvokeAsync("takeOwnership", new object[] {
                        path,
                        name,
                        recursive,
                        sessionID}, this.takeOwnershipOperationCompleted, userState);
        }
        
        private void OntakeOwnershipOperationCompleted(object arg) {
            if ((this.takeOwnershipCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.takeOwnershipCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#setItemAttributes", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="setItemAttributesResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void setItemAttributes([System.Xml.Serialization.XmlElementAttribute("path")] string[] path, int value, int valueOff, bool recursive, string sessionID) {
            this.Invoke("setItemAttributes", new object[] {
                        path,
                        value,
                        valueOff,
                        recursive,
                        sessionID});
        }
        
        public System.IAsyncResult BeginsetItemAttributes(string[] path, int value, int valueOff, bool recursive, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("setItemAttributes", new object[] {
                        path,
                        value,
                        valueOff,
                        recursive,
                        sessionID}, callback, asyncState);
        }
        
        public void EndsetItemAttributes(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void setItemAttributesAsync(string[] path, int value, int valueOff, bool recursive, string sessionID) {
            this.setItemAttributesAsync(path, value, valueOff, recursive, sessionID, null);
        }
        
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
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
