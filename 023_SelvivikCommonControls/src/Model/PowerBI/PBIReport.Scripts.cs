/*
 * Runs Power BI report scripts in a pooled browser session, extracts the report's filters from the
 * returned data, and checks service connections. Execute_Scripts confirms the connection, builds a
 * filter script from the report's properties, runs it under a new session id, and hands any
 * Report_Filters and Report_Filter_Error entries to Extract_Filters_New. Both Execute methods
 * clear their session's pool in finally. They use the headless pool or the Selenium pool,
 * according to BIModel.SelectedBrowser. The two connection checks set Message and return false on
 * failure or exception.
 */
#region Using
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.Controls.HeadlessBrowser.Pooling;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;



#endregion Using

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBIReport : PBITestCaseBase
    {
        async public Task Execute_Scripts(Microsoft.PowerBI.Api.Models.Dashboard bi_model, string scripts_Name, string report_ID, string color_Details, string arg_Url, string StrangeEventHandler)
        {
            string session_Id = string.Empty;
            // A fresh GUID per call gives this run its own pool key, which the finally block
            // clears.
            session_Id = Guid.NewGuid().ToString();
            try
            {
                PowerBiDataService dataService = new PowerBiDataService(BIModel);
                if (await Connection_Check(dataService))
                {
                    string Manual_Filter_Query = string.Empty;
                    // The manual filter query produced here is passed on to Get_Filters_Script
                    // below.
                    Initial_Check(out Manual_Filter_Query, false, false);
                    DataTable filters = dataService.Get_Filters_Script(BIModel, Name, ReportId, EmbedUrl, true, false, false, Manual_Filter_Query, base.BookmarkData, null, null);
                    BusyModel.SetBusyIndicator(true, "Executing Scripts for \"" + Name + "\" Report...");
                    object result = null;
                    // The result is read as a Dictionary<string, object>. If it is another type,
                    // the cast yields null and the indexer throws; a missing key also throws.
                    // Either exception is caught and logged below.
                    result = Browser_Executing_code(filters, session_Id, false, false, false);
                    var dictionary = new Dictionary<string, object>();
                    if (result != null)
                    {
                        dictionary = result as Dictionary<string, object>;
                        // The entry key joins the report name with "Details", so a report named
                        // "Sales" is read from "Sales_Details".
                        dynamic user_filters = (System.Collections.Generic.IDictionary<string, object>)dictionary[string.Format("{0}_{1}", Name, "Details")];
                        // Returning here still runs the finally block, so the session pool is
                        // cleared.
                        if (read_Report_Error(user_filters, get_Filters: true))
                        {
                            return;
                        }
                        // Either value stays null when its key is absent, and Extract_Filters_New
                        // receives that null.
                        dynamic Report_Filters = null;
                        dynamic Report_Filter_Error = null;
                        if (((IDictionary<string, object>)user_filters).ContainsKey("Report_Filters"))
                        {
                            Report_Filters = ((IDictionary<string, object>)user_filters)["Report_Filters"];
                        }

                        if (((IDictionary<string, object>)user_filters).ContainsKey("Report_Filter_Error"))
                        {
                            Report_Filter_Error = ((IDictionary<string, object>)user_filters)["Report_Filter_Error"];
                        }
                        this.Extract_Filters_New(Report_Filters, Report_Filter_Error,false,true);
                    }
                }
            }
            catch(Exception ex)
            {
                // The exception is logged and not rethrown, so the awaiting caller sees normal
                // completion.
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
            finally
            {
                // The nested try keeps a cleanup exception from escaping the finally block. Such
                // an exception is logged instead.
                try
                {
                    // The browser selection decides which pool manager clears the session.
                    if (BIModel.SelectedBrowser == Selvivik.Common.Browser.Headless)
                    {
                        BrowserObjectPoolManager.Instance.ClearPool(session_Id);
                    }
                    else
                    {
                        SeleniumDriverPoolManager.Instance.ClearPool(session_Id);
                    }
                }
                catch (Exception ex)
                {
                    Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                }
            }
        }

        async public Task Execute_Mandatory_Steps()
        {
            string session_Id = string.Empty;
            // The session id is built from the plan, the test case and the name. For example, plan
            // 5, case 12 and name "Sales" give "5_12_Sales".
            session_Id = $"{TestPlan.Id}_{TestCaseId}_{Name}";
            try
            {
                // The overload's boolean result is ignored, because the if body is empty.
                if (await Execute_Mandatory_Steps(false,
                    true,
                    false,
                    "",
                    "",
                    false,
                    false,
                    false))
                {
                }
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
            finally
            {
                try
                {
                    if (BIModel.SelectedBrowser == Selvivik.Common.Browser.Headless)
                    {
                        BrowserObjectPoolManager.Instance.ClearPool(session_Id);
                    }
                    else
                    {
                        SeleniumDriverPoolManager.Instance.ClearPool(session_Id);
                    }
                }
                catch (Exception ex)
                {
                    Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                }
            }
        }
        async public Task<bool> Check_Connection()
        {
            try
            {
                // The check runs against BIModel. A false result and an exception both end with
                // the same Message and a false return.
                bool connected = await PowerBIServiceContext.Instance.CheckConnection(BIModel);
                if (!connected)
                {
                    Message = "Failed to Establish Connection.";
                    return false;
                }
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                Message = "Failed to Establish Connection.";
                return false;
            }
            return true;
        }
        async public Task<bool> Variable_Mappings()
        {
            try
            {
                // This check uses Mapping_Connection instead of BIModel. Any exception is treated
                // as a failed connection.
                if (!await PowerBIServiceContext.Instance.CheckConnection(Mapping_Connection))
                {
                    Message = "Failed to Establish Connection.";
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                Message = "Failed to Establish Connection.";
                return false;
            }
        }
    }
}
