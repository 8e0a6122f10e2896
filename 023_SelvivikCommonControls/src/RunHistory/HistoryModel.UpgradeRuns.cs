/*
 * Loads the test-case runs of one upgrade plan run from the repository as a tree, in two phases.
 * LoadUpgradeRunTestCases reads one summary row per run and builds a compare model, a pre-run and
 * a post-run model, and per-category statuses and counts. It attaches rows that have a parent run
 * id under their parent, then stores the top-level runs, ordered by test case id, on
 * runHistory.Collection. LoadUpgradeRunTestCasesData then fetches each run's stored blobs in
 * parallel, settles its status and difference state, and recurses into child runs. Failures are
 * logged rather than thrown, so a partial tree can result.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System;
using EStatus = Selvivik.CommonControls.Model.Upgrade.EStatus;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Common;
using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.CommonControls.Model;
using Selvivik.Data;
using Selvivik.Entities;

namespace Selvivik.CommonControls.RunHistory
{
    /// <summary>
    /// The test case runs of one upgrade plan run, read from the repository procedures the upgrade plan reads them with.
    /// </summary>
    public partial class HistoryModel
    {
        /// <summary>
        /// Builds the run tree from the rows of GET_UPGRADE_TC_RUNS. Columns whose parsing is
        /// wrapped in their own try are optional, and a bad value there leaves that field at its
        /// default. An unguarded parse that fails ends the row loop. Even then, the runs gathered
        /// so far are stored and their blob data is still loaded.
        /// </summary>
        public void LoadUpgradeRunTestCases(BIModel model, UpgradeRunHistoryModel runHistory)
        {

            UpgradeRunModelCollection upgradeRunCollection = new UpgradeRunModelCollection();
            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];

                using (DbCommand command = DB.CreateProcedure(database, "GET_UPGRADE_TC_RUNS"))
                {
                    // This procedure takes the run id as V_RUN_ID, while the blob procedure called
                    // later takes it as V_TP_RUN_ID.
                    command.SetParameter("V_RUN_ID", runHistory.Id);
                    command.SetParameter("V_TP_ID", runHistory.TP_Id);
                    DataTable datatable = DB.CreateCachedDataSet(command, "Result").Tables[0];
                    if (datatable != null)
                    {
                        // Sorting by ascending run id puts each parent ahead of any child with a
                        // higher run id, which the parent lookup at the end of the loop needs.
                        datatable = new DataView(datatable) { Sort = "TC_RUN_ID ASC" }.ToTable();
                        foreach (DataRow row in datatable.Rows)
                        {
                            UpgradeRunModel runModel = new UpgradeRunModel();
                            runModel.Id = int.Parse(row["TC_RUN_ID"].ToString());
                            runModel.TestPlanRunId = runHistory.Id;
                            runModel.RunUser = runHistory.RunUser;
                            // ToString turns a DBNull value into an empty string, so a missing
                            // message becomes "" rather than null.
                            runModel.Message = row["MESSAGE"].ToString();
                            int parent_RunId = 0;
                            // An empty or non-numeric PARENT_RUNID leaves 0, and the run is then
                            // treated as top-level.
                            int.TryParse(row["PARENT_RUNID"].ToString(), out parent_RunId);
                            runModel.Parent_RunId = parent_RunId;
                            UpgradeCompareModel model_compare = new UpgradeCompareModel()
                            {
                                Is_New = false,
                                TestCaseId = int.Parse(row["TC_ID"].ToString()),
                                ReportPath = row["REPORT_PATH"].ToString(),                                
                                Dashboard = row["DASHBOARD"].ToString(),
                                Page = row["PAGE"].ToString(),
                                ConnectionOneModel = TreeModelData.Instance.GetBIConnection(int.Parse(row["CONN_ONE_ID"].ToString())),
                                ConnectionTwoModel = TreeModelData.Instance.GetBIConnection(int.Parse(row["CONN_TWO_ID"].ToString()))
                            };
                            if (!string.IsNullOrEmpty(model_compare.ReportPath))
                            {
                                // Doubled single quotes in the stored path are collapsed; for
                                // example, a''b becomes a'b.
                                model_compare.ReportPath = model_compare.ReportPath.Replace("''", "'");
                            }
                            try
                            {
                                // Enum.Parse accepts a member name or its numeric text, and
                                // anything else falls back to SAPBW.
                                model_compare.ModelType = (BIModelType)Enum.Parse(typeof(BIModelType), row["MODEL_TYPE"].ToString());
                            }
                            catch
                            {
                                model_compare.ModelType = BIModelType.SAPBW;
                            }
                            try
                            {
                                string data_disp = row["REFRESH_REPORTDATA"].ToString();
                                int data_disp_flag = 0;
                                int.TryParse(data_disp, out data_disp_flag);
                                // Only the exact text "1" turns the flag on; "0", an empty value
                                // and "true" all give false.
                                model_compare.RefreshReportData = data_disp_flag == 1 ? true : false;
                            }
                            catch { }
                            try
                            {
                                ResultDataType result_data = ResultDataType.Summary;
                                // TryParse always assigns its out variable, so unparsable text
                                // yields ResultDataType's zero value rather than the Summary
                                // assigned above.
                                Enum.TryParse<ResultDataType>(row["DATA_RESULTSET"].ToString(), out result_data);
                                model_compare.Data_ResultSet = result_data;
                            }
                            catch { }

                            runModel.Model = model_compare;                                                        

                            // COMPARE_ROWS_COUNT has no guard, so a bad value ends the row loop.
                            // Differences are not loaded here, which is why dtDifferences is set
                            // to null.
                            CompareResults results = new CompareResults() { ComparedRows = int.Parse(row["COMPARE_ROWS_COUNT"].ToString()) };
                            runModel.ComparedResults = results;
                            runModel.ComparedResults.dtDifferences = null;
                            // The pre-run status code is cast without checking that it is a
                            // defined member. The pre-run model shares both connection models with
                            // the compare model rather than looking them up again.
                            RunModel runmodel = new RunModel()
                            {
                                Status = (EStatus)int.Parse(row["PRE_STATUS"].ToString()),
                                Error = row["PRE_ERROR"].ToString()
                            };

                            runmodel.ConnectionOneModel = model_compare.ConnectionOneModel;
                            runmodel.ConnectionTwoModel = model_compare.ConnectionTwoModel;

                            // FORMAT is copied onto the compare model here and onto the pre- and
                            // post-run models below. It is never null, because ToString turns
                            // DBNull into "".
                            runModel.Model.SelectedFormat = row["FORMAT"].ToString();
                            var pre_start_time_val = row["PRE_START_TIME"];
                            if (pre_start_time_val != DBNull.Value)
                            {
                                runmodel.StartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(pre_start_time_val));
                            }
                            var pre_end_time_val = row["PRE_END_TIME"];
                            if (pre_end_time_val != DBNull.Value)
                            {
                                runmodel.EndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(pre_end_time_val));
                            }
                            runmodel.ModelType = model_compare.ModelType;
                            runModel.PreRunModel = runmodel;
                            RunModel postRun = new RunModel()
                            {
                                Status = (EStatus)int.Parse(row["POST_STATUS"].ToString()),
                                Error = row["POST_ERROR"].ToString()
                            };
                            postRun.ConnectionOneModel = model_compare.ConnectionOneModel;
                            postRun.ConnectionTwoModel = model_compare.ConnectionTwoModel;

                            var post_start_time_val = row["POST_START_TIME"];
                            if (post_start_time_val != DBNull.Value)
                            {
                                postRun.StartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(post_start_time_val));
                            }
                            var post_end_time_val = row["POST_END_TIME"];
                            if (post_end_time_val != DBNull.Value)
                            {
                                postRun.EndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(post_end_time_val));
                            }
                            postRun.ModelType = model_compare.ModelType;
                            runModel.PostRunModel = postRun;

                            runModel.PreRunModel.Format = row["FORMAT"].ToString();
                            runModel.PostRunModel.Format = row["FORMAT"].ToString();
                            // These result-data strings are assigned only when they are non-empty,
                            // so a DBNull or empty column keeps the run model's own default.
                            string _onlySRC_Data = row["ONLY_IN_SRC_DATA"].ToString();
                            if (string.IsNullOrEmpty(_onlySRC_Data) == false)
                            {
                                runModel.ONLY_IN_SRC_Data = _onlySRC_Data;
                            }
                            string _onlyTGT_Data = row["ONLY_IN_TGT_DATA"].ToString();
                            if (string.IsNullOrEmpty(_onlyTGT_Data) == false)
                            {
                                runModel.ONLY_IN_TGT_Data = _onlyTGT_Data;
                            }
                            string _matched_Data = row["MATCHED_DATA"].ToString();
                            if (string.IsNullOrEmpty(_matched_Data) == false)
                            {
                                runModel.MATCHED_VAL_Data = _matched_Data;
                            }
                            string _diff_Data = row["DATA_DIFF_DATA"].ToString();
                            if (string.IsNullOrEmpty(_diff_Data) == false)
                            {
                                runModel.KEY_DATA_DIFF_Data = _diff_Data;
                            }
                            string _dup_SRC_Data = row["DUPLICATE_SOURCE_DATA"].ToString();
                            if (string.IsNullOrEmpty(_dup_SRC_Data) == false)
                            {
                                runModel.DUPLICATE_SOURCE_DATA = _dup_SRC_Data;
                            }
                            string _dup_Tgt_Data = row["DUPLICATE_TARGET_DATA"].ToString();
                            if (string.IsNullOrEmpty(_dup_Tgt_Data) == false)
                            {
                                runModel.DUPLICATE_TARGET_DATA = _dup_Tgt_Data;
                            }

                            try
                            {
                                // Each status and count column is parsed in its own try, so one
                                // unreadable column leaves only that field at its default and the
                                // others still load.
                                runModel.ONLY_IN_SRC_STATUS = (EStatus)int.Parse(row["ONLY_IN_SRC_STATUS"].ToString());
                            }
                            catch { }
                            try
                            {
                                runModel.ONLY_IN_TGT_STATUS = (EStatus)int.Parse(row["ONLY_IN_TGT_STATUS"].ToString());
                            }
                            catch { }
                            try
                            {
                                runModel.KEY_DATA_DIFF_STATUS = (EStatus)int.Parse(row["DATA_DIFF_STATUS"].ToString());
                            }
                            catch { }
                            try
                            {
                                runModel.MATCHED_VAL_STATUS = (EStatus)int.Parse(row["MATCHED_DATA_STATUS"].ToString());
                            }
                            catch { }
                            try
                            {
                                runModel.DUPLICATE_SOURCE_STATUS = (EStatus)int.Parse(row["DUPLICATE_SOURCE_STATUS"].ToString());
                            }
                            catch { }
                            try
                            {
                                runModel.DUPLICATE_TARGET_STATUS = (EStatus)int.Parse(row["DUPLICATE_TARGET_STATUS"].ToString());
                            }
                            catch { }
                            try
                            {
                                runModel.ONLY_IN_SRC_Count = int.Parse(row["ONLY_IN_SRC_CNT"].ToString());
                            }
                            catch { }
                            try
                            {
                                runModel.ONLY_IN_TGT_Count = int.Parse(row["ONLY_IN_TGT_CNT"].ToString());
                            }
                            catch { }
                            try
                            {
                                runModel.KEY_DATA_DIFF_Count = int.Parse(row["DATA_DIFF_CNT"].ToString());
                            }
                            catch { }
                            try
                            {
                                runModel.MATCHED_VAL_Count = int.Parse(row["MATCHED_DATA_CNT"].ToString());
                            }
                            catch { }
                            try
                            {
                                runModel.DUPLICATE_SOURCE_CNT = int.Parse(row["DUPLICATE_SOURCE_CNT"].ToString());
                            }
                            catch { }
                            try
                            {
                                runModel.DUPLICATE_TARGET_CNT = int.Parse(row["DUPLICATE_TARGET_CNT"].ToString());
                            }
                            catch { }
                            // Table names are likewise set only when they are present.
                            if (!string.IsNullOrEmpty(row["SOURCE_TABLE_NAME"].ToString()))
                            {
                                runModel.Source_Table_Name = row["SOURCE_TABLE_NAME"].ToString();
                            }
                            if (!string.IsNullOrEmpty(row["TARGET_TABLE_NAME"].ToString()))
                            {
                                runModel.Target_Table_Name = row["TARGET_TABLE_NAME"].ToString();
                            }

                            // A child is attached only to a parent already in the top-level list
                            // at this point. A row whose parent has not been added yet, or whose
                            // parent is itself a child, is not added anywhere.
                            if (runModel.Parent_RunId > 0)
                            {
                                UpgradeRunModel parent_runModel = upgradeRunCollection.Where(r => r.Id == runModel.Parent_RunId).FirstOrDefault();
                                if (parent_runModel != null)
                                {
                                    parent_runModel.Children.Add(runModel);
                                }
                            }
                            else
                            {
                                upgradeRunCollection.Add(runModel);
                            }
                        }
                    }
                    DB.Close(command);
                }
            }
            catch (Exception e) { Logger4Net.WriteException(e); }

            // Only top-level runs are ordered by TestCaseId. OrderBy is stable, so runs with equal
            // ids keep their run-id order, and children stay in the order they were attached. This
            // line runs even after a failure above, so it stores whatever was collected.
            runHistory.Collection = new UpgradeRunModelCollection(upgradeRunCollection.OrderBy(r => r.Model.TestCaseId));

            // Blob loading runs even when the row loop failed part way, and it covers only the
            // runs that were collected.
            LoadUpgradeRunTestCasesData(model, runHistory, runHistory.Collection);
        }

        /// <summary>
        /// For each run, calls GET_BYTEA_DATA, stores the returned blobs, and works out Status and
        /// Differences. It then recurses into the run's children, so one call covers the whole
        /// subtree. Errors inside a nested call are logged by that call, so the parent iteration
        /// still completes.
        /// </summary>
        private static void LoadUpgradeRunTestCasesData(BIModel model, UpgradeRunHistoryModel runHistory, UpgradeRunModelCollection runHistoryCollection)
        {
            try
            {
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                // Up to 50 procedure calls run at once at each level of the tree, and the
                // recursive calls start their own parallel loops inside a running iteration.
                var options = new ParallelOptions() { MaxDegreeOfParallelism = 50 };
                Parallel.ForEach(runHistoryCollection, options, (runModel, loopstate) =>
                {
                    // Culture settings apply per thread, so they are set on each worker thread
                    // before decoding.
                    ConfigurationHelper.SetCultureSettings();

                    runModel.Model.DataLoadStatus = EStatus.Running;
                    using (DbCommand command = DB.CreateProcedure(database, "GET_BYTEA_DATA"))
                    {
                        command.SetParameter(@"V_TESTPLAN_TYPE", "upgrade");
                        command.SetParameter(@"V_TYPE", "runhistory");
                        command.SetParameter(@"V_TP_ID", runHistory.TP_Id);
                        // Here the test case id is sent as V_TC_ID, whereas the subject-area
                        // loader sends the test-case run id.
                        command.SetParameter(@"V_TC_ID", runModel.Model.TestCaseId);
                        command.SetParameter(@"V_TP_RUN_ID", runHistory.Id);

                        DataTable datatable = DB.CreateCachedDataSet(command, "Result").Tables[0];
                        if (datatable != null && datatable.Rows.Count > 0)
                        {
                            DataRow row = datatable.Rows[0];
                            var runsettings = row["RUN_SETTINGS"];
                            // The empty-text test skips DBNull, whose text is "". A byte array's
                            // text is its type name and is never empty, so stored bytes pass the
                            // test and are decoded as UTF-16.
                            if (!string.IsNullOrEmpty(runsettings.ToString()))
                            {
                                runModel.Model.RunSettings_Xml = Encoding.Unicode.GetString((byte[])runsettings);
                            }
                            var paramData = row["PARAMETER"];
                            if (!string.IsNullOrEmpty(paramData.ToString()))
                            {
                                runModel.Model.Parameters = Encoding.Unicode.GetString((byte[])paramData);
                            }
                            try
                            {
                                var description = row["DESCRIPTION"];
                                if (description != DBNull.Value)
                                {
                                    runModel.Model.Description = Encoding.Unicode.GetString((byte[])description);
                                }
                            }
                            catch { }

                            var pre_data = row["PRE_RESULT_DATA"];
                            if (pre_data != DBNull.Value)
                            {
                                // Result data is kept as raw bytes. For the DATA format, run
                                // settings are built from RunSettings_Xml, so this must come after
                                // RUN_SETTINGS has been read.
                                runModel.PreRunModel.Data = (byte[])pre_data;
                                // ToUpper makes the comparison case-insensitive, so "data" and
                                // "Data" also match.
                                if (runModel.Model.SelectedFormat.ToUpper().Equals("DATA"))
                                {
                                    runModel.Model.Run_Settings = ReportCreateRunSettings(runModel.Model.RunSettings_Xml);
                                }
                            }
                            var post_data = row["POST_RESULT_DATA"];
                            if (post_data != DBNull.Value)
                            {
                                runModel.PostRunModel.Data = (byte[])post_data;
                            }
                            var diff_data = row["DIFFERENCES_DATA"];
                            if (diff_data != DBNull.Value)
                            {
                                // The blob type decides the status. Byte data is decoded as UTF-16,
                                // matching how the save methods write this column, and the
                                // run is marked Failed. Any other non-null value is only used when
                                // its text is empty.
                                if (diff_data is byte[])
                                {
                                    string difference = Encoding.Unicode.GetString((byte[])diff_data);
                                    runModel.DifferencesData = difference;
                                    runModel.Status = EStatus.Fail;
                                }
                                else if (string.IsNullOrEmpty(diff_data.ToString()))
                                {
                                    runModel.DifferencesData = diff_data.ToString();
                                    runModel.Status = EStatus.Completed;
                                }
                            }
                            else
                            {
                                // With no differences blob, the run counts as Completed only when
                                // both the pre and post runs completed. DBNull's text is "", so
                                // DifferencesData becomes empty. In every other case the run is
                                // marked Error.
                                if (runModel.PreRunModel.Status == EStatus.Completed && runModel.PostRunModel.Status == EStatus.Completed)
                                {
                                    //Completed
                                    runModel.DifferencesData = diff_data.ToString();
                                    runModel.Status = EStatus.Completed;
                                }
                                else
                                {
                                    //Failed due to error in Benchmark
                                    runModel.Status = EStatus.Error;
                                }
                            }
                            // An empty difference text means NotRun; any text means
                            // Differences_Found. The DIFFERENCES column below can override this.
                            if (string.IsNullOrEmpty(runModel.DifferencesData))
                            {
                                runModel.Differences = EStatus.NotRun;
                            }
                            else
                            {
                                runModel.Differences = EStatus.Differences_Found;
                            }

                            try
                            {
                                // A readable RUNSTATUS replaces whatever status was derived above.
                                // When it cannot be parsed, the failure is logged and the derived
                                // status stays.
                                runModel.Status = (EStatus)int.Parse(row["RUNSTATUS"].ToString());
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }
                            try
                            {
                                // SetFileNames runs before the DIFFERENCES override in the same
                                // try. If SetFileNames throws, the override is skipped and the
                                // Differences value derived above stays.
                                if (runModel.Model.SelectedFormat.ToUpper() != "DATA")
                                {
                                    runModel.SetFileNames();
                                }
                                // An empty DIFFERENCES column forces NotRun; otherwise the stored
                                // code, cast without a range check, replaces the derived value.
                                if (string.IsNullOrEmpty(row["DIFFERENCES"].ToString()))
                                {
                                    runModel.Differences = EStatus.NotRun;
                                }
                                else
                                {
                                    runModel.Differences = (EStatus)int.Parse(row["DIFFERENCES"].ToString());
                                }

                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }
                            if (!string.IsNullOrEmpty(row["ONLY_IN_SRC_QUERY"].ToString()))
                            {
                                // The query blobs are decoded as UTF-8, unlike the settings,
                                // parameter and disposition blobs, which are decoded as UTF-16.
                                // The same empty-text test skips DBNull.
                                runModel.Only_In_Src_Query = Encoding.UTF8.GetString((byte[])row["ONLY_IN_SRC_QUERY"]);
                            }
                            if (!string.IsNullOrEmpty(row["ONLY_IN_TARGET_QUERY"].ToString()))
                            {
                                runModel.Only_In_Target_Query = Encoding.UTF8.GetString((byte[])row["ONLY_IN_TARGET_QUERY"]);
                            }
                            if (!string.IsNullOrEmpty(row["DATA_DIFF_QUERY"].ToString()))
                            {
                                runModel.Data_Diff_Query = Encoding.UTF8.GetString((byte[])row["DATA_DIFF_QUERY"]);
                            }
                            if (!string.IsNullOrEmpty(row["MATCHED_DATA_QUERY"].ToString()))
                            {
                                runModel.Matched_Data_Query = Encoding.UTF8.GetString((byte[])row["MATCHED_DATA_QUERY"]);
                            }
                            if (!string.IsNullOrEmpty(row["DUPLICATE_SOURCE_QUERY"].ToString()))
                            {
                                runModel.DuplicateQuerySource = Encoding.UTF8.GetString((byte[])row["DUPLICATE_SOURCE_QUERY"]);
                            }
                            if (!string.IsNullOrEmpty(row["DUPLICATE_TARGET_QUERY"].ToString()))
                            {
                                runModel.DuplicateQueryTarget = Encoding.UTF8.GetString((byte[])row["DUPLICATE_TARGET_QUERY"]);
                            }
                            try
                            {
                                var disposition = row["DISPOSITION"];
                                if (disposition != DBNull.Value)
                                {
                                    // A missing column or a value that is not a byte array is
                                    // ignored here.
                                    runModel.Disposition = Encoding.Unicode.GetString((byte[])disposition);
                                }
                            }
                            catch { }

                            try
                            {
                                // The Contains checks let result sets that lack these optional
                                // columns load without error.
                                if (row.Table.Columns.Contains(@"PRE_MARKUPS_DATA") && row[@"PRE_MARKUPS_DATA"] != DBNull.Value)
                                {
                                    runModel.PreRunModel.MarksData = (byte[])row[@"PRE_MARKUPS_DATA"];
                                }

                                if (row.Table.Columns.Contains(@"POST_MARKUPS_DATA") && row[@"POST_MARKUPS_DATA"] != DBNull.Value)
                                {
                                    runModel.PostRunModel.MarksData = (byte[])row[@"POST_MARKUPS_DATA"];
                                }

                                if (row.Table.Columns.Contains(@"PRE_FILTERS_DATA") && row[@"PRE_FILTERS_DATA"] != DBNull.Value)
                                {
                                    runModel.PreRunModel.FiltersData = (byte[])row[@"PRE_FILTERS_DATA"];
                                }

                                if (row.Table.Columns.Contains(@"POST_FILTERS_DATA") && row[@"POST_FILTERS_DATA"] != DBNull.Value)
                                {
                                    runModel.PostRunModel.FiltersData = (byte[])row[@"POST_FILTERS_DATA"];
                                }

                                if (row.Table.Columns.Contains(@"FILTERS_DIFF_DATA") && row[@"FILTERS_DIFF_DATA"] != DBNull.Value)
                                {
                                    runModel.FiltersDifferences = (byte[])row[@"FILTERS_DIFF_DATA"];
                                }

                                if (row.Table.Columns.Contains(@"PRE_PARAMS_DATA") && row[@"PRE_PARAMS_DATA"] != DBNull.Value)
                                {
                                    var paramsData = row["PRE_PARAMS_DATA"];
                                    if (paramsData != DBNull.Value)
                                    {
                                        string param_Data = Encoding.Unicode.GetString((byte[])paramsData);
                                        // The empty list is the fallback. If the XML cannot be
                                        // deserialized, the error is logged and the run still gets
                                        // an empty parameter collection.
                                        List<TableauParameter> parameters = new List<TableauParameter>();
                                        try
                                        {
                                            parameters = XmlHelper.Deserialize<List<TableauParameter>>(param_Data);
                                        }
                                        catch (Exception e) { Logger4Net.WriteException(e); }
                                        runModel.PreRunModel.ParametersCollection = parameters;
                                    }
                                }

                                if (row.Table.Columns.Contains(@"POST_PARAMS_DATA") && row[@"POST_PARAMS_DATA"] != DBNull.Value)
                                {
                                    var paramsData = row["POST_PARAMS_DATA"];
                                    if (paramsData != DBNull.Value)
                                    {
                                        string param_Data = Encoding.Unicode.GetString((byte[])paramsData);
                                        List<TableauParameter> parameters = new List<TableauParameter>();
                                        try
                                        {
                                            parameters = XmlHelper.Deserialize<List<TableauParameter>>(param_Data);
                                        }
                                        catch (Exception e) { Logger4Net.WriteException(e); }
                                        runModel.PostRunModel.ParametersCollection = parameters;
                                    }
                                }

                            }
                            catch (Exception e) { Logger4Net.WriteException(e); }
                        }
                        DB.Close(command);
                    }

                    if (runModel.Children != null && runModel.Children.Count > 0)
                    {
                        // Children are loaded after this run's own row, by a nested parallel loop
                        // over the child collection.
                        LoadUpgradeRunTestCasesData(model, runHistory, runModel.Children);
                    }

                    // Completed is set only when the iteration did not throw. It is also set after
                    // the children's loading returns, even if that loading logged errors.
                    runModel.Model.DataLoadStatus = EStatus.Completed;
                });

                int testCaseCount = 0;
                // Polls every five seconds until no run at this level is Running or Waiting.
                // ToList takes a snapshot of the collection for each count.
                testCaseCount = runHistoryCollection.ToList().Where(r => r.Model.DataLoadStatus == EStatus.Running || r.Model.DataLoadStatus == EStatus.Waiting).Count();
                while (testCaseCount > 0)
                {
                    System.Threading.Thread.Sleep(5000);
                    testCaseCount = runHistoryCollection.ToList().Where(r => r.Model.DataLoadStatus == EStatus.Running || r.Model.DataLoadStatus == EStatus.Waiting).Count();
                }
            }
            catch (Exception e) { Logger4Net.WriteException(e); }
            // An exception from any iteration at this level arrives aggregated after the parallel
            // loop, is logged above, and skips the polling.
            return;
        }
    }
}
