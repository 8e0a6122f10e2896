/*
 * Stores and reads subject-area test-plan records through stored procedures: test-plan runs with
 * their pass, fail, error and already-running tallies, per-test-case run results, saved test cases
 * and benchmark snapshots. Each database method resolves the repository Database from the BIModel,
 * builds a procedure command, binds parameters by name, and then either executes it or reads a
 * cached result table into model objects. CreateTestPlanRun returns the new run id, or 0 on
 * failure. Test-case run rows reference a run through their tpRunId, and UpdateTestPlanRun takes
 * the same id to close the run with its final status. New test-case and run-result rows hand back
 * their ids through output parameters, which are stored on the passed item and used as keys by the
 * matching update methods. Result tables are stored as XML text, text columns as UTF-8 or UTF-16
 * byte arrays, and most methods log and swallow exceptions while the two delete methods let them
 * propagate.
 */
using Selvivik.CommonControls.Model.SubjectArea;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using EStatus = Selvivik.CommonControls.Model.SubjectArea.EStatus;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Selvivik.TestPlans.Data
{
    public partial class DBHelper
    {
        /// <summary>
        /// Opens a run record and returns the id that INSERT_TESTPLAN_RUN hands back through
        /// V_TP_RUN_ID. Any failure is logged and 0 is returned, so 0 also means the insert did not
        /// succeed. The status is always written as Running here; UpdateTestPlanRun later replaces
        /// it with the final outcome.
        /// </summary>
        public static int CreateTestPlanRun(BIModel model, TestPlan testPlan, List<SubjectAreaRunItem> results)
        {
            int runId = 0;
            string user = string.Empty;
            // Server runs record the configured schedule user, and other runs record the login
            // name from the shared tree model. This choice sits outside the try, so an exception
            // while reading it reaches the caller.
            if (Common.GlobalSharedData.Instance.IsServer)
            {
                user = Common.GlobalSharedData.Instance.ScheduleUser;
            }
            else
            {
                user = TreeModelData.Instance.LoginCredentials.LoginUserName;
            }

            try
            {
                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                // AddDatabase is called with the repository before Databases is indexed by its
                // Display_name, and every method in this class keeps that order.
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(database, "INSERT_TESTPLAN_RUN"))
                {
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    cmd.SetParameter("V_TP_NAME", testPlan.Name);
                    cmd.SetParameter("V_BI_CONN_ID", model.Id);
                    cmd.SetParameter("V_BI_USER", model.UserName);
                    cmd.SetParameter("V_TP_TYPE", (int)testPlan.BIModel.ModelType);
                    cmd.SetParameter("V_SETTINGS", testPlan.Settings);

                    // Each bucket counts only its own enum values, and results with any other
                    // status, such as Running or None, count only toward total. Example: 10
                    // results with 6 Pass, 2 FAILED_TC, 1 ERROR_TC and 1 ALREADY_RUNNING send
                    // total 10, success 6, failed 2, error 1 and timeout 1.
                    int passed = results.Where(r => r.Run_Status == EStatus.PASSED_TC || r.Run_Status == EStatus.Pass).Count();
                    int total = results.Count;
                    int failed = results.Where(r => r.Run_Status == EStatus.Fail || r.Run_Status == EStatus.FAILED_TC).Count();
                    int errored = results.Where(r => r.Run_Status == EStatus.ERROR_TC).Count();
                    int already_running = results.Where(r => r.Run_Status == EStatus.ALREADY_RUNNING).Count();

                    cmd.SetParameter("V_TOTAL_TC", total);
                    cmd.SetParameter("V_SUCCESS_TC", passed);
                    cmd.SetParameter("V_FAILED_TC", failed);
                    cmd.SetParameter("V_ERROR_TC", errored);
                    // The already-running count is stored in the timeout column, and
                    // LoadRunHistory reads it back into TimedOut.
                    cmd.SetParameter("V_TIMEOUT_TC", already_running);
                    cmd.SetParameter("V_STATUS", (int)EStatus.Running);
                    cmd.SetParameter("V_RUN_USER", user);
                    // Sent as a single character: Y for a server run and N otherwise.
                    cmd.SetParameter("V_IS_SERVER_RUN", Common.GlobalSharedData.Instance.IsServer ? 'Y' : 'N');
                    // runId is still 0 here. It is bound so the procedure can return the new id
                    // through this same parameter, which is read right after execution.
                    cmd.SetParameter("V_TP_RUN_ID", runId);
                    cmd.ExecuteNonQuery();                    
                    // The value is parsed through its string form, so a null or non-numeric return
                    // throws, is caught below and leaves runId at 0.
                    runId = int.Parse(cmd.GetParameterValue("V_TP_RUN_ID").ToString());
                    // If ExecuteNonQuery or the parse throws, DB.Close is skipped and only the
                    // using block disposes the command.
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

            return runId;
        }

        /// <summary>
        /// Rewrites the run row identified by runId with the final tallies, a derived overall
        /// status and the optional ALM fields, then adds an audit entry when a status was derived.
        /// Errors are logged with their stack trace and not rethrown.
        /// </summary>
        public static void UpdateTestPlanRun(BIModel model, TestPlan testPlan, List<SubjectAreaRunItem> results,
            int runId, string alm_status = "", string alm_Message = "", string alm_run_id = "0")
        {
            string user = string.Empty;
            if (Common.GlobalSharedData.Instance.IsServer)
            {
                user = Common.GlobalSharedData.Instance.ScheduleUser;
            }
            else
            {
                user = TreeModelData.Instance.LoginCredentials.LoginUserName;
            }

            try
            {
                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(database, "UPDATE_TESTPLAN_RUN"))
                {
                    cmd.SetParameter("V_RUNID", runId);
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    cmd.SetParameter("V_TP_NAME", testPlan.Name);
                    cmd.SetParameter("V_BI_CONN_ID", model.Id);
                    cmd.SetParameter("V_BI_USER", model.UserName);
                    cmd.SetParameter("V_TP_TYPE", (int)testPlan.BIModel.ModelType);
                    cmd.SetParameter("V_SETTINGS", testPlan.Settings);

                    int passed = results.Where(r => r.Run_Status == EStatus.PASSED_TC || r.Run_Status == EStatus.Pass).Count();
                    int total = results.Count;
                    int failed = results.Where(r => r.Run_Status == EStatus.Fail || r.Run_Status == EStatus.FAILED_TC).Count();
                    int errored = results.Where(r => r.Run_Status == EStatus.ERROR_TC).Count();
                    int already_running = results.Where(r => r.Run_Status == EStatus.ALREADY_RUNNING).Count();

                    EStatus status = EStatus.None;
                    // The first matching rule wins. With no results, total and passed are both 0,
                    // so an empty run is marked Pass. Example: 8 Pass and 2 Fail gives Fail. 7
                    // Pass, 2 Fail and 1 ERROR_TC gives ERROR_TC, because errors are checked
                    // before failures. 9 Pass and 1 ALREADY_RUNNING gives ALREADY_RUNNING.
                    if (total == passed)
                    {
                        status = EStatus.Pass;
                    }
                    else if (errored > 0)
                    {
                        status = EStatus.ERROR_TC;
                    }
                    else if (errored == 0 && failed > 0)
                    {
                        status = EStatus.Fail;
                    }
                    else if (errored == 0 && failed == 0 && already_running > 0)
                    {
                        status = EStatus.ALREADY_RUNNING;
                    }

                    cmd.SetParameter("V_TOTAL_TC", total);
                    cmd.SetParameter("V_SUCCESS_TC", passed);
                    cmd.SetParameter("V_FAILED_TC", failed);
                    cmd.SetParameter("V_ERROR_TC", errored);
                    cmd.SetParameter("V_TIMEOUT_TC", already_running);
                    cmd.SetParameter("V_STATUS", (int)status);
                    cmd.SetParameter("V_RUN_USER", user);
                    cmd.SetParameter("V_IS_SERVER_RUN", Common.GlobalSharedData.Instance.IsServer ? 'Y' : 'N');
                    cmd.SetParameter("V_ALM_STATUS", alm_status);
                    cmd.SetParameter("V_ALM_MESSAGE", alm_Message);
                    // An empty or null ALM run id is stored as the string 0, the same default
                    // LoadRunHistory uses when that column can't be read.
                    if (string.IsNullOrEmpty(alm_run_id))
                    {
                        alm_run_id = "0";
                    }
                    cmd.SetParameter("V_ALM_RUN_ID", alm_run_id);
                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                    // The audit entry is written only after the update has executed, so a failed
                    // update adds no audit row. It takes the user id from TreeModelData's login
                    // credentials for both server and client runs.
                    if (!status.Equals(EStatus.None))
                    {
                        DBManager.Insert_Audit_Information(model.Repository, TreeModelData.Instance.LoginCredentials.UserId, EVENT_TYPE.Run, testPlan.Id, status.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, ex.StackTrace);
            }
        }

        /// <summary>
        /// Serialises a DataTable to an XML string for storage in a byte column and returns an
        /// empty string if writing fails. A null table throws at the name check, which is outside
        /// the try.
        /// </summary>
        public static string ConvertDatatableToXML(DataTable dt)
        {
            // DataTable.WriteXml refuses a table without a name, so an unnamed table gets a unique
            // generated one. This renames the caller's table in place.
            if (string.IsNullOrEmpty(dt.TableName))
            {
                dt.TableName = "Table_" + Guid.NewGuid().ToString();
            }
            string xmlString = string.Empty;

            try
            {
                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                MemoryStream str = new MemoryStream();
                // Only the data is written, without a schema, so ConvertXMLToDatatable reads
                // every column back as text.
                dt.WriteXml(str, true);
                // Writing leaves the stream position at its end, so it must be rewound or
                // ReadToEnd would return nothing.
                str.Seek(0, SeekOrigin.Begin);
                StreamReader sr = new StreamReader(str);
                xmlString = sr.ReadToEnd();
            }
            catch (Exception)
            {
                xmlString = "";
            }
            return xmlString;
        }

        /// <summary>
        /// Parses XML such as ConvertDatatableToXML writes back into a table. Any parse failure,
        /// including a null or empty string, is swallowed and an empty DataTable is returned. When
        /// the XML holds several tables, only the first is kept.
        /// </summary>
        public static DataTable ConvertXMLToDatatable(string xmlstring)
        {
            DataSet dataSet = new DataSet();
            DataTable dt = new DataTable();
            try
            {
                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                StringReader xmlReader = new StringReader(xmlstring);
                dataSet.ReadXml(xmlReader);
            }
            catch (Exception)
            {

            }
            // A DataSet that read nothing has no tables, so the empty table created above is
            // returned instead.
            if (dataSet.Tables.Count > 0)
            {
                dt = dataSet.Tables[0];
            }
            return dt;
        }

        /// <summary>
        /// Inserts one test-case run result under its plan run (tpRunId) and writes the new row id
        /// back to runResult.TcRunId, which UpdateTestCaseRun later uses as its key. Failures,
        /// including those in the conversions below, are logged and leave TcRunId unchanged.
        /// </summary>
        public static void SaveTestCaseRun(SubjectAreaRunItem runResult, BIModel model, TestPlan testPlan)
        {
            try
            {
                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(database, "INSERT_SUBJECTAREA_TC_RUN"))
                {
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    cmd.SetParameter("V_TP_NAME", testPlan.Name);
                    cmd.SetParameter("V_TP_RUN_ID", runResult.tpRunId);
                    cmd.SetParameter("V_SUBJECT_AREA", runResult.SubjectArea_Item.SubjectArea_Name);
                    // Without a BI model on the result, connection id 0 and an empty user are
                    // stored.
                    if (runResult.BI_Model != null)
                    {
                        cmd.SetParameter("V_BI_CONN_ID", runResult.BI_Model.Id);
                        cmd.SetParameter("V_BI_CONN_USER", runResult.BI_Model.ActualUserName);
                    }
                    else
                    {
                        cmd.SetParameter("V_BI_CONN_ID", 0);
                        cmd.SetParameter("V_BI_CONN_USER", string.Empty);
                    }

                    // Missing start or end times are filled with the current time on the passed
                    // item itself, so the caller's object keeps the values that were stored.
                    if (!runResult.StartTime.HasValue)
                    {
                        runResult.StartTime = DateTime.Now;
                    }
                    if (!runResult.EndTime.HasValue)
                    {
                        runResult.EndTime = DateTime.Now;
                    }
                    cmd.SetParameter("V_START_TIME", runResult.StartTime);
                    cmd.SetParameter("V_END_TIME", runResult.EndTime);

                    cmd.SetParameter("V_SA_TEST_TYPE", runResult.Test_Type.ToString());
                    // Text columns are sent as UTF-8 bytes. Encoding.GetBytes throws on a null
                    // string, so a null detail, query or message aborts the whole insert through
                    // the catch below.
                    cmd.SetParameter("V_SA_TEST_DETAILS", Encoding.UTF8.GetBytes(runResult.Test_details));
                    cmd.SetParameter("V_LOGICAL_QUERY", Encoding.UTF8.GetBytes(runResult.Logical_Query));
                    cmd.SetParameter("V_PHYSICAL_QUERY", Encoding.UTF8.GetBytes(runResult.Physical_Query));
                    // Both status strings must be EStatus names or numeric strings, because
                    // Enum.Parse without the ignoreCase flag is case-sensitive and throws
                    // otherwise. The parsed value is stored as its integer.
                    cmd.SetParameter("V_PHYSICAL_QUERY_STATUS", (int)Enum.Parse(typeof(EStatus), runResult.PhysicalQuery_Run_Status));
                    // The result table is stored as UTF-8 XML. If serialisation fails, an empty
                    // string, and so an empty byte array, is stored.
                    cmd.SetParameter("V_RESULT_DATA", Encoding.UTF8.GetBytes(ConvertDatatableToXML(runResult.Run_Result)));
                    cmd.SetParameter("V_RESULT_DATA_STATUS", (int)Enum.Parse(typeof(EStatus), runResult.QueryResult_Run_Status));
                    cmd.SetParameter("V_MESSAGE", Encoding.UTF8.GetBytes(runResult.Message));
                    cmd.SetParameter("V_TC_RUN_ID", runResult.TcRunId);
                    if (!string.IsNullOrEmpty(runResult.Disposition))
                    {
                        // Disposition is encoded as UTF-16 (Encoding.Unicode), unlike the UTF-8
                        // fields above, so a reader must decode it the same way. An empty or null
                        // disposition is bound as null.
                        cmd.SetParameter("V_DISPOSITION", Encoding.Unicode.GetBytes(runResult.Disposition));
                    }
                    else
                    {
                        cmd.SetParameter("V_DISPOSITION", null);
                    }

                    cmd.ExecuteNonQuery();
                    // Parsed through its string form like the run id in CreateTestPlanRun. A
                    // failing parse leaves TcRunId at the value that was sent.
                    runResult.TcRunId = int.Parse(cmd.GetParameterValue("V_TC_RUN_ID").ToString());
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Rewrites the test-case run row keyed by runResult.TcRunId with the same fields and
        /// encodings as SaveTestCaseRun. No id is read back, and errors are only logged.
        /// </summary>
        public static void UpdateTestCaseRun(SubjectAreaRunItem runResult, BIModel model, TestPlan testPlan)
        {
            try
            {
                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(database, "UPDATE_SUBJECTAREA_TC_RUN"))
                {
                    cmd.SetParameter("V_TC_RUN_ID", runResult.TcRunId);
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    cmd.SetParameter("V_TP_NAME", testPlan.Name);
                    cmd.SetParameter("V_TP_RUN_ID", runResult.tpRunId);
                    cmd.SetParameter("V_SUBJECT_AREA", runResult.SubjectArea_Item.SubjectArea_Name);
                    if (runResult.BI_Model != null)
                    {
                        cmd.SetParameter("V_BI_CONN_ID", runResult.BI_Model.Id);
                        cmd.SetParameter("V_BI_CONN_USER", runResult.BI_Model.ActualUserName);
                    }
                    else
                    {
                        cmd.SetParameter("V_BI_CONN_ID", 0);
                        cmd.SetParameter("V_BI_CONN_USER", string.Empty);
                    }
                    // As in SaveTestCaseRun, empty times are stamped with the current time on the
                    // caller's item before binding.
                    if (!runResult.StartTime.HasValue)
                    {
                        runResult.StartTime = DateTime.Now;
                    }
                    if (!runResult.EndTime.HasValue)
                    {
                        runResult.EndTime = DateTime.Now;
                    }
                    cmd.SetParameter("V_START_TIME", runResult.StartTime);
                    cmd.SetParameter("V_END_TIME", runResult.EndTime);

                    cmd.SetParameter("V_SA_TEST_TYPE", runResult.Test_Type.ToString());
                    cmd.SetParameter("V_SA_TEST_DETAILS", Encoding.UTF8.GetBytes(runResult.Test_details));
                    cmd.SetParameter("V_LOGICAL_QUERY", Encoding.UTF8.GetBytes(runResult.Logical_Query));
                    cmd.SetParameter("V_PHYSICAL_QUERY", Encoding.UTF8.GetBytes(runResult.Physical_Query));
                    cmd.SetParameter("V_PHYSICAL_QUERY_STATUS", (int)Enum.Parse(typeof(EStatus), runResult.PhysicalQuery_Run_Status));
                    cmd.SetParameter("V_RESULT_DATA", Encoding.UTF8.GetBytes(ConvertDatatableToXML(runResult.Run_Result)));
                    cmd.SetParameter("V_RESULT_DATA_STATUS", (int)Enum.Parse(typeof(EStatus), runResult.QueryResult_Run_Status));
                    cmd.SetParameter("V_MESSAGE", Encoding.UTF8.GetBytes(runResult.Message));
                    if (!string.IsNullOrEmpty(runResult.Disposition))
                    {
                        cmd.SetParameter("V_DISPOSITION", Encoding.Unicode.GetBytes(runResult.Disposition));
                    }
                    else
                    {
                        cmd.SetParameter("V_DISPOSITION", null);
                    }

                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Reads every stored run of the test plan into history items. On any failure the exception
        /// is logged and the items read so far are returned.
        /// </summary>
        public static SubjectAreaHistoryItemCollection LoadRunHistory(TestPlan testPlan, BIModel model)
        {
            SubjectAreaHistoryItemCollection runHistories = new SubjectAreaHistoryItemCollection();
            try
            {
                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(database, "GET_T_TESTPLAN_RUN"))
                {
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    // Only the first table of the cached data set named Result is used.
                    DataTable dt = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                    if (dt != null)
                    {
                        foreach (DataRow r in dt.Rows)
                        {
                            SubjectAreaHistoryItem run = new SubjectAreaHistoryItem();
                            // Each numeric column is parsed from its string form. DBNull becomes
                            // an empty string, so a null or non-numeric value throws and ends the
                            // whole load at the outer catch.
                            run.Id = int.Parse(r["TP_RUN_ID"].ToString());
                            run.TP_Id = int.Parse(r["TP_ID"].ToString());
                            run.TP_Name = r["TP_NAME"].ToString();
                            run.Time = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(r["TP_RUNTIME"]));
                            run.RunType = int.Parse(r["TP_TYPE"].ToString());
                            run.Total = int.Parse(r["TOTAL_TC"].ToString());
                            run.Success = int.Parse(r["SUCCESS_TC"].ToString());
                            // The failed-test count is shown as Warning, and the timeout column,
                            // which holds the already-running count, is shown as TimedOut.
                            run.Warning = int.Parse(r["FAILED_TC"].ToString());
                            run.TimedOut = int.Parse(r["TIMEOUT_TC"].ToString());
                            run.Error = int.Parse(r["ERROR_TC"].ToString());
                            // STATUS holds the integer written by CreateTestPlanRun or
                            // UpdateTestPlanRun and is cast straight back to EStatus.
                            run.Status = (EStatus)int.Parse(r["STATUS"].ToString());
                            run.RunUser = r["RUN_USER"].ToString();
                            // Each ALM column is read in its own try block, because the DataRow
                            // indexer throws when a column is absent from the result. A missing
                            // value falls back to an empty string, or to 0 for the run id.
                            try
                            {
                                run.ALM_Status = Convert.ToString(r["ALM_Status"].ToString());
                            }
                            catch
                            {
                                run.ALM_Status = string.Empty;
                            }
                            try
                            {
                                run.ALM_Message = Convert.ToString(r["ALM_Message"].ToString());
                            }
                            catch
                            {
                                run.ALM_Message = string.Empty;
                            }
                            try
                            {
                                run.ALM_Run_Id = Convert.ToString(r["ALM_Run_Id"].ToString());
                            }
                            catch
                            {
                                run.ALM_Run_Id = "0";
                            }
                            runHistories.Add(run);
                        }
                    }
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return runHistories;
        }

        public static void LoadRunTestCases(BIModel model, SubjectAreaHistoryItem runHistory)
        {
            // Loading the run's test cases is handed entirely to the HistoryModel singleton.
            Selvivik.CommonControls.RunHistory.HistoryModel.Instance.LoadSubjectAreaRunTestCases(model, runHistory);
        }

        /// <summary>
        /// Deletes one run through DELETE_SA_TESTPLAN_RUNS with condition Selected, passing the run
        /// id as V_ID. There is no try here, so database errors reach the caller.
        /// </summary>
        public static void RemoveSelectedTestPlanRun(SubjectAreaHistoryItem selectedRun, BIModel model)
        {
            DBManager.AddDatabase(model.Repository);
            Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();

            Database database = DBManager.Databases[model.Repository.Display_name];
            using (DbCommand cmd = DB.CreateProcedure(database, "DELETE_SA_TESTPLAN_RUNS"))
            {
                cmd.SetParameter("V_ID", selectedRun.Id);
                cmd.SetParameter("V_CONDITIONSTRING", "Selected");
                cmd.ExecuteNonQuery();
                DB.Close(cmd);
            }
        }

        /// <summary>
        /// Uses the same procedure with condition ALL, where V_ID carries the test plan id instead
        /// of a run id. Errors propagate to the caller.
        /// </summary>
        public static void RemoveAllTestPlanRuns(TestPlan testPlan, BIModel model)
        {
            DBManager.AddDatabase(model.Repository);
            Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();

            Database database = DBManager.Databases[model.Repository.Display_name];
            using (DbCommand cmd = DB.CreateProcedure(database, "DELETE_SA_TESTPLAN_RUNS"))
            {
                cmd.SetParameter("V_ID", testPlan.Id);
                cmd.SetParameter("V_CONDITIONSTRING", "ALL");
                cmd.ExecuteNonQuery();
                DB.Close(cmd);
            }
        }

        /// <summary>
        /// Inserts a test-case definition and stores the id returned in V_TC_ID on runModel.Tc_Id,
        /// which UpdateTestCase and LoadTestCases key on.
        /// </summary>
        public static void SaveTestCase(SubjectAreaItem runModel, BIModel bi_model, TestPlan testPlan)
        {
            try
            {
                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(bi_model.Repository);
                Database database = DBManager.Databases[bi_model.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(database, "INSERT_SUBJECTAREA_TESTCASES"))
                {
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    cmd.SetParameter("V_TP_NAME", testPlan.Name);
                    cmd.SetParameter("V_BI_CONN_ID", bi_model.Id);
                    cmd.SetParameter("V_BI_CONN_USER", bi_model.ActualUserName);
                    cmd.SetParameter("V_SUBJECT_AREA", runModel.SubjectArea_Name);
                    // Unset times are stamped with the current time on runModel itself before
                    // binding.
                    if (!runModel.StartTime.HasValue)
                    {
                        runModel.StartTime = DateTime.Now;
                    }
                    if (!runModel.EndTime.HasValue)
                    {
                        runModel.EndTime = DateTime.Now;
                    }
                    cmd.SetParameter("V_START_TIME", runModel.StartTime);
                    cmd.SetParameter("V_END_TIME", runModel.EndTime);
                    // Selected_Children_Xml is stored as UTF-8 bytes, matching the decode in
                    // LoadTestCases. A null value throws at ToString, and the insert is then
                    // skipped through the catch.
                    cmd.SetParameter("V_SELECTED_SA_ITEMS", Encoding.UTF8.GetBytes(runModel.Selected_Children_Xml.ToString()));
                    cmd.SetParameter("V_TC_ID", runModel.Tc_Id);
                    if (!string.IsNullOrEmpty(runModel.Description))
                    {
                        // The description is UTF-16 encoded, and LoadTestCases decodes it with
                        // Encoding.Unicode. An empty description is stored as null.
                        cmd.SetParameter("V_DESCRIPTION", Encoding.Unicode.GetBytes(runModel.Description));
                    }
                    else
                    {
                        cmd.SetParameter("V_DESCRIPTION", null);
                    }

                    cmd.ExecuteNonQuery();
                    // A failed insert or parse leaves Tc_Id at the value that was sent.
                    runModel.Tc_Id = int.Parse(cmd.GetParameterValue("V_TC_ID").ToString());
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Updates the test case row keyed by runModel.Tc_Id with the same fields and encodings as
        /// SaveTestCase. Errors are only logged.
        /// </summary>
        public static void UpdateTestCase(SubjectAreaItem runModel, BIModel bi_model, TestPlan testPlan)
        {
            try
            {
                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(bi_model.Repository);
                Database database = DBManager.Databases[bi_model.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(database, "UPDATE_SUBJECTAREA_TESTCASES"))
                {
                    cmd.SetParameter("V_TC_ID", runModel.Tc_Id);
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    cmd.SetParameter("V_TP_NAME", testPlan.Name);
                    cmd.SetParameter("V_BI_CONN_ID", bi_model.Id);
                    cmd.SetParameter("V_BI_CONN_USER", bi_model.ActualUserName);
                    cmd.SetParameter("V_SUBJECT_AREA", runModel.SubjectArea_Name);
                    if (!runModel.StartTime.HasValue)
                    {
                        runModel.StartTime = DateTime.Now;
                    }
                    if (!runModel.EndTime.HasValue)
                    {
                        runModel.EndTime = DateTime.Now;
                    }
                    cmd.SetParameter("V_START_TIME", runModel.StartTime);
                    cmd.SetParameter("V_END_TIME", runModel.EndTime);
                    cmd.SetParameter("V_SELECTED_SA_ITEMS", Encoding.UTF8.GetBytes(runModel.Selected_Children_Xml.ToString()));
                    if (!string.IsNullOrEmpty(runModel.Description))
                    {
                        cmd.SetParameter("V_DESCRIPTION", Encoding.Unicode.GetBytes(runModel.Description));
                    }
                    else
                    {
                        cmd.SetParameter("V_DESCRIPTION", null);
                    }

                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }


        /// <summary>
        /// Loads the plan's test cases ordered by Tc_Id and marked as saved and unchanged. Columns
        /// that hold DBNull are skipped, leaving the item's defaults. On failure, the items read so
        /// far are still sorted and returned.
        /// </summary>
        public static SubjectAreaItemCollection LoadTestCases(BIModel model, TestPlan test_plan)
        {
            SubjectAreaItemCollection testCases = new SubjectAreaItemCollection();
            try
            {
                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(database, "GET_SUBJECTAREA_TESTCASES"))
                {
                    cmd.SetParameter("V_TP_ID", test_plan.Id);
                    DataTable dt = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                    if (dt != null)
                    {
                        // Sorting through the default view and copying it with ToTable gives a new
                        // table in TC_ID order for the loop.
                        var tempView = dt.DefaultView;
                        tempView.Sort = "TC_ID ASC";
                        dt = tempView.ToTable();
                        foreach (DataRow r in dt.Rows)
                        {
                            SubjectAreaItem testCase = new SubjectAreaItem();
                            testCase.Tc_Id = int.Parse(r["TC_ID"].ToString());
                            var rStart = r["START_TIME"];
                            if (rStart != DBNull.Value)
                            {
                                testCase.StartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(rStart));
                            }
                            var endTime = r["END_TIME"];
                            if (endTime != DBNull.Value)
                            {
                                testCase.EndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(endTime));
                            }
                            testCase.SubjectArea_Name = r["SUBJECT_AREA"].ToString();
                            var rSelected_SA_Items = r["SELECTED_SA_ITEMS"];
                            if (rSelected_SA_Items != DBNull.Value)
                            {
                                testCase.Selected_Children_Xml = Encoding.UTF8.GetString((byte[])rSelected_SA_Items);
                            }
                            testCase.Is_Saved = true;
                            testCase.Is_Dirty = false;
                            // Reading the description is guarded separately, so a missing column
                            // or a value that isn't a byte array leaves Description unset without
                            // dropping the test case.
                            try
                            {
                                var rDescription = r["DESCRIPTION"];
                                if (rDescription != DBNull.Value)
                                {
                                    testCase.Description = Encoding.Unicode.GetString((byte[])rDescription);
                                }
                            }
                            catch
                            {
                            }
                            testCases.Add(testCase);
                        }
                    }
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            // The collection is rebuilt in Tc_Id order and Is_Dirty is cleared again. Description
            // is assigned after the flag was first cleared, so this final pass resets it once
            // every field is in place.
            testCases = new SubjectAreaItemCollection(testCases.OrderBy(r => r.Tc_Id));
            testCases.ToList().ForEach(c => c.Is_Dirty = false);
            return testCases;
        }

        /// <summary>
        /// Stores a benchmark snapshot of the given table for the plan as UTF-8 XML, with an empty
        /// message and a timestamp from the local clock at save time.
        /// </summary>
        public static void SaveSubjectAreaBenchmark(BIModel bi_model, TestPlan testPlan, DataTable dt)
        {
            try
            {
                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                // The table is serialised before any database work, and if that fails an empty
                // string is what gets stored.
                string xmlSting = ConvertDatatableToXML(dt);
                DBManager.AddDatabase(bi_model.Repository);
                Database database = DBManager.Databases[bi_model.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(database, "INSERT_SUBJECTAREAS_DATA"))
                {
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    cmd.SetParameter("V_TP_NAME", testPlan.Name);
                    cmd.SetParameter("V_BI_CONN_ID", bi_model.Id);
                    cmd.SetParameter("V_BI_CONN_USER", bi_model.ActualUserName);
                    cmd.SetParameter("V_BENCHMARK_DATA", Encoding.UTF8.GetBytes(xmlSting.ToString()));
                    cmd.SetParameter("V_BENCHMARK_TIME", DateTime.Now);
                    cmd.SetParameter("V_MESSAGE", string.Empty);
                    // Bound as 0 so the procedure can return the new benchmark id through it.
                    cmd.SetParameter("V_TC_ID", 0);

                    cmd.ExecuteNonQuery();
                    int id = int.Parse(cmd.GetParameterValue("V_TC_ID").ToString());
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Loads the plan's benchmarks, newest first, and resolves for each one the BI user model
        /// it was taken with. When none resolves, it falls back to a clone of the test plan's own
        /// model.
        /// </summary>
        public static SubjectAreaRunItemCollection LoadSubjectAreaBenchmarkData(BIModel model, TestPlan testPlan)
        {
            SubjectAreaRunItemCollection benchmarks = new SubjectAreaRunItemCollection();
            try
            {
                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(database, "GET_SUBJECTAREA_BENCHMARKDATA"))
                {
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    DataTable dt = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                    if (dt != null)
                    {
                        var tempView = dt.DefaultView;
                        // Descending BENCHMARK_TIME puts the latest benchmark first in the
                        // returned collection.
                        tempView.Sort = "BENCHMARK_TIME DESC";
                        dt = tempView.ToTable();

                        foreach (DataRow r in dt.Rows)
                        {
                            SubjectAreaRunItem benchmark = new SubjectAreaRunItem();
                            // The benchmark row id is kept in TcRunId.
                            benchmark.TcRunId = int.Parse(r["TC_ID"].ToString());
                            var user = r["BI_CONN_USER"].ToString();
                            // This parse sits outside the inner try, so a bad BI_CONN_ID ends the
                            // whole load at the outer catch, returning the benchmarks read so far.
                            var conn_id = int.Parse(r["BI_CONN_ID"].ToString());
                            try
                            {
                                // When the stored connection is found, the preferred user has
                                // ActualUserName equal to the stored user and UserName equal to
                                // the connection's. Failing that, the user must have both names
                                // equal to the stored user. Example: stored user u1 on a
                                // connection with UserName svc first looks for (u1, svc), then
                                // (u1, u1).
                                var biCon = TreeModelData.Instance.GetBIConnection(conn_id);
                                if (biCon != null)
                                {
                                    var bicons1 = TreeModelData.Instance.GetUserCollection(biCon.Mapping);
                                    benchmark.BI_Model = bicons1.Where(u => u.ActualUserName == user && u.UserName == biCon.UserName).FirstOrDefault();
                                    if (benchmark.BI_Model == null)
                                    {
                                        benchmark.BI_Model = bicons1.Where(u => u.ActualUserName == user && u.UserName == user).FirstOrDefault();
                                    }
                                }
                                else
                                {
                                    // If the connection id no longer resolves, every connection is
                                    // scanned. The first one whose user collection holds an entry
                                    // with the stored ActualUserName and that connection's
                                    // UserName is used.
                                    foreach (var bi_model in TreeModelData.Instance.BIConnections.Children)
                                    {
                                        var bicons2 = TreeModelData.Instance.GetUserCollection(bi_model.Mapping);
                                        if (bicons2.Where(u => u.ActualUserName == user && u.UserName == bi_model.UserName).Count() > 0)
                                        {
                                            benchmark.BI_Model = bicons2.Where(u => u.ActualUserName == user && u.UserName == bi_model.UserName).FirstOrDefault();
                                            break;
                                        }
                                    }
                                }

                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }
                            // Any unresolved model, including one left unset after a logged lookup
                            // error, is replaced by a clone of the test plan's BIModel.
                            if (benchmark.BI_Model == null)
                            {
                                benchmark.BI_Model = (BIModel)testPlan.BIModel.Clone();
                            }
                            var benchMarkTime = r["BENCHMARK_TIME"];
                            if (benchMarkTime != DBNull.Value)
                            {
                                benchmark.Benchmark_Time = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(benchMarkTime));
                            }
                            var data = r["BENCHMARK_DATA"];
                            if (data != DBNull.Value)
                            {
                                // Decoded as UTF-8, the encoding SaveSubjectAreaBenchmark writes.
                                benchmark.Benchmark_Data = Encoding.UTF8.GetString((byte[])data);
                            }
                            // DBNull converts to an empty string here.
                            benchmark.Message = r["MESSAGE"].ToString();
                            benchmarks.Add(benchmark);
                        }
                    }
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return benchmarks;
        }
    }
}
