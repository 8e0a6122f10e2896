/*
 * Creates BI server sessions and fetches account listings for BIModel connections.
 * Populate_SubjectAreas walks a list of models and gives each one a session id, stopping at the
 * first model that gets none. Populate_OBIEE_Accounts_Async renews a model's session if it is no
 * longer alive and sets process-wide ServicePointManager options. It then attaches cookies chosen
 * by the connection type and calls either the Service_10G or the Service_12C SecurityService,
 * picked by the model's web service version, to list groups, users, roles or privilege holders as
 * OBIEEAccounts. The static sslCallBack is shared by every instance of the class and is built on
 * first use.
 */
using System;
using System.Net;
using System.Linq;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

using Selvivik.Common;
using Selvivik.Entities;
using Selvivik.Common.Logging;
using System.Windows.Controls;
using System.Windows;
using Telerik.Windows.Controls;
using Selvivik.Data.Service_12C;
using Selvivik.Data.Service_10G;
using System.Threading.Tasks;

namespace Selvivik.Data
{
    public partial class BIServiceContext
    {
        /// <summary>
        /// The certificate check set for the web services, made once: only certificates without
        /// policy errors pass.
        /// </summary>
        private static System.Net.Security.RemoteCertificateValidationCallback sslCallBack;

        /// <summary>
        /// Gives each model a session id and returns true only if every model got a non-empty one.
        /// Models are handled in list order, and the id is written straight onto each BIModel, so
        /// callers read the sessions from the models they passed in.
        /// </summary>
        public async Task<bool> Populate_SubjectAreas(List<BIModel> biModels)
        {
            bool status = true;
            // A null or empty list counts as success: nothing is attempted and true is returned.
            if (biModels == null || biModels.Count == 0)
            {
                return status;
            }
            foreach (BIModel user in biModels)
            {
                // CreateSessionId runs on a thread-pool thread so the caller's thread is not held
                // during the network work. The await completes before the next model starts, so
                // sessions are created one at a time, never in parallel.
                user.SessionId = await Task.Run(() =>
                {
                    return CreateSessionId(user);
                });

                if (string.IsNullOrEmpty(user.SessionId))
                {
                    // The dialog is shown only when this is not a server instance. The same
                    // message is logged in both cases.
                    if (!GlobalSharedData.Instance.IsServer)
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = new TextBlock()
                            {
                                MaxWidth = 350,
                                TextWrapping = TextWrapping.Wrap,
                                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV365").ToString()
                            },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });

                    Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV365").ToString());
                    status = false;
                    // Stops at the first failure. Models earlier in the list keep their new
                    // sessions, and later ones are left as they were.
                    break;
                }
            }

            return status;
        }
		
		/// <summary>
		/// Returns the accounts related to account_model.Account_Name on the model's BI server,
		/// with timeout given in seconds. Any exception is logged and not rethrown, so the caller
		/// receives the accounts gathered before the failure, possibly none. An Account_Type with
		/// no matching branch also yields an empty collection. There is no await inside, so all web
		/// calls run synchronously on the calling thread before the returned task completes.
		/// </summary>
		public async Task<Selvivik.Entities.OBIEEAccountsCollection> Populate_OBIEE_Accounts_Async(Selvivik.Entities.BIModel model, Selvivik.Entities.OBIEEAccounts account_model, int timeout)
        {
            OBIEEAccountsCollection result = new OBIEEAccountsCollection();
            try
            {
                string url = model.Url.Split('?').FirstOrDefault();

                // A dead session is cleared completely, including its id, both cookies and
                // wSession, before a new id is requested, so none of the old session's values
                // remain next to the new id.
                if (!IsSessionAlive(model))
                {
                    model.SessionId = string.Empty;
                    model.Cookie = null;
                    model.Additional_cookie = null;
                    model.wSession = null;
                    model.SessionId = CreateSessionId(model);
                }

                // These ServicePointManager settings are static, so they apply to every later web
                // request in the process, not only to this call. Disabling Expect100Continue makes
                // POST bodies go out without waiting for a 100-Continue reply. Up to 48
                // connections per host are allowed.
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;

                // The callback is created once and stored in the static field. Later calls reuse
                // the same instance and assign it again.
                if (sslCallBack == null)
                {
                    sslCallBack = new System.Net.Security.RemoteCertificateValidationCallback((
                          (object sender,
                            X509Certificate certificate,
                            X509Chain chain,
                            System.Net.Security.SslPolicyErrors sslPolicyErrors) =>
                        {
                            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                        }));
                }

                ServicePointManager.ServerCertificateValidationCallback = sslCallBack;
                // The flags are OR-ed, so TLS 1.0, 1.1 and 1.2 are all allowed.
                ServicePointManager.SecurityProtocol =
                    System.Net.SecurityProtocolType.Tls |
                    System.Net.SecurityProtocolType.Tls11 |
                    System.Net.SecurityProtocolType.Tls12;

                int recycle_time = 100;
                // The setting is read in seconds and converted to milliseconds, e.g. "100" gives
                // an idle time of 100000 ms.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out recycle_time);
                ServicePointManager.MaxServicePointIdleTime = recycle_time * 1000;

                // Version5 servers use the Service_10G proxy. Every other version goes to the
                // Service_12C proxy below.
                if (model.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
                { 
                    Service_10G.SecurityService ss = new Service_10G.SecurityService(url);
                    ss.AllowAutoRedirect = true;
                    // The timeout argument is in seconds and the proxy takes milliseconds: 30
                    // becomes 30000.
                    ss.Timeout = timeout * 1000;
                    // SiteMinder, SSO, Selenium and HeadlessChrome each first build their cookies
                    // on the model, then take the container that DuplicateCookieChecker returns.
                    // Any other connection type leaves the proxy's CookieContainer unset and
                    // relies on the session id alone.
                    if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
                    {
                        Selvivik.Entities.Cookie_Container.CreateSiteMinderCookie(model, true);
                        var ss_cookie_container = DuplicateCookieChecker(model);
                        ss.CookieContainer = ss_cookie_container;
                    }
                    else if (model.BI_Conn_Type == BIConnectionType.SSO)
                    {
                        Selvivik.Entities.Cookie_Container.CreateBrowserBasedCookie(model);
                        var ss_cookie_container = DuplicateCookieChecker(model);
                        ss.CookieContainer = ss_cookie_container;
                    }
                    else if (model.BI_Conn_Type == BIConnectionType.Selenium || model.BI_Conn_Type == BIConnectionType.HeadlessChrome)
                    {
                        double socket_timeout = 0;
                        Selvivik.Entities.Cookie_Container.CheckSeleniumConnection(model, ref socket_timeout, true, false, false);
                        var ss_cookie_container = DuplicateCookieChecker(model);
                        ss.CookieContainer = ss_cookie_container;
                    }

                    // For a catalog group, the accounts returned by getGroups for that name are
                    // listed.
                    if (account_model.Account_Type == OBIEEAccountType.CatalogGroups)
                    {
                        Service_10G.Account acc = new Service_10G.Account();
                        acc.accountType = 0;
                        acc.name = account_model.Account_Name;

                        Service_10G.AccessControlToken token = new Service_10G.AccessControlToken();
                        token.account = acc;

                        Service_10G.ACL acl = new Service_10G.ACL();
                        acl.accessControlTokens = new Service_10G.AccessControlToken[] { token };

                        Service_10G.Account[] members = ss.getGroups(account_model.Account_Name, model.SessionId);
                        foreach (Service_10G.Account member in members)
                        {
                            // The 10G proxy codes type 0 as a catalog group and 1 as a user. Any
                            // other code keeps the CatalogGroups default. Each account's name
                            // fills both name arguments, and the last two arguments are empty.
                            string type = OBIEEAccountType.CatalogGroups.ToString();
                            if (member.accountType == 0) { type = OBIEEAccountType.CatalogGroups.ToString(); }
                            else if (member.accountType == 1) { type = OBIEEAccountType.Users.ToString(); }

                            result.Add(new OBIEEAccounts(member.name, member.name, type, string.Empty, string.Empty));
                        }
                    }
                    else if (account_model.Account_Type == OBIEEAccountType.Users)
                    {
                        Service_10G.Account acc = new Service_10G.Account();
                        acc.accountType = 1;
                        acc.name = account_model.Account_Name;

                        Service_10G.AccessControlToken token = new Service_10G.AccessControlToken();
                        token.account = acc;

                        Service_10G.ACL acl = new Service_10G.ACL();
                        acl.accessControlTokens = new Service_10G.AccessControlToken[] { token };

                        // For a user, the accounts returned by getMembers for that name are
                        // listed.
                        Service_10G.Account[] members = ss.getMembers(account_model.Account_Name, model.SessionId);
                        foreach (Service_10G.Account member in members)
                        {
                            string type = OBIEEAccountType.CatalogGroups.ToString();
                            if (member.accountType == 0) { type = OBIEEAccountType.CatalogGroups.ToString(); }
                            else if (member.accountType == 1) { type = OBIEEAccountType.Users.ToString(); }

                            result.Add(new OBIEEAccounts(member.name, member.name, type, string.Empty, string.Empty));
                        }
                    }
                    else if (account_model.Account_Type == OBIEEAccountType.Privileges)
                    {
                        // The privilege's ACL is read and each token's account is listed. A null
                        // ACL or an empty token array adds nothing.
                        Service_10G.ACL acl = ss.getGlobalPrivilegeACL(account_model.Account_Name, model.SessionId);
                        if (acl != null)
                        {
                            Service_10G.AccessControlToken[] tokens = acl.accessControlTokens;
                            if (tokens != null && tokens.Length > 0)
                            {
                                foreach (Service_10G.AccessControlToken token in tokens)
                                {
                                    Service_10G.Account account = token.account;
                                    string type = OBIEEAccountType.CatalogGroups.ToString();
                                    if (account.accountType == 0) { type = OBIEEAccountType.CatalogGroups.ToString(); }
                                    else if (account.accountType == 1) { type = OBIEEAccountType.Users.ToString(); }

                                    result.Add(new OBIEEAccounts(account.name, account.name, type, string.Empty, string.Empty));
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Same cookie and timeout setup as the 10G branch. The 12C calls take arrays
                    // of typed Account objects instead of a bare name.
                    Service_12C.SecurityService ss = new Service_12C.SecurityService(url);
                    ss.AllowAutoRedirect = true;
                    ss.Timeout = timeout * 1000;
                    if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
                    {
                        Selvivik.Entities.Cookie_Container.CreateSiteMinderCookie(model, true);
                        var ss_cookie_container = DuplicateCookieChecker(model);
                        ss.CookieContainer = ss_cookie_container;
                    }  else if (model.BI_Conn_Type == BIConnectionType.SSO)
                    {
                        Selvivik.Entities.Cookie_Container.CreateBrowserBasedCookie(model);
                        var ss_cookie_container = DuplicateCookieChecker(model);
                        ss.CookieContainer = ss_cookie_container;
                    }  else if (model.BI_Conn_Type == BIConnectionType.Selenium || model.BI_Conn_Type == BIConnectionType.HeadlessChrome)
                    {
                        double socket_timeout = 0;
                        Selvivik.Entities.Cookie_Container.CheckSeleniumConnection(model, ref socket_timeout, true, false, false);
                        var ss_cookie_container = DuplicateCookieChecker(model);
                        ss.CookieContainer = ss_cookie_container;
                    }

                    if (account_model.Account_Type == OBIEEAccountType.CatalogGroups)
                    {
                        Service_12C.Account acc = new Service_12C.Account();
                        acc.accountType = 0;
                        acc.name = account_model.Account_Name;

                        Service_12C.AccessControlToken token = new Service_12C.AccessControlToken();
                        token.account = acc;

                        Service_12C.ACL acl = new Service_12C.ACL();
                        acl.accessControlTokens = new Service_12C.AccessControlToken[] { token };

                        // The lookup account carries type 0 (catalog group) and the given name.
                        Service_12C.Account[] members = ss.getGroups(new Service_12C.Account[] { acc }, true, true, model.SessionId);
                        foreach (Service_12C.Account member in members)
                        {
                            // Under 12C, codes map differently: 0 is a catalog group, 1 a role,
                            // and any other value a user. A member with type 2 is therefore added
                            // as Users.
                            string type = OBIEEAccountType.CatalogGroups.ToString();
                            if (member.accountType == 0) { type = OBIEEAccountType.CatalogGroups.ToString(); }
                            else if (member.accountType == 1) { type = OBIEEAccountType.Roles.ToString(); }
                            else { type = OBIEEAccountType.Users.ToString(); }

                            result.Add(new OBIEEAccounts(member.name, member.name, type, string.Empty, string.Empty));
                        }
                    }
                    else if (account_model.Account_Type == OBIEEAccountType.Roles)
                    {
                        Service_12C.Account role = new Service_12C.Account();
                        role.accountType = 1;
                        role.name = account_model.Account_Name;

                        // For a role, its groups are listed first, then its members, all in the
                        // same collection. Names found by both calls appear twice.
                        Service_12C.Account[] groups = ss.getGroups(new Service_12C.Account[] { role }, true, true, model.SessionId);
                        foreach (Service_12C.Account group in groups)
                        {
                            string type = OBIEEAccountType.CatalogGroups.ToString();
                            if (group.accountType == 0) { type = OBIEEAccountType.CatalogGroups.ToString(); }
                            else if (group.accountType == 1) { type = OBIEEAccountType.Roles.ToString(); }
                            else { type = OBIEEAccountType.Users.ToString(); }
                            result.Add(new OBIEEAccounts(group.name, group.name, type, string.Empty, string.Empty));
                        }

                        Service_12C.Account[] users = ss.getMembers(new Service_12C.Account[] { role }, true, true, model.SessionId);
                        foreach (Service_12C.Account user in users)
                        {
                            string type = OBIEEAccountType.CatalogGroups.ToString();
                            if (user.accountType == 0) { type = OBIEEAccountType.CatalogGroups.ToString(); }
                            else if (user.accountType == 1) { type = OBIEEAccountType.Roles.ToString(); }
                            else { type = OBIEEAccountType.Users.ToString(); }
                            result.Add(new OBIEEAccounts(user.name, user.name, type, string.Empty, string.Empty));
                        }
                    }
                    else if (account_model.Account_Type == OBIEEAccountType.Users)
                    {
                        // Two lookup accounts share the given name: one with type 2 is used for
                        // getMembers, and one with type 1 is used for getGroups. The getGroups
                        // results are added first, then the getMembers results.
                        Service_12C.Account user = new Service_12C.Account();
                        user.accountType = 2;
                        user.name = account_model.Account_Name;

                        Service_12C.Account acc = new Service_12C.Account();
                        acc.accountType = 1;
                        acc.name = account_model.Account_Name;

                        Service_12C.Account[] accounts = ss.getGroups(new Service_12C.Account[] { acc }, true, true, model.SessionId);
                        foreach (Service_12C.Account account in accounts)
                        {
                            string type = OBIEEAccountType.CatalogGroups.ToString();
                            if (account.accountType == 0) { type = OBIEEAccountType.CatalogGroups.ToString(); }
                            else if (account.accountType == 1) { type = OBIEEAccountType.Roles.ToString(); }
                            else { type = OBIEEAccountType.Users.ToString(); }

                            result.Add(new OBIEEAccounts(account.name, account.name, type, string.Empty, string.Empty));
                        }

                        Service_12C.Account[] members = ss.getMembers(new Service_12C.Account[] { user }, true, true, model.SessionId);
                        foreach (Service_12C.Account member in members)
                        {
                            string type = OBIEEAccountType.CatalogGroups.ToString();
                            if (member.accountType == 0) { type = OBIEEAccountType.CatalogGroups.ToString(); }
                            else if (member.accountType == 1) { type = OBIEEAccountType.Roles.ToString(); }
                            else { type = OBIEEAccountType.Users.ToString(); }

                            result.Add(new OBIEEAccounts(member.name, member.name, type, string.Empty, string.Empty));
                        }
                    }
                    else if (account_model.Account_Type == OBIEEAccountType.Privileges)
                    {
                        // Same ACL walk as the 10G branch, but with the 12C type codes.
                        Service_12C.ACL acl = ss.getGlobalPrivilegeACL(account_model.Account_Name, model.SessionId);
                        if (acl != null)
                        {
                            Service_12C.AccessControlToken[] tokens = acl.accessControlTokens;
                            if (tokens != null && tokens.Length > 0)
                            {
                                foreach (Service_12C.AccessControlToken token in tokens)
                                {
                                    Service_12C.Account account = token.account;
                                    string type = OBIEEAccountType.CatalogGroups.ToString();
                                    if (account.accountType == 0) { type = OBIEEAccountType.CatalogGroups.ToString(); }
                                    else if (account.accountType == 1) { type = OBIEEAccountType.Roles.ToString(); }
                                    else { type = OBIEEAccountType.Users.ToString(); }

                                    result.Add(new OBIEEAccounts(account.name, account.name, type, string.Empty, string.Empty));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure is only logged. Whatever was added before the exception stays in
                // result.
                Logger4Net.WriteException(ex);
            }
            // Never null: at worst an empty collection is returned.
            return result;
        }
    }
}
