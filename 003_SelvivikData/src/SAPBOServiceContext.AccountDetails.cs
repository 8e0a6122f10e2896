/*
 * Loads the details of one account (a user or a user group) from a BI platform server over one of
 * two transports. The web-service SDK path queries CI_SYSTEMOBJECTS by CUID and reads each result
 * either from raw XML elements or from typed InfoObject entries. The REST path sends a GET to
 * biprws/users/{id} or biprws/userGroups/{id} and hands the body to ParseSAPUserOrGroup. Both
 * paths call CreateSAPSession first and rely on the session, logon token and cookie container it
 * leaves on the model. LoadAccountDetails runs the loader on a worker thread, and
 * CreateSAPSessions builds a session id for each model in turn, stopping at the first failure.
 */
using BusinessObjects.DSWS;
using BusinessObjects.DSWS.BIPlatform;
using BusinessObjects.DSWS.BIPlatform.Desktop;
using InfoObjects = BusinessObjects.DSWS.BIPlatform.InfoObjects;
using InfoObject = BusinessObjects.DSWS.BIPlatform.InfoObject;
using BusinessObjects.DSWS.ReportEngine;
using BusinessObjects.DSWS.Session;
using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using Telerik.Windows.Controls;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Data;

namespace Selvivik.Data
{
    public partial class SAPBOServiceContext
    {
        private static object sysobj = new object();
        /// <summary>
        /// Accepts a server certificate only when the TLS handshake reported no policy errors at
        /// all, meaning no name mismatch, no chain problem and no missing certificate.
        /// </summary>
        private static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Applies the same rule as ValidateServerCertificate: the connection is accepted only when
        /// sslPolicyErrors is None.
        /// </summary>
        private static Boolean ValidateRemoteCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }
        public OBIEEAccountsCollection LoadEACHAccountDetails(BIModel model, string account_model_cuid, string account_model_id, string acc_model_type, int timeout)
        {
            // Created before the try so that every path, including the catch blocks, returns a
            // non-null collection, which may be empty.
            OBIEEAccountsCollection account_models = new OBIEEAccountsCollection();
            InfoObjects objs = null;
            // External references are not resolved because XmlResolver is null. DTDs are parsed,
            // but entity expansion is capped at 1024 characters per document.
            var settings = new XmlReaderSettings();
            settings.XmlResolver = null;
            settings.ProhibitDtd = false;
            settings.DtdProcessing = DtdProcessing.Parse;
            settings.MaxCharactersFromEntities = 1024;
            try
            {
                // ServicePointManager settings are process-wide, so these assignments affect every
                // later HTTP request in the process, not just this call, and they are reapplied on
                // each call.
                System.Net.ServicePointManager.Expect100Continue = false;
                System.Net.ServicePointManager.DefaultConnectionLimit = 48;
                // Installs the same no-policy-errors rule as the static validators, as a lambda on
                // the global callback.
                ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; };
                // Allows TLS 1.0, 1.1 and 1.2 for outgoing connections.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                // The config value is in seconds and is multiplied by 1000 below; "30" gives 30000
                // ms. A non-numeric value leaves 0, because TryParse resets its out argument on
                // failure, so the 100 default does not survive.
                int maximumServicePointIdleTime = 100;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maximumServicePointIdleTime);
                System.Net.ServicePointManager.MaxServicePointIdleTime = maximumServicePointIdleTime * 1000;
                // Only HTTP_URL_BO_SDK takes the SDK path; every other type, and a null
                // sap_bi_sdk_type, falls to the REST path.
                if (model.sap_bi_sdk_type != null && model.sap_bi_sdk_type.softwareType == SAPSdkType.HTTP_URL_BO_SDK)
                {
                    // CreateSAPSession is expected to fill wSession; if it stays null, this branch
                    // adds nothing and an empty collection is returned.
                    CreateSAPSession(model as BIModel);
                    if (model.wSession != null)
                    {
                        // Any failure while setting the connection timeout is ignored, so the
                        // query still runs with the existing timeout. Here the value is passed
                        // unchanged, while the REST path multiplies it by 1000.
                        try
                        {
                            if (model.wSession != null)
                            {
                                model.wSession.Connection.TimeOut = timeout;
                            }
                        }
                        catch
                        {
                        }
                        // Only the first BIPlatform service URL is used. An empty list throws
                        // here, and the outer catch logs it.
                        String[] serverList = model.wSession.GetAssociatedServicesURL("BIPlatform");
                        BIPlatform boPLatform = BIPlatform.GetInstance(model.wSession, serverList[0]);
                        // Query for users and user groups in the enterprise system

                        var query = "query://{select * from CI_SYSTEMOBJECTS  where SI_CUID='" + account_model_cuid.Trim().Replace("'", "''") + "'}";
                        // The CUID in the query above is trimmed and its single quotes are
                        // doubled, so ab'c becomes 'ab''c' inside the literal.
                        BusinessObjects.DSWS.BIPlatform.GetOptions options = new BusinessObjects.DSWS.BIPlatform.GetOptions();
                        // A single Get call is made, so at most one page of up to 500 objects is
                        // read.
                        options.PageSize = 500;
                        options.PageSizeSpecified = true;
                        ResponseHolder response = boPLatform.Get(query.ToString(), options);
                        objs = response.InfoObjects;

                        // Results arrive in one of two shapes. Raw XML in Any takes precedence,
                        // and the typed InfoObject array is read only when Any is null or empty.
                        if (objs != null && objs.Any != null && objs.Any.Count() > 0)
                        {
                            foreach (XmlElement element in objs.Any)
                            {
                                string account_model_name = string.Empty;
                                string account_model_kind = string.Empty;
                                string account_model_description = string.Empty;
                                string account_model_cuid1 = string.Empty;
                                string account_model_id1 = string.Empty;
                                // The element's children are wrapped in one InfoData root so the
                                // reader sees a single well-formed document.
                                string xml = ReAlignxml("<InfoData>" + element.InnerXml + "</InfoData>");
                                // Every ampersand is escaped so that bare & characters in values
                                // do not stop parsing. ReadInnerXml returns markup, so the Replace
                                // calls in the loop turn escaped ampersands back into a plain &.
                                xml = xml.Replace("&", "&#38;");
                                // Logs the whole prepared XML at Debug level before parsing.
                                Logger4Net.Write(LogLevel.Debug, "XML while loading each accounts data: " + Environment.NewLine);
                                Logger4Net.Write(LogLevel.Debug, xml);
                                XmlReader xmlreader = XmlReader.Create(new StringReader(xml), settings);
                                // Walks every node. Names are compared upper-cased, so io:name and
                                // IO:Name both match. If a tag occurs more than once, the last
                                // value wins, and a tag that never appears leaves its field as an
                                // empty string.
                                while (!xmlreader.EOF)
                                {
                                    xmlreader.MoveToContent();
                                    if (xmlreader.NodeType == XmlNodeType.Element && xmlreader.Name.ToUpper() == "IO:NAME")
                                    {
                                        account_model_name = xmlreader.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&");
                                    }
                                    if (xmlreader.NodeType == XmlNodeType.Element && xmlreader.Name.ToUpper() == "IO:CUID")
                                    {
                                        account_model_cuid1 = xmlreader.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&");
                                    }
                                    if (xmlreader.NodeType == XmlNodeType.Element && xmlreader.Name.ToUpper() == "IO:DESCRIPTION")
                                    {
                                        account_model_description = xmlreader.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&");
                                    }
                                    if (xmlreader.NodeType == XmlNodeType.Element && xmlreader.Name.ToUpper() == "IO:KIND")
                                    {
                                        account_model_kind = xmlreader.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&");
                                    }
                                    if (xmlreader.NodeType == XmlNodeType.Element && xmlreader.Name.ToUpper() == "IO:ID")
                                    {
                                        account_model_id1 = xmlreader.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&");
                                    }
                                    xmlreader.Read();
                                }
                                // Maps the platform kind to an account type name: "User" becomes
                                // "Users" and "UserGroup" becomes "CatalogGroups". Any other kind
                                // is kept exactly as returned.
                                if (account_model_kind.ToString().ToUpper() == "USER")
                                {
                                    account_model_kind = OBIEEAccountType.Users.ToString();
                                }
                                else if (account_model_kind.ToString().ToUpper() == "USERGROUP")
                                {
                                    account_model_kind = OBIEEAccountType.CatalogGroups.ToString();
                                }
                                // Adds one account per XML element, with the fields in the order
                                // name, description, kind, CUID, id.
                                account_models.Add(new OBIEEAccounts(account_model_name, account_model_description, account_model_kind, account_model_cuid1, account_model_id1));
                            }
                        }
                        else if (objs != null && objs.InfoObject != null && objs.InfoObject.Count() > 0)
                        {
                            // Reads the typed objects directly. Only Description is checked for
                            // null; Name, CUID, Kind and ID are converted with ToString as they
                            // are.
                            foreach (InfoObject infoObject in objs.InfoObject.ToList())
                            {
                                string account_model_name = string.Empty;
                                string account_model_kind = string.Empty;
                                string account_model_description = string.Empty;
                                string account_model_cuid1 = string.Empty;
                                string account_model_id1 = string.Empty;

                                account_model_name = infoObject.Name.ToString();
                                account_model_description = infoObject.Description != null ? infoObject.Description.ToString() : string.Empty;
                                account_model_cuid1 = infoObject.CUID.ToString();
                                account_model_kind = infoObject.Kind.ToString();
                                account_model_id1 = infoObject.ID.ToString();
                                // Uses the same kind mapping as the XML branch, so both result
                                // shapes produce identical type names.
                                if (account_model_kind.ToString().ToUpper() == "USER")
                                {
                                    account_model_kind = OBIEEAccountType.Users.ToString();
                                }
                                else if (account_model_kind.ToString().ToUpper() == "USERGROUP")
                                {
                                    account_model_kind = OBIEEAccountType.CatalogGroups.ToString();
                                }
                                OBIEEAccounts account_model = new OBIEEAccounts(account_model_name, account_model_description, account_model_kind, account_model_cuid1, account_model_id1);
                                account_models.Add(account_model);
                            }
                        }
                    }
                }
                else
                {
                    // For the REST path, CreateSAPSession must supply SAP_Rest_Url, SessionId and
                    // Additional_cookie, because all three are read below.
                    CreateSAPSession(model as BIModel);
                    string Uri = string.Empty;
                    // Splits the REST URL at "biprws" and keeps the first non-empty piece as the
                    // base. A URL of the form base + "biprws/" yields base, which must end with a
                    // slash for the endpoint built below to be valid.
                    Uri = model.SAP_Rest_Url.Split(new[] { "biprws" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                    // Compares against the enum name as a string. Any type other than Users,
                    // including CatalogGroups, is sent to the userGroups endpoint.
                    if (acc_model_type == OBIEEAccountType.Users.ToString())
                    {
                        string Url = Uri + "biprws/users/" + account_model_id.Trim();
                        Logger4Net.Write(LogLevel.Info, "Requesting Url : " + Url);
                        HttpWebRequest webRequest = (HttpWebRequest)HttpWebRequest.Create(Url);
                        try
                        {
                            // Credentials are chosen from config. If the name is not a
                            // NetWorkConnectionType, Enum.Parse throws, the exception is logged,
                            // and the request continues without credentials set here.
                            var netWorkConnectionType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                            NetWorkConnectionType interactionTypes = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), netWorkConnectionType);
                            if (interactionTypes.ToString() == "DefaultCredentials")
                            {
                                //System.Net.CredentialCache.DefaultCredentials implements ICredentials, 
                                //suitable for Windows Challenge/Response,Kerberos or NTLM authentication
                                webRequest.Credentials = (ICredentials)System.Net.CredentialCache.DefaultCredentials;
                            }
                            if (interactionTypes.ToString() == "DefaultNetworkCredentials")
                            {
                                //Default Client Network credential
                                webRequest.Credentials = (ICredentials)CredentialCache.DefaultNetworkCredentials;
                            }
                            if (interactionTypes.ToString() == "CustomNetworkCredentials")
                            {
                                //custom client network credential
                                var UserName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                var Password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                var Domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                webRequest.Credentials = new NetworkCredential(UserName, Password, Domain);
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                        }
                        // The timeout argument is in seconds here; 30 becomes 30000 ms.
                        webRequest.Method = "GET";
                        webRequest.Accept = "*/*";
                        webRequest.Timeout = timeout * 1000;
                        webRequest.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                        var IncludeAutoRedirect = false;
                        // A missing or non-boolean setting parses as false, so redirects are not
                        // followed.
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out IncludeAutoRedirect);
                        webRequest.AllowAutoRedirect = IncludeAutoRedirect;
                        if (IncludeAutoRedirect)
                        {
                            //Get or Set the value that indicatesif want to follow redirection responses from internet resource
                            webRequest.AllowAutoRedirect = IncludeAutoRedirect;
                            var MaxAutomaticRedirections = 0;
                            // A non-numeric value leaves 0. HttpWebRequest rejects values of zero
                            // or less with an ArgumentException, which the outer catch logs, so
                            // the method then returns an empty collection.
                            int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out MaxAutomaticRedirections);
                            //Maximum number of redirections that the request will follow
                            webRequest.MaximumAutomaticRedirections = MaxAutomaticRedirections;
                        }
                        //Default is false
                        var KeepAlive = false;
                        //Gets or sets a value that indicates whether to make a persistent connection to the Internet resource
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out KeepAlive);
                        // Keep-alive is off unless config says "true".
                        webRequest.KeepAlive = KeepAlive;
                        // The session's logon token authenticates the REST call, and the model's
                        // cookie container is shared so cookies set during session creation are
                        // sent as well.
                        webRequest.Headers.Set("X-SAP-LogonToken", model.SessionId);
                        webRequest.CookieContainer = model.Additional_cookie;
                        // GetResponse throws a WebException for non-success status codes, which
                        // the outer catch logs.
                        HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse();
                        StreamReader readStream = new StreamReader(webResponse.GetResponseStream(), Encoding.UTF8);
                        var FiledResult = readStream.ReadToEnd();

                        //Parsing result to get the user
                        var obieeuserLookupModels = new List<OBIEEAccounts>();
                        // ParseSAPUserOrGroup tags each parsed account with the Users type. The
                        // list is then wrapped in a new OBIEEAccountsCollection and passed to Add.
                        obieeuserLookupModels = ParseSAPUserOrGroup(FiledResult, OBIEEAccountType.Users);
                        account_models.Add(new OBIEEAccountsCollection(obieeuserLookupModels));
                    }
                    else
                    {
                        // Mirrors the users branch step for step, but calls the userGroups
                        // endpoint and tags the parsed accounts as CatalogGroups.
                        string Url = Uri + "biprws/userGroups/" + account_model_id.Trim();
                        Logger4Net.Write(LogLevel.Info, "Requesting Url : " + Url);
                        HttpWebRequest webRequest = (HttpWebRequest)HttpWebRequest.Create(Url);
                        try
                        {
                            var netWorkConnectionType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                            NetWorkConnectionType interactionTypes = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), netWorkConnectionType);
                            if (interactionTypes.ToString() == "DefaultCredentials")
                            {
                                //System.Net.CredentialCache.DefaultCredentials implements ICredentials, 
                                //suitable for Windows Challenge/Response,Kerberos or NTLM authentication
                                webRequest.Credentials = (ICredentials)System.Net.CredentialCache.DefaultCredentials;
                            }
                            if (interactionTypes.ToString() == "DefaultNetworkCredentials")
                            {
                                //Default Client Network credential
                                webRequest.Credentials = (ICredentials)CredentialCache.DefaultNetworkCredentials;
                            }
                            if (interactionTypes.ToString() == "CustomNetworkCredentials")
                            {
                                //custom client network credential
                                var UserName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                var Password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                var Domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                webRequest.Credentials = new NetworkCredential(UserName, Password, Domain);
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
                        var IncludeAutoRedirect = false;
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out IncludeAutoRedirect);
                        webRequest.AllowAutoRedirect = IncludeAutoRedirect;
                        if (IncludeAutoRedirect)
                        {
                            //Get or Set the value that indicatesif want to follow redirection responses from internet resource
                            webRequest.AllowAutoRedirect = IncludeAutoRedirect;
                            var MaxAutomaticRedirections = 0;
                            int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out MaxAutomaticRedirections);
                            //Maximum number of redirections that the request will follow
                            webRequest.MaximumAutomaticRedirections = MaxAutomaticRedirections;
                        }
                        //Default is false
                        var KeepAlive = false;
                        //Gets or sets a value that indicates whether to make a persistent connection to the Internet resource
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out KeepAlive);
                        webRequest.KeepAlive = KeepAlive;
                        webRequest.Headers.Set("X-SAP-LogonToken", model.SessionId);
                        webRequest.CookieContainer = model.Additional_cookie;
                        HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse();
                        StreamReader readStream = new StreamReader(webResponse.GetResponseStream(), Encoding.UTF8);
                        var FiledResult = readStream.ReadToEnd();

                        //Parsing result to get the group
                        var obieeuserLookupModels = new List<OBIEEAccounts>();
                        obieeuserLookupModels = ParseSAPUserOrGroup(FiledResult, OBIEEAccountType.CatalogGroups);
                        // The group results are wrapped and added in the same way as the user
                        // results.
                        account_models.Add(new OBIEEAccountsCollection(obieeuserLookupModels));
                    }
                }
            }
            catch (DSWSException ex)
            {
                // Each detail is logged in its own try so that one failure does not skip the rest;
                // for example, a null InnerException throws on ToString and is swallowed.
                Logger4Net.WriteException(ex);
                try
                {
                    Logger4Net.Write(LogLevel.Error, ex.CauseMessage);
                }
                catch { }
                try
                {
                    Logger4Net.Write(LogLevel.Error, ex.StackTrace);
                }
                catch { }
                try
                {
                    Logger4Net.Write(LogLevel.Error, ex.Message);
                }
                catch { }
                try
                {
                    Logger4Net.Write(LogLevel.Error, ex.InnerException.ToString());
                }
                catch { }
            }
            catch (Exception ex)
            {
                // All other errors, from session creation, configuration lookup or the HTTP call,
                // are logged and swallowed, so callers get whatever was collected before the
                // failure.
                Logger4Net.WriteException(ex);
            }
            return account_models;
        }
        public async Task<OBIEEAccountsCollection> LoadAccountDetails(Entities.BIModel model, OBIEEAccounts account_model, int timeout)
        {
            // Runs the synchronous loader on a thread-pool thread so the caller's thread is not
            // blocked during the network calls. The account type is passed as its enum name, which
            // the REST branch compares against Users.
            return await Task.Run(delegate ()
            {
                return LoadEACHAccountDetails(model, account_model.Account_Cuid, account_model.Account_id, account_model.Account_Type.ToString(), timeout);
            });
        }

        /// <summary>
        /// Returns true for a null or empty list. Models are processed one at a time, in list
        /// order, each waiting for the previous one to finish.
        /// </summary>
        public async Task<Boolean> CreateSAPSessions(List<BIModel> biModels)
        {
            bool retValue = true;
            if (biModels == null || biModels.Count == 0)
            {
                return retValue;
            }
            foreach (var user in biModels)
            {
                // CreateSessionId runs on a worker thread, and its result is stored on the model
                // before the next model is started.
                user.SessionId = await Task.Run(delegate ()
                {
                    return CreateSessionId(user);
                });
                // A null or empty session id counts as failure: the method reports it, returns
                // false, and leaves any remaining models without a new session.
                if (string.IsNullOrEmpty(user.SessionId))
                {
                    // The brace-less if covers only the Alert call, so the alert is skipped on a
                    // server, while the warning log, the false result and the break happen in
                    // every case.
                    if (!Selvivik.Common.GlobalSharedData.Instance.IsServer)
                    Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters
                    {
                        Content = new TextBlock
                        {
                            MaxWidth = 350,
                            TextWrapping = TextWrapping.Wrap,
                            Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV365").ToString()
                        },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    // The same coded message shown in the alert is written to the log at Warn
                    // level.
                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV365").ToString());
                    retValue = false;
                    break;
                }
            }
            // Returns true only when every model received a non-empty session id.
            return retValue;
        }
    }
}
