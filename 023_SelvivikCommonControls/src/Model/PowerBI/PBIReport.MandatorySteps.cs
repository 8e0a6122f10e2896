/*
 * Runs one Power BI report test. It checks the connection, builds a filter string from the report
 * and an optional named page, and asks PowerBiDataService for a DataTable of steps that embed the
 * report and apply those filters. That table goes to a browser runner chosen by
 * BIModel.SelectedBrowser. The runner's result dictionary is then read for errors, load times,
 * bookmark data, filters and a snapshot, which are stored back on this report. The isRun flag
 * decides throughout whether outcomes land in the run fields (Run_Message, RunLoadTime) or the
 * design-time fields (Message, LoadTime).
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Data;
using Selvivik.Entities;
using Microsoft.CSharp;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Telerik.Windows.Controls.ScheduleView;
using Selvivik.Common;
using static Selvivik.Data.PowerJSApiManager;
using System.Security.Cryptography;
using System.Runtime.InteropServices;

using browserType = Selvivik.Common.Browser;
using System.Data.SqlTypes;
using Selvivik.Common.Logging;
using Microsoft.PowerBI.Api.Models;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBIReport : PBITestCaseBase
    {
        /**
         * Ran By : Run Button
         * Used to : Loads the Report and Applies Filters to the Visualisation and Report Level.
         * parameters: 
         * isRun: True, means it ran by run button, else any other operation
         * GetFilters: True, means it gets filters and computed filters in report.
         * takesnapshot: True, used to Get Screenshot of report that is loaded.
         */
        public async Task<bool> Execute_Mandatory_Steps(bool isRun, bool GetFilters = false, bool takesnapshot = false, string browser_name = "", String pagename = "", bool IsPBIStress = false, bool CaptureBookmarks = false, bool CaptureBookmarksWindow = false)
        {
            // Every failure below either sets success to false or returns early; any exception
            // that escapes is caught at the end and turned into a message with a false result.
            try
            {
                // Nothing is loaded when the connection check fails. The failure text follows the
                // same rule used throughout: a run writes Run_Message, and any other caller writes
                // Message.
                if (await Check_Connection() == false)
                {
                    if (!isRun)
                        this.Message = "Failed to Establish Connection.";
                    else
                        Run_Message = "Failed to Establish Connection.";

                    return false;
                }
                // The busy indicator stays on through loading and script execution, with its text
                // updated at each stage.
                BusyModel.SetBusyIndicator(true, "Loading Visualisation for \"" + Name + "\" Report...");
                DataTable scenario_dt = new DataTable();
                bool success = true;
                // Starts from the report-level filter text. If a page filter is found below, its
                // text is joined with a comma, so report filters "A" and page filters "B" become
                // "A,B".
                String filters = Apply_Filters_Text();
                String pageid = string.Empty;
                // Takes the first child of type PageLevelFilter whose Name equals pagename. When
                // there is no match, pageid stays empty and only the report-level filters apply.
                PBITestCaseBase page = Children.Where(x => x.Type == "PageLevelFilter" && ((PBITestCaseBase)x).Name == pagename).FirstOrDefault();
                if (page != null)
                {
                    pageid = page.PageId;
                    string toAdd = page.Apply_Filters_Text();
                    if (!string.IsNullOrEmpty(toAdd))
                    {
                        // The comma is added only when both parts are non-empty, so an empty
                        // report filter never leaves a leading comma.
                        if (!string.IsNullOrEmpty(filters))
                            filters = filters + "," + toAdd;
                        else
                            filters = toAdd;
                    }
                }
                PowerBiDataService pbiDataService = new PowerBiDataService(BIModel);
                // The open app type embeds with a token built for an effective identity. The other
                // branch passes an empty token string to the same loaders.
                if (BIModel.App_Type.Equals(PowerBiAppType.open))
                {
                    List<EffectiveIdentity> list = new List<EffectiveIdentity>();
                    // UsersList holds UTF-8 JSON bytes of a UserandRoles object. When it is null
                    // or empty, the identity list stays empty and the token is requested without
                    // any identity.
                    if (UsersList != null)
                        if (UsersList.Length > 0)
                        {
                            UsersRoleList = JsonConvert.DeserializeObject<UserandRoles>(Encoding.UTF8.GetString(UsersList));

                            List<string> tempRolesList = new List<string>();
                            // Roles is a comma-separated string, and each entry is trimmed. If the
                            // whole string equals the "Choose Role(s)" placeholder, no role is
                            // added, so the identity carries an empty role list.
                            foreach (string role in UsersRoleList.Roles.Split(','))
                            {
                                if (!UsersRoleList.Roles.Equals("Choose Role(s)"))
                                    tempRolesList.Add(role.Trim());
                            }

                            string username = UsersRoleList.UserName;
                            IList<string> roles = tempRolesList;
                            // The identity is bound to this report's single DatasetId together
                            // with the collected roles.
                            EffectiveIdentity identity = new EffectiveIdentity(username, null, new List<string> { DatasetId }, roles, null, null, null);
                            list.Add(identity);
                        }
                    String Embed_Token = PowerBIServiceContext.Instance.Get_Embed_Token(BIModel, GroupId, ReportId, DatasetId, list);
                    if (!string.IsNullOrEmpty(Embed_Token))
                    {
                        if (!isRun)
                            this.Message = "Embed Token Generation Failed." + Embed_Token;
                        else
                            Run_Message = "Failed to Establish Connection.";
                        success = false;
                        return success;
                    }
                    // With no page name, the normal loader runs, either its Edge variant or the
                    // default one. A page name selects the stress loader, which targets that
                    // pageid and never requests filters.
                    if (string.IsNullOrEmpty(pagename))
                    {
                        // In bookmark-window mode the default loader always runs with bookmark
                        // capture and apply switched off and empty bookmark data, whatever browser
                        // is selected.
                        if(!CaptureBookmarksWindow)
                        {
                            if (BIModel.SelectedBrowser == Browser.EdgeBrowser)
                            {
                                
                                scenario_dt = pbiDataService.Load_Embed_Report_Viz_ApplyFilters_Edge(BIModel, GetFilters, Name, ReportId, EmbedUrl, filters, isRun, BIModel.Embed_Token,CaptureBookmarks,ApplyBookmark,BookmarkData);
                            }
                            else
                            {
                                scenario_dt = pbiDataService.Load_Embed_Report_Viz_ApplyFilters(BIModel, GetFilters, Name, ReportId, EmbedUrl, filters, isRun, BIModel.Embed_Token, CaptureBookmarks,ApplyBookmark,BookmarkData);
                            }
                                
                        }
                        else
                        {
                            scenario_dt = pbiDataService.Load_Embed_Report_Viz_ApplyFilters(BIModel, GetFilters, Name, ReportId, EmbedUrl, filters, isRun, BIModel.Embed_Token, false,false,string.Empty);
                        }
                    }

                    else
                    {
                        // Here the stress loader receives BIModel.Embed_Token; the non-open branch
                        // below passes null in that position instead.
                        scenario_dt = pbiDataService.Load_Embed_Report_Viz_ApplyFilters_Stress(BIModel, false, Name, ReportId, EmbedUrl, filters, isRun, pageid, BIModel.Embed_Token);
                    }
                }
                else
                {

                    if (string.IsNullOrEmpty(pagename))
                    {
                       
                        if (!CaptureBookmarksWindow)
                        {
                            if (BIModel.SelectedBrowser == Browser.EdgeBrowser)
                            {
                                scenario_dt = pbiDataService.Load_Embed_Report_Viz_ApplyFilters_Edge(BIModel, GetFilters, Name, ReportId, EmbedUrl, filters, isRun, string.Empty, CaptureBookmarks, ApplyBookmark, BookmarkData);
                            }
                            else
                            {
                                scenario_dt = pbiDataService.Load_Embed_Report_Viz_ApplyFilters(BIModel, GetFilters, Name, ReportId, EmbedUrl, filters, isRun, string.Empty, CaptureBookmarks, ApplyBookmark, BookmarkData);
                            }
                        }
                        else
                        {
                            scenario_dt = pbiDataService.Load_Embed_Report_Viz_ApplyFilters(BIModel, GetFilters, Name, ReportId, EmbedUrl, filters, isRun, string.Empty,false,false,string.Empty);
                        }
                    }
                    else
                    {
                        scenario_dt = pbiDataService.Load_Embed_Report_Viz_ApplyFilters_Stress(BIModel, false, Name, ReportId, EmbedUrl, filters, isRun, pageid, null);
                    }
                }
                // From this point, scenario_dt holds the steps that the chosen runner executes;
                // res receives whatever the runner returns.
                BusyModel.SetBusyIndicator(true, "Executing Scripts for \"" + Name + "\" Report...");
                object res = null;
                // A missing browser name falls back to TestPlan.Id, TestCaseId and Name joined
                // with underscores, for example plan 5, case 12 and report "Sales" give
                // "5_12_Sales".
                if (string.IsNullOrEmpty(browser_name))
                {
                    browser_name = $"{TestPlan.Id}_{TestCaseId}_{Name}";
                }
                // Bookmark capture outside a run works on a clone of BIModel, so switching
                // SelectedBrowser for this capture leaves the shared model's choice unchanged.
                if(CaptureBookmarks && !isRun) { 
                
                    BIModel model = (BIModel)BIModel.Clone();
                    if (CaptureBookmarksWindow)
                    {
                        model.SelectedBrowser = browserType.CefSharp;
                        // The bookmark window is opened in a CefSharp WPF browser at urlBuilder's
                        // address with the embed URL appended as the uri query value.
                        String url = urlBuilder.ToString() + "?uri=" + EmbedUrl;
                        res = pbiDataService.ExecuteUsing_Cefsharp_WPFBrowser(model, browser_name, scenario_dt, url);
                    }else if(BIModel.SelectedBrowser == Browser.EdgeBrowser || BIModel.SelectedBrowser == Browser.CefSharp)
                    {
                        // PostCallBack is set before the Edge runner so that runner can call
                        // PostMessage on this report.
                        PostCallBack = new DelegateFactory.PostMessageDelegate(PostMessage);
                        if (BIModel.SelectedBrowser == Browser.EdgeBrowser)
                        {
                            res = pbiDataService.ExecuteUsing_EdgeBrowser(BIModel, scenario_dt, string.Empty, browser_name, true, BrowserControl, PostCallBack);
                        }

                    }
                    else
                    {
                        // Any other selected browser captures bookmarks through Selenium steps
                        // with the cloned model forced to Chrome.
                        model.SelectedBrowser = browserType.Chrome;
                        res = pbiDataService.ExecuteSeleniumSteps(model, scenario_dt, true, browser_name, takesnapshot);
                    }
                    
                }
                else if (BIModel.SelectedBrowser == Browser.Headless)
                {

                    // Outside bookmark capture, the runner follows BIModel.SelectedBrowser:
                    // headless CefSharp, Edge, embedded CefSharp, or Selenium for anything else.
                    res = pbiDataService.ExecuteUsing_Cefsharp_HeadlessBrowser(BIModel, scenario_dt, browser_name, "powerbi", takesnapshot);
                }
                else if (BIModel.SelectedBrowser == Browser.EdgeBrowser)
                {
                    // The Edge and embedded CefSharp runners both get a PostMessage delegate
                    // stored in PostCallBack before they start.
                    PostCallBack = new DelegateFactory.PostMessageDelegate(PostMessage);
                    res = pbiDataService.ExecuteUsing_EdgeBrowser(BIModel, scenario_dt, string.Empty, browser_name, false, BrowserControl, PostCallBack);
                }

                else if (BIModel.SelectedBrowser == Browser.CefSharp)
                {
                    PostCallBack = new DelegateFactory.PostMessageDelegate(PostMessage);
                    res = pbiDataService.ExecuteUsing_Cefsharp_WPFBrowser_Embedded(BIModel, scenario_dt, browser_name, true, PostCallBack);
                }
                else
                {
                    res = pbiDataService.ExecuteSeleniumSteps(BIModel, scenario_dt, true, browser_name, takesnapshot);
                }
                Dictionary<String, Object> result = new Dictionary<string, object>();
                // A null runner result skips all result handling, so success keeps whatever value
                // it already holds.
                if (res != null)
                {
                    // The result is cast with "as"; if res is not this dictionary type, result
                    // becomes null, the next lookup throws, and the outer catch returns false.
                    result = res as Dictionary<String, Object>;

                    // A top-level "Error" entry marks the test failed but does not stop
                    // processing, so load times, filters and snapshot are still read.
                    if (result.ContainsKey("Error"))
                    {
                        if (!isRun)
                            this.Message = result["Error"].ToString();
                        else
                            Run_Message = result["Error"].ToString();

                        success = false;
                    }
                    bool error = false;
                    // Per-report details sit under the URL-decoded report name plus "_Details",
                    // while keys inside that entry use the name as it stands. Without this entry,
                    // success is set to false further down.
                    if (result.ContainsKey(HttpUtility.UrlDecode(Name) + "_" + "Details"))
                    {
                        dynamic obj = result[HttpUtility.UrlDecode(Name) + "_" + "Details"];
                        JObject dobj = null;

                        // The Edge runner returns the details as a JSON string, parsed into dobj
                        // here. The other runners return a dictionary, which is read through
                        // IDictionary casts, so dobj stays null for them.
                        if (BIModel.SelectedBrowser == Browser.EdgeBrowser)
                        {
                            dobj = JObject.Parse(obj);
                        }
                        // Load timing is measured only when bookmarks are not being captured, and
                        // it is wrapped so a parse failure only gets logged.
                        if (!CaptureBookmarks)
                        {

                                try
                                {
                                    // Both times start as DateTime.MinValue rather than null. If
                                    // the end time cannot be read, loadEnd keeps that value and
                                    // isException records the failure.
                                    DateTime? loadStart = default(DateTime);
                                    DateTime? loadEnd = default(DateTime);
                                    bool isException = false;
                                    if (BIModel.SelectedBrowser == Browser.EdgeBrowser)
                                    {
                                        // A missing start time throws out of this block into the
                                        // catch below, so no load time is stored.
                                        loadStart = FromUnixTime(long.Parse(dobj.Property(Name + "_Load_StartTime").Value.ToString()));
                                        try
                                        {
                                            loadEnd = FromUnixTime(long.Parse(dobj.Property(Name + "_Load_EndTime").Value.ToString()));
                                        }
                                        catch (Exception ex)
                                        {
                                            Logger4Net.WriteException(ex);
                                            error = true;
                                            if (!isRun)
                                                this.Message += "error in loading report";
                                            else
                                                Run_Message += "error in loading report";
                                            isException = true;
                                        }
                                    }
                                    else
                                    {
                                        loadStart = FromUnixTime(long.Parse(((IDictionary<String, Object>)obj)[Name + "_Load_StartTime"].ToString()));
                                        try
                                        {
                                            loadEnd = FromUnixTime(long.Parse(((IDictionary<String, Object>)obj)[Name + "_Load_EndTime"].ToString()));
                                        }
                                        catch (Exception ex)
                                        {
                                            Logger4Net.WriteException(ex);
                                            error = true;
                                            if (!isRun)
                                                this.Message += "error in loading report";
                                            else
                                                Run_Message += "error in loading report";
                                            isException = true;
                                        }
                                    }

                                    // The span is end minus start. For example, a start and end
                                    // 3.456 seconds apart give a span of 3.456 seconds.
                                    var span = (TimeSpan)(loadEnd - loadStart);
                                    try
                                    {
                                        // A span that rounds to 0.00 seconds, meaning under 0.005
                                        // seconds in size, is replaced by the time from loadStart
                                        // to now.
                                        if (Math.Round(span.TotalSeconds, 2) == 0) //if time very close to 0
                                        {
                                            span = (TimeSpan)(DateTime.Now - loadStart);//use current time
                                        }
                                        Logger4Net.Write(LogLevel.Debug, "Time Span =" + span.TotalSeconds);
                                        Logger4Net.Write(LogLevel.Debug, "Start Time =" + loadStart.Value.Ticks);
                                        Logger4Net.Write(LogLevel.Debug, "End Time =" + loadEnd.Value.Ticks);
                                    }
                                    catch (Exception ex)
                                    {

                                        Logger4Net.WriteException(ex);
                                    }
                                    //it can be decimal value,so we are passing it as string.
                                    double ignoreTime = 0.0;
                                    try
                                    {
                                        if (result.ContainsKey("IgnoreTime"))
                                        {
                                            ignoreTime = double.Parse(result["IgnoreTime"].ToString());
                                            IgnoreTime = ignoreTime;
                                        }
                                    }
                                    catch
                                    {

                                    }
                                    // The stored time is the span minus the IgnoreTime property,
                                    // rounded to two decimals; a 3.456 second span with IgnoreTime
                                    // 0.5 gives 2.96.
                                    if (isRun)
                                    {
                                        // When the end time failed during a run, RunLoadTime
                                        // copies the stored design-time LoadTime instead of a
                                        // computed span.
                                        if (isException)
                                        {
                                            RunLoadTime = LoadTime;
                                        }
                                        else
                                        {
                                            RunLoadTime = Math.Round(span.TotalSeconds - IgnoreTime, 2);
                                        }
                                    }
                                    else
                                    {
                                        LoadTime = Math.Round(span.TotalSeconds - IgnoreTime, 2);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Logger4Net.WriteException(ex);
                                }
                        }
                        // An "Error" inside the details sets success to false. Only the non-Edge
                        // branch turns it into a message through ReadErrorMessage and may extract
                        // filters from the same object.
                        if (BIModel.SelectedBrowser == Browser.EdgeBrowser)
                        {
                            if (dobj.ContainsKey("Error"))
                            {
                                error = true;
                                var message = dobj.Property("Error").Value.ToString();
                                success = false;
                            }
                        }
                        else if (((IDictionary<String, Object>)obj).ContainsKey("Error"))
                        {
                            error = true;
                            var error_message = ((IDictionary<String, Object>)obj)["Error"];
                            success = false;
                            // During bookmark capture the error text goes to bookmarkMessage, so
                            // Message and Run_Message are left as they were.
                            if (!CaptureBookmarks)
                            {
                                if (!isRun)
                                    this.Message = ReadErrorMessage((IDictionary<string, object>)error_message);
                                else
                                    Run_Message = ReadErrorMessage((IDictionary<string, object>)error_message);
                            }
                            else
                            {
                                bookmarkMessage = ReadErrorMessage((IDictionary<string, object>)error_message);
                            }
                            if (Get_Report_Filters)
                            {
                                Extract_Filters(obj, isRun, GetFilters);
                            }
                        }
                        // Bookmark state is read back only when capturing in place, not in
                        // bookmark-window mode; the stored BookmarkData is what later loads pass
                        // in with ApplyBookmark.
                        if (CaptureBookmarks && !CaptureBookmarksWindow)
                        {
                            if (result.ContainsKey(HttpUtility.UrlDecode(Name) + "_" + "Details"))
                            {
                                if (BIModel.SelectedBrowser == Browser.EdgeBrowser)
                                {
                                    if (dobj.ContainsKey("BookMarkData"))
                                    {
                                        BookmarkData = dobj.Property("BookMarkData").Value.ToString();
                                    }
                                }
                                else
                                {
                                    dynamic ob = result[HttpUtility.UrlDecode(Name) + "_" + "Details"];
                                    // The indexer is used without a key check, so a dictionary
                                    // lacking "BookMarkData" throws and the outer catch returns
                                    // false.
                                    if (((IDictionary<String, Object>)ob)["BookMarkData"] != null)
                                    {
                                        BookmarkData = ((IDictionary<String, Object>)ob)["BookMarkData"].ToString();
                                    }
                                }
                            }
                        }

                        // GetFilters can only switch Get_Report_Filters on. A false argument
                        // leaves any earlier true value in place, so filters keep being extracted
                        // on later calls.
                        if (GetFilters)
                        {
                            Get_Report_Filters = GetFilters;
                        }
                        if (Get_Report_Filters)
                        {
                            BusyModel.SetBusyIndicator(true, "Preparing Filters for \"" + Name + "\" Report...");
                            if (result.ContainsKey(HttpUtility.UrlDecode(Name) + "_" + "Details"))
                            {
                                BusyModel.SetBusyIndicator(true, "Preparing Filters for \"" + Name + "\" Report...");
                                dynamic ob = result[HttpUtility.UrlDecode(Name) + "_" + "Details"];
                                // Extract_Filters reads filter data from the same details object
                                // that held the timings.
                                Extract_Filters(ob, isRun, GetFilters);
                            }
                        }
                    }
                    else
                    {
                        // Reached when the result has no details entry for this report, so the
                        // test counts as failed even without an "Error" key.
                        success = false;
                    }
                    // Data receives the snapshot bytes when the runner returned one. Otherwise it
                    // holds the UTF-8 text "Page Load Successful" when no detail error was seen,
                    // or null when one was.
                    if (result.ContainsKey("Snapshot"))
                    {
                        Data = (byte[])result["Snapshot"];

                    }
                    else
                    {
                        if (!error)
                        {
                            Data = Encoding.UTF8.GetBytes("Page Load Successful");
                        }
                        else
                        {
                            Data = null;
                        }
                    }
                }
                // True only if every check above left success unchanged.
                return success;
            }
            catch (Exception ex)
            {
                // An unexpected exception's message is routed by isRun like every other failure
                // message, and the method reports failure.
                if (!isRun)
                    this.Message = ex.Message;
                else
                    Run_Message = ex.Message;
                return false;
            }
        }

       
    }
}
