/*
 * Looks up SAP BusinessObjects repository objects by identifier and returns one text field: the
 * object's name or path, its CUID, or a value picked from a custom property list. GetReportPath
 * and the public GetInfoObjectCUID call CreateSAPSession and then take one of two routes, chosen
 * by model.sap_bi_sdk_type. On the web services route the result is either raw XML, which is
 * scanned with an XmlReader, or a typed InfoObject array. On the REST route a GET against the
 * biprws infostore returns a body that goes to ParseSAPObjects. The private GetInfoObjectCUID
 * follows only the web services route, with a session its caller supplies, and each of these three
 * methods rewrites process-wide ServicePointManager settings first and turns an exception that
 * reaches its outer catch into a logged empty string.
 */
using BusinessObjects.DSWS;
using BusinessObjects.DSWS.BICatalog;
using BusinessObjects.DSWS.BIPlatform;
using BusinessObjects.DSWS.Session;
using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using System.IO;

namespace Selvivik.Data
{
    public partial class SAPBOServiceContext
    {
        /// <summary>
        /// Returns the name found for the given CUID. On the web services route it is taken from
        /// the first IO:NAME element or from the first typed InfoObject; on the REST route it is
        /// the Paths of the first object parsed from the response. An empty string means no match
        /// was found or an exception was caught below.
        /// </summary>
        public string GetReportPath(BIModel model, string CUID)
        {
            string reportPath = string.Empty;
            BusinessObjects.DSWS.BIPlatform.Desktop.InfoObjects infoObjects = null;
            // DTDs are parsed, but external resources are not resolved and entity expansion is
            // capped at 1024 characters. DtdProcessing is assigned after the older ProhibitDtd
            // flag, so its Parse value is the one that holds.
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.XmlResolver = null;
            settings.ProhibitDtd = false;
            settings.DtdProcessing = DtdProcessing.Parse;
            settings.MaxCharactersFromEntities = 1024;
            int commonTimeOut = 0;
            // int.TryParse writes 0 when the setting does not parse. The same number is passed
            // unscaled to the session connection below, and multiplied by 1000 for
            // HttpWebRequest.Timeout, which is in milliseconds: 120 becomes 120000.
            int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out commonTimeOut);

            try
            {
                // These ServicePointManager members are static, so they apply to every later HTTP
                // request in the process and are reassigned on each call. The certificate callback
                // accepts a server only when no SSL policy error was reported, and up to 48
                // connections per endpoint are allowed.
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                ServicePointManager.ServerCertificateValidationCallback = delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == SslPolicyErrors.None; };
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
                int MaxServicePointIdleTime = 100;
                // The 100 assigned above does not survive an unparsable setting, because
                // int.TryParse overwrites its out argument with 0 on failure.
                int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out MaxServicePointIdleTime);
                // The setting is taken as seconds and turned into milliseconds, so 100 becomes
                // 100000.
                ServicePointManager.MaxServicePointIdleTime = MaxServicePointIdleTime * 1000;               
                
                // A null sdk type, or any type other than REST_TO_SOAP, takes the REST route in
                // the else branch.
                if (model.sap_bi_sdk_type != null && model.sap_bi_sdk_type.softwareType == SAPSdkType.REST_TO_SOAP)
                {
                    // This route depends on model.wSession after the call; if it is still null,
                    // nothing is queried and the method returns an empty string.
                    CreateSAPSession(model);

                    if (model.wSession != null)
                    {
                        // A failure while setting the timeout is swallowed, so the lookup goes on
                        // with whatever timeout the connection already had.
                        try
                        {
                            if (model.wSession != null)
                            {
                                model.wSession.Connection.TimeOut = commonTimeOut;
                            }
                        }
                        catch { }

                        // Only the first returned URL is used. An empty array throws here, and the
                        // general catch turns that into an empty result.
                        string[] urls = model.wSession.GetAssociatedServicesURL("BIPlatform");
                        BusinessObjects.DSWS.BIPlatform.BIPlatform biplatform = BusinessObjects.DSWS.BIPlatform.BIPlatform.GetInstance(model.wSession, urls[0]);

                        // A null CUID becomes empty, and apostrophes are removed so the value
                        // cannot close the quoted literal early. For example, Ab'12 is sent as
                        // si_cuid='Ab12'.
                        string queryCUID = "query://{select * from CI_INFOObjects where si_cuid='" + (CUID ?? string.Empty).Replace("'", string.Empty) + "'}";
                        BusinessObjects.DSWS.BIPlatform.GetOptions Options1 = new BusinessObjects.DSWS.BIPlatform.GetOptions();
                        // Up to 500 objects may come back in one page, but only the first is read
                        // below.
                        Options1.PageSize = 500;
                        Options1.PageSizeSpecified = true;
                        BusinessObjects.DSWS.BIPlatform.ResponseHolder holder1 = biplatform.Get(queryCUID.ToString(), Options1);
                        infoObjects = (BusinessObjects.DSWS.BIPlatform.Desktop.InfoObjects)holder1.InfoObjects;

                        string strxml = string.Empty;
                        string parentCUID = string.Empty;

                        // The response holds either untyped XML in Any or typed objects in
                        // InfoObject. The XML shape is tried first, and if both are empty,
                        // reportPath stays empty.
                        if (infoObjects != null && infoObjects.Any != null && infoObjects.Any.Count() > 0)
                        {
                            // Wrapping the inner XML of the first element in InfoData gives it a
                            // single root, so that several sibling elements can be read as one
                            // document.
                            strxml = ReAlignxml("<InfoData>" + infoObjects.Any[0].InnerXml + "</InfoData>");
                            // Every ampersand that does not start an entity becomes a character
                            // reference, so the reader below cannot fail on a bare ampersand. For
                            // example, "A & B" becomes "A &#38; B", while "A &amp; B" is kept; the
                            // reader yields "A & B" for both, and the Replace after ReadInnerXml
                            // turns the "&amp;" it writes back into "&".
                            strxml = EscapeBareAmpersands(strxml);
                            // The full XML is logged at Debug level, so every field of the object
                            // reaches the log when that level is on.
                            Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, "xml While Parsing SAP Report Path : " + Environment.NewLine);
                            Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, strxml);

                            XmlReader textReader = XmlReader.Create(new StringReader(strxml), settings);
                            // MoveToContent skips whitespace, comments and similar nodes; a
                            // matching element is read and the loop stops, and any other node is
                            // stepped over by Read until EOF ends the loop.
                            while (textReader.EOF == false)
                            {
                                textReader.MoveToContent();
                                // The upper-casing makes the match case-insensitive. Name includes
                                // the prefix, so io:name and IO:Name both match, but the same
                                // local name under another prefix does not.
                                if (textReader.NodeType == XmlNodeType.Element && textReader.Name.ToUpper() == "IO:NAME")
                                {
                                    // ReadInnerXml returns markup, so entity text survives reading
                                    // and has to be undone by hand. The first Replace handles a
                                    // "&#38" that is still present, and the second handles the
                                    // "&amp;" that is left after the parse shown above.
                                    reportPath = textReader.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&");
                                    // ReadInnerXml has already moved the reader past the element,
                                    // so stopping here keeps the first match only.
                                    break;
                                }
                                textReader.Read();
                            }

                            // A second reader starts again from the top, so PARENTCUID is found
                            // whether it comes before or after NAME in the XML.
                            XmlReader textReader1 = XmlReader.Create(new StringReader(strxml), settings);
                            while (textReader1.EOF == false)
                            {
                                textReader1.MoveToContent();
                                if (textReader1.NodeType == XmlNodeType.Element && textReader1.Name.ToUpper() == "IO:PARENTCUID")
                                {
                                    parentCUID = textReader1.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&");
                                    break;
                                }
                                textReader1.Read();
                            }
                        }
                        else if (infoObjects != null && infoObjects.InfoObject != null && infoObjects.InfoObject.Count() > 0)
                        {
                            reportPath = infoObjects.InfoObject[0].Name.ToString();
                            string pCUID = infoObjects.InfoObject[0].ParentCUID.ToString();
                        }
                    }
                }
                else
                {
                    CreateSAPSession(model);
                    string serverName = string.Empty;

                    // The part of SAP_Rest_Url before the first "biprws" is kept. A URL ending in
                    // /biprws/ therefore yields its prefix, which ends in a slash, so the appended
                    // path below starts directly after it.
                    serverName = model.SAP_Rest_Url.Split(new string[] { "biprws" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                    // The CUID is appended without escaping: for CUID Ab12 the request goes to the
                    // prefix followed by biprws/infostore/cuid_Ab12.
                    string ssoobjectUrl = serverName + "biprws/infostore/cuid_" + CUID;

                    Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Info, "Requesting Url : " + ssoobjectUrl);
                    HttpWebRequest objRequest = (HttpWebRequest)System.Net.WebRequest.Create(ssoobjectUrl);

                    try
                    {
                        string networkCredentialsType = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                        // Enum.Parse throws when the configured name is not a member; the catch
                        // below only logs this, so the request is sent without credentials set
                        // here. The three comparisons test distinct names, so at most one of them
                        // assigns Credentials.
                        var nct = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), networkCredentialsType);
                        if (nct.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
                            objRequest.Credentials = System.Net.CredentialCache.DefaultCredentials;
                        if (nct.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
                            objRequest.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                        if (nct.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
                        {
                            // User name, password and domain are read from configuration for each
                            // request.
                            string userName = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                            string password = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                            string domain = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                            objRequest.Credentials = new NetworkCredential(userName, password, domain);
                        }
                    }
                    catch (Exception ex)
                    {
                        Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                    }

                    objRequest.Method = "GET";
                    objRequest.Accept = "*/*";
                    objRequest.Timeout = commonTimeOut * 1000; // To get the Timeout Error before the Browser Gets idle.;
                    objRequest.UserAgent = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                    bool bAutoRedirect = false;
                    // bool.TryParse yields false for a missing or unparsable value, which disables
                    // redirects.
                    bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out bAutoRedirect);
                    objRequest.AllowAutoRedirect = bAutoRedirect;
                    if (bAutoRedirect)
                    {
                        objRequest.AllowAutoRedirect = bAutoRedirect;
                        int iMaxNoOfRedirects = 0;
                        // Only when redirects are on is the redirect limit taken from
                        // configuration; int.TryParse gives 0 for an unparsable value.
                        int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out iMaxNoOfRedirects);
                        objRequest.MaximumAutomaticRedirections = iMaxNoOfRedirects;
                    }
                    bool bKeepAlive = false;
                    bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out bKeepAlive);
                    objRequest.KeepAlive = bKeepAlive;
                    // The logon token and cookie container come from the model; the
                    // session-creation call above is expected to have filled them.
                    objRequest.Headers.Set("X-SAP-LogonToken", model.SessionId);
                    objRequest.CookieContainer = model.Additional_cookie;

                    string temp;
                    // Both using blocks dispose the response and reader even if reading fails. A
                    // non-success HTTP status makes GetResponse throw a WebException, which the
                    // general catch turns into an empty result.
                    using (HttpWebResponse objResponse = (HttpWebResponse)objRequest.GetResponse())
                    using (var sr = new System.IO.StreamReader(objResponse.GetResponseStream(), Encoding.UTF8))
                    {
                        temp = sr.ReadToEnd();
                    }
                    // Only the first parsed object is used. An empty list makes model13 null, and
                    // the exception this raises on the next line is caught below, so the method
                    // returns an empty string.
                    List<BIModel> pagecollection = ParseSAPObjects(temp);
                    BIModel model13 = pagecollection.FirstOrDefault();
                    reportPath = model13.Paths.ToString();
                }
            }
            catch (BusinessObjects.DSWS.DSWSException ex)
            {
                reportPath = string.Empty;
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                try { Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, ex.CauseMessage); }
                catch { }
                try { Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, ex.StackTrace); }
                catch { }
                try { Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, ex.Message); }
                catch { }
                try { Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, ex.InnerException.ToString()); }
                catch { }
            }
            catch (Exception ex)
            {
                reportPath = string.Empty;
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
            return reportPath;
        }

        /// <summary>
        /// Searches customProperties.Items from startPos through endPos inclusive and returns the
        /// first match. With a null nameID, a CustomRelation returns its Items; otherwise a typed
        /// property whose nameID equals nameID returns its boxed Value, and a nested
        /// CustomProperties returns its Items without searching inside them. Returns null when
        /// nothing matches, including when Items is empty: the size is then 0, endPos becomes -1
        /// and the loop does not run.
        /// </summary>
        public object getGenericInfoObject(BusinessObjects.DSWS.BIPlatform.Desktop.CustomProperties customProperties, string nameID, int startPos = 0, int endPos = 0)
        {
            int size = customProperties.Items.Length;
            // An endPos of 0 or out of range means the last index. With 5 items, endPos 0 becomes
            // 4, endPos 3 stays 3 and endPos 7 becomes 4, so 0 cannot stand for a range that ends
            // at the first item.
            endPos = endPos != 0 && endPos < size ? endPos : size - 1;
            for (int i = startPos; i <= endPos; i++)
            { //if startpos and endpos are same, then only one loop is executed
                object item = customProperties.Items[i];
                // This check comes first and applies only to a null nameID; with a non-null nameID
                // a CustomRelation matches none of the branches and is skipped.
                if (nameID == null && item is BusinessObjects.DSWS.BIPlatform.Desktop.CustomRelation)
                {
                    return (object[])((BusinessObjects.DSWS.BIPlatform.Desktop.CustomRelation)item).Items;
                }
                else if (item is BusinessObjects.DSWS.BIPlatform.Desktop.CustomPropertiesDouble)
                {
                    // Equality is ordinal string comparison, so names must match exactly,
                    // including case.
                    if (((BusinessObjects.DSWS.BIPlatform.Desktop.CustomPropertiesDouble)item).nameID == nameID)
                        return ((BusinessObjects.DSWS.BIPlatform.Desktop.CustomPropertiesDouble)item).Value;
                }
                else if (item is BusinessObjects.DSWS.BIPlatform.Desktop.CustomPropertiesString)
                {
                    if (((BusinessObjects.DSWS.BIPlatform.Desktop.CustomPropertiesString)item).nameID == nameID)
                        return ((BusinessObjects.DSWS.BIPlatform.Desktop.CustomPropertiesString)item).Value;
                }
                else if (item is BusinessObjects.DSWS.BIPlatform.Desktop.CustomProperties)
                {
                    if (((BusinessObjects.DSWS.BIPlatform.Desktop.CustomProperties)item).nameID == nameID)
                        return (object[])((BusinessObjects.DSWS.BIPlatform.Desktop.CustomProperties)item).Items;
                }
                else if (item is BusinessObjects.DSWS.BIPlatform.Desktop.CustomPropertiesBool)
                {
                    if (((BusinessObjects.DSWS.BIPlatform.Desktop.CustomPropertiesBool)item).nameID == nameID)
                        return ((BusinessObjects.DSWS.BIPlatform.Desktop.CustomPropertiesBool)item).Value;
                }
                else if (item is BusinessObjects.DSWS.BIPlatform.Desktop.CustomPropertiesDate)
                {
                    if (((BusinessObjects.DSWS.BIPlatform.Desktop.CustomPropertiesDate)item).nameID == nameID)
                        return ((BusinessObjects.DSWS.BIPlatform.Desktop.CustomPropertiesDate)item).Value;
                }
                else if (item is BusinessObjects.DSWS.BIPlatform.Desktop.CustomPropertiesInteger)
                {
                    if (((BusinessObjects.DSWS.BIPlatform.Desktop.CustomPropertiesInteger)item).nameID == nameID)
                        return ((BusinessObjects.DSWS.BIPlatform.Desktop.CustomPropertiesInteger)item).Value;
                }

                // The loop is driven by i alone, so this increment does not change which items are
                // visited.
                startPos++;
            }
            return null;
        }

        public string GetInfoObjectCUID(BIModel model, string UID)
        {
            string dataSourceCUID = string.Empty;
            BusinessObjects.DSWS.BIPlatform.Desktop.InfoObjects infoObjects = null;
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.XmlResolver = null;
            settings.ProhibitDtd = false;
            settings.DtdProcessing = DtdProcessing.Parse;
            settings.MaxCharactersFromEntities = 1024;

            try
            {
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                ServicePointManager.ServerCertificateValidationCallback = delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == SslPolicyErrors.None; };
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
                int MaxServicePointIdleTime = 100;
                int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out MaxServicePointIdleTime);
                ServicePointManager.MaxServicePointIdleTime = MaxServicePointIdleTime * 1000;
                int commonTimeOut = 0;
                int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out commonTimeOut);

                if (model.sap_bi_sdk_type != null && model.sap_bi_sdk_type.softwareType == SAPSdkType.REST_TO_SOAP)
                {
                    CreateSAPSession(model);
                    if (model.wSession != null)
                    {
                        try
                        {
                            if (model.wSession != null)
                            {
                                model.wSession.Connection.TimeOut = commonTimeOut;
                            }
                        }
                        catch { }
                        string[] urls = model.wSession.GetAssociatedServicesURL("BIPlatform");
                        BusinessObjects.DSWS.BIPlatform.BIPlatform biplatform = BusinessObjects.DSWS.BIPlatform.BIPlatform.GetInstance(model.wSession, urls[0]);

                        string[] urls1 = model.wSession.GetAssociatedServicesURL("BICatalog");
                        BusinessObjects.DSWS.BICatalog.BICatalog bicatalog = BusinessObjects.DSWS.BICatalog.BICatalog.GetInstance(model.wSession, urls1[0]);

                        BusinessObjects.DSWS.BIPlatform.GetOptions Options1 = new BusinessObjects.DSWS.BIPlatform.GetOptions();
                        // The UID is inserted unescaped between the angle brackets, and default
                        // options are used, with no page size set.
                        BusinessObjects.DSWS.BIPlatform.ResponseHolder holder1 = biplatform.Get("cuid://<" + UID + ">", Options1);
                        infoObjects = (BusinessObjects.DSWS.BIPlatform.Desktop.InfoObjects)holder1.InfoObjects;

                        string strxml = string.Empty;

                        if (infoObjects != null && infoObjects.Any != null && infoObjects.Any.Count() > 0)
                        {
                            strxml = ReAlignxml("<InfoData>" + infoObjects.Any[0].InnerXml + "</InfoData>");
                            strxml = EscapeBareAmpersands(strxml);
                            Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, "xml While Parsing SAP Report CUID : " + Environment.NewLine);
                            Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, strxml);

                            XmlReader textReader = XmlReader.Create(new StringReader(strxml), settings);
                            while (textReader.EOF == false)
                            {
                                textReader.MoveToContent();
                                // Unlike the name lookup, this match is case-sensitive and needs
                                // the exact text io:CUID.
                                if (textReader.NodeType == XmlNodeType.Element && textReader.Name == "io:CUID")
                                {
                                    dataSourceCUID = textReader.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&");
                                    break;
                                }
                                textReader.Read();
                            }
                        }
                        else if (infoObjects != null && infoObjects.InfoObject != null && infoObjects.InfoObject.Count() > 0)
                        {
                            // Typed shape: the CUID is taken from the first InfoObject.
                            dataSourceCUID = infoObjects.InfoObject[0].CUID.ToString();
                        }
                    }
                }
                else
                {
                    CreateSAPSession(model);
                    string serverName = string.Empty;

                    serverName = model.SAP_Rest_Url.Split(new string[] { "biprws" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();

                    // When Paths is null or empty, no request is made and the result stays empty.
                    if (!string.IsNullOrEmpty(model.Paths))
                    {
                        var objURL = model.Paths;

                        // Paths is split on the pipe character and one request is sent for each
                        // segment. The URL depends only on UID, and each response overwrites
                        // dataSourceCUID, so the last request decides the result: with Paths a|b,
                        // two identical requests are sent.
                        foreach (var path in objURL.Split('|'))
                        {
                            // No cuid_ prefix is added here, so for UID 123 the request goes to
                            // the prefix followed by biprws/infostore/123.
                            string dataSourceUrl = serverName + "biprws/infostore/" + UID;

                            Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Info, "Requesting Url : " + dataSourceUrl);
                            HttpWebRequest objRequest = (HttpWebRequest)System.Net.WebRequest.Create(dataSourceUrl);
                            
                            try
                            {
                                string networkCredentialsType = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                                var nct = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), networkCredentialsType);
                                if (nct.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
                                    objRequest.Credentials = System.Net.CredentialCache.DefaultCredentials;
                                if (nct.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
                                    objRequest.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                                if (nct.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
                                {
                                    string userName = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                    string password = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                    string domain = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                    objRequest.Credentials = new NetworkCredential(userName, password, domain);
                                }
                            }
                            catch (Exception ex)
                            {
                                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                            }
                            
                            objRequest.Method = "GET";
                            objRequest.Accept = "*/*";
                            objRequest.UserAgent = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                            bool bAutoRedirect = false;
                            bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out bAutoRedirect);
                            objRequest.AllowAutoRedirect = bAutoRedirect;
                            if (bAutoRedirect)
                            {
                                objRequest.AllowAutoRedirect = bAutoRedirect;
                                int iMaxNoOfRedirects = 0;
                                int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out iMaxNoOfRedirects);
                                objRequest.MaximumAutomaticRedirections = iMaxNoOfRedirects;
                            }
                            bool bKeepAlive = false;
                            bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out bKeepAlive);
                            objRequest.KeepAlive = bKeepAlive;
                            // Set after the other request options; the order does not matter, as
                            // long as it is set before GetResponse sends the request.
                            objRequest.Timeout = commonTimeOut * 1000; // To get the Timeout Error before the Browser Gets idle.;
                            objRequest.Headers.Set("X-SAP-LogonToken", model.SessionId);
                            objRequest.CookieContainer = model.Additional_cookie;
                                
                            string temp;
                            using (HttpWebResponse objResponse = (HttpWebResponse)objRequest.GetResponse())
                            using (var sr = new System.IO.StreamReader(objResponse.GetResponseStream(), Encoding.UTF8))
                            {
                                temp = sr.ReadToEnd();
                            }
                            // An empty parse result leaves model13 null, which throws on the next
                            // line and ends the whole loop through the general catch, so the
                            // result is empty.
                            List<BIModel> pagecollection = ParseSAPObjects(temp);
                            BIModel model13 = pagecollection.FirstOrDefault();
                            dataSourceCUID = model13.sap_item_CUID.ToString();
                        }
                    }
                }
            }
            catch (BusinessObjects.DSWS.DSWSException ex)
            {
                // A failure on any iteration discards a CUID found on earlier iterations, because
                // the result is reset here.
                dataSourceCUID = string.Empty;
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                try { Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, ex.CauseMessage); }
                catch { }
                try { Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, ex.StackTrace); }
                catch { }
                try { Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, ex.Message); }
                catch { }
                try { Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, ex.InnerException.ToString()); }
                catch { }
            }
            catch (Exception ex)
            {
                dataSourceCUID = string.Empty;
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }

            return dataSourceCUID;
        }

        /// <summary>
        /// Overload that uses the caller's session as given, without calling CreateSAPSession. It
        /// asks BIPlatform for the object whose CUID is item.UID and reads the first io:CUID
        /// element or the first typed InfoObject's CUID, returning an empty string when none is
        /// found or an exception is caught.
        /// </summary>
        private string GetInfoObjectCUID(Session wSession, BICatalogObject item)
        {
            string dataSourceCUID = string.Empty;
            BusinessObjects.DSWS.BIPlatform.Desktop.InfoObjects infoObjects = null;
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.XmlResolver = null;
            settings.ProhibitDtd = false;
            settings.DtdProcessing = DtdProcessing.Parse;
            settings.MaxCharactersFromEntities = 1024;
            int commonTimeOut = 0;
            int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out commonTimeOut);
            
            try
            {
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                ServicePointManager.ServerCertificateValidationCallback = delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == SslPolicyErrors.None; };
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
                int MaxServicePointIdleTime = 100;
                int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out MaxServicePointIdleTime);
                ServicePointManager.MaxServicePointIdleTime = MaxServicePointIdleTime * 1000;

                try
                {
                    // Only the timeout step checks for null; a null session then throws on the
                    // next call, and the general catch turns that into an empty result.
                    if (wSession != null)
                    {
                        wSession.Connection.TimeOut = commonTimeOut;
                    }
                }
                catch { }
                string[] urls = wSession.GetAssociatedServicesURL("BIPlatform");
                BusinessObjects.DSWS.BIPlatform.BIPlatform biplatform = BusinessObjects.DSWS.BIPlatform.BIPlatform.GetInstance(wSession, urls[0]);

                string[] urls1 = wSession.GetAssociatedServicesURL("BICatalog");
                BusinessObjects.DSWS.BICatalog.BICatalog bicatalog = BusinessObjects.DSWS.BICatalog.BICatalog.GetInstance(wSession, urls1[0]);
                // Both catalog calls go out before the BIPlatform query, so an exception from
                // either ends the lookup with an empty result.
                bicatalog.GetObjectProperties(item.UID);
                bicatalog.GetResourceRights(item.UID);

                BusinessObjects.DSWS.BIPlatform.GetOptions Options1 = new BusinessObjects.DSWS.BIPlatform.GetOptions();
                BusinessObjects.DSWS.BIPlatform.ResponseHolder holder1 = biplatform.Get("cuid://<" + item.UID + ">", Options1);
                infoObjects = (BusinessObjects.DSWS.BIPlatform.Desktop.InfoObjects)holder1.InfoObjects;

                string strxml = string.Empty;

                if (infoObjects != null && infoObjects.Any != null && infoObjects.Any.Count() > 0)
                {
                    strxml = ReAlignxml("<InfoData>" + infoObjects.Any[0].InnerXml + "</InfoData>");
                    strxml = EscapeBareAmpersands(strxml);
                    Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, "xml While Parsing SAP Report CUID : " + Environment.NewLine);
                    Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, strxml);

                    XmlReader textReader = XmlReader.Create(new StringReader(strxml), settings);
                    while (textReader.EOF == false)
                    {
                        textReader.MoveToContent();
                        // As in the public overload, this match is case-sensitive and needs
                        // exactly io:CUID; the first match wins.
                        if (textReader.NodeType == XmlNodeType.Element && textReader.Name == "io:CUID")
                        {
                            dataSourceCUID = textReader.ReadInnerXml().Replace("&#38", "&").Replace("&amp;", "&");
                            break;
                        }
                        textReader.Read();
                    }
                }
                else if (infoObjects != null && infoObjects.InfoObject != null && infoObjects.InfoObject.Count() > 0)
                {
                    // Typed shape: the CUID string is returned as it is, without a ToString call,
                    // so a null value stays null.
                    dataSourceCUID = infoObjects.InfoObject[0].CUID;
                }
            }
            catch (BusinessObjects.DSWS.DSWSException ex)
            {
                dataSourceCUID = string.Empty;
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                try { Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, ex.CauseMessage); }
                catch { }
                try { Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, ex.StackTrace); }
                catch { }
                try { Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, ex.Message); }
                catch { }
                try { Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, ex.InnerException.ToString()); }
                catch { }
            }
            catch (Exception ex)
            {
                dataSourceCUID = string.Empty;
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }

            // The result is empty when neither response shape held an object, when no io:CUID
            // element was found, or when an exception was caught.
            return dataSourceCUID;
        }
    }
}
