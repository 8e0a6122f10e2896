/*
 * Turns the result object returned from a browser-side JavaScript run into result fields and
 * test-case metadata on the performance run model. It unpacks the nested "responseData" payload,
 * parsing it as JSON under the Edge browser and converting a key/value collection otherwise, and
 * stores its complete log as bytes in MetricsData. It then records load and interactivity flags, a
 * success entry, any browser error and the page's report data. Start and stop timestamps for load,
 * parameters, filters and snapshot become TimeLineModel entries, and three of these spans are
 * summed into JavascriptRunDuration. Finally the MetaData collection is serialized and logged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Selvivik.Common;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Newtonsoft.Json;
using Selvivik.Data;
using Selvivik.Entities;
using Telerik.Windows.Controls;
using System.Windows;
using Microsoft.PowerBI.Api.Models;
using Telerik.Windows.Controls.GridView;

namespace Selvivik.CommonControls.Model.Performance
{
    public partial class PerformanceRunModel : SelvivikViewModelBase
    {

         /// <summary>
         /// When reportData is null, every parsing step is skipped and only the final logging block
         /// runs over whatever MetaData already holds.
         /// </summary>
         private void ReadJsApi_ResponseResults(object reportData)
        {

            if (reportData != null)
            {

                // The code that follows indexes this dictionary directly, so the method expects a
                // Dictionary<string, object> that carries a "responseData" entry.
                var apiResponseData = reportData as Dictionary<string, object>;
                Dictionary<string, object> apiData = new Dictionary<string, object>();
                // Under Edge the payload is first read as JSON text. If that fails, it is read as
                // a key/value collection. If both fail, apiData stays empty and the CompleteLog
                // step finds nothing.
                if (Model.SelectedBrowser == Browser.EdgeBrowser)
                {
                    try
                    {
                        apiData =  JsonConvert.DeserializeObject<Dictionary<string, object>>(apiResponseData["responseData"].ToString());
                    }
                    catch
                    {
                        try
                        {
                            var responseDataDeserialized = apiResponseData["responseData"] as ICollection<KeyValuePair<string, object>>;
                            apiData = responseDataDeserialized.ToDictionary(e => e.Key, e => e.Value);
                        }
                        catch
                        {
                            
                        }
                        
                    }
                }
                else
                {
                    // Other browsers deliver the payload as a key/value collection. ToDictionary
                    // throws ArgumentException if that collection repeats a key.
                    var responseDataDeserialized = apiResponseData["responseData"] as ICollection<KeyValuePair<string, object>>;
                    apiData = responseDataDeserialized.ToDictionary(e => e.Key, e => e.Value);
                }
                           
                try
                {
                    // completeLog is dynamic, so the GetBytes overload is picked at runtime.
                    // UTF-16 gives two bytes per character, so "ab" becomes 4 bytes. Any failure
                    // here is swallowed so the remaining metadata is still collected.
                    if (apiData.ContainsKey("CompleteLog"))
                    {
                        dynamic completeLog = apiData["CompleteLog"];
                        if (completeLog != null)
                        {
                            MetricsData = Encoding.Unicode.GetBytes(completeLog);

                            Selvivik.Common.Logging.Logger4Net.Write(typeof(Selvivik.Common.Logging.Logger4Net), Selvivik.Common.Logging.LogLevel.Trace, completeLog);
                        }
                    }
                }
                catch (Exception ex)
                {

                }
                // vizLoaded ends up true only when both IsLoaded and IsInteractive read "true"
                // after ToLower. A boxed bool True prints "True" and therefore passes.
                var vizLoaded = false;
                object loaded = string.Empty;
                // TryGetValue overwrites the empty-string initializer with null when the key is
                // absent, so Viz_Loaded is then recorded with a null value.
                apiResponseData.TryGetValue("IsLoaded", out loaded);
                MetaData.Add(new TestCaseMetaData() { Key = "Viz_Loaded", Value = loaded });

                if (loaded != null && loaded.ToString().ToLower() == "true")
                {

                    // IsInteractive is read and recorded only after IsLoaded has passed.
                    object isInteractve = string.Empty;
                    apiResponseData.TryGetValue("IsInteractive", out isInteractve);
                    MetaData.Add(new TestCaseMetaData() { Key = "Viz_Interactive", Value = isInteractve });

                    if (isInteractve != null && isInteractve.ToString().ToLower() == "true")
                    {
                        vizLoaded = true;

                    }
                    else
                    {
                        Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Warn, "Vizualisation Load failed");
                    }
                }

                if (!vizLoaded)
                {
                    // The text is appended to Message with no separator.
                    Message += "Loading Visualization Failed";
                }


                // This entry captures Message as it stands now. Error text appended just below is
                // therefore missing from IsSuccess but present in Message afterwards.
                MetaData.Add(new TestCaseMetaData() { Key = "IsSuccess", Value = new Dual(vizLoaded.ToString(), Message) });

                if (apiResponseData.ContainsKey("Error"))
                {
                    Message += apiResponseData["Error"].ToString();
                    MetaData.Add(new TestCaseMetaData() { Key = "Browser_Error", Value = apiResponseData["Error"].ToString() });
                }

                // The lookup key is the URL-decoded page name, so "Sales%20Report" matches the key
                // "Sales Report". A conversion failure on the dynamic assignment is swallowed.
                if (apiResponseData.ContainsKey(HttpUtility.UrlDecode(Model.PageName)))
                {
                    dynamic reports = apiResponseData[HttpUtility.UrlDecode(Model.PageName)];
                    if (reports != null)
                    {
                        try
                        {
                            ResultData = reports;
                        }
                        catch (Exception ex)
                        {

                        }
                    }
                }

                // Each TimeSpan starts at zero and stays zero unless both of its timestamps are
                // present. A missing pair therefore adds nothing to the summed duration.
                TimeSpan loadTime = new TimeSpan();

                dynamic vizLoadStartTime = null;
                dynamic vizLoadEndTime = null;



                if (apiResponseData.ContainsKey("VizLoadStartTimer"))
                {
                    dynamic st = apiResponseData["VizLoadStartTimer"];
                    // The runtime cast requires the stored value to already be a DateTime.
                    vizLoadStartTime = (DateTime)st;

                }

                if (apiResponseData.ContainsKey("VizLoadEndTimer"))
                {
                    dynamic et = apiResponseData["VizLoadEndTimer"];
                    vizLoadEndTime = (DateTime)et;
                    var td = (DateTime)et;
                    // The end time is moved back 4000 ms before the span is taken. With start
                    // 10:00:00 and end 10:00:07, the recorded load time is 3 seconds.
                    vizLoadEndTime = td.AddMilliseconds(-4000);

                }


                // Viz_LoadTime is added only when both ends exist, and it uses the shifted end
                // time.
                if (vizLoadStartTime != null && vizLoadEndTime != null)
                {
                    TimeSpan span = (DateTime)vizLoadEndTime - (DateTime)vizLoadStartTime;
                    loadTime = span;
                    MetaData.Add(new TestCaseMetaData() { Key = "Viz_LoadTime", Value = new TimeLineModel() { StartTime = (DateTime?)vizLoadStartTime, EndTime = (DateTime?)vizLoadEndTime, Duration = loadTime.TotalSeconds } });
                }

                // Parameter timing follows the same start/stop pairing as load time, without any
                // offset.
                TimeSpan applyParametersTime = new TimeSpan();
                dynamic parametersStartTimer = null;
                dynamic parametersStopTime = null;
                if (apiResponseData.ContainsKey("ApplyParametersStartTimer"))
                {
                    dynamic st = apiResponseData["ApplyParametersStartTimer"];
                    parametersStartTimer = (DateTime)st;
                }

                if (apiResponseData.ContainsKey("ApplyParametersStopTimer"))
                {
                    dynamic pt = apiResponseData["ApplyParametersStopTimer"];
                    parametersStopTime = (DateTime)pt;
                }

                if (parametersStartTimer != null && parametersStopTime != null)
                {
                    TimeSpan span = (DateTime)parametersStopTime - (DateTime)parametersStartTimer;
                    applyParametersTime = span;
                    MetaData.Add(new TestCaseMetaData() { Key = "Parameter_ApplyTime", Value = new TimeLineModel() { StartTime = (DateTime?)parametersStartTimer, EndTime = (DateTime?)parametersStopTime, Duration = applyParametersTime.TotalSeconds } });
                }

                // Filter timing uses the same pairing rule, and it also contributes to the
                // JavaScript duration.
                TimeSpan applyFiltersTime = new TimeSpan();
                dynamic filtersStartTimer = null;
                dynamic filtersStopTime = null;

                if (apiResponseData.ContainsKey("ApplyFiltersStartTimer"))
                {
                    dynamic st = apiResponseData["ApplyFiltersStartTimer"];
                    filtersStartTimer = (DateTime)st;
                }

                if (apiResponseData.ContainsKey("ApplyFiltersStopTimer"))
                {
                    dynamic pt = apiResponseData["ApplyFiltersStopTimer"];
                    filtersStopTime = (DateTime)pt;
                }

                if (filtersStartTimer != null && filtersStopTime != null)
                {
                    TimeSpan span = (DateTime)filtersStopTime - (DateTime)filtersStartTimer;
                    applyFiltersTime = span;
                    MetaData.Add(new TestCaseMetaData() { Key = "Filter_ApplyTime", Value = new TimeLineModel() { StartTime = (DateTime?)filtersStartTimer, EndTime = (DateTime?)filtersStopTime, Duration = applyFiltersTime.TotalSeconds } });
                }

                // Snapshot timing is recorded as metadata only; it is not part of
                // JavascriptRunDuration below.
                TimeSpan snapshotTime = new TimeSpan();
                dynamic snapshotStartTimer = null;
                dynamic snapshotStopTime = null;
                if (apiResponseData.ContainsKey("SnapshotStartTimer"))
                {
                    dynamic st = apiResponseData["SnapshotStartTimer"];
                    snapshotStartTimer = (DateTime)st;
                }

                if (apiResponseData.ContainsKey("SnapshotStopTimer"))
                {
                    dynamic pt = apiResponseData["SnapshotStopTimer"];
                    snapshotStopTime = (DateTime)pt;
                }

                if (snapshotStartTimer != null && snapshotStopTime != null)
                {
                    TimeSpan span = (DateTime)snapshotStopTime - (DateTime)snapshotStartTimer;
                    snapshotTime = span;
                    MetaData.Add(new TestCaseMetaData() { Key = "Snapshot_ApplyTime", Value = new TimeLineModel() { StartTime = (DateTime?)snapshotStartTimer, EndTime = (DateTime?)snapshotStopTime, Duration = snapshotTime.TotalSeconds } });
                }

                // The run duration sums load, parameter and filter spans. For example, 3 s + 1.25
                // s + 0.5 s gives 4.75 s.
                var javasciptRuntime = loadTime.Add(applyParametersTime);
                javasciptRuntime = javasciptRuntime.Add(applyFiltersTime);


                JavascriptRunDuration = javasciptRuntime.TotalSeconds;
                // Math.Round with two digits uses the default midpoint-to-even rule.
                JavascriptRunDuration = Math.Round(JavascriptRunDuration, 2);
                MetaData.Add(new TestCaseMetaData() { Key = "JavaScript_RunDuration", Value = JavascriptRunDuration });
            }

            // This block runs whether or not reportData was null. Any serialization failure is
            // logged rather than thrown.
            try
            {
                var metadataStr = JsonConvert.SerializeObject(MetaData);

                Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Verbose, metadataStr);

                // The serialized JSON is read back into a new collection, and only each entry's
                // Key is written to the log.
                var metadata = JsonConvert.DeserializeObject<ObservableCollection<TestCaseMetaData>>(metadataStr);
                foreach (var item in metadata)
                {
                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Verbose, item.Key);
                }

            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }


        }
    }
}
