/*
 * Looks up one project on a Tableau site through its REST API and searches nested JSON for
 * properties with given names. GetSiteId first changes process-wide ServicePointManager settings.
 * It renews the model's session when IsSessionAlive reports it dead. Then, for each '|'-separated
 * entry in Paths, it pages through the site's project listing and picks the parsed item whose
 * sap_item_CUID equals that entry. FindProperty and FindPropertyTabChange are twin recursive
 * depth-first searches over nested JObject values, returning the first property named VIEWIDS or
 * SHEETLAYOUTINFO.
 */
namespace Selvivik.Data
{
    using Selvivik.Entities;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Xml.Linq;

    public partial class TableauServiceContext
    {
        /// <summary>
        /// The result depends on Paths: the match for its last entry, null when that entry matched
        /// nothing, or the empty BIModel created below when Paths is empty. Any exception is logged
        /// and stops all remaining work, returning whatever was set so far; this includes a
        /// non-success HTTP status thrown by GetResponse.
        /// </summary>
        public BIModel GetSiteId(BIModel model)
        {
            BIModel modelResult = new BIModel();
            try
            {
                // These ServicePointManager settings are static and apply to every connection in
                // the process, not just to this call.
                System.Net.ServicePointManager.Expect100Continue = false;
                System.Net.ServicePointManager.DefaultConnectionLimit = 0x30;
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                int timeOut = 100;
                // int.TryParse writes 0 to its out value on failure, so a missing or malformed
                // setting yields 0, not the 100 seeded above. The value is read as seconds and
                // multiplied by 1000 into milliseconds.
                int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out timeOut);
                System.Net.ServicePointManager.MaxServicePointIdleTime = timeOut * 0x3e8;
                int requestReadTimeOut = 0;
                int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out requestReadTimeOut);
                // A dead session is wiped before CreateSessionIdwithSite runs, so no stale token
                // or cookies reach the new login. The new token is then sent on every page request
                // below.
                if (!IsSessionAlive(model))
                {
                    model.SessionId = string.Empty;
                    model.Cookie = null;
                    model.Additional_cookie = null;
                    model.wSession = null;
                    model.SessionId = CreateSessionIdwithSite(model, false);
                }
                if (!string.IsNullOrEmpty(model.Paths))
                {
                    foreach (string path in model.Paths.Split(new char[] { '|' }))
                    {
                        string uriString = string.Empty;
                        // The collection is rebuilt for each path, so items paged for one path
                        // never count toward another path's match.
                        List<BIModel> collection = new List<BIModel>();
                        int num3 = 0x3e8;
                        // As with the idle time, a failed parse leaves page size or page count at
                        // 0. A page count of 0 skips the request loop entirely, leaving no match
                        // for that path.
                        int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["TableauPageSize"].ToString(), out num3);
                        int num4 = 0;
                        int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["TableauPageCount"].ToString(), out num4);
                        // Seeds the reported total high enough that the first page is always
                        // requested; after each page it is replaced by the total parsed from the
                        // response.
                        int num8 = 0x3e8;
                        for (int i = 0; i < num4; i++)
                        {
                            // Stops once the items on earlier pages exceed the reported total.
                            // Example: with page size 100 and a total of 250, pages 1, 2 and 3 are
                            // fetched, then at i = 3 the check 250 < 300 ends the loop. A total of
                            // exactly 200 still fetches an empty page 3, which the empty-page
                            // check ends.
                            if (num8 < (i * num3))
                            {
                                break;
                            }
                            // Keeps the text before the first "auth" in the REST URL as the API
                            // base. "sites/" is appended directly, so the base needs its trailing
                            // slash.
                            uriString = model.SAP_Rest_Url.Split(new string[] { "auth" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault<string>();
                            uriString = uriString + "sites/" + model.SiteId + "/projects?sort=name:desc&pageSize=" + num3 + "&pageNumber=" + (i + 1);
                            Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Info, "Requesting Url : " + uriString);
                            System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(uriString);
                            try
                            {
                                string credentialsTypeSetting = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                                // Enum.Parse throws on an unknown setting name; the catch below
                                // logs it, and the request proceeds with no credentials set.
                                Selvivik.Common.NetWorkConnectionType connectionType = (Selvivik.Common.NetWorkConnectionType)Enum.Parse(typeof(Selvivik.Common.NetWorkConnectionType), credentialsTypeSetting);
                                if (connectionType.ToString() == "DefaultCredentials")
                                {
                                    request.Credentials = System.Net.CredentialCache.DefaultCredentials;
                                }
                                if (connectionType.ToString() == "DefaultNetworkCredentials")
                                {
                                    request.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                                }
                                if (connectionType.ToString() == "CustomNetworkCredentials")
                                {
                                    string userName = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();
                                    string password = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                                    string domain = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                                    request.Credentials = new System.Net.NetworkCredential(userName, password, domain);
                                }
                            }
                            catch (Exception exception)
                            {
                                Selvivik.Common.Logging.Logger4Net.WriteException(exception);
                            }
                            request.Method = "GET";
                            request.Accept = "*/*";
                            // CommonTimeOut is in seconds; HttpWebRequest.Timeout takes
                            // milliseconds.
                            request.Timeout = requestReadTimeOut * 0x3e8;
                            request.UserAgent = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
                            bool result = false;
                            bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out result);
                            request.AllowAutoRedirect = result;
                            if (result)
                            {
                                request.AllowAutoRedirect = result;
                                int num10 = 0;
                                // MaximumAutomaticRedirections throws on values of zero or less.
                                // So with redirects enabled and no valid count, the outer catch
                                // ends the whole method.
                                int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out num10);
                                request.MaximumAutomaticRedirections = num10;
                            }
                            bool flag3 = false;
                            bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out flag3);
                            request.KeepAlive = flag3;
                            // The session token authenticates each page request, and the extra
                            // session cookies travel in the shared container.
                            request.Headers.Add("X-Tableau-auth", model.SessionId);
                            request.CookieContainer = model.Additional_cookie;
                            string responseText;
                            using (System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)request.GetResponse())
                            using (System.IO.StreamReader reader = new System.IO.StreamReader(response.GetResponseStream(), Encoding.UTF8))
                            {
                                responseText = reader.ReadToEnd();
                            }
                            Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, responseText);
                            // The reported total replaces the seed and drives the stop check at
                            // the top of the next iteration.
                            num8 = ParseTableauPagination(responseText);
                            List<BIModel> list2 = ParseTableauObjectsSites(responseText, "");
                            // An empty page means the listing is exhausted, which ends paging even
                            // if the reported total suggests more items.
                            if (list2.Count <= 0)
                            {
                                break;
                            }
                            collection.AddRange(list2);
                        }
                        // Each path overwrites modelResult, so only the last path's match
                        // survives, and an unmatched last path gives null.
                        modelResult = collection.Where<BIModel>(r => r.sap_item_CUID == path).FirstOrDefault<BIModel>();
                    }
                }
            }
            catch (Exception exception2)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(exception2);
            }
            return modelResult;
        }

        /// <summary>
        /// Searches depth-first below j_object for the first property named VIEWIDS in any letter
        /// case, returning null if none is found.
        /// </summary>
        public JProperty FindProperty(JProperty j_object)
        {
            JProperty property = null;
            // A JProperty's children is just its value. Only a JObject value is walked, so
            // properties inside arrays are never reached.
            foreach (JToken child in j_object.Children())
            {
                // Compares the exact runtime type name, so only JObject itself qualifies.
                if (child.GetType().ToString() == "Newtonsoft.Json.Linq.JObject")
                {
                    foreach (JProperty property2 in ((JObject)child).Properties())
                    {
                        if (property2.Name.ToUpper() == "VIEWIDS")
                        {
                            property = property2;
                            // Leaves only the inner loop. A JProperty has one child, so the outer
                            // loop has nothing left and the match is returned.
                            break;
                        }
                        // Descends into each property's value before moving to the next sibling.
                        // So a deeper match under an earlier sibling wins over a later sibling's
                        // direct match.
                        property = this.FindProperty(property2);
                        if (property != null)
                        {
                            break;
                        }
                    }
                }
            }
            return property;
        }

        /// <summary>
        /// Same depth-first search as FindProperty, but for a property named SHEETLAYOUTINFO in any
        /// case. It shares the same array and type-name limits and returns null when absent.
        /// </summary>
        public JProperty FindPropertyTabChange(JProperty j_object)
        {
            JProperty property = null;
            foreach (JToken child in j_object.Children())
            {
                if (child.GetType().ToString() == "Newtonsoft.Json.Linq.JObject")
                {
                    foreach (JProperty property2 in ((JObject)child).Properties())
                    {
                        if (property2.Name.ToUpper() == "SHEETLAYOUTINFO")
                        {
                            property = property2;
                            break;
                        }
                        // Recursion calls this method, not FindProperty, so the whole subtree is
                        // searched for SHEETLAYOUTINFO only.
                        property = this.FindPropertyTabChange(property2);
                        if (property != null)
                        {
                            break;
                        }
                    }
                }
            }
            return property;
        }
    }
}
