using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.Entities;

namespace Selvivik.Data
{
    public partial class TableauServiceContext
    {
        /// <summary>
        /// Sends one viz request of a performance run (bootstrap, tab change, custom views or post
        /// load) with the connection's cookies and session and returns the response body. A POST
        /// carries postData as its form body. The configured RequestResponseWaitTime is waited
        /// before the request and added to ignore_time, so the caller can leave it out of its
        /// timing. Failures reach the caller.
        /// </summary>
        public byte[] DownloadFileBytesTableau(string url, CookieContainer container, BIModel model, string postData, int timeout, string method, BITableauRunType runType, Dictionary<string, string> enterpriseInfo, ref double ignore_time)
        {
            Logger4Net.Write(LogLevel.Info, "Requesting Url : " + url + " (" + runType + (enterpriseInfo != null ? ", " + string.Join(", ", enterpriseInfo.Select(e => e.Key + ": " + e.Value)) : string.Empty) + ")");
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.CookieContainer = container ?? model.Additional_cookie;
            req.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
            req.Timeout = timeout * 1000;
            req.Method = method;
            if (req.CookieContainer != null && !string.IsNullOrEmpty(model.Additional_url))
            {
                Cookie xsrf = req.CookieContainer.GetCookies(new Uri(model.Additional_url)).Cast<Cookie>().LastOrDefault(c => c.Name.ToUpper() == "XSRF-TOKEN");
                if (xsrf != null)
                    req.Headers.Add("X-XSRF-TOKEN", xsrf.Value);
            }
            req.Headers.Add("X-Tableau-Auth", model.SessionId);

            int requestWaitTime = 0;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["RequestResponseWaitTime"], out requestWaitTime);
            Thread.Sleep(requestWaitTime * 1000);
            ignore_time += requestWaitTime;

            if (method == "POST")
            {
                byte[] data = Encoding.UTF8.GetBytes(postData ?? string.Empty);
                req.ContentType = "application/x-www-form-urlencoded";
                req.ContentLength = data.Length;
                using (Stream stream = req.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
            }
            using (WebResponse webResponse = req.GetResponse())
            using (Stream resStream = webResponse.GetResponseStream())
            {
                return Cookie_Container.ReadFully(resStream);
            }
        }

        /// <summary>
        /// Asks the viz session at url to save the metrics of the view whose content url is given
        /// and returns them (CSV). The view's parameters are the form body of the POST (a GET when
        /// getRequest is set).
        /// </summary>
        public byte[] DownloadMetricsTableau(string url, CookieContainer container, BIModel model, int timeout, string contentUrl, bool getRequest, string parameters)
        {
            Logger4Net.Write(LogLevel.Info, "Tableau metrics of " + contentUrl);
            double ignore_time = 0;
            return DownloadFileBytesTableau(url, container, model, parameters, timeout, getRequest ? "GET" : "POST", BITableauRunType.Metrics, null, ref ignore_time);
        }
    }
}
