/*
 * Runs one page of a Power BI report as a single hosted-app stress request and packs the outcome
 * into a WebResponseModel with an HTTP-style status, data and timings. Execute4HostedApp first
 * works out from the browser name whether this thread counts as a logging run, then hands the page
 * load to Execute_Mandatory_Steps_Stress and copies its load times, success flag, message and data
 * into the response. A failed load marks the report, its children and the matching page's visuals
 * with an error or access-denied status, while a successful load is reported as 200. Further code
 * builds a Selenium command table for the page and its selected visuals, runs it headless or in a
 * browser, and reads page data back out of the returned dictionary. Any exception escaping these
 * steps is logged, and the partly filled response is still returned.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Text;
using System.Linq;
using System.Windows;
using Selvivik.Data;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using Selvivik.Common;
using Selvivik.ArchitectedInterfaces;
using System.Threading.Tasks;
using System.Web;
using Selvivik.Lib;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBIReport : PBITestCaseBase
    {
        /// <summary>
        /// Returns one response model for the page named by Page_name; browser_name doubles as a
        /// thread tag whose leading number, before the first underscore, decides whether this run
        /// is a logging run.
        /// </summary>
        public async Task<WebResponseModel> Execute4HostedApp(string browser_name, string Page_name)
        {
            PBIReport report = null;
            WebResponseModel responsemodel_report = null;
            responsemodel_report = new WebResponseModel();
            report = this;
            // Url and PageName both take the form "ReportName---PageName", so a report "Sales"
            // with page "Overview" gives "Sales---Overview".
            responsemodel_report.Url = base.Name + "---" + Page_name;
            responsemodel_report.StartTime = DateTime.Now;
            responsemodel_report.Model_type = report.ModelType;
            responsemodel_report.Format = "HTML";
            bool lastrun_of_repeat = false;
            try
            {
                responsemodel_report.PageName = base.Name + "---" + Page_name;
                // StartTime is set again here, so every TotalTime below is measured from this
                // point rather than from the first assignment.
                responsemodel_report.StartTime = DateTime.Now;
                if (string.IsNullOrEmpty(browser_name))
                {
                    // With no browser name, the report name stands in and is parsed for a thread
                    // number below; a name that does not start with an integer makes Convert
                    // throw, and the empty catch leaves lastrun_of_repeat false.
                    browser_name = base.Name;
                }

                PowerBiDataService powerBiDataService = new PowerBiDataService(base.BIModel);
                base.BusyModel.SetBusyIndicator(true, "Preparing Scripts for \"" + base.Name + "\" Report...");

                bool b_GetReportFilter = false;
                if (Get_Report_Filters)
                {
                    b_GetReportFilter = true;
                }
                try
                {
                    // Reads the split count from configuration; a missing key or a non-numeric
                    // value throws, which the empty catch below absorbs, leaving lastrun_of_repeat
                    // false.
                    string extractStress = ConfigSharedData.Instance.ConfigSettings["PBIStressTakeSnapshotRandomUser"].ToString();
                    int reportSplitCount = Convert.ToInt32(extractStress);
                    if (reportSplitCount == 0)
                    {
                        // A configured value of 0 falls back to 3, which also keeps the modulo
                        // below from dividing by zero.
                        reportSplitCount = 3;
                    }
                    //below logic gets the thread number from browser name 1_111 give 1.
                    string[] splitbrowserthreadNumber = browser_name.Split(new string[] { "_" }, 
                        StringSplitOptions.RemoveEmptyEntries);
                    int threadnumber = 0;
                    if (splitbrowserthreadNumber != null && splitbrowserthreadNumber.Length > 0)
                    {
                        threadnumber = Convert.ToInt32(splitbrowserthreadNumber[0]);
                    }
                    // Only threads whose number is 0 or a multiple of the split count are flagged;
                    // with the fallback of 3, browser "6_2" gives 6 % 3 == 0 and is flagged, while
                    // "7_2" gives 1 and is not.
                    if (threadnumber== 0 || threadnumber % reportSplitCount == 0)    //Added logic to reduce logs 40 for each thread
                    {
                        lastrun_of_repeat = true;
                    }
                }
                catch
                {
                    //nothing to do
                }

                PBI_Stress_output outp = new PBI_Stress_output();
                // The flag computed above is passed as the last argument, together with the
                // report-filter choice, the browser tag and the page name.
                outp = await Execute_Mandatory_Steps_Stress(true, b_GetReportFilter, true, browser_name, Page_name, lastrun_of_repeat);
                responsemodel_report.RP_Load_StartTime = outp.RP_Load_StartTime;
                responsemodel_report.RP_Load_EndTime = outp.RP_Load_EndTime;
                responsemodel_report.RP_PG_Success = outp.RP_PG_Success;
                responsemodel_report.RP_Message = outp.RP_PG_MESSAGE;
                if (!outp.RP_PG_Success)
                {
                    RunStatus Status_Temp = RunStatus.Error;
                    // The access-denied case is chosen by searching the report's own Message for
                    // the embed-token text, not the message returned in outp.
                    if (report.Message.Contains("Embed Token Generation Failed."))
                    {
                        Status_Temp = RunStatus.Access_Denied;
                        // 404 -> embedding error
                        // 403 -> Access denied, can happen for user-account specific reports
                        // 400 -> Bad request
                        responsemodel_report.HttpResponseCode = HttpStatusCode.NotFound;
                        responsemodel_report.StatusCode = responsemodel_report.HttpResponseCode.ToString() + " (" + ((int)responsemodel_report.HttpResponseCode).ToString() + ")";
                        responsemodel_report.Data = outp.RP_PG_Data;
                        responsemodel_report.EndTime = DateTime.Now;
                        responsemodel_report.Format = "HTML";

                        // TotalTime subtracts the model's current Ignore_time, which this method
                        // assigns only on the success path further down.
                        responsemodel_report.TotalTime = (responsemodel_report.EndTime - responsemodel_report.StartTime).TotalSeconds - responsemodel_report.Ignore_time;
                        // This early return is the only place in the method that sets the busy
                        // indicator back to false.
                        base.BusyModel.SetBusyIndicator(isBusy: false);
                        return responsemodel_report;
                    }
                    // Any other load failure is reported as 400, giving the StatusCode "BadRequest
                    // (400)", and the report's run status becomes Error.
                    responsemodel_report.HttpResponseCode = HttpStatusCode.BadRequest;
                    responsemodel_report.StatusCode = responsemodel_report.HttpResponseCode.ToString()+" (" + ((int)responsemodel_report.HttpResponseCode).ToString()+ ")";
                    responsemodel_report.Data = outp.RP_PG_Data;
                    responsemodel_report.EndTime = DateTime.Now;
                    responsemodel_report.Format = "HTML";
                    responsemodel_report.TotalTime = (responsemodel_report.EndTime - responsemodel_report.StartTime).TotalSeconds - responsemodel_report.Ignore_time;
                    report.Run_status = Status_Temp;
                    // Every child of the report is marked unsaved and given the failure status and
                    // benchmark message; the report message gains one extra line break and space
                    // per child, so three children prepend three of them.
                    report.Children.ToList().ForEach(delegate (PBITestCaseBase p)
                    {
                        p.IsSaved = false;
                        p.Access = Status_Temp;
                        p.Run_status = report.Run_status;
                        p.BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV257").ToString();
                        p.BenchmarkUpdate = string.Empty;
                        p.BenchmarkData = null;
                        report.Message = Environment.NewLine + " " + report.Message;
                    });
                    // The page match here compares names exactly, unlike the case-insensitive
                    // matches further down, and each matched child is cast to PBIPage, which
                    // throws if the child is some other type.
                    foreach (PBIPage item in report.Children.Where((PBITestCaseBase r) => r.Name == Page_name).ToList())
                    {
                        // Visuals of the matched page get the same failure status and benchmark
                        // reset as the pages, and the report message again gains a prefix per
                        // visual.
                        item.Children.ToList().ForEach(delegate (PBITestCaseBase c)
                        {
                            c.IsSaved = false;
                            c.Access = Status_Temp;
                            c.Run_status = Status_Temp;
                            c.BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV257").ToString();
                            c.BenchmarkUpdate = string.Empty;
                            c.BenchmarkData = null;
                            report.Message = Environment.NewLine + " " + report.Message;
                        });
                    }
                    return responsemodel_report;
                }
                // This table collects all generated commands for the page, page filters and
                // visuals, and it is later handed as a whole to the executor.
                DataTable seleniumCommandsSchemaStructure = powerBiDataService.SeleniumCommandsSchemaStructure;
                // Ignore_time is copied from the report before TotalTime is computed, so on this
                // path the ignored time is taken out of the duration.
                responsemodel_report.Ignore_time = base.IgnoreTime;            
                // A successful load is reported as 200, with StatusCode "OK (200)" and the data
                // returned by the stress steps.
                responsemodel_report.HttpResponseCode = HttpStatusCode.OK;
                responsemodel_report.StatusCode = responsemodel_report.HttpResponseCode.ToString() + " (" + ((int)responsemodel_report.HttpResponseCode).ToString() + ")";
                responsemodel_report.Data = outp.RP_PG_Data;
                responsemodel_report.EndTime = DateTime.Now;
                responsemodel_report.Format = "HTML";
                responsemodel_report.TotalTime = (responsemodel_report.EndTime - responsemodel_report.StartTime).TotalSeconds - responsemodel_report.Ignore_time;

              
                bool flag_V = true;
                // With flag_V holding true, the else branch runs and the method returns the filled
                // success response.
                if (!flag_V)
                {
                    new DataTable();
                    base.BusyModel.SetBusyIndicator(true, "Preparing Scripts for \"" + base.Name + "\" Report to export Visual(s) Data...");
                    foreach (PBIPage item2 in from r in base.Children
                                              where r.Name.ToUpper() == Page_name.ToUpper()
                                              select r)
                    {
                        try
                        {
                            // Pages whose connection check fails are skipped without any status
                            // change or message.
                            if (await PowerBIServiceContext.Instance.CheckConnection(base.BIModel))
                            {
                                string page_filters2 = item2.Apply_Filters_Text();
                                // Commands that activate the page with its filters come first in
                                // the table, so the visual commands added after them run on the
                                // active page.
                                DataTable pageData = powerBiDataService.Set_Page_Active(item2.Name, base.BIModel, clearlogs: false, page_filters2, item2.Get_Page_Filters, false, null);
                                DataRow[] array = pageData.Select();
                                foreach (DataRow dataRow in array)
                                {
                                    seleniumCommandsSchemaStructure.Rows.Add(dataRow.ItemArray);
                                }
                                DataTable visualList = powerBiDataService.GetPage_VisualList(base.BIModel, item2.Name, string.Empty);
                                array = visualList.Select();
                                foreach (DataRow dataRow in array)
                                {
                                    seleniumCommandsSchemaStructure.Rows.Add(dataRow.ItemArray);
                                }
                                int counter = 0;
                                bool lastpage = false;
                                foreach (PBIVisual item3 in item2.Children.Where((PBITestCaseBase r) => r.IsSelected).ToList())
                                {
                                    counter++;
                                    // lastpage turns true only for the final selected visual; with
                                    // three selected visuals the third call to Get_Visual_Data
                                    // receives true.
                                    if (counter == item2.Children.Where((PBITestCaseBase r) => r.IsSelected).Count())
                                    {
                                        lastpage = true;
                                    }
                                    string filters = item3.Apply_Filters_Text();
                                    int row_limit2 = base.Settings.CompareRowsCount;
                                    // A row limit of zero or less falls back to the configured
                                    // MaxRowsCount; if that value does not parse, TryParse leaves
                                    // the limit at 0.
                                    if (row_limit2 <= 0)
                                    {
                                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out row_limit2);
                                    }
                                    DataTable visual_Data2 = powerBiDataService.Get_Visual_Data(base.BIModel, item2.Name, item3.VisualId, lastpage, base.Data_ResultSet, row_limit2, filters, item3.Get_Visual_Filters);
                                    array = visual_Data2.Select();
                                    foreach (DataRow dataRow in array)
                                    {
                                        seleniumCommandsSchemaStructure.Rows.Add(dataRow.ItemArray);
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                else
                {
                    return responsemodel_report;
                }
                base.BusyModel.SetBusyIndicator(true, "Executing Scripts for \"" + base.Name + "\" Report to get Visual(s) Data...");
                object obj = null;

                // A headless browser choice runs the command table through CefSharp; every other
                // browser choice goes through the Selenium executor.
                if (base.BIModel.SelectedBrowser == Selvivik.Common.Browser.Headless)
                {
                    obj = powerBiDataService.ExecuteUsing_Cefsharp_HeadlessBrowser(base.BIModel, seleniumCommandsSchemaStructure, browser_name, "powerbi");
                }
                else
                {
                    obj = powerBiDataService.ExecuteSeleniumSteps(base.BIModel, seleniumCommandsSchemaStructure, true, browser_name);
                }
                base.BusyModel.SetBusyIndicator(true, "Executing Script to get Visual(s) Data  for \"" + base.Name + "\" Report Completed...");
                Dictionary<string, object> result = new Dictionary<string, object>();
                if (obj != null)
                {
                    // The result is read as a string-keyed dictionary; if obj is some other type
                    // the as cast yields null, the ContainsKey call throws, and the outer catch
                    // logs it.
                    result = (obj as Dictionary<string, object>);
                    // An "Error" key from the executor becomes the report message and a 400
                    // response carrying the report's existing Data.
                    if (result.ContainsKey("Error"))
                    {
                        base.Message = result["Error"].ToString();
                        responsemodel_report.HttpResponseCode = HttpStatusCode.BadRequest;
                        responsemodel_report.StatusCode = responsemodel_report.HttpResponseCode.ToString() + " (" + ((int)responsemodel_report.HttpResponseCode).ToString() + ")";
                        responsemodel_report.Data = base.Data;
                        responsemodel_report.EndTime = DateTime.Now;
                        responsemodel_report.Format = "HTML";
                        responsemodel_report.TotalTime = (responsemodel_report.EndTime - responsemodel_report.StartTime).TotalSeconds - responsemodel_report.Ignore_time;
                        return responsemodel_report;
                    }
                    foreach (PBIPage item5 in from r in base.Children
                                              where r.Name.ToUpper() == Page_name.ToUpper()
                                              select r)
                    {
                        try
                        {
                            if (item5.Children.Count == 0)
                            {
                                // A page with no visuals reads only its "<decoded name>_Data"
                                // entry, so a page "Sales%20Page" looks up "Sales Page_Data"; a
                                // missing key throws into the catch below, which marks the page as
                                // failed.
                                dynamic res1 = result[string.Format("{0}_{1}", HttpUtility.UrlDecode(item5.Name), "Data")];
                                item5.Read_Data(res1, null, true);
                                continue;
                            }
                            // Pages with visuals but no data entry in the result are skipped,
                            // leaving their status unchanged.
                            if (!result.ContainsKey(string.Format("{0}_{1}", HttpUtility.UrlDecode(item5.Name), "Data")))
                            {
                                continue;
                            }

                            if (item5.Comp_Visual_List)
                            {
                                item5.Run_Visual_List_Json = item5.Extract_Visuals_List_Valiadtion(result);
                            }

                            dynamic res2 = result[string.Format("{0}_{1}", HttpUtility.UrlDecode(item5.Name), "Data")];

                            // Per-visual data sits in a nested dictionary under "<decoded
                            // name>_Visual_Data"; if that key is absent val is null and the cast
                            // below throws into the page catch.
                            dynamic val = result.ContainsKey(string.Format("{0}_{1}", HttpUtility.UrlDecode(item5.Name), "Visual_Data")) ? result[string.Format("{0}_{1}", HttpUtility.UrlDecode(item5.Name), "Visual_Data")] : null;
                            string ss = string.Empty;
                            // ss keeps the data of the last selected visual that has a
                            // "<page>_<VisualId>_Data" entry, so with several matches only the
                            // last one reaches the response.
                            foreach (PBIVisual item6 in item5.Children.Where((PBITestCaseBase r) => r.IsSelected).ToList())
                            {
                                if (((IDictionary<string, object>)val).ContainsKey(HttpUtility.UrlDecode(item5.Name) + "_" + item6.VisualId + "_Data"))
                                {
                                    ss = ((IDictionary<string, object>)val)[HttpUtility.UrlDecode(item5.Name) + "_" + item6.VisualId + "_Data"].ToString();
                                }
                            }
                            // The chosen visual data is stored as UTF-8 bytes in the report's Data
                            // and returned with a 200 status.
                            base.Data = Encoding.UTF8.GetBytes(ss.ToString());
                            responsemodel_report.HttpResponseCode = HttpStatusCode.OK;
                            responsemodel_report.StatusCode = responsemodel_report.HttpResponseCode.ToString() + " (" + ((int)responsemodel_report.HttpResponseCode).ToString() + ")";
                            responsemodel_report.Data = base.Data;
                            responsemodel_report.EndTime = DateTime.Now;
                            responsemodel_report.Format = "HTML";
                            responsemodel_report.TotalTime = (responsemodel_report.EndTime - responsemodel_report.StartTime).TotalSeconds - responsemodel_report.Ignore_time;
                        }
                        catch (Exception ex2)
                        {
                            // A failure while reading one page sets that page and all its visuals
                            // to Error with "No Data Retrieved." and turns the response into 404,
                            // then the loop moves on to the next matching page.
                            item5.final_status = RunStatus.Error;
                            item5.Message = "No Data Retrieved.";
                            item5.Children.ToList().ForEach(delegate (PBITestCaseBase c)
                            {
                                c.Run_status = RunStatus.Error;
                                c.Message = "No Data Retrieved.";
                            });
                            responsemodel_report.HttpResponseCode = HttpStatusCode.NotFound;
                            responsemodel_report.StatusCode = responsemodel_report.HttpResponseCode.ToString() + " (" + ((int)responsemodel_report.HttpResponseCode).ToString() + ")";
                            responsemodel_report.Data = base.Data;
                            responsemodel_report.EndTime = DateTime.Now;
                            responsemodel_report.Format = "HTML";
                            responsemodel_report.TotalTime = (responsemodel_report.EndTime - responsemodel_report.StartTime).TotalSeconds - responsemodel_report.Ignore_time;
                            Logger4Net.WriteException(ex2);
                        }
                    }
                }
                else
                {
                    // A null result from the executor marks the first case-insensitive match for
                    // the page and its visuals as Error, sets a 404 response and stops after that
                    // page.
                    foreach (PBIPage item7 in from r in base.Children
                                              where r.Name.ToUpper() == Page_name.ToUpper()
                                              select r)
                    {
                        item7.Run_status = RunStatus.Error;
                        item7.Message = "No Data Retrieved.";
                        item7.Children.ToList().ForEach(delegate (PBITestCaseBase c)
                        {
                            c.Run_status = RunStatus.Error;
                            c.Message = "No Data Retrieved.";
                        });
                        responsemodel_report.HttpResponseCode = HttpStatusCode.NotFound;
                        responsemodel_report.StatusCode = responsemodel_report.HttpResponseCode.ToString() + " (" + ((int)responsemodel_report.HttpResponseCode).ToString() + ")";
                        responsemodel_report.Data = base.Data;
                        responsemodel_report.EndTime = DateTime.Now;
                        responsemodel_report.Format = "HTML";
                        responsemodel_report.TotalTime = (responsemodel_report.EndTime - responsemodel_report.StartTime).TotalSeconds - responsemodel_report.Ignore_time;
                        break;
                    }
                }
            }
            catch (Exception ex3)
            {
                // Exceptions from any step above are logged, and the response is returned with
                // whatever status, data and timings had been set before the failure.
                Logger4Net.WriteException(ex3);
            }
            finally
            {
            }
            return responsemodel_report;
        }
    }
}
