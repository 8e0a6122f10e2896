/*
 * Reads the test case runs of one Power BI plan run from repository stored procedures and attaches
 * the results to the PBITestCaseRunHistory it is given. For report plans, LoadPowerBIRunTestCases
 * turns each row into a run model through GetPowerBIRunModel and nests the models by parent run id
 * under one root. It stores that tree in runHistory.Collection and then fills the stored blobs and
 * error flags of every case through LoadPowerBIRunTestCasesData. For stress plans,
 * LoadRunTestCases_PBIStress builds one result per row, adds the figures of each numbered run
 * through AddRunInformation and sorts them by group. Both public loaders register the model's
 * repository with DBManager, fetch it by display name, and log and swallow errors instead of
 * throwing.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Data;
using Selvivik.Entities;
using eRun = Selvivik.CommonControls.Model.Stress.eRun;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;

namespace Selvivik.CommonControls.RunHistory
{
    /// <summary>
    /// The test case runs of one Power BI report plan run and of one Power BI stress plan run, read
    /// from the repository procedures those plans read them with.
    /// </summary>
    public partial class HistoryModel
    {
        /// <summary>
        /// Loads the test case runs of one plan run as a tree under one "All Reports" root, which
        /// is runHistory.Collection[0], and then loads the stored data of every case in it. A row
        /// without a parent goes under the root; any other row goes under the loaded run whose
        /// TcRunId is its Parent_RunId, and is dropped when no such run was read before it.
        /// </summary>
        public void LoadPowerBIRunTestCases(BIModel model, PBITestCaseRunHistory runHistory)
        {
            // Starts empty, so when no table comes back Collection gets no root, and
            // LoadPowerBIRunTestCasesData then fails on index 0 and only logs it.
            PBITestCaseRunModelCollection testPlanRuns = new PBITestCaseRunModelCollection();
            try
            {
                // Set before any row is parsed, because the int and double parsing in
                // GetPowerBIRunModel uses the current culture.
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(database, "GET_POWERBIREPORTS_TC_RUNS"))
                {
                    cmd.SetParameter("V_TP_RUN_ID", runHistory.Id);
                    cmd.SetParameter("V_TP_ID", runHistory.TP_Id);
                    // Only the first table of the cached data set is read.
                    DataTable dt = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                    if (dt != null)
                    {
                        // Rows are read in TC_RUN_ID order, so a parent is read before its children.
                        DataView dataView = dt.DefaultView;
                        // ToTable copies the rows in view order, so the loop below sees them
                        // sorted while dt keeps its original order.
                        dataView.Sort = "TC_RUN_ID";
                        DataTable sortedTable = dataView.ToTable();
                        // Every lookup and insert below goes through testPlanRuns[0], so this root
                        // must be created before the loop.
                        testPlanRuns = new PBITestCaseRunModelCollection(new PBITestCaseBaseRunModel { Name = "All Reports", ModelType = BIModelType.Root, StartTime = runHistory.Time });
                        foreach (DataRow row in sortedTable.Rows)
                        {
                            // GetPowerBIRunModel logs its own errors and still returns a model, so
                            // a row whose parsing failed partway is still placed in the tree.
                            PBITestCaseBaseRunModel runModel = GetPowerBIRunModel(row);
                            // Zero or negative means top level, and that includes a PARENT_RUNID
                            // that failed to parse, since TryParse leaves 0. For example,
                            // Parent_RunId 0 goes under the root and Parent_RunId 12 is searched
                            // for below.
                            if (runModel.Parent_RunId <= 0)
                            {
                                testPlanRuns[0].Children.Add(runModel);
                                continue;
                            }
                            // The search runs over the items FindItem yields from the root's
                            // children through Children and takes the first run whose TcRunId
                            // matches, so with duplicate ids the first one found wins.
                            PBITestCaseBaseRunModel parentModel = testPlanRuns[0].Children.FindItem(p => p.Children)
                                .Where(r => r.TcRunId == runModel.Parent_RunId).FirstOrDefault();
                            // A child whose parent was not read earlier in sorted order is dropped
                            // without a log entry. For example, a row with Parent_RunId 40 is kept
                            // only if run 40 sorts before it.
                            if (parentModel != null)
                            {
                                // Only reports and visuals get a link back to their parent.
                                if (runModel.ModelType == BIModelType.Report || runModel.ModelType == BIModelType.Visual)
                                {
                                    runModel.Parent = parentModel;
                                }
                                // Every model type is added to the parent's Children; only the
                                // back link above depends on the type.
                                parentModel.Children.Add(runModel);
                            }
                        }
                    }
                    // Closed inside the using block, before the per-case data load opens its own
                    // commands.
                    DB.Close(cmd);
                }
                // Assigned before the data load, which is then given runHistory.Collection rather
                // than testPlanRuns.
                runHistory.Collection = new PBITestCaseRunModelCollection(testPlanRuns);
                // Blocks until no case is Running or None, because LoadPowerBIRunTestCasesData
                // polls before it returns.
                LoadPowerBIRunTestCasesData(model, runHistory, runHistory.Collection);
            }
            catch (Exception e)
            {
                // If the failure comes before the assignment above, runHistory.Collection keeps
                // whatever it held before this call.
                Logger4Net.WriteException(e);
            }
        }

        /// <summary>
        /// Turns one row of GET_POWERBIREPORTS_TC_RUNS into a run model. A missing or unreadable
        /// optional column keeps the model default; an error in a required one is logged and the
        /// model is returned filled up to that point.
        /// </summary>
        private static PBITestCaseBaseRunModel GetPowerBIRunModel(DataRow row)
        {
            // Created outside the try so that the fields read before a failure are still returned.
            PBITestCaseBaseRunModel record = new PBITestCaseBaseRunModel();
            try
            {
                // TC_RUN_ID, TC_ID, TP_RUN_ID and RUN_STATUS are required. A null or non-integer
                // value throws here and skips every field after it.
                record.TcRunId = int.Parse(row["TC_RUN_ID"].ToString());
                record.Tc_RunId = record.TcRunId.ToString();
                // TC_ID is parsed and turned back into text, so "007" becomes "7".
                record.Test_CaseId = int.Parse(row["TC_ID"].ToString()).ToString();
                record.TestplanRunId = int.Parse(row["TP_RUN_ID"].ToString());
                record.RunStatus = (RunStatus)int.Parse(row["RUN_STATUS"].ToString());
                try
                {
                    // A missing, null or unparsable final status falls back to RUN_STATUS. For
                    // example, RUN_STATUS 2 with FINAL_RUN_STATUS null gives final_runStatus 2.
                    record.final_runStatus = (RunStatus)int.Parse(row["FINAL_RUN_STATUS"].ToString());
                }
                catch
                {
                    record.final_runStatus = record.RunStatus;
                }
                int parentRunId = 0;
                // The column must exist, because a missing one throws to the outer catch. Only a
                // null or non-integer value is turned into 0.
                int.TryParse(row["PARENT_RUNID"].ToString(), out parentRunId);
                record.Parent_RunId = parentRunId;
                record.Name = row["NAME"].ToString();
                try
                {
                    // Enum.Parse takes a case-sensitive member name, or a numeric string that is
                    // accepted even when no member has that value. Anything else falls back to
                    // ALL.
                    record.ModelType = (BIModelType)Enum.Parse(typeof(BIModelType), row["MODEL_TYPE"].ToString());
                }
                catch
                {
                    record.ModelType = BIModelType.ALL;
                }

                // Null times are skipped because Convert.ToDateTime throws on DBNull, so the model
                // keeps its default time.
                object value = row["START_TIME"];
                if (value != DBNull.Value)
                {
                    record.StartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(value));
                }
                value = row["END_TIME"];
                if (value != DBNull.Value)
                {
                    record.EndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(value));
                }
                // The benchmark times are read only where the run table has them.
                if (row.Table.Columns.Contains("BENCHMARK_STARTTIME") && row["BENCHMARK_STARTTIME"] != DBNull.Value)
                {
                    record.BenchmarkStartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(row["BENCHMARK_STARTTIME"]));
                }
                if (row.Table.Columns.Contains("BENCHMARK_ENDTIME") && row["BENCHMARK_ENDTIME"] != DBNull.Value)
                {
                    record.BenchmarkEndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(row["BENCHMARK_ENDTIME"]));
                }
                // MESSAGE must exist; a null value becomes an empty string.
                record.Message = row["MESSAGE"].ToString();
                try
                {
                    // Parsed with the current culture, so "1.5" reads as 1.5 only where the dot is
                    // the decimal separator. A null or bad value gives 0.0.
                    record.LoadTime = double.Parse(row["LOAD_TIME"].ToString());
                }
                catch
                {
                    record.LoadTime = 0.0;
                }
                // DIFFERENCES has no fallback, so a null value throws and leaves all the data
                // validation fields below unset.
                record.Differences = (RunStatus)int.Parse(row["DIFFERENCES"].ToString());
                try
                {
                    // bool.Parse accepts only "True" or "False", in any letter case. A stored 1 or
                    // 0 therefore falls back to false.
                    record.IgnoreDataDifferences = bool.Parse(row["IGNORE_DATA_DIFF"].ToString());
                }
                catch
                {
                    record.IgnoreDataDifferences = false;
                }

                // Data validation statuses and counts.
                try { record.ONLY_IN_SRC_STATUS = (RunStatus)int.Parse(row["ONLY_IN_SRC_STATUS"].ToString()); } catch { }
                // Each status and count has its own try, so a missing, null or non-integer column
                // leaves only that one field at its default.
                try { record.ONLY_IN_TGT_STATUS = (RunStatus)int.Parse(row["ONLY_IN_TGT_STATUS"].ToString()); } catch { }
                try { record.KEY_DATA_DIFF_STATUS = (RunStatus)int.Parse(row["DATA_DIFF_STATUS"].ToString()); } catch { }
                try { record.MATCHED_VAL_STATUS = (RunStatus)int.Parse(row["MATCHED_DATA_STATUS"].ToString()); } catch { }
                try { record.DUPLICATE_SOURCE_STATUS = (RunStatus)int.Parse(row["DUPLICATE_SOURCE_STATUS"].ToString()); } catch { }
                try { record.DUPLICATE_TARGET_STATUS = (RunStatus)int.Parse(row["DUPLICATE_TARGET_STATUS"].ToString()); } catch { }
                // A count above int.MaxValue throws OverflowException, which is caught the same
                // way and keeps the default.
                try { record.ONLY_IN_SRC_Count = int.Parse(row["ONLY_IN_SRC_CNT"].ToString()); } catch { }
                try { record.ONLY_IN_TGT_Count = int.Parse(row["ONLY_IN_TGT_CNT"].ToString()); } catch { }
                try { record.KEY_DATA_DIFF_Count = int.Parse(row["DATA_DIFF_CNT"].ToString()); } catch { }
                try { record.MATCHED_VAL_Count = int.Parse(row["MATCHED_DATA_CNT"].ToString()); } catch { }
                try { record.DUPLICATE_SOURCE_CNT = int.Parse(row["DUPLICATE_SOURCE_CNT"].ToString()); } catch { }
                try { record.DUPLICATE_TARGET_CNT = int.Parse(row["DUPLICATE_TARGET_CNT"].ToString()); } catch { }

                // Empty result data keeps the model default.
                string data = row["ONLY_IN_SRC_DATA"].ToString();
                // These eight text columns have no Contains check, so a result set without one of
                // them throws to the outer catch and leaves the later fields unset.
                if (!string.IsNullOrEmpty(data))
                {
                    record.ONLY_IN_SRC_Data = data;
                }
                data = row["ONLY_IN_TGT_DATA"].ToString();
                if (!string.IsNullOrEmpty(data))
                {
                    record.ONLY_IN_TGT_Data = data;
                }
                data = row["MATCHED_DATA"].ToString();
                if (!string.IsNullOrEmpty(data))
                {
                    record.MATCHED_VAL_Data = data;
                }
                data = row["DATA_DIFF_DATA"].ToString();
                if (!string.IsNullOrEmpty(data))
                {
                    record.KEY_DATA_DIFF_Data = data;
                }
                data = row["DUPLICATE_SOURCE_DATA"].ToString();
                if (!string.IsNullOrEmpty(data))
                {
                    record.DUPLICATE_SOURCE_DATA = data;
                }
                data = row["DUPLICATE_TARGET_DATA"].ToString();
                if (!string.IsNullOrEmpty(data))
                {
                    record.DUPLICATE_TARGET_DATA = data;
                }
                data = row["SOURCE_TABLE_NAME"].ToString();
                if (!string.IsNullOrEmpty(data))
                {
                    record.Source_Table_Name = data;
                }
                data = row["TARGET_TABLE_NAME"].ToString();
                if (!string.IsNullOrEmpty(data))
                {
                    record.Target_Table_Name = data;
                }
                try
                {
                    // RLS_USER_LIST is optional. A missing column lands in the catch and sets an
                    // empty string, while a null value keeps the model default.
                    if (row["RLS_USER_LIST"] != DBNull.Value)
                    {
                        record.RLSUserList = row["RLS_USER_LIST"].ToString();
                    }
                }
                catch
                {
                    record.RLSUserList = string.Empty;
                }
            }
            catch (Exception e)
            {
                // Only logged, and the partial record is still returned and placed by its
                // Parent_RunId.
                Logger4Net.WriteException(e);
            }
            return record;
        }

        /// <summary>
        /// Builds one result per row of GET_T_STRESS_TC_RUN, with the timing, failure, message and
        /// web response figures of each run, and sets them on runHistory.StressRunsCollection in
        /// test case id order. On any error the failure is logged and StressRunsCollection is left
        /// unchanged.
        /// </summary>
        public void LoadRunTestCases_PBIStress(BIModel model, PBITestCaseRunHistory runHistory)
        {
            try
            {
                // Set first so the integer parsing and the NOOFRUNS conversion see the configured
                // culture.
                ConfigurationHelper.SetCultureSettings();
                PBITestRunResultCollection results = new PBITestRunResultCollection();
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand command = DB.CreateProcedure(database, "GET_T_STRESS_TC_RUN"))
                {
                    command.SetParameter("V_TP_RUN_ID", runHistory.Id);
                    command.SetParameter("V_TP_ID", runHistory.TP_Id);
                    DataTable table = DB.CreateCachedDataSet(command, "Result").Tables[0];
                    if (table != null)
                    {
                        foreach (DataRow row in table.Rows)
                        {
                            // TC_ID must be an integer. It is used as the case id, for the web
                            // response lookup of every run and for the final sort.
                            int tcId = int.Parse(row["TC_ID"].ToString());
                            PBITestCaseBaseRunModel runModel = new PBITestCaseBaseRunModel()
                            {
                                Name = row["PAGE"].ToString(),
                                Test_CaseId = tcId.ToString()
                            };
                            // The report the page belongs to is shown through Parent.Name.
                            runModel.Parent = new PBITestCaseBaseRunModel() { Name = row["PAGE_PATH"].ToString() };
                            try
                            {
                                // PAGE_MODEL_TYPE is a number cast to the enum, not a name as
                                // MODEL_TYPE is in the report loader. A null or bad value keeps
                                // the default type.
                                runModel.ModelType = (BIModelType)int.Parse(row["PAGE_MODEL_TYPE"].ToString());
                            }
                            catch
                            {
                            }

                            PBITestRunResult runResult = new PBITestRunResult() { TcId = tcId.ToString(), DashboardModel = runModel };
                            RunInformationCollection runInfoCollection = new RunInformationCollection();

                            // Each run i has its own numbered columns (AVG_TIME_RUN1 and so on).
                            // Every group gets an entry for every run, "0" or "" when the column
                            // is empty, so all rows have the same columns.
                            for (int i = 0; i < Convert.ToInt32(row["NOOFRUNS"]); i++)
                            {
                                // Zero-based run i maps to eRun value i and to column suffix i +
                                // 1; with NOOFRUNS 2, columns AVG_TIME_RUN1 and AVG_TIME_RUN2 are
                                // read for eRun 0 and 1. A null NOOFRUNS throws in the loop
                                // condition and ends the whole load.
                                eRun runIndex = (eRun)i;
                                string run = (i + 1).ToString();
                                // GroupId sets the display order after the sort, not the order
                                // added: Average Runtime is 1, Minimum 3 and SLA Failures 7. Each
                                // of these columns must exist for every run index, or the load
                                // stops.
                                AddRunInformation(runInfoCollection, 1, eGroup.AverageRuntime, "Average Runtime in Sec", runIndex, row["AVG_TIME_RUN" + run].ToString(), "0");
                                AddRunInformation(runInfoCollection, 7, eGroup.TotalTimeouts, "SLA Failures", runIndex, row["TOTAL_TIMEOUT" + run].ToString(), "0");
                                AddRunInformation(runInfoCollection, 3, eGroup.MinimumRuntime, "Minimun Runtime in sec", runIndex, row["MIN_TIME_RUN" + run].ToString(), "0");
                                AddRunInformation(runInfoCollection, 4, eGroup.MaximumRuntime, "Maximun Runtime in sec", runIndex, row["MAX_TIME_RUN" + run].ToString(), "0");
                                AddRunInformation(runInfoCollection, 5, eGroup.RunCount, "RunCount", runIndex, row["TOTAL_RUN" + run].ToString(), "0");
                                AddRunInformation(runInfoCollection, 9, eGroup.Message, "Status Message", runIndex, row["MESSAGE" + run].ToString(), string.Empty);
                                // A result without login failure columns records "0".
                                string loginFailures = row.Table.Columns.Contains("LOGIN_FAILURES_RUN" + run) ? row["LOGIN_FAILURES_RUN" + run].ToString() : string.Empty;
                                AddRunInformation(runInfoCollection, 8, eGroup.LoginTimeOuts, "Login Failures", runIndex, loginFailures, "0");

                                // The web responses of the run go in Tag; an empty list when none
                                // were stored, so Tag is never null.
                                var webResponses = GetStressWebResponseDetails(runHistory.TP_Id, runHistory.Id, tcId, i + 1, model);
                                // GetStressWebResponseDetails is called once per case and run, so
                                // 10 cases with 3 runs make 30 calls.
                                runInfoCollection.Add(new RunInformation() { GroupId = 11, GroupType = eGroup.WebResponseDetails, GroupName = "Web Response details", RunIndex = runIndex, Key = runIndex.ToString(), Tag = webResponses ?? new Selvivik.CommonControls.Model.Stress.WebResponseModelCollection() });
                                // This column's name has an underscore before the run number, as
                                // in WEBRESPONSE_CODE_1.
                                AddRunInformation(runInfoCollection, 10, eGroup.WebResponseCodes, "Web Response Code", runIndex, row["WEBRESPONSE_CODE_" + run].ToString(), string.Empty);
                            }
                            // OrderBy keeps the added order for equal keys, so each figure lists
                            // its runs in order: Average Runtime run 1, run 2, then Minimum run 1,
                            // run 2.
                            runResult.RunCollection = new RunInformationCollection(runInfoCollection.OrderBy(r => r.GroupId).ThenBy(r => r.GroupName));
                            try
                            {
                                object disposition = row["DISPOSITION"];
                                if (disposition != DBNull.Value)
                                {
                                    // Decoded as UTF-16. A value that is not a byte[] fails the
                                    // cast, is ignored here and leaves Disposition unset.
                                    runResult.Disposition = Encoding.Unicode.GetString((byte[])disposition);
                                }
                            }
                            catch
                            {
                            }
                            results.Add(runResult);
                        }
                    }
                    DB.Close(command);
                }
                // Each TcId comes from an int, so this parse cannot fail, and the sort is numeric:
                // 2 comes before 10.
                runHistory.StressRunsCollection = new PBITestRunResultCollection(results.OrderBy(r => int.Parse(r.TcId)));
            }
            catch (Exception ex)
            {
                // A single bad row, such as one missing a run column, discards every row already
                // built, because the assignment above is never reached.
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Adds one figure of one run, or the fallback when the column is empty.
        /// </summary>
        private static void AddRunInformation(RunInformationCollection collection, int groupId, eGroup groupType, string groupName, eRun runIndex, string value, string emptyValue)
        {
            // A null or empty value becomes emptyValue, so an empty TOTAL_TIMEOUT2 is stored as
            // "0". Key is the text of the eRun value.
            collection.Add(new RunInformation() { GroupId = groupId, GroupType = groupType, GroupName = groupName, RunIndex = runIndex, Key = runIndex.ToString(), Value = string.IsNullOrEmpty(value) ? emptyValue : value });
        }
    }
}
