/*
 * Finds the frames of a document page response, downloads them in parallel with the page's
 * cookies, and folds each result into the model's response-code tallies, byte total and detail
 * records before extending the end time. The whole stream is read here, so the caller cannot read
 * it again afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Selvivik.Common.Logging;

namespace Selvivik.CommonControls.Model.Stress
{
    public partial class StressModel
    {
        /// <summary>
        /// Times the parts of a document page: every frame the response body names (frame or
        /// iframe src) is requested with the same cookies, all parts at once. Each part is counted
        /// and recorded like the initial request, with the initial request's id as its PageId, and
        /// the run's end time grows by the slowest part, since the page is complete only when its
        /// last part has come.
        /// </summary>
        public void GetMaxTimeForDocPart(CookieContainer cookieContainer, Stream stream, List<eGroup> activeGroup, StressRunParameters parameters, WebResponseModel webResponseModel, int userNumber, StressSettings settings)
        {
            try
            {
                string body;
                using (var reader = new StreamReader(stream))
                {
                    body = reader.ReadToEnd();
                }
                Uri pageUri = new Uri(webResponseModel.Url);
                // The pattern captures the quoted src of each frame or iframe tag. Values are
                // HTML-decoded (&amp; becomes &), script and about links are dropped, and relative
                // ones are resolved against the page address. Distinct runs after resolution, so a
                // relative form and an absolute form of one address are fetched only once.
                var partUrls = Regex.Matches(body, "<i?frame\\b[^>]*?\\bsrc\\s*=\\s*[\"']([^\"']+)[\"']", RegexOptions.IgnoreCase)
                    .Cast<Match>()
                    .Select(m => WebUtility.HtmlDecode(m.Groups[1].Value))
                    .Where(u => !u.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase) && !u.StartsWith("about:", StringComparison.OrdinalIgnoreCase))
                    .Select(u => new Uri(pageUri, u).ToString())
                    .Distinct()
                    .ToList();
                // A page without frames leaves the end time and all counters as they were.
                if (partUrls.Count == 0)
                    return;

                WebResponseModel[] parts = new WebResponseModel[partUrls.Count];
                // Each download writes only its own array slot; the shared tallies are updated
                // afterwards in the sequential loop, not from the parallel tasks.
                Parallel.For(0, partUrls.Count, i =>
                {
                    parts[i] = DownloadFileBytes(partUrls[i], cookieContainer, parameters.BIModel, true, parameters.RunId, Model_type);
                });

                double maxTime = 0;
                foreach (WebResponseModel part in parts)
                {
                    part.Parameters = this.Parameters;
                    // Seconds from the run's start to this part's start, rounded to two places: a
                    // part started 12.347 s after the run began records 12.35.
                    part.TotalRunTime = Math.Round((part.StartTime - parameters.RunStartTime).TotalSeconds, 2);
                    part.RunStartTime = parameters.RunStartTime;
                    part.UserCount = userNumber;
                    part.CurrentRunId = parameters.RunId;
                    part.User = webResponseModel.User;
                    part.PageId = webResponseModel.Id;
                    part.PageName = webResponseModel.PageName;
                    part.RequestType = "Document part";
                    if (activeGroup.Contains(eGroup.WebResponseCodes))
                    {
                        string code = ((int)part.HttpResponseCode).ToString();
                        if (ResponseCode.ContainsKey(code))
                            ResponseCode[code] = ResponseCode[code] + 1;
                        else
                            ResponseCode.Add(code, 1);
                    }
                    // A part whose download failed carries no data and adds no bytes.
                    if (part.Data != null)
                        ByteCount += part.Data.Length;
                    if (activeGroup.Contains(eGroup.WebResponseDetails))
                    {
                        InsertWebResponseDetails(parameters.BIModel, parameters.TestPlanId,
                            parameters.TestCaseId, parameters.TestPlanRunId, parameters.RunId, part);
                        this.WebResponseModelCollection.Add(part);
                    }
                    maxTime = Math.Max(maxTime, part.TotalTime);
                }
                // EndTime must already be set; with parts taking 1.2, 3.4 and 0.8 s, it moves 3.4
                // s later.
                this.EndTime = this.EndTime.Value.AddSeconds(maxTime);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
