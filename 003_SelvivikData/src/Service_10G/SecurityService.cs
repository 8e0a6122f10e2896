using System;
using System.Linq;

namespace Selvivik.Data.Service_10G
{
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.1432")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="SecurityService", Namespace="com.siebel.analytics.web/soap/v5")]
    public class SecurityService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback getGlobalPrivilegesOperationCompleted;
        
        private System.Threading.SendOrPostCallback getGlobalPrivilegeACLOperationCompleted;
        
        private System.Threading.SendOrPostCallback updateGlobalPrivilegeACLOperationCompleted;
        
        private System.Threading.SendOrPostCallback forgetAccountOperationCompleted;
        
        private System.Threading.SendOrPostCallback renameAccountOperationCompleted;
        
        private System.Threading.SendOrPostCallback createAccountOperationCompleted;
        
        private System.Threading.SendOrPostCallback joinGroupOperationCompleted;
        
        private System.Threading.SendOrPostCallback leaveGroupOperationCompleted;
        
        private System.Threading.SendOrPostCallback getGroupsOperationCompleted;
        
        private System.Threading.SendOrPostCallback getMembersOperationCompleted;
        
        private System.Threading.SendOrPostCallback isMemberOperationCompleted;
        
        private System.Threading.SendOrPostCallback getPermissionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback getCatalogAccountsDatabaseOperationCompleted;
        
        public SecurityService(string url)
        {
            this.Url = url+"?SoapImpl=securityService";
        }
        
        public event getGlobalPrivilegesCompletedEventHandler getGlobalPrivilegesCompleted;
        
        public event getGlobalPrivilegeACLCompletedEventHandler getGlobalPrivilegeACLCompleted;
        
        public event updateGlobalPrivilegeACLCompletedEventHandler updateGlobalPrivilegeACLCompleted;
        
        public event forgetAccountCompletedEventHandler forgetAccountCompleted;
        
        public event renameAccountCompletedEventHandler renameAccountCompleted;
        
        public event createAccountCompletedEventHandler createAccountCompleted;
        
        public event joinGroupCompletedEventHandler joinGroupCompleted;
        
        public event leaveGroupCompletedEventHandler leaveGroupCompleted;
        
        public event getGroupsCompletedEventHandler getGroupsCompleted;
        
        public event getMembersCompletedEventHandler getMembersCompleted;
        
        public event isMemberCompletedEventHandler isMemberCompleted;
        
        public event getPermissionsCompletedEventHandler getPermissionsCompleted;
        
        public event getCatalogAccountsDatabaseCompletedEventHandler getCatalogAccountsDatabaseCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getGlobalPrivileges", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="getGlobalPrivilegesResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("sawPrivileges")]
        public Privilege[] getGlobalPrivileges(string sessionID) {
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
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getGlobalPrivilegeACL", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="getGlobalPrivilegeACLResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("acl")]
        public ACL getGlobalPrivilegeACL(string privilegeName, string sessionID) {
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
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#updateGlobalPrivilegeACL", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="updateGlobalPrivilegeACLResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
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
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#forgetAccount", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="forgetAccountResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void forgetAccount(Account account, int cleanuplevel, string sessionID) {
            this.Invoke("forgetAccount", new object[] {
                        account,
                        cleanuplevel,
                        sessionID});
        }
        
        public System.IAsyncResult BeginforgetAccount(Account account, int cleanuplevel, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("forgetAccount", new object[] {
                        account,
                        cleanuplevel,
                        sessionID}, callback, asyncState);
        }
        
        public void EndforgetAccount(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void forgetAccountAsync(Account account, int cleanuplevel, string sessionID) {
            this.forgetAccountAsync(account, cleanuplevel, sessionID, null);
        }
        
        public void forgetAccountAsync(Account account, int cleanuplevel, string sessionID, object userState) {
            if ((this.forgetAccountOperationCompleted == null)) {
                this.forgetAccountOperationCompleted = new System.Threading.SendOrPostCallback(this.OnforgetAccountOperationCompleted);
            }
            this.InvokeAsync("forgetAccount", new object[] {
                        account,
                        cleanuplevel,
                        sessionID}, this.forgetAccountOperationCompleted, userState);
        }
        
        private void OnforgetAccountOperationCompleted(object arg) {
            if ((this.forgetAccountCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.forgetAccountCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#renameAccount", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="renameAccountResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void renameAccount(string from, string to, string sessionID) {
            this.Invoke("renameAccount", new object[] {
                        from,
                        to,
                        sessionID});
        }
        
        public System.IAsyncResult BeginrenameAccount(string from, string to, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("renameAccount", new object[] {
                        from,
                        to,
                        sessionID}, callback, asyncState);
        }
        
        public void EndrenameAccount(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void renameAccountAsync(string from, string to, string sessionID) {
            this.renameAccountAsync(from, to, sessionID, null);
        }
        
        public void renameAccountAsync(string from, string to, string sessionID, object userState) {
            if ((this.renameAccountOperationCompleted == null)) {
                this.renameAccountOperationCompleted = new System.Threading.SendOrPostCallback(this.OnrenameAccountOperationCompleted);
            }
            this.InvokeAsync("renameAccount", new object[] {
                        from,
                        to,
                        sessionID}, this.renameAccountOperationCompleted, userState);
        }
        
        private void OnrenameAccountOperationCompleted(object arg) {
            if ((this.renameAccountCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.renameAccountCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#createAccount", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="createAccountResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void createAccount(Account account, string sessionID) {
            this.Invoke("createAccount", new object[] {
                        account,
                        sessionID});
        }
        
        public System.IAsyncResult BegincreateAccount(Account account, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("createAccount", new object[] {
                        account,
                        sessionID}, callback, asyncState);
        }
        
        public void EndcreateAccount(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void createAccountAsync(Account account, string sessionID) {
            this.createAccountAsync(account, sessionID, null);
        }
        
        public void createAccountAsync(Account account, string sessionID, object userState) {
            if ((this.createAccountOperationCompleted == null)) {
                this.createAccountOperationCompleted = new System.Threading.SendOrPostCallback(this.OncreateAccountOperationCompleted);
            }
            this.InvokeAsync("createAccount", new object[] {
                        account,
                        sessionID}, this.createAccountOperationCompleted, userState);
        }
        
        private void OncreateAccountOperationCompleted(object arg) {
            if ((this.createAccountCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.createAccountCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#joinGroup", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="joinGroupResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void joinGroup(string group, [System.Xml.Serialization.XmlElementAttribute("member")] string[] member, string sessionID) {
            this.Invoke("joinGroup", new object[] {
                        group,
                        member,
                        sessionID});
        }
        
        public System.IAsyncResult BeginjoinGroup(string group, string[] member, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("joinGroup", new object[] {
                        group,
                        member,
                        sessionID}, callback, asyncState);
        }
        
        public void EndjoinGroup(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void joinGroupAsync(string group, string[] member, string sessionID) {
            this.joinGroupAsync(group, member, sessionID, null);
        }
        
        public void joinGroupAsync(string group, string[] member, string sessionID, object userState) {
            if ((this.joinGroupOperationCompleted == null)) {
                this.joinGroupOperationCompleted = new System.Threading.SendOrPostCallback(this.OnjoinGroupOperationCompleted);
            }
            this.InvokeAsync("joinGroup", new object[] {
                        group,
                        member,
                        sessionID}, this.joinGroupOperationCompleted, userState);
        }
        
        private void OnjoinGroupOperationCompleted(object arg) {
            if ((this.joinGroupCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.joinGroupCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#leaveGroup", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="leaveGroupResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void leaveGroup(string group, [System.Xml.Serialization.XmlElementAttribute("member")] string[] member, string sessionID) {
            this.Invoke("leaveGroup", new object[] {
                        group,
                        member,
                        sessionID});
        }
        
        public System.IAsyncResult BeginleaveGroup(string group, string[] member, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("leaveGroup", new object[] {
                        group,
                        member,
                        sessionID}, callback, asyncState);
        }
        
        public void EndleaveGroup(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void leaveGroupAsync(string group, string[] member, string sessionID) {
            this.leaveGroupAsync(group, member, sessionID, null);
        }
        
        public void leaveGroupAsync(string group, string[] member, string sessionID, object userState) {
            if ((this.leaveGroupOperationCompleted == null)) {
                this.leaveGroupOperationCompleted = new System.Threading.SendOrPostCallback(this.OnleaveGroupOperationCompleted);
            }
            this.InvokeAsync("leaveGroup", new object[] {
                        group,
                        member,
                        sessionID}, this.leaveGroupOperationCompleted, userState);
        }
        
        private void OnleaveGroupOperationCompleted(object arg) {
            if ((this.leaveGroupCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.leaveGroupCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getGroups", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="getGroupsResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("account")]
        public Account[] getGroups(string member, string sessionID) {
            object[] results = this.Invoke("getGroups", new object[] {
                        member,
                        sessionID});
            return ((Account[])(results[0]));
        }
        
        public System.IAsyncResult BegingetGroups(string member, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getGroups", new object[] {
                        member,
                        sessionID}, callback, asyncState);
        }
        
        public Account[] EndgetGroups(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Account[])(results[0]));
        }
        
        public void getGroupsAsync(string member, string sessionID) {
            this.getGroupsAsync(member, sessionID, null);
        }
        
        public void getGroupsAsync(string member, string sessionID, object userState) {
            if ((this.getGroupsOperationCompleted == null)) {
                this.getGroupsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetGroupsOperationCompleted);
            }
            this.InvokeAsync("getGroups", new object[] {
                        member,
                        sessionID}, this.getGroupsOperationCompleted, userState);
        }
        
        private void OngetGroupsOperationCompleted(object arg) {
            if ((this.getGroupsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getGroupsCompleted(this, new getGroupsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getMembers", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="getMembersResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("account")]
        public Account[] getMembers(string group, string sessionID) {
            object[] results = this.Invoke("getMembers", new object[] {
                        group,
                        sessionID});
            return ((Account[])(results[0]));
        }
        
        public System.IAsyncResult BegingetMembers(string group, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getMembers", new object[] {
                        group,
                        sessionID}, callback, asyncState);
        }
        
        public Account[] EndgetMembers(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Account[])(results[0]));
        }
        
        public void getMembersAsync(string group, string sessionID) {
            this.getMembersAsync(group, sessionID, null);
        }
        
        public void getMembersAsync(string group, string sessionID, object userState) {
            if ((this.getMembersOperationCompleted == null)) {
                this.getMembersOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetMembersOperationCompleted);
            }
            this.InvokeAsync("getMembers", new object[] {
                        group,
                        sessionID}, this.getMembersOperationCompleted, userState);
        }
        
        private void OngetMembersOperationCompleted(object arg) {
            if ((this.getMembersCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getMembersCompleted(this, new getMembersCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#isMember", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="isMemberResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("result")]
        public bool isMember(string group, string member, string sessionID) {
            object[] results = this.Invoke("isMember", new object[] {
                        group,
                        member,
                        sessionID});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginisMember(string group, string member, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("isMember", new object[] {
                        group,
                        member,
                        sessionID}, callback, asyncState);
        }
        
        public bool EndisMember(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void isMemberAsync(string group, string member, string sessionID) {
            this.isMemberAsync(group, member, sessionID, null);
        }
        
        public void isMemberAsync(string group, string member, string sessionID, object userState) {
            if ((this.isMemberOperationCompleted == null)) {
                this.isMemberOperationCompleted = new System.Threading.SendOrPostCallback(this.OnisMemberOperationCompleted);
            }
            this.InvokeAsync("isMember", new object[] {
                        group,
                        member,
                        sessionID}, this.isMemberOperationCompleted, userState);
        }
        
        private void OnisMemberOperationCompleted(object arg) {
            if ((this.isMemberCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.isMemberCompleted(this, new isMemberCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getPermissions", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="getPermissionsResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return")]
        public int getPermissions(ACL acl, Account account, string sessionID) {
            object[] results = this.Invoke("getPermissions", new object[] {
                        acl,
                        account,
                        sessionID});
            return ((int)(results[0]));
        }
        
        public System.IAsyncResult BegingetPermissions(ACL acl, Account account, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getPermissions", new object[] {
                        acl,
                        account,
                        sessionID}, callback, asyncState);
        }
        
        public int EndgetPermissions(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }
        
        public void getPermissionsAsync(ACL acl, Account account, string sessionID) {
            this.getPermissionsAsync(acl, account, sessionID, null);
        }
        
        public void getPermissionsAsync(ACL acl, Account account, string sessionID, object userState) {
            if ((this.getPermissionsOperationCompleted == null)) {
                this.getPermissionsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetPermissionsOperationCompleted);
            }
            this.InvokeAsync("getPermissions", new object[] {
                        acl,
                        account,
                        sessionID}, this.getPermissionsOperationCompleted, userState);
        }
        
        private void OngetPermissionsOperationCompleted(object arg) {
            if ((this.getPermissionsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getPermissionsCompleted(this, new getPermissionsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("#getCatalogAccountsDatabase", RequestNamespace="com.siebel.analytics.web/soap/v5", ResponseElementName="getCatalogAccountsDatabaseResult", ResponseNamespace="com.siebel.analytics.web/soap/v5", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("account")]
        public Account[] getCatalogAccountsDatabase([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] AccountsFilter accountsFilter, string sessionID) {
            object[] results = this.Invoke("getCatalogAccountsDatabase", new object[] {
                        accountsFilter,
                        sessionID});
            return ((Account[])(results[0]));
        }
        
        public System.IAsyncResult BegingetCatalogAccountsDatabase(AccountsFilter accountsFilter, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getCatalogAccountsDatabase", new object[] {
                        accountsFilter,
                        sessionID}, callback, asyncState);
        }
        
        public Account[] EndgetCatalogAccountsDatabase(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Account[])(results[0]));
        }
        
        public void getCatalogAccountsDatabaseAsync(AccountsFilter accountsFilter, string sessionID) {
            this.getCatalogAccountsDatabaseAsync(accountsFilter, sessionID, null);
        }
        
        public void getCatalogAccountsDatabaseAsync(AccountsFilter accountsFilter, string sessionID, object userState) {
            if ((this.getCatalogAccountsDatabaseOperationCompleted == null)) {
                this.getCatalogAccountsDatabaseOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetCatalogAccountsDatabaseOperationCompleted);
            }
            this.InvokeAsync("getCatalogAccountsDatabase", new object[] {
                        accountsFilter,
                        sessionID}, this.getCatalogAccountsDatabaseOperationCompleted, userState);
        }
        
        private void OngetCatalogAccountsDatabaseOperationCompleted(object arg) {
            if ((this.getCatalogAccountsDatabaseCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getCatalogAccountsDatabaseCompleted(this, new getCatalogAccountsDatabaseCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
