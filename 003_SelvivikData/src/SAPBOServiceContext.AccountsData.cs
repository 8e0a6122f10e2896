/*
 * Loads user or user-group accounts from a BI server and returns them filtered by a search string
 * and sorted by name. It first sets process-wide ServicePointManager options, then takes one of
 * two paths based on the model's SDK type. For one SDK version it opens a session and queries the
 * BIPlatform web service for system objects, reading each result either from raw XML elements or
 * from typed info objects. For any other type it sends a GET to the REST users or userGroups
 * endpoint with the session's logon token and cookies, and passes the body to ParseSAPUserOrGroup.
 * Errors on either path are logged and swallowed, so the caller gets whatever was collected before
 * the failure, which may be an empty collection.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml;
using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using BusinessObjects.DSWS;
using BusinessObjects.DSWS.BIPlatform;
using BusinessObjects.DSWS.BIPlatform.Desktop;
using InfoObjects = BusinessObjects.DSWS.BIPlatform.InfoObjects;
using BusinessObjects.DSWS.BICatalog;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Selvivik.Data
{
    public partial class SAPBOServiceContext
    {
        /// <summary>
        /// Gets the user or group accounts from the server
        /// </summary>
        public OBIEEAccountsCollection LoadAccountsData(BIModel model, int timeout, OBIEEAccountType acc_search_type, String searchstring)
        {
            // Accumulates accounts from whichever path runs. The search filter at the end is
            // applied to it even after an exception has been caught, so a partial or empty set is
            // still returned.
            var result = new OBIEEAccountsCollection();
            InfoObjects infoObjects = null;

            // These reader settings are shared by every raw XML item on the web-service path. With
            // XmlResolver null, no external resources are resolved. DTDs are parsed, and entity
            // expansion is capped at 1024 characters per document.
            var settings = new XmlReaderSettings();
            settings.XmlResolver = null;
            settings.ProhibitDtd = false;
            settings.DtdProcessing = DtdProcessing.Parse;
            settings.MaxCharactersFromEntities = 1024;

            try
            {
                // ServicePointManager settings are static, so they apply to every HTTP connection
                // the process makes afterwards, not just to this call. The certificate callback
                // accepts a server certificate only when there are no SSL policy errors.
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                ServicePointManager.ServerCertificateValidationCallback =
                    new RemoteCertificateValidationCallback(
                        (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None
                    );
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;

                // The configured idle time is in seconds and is converted to milliseconds, so a
                // setting of 30 becomes 30000.
                int MaxServicePointIdleTime = 100;
                Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out MaxServicePointIdleTime);
                ServicePointManager.MaxServicePointIdleTime = (MaxServicePointIdleTime * 1000);

                // Only SAP_BO_4_2_SP_01 uses the web-service path. A null SDK type or any other
                // value falls through to the REST path.
                if (model.sap_bi_sdk_type != null && model.sap_bi_sdk_type.softwareType == SAPSdkType.SAP_BO_4_2_SP_01)
                {
                    // create service context
                    CreateSAPSession(model);

                    // CreateSAPSession is expected to fill in wSession. If it stays null, nothing
                    // is queried and the result stays empty.
                    if (model.wSession != null)
                    {
                        // Any failure setting the connection timeout is ignored and the query
                        // still runs. Here timeout is assigned unchanged, while the REST path
                        // multiplies it by 1000.
                        try
                        {
                            if (model.wSession != null)
                            {
                                ((Consumer)model.wSession).Connection.TimeOut = timeout;
                            }
                        }
                        catch
                        {
                        }

                        // Hook up the BIPlatform web service to the consumer control.
                        string[] serviceURLMap = model.wSession.GetAssociatedServicesURL("BIPlatform");

                        // Only the first URL returned for BIPlatform is used.
                        BusinessObjects.DSWS.BIPlatform.BIPlatform biplatformService = BusinessObjects.DSWS.BIPlatform.BIPlatform.GetInstance((Consumer)model.wSession, serviceURLMap[0]);

                        // If acc_search_type is neither Users nor CatalogGroups, querystring stays
                        // empty and is still passed to Get.
                        string querystring = string.Empty;
                        if (acc_search_type == OBIEEAccountType.Users)
                        {
                            querystring = "query://{select * from CI_SYSTEMOBJECTS  where SI_Kind='User' }";
                        }

                        if (acc_search_type == OBIEEAccountType.CatalogGroups)
                        {
                            querystring = "query://{select * from CI_SYSTEMOBJECTS  where  SI_PROGID='CrystalEnterprise.UserGroup'}";
                        }

                        // Requests pages of 500 objects. Only this single Get call is made, so no
                        // further pages are requested here.
                        BusinessObjects.DSWS.BIPlatform.GetOptions options = new BusinessObjects.DSWS.BIPlatform.GetOptions();
                        options.PageSize = 500;
                        options.PageSizeSpecified = true;
                        BusinessObjects.DSWS.BIPlatform.ResponseHolder holder = biplatformService.Get(querystring.ToString(), options);

                        infoObjects = holder.InfoObjects;
                        // Results arrive either as untyped XML elements in Any or as typed
                        // InfoObject entries. Any is read first, and InfoObject is read only when
                        // Any has no items.
                        if (infoObjects != null && infoObjects.Any != null && infoObjects.Any.Count() > 0)
                        {
                            foreach (var item in infoObjects.Any)
                            {

                                // The fields are reset for each item so values never carry over.
                                // An element that is absent leaves its field as an empty string.
                                string name = String.Empty;
                                string kind = String.Empty;
                                string description = String.Empty;
                                string cuid = String.Empty;
                                string id = String.Empty;
                                // Wraps the item's inner XML in a single InfoData root so the
                                // reader sees one document with one top-level element.
                                string xmlString = ReAlignxml("<InfoData>" + item.InnerXml + "</InfoData>");

                                // Every ampersand is escaped, including ones already in entities.
                                // For example, "&amp;" becomes "&#38;amp;", the reader turns it
                                // back into "&amp;", and the Replace calls below reduce it to "&".
                                xmlString = xmlString.Replace("&", "&#38;");


                                // The complete XML of every item is logged at Fatal level, so it
                                // is recorded whatever lower levels are filtered out.
                                Logger4Net.Write(LogLevel.Fatal, "XML while loading accounts data: " + Environment.NewLine);
                                Logger4Net.Write(LogLevel.Fatal, xmlString);

                                // A new reader is created for each item, using the shared settings
                                // from above.
                                using (XmlReader reader = XmlReader.Create(new StringReader(xmlString), settings))
                                {
                                    // MoveToContent skips to the next content node. When a
                                    // matching element is found, ReadInnerXml consumes it and
                                    // leaves the reader past its end tag, and Read then advances
                                    // once more. Names are compared upper-cased with their literal
                                    // io prefix.
                                    while (!reader.EOF)
                                    {
                                        reader.MoveToContent();
                                        if ((reader.NodeType == XmlNodeType.Element) && (reader.Name.ToUpper() == "IO:NAME"))
                                        {
                                            name = reader.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&");
                                        }

                                        if ((reader.NodeType == XmlNodeType.Element) && (reader.Name.ToUpper() == "IO:CUID"))
                                        {
                                            cuid = reader.ReadInnerXml();
                                            cuid = cuid.Replace("&#38", "&");
                                            cuid = cuid.Replace("&amp;", "&");
                                        }

                                        if ((reader.NodeType == XmlNodeType.Element) && (reader.Name.ToUpper() == "IO:DESCRIPTION"))
                                        {
                                            description = reader.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&");
                                        }

                                        if ((reader.NodeType == XmlNodeType.Element) && (reader.Name.ToUpper() == "IO:KIND"))
                                        {
                                            kind = reader.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&");
                                        }

                                        if ((reader.NodeType == XmlNodeType.Element) && (reader.Name.ToUpper() == "IO:ID"))
                                        {
                                            id = reader.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&"); ;
                                        }

                                        reader.Read();

                                    }
                                    // Maps the server kind case-insensitively: "User" becomes the
                                    // Users enum name and "UserGroup" becomes CatalogGroups. Any
                                    // other kind is kept exactly as read.
                                    if (kind.ToString().ToUpper() == "USER")
                                    {
                                        kind = OBIEEAccountType.Users.ToString();
                                    }
                                    else if (kind.ToString().ToUpper() == "USERGROUP")
                                    {
                                        kind = OBIEEAccountType.CatalogGroups.ToString();
                                    }
                                    // One account is added per item, even when no element matched
                                    // and every field is empty.
                                    var data = new OBIEEAccounts(name, description, kind, cuid, id);
                                    result.Add(data);

                                }
                            }
                        }
                        else if (infoObjects != null && infoObjects.InfoObject != null && infoObjects.InfoObject.Count() > 0)
                        {
                            // Typed path: the values come straight from the InfoObject properties,
                            // and a null Description becomes an empty string.
                            foreach (var item in infoObjects.InfoObject.ToList())
                            {
                                string name = String.Empty;
                                string kind = String.Empty;
                                string description = String.Empty;
                                string cuid = String.Empty;
                                string id = String.Empty;

                                name = item.Name.ToString();
                                description = item.Description != null ? item.Description.ToString() : String.Empty;
                                cuid = item.CUID.ToString();
                                kind = item.Kind.ToString();
                                id = item.ID.ToString();

                                // Uses the same kind mapping as the raw XML path, so both paths
                                // produce the same kind labels.
                                if (kind.ToString().ToUpper() == "USER")
                                {
                                    kind = OBIEEAccountType.Users.ToString();
                                }
                                else if (kind.ToString().ToUpper() == "USERGROUP")
                                {
                                    kind = OBIEEAccountType.CatalogGroups.ToString();
                                }
                                var data = new OBIEEAccounts(name, description, kind, cuid, id);
                                result.Add(data);

                            }
                        }

                    }
                }
                else
                {
                    // REST path. The session is created first so that SessionId and
                    // Additional_cookie are available for the request headers below.
                    CreateSAPSession(model);
                    String mainResturl = string.Empty;
                    // Keeps the text before the first "biprws" in the configured URL. The endpoint
                    // paths below then re-append "biprws/…", so a URL ending in "/biprws/" yields
                    // a base ending in "/".
                    mainResturl = model.SAP_Rest_Url.Split(new string[] { "biprws" }, StringSplitOptions.RemoveEmptyEntries)
                        .FirstOrDefault();

                    // Users and CatalogGroups are handled by separate checks, and any other
                    // account type sends no request.
                    if (acc_search_type == OBIEEAccountType.Users)
                    {
                        // Get All Users
                        string UserUrl = mainResturl + "biprws/users";
                        Logger4Net.Write(LogLevel.Debug, "Requesting Url : " + UserUrl);
                        var UserRequest = (HttpWebRequest)WebRequest.Create(UserUrl);
                        try
                        {
                            // NetworkCredentialsType must name an enum member, because Enum.Parse
                            // throws otherwise. That exception is caught and logged here, and the
                            // request continues without credentials being set.
                            var networkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                            NetWorkConnectionType cType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), networkCredentialsType);
                            if (cType.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
                                UserRequest.Credentials = CredentialCache.DefaultCredentials;
                            if (cType.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
                                UserRequest.Credentials = CredentialCache.DefaultNetworkCredentials;
                            if (cType.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
                            {
                                //If the NetWorkConnectionType is CustomNetworkCredentials, Read the login information from the config file
                                string user = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                string pass = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                string domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();

                                UserRequest.Credentials = new NetworkCredential(user, pass, domain);
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                        }
                        // timeout is in seconds here and is converted to milliseconds, so 30
                        // becomes 30000.
                        UserRequest.Method = "GET";
                        UserRequest.Accept = "*/*";
                        UserRequest.Timeout = timeout * 1000;
                        UserRequest.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                        
                        bool AllowRedirect = false;
                        // False or an unparsable value turns off following redirects; the redirect
                        // limit is set only when the config says true.
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out AllowRedirect);
                        UserRequest.AllowAutoRedirect = AllowRedirect;
                        
                        if (AllowRedirect)
                        {
                            UserRequest.AllowAutoRedirect = AllowRedirect;
                            int maximumAutomaticRedirection = 0;
                            // A missing or unparsable count leaves 0, which HttpWebRequest rejects
                            // with an ArgumentException. The outer catch then logs it and no users
                            // are loaded.
                            Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out maximumAutomaticRedirection);
                            UserRequest.MaximumAutomaticRedirections = maximumAutomaticRedirection;
                        }

                        // KeepAlive is on only when the setting parses as true.
                        var keepAlive = false;
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out keepAlive);
                        UserRequest.KeepAlive = keepAlive;

                        // The logon token from the session goes in the X-SAP-LogonToken header.
                        // The model's cookie container is reused, so cookies set by the server are
                        // added to it.
                        UserRequest.Headers.Set("X-SAP-LogonToken", model.SessionId);
                        UserRequest.CookieContainer = model.Additional_cookie;
                        // GetResponse throws a WebException for error statuses and timeouts, and
                        // that exception is handled by the outer catch.
                        var UserResponse = (HttpWebResponse)UserRequest.GetResponse();
                        var UserData = new StreamReader(UserResponse.GetResponseStream(), System.Text.Encoding.UTF8);
                        var UserResourceString = UserData.ReadToEnd();

                        // The raw body and the account type are passed to ParseSAPUserOrGroup, and
                        // its result is appended to the accumulated collection.
                        var userResult = ParseSAPUserOrGroup(UserResourceString, OBIEEAccountType.Users);
                        result.Add(new OBIEEAccountsCollection(userResult));
                    }
                    // Repeats the user request steps against the userGroups endpoint, with the
                    // same credential, redirect, keep-alive and token handling.
                    if (acc_search_type == OBIEEAccountType.CatalogGroups)
                    {
                        // Get All Groups
                        string GroupUrl = mainResturl + "biprws/userGroups";
                        Logger4Net.Write(LogLevel.Debug, "Requesting Url : " + GroupUrl);
                        var GroupRequest = (HttpWebRequest)WebRequest.Create(GroupUrl);
                        try
                        {
                            var networkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                            NetWorkConnectionType cType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), networkCredentialsType);
                            if (cType.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
                                GroupRequest.Credentials = CredentialCache.DefaultCredentials;
                            if (cType.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
                                GroupRequest.Credentials = CredentialCache.DefaultNetworkCredentials;
                            if (cType.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
                            {
                                //If the NetWorkConnectionType is CustomNetworkCredentials, Read the login information from the config file
                                string user = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                string pass = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                string domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();

                                GroupRequest.Credentials = new NetworkCredential(user, pass, domain);
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                        }
                        GroupRequest.Method = "GET";
                        GroupRequest.Accept = "*/*";
                        // As on the user path, the timeout in seconds is converted to
                        // milliseconds.
                        GroupRequest.Timeout = timeout * 1000;
                        GroupRequest.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                        
                        bool AllowRedirect = false;
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out AllowRedirect);
                        GroupRequest.AllowAutoRedirect = AllowRedirect;
                        
                        if (AllowRedirect)
                        {
                            GroupRequest.AllowAutoRedirect = AllowRedirect;
                            int maximumAutomaticRedirection = 0;
                            // As on the user path, a count of 0 makes this assignment throw, and
                            // the outer catch logs it.
                            Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out maximumAutomaticRedirection);
                            GroupRequest.MaximumAutomaticRedirections = maximumAutomaticRedirection;
                        }

                        var keepAlive = false;
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out keepAlive);
                        GroupRequest.KeepAlive = keepAlive;

                        GroupRequest.Headers.Set("X-SAP-LogonToken", model.SessionId);
                        GroupRequest.CookieContainer = model.Additional_cookie;
                        // Any error status or timeout here is handled by the outer catch, leaving
                        // the result without groups.
                        var GroupResponse = (HttpWebResponse)GroupRequest.GetResponse();
                        var GroupData = new StreamReader(GroupResponse.GetResponseStream(), System.Text.Encoding.UTF8);
                        var GroupResourceString = GroupData.ReadToEnd();
                        // The groups body is parsed with the CatalogGroups type and appended to
                        // the result.
                        var groupResult = ParseSAPUserOrGroup(GroupResourceString, OBIEEAccountType.CatalogGroups);
                        result.Add(new OBIEEAccountsCollection(groupResult));
                    }
                }
            }
            catch (DSWSException ex)
            {
                // Each detail is logged in its own try, so one failing write cannot stop the
                // others or escape the method. For example, a null InnerException throws inside
                // its own block and is ignored.
                Logger4Net.WriteException(ex);

                try
                {
                    Logger4Net.Write(LogLevel.Error, ex.CauseMessage);
                }
                catch
                { }
                try
                {
                    Logger4Net.Write(LogLevel.Error, ex.StackTrace);
                }
                catch
                { }
                try
                {
                    Logger4Net.Write(LogLevel.Error, ex.Message);
                }
                catch
                { }
                try
                {
                    Logger4Net.Write(LogLevel.Error, ex.InnerException.ToString());
                }
                catch
                { }
            }
            catch (Exception ex)
            {
                // Any other exception is logged and swallowed, and execution falls through to the
                // filtering below.
                Logger4Net.WriteException(ex);
            }

            // A null, empty or "*" search returns every account. Otherwise the trimmed search text
            // is matched case-insensitively as a substring of Account_Name, so " adm " matches
            // both "Administrator" and "SysAdmin".
            if (!string.IsNullOrEmpty(searchstring) && searchstring.Trim() != "*")
            {
                return new OBIEEAccountsCollection((from r in result
                                                    where r.Account_Name.ToLower().Contains(searchstring.Trim().ToLower())
                                                    select r).OrderBy(r => r.Account_Name));
            }
            else
            {
                // Both branches sort by Account_Name using the default string comparer.
                return new OBIEEAccountsCollection((from r in result select r).OrderBy(r => r.Account_Name));
            }
        }
    }
}
