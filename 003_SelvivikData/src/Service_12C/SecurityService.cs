namespace Selvivik.Data.Service_12C {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="SecurityService", Namespace="urn://oracle.bi.webservices/v12")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AssessmentOverrideStatus))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AnnotationStatus))]
    public class SecurityService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback getGlobalPrivilegesOperationCompleted;
        
        private System.Threading.SendOrPostCallback getGlobalPrivilegeACLOperationCompleted;
        
        private System.Threading.SendOrPostCallback updateGlobalPrivilegeACLOperationCompleted;
        
        private System.Threading.SendOrPostCallback forgetAccountsOperationCompleted;
        
        private System.Threading.SendOrPostCallback renameAccountsOperationCompleted;
        
        private System.Threading.SendOrPostCallback forgetAccountsExOperationCompleted;
        
        private System.Threading.SendOrPostCallback renameAccountsExOperationCompleted;
        
        private System.Threading.SendOrPostCallback joinGroupsOperationCompleted;
        
        private System.Threading.SendOrPostCallback leaveGroupsOperationCompleted;
        
        private System.Threading.SendOrPostCallback getGroupsOperationCompleted;
        
        private System.Threading.SendOrPostCallback getMembersOperationCompleted;
        
        private System.Threading.SendOrPostCallback isMemberOperationCompleted;
        
        private System.Threading.SendOrPostCallback getPermissionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback getPermissionsExOperationCompleted;
        
        private System.Threading.SendOrPostCallback getPrivilegesStatusOperationCompleted;
        
        private System.Threading.SendOrPostCallback getAccountsOperationCompleted;
        
        private System.Threading.SendOrPostCallback getAccountTenantIDOperationCompleted;
        
        public SecurityService(string url) {
            this.Url = url+ "?SoapImpl=securityService";
        }

        public event getGlobalPrivilegesCompletedEventHandler getGlobalPrivilegesCompleted;
        
        public event getGlobalPrivilegeACLCompletedEventHandler getGlobalPrivilegeACLCompleted;
        
        public event updateGlobalPrivilegeACLCompletedEventHandler updateGlobalPrivilegeACLCompleted;
        
        public event forgetAccountsCompletedEventHandler forgetAccountsCompleted;
        
        public event renameAccountsCompletedEventHandler renameAccountsCompleted;
        
        public event forgetAccountsExCompletedEventHandler forgetAccountsExCompleted;
        
        public event renameAccountsExCompletedEventHandler renameAccountsExCompleted;
        
        public event joinGroupsCompletedEventHandler joinGroupsCompleted;
        
        public event leaveGroupsCompletedEventHandler leaveGroupsCompleted;
        
        public event getGroupsCompletedEventHandler getGroupsCompleted;
        
        public event getMembersCompletedEventHandler getMembersCompleted;
        
        public event isMemberCompletedEventHandler isMemberCompleted;
        
        public event getPermissionsCompletedEventHandler getPermissionsCompleted;
        
        public event getPermissionsExCompletedEventHandler getPermissionsExCompleted;
        
        public event getPrivilegesStatusCompletedEventHandler getPrivilegesStatusCompleted;
        
        public event getAccountsCompletedEventHandler getAccountsCompleted;
        
        public event getAccountTenantIDCompletedEventHandler getAccountTenantIDCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getGlobalPrivileges", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="getGlobalPrivilegesResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("sawPrivileges")]
        public Privilege[] getGlobalPrivileges([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("getGlobalPrivileges", new object[] {
                        sessionID});
            return ((Privilege[])(results[0]));
        }
        
        public System.IAsyncResult BegingetGlobalPrivileges(string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getGlobalPrivileges", new object[] {
                        sessionID}, callback, asyncState);
        }
        
        public Privilege[] EndgetGlobalPrivileges(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Privilege[])(results[0]));
        }
        
        public void getGlobalPrivilegesAsync(string sessionID) {
            this.getGlobalPrivilegesAsync(sessionID, null);
        }
        
        public void getGlobalPrivilegesAsync(string sessionID, object userState) {
            if ((this.getGlobalPrivilegesOperationCompleted == null)) {
                this.getGlobalPrivilegesOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetGlobalPrivilegesOperationCompleted);
            }
            this.InvokeAsync("getGlobalPrivileges", new object[] {
                        sessionID}, this.getGlobalPrivilegesOperationCompleted, userState);
        }
        
        private void OngetGlobalPrivilegesOperationCompleted(object arg) {
            if ((this.getGlobalPrivilegesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getGlobalPrivilegesCompleted(this, new getGlobalPrivilegesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getGlobalPrivilegeACL", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="getGlobalPrivilegeACLResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("acl")]
        public ACL getGlobalPrivilegeACL(string privilegeName, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("getGlobalPrivilegeACL", new object[] {
                        privilegeName,
                        sessionID});
            return ((ACL)(results[0]));
        }
        
        public System.IAsyncResult BegingetGlobalPrivilegeACL(string privilegeName, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getGlobalPrivilegeACL", new object[] {
                        privilegeName,
                        sessionID}, callback, asyncState);
        }
        
        public ACL EndgetGlobalPrivilegeACL(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ACL)(results[0]));
        }
        
        public void getGlobalPrivilegeACLAsync(string privilegeName, string sessionID) {
            this.getGlobalPrivilegeACLAsync(privilegeName, sessionID, null);
        }
        
        public void getGlobalPrivilegeACLAsync(string privilegeName, string sessionID, object userState) {
            if ((this.getGlobalPrivilegeACLOperationCompleted == null)) {
                this.getGlobalPrivilegeACLOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetGlobalPrivilegeACLOperationCompleted);
            }
            this.InvokeAsync("getGlobalPrivilegeACL", new object[] {
                        privilegeName,
                        sessionID}, this.getGlobalPrivilegeACLOperationCompleted, userState);
        }
        
        private void OngetGlobalPrivilegeACLOperationCompleted(object arg) {
            if ((this.getGlobalPrivilegeACLCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getGlobalPrivilegeACLCompleted(this, new getGlobalPrivilegeACLCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#updateGlobalPrivilegeACL", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="updateGlobalPrivilegeACLResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void updateGlobalPrivilegeACL(string privilegeName, ACL acl, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] UpdateACLParams updateACLParams, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            this.Invoke("updateGlobalPrivilegeACL", new object[] {
                        privilegeName,
                        acl,
                        updateACLParams,
                        sessionID});
        }
        
        public System.IAsyncResult BeginupdateGlobalPrivilegeACL(string privilegeName, ACL acl, UpdateACLParams updateACLParams, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("updateGlobalPrivilegeACL", new object[] {
                        privilegeName,
                        acl,
                        updateACLParams,
                        sessionID}, callback, asyncState);
        }
        
        public void EndupdateGlobalPrivilegeACL(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void updateGlobalPrivilegeACLAsync(string privilegeName, ACL acl, UpdateACLParams updateACLParams, string sessionID) {
            this.updateGlobalPrivilegeACLAsync(privilegeName, acl, updateACLParams, sessionID, null);
        }
        
        public void updateGlobalPrivilegeACLAsync(string privilegeName, ACL acl, UpdateACLParams updateACLParams, string sessionID, object userState) {
            if ((this.updateGlobalPrivilegeACLOperationCompleted == null)) {
                this.updateGlobalPrivilegeACLOperationCompleted = new System.Threading.SendOrPostCallback(this.OnupdateGlobalPrivilegeACLOperationCompleted);
            }
            this.InvokeAsync("updateGlobalPrivilegeACL", new object[] {
                        privilegeName,
                        acl,
                        updateACLParams,
                        sessionID}, this.updateGlobalPrivilegeACLOperationCompleted, userState);
        }
        
        private void OnupdateGlobalPrivilegeACLOperationCompleted(object arg) {
            if ((this.updateGlobalPrivilegeACLCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.updateGlobalPrivilegeACLCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#forgetAccounts", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="forgetAccountsResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void forgetAccounts([System.Xml.Serialization.XmlElementAttribute("account")] Account[] account, int cleanuplevel, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            this.Invoke("forgetAccounts", new object[] {
                        account,
                        cleanuplevel,
                        sessionID});
        }
        
        public System.IAsyncResult BeginforgetAccounts(Account[] account, int cleanuplevel, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("forgetAccounts", new object[] {
                        account,
                        cleanuplevel,
                        sessionID}, callback, asyncState);
        }
        
        public void EndforgetAccounts(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void forgetAccountsAsync(Account[] account, int cleanuplevel, string sessionID) {
            this.forgetAccountsAsync(account, cleanuplevel, sessionID, null);
        }
        
        public void forgetAccountsAsync(Account[] account, int cleanuplevel, string sessionID, object userState) {
            if ((this.forgetAccountsOperationCompleted == null)) {
                this.forgetAccountsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnforgetAccountsOperationCompleted);
            }
            this.InvokeAsync("forgetAccounts", new object[] {
                        account,
                        cleanuplevel,
                        sessionID}, this.forgetAccountsOperationCompleted, userState);
        }
        
        private void OnforgetAccountsOperationCompleted(object arg) {
            if ((this.forgetAccountsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.forgetAccountsCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#renameAccounts", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="renameAccountsResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void renameAccounts([System.Xml.Serialization.XmlElementAttribute("from")] Account[] from, [System.Xml.Serialization.XmlElementAttribute("to")] Account[] to, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            this.Invoke("renameAccounts", new object[] {
                        from,
                        to,
                        sessionID});
        }
        
        public System.IAsyncResult BeginrenameAccounts(Account[] from, Account[] to, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("renameAccounts", new object[] {
                        from,
                        to,
                        sessionID}, callback, asyncState);
        }
        
        public void EndrenameAccounts(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void renameAccountsAsync(Account[] from, Account[] to, string sessionID) {
            this.renameAccountsAsync(from, to, sessionID, null);
        }
        
        public void renameAccountsAsync(Account[] from, Account[] to, string sessionID, object userState) {
            if ((this.renameAccountsOperationCompleted == null)) {
                this.renameAccountsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnrenameAccountsOperationCompleted);
            }
            this.InvokeAsync("renameAccounts", new object[] {
                        from,
                        to,
                        sessionID}, this.renameAccountsOperationCompleted, userState);
        }
        
        private void OnrenameAccountsOperationCompleted(object arg) {
            if ((this.renameAccountsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.renameAccountsCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#forgetAccountsEx", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="forgetAccountsExResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("accountsStatus")]
        public ForgetAccountsStatus forgetAccountsEx([System.Xml.Serialization.XmlElementAttribute("forgetAccountsList")] ForgetAccount[] forgetAccountsList, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("forgetAccountsEx", new object[] {
                        forgetAccountsList,
                        sessionID});
            return ((ForgetAccountsStatus)(results[0]));
        }
        
        public System.IAsyncResult BeginforgetAccountsEx(ForgetAccount[] forgetAccountsList, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("forgetAccountsEx", new object[] {
                        forgetAccountsList,
                        sessionID}, callback, asyncState);
        }
        
        public ForgetAccountsStatus EndforgetAccountsEx(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ForgetAccountsStatus)(results[0]));
        }
        
        public void forgetAccountsExAsync(ForgetAccount[] forgetAccountsList, string sessionID) {
            this.forgetAccountsExAsync(forgetAccountsList, sessionID, null);
        }
        
        public void forgetAccountsExAsync(ForgetAccount[] forgetAccountsList, string sessionID, object userState) {
            if ((this.forgetAccountsExOperationCompleted == null)) {
                this.forgetAccountsExOperationCompleted = new System.Threading.SendOrPostCallback(this.OnforgetAccountsExOperationCompleted);
            }
            this.InvokeAsync("forgetAccountsEx", new object[] {
                        forgetAccountsList,
                        sessionID}, this.forgetAccountsExOperationCompleted, userState);
        }
        
        private void OnforgetAccountsExOperationCompleted(object arg) {
            if ((this.forgetAccountsExCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.forgetAccountsExCompleted(this, new forgetAccountsExCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#renameAccountsEx", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="renameAccountsExResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("accountsStatus")]
        public RenameAccountsStatus renameAccountsEx([System.Xml.Serialization.XmlElementAttribute("renameAccountsList")] RenameAccount[] renameAccountsList, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("renameAccountsEx", new object[] {
                        renameAccountsList,
                        sessionID});
            return ((RenameAccountsStatus)(results[0]));
        }
        
        public System.IAsyncResult BeginrenameAccountsEx(RenameAccount[] renameAccountsList, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("renameAccountsEx", new object[] {
                        renameAccountsList,
                        sessionID}, callback, asyncState);
        }
        
        public RenameAccountsStatus EndrenameAccountsEx(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((RenameAccountsStatus)(results[0]));
        }
        
        public void renameAccountsExAsync(RenameAccount[] renameAccountsList, string sessionID) {
            this.renameAccountsExAsync(renameAccountsList, sessionID, null);
        }
        
        public void renameAccountsExAsync(RenameAccount[] renameAccountsList, string sessionID, object userState) {
            if ((this.renameAccountsExOperationCompleted == null)) {
                this.renameAccountsExOperationCompleted = new System.Threading.SendOrPostCallback(this.OnrenameAccountsExOperationCompleted);
            }
            this.InvokeAsync("renameAccountsEx", new object[] {
                        renameAccountsList,
                        sessionID}, this.renameAccountsExOperationCompleted, userState);
        }
        
        private void OnrenameAccountsExOperationCompleted(object arg) {
            if ((this.renameAccountsExCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.renameAccountsExCompleted(this, new renameAccountsExCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#joinGroups", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="joinGroupsResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void joinGroups([System.Xml.Serialization.XmlElementAttribute("group")] Account[] group, [System.Xml.Serialization.XmlElementAttribute("member")] Account[] member, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            this.Invoke("joinGroups", new object[] {
                        group,
                        member,
                        sessionID});
        }
        
        public System.IAsyncResult BeginjoinGroups(Account[] group, Account[] member, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("joinGroups", new object[] {
                        group,
                        member,
                        sessionID}, callback, asyncState);
        }
        
        public void EndjoinGroups(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void joinGroupsAsync(Account[] group, Account[] member, string sessionID) {
            this.joinGroupsAsync(group, member, sessionID, null);
        }
        
        public void joinGroupsAsync(Account[] group, Account[] member, string sessionID, object userState) {
            if ((this.joinGroupsOperationCompleted == null)) {
                this.joinGroupsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnjoinGroupsOperationCompleted);
            }
            this.InvokeAsync("joinGroups", new object[] {
                        group,
                        member,
                        sessionID}, this.joinGroupsOperationCompleted, userState);
        }
        
        private void OnjoinGroupsOperationCompleted(object arg) {
            if ((this.joinGroupsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.joinGroupsCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#leaveGroups", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="leaveGroupsResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void leaveGroups([System.Xml.Serialization.XmlElementAttribute("group")] Account[] group, [System.Xml.Serialization.XmlElementAttribute("member")] Account[] member, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            this.Invoke("leaveGroups", new object[] {
                        group,
                        member,
                        sessionID});
        }
        
        public System.IAsyncResult BeginleaveGroups(Account[] group, Account[] member, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("leaveGroups", new object[] {
                        group,
                        member,
                        sessionID}, callback, asyncState);
        }
        
        public void EndleaveGroups(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void leaveGroupsAsync(Account[] group, Account[] member, string sessionID) {
            this.leaveGroupsAsync(group, member, sessionID, null);
        }
        
        public void leaveGroupsAsync(Account[] group, Account[] member, string sessionID, object userState) {
            if ((this.leaveGroupsOperationCompleted == null)) {
                this.leaveGroupsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnleaveGroupsOperationCompleted);
            }
            this.InvokeAsync("leaveGroups", new object[] {
                        group,
                        member,
                        sessionID}, this.leaveGroupsOperationCompleted, userState);
        }
        
        private void OnleaveGroupsOperationCompleted(object arg) {
            if ((this.leaveGroupsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.leaveGroupsCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getGroups", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="getGroupsResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("account")]
        public Account[] getGroups([System.Xml.Serialization.XmlElementAttribute("member")] Account[] member, bool expandGroups, [System.Xml.Serialization.XmlIgnoreAttribute()] bool expandGroupsSpecified, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("getGroups", new object[] {
                        member,
                        expandGroups,
                        expandGroupsSpecified,
                        sessionID});
            return ((Account[])(results[0]));
        }
        
        public System.IAsyncResult BegingetGroups(Account[] member, bool expandGroups, bool expandGroupsSpecified, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getGroups", new object[] {
                        member,
                        expandGroups,
                        expandGroupsSpecified,
                        sessionID}, callback, asyncState);
        }
        
        public Account[] EndgetGroups(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Account[])(results[0]));
        }
        
        public void getGroupsAsync(Account[] member, bool expandGroups, bool expandGroupsSpecified, string sessionID) {
            this.getGroupsAsync(member, expandGroups, expandGroupsSpecified, sessionID, null);
        }
        
        public void getGroupsAsync(Account[] member, bool expandGroups, bool expandGroupsSpecified, string sessionID, object userState) {
            if ((this.getGroupsOperationCompleted == null)) {
                this.getGroupsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetGroupsOperationCompleted);
            }
            this.InvokeAsync("getGroups", new object[] {
                        member,
                        expandGroups,
                        expandGroupsSpecified,
                        sessionID}, this.getGroupsOperationCompleted, userState);
        }
        
        private void OngetGroupsOperationCompleted(object arg) {
            if ((this.getGroupsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getGroupsCompleted(this, new getGroupsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getMembers", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="getMembersResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("account")]
        public Account[] getMembers([System.Xml.Serialization.XmlElementAttribute("group")] Account[] group, bool expandGroups, [System.Xml.Serialization.XmlIgnoreAttribute()] bool expandGroupsSpecified, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("getMembers", new object[] {
                        group,
                        expandGroups,
                        expandGroupsSpecified,
                        sessionID});
            return ((Account[])(results[0]));
        }
        
        public System.IAsyncResult BegingetMembers(Account[] group, bool expandGroups, bool expandGroupsSpecified, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getMembers", new object[] {
                        group,
                        expandGroups,
                        expandGroupsSpecified,
                        sessionID}, callback, asyncState);
        }
        
        public Account[] EndgetMembers(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Account[])(results[0]));
        }
        
        public void getMembersAsync(Account[] group, bool expandGroups, bool expandGroupsSpecified, string sessionID) {
            this.getMembersAsync(group, expandGroups, expandGroupsSpecified, sessionID, null);
        }
        
        public void getMembersAsync(Account[] group, bool expandGroups, bool expandGroupsSpecified, string sessionID, object userState) {
            if ((this.getMembersOperationCompleted == null)) {
                this.getMembersOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetMembersOperationCompleted);
            }
            this.InvokeAsync("getMembers", new object[] {
                        group,
                        expandGroups,
                        expandGroupsSpecified,
                        sessionID}, this.getMembersOperationCompleted, userState);
        }
        
        private void OngetMembersOperationCompleted(object arg) {
            if ((this.getMembersCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getMembersCompleted(this, new getMembersCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#isMember", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="isMemberResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", IsNullable=true)]
        public System.Nullable<bool> isMember([System.Xml.Serialization.XmlElementAttribute("group")] Account[] group, [System.Xml.Serialization.XmlElementAttribute("member")] Account[] member, bool expandGroups, [System.Xml.Serialization.XmlIgnoreAttribute()] bool expandGroupsSpecified, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("isMember", new object[] {
                        group,
                        member,
                        expandGroups,
                        expandGroupsSpecified,
                        sessionID});
            return ((System.Nullable<bool>)(results[0]));
        }
        
        public System.IAsyncResult BeginisMember(Account[] group, Account[] member, bool expandGroups, bool expandGroupsSpecified, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("isMember", new object[] {
                        group,
                        member,
                        expandGroups,
                        expandGroupsSpecified,
                        sessionID}, callback, asyncState);
        }
        
        public System.Nullable<bool> EndisMember(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Nullable<bool>)(results[0]));
        }
        
        public void isMemberAsync(Account[] group, Account[] member, bool expandGroups, bool expandGroupsSpecified, string sessionID) {
            this.isMemberAsync(group, member, expandGroups, expandGroupsSpecified, sessionID, null);
        }
        
        public void isMemberAsync(Account[] group, Account[] member, bool expandGroups, bool expandGroupsSpecified, string sessionID, object userState) {
            if ((this.isMemberOperationCompleted == null)) {
                this.isMemberOperationCompleted = new System.Threading.SendOrPostCallback(this.OnisMemberOperationCompleted);
            }
            this.InvokeAsync("isMember", new object[] {
                        group,
                        member,
                        expandGroups,
                        expandGroupsSpecified,
                        sessionID}, this.isMemberOperationCompleted, userState);
        }
        
        private void OnisMemberOperationCompleted(object arg) {
            if ((this.isMemberCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.isMemberCompleted(this, new isMemberCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getPermissions", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="getPermissionsResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public int[] getPermissions([System.Xml.Serialization.XmlElementAttribute("acls")] ACL[] acls, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] Account account, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("getPermissions", new object[] {
                        acls,
                        account,
                        sessionID});
            return ((int[])(results[0]));
        }
        
        public System.IAsyncResult BegingetPermissions(ACL[] acls, Account account, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getPermissions", new object[] {
                        acls,
                        account,
                        sessionID}, callback, asyncState);
        }
        
        public int[] EndgetPermissions(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((int[])(results[0]));
        }
        
        public void getPermissionsAsync(ACL[] acls, Account account, string sessionID) {
            this.getPermissionsAsync(acls, account, sessionID, null);
        }
        
        public void getPermissionsAsync(ACL[] acls, Account account, string sessionID, object userState) {
            if ((this.getPermissionsOperationCompleted == null)) {
                this.getPermissionsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetPermissionsOperationCompleted);
            }
            this.InvokeAsync("getPermissions", new object[] {
                        acls,
                        account,
                        sessionID}, this.getPermissionsOperationCompleted, userState);
        }
        
        private void OngetPermissionsOperationCompleted(object arg) {
            if ((this.getPermissionsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getPermissionsCompleted(this, new getPermissionsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getPermissionsEx", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="getPermissionsExResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public int[] getPermissionsEx([System.Xml.Serialization.XmlElementAttribute("acls")] ACL[] acls, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] Account account, Account owner, Account creator, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("getPermissionsEx", new object[] {
                        acls,
                        account,
                        owner,
                        creator,
                        sessionID});
            return ((int[])(results[0]));
        }
        
        public System.IAsyncResult BegingetPermissionsEx(ACL[] acls, Account account, Account owner, Account creator, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getPermissionsEx", new object[] {
                        acls,
                        account,
                        owner,
                        creator,
                        sessionID}, callback, asyncState);
        }
        
        public int[] EndgetPermissionsEx(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((int[])(results[0]));
        }
        
        public void getPermissionsExAsync(ACL[] acls, Account account, Account owner, Account creator, string sessionID) {
            this.getPermissionsExAsync(acls, account, owner, creator, sessionID, null);
        }
        
        public void getPermissionsExAsync(ACL[] acls, Account account, Account owner, Account creator, string sessionID, object userState) {
            if ((this.getPermissionsExOperationCompleted == null)) {
                this.getPermissionsExOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetPermissionsExOperationCompleted);
            }
            this.InvokeAsync("getPermissionsEx", new object[] {
                        acls,
                        account,
                        owner,
                        creator,
                        sessionID}, this.getPermissionsExOperationCompleted, userState);
        }
        
        private void OngetPermissionsExOperationCompleted(object arg) {
            if ((this.getPermissionsExCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getPermissionsExCompleted(this, new getPermissionsExCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getPrivilegesStatus", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="getPrivilegesStatusResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public bool[] getPrivilegesStatus([System.Xml.Serialization.XmlElementAttribute("privileges")] string[] privileges, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("getPrivilegesStatus", new object[] {
                        privileges,
                        sessionID});
            return ((bool[])(results[0]));
        }
        
        public System.IAsyncResult BegingetPrivilegesStatus(string[] privileges, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getPrivilegesStatus", new object[] {
                        privileges,
                        sessionID}, callback, asyncState);
        }
        
        public bool[] EndgetPrivilegesStatus(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool[])(results[0]));
        }
        
        public void getPrivilegesStatusAsync(string[] privileges, string sessionID) {
            this.getPrivilegesStatusAsync(privileges, sessionID, null);
        }
        
        public void getPrivilegesStatusAsync(string[] privileges, string sessionID, object userState) {
            if ((this.getPrivilegesStatusOperationCompleted == null)) {
                this.getPrivilegesStatusOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetPrivilegesStatusOperationCompleted);
            }
            this.InvokeAsync("getPrivilegesStatus", new object[] {
                        privileges,
                        sessionID}, this.getPrivilegesStatusOperationCompleted, userState);
        }
        
        private void OngetPrivilegesStatusOperationCompleted(object arg) {
            if ((this.getPrivilegesStatusCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getPrivilegesStatusCompleted(this, new getPrivilegesStatusCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getAccounts", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="getAccountsResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("accountDetails")]
        public Account[] getAccounts([System.Xml.Serialization.XmlElementAttribute("account")] Account[] account, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("getAccounts", new object[] {
                        account,
                        sessionID});
            return ((Account[])(results[0]));
        }
        
        public System.IAsyncResult BegingetAccounts(Account[] account, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getAccounts", new object[] {
                        account,
                        sessionID}, callback, asyncState);
        }
        
        public Account[] EndgetAccounts(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Account[])(results[0]));
        }
        
        public void getAccountsAsync(Account[] account, string sessionID) {
            this.getAccountsAsync(account, sessionID, null);
        }
        
        public void getAccountsAsync(Account[] account, string sessionID, object userState) {
            if ((this.getAccountsOperationCompleted == null)) {
                this.getAccountsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetAccountsOperationCompleted);
            }
            this.InvokeAsync("getAccounts", new object[] {
                        account,
                        sessionID}, this.getAccountsOperationCompleted, userState);
        }
        
        private void OngetAccountsOperationCompleted(object arg) {
            if ((this.getAccountsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getAccountsCompleted(this, new getAccountsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getAccountTenantID", RequestNamespace="urn://oracle.bi.webservices/v12", ResponseElementName="getAccountTenantIDResult", ResponseNamespace="urn://oracle.bi.webservices/v12", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public string getAccountTenantID(Account account, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("getAccountTenantID", new object[] {
                        account,
                        sessionID});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BegingetAccountTenantID(Account account, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getAccountTenantID", new object[] {
                        account,
                        sessionID}, callback, asyncState);
        }
        
        public string EndgetAccountTenantID(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        public void getAccountTenantIDAsync(Account account, string sessionID) {
            this.getAccountTenantIDAsync(account, sessionID, null);
        }
        
        public void getAccountTenantIDAsync(Account account, string sessionID, object userState) {
            if ((this.getAccountTenantIDOperationCompleted == null)) {
                this.getAccountTenantIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetAccountTenantIDOperationCompleted);
            }
            this.InvokeAsync("getAccountTenantID", new object[] {
                        account,
                        sessionID}, this.getAccountTenantIDOperationCompleted, userState);
        }
        
        private void OngetAccountTenantIDOperationCompleted(object arg) {
            if ((this.getAccountTenantIDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getAccountTenantIDCompleted(this, new getAccountTenantIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
