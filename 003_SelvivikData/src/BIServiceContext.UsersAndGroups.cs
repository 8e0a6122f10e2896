/*
 * Reads catalog items and security accounts from a BI server's SOAP web services for a given
 * BIModel. Each of the three public methods follows the same sequence: it cuts the query string
 * off model.Url, and if IsSessionAlive reports the session dead it rebuilds it with
 * CreateSessionId. It then reapplies process-wide ServicePointManager settings, builds a service
 * proxy, attaches a cookie container from DuplicateCookieChecker according to model.BI_Conn_Type,
 * and calls the service with model.SessionId. GetAllChildren and LoadAccountsDataOLd choose
 * between the Service_10G and Service_12C proxy types by model.Obiee_webservice_version. Every
 * method catches all exceptions, logs them and returns what it had collected so far, so callers
 * get partial or empty results instead of an error.
 */
using Selvivik.Common;
using Selvivik.Common.Data;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using LogLevel = Selvivik.Common.Logging.LogLevel;
using System.DirectoryServices;
using Selvivik.Entities;
using Selvivik.Data.Service_10G;
using Selvivik.Data.Service_12C;
using log4net.Repository;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Selvivik.Entities;
using OpenQA.Selenium;
using Selvivik.Entities;

namespace Selvivik.Data
{
    public partial class BIServiceContext
    {
        /// <summary>
        /// Lists the sub-items of each '|'-separated path in model.Paths and turns each one into a
        /// child through ProcessAllItems. Results for all paths are concatenated in path order. A
        /// null Paths, or a null answer for a path, adds nothing. An exception stops the walk but
        /// keeps the items already added.
        /// </summary>
        public BIModelCollection GetAllChildren(BIModel model)
        {
            // Created before the try so that it can be returned, possibly empty, even after an
            // exception.
            BIModelCollection children = new BIModelCollection();
            try
            {
                string applicationUrl = model.Url.Split('?').FirstOrDefault<string>();

                // When the stored session is no longer valid, the id, both cookies and wSession
                // are all cleared before CreateSessionId runs, so it sees a model with no prior
                // session data. Its result replaces SessionId, which every service call below
                // passes.
                if (IsSessionAlive(model) == false)
                {
                    model.SessionId = string.Empty;
                    model.Cookie = null;
                    model.Additional_cookie = null;
                    model.wSession = null;
                    model.SessionId = CreateSessionId(model);

                }
                // ServicePointManager members are static, so these assignments change connection
                // behaviour for every HttpWebRequest in the process, not just this call. They are
                // reapplied on each call of each method here.
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                // The callback accepts a server certificate only when .NET validation reported no
                // SSL policy errors.
                ServicePointManager.ServerCertificateValidationCallback = (RemoteCertificateValidationCallback)((sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None);
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                int iServicePointIdleTimeout = 100;

                // The setting is read as seconds and converted to milliseconds: "30" gives 30000.
                // If parsing fails, TryParse writes 0 to the out variable, so the initial 100 is
                // not kept and the idle time becomes 0 ms. Values above about 2147483 seconds
                // overflow the multiplication.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out iServicePointIdleTimeout);
                ServicePointManager.MaxServicePointIdleTime = iServicePointIdleTimeout * 1000;


                // Version6 selects the Service_10G proxy types; every other version value takes
                // the Service_12C branch below.
                if (model.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version6)
                {
                    Selvivik.Data.Service_10G.WebCatalogService WebCatalogService = new Selvivik.Data.Service_10G.WebCatalogService(applicationUrl);
                    // Lets the SOAP client follow HTTP redirects returned by the server instead of
                    // treating them as failures.
                    WebCatalogService.AllowAutoRedirect = true;

                    // Each connection type first refreshes the cookie data held on the model with
                    // its own Cookie_Container helper, then takes the container from
                    // DuplicateCookieChecker. For any other BI_Conn_Type no container is set, and
                    // the proxy sends no cookies, only the session id in the call.
                    if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
                    {
                        var cookie = Cookie_Container.CreateSiteMinderCookie(model, true);
                        var cookieContainer = DuplicateCookieChecker(model);
                        WebCatalogService.CookieContainer = cookieContainer;
                    }
                    else if (model.BI_Conn_Type == BIConnectionType.Browser)
                    {
                        Cookie_Container.CreateBrowserBasedCookie(model);
                        var cookieContainer = DuplicateCookieChecker(model);
                        WebCatalogService.CookieContainer = cookieContainer;
                    }
                    else if (model.BI_Conn_Type == BIConnectionType.Selenium || model.BI_Conn_Type == BIConnectionType.SeleniumHeadless)
                    {
                        var diffSec = 0.0;
                        // diffSec starts at zero and is passed by reference together with three
                        // fixed flags.
                        Cookie_Container.CheckSeleniumConnection(model, ref diffSec,true,false,false);
                        var cookieContainer = DuplicateCookieChecker(model);
                        WebCatalogService.CookieContainer = cookieContainer;
                    }
                    if (model.Paths != null)
                    {
                        // An empty segment, such as the one after a trailing '|', is still sent to
                        // the service as a path.
                        foreach (var path in model.Paths.Split('|'))
                        {
                            var modifiedpath = path;
                            // The setting is read once per path. Contains tests the bare text, but
                            // Replace needs it between slashes. With text "Dashboards",
                            // "/shared/Sales/Dashboards/Q1" becomes "/shared/Sales/_portal/Q1",
                            // while "/shared/MyDashboardsX" passes Contains and stays unchanged.
                            string strDashboardText = ConfigSharedData.Instance.ConfigSettings["OBIEEDashboardText"].ToString();
                            if (modifiedpath.Contains(strDashboardText))
                            {
                                modifiedpath = modifiedpath.Replace("/" + strDashboardText + "/", "/_portal/");
                            }
                            Logger4Net.Write(LogLevel.Verbose, "Getting Children for path :" + modifiedpath);
                            // The "**" mask, the true flag and the class-level parameters_10G are
                            // identical for every path. A null array is treated as zero children,
                            // both in the log line and in the loop below.
                            Selvivik.Data.Service_10G.ItemInfo[] subItems = WebCatalogService.getSubItems(modifiedpath, "**", true, parameters_10G, model.SessionId);
                            if (subItems != null)
                            {
                                Logger4Net.Write(LogLevel.Debug, "Number of child items for : " + modifiedpath + "   = " + subItems.Count());
                            }
                            else
                            {
                                Logger4Net.Write(LogLevel.Debug, "Number of child items for : " + modifiedpath + "   = 0 ");
                            }

                            if (subItems != null)
                            {
                                foreach (Selvivik.Data.Service_10G.ItemInfo item in subItems)
                                {
                                    // ProcessAllItems gets the rewritten path, not the original
                                    // segment, so when the substitution applied, items are built
                                    // relative to the "/_portal/" form.
                                    var childitem = ProcessAllItems(model, modifiedpath, item);
                                    children.Add(childitem);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Same flow as the Version6 branch, using the Service_12C proxy, ItemInfo type
                    // and parameters_12C.
                    Selvivik.Data.Service_12C.WebCatalogService WebCatalogService = new Selvivik.Data.Service_12C.WebCatalogService(applicationUrl);
                    WebCatalogService.AllowAutoRedirect = true;
                    if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
                    {
                        var cookie = Cookie_Container.CreateSiteMinderCookie(model, true);
                        var cookieContainer = DuplicateCookieChecker(model);
                        WebCatalogService.CookieContainer = cookieContainer;
                    }
                    else if (model.BI_Conn_Type == BIConnectionType.Browser)
                    {
                        Cookie_Container.CreateBrowserBasedCookie(model);
                        var cookieContainer = DuplicateCookieChecker(model);
                        WebCatalogService.CookieContainer = cookieContainer;

                    }
                    else if (model.BI_Conn_Type == BIConnectionType.Selenium || model.BI_Conn_Type == BIConnectionType.SeleniumHeadless)
                    {
                        var diffSec = 0.0;
                        Cookie_Container.CheckSeleniumConnection(model, ref diffSec,true,false,false);
                        var cookieContainer = DuplicateCookieChecker(model);
                        WebCatalogService.CookieContainer = cookieContainer;

                    }
                    if (model.Paths != null)
                    {
                        foreach (var path in model.Paths.Split('|'))
                        {
                            var modifiedpath = path;
                            string strDashboardText = ConfigSharedData.Instance.ConfigSettings["OBIEEDashboardText"].ToString();
                            if (modifiedpath.Contains(strDashboardText))
                            {
                                modifiedpath = modifiedpath.Replace("/" + strDashboardText + "/", "/_portal/");
                            }
                            Logger4Net.Write(LogLevel.Verbose, "Getting Children for path :" + modifiedpath);
                            // The result is handled like the 10G case: a null array logs zero and
                            // adds no children.
                            Selvivik.Data.Service_12C.ItemInfo[] subItems = WebCatalogService.getSubItems(modifiedpath, "**", true, parameters_12C, model.SessionId);
                            if (subItems != null)
                            {
                                try
                                {
                                    bool myFolderFilter = false;
                                    Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["OBIEEMyFoldersFilter"].ToString(), out myFolderFilter);
                                }
                                catch (Exception ex)
                                {
                                    Logger4Net.WriteException(ex);
                                }
                                Logger4Net.Write(LogLevel.Debug, "Number of child items for : " + modifiedpath + "   = " + subItems.Count());
                            }
                            else
                            {
                                Logger4Net.Write(LogLevel.Debug, "Number of child items for : " + modifiedpath + "   = 0 ");
                            }
                            if (subItems != null)
                            {
                                foreach (Selvivik.Data.Service_12C.ItemInfo item in subItems)
                                {
                                    // As above, each child is built from the possibly rewritten
                                    // path.
                                    var childitem = ProcessAllItems(model, modifiedpath, item);
                                    children.Add(childitem);
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Any failure, whether in session creation, proxy setup or a single path's call,
                // ends the whole walk. Children gathered for earlier paths are still returned.
                Logger4Net.WriteException(ex);
            }
            return children;
        }
        /// <summary>
        /// Returns raw Service_12C accounts for account types 0, 1 and 2, the types
        /// LoadAccountsDataOLd maps to Users, DefaultGroup and Roles. Each type is queried
        /// separately and the results are appended in that order. The method does not branch on
        /// Obiee_webservice_version. It first queries the Service_10G security service for catalog
        /// accounts and global privileges, so a failure there ends the method with an empty list.
        /// </summary>
        public List<Selvivik.Data.Service_12C.Account> GetUsersAndGroups(BIModel model)
        {
            // Declared before the try, so the caller gets the accounts collected up to any
            // failure.
            List<Selvivik.Data.Service_12C.Account> accountList = new List<Selvivik.Data.Service_12C.Account>();
            try {

                string applicationUrl = model.Url.Split('?').FirstOrDefault<string>();

                // Same session refresh as in GetAllChildren; the refreshed SessionId is shared by
                // both proxies below.
                if (IsSessionAlive(model) == false)
                {
                    model.SessionId = string.Empty;
                    model.Cookie = null;
                    model.Additional_cookie = null;
                    model.wSession = null;
                    model.SessionId = CreateSessionId(model);

                }
                // Reapplies the same process-wide connection, certificate, protocol and idle-time
                // settings as GetAllChildren.
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                ServicePointManager.ServerCertificateValidationCallback = (RemoteCertificateValidationCallback)((sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None);
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                int iServicePointIdleTimeout = 100;

                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out iServicePointIdleTimeout);
                ServicePointManager.MaxServicePointIdleTime = iServicePointIdleTimeout * 1000;
                // The 10G proxy targets the same endpoint and gets its cookies by the same
                // connection-type rules. The helpers run again later for the 12C proxy, which
                // takes its own container.
                Selvivik.Data.Service_10G.SecurityService securityService = new Selvivik.Data.Service_10G.SecurityService(applicationUrl);
                securityService.AllowAutoRedirect = true;
                if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
                {
                    var cookie = Cookie_Container.CreateSiteMinderCookie(model, true);
                    var cookieContainer = DuplicateCookieChecker(model);
                    securityService.CookieContainer = cookieContainer;
                }
                else if (model.BI_Conn_Type == BIConnectionType.Browser)
                {
                    Cookie_Container.CreateBrowserBasedCookie(model);
                    var cookieContainer = DuplicateCookieChecker(model);
                    securityService.CookieContainer = cookieContainer;
                }
                else if (model.BI_Conn_Type == BIConnectionType.Selenium || model.BI_Conn_Type == BIConnectionType.SeleniumHeadless)
                {
                    var diffSec = 0.0;
                    Cookie_Container.CheckSeleniumConnection(model, ref diffSec,true,false,false);
                    var cookieContainer = DuplicateCookieChecker(model);
                    securityService.CookieContainer = cookieContainer;
                }
                //for 10g
                Selvivik.Data.Service_10G.Account user_10g = new Selvivik.Data.Service_10G.Account();
                user_10g.accountType = 0;
                user_10g.name = "";

                Selvivik.Data.Service_10G.Account group_10g = new Selvivik.Data.Service_10G.Account();
                group_10g.accountType = 1;
                group_10g.name = "";

                Selvivik.Data.Service_10G.Account applicationRole_10g = new Selvivik.Data.Service_10G.Account();
                applicationRole_10g.accountType = 2;
                applicationRole_10g.name = "";

                Selvivik.Data.Service_10G.Account privilege_10g = new Selvivik.Data.Service_10G.Account();
                privilege_10g.accountType = 3;
                privilege_10g.name = "";

                Selvivik.Data.Service_10G.Account appRoleMember_10g = new Selvivik.Data.Service_10G.Account();
                appRoleMember_10g.accountType = 4;
                appRoleMember_10g.name = "";

                Selvivik.Data.Service_10G.AccessControlToken userAccessToken_10g = new Selvivik.Data.Service_10G.AccessControlToken();
                userAccessToken_10g.account = user_10g;
                Selvivik.Data.Service_10G.AccessControlToken groupAccessToken_10g = new Selvivik.Data.Service_10G.AccessControlToken();
                groupAccessToken_10g.account = group_10g;
                Selvivik.Data.Service_10G.AccessControlToken applicationRoleAccessToken_10g = new Selvivik.Data.Service_10G.AccessControlToken();
                applicationRoleAccessToken_10g.account = applicationRole_10g;
                Selvivik.Data.Service_10G.AccessControlToken privilegeAccessToken_10g = new Selvivik.Data.Service_10G.AccessControlToken();
                privilegeAccessToken_10g.account = privilege_10g;
                Selvivik.Data.Service_10G.AccessControlToken appRoleMemberAccessToken_10g = new Selvivik.Data.Service_10G.AccessControlToken();
                appRoleMemberAccessToken_10g.account = appRoleMember_10g;

                Selvivik.Data.Service_10G.ACL acl_10g = new Selvivik.Data.Service_10G.ACL();
                acl_10g.accessControlTokens = new Selvivik.Data.Service_10G.AccessControlToken[] { userAccessToken_10g, groupAccessToken_10g, applicationRoleAccessToken_10g, privilegeAccessToken_10g, appRoleMemberAccessToken_10g };
                Selvivik.Data.Service_10G.ACL acl_10g_2 = new Selvivik.Data.Service_10G.ACL();
                acl_10g_2.accessControlTokens = new Selvivik.Data.Service_10G.AccessControlToken[] { userAccessToken_10g };
                // Asks for both groups and users in a single call.
                Selvivik.Data.Service_10G.AccountsFilter accountFilter_10g = new Selvivik.Data.Service_10G.AccountsFilter();
                accountFilter_10g.includeGroups = true;
                accountFilter_10g.includeUsers = true;


                // If this call throws, or returns null so the foreach throws, control jumps to the
                // catch and the 12C accounts are never requested.
                Selvivik.Data.Service_10G.Account[] accounts = securityService.getCatalogAccountsDatabase(accountFilter_10g, model.SessionId);

                foreach (Selvivik.Data.Service_10G.Account account in accounts)
                {
                }

                // The same applies to the global privileges call: an exception or a null array
                // here ends the method before any account is added.
                Selvivik.Data.Service_10G.Privilege[] privileges = securityService.getGlobalPrivileges(model.SessionId);
                foreach (Selvivik.Data.Service_10G.Privilege privilege in privileges)
                {
                }


                // The 12C proxy is configured on its own. The connection-type helper runs again
                // and DuplicateCookieChecker supplies a fresh container for it.
                Selvivik.Data.Service_12C.SecurityService securityService12c = new Selvivik.Data.Service_12C.SecurityService(applicationUrl);
                securityService12c.AllowAutoRedirect = true;
                if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
                {
                    var cookie = Cookie_Container.CreateSiteMinderCookie(model, true);
                    var cookieContainer = DuplicateCookieChecker(model);
                    securityService12c.CookieContainer = cookieContainer;
                }
                else if (model.BI_Conn_Type == BIConnectionType.Browser)
                {
                    Cookie_Container.CreateBrowserBasedCookie(model);
                    var cookieContainer = DuplicateCookieChecker(model);
                    securityService12c.CookieContainer = cookieContainer;
                }
                else if (model.BI_Conn_Type == BIConnectionType.Selenium || model.BI_Conn_Type == BIConnectionType.SeleniumHeadless)
                {
                    var diffSec = 0.0;
                    Cookie_Container.CheckSeleniumConnection(model, ref diffSec,true,false,false);
                    var cookieContainer = DuplicateCookieChecker(model);
                    securityService12c.CookieContainer = cookieContainer;
                }


                // Each template pairs an accountType with the name "*". Each getAccounts call
                // sends one template, so the results arrive grouped by type.
                Selvivik.Data.Service_12C.Account user = new Selvivik.Data.Service_12C.Account { accountType = 0, name = "*" };
                Selvivik.Data.Service_12C.Account group = new Selvivik.Data.Service_12C.Account { accountType = 1, name = "*" };
                Selvivik.Data.Service_12C.Account applicationRole = new Selvivik.Data.Service_12C.Account { accountType = 2, name = "*" };

                // Results are appended as returned, with no de-duplication, so an account returned
                // by more than one query appears more than once. A null result array makes the
                // foreach throw, which keeps only the accounts already added.
                Selvivik.Data.Service_12C.Account[] accounts12c = securityService12c.getAccounts(new Selvivik.Data.Service_12C.Account[] { user}, model.SessionId);
                foreach (Selvivik.Data.Service_12C.Account account in accounts12c)
                {
                    accountList.Add(account);
                }
                // Group results follow all type-0 results in the list.
                accounts12c = securityService12c.getAccounts(new Selvivik.Data.Service_12C.Account[] { group }, model.SessionId);
                foreach (Selvivik.Data.Service_12C.Account account in accounts12c)
                {
                    accountList.Add(account);

                }
                // Type-2 results come last; after this query the list is complete.
                accounts12c = securityService12c.getAccounts(new Selvivik.Data.Service_12C.Account[] { applicationRole }, model.SessionId);
                foreach (Selvivik.Data.Service_12C.Account account in accounts12c)
                {
                    accountList.Add(account);
                }
            }
            catch(Exception ex)
            {
                // Errors are only logged. The caller receives whatever was gathered before the
                // failure, possibly nothing.
                Logger4Net.WriteException(ex);
            }
            return accountList;
        }
        /// <summary>
        /// Builds an OBIEEAccountsCollection of accounts and privileges for the server version in
        /// model. Each entry's type is an OBIEEAccountType value stored as its integer converted to
        /// text, not as its name. timeout is in seconds and is set on the security proxy in
        /// milliseconds. Version6 reads catalog accounts plus global privileges tagged Roles. Other
        /// versions run three getAccounts queries for types 0, 1 and 2, then read global privileges
        /// tagged Privileges.
        /// </summary>
        public OBIEEAccountsCollection LoadAccountsDataOLd(BIModel model, int timeout)
        {
            // Created before the try so it is returned, possibly empty or partly filled, after an
            // exception.
            OBIEEAccountsCollection accounts = new OBIEEAccountsCollection();
            try
            {
                string applicationUrl = model.Url.Split('?').FirstOrDefault<string>();

                // Same session refresh as the other methods, before any proxy is built.
                if (IsSessionAlive(model) == false)
                {
                    model.SessionId = string.Empty;
                    model.Cookie = null;
                    model.Additional_cookie = null;
                    model.wSession = null;
                    model.SessionId = CreateSessionId(model);

                }
                // Same process-wide ServicePointManager setup as in GetAllChildren.
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                ServicePointManager.ServerCertificateValidationCallback = (RemoteCertificateValidationCallback)((sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None);
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                int iServicePointIdleTimeout = 100;

                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out iServicePointIdleTimeout);
                ServicePointManager.MaxServicePointIdleTime = iServicePointIdleTimeout * 1000;
                if (model.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version6)
                {
                    Selvivik.Data.Service_10G.SecurityService securityService = new Selvivik.Data.Service_10G.SecurityService(applicationUrl);
                    securityService.AllowAutoRedirect = true;
                    // Seconds to milliseconds: timeout 60 gives 60000. Zero or negative values
                    // pass through unchanged, and values above about 2147483 overflow.
                    securityService.Timeout = timeout * 1000;
                    // Cookie handling follows the same three connection-type branches as the other
                    // methods; other types get no container.
                    if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
                    {
                        var cookie = Cookie_Container.CreateSiteMinderCookie(model, true);
                        var cookieContainer = DuplicateCookieChecker(model);
                        securityService.CookieContainer = cookieContainer;
                    }
                    else if (model.BI_Conn_Type == BIConnectionType.Browser)
                    {
                        Cookie_Container.CreateBrowserBasedCookie(model);
                        var cookieContainer = DuplicateCookieChecker(model);
                        securityService.CookieContainer = cookieContainer;
                    }
                    else if (model.BI_Conn_Type == BIConnectionType.Selenium || model.BI_Conn_Type == BIConnectionType.SeleniumHeadless)
                    {
                        var diffSec = 0.0;
                        Cookie_Container.CheckSeleniumConnection(model, ref diffSec,true,false,false);
                        var cookieContainer = DuplicateCookieChecker(model);
                        securityService.CookieContainer = cookieContainer;
                    }

                    //for 10g
                    Selvivik.Data.Service_10G.AccountsFilter accountFilter_10g = new Selvivik.Data.Service_10G.AccountsFilter();
                    accountFilter_10g.includeGroups = true;
                    accountFilter_10g.includeUsers = true;
                    // A single call returns both users and groups, as the filter requests.
                    Selvivik.Data.Service_10G.Account[] accountsFor10g = securityService.getCatalogAccountsDatabase(accountFilter_10g, model.SessionId);
                    foreach (Selvivik.Data.Service_10G.Account account in accountsFor10g)
                    {
                        // The type starts as Users, so any accountType other than 1 ends up as
                        // Users; 1 becomes DefaultGroup. The 10G branch never produces Roles for
                        // an account.
                        string arbacAccountType = ((int)OBIEEAccountType.Users).ToString();
                        if (account.accountType == 0)
                        {
                            //for user type
                            arbacAccountType = ((int)OBIEEAccountType.Users).ToString();
                        }
                        else if (account.accountType == 1)
                        {
                            //for group type
                            arbacAccountType = ((int)OBIEEAccountType.DefaultGroup).ToString();
                        }

                        // For 10G accounts the name fills both of the first two constructor
                        // arguments, whereas the 12C branch passes guid second.
                        accounts.Add(new OBIEEAccounts(account.name, account.name, arbacAccountType, string.Empty, string.Empty));
                    }
                    // In this branch global privileges are stored as Roles, while the 12C branch
                    // stores them as Privileges. The name and description fill the first two
                    // fields.
                    Selvivik.Data.Service_10G.Privilege[] privileges = securityService.getGlobalPrivileges(model.SessionId);
                    foreach (Selvivik.Data.Service_10G.Privilege privilege in privileges)
                    {
                        string strOBIEEAccountType = ((int)OBIEEAccountType.Roles).ToString();//privilege type
                        accounts.Add(new OBIEEAccounts(privilege.name, privilege.description, strOBIEEAccountType, string.Empty, string.Empty));
                    }
                }
                else
                {
                    // Proxy setup matches the 10G branch, including the timeout, but uses the
                    // Service_12C types.
                    Selvivik.Data.Service_12C.SecurityService securityService = new Selvivik.Data.Service_12C.SecurityService(applicationUrl);
                    securityService.AllowAutoRedirect = true;
                    securityService.Timeout = timeout * 1000;
                    if (model.BI_Conn_Type == BIConnectionType.SiteMinder)
                    {
                        var cookie = Cookie_Container.CreateSiteMinderCookie(model, true);
                        var cookieContainer = DuplicateCookieChecker(model);
                        securityService.CookieContainer = cookieContainer;
                    }
                    else if (model.BI_Conn_Type == BIConnectionType.Browser)
                    {
                        Cookie_Container.CreateBrowserBasedCookie(model);
                        var cookieContainer = DuplicateCookieChecker(model);
                        securityService.CookieContainer = cookieContainer;
                    }
                    else if (model.BI_Conn_Type == BIConnectionType.Selenium || model.BI_Conn_Type == BIConnectionType.SeleniumHeadless)
                    {
                        var diffSec = 0.0;
                        Cookie_Container.CheckSeleniumConnection(model, ref diffSec,true,false,false);
                        var cookieContainer = DuplicateCookieChecker(model);
                        securityService.CookieContainer = cookieContainer;
                    }
                    // One template per queried type, each with the name "*"; every template is
                    // sent in its own getAccounts call.
                    Selvivik.Data.Service_12C.Account user = new Selvivik.Data.Service_12C.Account { accountType = 0, name = "*" };
                    Selvivik.Data.Service_12C.Account defaultGroup = new Selvivik.Data.Service_12C.Account { accountType = 1, name = "*" };
                    Selvivik.Data.Service_12C.Account applicationRole = new Selvivik.Data.Service_12C.Account { accountType = 2, name = "*" };
                    Selvivik.Data.Service_12C.Account[] accounts12 = securityService.getAccounts(new Selvivik.Data.Service_12C.Account[] { user }, model.SessionId);
                    // Each result is classified by its own accountType, not by the template that
                    // fetched it. An entry from this query with accountType 2 would be stored as
                    // Roles, and any type outside 0 to 2 keeps the Users default.
                    foreach (Selvivik.Data.Service_12C.Account account in accounts12)
                    {
                        //for user type
                        string strOBIEEAccountType = ((int)OBIEEAccountType.Users).ToString();
                        if (account.accountType == 0)
                        {
                            //for user type
                            strOBIEEAccountType = ((int)OBIEEAccountType.Users).ToString();
                        }
                        else if (account.accountType == 1)
                        {
                            //for group type
                            strOBIEEAccountType = ((int)OBIEEAccountType.DefaultGroup).ToString();
                        }
                        else if (account.accountType == 2)
                        {
                            // application group type
                            strOBIEEAccountType = ((int)OBIEEAccountType.Roles).ToString();
                        }
                        // Here guid, not the name, is the second argument, so 12C entries carry an
                        // identifier where 10G entries repeat the name.
                        accounts.Add(new OBIEEAccounts(account.name, account.guid, strOBIEEAccountType, string.Empty, string.Empty));
                    }
                    // Uses the same per-entry mapping; results are appended after the type-0
                    // results without removing repeats.
                    accounts12 = securityService.getAccounts(new Selvivik.Data.Service_12C.Account[] { defaultGroup }, model.SessionId);
                    foreach (Selvivik.Data.Service_12C.Account account in accounts12)
                    {
                        //for user type
                        string strOBIEEAccountType = ((int)OBIEEAccountType.Users).ToString();
                        if (account.accountType == 0)
                        {
                            //for user type
                            strOBIEEAccountType = ((int)OBIEEAccountType.Users).ToString();
                        }
                        else if (account.accountType == 1)
                        {
                            //for group type
                            strOBIEEAccountType = ((int)OBIEEAccountType.DefaultGroup).ToString();
                        }
                        else if (account.accountType == 2)
                        {
                            // application group type
                            strOBIEEAccountType = ((int)OBIEEAccountType.Roles).ToString();
                        }
                        accounts.Add(new OBIEEAccounts(account.name, account.guid, strOBIEEAccountType, string.Empty, string.Empty));

                    }
                    // The type-2 query comes last among the accounts and uses the identical
                    // mapping and guid handling.
                    accounts12 = securityService.getAccounts(new Selvivik.Data.Service_12C.Account[] { applicationRole }, model.SessionId);
                    foreach (Selvivik.Data.Service_12C.Account account in accounts12)
                    {
                        //for user type
                        string strOBIEEAccountType = ((int)OBIEEAccountType.Users).ToString();
                        if (account.accountType == 0)
                        {
                            //for user type
                            strOBIEEAccountType = ((int)OBIEEAccountType.Users).ToString();
                        }
                        else if (account.accountType == 1)
                        {
                            //for group type
                            strOBIEEAccountType = ((int)OBIEEAccountType.DefaultGroup).ToString();
                        }
                        else if (account.accountType == 2)
                        {
                            // application group type
                            strOBIEEAccountType = ((int)OBIEEAccountType.Roles).ToString();
                        }
                        accounts.Add(new OBIEEAccounts(account.name, account.guid, strOBIEEAccountType, string.Empty, string.Empty));
                    }
                    // Privileges follow all accounts. A null array here throws inside the foreach
                    // and leaves the accounts already added in place.
                    Selvivik.Data.Service_12C.Privilege[] privileges = securityService.getGlobalPrivileges(model.SessionId);
                    foreach (Selvivik.Data.Service_12C.Privilege privilege in privileges)
                    {
                        // Every 12C global privilege is tagged Privileges, with its description in
                        // the second field.
                        string strOBIEEAccountType = ((int)OBIEEAccountType.Privileges).ToString();
                        accounts.Add(new OBIEEAccounts(privilege.name, privilege.description, strOBIEEAccountType, string.Empty, string.Empty));
                    }


                }
            }
            catch (Exception ex)
            {
                // Any failure is only logged, so a timeout or a service error yields a partial or
                // empty collection, never an exception to the caller.
                Logger4Net.WriteException(ex);
            }
            return accounts;
        }
    }
}
