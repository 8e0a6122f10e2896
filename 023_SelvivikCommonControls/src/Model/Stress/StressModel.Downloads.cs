/*
 * Builds the dashboard address of a page and performs the timed HTTP requests the stress model
 * relies on. Each request returns a WebResponseModel with its body, status, and start and end
 * times, even when the request fails. The Tableau request goes through the same download, while
 * the dashboard sign-in goes through the shared cookie helper.
 */
#region Using directives

using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using Selvivik.Entities;
using Selvivik.Common.Logging;

#endregion

namespace Selvivik.CommonControls.Model.Stress
{
    public partial class StressModel
    {
        /// <summary>
        /// Dashboard page address of this model on the BI server of the given connection.
        /// </summary>
        public string GetDashboardUrl(BIModel bIModel, StressSettings settings, string userName)
        {
            var baseUrl = bIModel.Url.Split('?').FirstOrDefault();
            // Trailing slashes of the path are dropped before the whole path is escaped, so
            // /shared/Sales/ becomes %2Fshared%2FSales.
            string url = baseUrl + "?Dashboard&PortalPath=" + Uri.EscapeDataString((this.PagePath ?? string.Empty).TrimEnd('/'));
            if (!string.IsNullOrEmpty(this.PageName))
                url += "&Page=" + HttpUtility.UrlEncode(this.PageName);
            // Parameters are appended as they stand, without escaping.
            if (!string.IsNullOrEmpty(this.Parameters))
                url += "&" + this.Parameters;
            return url;
        }

        /// <summary>
        /// Requests the address with the given cookies and times the answer.
        /// </summary>
        public WebResponseModel DownloadFileBytes(string url, CookieContainer cookieContainer, BIModel bIModel, bool countResponse, int runId, BIModelType modelType)
        {
            // StartTime is taken before the response counter and the request are prepared, so the
            // measured span includes that work.
            WebResponseModel model = new WebResponseModel { Url = url, Model_type = modelType, Format = this.SelectedFormat, StartTime = DateTime.Now };
            if (bIModel != null && bIModel.BI_Type != null)
                model.Bi_soft_type = bIModel.BI_Type.softwareType;
            // The counter moves only when asked, and only for the run entry matching runId; with
            // no matching entry, nothing is counted.
            if (countResponse && StressRun_Details != null)
            {
                var runResponseCount = StressRun_Details.Response_Counts.Where(r => r.Run_Id == runId).FirstOrDefault();
                if (runResponseCount != null)
                    runResponseCount.ResponseCount += 1;
            }
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.CookieContainer = cookieContainer ?? new CookieContainer();
                // TimeOut is in seconds: 30 gives a 30000 ms request timeout, and 0 or less keeps
                // the default.
                if (this.TimeOut > 0)
                    request.Timeout = this.TimeOut * 1000;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (var stream = response.GetResponseStream())
                using (var memory = new MemoryStream())
                {
                    stream.CopyTo(memory);
                    model.Data = memory.ToArray();
                    model.HttpResponseCode = response.StatusCode;
                    model.StatusCode = response.StatusCode.ToString();
                }
            }
            catch (WebException ex)
            {
                // Only WebException is handled here. An error response keeps its own status, while
                // a failure with no response, such as a timeout, is recorded as ServiceUnavailable
                // with the exception status as text. Other exceptions leave the method.
                Logger4Net.WriteException(ex);
                var response = ex.Response as HttpWebResponse;
                model.HttpResponseCode = response != null ? response.StatusCode : HttpStatusCode.ServiceUnavailable;
                model.StatusCode = response != null ? response.StatusCode.ToString() : ex.Status.ToString();
            }
            // EndTime is set on both paths, so failed requests are timed too.
            model.EndTime = DateTime.Now;
            return model;
        }

        /// <summary>
        /// Requests a Tableau address (server domain plus the relative key) with the connection's cookies.
        /// </summary>
        public WebResponseModel DownloadFileBytesTableau(string domain, CookieContainer cookieContainer, BIModel bIModel, string key)
        {
            // Slashes at the join are trimmed so that exactly one separates domain and key.
            return DownloadFileBytes(domain.TrimEnd('/') + "/" + key.TrimStart('/'), cookieContainer, bIModel, false, 0, this.Model_type);
        }

        /// <summary>
        /// Signs the user in on the dashboard server and returns the session cookies, or null when no session came.
        /// </summary>
        public CookieContainerData Get11GDashboardCookie(BIModel bIModel, StressSettings settings, string userName)
        {
            var baseUrl = bIModel.Url.Split('?').FirstOrDefault();
            string parameters = string.Format("NQUser={0}&NQPassword={1}", HttpUtility.UrlEncode(bIModel.UserName.Trim()), HttpUtility.UrlEncode(bIModel.Password.Trim()));
            var container = Cookie_Container.Get11GDashboardCookie_Stress(baseUrl, parameters, this.TimeOut, 0, new CookieContainer());
            // Without a container, no data object is made; with an empty container, one is
            // returned marked as not signed in.
            if (container == null)
                return null;
            return new CookieContainerData { UserName = userName, Container = container, isUserSiggnedin = container.Count > 0 };
        }
    }
}
