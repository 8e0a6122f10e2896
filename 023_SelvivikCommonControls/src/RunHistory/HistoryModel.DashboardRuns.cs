/*
 * Loads the test case runs of one dashboard plan run from the repository database, sorts them onto
 * the run history, and then fills each entry with its stored binary data.
 * LoadDashboardRunTestCases calls GET_T_TESTCASE_RUN and turns each row into a DashboardsRunModel
 * with an attached DashboardModel. It matches the run and benchmark BI users against the
 * connections held by TreeModelData, and only after replacing runHistory.Collection does it hand
 * off to LoadDashboardRunTestCasesData. That method calls GET_BYTEA_DATA once per test case in
 * parallel, then polls until no entry is left Loading or NotRun. Both methods log exceptions
 * instead of throwing them, so callers get an unchanged or partly filled run history rather than
 * an error.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using System;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Common;
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.CommonControls.Model;
using Selvivik.Data;
using Selvivik.Entities;

namespace Selvivik.CommonControls.RunHistory
{
    /// <summary>
    /// The test case runs of one dashboard plan run, read from the repository procedures the dashboard plan reads them with.
    /// </summary>
    public partial class HistoryModel
    {
        /// <summary>
        /// Reads the test case rows of runHistory from the repository of model, replaces
        /// runHistory.Collection with them ordered by test case id, then loads their binary data
        /// synchronously. When model, runHistory, the repository or its user name is missing, it
        /// writes a debug log entry and returns without touching runHistory.
        /// </summary>
        public void LoadDashboardRunTestCases(BIModel model, DashboardRunHistory runHistory)
        {
            // Rows are gathered here and assigned to runHistory only at the end, so a failure
            // partway through leaves the previous collection in place.
            DashboardsRunModelCollection collection = new DashboardsRunModelCollection();
            try
            {
                ConfigurationHelper.SetCultureSettings();
                if (model == null || runHistory == null || model.Repository == null || string.IsNullOrEmpty(model.Repository.UserName))
                {
                    Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, "Input parameters can not be null or empty - LoadRunTestCases");
                    return;
                }
                // The repository is registered with DBManager first because the next line looks
                // the database up by its Display_name.
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(database, "GET_T_TESTCASE_RUN"))
                {
                    cmd.SetParameter("V_TP_RUN_ID", runHistory.Id);
                    cmd.SetParameter("V_TP_ID", runHistory.TP_Id);
                    // Only the first table of the cached result set is read.
                    DataTable tcRunTable = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                    if (tcRunTable != null)
                    {
                        foreach (DataRow tcRow in tcRunTable.Rows)
                        {
                            DashboardsRunModel runModel = new DashboardsRunModel();
                            runModel.TestplanRunId = runHistory.Id;
                            // These int.Parse calls are not guarded, so a DBNull or non-numeric
                            // value in TC_RUN_ID, TC_ID, TP_RUN_ID or RUNSTATUS throws and ends
                            // the whole load through the outer catch.
                            runModel.Id = int.Parse(tcRow["TC_RUN_ID"].ToString());
                            runModel.TestCaseId = int.Parse(tcRow["TC_ID"].ToString());
                            runModel.TestplanRunId = int.Parse(tcRow["TP_RUN_ID"].ToString());
                            // The stored integer is cast straight to EStatus with no range check,
                            // so an unknown number becomes an unnamed enum value rather than an
                            // error.
                            runModel.RunStatus = (EStatus)(int.Parse(tcRow["RUNSTATUS"].ToString()));
                            runModel.RunUser = runHistory.RunUser;
                            // Start and end times are converted only when the column is not
                            // DBNull, so either can stay null.
                            object startTimeObj = tcRow["START_TIME"];
                            if (startTimeObj != DBNull.Value)
                            {
                                runModel.StartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(startTimeObj));
                            }
                            object endTimeObj = tcRow["END_TIME"];
                            if (endTimeObj != DBNull.Value)
                            {
                                runModel.EndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(endTimeObj));
                                // The duration is set only when both times are present and is in
                                // seconds; a start of 10:00:00 and an end of 10:01:30 give 90.
                                // This check relies on StartTime being parsed above, before
                                // EndTime.
                                if (runModel.StartTime.HasValue)
                                {
                                    if (runModel.EndTime.HasValue)
                                    {
                                        runModel.RunDuration = (runModel.EndTime.Value - runModel.StartTime.Value).TotalSeconds;
                                    }
                                }
                            }
                            object messageObj = tcRow["MESSAGE"];
                            // A DBNull message turns into an empty string through ToString, so the
                            // Contains checks below never see null.
                            runModel.Message = (messageObj == null) ? string.Empty : messageObj.ToString();

                            // The comma-separated list is read from configuration again for every
                            // row, and empty entries are dropped; a setting of "a,,b" yields two
                            // strings to search for.
                            string compareFailString = ConfigSharedData.Instance.ConfigSettings["PDFComparisonFailStrings"].ToString();
                            bool chkComp = false;
                            string[] seperator = { "," };
                            string[] compareFailArray = compareFailString.Split(seperator, StringSplitOptions.RemoveEmptyEntries);
                            foreach (string m in compareFailArray)
                            {
                                // Matching ignores case because both sides are lowered, and the
                                // first hit stops the scan.
                                if (runModel.Message.ToLower().Contains(m.ToLower()))
                                {
                                    chkComp = true;
                                    break;
                                }
                            }

                            // The order of these checks decides the outcome. The messages stored
                            // under 0xBIV210 and 0xBIV211 come before the configured strings,
                            // which come before 0xBIV213. A message that contains both a
                            // configured string and the 0xBIV213 text therefore gets NA. When
                            // nothing matches, Differences keeps the value that DashboardsRunModel
                            // gives it by default.
                            if (runModel.Message.Contains(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV210").ToString()) || runModel.Message.Contains(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV211").ToString()))
                            {
                                runModel.Differences = EStatus.TimedOut;
                            }
                            else if (!string.IsNullOrEmpty(runModel.Message) && chkComp != false)
                            {
                                runModel.Differences = EStatus.NA;
                            }
                            else if (runModel.Message.Contains(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV213").ToString()))
                            {
                                runModel.Differences = EStatus.NotRun;
                            }
                            // Each row gets its own DashboardModel, which holds the page and
                            // benchmark details and is attached to the run entry at the end of the
                            // loop.
                            DashboardModel dashboard = new DashboardModel();
                            // PDF_FILES holds two paths joined by a pipe. For "a.pdf|b.pdf", a.pdf
                            // becomes the benchmark location and b.pdf the source file. Without a
                            // pipe, First and Last both return the whole string, so both fields
                            // get the same value.
                            string fileName = tcRow["PDF_FILES"].ToString();
                            if (!string.IsNullOrEmpty(fileName))
                            {
                                string bm_location = fileName.Split('|').First();
                                string source_location = fileName.Split('|').Last();
                                dashboard.BenchmarkLocation = bm_location;
                                runModel.SourceFile = source_location;
                            }
                            string user = tcRow["BI_USER"].ToString();
                            // This parse sits outside the inner try, so a bad BI_CONN_ID aborts
                            // the whole load instead of only leaving BIModel unset.
                            int connId = int.Parse(tcRow["BI_CONN_ID"].ToString());
                            try
                            {
                                // When the connection id resolves, its user collection is searched
                                // for the row's user under the connection's UserName, and then for
                                // an entry whose UserName equals the row's user. When it does not
                                // resolve, every BI connection is scanned and the first one whose
                                // collection holds a match under that connection's UserName wins.
                                // A failed lookup is logged, and BIModel stays unset.
                                BIModel biConnModel = TreeModelData.Instance.GetBIConnection(connId);
                                if (biConnModel == null)
                                {
                                    foreach (BIModel bi_model in TreeModelData.Instance.BIConnections.Children)
                                    {
                                        BIModelCollection user_collection = TreeModelData.Instance.GetUserCollection(bi_model.Mapping);
                                        if (user_collection.Where(u => u.ActualUserName == user && u.UserName == bi_model.UserName).Count() > 0)
                                        {
                                            dashboard.BIModel = user_collection.Where(u => u.ActualUserName == user && u.UserName == bi_model.UserName).FirstOrDefault();
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    BIModelCollection userCollection = TreeModelData.Instance.GetUserCollection(biConnModel.Mapping);
                                    dashboard.BIModel = userCollection.Where(u => u.ActualUserName == user && u.UserName == biConnModel.UserName).FirstOrDefault();
                                    if (dashboard.BIModel == null)
                                    {
                                        dashboard.BIModel = userCollection.Where(u => u.ActualUserName == user && u.UserName == user).FirstOrDefault();
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                            }

                            // The benchmark user is resolved from BM_BI_USER and BM_BI_CONN_ID by
                            // the same steps as above, and the result goes to BIModel_Two. The
                            // BM_BI_CONN_ID parse is likewise outside the try.
                            string user_bm = tcRow["BM_BI_USER"].ToString();
                            int bm_connId = int.Parse(tcRow["BM_BI_CONN_ID"].ToString());
                            try
                            {
                                BIModel biConnModel = TreeModelData.Instance.GetBIConnection(bm_connId);
                                if (biConnModel == null)
                                {
                                    foreach (BIModel bi_model in TreeModelData.Instance.BIConnections.Children)
                                    {
                                        BIModelCollection user_collection = TreeModelData.Instance.GetUserCollection(bi_model.Mapping);
                                        if (user_collection.Where(u => u.ActualUserName == user_bm && u.UserName == bi_model.UserName).Count() > 0)
                                        {
                                            dashboard.BIModel_Two = user_collection.Where(u => u.ActualUserName == user_bm && u.UserName == bi_model.UserName).FirstOrDefault();
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    BIModelCollection userCollection = TreeModelData.Instance.GetUserCollection(biConnModel.Mapping);
                                    dashboard.BIModel_Two = userCollection.Where(u => u.ActualUserName == user_bm && u.UserName == biConnModel.UserName).FirstOrDefault();
                                    if (dashboard.BIModel_Two == null)
                                    {
                                        dashboard.BIModel_Two = userCollection.Where(u => u.ActualUserName == user_bm && u.UserName == user_bm).FirstOrDefault();
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                            }

                            dashboard.PagePath = tcRow["PAGE_PATH"].ToString();
                            dashboard.PageName = tcRow["PAGE_NAME"].ToString();

                            // Benchmark times follow the same rule as the run times: each is
                            // converted only when not DBNull, and a duration in seconds is set
                            // only when both are present.
                            object bmStart = tcRow["BENCHMARK_STARTTIME"];
                            if (bmStart != DBNull.Value)
                            {
                                dashboard.BenchmarkStartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(bmStart));
                            }

                            object bmEnd = tcRow["BENCHMARK_ENDTIME"];
                            if (bmEnd != DBNull.Value)
                            {
                                dashboard.BenchmarkEndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(bmEnd));
                                if (dashboard.BenchmarkStartTime.HasValue)
                                {
                                    if (dashboard.BenchmarkEndTime.HasValue)
                                    {
                                        dashboard.BenchmarkRunDuration = (dashboard.BenchmarkEndTime.Value - dashboard.BenchmarkStartTime.Value).TotalSeconds;
                                    }
                                }
                            }
                            // The prompt statuses fall back when the column is missing, DBNull or
                            // not numeric. DBNull gives an empty string, which int.Parse rejects.
                            // The run status and benchmark status fall back to NotRun, and the
                            // differences fall back to NA.
                            try
                            {
                                runModel.Prompt_RunStatus = (EStatus)int.Parse(tcRow["PROMPT_RS_STATUS"].ToString());
                            }
                            catch
                            {
                                runModel.Prompt_RunStatus = EStatus.NotRun;
                            }
                            try
                            {
                                dashboard.Prompt_benchmark_status = (EStatus)int.Parse(tcRow["PROMPT_BM_STATUS"].ToString());
                            }
                            catch
                            {
                                dashboard.Prompt_benchmark_status = EStatus.NotRun;
                            }
                            try
                            {
                                runModel.Prompt_Differences = (EStatus)int.Parse(tcRow["PROMPT_DIFFERENCES"].ToString());
                            }
                            catch
                            {
                                runModel.Prompt_Differences = EStatus.NA;
                            }
                            // PAGE_ACCESS has no fallback, so an unparsable value ends the whole
                            // load.
                            dashboard.Access = (EStatus)int.Parse(tcRow["PAGE_ACCESS"].ToString());
                            try
                            {
                                // RUN_TYPE defaults to Manual when it is absent or not numeric.
                                runModel.DashboardRunType = (DashBoardRunTypes)int.Parse(tcRow["RUN_TYPE"].ToString());
                            }
                            catch
                            {
                                runModel.DashboardRunType = DashBoardRunTypes.Manual;
                            }
                            try
                            {
                                // PAGE_PARAMETER is stored as bytes and decoded as UTF-16
                                // little-endian. A DBNull value gives an empty string here and is
                                // skipped, and any other failure silently leaves Parameters unset.
                                if (!string.IsNullOrEmpty(tcRow["PAGE_PARAMETER"].ToString()))
                                {
                                    dashboard.Parameters = Encoding.Unicode.GetString((byte[])(tcRow["PAGE_PARAMETER"]));
                                }
                            }
                            catch
                            {

                            }
                            try
                            {
                                // SAP_REPORT_CUID is optional; a missing column is ignored.
                                dashboard.sap_Report_CUID = tcRow["SAP_REPORT_CUID"].ToString();
                            }
                            catch
                            {
                            }
                            runModel.Model = dashboard;
                            collection.Add(runModel);
                        }
                    }
                    DB.Close(cmd);
                }
                // The entries are ordered by TestCaseId, and the collection is replaced only here.
                // The data load that follows iterates this new collection.
                runHistory.Collection = new DashboardsRunModelCollection(collection.OrderBy(r => r.TestCaseId));
                // This call blocks until every entry's binary data has been processed and the
                // polling loop has ended.
                LoadDashboardRunTestCasesData(model, runHistory);
            }
            catch (Exception e)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(e);
            }
        }

        /// <summary>
        /// For each entry in runHistory.Collection, calls GET_BYTEA_DATA with the plan id, test
        /// case id and run id. It copies the description, disposition, result data, benchmark data
        /// and both prompt collections onto that entry and its DashboardModel. Entries run in
        /// parallel, with up to 50 at once. Parallel.ForEach returns only after every body has
        /// finished, and after that the method polls every five seconds while any entry is still
        /// Loading or NotRun.
        /// </summary>
        private static void LoadDashboardRunTestCasesData(BIModel model, DashboardRunHistory runHistory)
        {
            try
            {
                // The database is looked up by the repository's Display_name after registration,
                // as in the caller; a null Repository throws here and is logged.
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                ParallelOptions op = new ParallelOptions();
                // This caps the number of concurrent stored procedure calls made against the one
                // shared Database object at 50.
                op.MaxDegreeOfParallelism = 50;
                int count = 0;
                Parallel.ForEach(runHistory.Collection, op, (runModel, loopstate) =>
                 {
                     ConfigurationHelper.SetCultureSettings();

                     count++;
                     count = count;
                     // Each entry is marked Loading before its call and set to Pass after the
                     // using block, even when no row comes back. An exception that escapes a body
                     // makes Parallel.ForEach throw an AggregateException, which the outer catch
                     // logs, and the polling loop is then skipped.
                     runModel.Model.DataLoadStatus = EStatus.Loading;
                     using (DbCommand cmd1 = DB.CreateProcedure(database, "GET_BYTEA_DATA"))
                     {
                         cmd1.SetParameter("V_TESTPLAN_TYPE", "dashboard");
                         cmd1.SetParameter("V_TYPE", "runhistory");
                         cmd1.SetParameter("V_TP_ID", runHistory.TP_Id);
                         cmd1.SetParameter("V_TC_ID", runModel.TestCaseId);
                         cmd1.SetParameter("V_TP_RUN_ID", runHistory.Id);
                         DataTable byteTable = DB.CreateCachedDataSet(cmd1, "Result").Tables[0];
                         // An empty result leaves the entry's data fields as they were, but the
                         // entry is still marked Pass below.
                         if (byteTable != null && byteTable.Rows.Count > 0)
                         {
                             // Only the first returned row is used.
                             DataRow byteRow = byteTable.Rows[0];
                             try
                             {
                                 // Description and disposition are UTF-16 byte columns; a failed
                                 // cast or decode is swallowed, and the field keeps its old value.
                                 object descObj = byteRow["DESCRIPTION"];
                                 if (descObj != DBNull.Value)
                                 {
                                     runModel.Model.Description = Encoding.Unicode.GetString((byte[])(descObj));
                                 }
                             }
                             catch
                             {
                             }
                             try
                             {
                                 object dispObj = byteRow["DISPOSITION"];
                                 if (dispObj != DBNull.Value)
                                 {
                                     runModel.Disposition = Encoding.Unicode.GetString((byte[])(dispObj));
                                 }
                             }
                             catch
                             {
                             }
                             // RESULTDATA is cast without a try, so a value that is not a byte
                             // array ends this body with an exception.
                             object result = byteRow["RESULTDATA"];
                             if (result != DBNull.Value)
                             {
                                 runModel.ResultData = (byte[])result;
                             }
                             // BenchmarkResult gets the message stored under 0xBIV218 whether or
                             // not the cast succeeds; a failed cast leaves BenchmarkData null.
                             object bm_data = byteRow["BENCHMARK_DATA"];
                             if (bm_data != DBNull.Value)
                             {
                                 try
                                 {
                                     runModel.Model.BenchmarkData = (byte[])bm_data;
                                     runModel.Model.BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                                 }
                                 catch
                                 {
                                     runModel.Model.BenchmarkData = null;
                                     runModel.Model.BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                                 }
                             }
                             // Prompt benchmark data is UTF-16 XML deserialized into a
                             // PromptModelCollection. If deserializing fails, the error is logged
                             // and an empty collection is kept. Prompt_BenchmarkResult gets the
                             // 0xBIV218 message in both branches, but Prompt_BenchmarkUpdate gets
                             // the 0xBIV217 message only when data is present.
                             object prompt_bm_data = byteRow["PROMPT_BM_DATA"];
                             if (prompt_bm_data != DBNull.Value)
                             {
                                 string xml = Encoding.Unicode.GetString((byte[])(prompt_bm_data));
                                 PromptModelCollection promptCollection = new PromptModelCollection();
                                 try
                                 {
                                     promptCollection = Selvivik.Common.Helper.XmlHelper.Deserialize<PromptModelCollection>(xml);
                                 }
                                 catch (Exception ex)
                                 {
                                     Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                                 }
                                 runModel.Model.Prompt_BM_ModelCollection = promptCollection;
                                 runModel.Model.Prompt_BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                                 runModel.Model.Prompt_BenchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                             }
                             else
                             {
                                 runModel.Model.Prompt_BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                             }
                             // The run-side prompt data is decoded and deserialized the same way,
                             // with the same fallback to an empty collection, but no result text
                             // is set for it.
                             object prompt_rs_data = byteRow["PROMPT_RS_DATA"];
                             if (prompt_rs_data != DBNull.Value)
                             {
                                 string xml = Encoding.Unicode.GetString((byte[])(prompt_rs_data));
                                 PromptModelCollection promptCollection = new PromptModelCollection();
                                 try
                                 {
                                     promptCollection = Selvivik.Common.Helper.XmlHelper.Deserialize<PromptModelCollection>(xml);
                                 }
                                 catch (Exception ex)
                                 {
                                     Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                                 }
                                 runModel.Prompt_RS_ModelCollection = promptCollection;
                             }
                         }
                         DB.Close(cmd1);
                     }

                     runModel.Model.DataLoadStatus = EStatus.Pass;
                 });
                int dataLoadCount = 0;
                // Counts the entries still Loading or NotRun, taking a ToList snapshot first.
                // Every body that reached the end of the loop has already set Pass, so this loop
                // keeps sleeping in five-second steps for as long as any entry stays in either
                // state.
                dataLoadCount = runHistory.Collection.ToList().Where(r => r.Model.DataLoadStatus == EStatus.Loading || r.Model.DataLoadStatus == EStatus.NotRun).Count();

                while (dataLoadCount > 0)
                {
                    System.Threading.Thread.Sleep(5000);
                    dataLoadCount = runHistory.Collection.ToList().Where(r => r.Model.DataLoadStatus == EStatus.Loading || r.Model.DataLoadStatus == EStatus.NotRun).Count();
                }
            }
            catch (Exception e)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(e);
            }

        }
    }
}
