/*
 * Pulls Tableau REST listings for the first BIModel passed in and turns each listed item into a
 * child BIModel for the caller. After making sure the model's session is alive, it walks each
 * '|'-separated segment of the model's Paths. A DataSetRoot model gets its sites, while any other
 * model first resolves the signed-in user's id and, if it is a DashBoardGroup, gets either the
 * user's workbooks, a filtered set of workbooks, or (for the group named Most Viewed) the top
 * views by count. Every request is built the same way from shared configuration settings and the
 * model's auth token and cookies, and each paged loop stops on the page count limit, the parsed
 * total or an empty page. Workbook paging reports its total through the ref counter, and any
 * exception is logged and ends the call with whatever list was built so far.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.IO;
using System.Xml.XPath;
using System.Threading.Tasks;
using System.Text;
using Selvivik.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Selvivik.Common.Helper;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System.Xml.Linq;

namespace Selvivik.Data
{
    public partial class TableauServiceContext
    {
        /// <summary>
        /// Returns the converted child models. totalwork_count is read as the first bound of the
        /// workbook page loop and written back with each parsed total, and a non-empty
        /// filterexpression switches that listing from the user's workbooks to a site-wide name
        /// filter. Site listing and the Most Viewed path use neither of these two arguments.
        /// </summary>
        public List<BIModel> GetAllWorkbooks(List<BIModel> prj_models, ref int totalwork_count, string filterexpression = "")
        {
            // Only the first element is used and the rest are ignored. This line sits outside the
            // try block, so a null list throws ArgumentNullException to the caller instead of
            // being logged.
            BIModel model = prj_models.FirstOrDefault();
            // Results accumulate here, and this list is returned both on success and from the
            // catch, so a failure part-way still hands back the items added before it.
            List<BIModel> list = new List<BIModel>();
            string body = string.Empty;

            try
            {
                // These ServicePointManager settings are process-wide and are set again on every
                // call, so they apply to every HttpWebRequest in the application, not only to the
                // Tableau requests below. Turning off Expect100Continue sends request bodies
                // without first waiting for a 100-Continue reply, and the connection limit allows
                // up to 48 simultaneous connections per host.
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                // Certificates are accepted only when the platform's own validation reported no
                // SSL policy errors, so a name mismatch or an untrusted chain fails the request.
                ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) =>
                {
                    return sslPolicyErrors == SslPolicyErrors.None;
                };
                // Assigning rather than OR-ing leaves TLS 1.2 as the only enabled protocol for new
                // connections.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                int maxservicepointidletime = 100;
                // The setting is in seconds and is converted to milliseconds below, so 100 becomes
                // 100000. TryParse writes 0 to its out argument when parsing fails, so an
                // unparseable value gives an idle time of 0 rather than the initial 100.
                Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out maxservicepointidletime);
                ServicePointManager.MaxServicePointIdleTime = maxservicepointidletime * 1000;


                int timeout = 0;
                // CommonTimeOut is in seconds and is multiplied by 1000 for each request's
                // Timeout; for example, 30 gives 30000 ms.
                Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out timeout);

                // This must run before any request, because each one sends model.SessionId and
                // model.Additional_cookie. A dead session is cleared field by field before a new
                // session id is created, so every request below uses the token from the fresh
                // sign-in.
                if (!IsSessionAlive(model))
                {
                    model.SessionId = string.Empty;
                    model.Cookie = null;
                    model.Additional_cookie = null;
                    model.wSession = null;
                    model.SessionId = CreateSessionIdwithSite(model, false);
                }

                var URLProtocol = model.SAP_Rest_Url.Split(new string[] { "auth" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();

                if (!string.IsNullOrEmpty(model.Paths))
                {
                    // The whole fetch runs once per '|'-separated segment. An empty or null Paths
                    // skips all requests and returns an empty list.
                    foreach (var path in model.Paths.Split('|'))
                    {
                        // Site listing: each site found becomes a DataSetContent child that
                        // carries the site's id and content url.
                        if (model.ModelType == BIModelType.DataSetRoot)
                        {
                            List<BIModel> Site_OBJECTS = new List<BIModel>();
                            int pagesize = 1000;
                            // A page size or count that fails to parse becomes 0 through TryParse.
                            // A page count of 0 means no request is sent and no sites are
                            // returned.
                            Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["TableauPageSize"].ToString(), out pagesize);
                            int pagecount = 0;
                            Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["TableauPageCount"].ToString(), out pagecount);
                            string actual_path = string.Empty;

                            // This starts high so the first pass is never skipped. After each page
                            // it is replaced by the value ParseTableauPagination returns.
                            int total_page = 1000;
                            for (int itr = 0; itr < pagecount; itr++)
                            {
                                // The loop stops once the next page would start beyond the parsed
                                // total. With a page size of 100 and a total of 250, pages at
                                // offsets 0, 100 and 200 are fetched, and the check 250 < 300 ends
                                // the loop before a fourth. The loop also ends at pagecount or on
                                // an empty page.
                                if (total_page < itr * pagesize) break;
                                actual_path = model.SAP_Rest_Url.Split(new string[] { "auth" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                                // An impersonating model asks only for its own site, whose URL
                                // carries no page number. Otherwise all sites are listed sorted by
                                // name, one page at a time.
                                if (model.IsImpersonate)
                                {
                                    actual_path = actual_path + "sites/" + model.SiteId;
                                }
                                else
                                {
                                    actual_path = actual_path + "sites?sort=name:asc&pageSize=" + pagesize + "&pageNumber=" + (itr + 1);
                                }
                                Logger4Net.Write(LogLevel.Info, "Requesting Url : " + actual_path);
                                System.Net.HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(actual_path);
                                try
                                {
                                    string networkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                                    // Enum.Parse throws on a name that is not a
                                    // NetWorkConnectionType member; the catch logs it and the
                                    // request goes out with no credentials set. The three checks
                                    // compare member names, so at most one matches, and any other
                                    // member also leaves Credentials unset.
                                    Selvivik.Common.NetWorkConnectionType connectionType = (Selvivik.Common.NetWorkConnectionType)Enum.Parse(typeof(Selvivik.Common.NetWorkConnectionType), networkCredentialsType);
                                    if (connectionType.ToString() == Selvivik.Common.NetWorkConnectionType.DefaultCredentials.ToString())
                                    {
                                        webRequest.Credentials = CredentialCache.DefaultCredentials;
                                    }
                                    if (connectionType.ToString() == Selvivik.Common.NetWorkConnectionType.DefaultNetworkCredentials.ToString())
                                    {
                                        webRequest.Credentials = CredentialCache.DefaultNetworkCredentials;
                                    }
                                    if (connectionType.ToString() == Selvivik.Common.NetWorkConnectionType.CustomNetworkCredentials.ToString())
                                    {
                                        string uname = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                        string pwd = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                        string domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                        // For the custom type, the user name, password and domain
                                        // are read from configuration on every request.
                                        webRequest.Credentials = new NetworkCredential(uname, pwd, domain);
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
                                bool allowAutoRedirect = false;
                                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out allowAutoRedirect);
                                webRequest.AllowAutoRedirect = allowAutoRedirect;

                                // The redirect limit is applied only when the flag parses as true.
                                // Otherwise redirects are not followed.
                                if (allowAutoRedirect)
                                {
                                    webRequest.AllowAutoRedirect = allowAutoRedirect;
                                    int MaximumAutomaticRedirections = 0;
                                    // A count that fails to parse becomes 0. HttpWebRequest
                                    // rejects a MaximumAutomaticRedirections of 0 or less with
                                    // ArgumentException, which the outer catch logs before
                                    // returning the list built so far.
                                    Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out MaximumAutomaticRedirections);
                                    webRequest.MaximumAutomaticRedirections = MaximumAutomaticRedirections;
                                }
                                bool keepalive = false;
                                // Keep-alive is off unless IncludeKeepAlive parses as true.
                                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out keepalive);
                                webRequest.KeepAlive = keepalive;
                                // Tableau authenticates each REST call by the session token in
                                // this header, so the token set at the session check must be
                                // current. The model's extra cookie container is attached as well.
                                webRequest.Headers.Add("X-Tableau-auth", model.SessionId);
                                webRequest.CookieContainer = model.Additional_cookie;
                                string faxForm;
                                // GetResponse throws a WebException on an error status or a
                                // timeout. Nothing inside the loop catches it, so it ends the
                                // whole call through the outer catch. The using blocks release the
                                // response before the next page is requested.
                                using (HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse())
                                using (StreamReader reader = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8))
                                {
                                    faxForm = reader.ReadToEnd();
                                }
                                // The whole response body is written to the log at Debug level.
                                Logger4Net.Write(LogLevel.Debug, faxForm);
                                // The parsed value replaces total_page and is what the next
                                // iteration's bound check compares against.
                                total_page = ParseTableauPagination(faxForm);
                                List<BIModel> arrcur_SITE_OBJECTS = ParseTableauObjectsSites(faxForm);
                                // An empty page ends paging even if the page count allows more
                                // requests.
                                if (arrcur_SITE_OBJECTS.Count > 0)
                                {
                                    Site_OBJECTS.AddRange(arrcur_SITE_OBJECTS);
                                }
                                else break;
                            }

                            // Sites are sorted by name across all pages before conversion, so the
                            // result list keeps that order.
                            Site_OBJECTS = Site_OBJECTS.OrderBy(r => r.Name).ToList();
                            MenuItemCollection menu_collection = new MenuItemCollection();

                            if (Site_OBJECTS.Count > 0)
                            {
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                });
                            }

                            foreach (var item in Site_OBJECTS)
                            {
                                // actual_path is the last URL requested by the loop above and is
                                // passed on as is. Items for which ConvertItemInfoToBIModel
                                // returns null are skipped.
                                BIModel biModel = ConvertItemInfoToBIModel(actual_path, item);
                                if (biModel != null)
                                {
                                    // Inherit runs first, so the assignments below are the final
                                    // values for these fields, whatever it set.
                                    biModel.Inherit(model);
                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                    });

                                    // The child is scoped to the listed site: its SiteId is the
                                    // site's id and its Paths is the site name.
                                    biModel.SiteId = item.sap_item_CUID;
                                    biModel.Paths = biModel.Name;
                                    biModel.tableau_content_url = item.tableau_content_url;
                                    biModel.ModelType = BIModelType.DataSetContent;
                                    list.Add(biModel);
                                }
                            }
                        }
                        else
                        {
                            // Every non-root model goes through this branch. It resolves the user
                            // id, and then only a DashBoardGroup goes on to list workbooks or
                            // views.
                            BIModel user_model = null;
                            string actual_path = string.Empty;
                            // A stored Tab_UserId skips the user lookup and its requests entirely.
                            string userid = model.Tab_UserId;
                            if(string.IsNullOrEmpty(userid))
                            {
                                //Get USerId by Site Id and Name
                                var li = new List<BIModel>();
                                // The users lookup reads the same TableauPageSize and
                                // TableauPageCount settings as the other listings, with the same
                                // 0-on-failure rule.
                                int pagesize = 1000;
                                Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["TableauPageSize"].ToString(), out pagesize);
                                int pagecount = 0;
                                Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["TableauPageCount"].ToString(), out pagecount);

                                int total_page = 1000;
                                for (int itr = 0; itr < pagecount; itr++)
                                {
                                    // This uses the same paging bound as the site loop, fed by the
                                    // total parsed from each users page.
                                    if (total_page < itr * pagesize) break;
                                    actual_path = model.SAP_Rest_Url.Split(new string[] { "auth" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                                    // A users URL is built for DataSetContent and DashBoardGroup
                                    // models. For any other type, the request goes to the bare REST
                                    // base.
                                    if (model.ModelType == BIModelType.DataSetContent || model.ModelType == BIModelType.DashBoardGroup)
                                    {
                                        actual_path = actual_path + "sites/" + model.SiteId + "/users?sort=name:desc&pageSize=" + pagesize + "&pageNumber=" + (itr + 1);
                                    }
                                    Logger4Net.Write(LogLevel.Info, "Requesting Url : " + actual_path);
                                    // The request setup below matches the site loop: credentials
                                    // by configured type, GET, timeout, user agent, redirect and
                                    // keep-alive settings, then the session token header and
                                    // cookies.
                                    System.Net.HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(actual_path);
                                    try
                                    {
                                        string networkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                                        Selvivik.Common.NetWorkConnectionType connectionType = (Selvivik.Common.NetWorkConnectionType)Enum.Parse(typeof(Selvivik.Common.NetWorkConnectionType), networkCredentialsType);
                                        if (connectionType.ToString() == Selvivik.Common.NetWorkConnectionType.DefaultCredentials.ToString())
                                        {
                                            webRequest.Credentials = CredentialCache.DefaultCredentials;
                                        }
                                        if (connectionType.ToString() == Selvivik.Common.NetWorkConnectionType.DefaultNetworkCredentials.ToString())
                                        {
                                            webRequest.Credentials = CredentialCache.DefaultNetworkCredentials;
                                        }
                                        if (connectionType.ToString() == Selvivik.Common.NetWorkConnectionType.CustomNetworkCredentials.ToString())
                                        {
                                            string uname = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                            string pwd = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                            string domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                            webRequest.Credentials = new NetworkCredential(uname, pwd, domain);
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
                                    bool allowAutoRedirect = false;
                                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out allowAutoRedirect);
                                    webRequest.AllowAutoRedirect = allowAutoRedirect;

                                    if (allowAutoRedirect)
                                    {
                                        webRequest.AllowAutoRedirect = allowAutoRedirect;
                                        int MaximumAutomaticRedirections = 0;
                                        Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out MaximumAutomaticRedirections);
                                        webRequest.MaximumAutomaticRedirections = MaximumAutomaticRedirections;
                                    }
                                    bool keepalive = false;
                                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out keepalive);
                                    webRequest.KeepAlive = keepalive;
                                    webRequest.Headers.Add("X-Tableau-auth", model.SessionId);
                                    webRequest.CookieContainer = model.Additional_cookie;
                                    string faxForm;
                                    using (HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse())
                                    using (StreamReader reader = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8))
                                    {
                                        faxForm = reader.ReadToEnd();
                                    }
                                    Logger4Net.Write(LogLevel.Debug, faxForm);
                                    total_page = ParseTableauPagination(faxForm);
                                    // User entries are parsed by the same routine as sites, so
                                    // each user's id arrives in sap_item_CUID, which becomes
                                    // userid below.
                                    List<BIModel> arrcur_USER_OBJECTS = ParseTableauObjectsSites(faxForm);
                                    if (arrcur_USER_OBJECTS.Count > 0)
                                    {
                                        li.AddRange(arrcur_USER_OBJECTS);
                                    }
                                    else break;
                                }

                                // Sorting by name makes the pick below follow name order when
                                // several users match the same name ignoring case; the first match
                                // in sorted order wins.
                                li = li.OrderBy(r => r.Name).ToList();

                                // The name match ignores case through ToUpper. If no user matches,
                                // the user id stays empty.
                                user_model = li.Where(r => r.Name.ToUpper() == ActualUserName.ToUpper()).FirstOrDefault();

                                // Null-conditional access leaves userid null when no user matched.
                                userid = user_model?.sap_item_CUID;
                            }

                            // Only a DashBoardGroup lists workbooks or views. Other non-root types
                            // end here, with nothing added for this segment.
                            if (model.ModelType == BIModelType.DashBoardGroup) //reading workbooks
                            {
                                List<BIModel> Project_OBJECTS = new List<BIModel>();
                                List<BIModel> Project_OBJECTSChildItems = new List<BIModel>();


                                int pagesize = 1000;
                                Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["TableauPageSize"].ToString(), out pagesize);
                                int pagecount = 0;
                                Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["TableauPageCount"].ToString(), out pagecount);

                                int total_page = 1000;

                                // The group name decides the mode, ignoring case. Most Viewed gets
                                // the top views, and any other group lists workbooks page by page.
                                if (model.Name.ToUpper() != "MOST VIEWED")
                                {
                                    // The caller's count seeds the bound, but the first check is
                                    // total_page < 0, so only a negative value skips the first
                                    // page. After that, each parsed total replaces it.
                                    total_page = totalwork_count;
                                    for (int itr = 0; itr < pagecount; itr++)
                                    {
                                        if (total_page < itr * pagesize) break;
                                        actual_path = model.SAP_Rest_Url.Split(new string[] { "auth" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                                        if (string.IsNullOrEmpty(filterexpression))
                                        {
                                            // With no filter, the user's workbooks are listed
                                            // using the userid resolved above.
                                            actual_path = actual_path + "sites/" + model.SiteId + "/users/" + userid + "/workbooks?pageSize=" + pagesize + "&pageNumber=" + (itr + 1);
                                        }
                                        else
                                        {
                                            // filterexpression goes into Tableau's name:in filter
                                            // verbatim between the brackets, so the caller must
                                            // pass names already formatted for that filter. This
                                            // listing covers the whole site rather than one user.
                                            actual_path = actual_path + "sites/" + model.SiteId + "/workbooks?filter=name:in:[" + filterexpression + "]&pageSize=" + pagesize + "&pageNumber=" + (itr + 1);
                                        }

                                        Logger4Net.Write(LogLevel.Info, "Requesting Url : " + actual_path);
                                        System.Net.HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(actual_path);
                                        try
                                        {
                                            string networkCredentialsType = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                                            Selvivik.Common.NetWorkConnectionType connectionType = (Selvivik.Common.NetWorkConnectionType)Enum.Parse(typeof(Selvivik.Common.NetWorkConnectionType), networkCredentialsType);
                                            if (connectionType.ToString() == Selvivik.Common.NetWorkConnectionType.DefaultCredentials.ToString())
                                            {
                                                webRequest.Credentials = CredentialCache.DefaultCredentials;
                                            }
                                            if (connectionType.ToString() == Selvivik.Common.NetWorkConnectionType.DefaultNetworkCredentials.ToString())
                                            {
                                                webRequest.Credentials = CredentialCache.DefaultNetworkCredentials;
                                            }
                                            if (connectionType.ToString() == Selvivik.Common.NetWorkConnectionType.CustomNetworkCredentials.ToString())
                                            {
                                                string uname = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                                string pwd = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                                string domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                                webRequest.Credentials = new NetworkCredential(uname, pwd, domain);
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
                                        bool allowAutoRedirect = false;
                                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out allowAutoRedirect);
                                        webRequest.AllowAutoRedirect = allowAutoRedirect;

                                        if (allowAutoRedirect)
                                        {
                                            webRequest.AllowAutoRedirect = allowAutoRedirect;
                                            int MaximumAutomaticRedirections = 0;
                                            Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out MaximumAutomaticRedirections);
                                            webRequest.MaximumAutomaticRedirections = MaximumAutomaticRedirections;
                                        }
                                        bool keepalive = false;
                                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out keepalive);
                                        webRequest.KeepAlive = keepalive;
                                        webRequest.Headers.Add("X-Tableau-auth", model.SessionId);
                                        webRequest.CookieContainer = model.Additional_cookie;
                                        string faxForm;
                                        using (HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse())
                                        using (StreamReader reader = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8))
                                        {
                                            faxForm = reader.ReadToEnd();
                                        }
                                        Logger4Net.Write(LogLevel.Debug, faxForm);
                                        total_page = ParseTableauPagination(faxForm);
                                        // The latest parsed total is copied to the ref argument
                                        // right away, so the caller sees it even if a later page
                                        // fails.
                                        totalwork_count = total_page;
                                        List<BIModel> Project_OBJECTSChilds = new List<BIModel>();
                                        Project_OBJECTSChilds = ParseTableauObjectsSites(faxForm);

                                        // Each non-empty page of workbooks is appended, and the
                                        // first empty page stops paging.
                                        if (Project_OBJECTSChilds.Count > 0)
                                        {
                                            Project_OBJECTS.AddRange(Project_OBJECTSChilds);
                                        }
                                        else break;
                                    }
                                }
                                else
                                {
                                    // ExtractAllViews gets the same per-request timeout in
                                    // seconds, and its items are ranked here by Views_count.
                                    Project_OBJECTS = ExtractAllViews(model, timeout);

                                    var mostviewedstring = ConfigSharedData.Instance.ConfigSettings["MostViewedCount"].ToString();
                                    // Convert.ToInt32 throws FormatException on non-numeric text,
                                    // which ends the call through the outer catch. A value of 0 or
                                    // less makes Take return no views.
                                    var mostviewed = System.Convert.ToInt32(mostviewedstring);


                                    foreach (var item in Project_OBJECTS.OrderByDescending(r => r.Views_count).Take(mostviewed))
                                    {
                                        // One workbook lookup runs per selected view, one after
                                        // another. It supplies the workbook's content url and
                                        // namespace for the path built below.
                                        BIModel workbook = GetWorkbook(model, model.SiteId, item.Workbook_id);
                                        // actual_path still holds the users URL if the lookup
                                        // above ran, or is empty when a stored user id was used.
                                        BIModel biModel = ConvertItemInfoToBIModel(actual_path, item);
                                        if (biModel != null)
                                        {

                                            biModel.Inherit(model);
                                            ApplicationDispatcher.Instance.Dispatch(() =>
                                            {
                                            });

                                            // Views take the resolved user id and keep their
                                            // workbook, project and view ids, and they are marked
                                            // as coming from a dashboard.
                                            biModel.Tab_UserId = userid;
                                            biModel.SiteId = model.SiteId;
                                            biModel.Workbook_id = item.Workbook_id;
                                            biModel.Project_Id = item.Project_Id;
                                            biModel.FromDashboard = true;
                                            biModel.View_id = item.sap_item_CUID;
                                            biModel.Paths = item.Paths;
                                            biModel.ModelType = BIModelType.Views;
                                            string[] spliter = new String[1];
                                            spliter[0] = "/";
                                            // The workbook's content url is split on every '/',
                                            // with empty pieces kept.
                                            var odb = workbook.tableau_content_url.Split(spliter, StringSplitOptions.None);

                                            var bi_nameSpace = workbook.Bi_namespace_display;
                                            // A namespace named Default, in any case and ignoring
                                            // surrounding spaces, is treated as none, which leaves
                                            // a leading slash in the url built below.
                                            if (bi_nameSpace.ToUpper().Trim() == "DEFAULT")
                                                bi_nameSpace = string.Empty;

                                            string wbook = string.Empty;
                                            // Only the second piece is kept; for example, a/Sales
                                            // gives Sales. A url with fewer than two pieces leaves
                                            // wbook empty.
                                            for (int i = 0; i < odb.Length; i++)
                                            {
                                                if (i == 1)
                                                    wbook = odb[i];

                                            }

                                            // Joins the namespace, the workbook piece and the
                                            // view's own content url with slashes. With namespace
                                            // Finance, workbook Sales and view Overview this gives
                                            // Finance/Sales/Overview, and with a Default namespace
                                            // it gives /Sales/Overview.
                                            biModel.tableau_content_url = bi_nameSpace + "/" + wbook + "/" + item.tableau_content_url;
                                            list.Add(biModel);
                                        }
                                    }
                                    // Skips the workbook conversion below and moves to the next
                                    // path segment, since the views were already added.
                                    continue;
                                }
                                //add to list
                                MenuItemCollection menu_collection = new MenuItemCollection();

                                if (Project_OBJECTS.Count > 0)
                                {
                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                    });
                                }
                                List<BIModel> project_objects = new List<BIModel>();
                                if (!string.IsNullOrEmpty(model.sap_item_CUID))
                                {
                                    project_objects = Project_OBJECTS.ToList();
                                }
                                else
                                {
                                    project_objects = Project_OBJECTS.ToList();
                                }
                                // The name sort does not carry into the result, because the
                                // parallel loop below adds items in whatever order the threads
                                // finish.
                                project_objects = project_objects.OrderBy(r => r.Name).ToList();
                                ParallelOptions parallelOptions = new ParallelOptions();
                                // Up to 500 items can be converted at once, so
                                // ConvertItemInfoToBIModel and Inherit run concurrently on
                                // different items.
                                parallelOptions.MaxDegreeOfParallelism = 500;
                                Parallel.ForEach(project_objects, parallelOptions, item =>
                                {
                                    BIModel biModel = ConvertItemInfoToBIModel(actual_path, item);
                                    if (biModel != null)
                                    {
                                        biModel.Inherit(model);
                                        ApplicationDispatcher.Instance.Dispatch(() =>
                                        {
                                        });

                                        // Workbooks become Dashboards children carrying the
                                        // parent's site, plus each item's project, workbook,
                                        // content url and Paths.
                                        biModel.SiteId = model.SiteId;
                                        biModel.Project_Id = item.Project_Id;
                                        biModel.Workbook_id = item.Workbook_id;
                                        biModel.tableau_content_url = item.tableau_content_url;
                                        biModel.Paths = item.Paths;
                                        biModel.ModelType = BIModelType.Dashboards;
                                        // List<T> is not thread-safe, so each add from the
                                        // parallel loop takes a lock on the result list.
                                        lock (list)
                                        {
                                            list.Add(biModel);
                                        }
                                    }
                                });
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Any exception from session setup, configuration parsing, a request or conversion
                // lands here. It is logged and the partial list is returned, and totalwork_count
                // keeps the last total written before the failure.
                Logger4Net.WriteException(ex);
                return list;
            }
            return list;
        }
    }
}
