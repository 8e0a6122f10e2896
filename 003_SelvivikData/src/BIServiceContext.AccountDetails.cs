/*
 * Fetches the members of one BI account from the web service and turns them into OBIEEAccounts
 * entries. It first renews the session on the model if needed and sets process-wide
 * ServicePointManager options. It then picks the 10G or 12C security service by web-service
 * version and attaches a cookie container built for the connection type. The 10G path lists
 * account members directly, while the 12C path looks the account up by GUID and expands it only
 * when it is a group. When the UseMappedObiee flag is set, only members with an entry in the
 * mapped-user lookup are kept, each paired with its mapped value.
 */
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Linq;
using System.Diagnostics;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Threading.Tasks;
using Telerik.Windows.Controls;
using BusinessObjects.DSWS.BIPlatform;
using BusinessObjects.DSWS.ReportEngine;
using BusinessObjects.DSWS.BICatalog;
using System.IO;
using System.IO.Compression;
using System.Windows;
namespace Selvivik.Data
{
    public partial class BIServiceContext
    {
        /// <summary>
        /// Contains no await, so the whole body runs synchronously on the calling thread and the
        /// returned task is already complete. timeout is given in seconds and becomes the proxy
        /// Timeout in milliseconds. Any exception is logged and swallowed, so the caller gets
        /// whatever was added before the failure, possibly nothing.
        /// </summary>
        public async Task<OBIEEAccountsCollection> LoadAccountDetails(BIModel model, OBIEEAccounts account_model, int timeout)
        {
            OBIEEAccountsCollection collection = new OBIEEAccountsCollection();

            try
            {
                // Keeps only the part of Url before the first '?', so a Url of base?query gives
                // base; a Url with no '?' is used whole.
                string webServiceURL = model.Url.Split('?').FirstOrDefault();

                // Session fields are cleared before CreateSessionId runs, so the new session is
                // built from a model without the old id, cookies and session object.
                if (!IsSessionAlive(model))
                {
                    model.SessionId = string.Empty;
                    model.Cookie = null;
                    model.Additional_cookie = null;
                    model.wSession = null;
                    model.SessionId = CreateSessionId(model);
                }


                // These ServicePointManager settings are static and apply to every HTTP connection
                // the process opens afterwards, not only to this call.
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;

                // Accepts a server certificate only when validation reported no SSL policy errors.
                ServicePointManager.ServerCertificateValidationCallback = delegate
                    (Object sender1, X509Certificate certificate, X509Chain chain,
                        SslPolicyErrors sslPolicyErrors)
                {
                    return sslPolicyErrors == SslPolicyErrors.None;
                };

                // TLS 1.2 is allowed as well
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                int maxServicePointIdelTime = 100;
                // int.TryParse writes 0 to the out variable when parsing fails, so an unparsable
                // setting gives an idle time of 0 rather than 100. The setting is in seconds; for
                // example 100 becomes 100000 ms.
                int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings[Selvivik.Common.Helper.ConstantUtils.MAXSERVICEPOINTIDELTIME].ToString(), out maxServicePointIdelTime);
                ServicePointManager.MaxServicePointIdleTime = maxServicePointIdelTime * 1000;  // the idle time is read from the config file
                // Version5 uses the 10G proxy and Version6 the 12C proxy; any other version sends
                // no request and ends with an empty collection.
                if (model.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
                {
                    Service_10G.SecurityService securityService_OBIEE = new Service_10G.SecurityService(webServiceURL);
                    securityService_OBIEE.AllowAutoRedirect = true;
                    securityService_OBIEE.Timeout = timeout * 1000;

                    // Each connection type first refreshes the model's cookies and then takes the
                    // container DuplicateCookieChecker builds from them; any other connection type
                    // keeps the proxy's default CookieContainer.
                    if (model.BI_Conn_Type == BIConnectionType.HEADER_SSO)
                    {
                        Selvivik.Entities.Cookie_Container.CreateSiteMinderCookie(model, true);
                        System.Net.CookieContainer cookie = DuplicateCookieChecker(model);

                        securityService_OBIEE.CookieContainer = cookie;

                    }
                    else if (model.BI_Conn_Type == BIConnectionType.Browser)
                    {
                        Selvivik.Entities.Cookie_Container.CreateBrowserBasedCookie(model);
                        System.Net.CookieContainer cookie = DuplicateCookieChecker(model);

                        securityService_OBIEE.CookieContainer = cookie;

                    }
                    else if (model.BI_Conn_Type == BIConnectionType.Selenium || model.BI_Conn_Type == BIConnectionType.SeleniumChrome)
                    {
                        double time = 0;
                        // time is passed by reference and its value is not used after the call.
                        Selvivik.Entities.Cookie_Container.CheckSeleniumConnection(model, ref time, true, false, false);
                        System.Net.CookieContainer cookie = DuplicateCookieChecker(model);

                        securityService_OBIEE.CookieContainer = cookie;
                    }


                    Service_10G.Guid guid_account = new Service_10G.Guid();
                    guid_account.value = account_model.GUID;

                    // The session id travels with the request in addition to any cookies attached
                    // above.
                    var member = securityService_OBIEE.getAccountMembers(guid_account, model.SessionId);
                    
                    if (Selvivik.Entities.Constants.Project.TST_CURRENT_SERVER.UseMappedObiee)
                    {
                        // All member names are looked up in one call; the Where below then keeps
                        // only members whose name is a key in the returned map, so unmapped
                        // members are dropped.
                        List<string> lkup_names = member.Select(i => i.name).ToList();
                        var mapped_obiee_users = ServicesUtils.Instance.GetMappedObieeUsers(lkup_names);
                        foreach (Service_10G.Account account in member.Where(i => mapped_obiee_users.Keys.Contains(i.name)))
                        {
                            string acc_type = OBIEEAccountType.Users.ToString();

                            // accountType 0 maps to Users and 1 to Roles; any other value keeps
                            // the Users default set just above.
                            if (account.accountType == 0)
                            {
                                acc_type = OBIEEAccountType.Users.ToString();
                            }
                            else if (account.accountType == 1)
                            {
                                acc_type = OBIEEAccountType.Roles.ToString();
                            }

                            // The mapped value fills the second constructor argument, where the
                            // unmapped branch passes the account name again.
                            string mapped_obiee_user = mapped_obiee_users[account.name];
                            collection.Add(new OBIEEAccounts(account.name, mapped_obiee_user, acc_type));
                        }
                    }
                    else
                    {
                        foreach (Service_10G.Account account in member)
                        {
                            string acc_type = OBIEEAccountType.Users.ToString();

                            if (account.accountType == 0)
                            {
                                acc_type = OBIEEAccountType.Users.ToString();
                            }
                            else if (account.accountType == 1)
                            {
                                acc_type = OBIEEAccountType.Roles.ToString();
                            }

                            // Without mapping, the account name fills both the first and second
                            // constructor arguments.
                            collection.Add(new OBIEEAccounts(account.name, account.name, acc_type));
                        }
                    }
                }
                else if (model.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version6)
                {
                    Service_12C.SecurityService securityService_OBIEE = new Service_12C.SecurityService(webServiceURL);
                    securityService_OBIEE.AllowAutoRedirect = true;

                    if (model.BI_Conn_Type == BIConnectionType.HEADER_SSO)
                    {
                        Selvivik.Entities.Cookie_Container.CreateSiteMinderCookie(model, true);
                        System.Net.CookieContainer cookie = DuplicateCookieChecker(model);

                        securityService_OBIEE.CookieContainer = cookie;

                    }
                    else if (model.BI_Conn_Type == BIConnectionType.Browser)
                    {
                        Selvivik.Entities.Cookie_Container.CreateBrowserBasedCookie(model);
                        System.Net.CookieContainer cookie = DuplicateCookieChecker(model);

                        securityService_OBIEE.CookieContainer = cookie;

                    }
                    else if (model.BI_Conn_Type == BIConnectionType.Selenium || model.BI_Conn_Type == BIConnectionType.SeleniumChrome)
                    {
                        double time = 0;
                        Selvivik.Entities.Cookie_Container.CheckSeleniumConnection(model, ref time, true, false, false);
                        System.Net.CookieContainer cookie = DuplicateCookieChecker(model);

                        securityService_OBIEE.CookieContainer = cookie;
                    }
                    securityService_OBIEE.Timeout = timeout * 1000;
                    

                    Service_12C.Account account = new Service_12C.Account();
                    // getAccounts is asked for a single account identified only by its GUID. A
                    // null or empty result leaves account null, and the GetType call below then
                    // throws into the catch block, which logs it and returns an empty collection.
                    account = securityService_OBIEE.getAccounts(new Service_12C.Account[] { new Service_12C.Account() { guid = account_model.GUID } }, model.SessionId)?.FirstOrDefault();

                    // Compares the runtime type name, so only accounts deserialized as the Group
                    // subtype are expanded into members; any other account yields an empty
                    // collection.
                    if (account.GetType().Name == "Group")
                    {

                        Service_12C.Account[] members = securityService_OBIEE.getGroupMembers((Service_12C.Group)account, model.SessionId);

                        if (Selvivik.Entities.Constants.Project.TST_CURRENT_SERVER.UseMappedObiee)
                        {
                            // Same mapped-name filtering as in the 10G branch: only members named
                            // in the lookup are kept.
                            List<string> lkup_names = members.Select(i => i.name).ToList();
                            var mapped_obiee_users = ServicesUtils.Instance.GetMappedObieeUsers(lkup_names);
                            foreach (Service_12C.Account account_member in members.Where(i => mapped_obiee_users.Keys.Contains(i.name)))
                            {
                                string acc_type = OBIEEAccountType.Users.ToString();

                                // Unlike the 10G branch, value 2 and any value other than 0 or 1
                                // map to CatalogGroups; only 0 gives Users and 1 gives Roles.
                                if (account_member.accountType == 0)
                                {
                                    acc_type = OBIEEAccountType.Users.ToString();
                                }
                                else if (account_member.accountType == 1)
                                {
                                    acc_type = OBIEEAccountType.Roles.ToString();
                                }
                                else if (account_member.accountType == 2)
                                {
                                    acc_type = OBIEEAccountType.CatalogGroups.ToString();
                                }
                                else
                                {
                                    acc_type = OBIEEAccountType.CatalogGroups.ToString();
                                }

                                string mapped_obiee_user = mapped_obiee_users[account_member.name];
                                collection.Add(new OBIEEAccounts(account_member.name, mapped_obiee_user, acc_type));
                            }
                        }
                        else
                        {
                            foreach (Service_12C.Account account_member in members)
                            {
                                string acc_type = OBIEEAccountType.Users.ToString();

                                if (account_member.accountType == 0)
                                {
                                    acc_type = OBIEEAccountType.Users.ToString();
                                }
                                else if (account_member.accountType == 1)
                                {
                                    acc_type = OBIEEAccountType.Roles.ToString();
                                }
                                else if (account_member.accountType == 2)
                                {
                                    acc_type = OBIEEAccountType.CatalogGroups.ToString();
                                }
                                else
                                {
                                    acc_type = OBIEEAccountType.CatalogGroups.ToString();
                                }

                                // Without mapping, the 12C branch puts the member's guid in the
                                // second constructor argument, where the 10G branch puts the name.
                                collection.Add(new OBIEEAccounts(account_member.name, account_member.guid, acc_type));
                            }
                        }
                    }
                    
                    
                }
            }
            catch (Exception exception)
            {
                // The exception is logged and swallowed; execution continues to the empty check
                // and the return below.
                Selvivik.Common.Logging.Logger4Net.WriteException(exception);
            }
            // The message box also appears after an exception that stopped before anything was
            // added, and it blocks this thread until dismissed.
            if (collection.Count == 0)
                MessageBox.Show("** No Data in this Account or information not available!!");

            return collection;
        }
    }
}
