namespace Selvivik.Data.Service_11G {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="SecurityService", Namespace="urn://oracle.bi.webservices/v6")]
    public class SecurityService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback getGlobalPrivilegesOperationCompleted;
        
        private System.Threading.SendOrPostCallback getGlobalPrivilegeACLOperationCompleted;
        
        private System.Threading.SendOrPostCallback updateGlobalPrivilegeACLOperationCompleted;
        
        private System.Threading.SendOrPostCallback forgetAccountsOperationCompleted;
        
        private System.Threading.SendOrPostCallback renameAccountsOperationCompleted;
        
        private System.Threading.SendOrPostCallback joinGroupsOperationCompleted;
        
        private System.Threading.SendOrPostCallback leaveGroupsOperationCompleted;
        
        private System.Threading.SendOrPostCallback getGroupsOperationCompleted;
        
        private System.Threading.SendOrPostCallback getMembersOperationCompleted;
        
        private System.Threading.SendOrPostCallback isMemberOperationCompleted;
        
        private System.Threading.SendOrPostCallback getPermissionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback getPrivilegesStatusOperationCompleted;
        
        private System.Threading.SendOrPostCallback getAccountsOperationCompleted;
        
        public SecurityService(string url) {
            this.Url = url+"?SoapImpl=securityService";
        }

        public event getGlobalPrivilegesCompletedEventHandler getGlobalPrivilegesCompleted;
        
        public event getGlobalPrivilegeACLCompletedEventHandler getGlobalPrivilegeACLCompleted;
        
        public event updateGlobalPrivilegeACLCompletedEventHandler updateGlobalPrivilegeACLCompleted;
        
        public event forgetAccountsCompletedEventHandler forgetAccountsCompleted;
        
        public event renameAccountsCompletedEventHandler renameAccountsCompleted;
        
        public event joinGroupsCompletedEventHandler joinGroupsCompleted;
        
        public event leaveGroupsCompletedEventHandler leaveGroupsCompleted;
        
        public event getGroupsCompletedEventHandler getGroupsCompleted;
        
        public event getMembersCompletedEventHandler getMembersCompleted;
        
        public event isMemberCompletedEventHandler isMemberCompleted;
        
        public event getPermissionsCompletedEventHandler getPermissionsCompleted;
        
        public event getPrivilegesStatusCompletedEventHandler getPrivilegesStatusCompleted;
        
        public event getAccountsCompletedEventHandler getAccountsCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getGlobalPrivileges", RequestNamespace="urn://oracle.bi.webservices/v6", ResponseElementName="getGlobalPrivilegesResult", ResponseNamespace="urn://oracle.bi.webservices/v6", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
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

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getGlobalPrivilegeACL", RequestNamespace="urn://oracle.bi.webservices/v6", ResponseElementName="getGlobalPrivilegeACLResult", ResponseNamespace="urn://oracle.bi.webservices/v6", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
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

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#updateGlobalPrivilegeACL", RequestNamespace="urn://oracle.bi.webservices/v6", ResponseElementName="updateGlobalPrivilegeACLResult", ResponseNamespace="urn://oracle.bi.webservices/v6", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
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

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#forgetAccounts", RequestNamespace="urn://oracle.bi.webservices/v6", ResponseElementName="forgetAccountsResult", ResponseNamespace="urn://oracle.bi.webservices/v6", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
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

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#renameAccounts", RequestNamespace="urn://oracle.bi.webservices/v6", ResponseElementName="renameAccountsResult", ResponseNamespace="urn://oracle.bi.webservices/v6", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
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

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#joinGroups", RequestNamespace="urn://oracle.bi.webservices/v6", ResponseElementName="joinGroupsResult", ResponseNamespace="urn://oracle.bi.webservices/v6", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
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
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#leaveGroups", RequestNamespace="urn://oracle.bi.webservices/v6", ResponseElementName="leaveGroupsResult", ResponseNamespace="urn://oracle.bi.webservices/v6", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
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
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getGroups", RequestNamespace="urn://oracle.bi.webservices/v6", ResponseElementName="getGroupsResult", ResponseNamespace="urn://oracle.bi.webservices/v6", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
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

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getMembers", RequestNamespace="urn://oracle.bi.webservices/v6", ResponseElementName="getMembersResult", ResponseNamespace="urn://oracle.bi.webservices/v6", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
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

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#isMember", RequestNamespace="urn://oracle.bi.webservices/v6", ResponseElementName="isMemberResult", ResponseNamespace="urn://oracle.bi.webservices/v6", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("result")]
        public bool isMember([System.Xml.Serialization.XmlElementAttribute("group")] Account[] group, [System.Xml.Serialization.XmlElementAttribute("member")] Account[] member, bool expandGroups, [System.Xml.Serialization.XmlIgnoreAttribute()] bool expandGroupsSpecified, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sessionID) {
            object[] results = this.Invoke("isMember", new object[] {
                        group,
                        member,
                        expandGroups,
                        expandGroupsSpecified,
                        sessionID});
            return ((bool)(results[0]));
        }

        public System.IAsyncResult BeginisMember(Account[] group, Account[] member, bool expandGroups, bool expandGroupsSpecified, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("isMember", new object[] {
                        group,
                        member,
                        expandGroups,
                        expandGroupsSpecified,
                        sessionID}, callback, asyncState);
        }
        
        public bool EndisMember(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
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

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getPermissions", RequestNamespace="urn://oracle.bi.webservices/v6", ResponseElementName="getPermissionsResult", ResponseNamespace="urn://oracle.bi.webservices/v6", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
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

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getPrivilegesStatus", RequestNamespace="urn://oracle.bi.webservices/v6", ResponseElementName="getPrivilegesStatusResult", ResponseNamespace="urn://oracle.bi.webservices/v6", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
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

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getAccounts", RequestNamespace="urn://oracle.bi.webservices/v6", ResponseElementName="getAccountsResult", ResponseNamespace="urn://oracle.bi.webservices/v6", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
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
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
