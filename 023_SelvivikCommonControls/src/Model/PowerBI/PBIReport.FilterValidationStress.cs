/*
 * Runs one stress pass of a Power BI report or page load and reports the outcome in a
 * PBI_Stress_output. It merges report-level and page-level filter text, asks PowerBiDataService
 * for the script table, and uses an embed token first when the model is an App. The scripts run in
 * CefSharp or Selenium, and the returned dictionary is read for errors, load times, filters and a
 * snapshot. Timing is stored on the report's own LoadTime, RunLoadTime and IgnoreTime, and status
 * text on its Message. The simple variant hands the whole run to the PBIReport_Helper singleton
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Selvivik.Common;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Common.Logging;
using Microsoft.PowerBI.Api;
using Microsoft.PowerBI.Api.Models;
using Newtonsoft.Json;
using System.Net.Http;
using Selvivik.CommonControls.Model.PowerBI;
using System.Data;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBIReport : PBITestCaseBase
    {
        /// <summary>
        /// The output starts as a success, and each failure path clears RP_PG_Success and
        /// RP_PG_Data. isRun decides whether the measured time goes to RunLoadTime (a run) or to
        /// LoadTime (a baseline).
        /// </summary>
        public async Task<PBI_Stress_output> RunFilter_Validation_Stress(bool isRun, bool GetFilters, string browser_name = "", string pagename = "",bool takesnapshot=false)
        {
            // An empty browser name falls back to the report Name, and this name also becomes
            // RP_PG_NAME on the output.
            if (String.IsNullOrEmpty(browser_name))
            {
                browser_name = this.Name;
            }
            PBI_Stress_output _StressOutput = new PBI_Stress_output();

            _StressOutput.RP_PG_NAME = browser_name;
            _StressOutput.RP_PG_Success = true;
            PowerBiDataService PowerBiDativeService = new PowerBiDataService(this.BIModel);

            try
            {
                // A failed connection check sets the message and failure flags, but control
                // carries on into the loading steps below, so later steps may overwrite Message.
                if (await this.Check_Connection() == false)
                {
                    this.Message = "Failed to Establish Connection.";
                    _StressOutput.RP_PG_Success = false;
                    _StressOutput.RP_PG_Data = null;
                }

                this.BusyModel.SetBusyIndicator(true, "Loading Visualisation for \"" + this.Name + "\" Report...");

                // Page filters are appended after report filters with a comma; for example report
                // "A" and page "B" give "A,B", and an empty report filter gives just "B".
                string filter_text = this.Apply_Filters_Text();
                string pageid = String.Empty;
                // The page test case is matched by name without regard to case; when none matches,
                // pageid stays empty and only the report-level filter text is used.
                PBITestCaseBase page_TestCase = this.Children.Where(r => r.Name.ToUpper() == pagename.ToUpper()).FirstOrDefault();
                if (page_TestCase != null)
                {
                    pageid = page_TestCase.PageId;
                    string temp_text = page_TestCase.Apply_Filters_Text();

                    if (!String.IsNullOrEmpty(temp_text))
                    {
                        if (!String.IsNullOrEmpty(filter_text))
                        {
                            filter_text = filter_text + "," + temp_text;
                        }
                        else
                        {
                            filter_text = temp_text;
                        }
                    }
                }
                System.Data.DataTable inputs_scripts;
                // App-type models need an embed token, which can carry an effective identity for
                // row-level roles.
                if (this.BIModel.App_Type.Equals(PowerBiAppType.App))
                {
                    List<EffectiveIdentity> effectiveIdentities = new List<EffectiveIdentity>();
                    if (this.UsersList != null && this.UsersList.Count() > 0)
                    {
                        // UsersList holds the UTF-8 bytes of a JSON UserandRoles object, and the
                        // decoded object is kept in UsersRoleList.
                        this.UsersRoleList = JsonConvert.DeserializeObject<Selvivik.Entities.UserandRoles>(Encoding.UTF8.GetString(UsersList));
                        List<string> roles = new List<string>();
                        // Roles are split on commas and trimmed, so "Sales, Admin" gives
                        // ["Sales","Admin"]; when the whole Roles text is the "Choose Role(s)..."
                        // placeholder, no roles are added.
                        foreach (var item in this.UsersRoleList.Roles.Split(','))
                        {
                            if (!this.UsersRoleList.Roles.ToString().Equals("Choose Role(s)..."))
                            {
                                roles.Add(item.Trim());

                            }
                        }

                        string EffectiveIdentityName = this.UsersRoleList.UserName;
                        // The identity covers only this report's DatasetId.
                        EffectiveIdentity effectiveIdentity = new EffectiveIdentity(EffectiveIdentityName, null, new List<string>() { this.DatasetId }, roles);

                        effectiveIdentities.Add(effectiveIdentity);
                    }


                    // Get_Embed_Token returns error text, which is empty on success; the token
                    // itself is then read from BIModel.Embed_Token.
                    string returnErrorMessage = PowerBIServiceContext.Instance.Get_Embed_Token(this.BIModel, this.GroupId, this.ReportId, this.DatasetId, effectiveIdentities);
                    if (!String.IsNullOrEmpty(returnErrorMessage))
                    {
                        this.Message = "Embed Token Generation Failed." + returnErrorMessage;
                        _StressOutput.RP_PG_Success = false;
                        _StressOutput.RP_PG_Data = null;
                    }

                    // With no page name, the full report is loaded and GetFilters is passed on;
                    // with a page name, the stress loader targets pageid and always gets false for
                    // that flag.
                    if (string.IsNullOrEmpty(pagename))
                    {
                        inputs_scripts = PowerBiDativeService.Load_Embed_Report_Viz_ApplyFilters(this.BIModel, GetFilters, this.Name, this.ReportId, this.EmbedUrl, filter_text, isRun, this.BIModel.Embed_Token, false, false);
                    }
                    else
                    {
                        inputs_scripts = PowerBiDativeService.Load_Embed_Report_Viz_ApplyFilters_Stress(this.BIModel, false, this.Name, this.ReportId, this.EmbedUrl, filter_text, isRun, pageid, this.BIModel.Embed_Token);
                    }
                }
                else
                {
                    // Non-App models load without an embed token, so null is passed in its place.
                    if (string.IsNullOrEmpty(pagename))
                    {
                        inputs_scripts = PowerBiDativeService.Load_Embed_Report_Viz_ApplyFilters(this.BIModel, GetFilters, this.Name, this.ReportId, this.EmbedUrl, filter_text, isRun, null, false, false);
                    }
                    else
                    {
                        inputs_scripts = PowerBiDativeService.Load_Embed_Report_Viz_ApplyFilters_Stress(this.BIModel, false, this.Name, this.ReportId, this.EmbedUrl, filter_text, isRun, pageid, null);
                    }
                }

                this.BusyModel.SetBusyIndicator(true, "Executing Scripts for \"" + this.Name + "\" Report...");
                object result = null;
                // This can only be true when Name itself is null or empty, because an empty
                // browser name was already replaced with Name at the start.
                if (string.IsNullOrEmpty(browser_name))
                {
                    browser_name = $"{this.TestPlan.Id}_{this.TestCaseId}_{this.Name}";

                }
                // The selected browser decides the engine: CefSharp runs headless, and any other
                // choice goes through the Selenium steps.
                if (this.BIModel.SelectedBrowser == Common.Browser.CefSharp)
                {
                    result = PowerBiDativeService.ExecuteUsing_Cefsharp_HeadlessBrowser(this.BIModel, inputs_scripts, browser_name, "powerbi", takesnapshot, this.Name);
                }
                else
                {
                    result = PowerBiDativeService.ExecuteSeleniumSteps(this.BIModel, inputs_scripts,true, browser_name, takesnapshot,this.Name);
                }


                var outputDictionary = new Dictionary<string, object>();

                // The executor's result is read as a Dictionary<string, object>, and a top-level
                // "Error" key marks the whole run as failed.
                if (result != null)
                {
                    outputDictionary = result as Dictionary<string, object>;
                    if (outputDictionary.ContainsKey("Error"))
                    {
                        this.Message = outputDictionary["Error"].ToString();
                        _StressOutput.RP_PG_Success = false;
                        _StressOutput.RP_PG_Data = null;
                        _StressOutput.RP_PG_MESSAGE = outputDictionary["Error"].ToString();
                    }


                    bool error = outputDictionary.ContainsKey("Error");
                    // The details entry key is the URL-decoded report name plus "_Details"; for
                    // example "Sales%20Report" gives "Sales Report_Details", with its times under
                    // "Sales Report_Load_StartTime" and "Sales Report_Load_EndTime".
                    if (outputDictionary.ContainsKey(String.Format("{0}_{1}", System.Web.HttpUtility.UrlDecode(this.Name), "Details")))
                    {
                        dynamic visual_output = outputDictionary[String.Format("{0}_{1}", System.Web.HttpUtility.UrlDecode(this.Name), "Details")];

                        try
                        {
                            // The start time is a Unix timestamp turned into a DateTime by
                            // FromUnixTime; if it is missing or unparsable, the outer empty catch
                            // skips all timing work for this pass.
                            DateTime? startTime = this.FromUnixTime(long.Parse(((IDictionary<string, object>)visual_output)[System.Web.HttpUtility.UrlDecode(this.Name) + "_Load_StartTime"].ToString()));
                            DateTime? endTime = DateTime.Now;
                            bool handle_exc = false;
                            // A missing end time marks the load as failed, records the current
                            // time as RP_Load_EndTime, and sets handle_exc so the run time falls
                            // back to LoadTime.
                            try
                            {
                                _StressOutput.RP_Load_StartTime = startTime.Value;
                                endTime = this.FromUnixTime(long.Parse(((IDictionary<string, object>)visual_output)[System.Web.HttpUtility.UrlDecode(this.Name) + "_Load_EndTime"].ToString()));
                                _StressOutput.RP_Load_EndTime = endTime.Value;
                            }
                            catch (Exception es)
                            {
                                Logger4Net.WriteException(es);
                                error = true;
                                _StressOutput.RP_Load_EndTime = DateTime.Now;
                                this.Message += "error in loading report";
                                _StressOutput.RP_PG_MESSAGE = "error in loading report";
                                _StressOutput.RP_PG_Success = false;
                                _StressOutput.RP_PG_Data = null;
                                handle_exc = true; ;

                                

                            }


                            // When the end time could not be read, endTime still holds the
                            // DateTime.Now taken before the inner try.
                            TimeSpan? timeSpan = endTime.Value - startTime.Value;

                            try
                            {
                                // A span that rounds to 0.00 seconds, for example when start
                                // equals end, is measured again from the start to now.
                                if (Math.Round(timeSpan.Value.TotalSeconds, 2) == 0)
                                {
                                    timeSpan = DateTime.Now - startTime.Value;
                                }
                                Logger4Net.Write(LogLevel.Debug, "Time Span =" + timeSpan.Value.TotalSeconds.ToString());
                                Logger4Net.Write(LogLevel.Debug, "Start Time =" + startTime.Value.Ticks.ToString());
                                Logger4Net.Write(LogLevel.Debug, "End Time =" + endTime.Value.Ticks.ToString());
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }
                            // IgnoreTime is taken from the top-level result and parse errors are
                            // swallowed; when the key is absent, this.IgnoreTime keeps its earlier
                            // value and that value is the one subtracted.
                            double ignoreTime = 0;
                            try
                            {
                                if (outputDictionary.ContainsKey("IgnoreTime"))
                                {
                                    ignoreTime = double.Parse(outputDictionary["IgnoreTime"].ToString());
                                    this.IgnoreTime = ignoreTime;
                                }
                            }
                            catch
                            {
                            }

                            // For example, a span of 12.347 s with IgnoreTime 2.1 gives
                            // Math.Round(10.247, 2) = 10.25 seconds.
                            if (isRun)
                            {
                                if (handle_exc)
                                {
                                    this.RunLoadTime = this.LoadTime;
                                }
                                else
                                {
                                    this.RunLoadTime = Math.Round(timeSpan.Value.TotalSeconds - this.IgnoreTime, 2); // total time - ignore time                   
                                }
                            }
                            else
                            {
                                this.LoadTime = Math.Round(timeSpan.Value.TotalSeconds - this.IgnoreTime, 2); // total time - ignore time                  
                            }

                        }
                        catch (Exception)
                        {

                        }


                        // A visual-level "Error" entry is turned into text by ReadErrorMessage,
                        // and filters are still extracted from the details when Get_Report_Filters
                        // is set.
                        if (((IDictionary<string, dynamic>)visual_output).ContainsKey("Error"))
                        {
                            error = true;
                            dynamic error_dyn = ((IDictionary<string, dynamic>)visual_output)["Error"];
                            this.Message = this.ReadErrorMessage((IDictionary<string, object>)error_dyn);
                            _StressOutput.RP_PG_MESSAGE = this.Message;
                            _StressOutput.RP_PG_Success = false;
                            _StressOutput.RP_PG_Data = null;


                            if (this.Get_Report_Filters)
                            {
                                this.Extract_Filters(visual_output, isRun, GetFilters);
                            }
                        }
                        else
                        {
                            // Without a visual error, filters are extracted from the details entry
                            // only when Get_Report_Filters is set, with a busy message shown while
                            // they are prepared.
                            if (this.Get_Report_Filters && ((IDictionary<string, dynamic>)outputDictionary).ContainsKey(String.Format("{0}_{1}", System.Web.HttpUtility.UrlDecode(this.Name), "Details")))
                            {
                                this.BusyModel.SetBusyIndicator(true, "Preparing Filters for \"" + this.Name + "\" Report...");
                                dynamic dyn = outputDictionary[String.Format("{0}_{1}", System.Web.HttpUtility.UrlDecode(this.Name), "Details")];
                                this.Extract_Filters(dyn, isRun, GetFilters);
                            }
                        }

                    }


                    // A snapshot replaces RP_PG_Data even if an earlier error cleared it;
                    // otherwise the data is a fixed success text or null when any error was seen.
                    if (outputDictionary.ContainsKey("Snapshot"))
                    {
                        _StressOutput.RP_PG_Data = ((byte[])outputDictionary["Snapshot"]);
                    }
                    else
                    {
                        if (!error)
                        {
                            _StressOutput.RP_PG_Data = Encoding.UTF8.GetBytes("Page Load Successful");
                        }
                        else
                        {
                            _StressOutput.RP_PG_Data = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception not caught above ends the pass as a failure, and its message goes
                // into both Message and RP_PG_MESSAGE.
                this.Message = ex.Message;
                _StressOutput.RP_PG_Success = false;
                _StressOutput.RP_PG_Data = null;
                _StressOutput.RP_PG_MESSAGE = this.Message;
            }

            return _StressOutput;
        }

        /// <summary>
        /// Hands validation for this report and BIModel to the PBIReport_Helper singleton, passing
        /// the bookmark capture flags through; exceptions are logged and not rethrown.
        /// </summary>
        public async Task<bool> RunFilter_Validation_Stress_simple(bool isRun, bool GetFilters, string browser_name = "", string pagename = "",bool takesnapshot=false,bool CaptureBookmarks=false,bool CaptureBookmarksWindow=false)
        {
            
            try
            {
                var result = await PBIReport_Helper.Get_Instance().Perform_Validation(isRun, GetFilters, pagename, this, this.BIModel, true, CaptureBookmarks, CaptureBookmarksWindow);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return false;       
        }
    }
}
