/*
 * Persists one report test-case run, and then its sheet runs, through the INSERT_REPORT_TC_RUN
 * stored procedure. SaveTestCaseRun registers the repository database and binds the run's fields
 * to the procedure: statuses, difference counts, result blobs, comparison queries, filters,
 * parameters, properties and metadata. It then executes the procedure and reads the new run id
 * back into TcRunId. The method changes the model it saves: empty start and end times are filled
 * in, TcRunId is assigned, and each child's Parent_RunId is set. The parent insert has to finish
 * before any child is saved, because each child needs the parent's id.
 */
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Helper;
using Selvivik.Controls.Browser;
using Selvivik.Data;
using Selvivik.Entities;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Converter;
using Newtonsoft.Json;
using System.Text;

namespace Selvivik.CommonControls.Model.Report
{
    public partial class ReportRunModel : SelvivikViewModelBase
    {
        /// <summary>
        /// Assigned from the V_TC_RUN_ID procedure parameter after the insert runs, and copied into
        /// each sheet run's Parent_RunId.
        /// </summary>
        public int TcRunId { get; set; }
        /// <summary>
        /// Bound as UTF-16 bytes; a null or empty value is written as null.
        /// </summary>
        public string Disposition { get; set; }
        /// <summary>
        /// Bound as its integer enum value.
        /// </summary>
        public EStatus RunStatus { get; set; }
        public bool IgnoreDataDifferences { get; set; }
        /// <summary>
        /// Filled with DateTime.Now during the save if it is still null, and written back to this
        /// model.
        /// </summary>
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        /// <summary>
        /// Bound unchanged as V_MARKUPS_DATA, including when it is null.
        /// </summary>
        public byte[] TargetMarksData { get; set; }
        /// <summary>
        /// Serialized with XmlHelper and stored as UTF-16 bytes; if serialization throws or yields
        /// an empty string, null is stored.
        /// </summary>
        public List<TableauParameter> TargetParametersCollection { get; set; }
        /// <summary>
        /// Expected to hold a UTF-8 JSON array of TableauFilter; the exact text "[]" is treated as
        /// having no filters.
        /// </summary>
        public byte[] TargetDefaultFiltersData { get; set; }
        public int TestplanRunId { get; set; }
        /// <summary>
        /// Stored as JSON; if serialization throws, a default TestCaseProperties is serialized in
        /// its place.
        /// </summary>
        public TestCaseProperties Properties { get; set; }
        public TestCaseMetaData RunMetaData { get; set; }
        /// <summary>
        /// Set by the parent's save just before this run is saved; a top-level run keeps whatever
        /// value it was given, 0 by default.
        /// </summary>
        public int Parent_RunId { get; set; }

        /// <summary>
        /// Child runs saved after this run, each with this run's TcRunId as its parent.
        /// </summary>
        public ReportRunModelCollection SheetsModelRunCollection { get; set; }



        /// <summary>
        /// Saves one run and then, recursively, its sheet runs. Every exception is logged and
        /// rethrown to the caller. If a child save fails, the rows already
        /// written are kept.
        /// </summary>
        public static void SaveTestCaseRun(ReportRunModel runResult, BIModel model, TestPlan testPlan)
        {
            // Every step below is inside this try, so any failure not caught by an inner handler
            // is logged once at this level and rethrown.
            try
            {
                ConfigurationHelper.SetCultureSettings();
                // The database is fetched by the repository's Display_name, right after
                // AddDatabase has been given that repository.
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];

                // The using block disposes the command even when a bind or the execute throws,
                // which skips the explicit DB.Close below.
                using (var command = DB.CreateProcedure(database, "INSERT_REPORT_TC_RUN"))
                {
                    command.SetParameter("V_TP_ID", testPlan.Id);
                    command.SetParameter("V_TP_NAME", testPlan.Name);
                    // Connection id and user come from the run's own Model.BIModel; the model
                    // argument is used only to find the repository.
                    command.SetParameter("V_TC_ID", runResult.Model.TestCaseId);
                    command.SetParameter("V_TP_RUN_ID", runResult.TestplanRunId);
                    command.SetParameter("V_BI_CONN_ID", runResult.Model.BIModel.Id);
                    command.SetParameter("V_BI_USER", runResult.Model.BIModel.ActualUserName);
                    command.SetParameter("V_RUN_STATUS", (int)runResult.RunStatus);
                    command.SetParameter("V_RESULT_DATA", runResult.TargetData);
                    // Both times default to the save moment, so a run saved without timings
                    // records a duration of close to zero.
                    if (runResult.StartTime == null)
                        runResult.StartTime = DateTime.Now;
                    if (runResult.EndTime == null) runResult.EndTime = DateTime.Now;
                    command.SetParameter("V_START_TIME", runResult.StartTime);
                    command.SetParameter("V_END_TIME", runResult.EndTime);
                    command.SetParameter("V_MESSAGE", runResult.Message);
                    command.SetParameter("V_DIFFERENCES", (int)runResult.Differences);
                    command.SetParameter("V_FORMAT", runResult.Model.SelectedFormat);
                    // Run settings are encoded as UTF-16, while the comparison queries further
                    // down are encoded as UTF-8, so readers must decode each column with the
                    // matching encoding.
                    command.SetParameter("V_RUN_SETTINGS", string.IsNullOrEmpty(runResult.Model.RunSettings_Xml) ? null : System.Text.Encoding.Unicode.GetBytes(runResult.Model.RunSettings_Xml));
                    command.SetParameter("V_REPORTXML_RUN_STATUS", (int)runResult.ReportXML_RunStatus);
                    command.SetParameter("V_REPORTXML_RS_DATA", runResult.ReportXML_TargetData);
                    command.SetParameter("V_REPORTXML_DIFFERENCES", (int)runResult.ReportXML_Differences);
                    command.SetParameter("V_LOGQUERY_RUN_STATUS", (int)runResult.LogQuery_RunStatus);
                    command.SetParameter("V_LOGQUERY_RS_DATA", runResult.LogQuery_TargetData);
                    command.SetParameter("V_LOGQUERY_DIFFERENCES", (int)runResult.LogQuery_Differences);
                    command.SetParameter("V_BENCHMARK_DATA", runResult.Model.BenchmarkData);
                    command.SetParameter("V_CATALOG_BENCHMARK_DATA", runResult.Model.ReportXML_benchmarkData);
                    command.SetParameter("V_LOGICAL_BENCHMARK_DATA", runResult.Model.LogQuery_benchmarkData);
                    // The flag is read from Settings rather than from the IgnoreDataDifferences
                    // property on this class, and it is sent as the text "True" or "False".
                    command.SetParameter("V_IGNORE_DATA_DIFF", runResult.Settings.IgnoreDataDifferences.ToString());

                    // The same pattern repeats for six comparison categories: only in source, only
                    // in target, key data differences, matched values, duplicate source and
                    // duplicate target. Each one binds an integer status, a count, and a data blob
                    // that is set to null explicitly when absent.
                    command.SetParameter("V_ONLY_IN_SRC_STATUS", (int)runResult.ONLY_IN_SRC_STATUS);
                    command.SetParameter("V_ONLY_IN_SRC_CNT", runResult.ONLY_IN_SRC_Count);
                    if (runResult.ONLY_IN_SRC_Data != null)
                        command.SetParameter("V_ONLY_IN_SRC_DATA", runResult.ONLY_IN_SRC_Data);
                    else
                        command.SetParameter("V_ONLY_IN_SRC_DATA", null);

                    command.SetParameter("V_ONLY_IN_TGT_STATUS", (int)runResult.ONLY_IN_TGT_STATUS);
                    command.SetParameter("V_ONLY_IN_TGT_CNT", runResult.ONLY_IN_TGT_Count);
                    if (runResult.ONLY_IN_TGT_Data != null)
                        command.SetParameter("V_ONLY_IN_TGT_DATA", runResult.ONLY_IN_TGT_Data);
                    else
                        command.SetParameter("V_ONLY_IN_TGT_DATA", null);

                    command.SetParameter("V_DATA_DIFF_STATUS", (int)runResult.KEY_DATA_DIFF_STATUS);
                    command.SetParameter("V_DATA_DIFF_CNT", runResult.KEY_DATA_DIFF_Count);
                    if (runResult.KEY_DATA_DIFF_Data != null)
                        command.SetParameter("V_DATA_DIFF_DATA", runResult.KEY_DATA_DIFF_Data);
                    else
                        command.SetParameter("V_DATA_DIFF_DATA", null);

                    command.SetParameter("V_MATCHED_DATA_STATUS", (int)runResult.MATCHED_VAL_STATUS);
                    command.SetParameter("V_MATCHED_DATA_CNT", runResult.MATCHED_VAL_Count);
                    if (runResult.MATCHED_VAL_Data != null)
                        command.SetParameter("V_MATCHED_DATA", runResult.MATCHED_VAL_Data);
                    else
                        command.SetParameter("V_MATCHED_DATA", null);

                    command.SetParameter("V_DUPLICATE_SOURCE_STATUS", (int)runResult.DUPLICATE_SOURCE_STATUS);
                    command.SetParameter("V_DUPLICATE_SOURCE_CNT", runResult.DUPLICATE_SOURCE_CNT);
                    if (runResult.DUPLICATE_SOURCE_DATA != null)
                        command.SetParameter("V_DUPLICATE_SOURCE_DATA", runResult.DUPLICATE_SOURCE_DATA);
                    else
                        command.SetParameter("V_DUPLICATE_SOURCE_DATA", null);
                    command.SetParameter("V_DUPLICATE_TARGET_STATUS", (int)runResult.DUPLICATE_TARGET_STATUS);
                    command.SetParameter("V_DUPLICATE_TARGET_CNT", runResult.DUPLICATE_TARGET_CNT);
                    if (runResult.DUPLICATE_TARGET_DATA != null)
                        command.SetParameter("V_DUPLICATE_TARGET_DATA", runResult.DUPLICATE_TARGET_DATA);
                    else
                        command.SetParameter("V_DUPLICATE_TARGET_DATA", null);

                    // Each comparison query is stored as UTF-8 bytes; a null or empty string
                    // becomes a database null instead of an empty array.
                    if (!string.IsNullOrEmpty(runResult.Only_In_Src_Query))
                        command.SetParameter("V_ONLY_IN_SRC_QUERY", Encoding.UTF8.GetBytes(runResult.Only_In_Src_Query));
                    else
                        command.SetParameter("V_ONLY_IN_SRC_QUERY", null);

                    if (!string.IsNullOrEmpty(runResult.Only_In_Target_Query))
                        command.SetParameter("V_ONLY_IN_TARGET_QUERY", Encoding.UTF8.GetBytes(runResult.Only_In_Target_Query));
                    else
                        command.SetParameter("V_ONLY_IN_TARGET_QUERY", null);

                    if (!string.IsNullOrEmpty(runResult.Data_Diff_Query))
                        command.SetParameter("V_DATA_DIFF_QUERY", Encoding.UTF8.GetBytes(runResult.Data_Diff_Query));
                    else
                        command.SetParameter("V_DATA_DIFF_QUERY", null);

                    if (!string.IsNullOrEmpty(runResult.Matched_Data_Query))
                        command.SetParameter("V_MATCHED_DATA_QUERY", Encoding.UTF8.GetBytes(runResult.Matched_Data_Query));
                    else
                        command.SetParameter("V_MATCHED_DATA_QUERY", null);

                    if (!string.IsNullOrEmpty(runResult.DuplicateQuerySource))
                        command.SetParameter("V_DUPLICATE_SOURCE_QUERY", Encoding.UTF8.GetBytes(runResult.DuplicateQuerySource));
                    else
                        command.SetParameter("V_DUPLICATE_SOURCE_QUERY", null);

                    if (!string.IsNullOrEmpty(runResult.DuplicateQueryTarget))
                        command.SetParameter("V_DUPLICATE_TARGET_QUERY", Encoding.UTF8.GetBytes(runResult.DuplicateQueryTarget));
                    else
                        command.SetParameter("V_DUPLICATE_TARGET_QUERY", null);

                    // Empty table names are normalized to null, so the column never holds an empty
                    // string.
                    command.SetParameter("V_SOURCE_TABLE_NAME", !string.IsNullOrEmpty(runResult.Source_Table_Name) ? runResult.Source_Table_Name : null);
                    command.SetParameter("V_TARGET_TABLE_NAME", !string.IsNullOrEmpty(runResult.Target_Table_Name) ? runResult.Target_Table_Name : null);

                    // Bound as 0 on input; after execution, the procedure's value for this
                    // parameter is read back as the new run id.
                    command.SetParameter("V_TC_RUN_ID", 0);
                    command.SetParameter("V_DISPOSITION", !string.IsNullOrEmpty(runResult.Disposition) ? Encoding.Unicode.GetBytes(runResult.Disposition) : null);
                    command.SetParameter("V_MARKUPS_DATA", runResult.TargetMarksData);

                    // The default and applied filter JSON are combined into one
                    // TableauFiltersContainer object. For example, default "[]" with applied null
                    // gives a container whose two collections are both null. If any parse or
                    // serialize step throws, the raw applied-filter bytes are stored instead, so
                    // this column can hold either a container or a bare array.
                    try
                    {
                         ObservableCollection<TableauFilter> defaultFilterObservableCollection = null; 
                         ObservableCollection<TableauFilter> appliedFilterObservableCollection = null;

                        if (runResult.TargetDefaultFiltersData != null)
                        {
                            string defaultFilterString = Encoding.UTF8.GetString(runResult.TargetDefaultFiltersData);
                            // The comparison is an exact string match, so "[ ]" or an array with
                            // surrounding whitespace is deserialized into an empty collection
                            // instead of staying null.
                            if (!defaultFilterString.Equals("[]"))
                            defaultFilterObservableCollection = JsonConvert.DeserializeObject<ObservableCollection<TableauFilter>>(defaultFilterString, new FilterValueConverter());

                        }
                        if (runResult.TargetFiltersData != null)
                        {
                            string appliedFilterString = Encoding.UTF8.GetString(runResult.TargetFiltersData);
                            if (!appliedFilterString.Equals("[]"))
                            appliedFilterObservableCollection = JsonConvert.DeserializeObject<ObservableCollection<TableauFilter>>(appliedFilterString, new FilterValueConverter());
                        }

                        TableauFiltersContainer tableauFilter = new TableauFiltersContainer
                        {
                            DefaultFiltersCollection = defaultFilterObservableCollection,
                            AppliedFiltersCollection = appliedFilterObservableCollection
                        };
                        //convert to json string
                        var tableauFilterJsonString = JsonConvert.SerializeObject(tableauFilter);
                        command.SetParameter("V_FILTERS_DATA", Encoding.UTF8.GetBytes(tableauFilterJsonString));


                    }
                    catch (Exception) 
                    {
                        command.SetParameter("V_FILTERS_DATA", runResult.TargetFiltersData);
                    }


                    // Starts empty so that a swallowed serialization failure leads to null being
                    // stored.
                    string paramSquence = String.Empty;
                    try
                    {
                        paramSquence = XmlHelper.Serialize(runResult.TargetParametersCollection);
                    }
                    catch{}
                    command.SetParameter("V_PARAMS_DATA", !string.IsNullOrEmpty(paramSquence) ? Encoding.Unicode.GetBytes(paramSquence) : null);
                    command.SetParameter("V_PARENT_RUNID", runResult.Parent_RunId);

                    try
                    {
                        // A null Properties serializes to the JSON text "null" without throwing,
                        // so the default object is used only when serialization fails.
                        string propertiesJsonString = JsonConvert.SerializeObject(runResult.Properties);
                        command.SetParameter("V_PROPERTIES", propertiesJsonString);
                    }
                    catch (Exception propertiesException)
                    {
                        command.SetParameter("V_PROPERTIES", JsonConvert.SerializeObject(new TestCaseProperties()));
                        Logger4Net.WriteException(propertiesException);
                    }

                    try
                    {
                        string metaDataJsonString = JsonConvert.SerializeObject(runResult.RunMetaData);
                        command.SetParameter("V_META_DATA", metaDataJsonString);
                    }
                    catch (Exception metaDataException)
                    {
                        // The fallback is a default TestCaseMetaData serialized to JSON; the
                        // original exception is logged and not rethrown.
                        command.SetParameter("V_META_DATA", JsonConvert.SerializeObject(new TestCaseMetaData()));
                        Logger4Net.WriteException(metaDataException);
                    }


                    #region Bench Mark Data
                    // Mirrors the run-filter block, but reads the benchmark filters from the
                    // Model's DefaultFiltersData and FiltersData and falls back to the raw
                    // Model.FiltersData.
                    try
                    {
                        ObservableCollection<TableauFilter> defaultBenchmarkFilters = null;
                        ObservableCollection<TableauFilter> appliedBenchmarkFilters = null;

                        if (runResult.Model.DefaultFiltersData != null)
                        {
                            string defaultBenchmarkFilterString = Encoding.UTF8.GetString(runResult.Model.DefaultFiltersData);
                            if (!defaultBenchmarkFilterString.Equals("[]"))
                            defaultBenchmarkFilters = JsonConvert.DeserializeObject<ObservableCollection<TableauFilter>>(defaultBenchmarkFilterString, new FilterValueConverter());
                        }
                        if (runResult.Model.FiltersData != null)
                        {
                            string appliedBenchmarkFilterString = Encoding.UTF8.GetString(runResult.Model.FiltersData);
                            if (!appliedBenchmarkFilterString.Equals("[]"))
                            appliedBenchmarkFilters = JsonConvert.DeserializeObject<ObservableCollection<TableauFilter>>(appliedBenchmarkFilterString, new FilterValueConverter());
                        }

                        TableauFiltersContainer benchmarkFilter = new TableauFiltersContainer
                        {
                            DefaultFiltersCollection = defaultBenchmarkFilters,
                            AppliedFiltersCollection = appliedBenchmarkFilters
                        };
                        var tableauFilterJsonString = JsonConvert.SerializeObject(benchmarkFilter);
                        command.SetParameter("V_FILTERS_BM_DATA", Encoding.UTF8.GetBytes(tableauFilterJsonString));

                    }
                    catch (Exception) 
                    {
                        command.SetParameter("V_FILTERS_BM_DATA", runResult.Model.FiltersData);
                    }
                   
                    #endregion

   

                    // Runs only after every parameter has been bound; a failure here skips the id
                    // read and all sheet-run saves.
                    command.ExecuteNonQuery();

                    // The output value is parsed through its string form. A null value throws
                    // NullReferenceException and non-integer text throws FormatException; both
                    // reach the outer catch, so the run's children are never saved.
                    runResult.TcRunId = int.Parse(command.GetParameterValue("V_TC_RUN_ID").ToString());

                    DB.Close(command);
                }

                // Sheet runs are saved only after the parent insert has run, so each child gets
                // the parent id. The call recurses, so a sheet run's own sheets are saved the same
                // way. If SheetsModelRunCollection is null, no sheet runs are saved.
                var runsCollection = runResult.SheetsModelRunCollection;
                if (runsCollection != null)
                foreach (var run in runsCollection)
                {
                    run.Parent_RunId = runResult.TcRunId;
                    // The same model and testPlan are passed down, so every sheet run at any depth
                    // uses the same database and the same test plan id and name.
                    ReportRunModel.SaveTestCaseRun(run, model, testPlan);
                }
               
            }
            catch (Exception ex)
            {
                // Because the method recurses, a failure in a nested sheet run is logged once by
                // each enclosing call as it propagates. For example, a failing grandchild is
                // logged three times before the top-level caller sees it.
                Logger4Net.WriteException(ex);
                throw;
            }
        }
    }
}
