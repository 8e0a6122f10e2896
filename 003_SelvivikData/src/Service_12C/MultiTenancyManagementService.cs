namespace Selvivik.Data.Service_12C {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.Threading;
    using System.ComponentModel;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name = "MultiTenancyManagementService", Namespace = "urn://oracle.bi.webservices/v12")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AnnotationStatus))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AssessmentOverrideStatus))]
    public class MultiTenancyManagementService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        private System.Threading.SendOrPostCallback provisionTenantOperationCompleted;

        private System.Threading.SendOrPostCallback provisionServiceInstanceOperationCompleted;

        private System.Threading.SendOrPostCallback updateServiceInstanceOperationCompleted;

        private System.Threading.SendOrPostCallback unprovisionTenantOperationCompleted;

        private System.Threading.SendOrPostCallback unprovisionServiceInstanceOperationCompleted;

        private System.Threading.SendOrPostCallback archiveTenantOperationCompleted;

        private System.Threading.SendOrPostCallback archiveTenantExOperationCompleted;

        private System.Threading.SendOrPostCallback unarchiveTenantOperationCompleted;

        private System.Threading.SendOrPostCallback restoreTenantOperationCompleted;

        private System.Threading.SendOrPostCallback restoreTenantExOperationCompleted;

        private System.Threading.SendOrPostCallback clearRoleHierarchyCacheOperationCompleted;

        /// <remarks/>
        public MultiTenancyManagementService(string url) {
            this.Url = (url + "?SoapImpl=multiTenancyManagementService");
        }

        /// <remarks/>
        public event provisionTenantCompletedEventHandler provisionTenantCompleted;

        /// <remarks/>
        public event provisionServiceInstanceCompletedEventHandler provisionServiceInstanceCompleted;

        /// <remarks/>
        public event updateServiceInstanceCompletedEventHandler updateServiceInstanceCompleted;

        /// <remarks/>
        public event unprovisionTenantCompletedEventHandler unprovisionTenantCompleted;

        /// <remarks/>
        public event unprovisionServiceInstanceCompletedEventHandler unprovisionServiceInstanceCompleted;

        /// <remarks/>
        public event archiveTenantCompletedEventHandler archiveTenantCompleted;

        /// <remarks/>
        public event archiveTenantExCompletedEventHandler archiveTenantExCompleted;

        /// <remarks/>
        public event unarchiveTenantCompletedEventHandler unarchiveTenantCompleted;

        /// <remarks/>
        public event restoreTenantCompletedEventHandler restoreTenantCompleted;

        /// <remarks/>
        public event restoreTenantExCompletedEventHandler restoreTenantExCompleted;

        /// <remarks/>
        public event clearRoleHierarchyCacheCompletedEventHandler clearRoleHierarchyCacheCompleted;

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#provisionTenant", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "provisionTenantResult", ResponseNamespace = "urn://oracle.bi.webservices/v12", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void provisionTenant([System.Xml.Serialization.XmlElementAttribute("tenantID")] string[] tenantID, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string sessionID) {
            this.Invoke("provisionTenant", new object[] {
                        tenantID,
                        sessionID});
        }

        /// <remarks/>
        public System.IAsyncResult BeginprovisionTenant(string[] tenantID, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("provisionTenant", new object[] {
                        tenantID,
                        sessionID}, callback, asyncState);
        }

        /// <remarks/>
        public void EndprovisionTenant(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }

        /// <remarks/>
        public void provisionTenantAsync(string[] tenantID, string sessionID) {
            this.provisionTenantAsync(tenantID, sessionID, null);
        }

        /// <remarks/>
        public void provisionTenantAsync(string[] tenantID, string sessionID, object userState) {
            if ((this.provisionTenantOperationCompleted == null)) {
                this.provisionTenantOperationCompleted = new System.Threading.SendOrPostCallback(this.OnprovisionTenantOperationCompleted);
            }
            this.InvokeAsync("provisionTenant", new object[] {
                        tenantID,
                        sessionID}, this.provisionTenantOperationCompleted, userState);
        }

        private void OnprovisionTenantOperationCompleted(object arg) {
            if ((this.provisionTenantCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.provisionTenantCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#provisionServiceInstance", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "provisionServiceInstanceResult", ResponseNamespace = "urn://oracle.bi.webservices/v12", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void provisionServiceInstance([System.Xml.Serialization.XmlElementAttribute("serviceInstanceConfigParams")] ServiceInstanceConfigParams[] serviceInstanceConfigParams, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string sessionID) {
            this.Invoke("provisionServiceInstance", new object[] {
                        serviceInstanceConfigParams,
                        sessionID});
        }

        /// <remarks/>
        public System.IAsyncResult BeginprovisionServiceInstance(ServiceInstanceConfigParams[] serviceInstanceConfigParams, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("provisionServiceInstance", new object[] {
                        serviceInstanceConfigParams,
                        sessionID}, callback, asyncState);
        }

        /// <remarks/>
        public void EndprovisionServiceInstance(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }

        /// <remarks/>
        public void provisionServiceInstanceAsync(ServiceInstanceConfigParams[] serviceInstanceConfigParams, string sessionID) {
            this.provisionServiceInstanceAsync(serviceInstanceConfigParams, sessionID, null);
        }

        /// <remarks/>
        public void provisionServiceInstanceAsync(ServiceInstanceConfigParams[] serviceInstanceConfigParams, string sessionID, object userState) {
            if ((this.provisionServiceInstanceOperationCompleted == null)) {
                this.provisionServiceInstanceOperationCompleted = new System.Threading.SendOrPostCallback(this.OnprovisionServiceInstanceOperationCompleted);
            }
            this.InvokeAsync("provisionServiceInstance", new object[] {
                        serviceInstanceConfigParams,
                        sessionID}, this.provisionServiceInstanceOperationCompleted, userState);
        }

        private void OnprovisionServiceInstanceOperationCompleted(object arg) {
            if ((this.provisionServiceInstanceCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.provisionServiceInstanceCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#updateServiceInstance", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "updateServiceInstanceResult", ResponseNamespace = "urn://oracle.bi.webservices/v12", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void updateServiceInstance(ServiceInstanceConfigParams serviceInstanceConfigParams, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string sessionID) {
            this.Invoke("updateServiceInstance", new object[] {
                        serviceInstanceConfigParams,
                        sessionID});
        }

        /// <remarks/>
        public System.IAsyncResult BeginupdateServiceInstance(ServiceInstanceConfigParams serviceInstanceConfigParams, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("updateServiceInstance", new object[] {
                        serviceInstanceConfigParams,
                        sessionID}, callback, asyncState);
        }

        /// <remarks/>
        public void EndupdateServiceInstance(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }

        /// <remarks/>
        public void updateServiceInstanceAsync(ServiceInstanceConfigParams serviceInstanceConfigParams, string sessionID) {
            this.updateServiceInstanceAsync(serviceInstanceConfigParams, sessionID, null);
        }

        /// <remarks/>
        public void updateServiceInstanceAsync(ServiceInstanceConfigParams serviceInstanceConfigParams, string sessionID, object userState) {
            if ((this.updateServiceInstanceOperationCompleted == null)) {
                this.updateServiceInstanceOperationCompleted = new System.Threading.SendOrPostCallback(this.OnupdateServiceInstanceOperationCompleted);
            }
            this.InvokeAsync("updateServiceInstance", new object[] {
                        serviceInstanceConfigParams,
                        sessionID}, this.updateServiceInstanceOperationCompleted, userState);
        }

        private void OnupdateServiceInstanceOperationCompleted(object arg) {
            if ((this.updateServiceInstanceCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.updateServiceInstanceCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#unprovisionTenant", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "unprovisionTenantResult", ResponseNamespace = "urn://oracle.bi.webservices/v12", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void unprovisionTenant([System.Xml.Serialization.XmlElementAttribute("tenantID")] string[] tenantID, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string sessionID) {
            this.Invoke("unprovisionTenant", new object[] {
                        tenantID,
                        sessionID});
        }

        /// <remarks/>
        public System.IAsyncResult BeginunprovisionTenant(string[] tenantID, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("unprovisionTenant", new object[] {
                        tenantID,
                        sessionID}, callback, asyncState);
        }

        /// <remarks/>
        public void EndunprovisionTenant(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }

        /// <remarks/>
        public void unprovisionTenantAsync(string[] tenantID, string sessionID) {
            this.unprovisionTenantAsync(tenantID, sessionID, null);
        }

        /// <remarks/>
        public void unprovisionTenantAsync(string[] tenantID, string sessionID, object userState) {
            if ((this.unprovisionTenantOperationCompleted == null)) {
                this.unprovisionTenantOperationCompleted = new System.Threading.SendOrPostCallback(this.OnunprovisionTenantOperationCompleted);
            }
            this.InvokeAsync("unprovisionTenant", new object[] {
                        tenantID,
                        sessionID}, this.unprovisionTenantOperationCompleted, userState);
        }

        private void OnunprovisionTenantOperationCompleted(object arg) {
            if ((this.unprovisionTenantCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.unprovisionTenantCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#unprovisionServiceInstance", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "unprovisionServiceInstanceResult", ResponseNamespace = "urn://oracle.bi.webservices/v12", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void unprovisionServiceInstance([System.Xml.Serialization.XmlElementAttribute("serviceInstanceID")] string[] serviceInstanceID, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string sessionID) {
            this.Invoke("unprovisionServiceInstance", new object[] {
                        serviceInstanceID,
                        sessionID});
        }

        /// <remarks/>
        public System.IAsyncResult BeginunprovisionServiceInstance(string[] serviceInstanceID, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("unprovisionServiceInstance", new object[] {
                        serviceInstanceID,
                        sessionID}, callback, asyncState);
        }

        /// <remarks/>
        public void EndunprovisionServiceInstance(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }

        /// <remarks/>
        public void unprovisionServiceInstanceAsync(string[] serviceInstanceID, string sessionID) {
            this.unprovisionServiceInstanceAsync(serviceInstanceID, sessionID, null);
        }

        /// <remarks/>
        public void unprovisionServiceInstanceAsync(string[] serviceInstanceID, string sessionID, object userState) {
            if ((this.unprovisionServiceInstanceOperationCompleted == null)) {
                this.unprovisionServiceInstanceOperationCompleted = new System.Threading.SendOrPostCallback(this.OnunprovisionServiceInstanceOperationCompleted);
            }
            this.InvokeAsync("unprovisionServiceInstance", new object[] {
                        serviceInstanceID,
                        sessionID}, this.unprovisionServiceInstanceOperationCompleted, userState);
        }

        private void OnunprovisionServiceInstanceOperationCompleted(object arg) {
            if ((this.unprovisionServiceInstanceCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.unprovisionServiceInstanceCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#archiveTenant", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "archiveTenantResult", ResponseNamespace = "urn://oracle.bi.webservices/v12", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("archive", DataType = "base64Binary")]
        public byte[] archiveTenant([System.Xml.Serialization.XmlElementAttribute("tenantID")] string[] tenantID, bool useMtom, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string sessionID) {
            object[] results = this.Invoke("archiveTenant", new object[] {
                        tenantID,
                        useMtom,
                        sessionID});
            return ((byte[])(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BeginarchiveTenant(string[] tenantID, bool useMtom, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("archiveTenant", new object[] {
                        tenantID,
                        useMtom,
                        sessionID}, callback, asyncState);
        }

        /// <remarks/>
        public byte[] EndarchiveTenant(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((byte[])(results[0]));
        }

        /// <remarks/>
        public void archiveTenantAsync(string[] tenantID, bool useMtom, string sessionID) {
            this.archiveTenantAsync(tenantID, useMtom, sessionID, null);
        }

        /// <remarks/>
        public void archiveTenantAsync(string[] tenantID, bool useMtom, string sessionID, object userState) {
            if ((this.archiveTenantOperationCompleted == null)) {
                this.archiveTenantOperationCompleted = new System.Threading.SendOrPostCallback(this.OnarchiveTenantOperationCompleted);
            }
            this.InvokeAsync("archiveTenant", new object[] {
                        tenantID,
                        useMtom,
                        sessionID}, this.archiveTenantOperationCompleted, userState);
        }

        private void OnarchiveTenantOperationCompleted(object arg) {
            if ((this.archiveTenantCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.archiveTenantCompleted(this, new archiveTenantCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#archiveTenantEx", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "archiveTenantExResult", ResponseNamespace = "urn://oracle.bi.webservices/v12", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("archive", DataType = "base64Binary")]
        public byte[] archiveTenantEx([System.Xml.Serialization.XmlArrayItemAttribute("tenantsToArchive")] TenantArchiveDetails[] archiveOptions, bool useMtom, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string sessionID) {
            object[] results = this.Invoke("archiveTenantEx", new object[] {
                        archiveOptions,
                        useMtom,
                        sessionID});
            return ((byte[])(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BeginarchiveTenantEx(TenantArchiveDetails[] archiveOptions, bool useMtom, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("archiveTenantEx", new object[] {
                        archiveOptions,
                        useMtom,
                        sessionID}, callback, asyncState);
        }

        /// <remarks/>
        public byte[] EndarchiveTenantEx(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((byte[])(results[0]));
        }

        /// <remarks/>
        public void archiveTenantExAsync(TenantArchiveDetails[] archiveOptions, bool useMtom, string sessionID) {
            this.archiveTenantExAsync(archiveOptions, useMtom, sessionID, null);
        }

        /// <remarks/>
        public void archiveTenantExAsync(TenantArchiveDetails[] archiveOptions, bool useMtom, string sessionID, object userState) {
            if ((this.archiveTenantExOperationCompleted == null)) {
                this.archiveTenantExOperationCompleted = new System.Threading.SendOrPostCallback(this.OnarchiveTenantExOperationCompleted);
            }
            this.InvokeAsync("archiveTenantEx", new object[] {
                        archiveOptions,
                        useMtom,
                        sessionID}, this.archiveTenantExOperationCompleted, userState);
        }

        private void OnarchiveTenantExOperationCompleted(object arg) {
            if ((this.archiveTenantExCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.archiveTenantExCompleted(this, new archiveTenantExCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#unarchiveTenant", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "unarchiveTenantResult", ResponseNamespace = "urn://oracle.bi.webservices/v12", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void unarchiveTenant([System.Xml.Serialization.XmlElementAttribute(DataType = "base64Binary")] byte[] archive, [System.Xml.Serialization.XmlElementAttribute("tenantID")] string[] tenantID, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string sessionID) {
            this.Invoke("unarchiveTenant", new object[] {
                        archive,
                        tenantID,
                        sessionID});
        }

        /// <remarks/>
        public System.IAsyncResult BeginunarchiveTenant(byte[] archive, string[] tenantID, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("unarchiveTenant", new object[] {
                        archive,
                        tenantID,
                        sessionID}, callback, asyncState);
        }

        /// <remarks/>
        public void EndunarchiveTenant(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }

        /// <remarks/>
        public void unarchiveTenantAsync(byte[] archive, string[] tenantID, string sessionID) {
            this.unarchiveTenantAsync(archive, tenantID, sessionID, null);
        }

        /// <remarks/>
        public void unarchiveTenantAsync(byte[] archive, string[] tenantID, string sessionID, object userState) {
            if ((this.unarchiveTenantOperationCompleted == null)) {
                this.unarchiveTenantOperationCompleted = new System.Threading.SendOrPostCallback(this.OnunarchiveTenantOperationCompleted);
            }
            this.InvokeAsync("unarchiveTenant", new object[] {
                        archive,
                        tenantID,
                        sessionID}, this.unarchiveTenantOperationCompleted, userState);
        }

        private void OnunarchiveTenantOperationCompleted(object arg) {
            if ((this.unarchiveTenantCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.unarchiveTenantCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#restoreTenant", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "restoreTenantResult", ResponseNamespace = "urn://oracle.bi.webservices/v12", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void restoreTenant([System.Xml.Serialization.XmlElementAttribute(DataType = "base64Binary")] byte[] archive, [System.Xml.Serialization.XmlElementAttribute("tenantID")] string[] tenantID, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string sessionID) {
            this.Invoke("restoreTenant", new object[] {
                        archive,
                        tenantID,
                        sessionID});
        }

        /// <remarks/>
        public System.IAsyncResult BeginrestoreTenant(byte[] archive, string[] tenantID, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("restoreTenant", new object[] {
                        archive,
                        tenantID,
                        sessionID}, callback, asyncState);
        }

        /// <remarks/>
        public void EndrestoreTenant(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }

        /// <remarks/>
        public void restoreTenantAsync(byte[] archive, string[] tenantID, string sessionID) {
            this.restoreTenantAsync(archive, tenantID, sessionID, null);
        }

        /// <remarks/>
        public void restoreTenantAsync(byte[] archive, string[] tenantID, string sessionID, object userState) {
            if ((this.restoreTenantOperationCompleted == null)) {
                this.restoreTenantOperationCompleted = new System.Threading.SendOrPostCallback(this.OnrestoreTenantOperationCompleted);
            }
            this.InvokeAsync("restoreTenant", new object[] {
                        archive,
                        tenantID,
                        sessionID}, this.restoreTenantOperationCompleted, userState);
        }

        private void OnrestoreTenantOperationCompleted(object arg) {
            if ((this.restoreTenantCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.restoreTenantCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#restoreTenantEx", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "restoreTenantExResult", ResponseNamespace = "urn://oracle.bi.webservices/v12", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void restoreTenantEx([System.Xml.Serialization.XmlElementAttribute(DataType = "base64Binary")] byte[] archive, RestoreOptions restoreOptions, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string sessionID) {
            this.Invoke("restoreTenantEx", new object[] {
                        archive,
                        restoreOptions,
                        sessionID});
        }

        /// <remarks/>
        public System.IAsyncResult BeginrestoreTenantEx(byte[] archive, RestoreOptions restoreOptions, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("restoreTenantEx", new object[] {
                        archive,
                        restoreOptions,
                        sessionID}, callback, asyncState);
        }

        /// <remarks/>
        public void EndrestoreTenantEx(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }

        /// <remarks/>
        public void restoreTenantExAsync(byte[] archive, RestoreOptions restoreOptions, string sessionID) {
            this.restoreTenantExAsync(archive, restoreOptions, sessionID, null);
        }

        /// <remarks/>
        public void restoreTenantExAsync(byte[] archive, RestoreOptions restoreOptions, string sessionID, object userState) {
            if ((this.restoreTenantExOperationCompleted == null)) {
                this.restoreTenantExOperationCompleted = new System.Threading.SendOrPostCallback(this.OnrestoreTenantExOperationCompleted);
            }
            this.InvokeAsync("restoreTenantEx", new object[] {
                        archive,
                        restoreOptions,
                        sessionID}, this.restoreTenantExOperationCompleted, userState);
        }

        private void OnrestoreTenantExOperationCompleted(object arg) {
            if ((this.restoreTenantExCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.restoreTenantExCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#clearRoleHierarchyCache", RequestNamespace = "urn://oracle.bi.webservices/v12", ResponseElementName = "clearRoleHierarchyCacheResult", ResponseNamespace = "urn://oracle.bi.webservices/v12", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void clearRoleHierarchyCache([System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string sessionID) {
            this.Invoke("clearRoleHierarchyCache", new object[] {
                        sessionID});
        }

        /// <remarks/>
        public System.IAsyncResult BeginclearRoleHierarchyCache(string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("clearRoleHierarchyCache", new object[] {
                        sessionID}, callback, asyncState);
        }

        /// <remarks/>
        public void EndclearRoleHierarchyCache(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }

        /// <remarks/>
        public void clearRoleHierarchyCacheAsync(string sessionID) {
            this.clearRoleHierarchyCacheAsync(sessionID, null);
        }

        /// <remarks/>
        public void clearRoleHierarchyCacheAsync(string sessionID, object userState) {
            if ((this.clearRoleHierarchyCacheOperationCompleted == null)) {
                this.clearRoleHierarchyCacheOperationCompleted = new System.Threading.SendOrPostCallback(this.OnclearRoleHierarchyCacheOperationCompleted);
            }
            this.InvokeAsync("clearRoleHierarchyCache", new object[] {
                        sessionID}, this.clearRoleHierarchyCacheOperationCompleted, userState);
        }

        private void OnclearRoleHierarchyCacheOperationCompleted(object arg) {
            if ((this.clearRoleHierarchyCacheCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.clearRoleHierarchyCacheCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
