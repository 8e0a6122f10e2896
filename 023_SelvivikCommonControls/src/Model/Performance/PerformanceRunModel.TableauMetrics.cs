/*
 * Runs one report page through a browser or an HTTP request and captures its data or timing. For
 * Tableau models it derives a content URL and query string from the page path, runs browser steps
 * through TableauDataService, and stores the matching sheet's JSON as UTF-8 bytes in ResultData.
 * For PowerBI models in javascript format it dispatches to a browser in a similar way and passes
 * the result to ReadJsApi_ResponseResults. In other PowerBI formats it appends configured
 * parameters to the url, fetches the HTML document, and adds a timed WebResponseModel to the
 * caller's collection. MetaData creates its collection on first read and, when set, takes the
 * JavaScript run duration from it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using Selvivik.Entities;
using Selvivik.Common;
using System.Diagnostics;
using Selvivik.Data;
using System.Dynamic;
using Selvivik.Common.Logging;
using System.Data.SQLite;
using Microsoft.Rest;
using Microsoft.PowerBI.Api.Models;
using Microsoft.PowerBI.Api;
using static Selvivik.Common.DelegateFactory;
using System.Text;
using System.Web;
using Selvivik.Controls.Browser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Selvivik.Common.Helper;

namespace Selvivik.CommonControls.Model.Performance
{
    public partial class PerformanceRunModel : Entities.SelvivikViewModelBase
    {
        /// <summary>
        /// The url and web_model references, and webresponse_col, are changed only on the
        /// non-javascript PowerBI path; row_count becomes the maxrows parameter, and
        /// RequestResponseWaitTime is read as seconds.
        /// </summary>
        private void Run_Tableau_InitialRequest_Metrics(int row_count, ref string url, WebResponseModelCollection webresponse_col, ref WebResponseModel web_model,int RequestResponseWaitTime)
        {
            // The clone, not BIModel, receives the content URL set below and is the object passed
            // to every service call.
            var bimodel_clone = (BIModel)BIModel.Clone();
            TableauDataService tab_service = new TableauDataService();

            if (this.Model.Model_type == BIModelType.Tableau)
            {

                // Drops the last path segment, which is the sheet name; "x/sheets/A/B/Sheet1"
                // gives "x/sheets/A/B".
                bimodel_clone.tableau_content_url = this.Model.PagePath.Substring(0, this.Model.PagePath.LastIndexOf('/'));

                var index = bimodel_clone.tableau_content_url.IndexOf("/sheets/") + 8;
                // Takes the text after "/sheets/"; when it has three segments the last one is
                // trimmed too, so "x/sheets/A/B/C" becomes "x/sheets/A/B", while "A/B" is left as
                // it is.
                var unmapped_part = bimodel_clone.tableau_content_url.Substring(index, bimodel_clone.tableau_content_url.Length - index);
                if (unmapped_part.Split('/').Length == 3)
                {
                    bimodel_clone.tableau_content_url = bimodel_clone.tableau_content_url.Substring(0, bimodel_clone.tableau_content_url.LastIndexOf('/'));
                }

                // With Parameters "p=1", a page path ending in "My Sheet" and row_count 100, this
                // gives "p=1&sheetName=My+Sheet&maxrows=100&:refresh=yes".
                var report_para1 = string.Format("{0}&sheetName={1}&maxrows={2}&:refresh={3}", this.Model.Parameters, HttpUtility.UrlEncode(this.Model.PagePath.Split('/').Last()), row_count, "yes");

                var safeList = GetSeleniumStepsForRun(bimodel_clone);

                // Assigned before the dispatch so every browser service except the headless one
                // receives a callback for posting messages.
                PostCallBack = new PostMessageDelegate(PostMessage);

                dynamic result = null;
                // Times only the browser call; the duration is logged in seconds at debug level.
                Stopwatch sw1 = new Stopwatch();
                sw1.Start();
                if (bimodel_clone.SelectedBrowser == Browser.Headless)
                {
                    // The id is TestplanRunId, TestCaseId and PageName joined by underscores,
                    // followed directly by a new GUID; this path gets no report_para1.
                    result = tab_service.ExecuteUsing_Cefsharp_HeadlessBrowser(bimodel_clone,
                        safeList, string.Format("{0}_{1}_{2}" + Guid.NewGuid().ToString(), TestplanRunId, TestCaseId, this.Model.PageName), null);
                }
                else if (bimodel_clone.SelectedBrowser == Browser.CefSharp)
                {
                    var timeout = 0;
                    // The timeout stays 0 when the setting is not a whole number.
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out timeout);
                    Guid guid = Guid.NewGuid();
                    var browserProperties = new BrowserProperties(guid.ToString(), bimodel_clone.SelectedBrowser, timeout, BIModel.Mapping);
                    result = tab_service.ExecuteUsing_Cefsharp_WPFBrowser(bimodel_clone, browserProperties, safeList, report_para1, false, PostCallBack);

                }
                else if (bimodel_clone.SelectedBrowser == Browser.EdgeBrowser)
                {
                    result = tab_service.ExecuteUsing_EdgeBrowser(bimodel_clone, safeList, report_para1, Guid.NewGuid().ToString(), false, (dynamic)BrowserControl, PostCallBack);
                }
                else
                {
                    // Any browser not handled above falls back to reading sheet data from the viz.
                    result = tab_service.GetSheetDataFromViz(bimodel_clone,
                        report_para1, safeList, true, PostCallBack);
                }

                sw1.Stop();
                Logger4Net.Write(LogLevel.Debug, "Benchmark Duration : " + sw1.Elapsed.TotalSeconds);


                if (result != null)
                {
                    var result_dict = result as Dictionary<string, object>;
                    // An "Error" entry is appended to Message, but any "responseData1" entry is
                    // still processed afterwards.
                    if (result_dict.ContainsKey("Error"))
                    {
                        Message += (result_dict["Error"].ToString());
                    }
                    if (result_dict.ContainsKey("responseData1"))
                    {
                        dynamic response = result_dict["responseData1"];
                        foreach (var data in response)
                        {
                            var pair = (KeyValuePair<string, object>)data;
                            // The page name is stored with %2F and %5C escapes, so it is decoded
                            // before comparing; "Sales%2FQ1" matches the key "Sales/Q1".
                            if (pair.Key == this.Model.PageName.Replace("%2F", "/").Replace("%5C", "\\"))
                            {
                                try
                                {
                                    var resultStr = JsonConvert.SerializeObject(pair.Value);
                                    // An empty JSON array is stored as zero bytes rather than the
                                    // text "[]".
                                    if (resultStr.Trim() == "[]")
                                    {
                                        resultStr = string.Empty;
                                    }
                                    ResultData = UTF8Encoding.UTF8.GetBytes(resultStr);
                                    break;
                                }
                                catch (Exception)
                                {
                                    // A serialization failure ends the search and leaves
                                    // ResultData as it was.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            else if (this.Model.Model_type == BIModelType.PowerBI)
            {
                // The format is compared case-insensitively, so "JavaScript" also takes the
                // browser path.
                if (this.Model.SelectedFormat.Equals("javascript", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Derives the content URL and query string exactly as the Tableau branch does.
                    bimodel_clone.tableau_content_url = this.Model.PagePath.Substring(0, this.Model.PagePath.LastIndexOf('/'));

                    var index = bimodel_clone.tableau_content_url.IndexOf("/sheets/") + 8;
                    var unmapped_part = bimodel_clone.tableau_content_url.Substring(index, bimodel_clone.tableau_content_url.Length - index);
                    if (unmapped_part.Split('/').Length == 3)
                    {
                        bimodel_clone.tableau_content_url = bimodel_clone.tableau_content_url.Substring(0, bimodel_clone.tableau_content_url.LastIndexOf('/'));
                    }

                    var report_para1 = string.Format("{0}&sheetName={1}&maxrows={2}&:refresh={3}", this.Model.Parameters, HttpUtility.UrlEncode(this.Model.PagePath.Split('/').Last()), row_count, "yes");

                    var safeList = GetSeleniumStepsForRun(bimodel_clone);

                    PostCallBack = new PostMessageDelegate(PostMessage);

                    dynamic result = null;
                    Stopwatch sw1 = new Stopwatch();
                    sw1.Start();
                    if (bimodel_clone.SelectedBrowser == Browser.Headless)
                    {
                        result = tab_service.ExecuteUsing_Cefsharp_HeadlessBrowser(bimodel_clone,
                            safeList, string.Format("{0}_{1}_{2}" + Guid.NewGuid().ToString(), TestplanRunId, TestCaseId, this.Model.PageName), null);
                    }
                    else
                    if (bimodel_clone.SelectedBrowser == Browser.EdgeBrowser)
                    {
                        result = tab_service.ExecuteUsing_EdgeBrowser(bimodel_clone, safeList, report_para1, Guid.NewGuid().ToString(), false, (dynamic)BrowserControl, PostCallBack);
                    }
                    else if (bimodel_clone.SelectedBrowser == Browser.CefSharp)
                    {
                        var timeout = 0;
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out timeout);
                        var browserProperties = new BrowserProperties(Guid.NewGuid().ToString(), bimodel_clone.SelectedBrowser, timeout, BIModel.Mapping);
                        result = tab_service.ExecuteUsing_Cefsharp_WPFBrowser(bimodel_clone, browserProperties, safeList, report_para1, false, PostCallBack);

                    }
                    else
                    {
                        // Unlike the Tableau branch, the fallback runs the steps directly without
                        // report_para1.
                        result = tab_service.ExecuteSeleniumSteps(bimodel_clone, safeList, true, PostCallBack);
                    }
                    sw1.Stop();
                    Logger4Net.Write(LogLevel.Debug, "Benchmark Duration : " + sw1.Elapsed.TotalSeconds);
                    // Parsing of the browser result is left to ReadJsApi_ResponseResults; nothing
                    // is read from the result here.
                    ReadJsApi_ResponseResults(result);
                }
                else
                {
                    string bootstrap_session = string.Empty;
                    // Both settings are read on every request, even when the run type uses neither
                    // of them.
                    var metrics_recorder = ConfigSharedData.Instance.ConfigSettings["TableauMetricsRecorder"].ToString();
                    var initial_req_parameters = ConfigSharedData.Instance.ConfigSettings["TableauInitialReqParameters"].ToString();
                    // The run type selects which configured parameter string is appended;
                    // "...?a=1" becomes "...?a=1&" followed by that setting.
                    if (this.Model.BITab_runtype == BITableauRunType.InitialRequest)
                    {
                        url = url + "&" + initial_req_parameters;
                    }
                    if (this.Model.BITab_runtype == BITableauRunType.Metrics)
                    {
                        url = url + "&" + metrics_recorder;
                    }
                    web_model = new WebResponseModel();
                    web_model.Url = url;
                    // StartTime and EndTime use the local clock and bracket only the document
                    // fetch.
                    web_model.StartTime = DateTime.Now;
                    web_model.RequestType = "Page Load";
                    ResultData = TableauServiceContext.Instance.GetHTMLReportDocumentData(BIModel, url, this.Model.Settings.TimeOut, BIModel.Additional_cookie, ref bootstrap_session, true);
                    // Converts the wait time from seconds to milliseconds; 5 becomes 5000.
                    web_model.Ignore_time = RequestResponseWaitTime * 1000;
                    web_model.EndTime = DateTime.Now;
                    // The session value returned through the ref argument is kept in
                    // Tabbootstrapsession.
                    Tabbootstrapsession = bootstrap_session;
                    webresponse_col.Add(web_model);
                }
            }
        }

        /// <summary>
        /// Collection of key/value metadata for the test case, also used to supply the JavaScript
        /// run duration.
        /// </summary>
        public ObservableCollection<TestCaseMetaData> MetaData
        {
            get
            {
                // Created on first read, so the getter never returns null.
                if (_metaData == null)
                {
                    _metaData = new ObservableCollection<TestCaseMetaData>();
                }

                return _metaData;
            }
            set 
            { 
                _metaData = value;
                // Reads through the getter, so assigning null leaves a new empty collection in
                // place and skips this block.
                if(MetaData != null && MetaData.Count >0)
                {
                    // Only the first entry with this key is used; when none exists,
                    // JavascriptRunDuration keeps its previous value.
                    var val = _metaData.Where(d => d.Key == "JavaScript_RunDuration").FirstOrDefault();
                    if (val != null)
                    {
                        JavascriptRunDuration = Selvivik.Entities.TypeHelper.ToDouble(val.Value);
                    }
                    // Raised for any non-empty collection, whether or not a duration entry was
                    // found.
                    OnPropertyChanged(() => RunDuration);
                }
                    
                // Raised on every assignment, including null or empty collections.
                OnPropertyChanged(() => MetaData); 
            }
        }
    }
}
