/*
 * Builds Tableau REST and view URLs from a BIModel, sends GET requests through HttpWebUtility with
 * the model's session token in the X-Tableau-auth header, and returns the response body as a
 * string. The CommonTimeOut and WebRequestUserAgent settings are read from ConfigSharedData on
 * every call. A body containing "<ERROR" in any letter case is turned into an empty string, so
 * callers cannot tell a server error from an empty reply. Most callers must set model.SessionId
 * first; GetHttpResponseForUrl renews a dead session itself, and GetSupportedRestApiVersion sends
 * no token. Two helpers convert between DataSet and XML text, and GetTableauUrl builds export
 * URLs.
 */
namespace Selvivik.Data
{
    using System;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Xml;

    using BusinessObjects.DSWS.Session;
    using Selvivik.Common;
    using Selvivik.Common.Helper;
    using Selvivik.Common.Logging;
    using Selvivik.Entities;

    /// <summary>
    ///  Class to perform calls to Tableau Rest API   
    /// </summary>
    public partial class TableauServiceContext
    {
        /// <summary>
        /// Gets the permissions for a project.
        /// </summary>
        /// <param name="model">Tableau Server Info</param>
        /// <param name="siteid">Site Id</param>
        /// <param name="projectid">Project ID</param>
        /// <returns>Permissions for this particular project</returns>
        public string GetProjectPermissions(BIModel model, string siteid, string projectid)
        {
            // The REST base is everything in SAP_Rest_Url before the first "auth", so a sign-in
            // URL ending in ".../api/<version>/auth/signin" gives ".../api/<version>/", which
            // keeps its trailing slash for the relative path appended next.
            StringBuilder sb = new StringBuilder(model.SAP_Rest_Url.Split(new string[] { "auth" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault());
            sb.Append(string.Format("sites/{0}/projects/{1}/permissions", siteid, projectid));
            string content = string.Empty;

            int nCommonTimeOut = 0;
            // If the setting is not an integer, TryParse leaves the timeout at 0, and that 0 is
            // passed on to RaiseHttpRequest unchanged.
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out nCommonTimeOut);
            string userAgent = @ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();

            WebHeaderCollection headerCollection = new WebHeaderCollection();
            // The session token from a prior sign-in authenticates the call; an empty or stale
            // SessionId is still sent as is, because only GetHttpResponseForUrl checks the
            // session.
            headerCollection.Add("X-Tableau-auth", model.SessionId);

            HttpWebUtility.Set_ServicePointManagerParams();
            var queryResponse = (HttpWebResponse)HttpWebUtility.RaiseHttpRequest(sb.ToString(), "GET", "*/*", nCommonTimeOut,
                    userAgent, headerCollection, model.Additional_cookie, string.Empty);
            using StreamReader reader = new (queryResponse.GetResponseStream(), Encoding.UTF8);
            content = reader.ReadToEnd();
            // The uppercase match catches "<error" in any case anywhere in the body, including
            // inside otherwise valid content, and the whole body is then replaced by an empty
            // string.
            if (content.ToUpper().Contains("<ERROR"))
                content = string.Empty;
            return content;
        }

        /// <summary>
        /// Gets the tableau server information.
        /// </summary>
        /// <param name="model">Tableau Server Info</param>
        /// <param name="siteid">Site Id</param>
        /// <param name="projectid">Project ID</param>
        /// <returns>Server information content</returns>
        public string GetTableauServerInfo(BIModel model, string siteid, string projectid)
        {
            StringBuilder sb = new StringBuilder(model.SAP_Rest_Url.Split(new string[] { "auth" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault());
            // Server info is requested at the API root, without a site segment, so siteid and
            // projectid do not affect the URL.
            sb.Append("serverinfo");
            string content = string.Empty;

            int nCommonTimeOut = 0;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out nCommonTimeOut);
            string userAgent = @ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();


            WebHeaderCollection headerCollection = new WebHeaderCollection();
            headerCollection.Add("X-Tableau-auth", model.SessionId);

            HttpWebUtility.Set_ServicePointManagerParams();
            var queryResponse = (HttpWebResponse)HttpWebUtility.RaiseHttpRequest(sb.ToString(), "GET", "*/*", nCommonTimeOut,
                    userAgent, headerCollection, model.Additional_cookie, string.Empty);
            using StreamReader reader = new (queryResponse.GetResponseStream(), Encoding.UTF8);
            content = reader.ReadToEnd();
            if (content.ToUpper().Contains("<ERROR"))
                content = string.Empty;
            return content;
        }

        /// <summary>
        /// Gets the site XML.
        /// </summary>
        /// <param name="model">Tableau Server Info</param>
        /// <param name="siteid">Site Id</param>
        /// <returns>Content from the site</returns>
        public string GetSiteXml(BIModel model, string siteid)
        {
            StringBuilder sb = new StringBuilder(model.SAP_Rest_Url.Split(new string[] { "auth" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault());
            // Unlike the other two GETs above, this one does not call
            // Set_ServicePointManagerParams first, so it relies on whatever settings an earlier
            // call left in place.
            sb.Append(string.Format("sites/{0}", siteid));
            string content = string.Empty;

            int commonTimeout = 0;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out commonTimeout);
            string userAgent = @ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();

            WebHeaderCollection headerCollection = new WebHeaderCollection();
            headerCollection.Add("X-Tableau-auth", model.SessionId);
            var queryResponse = (HttpWebResponse)HttpWebUtility.RaiseHttpRequest(sb.ToString(), "GET", "*/*", commonTimeout, userAgent,
                headerCollection, model.Additional_cookie, string.Empty);
            using StreamReader reader = new (queryResponse.GetResponseStream(), Encoding.UTF8);
            content = reader.ReadToEnd();
            if (content.ToUpper().Contains("<ERROR"))
                content = string.Empty;
            return content;
        }

        /// <summary>
        /// Queries the Tableau workbook.
        /// </summary>
        /// <param name="apiUri">The API URI.</param>
        /// <param name="sessionId">The session id.</param>
        /// <param name="cookies">The cookies.</param>
        private void QueryTableauWorkbook(string apiUri, string sessionId, CookieContainer cookies)
        {
            int commonTimeout = 0;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out commonTimeout);
            string userAgent = @ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();

            WebHeaderCollection headerCollection = new WebHeaderCollection();
            headerCollection.Add("X-Tableau-auth", sessionId);
            // Only the side effect of the request matters here: the body is never read and the
            // response is closed at once. The "as" cast with "?." means a response of another type
            // is simply not closed.
            var queryResponse = HttpWebUtility.RaiseHttpRequest(apiUri, "GET", "*/*", commonTimeout, userAgent,
                headerCollection, cookies, string.Empty);
            (queryResponse as HttpWebResponse)?.Close();
        }
        
        /// <summary>
        /// Gets the REST URI.
        /// </summary>
        /// <param name="siteid">The siteid.</param>
        /// <param name="workbookid">The workbookid.</param>
        /// <param name="viewid">The viewid.</param>
        /// <param name="user_id">The user_id if user is not logged in as a tableau user.</param>
        /// <param name="model_type">The BI model type.</param>
        /// <returns>The REST URI.</returns>
        public string GetRestUri(string siteid, string workbookid, string viewid, string user_id, BIModelType model_type)
        {
            // The returned string is a fixed path template with placeholder segments; none of the
            // arguments are put into it.
            string uri = "/api/api-version/sites/site-id/workbooks/workbook-id";
            return uri;
        }
        /// <summary>
        /// Gets the HTTP response for URL.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="url">The URL.</param>
        /// <param name="timeOut">The time out.</param>
        /// <returns></returns>
        public string GetHttpResponseForUrl(BIModel model, string url, int timeOut)
        {
            HttpWebUtility.Set_ServicePointManagerParams();
            int commonTimeout = 0;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out commonTimeout);

            // The liveness check runs before the token is read for the header, so an expired
            // session is replaced before the request is sent rather than after it fails.
            if(!IsSessionAlive(model))
            {
                //Recreate the SessionID
                model.SessionId = string.Empty;
                model.Cookie = null;
                model.Additional_cookie = null;
                model.wSession = null;
                model.SessionId = CreateSessionIdwithSite(model, false);
            }

            string userAgent = @ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
            WebHeaderCollection headerCollection = new WebHeaderCollection();

            headerCollection.Add("X-Tableau-auth", model.SessionId);
            // The url argument is used exactly as given; the timeOut parameter is not read, and
            // the configured CommonTimeOut is used instead.
            var queryResponse = (HttpWebResponse)HttpWebUtility.RaiseHttpRequest(url, "GET", "*/*", commonTimeout, userAgent,
                headerCollection, model.Additional_cookie, string.Empty);
            using StreamReader reader = new (queryResponse.GetResponseStream(), Encoding.UTF8);
            var content = reader.ReadToEnd();
            if (content.ToUpper().Contains("<ERROR"))
                content = string.Empty;
            return content;

        }

        /// <summary>
        /// Gets the tableau server rest API version.
        /// </summary>
        /// <param name="tableauUrl">tableau Url.</param>
        /// <returns></returns>
        public static string GetSupportedRestApiVersion(string tableauUrl)
        {
            // A null or empty URL is rejected with NullReferenceException; a non-empty string that
            // is not an absolute URI makes the Uri constructor throw UriFormatException, which is
            // not caught here.
            if (string.IsNullOrEmpty(tableauUrl))
                throw new NullReferenceException("Url Cannot be empty");

            Uri uri = new (tableauUrl);
            // The port is kept only when it is not the scheme's default, so a server on port 8443
            // keeps ":8443" while one on 443 under https gives the bare host. Any path or fragment
            // in the input, such as a sign-in page, is dropped.
            var serverPort = uri.IsDefaultPort ? uri.Host : uri.Host + ":" + uri.Port;

            // Version 2.4 is hard-coded in the path, and serverinfo is called without a session
            // header or cookies, so this works before any sign-in and can discover the version
            // that later calls should use.
            string url = string.Format("{0}://{1}/api/2.4/serverinfo", uri.Scheme, serverPort);

            int commonTimeOut = 0;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out commonTimeOut);
            string userAgent = @ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();

            WebHeaderCollection headerCollection = new WebHeaderCollection();
            var result = (HttpWebResponse)HttpWebUtility.RaiseHttpRequest(url, "GET", "*/*", commonTimeOut, userAgent, headerCollection, null, string.Empty);
            using StreamReader reader = new (result.GetResponseStream(), Encoding.UTF8);
            var content = reader.ReadToEnd();

            TableauVersionInfo tableauVersionInfo = null;
            // The raw server reply is logged at Debug level before any parsing.
            Logger4Net.Write(LogLevel.Debug, content);
            if (content.ToUpper().Contains("<ERROR"))
            {
                content = string.Empty;
            }
            else
            {
                XmlDocument doc = new ();
                doc.XmlResolver = null;
                // XmlResolver is null, so external entities and DTDs are not fetched while
                // parsing. A non-XML body that has no "<ERROR" makes LoadXml throw, and that
                // exception is not caught here.
                doc.LoadXml(content);
                if (doc != null)
                {
                    tableauVersionInfo = new TableauVersionInfo();

                    var restApiVersion = doc.GetElementsByTagName("restApiVersion");
                    var tableauServerVersion = doc.GetElementsByTagName("productVersion");
                    if (restApiVersion != null && restApiVersion.Count > 0)
                    {
                        // The first restApiVersion element wins; its text becomes the return value
                        // unless productVersion is missing, in which case the branch below resets
                        // content to empty.
                        content = restApiVersion[0].InnerText;
                        tableauVersionInfo.RestApi = restApiVersion[0].InnerText;
                    }
                    else
                    {
                        content = string.Empty;
                        tableauVersionInfo.RestApi = null;
                    }

                    if (tableauServerVersion != null && tableauServerVersion.Count > 0)
                    {
                        tableauVersionInfo.Server = tableauServerVersion[0].InnerText;
                    }
                    else
                    { 
                        // The method therefore returns a version only when both restApiVersion and
                        // productVersion are present; if either is missing it returns an empty
                        // string.
                        content = string.Empty;
                        tableauVersionInfo.Server = null;
                    }
                }
            }
            return content;
        }

        /// <summary>
        /// Parses XML text into a new DataSet through an XmlTextReader with no resolver, so DTDs
        /// are not fetched. Any failure, including null or malformed input, returns null instead of
        /// throwing; the finally block closes the reader.
        /// </summary>
        public DataSet ConvertXMLToDataSet(string xmlData)
        {
            StringReader stream = null;
            XmlTextReader reader = null;
            try
            {
                DataSet xmlDS = new ();
                stream = new StringReader(xmlData);

                reader = new XmlTextReader(stream);
                reader.XmlResolver = null;

                // pass the readers to the dataset
                xmlDS.ReadXml(reader);
                return xmlDS;
            }
            catch
            {
                return null;
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
        }

        /// <summary>
        /// Serialises the DataSet as UTF-16 into a memory stream, then decodes the same bytes with
        /// UnicodeEncoding so that writer and reader agree on the encoding. Any exception,
        /// including a null DataSet, returns an empty string.
        /// </summary>
        public string ConvertDataSetToXML(DataSet xmlDS)
        {
            MemoryStream stream = null;
            XmlTextWriter writer = null;
            try
            {
                stream = new MemoryStream();

                writer = new XmlTextWriter(stream, Encoding.Unicode);

                // pass the writer to the DataSet
                xmlDS.WriteXml(writer);
                // The stream length is read before rewinding to the start for the copy; casting to
                // int limits this to outputs under 2 GB.
                int count = (int)stream.Length;
                byte[] arr = new byte[count];
                stream.Seek(0, SeekOrigin.Begin);
                stream.Read(arr, 0, count);

                UnicodeEncoding utf = new UnicodeEncoding();
                // Trim removes leading and trailing whitespace from the decoded XML.
                return utf.GetString(arr).Trim();
            }
            catch
            {
                return string.Empty;
            }
            finally
            {
                if (writer != null)
                    writer.Close();
            }

        }

        /// <summary>
        /// Builds the URL used to export a Tableau view in a file format. Any exception is logged
        /// and the URL built so far is returned, so a failure partway through yields the empty
        /// string or a base URL rather than an exception.
        /// </summary>
        public static string GetTableauUrl(BIModel tableauBiModel, BIModelType ModelType, string reportPath, string SelectedFormat, string tableauSiteId,
            string tableauViewid, string tableauWorkBookId, string urlParameters)
        {
            string url = string.Empty;
            try
            {
                string fileExt = ".pdf";
                // "DATA", "CSV" and ".CSV" in any case map to ".csv"; any other format is
                // lowercased and given one leading dot, so "PNG" becomes ".png" and ".Pdf" becomes
                // ".pdf".
                if (SelectedFormat.Trim().ToUpper() == "DATA" || SelectedFormat.Trim().ToUpper() == ".CSV" || SelectedFormat.Trim().ToUpper() == "CSV")
                    fileExt = ".csv";
                else
                    fileExt = SelectedFormat.StartsWith(".") ? SelectedFormat.Trim().ToLower() : "." + SelectedFormat.Trim().ToLower();


                bool useApi = false;
                // A missing or non-boolean UseRestAPIForTableauPDF value leaves useApi false, so
                // the view-URL path below is used.
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseRestAPIForTableauPDF"].ToString(), out useApi);

                #region Use Tableau REST API

                if (useApi)
                {
                    url = tableauBiModel.SAP_Rest_Url.Split(new string[] { "auth" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                    url = url + "sites/" + tableauSiteId + "/views/" + tableauViewid;

                    //Add the format name at the end. Note that we do not need ? here.
                    url = url + "/" + (fileExt == ".csv" ? "data" : fileExt.TrimStart('.'));

                    //Add the additional URL parameters at the end of the url.
                    url = url + "?" + urlParameters;
                    return url;
                }
                #endregion
                
                // The regular Url is used unless the model is both a Selenium connection and set
                // to custom credentials; only that combination switches to Additional_url. Either
                // one is lowercased and cut at the first "#/signin".
                if (!tableauBiModel.IsSeleniumConnection || !tableauBiModel.UseCustomCredentials)
                {
                    url = tableauBiModel.Url.ToLower().Split(new string[] { "#/signin" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                }
                else
                {
                    url = tableauBiModel.Additional_url.ToLower().Split(new string[] { "#/signin" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                }

                url = url.TrimEnd('/', '\\') + "/"; //Normalize the trailing slash

                // A path like "Finance//Sales/Overview" splits on "//" into the site "Finance" and
                // the view path "Sales/Overview". Empty pieces are removed, so an empty path gives
                // an empty array, and indexing it throws into the catch, which returns only the
                // base URL.
                string[] reportKeyValue = reportPath.Split(new string[] { "//" }, StringSplitOptions.RemoveEmptyEntries);
                string reportName = string.Empty;
                string reportView;
                if (reportKeyValue.Length > 1)
                {
                    reportName = reportKeyValue[0];
                    if (ModelType == BIModelType.TableauHyper)
                    {
                        // For TableauHyper the last "/" segment is dropped, so "Sales/Overview/x"
                        // becomes "Sales/Overview". A view path with no "/" makes Substring throw,
                        // and the catch then returns the base URL.
                        reportView = reportKeyValue[1].Substring(0, reportKeyValue[1].LastIndexOf("/"));

                        // With site "Finance", view "Sales/Overview" and ".pdf" this gives
                        // "<base>t/Finance/views/Sales/Overview.pdf". Every "sheets/" is removed,
                        // and trailing slashes are trimmed before the extension is appended.
                        url = url + "t/" + reportName + "/views/" + reportView.Replace("sheets/", "").TrimEnd('/').TrimEnd('\\') + fileExt;
                    }
                    else
                    {
                        url = url + "t/" + reportName + "/views/" + reportKeyValue[1].Replace("sheets/", "").TrimEnd('/').TrimEnd('\\') + fileExt;
                    }
                }
                else
                {
                    reportName = reportKeyValue[0];
                    // With no "//" in the path, the URL has no "t/<site>" segment, so the view is
                    // addressed on the default site.
                    url = url + "views/" + reportName.Replace("sheets/", "").TrimEnd('/').TrimEnd('\\') + fileExt;
                }

                //Note that this is for downloading the PDF and this ":embed=y" should be okay.
                url = url + "?:embed=y&" + urlParameters;
                // In both branches the extra parameters follow ":embed=y&" and are appended
                // exactly as given.
                return url;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                return url;
            }
        }

    }
}
