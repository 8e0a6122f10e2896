/*
 * Drives an ALM server's REST interface under /qcbin with HttpWebRequest. It logs in with Basic
 * authentication, opens a site session, creates a run with a status and an attachment named
 * Results.html, and reads test-lab folders, test sets and test instances into FoldersTreeView
 * trees. Post_Alm_Result, Get_Test_Set_Folders_Test, Get_Test_Set_Folders and Get_AllItemsOnDemand
 * each call Authenticate and then StartSession, and stop when the flag that step sets is false.
 * Later requests send cookie_container, so cookies collected at login go along with them. Before
 * each request the code resets process-wide ServicePointManager settings and reads per-request
 * options from ConfigSharedData.
 */
#region Namespace

using System;
using System.Collections.ObjectModel;
using System.Data.SqlClient;
using System.IO;
using System.Linq.Expressions;
using System.Management.Instrumentation;
using System.Net;
using System.Text;
using System.Xml;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;

#endregion Namespace

namespace Selvivik.Common.Controls
{
    /// <summary>
    /// View model holding the connection details, the login and session flags and the cookie jar.
    /// Being a SelvivikViewModelBase, assignments to these properties raise OnPropertyChanged so
    /// listeners see each change.
    /// </summary>
    public class ALmRestConnectivity : SelvivikViewModelBase
    {
        #region Instance Variables
        /// <summary>
        /// Cookie jar sent by the requests built after login. Authenticate swaps in a fresh
        /// container before each login, so cookies from an earlier session are dropped.
        /// </summary>
        private CookieContainer _cookie_container = new CookieContainer();
        private ALMConnectionModel _almconndetails;
        /// <summary>
        /// Never returns null. When no model was assigned, the getter creates an empty
        /// ALMConnectionModel on first read and keeps it. Assigning null clears the field, and the
        /// next read creates a new empty model.
        /// </summary>
        public ALMConnectionModel Almconndetails
        {
            get
            {
                if (_almconndetails == null)
                {
                    _almconndetails = new ALMConnectionModel();
                }
                return _almconndetails;
            }
            set
            {
                _almconndetails = value;
                OnPropertyChanged((Expression<System.Func<ALMConnectionModel>>)(() => Almconndetails));
            }
        }

        private bool _isconnected;

        /// <summary>
        /// Set by StartSession from the site-session reply, true only on 201 Created. It is also
        /// read by buildFullURL to decide whether the domain and project path is appended.
        /// </summary>
        public bool Isconnected
        {
            get { return _isconnected; }
            set
            {
                _isconnected = value;
                OnPropertyChanged((Expression<System.Func<bool>>)(() => Isconnected));
            }
        }



        private bool _isAuthenticated;

        /// <summary>
        /// Set by either Authenticate overload and true only when the reply status is 200 OK. A
        /// request that throws leaves the earlier value in place.
        /// </summary>
        public bool IsAuthenticated
        {
            get { return _isAuthenticated; }
            set
            {
                _isAuthenticated = value;
                OnPropertyChanged((Expression<System.Func<bool>>)(() => IsAuthenticated));
            }
        }
        #endregion Instance Variables

        #region Constructor

        /// <summary>
        /// URLs and login data are read from the given model: Protocol, Host, PortNumber, Domain,
        /// Project, UserName and Password.
        /// </summary>
        public ALmRestConnectivity(ALMConnectionModel alm)
        {
            Almconndetails = alm;
        }

        /// <summary>
        /// Leaves the model unset. Almconndetails then supplies an empty model on first access, so
        /// that model must be filled in before any request is made.
        /// </summary>
        public ALmRestConnectivity()
        {

        }

        #endregion Constructor

        /// <summary>
        /// Replacing the container raises OnPropertyChanged, and both Authenticate overloads do
        /// this on each call.
        /// </summary>
        public CookieContainer cookie_container {
            get { return _cookie_container; }
            set { _cookie_container = value; OnPropertyChanged(()=>cookie_container); }
        }

        #region Methods

        public void Authenticate()
        {
            string url = "";
            // Replaced before the request is built, so the login never carries cookies left over
            // from an earlier session.
            cookie_container = new CookieContainer();
            url = buildBasicURL() + "/authentication-point/authenticate";
            // These ServicePointManager settings are static and apply to every HttpWebRequest in
            // the process, not only to this class. They allow up to 48 concurrent connections per
            // host for hosts contacted afterwards, send request bodies without waiting for a
            // 100-Continue reply, and leave the TLS version to the operating system. Each method
            // here sets them again before its own request.
            System.Net.ServicePointManager.DefaultConnectionLimit = 48;
            System.Net.ServicePointManager.Expect100Continue = false;
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
            // The config value is in seconds and is converted to milliseconds, so "30" gives
            // 30000. TryParse writes 0 when the value is not an integer, so the 100 assigned here
            // does not survive a failed parse.
            int MaxServicePointIdleTime = 100;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out MaxServicePointIdleTime);
            System.Net.ServicePointManager.MaxServicePointIdleTime = MaxServicePointIdleTime * 1000;
            Logger4Net.Write(LogLevel.Debug, String.Format("Method: {0} {1} Alm Authenticate Url: {2}", System.Reflection.MethodBase.GetCurrentMethod().Name, Environment.NewLine, url));
            Logger4Net.Write(LogLevel.Info, "Requesting Url : " + url);
            HttpWebRequest req = WebRequest.Create(url) as HttpWebRequest;
            try
            {
                // NetworkCredentialsType chooses which credentials the HTTP layer offers to
                // authentication challenges. This is separate from the Basic header added below.
                // Enum.Parse throws on a value that names no NetWorkConnectionType member; the
                // catch logs it, and the request then goes out with no Credentials set.
                var network_cred_type = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                NetWorkConnectionType netWorkConnectionType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), network_cred_type);
                // The three checks are mutually exclusive, so at most one assignment runs.
                // Comparing the ToString results gives the same outcome as comparing the enum
                // values directly.
                if (netWorkConnectionType.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
                {
                    req.Credentials = CredentialCache.DefaultCredentials;
                }
                if (netWorkConnectionType.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
                {
                    req.Credentials = CredentialCache.DefaultNetworkCredentials;
                }
                if (netWorkConnectionType.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
                {
                    // CustomNetworkCredentials builds a NetworkCredential from three config
                    // entries, with the domain passed as the third argument.
                    string USERNAME = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                    string PASSWORD = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                    string DOMAIN = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                    req.Credentials = new NetworkCredential(USERNAME, PASSWORD, DOMAIN);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            // Attaching the fresh container is what captures the cookies set by this reply.
            // StartSession and the other requests attach the same container afterwards.
            req.CookieContainer = cookie_container;
            req.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
            // TryParse yields false for a missing or non-boolean value, so redirects stay off
            // unless the setting parses as true.
            bool allowAutoRedirect = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out allowAutoRedirect);
            req.AllowAutoRedirect = allowAutoRedirect;
            if (allowAutoRedirect)
            {
                req.AllowAutoRedirect = allowAutoRedirect;
                // When redirects are on, WebRequestMaxNoOfRedirects must be a positive integer. A
                // non-numeric value parses to 0, and HttpWebRequest rejects a
                // MaximumAutomaticRedirections of zero or less with an ArgumentException.
                int maxNoOfRedirects = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out maxNoOfRedirects);
                req.MaximumAutomaticRedirections = maxNoOfRedirects;
            }
            
            // KeepAlive follows IncludeKeepAlive and is false when the setting does not parse as
            // true, so each request then closes its connection.
            bool includeKeepAlive = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out includeKeepAlive);
            req.KeepAlive = includeKeepAlive;
            // The Basic credential is the Base64 of "user:password", so user "a" and password "b"
            // give the header "Basic YTpi". This overload encodes with Encoding.Default, which on
            // .NET Framework is the system code page, so non-ASCII characters can encode
            // differently here than in the UTF-8 overload.
            string auth = Convert.ToBase64String(Encoding.Default.GetBytes(Almconndetails.UserName + ":" + Almconndetails.Password));
            // The log shows asterisks in place of the Authorization value; the real header is
            // added on the next line.
            Logger4Net.Write(LogLevel.Debug, String.Format("Method: {0} {1} Alm Authorization : {2}", System.Reflection.MethodBase.GetCurrentMethod().Name, Environment.NewLine, "********"));
            req.Headers.Add("Authorization", "Basic " + auth);
            try
            {
                // GetResponse throws a WebException for 4xx and 5xx replies. The else branch is
                // therefore reached only for other codes, such as a redirect that is not followed.
                // The using block disposes the response once its status has been read.
                using (HttpWebResponse HttpWResp = (HttpWebResponse)req.GetResponse())
                if (HttpWResp.StatusCode.ToString() == "OK")
                {
                    IsAuthenticated = true;
                }
                else
                {
                    IsAuthenticated = false;
                }
            }
            catch (Exception ex)
            {
                // Logged and rethrown. IsAuthenticated is not changed on this path, so callers see
                // the exception rather than a false flag.
                Logger4Net.WriteException(ex);
                throw ex;
            }
        }

        public bool Authenticate(string host, int port, string user, string pass)
        {
            // A new empty container is assigned, but this request is built without
            // req.CookieContainer, so cookies from this login are not stored in cookie_container.
            cookie_container = new CookieContainer();
            string url = Almconndetails.Protocol + "://" + host + ":" + port + "/qcbin/authentication-point/authenticate";

            // Same process-wide ServicePointManager settings and seconds-to-milliseconds idle time
            // as in the parameterless Authenticate.
            System.Net.ServicePointManager.DefaultConnectionLimit = 48;
            System.Net.ServicePointManager.Expect100Continue = false;
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
            int MaxServicePointIdleTime = 100;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out MaxServicePointIdleTime);
            System.Net.ServicePointManager.MaxServicePointIdleTime = MaxServicePointIdleTime * 1000;
            Logger4Net.Write(LogLevel.Debug, String.Format("Method: {0} {1} Alm Authenticate Url: {2}", System.Reflection.MethodBase.GetCurrentMethod().Name, Environment.NewLine, url));
            Logger4Net.Write(LogLevel.Info, "Requesting Url : " + url);
            HttpWebRequest req = WebRequest.Create(url) as HttpWebRequest;
            try
            {
                // Credential selection matches the parameterless Authenticate: an unknown setting
                // is logged and the request goes ahead without Credentials.
                var network_cred_type = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                NetWorkConnectionType netWorkConnectionType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), network_cred_type);
                if (netWorkConnectionType.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
                {
                    req.Credentials = CredentialCache.DefaultCredentials;
                }
                if (netWorkConnectionType.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
                {
                    req.Credentials = CredentialCache.DefaultNetworkCredentials;
                }
                if (netWorkConnectionType.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
                {
                    string USERNAME = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                    string PASSWORD = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                    string DOMAIN = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                    req.Credentials = new NetworkCredential(USERNAME, PASSWORD, DOMAIN);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            // User agent, redirect and keep-alive options come from the same config keys as every
            // other request in this class. The redirect limit must be positive when redirects are
            // on.
            req.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
            bool allowAutoRedirect = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out allowAutoRedirect);
            req.AllowAutoRedirect = allowAutoRedirect;
            if (allowAutoRedirect)
            {
                req.AllowAutoRedirect = allowAutoRedirect;
                int maxNoOfRedirects = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out maxNoOfRedirects);
                req.MaximumAutomaticRedirections = maxNoOfRedirects;
            }
            
            bool includeKeepAlive = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out includeKeepAlive);
            req.KeepAlive = includeKeepAlive;
            // Encoded as UTF-8 here, unlike the parameterless overload. "a:b" still yields "YTpi"
            // because both encodings agree on ASCII.
            string auth = Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + pass));
            Logger4Net.Write(LogLevel.Debug, String.Format("Method: {0} {1} Authorization: {2}", System.Reflection.MethodBase.GetCurrentMethod().Name, Environment.NewLine, "********"));
            req.Headers.Add("Authorization", "Basic " + auth);
            try
            {
                // Any status that does not throw and is not 200 OK sets the flag to false; the
                // flag is then returned to the caller.
                using (HttpWebResponse HttpWResp = (HttpWebResponse)req.GetResponse())
                if (HttpWResp.StatusCode.ToString() == "OK")
                {
                    IsAuthenticated = true;
                }
                else
                {
                    IsAuthenticated = false;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                throw ex;
            }
            return IsAuthenticated;
        }

        /// <summary>
        /// Opens the site session with an empty POST to &lt;base&gt;/rest/site-session/, sending
        /// the cookies Authenticate stored and asking for an XML reply. Isconnected becomes true
        /// only on 201 Created. It must follow a successful parameterless Authenticate on the same
        /// instance, because it sends the cookies gathered there. Errors are logged and rethrown.
        /// </summary>
        public void StartSession()
        {
            string url = buildBasicURL() + "/rest/site-session/";
            // Same process-wide settings as in Authenticate; they are applied again before every
            // request.
            System.Net.ServicePointManager.DefaultConnectionLimit = 48;
            System.Net.ServicePointManager.Expect100Continue = false;
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
            int MaxServicePointIdleTime = 100;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out MaxServicePointIdleTime);
            System.Net.ServicePointManager.MaxServicePointIdleTime = MaxServicePointIdleTime * 1000;
            Logger4Net.Write(LogLevel.Debug, String.Format("Method: {0} {1} Alm Start Session Url: {2}", System.Reflection.MethodBase.GetCurrentMethod().Name, Environment.NewLine, url));
            Logger4Net.Write(LogLevel.Info, "Requesting Url : " + url);
            HttpWebRequest req = WebRequest.Create(url) as HttpWebRequest;
            try
            {
                var network_cred_type = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                NetWorkConnectionType netWorkConnectionType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), network_cred_type);
                if (netWorkConnectionType.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
                {
                    req.Credentials = CredentialCache.DefaultCredentials;
                }
                if (netWorkConnectionType.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
                {
                    req.Credentials = CredentialCache.DefaultNetworkCredentials;
                }
                if (netWorkConnectionType.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
                {
                    string USERNAME = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                    string PASSWORD = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                    string DOMAIN = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                    req.Credentials = new NetworkCredential(USERNAME, PASSWORD, DOMAIN);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            req.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
            bool allowAutoRedirect = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out allowAutoRedirect);
            req.AllowAutoRedirect = allowAutoRedirect;
            if (allowAutoRedirect)
            {
                req.AllowAutoRedirect = allowAutoRedirect;
                int maxNoOfRedirects = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out maxNoOfRedirects);
                req.MaximumAutomaticRedirections = maxNoOfRedirects;
            }
            
            bool includeKeepAlive = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out includeKeepAlive);
            req.KeepAlive = includeKeepAlive;
            // A POST with no body. The form content type declares an empty form.
            req.Method = "POST";
            req.CookieContainer = cookie_container;
            req.ContentType = "application/x-www-form-urlencoded";
            req.Accept = "application/xml";
            try
            {
                // The status name is compared as text, so "Created" means HTTP 201; a 200 OK reply
                // would set Isconnected to false.
                using (HttpWebResponse HttpWResp = (HttpWebResponse)req.GetResponse())
                if (HttpWResp.StatusCode.ToString() == "Created")
                {
                    Isconnected = true;
                }
                else
                {
                    Isconnected = false;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                throw ex;
            }
        }

        public string buildUrl(string tpath)
        {
            string url = buildBasicURL() + "/" + tpath;
            return url;
        }

        /// <summary>
        /// Pluralises the entity type by appending "s". With Domain "D" and Project "P", "run"
        /// gives .../qcbin/rest/domains/D/projects/P/runs. createEntity posts new runs to this
        /// collection URL.
        /// </summary>
        public string buildEntityCollectionUrl(string entityType)
        {
            return this.buildUrl("rest/domains/" + Almconndetails.Domain + "/projects/" + Almconndetails.Project + "/" + entityType + "s");
        }

        /// <summary>
        /// Addresses one entity by type and id without pluralising, so ("run", "12") gives
        /// .../projects/P/run/12. The type is used exactly as passed.
        /// </summary>
        public string buildEntityCollectionUrlMainStatus(string entityType, string id)
        {
            return this.buildUrl("rest/domains/" + Almconndetails.Domain + "/projects/" + Almconndetails.Project + "/" + entityType + "/" + id);
        }

        /// <summary>
        /// Creates a run from the XML template in PostedData and returns the id from createEntity.
        /// Returns "0" when the login or the session step leaves its flag false. data becomes the
        /// attachment body and Status the final run status. Exceptions from any step reach the
        /// caller.
        /// </summary>
        public string Post_Alm_Result(string data, string PostedData, string Status)
        {
            string value;
            try
            {
                // The template's placeholders are filled before sending. NameParam becomes "Run: "
                // plus today's short date in the current culture, and replacestatusstring becomes
                // "Not Completed". The run is therefore created in that status, and createEntity
                // sets the real status later with a PUT.
                PostedData = PostedData.Replace("NameParam", "Run: " + DateTime.Today.ToShortDateString());
                PostedData = PostedData.Replace("replacestatusstring", "Not Completed");
                // Authentication comes before the session: StartSession sends the cookies
                // Authenticate collected, and createEntity sends the same container, so this order
                // matters.
                Authenticate();
                if (!IsAuthenticated)
                {
                    return "0";
                }
                StartSession();
                if (!Isconnected)
                {
                    return "0";
                }
                string b = createEntity(PostedData, data, Status);
                value = b;
            }
            catch (Exception data2)
            {
                throw data2;
            }
            return value;
        }

        /// <summary>
        /// Three requests run in sequence, all sending cookie_container. First it POSTs the run XML
        /// to the runs collection and reads the new id from the reply. Then it PUTs a status-only
        /// entity to runs/{id}. Finally it POSTs a multipart body holding data as a file to
        /// runs/{id}/attachments. Returns the id, or an empty string if the reply held no id field.
        /// A failed status PUT is only logged as a warning; a failure of the first POST or of the
        /// upload is rethrown.
        /// </summary>
        public string createEntity(string postedEntityXml, string data, string Status)
        {
            string almRunId = "";
            string url = buildEntityCollectionUrl("run");

            System.Net.ServicePointManager.DefaultConnectionLimit = 48;
            System.Net.ServicePointManager.Expect100Continue = false;
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
            int MaxServicePointIdleTime = 100;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out MaxServicePointIdleTime);
            System.Net.ServicePointManager.MaxServicePointIdleTime = MaxServicePointIdleTime * 1000;
            // The debug log carries the full posted XML, the attachment text and the status.
            Logger4Net.Write(LogLevel.Debug, String.Format("Method: {0} {1} Alm Runs Url: {2} {1} Posted Data: {3} {1} EmailData:{4} {1} Status:{5}", System.Reflection.MethodBase.GetCurrentMethod().Name, Environment.NewLine, url, postedEntityXml, data, Status));
            Logger4Net.Write(LogLevel.Info, "Requesting Url : " + url);
            HttpWebRequest req = WebRequest.Create(url) as HttpWebRequest;
            try
            {
                var network_cred_type = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                NetWorkConnectionType netWorkConnectionType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), network_cred_type);
                if (netWorkConnectionType.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
                {
                    req.Credentials = CredentialCache.DefaultCredentials;
                }
                if (netWorkConnectionType.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
                {
                    req.Credentials = CredentialCache.DefaultNetworkCredentials;
                }
                if (netWorkConnectionType.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
                {
                    string USERNAME = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                    string PASSWORD = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                    string DOMAIN = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                    req.Credentials = new NetworkCredential(USERNAME, PASSWORD, DOMAIN);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            req.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
            bool allowAutoRedirect = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out allowAutoRedirect);
            req.AllowAutoRedirect = allowAutoRedirect;
            if (allowAutoRedirect)
            {
                req.AllowAutoRedirect = allowAutoRedirect;
                int maxNoOfRedirects = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out maxNoOfRedirects);
                req.MaximumAutomaticRedirections = maxNoOfRedirects;
            }
            
            bool includeKeepAlive = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out includeKeepAlive);
            req.KeepAlive = includeKeepAlive;
            // The XML entity is POSTed and XML is requested back; the reply carries the created
            // run's fields.
            req.Method = "POST";
            req.CookieContainer = cookie_container;
            req.ContentType = "application/xml";
            req.Accept = "application/xml";
            Logger4Net.Write(LogLevel.Info, "Requested Url Post Data : " + postedEntityXml);
            // The body is sent as UTF-8 bytes. Disposing the request stream after Write completes
            // the body before GetResponse is called.
            byte[] data11 = System.Text.Encoding.UTF8.GetBytes(postedEntityXml);
            using (Stream stream = req.GetRequestStream())
            {
                stream.Write(data11, 0, data11.Length);
                stream.Flush();
                stream.Close();
            }
            XmlDocument postResponse = new XmlDocument();
            try
            {
                HttpWebResponse HttpWResp = (HttpWebResponse)req.GetResponse();
                postResponse.Load(HttpWResp.GetResponseStream());
                // Reads the fields of the returned Entity. A field whose first attribute is "id"
                // supplies the id. If that field has several child nodes, the last one's text
                // wins. If no id field is found, almRunId stays empty and the following URLs end
                // in a bare slash.
                XmlNodeList nodelstpost = postResponse.SelectNodes("Entity/Fields/Field");
                foreach (XmlNode node in nodelstpost)
                {
                    if (node.Attributes[0].Value == "id")
                    {
                        foreach (XmlNode tempnodess in node.ChildNodes)
                        {
                            almRunId = tempnodess.InnerText;
                        }
                    }
                }
                // For example, the runs collection .../projects/P/runs and id "57" give
                // .../projects/P/runs/57. This URL is used for the status PUT and, with
                // /attachments appended, for the upload.
                url = url + "/" + almRunId.ToString();
                // This inner try isolates the status update. Any failure there, including the
                // network steps, is logged as a warning, and the attachment upload still runs.
                try
                {
                    Logger4Net.Write(LogLevel.Info, "Requesting Url : " + url);
                    HttpWebRequest req1 = WebRequest.Create(url) as HttpWebRequest;
                    try
                    {
                        var network_cred_type1 = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                        NetWorkConnectionType netWorkConnectionType1 = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), network_cred_type1);
                        if (netWorkConnectionType1.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
                        {
                            req1.Credentials = CredentialCache.DefaultCredentials;
                        }
                        if (netWorkConnectionType1.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
                        {
                            req1.Credentials = CredentialCache.DefaultNetworkCredentials;
                        }
                        if (netWorkConnectionType1.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
                        {
                            string USERNAME = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                            string PASSWORD = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                            string DOMAIN = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                            req1.Credentials = new NetworkCredential(USERNAME, PASSWORD, DOMAIN);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                    req1.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                    bool allowAutoRedirect1 = false;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out allowAutoRedirect1);
                    req1.AllowAutoRedirect = allowAutoRedirect1;
                    if (allowAutoRedirect1)
                    {
                        req1.AllowAutoRedirect = allowAutoRedirect1;
                        int maxNoOfRedirects = 0;
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out maxNoOfRedirects);
                        req1.MaximumAutomaticRedirections = maxNoOfRedirects;
                    }
                    
                    bool includeKeepAlive1 = false;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out includeKeepAlive1);
                    req1.KeepAlive = includeKeepAlive1;
                    // A PUT to the run's own URL changes only the status field carried in the
                    // body.
                    req1.Method = "PUT";
                    req1.CookieContainer = cookie_container;
                    req1.ContentType = "application/xml";
                    req1.Accept = "application/xml";
                    // Status-only entity body. The placeholder in the Value element is replaced
                    // with the Status argument, so "Passed" yields <Value>Passed</Value>. Status
                    // is inserted verbatim, so it must not contain characters such as < or & that
                    // would break the XML.
                    StringBuilder sb = new StringBuilder("");
                    sb.Append(@"<?xml version=""1.0"" encoding=""UTF-8"" standalone=""yes""?> <Entity Type=""run""><Fields>");
                    sb.Append(@"<Field Name=""status""><Value>replacestatusstring</Value></Field>");
                    sb.Append(@"</Fields></Entity>");
                    string dataString = sb.ToString();
                    dataString = dataString.Replace("replacestatusstring", Status);
                    Logger4Net.Write(LogLevel.Debug, String.Format("Method: {0} {1} Final_Status_Post: {2} {1} Runs Url with AlmId: {3}", System.Reflection.MethodBase.GetCurrentMethod().Name, Environment.NewLine, dataString, url));
                    Logger4Net.Write(LogLevel.Info, "Requested Url Post Data : " + dataString);
                    byte[] docRequestByte = System.Text.Encoding.UTF8.GetBytes(dataString);
                    using (Stream stream = req1.GetRequestStream())
                    {
                        stream.Write(docRequestByte, 0, docRequestByte.Length);
                        stream.Flush();
                        stream.Close();
                    }
                    // The reply replaces the earlier content of postResponse. Loading it parses
                    // it, so a non-XML reply also lands in the warning catch below.
                    HttpWebResponse HttpWResp1 = (HttpWebResponse)req1.GetResponse();
                    postResponse.Load(HttpWResp1.GetResponseStream());
                }
                catch
                {
                    Logger4Net.Write(LogLevel.Warn, "Failed to insert Main AML Status");
                }
                // Fixed multipart parameters: the upload is named Results.html, labelled
                // text/plain, and uses the boundary "exampleboundary". That boundary must not
                // occur inside data, or the server would see the file part end early.
                string fileName = "Results.html";
                string description = " some random";
                string attFilecontentType = "text/plain";
                string boundary = "exampleboundary";
                // Each form field is "--boundary", a Content-Disposition line with the field name,
                // a blank line and the value. The file-part header adds the filename and a
                // Content-Type line and ends at the blank line, after which the raw data follows.
                string headerTemplate = "--{0}\r\nContent-Disposition: form-data; name=\"{1}\" \r\n\r\n{2}\r\n";
                string headerTemplateFile = "--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; filename=\"{2}\"\r\nContent-Type: {3}\r\n\r\n";
                string data_fileFormat = String.Format(headerTemplate, boundary, "filename", fileName);
                string desc_fileFormat = String.Format(headerTemplate, boundary, "description", description);
                // The trailer closes the body with CRLF and then "--exampleboundary--". The CRLF
                // also ends the file content, so data needs no trailing newline.
                string trailer = "\r\n--" + boundary + "--";

                string InspectfileHeaders = String.Format(headerTemplateFile, boundary, "file", fileName, attFilecontentType);
                byte[] content;
                // Body layout, in order: the filename field with value Results.html, the
                // description field, the file-part header, the UTF-8 bytes of data, and the
                // trailer. Each piece is encoded twice, once for the bytes and once for their
                // length, and both give the same count.
                using (MemoryStream stream = new MemoryStream())
                {
                    stream.Write(Encoding.UTF8.GetBytes(data_fileFormat), 0, Encoding.UTF8.GetBytes(data_fileFormat).Length);
                    stream.Write(Encoding.UTF8.GetBytes(desc_fileFormat), 0, Encoding.UTF8.GetBytes(desc_fileFormat).Length);
                    stream.Write(Encoding.UTF8.GetBytes(InspectfileHeaders), 0, Encoding.UTF8.GetBytes(InspectfileHeaders).Length);
                    stream.Write(Encoding.UTF8.GetBytes(data), 0, Encoding.UTF8.GetBytes(data).Length);
                    stream.Write(Encoding.UTF8.GetBytes(trailer), 0, Encoding.UTF8.GetBytes(trailer).Length);
                    content = stream.ToArray();
                    // Logging the decoded payload is wrapped so that a logging failure cannot stop
                    // the upload.
                    try
                    {
                        Logger4Net.Write(LogLevel.Info, "Requested Url Post Data : " + System.Text.Encoding.UTF8.GetString(content));
                    }
                    catch { }
                    // Send data Across.
                    Logger4Net.Write(LogLevel.Debug, String.Format("Method:{0} {1} Results attachments Payload: {2}", System.Reflection.MethodBase.GetCurrentMethod().Name, Environment.NewLine, System.Text.Encoding.UTF8.GetString(content)));
                    Logger4Net.Write(LogLevel.Info, "Requesting Url : " + url + "/attachments");
                    // The upload goes to runs/{id}/attachments, with the same credential, redirect
                    // and keep-alive configuration as the other requests.
                    HttpWebRequest req2 = WebRequest.Create(url + "/attachments") as HttpWebRequest;
                    try
                    {
                        var network_cred_type2 = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                        NetWorkConnectionType netWorkConnectionType2 = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), network_cred_type2);
                        if (netWorkConnectionType2.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
                        {
                            req2.Credentials = CredentialCache.DefaultCredentials;
                        }
                        if (netWorkConnectionType2.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
                        {
                            req2.Credentials = CredentialCache.DefaultNetworkCredentials;
                        }
                        if (netWorkConnectionType2.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
                        {
                            string USERNAME = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                            string PASSWORD = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                            string DOMAIN = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                            req2.Credentials = new NetworkCredential(USERNAME, PASSWORD, DOMAIN);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                    req2.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                    bool allowAutoRedirect2 = false;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out allowAutoRedirect2);
                    req2.AllowAutoRedirect = allowAutoRedirect2;
                    if (allowAutoRedirect2)
                    {
                        req2.AllowAutoRedirect = allowAutoRedirect2;
                        int maxNoOfRedirects = 0;
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out maxNoOfRedirects);
                        req2.MaximumAutomaticRedirections = maxNoOfRedirects;
                    }
                    
                    bool includeKeepAlive2 = false;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out includeKeepAlive2);
                    req2.KeepAlive = includeKeepAlive2;
                    req2.Method = "POST";
                    req2.CookieContainer = cookie_container;
                    // The content type must name the same boundary string used in the body, or the
                    // parts cannot be split.
                    req2.ContentType = "multipart/form-data; boundary=" + boundary;
                    using (Stream stream11 = req2.GetRequestStream())
                    {
                        stream11.Write(content, 0, content.Length);
                        stream11.Flush();
                        stream11.Close();
                    }
                    // The attachment reply is parsed into postResponse too. Nothing further is
                    // read from it, and the method returns the id from the first POST.
                    HttpWebResponse HttpWResp2 = (HttpWebResponse)req2.GetResponse();
                    postResponse.Load(HttpWResp2.GetResponseStream());
                }
            }
            //Catch - Response Failed
            catch (Exception ex)
            {
                // Failures of the run creation or the upload propagate from here; a failed status
                // PUT was already absorbed by the inner catch.
                throw ex;
            }
            return almRunId;
        }
        /// <summary>
        /// Connectivity probe: logs in, opens a session and fetches the top-level test-set folders
        /// (parent-id 0). Returns false when either flag is false, and true once the reply parses
        /// as XML. Request or parse errors are logged and rethrown. The folder objects built here
        /// are not returned.
        /// </summary>
        public bool Get_Test_Set_Folders_Test()
        {
            // The login and session flags are checked in turn; the first false one returns false
            // before any folder query.
            Authenticate();
            if (!IsAuthenticated)
            {
                return false;
            }
            StartSession();
            if (!Isconnected)
            {
                return false;
            }
            ObservableCollection<FoldersTreeView> Dummy_Folders_Collection = new ObservableCollection<FoldersTreeView>();
            FoldersTreeView Root_Folder = new FoldersTreeView();
            Root_Folder.Name = "Root";
            Root_Folder.Id = "0";
            Root_Folder.Parent_Id = "-1";
            ObservableCollection<FoldersTreeView> Folders_Collection = new ObservableCollection<FoldersTreeView>();
            // After a successful StartSession, buildFullURL already ends with a slash, giving
            // .../rest/domains/D/projects/P/test-set-folders?query={parent-id[0]}&page-size=5000.
            // Only one page of up to 5000 entries is requested.
            string url = this.buildFullURL() + "test-set-folders?query={parent-id[0]}&page-size=5000";
            XmlDocument xmlDoctest = new XmlDocument();
            System.Net.ServicePointManager.DefaultConnectionLimit = 48;
            System.Net.ServicePointManager.Expect100Continue = false;
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
            int MaxServicePointIdleTime = 100;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out MaxServicePointIdleTime);
            System.Net.ServicePointManager.MaxServicePointIdleTime = MaxServicePointIdleTime * 1000;
            Logger4Net.Write(LogLevel.Info, "Requesting Url : " + url);
            HttpWebRequest req = WebRequest.Create(url) as HttpWebRequest;
            try
            {
                var network_cred_type = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                NetWorkConnectionType netWorkConnectionType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), network_cred_type);
                if (netWorkConnectionType.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
                {
                    req.Credentials = CredentialCache.DefaultCredentials;
                }
                if (netWorkConnectionType.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
                {
                    req.Credentials = CredentialCache.DefaultNetworkCredentials;
                }
                if (netWorkConnectionType.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
                {
                    string USERNAME = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                    string PASSWORD = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                    string DOMAIN = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                    req.Credentials = new NetworkCredential(USERNAME, PASSWORD, DOMAIN);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            req.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
            bool allowAutoRedirect = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out allowAutoRedirect);
            req.AllowAutoRedirect = allowAutoRedirect;
            if (allowAutoRedirect)
            {
                req.AllowAutoRedirect = allowAutoRedirect;
                int maxNoOfRedirects = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out maxNoOfRedirects);
                req.MaximumAutomaticRedirections = maxNoOfRedirects;
            }
            
            bool includeKeepAlive = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out includeKeepAlive);
            req.KeepAlive = includeKeepAlive;
            // Attaching the shared container sends the cookies from Authenticate and StartSession
            // with the query.
            req.CookieContainer = cookie_container;
            try
            {
                // The reply is parsed only to confirm that it is XML; a parse failure is rethrown
                // like a network failure.
                HttpWebResponse HttpWResp = (HttpWebResponse)req.GetResponse();
                xmlDoctest.Load(HttpWResp.GetResponseStream());
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                throw ex;
            }
            return true;
        }
        /// <summary>
        /// Loads the top level of the test lab for a tree. The result holds one synthetic Root node
        /// (Id "0", Parent_Id "-1") whose Children are the top-level folders. Returns null when the
        /// login or session step leaves its flag false. Deeper levels are fetched later by
        /// Get_AllItemsOnDemand.
        /// </summary>
        public ObservableCollection<FoldersTreeView> Get_Test_Set_Folders()
        {
            Authenticate();
            if (!IsAuthenticated)
            {
                return null;
            }
            StartSession();
            if (!Isconnected)
            {
                return null;
            }
            ObservableCollection<FoldersTreeView> Dummy_Folders_Collection = new ObservableCollection<FoldersTreeView>();
            // Root's TestlabType is left unset, so Get_AllItemsOnDemand never queries the server
            // for this node.
            FoldersTreeView Root_Folder = new FoldersTreeView { Name = "Root", Id = "0", Parent_Id = "-1" };
            ObservableCollection<FoldersTreeView> Folders_Collection = new ObservableCollection<FoldersTreeView>();
            string url = this.buildFullURL() + "test-set-folders?query={parent-id[0]}&page-size=5000";
            XmlDocument xmlDoctest = new XmlDocument();

            System.Net.ServicePointManager.DefaultConnectionLimit = 48;
            System.Net.ServicePointManager.Expect100Continue = false;
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
            int MaxServicePointIdleTime = 100;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out MaxServicePointIdleTime);
            System.Net.ServicePointManager.MaxServicePointIdleTime = MaxServicePointIdleTime * 1000;
            Logger4Net.Write(LogLevel.Info, "Requesting Url : " + url);
            HttpWebRequest req = WebRequest.Create(url) as HttpWebRequest;
            try
            {
                var network_cred_type = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                NetWorkConnectionType netWorkConnectionType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), network_cred_type);
                if (netWorkConnectionType.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
                {
                    req.Credentials = CredentialCache.DefaultCredentials;
                }
                if (netWorkConnectionType.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
                {
                    req.Credentials = CredentialCache.DefaultNetworkCredentials;
                }
                if (netWorkConnectionType.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
                {
                    string USERNAME = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                    string PASSWORD = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                    string DOMAIN = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                    req.Credentials = new NetworkCredential(USERNAME, PASSWORD, DOMAIN);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            req.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
            bool allowAutoRedirect = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out allowAutoRedirect);
            req.AllowAutoRedirect = allowAutoRedirect;
            if (allowAutoRedirect)
            {
                req.AllowAutoRedirect = allowAutoRedirect;
                int maxNoOfRedirects = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out maxNoOfRedirects);
                req.MaximumAutomaticRedirections = maxNoOfRedirects;
            }
            
            bool includeKeepAlive = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out includeKeepAlive);
            req.KeepAlive = includeKeepAlive;
            req.CookieContainer = cookie_container;
            try
            {
                HttpWebResponse HttpWResp = (HttpWebResponse)req.GetResponse();
                xmlDoctest.Load(HttpWResp.GetResponseStream());
                // Entries are parsed as folders, with the TestFolder description as their
                // TestlabType, and added to Root in reply order. Their Parent property is not set
                // here, unlike children added by AddItems.
                Folders_Collection = Load_Collection(xmlDoctest, EnumHelper.GetEnumDescription(ALMTestLabType.TestFolder), Folders_Collection);
                foreach (FoldersTreeView temp in Folders_Collection)
                {
                    Root_Folder.Children.Add(temp);
                }
                // Root is added only after parsing succeeds.
                Dummy_Folders_Collection.Add(Root_Folder);
            }
            catch (Exception ex)
            {
                // Logged and not rethrown, so on a failed request the caller receives an empty
                // collection.
                Logger4Net.WriteException(ex);
            }
            return Dummy_Folders_Collection;
        }

        /// <summary>
        /// Expands one tree node lazily. Test folders get their sub-folders followed by their test
        /// sets, test sets get their test instances, and any other type is returned untouched.
        /// Every expansion logs in and opens a new session first; null means one of those steps
        /// failed.
        /// </summary>
        public FoldersTreeView Get_AllItemsOnDemand(FoldersTreeView Parent)
        {
            // A non-empty Children list marks the node as loaded, so a node with content is
            // fetched only once. A node whose fetch returned nothing is queried again on the next
            // call.
            if (Parent.Children.Count > 0)
                return Parent;
            // TestlabType holds the description string Load_Collection stored, so these literals
            // must equal the descriptions of the TestFolder and Testset enum values.
            if (Parent.TestlabType != "test-set" && Parent.TestlabType != "test-folder")
                return Parent;
            Authenticate();
            if (!IsAuthenticated)
            {
                return null;
            }
            StartSession();
            if (!Isconnected)
            {
                return null;
            }
            //Get the Folders if it node type is test-folders
            string url = "";
            // Only a test folder reaches this branch, since other types returned above. Two
            // lookups share the parent id: id 5 gives test-set-folders?query={parent-id[5]} and
            // then test-sets?query={parent-id[5]}, each capped at 5000 entries. Sub-folders are
            // therefore listed before test sets.
            if (Parent.TestlabType != "test-set")
            {
                url = this.buildFullURL() + "test-set-folders?query={parent-id[" + Parent.Id + "]}&page-size=5000";
                AddItems(Parent, url, ALMTestLabType.TestFolder);
                url = this.buildFullURL() + "test-sets?query={parent-id[" + Parent.Id + "]}&page-size=5000";
                AddItems(Parent, url, ALMTestLabType.Testset);
            }
            if (Parent.TestlabType == "test-set")
            {
                // Test instances are matched through contains-test-set.id rather than parent-id,
                // so id 5 gives test-instances?query={contains-test-set.id[5]}.
                url = this.buildFullURL() + "test-instances?query={contains-test-set.id[" + Parent.Id + "]}&page-size=5000";
                AddItems(Parent, url, ALMTestLabType.TestInstance);
            }
            return Parent;
        }

        /// <summary>
        /// Runs one GET against url, parses every returned entity as a node of the given type, sets
        /// each node's Parent and appends it to Parent.Children. Failures are logged, and Parent is
        /// returned as it stands. Because parsing finishes before anything is appended, a failed
        /// request adds nothing.
        /// </summary>
        private FoldersTreeView AddItems(FoldersTreeView Parent, string url, ALMTestLabType type)
        {
            ObservableCollection<FoldersTreeView> Folders_Collection = new ObservableCollection<FoldersTreeView>();
            XmlDocument xmlDoctest = new XmlDocument();
            System.Net.ServicePointManager.DefaultConnectionLimit = 48;
            System.Net.ServicePointManager.Expect100Continue = false;
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
            int MaxServicePointIdleTime = 100;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out MaxServicePointIdleTime);
            System.Net.ServicePointManager.MaxServicePointIdleTime = MaxServicePointIdleTime * 1000;
            Logger4Net.Write(LogLevel.Info, "Requesting Url : " + url);
            HttpWebRequest req = WebRequest.Create(url) as HttpWebRequest;
            try
            {
                var network_cred_type = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                NetWorkConnectionType netWorkConnectionType = (NetWorkConnectionType)Enum.Parse(typeof(NetWorkConnectionType), network_cred_type);
                if (netWorkConnectionType.ToString() == NetWorkConnectionType.DefaultCredentials.ToString())
                {
                    req.Credentials = CredentialCache.DefaultCredentials;
                }
                if (netWorkConnectionType.ToString() == NetWorkConnectionType.DefaultNetworkCredentials.ToString())
                {
                    req.Credentials = CredentialCache.DefaultNetworkCredentials;
                }
                if (netWorkConnectionType.ToString() == NetWorkConnectionType.CustomNetworkCredentials.ToString())
                {
                    string USERNAME = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                    string PASSWORD = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                    string DOMAIN = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                    req.Credentials = new NetworkCredential(USERNAME, PASSWORD, DOMAIN);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            req.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
            bool allowAutoRedirect = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out allowAutoRedirect);
            req.AllowAutoRedirect = allowAutoRedirect;
            if (allowAutoRedirect)
            {
                req.AllowAutoRedirect = allowAutoRedirect;
                int maxNoOfRedirects = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out maxNoOfRedirects);
                req.MaximumAutomaticRedirections = maxNoOfRedirects;
            }
            
            bool includeKeepAlive = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out includeKeepAlive);
            req.KeepAlive = includeKeepAlive;
            req.CookieContainer = cookie_container;
            try
            {
                HttpWebResponse HttpWResp = (HttpWebResponse)req.GetResponse();
                xmlDoctest.Load(HttpWResp.GetResponseStream());
                // The enum description passed here becomes each node's TestlabType and decides
                // which fields Load_Collection reads.
                Folders_Collection = Load_Collection(xmlDoctest, EnumHelper.GetEnumDescription(type), Folders_Collection);
                foreach (FoldersTreeView temp in Folders_Collection)
                {
                    temp.Parent = Parent;
                    Parent.Children.Add(temp);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return Parent;

        }

        /// <summary>
        /// Turns each Entities/Entity/Fields element into one FoldersTreeView, appends it to
        /// CollList and returns that same list. Fields are keyed by their first attribute. For the
        /// TestInstance description, the instance-specific fields are read; otherwise parent-id
        /// becomes Parent_Id. An entity that throws while parsing is logged and skipped, and the
        /// remaining entities are still processed.
        /// </summary>
        private ObservableCollection<FoldersTreeView> Load_Collection(XmlDocument xmlDoctest, string ALMTestLabTypeDescription, ObservableCollection<FoldersTreeView> CollList)
        {
            XmlNodeList xnFolders = xmlDoctest.SelectNodes("Entities/Entity/Fields");
            foreach (XmlNode xn in xnFolders)
            {
                try
                {
                    FoldersTreeView objTrvw = new FoldersTreeView();
                    XmlNodeList chldnodes = xn.SelectNodes("Field");
                    bool Cont_type = true;
                    foreach (XmlNode tempnode in chldnodes)
                    {
                        // Attributes[0] is taken as the field's name attribute, so a Field whose
                        // first attribute is something else does not match these keys. The id
                        // value fills both Id and Testcycl_id.
                        if (tempnode.Attributes[0].Value.ToString() == "id")
                        {
                            objTrvw.Testcycl_id = tempnode.InnerText.ToString();
                            objTrvw.Id = tempnode.InnerText.ToString();
                        }
                        else if (tempnode.Attributes[0].Value.ToString() == "name")
                        {
                            objTrvw.Name = tempnode.InnerText.ToString();
                        }
                        else if (ALMTestLabTypeDescription == EnumHelper.GetEnumDescription(ALMTestLabType.TestInstance))
                        {
                            if (tempnode.Attributes[0].Value.ToString() == "test-instance")
                            {
                                objTrvw.Test_Instance = tempnode.InnerText.ToString();
                            }
                            else if (tempnode.Attributes[0].Value.ToString() == "test-config-id")
                            {
                                objTrvw.Test_config_id = tempnode.InnerText.ToString();
                            }
                            else if (tempnode.Attributes[0].Value.ToString() == "cycle-id")
                            {
                                // For test instances, cycle-id becomes Parent_Id; folders and test
                                // sets take parent-id in the else branch instead.
                                objTrvw.Parent_Id = tempnode.InnerText.ToString();
                            }
                            else if (tempnode.Attributes[0].Value.ToString() == "test-id")
                            {
                                objTrvw.Test_Id = tempnode.InnerText.ToString();
                            }
                            else if (tempnode.Attributes[0].Value.ToString() == "subtype-id")
                            {
                                // Every occurrence of "test-instance" in the subtype is replaced
                                // by "run", so "x.test-instance.y" becomes "x.run.y".
                                objTrvw.Subtype_id = tempnode.InnerText.ToString().Replace("test-instance", "run");
                            }
                            else if (tempnode.Attributes[0].Value.ToString() == "owner")
                            {
                                objTrvw.Owner = tempnode.InnerText.ToString();
                            }
                            // The image is set for each field other than id and name, so an
                            // instance entity with only id and name fields is left with no image.
                            objTrvw.Image = "../Images/ALM_Test_Case.png";
                        }
                        else
                        {
                            // Non-instance entities with at least one field besides id and name
                            // get the folder icon; this branch also picks up parent-id.
                            objTrvw.Image = "../Images/ALM_Test_Folder.png";
                            if (tempnode.Attributes[0].Value.ToString() == "parent-id")
                            {
                                objTrvw.Parent_Id = tempnode.InnerText.ToString();
                            }
                        }
                        // TestlabType is written inside the loop, so an entity with no Field
                        // elements is added without a type, and Get_AllItemsOnDemand will not
                        // expand it.
                        objTrvw.TestlabType = ALMTestLabTypeDescription;
                    }
                    if (Cont_type)
                    {
                        CollList.Add(objTrvw);
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
            return CollList;
        }

        public string buildBasicURL()
        {
            return Almconndetails.Protocol + "://" + Almconndetails.Host + ":" + Almconndetails.PortNumber + "/qcbin";
        }

        /// <summary>
        /// Appends /rest/domains/{Domain}/projects/{Project}/ only while Isconnected is true.
        /// Before StartSession succeeds it returns the bare base with no trailing slash, so a name
        /// appended by a caller joins /qcbin directly.
        /// </summary>
        public string buildFullURL()
        {
            StringBuilder sbfull = new StringBuilder("");
            sbfull.Append(this.buildBasicURL());

            if (Isconnected)
            {
                sbfull.Append("/rest/domains/" + Almconndetails.Domain + "/projects/" + Almconndetails.Project + "/");
            }

            return sbfull.ToString();
        }

        #endregion Methods
    }
}
