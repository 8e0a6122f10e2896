namespace Selvivik.Data.Service_12C {
    using Selvivik.Data.Service_12C;
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="UserPersonalizationService", Namespace="urn://oracle.bi.webservices/v12")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AssessmentOverrideStatus))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AnnotationStatus))]
    public class UserPersonalizationService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback addFavoriteOperationCompleted;
        
        private System.Threading.SendOrPostCallback addFavoriteCategoryOperationCompleted;
        
        private System.Threading.SendOrPostCallback deleteFavoriteOperationCompleted;
        
        private System.Threading.SendOrPostCallback deleteFavoriteCategoryOperationCompleted;
        
        private System.Threading.SendOrPostCallback getFavoritesOperationCompleted;
        
        private System.Threading.SendOrPostCallback updateFavoritesOperationCompleted;
        
        private System.Threading.SendOrPostCallback updateMostRecentsOperationCompleted;
        
        private System.Threading.SendOrPostCallback getMostRecentsOperationCompleted;
        
        /// <remarks/>
        public UserPersonalizationService(string url) {
            this.Url = url + "?SoapImpl=userPersonalizationService";
        }
        
        /// <remarks/>
        public event addFavoriteCompletedEventHandler addFavoriteCompleted;
        
        /// <remarks/>
        public event addFavoriteCategoryCompletedEventHandler addFavoriteCategoryCompleted;
        
        /// <remarks/>
        public event deleteFavoriteCompletedEventHandler deleteFavoriteCompleted;
        
        /// <remarks/>
        public event deleteFavoriteCategoryCompletedEventHandler deleteFavoriteCategoryCompleted;
        
        /// <remarks/>
        public event getFavoritesCompletedEventHandler getFavoritesCompleted;
        
        /// <remarks/>
        public event updateFavoritesCompletedEventHandler updateFavoritesCompleted;
        
        /// <remarks/>
        public event updateMostRecentsCompletedEventHandler updateMostRecentsCompleted;
        
        /// <remarks/>
        public event getMostRecentsCompletedEventHandler getMostRecentsCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#addFavorite", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="addFavoriteResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void addFavorite(string catalogObjectPath, string categoryPath, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            this.Invoke("addFavorite", new object[] {
                        catalogObjectPath,
                        categoryPath,
                        sessionID});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginaddFavorite(string catalogObjectPath, string categoryPath, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("addFavorite", new object[] {
                        catalogObjectPath,
                        categoryPath,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndaddFavorite(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void addFavoriteAsync(string catalogObjectPath, string categoryPath, string sessionID) {
            this.addFavoriteAsync(catalogObjectPath, categoryPath, sessionID, null);
        }
        
        /// <remarks/>
        public void addFavoriteAsync(string catalogObjectPath, string categoryPath, string sessionID, object userState) {
            if ((this.addFavoriteOperationCompleted == null)) {
                this.addFavoriteOperationCompleted = new System.Threading.SendOrPostCallback(this.OnaddFavoriteOperationCompleted);
            }
            this.InvokeAsync("addFavorite", new object[] {
                        catalogObjectPath,
                        categoryPath,
                        sessionID}, this.addFavoriteOperationCompleted, userState);
        }
        
        private void OnaddFavoriteOperationCompleted(object arg) {
            if ((this.addFavoriteCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.addFavoriteCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#addFavoriteCategory", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="addFavoriteCategoryResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void addFavoriteCategory(string categoryName, string categoryPath, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            this.Invoke("addFavoriteCategory", new object[] {
                        categoryName,
                        categoryPath,
                        sessionID});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginaddFavoriteCategory(string categoryName, string categoryPath, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("addFavoriteCategory", new object[] {
                        categoryName,
                        categoryPath,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndaddFavoriteCategory(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void addFavoriteCategoryAsync(string categoryName, string categoryPath, string sessionID) {
            this.addFavoriteCategoryAsync(categoryName, categoryPath, sessionID, null);
        }
        
        /// <remarks/>
        public void addFavoriteCategoryAsync(string categoryName, string categoryPath, string sessionID, object userState) {
            if ((this.addFavoriteCategoryOperationCompleted == null)) {
                this.addFavoriteCategoryOperationCompleted = new System.Threading.SendOrPostCallback(this.OnaddFavoriteCategoryOperationCompleted);
            }
            this.InvokeAsync("addFavoriteCategory", new object[] {
                        categoryName,
                        categoryPath,
                        sessionID}, this.addFavoriteCategoryOperationCompleted, userState);
        }
        
        private void OnaddFavoriteCategoryOperationCompleted(object arg) {
            if ((this.addFavoriteCategoryCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.addFavoriteCategoryCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#deleteFavorite", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="deleteFavoriteResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void deleteFavorite(string catalogObjectPath, string categoryPath, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            this.Invoke("deleteFavorite", new object[] {
                        catalogObjectPath,
                        categoryPath,
                        sessionID});
        }
        
        /// <remarks/>
        public System.IAsyncResult BegindeleteFavorite(string catalogObjectPath, string categoryPath, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("deleteFavorite", new object[] {
                        catalogObjectPath,
                        categoryPath,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EnddeleteFavorite(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void deleteFavoriteAsync(string catalogObjectPath, string categoryPath, string sessionID) {
            this.deleteFavoriteAsync(catalogObjectPath, categoryPath, sessionID, null);
        }
        
        /// <remarks/>
        public void deleteFavoriteAsync(string catalogObjectPath, string categoryPath, string sessionID, object userState) {
            if ((this.deleteFavoriteOperationCompleted == null)) {
                this.deleteFavoriteOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeleteFavoriteOperationCompleted);
            }
            this.InvokeAsync("deleteFavorite", new object[] {
                        catalogObjectPath,
                        categoryPath,
                        sessionID}, this.deleteFavoriteOperationCompleted, userState);
        }
        
        private void OndeleteFavoriteOperationCompleted(object arg) {
            if ((this.deleteFavoriteCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.deleteFavoriteCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#deleteFavoriteCategory", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="deleteFavoriteCategoryResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void deleteFavoriteCategory(string categoryPath, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            this.Invoke("deleteFavoriteCategory", new object[] {
                        categoryPath,
                        sessionID});
        }
        
        /// <remarks/>
        public System.IAsyncResult BegindeleteFavoriteCategory(string categoryPath, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("deleteFavoriteCategory", new object[] {
                        categoryPath,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EnddeleteFavoriteCategory(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void deleteFavoriteCategoryAsync(string categoryPath, string sessionID) {
            this.deleteFavoriteCategoryAsync(categoryPath, sessionID, null);
        }
        
        /// <remarks/>
        public void deleteFavoriteCategoryAsync(string categoryPath, string sessionID, object userState) {
            if ((this.deleteFavoriteCategoryOperationCompleted == null)) {
                this.deleteFavoriteCategoryOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeleteFavoriteCategoryOperationCompleted);
            }
            this.InvokeAsync("deleteFavoriteCategory", new object[] {
                        categoryPath,
                        sessionID}, this.deleteFavoriteCategoryOperationCompleted, userState);
        }
        
        private void OndeleteFavoriteCategoryOperationCompleted(object arg) {
            if ((this.deleteFavoriteCategoryCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.deleteFavoriteCategoryCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getFavorites", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="getFavoritesResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("favoriteItem")]
        public FavoriteItem[] getFavorites([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string categoryPath, bool recursive, bool categoriesOnly, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("getFavorites", new object[] {
                        categoryPath,
                        recursive,
                        categoriesOnly,
                        sessionID});
            return ((FavoriteItem[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetFavorites(string categoryPath, bool recursive, bool categoriesOnly, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getFavorites", new object[] {
                        categoryPath,
                        recursive,
                        categoriesOnly,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public FavoriteItem[] EndgetFavorites(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((FavoriteItem[])(results[0]));
        }
        
        /// <remarks/>
        public void getFavoritesAsync(string categoryPath, bool recursive, bool categoriesOnly, string sessionID) {
            this.getFavoritesAsync(categoryPath, recursive, categoriesOnly, sessionID, null);
        }
        
        /// <remarks/>
        public void getFavoritesAsync(string categoryPath, bool recursive, bool categoriesOnly, string sessionID, object userState) {
            if ((this.getFavoritesOperationCompleted == null)) {
                this.getFavoritesOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetFavoritesOperationCompleted);
            }
            this.InvokeAsync("getFavorites", new object[] {
                        categoryPath,
                        recursive,
                        categoriesOnly,
                        sessionID}, this.getFavoritesOperationCompleted, userState);
        }
        
        private void OngetFavoritesOperationCompleted(object arg) {
            if ((this.getFavoritesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getFavoritesCompleted(this, new getFavoritesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#updateFavorites", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="updateFavoritesResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void updateFavorites([System.Xml.Serialization.XmlElementAttribute("favoriteItem")] FavoriteItem[] favoriteItem, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            this.Invoke("updateFavorites", new object[] {
                        favoriteItem,
                        sessionID});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginupdateFavorites(FavoriteItem[] favoriteItem, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("updateFavorites", new object[] {
                        favoriteItem,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndupdateFavorites(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void updateFavoritesAsync(FavoriteItem[] favoriteItem, string sessionID) {
            this.updateFavoritesAsync(favoriteItem, sessionID, null);
        }
        
        /// <remarks/>
        public void updateFavoritesAsync(FavoriteItem[] favoriteItem, string sessionID, object userState) {
            if ((this.updateFavoritesOperationCompleted == null)) {
                this.updateFavoritesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnupdateFavoritesOperationCompleted);
            }
            this.InvokeAsync("updateFavorites", new object[] {
                        favoriteItem,
                        sessionID}, this.updateFavoritesOperationCompleted, userState);
        }
        
        private void OnupdateFavoritesOperationCompleted(object arg) {
            if ((this.updateFavoritesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.updateFavoritesCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#updateMostRecents", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="updateMostRecentsResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void updateMostRecents(string catalogObjectPath, int actionType, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            this.Invoke("updateMostRecents", new object[] {
                        catalogObjectPath,
                        actionType,
                        sessionID});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginupdateMostRecents(string catalogObjectPath, int actionType, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("updateMostRecents", new object[] {
                        catalogObjectPath,
                        actionType,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndupdateMostRecents(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void updateMostRecentsAsync(string catalogObjectPath, int actionType, string sessionID) {
            this.updateMostRecentsAsync(catalogObjectPath, actionType, sessionID, null);
        }
        
        /// <remarks/>
        public void updateMostRecentsAsync(string catalogObjectPath, int actionType, string sessionID, object userState) {
            if ((this.updateMostRecentsOperationCompleted == null)) {
                this.updateMostRecentsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnupdateMostRecentsOperationCompleted);
            }
            this.InvokeAsync("updateMostRecents", new object[] {
                        catalogObjectPath,
                        actionType,
                        sessionID}, this.updateMostRecentsOperationCompleted, userState);
        }
        
        private void OnupdateMostRecentsOperationCompleted(object arg) {
            if ((this.updateMostRecentsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.updateMostRecentsCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getMostRecents", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="getMostRecentsResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("listItem")]
        public MRUItem[] getMostRecents(ushort listType, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("getMostRecents", new object[] {
                        listType,
                        sessionID});
            return ((MRUItem[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetMostRecents(ushort listType, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getMostRecents", new object[] {
                        listType,
                        sessionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public MRUItem[] EndgetMostRecents(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((MRUItem[])(results[0]));
        }
        
        /// <remarks/>
        public void getMostRecentsAsync(ushort listType, string sessionID) {
            this.getMostRecentsAsync(listType, sessionID, null);
        }
        
        /// <remarks/>
        public void getMostRecentsAsync(ushort listType, string sessionID, object userState) {
            if ((this.getMostRecentsOperationCompleted == null)) {
                this.getMostRecentsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetMostRecentsOperationCompleted);
            }
            this.InvokeAsync("getMostRecents", new object[] {
                        listType,
                        sessionID}, this.getMostRecentsOperationCompleted, userState);
        }
        
        private void OngetMostRecentsOperationCompleted(object arg) {
            if ((this.getMostRecentsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getMostRecentsCompleted(this, new getMostRecentsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
