/*
 * Moves test plan run data between the run models and the repository database through stored
 * procedures. UpdateTestCaseRun_powerbi writes one test case run, sending each environment's
 * catalog, permission and audit data and statuses, and reads back the run id the procedure
 * returns. LoadRunHistory reads a test plan's runs and builds one history entry per row, newest
 * run first. Both methods apply culture settings and register the model's repository with
 * DBManager, then take the connection from DBManager.Databases by the repository's Display_name.
 * GetNullFilledDataTableForXML copies a table into string columns with nulls replaced by empty
 * strings.
 */
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Data;

namespace Selvivik.TestPlans.Data
{
    public partial class DBHelper
    {


        /// <summary>
        /// Writes one test-case run, with both environments' catalog, permission and audit results
        /// and their differences, in a single procedure call. Any failure is logged and marks the
        /// run result Error with its reason, so the run shows that the row was not saved.
        /// </summary>
        public static void UpdateTestCaseRun_powerbi(EnvRunModel runResult, BIModel model, TestPlan testPlan, CatalogSettings s)
        {
            try
            {

                ConfigurationHelper.SetCultureSettings();
                // The repository is added first and then looked up by its Display_name, so the
                // lookup below finds the connection just registered.
                DBManager.AddDatabase(model.Repository);
                var db = DBManager.Databases[model.Repository.Display_name];
                var expfolder = (testPlan.BIModel.Id != 0 ? testPlan.BIModel : model);
                using (var command = DB.CreateProcedure(db, "UPDATE_CATALOG_TC_RUN"))
                {
                    command.SetParameter("V_TC_ID", runResult.Id);
                    // V_TC_RUN_ID carries the current run id in, and the value read back after
                    // execution replaces it on the run result.
                    command.SetParameter("V_TC_RUN_ID", runResult.tc_run_id);
                    command.SetParameter("V_TP_ID", testPlan.Id);
                    command.SetParameter("V_TP_NAME", testPlan.Name);
                    command.SetParameter("V_TP_RUN_ID", runResult.testplan_RunId);
                    // The same Path is sent both here and as V_PAGE below.
                    command.SetParameter("V_CATALOG_PATH", runResult.Path);
                    // The pre-run and post-run models and their connections must be non-null. A
                    // null throws here; it is logged and the run result is marked Error.
                    command.SetParameter("V_CONN_ONE_ID", runResult.PreRunModel.BIConnection.Id);
                    command.SetParameter("V_CONN_ONE_USER", runResult.PreRunModel.BIConnection.ActualUserName);
                    command.SetParameter("V_CONN_TWO_ID", runResult.PostRunModel.BIConnection.Id);
                    command.SetParameter("V_CONN_TWO_USER", runResult.PostRunModel.BIConnection.ActualUserName);
                    // Statuses are sent as their integer enum values. Pre-run values always come
                    // from PreRunModel and post-run values from PostRunModel.
                    command.SetParameter("V_PRE_STATUS", (int)runResult.PreRunModel.CatalogXML_status);
                    command.SetParameter("V_PRE_START_TIME", runResult.PreRunModel.StartTime);
                    command.SetParameter("V_PRE_END_TIME", runResult.PreRunModel.EndTime);
                    command.SetParameter("V_PRE_ERROR", runResult.PreRunModel.Error);
                    command.SetParameter("V_POST_STATUS", (int)runResult.PostRunModel.CatalogXML_status);
                    command.SetParameter("V_POST_START_TIME", runResult.PostRunModel.StartTime);
                    command.SetParameter("V_POST_END_TIME", runResult.PostRunModel.EndTime);
                    command.SetParameter("V_POST_ERROR", runResult.PostRunModel.Error);
                    command.SetParameter("V_PAGE", runResult.Path);
                    // Difference data and difference flags are held on the run result itself, not
                    // on either environment's model.
                    command.SetParameter("V_DIFFERENCES_DATA", runResult.Catalogxml_DifferencesData);
                    command.SetParameter("V_PRE_DATA", runResult.PreRunModel.CatalogXML_data);
                    command.SetParameter("V_POST_DATA", runResult.PostRunModel.CatalogXML_data);
                    command.SetParameter("V_RUNSTATUS", (int)runResult.Catalogxml_run_status);
                    command.SetParameter("V_MESSAGE", runResult.Message);
                    command.SetParameter("V_OBJECT_TYPE", runResult.EnvObject.ObjectType);
                    command.SetParameter("V_DIFFERENCES", (int)runResult.Catalogxml_Differences);
                    command.SetParameter("V_PRE_PERM_STATUS", (int)runResult.PreRunModel.Permissions_Status);
                    command.SetParameter("V_POST_PERM_STATUS", (int)runResult.PostRunModel.Permissions_Status);
                    command.SetParameter("V_PRE_PERM_DATA", runResult.PreRunModel.Permissions_data);
                    command.SetParameter("V_POST_PERM_DATA", runResult.PostRunModel.Permissions_data);
                    command.SetParameter("V_PERM_DIFF_DATA", runResult.Permissions_DifferencesData);
                    command.SetParameter("V_PERM_DIFFERENCES", (int)runResult.Permissions_differences);
                    command.SetParameter("V_PERM_RUNSTATUS", (int)runResult.Permissions_RunStatus);

                    // final_Run_Status is sent as it was computed before this call.
                    command.SetParameter("V_FINAL_RUNSTATUS", (int)runResult.final_Run_Status);

                    command.SetParameter("V_PRE_AUDIT_STATUS", (int)runResult.PreRunModel.AuditData_Status);
                    command.SetParameter("V_POST_AUDIT_STATUS", (int)runResult.PostRunModel.AuditData_Status);
                    command.SetParameter("V_PRE_AUDIT_DATA", runResult.PreRunModel.Audit_data);
                    command.SetParameter("V_POST_AUDIT_DATA", runResult.PostRunModel.Audit_data);
                    command.SetParameter("V_AUDIT_DIFF_DATA", runResult.AuditData_differencesData);
                    command.SetParameter("V_AUDIT_DIFFERENCES", (int)runResult.AuditData_differences);
                    command.SetParameter("V_AUDIT_RUNSTATUS", (int)runResult.AuditData_RunStatus);
                    // Parameters, disposition and description are sent as UTF-16 bytes, two per
                    // ordinary character, so "ab" becomes 4 bytes. A null or empty string sends
                    // null rather than an empty array.
                    if (!String.IsNullOrEmpty(runResult.Parameters))
                        command.SetParameter("V_PARAMETERS", System.Text.Encoding.Unicode.GetBytes(runResult.Parameters));
                    else
                        command.SetParameter("V_PARAMETERS", null);


                    if (!String.IsNullOrEmpty(runResult.Disposition))
                        command.SetParameter("V_DISPOSITION", System.Text.Encoding.Unicode.GetBytes(runResult.Disposition));
                    else
                        command.SetParameter("V_DISPOSITION", null);
                    // EnvObject must be non-null, as V_OBJECT_TYPE above already reads from it.
                    if (!String.IsNullOrEmpty(runResult.EnvObject.Description))
                        command.SetParameter("V_DESCRIPTION", System.Text.Encoding.Unicode.GetBytes(runResult.EnvObject.Description));
                    else
                        command.SetParameter("V_DESCRIPTION", null);

                    // Only the post-run catalog JSON is stored as the workbook definition; the
                    // pre-run JSON is not sent.
                    command.SetParameter("V_WORKBOOK_DEFN", runResult.PostRunModel.CatalogJSON);

                    command.ExecuteNonQuery();
                    // The procedure gives a new test case run its id, by which its catalog views' rows
                    // and results are found.
                    runResult.tc_run_id = int.Parse(command.GetParameterValue("V_TC_RUN_ID").ToString());
                    DB.Close(command);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                runResult.final_Run_Status = EStatus.Error;
                // Null concatenates as empty, so a null Message and an error text "Timeout" give "
                // Timeout", which Trim turns into "Timeout". An existing message keeps its text,
                // followed by a space and the error.
                runResult.Message = (runResult.Message + " " + ex.Message).Trim();
            }

        }

        /// <summary>
        /// Reads every run of the test plan from GET_T_TESTPLAN_RUN into a collection, or returns
        /// an empty collection when there are no rows. Errors from the database or from parsing the
        /// integer columns are not caught here and reach the caller.
        /// </summary>
        public static EnvRunHistoryCollection LoadRunHistory(TestPlan testPlan, BIModel model)
        {
            var envRunHistoryCollection = new EnvRunHistoryCollection();
            DBManager.AddDatabase(model.Repository);

            ConfigurationHelper.SetCultureSettings();
            var db = DBManager.Databases[model.Repository.Display_name];
            using (var command = DB.CreateProcedure(db, "GET_T_TESTPLAN_RUN"))
            {
                command.SetParameter("V_TP_ID", testPlan.Id);
                // Only the first table of the cached data set is used.
                var dtRuns = DB.CreateCachedDataSet(command, "Result").Tables[0];

                if (dtRuns != null && dtRuns.Rows.Count > 0)
                {
                    // Rows are sorted by TP_RUNTIME descending, so the collection's order is
                    // newest run first. CopyToDataTable is reached only with at least one row,
                    // since it throws on an empty sequence.
                    dtRuns = dtRuns.AsEnumerable().OrderByDescending(r => r.Field<DateTime>("TP_RUNTIME")).CopyToDataTable<DataRow>();
                    foreach (DataRow dr in dtRuns.Rows)
                    {
                        var envRunHistory = new EnvRunHistory();

                        // Ids and counts are parsed from their text. A null column gives an empty
                        // string, on which int.Parse throws and ends the load.
                        envRunHistory.Id = int.Parse(dr["TP_RUN_ID"].ToString());
                        envRunHistory.TP_Id = int.Parse(dr["TP_ID"].ToString());
                        envRunHistory.TP_Name = dr["TP_NAME"].ToString();
                        // The run time is passed through TreeModelData's ParseRequestDate before
                        // it is stored.
                        envRunHistory.Time = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(dr["TP_RUNTIME"]));
                        envRunHistory.RunType = int.Parse(dr["TP_TYPE"].ToString());
                        envRunHistory.Total = int.Parse(dr["TOTAL_TC"].ToString());
                        envRunHistory.Success = int.Parse(dr["SUCCESS_TC"].ToString());
                        // The Warning count is read from the FAILED_TC column.
                        envRunHistory.Warning = int.Parse(dr["FAILED_TC"].ToString());
                        envRunHistory.TimedOut = int.Parse(dr["TIMEOUT_TC"].ToString());
                        envRunHistory.Error = int.Parse(dr["ERROR_TC"].ToString());
                        // STATUS holds the integer value of an EStatus.
                        envRunHistory.Status = (EStatus)int.Parse(dr["STATUS"].ToString());
                        envRunHistory.RunUser = dr["RUN_USER"].ToString();

                        // Each ALM column and SETTINGS is read in its own try block, so a result
                        // without one of them still loads, giving an empty status or message or a
                        // run id of "0". A null value does not reach the catch: DBNull's text is
                        // empty, so a null ALM_Run_Id yields an empty string, not "0".
                        try
                        {
                            envRunHistory.ALM_Status = Convert.ToString(dr["ALM_Status"].ToString());
                        }
                        catch
                        {
                            envRunHistory.ALM_Status = string.Empty;
                        }
                        try
                        {
                            envRunHistory.ALM_Message = Convert.ToString(dr["ALM_Message"].ToString());
                        }
                        catch
                        {
                            envRunHistory.ALM_Message = string.Empty;
                        }
                        try
                        {
                            envRunHistory.ALM_Run_ID = Convert.ToString(dr["ALM_Run_Id"].ToString());
                        }
                        catch
                        {
                            envRunHistory.ALM_Run_ID = "0";
                        }
                        try
                        {
                            // If the settings text cannot be read or loaded, Settings keeps
                            // whatever state it had when the history entry was created.
                            envRunHistory.Settings.LoadSettings((Convert.ToString(dr["SETTINGS"].ToString())));
                        }
                        catch
                        {
                        }

                        envRunHistoryCollection.Add(envRunHistory);
                    }
                }

                DB.Close(command);
            }
            return envRunHistoryCollection;
        }

        /// <summary>
        /// Builds a copy of dtSource whose columns are all strings and whose nulls are empty
        /// strings. Clone copies only the schema, so the column types can still be changed here
        /// before any row is added.
        /// </summary>
        private static DataTable GetNullFilledDataTableForXML(DataTable dtSource)
        {
            var dt = dtSource.Clone();
            // Set the data type for each column to string
            foreach (DataColumn column in dt.Columns)
            {
                column.DataType = typeof(string);
            }

            var ncols = dt.Columns.Count;

            foreach (DataRow dr in dtSource.Rows)
            {
                var drn = dt.NewRow();
                // A DBNull stays DBNull in the copied row, and the loop below turns it into an
                // empty string.
                drn.ItemArray = dr.ItemArray;
                // replace all null columns with empty strings
                for (var i = 0; i < ncols; i++)
                {
                    if (drn[i] == System.DBNull.Value)
                    {
                        drn[i] = string.Empty;
                    }
                }
                // Rows are added in the source order, one new row per source row.
                dt.Rows.Add(drn);
            }
            return dt;
        }
    }
}
