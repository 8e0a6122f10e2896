/*
 * Loads stress-test results and per-test-case result data from the repository database into
 * in-memory run models. LoadRunTestCases_Stress calls GET_T_STRESS_TC_RUN for one plan run. It
 * turns each returned row into a test-case model with a sorted list of per-run metric entries,
 * then assigns the list to the run history's StressRunsCollection. LoadRunTestCasesData calls
 * GET_BYTEA_DATA once per child run model, in parallel, and copies the returned byte columns onto
 * each model while moving its DataLoadStatus from Running to Pass. Both methods register the
 * repository with DBManager before looking it up by display name, and both log exceptions instead
 * of rethrowing them.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;

using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.CommonControls.Model.Stress;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using eGroup = Selvivik.CommonControls.Model.PowerBI.eGroup;
using RunInformation = Selvivik.CommonControls.Model.PowerBI.RunInformation;
using RunInformationCollection = Selvivik.CommonControls.Model.PowerBI.RunInformationCollection;
using WebResponseModelCollection = Selvivik.CommonControls.Model.PowerBI.WebResponseModelCollection;


namespace Selvivik.TestPlans.Data
{
    public partial class DBHelper
    {
        #region Static Functions


        /// <summary>
        /// Builds runHistory.StressRunsCollection from the stored procedure's rows. Each row yields
        /// one PBITestRunResult that holds nine RunInformation entries per run counted in NOOFRUNS.
        /// Any exception not caught by an inner handler ends the load and is only logged, so
        /// StressRunsCollection then keeps whatever value it had before.
        /// </summary>
        public static void LoadRunTestCases_Stress(BIModel model, PBITestCaseRunHistory runHistory)
        {
            try
            {
                // Runs before any row value is parsed with int.Parse or Convert.ToInt32.
                ConfigurationHelper.SetCultureSettings();

                PBITestRunResultCollection result = new PBITestRunResultCollection();
                // The lookup below indexes Databases by Display_name, so it relies on AddDatabase
                // having registered the repository under that name.
                DBManager.AddDatabase(model.Repository);
                Selvivik.Common.Data.Database database = DBManager.Databases[model.Repository.Display_name];

                using (DbCommand command = DB.CreateProcedure(database, "GET_T_STRESS_TC_RUN"))
                {
                    command.SetParameter("V_TP_RUN_ID", runHistory.Id);
                    command.SetParameter("V_TP_ID", runHistory.TP_Id);

                    // If the data set has no tables, Tables[0] throws and the outer catch logs it.
                    // Only a null table is handled by the check below.
                    DataSet ds = DB.CreateCachedDataSet(command, "Result");
                    DataTable DT = ds.Tables[0];
                    if (DT != null)
                    {
                        foreach (DataRow row in DT.Rows)
                        {
                            var query = TreeModelData.Instance.GetBIConnection(int.Parse(row["BI_CONN_ID"].ToString()));

                            // TestCaseId and Id both come from TC_ID. Id is the key the final
                            // collection is sorted by.
                            PBITestCaseBaseRunModel runModel = new PBITestCaseBaseRunModel()
                            {
                                Name = row["PAGE"].ToString(),
                                TestCaseId = int.Parse(row["TC_ID"].ToString()),
                                Id = int.Parse(row["TC_ID"].ToString())
                            };

                            string parentName = row["PAGE_PATH"].ToString();

                            // The parent is a fresh model that carries only the PAGE_PATH text as
                            // its name.
                            runModel.Parent = new PBITestCaseBaseRunModel();
                            runModel.Parent.Name = parentName;
                            try
                            {
                                // A parse failure, such as the empty string that DBNull turns
                                // into, falls to the catch and gives RapidAccelerator. For
                                // example, "0" with TC_ID 12 gives RapidAccelerator, while "2"
                                // gives (BIModelType)2. The cast does not check that the number is
                                // a defined member.
                                var rId = int.Parse(row["PAGE_MODEL_TYPE"].ToString());
                                if (rId == 0 && runModel.Id != 0)
                                {
                                    runModel.ModelType = BIModelType.RapidAccelerator;
                                }
                                else
                                {
                                    runModel.ModelType = (BIModelType)rId;
                                }
                            }
                            catch
                            {
                                runModel.ModelType = BIModelType.RapidAccelerator;
                            }
                            try
                            {
                                // DESCRIPTION is stored as bytes and decoded as UTF-16
                                // little-endian (Encoding.Unicode). A missing column or a non-byte
                                // value is swallowed, and Description keeps its prior value.
                                object obj1 = row["DESCRIPTION"];

                                if (obj1 != DBNull.Value)
                                {
                                    runModel.Description = System.Text.Encoding.Unicode.GetString((byte[])obj1);

                                }
                            }
                            catch
                            {

                            }
                            // TcId round-trips through int.Parse, so the text is normalised. For
                            // example, " 007" becomes "7".
                            var r = new PBITestRunResult() { TcId = int.Parse(row["TC_ID"].ToString()).ToString(), DashboardModel = runModel };

                            RunInformationCollection rc = new RunInformationCollection();
                            var values = Enum.GetValues(typeof(eRun)).Cast<eRun>();

                            // Column suffixes are one-based while index starts at zero. NOOFRUNS =
                            // 3 reads AVG_TIME_RUN1 to AVG_TIME_RUN3, for instance. Zero runs add
                            // no entries, and the bound is re-read on every pass.
                            for (int index = 0; index < Convert.ToInt32(row["NOOFRUNS"]); index++)
                            {
                                // The cast succeeds even past the last defined eRun member, in
                                // which case Key becomes the plain number text.
                                var runIndex = (eRun)index;

                                // Each metric below adds exactly one entry per run whether or not
                                // the column has a value. DBNull becomes an empty string through
                                // ToString and is stored as "0", or as "" for the message and code
                                // groups, so every run has the same set of groups.
                                var valueAvg = row["AVG_TIME_RUN" + (index + 1).ToString()].ToString();

                                if (!string.IsNullOrEmpty(valueAvg))
                                {
                                    // GroupId drives the final sort, so groups appear as 1, 3, 4,
                                    // 5, 7, 8, 9, 10, 11 regardless of the order they are added
                                    // here.
                                    rc.Add(new RunInformation() { GroupId = 1, GroupType = eGroup.AverageRuntime, GroupName = "Average Runtime in Sec", RunIndex = runIndex, Key = runIndex.ToString(), Value = valueAvg });
                                }
                                else
                                {
                                    rc.Add(new RunInformation() { GroupId = 1, GroupType = eGroup.AverageRuntime, GroupName = "Average Runtime in Sec", RunIndex = runIndex, Key = runIndex.ToString(), Value = "0" });
                                }
                                // These column reads have no guard of their own, so a missing
                                // column throws and aborts the whole load through the outer catch.
                                var value = row["TOTAL_TIMEOUT" + (index + 1).ToString()].ToString();

                                if (!string.IsNullOrEmpty(value))
                                {
                                    rc.Add(new RunInformation() { GroupId = 7, GroupType = eGroup.TotalTimeouts, GroupName = "SLA Failures", RunIndex = runIndex, Key = runIndex.ToString(), Value = value });
                                }
                                else
                                {
                                    rc.Add(new RunInformation() { GroupId = 7, GroupType = eGroup.TotalTimeouts, GroupName = "SLA Failures", RunIndex = runIndex, Key = runIndex.ToString(), Value = "0" });
                                }

                                var value1 = row["MIN_TIME_RUN" + (index + 1).ToString()].ToString();
                                if (!string.IsNullOrEmpty(value1))
                                {
                                    rc.Add(new RunInformation() { GroupId = 3, GroupType = eGroup.MinimumRuntime, GroupName = "Minimun Runtime in sec", RunIndex = runIndex, Key = runIndex.ToString(), Value = value1 });
                                }
                                else
                                {
                                    rc.Add(new RunInformation() { GroupId = 3, GroupType = eGroup.MinimumRuntime, GroupName = "Minimun Runtime in sec", RunIndex = runIndex, Key = runIndex.ToString(), Value = "0" });
                                }
                                var value2 = row["MAX_TIME_RUN" + (index + 1).ToString()].ToString();
                                if (!string.IsNullOrEmpty(value2))
                                {
                                    rc.Add(new RunInformation() { GroupId = 4, GroupType = eGroup.MaximumRuntime, GroupName = "Maximun Runtime in sec", RunIndex = runIndex, Key = runIndex.ToString(), Value = value2 });
                                }
                                else
                                {
                                    rc.Add(new RunInformation() { GroupId = 4, GroupType = eGroup.MaximumRuntime, GroupName = "Maximun Runtime in sec", RunIndex = runIndex, Key = runIndex.ToString(), Value = "0" });
                                }
                                var value3 = row["TOTAL_RUN" + (index + 1).ToString()].ToString();
                                if (!string.IsNullOrEmpty(value3))
                                {
                                    rc.Add(new RunInformation() { GroupId = 5, GroupType = eGroup.RunCount, GroupName = "RunCount", RunIndex = runIndex, Key = runIndex.ToString(), Value = value3 });
                                }
                                else
                                {
                                    rc.Add(new RunInformation() { GroupId = 5, GroupType = eGroup.RunCount, GroupName = "RunCount", RunIndex = runIndex, Key = runIndex.ToString(), Value = "0" });
                                }

                                var value4 = row["MESSAGE" + (index + 1).ToString()].ToString();
                                if (!string.IsNullOrEmpty(value4))
                                {
                                    rc.Add(new RunInformation() { GroupId = 9, GroupType = eGroup.Message, GroupName = "Status Message", RunIndex = runIndex, Key = runIndex.ToString(), Value = value4 });
                                }
                                else
                                {
                                    rc.Add(new RunInformation() { GroupId = 9, GroupType = eGroup.Message, GroupName = "Status Message", RunIndex = runIndex, Key = runIndex.ToString(), Value = "" });

                                }

                                // Only the login-failure column is wrapped, so a row without
                                // LOGIN_FAILURES_RUNn still records "0" for that run instead of
                                // aborting.
                                try
                                {
                                    var value5 = row["LOGIN_FAILURES_RUN" + (index + 1).ToString()].ToString();
                                    if (!string.IsNullOrEmpty(value5))
                                    {
                                        rc.Add(new RunInformation() { GroupId = 8, GroupType = eGroup.LoginTimeOuts, GroupName = "Login Failures", RunIndex = runIndex, Key = runIndex.ToString(), Value = value5 });
                                    }
                                    else
                                    {
                                        rc.Add(new RunInformation() { GroupId = 8, GroupType = eGroup.LoginTimeOuts, GroupName = "Login Failures", RunIndex = runIndex, Key = runIndex.ToString(), Value = "0" });
                                    }
                                }
                                catch
                                {
                                    rc.Add(new RunInformation() { GroupId = 8, GroupType = eGroup.LoginTimeOuts, GroupName = "Login Failures", RunIndex = runIndex, Key = runIndex.ToString(), Value = "0" });
                                }

                                // Called once per test case and run with the one-based run number.
                                // The result goes into Tag rather than Value.
                                var lst = GetWebResponseDetails(runHistory.TP_Id, runHistory.Id, runModel.Id, index + 1,model);
                                if (lst != null && lst.Count > 0)
                                {
                                    // For this group, Value is left unset and Tag carries the
                                    // collection.
                                    rc.Add(new RunInformation() { GroupId = 11, GroupType = eGroup.WebResponseDetails, GroupName = "Web Response details", RunIndex = runIndex, Key = runIndex.ToString(), Tag = lst });
                                }
                                else
                                {
                                    // A null or empty result still yields an entry whose Tag is a
                                    // non-null empty collection, so readers of Tag need no null
                                    // check.
                                    rc.Add(new RunInformation() { GroupId = 11, GroupType = eGroup.WebResponseDetails, GroupName = "Web Response details", RunIndex = runIndex, Key = runIndex.ToString(), Tag = new WebResponseModelCollection() });

                                }
                                // This column name has an underscore before the run number, unlike
                                // the other metric columns.
                                var value6 = row["WEBRESPONSE_CODE_" + (index + 1).ToString()].ToString();
                                if (!string.IsNullOrEmpty(value6))
                                {
                                    rc.Add(new RunInformation() { GroupId = 10, GroupType = eGroup.WebResponseCodes, GroupName = "Web Response Code", RunIndex = runIndex, Key = runIndex.ToString(), Value = value6 });
                                }
                                else
                                {
                                    rc.Add(new RunInformation() { GroupId = 10, GroupType = eGroup.WebResponseCodes, GroupName = "Web Response Code", RunIndex = runIndex, Key = runIndex.ToString(), Value = "" });
                                }

                            }
                            // All entries in one GroupId share a GroupName, and LINQ's OrderBy is
                            // stable, so runs keep their insertion order within each group. With
                            // two runs, the order is group 1 run 0, group 1 run 1, group 3 run 0,
                            // and so on.
                            r.RunCollection = new RunInformationCollection(rc.OrderBy(info => info.GroupId).ThenBy(info => info.GroupName));
                            try
                            {
                                // DISPOSITION is decoded the same way as DESCRIPTION, and failures
                                // are swallowed the same way.
                                object obj1 = row["DISPOSITION"];

                                if (obj1 != DBNull.Value)
                                {
                                    r.Disposition = System.Text.Encoding.Unicode.GetString((byte[])obj1);

                                }
                            }
                            catch
                            {

                            }
                            result.Add(r);

                        }
                    }
                    // Runs only if the rows were read without an uncaught exception. The using
                    // block still disposes the command either way.
                    DB.Close(command);
                }
                
                // Assigned only after every row succeeds, ordered by the TC_ID-derived Id.
                runHistory.StressRunsCollection = new PBITestRunResultCollection(result.OrderBy(r => r.DashboardModel.Id));
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

        }

        

        /// <summary>
        /// Fills byte data for every item that FindItem selects from the Children of the first
        /// entry in runHistoryCollection. Up to 50 items are handled at once, and all workers share
        /// one database object. It returns only when none of those items has DataLoadStatus Running
        /// or None, or after an exception is logged.
        /// </summary>
        static void LoadRunTestCasesData(BIModel model, PBITestCaseRunHistory runHistory, PBITestCaseRunModelCollection runHistoryCollection)
        {
            try
            {


                DBManager.AddDatabase(model.Repository);
                Selvivik.Common.Data.Database database = DBManager.Databases[model.Repository.Display_name];
                ParallelOptions foreachParallelOptions = new ParallelOptions();
                foreachParallelOptions.MaxDegreeOfParallelism = 50;

                var i = 0;

                Parallel.ForEach(runHistoryCollection[0].Children.FindItem(p => p.Children).ToList(), foreachParallelOptions, (runModel, loopstate) =>
                {
                    // Called inside the loop body so it runs on whichever thread executes each
                    // item.
                    ConfigurationHelper.SetCultureSettings();
                    i++;
                    // Set before the query and changed to Pass only after the command block
                    // finishes. An item whose iteration throws stays Running.
                    runModel.DataLoadStatus = PBIEStatus.Running;
                    using (DbCommand command = DB.CreateProcedure(database, "GET_BYTEA_DATA"))
                    {
                        command.SetParameter("V_TESTPLAN_TYPE", Selvivik.Common.eTestPlan.powerbireporttp.ToString());
                        command.SetParameter("V_TYPE", "runhistory");
                        command.SetParameter("V_TP_ID", runHistory.TP_Id);
                        // The test-case key passed here is TcRunId, not TestCaseId.
                        command.SetParameter("V_TC_ID", runModel.TcRunId);
                        command.SetParameter("V_TP_RUN_ID", runHistory.Id);

                        DataSet ds = DB.CreateCachedDataSet(command, "Result");
                        DataTable DT = ds.Tables[0];

                        // Only the first returned row is used. With no rows, the model's data
                        // fields stay untouched but it is still marked Pass below.
                        if (DT != null && DT.Rows.Count > 0)
                        {
                            DataRow R = DT.Rows[0];
                            object obj = R["RESULT_DATA"];

                            if (obj != DBNull.Value)
                            {
                                runModel.TargetData = (byte[])obj;
                                // Encoding.Default depends on the runtime and machine, so this
                                // string may differ between hosts, whereas the query columns below
                                // use UTF-8 explicitly.
                                runModel.targetdataString = System.Text.Encoding.Default.GetString((byte[])obj);
                            }

                            object obj1 = R["BENCHMARK_DATA"];

                            if (obj1 != DBNull.Value)
                            {
                                runModel.BenchmarkData = (byte[])obj1;
                                // The presence of benchmark bytes is enough to set
                                // BenchmarkResult, using a message from the shared collection. The
                                // bytes themselves are not inspected here.
                                runModel.BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                            }

                            // DBNull.ToString() is empty, so null columns are skipped. A byte
                            // array's ToString() is its type name, so even a zero-length array
                            // passes this check and decodes to "". The query columns here are read
                            // without a Contains check, so a missing one throws.
                            if (!string.IsNullOrEmpty(R["ONLY_IN_SRC_QUERY"].ToString()))
                            {
                                runModel.Only_In_Src_Query = System.Text.Encoding.UTF8.GetString((byte[])R["ONLY_IN_SRC_QUERY"]);
                            }

                            if (!string.IsNullOrEmpty(R["ONLY_IN_TARGET_QUERY"].ToString()))
                            {
                                runModel.Only_In_Target_Query = System.Text.Encoding.UTF8.GetString((byte[])R["ONLY_IN_TARGET_QUERY"]);
                            }

                            if (!string.IsNullOrEmpty(R["DATA_DIFF_QUERY"].ToString()))
                            {
                                runModel.Data_Diff_Query = System.Text.Encoding.UTF8.GetString((byte[])R["DATA_DIFF_QUERY"]);
                            }

                            if (!string.IsNullOrEmpty(R["MATCHED_DATA_QUERY"].ToString()))
                            {
                                runModel.Matched_Data_Query = System.Text.Encoding.UTF8.GetString((byte[])R["MATCHED_DATA_QUERY"]);
                            }

                            if (!string.IsNullOrEmpty(R["DUPLICATE_SOURCE_QUERY"].ToString()))
                            {
                                runModel.DuplicateQuerySource = System.Text.Encoding.UTF8.GetString((byte[])R["DUPLICATE_SOURCE_QUERY"]);
                            }

                            if (!string.IsNullOrEmpty(R["DUPLICATE_TARGET_QUERY"].ToString()))
                            {
                                runModel.DuplicateQueryTarget = System.Text.Encoding.UTF8.GetString((byte[])R["DUPLICATE_TARGET_QUERY"]);
                            }

                            // Each optional column below has its own try and a Contains check, so
                            // a missing or unreadable column is logged and the remaining columns
                            // still load.
                            try
                            {
                                if (R.Table.Columns.Contains("FILTERS_DATA") && R["FILTERS_DATA"] != DBNull.Value)
                                {
                                    runModel.TargetFiltersData = (byte[])R["FILTERS_DATA"];
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }

                            try
                            {
                                if (R.Table.Columns.Contains("BENCHMARKFILTERS_DATA") && R["BENCHMARKFILTERS_DATA"] != DBNull.Value)
                                {
                                    runModel.BenchmarkFiltersData = (byte[])R["BENCHMARKFILTERS_DATA"];
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }

                            try
                            {
                                if (R.Table.Columns.Contains("PAGE_LIST_DATA") && R["PAGE_LIST_DATA"] != DBNull.Value)
                                {
                                    runModel.TargetPageListData = (byte[])R["PAGE_LIST_DATA"];
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }

                            try
                            {
                                if (R.Table.Columns.Contains("BENCHMARK_PAGE_LIST_DATA") && R["BENCHMARK_PAGE_LIST_DATA"] != DBNull.Value)
                                {
                                    runModel.BenchmarkPageListData = (byte[])R["BENCHMARK_PAGE_LIST_DATA"];
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }

                            try
                            {
                                if (R.Table.Columns.Contains("VISUAL_LIST_DATA") && R["VISUAL_LIST_DATA"] != DBNull.Value)
                                {
                                    runModel.TargetVisualListData = (byte[])R["VISUAL_LIST_DATA"];
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }

                            try
                            {
                                if (R.Table.Columns.Contains("BENCHMARK_VISUAL_LIST_DATA") && R["BENCHMARK_VISUAL_LIST_DATA"] != DBNull.Value)
                                {
                                    runModel.BenchmarkVisualListData = (byte[])R["BENCHMARK_VISUAL_LIST_DATA"];
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }

                            // These run only when a row came back, after all of that row's byte
                            // fields have been assigned.
                            Get_Filters_Status(runModel);
                            Get_Page_Validation_Status(runModel);
                            Get_Visual_Validation_Status(runModel);
                        }
                        DB.Close(command);
                    }

                    // Reached whether or not a row was found, so Pass means the query finished
                    // without an exception, not that data exists.
                    runModel.DataLoadStatus = PBIEStatus.Pass;
                });

                var count = 0;
                // FindItem and ToList are evaluated again here rather than reused from the loop.
                // The count covers items still Running or never started (None).
                count = runHistoryCollection[0].Children.FindItem(p => p.Children).ToList().Where(r => r.DataLoadStatus == PBIEStatus.Running || r.DataLoadStatus == PBIEStatus.None).Count();

                // Polls every five seconds with no timeout, so the calling thread stays blocked
                // until the counted statuses change.
                while (count > 0)
                {
                    System.Threading.Thread.Sleep(5000);
                    count = runHistoryCollection[0].Children.FindItem(p => p.Children).ToList().Where(r => r.DataLoadStatus == PBIEStatus.Running || r.DataLoadStatus == PBIEStatus.None).Count();
                }
            }
            catch (Exception ex)
            {
                // An exception thrown by any iteration reaches here from Parallel.ForEach and
                // skips the polling loop. It is logged and not rethrown.
                Logger4Net.WriteException(ex);
            }
        }

        #endregion
    }
}
