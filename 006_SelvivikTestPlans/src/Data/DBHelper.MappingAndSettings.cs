/*
 * Writes Power BI test-case mappings and plan-wide report settings to the repository database
 * through stored procedures. Both methods follow the same order: apply culture settings, register
 * the repository database, look it up by display name, create the procedure command, open the
 * connection, set parameters, execute and close. Errors are logged and not rethrown, so callers
 * get no failure signal.
 */
using System;
using System.Data.Common;
using Selvivik.Common.Configuration;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Data;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Entities;

namespace Selvivik.TestPlans.Data
{
    public partial class DBHelper
    {
        /// <summary>
        /// Every item is written to the repository of list[0]. An empty list throws at list[0], and
        /// the outer catch logs it.
        /// </summary>
        internal static void Update_Testcase_Run_Mapping(PBITestCaseBaseCollection list)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(list[0].BIModel.Repository);
                // AddDatabase runs first so that this lookup by Display_name finds an entry.
                Database database = DBManager.Databases[list[0].BIModel.Repository.Display_name];
                DbCommand cmd = DB.CreateProcedure(database, "UPDATE_POWERBI_TC_MAPPING");
                DB.OpenConnection(cmd);

                // Each item is cast to PBIReport by the foreach, outside the inner try. A failed
                // cast goes to the outer catch and ends the loop.
                foreach (PBIReport item in list)
                {
                    // One command is reused and executed once per item, with its parameters set
                    // again for that item.
                    try
                    {
                        cmd.SetParameter("V_TC_ID", item.TestCaseId);
                        cmd.SetParameter("V_MAPPING_NAME", item.Mapping_Name);
                        cmd.SetParameter("V_MAPPING_REPORTID", item.Mapping_ReportId);
                        cmd.SetParameter("V_MAPPING_WORKSPACENAME", item.Mapping_WorkspaceName);
                        cmd.SetParameter("V_MAPPING_GROUPID", item.Mapping_GroupId);
                        cmd.SetParameter("V_MAPPING_EMBEDURL", item.Mapping_EmbedUrl);
                        cmd.SetParameter("V_MAPPING_CONNECTIONID", item.Mapping_ConnectionId);
                        cmd.ExecuteNonQuery();
                        Logger4Net.Write(LogLevel.Info, "\nRun Data Updated Successfully.........");
                    }
                    catch (Exception ex1)
                    {
                        // A failing item is only logged, so the loop goes on with the next item.
                        Logger4Net.WriteException(ex1);
                    }
                }

                DB.Close(cmd);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Warn, ex.StackTrace);
            }
        }

        /// <summary>
        /// One call sends every setting for the plan identified by testPlan.Id.
        /// </summary>
        internal static void ApplySettingstoAllReports(TestPlan testPlan, PBISettings Settings)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(testPlan.BIModel.Repository);
                Database database = DBManager.Databases[testPlan.BIModel.Repository.Display_name];
                DbCommand cmd = DB.CreateProcedure(database, "UPDATE_POWERBI_APPLYALLSETTINGS");
                DB.OpenConnection(cmd);

                cmd.SetParameter("V_TP_ID", testPlan.Id);
                // Each setting is sent as the text its ToString() returns, not as a typed value.
                cmd.SetParameter("V_GET_REPORT_PDF", Settings.Get_Report_PDF.ToString());
                cmd.SetParameter("V_GET_PAGE_PDF", Settings.Get_Page_PDF.ToString());
                cmd.SetParameter("V_GET_REPORT_FILTERS", Settings.Get_Report_Filters.ToString());
                cmd.SetParameter("V_GET_PAGE_FILTERS", Settings.Get_Page_Filters.ToString());
                cmd.SetParameter("V_GET_VISUAL_FILTERS", Settings.Get_Visual_Filters.ToString());
                cmd.SetParameter("V_COMPARE_REPORT_FILTERS", Settings.Compare_Report_Filters.ToString());
                cmd.SetParameter("V_COMPARE_PAGE_FILTERS", Settings.Compare_Page_Filters.ToString());
                cmd.SetParameter("V_COMPARE_VISUAL_FILTERS", Settings.Compare_Visual_Filters.ToString());
                cmd.SetParameter("V_GET_VISUAL_DATA", Settings.Get_Visual_Data.ToString());
                cmd.SetParameter("V_COMP_VISUAL_LIST", Settings.Comp_Visual_List.ToString());
                cmd.SetParameter("V_COMP_PAGE_LIST", Settings.Comp_Page_List.ToString());
                cmd.ExecuteNonQuery();
                Logger4Net.Write(LogLevel.Info, "\nRun Data Updated Successfully.........");
                DB.Close(cmd);
            }
            catch (Exception ex)
            {
                // The exception and its stack trace are logged, and the caller sees a normal
                // return.
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Warn, ex.StackTrace);
            }
        }
    }
}
