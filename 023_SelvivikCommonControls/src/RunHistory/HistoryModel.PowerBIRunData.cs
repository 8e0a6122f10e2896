/*
 * Loads stored run-history detail for Power BI report test plans and a list of stress test plan
 * runs from the repository database. LoadPowerBIRunTestCasesData queries each test case's stored
 * blobs in parallel and copies result and benchmark data, query texts and filter, page and visual
 * data onto its run model. It then calls the three status helpers, which read those byte arrays
 * back as JSON and raise error flags. Each run model's DataLoadStatus goes from Running to Pass as
 * it is handled, and the loader waits until no case is left in Running or None.
 * LoadStressRunHistory maps each returned run row into a StressTestRunHistory.
 */
namespace Selvivik.CommonControls.RunHistory
{
    using Selvivik.ArchitectedInterfaces;
    using Selvivik.Common;
    using Selvivik.Common.Configuration;
    using Selvivik.Common.Data;
    using Selvivik.Common.Helper;
    using Selvivik.Common.Logging;
    using Selvivik.CommonControls.Converter;
    using Selvivik.CommonControls.Model.PowerBI;
    using Selvivik.CommonControls.Model.Stress;
    using Selvivik.Data;
    using Selvivik.Entities;
    using EStatus = Selvivik.CommonControls.Model.Stress.EStatus;
    using RunStatus = Selvivik.Entities.RunStatus;
    using Newtonsoft.Json;
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;

    public partial class HistoryModel
    {
        /// <summary>
        /// Fills every run model found under the first entry of runHistoryCollection, using
        /// runHistory's plan id and run id to pick the stored blobs. It runs on the calling thread
        /// and returns only after loading ends. Any exception outside the per-column blocks is
        /// logged and swallowed, so callers get no error signal.
        /// </summary>
        private static void LoadPowerBIRunTestCasesData(BIModel model, PBITestCaseRunHistory runHistory, PBITestCaseRunModelCollection runHistoryCollection)
        {
            try
            {
                // The database is registered first so that the lookup by Display_name on the next
                // line can find it.
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                ParallelOptions parallelOptions = new ParallelOptions();
                // Allows up to 50 test cases to query the database at the same time, each with its
                // own command.
                parallelOptions.MaxDegreeOfParallelism = 50;
                int i = 0;
                // The work list is the result of FindItem with the Children selector on the first
                // collection entry's children. Only runHistoryCollection[0] is read, so an empty
                // collection throws here and the outer catch logs it.
                Parallel.ForEach(runHistoryCollection[0].Children.FindItem(p => p.Children).ToList(), parallelOptions, delegate (PBITestCaseBaseRunModel runModel, ParallelLoopState loopstate)
                {
                    // Called inside each iteration so that whatever it configures applies on the
                    // thread that runs that iteration.
                    ConfigurationHelper.SetCultureSettings();
                    i++;
                    i = i;
                    // Marks the case as in progress. The wait loop after the parallel pass polls
                    // this status.
                    runModel.DataLoadStatus = PBIEStatus.Running;
                    using (System.Data.Common.DbCommand dbCommand = DB.CreateProcedure(database, "GET_BYTEA_DATA"))
                    {
                        // The plan type and kind are fixed strings. The plan id, the test case run
                        // id and the plan run id select the stored row.
                        dbCommand.SetParameter("V_TESTPLAN_TYPE", "powerbireporttp");
                        dbCommand.SetParameter("V_TYPE", "runhistory");
                        dbCommand.SetParameter("V_TP_ID", runHistory.TP_Id);
                        dbCommand.SetParameter("V_TC_ID", runModel.Tc_RunId);
                        dbCommand.SetParameter("V_TP_RUN_ID", runHistory.Id);
                        System.Data.DataTable table = DB.CreateCachedDataSet(dbCommand, "Result").Tables[0];
                        // With no row returned, the case keeps its previous data but is still
                        // marked Pass below.
                        if (table != null && table.Rows.Count > 0)
                        {
                            System.Data.DataRow row = table.Rows[0];
                            object value = row["RESULT_DATA"];
                            if (value != DBNull.Value)
                            {
                                // The raw result bytes are kept, and a text copy is made from the
                                // same array for display.
                                runModel.TargetData = (byte[])value;

                                runModel.targetdataString = Encoding.Default.GetString((byte[])value);
                            }
                            object value2 = row["BENCHMARK_DATA"];
                            if (value2 != DBNull.Value)
                            {
                                runModel.BenchmarkData = (byte[])value2;

                                // Only the presence of benchmark bytes is checked. BenchmarkResult
                                // is then set to the stored message for that code, and the bytes
                                // themselves are not examined.
                                runModel.BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                            }
                            // A DBNull column turns into an empty string through ToString, so null
                            // query columns are skipped. A non-empty column must hold bytes for
                            // the cast to work. The same pattern repeats for the five query
                            // columns below.
                            if (!string.IsNullOrEmpty(row["ONLY_IN_SRC_QUERY"].ToString()))
                            {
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


                            #region Filters Data
                            // Each optional blob column has its own try block and column check. A
                            // result set without a column, or a failing cast, leaves that property
                            // as it was, and the other columns still load.
                            try
                            {
                                if (row.Table.Columns.Contains("FILTERS_DATA"))
                                {
                                    if (row["FILTERS_DATA"] != DBNull.Value)
                                    {
                                        runModel.TargetFiltersData = (byte[])row["FILTERS_DATA"];
                                    }
                                }
                            }
                            catch (Exception e)
                            {

                                Logger4Net.WriteException(e);
                            }
                            try
                            {
                                if (row.Table.Columns.Contains("BENCHMARKFILTERS_DATA"))
                                {
                                    if (row["BENCHMARKFILTERS_DATA"] != DBNull.Value)
                                    {
                                        runModel.BenchmarkFiltersData = (byte[])row["BENCHMARKFILTERS_DATA"];
                                    }
                                }
                            }
                            catch (Exception ex)
                            {

                                Logger4Net.WriteException(ex);
                            }
                            try
                            {
                                if (row.Table.Columns.Contains("PAGE_LIST_DATA"))
                                {
                                    if (row["PAGE_LIST_DATA"] != DBNull.Value)
                                    {
                                        runModel.TargetPageListData = (byte[])row["PAGE_LIST_DATA"];
                                    }
                                }
                            }
                            catch (Exception ex)
                            {

                                Logger4Net.WriteException(ex);
                            }
                            try
                            {
                                if (row.Table.Columns.Contains("BENCHMARK_PAGE_LIST_DATA"))
                                {
                                    if (row["BENCHMARK_PAGE_LIST_DATA"] != DBNull.Value)
                                    {
                                        runModel.BenchmarkPageListData = (byte[])row["BENCHMARK_PAGE_LIST_DATA"];
                                    }
                                }
                            }
                            catch (Exception ex)
                            {

                                Logger4Net.WriteException(ex);
                            }
                            try
                            {
                                if (row.Table.Columns.Contains("VISUAL_LIST_DATA"))
                                {
                                    if (row["VISUAL_LIST_DATA"] != DBNull.Value)
                                    {
                                        runModel.TargetVisualListData = (byte[])row["VISUAL_LIST_DATA"];
                                    }
                                }
                            }
                            catch (Exception ex)
                            {

                                Logger4Net.WriteException(ex);
                            }
                            try
                            {
                                if (row.Table.Columns.Contains("BENCHMARK_VISUAL_LIST_DATA"))
                                {
                                    if (row["BENCHMARK_VISUAL_LIST_DATA"] != DBNull.Value)
                                    {
                                        runModel.BenchmarkVisualListData = (byte[])row["BENCHMARK_VISUAL_LIST_DATA"];
                                    }
                                }
                            }
                            catch (Exception ex)
                            {

                                Logger4Net.WriteException(ex);
                            }
                            // These must run after the blob columns above are copied, because each
                            // one reads the byte arrays just set on runModel.
                            Get_Filters_Status(runModel);
                            Get_Page_Validation_Status(runModel);
                            Get_Visual_Validation_Status(runModel);
                            #endregion



                        }
                        // The command is closed inside the using block, after all the row data has
                        // been copied.
                        DB.Close(dbCommand);
                    }
                    // Reached whether or not a row was found. An exception thrown inside this
                    // delegate skips this line and leaves the status at Running.
                    runModel.DataLoadStatus = PBIEStatus.Pass;
                });
                int count = 0;


                // Counts cases still Running or not yet started (None). The list is built again
                // from the collection, so it reflects the current children.
                count = runHistoryCollection[0].Children.FindItem(p => p.Children).ToList().Where(r => r.DataLoadStatus == PBIEStatus.Running || r.DataLoadStatus == PBIEStatus.None).Count();

                // Polls every five seconds and blocks the caller until every listed case has left
                // Running and None.
                while (count > 0)
                {
                    Thread.Sleep(5000);
                    count = runHistoryCollection[0].Children.FindItem(p => p.Children).ToList().Where(r => r.DataLoadStatus == PBIEStatus.Running || r.DataLoadStatus == PBIEStatus.None).Count();
                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }



        /// <summary>
        /// Sets HasFiltersErrors when either the target or the benchmark filter list has an entry
        /// whose Status is Error. It never sets the flag to false, so an earlier true stays.
        /// </summary>
        private static void Get_Filters_Status(PBITestCaseBaseRunModel runModel)
        {
            try
            {
                ObservableCollection<PowerBIFilter> BenchmarkFilters = new ObservableCollection<PowerBIFilter>();
                ObservableCollection<PowerBIFilter> TargetFilters = new ObservableCollection<PowerBIFilter>();
                // A null or empty byte array leaves the empty collection created above in place,
                // and that collection counts zero errors.
                if (runModel.TargetFiltersData != null && runModel.TargetFiltersData.Length > 0)
                {
                    string datastring = System.Text.Encoding.UTF8.GetString(runModel.TargetFiltersData);
                    // The bytes are read as UTF-8 JSON, and PowerBIFilterValueConverter is passed
                    // for the filter value fields. A parse failure goes to the catch below and
                    // leaves the flag unchanged.
                    TargetFilters = JsonConvert.DeserializeObject<ObservableCollection<PowerBIFilter>>(datastring, new PowerBIFilterValueConverter());

                }
                if (runModel.BenchmarkFiltersData != null && runModel.BenchmarkFiltersData.Length > 0)
                {
                    string datastring = System.Text.Encoding.UTF8.GetString(runModel.BenchmarkFiltersData);
                    BenchmarkFilters = JsonConvert.DeserializeObject<ObservableCollection<PowerBIFilter>>(datastring, new PowerBIFilterValueConverter());


                }

                int BenchmarkFiltersCount = BenchmarkFilters.Where(f => f.Status == RunStatus.Error).Count();
                int TargetFiltersCount = TargetFilters.Where(f => f.Status == RunStatus.Error).Count();
                // One error on either side is enough. For example, a benchmark count of 0 and a
                // target count of 2 still sets the flag.
                if (BenchmarkFiltersCount > 0 || TargetFiltersCount > 0)
                {
                    runModel.HasFiltersErrors = true;
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
        }

        /// <summary>
        /// Works the same way as Get_Filters_Status, but for page lists and with no custom
        /// converter. It sets HasPageValidationErrors when any page in either list has Status
        /// Error.
        /// </summary>
        private static void Get_Page_Validation_Status(PBITestCaseBaseRunModel runModel)
        {
            try
            {
                ObservableCollection<PageValidation> BenchmarkPageValidation = new ObservableCollection<PageValidation>();
                ObservableCollection<PageValidation> TargetPageValidation = new ObservableCollection<PageValidation>();
                // Missing or zero-length page data counts as zero errors for that side.
                if (runModel.TargetPageListData != null && runModel.TargetPageListData.Length > 0)
                {
                    string datastring = System.Text.Encoding.UTF8.GetString(runModel.TargetPageListData);
                    TargetPageValidation = JsonConvert.DeserializeObject<ObservableCollection<PageValidation>>(datastring);
                }
                if (runModel.BenchmarkPageListData != null && runModel.BenchmarkPageListData.Length > 0)
                {
                    string datastring = System.Text.Encoding.UTF8.GetString(runModel.BenchmarkPageListData);
                    BenchmarkPageValidation = JsonConvert.DeserializeObject<ObservableCollection<PageValidation>>(datastring);
                }

                int BenchmarkPageValidationCount = BenchmarkPageValidation.Where(f => f.Status == RunStatus.Error).Count();
                int TargetPageValidationCount = TargetPageValidation.Where(f => f.Status == RunStatus.Error).Count();
                // The flag is only ever raised here, and a run model with no page errors keeps its
                // earlier value.
                if (BenchmarkPageValidationCount > 0 || TargetPageValidationCount > 0)
                {
                    runModel.HasPageValidationErrors = true;
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
        }

        /// <summary>
        /// Works the same way for visual lists. It sets HasVisualValidationErrors when any visual
        /// in either the target or the benchmark list has Status Error.
        /// </summary>
        private static void Get_Visual_Validation_Status(PBITestCaseBaseRunModel runModel)
        {
            try
            {
                ObservableCollection<VisualValidation> BenchmarkVisualValidation = new ObservableCollection<VisualValidation>();
                ObservableCollection<VisualValidation> TargetVisualValidation = new ObservableCollection<VisualValidation>();
                // The target and benchmark blobs are parsed on their own. Either can be absent,
                // and then it adds nothing to the error count.
                if (runModel.TargetVisualListData != null && runModel.TargetVisualListData.Length > 0)
                {
                    string datastring = System.Text.Encoding.UTF8.GetString(runModel.TargetVisualListData);
                    TargetVisualValidation = JsonConvert.DeserializeObject<ObservableCollection<VisualValidation>>(datastring);

                }
                if (runModel.BenchmarkVisualListData != null && runModel.BenchmarkVisualListData.Length > 0)
                {
                    string datastring = System.Text.Encoding.UTF8.GetString(runModel.BenchmarkVisualListData);
                    BenchmarkVisualValidation = JsonConvert.DeserializeObject<ObservableCollection<VisualValidation>>(datastring);
                }

                int BenchmarkVisualValidationCount = BenchmarkVisualValidation.Where(f => f.Status == RunStatus.Error).Count();
                int TargetVisualValidationCount = TargetVisualValidation.Where(f => f.Status == RunStatus.Error).Count();
                // As with pages, a true value is set only here, and the catch keeps the existing
                // value if parsing fails.
                if (BenchmarkVisualValidationCount > 0 || TargetVisualValidationCount > 0)
                {
                    runModel.HasVisualValidationErrors = true;
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
        }

        /// <summary>
        /// Returns one StressTestRunHistory per row that GET_T_TESTPLAN_RUN returns for the plan
        /// id, in row order. Unlike the Power BI loader, it has no try/catch, so database and parse
        /// errors reach the caller.
        /// </summary>
        public StressTestRunHistoryCollection LoadStressRunHistory(TestPlan testPlan, BIModel model)
        {
            StressTestRunHistoryCollection stressTestRunHistoryCollection = new StressTestRunHistoryCollection();

            // The database is registered so that the lookup by display name on the next line finds
            // it.
            DBManager.AddDatabase(model.Repository);
            Database database = DBManager.Databases[model.Repository.Display_name];
            using (System.Data.Common.DbCommand dbCommand = DB.CreateProcedure(database, "GET_T_TESTPLAN_RUN"))
            {
                dbCommand.SetParameter("V_TP_ID", testPlan.Id);
                System.Data.DataTable table = DB.CreateCachedDataSet(dbCommand, "Result").Tables[0];
                // A null table gives an empty collection. A table with no rows gives the same
                // result through the loop.
                if (table != null)
                {
                    foreach (System.Data.DataRow row in table.Rows)
                    {
                        StressTestRunHistory test = new StressTestRunHistory();
                        // Numeric columns are parsed from their string form. A DBNull value
                        // becomes an empty string, and int.Parse then throws a FormatException.
                        test.Id = int.Parse(row["TP_RUN_ID"].ToString());
                        test.TP_Id = int.Parse(row["TP_ID"].ToString());
                        test.TP_Name = row["TP_NAME"].ToString();
                        // The stored run time is converted to DateTime first and then formatted
                        // through TreeModelData's ParseRequestDate.
                        test.Time = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(row["TP_RUNTIME"]));
                        test.RunType = int.Parse(row["TP_TYPE"].ToString());
                        test.Total = int.Parse(row["TOTAL_TC"].ToString());
                        test.Success = int.Parse(row["SUCCESS_TC"].ToString());
                        test.Failed = int.Parse(row["FAILED_TC"].ToString());
                        // The integer status code is cast to the Stress model EStatus alias
                        // without a range check, so an unknown code becomes an unnamed enum value.
                        test.Status = (EStatus)int.Parse(row["STATUS"].ToString());
                        stressTestRunHistoryCollection.Add(test);
                    }
                }
                // The command is closed before the using block disposes it.
                DB.Close(dbCommand);
            }
            return stressTestRunHistoryCollection;
        }
    }
}
