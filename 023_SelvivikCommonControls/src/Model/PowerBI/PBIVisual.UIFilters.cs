/*
 * Fetches the filters of one visual at three levels by running filter scripts in a browser: the
 * owning report, the parent object, and the visual itself. The owning report's connection is
 * checked first. PowerBiDataService then supplies the scripts and the report runs them. The result
 * dictionary is split by key into three pairs of filter and error values, each passed to the
 * matching Extract_Filters_New. Exceptions are logged, and the browser pool entry for this call's
 * id is cleared afterwards.
 */
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.Controls;
using Selvivik.Data;
using Selvivik.Entities;
using Rules;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using System.Web;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBIVisual : PBITestCaseBase
    {
        public async Task Retrieve_UI_Filters()
        {
            BusyModel.SetBusyIndicator(true, "Downloading Filters...");
            // A new id for each call; the same id is passed to ClearPool in finally, so the
            // browser session started here is released.
            string browserId = (Guid.NewGuid()).ToString();
            PBIReport report = new PBIReport();
            try
            {

                PowerBiDataService pbids = new PowerBiDataService(BIModel);
                // Cast with as: if the grandparent is not a PBIReport, report becomes null and the
                // next line throws, which the catch below logs.
                report = Parent.Parent as PBIReport;
                report.BrowserControl = null;
                BrowserControl = report.BrowserControl;
                report.OnBrowserChanged += report_Capture_OnBrowserChanged;
                if (await report.Connection_Check(pbids))
                {
                
                string url = string.Empty;
                // The url filled in by Initial_Check is passed to the script query below.
                report.Initial_Check(out url);
                DataTable pbi_scripts = pbids.Get_Filters_Script_All(BIModel, report.Name, report.ReportId, report.EmbedUrl, url, string.Empty, Parent.Name, VisualId);
                BusyModel.SetBusyIndicator(true, "Executing Scripts for \"" + report.Name + "\" Report...");

                object scriptResult = null;
                scriptResult = report.Browser_Executing_code(pbi_scripts, browserId, false, false, false);
                Dictionary<string, object> resultsDict = new Dictionary<string, object>();
                if (scriptResult != null)
                {
                    resultsDict = scriptResult as Dictionary<string, object>;
                    // Results are keyed by report name plus "_Details", e.g. report "Sales" gives
                    // "Sales_Details". A missing key throws KeyNotFoundException, which is logged.
                    dynamic car = (IDictionary<string, object>)resultsDict[string.Format("{0}_{1}", report.Name, "Details")];

                    // Filters are parsed only when read_Report_Error finds no error in the
                    // details.
                    if (!read_Report_Error(car, get_Filters: true))
                    {
                        dynamic filtersRes = null;
                        dynamic filterErrorRes = null;
                        // An absent key leaves the value null, and null is passed on to
                        // Extract_Filters_New as is.
                        if (((IDictionary<string, object>)car).ContainsKey("Report_Filters"))
                            filtersRes = ((IDictionary<string, object>)car)["Report_Filters"];
                        if (((IDictionary<string, object>)car).ContainsKey("Report_Filter_Error"))
                            filterErrorRes = ((IDictionary<string, object>)car)["Report_Filter_Error"];
                        report.Extract_Filters_New(filtersRes, filterErrorRes, false, true);

                        dynamic vFilterRes = null;
                        dynamic vFilterErrorRes = null;

                        // Parent.Name is URL-decoded before the key is built, e.g. "Page%201"
                        // gives "Page 1_Filters".
                        if (((IDictionary<string, object>)car).ContainsKey(HttpUtility.UrlDecode(Parent.Name) + "_Filters"))
                            vFilterRes = ((IDictionary<string, object>)car)[HttpUtility.UrlDecode(Parent.Name) + "_Filters"];

                        if (((IDictionary<string, object>)car).ContainsKey(HttpUtility.UrlDecode(Parent.Name) + "_Filter_Error"))
                            vFilterErrorRes = ((IDictionary<string, object>)car)[HttpUtility.UrlDecode(Parent.Name) + "_Filter_Error"];

                        Parent.Extract_Filters_New(vFilterRes, vFilterErrorRes, false, true);

                        dynamic vvFilterRes = null;
                        dynamic vvFilterErrorRes = null;

                        // Visual-level keys join the decoded parent name and VisualId, and end in
                        // the singular "_Filter", unlike the parent's "_Filters".
                        if (((IDictionary<string, object>)car).ContainsKey(HttpUtility.UrlDecode(Parent.Name) + "_" + VisualId + "_Filter"))
                            vvFilterRes = ((IDictionary<string, object>)car)[HttpUtility.UrlDecode(Parent.Name) + "_" + VisualId + "_Filter"];

                        if (((IDictionary<string, object>)car).ContainsKey(HttpUtility.UrlDecode(Parent.Name) + "_" + VisualId + "_Filter_Error"))
                            vvFilterErrorRes = ((IDictionary<string, object>)car)[HttpUtility.UrlDecode(Parent.Name) + "_" + VisualId + "_Filter_Error"];

                        Extract_Filters_New(vvFilterRes, vvFilterErrorRes, false, true);
                    }
                }

                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged, not rethrown, so the caller's await completes normally.
                Logger4Net.WriteException(ex);
            }
            finally {
                // A separate try, so a cleanup failure is logged instead of escaping the finally
                // block.
                try
                {
                    // The pool to clear depends on the selected browser: the headless browser pool
                    // or the Selenium driver pool.
                    if (BIModel.SelectedBrowser == Common.Browser.PowerBIHeadless)
                        Selvivik.Controls.HeadlessBrowser.Pooling.BrowserObjectPoolManager.Instance.ClearPool(browserId);                    
                    else
                        SeleniumDriverPoolManager.Instance.ClearPool(browserId);
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
        }
    }
}
