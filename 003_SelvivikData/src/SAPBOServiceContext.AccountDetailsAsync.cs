/*
 * Loads the accounts related to one account from an SAP BusinessObjects server: the member users
 * of a group, or the groups of a user. When the model's SDK type is SAP4X, it queries the
 * BIPlatform web service by the account's CUID and reads member or group ids out of the returned
 * XML. Any other SDK type, including none, goes through the biprws REST endpoints using the
 * model's logon token and cookies. Each related id or name is resolved through
 * LoadEACHAccountDetails or ParseSAPUserOrGroup, and every result is appended to one collection.
 * Failures are logged rather than thrown, so callers get whatever was gathered before the error.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Xml;
using BusinessObjects.DSWS;
using BusinessObjects.DSWS.BIPlatform;
using BusinessObjects.DSWS.Session;
using Selvivik.Common;
using Selvivik.Common.Data;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Selvivik.Entities;
using BusinessObjects.DSWS.BIPlatform.Desktop;
using BusinessObjects.DSWS.ReportEngine;
using System.Xml.Serialization;
using System.Threading.Tasks;
using System.Data.Common;

namespace Selvivik.Data
{
    /// <summary>
    /// Sap bo service context.
    /// </summary>
    public partial class SAPBOServiceContext
    {
        /// <summary>
        /// Returns a collection that is never null; on any exception it holds only the child
        /// collections added before the failure. The timeout is multiplied by 1000 for
        /// HttpWebRequest, so it is taken as seconds there; on the SAP4X path it is handed
        /// unchanged to the session connection.
        /// </summary>
        public async Task<OBIEEAccountsCollection> LoadAccountDetailsAsync(BIModel model, OBIEEAccounts account_model, int timeout)
        {
            // Each related account adds one child collection here, so the result is a collection
            // of collections.
            OBIEEAccountsCollection rAccounts = new OBIEEAccountsCollection();

            BusinessObjects.DSWS.BIPlatform.Desktop.InfoObjects infoObjects = null;
            // One settings object is shared by every XmlReader created below, in both paths and
            // for both the outer and inner readers.
            XmlReaderSettings settings = new XmlReaderSettings();
            // Disable resolving DTD references
            settings.XmlResolver = null;
            // Always ProhibitDtd=false. If this option is set, when an xml file contains a Doctype declaration the XmlReader raises an XmlException.
            settings.ProhibitDtd = false;
            // Always DtdProcessing Parse. If this option is set to true, DTD processing is disallowed. When DTD processing is disallowed, if the XML document has a DOCTYPE element, an XmlException is thrown.
            settings.DtdProcessing = DtdProcessing.Parse;
            // Always MaxCharactersFromEntities > 0. When processing untrusted input, you should always limit the number of characters that can be expanded from entities and/or the number of nested entity declarations. This mitigates denial of service attacks based on consuming large amounts of CPU or memory.
            settings.MaxCharactersFromEntities = 1024L;

            // Both catch blocks at the end only log, so no exception leaves this method.
            try
            {
                // ServicePointManager settings are static, so they apply to every HTTP connection
                // in the process and not only to this call.
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                // A server certificate is accepted only when the SSL policy check reports no
                // errors at all.
                ServicePointManager.ServerCertificateValidationCallback = delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == SslPolicyErrors.None; };
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
                int maxServicePointIdleTime = 100;
                // TryParse writes 0 when the value does not parse, so the initial 100 is kept only
                // on success; for example "30" gives 30000 ms on the next line.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxServicePointIdleTime);
                ServicePointManager.MaxServicePointIdleTime = maxServicePointIdleTime * 1000; //in milliseconds

                // A null sdk type or any type other than SAP4X falls through to the REST path.
                if (model.sap_bi_sdk_type != null && model.sap_bi_sdk_type.softwareType == SAPSdkType.SAP4X)
                {
                    CreateSAPSession(model);
                    // If CreateSAPSession leaves wSession null, this branch does nothing and an
                    // empty collection is returned.
                    if (model.wSession != null)
                    {
                        // Setting the timeout is best effort; a failure here is swallowed so the
                        // query still runs.
                        try
                        {
                            if (model.wSession != null)
                            {
                                model.wSession.Connection.TimeOut = timeout;
                            }
                        }
                        catch { }

                        // Only the first service URL is used; an empty array throws, which the
                        // general catch logs.
                        string[] serviceURLS = model.wSession.GetAssociatedServicesURL("BIPlatform");
                        BusinessObjects.DSWS.BIPlatform.BIPlatform biPlatform = BusinessObjects.DSWS.BIPlatform.BIPlatform.GetInstance((Consumer)model.wSession, serviceURLS[0]);
                        // The CUID is trimmed and single quotes are doubled so it stays inside the
                        // quoted literal, e.g. O'B becomes O''B.
                        string query = "query://{select * from CI_SYSTEMOBJECTS  where SI_CUID='" + account_model.Account_Cuid.Trim().Replace("'", "''") + "'}";
                        GetOptions getOptions = new GetOptions();
                        //for huge results having more than 10k records you can ignore below  two lines
                        getOptions.PageSize = 500; //define the page size
                        // PageSize is sent only when its Specified flag is true, as
                        // XmlSerializer-generated proxies require.
                        getOptions.PageSizeSpecified = true;
                        ResponseHolder response = biPlatform.Get(query.ToString(), getOptions);
                        infoObjects = response.InfoObjects;

                        string nodeName = string.Empty;
                        // For a group the returned object lists member user ids under UG:USERIDS;
                        // for every other type, the user's group ids under US:USERGROUPIDS. The
                        // names are upper-case because reader.Name is upper-cased before
                        // comparing.
                        if (account_model.Account_Type == OBIEEAccountType.CatalogGroups)
                        {
                            nodeName = "UG:USERIDS";
                        }
                        else
                        {
                            nodeName = "US:USERGROUPIDS";
                        }

                        // Two result shapes are handled: raw XML elements in Any, or typed
                        // InfoObject entries. Any wins, so InfoObject is read only when Any is
                        // null or empty.
                        if (infoObjects != null &&
                            infoObjects.Any != null &&
                            infoObjects.Any.Count() > 0)
                        {
                            foreach (XmlElement element in infoObjects.Any)
                            {
                                string subnodevalue = string.Empty;
                                // Wrapping the inner XML in one InfoData root gives the reader a
                                // single document element even when the object has several sibling
                                // nodes.
                                string fullXml = ReAlignxml("<InfoData>" + element.InnerXml + "</InfoData>");
                                // Escaping every ampersand lets the reader accept values with bare
                                // ampersands. It also turns existing entities such as "&amp;" into
                                // "&#38;amp;", which is why values read back are unescaped twice
                                // below.
                                fullXml = fullXml.Replace("&", "&#38;");

                                Logger4Net.Write(LogLevel.Debug, "XML while loading accounts data: " + Environment.NewLine);
                                Logger4Net.Write(LogLevel.Debug, fullXml);

                                XmlReader reader = XmlReader.Create(new System.IO.StringReader(fullXml), settings);
                                // Every matching element produces one LoadEACHAccountDetails call,
                                // and the loop ends when the reader reaches EOF.
                                while (!reader.EOF)
                                {
                                    reader.MoveToContent();

                                    if (reader.NodeType == XmlNodeType.Element)
                                    {
                                        if (reader.Name.ToUpper() == nodeName)
                                        {
                                            subnodevalue = reader.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&");
                                            // Here the value goes in the second argument with the
                                            // third empty, whereas the REST user branch fills the
                                            // third instead. The parent account's type string is
                                            // passed along.
                                            Selvivik.Entities.OBIEEAccountsCollection childAccounts = LoadEACHAccountDetails(model, subnodevalue, string.Empty, account_model.Account_Type.ToString(), timeout);
                                            rAccounts.Add(childAccounts);
                                        }
                                    }
                                    reader.Read();
                                }
                            }
                        }
                        else if (infoObjects != null &&
                                 infoObjects.InfoObject != null &&
                                 infoObjects.InfoObject.Count() > 0)
                        {
                            foreach (BusinessObjects.DSWS.BIPlatform.Desktop.InfoObject infoObject in infoObjects.InfoObject.ToList())
                            {
                                string subnodevalue = string.Empty;
                                // In the typed shape each object's CUID is used directly, without
                                // escaping or unescaping.
                                subnodevalue = infoObject.CUID.ToString();
                                Selvivik.Entities.OBIEEAccountsCollection childAccounts = LoadEACHAccountDetails(model, subnodevalue, string.Empty, account_model.Account_Type.ToString(), timeout);
                                rAccounts.Add(childAccounts);
                            }
                        }
                    }
                }
                else
                {
                    CreateSAPSession(model);
                    string ServerName = string.Empty;
                    // Takes the part of the REST URL before "biprws", so prefix + "biprws/logon"
                    // yields prefix and the endpoints below are appended to it. RemoveEmptyEntries
                    // drops an empty leading piece.
                    ServerName = model.SAP_Rest_Url.Split(new string[] { "biprws" },
                                                                StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                    // Users ask for their group list; every other account type is treated as a
                    // group and asks for its users.
                    if (account_model.Account_Type == OBIEEAccountType.Users)
                    {
                        // The account id is trimmed but not URL-encoded.
                        string requestUrl = ServerName + "biprws/users/" + account_model.Account_id.Trim();

                        Logger4Net.Write(LogLevel.Info, "Requesting Url : " + requestUrl);

                        HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(requestUrl);
                        try
                        {
                            // Enum.Parse throws on a name that is not in NetWorkConnectionType;
                            // the catch below logs it and the request goes on without credentials
                            // being set.
                            string urlCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                            NetWorkConnectionType connectionType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), urlCredentialsType);
                            if (connectionType.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
                            {
                                webRequest.Credentials = CredentialCache.DefaultCredentials;
                            }
                            if (connectionType.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
                            {
                                webRequest.Credentials = CredentialCache.DefaultNetworkCredentials;
                            }
                            if (connectionType.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
                            {
                                string userName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                string password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                string domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                webRequest.Credentials = new NetworkCredential(userName, password, domain);
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                        }

                        webRequest.Method = "GET";
                        webRequest.Accept = "*/*";
                        // Seconds to milliseconds, e.g. 60 becomes 60000.
                        webRequest.Timeout = timeout * 1000;
                        webRequest.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                        bool webRequestAutoRedirect = false;
                        // Redirects are followed only when this setting parses to true. Otherwise
                        // AllowAutoRedirect is set to false.
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out webRequestAutoRedirect);
                        webRequest.AllowAutoRedirect = webRequestAutoRedirect;
                        if (webRequestAutoRedirect)
                        {
                            webRequest.AllowAutoRedirect = webRequestAutoRedirect;
                            int webRequestMaxNoOfRedirects = 0;
                            // A failed parse leaves 0, and the setter rejects values of 0 or below
                            // with an exception that ends in the outer catch with an empty result.
                            int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out webRequestMaxNoOfRedirects);
                            webRequest.MaximumAutomaticRedirections = webRequestMaxNoOfRedirects;
                        }
                        bool includeKeepAlive = false;
                        // KeepAlive is false unless the setting parses to true.
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out includeKeepAlive);
                        webRequest.KeepAlive = includeKeepAlive;
                        // The session is carried only by this logon token header and the model's
                        // cookie container, both read after CreateSAPSession.
                        webRequest.Headers.Set("X-SAP-LogonToken", model.SessionId);
                        webRequest.CookieContainer = model.Additional_cookie;
                        // GetResponse throws WebException for error status codes, which the outer
                        // catch logs.
                        HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse();
                        StreamReader sr = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);
                        string xmlstring = sr.ReadToEnd();

                        // The same ampersand escaping as in the SAP4X path is applied before
                        // parsing.
                        xmlstring = xmlstring.Replace("&", "&#38;");
                        Logger4Net.Write(LogLevel.Debug, "XML while loading accounts data: " + Environment.NewLine);
                        Logger4Net.Write(LogLevel.Debug, ReAlignxml(xmlstring));

                        XmlReader reader = XmlReader.Create(new System.IO.StringReader(ReAlignxml(xmlstring)), settings);
                        while (!reader.EOF)
                        {
                            reader.MoveToContent();
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                // ReadOuterXml takes the whole ENTRY element so it can be parsed
                                // again by its own reader, which only looks inside that entry.
                                if (reader.Name.ToUpper() == "ENTRY")
                                {
                                    string innerEntryxml = reader.ReadOuterXml();
                                    XmlReader innerReader = XmlReader.Create(new System.IO.StringReader(ReAlignxml(innerEntryxml)), settings);

                                    while (!innerReader.EOF)
                                    {
                                        innerReader.MoveToContent();
                                        if (innerReader.NodeType == XmlNodeType.Element)
                                        {
                                            if (innerReader.Name.ToUpper() == "ATTR")
                                            {
                                                string AttributeName = string.Empty;
                                                if (innerReader.HasAttributes)
                                                {
                                                    // Convert.ToString turns a missing name attribute
                                                    // into an empty string, which then fails the
                                                    // USERGROUPS test.
                                                    AttributeName = Convert.ToString(innerReader.GetAttribute("name")).Replace("&#38", "&").Replace("&amp;", "&");
                                                    if (AttributeName.ToUpper() == "USERGROUPS")
                                                    {
                                                        string subnodevalue = innerReader.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&");
                                                        // The group list is bracketed and comma separated;
                                                        // "[Admins,Sales]" gives "Admins" and "Sales".
                                                        // Spaces are not trimmed, so "[A, B]" gives "A" and
                                                        // " B".
                                                        string[] split = subnodevalue.Split(new string[] { "[", "]", "," },
                                                                                            StringSplitOptions.RemoveEmptyEntries);
                                                        foreach (string groupname in split)
                                                        {
                                                            // Each group is resolved by name in the third
                                                            // argument, always with the CatalogGroups type.
                                                            Selvivik.Entities.OBIEEAccountsCollection childAccounts = LoadEACHAccountDetails(model, string.Empty, groupname, OBIEEAccountType.CatalogGroups.ToString(), timeout);
                                                            rAccounts.Add(childAccounts);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        innerReader.Read();
                                    }
                                }
                            }
                            reader.Read();
                        }
                    }
                    else
                    {
                        // For a group, the users endpoint returns its members in one response.
                        string requestUrl = ServerName + "biprws/userGroups/" + account_model.Account_id.Trim() + "/users/";

                        Logger4Net.Write(LogLevel.Info, "Requesting Url : " + requestUrl);

                        HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(requestUrl);
                        try
                        {
                            string urlCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                            NetWorkConnectionType connectionType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), urlCredentialsType);
                            if (connectionType.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
                            {
                                webRequest.Credentials = CredentialCache.DefaultCredentials;
                            }
                            if (connectionType.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
                            {
                                webRequest.Credentials = CredentialCache.DefaultNetworkCredentials;
                            }
                            if (connectionType.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
                            {
                                string userName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                string password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                string domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                webRequest.Credentials = new NetworkCredential(userName, password, domain);
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                        }

                        webRequest.Method = "GET";
                        webRequest.Accept = "*/*";
                        webRequest.Timeout = timeout * 1000;
                        webRequest.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                        bool webRequestAutoRedirect = false;
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out webRequestAutoRedirect);
                        webRequest.AllowAutoRedirect = webRequestAutoRedirect;
                        if (webRequestAutoRedirect)
                        {
                            webRequest.AllowAutoRedirect = webRequestAutoRedirect;
                            int webRequestMaxNoOfRedirects = 0;
                            int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out webRequestMaxNoOfRedirects);
                            webRequest.MaximumAutomaticRedirections = webRequestMaxNoOfRedirects;
                        }
                        bool includeKeepAlive = false;
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out includeKeepAlive);
                        webRequest.KeepAlive = includeKeepAlive;
                        webRequest.Headers.Set("X-SAP-LogonToken", model.SessionId);
                        webRequest.CookieContainer = model.Additional_cookie;
                        HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse();
                        StreamReader sr = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);
                        string xmlstring = sr.ReadToEnd();
                        // Unlike the user branch, the raw response goes straight to
                        // ParseSAPUserOrGroup without ampersand escaping, and all parsed accounts
                        // are wrapped in a single child collection.
                        List<OBIEEAccounts> sapAccounts = ParseSAPUserOrGroup(xmlstring, OBIEEAccountType.Users);
                        rAccounts.Add(new OBIEEAccountsCollection(sapAccounts));
                    }
                }
            }
            catch (DSWSException exc1)
            {
                Logger4Net.WriteException(exc1);
                // Each detail is logged in its own try so that a failure in one, such as a null
                // InnerException, does not stop the others.
                try
                {
                    Logger4Net.Write(LogLevel.Error, exc1.CauseMessage);
                }
                catch { }
                try
                {
                    Logger4Net.Write(LogLevel.Error, exc1.StackTrace);
                }
                catch { }
                try
                {
                    Logger4Net.Write(LogLevel.Error, exc1.Message);
                }
                catch { }
                try
                {
                    Logger4Net.Write(LogLevel.Error, exc1.InnerException.ToString());
                }
                catch { }
            }
            catch (Exception exc2)
            {
                // Any other failure, including config, network or parsing errors, is logged and
                // the partial result is still returned.
                Logger4Net.WriteException(exc2);
            }

            return rAccounts;
        }
    }
}
