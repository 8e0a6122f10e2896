/*
 * Fetches security accounts or global privileges from a BI web service, and turns catalog item
 * records into BIModel tree nodes; both methods branch on the model's web service version to pick
 * the Service_10G or Service_12C proxy types. LoadAccountsData first makes sure the model holds a
 * live session, then adjusts process-wide ServicePointManager settings. It then builds a
 * SecurityService proxy for the base URL and attaches cookies prepared for the model's connection
 * type before querying. Results are flattened into an OBIEEAccountsCollection of name, second
 * value and type label entries. ConvertItemInfoToBIModel uses an item's compositeSignature
 * property or its signature to find a BiLookup entry, and builds a BIModel only when that entry
 * has a Type.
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
        /// Loads Accounts in Audience - CR - #153640
        /// </summary>
        public OBIEEAccountsCollection LoadAccountsData(BIModel model, int timeout, OBIEEAccountType acc_search_type, string searchstring)
        {
            // Created before the try block so callers always get a collection back: empty when the
            // version is neither Version5 nor Version6, and holding whatever was added before an
            // exception when a call fails.
            OBIEEAccountsCollection collection = new OBIEEAccountsCollection();

            try
            {
                string webServiceURL = model.Url.Split('?').FirstOrDefault();

                // A dead session is fully reset, with session id, both cookie fields and wSession
                // cleared, before a new id is created, so CreateSessionId does not start from
                // stale state left by the old session.
                if (!IsSessionAlive(model))
                {
                    model.SessionId = string.Empty;
                    model.Cookie = null;
                    model.Additional_cookie = null;
                    model.wSession = null;
                    model.SessionId = CreateSessionId(model);
                }
                    

                // These ServicePointManager settings are static, so they apply to every HTTP
                // request in the process, not just to this proxy.
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;

                // The certificate callback accepts a server certificate only when the platform
                // reported no SSL policy errors.
                ServicePointManager.ServerCertificateValidationCallback = delegate
                    (Object sender1, X509Certificate certificate, X509Chain chain,
                        SslPolicyErrors sslPolicyErrors)
                {
                    return sslPolicyErrors == SslPolicyErrors.None;
                };

                // TLS 1.2 is allowed as well
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                // The config value is read as seconds and converted to milliseconds below, so a
                // setting of 30 gives an idle time of 30000 ms.
                int maxServicePointIdelTime = 100;
                int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxServicePointIdelTime);
                ServicePointManager.MaxServicePointIdleTime = maxServicePointIdelTime * 1000;  // the idle time is read from the config file
                if (model.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
                {
                    // Version5 path: it uses the Service_10G proxy and, unlike the Version6 path,
                    // never uses searchstring, so the whole matching account list comes back.
                    Service_10G.SecurityService securityService_OBIEE = new Service_10G.SecurityService(webServiceURL);
                    securityService_OBIEE.AllowAutoRedirect = true;
                    // The timeout argument is in seconds; the proxy expects milliseconds, so 30
                    // becomes 30000.
                    securityService_OBIEE.Timeout = timeout * 1000;

                    // Each cookie-based connection type first prepares the model's cookies with
                    // its own Cookie_Container helper, then takes the container returned by
                    // DuplicateCookieChecker. Any other connection type leaves the proxy without a
                    // cookie container.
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
                        Selvivik.Entities.Cookie_Container.CheckSeleniumConnection(model, ref time, true, false,false);
                        System.Net.CookieContainer cookie = DuplicateCookieChecker(model);

                        securityService_OBIEE.CookieContainer = cookie;
                    }

                    // Both flags start false and at most one is switched on. Users sets
                    // includeUsers, while Roles and CatalogGroups both set includeGroups, so the
                    // service cannot tell those two apart here.
                    Service_10G.AccountsFilter accounts_filter = new Service_10G.AccountsFilter();
                    accounts_filter.includeGroups = false;
                    accounts_filter.includeUsers = false;
                    if (acc_search_type == OBIEEAccountType.Users)
                    {
                        accounts_filter.includeUsers = true;
                    }
                    if (acc_search_type == OBIEEAccountType.Roles || acc_search_type == OBIEEAccountType.CatalogGroups)
                    {
                        accounts_filter.includeGroups = true;
                    }
                    // The switch only groups the three account types onto one call; Privileges
                    // falls through it and is handled by the check after it.
                    switch (acc_search_type)
                    {
                        case OBIEEAccountType.Users:
                        case OBIEEAccountType.Roles:
                        case OBIEEAccountType.CatalogGroups:
                            Service_10G.Account[] obiee_accounts = securityService_OBIEE.getCatalogAccountsDatabase(accounts_filter, model.SessionId);
                            foreach (Service_10G.Account account in obiee_accounts)
                            {
                                // The Version5 mapping knows only accountType 1 as Roles; 0 and
                                // every other value end up labelled Users.
                                string acc_type = OBIEEAccountType.Users.ToString();

                                if (account.accountType == 0)
                                {
                                    acc_type = OBIEEAccountType.Users.ToString();
                                }
                                else if (account.accountType == 1)
                                {
                                    acc_type = OBIEEAccountType.Roles.ToString();
                                }

                                // The account name is passed as both the first and second value,
                                // because this Service_10G call path supplies no separate
                                // identifier here.
                                collection.Add(new OBIEEAccounts(account.name, account.name, acc_type));
                            }
                            break;
                    }
                    // Privileges are stored with their name and description, all under the
                    // Privileges type label.
                    if (acc_search_type == OBIEEAccountType.Privileges)
                    {
                        Service_10G.Privilege[] privileges = securityService_OBIEE.getGlobalPrivileges(model.SessionId);
                        foreach (Service_10G.Privilege pr in privileges)
                        {
                            string t = OBIEEAccountType.Privileges.ToString();
                            collection.Add(new OBIEEAccounts(pr.name, pr.description, t));
                        }
                    }
                }
                else if (model.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version6)
                {
                    // Version6 path: it mirrors the Version5 setup of URL, redirect, timeout in
                    // seconds and cookies, but queries by account templates instead of a filter.
                    Service_12C.SecurityService securityService_OBIEE = new Service_12C.SecurityService(webServiceURL);
                    securityService_OBIEE.AllowAutoRedirect = true;
                    securityService_OBIEE.Timeout = timeout * 1000;

                    // Same cookie preparation as in the Version5 branch, applied to the
                    // Service_12C proxy.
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

                    // Three template accounts with the wildcard name "*" and accountType 0, 1 and
                    // 2. Only the template matching acc_search_type is sent, after searchstring is
                    // put in front of its wildcard.
                    Service_12C.Account f = new Service_12C.Account();
                    f.accountType = 0;
                    f.name = "*";
                    Service_12C.Account fr = new Service_12C.Account();
                    fr.accountType = 1;
                    fr.name = "*";
                    Service_12C.Account go = new Service_12C.Account();
                    go.accountType = 2;
                    go.name = "*";

                    if (acc_search_type == OBIEEAccountType.Users)
                    {
                        // The search text becomes a prefix pattern, for example "smi" gives
                        // "smi*"; an empty searchstring leaves "*" and matches every account of
                        // that type.
                        f.name = searchstring + f.name;
                        Service_12C.Account[] result = securityService_OBIEE.getAccounts(new Service_12C.Account[] { f }, model.SessionId);
                        
                        foreach (Service_12C.Account account in result)
                        {
                            string acc_type = OBIEEAccountType.Users.ToString();

                            // In Version6 results 0 maps to Users, 1 to Roles, and 2 or any other
                            // value to CatalogGroups, which is a different fallback from the
                            // Version5 branch.
                            if (account.accountType == 0)
                            {
                                acc_type = OBIEEAccountType.Users.ToString();
                            }
                            else if (account.accountType == 1)
                            {
                                acc_type = OBIEEAccountType.Roles.ToString();
                            }
                            else if (account.accountType == 2)
                            {
                                acc_type = OBIEEAccountType.CatalogGroups.ToString();
                            }
                            else
                            {
                                acc_type = OBIEEAccountType.CatalogGroups.ToString();
                            }

                            // Version6 stores the account guid as the second value, where Version5
                            // stores the name again.
                            collection.Add(new OBIEEAccounts(account.name, account.guid, acc_type));
                        }
                    }
                    // Catalog group search uses the accountType 2 template, with the same prefix
                    // rule and type mapping as the user search.
                    if (acc_search_type == OBIEEAccountType.CatalogGroups)
                    {
                        go.name = searchstring + go.name;
                        Service_12C.Account[] result = securityService_OBIEE.getAccounts(new Service_12C.Account[] { go }, model.SessionId);

                        foreach (Service_12C.Account account in result)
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
                            else if (account.accountType == 2)
                            {
                                acc_type = OBIEEAccountType.CatalogGroups.ToString();
                            }
                            else
                            {
                                acc_type = OBIEEAccountType.CatalogGroups.ToString();
                            }

                            collection.Add(new OBIEEAccounts(account.name, account.guid, acc_type));
                        }
                    }
                    if (acc_search_type == OBIEEAccountType.Roles)
                    {
                        // Role search uses the accountType 1 template; its results are mapped the
                        // same way as the other two searches.
                        fr.name = searchstring + fr.name;
                        Service_12C.Account[] result = securityService_OBIEE.getAccounts(new Service_12C.Account[] { fr }, model.SessionId);
                        foreach (Service_12C.Account account in result)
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
                            else if (account.accountType == 2)
                            {
                                acc_type = OBIEEAccountType.CatalogGroups.ToString();
                            }
                            else
                            {
                                acc_type = OBIEEAccountType.CatalogGroups.ToString();
                            }

                            collection.Add(new OBIEEAccounts(account.name, account.guid, acc_type));
                        }
                    }
                    // Privileges ignore searchstring here too, and every global privilege is
                    // returned.
                    if (acc_search_type == OBIEEAccountType.Privileges)
                    {
                        Service_12C.Privilege[] privileges = securityService_OBIEE.getGlobalPrivileges(model.SessionId);
                        foreach (Service_12C.Privilege pr in privileges)
                        {
                            string t = OBIEEAccountType.Privileges.ToString();
                            collection.Add(new OBIEEAccounts(pr.name, pr.description, t));
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Every failure, from session creation to the service calls, is only logged; the
                // caller cannot tell an error from an empty result.
                Selvivik.Common.Logging.Logger4Net.WriteException(exception);
            }
            // May be partly filled if an exception was thrown in the middle of a loop.
            return collection;
        }

        /// <summary>
        /// item must be a Service_10G.ItemInfo for Version5 and a Service_12C.ItemInfo otherwise,
        /// because it is cast without a type check. The caption may be written back onto that item.
        /// </summary>
        private BIModel ConvertItemInfoToBIModel(BIModel model, string path, object item)
        {
            BIModel bi;
            BILookup lu = null;
            bool isNativeXDO = false;
            bool isNativeXDM = false;

            // A compositeSignature property of ".xdo" or ".xdm" takes priority over the item's own
            // signature when choosing the lookup entry; the first such property found ends the
            // scan.
            if (model.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
            {
                if (item!=null && ((Service_10G.ItemInfo)item).itemProperties!=null)
                foreach (Service_10G.NameValuePair item_nvp in ((Service_10G.ItemInfo)item).itemProperties)
                {
                    if (item_nvp.name == "compositeSignature" && item_nvp.value == ".xdo")
                    {
                        isNativeXDO = true;
                        break;
                    }
                    else if (item_nvp.name == "compositeSignature" && item_nvp.value == ".xdm")
                    {
                        isNativeXDM = true;
                        break;
                    }
                }

                // Picks the first BiLookup entry whose Signature equals the chosen signature; lu
                // stays null when there is no match.
                try
                {
                    if (isNativeXDO)
                    {
                        lu = BiLookup.Where(l => l.Signature.Equals(".xdo")).FirstOrDefault();
                    }
                    else if (isNativeXDM)
                    {
                        lu = BiLookup.Where(l => l.Signature.Equals(".xdm")).FirstOrDefault();
                    }
                    else
                    {
                        lu = BiLookup.Where(l => l.Signature.Equals(((Service_10G.ItemInfo)item).signature)).FirstOrDefault();
                    }
                }
                catch
                {
                    // On any exception in the lookup above, the match is tried again using only
                    // the item's own signature.
                    lu = BiLookup.Where(l => l.Signature.Equals(((Service_10G.ItemInfo)item).signature)).FirstOrDefault();
                }
            }
            else
            {
                // Every non-Version5 model is treated as Service_12C, the same detection as the
                // Version5 branch applied to the other proxy types.
                if (item!= null && ((Service_12C.ItemInfo)item).itemProperties!= null)
                foreach (Service_12C.NameValuePair item_nvp in ((Service_12C.ItemInfo)item).itemProperties)
                {
                    if (item_nvp.name == "compositeSignature" && item_nvp.value == ".xdo")
                    {
                        isNativeXDO = true;
                        break;
                    }
                    else if (item_nvp.name == "compositeSignature" && item_nvp.value == ".xdm")
                    {
                        isNativeXDM = true;
                        break;
                    }
                }

                try
                {
                    if (isNativeXDO)
                    {
                        lu = BiLookup.Where(l => l.Signature.Equals(".xdo")).FirstOrDefault();
                    }
                    else if (isNativeXDM)
                    {
                        lu = BiLookup.Where(l => l.Signature.Equals(".xdm")).FirstOrDefault();
                    }
                    else
                    {
                        lu = BiLookup.Where(l => l.Signature.Equals(((Service_12C.ItemInfo)item).signature)).FirstOrDefault();
                    }
                }
                catch
                {
                    lu = BiLookup.Where(l => l.Signature.Equals(((Service_12C.ItemInfo)item).signature)).FirstOrDefault();
                }
            }

            // An item becomes a node only when a lookup entry was found and names a Type; in every
            // other case the method returns null.
            if (lu != null && !string.IsNullOrEmpty(lu.Type))
            {
                if (model.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
                {
                    Service_10G.ItemInfo it = (Service_10G.ItemInfo)item;
                    // A missing caption is derived from the item path. For example, path "/shared"
                    // and it.path "/shared/Sales/_portal/Q1" split to "/Sales/_portal/Q1", which
                    // becomes "/Sales/Dashboards/Q1" and then "Sales/Dashboards/Q1" after the
                    // leading slashes are trimmed.
                    if (string.IsNullOrEmpty(it.caption))
                    {
                        try
                        {
                            // Splitting removes the parent path wherever it occurs, and the first
                            // non-empty piece is kept; any exception here leaves the caption as it
                            // was.
                            it.caption = it.path.Split(new string[] { path }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                            it.caption = it.caption.Replace("/_portal/", "/Dashboards/").Replace("/_portal", "/Dashboards").TrimStart('\\').TrimStart('/');
                        }
                        catch { }
                    }

                    // Image, Type, child flag and ModelType all come from the lookup entry, and
                    // only the Name comes from the item.
                    bi = new BIModel
                    {
                        Name = it.caption,
                        Image = lu.Image,
                        Type = lu.Type,
                        HasChildren = lu.HasChild,
                        ModelType = lu.ModelType
                    };

                    // In Service_10G items the owner sits under the acl; without it Owner stays
                    // unset and shows as blank in the tooltip.
                    if (it.acl != null && it.acl.owner != null)
                        bi.Owner = it.acl.owner.name;

                    Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, "Main Path: " + path + "/" + it.caption);
                    Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, "Used Path: " + it.path);
                    // Paths keeps the full item path, not the shortened caption, so later calls
                    // can address the item by it.
                    bi.Paths = it.path;
                    bi.CreatedDate = it.created;
                    bi.ModifiedDate = it.lastModified;
                    bi.AccessedDate = it.accessed;
                    // The tooltip has four lines separated by "\r\n": owner, created, modified and
                    // last accessed, each formatted with the default ToString.
                    bi.ToolTip = "Owner: " + bi.Owner + "\r\nCreated Date: " + bi.CreatedDate.ToString() + "\r\nModified Date: " + bi.ModifiedDate.ToString() + "\r\nLast Accessed Date: " + bi.AccessedDate.ToString();

                }
                else
                {
                    // Same construction as the Version5 branch, but the owner is read straight
                    // from the item instead of from an acl.
                    Service_12C.ItemInfo it = (Service_12C.ItemInfo)item;
                    if (string.IsNullOrEmpty(it.caption))
                    {
                        try
                        {
                            it.caption = it.path.Split(new string[] { path }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                            it.caption = it.caption.Replace("/_portal/", "/Dashboards/").Replace("/_portal", "/Dashboards").TrimStart('\\').TrimStart('/');
                        }
                        catch { }
                    }
                    bi = new BIModel
                    {
                        Name = it.caption,
                        Image = lu.Image,
                        Type = lu.Type,
                        HasChildren = lu.HasChild,
                        ModelType = lu.ModelType,
                    };
                    Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, "Main Path: " + path + "/" + it.caption);
                    Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, "Used Path: " + it.path);
                    bi.Paths = it.path;

                    // When the item has no owner, Owner stays unset and the tooltip shows it
                    // blank.
                    if (it != null && it.owner != null)
                        bi.Owner = it.owner.name;

                    bi.CreatedDate = it.created;
                    bi.ModifiedDate = it.lastModified;
                    bi.AccessedDate = it.accessed;
                    bi.ToolTip = "Owner: " + bi.Owner + "\r\nCreated Date: " + bi.CreatedDate.ToString() + "\r\nModified Date: " + bi.ModifiedDate.ToString() + "\r\nLast Accessed Date: " + bi.AccessedDate.ToString();
                }
                // Only the fields set above are filled; anything else on the new BIModel keeps its
                // default value.
                return bi;
            }
            // Reached when no lookup entry matched or the matched entry has an empty Type, so
            // callers must skip null results.
            return null;
        }
    }
}
