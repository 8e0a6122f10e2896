/*
 * Loads a mapped Power BI report with its combined report and page filters, runs it in a browser,
 * and stores the outcome on this object: load times, error messages, bookmark data, extracted
 * filters and a snapshot. The method checks the connection and builds the filter text. For private
 * apps it also requests an embed token with row-level identities. It then has PowerBiDataService
 * build a steps table and run it through Selenium or a headless CefSharp browser. Failures are
 * written to Message on a mapping pass and to Run_Message when isRun is true, so one flow serves
 * both passes.
 */
using BusinessObjects.DSWS.Session;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Data;
using Selvivik.Entities;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.PowerBI.Api.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Windows;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBIReport : PBITestCaseBase
    {
        /// <summary>
        /// The result starts true and is cleared by a top-level or details error, a missing details
        /// entry or any exception. A failed connection check, failed token check or error in the
        /// details object returns false at once.
        /// </summary>
        public async Task<bool> Load_PowerBi_Report_ApplyFilters(List<PBIReportViz> vizlist, bool CaptureBookmarks = false, string browser_name = "", bool takesnapshot = false, bool isRun = false, string pagename = null, bool GetFilters = false)
        {
            bool result = true;
            try
            {
                // One service instance both builds the visual steps table and executes it, so it
                // is created before any branch.
                var conSource = new PowerBiDataService(BIModel);
                // Returns before the busy indicator is shown, so a failed connection leaves the
                // indicator as it was.
                if (!await Check_Connection())
                {
                    if (!isRun)
                    {
                        Message += "Failed to Establish Connection.";
                    }
                    else
                    {
                        Run_Message += "Failed to Establish Connection.";
                    }

                    return false;
                }
                BusyModel.SetBusyIndicator(true, "Loading Visualisation for \"" + Mapping_Name + "\" Report...");
                var dataTable = new DataTable();

                // Report-level filters come first; page filters are appended after a comma, so
                // report "A" and page "B" give "A,B", and an empty report text gives just "B".
                string filters = Apply_Filters_Text();

                //reading all pages selected filters if not empty, joining them with other related filters
                PBITestCaseBaseCollection children1 = Children;
                // String Equals against a null pagename is false, so with no page name no page
                // matches and only report filters are used.
                Func<PBITestCaseBase, bool> predicate = (PBITestCaseBase Page) => Page != null && Page.PageId.Equals(pagename);
                var page = children1.Where(predicate).FirstOrDefault();

                if (page != null)
                {
                    string pagefilters = page.Apply_Filters_Text();
                    if (!string.IsNullOrEmpty(pagefilters))
                    {
                        if (!string.IsNullOrEmpty(filters))
                        {
                            filters += "," + pagefilters;
                        }
                        else
                        {
                            filters = pagefilters;
                        }
                    }
                }
                // Private apps need an embed token carrying effective identities; other app types
                // go straight to building the steps table with an empty token.
                if (Mapping_Connection.App_Type.Equals(PowerBiAppType.Private))
                {
                    List<EffectiveIdentity> identities = new List<EffectiveIdentity>();
                    // UsersList holds UTF-8 JSON bytes for a user name and a comma-separated role
                    // string; with no bytes the identity list stays empty.
                    if (UsersList != null && UsersList.Count() > 0)
                    {
                        UsersRoleList = JsonConvert.DeserializeObject<UserandRoles>(Encoding.UTF8.GetString(UsersList));
                        List<string> roles = new List<string>();
                        // Count() here counts characters of the role string, so an empty string
                        // adds no identity. "Sales, Admin" becomes ["Sales", "Admin"] after
                        // trimming.
                        if(UsersRoleList.Roles.Count() > 0)
                        {
                            foreach (string role in UsersRoleList.Roles.Split(','))
                            {
                                roles.Add(role.Trim());
                            }

                            // The identity is limited to the mapped dataset alone.
                            var effectiveIdentity = new EffectiveIdentity(
                                username: UsersRoleList.UserName,
                                roles: roles,
                                datasets: new string[] { Mapping_Dataset_Id }
                            );
                            identities.Add(effectiveIdentity);
                        }
                    }
                    var Mapping_Embed_Token = Selvivik.Data.PowerBIServiceContext.Instance.Get_Embed_Token(Mapping_Connection, Mapping_GroupId, Mapping_ReportId, "", identities);
                    if (!string.IsNullOrEmpty(Mapping_Embed_Token))
                    {
                        if (!isRun)
                        {
                            Message += "Embed Token Generation Failed." + Mapping_Embed_Token;
                        }
                        else
                        {
                            Run_Message += "Embed Token Generation Failed." + Mapping_Embed_Token;
                        }

                        return false;
                    }
                    // With a page name the steps table is not loaded here, so dataTable stays the
                    // empty table created above.
                    if (string.IsNullOrEmpty(pagename))
                    {
                        dataTable = conSource.Load_Embed_Report_Viz_ApplyFilters(Mapping_Connection, GetFilters, Mapping_Name, Mapping_ReportId, Mapping_EmbedUrl, filters, isRun, Mapping_Connection.Embed_Token, CaptureBookmarks, ApplyBookmark, BookmarkData);
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(pagename))
                    {
                        dataTable = conSource.Load_Embed_Report_Viz_ApplyFilters(Mapping_Connection, GetFilters, Mapping_Name, Mapping_ReportId, Mapping_EmbedUrl, filters, isRun, "", CaptureBookmarks, ApplyBookmark, BookmarkData);
                    }
                }

                // The default browser name joins test plan id, test case id and mapping name, so
                // plan 7, case 3 and mapping "Sales" give "7_3_Sales".
                BusyModel.SetBusyIndicator(true, "Executing Scripts for \"" + Name + "\" Report...");
                object dict = null;
                if (string.IsNullOrEmpty(browser_name))
                {
                    browser_name = string.Format("{0}_{1}_{2}", TestPlan.Id, TestCaseId, Mapping_Name);
                }
                // Bookmark capture on a mapping pass forces Chrome on a clone, so BIModel's own
                // SelectedBrowser is not changed.
                if (CaptureBookmarks && !isRun)
                {
                    var targetBi = (BIModel)BIModel.Clone();
                    targetBi.SelectedBrowser = global::Selvivik.Common.Browser.Chrome;


                    dict = conSource.ExecuteSeleniumSteps(targetBi, dataTable, true, browser_name, takesnapshot);
                }
                else if (BIModel.SelectedBrowser == global::Selvivik.Common.Browser.Headless)
                {
                    dict = conSource.ExecuteUsing_Cefsharp_HeadlessBrowser(Mapping_Connection, dataTable, browser_name, "powerbi", takesnapshot);
                }
                else
                {
                    dict = conSource.ExecuteSeleniumSteps(Mapping_Connection, dataTable, true, browser_name, takesnapshot);
                }
                Dictionary<string, object> results = new Dictionary<string, object>();
                if (dict != null)
                {
                    // The executors return a loosely typed object; only a string-keyed dictionary
                    // is read from here on.
                    results = dict as Dictionary<string, object>;
                    // A top-level "Error" marks failure but does not stop processing, so timing,
                    // filters and the snapshot are still read.
                    if (results.ContainsKey("Error"))
                    {
                        if (!isRun)
                        {
                            Message += results["Error"].ToString();
                        }
                        else
                        {
                            Run_Message += results["Error"].ToString();
                        }
                        result = false;
                    }
                    bool showbamobj = false;
                    // Per-report output sits under the URL-decoded mapping name plus "_Details",
                    // so "My%20Report" is looked up as "My Report_Details".
                    if (results.ContainsKey(HttpUtility.UrlDecode(Mapping_Name) + "_" + "Details"))
                    {
                        dynamic resultObj = results[HttpUtility.UrlDecode(Mapping_Name) + "_" + "Details"];
                        // Load timing is measured only on normal loads; bookmark capture skips it.
                        if (!CaptureBookmarks)
                        {
                            //loadstarttime and end time ticks conversion
                            try
                            {
                                // Times arrive as Unix time strings. A missing or unparsable start
                                // time throws to the outer catch below, and no load time is
                                // recorded.
                                DateTime? starttime = FromUnixTime(long.Parse(((IDictionary<string, object>)resultObj)[HttpUtility.UrlDecode(Mapping_Name) + "_Load_StartTime"].ToString()));
                                DateTime? endtime = DateTime.Now;

                                bool error = false;
                                try
                                {
                                    // If the end time cannot be read, endtime stays at now, the
                                    // snapshot later becomes null through showbamobj, and the
                                    // error flag chooses the run fallback below.
                                    endtime = FromUnixTime(long.Parse(((IDictionary<string, object>)resultObj)[HttpUtility.UrlDecode(Mapping_Name) + "_Load_EndTime"].ToString()));
                                }
                                catch (Exception ee)
                                {
                                    Logger4Net.WriteException(ee);
                                    showbamobj = true;
                                    if (!isRun)
                                    {
                                        Message += "error in loading report";
                                    }
                                    else
                                    {
                                        Run_Message += "error in loading report";
                                    }

                                    error = true;
                                }


                                TimeSpan? span = endtime.Value - starttime.Value;
                                try
                                {
                                    // A span that rounds to 0.00 seconds is replaced by now minus
                                    // the start time, so a zero load time is not recorded.
                                    if (Math.Round(span.Value.TotalSeconds, 2) == 0)
                                    {
                                        span = DateTime.Now - starttime.Value;
                                    }

                                    Logger4Net.Write(LogLevel.Debug, "Time Span =" + span.Value.TotalSeconds.ToString());
                                    Logger4Net.Write(LogLevel.Debug, "Start Time =" + starttime.Value.Ticks.ToString());
                                    Logger4Net.Write(LogLevel.Debug, "End Time =" + endtime.Value.Ticks.ToString());
                                }
                                catch (Exception le)
                                {
                                    Logger4Net.WriteException(le);
                                }

                                double timeout = 0;
                                try
                                {
                                    // Time spent rendering bookmarks is subtracted from the span.
                                    // If the key is absent, IgnoreTime keeps the value it already
                                    // had.
                                    if (results.ContainsKey("IgnoreTime"))//checking whether the target took time for rendering bookmarks
                                    {
                                        timeout = double.Parse(results["IgnoreTime"].ToString());
                                        IgnoreTime = timeout;//setting the bookmark output time as ignore
                                    }
                                }
                                catch
                                {

                                }

                                // A span of 12.50 s with IgnoreTime 2.30 gives 10.2. On a run
                                // whose end time failed, RunLoadTime falls back to the mapping
                                // pass's LoadTime.
                                if (isRun)//if run flow
                                {
                                    //error will be true when not able to read endtime from dictionary, indication of bookmark was not  successful
                                    if (error)
                                    {
                                        RunLoadTime = LoadTime;
                                    }
                                    else
                                    {
                                        RunLoadTime = Math.Round((span.Value.TotalSeconds - IgnoreTime), 2);
                                    }
                                }
                                else
                                {
                                    LoadTime = Math.Round((span.Value.TotalSeconds - IgnoreTime), 2);
                                }
                            }
                            catch (Exception e)
                            {
                                Logger4Net.WriteException(e);
                            }
                        }
                        try
                        {
                            // The dynamic ContainsKey is evaluated at runtime. Any binder or
                            // lookup failure is only logged, and processing continues with the
                            // typed check below.
                            if (resultObj.ContainsKey("Error"))
                            {
                                if (!isRun)
                                {
                                    try
                                    {
                                        Message += resultObj["Error"].ToString();
                                        // The error is cast to a dictionary for its
                                        // detailedMessage. If that fails, the catch keeps only the
                                        // text already appended.
                                        Message += ((IDictionary<string, object>)resultObj["Error"])["detailedMessage"].ToString();
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        Run_Message += resultObj["Error"].ToString();
                                        Run_Message += ((IDictionary<string, object>)resultObj["Error"])["detailedMessage"].ToString();
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                return false;
                            }
                        }
                        catch (Exception e)
                        {
                            Logger4Net.WriteException(e);
                        }

                        // Here the error text replaces the message instead of appending to it.
                        // During bookmark capture it goes to bookmarkMessage, so Message and
                        // Run_Message are left unchanged.
                        if (((IDictionary<string, object>)resultObj).ContainsKey("Error"))
                        {
                            showbamobj = true;

                            object errorObj = ((IDictionary<string, object>)resultObj)["Error"];
                            result = false;

                            if (!CaptureBookmarks)
                            {
                                if (!isRun)
                                {
                                    Message = ReadErrorMessage((IDictionary<string, object>)errorObj);
                                }
                                else
                                {
                                    Run_Message = ReadErrorMessage((IDictionary<string, object>)errorObj);
                                }
                            }
                            else
                            {
                                bookmarkMessage = ReadErrorMessage((IDictionary<string, object>)errorObj);
                            }
                            //no filters mapped and report failed to load
                             if(Get_Report_Filters)
                             {
                                Extract_Filters_Run_Mapping(resultObj, isRun, GetFilters);
                             }
                        }
                        else
                        {
                            //reading bookmarkdata for captured page and saving in bookmark portion of the page
                            if(CaptureBookmarks && results.ContainsKey(HttpUtility.UrlDecode(Mapping_Name) + "_" + "Details"))
                            {
                                dynamic resultObj2 = results[HttpUtility.UrlDecode(Mapping_Name) + "_" + "Details"];
                                if(((IDictionary<string, object>)resultObj2)["BookMarkData"] != null)
                                {
                                    BookmarkData = ((IDictionary<string, object>)resultObj2)["BookMarkData"].ToString();
                                }
                            }
                            // A true GetFilters switches on the stored Get_Report_Filters flag. A
                            // false one leaves the flag alone, so an earlier request keeps
                            // extraction on for later loads.
                            if (GetFilters)
                            {
                                Get_Report_Filters = GetFilters;
                            }
                            //extracting mapped filters and slicers
                            if(Get_Report_Filters && results.ContainsKey(HttpUtility.UrlDecode(Mapping_Name) + "_" + "Details"))
                            {
                                BusyModel.SetBusyIndicator(true, "Preparing Filters for \"" + Mapping_Name + "\" Report...");
                                dynamic filtersObj = results[HttpUtility.UrlDecode(Mapping_Name) + "_" + "Details"];
                                Extract_Filters_Run_Mapping(filtersObj, isRun, GetFilters);
                            }
                        }
                    }
                    else
                    {
                        // Without a details entry the load outcome is unknown, so the result is
                        // false while Data is still set below.
                        result = false;
                    }
                    // Data becomes the snapshot bytes when one was taken. Otherwise it becomes a
                    // fixed success text, or null when a load or end-time error was flagged.
                    if (results.ContainsKey("Snapshot"))
                    {
                        Data = (byte[])results["Snapshot"];
                    }
                    else
                    {
                        if (!showbamobj)
                        {
                            Data = Encoding.UTF8.GetBytes("Page Load Successful");
                        }
                        else
                        {
                            Data = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An unexpected exception replaces Message on a mapping pass but is appended to
                // Run_Message on a run, matching how each pass gathers text.
                if (!isRun)
                {
                    Message = ex.Message;
                }
                else
                {
                    Run_Message += ex.Message;
                }
                result = false;
            }
            return result;
        }
    }
}
