/*
 * Stores and reloads physical-query test plans by calling stored procedures in a repository
 * database. It saves, updates and deletes test cases, records test-plan runs and per-test-case run
 * results, and reads them back with their binary benchmark and result data. The load methods work
 * in two steps. LoadReports and LoadRunTestCases first read the plain columns, then call a
 * parallel loader that fetches each item's blobs through GET_BYTEA_DATA. Every method registers a
 * repository with DBManager and fetches the Database from DBManager.Databases by display name.
 * Connection and user lookups, and the server or login identity, come from the TreeModelData and
 * GlobalSharedData singletons.
 */
using Selvivik.CommonControls.Model.PhysicalQuery;
using EStatus = Selvivik.CommonControls.Model.PhysicalQuery.EStatus;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Selvivik.TestPlans.Data
{
    /// <summary>
    /// Static data access for physical-query test plans. Every method registers the connection's
    /// repository with DBManager, looks it up by display name and calls one stored procedure in it.
    /// Most methods catch and log all exceptions and return normally. SaveReports, UpdateReports
    /// and the two Remove methods are the exception: their errors reach the caller.
    /// </summary>
    public class DBHelper
    {
        /// <summary>
        /// Inserts one test case through INSERT_PHYQUERY_TESTCASES and writes the id returned by
        /// the procedure into model.TestCaseId. The connection is model.BIModel unless its Id is 0,
        /// in which case the bIModel argument is used. model.BIModel is dereferenced before any
        /// check, so it must not be null. Missing benchmark times on the caller's model are filled
        /// in. Every exception is logged and rethrown.
        /// </summary>
        public static void SaveReports(TestPlan testPlan, BIModel bIModel, PhysicalQueryModel model)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();

                // Logs which report arrived with an unsaved connection before falling back. For
                // example, with model.BIModel.Id 0 and bIModel.Id 7, this logs the path and names,
                // then uses connection 7.
                if (model.BIModel.Id == 0)
                {
                    Logger4Net.Write(LogLevel.Fatal, model.ReportPath + " " + model.BIModel.Name + " " + model.BIModel.ActualUserName);
                }
                BIModel Con = model.BIModel.Id == 0 ? bIModel : model.BIModel;

                // Fails when the fallback argument is null or when both candidates have Id 0. The
                // throw goes through the catch below, which logs it and rethrows it to the caller.
                if (Con == null || Con.Id == 0)
                {
                    throw new Exception("Save Reports - BI connection model can not be null.");
                }

                // Registers the repository before the next line looks it up in DBManager.Databases
                // by Display_name; every method here registers before it looks up.
                DBManager.AddDatabase(Con.Repository);
                Database dbase = DBManager.Databases[Con.Repository.Display_name];

                // The using block disposes the command even when a step inside throws. DB.Close
                // below is reached only on the success path.
                using (var command = DB.CreateProcedure(dbase, "INSERT_PHYQUERY_TESTCASES"))
                {
                    command.SetParameter("V_TP_ID", testPlan.Id);
                    command.SetParameter("V_TP_NAME", testPlan.Name);
                    command.SetParameter("V_CONN_ID", Con.Id);
                    command.SetParameter("V_USER_NAME", Con.Name);
                    command.SetParameter("V_REPORT_PATH", model.ReportPath);
                    command.SetParameter("V_REPORT_NAME", model.Name);
                    command.SetParameter("V_DASHBOARD", model.Dashboard);
                    command.SetParameter("V_SUBJECT_AREA", model.SubjectArea);
                    command.SetParameter("V_REPXML_BENCHMARK_DATA", model.ReportXML_benchmarkData);
                    command.SetParameter("V_PHYQRY_BENCHMARK_DATA", model.PhyQuery_benchmarkData);
                    command.SetParameter("V_LOGQRY_BENCHMARK_DATA", model.LogQuery_benchmarkData);
                    command.SetParameter("V_REPXML_BENCHMARK_STATUS", (int)model.REPORTXML_BENCHMARK_STATUS);
                    command.SetParameter("V_PHYQRY_BENCHMARK_STATUS", (int)model.PHYQUERY_BENCHMARK_STATUS);
                    command.SetParameter("V_LOGQRY_BENCHMARK_STATUS", (int)model.LOGQUERY_BENCHMARK_STATUS);
                    // A missing start or end time becomes the current local time. Because the
                    // value is assigned to the caller's model, both times are non-null after this
                    // call, even if the insert later fails.
                    if (!model.BenchmarkStartTime.HasValue)
                    {
                        model.BenchmarkStartTime = DateTime.Now;
                    }
                    if (!model.BenchmarkEndTime.HasValue)
                    {
                        model.BenchmarkEndTime = DateTime.Now;
                    }
                    command.SetParameter("V_START_TIME", model.BenchmarkStartTime);
                    command.SetParameter("V_END_TIME", model.BenchmarkEndTime);
                    // Null and empty Parameters are both sent as a database null. For example, ""
                    // is not stored as an empty string.
                    if (!string.IsNullOrEmpty(model.Parameters))
                    {
                        command.SetParameter("V_PARAMETERS", model.Parameters);
                    }
                    else
                    {
                        command.SetParameter("V_PARAMETERS", null);
                    }
                    command.SetParameter("V_MESSAGE", model.Message);
                    // V_TC_ID carries the current TestCaseId in and is read back after execution.
                    // For example, 0 goes in and the id the procedure assigns, such as 42, comes
                    // out.
                    command.SetParameter("V_TC_ID", model.TestCaseId);
                    // The description is stored as UTF-16 little-endian bytes from
                    // Encoding.Unicode, so "abc" becomes 6 bytes. LoadReportssData decodes it with
                    // the same encoding, so both sides must change together.
                    if (!string.IsNullOrEmpty(model.Description))
                    {
                        command.SetParameter("V_DESCRIPTION", Encoding.Unicode.GetBytes(model.Description));
                    }
                    else
                    {
                        command.SetParameter("V_DESCRIPTION", null);
                    }

                    command.ExecuteNonQuery();

                    // Parses the output value's text. A value that is not an integer throws
                    // FormatException after the insert has already run; the catch logs it and
                    // rethrows it.
                    model.TestCaseId = int.Parse(command.GetParameterValue("V_TC_ID").ToString());

                    DB.Close(command);
                }
            }
            catch (Exception ex)
            {
                // Logs, then rethrows with a bare throw, so the caller sees the original exception
                // and stack trace.
                Logger4Net.WriteException(ex);
                throw;
            }
        }

        /// <summary>
        /// Changes an existing test case through UPDATE_PHYQUERY_TESTCASES. It picks the connection
        /// the same way SaveReports does, fills missing benchmark times on the caller's model the
        /// same way, and sends the same encodings. Nothing is read back. Exceptions are logged and
        /// rethrown.
        /// </summary>
        public static void UpdateReports(TestPlan testPlan, BIModel bIModel, PhysicalQueryModel model)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();

                if (model.BIModel.Id == 0)
                {
                    Logger4Net.Write(LogLevel.Fatal, model.ReportPath + " " + model.BIModel.Name + " " + model.BIModel.ActualUserName);
                }
                // Same choice as in SaveReports: the model's own connection wins unless its Id is
                // 0.
                BIModel Con = model.BIModel.Id == 0 ? bIModel : model.BIModel;

                if (Con == null || Con.Id == 0)
                {
                    throw new Exception("Save Reports - BI connection model can not be null.");
                }

                DBManager.AddDatabase(Con.Repository);
                Database dbase = DBManager.Databases[Con.Repository.Display_name];

                using (var command = DB.CreateProcedure(dbase, "UPDATE_PHYQUERY_TESTCASES"))
                {
                    // Identifies the row to change. SaveReports and LoadReports both set
                    // model.TestCaseId from the database.
                    command.SetParameter("V_TC_ID", model.TestCaseId);
                    command.SetParameter("V_TP_ID", testPlan.Id);
                    command.SetParameter("V_TP_NAME", testPlan.Name);
                    command.SetParameter("V_REPORT_PATH", model.ReportPath);
                    command.SetParameter("V_REPORT_NAME", model.Name);
                    command.SetParameter("V_DASHBOARD", model.Dashboard);
                    command.SetParameter("V_SUBJECT_AREA", model.SubjectArea);
                    command.SetParameter("V_CONN_ID", Con.Id);
                    command.SetParameter("V_USER_NAME", Con.Name);
                    command.SetParameter("V_REPXML_BENCHMARK_DATA", model.ReportXML_benchmarkData);
                    command.SetParameter("V_PHYQRY_BENCHMARK_DATA", model.PhyQuery_benchmarkData);
                    command.SetParameter("V_LOGQRY_BENCHMARK_DATA", model.LogQuery_benchmarkData);
                    command.SetParameter("V_REPXML_BENCHMARK_STATUS", (int)model.REPORTXML_BENCHMARK_STATUS);
                    command.SetParameter("V_PHYQRY_BENCHMARK_STATUS", (int)model.PHYQUERY_BENCHMARK_STATUS);
                    command.SetParameter("V_LOGQRY_BENCHMARK_STATUS", (int)model.LOGQUERY_BENCHMARK_STATUS);
                    if (!model.BenchmarkStartTime.HasValue)
                    {
                        model.BenchmarkStartTime = DateTime.Now;
                    }
                    if (!model.BenchmarkEndTime.HasValue)
                    {
                        model.BenchmarkEndTime = DateTime.Now;
                    }
                    command.SetParameter("V_START_TIME", model.BenchmarkStartTime);
                    command.SetParameter("V_END_TIME", model.BenchmarkEndTime);
                    // As in SaveReports, an empty Parameters string is sent as a database null.
                    if (!string.IsNullOrEmpty(model.Parameters))
                    {
                        command.SetParameter("V_PARAMETERS", model.Parameters);
                    }
                    else
                    {
                        command.SetParameter("V_PARAMETERS", null);
                    }
                    command.SetParameter("V_MESSAGE", model.Message);
                    // Uses the same UTF-16 encoding that LoadReportssData decodes.
                    if (!string.IsNullOrEmpty(model.Description))
                    {
                        command.SetParameter("V_DESCRIPTION", Encoding.Unicode.GetBytes(model.Description));
                    }
                    else
                    {
                        command.SetParameter("V_DESCRIPTION", null);
                    }
                    command.ExecuteNonQuery();

                    DB.Close(command);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                throw;
            }
        }

        /// <summary>
        /// Deletes one test case by id from the repository of the given connection. Unlike
        /// SaveReports and UpdateReports, it logs and swallows any exception, so a failed delete
        /// returns normally and the caller cannot see it.
        /// </summary>
        public static void DropReport(int id, BIModel model)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(model.Repository);
                Database dbase = DBManager.Databases[model.Repository.Display_name];

                using (var command = DB.CreateProcedure(dbase, "DELETE_PHYQUERY_TESTCASE"))
                {
                    command.SetParameter("V_TC_ID", id);
                    command.ExecuteNonQuery();

                    DB.Close(command);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Reads the plan's test cases through GET_PHYQUERY_TESTCASES, builds one model per row and
        /// resolves each row's connection user. It sorts the models by TestCaseId, then has
        /// LoadReportssData fill in their binary data. Any exception is logged and swallowed. In
        /// that case the caller gets the rows read before the failure, sorted, with IsDirty
        /// cleared.
        /// </summary>
        public static PhysicalQueryModelCollection LoadReports(TestPlan testPlan, BIModel model)
        {
            PhysicalQueryModelCollection collection = new PhysicalQueryModelCollection();
            try
            {
                ConfigurationHelper.SetCultureSettings();

                // Returns an empty collection, after logging, when an argument or the repository
                // is missing. testPlan.BIModel is not checked here but is read for every row
                // below.
                if (testPlan == null || model == null || model.Repository == null)
                {
                    Logger4Net.Write(LogLevel.Error, "Input parameters for LoadReports can not be null.");
                    return collection;
                }

                DBManager.AddDatabase(model.Repository);
                Database dbase = DBManager.Databases[model.Repository.Display_name];

                using (var command = DB.CreateProcedure(dbase, "GET_PHYQUERY_TESTCASES"))
                {
                    command.SetParameter("V_TP_ID", testPlan.Id);
                    // Only the first table of the returned DataSet is read.
                    DataSet dataSet = DB.CreateCachedDataSet(command, "Result");
                    DataTable dtresult = dataSet.Tables[0];

                    if (dtresult != null)
                    {
                        foreach (DataRow row in dtresult.Rows)
                        {
                            PhysicalQueryModel tmpModel = new PhysicalQueryModel();
                            // A null id column turns into "" through ToString. int.Parse then
                            // throws FormatException, which ends the whole row loop in the outer
                            // catch.
                            tmpModel.TestCaseId = int.Parse(row["TC_ID"].ToString());
                            int conid = int.Parse(row["BI_CONN_ID"].ToString());
                            tmpModel.ReportPath = row["REPORT_PATH"].ToString();
                            tmpModel.Name = row["REPORT_NAME"].ToString();
                            tmpModel.Dashboard = row["DASHBOARD"].ToString();
                            tmpModel.SubjectArea = row["SUBJECT_AREA"].ToString();
                            // The update texts start empty; LoadReportssData sets them once the
                            // binary data has been fetched.
                            tmpModel.ReportXML_BenchmarkUpdate = string.Empty;
                            tmpModel.PhyQuery_BenchmarkUpdate = string.Empty;
                            tmpModel.LogQuery_BenchmarkUpdate = string.Empty;
                            // The statuses are stored as the integers SaveReports writes with
                            // (int) and are cast straight back to EStatus. A number with no named
                            // member still casts without error.
                            tmpModel.REPORTXML_BENCHMARK_STATUS = (EStatus)int.Parse(row["REPXML_BENCHMARK_STATUS"].ToString());
                            tmpModel.PHYQUERY_BENCHMARK_STATUS = (EStatus)int.Parse(row["PHYQRY_BENCHMARK_STATUS"].ToString());
                            tmpModel.LOGQUERY_BENCHMARK_STATUS = (EStatus)int.Parse(row["LOGQRY_BENCHMARK_STATUS"].ToString());

                            // Null times leave the model's times unset; non-null ones pass through
                            // ParseRequestDate.
                            var startTime = row["START_TIME"];
                            if (startTime != DBNull.Value)
                            {
                                tmpModel.BenchmarkStartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(startTime));
                            }
                            var endTime = row["END_TIME"];
                            if (endTime != DBNull.Value)
                            {
                                tmpModel.BenchmarkEndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(endTime));
                            }
                            // Empty PARAMETERS and Message values leave the model's defaults in
                            // place, mirroring the way SaveReports writes null for an empty
                            // Parameters string.
                            if (!string.IsNullOrEmpty(row["PARAMETERS"].ToString()))
                            {
                                tmpModel.Parameters = row["PARAMETERS"].ToString();
                            }
                            if (!string.IsNullOrEmpty(row["Message"].ToString()))
                            {
                                tmpModel.Message = row["Message"].ToString();
                            }
                            // Marks the model as coming from the store.
                            tmpModel.IsSaved = true;

                            bool notfound = false;

                            // When the row's connection differs from the plan's, the plan's
                            // connection is kept, and the stored BI user name is looked up in that
                            // connection's user mapping. For example, with plan connection 5, row
                            // connection 9 and BI_USER_NAME "u1", the plan's users are searched
                            // for ActualUserName "u1". If none matches, the user whose names match
                            // the plan connection is taken and notfound is set.
                            if (conid != testPlan.BIModel.Id)
                            {
                                BIModel Con = testPlan.BIModel;

                                string biuser = row["BI_USER_NAME"].ToString();

                                tmpModel.UserCollection = TreeModelData.Instance.GetUserCollection(Con.Mapping);

                                try
                                {
                                    if (tmpModel.UserCollection != null)
                                    {
                                        tmpModel.BIModel = tmpModel.UserCollection.Where(u => u.ActualUserName == biuser).FirstOrDefault();
                                    }

                                    // This also covers a null UserCollection: BIModel stays null
                                    // and notfound becomes true.
                                    if (tmpModel.BIModel == null)
                                    {
                                        tmpModel.BIModel = tmpModel.UserCollection == null ? null : tmpModel.UserCollection.Where(u => u.ActualUserName == Con.ActualUserName && u.UserName == Con.UserName).FirstOrDefault();
                                        notfound = true;
                                    }
                                }
                                catch
                                {
                                    // This is reached when the lookup above throws. It repeats
                                    // the fallback, and notfound marks the case as resolved by
                                    // fallback.
                                    tmpModel.BIModel = tmpModel.UserCollection == null ? null : tmpModel.UserCollection.Where(u => u.ActualUserName == Con.ActualUserName && u.UserName == Con.UserName).FirstOrDefault();

                                    notfound = true;
                                }
                            }
                            else
                            {
                                // When the ids match, the stored connection is looked up by id. If
                                // it is not found, the plan's connection is used instead and
                                // notfound is set.
                                var tmpConnection = TreeModelData.Instance.GetBIConnection(conid);

                                if (tmpConnection == null)
                                {
                                    tmpConnection = testPlan.BIModel;
                                    notfound = true;
                                }

                                // tmpConnection cannot be null from the lookup here, because a
                                // null result was replaced by the plan's connection above.
                                tmpModel.UserCollection = TreeModelData.Instance.GetUserCollection(tmpConnection.Mapping);

                                // Without a user collection, BIModel stays unset but notfound
                                // keeps its value, so IsDirty below is only true if the connection
                                // itself was missing.
                                if (tmpModel.UserCollection != null)
                                {
                                    tmpModel.BIModel = tmpModel.UserCollection.Where(u => u.ActualUserName == tmpConnection.ActualUserName && u.UserName == tmpConnection.UserName).FirstOrDefault();
                                }
                            }

                            // IsDirty ends up true exactly when notfound is set. For example, a
                            // row whose connection id equals the plan's, and which GetBIConnection
                            // finds, gets false.
                            tmpModel.IsDirty = true;

                            if (!notfound)
                            {
                                tmpModel.IsDirty = false;
                            }

                            collection.Add(tmpModel);
                        }
                    }

                    DB.Close(command);
                }

                // Sorts before the binary load; OrderBy keeps rows with equal TestCaseId in the
                // order they were read.
                collection = new PhysicalQueryModelCollection(collection.OrderBy(r => r.TestCaseId));

                // Load binary data
                LoadReportssData(testPlan, model, collection);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

            // Sorts again outside the try, so the result is ordered even if an exception stopped
            // the row loop partway through the unsorted rows.
            collection = new PhysicalQueryModelCollection(collection.OrderBy(r => r.TestCaseId));

            // Clears IsDirty on every returned item after the binary load, including items set to
            // true during row resolution.
            collection.ToList().ForEach(c => { c.IsDirty = false; });

            return collection;
        }

        /// <summary>
        /// Fetches each report's benchmark blobs and description through GET_BYTEA_DATA with type
        /// "benchmark", running the calls in parallel. The results are written into the items of
        /// the given collection. Each item's progress is tracked in DataLoadStatus. Exceptions are
        /// logged and swallowed, so some items can be left without data.
        /// </summary>
        public static void LoadReportssData(TestPlan testPlan, BIModel model, PhysicalQueryModelCollection collection)
        {
            try
            {
                DBManager.AddDatabase(model.Repository);
                Database dbase = DBManager.Databases[model.Repository.Display_name];

                ParallelOptions paralleloption = new ParallelOptions();
                // Allows up to 50 iterations to run at once. Each iteration creates its own
                // command against the one shared dbase.
                paralleloption.MaxDegreeOfParallelism = 50;
                Parallel.ForEach(collection, paralleloption, (report, loopstate) =>
                {
                    // Placed inside the loop body so that it runs on whichever worker thread
                    // executes the iteration.
                    ConfigurationHelper.SetCultureSettings();

                    // Set to Started before the query and to Success only after the command is
                    // closed. An item whose iteration throws stays Started, and Parallel.ForEach
                    // then throws an AggregateException into the outer catch.
                    report.DataLoadStatus = EStatus.Started;
                    using (var command = DB.CreateProcedure(dbase, "GET_BYTEA_DATA"))
                    {
                        command.SetParameter("V_TESTPLAN_TYPE", "physicalquery");
                        command.SetParameter("V_TYPE", "benchmark");
                        command.SetParameter("V_TP_ID", testPlan.Id);
                        command.SetParameter("V_TC_ID", report.TestCaseId);
                        command.SetParameter("V_TP_RUN_ID", report.TestCaseId);

                        DataSet dataSet = DB.CreateCachedDataSet(command, "Result");

                        DataTable dtresult = dataSet.Tables[0];

                        if (dtresult != null)
                        {
                            // Only the first row is used. With zero rows the item's blobs and
                            // texts are left unchanged, but it is still marked Success.
                            if (dtresult.Rows.Count > 0)
                            {
                                DataRow row = dtresult.Rows[0];

                                var reportXML_benchmarkData = row["REPXML_BENCHMARK_DATA"];
                                // A non-null blob is copied into the report. The result and update
                                // texts are taken from the shared message collection by code
                                // whether or not a blob is present.
                                if (reportXML_benchmarkData != DBNull.Value)
                                {
                                    report.ReportXML_benchmarkData = (byte[])reportXML_benchmarkData;
                                    report.ReportXML_benchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                                    report.ReportXML_BenchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                                }
                                else
                                {
                                    report.ReportXML_benchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                                    report.ReportXML_BenchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                                }
                                var phyquery_benchmarkData = row["PHYQRY_BENCHMARK_DATA"];
                                if (phyquery_benchmarkData != DBNull.Value)
                                {
                                    report.PhyQuery_benchmarkData = (byte[])phyquery_benchmarkData;
                                    report.PhyQuery_benchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                                    report.PhyQuery_BenchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                                }
                                else
                                {
                                    report.PhyQuery_benchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                                    report.PhyQuery_BenchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                                }

                                var logquery_benchmarkData = row["LOGQRY_BENCHMARK_DATA"];
                                if (logquery_benchmarkData != DBNull.Value)
                                {
                                    report.LogQuery_benchmarkData = (byte[])logquery_benchmarkData;
                                    report.LogQuery_benchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                                    report.LogQuery_BenchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                                }
                                else
                                {
                                    report.LogQuery_benchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                                    report.LogQuery_BenchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                                }

                                // A failed cast or decode here leaves Description unchanged
                                // without failing the item or the loop.
                                try
                                {
                                    var description = row["DESCRIPTION"];
                                    if (description != DBNull.Value)
                                    {
                                        report.Description = Encoding.Unicode.GetString((byte[])description);
                                    }
                                }
                                catch { }
                            }
                        }

                        DB.Close(command);
                    }

                    report.DataLoadStatus = EStatus.Success;
                });

                // Counts the items still Started or None and rechecks every 5 seconds until none
                // remain. Parallel.ForEach has already returned by this point, and a throw from it
                // jumps to the catch and skips this wait.
                int count = 0;
                count = collection.ToList().Where(r => r.DataLoadStatus == EStatus.Started || r.DataLoadStatus == EStatus.None).Count();
                while (count > 0)
                {
                    Thread.Sleep(5000);
                    count = collection.ToList().Where(r => r.DataLoadStatus == EStatus.Started || r.DataLoadStatus == EStatus.None).Count();
                };
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Inserts a run header through INSERT_TESTPLAN_RUN with status Started and counts taken
        /// from the results, and returns the run id the procedure assigns. If the insert fails, the
        /// exception is logged and 0 is returned. The culture setup and run-user lookup are outside
        /// the try, so exceptions there reach the caller.
        /// </summary>
        public static int CreateTestPlanRun(BIModel model, TestPlan testPlan, List<PhysicalQueryRunModel> results)
        {
            int runId = 0;
            ConfigurationHelper.SetCultureSettings();

            string runUser = string.Empty;
            // A server run is recorded under the schedule user; otherwise the logged-in user name
            // is used.
            if (GlobalSharedData.Instance.IsServer)
            {
                runUser = GlobalSharedData.Instance.ScheduleUser;
            }
            else
            {
                runUser = TreeModelData.Instance.LoginCredentials.LoginUserName;
            }

            try
            {
                DBManager.AddDatabase(model.Repository);
                Database dbase = DBManager.Databases[model.Repository.Display_name];

                using (var command = DB.CreateProcedure(dbase, "INSERT_TESTPLAN_RUN"))
                {
                    command.SetParameter("V_TP_ID", testPlan.Id);
                    command.SetParameter("V_TP_NAME", testPlan.Name);
                    command.SetParameter("V_BI_CONN_ID", model.Id);
                    command.SetParameter("V_BI_USER", model.UserName);
                    // The plan type comes from the plan's own connection, which may differ from
                    // the model argument used for V_BI_CONN_ID.
                    command.SetParameter("V_TP_TYPE", (int)testPlan.BIModel.ModelType);
                    command.SetParameter("V_SETTINGS", testPlan.Settings);
                    // A result counts as a success only when all three comparisons are Success or
                    // SuccessWithUpdate, and as failed only when all three are Fail or Warning.
                    // Error and timeout need all three statuses equal to that value. A mixed
                    // result counts only in the total. For example, (Success, Warning, Success)
                    // adds 1 to totalTC and nothing else, so the four counts can add up to less
                    // than the total.
                    int successTC = results.Where(r => (r.ReportXML_CompareRunStatus == EStatus.Success || r.ReportXML_CompareRunStatus == EStatus.SuccessWithUpdate) && (r.PhyQuery_CompareRunStatus == EStatus.Success || r.PhyQuery_CompareRunStatus == EStatus.SuccessWithUpdate) && (r.LogQuery_CompareRunStatus == EStatus.Success || r.LogQuery_CompareRunStatus == EStatus.SuccessWithUpdate)).Count();
                    int totalTC = results.Count;
                    int failedTC = results.Where(r => (r.ReportXML_CompareRunStatus == EStatus.Fail || r.ReportXML_CompareRunStatus == EStatus.Warning) && (r.PhyQuery_CompareRunStatus == EStatus.Fail || r.PhyQuery_CompareRunStatus == EStatus.Warning) && (r.LogQuery_CompareRunStatus == EStatus.Fail || r.LogQuery_CompareRunStatus == EStatus.Warning)).Count();
                    int errorTC = results.Where(r => r.ReportXML_CompareRunStatus == EStatus.Error && r.PhyQuery_CompareRunStatus == EStatus.Error && r.LogQuery_CompareRunStatus == EStatus.Error).Count();
                    int timedOutTC = results.Where(r => r.ReportXML_CompareRunStatus == EStatus.TimedOut && r.PhyQuery_CompareRunStatus == EStatus.TimedOut && r.LogQuery_CompareRunStatus == EStatus.TimedOut).Count();

                    command.SetParameter("V_TOTAL_TC", totalTC);
                    command.SetParameter("V_SUCCESS_TC", successTC);
                    command.SetParameter("V_FAILED_TC", failedTC);
                    command.SetParameter("V_ERROR_TC", errorTC);
                    command.SetParameter("V_TIMEOUT_TC", timedOutTC);
                    // The run starts as Started; UpdateTestPlanRun later writes the final status
                    // and counts.
                    command.SetParameter("V_STATUS", (int)EStatus.Started);
                    command.SetParameter("V_RUN_USER", runUser);
                    // Sent as a char, 'Y' or 'N'.
                    command.SetParameter("V_IS_SERVER_RUN", GlobalSharedData.Instance.IsServer ? 'Y' : 'N');

                    // runId goes in as 0 and is read back as the procedure's output at the next
                    // step.
                    command.SetParameter("V_TP_RUN_ID", runId);

                    command.ExecuteNonQuery();

                    // A non-integer output throws FormatException. The catch logs it, and the
                    // method returns the 0 still held in runId.
                    runId = int.Parse(command.GetParameterValue("V_TP_RUN_ID").ToString());

                    DB.Close(command);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

            return runId;
        }

        /// <summary>
        /// Rewrites a run header through UPDATE_TESTPLAN_RUN. The counts come from each result's
        /// final_runStatus, the overall status is derived from those counts, and the ALM fields are
        /// stored as well. On success an audit record is added. Errors inside the try are logged
        /// together with their stack trace and are not rethrown.
        /// </summary>
        public static void UpdateTestPlanRun(BIModel model, TestPlan testPlan, List<PhysicalQueryRunModel> results, int runId, string alm_status = "", string alm_Message = "", string alm_run_id = "0")
        {
            ConfigurationHelper.SetCultureSettings();

            string runUser = string.Empty;
            if (GlobalSharedData.Instance.IsServer)
            {
                runUser = GlobalSharedData.Instance.ScheduleUser;
            }
            else
            {
                runUser = TreeModelData.Instance.LoginCredentials.LoginUserName;
            }

            try
            {
                DBManager.AddDatabase(model.Repository);
                Database dbase = DBManager.Databases[model.Repository.Display_name];

                using (var command = DB.CreateProcedure(dbase, "UPDATE_TESTPLAN_RUN"))
                {
                    command.SetParameter("V_RUNID", runId);
                    command.SetParameter("V_TP_ID", testPlan.Id);
                    command.SetParameter("V_TP_NAME", testPlan.Name);
                    command.SetParameter("V_BI_CONN_ID", model.Id);
                    command.SetParameter("V_BI_USER", model.UserName);
                    command.SetParameter("V_TP_TYPE", (int)testPlan.BIModel.ModelType);
                    command.SetParameter("V_SETTINGS", testPlan.Settings);

                    // Unlike CreateTestPlanRun, each result is counted by its single
                    // final_runStatus, so it falls into at most one bucket. Warning and Fail
                    // results share failedTC.
                    int successTC = results.Where(r => r.final_runStatus == EStatus.SuccessWithUpdate || r.final_runStatus == EStatus.Success).Count();
                    int totalTC = results.Count;
                    int failedTC = results.Where(r => r.final_runStatus == EStatus.Warning || r.final_runStatus == EStatus.Fail).Count();
                    int errorTC = results.Where(r => r.final_runStatus == EStatus.Error).Count();
                    int timedOutTC = results.Where(r => r.final_runStatus == EStatus.TimedOut).Count();

                    // The checks run in order. With 5 results of Success, Success, Success,
                    // Warning and TimedOut: successTC is 3, which is not 5; errorTC is 0; failedTC
                    // is 1, so the status is Fail. An empty list gives 0 == 0, which is Success. A
                    // list made only of results whose statuses are None or Started matches no
                    // branch and stays None.
                    EStatus runStatus = EStatus.None;

                    if (results.Count == successTC)
                    {
                        runStatus = EStatus.Success;
                    }
                    else if (errorTC > 0)
                    {
                        runStatus = EStatus.Error;
                    }
                    else if (errorTC == 0 && failedTC > 0)
                    {
                        runStatus = EStatus.Fail;
                    }
                    else if (errorTC == 0 && failedTC == 0 && timedOutTC > 0)
                    {
                        runStatus = EStatus.TimedOut;
                    }

                    command.SetParameter("V_TOTAL_TC", totalTC);
                    command.SetParameter("V_SUCCESS_TC", successTC);
                    command.SetParameter("V_FAILED_TC", failedTC);
                    command.SetParameter("V_ERROR_TC", errorTC);
                    command.SetParameter("V_TIMEOUT_TC", timedOutTC);
                    command.SetParameter("V_STATUS", (int)runStatus);
                    command.SetParameter("V_RUN_USER", runUser);
                    command.SetParameter("V_IS_SERVER_RUN", GlobalSharedData.Instance.IsServer ? 'Y' : 'N');
                    command.SetParameter("V_ALM_STATUS", alm_status);
                    command.SetParameter("V_ALM_MESSAGE", alm_Message);
                    // Both null and "" become "0", matching the parameter's default.
                    if (string.IsNullOrEmpty(alm_run_id)) //handling null run id
                    {
                        alm_run_id = "0";
                    }
                    command.SetParameter("V_ALM_RUN_ID", alm_run_id);

                    command.ExecuteNonQuery();

                    DB.Close(command);

                    // Runs only after the update command completed without throwing. It records
                    // the computed run status under the logged-in user's id whether or not
                    // IsServer is set.
                    DBManager.Insert_Audit_Information(model.Repository, TreeModelData.Instance.LoginCredentials.UserId,
                        EVENT_TYPE.Run,
                        testPlan.Id, runStatus.ToString()); 
                }
            }
            catch (Exception ex)
            {
                // The exception and then its stack trace are written as separate log entries.
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, ex.StackTrace);
            }
        }

        /// <summary>
        /// Inserts one test case's run result through INSERT_PHYQUERY_TC_RUN and writes the id
        /// returned by the procedure into runResult.TcRunId. Benchmark blobs come from PreRunModel
        /// and target blobs from runResult itself. PreRunModel and its BIModel are dereferenced, so
        /// a null in either throws, and the exception is logged and swallowed like any other error
        /// here.
        /// </summary>
        public static void SaveTestCaseRun(PhysicalQueryRunModel runResult, BIModel model, TestPlan testPlan)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(model.Repository);
                Database dbase = DBManager.Databases[model.Repository.Display_name];

                using (var command = DB.CreateProcedure(dbase, "INSERT_PHYQUERY_TC_RUN"))
                {
                    command.SetParameter("V_TP_ID", testPlan.Id);
                    command.SetParameter("V_TP_NAME", testPlan.Name);
                    command.SetParameter("V_TC_ID", runResult.PreRunModel.TestCaseId);
                    command.SetParameter("V_TP_RUN_ID", runResult.TestplanRunId);
                    command.SetParameter("V_REPORT_PATH", runResult.PreRunModel.ReportPath);
                    command.SetParameter("V_REPORT_NAME", runResult.PreRunModel.Name);
                    command.SetParameter("V_DASHBOARD", runResult.PreRunModel.Dashboard);
                    command.SetParameter("V_SUBJECT_AREA", runResult.PreRunModel.SubjectArea);
                    command.SetParameter("V_BI_CONN_ID", runResult.PreRunModel.BIModel.Id);
                    command.SetParameter("V_BI_CONN_USER", runResult.PreRunModel.BIModel.ActualUserName);
                    command.SetParameter("V_REPORTXML_CMP_STATUS", (int)runResult.ReportXML_CompareRunStatus);
                    command.SetParameter("V_PHYQUERY_CMP_STATUS", (int)runResult.PhyQuery_CompareRunStatus);
                    command.SetParameter("V_LOGQUERY_CMP_STATUS", (int)runResult.LogQuery_CompareRunStatus);
                    // Missing run times become the current local time on the caller's object, even
                    // if the insert later fails.
                    if (!runResult.StartTime.HasValue)
                    {
                        runResult.StartTime = DateTime.Now;
                    }
                    if (!runResult.EndTime.HasValue)
                    {
                        runResult.EndTime = DateTime.Now;
                    }
                    command.SetParameter("V_REPORTXML_BM", runResult.PreRunModel.ReportXML_benchmarkData);
                    command.SetParameter("V_REPORTXML_RS", runResult.ReportXML_TargetData);
                    // The difference values are EStatus values stored as integers, and
                    // LoadRunTestCases casts them back.
                    command.SetParameter("V_REPORTXML_DIFF", (int)runResult.ReportXML_Differences);
                    command.SetParameter("V_PHYQUERY_BM", runResult.PreRunModel.PhyQuery_benchmarkData);
                    command.SetParameter("V_PHYQUERY_RS", runResult.PhyQuery_TargetData);
                    command.SetParameter("V_PHYQUERY_DIFF", (int)runResult.PhyQuery_Differences);
                    command.SetParameter("V_LOGQUERY_BM", runResult.PreRunModel.LogQuery_benchmarkData);
                    command.SetParameter("V_LOGQUERY_RS", runResult.LogQuery_TargetData);
                    command.SetParameter("V_LOGQUERY_DIFF", (int)runResult.LogQuery_Differences);
                    command.SetParameter("V_START_TIME", runResult.StartTime);
                    command.SetParameter("V_END_TIME", runResult.EndTime);
                    command.SetParameter("V_BM_START_TIME", runResult.PreRunModel.BenchmarkStartTime);
                    command.SetParameter("V_BM_END_TIME", runResult.PreRunModel.BenchmarkEndTime);
                    command.SetParameter("V_MESSAGE", runResult.Message);
                    command.SetParameter("V_PARAMETERS", runResult.PreRunModel.Parameters);
                    // TcRunId is sent in and replaced by the procedure's output after execution.
                    command.SetParameter("V_TC_RUN_ID", runResult.TcRunId);
                    // The disposition is stored as UTF-16 bytes, which LoadRunTestCasesData
                    // decodes with Encoding.Unicode. An empty string is sent as a database null.
                    if (!string.IsNullOrEmpty(runResult.Disposition))
                    {
                        command.SetParameter("V_DISPOSITION", Encoding.Unicode.GetBytes(runResult.Disposition));
                    }
                    else
                    {
                        command.SetParameter("V_DISPOSITION", null);
                    }
                    command.ExecuteNonQuery();

                    runResult.TcRunId = int.Parse(command.GetParameterValue("V_TC_RUN_ID").ToString());

                    DB.Close(command);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Rewrites a stored run result through UPDATE_PHYQUERY_TC_RUN, keyed by TcRunId, which
        /// SaveTestCaseRun sets. It sends the same fields and defaults as the insert, except that
        /// no id is read back. Exceptions are logged and swallowed.
        /// </summary>
        public static void UpdateTestCaseRun(PhysicalQueryRunModel runResult, BIModel model, TestPlan testPlan)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(model.Repository);
                Database dbase = DBManager.Databases[model.Repository.Display_name];

                using (var command = DB.CreateProcedure(dbase, "UPDATE_PHYQUERY_TC_RUN"))
                {
                    command.SetParameter("V_TC_RUN_ID", runResult.TcRunId);
                    command.SetParameter("V_TP_ID", testPlan.Id);
                    command.SetParameter("V_TP_NAME", testPlan.Name);
                    command.SetParameter("V_TC_ID", runResult.PreRunModel.TestCaseId);
                    command.SetParameter("V_TP_RUN_ID", runResult.TestplanRunId);
                    command.SetParameter("V_REPORT_PATH", runResult.PreRunModel.ReportPath);
                    command.SetParameter("V_REPORT_NAME", runResult.PreRunModel.Name);
                    command.SetParameter("V_DASHBOARD", runResult.PreRunModel.Dashboard);
                    command.SetParameter("V_SUBJECT_AREA", runResult.PreRunModel.SubjectArea);
                    command.SetParameter("V_BI_CONN_ID", runResult.PreRunModel.BIModel.Id);
                    command.SetParameter("V_BI_CONN_USER", runResult.PreRunModel.BIModel.ActualUserName);
                    command.SetParameter("V_REPORTXML_CMP_STATUS", (int)runResult.ReportXML_CompareRunStatus);
                    command.SetParameter("V_PHYQUERY_CMP_STATUS", (int)runResult.PhyQuery_CompareRunStatus);
                    command.SetParameter("V_LOGQUERY_CMP_STATUS", (int)runResult.LogQuery_CompareRunStatus);
                    if (!runResult.StartTime.HasValue)
                    {
                        runResult.StartTime = DateTime.Now;
                    }
                    if (!runResult.EndTime.HasValue)
                    {
                        runResult.EndTime = DateTime.Now;
                    }
                    command.SetParameter("V_REPORTXML_BM", runResult.PreRunModel.ReportXML_benchmarkData);
                    command.SetParameter("V_REPORTXML_RS", runResult.ReportXML_TargetData);
                    command.SetParameter("V_REPORTXML_DIFF", (int)runResult.ReportXML_Differences);
                    command.SetParameter("V_PHYQUERY_BM", runResult.PreRunModel.PhyQuery_benchmarkData);
                    command.SetParameter("V_PHYQUERY_RS", runResult.PhyQuery_TargetData);
                    command.SetParameter("V_PHYQUERY_DIFF", (int)runResult.PhyQuery_Differences);
                    command.SetParameter("V_LOGQUERY_BM", runResult.PreRunModel.LogQuery_benchmarkData);
                    command.SetParameter("V_LOGQUERY_RS", runResult.LogQuery_TargetData);
                    command.SetParameter("V_LOGQUERY_DIFF", (int)runResult.LogQuery_Differences);
                    command.SetParameter("V_START_TIME", runResult.StartTime);
                    command.SetParameter("V_END_TIME", runResult.EndTime);
                    command.SetParameter("V_BM_START_TIME", runResult.PreRunModel.BenchmarkStartTime);
                    command.SetParameter("V_BM_END_TIME", runResult.PreRunModel.BenchmarkEndTime);
                    command.SetParameter("V_MESSAGE", runResult.Message);
                    command.SetParameter("V_PARAMETERS", runResult.PreRunModel.Parameters);
                    if (!string.IsNullOrEmpty(runResult.Disposition))
                    {
                        command.SetParameter("V_DISPOSITION", Encoding.Unicode.GetBytes(runResult.Disposition));
                    }
                    else
                    {
                        command.SetParameter("V_DISPOSITION", null);
                    }
                    command.ExecuteNonQuery();

                    DB.Close(command);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Reads the plan's run headers through GET_T_TESTPLAN_RUN into history models, without
        /// their test cases or blobs. Rows stay in the order the procedure returns them. On an
        /// exception the rows read so far are returned after logging.
        /// </summary>
        public static PhysicalQueryHistoryModelCollection LoadRunHistory(TestPlan testPlan, BIModel model)
        {
            PhysicalQueryHistoryModelCollection collection = new PhysicalQueryHistoryModelCollection();
            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(model.Repository);
                Database dbase = DBManager.Databases[model.Repository.Display_name];

                using (var command = DB.CreateProcedure(dbase, "GET_T_TESTPLAN_RUN"))
                {
                    command.SetParameter("V_TP_ID", testPlan.Id);

                    DataSet dataSet = DB.CreateCachedDataSet(command, "Result");
                    DataTable dtresult = dataSet.Tables[0];

                    if (dtresult != null)
                    {
                        foreach (DataRow row in dtresult.Rows)
                        {
                            PhysicalQueryHistoryModel tmpModel = new PhysicalQueryHistoryModel();
                            // A null numeric column turns into "" and makes int.Parse throw, which
                            // ends the loop in the outer catch.
                            tmpModel.Id = int.Parse(row["TP_RUN_ID"].ToString());
                            tmpModel.TP_Id = int.Parse(row["TP_ID"].ToString());
                            tmpModel.TP_Name = row["TP_NAME"].ToString();
                            tmpModel.Time = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(row["TP_RUNTIME"]));
                            tmpModel.RunType = int.Parse(row["TP_TYPE"].ToString());
                            tmpModel.Total = int.Parse(row["TOTAL_TC"].ToString());
                            tmpModel.Success = int.Parse(row["SUCCESS_TC"].ToString());
                            // FAILED_TC goes into Warning. Because UpdateTestPlanRun counts both
                            // Warning and Fail results into that column, this number covers both.
                            tmpModel.Warning = int.Parse(row["FAILED_TC"].ToString());
                            tmpModel.TimedOut = int.Parse(row["TIMEOUT_TC"].ToString());
                            tmpModel.Error = int.Parse(row["ERROR_TC"].ToString());
                            tmpModel.Status = (EStatus)int.Parse(row["STATUS"].ToString());
                            tmpModel.RunUser = row["RUN_USER"].ToString();

                            // The DataRow indexer throws ArgumentException for a column that is
                            // not in the result, so result sets without the ALM columns still load
                            // with "", "" and "0". A database null in an existing column gives ""
                            // from ToString, not these defaults.
                            try { tmpModel.ALM_Status = Convert.ToString(row["ALM_Status"].ToString()); } catch { tmpModel.ALM_Status = string.Empty; }
                            try { tmpModel.ALM_Message = Convert.ToString(row["ALM_Message"].ToString()); } catch { tmpModel.ALM_Message = string.Empty; }
                            try { tmpModel.ALM_Run_Id = Convert.ToString(row["ALM_Run_Id"].ToString()); } catch { tmpModel.ALM_Run_Id = "0"; }

                            collection.Add(tmpModel);
                        }
                    }

                    DB.Close(command);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

            return collection;
        }

        /// <summary>
        /// Loads one run's test-case results through GET_PHYQUERY_TC_RUNS into
        /// runHistory.Collection, then fills their blobs with LoadRunTestCasesData. Nothing is
        /// returned. If an exception occurs before the assignment, runHistory.Collection keeps its
        /// previous value, and the exception is logged.
        /// </summary>
        public static void LoadRunTestCases(BIModel model, PhysicalQueryHistoryModel runHistory)
        {
            PhysicalQueryRunModelCollection collection = new PhysicalQueryRunModelCollection();
            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(model.Repository);
                Database dbase = DBManager.Databases[model.Repository.Display_name];

                using (var command = DB.CreateProcedure(dbase, "GET_PHYQUERY_TC_RUNS"))
                {
                    command.SetParameter("V_TP_RUN_ID", runHistory.Id);
                    command.SetParameter("V_TP_ID", runHistory.TP_Id);

                    DataSet dataSet = DB.CreateCachedDataSet(command, "Result");
                    DataTable dtresult = dataSet.Tables[0];

                    if (dtresult != null)
                    {
                        //Sort
                        DataView dv = new DataView(dtresult);
                        // Rows are first ordered by TC_RUN_ID, and the final collection is then
                        // ordered by TestCaseId. Because OrderBy is stable, the first order breaks
                        // ties. For example, rows with (run 3, case 2), (run 1, case 2) and (run
                        // 2, case 1) end up as run 2, run 1, run 3.
                        dv.Sort = "TC_RUN_ID ASC";
                        dtresult = dv.ToTable();

                        foreach (DataRow row in dtresult.Rows)
                        {
                            PhysicalQueryRunModel tmpRun = new PhysicalQueryRunModel();
                            PhysicalQueryModel tmpModel = new PhysicalQueryModel();
                            // The row's run id and the history's run id and user are copied onto
                            // each result, so every result points back to its run.
                            tmpRun.TcRunId = int.Parse(row["TC_RUN_ID"].ToString());
                            tmpRun.TestplanRunId = runHistory.Id;
                            tmpRun.RunUser = runHistory.RunUser;

                            tmpModel.TestCaseId = int.Parse(row["TC_ID"].ToString());
                            tmpModel.ReportPath = row["REPORT_PATH"].ToString();
                            tmpModel.Name = row["REPORT_NAME"].ToString();
                            tmpModel.Dashboard = row["DASHBOARD"].ToString();
                            tmpModel.SubjectArea = row["SUBJECT_AREA"].ToString();
                            // The connection is looked up by the stored id. LoadReports treats a
                            // null from GetBIConnection as possible; here a null is stored as it
                            // is.
                            tmpModel.BIModel = TreeModelData.Instance.GetBIConnection(int.Parse(row["BI_CONN_ID"].ToString()));

                            var param = row["PARAMETERS"];
                            if (!string.IsNullOrEmpty(param.ToString()))
                            {
                                tmpModel.Parameters = param.ToString();
                            }
                            var message = row["MESSAGE"];
                            if (!string.IsNullOrEmpty(message.ToString()))
                            {
                                tmpRun.Message = message.ToString();
                            }
                            tmpRun.PreRunModel = tmpModel;

                            // The benchmark times belong to the test-case model, while the run's
                            // own times go on tmpRun below. Null columns leave them unset.
                            var btime = row["BM_START_TIME"];
                            if (btime != DBNull.Value)
                            {
                                tmpModel.BenchmarkStartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(btime));
                            }

                            var btime2 = row["BM_END_TIME"];
                            if (btime2 != DBNull.Value)
                            {
                                tmpModel.BenchmarkEndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(btime2));
                            }

                            tmpRun.PreRunModel = tmpModel;

                            var startTime = row["START_TIME"];
                            if (startTime != DBNull.Value)
                            {
                                tmpRun.StartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(startTime));
                            }
                            var endTime = row["END_TIME"];
                            if (endTime != DBNull.Value)
                            {
                                tmpRun.EndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(endTime));
                            }
                            // The difference and comparison columns hold the integers
                            // SaveTestCaseRun writes, cast back to EStatus.
                            tmpRun.ReportXML_Differences = (EStatus)int.Parse(row["REPORTXML_DIFF_DATA"].ToString());
                            tmpRun.PhyQuery_Differences = (EStatus)int.Parse(row["PHYQUERY_DIFF_DATA"].ToString());
                            tmpRun.LogQuery_Differences = (EStatus)int.Parse(row["LOGQUERY_DIFF_DATA"].ToString());
                            tmpRun.ReportXML_CompareRunStatus = (EStatus)int.Parse(row["REPORTXML_CMP_STATUS"].ToString());
                            tmpRun.PhyQuery_CompareRunStatus = (EStatus)int.Parse(row["PHYQUERY_CMP_STATUS"].ToString());
                            tmpRun.LogQuery_CompareRunStatus = (EStatus)int.Parse(row["LOGQUERY_CMP_STATUS"].ToString());

                            collection.Add(tmpRun);
                        }
                    }

                    DB.Close(command);
                }

                runHistory.Collection = new PhysicalQueryRunModelCollection(collection.OrderBy(r => r.PreRunModel.TestCaseId));

                // Load binary data
                LoadRunTestCasesData(model, runHistory);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// For each result, fetches its blobs, description and disposition in parallel through
        /// GET_BYTEA_DATA with type "runhistory" and this run's id. Benchmark blobs and the
        /// description go into PreRunModel, while target blobs and the disposition go into the
        /// result. Errors are logged and swallowed.
        /// </summary>
        private static void LoadRunTestCasesData(BIModel model, PhysicalQueryHistoryModel runHistory)
        {
            try
            {
                DBManager.AddDatabase(model.Repository);
                Database dbase = DBManager.Databases[model.Repository.Display_name];

                ParallelOptions paralleloption = new ParallelOptions();
                // Allows up to 50 concurrent iterations, each with its own command on the shared
                // dbase.
                paralleloption.MaxDegreeOfParallelism = 50;
                Parallel.ForEach(runHistory.Collection, paralleloption, (runModel, loopstate) =>
                {
                    // Called inside the body so that it runs on each worker thread that executes
                    // an iteration.
                    ConfigurationHelper.SetCultureSettings();

                    // Progress is kept on PreRunModel.DataLoadStatus, and the wait loop below
                    // reads it there. An iteration that throws leaves Started behind.
                    runModel.PreRunModel.DataLoadStatus = EStatus.Started;
                    using (var command = DB.CreateProcedure(dbase, "GET_BYTEA_DATA"))
                    {
                        command.SetParameter("V_TESTPLAN_TYPE", "physicalquery");
                        command.SetParameter("V_TYPE", "runhistory");
                        command.SetParameter("V_TP_ID", runHistory.TP_Id);
                        command.SetParameter("V_TC_ID", runModel.PreRunModel.TestCaseId);
                        command.SetParameter("V_TP_RUN_ID", runHistory.Id);

                        DataSet dataSet = DB.CreateCachedDataSet(command, "Result");
                        DataTable dtresult = dataSet.Tables[0];

                        if (dtresult != null)
                        {
                            // Only the first row is read; an empty result leaves the item's data
                            // unchanged but still marks it Success.
                            if (dtresult.Rows.Count > 0)
                            {
                                DataRow row = dtresult.Rows[0];

                                var benchmarkReportXMLData = row["REPORTXML_BM_DATA"];
                                if (benchmarkReportXMLData != DBNull.Value)
                                {
                                    runModel.PreRunModel.ReportXML_benchmarkData = (byte[])benchmarkReportXMLData;
                                }
                                var benchmarkPhyData = row["PHYQUERY_BM_DATA"];
                                if (benchmarkPhyData != DBNull.Value)
                                {
                                    runModel.PreRunModel.PhyQuery_benchmarkData = (byte[])benchmarkPhyData;
                                }
                                var benchmarkLogData = row["LOGQUERY_BM_DATA"];
                                if (benchmarkLogData != DBNull.Value)
                                {
                                    runModel.PreRunModel.LogQuery_benchmarkData = (byte[])benchmarkLogData;
                                }

                                // A failed cast or decode leaves Description unchanged and does
                                // not stop the item.
                                try
                                {
                                    var description = row["DESCRIPTION"];
                                    if (description != DBNull.Value)
                                    {
                                        runModel.PreRunModel.Description = Encoding.Unicode.GetString((byte[])description);
                                    }
                                }
                                catch { }

                                // Target blobs from this run go on the result itself, separate
                                // from the benchmark blobs above. Null columns leave the existing
                                // values in place.
                                var targetRepXMLData = row["REPORTXML_RS_DATA"];
                                if (targetRepXMLData != DBNull.Value)
                                {
                                    runModel.ReportXML_TargetData = (byte[])targetRepXMLData;
                                }

                                var targetPhyData = row["PHYQUERY_RS_DATA"];
                                if (targetPhyData != DBNull.Value)
                                {
                                    runModel.PhyQuery_TargetData = (byte[])targetPhyData;
                                }

                                var targetLogData = row["LOGQUERY_RS_DATA"];
                                if (targetLogData != DBNull.Value)
                                {
                                    runModel.LogQuery_TargetData = (byte[])targetLogData;
                                }

                                // Decodes with the same UTF-16 encoding that SaveTestCaseRun and
                                // UpdateTestCaseRun write; a failure leaves Disposition unchanged.
                                try
                                {
                                    var disposition = row["DISPOSITION"];
                                    if (disposition != DBNull.Value)
                                    {
                                        runModel.Disposition = Encoding.Unicode.GetString((byte[])disposition);
                                    }
                                }
                                catch { }
                            }
                        }
                        DB.Close(command);
                    }
                    runModel.PreRunModel.DataLoadStatus = EStatus.Success;
                });

                // Polls every 5 seconds until no result's PreRunModel is Started or None. An
                // exception from Parallel.ForEach skips this and goes to the catch.
                int count = 0;
                count = runHistory.Collection.ToList().Where(r => r.PreRunModel.DataLoadStatus == EStatus.Started || r.PreRunModel.DataLoadStatus == EStatus.None).Count();
                while (count > 0)
                {
                    Thread.Sleep(5000);
                    count = runHistory.Collection.ToList().Where(r => r.PreRunModel.DataLoadStatus == EStatus.Started || r.PreRunModel.DataLoadStatus == EStatus.None).Count();
                };
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Deletes one run through DELETE_PHYQUERY_TESTPLAN_RUNS, passing its id with the condition
        /// "Selected". There is no try block, so any exception reaches the caller.
        /// </summary>
        public static void RemoveSelectedTestPlanRun(PhysicalQueryHistoryModel selectedRun, BIModel model)
        {
            DBManager.AddDatabase(model.Repository);
            ConfigurationHelper.SetCultureSettings();

            Database dbase = DBManager.Databases[model.Repository.Display_name];

            using (var command = DB.CreateProcedure(dbase, "DELETE_PHYQUERY_TESTPLAN_RUNS"))
            {
                command.SetParameter("V_ID", selectedRun.Id);
                command.SetParameter("V_CONDITIONSTRING", "Selected");
                command.ExecuteNonQuery();
                DB.Close(command);
            }
        }

        /// <summary>
        /// Uses the same procedure as RemoveSelectedTestPlanRun, but V_ID now carries the plan id
        /// together with "ALL", so V_ID means a run id or a plan id depending on the condition
        /// string. Exceptions reach the caller.
        /// </summary>
        public static void RemoveAllTestPlanRuns(TestPlan testPlan, BIModel model)
        {
            DBManager.AddDatabase(model.Repository);
            ConfigurationHelper.SetCultureSettings();

            Database dbase = DBManager.Databases[model.Repository.Display_name];

            using (var command = DB.CreateProcedure(dbase, "DELETE_PHYQUERY_TESTPLAN_RUNS"))
            {
                command.SetParameter("V_ID", testPlan.Id);
                command.SetParameter("V_CONDITIONSTRING", "ALL");
                command.ExecuteNonQuery();
                DB.Close(command);
            }
        }
    }
}
