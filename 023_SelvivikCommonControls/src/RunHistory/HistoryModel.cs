/*
 * Loads test plan run history and per-test-case results from a repository database and maps them
 * into the models that the run history screens show. Each loader registers the model's repository
 * with DBManager, looks the database up by display name, runs one stored procedure and copies
 * result rows into model objects. Exceptions are logged and not rethrown, so callers always get
 * back whatever was filled before a failure. Catalog test case results load in parallel with one
 * procedure call per test case: statuses are first derived from the returned blobs, then replaced
 * by stored numeric columns. Report runs are nested into parent and sheet items and sorted before
 * their data is loaded, and run settings are parsed from an XML string.
 */
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.CommonControls.Model.Report;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using EStatus = Selvivik.Entities.EStatus;

namespace Selvivik.CommonControls.RunHistory
{
    public partial class HistoryModel
    {
        /// <summary>
        /// The one history loader the run history screens share.
        /// </summary>
        public static HistoryModel Instance { get; } = new HistoryModel();

        /// <summary>
        /// Fills every item of a catalog run with its stored pre-run, post-run and difference data,
        /// one GET_BYTEA_DATA call per item. Each item's DataLoadStatus goes from Running to Pass.
        /// Only the first returned row is used. Columns read inside their own empty try/catch may
        /// be absent without harm, and the item keeps its previous value for them.
        /// </summary>
        private static void LoadCatalogRunTestCasesData(BIModel model, EnvRunHistory runHistory)
        {
            try
            {
                // The repository is registered first so that the lookup by Display_name on the
                // next line finds it.
                DBManager.AddDatabase(model.Repository);
                Database db = DBManager.Databases[model.Repository.Display_name];
                // Up to 50 test cases are loaded at once, and all of them share the one Database
                // object from above.
                var options = new ParallelOptions()
                {
                    MaxDegreeOfParallelism = 50
                };
                int index = 0;
                // Each runModel is one test case of this run. The run's Id and TP_Id are the same
                // for every call, and only the test case Id changes.
                Parallel.ForEach(runHistory.Collection, options, (runModel, loopstate) =>
                {
                    // This is called inside the loop body so it runs on whichever worker thread
                    // handles this item, not just on the calling thread.
                    ConfigurationHelper.SetCultureSettings();
                    index++;
                    int taskNo = index;
                    // Running marks the item as in progress. The polling loop after
                    // Parallel.ForEach counts items still Running or None.
                    runModel.DataLoadStatus = EStatus.Running;
                    using (DbCommand cmd = db.CreateProcedure("GET_BYTEA_DATA"))
                    {
                        // These five parameters select the catalog run history blob row for this
                        // test plan, test case and plan run.
                        cmd.SetParameter("V_TESTPLAN_TYPE", "catalog");
                        cmd.SetParameter("V_TYPE", "runhistory");
                        cmd.SetParameter("V_TP_ID", runHistory.TP_Id);
                        cmd.SetParameter("V_TC_ID", runModel.Id);
                        cmd.SetParameter("V_TP_RUN_ID", runHistory.Id);
                        DataTable dt = db.CreateCachedDataSet(cmd, "Result").Tables[0];
                        // When no row comes back, none of the item's fields change, but the item
                        // is still marked Pass further down.
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            DataRow row = dt.Rows[0];
                            // PRE_RESULT_DATA, PARAMETER, POST_RESULT_DATA and DIFFERENCES_DATA
                            // are read without a guard. If one of them is missing, the exception
                            // leaves the loop body, stops the parallel loop and is logged by the
                            // outer catch.
                            object catalogXML_data = row["PRE_RESULT_DATA"];
                            if (catalogXML_data != DBNull.Value)
                            {
                                runModel.PreRunModel.CatalogXML_data = (byte[])catalogXML_data;
                            }
                            object parameter = row["PARAMETER"];
                            // A DBNull value turns into an empty string here and is skipped. A
                            // byte array gives a non-empty type name, so it is decoded.
                            if (!string.IsNullOrEmpty(parameter.ToString()))
                            {
                                // PARAMETER, DESCRIPTION and DISPOSITION are decoded as UTF-16
                                // (Encoding.Unicode), while the difference blobs below are decoded
                                // as UTF-8.
                                runModel.Parameters = Encoding.Unicode.GetString((byte[])parameter);
                            }
                            object permissions_data;
                            // The permission and audit snapshot columns sit in their own try
                            // blocks. A missing column or a failed cast leaves that field
                            // unchanged and loading goes on.
                            try
                            {
                                permissions_data = row["PRE_PERM_DATA"];
                                if (permissions_data != DBNull.Value)
                                {
                                    runModel.PreRunModel.Permissions_data = (byte[])permissions_data;
                                }
                            }
                            catch
                            {

                            }
                            object audit_data;
                            try
                            {
                                audit_data = row["PRE_AUDIT_DATA"];
                                if (audit_data != DBNull.Value)
                                {
                                    runModel.PreRunModel.Audit_data = (byte[])audit_data;
                                }
                            }
                            catch
                            {

                            }
                            object postCatalogXML_data = row["POST_RESULT_DATA"];
                            if (postCatalogXML_data != DBNull.Value)
                            {
                                runModel.PostRunModel.CatalogXML_data = (byte[])postCatalogXML_data;
                            }
                            object PermPostCatalogXml_data;
                            try
                            {
                                PermPostCatalogXml_data = row["POST_PERM_DATA"];
                                if (PermPostCatalogXml_data != DBNull.Value)
                                {
                                    runModel.PostRunModel.Permissions_data = (byte[])PermPostCatalogXml_data;
                                }
                            }
                            catch
                            {

                            }
                            object AuditPostCatalogXml_data;
                            try
                            {
                                AuditPostCatalogXml_data = row["POST_AUDIT_DATA"];
                                if (AuditPostCatalogXml_data != DBNull.Value)
                                {
                                    runModel.PostRunModel.Audit_data = (byte[])AuditPostCatalogXml_data;
                                }
                            }
                            catch
                            {

                            }
                            // Derives the catalog difference text and run status. A byte array
                            // means stored differences and gives Fail. DBNull falls back to the
                            // pre-run and post-run statuses.
                            object catalogData = row["DIFFERENCES_DATA"];
                            if (catalogData != DBNull.Value)
                            {
                                if (catalogData is byte[])
                                {
                                    // The difference blob is decoded as UTF-8 text and kept as it
                                    // is. Its content is not checked here.
                                    string differencesData = Encoding.UTF8.GetString((byte[])catalogData);
                                    runModel.Catalogxml_DifferencesData = differencesData;

                                    runModel.Catalogxml_run_status = EStatus.Fail;
                                }
                                else
                                {
                                    // For a value that is neither null nor a byte array, only
                                    // empty text is handled: the status becomes Pass with empty
                                    // difference data. Any other text leaves both fields as they
                                    // were.
                                    if (string.IsNullOrEmpty(catalogData.ToString()))
                                    {
                                        runModel.Catalogxml_DifferencesData = catalogData.ToString();
                                        runModel.Catalogxml_run_status = EStatus.Pass;
                                    }
                                }
                            }
                            else
                            {
                                // With no stored differences, the run is Pass only if both the
                                // pre-run and the post-run catalog status are Success or Pass. For
                                // example, pre Pass and post Error gives Error.
                                if (runModel.PreRunModel.CatalogXML_status == EStatus.Success || runModel.PreRunModel.CatalogXML_status == EStatus.Pass)
                                {
                                    if (runModel.PostRunModel.CatalogXML_status == EStatus.Success || runModel.PostRunModel.CatalogXML_status == EStatus.Pass)
                                    {
                                        // catalogData is DBNull here, so ToString yields an empty
                                        // string and the difference text is cleared.
                                        runModel.Catalogxml_DifferencesData = catalogData.ToString();
                                        runModel.Catalogxml_run_status = EStatus.Pass;
                                    }
                                    else
                                    {
                                        runModel.Catalogxml_run_status = EStatus.Error;
                                    }
                                }
                                else
                                {
                                    runModel.Catalogxml_run_status = EStatus.Error;
                                }
                            }
                            // Difference text that is null, empty or only whitespace counts as
                            // No_Differences. Non-empty text leaves Catalogxml_Differences as it
                            // was.
                            if (string.IsNullOrEmpty(runModel.Catalogxml_DifferencesData))
                            {
                                runModel.Catalogxml_Differences = EStatus.No_Differences;
                            }
                            else if (string.IsNullOrEmpty(runModel.Catalogxml_DifferencesData.Trim()))
                            {
                                runModel.Catalogxml_Differences = EStatus.No_Differences;
                            }
                            // A stored DIFFERENCES number replaces the value set above; a null or
                            // non-numeric one is logged and that value stays. The number is cast
                            // directly to EStatus, so stored numbers must match the enum's values.
                            try
                            {
                                runModel.Catalogxml_Differences = (EStatus)int.Parse(row["DIFFERENCES"].ToString());
                            }
                            catch (Exception e)
                            {
                                Logger4Net.WriteException(e);
                            }
                            try
                            {
                                // The permission differences follow the same rules as the catalog
                                // block above: a byte array gives Fail, and DBNull needs both
                                // pre-run and post-run Permissions_Status to be Success or Pass.
                                // The whole block is wrapped so that a missing PERM_DIFF_DATA
                                // column skips it silently.
                                object permissionsData = row["PERM_DIFF_DATA"];
                                if (permissionsData != DBNull.Value)
                                {
                                    if (permissionsData is byte[])
                                    {
                                        string differencesData = Encoding.UTF8.GetString((byte[])permissionsData);
                                        runModel.Permissions_DifferencesData = differencesData;
                                        runModel.Permissions_RunStatus = EStatus.Fail;
                                    }
                                    else
                                    {
                                        if (string.IsNullOrEmpty(permissionsData.ToString()))
                                        {
                                            runModel.Permissions_DifferencesData = permissionsData.ToString();
                                            runModel.Permissions_RunStatus = EStatus.Pass;
                                        }
                                    }
                                }
                                else
                                {
                                    if (runModel.PreRunModel.Permissions_Status == EStatus.Success || runModel.PreRunModel.Permissions_Status == EStatus.Pass)
                                    {
                                        if (runModel.PostRunModel.Permissions_Status == EStatus.Success || runModel.PostRunModel.Permissions_Status == EStatus.Pass)
                                        {
                                            // permissionsData is DBNull here, so the stored
                                            // difference text becomes an empty string.
                                            runModel.Permissions_DifferencesData = permissionsData.ToString();
                                            runModel.Permissions_RunStatus = EStatus.Pass;
                                        }
                                        else
                                        {
                                            runModel.Permissions_RunStatus = EStatus.Error;
                                        }
                                    }
                                    else
                                    {
                                        runModel.Permissions_RunStatus = EStatus.Error;
                                    }
                                }
                                if (string.IsNullOrEmpty(runModel.Permissions_DifferencesData))
                                {
                                    runModel.Permissions_differences = EStatus.No_Differences;
                                }
                                else if (string.IsNullOrEmpty(runModel.Permissions_DifferencesData.Trim()))
                                {
                                    runModel.Permissions_differences = EStatus.No_Differences;
                                }
                            }
                            catch
                            {

                            }
                            try
                            {
                                // The audit differences are derived by the same rules from
                                // AUDIT_DIFF_DATA and the pre-run and post-run AuditData_Status. A
                                // missing column skips the block.
                                object auditData = row["AUDIT_DIFF_DATA"];
                                if (auditData != DBNull.Value)
                                {
                                    if (auditData is byte[])
                                    {
                                        string differencesData = Encoding.UTF8.GetString((byte[])auditData);
                                        runModel.AuditData_differencesData = differencesData;
                                        runModel.AuditData_RunStatus = EStatus.Fail;
                                    }
                                    else
                                    {
                                        if (string.IsNullOrEmpty(auditData.ToString()))
                                        {
                                            runModel.AuditData_differencesData = auditData.ToString();
                                            runModel.AuditData_RunStatus = EStatus.Pass;
                                        }
                                    }
                                }
                                else
                                {
                                    if (runModel.PreRunModel.AuditData_Status == EStatus.Success || runModel.PreRunModel.AuditData_Status == EStatus.Pass)
                                    {
                                        if (runModel.PostRunModel.AuditData_Status == EStatus.Success || runModel.PostRunModel.AuditData_Status == EStatus.Pass)
                                        {
                                            runModel.AuditData_differencesData = auditData.ToString();
                                            runModel.AuditData_RunStatus = EStatus.Pass;
                                        }
                                        else
                                        {
                                            runModel.AuditData_RunStatus = EStatus.Error;
                                        }
                                    }
                                    else
                                    {
                                        runModel.AuditData_RunStatus = EStatus.Error;
                                    }
                                }
                                if (string.IsNullOrEmpty(runModel.AuditData_differencesData))
                                {
                                    runModel.AuditData_differences = EStatus.No_Differences;
                                }
                                else if (string.IsNullOrEmpty(runModel.AuditData_differencesData.Trim()))
                                {
                                    runModel.AuditData_differences = EStatus.No_Differences;
                                }
                            }
                            catch
                            {

                            }
                            // A stored RUNSTATUS number replaces the catalog run status derived
                            // above. A missing, null or non-numeric value is logged and the
                            // derived status stays.
                            try
                            {
                                runModel.Catalogxml_run_status = (EStatus)int.Parse(row["RUNSTATUS"].ToString());
                            }
                            catch (Exception e)
                            {
                                Logger4Net.WriteException(e);
                            }
                            // The permission and audit difference flags and run statuses are each
                            // overridden in the same way from their own numeric columns. Each
                            // parse failure is logged on its own and leaves that one field as
                            // derived.
                            try
                            {
                                runModel.Permissions_differences = (EStatus)int.Parse(row["PERM_DIFFERENCES"].ToString());
                            }
                            catch (Exception e)
                            {
                                Logger4Net.WriteException(e);
                            }
                            try
                            {
                                runModel.Permissions_RunStatus = (EStatus)int.Parse(row["PERM_RUNSTATUS"].ToString());
                            }
                            catch (Exception e)
                            {
                                Logger4Net.WriteException(e);
                            }
                            try
                            {
                                runModel.AuditData_differences = (EStatus)int.Parse(row["AUDIT_DIFFERENCES"].ToString());
                            }
                            catch (Exception e)
                            {
                                Logger4Net.WriteException(e);
                            }
                            try
                            {
                                runModel.AuditData_RunStatus = (EStatus)int.Parse(row["AUDIT_RUNSTATUS"].ToString());
                            }
                            catch (Exception e)
                            {
                                Logger4Net.WriteException(e);
                            }
                            try
                            {
                                object des = row["DESCRIPTION"];
                                if (des != DBNull.Value)
                                {
                                    // The description goes onto the item's EnvObject and not onto
                                    // the run item itself.
                                    runModel.EnvObject.Description = Encoding.Unicode.GetString((byte[])des);
                                }
                            }
                            catch
                            {

                            }
                            try
                            {
                                object disposition = row["DISPOSITION"];
                                if (disposition != DBNull.Value)
                                {
                                    runModel.Disposition = Encoding.Unicode.GetString((byte[])disposition);
                                }
                            }
                            catch
                            {

                            }

                        }
                        // The command is closed through DB before the using block disposes it.
                        DB.Close(cmd);
                    }
                    // The item is marked Pass once the body finishes, whether or not a row was
                    // found.
                    runModel.DataLoadStatus = EStatus.Pass;
                });
                int count = 0;
                // ToList takes a snapshot before counting. Every item that finished the body above
                // has already been set to Pass, so only items that never did so keep this count
                // above zero.
                count = runHistory.Collection.ToList().Where(r => r.DataLoadStatus == EStatus.Running || r.DataLoadStatus == EStatus.None).Count();
                while (count > 0)
                {
                    // Polls every five seconds until no item is Running or None.
                    Thread.Sleep(5000);
                    count = runHistory.Collection.ToList().Where(r => r.DataLoadStatus == EStatus.Running || r.DataLoadStatus == EStatus.None).Count();
                }
            }
            catch (Exception ex)
            {
                // An exception from any item reaches this point wrapped by Parallel.ForEach and is
                // logged. Items not yet finished keep their current DataLoadStatus.
                Logger4Net.WriteException(ex);

            }



        }
        /// <summary>
        /// Loads the rule results of one catalog plan run through GET_CATALOG_RULE_RUNS and appends
        /// each result to runHistory.Catalog_Views_Runs. A row that fails to parse is logged and
        /// skipped, and the other rows still load.
        /// </summary>
        public static void CatalogLoadRuleRuns(BIModel model, EnvRunHistory runHistory)
        {
            VisualRule_RunCollection ruleRuns = new VisualRule_RunCollection();
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database db = DBManager.Databases[model.Repository.Display_name];

                using (DbCommand cmd = db.CreateProcedure("GET_CATALOG_RULE_RUNS"))
                {
                    cmd.SetParameter("V_TP_RUN_ID", runHistory.Id);

                    DataTable dt = db.CreateCachedDataSet(cmd, "Result").Tables[0];
                    if (dt != null)
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            try
                            {
                                VisualRule_Run ruleRun = new VisualRule_Run();

                                // Views are looked up only in the first item of the run's
                                // collection. If that lookup throws, the exception is logged by
                                // the row's catch and the row is skipped.
                                List<Catalog_View> lstViews = runHistory.Collection[0].View_List.ToList();

                                // VIEW_ID is matched against ViewId. With no match the rule run is
                                // still added, with View_Id and View_Name left at their defaults.
                                Catalog_View viewModel = lstViews.Where(p => p.ViewId.Equals(int.Parse(row["VIEW_ID"].ToString()))).FirstOrDefault();
                                if (viewModel != null)
                                {
                                    ruleRun.View_Id = viewModel.ViewId;
                                    ruleRun.View_Name = viewModel.ViewName;
                                }

                                // Any non-numeric value in RULE_ID or in the count columns throws,
                                // and the whole row is dropped.
                                ruleRun.Rule_Id = int.Parse(row["RULE_ID"].ToString());
                                ruleRun.Rule_Name = row["RULE_NAME"].ToString();
                                ruleRun.Query = row["QUERY"].ToString();
                                // A backslash followed by two single quotes becomes one single
                                // quote. For example, name = \''x\'' becomes name = 'x'.
                                ruleRun.Query = ruleRun.Query.Replace("\\''", "'");
                                ruleRun.Rule_Desc = row["RULE_DESC"].ToString();
                                ruleRun.Column_Name = row["COLUMN_NAME"].ToString();
                                ruleRun.Bad_Records_Count = int.Parse(row["BAD_RECORDS_COUNT"].ToString());
                                ruleRun.Good_Records_Count = int.Parse(row["GOOD_RECORDS_COUNT"].ToString());
                                ruleRun.Total_Count = int.Parse(row["TOTAL_RECORDS_COUNT"].ToString());
                                // RESULTS_DATA holds an XML dataset. Its first table becomes
                                // ResultData, and an XML document with no tables leaves ResultData
                                // unset.
                                ruleRun.Records_Data = row["RESULTS_DATA"].ToString();
                                if (!string.IsNullOrEmpty(ruleRun.Records_Data))
                                {
                                    StringReader theReader = new StringReader(ruleRun.Records_Data);
                                    DataSet theDataSet = new DataSet();
                                    theDataSet.ReadXml(theReader);
                                    if (theDataSet.Tables.Count > 0)
                                    {
                                        ruleRun.ResultData = theDataSet.Tables[0];
                                    }
                                }
                                // Enum.Parse accepts either an EStatus member name or its number
                                // as text. It is case-sensitive for names.
                                ruleRun.Run_Status = (EStatus)Enum.Parse(typeof(EStatus), row["RUN_STATUS"].ToString());
                                ruleRuns.Add(ruleRun);
                                // Each rule run is added to the run history's own list, which is
                                // what callers see.
                                runHistory.Catalog_Views_Runs.Add(ruleRun);
                            }
                            catch (Exception e)
                            {
                                Logger4Net.WriteException(e);
                            }
                        }
                    }
                    DB.Close(cmd);
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
        }

        /// <summary>
        /// Returns one Power BI history entry per row of GET_T_TESTPLAN_RUN for the test plan. On
        /// an error it returns the entries added before the failing row, or an empty collection.
        /// </summary>
        public PBITestCaseRunHistoryCollection LoadPBIRunHistory(TestPlan testPlan, BIModel model)
        {
            PBITestCaseRunHistoryCollection runHistory = new PBITestCaseRunHistoryCollection();

            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database db = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand cmd = db.CreateProcedure("GET_T_TESTPLAN_RUN"))
                {
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    DataTable dt = db.CreateCachedDataSet(cmd, "Result").Tables[0];
                    if (dt != null)
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            PBITestCaseRunHistory history = new PBITestCaseRunHistory();
                            // TP_RUN_ID and the count columns must be integers. A bad value aborts
                            // the remaining rows through the outer catch.
                            history.Id = int.Parse(row["TP_RUN_ID"].ToString());
                            history.TP_Id = int.Parse(row["TP_ID"].ToString());
                            history.TP_Name = row["TP_NAME"].ToString();
                            // TP_RUNTIME is converted to a DateTime first and then formatted by
                            // ParseRequestDate.
                            history.Time = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(row["TP_RUNTIME"]));
                            history.RunType = int.Parse(row["TP_TYPE"].ToString());
                            history.Total = int.Parse(row["TOTAL_TC"].ToString());
                            history.Success = int.Parse(row["SUCCESS_TC"].ToString());
                            // The FAILED_TC count is stored in Warning.
                            history.Warning = int.Parse(row["FAILED_TC"].ToString());
                            history.TimedOut = int.Parse(row["TIMEOUT_TC"].ToString());
                            history.Error = int.Parse(row["ERROR_TC"].ToString());
                            // The stored STATUS number is cast directly, so it must match
                            // PBIEStatus values.
                            history.Status = (PBIEStatus)int.Parse(row["STATUS"].ToString());
                            history.RunUser = row["RUN_USER"].ToString();
                            // The three ALM columns may be absent. A missing ALM_Status or
                            // ALM_Message becomes an empty string, and a missing ALM_Run_Id
                            // becomes "0".
                            try
                            {
                                history.ALM_Status = Convert.ToString(row["ALM_Status"].ToString());
                            }
                            catch
                            {
                                history.ALM_Status = String.Empty;
                            }
                            try
                            {
                                history.ALM_Message = Convert.ToString(row["ALM_Message"].ToString());
                            }
                            catch
                            {
                                history.ALM_Message = String.Empty;
                            }

                            try
                            {
                                history.ALM_Run_Id = Convert.ToString(row["ALM_Run_Id"].ToString());
                            }
                            catch
                            {
                                history.ALM_Run_Id = "0";
                            }
                            runHistory.Add(history);

                        }
                    }
                    DB.Close(cmd);
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }

            // The collection is returned even when loading failed partway, so an empty result does
            // not tell an error apart from a plan that has no runs.
            return runHistory;
        }

        /// <summary>
        /// Reads the same GET_T_TESTPLAN_RUN rows as the Power BI loader, but builds report history
        /// entries. It reads no RUN_USER column and does not call SetCultureSettings.
        /// </summary>
        public ReportRunHistoryCollection LoadReportRunHistory(TestPlan testPlan, BIModel model)
        {
            ReportRunHistoryCollection runHistory = new ReportRunHistoryCollection();

            try
            {
                DBManager.AddDatabase(model.Repository);
                Database db = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand cmd = db.CreateProcedure("GET_T_TESTPLAN_RUN"))
                {
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    DataTable dt = db.CreateCachedDataSet(cmd, "Result").Tables[0];
                    if (dt != null)
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            ReportRunHistory history = new ReportRunHistory();
                            history.Id = int.Parse(row["TP_RUN_ID"].ToString());
                            history.TP_Id = int.Parse(row["TP_ID"].ToString());
                            history.TP_Name = row["TP_NAME"].ToString();
                            history.Time = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(row["TP_RUNTIME"]));
                            history.RunType = int.Parse(row["TP_TYPE"].ToString());
                            history.Total = int.Parse(row["TOTAL_TC"].ToString());
                            history.Success = int.Parse(row["SUCCESS_TC"].ToString());
                            history.Warning = int.Parse(row["FAILED_TC"].ToString());
                            history.TimedOut = int.Parse(row["TIMEOUT_TC"].ToString());
                            history.Error = int.Parse(row["ERROR_TC"].ToString());
                            // STATUS is cast to the Report model's own EStatus, not to the
                            // entities EStatus imported at the top.
                            history.Status = (Selvivik.CommonControls.Model.Report.EStatus)int.Parse(row["STATUS"].ToString());
                            try
                            {
                                history.ALM_Status = Convert.ToString(row["ALM_Status"].ToString());
                            }
                            catch
                            {
                                history.ALM_Status = String.Empty;
                            }
                            try
                            {
                                history.ALM_Message = Convert.ToString(row["ALM_Message"].ToString());
                            }
                            catch
                            {
                                history.ALM_Message = String.Empty;
                            }

                            try
                            {
                                history.ALM_Run_Id = Convert.ToString(row["ALM_Run_Id"].ToString());
                            }
                            catch
                            {
                                history.ALM_Run_Id = "0";
                            }
                            runHistory.Add(history);

                        }
                    }
                    DB.Close(cmd);
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }

            return runHistory;
        }
    

        /// <summary>
        /// Builds the test case tree of one report plan run from GET_REPORTS_TC_RUNS and stores it
        /// in runHistory.Collection, then loads each item's data. Rows that GetReportRunModel turns
        /// into null are skipped.
        /// </summary>
        public void LoadReportRunTestCases(BIModel model, Selvivik.CommonControls.Model.Report.ReportRunHistory runHistory)
        {
            ReportRunModelCollection tmpCollection = new ReportRunModelCollection();
            try
            {
                DBManager.AddDatabase(model.Repository);
                Database db = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand cmd = db.CreateProcedure("GET_REPORTS_TC_RUNS"))
                {
                    cmd.SetParameter("V_TP_RUN_ID", runHistory.Id);
                    cmd.SetParameter("V_TP_ID", runHistory.TP_Id);
                    DataTable dt = db.CreateCachedDataSet(cmd, "Result").Tables[0];
                    if (dt != null)
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            ReportRunModel runModel = GetReportRunModel(row);
                            if (runModel != null)
                            {
                                // Each item takes the run's user, settings and Id, so these must
                                // be set on runHistory before this call.
                                runModel.RunUser = runHistory.RunUser;
                                runModel.Settings = runHistory.Settings;
                                runModel.TestplanRunId = runHistory.Id;
                                // A row with a Parent_RunId is attached to the parent's
                                // SheetsModelRunCollection, and only parentless rows become
                                // top-level items. The parent must appear in an earlier row: rows
                                // A (TcRunId 5) then B (Parent_RunId 5) nest B under A, but if B
                                // came first it would be dropped.
                                if (runModel.Parent_RunId > 0)
                                {
                                    ReportRunModel parentModel = tmpCollection.Where(r => r.TcRunId == runModel.Parent_RunId).FirstOrDefault();
                                    if (parentModel != null)
                                        parentModel.SheetsModelRunCollection.Add(runModel);
                                }
                                else
                                    tmpCollection.Add(runModel);
                            }
                        }
                    }
                    DB.Close(cmd);
                }
                // Only top-level items are sorted, by their model's TestCaseId. Sheet children
                // keep the order of the rows.
                runHistory.Collection = new ReportRunModelCollection(tmpCollection.OrderBy(r => r.Model.TestCaseId));
                // Data loading runs only after the sorted collection has been assigned to
                // runHistory.
                LoadReportRunTestCasesData(model, runHistory, runHistory.Collection);
            }
            catch (Exception e)
            {
                // A failure in either the query or the data load is logged. runHistory.Collection
                // keeps whatever value it had at that point.
                Logger4Net.WriteException(e);
            }
        }

        /// <summary>
        /// Parses run settings XML into RunSettings items, one per row of the first table. Input
        /// that is whitespace, empty or null gives an empty collection; null does so through the
        /// logged exception from Trim.
        /// </summary>
        public static RunSettingsCollection ReportCreateRunSettings(string RunSettings_Xml)
        {

            RunSettingsCollection Collection_RunSettings = new RunSettingsCollection();

            try
            {
                // Whitespace-only XML is treated as "no settings" and gives an empty collection.
                if (!string.IsNullOrEmpty(RunSettings_Xml.Trim()))
                {
                    StringReader theReader = new StringReader(RunSettings_Xml);
                    DataSet theDataSet = new DataSet();
                    theDataSet.ReadXml(theReader);
                    if (theDataSet.Tables.Count > 0)
                    {
                        foreach (DataRow variation_row in theDataSet.Tables[0].Rows)
                        {
                            // Id, Is_Integer, Column_Name and Var_Percentage are required. A
                            // missing column or a bad value throws to the outer catch, which stops
                            // parsing and returns the rows already added. Convert.ToBoolean
                            // accepts "true" or "False" in any case, and "15" becomes 15.
                            RunSettings newItem = new RunSettings
                            {
                                Id = Convert.ToInt32(variation_row["Id"].ToString()),
                                Is_Integer = Convert.ToBoolean(variation_row["Is_Integer"].ToString()),
                                Column_Name = variation_row["Column_Name"].ToString(),
                                Var_Percentage = Convert.ToInt32(variation_row["Var_Percentage"].ToString())
                            };
                            // Is_Primary, Is_Mapped and SpecialisedColumnName are optional. A
                            // missing column or a bad value silently leaves the item's default.
                            try
                            {
                                newItem.Is_Primary = Convert.ToBoolean(variation_row["Is_Primary"].ToString());
                            }
                            catch { }
                            try
                            {
                                newItem.Is_Mapped = Convert.ToBoolean(variation_row["Is_Mapped"].ToString());
                            }
                            catch { }
                            try
                            {
                                newItem.SpecialisedColumnName = Convert.ToString(variation_row["SpecialisedColumnName"].ToString());
                            }
                            catch { }
                            Collection_RunSettings.Add(newItem);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);

            }
            // The returned collection is never null, even after an error.
            return Collection_RunSettings;
        }
    }
}
