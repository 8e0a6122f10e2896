/*
 * Reads the test case runs of one physical query plan run from the repository and then fills in
 * each run's stored binary results. LoadPhyQueryRunTestCases calls GET_PHYQUERY_TC_RUNS with the
 * plan run id and the plan id. It turns each row into a run that holds a PhysicalQueryModel as its
 * PreRunModel, and sets runHistory.Collection to those runs ordered by test case id. Only after
 * that does it call LoadPhyQueryRunTestCasesData, which walks runHistory.Collection in parallel
 * and calls GET_BYTEA_DATA once per run to attach benchmark and result bytes, description and
 * disposition. Both methods log exceptions instead of throwing them.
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

namespace Selvivik.CommonControls.RunHistory
{
    /// <summary>
    /// The test case runs of one physical query plan run with their stored results, read from that
    /// plan's repository procedures so the shared run history screens can show them.
    /// </summary>
    public partial class HistoryModel
    {
        /// <summary>
        /// Every run takes its TestplanRunId and RunUser from runHistory, not from its row.
        /// Collection is assigned only after every row has been read, so an exception in any row is
        /// logged, leaves Collection as it was and skips the binary data load.
        /// </summary>
        public void LoadPhyQueryRunTestCases(BIModel model, PhysicalQueryHistoryModel runHistory)
        {
            PhysicalQueryRunModelCollection collection = new PhysicalQueryRunModelCollection();
            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(model.Repository);
                // The lookup uses the repository's Display_name right after AddDatabase, so it
                // needs an entry under that name.
                Database dbase = DBManager.Databases[model.Repository.Display_name];

                using (var command = DB.CreateProcedure(dbase, "GET_PHYQUERY_TC_RUNS"))
                {
                    command.SetParameter("V_TP_RUN_ID", runHistory.Id);
                    command.SetParameter("V_TP_ID", runHistory.TP_Id);

                    DataSet dataSet = DB.CreateCachedDataSet(command, "Result");
                    // Only the first table of the result is read; a null table skips the loop, and
                    // Collection becomes an empty collection.
                    DataTable dtresult = dataSet.Tables[0];

                    if (dtresult != null)
                    {
                        //Sort
                        DataView dv = new DataView(dtresult);
                        // Sorting by TC_RUN_ID still matters although the list is reordered by
                        // test case id further down. That OrderBy is stable, so two runs of one
                        // test case with TC_RUN_ID 12 and 9 end up 9 before 12.
                        dv.Sort = "TC_RUN_ID ASC";
                        dtresult = dv.ToTable();

                        foreach (DataRow row in dtresult.Rows)
                        {
                            PhysicalQueryRunModel tmpRun = new PhysicalQueryRunModel();
                            PhysicalQueryModel tmpModel = new PhysicalQueryModel();
                            // int.Parse throws on DBNull or non-numeric text, which ends the whole
                            // load through the outer catch rather than skipping this one row.
                            tmpRun.TcRunId = int.Parse(row["TC_RUN_ID"].ToString());
                            tmpRun.TestplanRunId = runHistory.Id;
                            tmpRun.RunUser = runHistory.RunUser;

                            tmpModel.TestCaseId = int.Parse(row["TC_ID"].ToString());
                            tmpModel.ReportPath = row["REPORT_PATH"].ToString();
                            tmpModel.Name = row["REPORT_NAME"].ToString();
                            tmpModel.Dashboard = row["DASHBOARD"].ToString();
                            tmpModel.SubjectArea = row["SUBJECT_AREA"].ToString();
                            // The BI connection is looked up through TreeModelData by the row's
                            // BI_CONN_ID.
                            tmpModel.BIModel = TreeModelData.Instance.GetBIConnection(int.Parse(row["BI_CONN_ID"].ToString()));

                            var param = row["PARAMETERS"];
                            // DBNull converts to an empty string, so both a null and an empty
                            // PARAMETERS column leave Parameters at its default; MESSAGE below is
                            // handled the same way.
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

                            var btime = row["BM_START_TIME"];
                            // Benchmark and run times are optional. A DBNull column leaves the
                            // matching property unset instead of reaching Convert.ToDateTime,
                            // which would throw on it.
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
                            // Each of these six columns must hold an integer, which is cast
                            // straight to EStatus; C# does not check enum casts, so a value
                            // outside the enum is kept as that number.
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

                // Ordered by TestCaseId: for example, test cases 7, 3 and 5 in TC_RUN_ID order
                // become 3, 5, 7.
                runHistory.Collection = new PhysicalQueryRunModelCollection(collection.OrderBy(r => r.PreRunModel.TestCaseId));

                // Load binary data
                LoadPhyQueryRunTestCasesData(model, runHistory);
            }
            catch (Exception ex)
            {
                // The exception is only logged, so the caller gets no error and has only
                // Collection to go by.
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Attaches stored bytes to every run already in runHistory.Collection, with one
        /// GET_BYTEA_DATA call per run keyed by plan, test case and plan run id. It must run after
        /// Collection is set, since it reads nothing else. Around its call, each run's
        /// PreRunModel.DataLoadStatus moves from Started to Success.
        /// </summary>
        private static void LoadPhyQueryRunTestCasesData(BIModel model, PhysicalQueryHistoryModel runHistory)
        {
            try
            {
                DBManager.AddDatabase(model.Repository);
                Database dbase = DBManager.Databases[model.Repository.Display_name];

                ParallelOptions paralleloption = new ParallelOptions();
                // At most 50 iterations run at once, which also caps the concurrent procedure
                // calls against the repository at 50.
                paralleloption.MaxDegreeOfParallelism = 50;
                Parallel.ForEach(runHistory.Collection, paralleloption, (runModel, loopstate) =>
                {
                    // Each iteration calls this itself, since the body may run on thread-pool
                    // threads rather than on the calling thread.
                    ConfigurationHelper.SetCultureSettings();

                    // If the call below throws, the status stays Started and Parallel.ForEach ends
                    // by throwing an AggregateException, which the outer catch logs, so the
                    // polling loop is never reached.
                    runModel.PreRunModel.DataLoadStatus = EStatus.Started;
                    using (var command = DB.CreateProcedure(dbase, "GET_BYTEA_DATA"))
                    {
                        // Besides the three ids, the procedure takes the plan type and the data
                        // kind as these fixed strings.
                        command.SetParameter("V_TESTPLAN_TYPE", "physicalquery");
                        command.SetParameter("V_TYPE", "runhistory");
                        command.SetParameter("V_TP_ID", runHistory.TP_Id);
                        command.SetParameter("V_TC_ID", runModel.PreRunModel.TestCaseId);
                        command.SetParameter("V_TP_RUN_ID", runHistory.Id);

                        DataSet dataSet = DB.CreateCachedDataSet(command, "Result");
                        DataTable dtresult = dataSet.Tables[0];

                        if (dtresult != null)
                        {
                            // Only the first row is used; with no row, every data field keeps its
                            // default, yet the run is still marked Success.
                            if (dtresult.Rows.Count > 0)
                            {
                                DataRow row = dtresult.Rows[0];

                                var benchmarkReportXMLData = row["REPORTXML_BM_DATA"];
                                // Each blob column is optional: DBNull leaves the property
                                // untouched, and any other value is cast straight to byte[].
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

                                // DESCRIPTION is decoded as UTF-16 (Encoding.Unicode). Any failure
                                // here, such as a missing column or a value that isn't byte[], is
                                // swallowed so the result columns below still load; DISPOSITION is
                                // read the same way.
                                try
                                {
                                    var description = row["DESCRIPTION"];
                                    if (description != DBNull.Value)
                                    {
                                        runModel.PreRunModel.Description = Encoding.Unicode.GetString((byte[])description);
                                    }
                                }
                                catch { }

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
                    // Reached only when the body ran without an exception.
                    runModel.PreRunModel.DataLoadStatus = EStatus.Success;
                });

                int count = 0;
                // ToList takes a snapshot of the collection before filtering; runs in Started or
                // None count as still loading.
                count = runHistory.Collection.ToList().Where(r => r.PreRunModel.DataLoadStatus == EStatus.Started || r.PreRunModel.DataLoadStatus == EStatus.None).Count();
                // Blocks the calling thread, checking every 5 seconds, until no run is left in
                // Started or None.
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
    }
}
