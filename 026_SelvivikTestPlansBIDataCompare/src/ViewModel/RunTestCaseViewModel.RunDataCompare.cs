/*
 * Runs one data-compare test case and records its status, message, timings, counts and result data
 * on the DataCompareRunModel passed in. When the model's DefaultFormat is DATA, it pulls source
 * and target rows into DataTables and loads both into compare tables in the current workschema. It
 * then builds compare queries for that database type and runs them to count rows found only in
 * source, only in target, differing, matched and duplicated. For Report cases in other formats it
 * fetches both report files as bytes and compares them through DataCompareLib. The finally block
 * stamps timings, releases browsers and clears the busy state on every path, including early
 * returns.
 */
using Selvivik.Common;
using System;
using System.Text;
using Selvivik.Entities;
using Selvivik.Lib;
using System.Data;
using Selvivik.Data;
using Selvivik.Common.Events;
using Selvivik.Common.Behaviors;
using System.IO;
using System.Linq;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.CommonControls.Model;
using Selvivik.Data.Helper;
using Selvivik.Common.Configuration;
using Selvivik.Common.Logging;
using System.Diagnostics.Eventing.Reader;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    /// <summary>
    /// This is a ViewModel Class - A modification of the Model class for compatibility with XAML.
    /// </summary>
    public partial class RunTestCaseViewModel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// Does not throw for failures inside the run: both catch blocks turn exceptions into an
        /// Error status plus the exception text appended to Message. Callers read the outcome from
        /// run_model after the task completes. If DefaultFormat is not DATA and TC_Type is not
        /// Report, no branch inside the try sets a status, so RunStatus keeps the Running value set
        /// below.
        /// </summary>
        public async System.Threading.Tasks.Task RunDC(DataCompareRunModel run_model)
        {
            // The view model's Settings are attached to the model first so the compare steps that
            // read run_model.Model see the same settings this method reads. StartTime is taken
            // here, before any extraction, so RunDuration in the finally block covers the whole
            // run.
            run_model.Model.Settings = Settings;
            run_model.StartTime = DateTime.Now;
            run_model.RunStatus = EStatus.Running;

            // A positive ReportRowsCount from Settings caps the rows read back from cached data
            // and from ExecuteQuery. Zero or a negative value falls back to the MaxRowsCount
            // config entry.
            int rows_count = Settings.ReportRowsCount;

            if (rows_count <= 0)
            {
                // int.TryParse writes 0 into rows_count when the config text is not a valid
                // integer, so an unparsable entry yields a cap of 0, not the earlier Settings
                // value.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out rows_count);
            }
            try
            {
                // The outer try wraps this log call and the inner try, so an exception from either
                // lands in one of the two catch blocks. Both catch blocks set Error and append the
                // message.
                Logger4Net.Write(LogLevel.Info, "Run started for Report: " + run_model.Model.Source_Name + "---" + run_model.Model.Target_Name);
                try
                {
                    // Each phase updates the busy indicator text and raises the busy-cursor event
                    // for the current test plan. This lets listeners keyed on the plan show the
                    // same busy state as this view model.
                    Is_BusyModel.SetBusyIndicator(true, "Loading..");
                    Selvivik.Entities.TestPlan tp = this.Test_Plan;
                    EventsHandler.RaiseOnBusyCursorChanged(tp, new CommonEventArgs() { Data = this.Test_Plan, IsBusy = true });

                    // Culture settings are applied before any extraction, so any culture-dependent
                    // formatting done afterwards, such as when tables are written to CSV, uses
                    // them.
                    Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();

                    // The comparison is case-insensitive because of ToUpper: "data", "Data" and
                    // "DATA" all take the tabular path. Any other format value falls through to
                    // the file-compare branch, and that branch runs only for Report cases.
                    if (run_model.Model.DefaultFormat.ToUpper().Equals("DATA"))
                    {
                        Is_BusyModel.SetBusyIndicator(true, "Extracting Data..");
                        Selvivik.Entities.TestPlan tp1 = this.Test_Plan;
                        EventsHandler.RaiseOnBusyCursorChanged(tp1, new CommonEventArgs() { Data = this.Test_Plan, IsBusy = true });
                        // Each test plan and test case gets its own copy of the SQLite database.
                        // For plan 7 and case 12 the copy is SelvivikSQLLite7_12.db. An existing
                        // copy is reused and never overwritten. If the base file is missing, no
                        // copy is made.
                        string file = Path.Combine(ConfigurationHelper.AppDirectory, "Database", "SelvivikSQLLite.db").ToString();
                        if (File.Exists(file))
                        {
                            // The copy is named from run_model.Test_Plan.Id and
                            // run_model.TestCaseId, the same pair used for the table names below.
                            string file1 = Path.Combine(ConfigurationHelper.AppDirectory, "Database", "SelvivikSQLLite" + run_model.Test_Plan.Id + "_" + run_model.TestCaseId + ".db").ToString();
                            if (!File.Exists(file1))
                            {
                                File.Copy(file, file1);
                            }
                        }
                        // The main table names follow the pattern T_{plan}_{case}_SRC_M and
                        // T_{plan}_{case}_TRG_M. For plan 7 and case 12 they are T_7_12_SRC_M and
                        // T_7_12_TRG_M. The "_M" ending is trimmed and restored again around query
                        // generation further down.
                        run_model.Model.Source_Table_Name = "T_" + run_model.Test_Plan.Id + "_" + run_model.TestCaseId + "_SRC_M";
                        run_model.Model.Target_Table_Name = "T_" + run_model.Test_Plan.Id + "_" + run_model.TestCaseId + "_TRG_M";

                        // An empty or null Source_Columns string leaves an empty collection, so
                        // source_columns ends up with Count 0 and the run stops at the mapping
                        // check below.
                        MappingColumnCollection source_mapped_cols = new MappingColumnCollection();
                        if (!string.IsNullOrEmpty(run_model.Model.Source_Columns))
                        {
                            source_mapped_cols = new MappingColumnCollection(Selvivik.Common.Helper.XmlHelper.Deserialize<MappingColumnCollection>(run_model.Model.Source_Columns));
                        }
                        MappingColumnCollection source_mapped = new MappingColumnCollection(source_mapped_cols.Where(r => r.Is_Mapped));
                        MappingColumnCollection source_join = new MappingColumnCollection(source_mapped_cols.Where(r => r.Is_Join));
                        // source_columns keeps each column flagged as join, mapped or both; a
                        // column with both flags appears once because this is a filter, not a
                        // concatenation.
                        MappingColumnCollection source_columns = new MappingColumnCollection(source_mapped_cols.Where(r => r.Is_Join || r.Is_Mapped));

                        MappingColumnCollection target_mapped_cols = new MappingColumnCollection();
                        if (!string.IsNullOrEmpty(run_model.Model.Target_Columns))
                        {
                            // Target columns are deserialized from XML exactly as the source side
                            // is.
                            target_mapped_cols = new MappingColumnCollection(Selvivik.Common.Helper.XmlHelper.Deserialize<MappingColumnCollection>(run_model.Model.Target_Columns));
                        }
                        MappingColumnCollection target_mapped = new MappingColumnCollection(target_mapped_cols.Where(r => r.Is_Mapped));
                        MappingColumnCollection target_join = new MappingColumnCollection(target_mapped_cols.Where(r => r.Is_Join));
                        MappingColumnCollection target_columns = new MappingColumnCollection(target_mapped_cols.Where(r => r.Is_Join || r.Is_Mapped));

                        // Both sides need at least one join or mapped column. If either list is
                        // empty, the else branch at the end sets Error with a mapping message and
                        // returns before any extraction.
                        if (source_columns.Count > 0 && target_columns.Count > 0)
                        {
                            // These start as empty tables with no columns. A side that is never
                            // filled keeps zero columns, which the empty-data checks treat as no
                            // data.
                            DataTable src_data_Table = new DataTable();
                            DataTable trg_data_Table = new DataTable();

                            // Report cases extract both sides through RunReportData. Query and
                            // FileQuery cases use a report for the source and RunQuery for the
                            // target.
                            if (run_model.Model.TC_Type == DataCompareTypes.Report)
                            {
                                run_model.Source_Extract_startTime = DateTime.Now;

                                // A null list means the extraction itself returned nothing and
                                // always gives Error. A list whose first item is missing or has no
                                // columns gives Warning or Error depending on the
                                // EmptyDataAsWarning config entry, as checked just below.
                                var lstSrc = await RunReportData(run_model.Model, "SOURCE_REPORT");
                                if (lstSrc != null)
                                {
                                    // FirstOrDefault returns null for an empty list. The cast of
                                    // null to DataTable succeeds, so an empty list reaches the
                                    // next check as a null table rather than throwing.
                                    src_data_Table = (DataTable)lstSrc.FirstOrDefault();
                                }
                                else
                                {
                                    run_model.Message += "No Data Returned for Source Report." + run_model.Model.Message;
                                    run_model.RunStatus = EStatus.Error;
                                    return;
                                }

                                // && binds tighter than ||, so this reads as "null, or not null
                                // and without columns". A table that has columns but zero rows
                                // passes and goes on to be compared.
                                if (src_data_Table == null || src_data_Table != null && src_data_Table.Columns.Count <= 0)
                                {
                                    run_model.Message += "No Data Returned for Source Report." + run_model.Model.Message;
                                    bool isWarning = false;
                                    // bool.TryParse gives false for a value that is not "true" or
                                    // "false" (any casing), so only an explicit true turns empty
                                    // data into a Warning. Either way the method returns here and
                                    // the finally block still runs.
                                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["EmptyDataAsWarning"].ToString(), out isWarning);
                                    if (isWarning)
                                    {
                                        run_model.RunStatus = EStatus.Warning;
                                    }
                                    else
                                    {
                                        run_model.RunStatus = EStatus.Error;
                                    }

                                    return;

                                }
                                // The table is stored twice on the model: as UTF-8 CSV bytes in
                                // Source_Data and as the DataTable itself. The end timestamp is
                                // taken after CSV generation, so CSV time counts as extraction
                                // time.
                                run_model.Model.Source_Data = Encoding.UTF8.GetBytes(DataCompareLib.Instance.GenerateCSV(src_data_Table));
                                run_model.Model.Source_DataTable = src_data_Table;
                                run_model.Source_extract_EndTime = DateTime.Now;
                                run_model.Target_Extract_startTime = DateTime.Now;

                                // The target report is fetched only after the source has passed
                                // its checks, so a failed source never starts the target
                                // extraction.
                                var lstTrg = await RunReportData(run_model.Model, "TARGET_REPORT");
                                if (lstTrg != null)
                                {
                                    trg_data_Table = (DataTable)lstTrg.FirstOrDefault();
                                }
                                else
                                {
                                    run_model.Message += "No Data Returned for Target Report." + run_model.Model.Message;
                                    run_model.RunStatus = EStatus.Error;
                                    return;
                                }
                                if (trg_data_Table == null || trg_data_Table != null && trg_data_Table.Columns.Count <= 0)
                                {
                                    run_model.Message += "No Data Returned for Target Report/Query." + run_model.Model.Message;
                                    bool isWarning = false;
                                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["EmptyDataAsWarning"].ToString(), out isWarning);
                                    if (isWarning)
                                    {
                                        run_model.RunStatus = EStatus.Warning;
                                    }
                                    else
                                    {
                                        run_model.RunStatus = EStatus.Error;
                                    }

                                    return;
                                }

                                run_model.Target_extract_EndTime = DateTime.Now;
                                // Here the end timestamp is taken before the CSV bytes are built,
                                // unlike the source side, so target CSV time is not counted as
                                // extraction.
                                run_model.Model.Target_Data = Encoding.UTF8.GetBytes(DataCompareLib.Instance.GenerateCSV(trg_data_Table));
                                run_model.Model.Target_DataTable = trg_data_Table;
                            }
                            else if (run_model.Model.TC_Type == DataCompareTypes.Query || run_model.Model.TC_Type == DataCompareTypes.FileQuery)
                            {
                                // Query and FileQuery cases still extract the source with
                                // RunReportData under "SOURCE_REPORT". There is no separate
                                // null-list branch here; the table check below handles the empty
                                // cases.
                                run_model.Source_Extract_startTime = DateTime.Now;

                                var lstSrc = await RunReportData(run_model.Model, "SOURCE_REPORT");
                                src_data_Table = (DataTable)lstSrc.FirstOrDefault();
                                if (src_data_Table == null || src_data_Table != null && src_data_Table.Columns.Count <= 0)
                                {
                                    run_model.Message += "No Data Returned for Source Report" + run_model.Model.Message;
                                    bool isWarning = false;
                                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["EmptyDataAsWarning"].ToString(), out isWarning);
                                    if (isWarning)
                                    {
                                        run_model.RunStatus = EStatus.Warning;
                                    }
                                    else
                                    {
                                        run_model.RunStatus = EStatus.Error;
                                    }

                                    return;
                                }
                                run_model.Source_extract_EndTime = DateTime.Now;
                                run_model.Model.Source_Data = Encoding.UTF8.GetBytes(DataCompareLib.Instance.GenerateCSV(src_data_Table));
                                run_model.Model.Source_DataTable = src_data_Table;
                                run_model.Target_Extract_startTime = DateTime.Now;
                                bool query_run_always = false;
                                // The target query runs again when ReRunReportsForDCTPTest parses
                                // as true or when no target bytes are stored yet. Otherwise the
                                // stored Target_Data is reused. For example, with the flag false
                                // and 2,000 bytes already in Target_Data, RunQuery is skipped.
                                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["ReRunReportsForDCTPTest"].ToString(), out query_run_always);
                                if (query_run_always || run_model.Model.Target_Data == null || run_model.Model.Target_Data.Length <= 0)
                                {
                                    run_model.Target_Extract_startTime = DateTime.Now;
                                    // RunQuery is called synchronously; its result replaces the
                                    // empty placeholder table and goes through the same
                                    // warning-or-error check as the source.
                                    trg_data_Table = RunQuery(run_model.Model, "TARGET_QUERY");
                                    if (trg_data_Table == null || trg_data_Table != null && trg_data_Table.Columns.Count <= 0)
                                    {
                                        run_model.Message += "No Data Returned for Target Report/Query" + run_model.Model.Message;
                                        bool isWarning = false;
                                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["EmptyDataAsWarning"].ToString(), out isWarning);
                                        if (isWarning)
                                        {
                                            run_model.RunStatus = EStatus.Warning;
                                        }
                                        else
                                        {
                                            run_model.RunStatus = EStatus.Error;
                                        }

                                        return;
                                    }
                                    run_model.Target_extract_EndTime = DateTime.Now;
                                    run_model.Model.Target_Data = Encoding.UTF8.GetBytes(DataCompareLib.Instance.GenerateCSV(trg_data_Table));
                                }
                                else if (run_model.Model.Target_Data != null)
                                {
                                    try
                                    {
                                        // Cached target bytes are parsed as CSV with the
                                        // rows_count cap, so at most that many rows feed the
                                        // compare when cached data is reused. If parsing throws,
                                        // the exception is only logged and trg_data_Table stays
                                        // the empty placeholder with no columns.
                                        trg_data_Table = ByteDataHelper.ReadToDataTable(run_model.Model.Target_Data, rows_count, true, false, ".csv");
                                    }
                                    catch (Exception ex)
                                    {
                                        Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                                    }
                                }

                            }
                            // Set on every tabular path, so a Report case gets this timestamp a
                            // second time, after the one taken right after the target report.
                            run_model.Target_extract_EndTime = DateTime.Now;
                            string src_link_expr = string.Empty;
                            string trg_link_expr = string.Empty;
                            // The current workschema is read once here. Its DBType_Connection
                            // later picks both the create-table SQL form and the query generator.
                            Repository repo = TreeModelData.Instance.CurrentWorkschema;
                            MappingColumnCollection sourcecolumns_model = new MappingColumnCollection();
                            MappingColumnCollection targetcolumns_model = new MappingColumnCollection();
                            // Each side's column model holds a single item: the model's
                            // column-mapping entry for that side. These one-item collections are
                            // what CreateMainTable receives below.
                            sourcecolumns_model.Add(run_model.Model.Source_ColumnMapping_Col);
                            targetcolumns_model.Add(run_model.Model.Target_ColumnMapping_Col);
                            var src_col_names = src_data_Table.Columns.Cast<DataColumn>().Select(x => x.ColumnName).ToList();
                            var trg_col_names = trg_data_Table.Columns.Cast<DataColumn>().Select(x => x.ColumnName).ToList();
                            // The rows' columns take the names the sides' column lists give them, the names the main
                            // tables are made with.
                            SideData.NameAsMapped(src_data_Table, sourcecolumns_model);
                            SideData.NameAsMapped(trg_data_Table, targetcolumns_model);

                            // Target_DataTable is assigned once through the application dispatcher
                            // and once directly on the current thread. Both the dispatched action
                            // and the run model end up holding the same table instance.
                            ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    run_model.Model.Target_DataTable = trg_data_Table;
                                });
                            run_model.Model.Target_DataTable = trg_data_Table;

                            // Loading starts here: main tables are created from the column models,
                            // then the compare tables are rebuilt from the query builders.
                            Is_BusyModel.SetBusyIndicator(true, "Dumping Data..");
                            Selvivik.Entities.TestPlan tp3 = this.Test_Plan;
                            EventsHandler.RaiseOnBusyCursorChanged(tp3, new CommonEventArgs() { Data = this.Test_Plan, IsBusy = true });
                            run_model.Source_Load_startTime = DateTime.Now;
                            // The target main table is created as TargetReport for Report cases
                            // and TargetQuery for Query and FileQuery cases; the source side is
                            // always SourceReport.
                            DataCompareLib.Instance.CreateMainTable(run_model.Model, sourcecolumns_model, run_model.Model.Source_Table_Name, DataCompareModelType.SourceReport, run_model.Model.TestCaseId, Test_Plan.Id);
                            DataCompareLib.Instance.CreateMainTable(run_model.Model, targetcolumns_model, run_model.Model.Target_Table_Name, (run_model.Model.TC_Type == DataCompareTypes.Report) ? DataCompareModelType.TargetReport : DataCompareModelType.TargetQuery, run_model.Model.TestCaseId, Test_Plan.Id);
                            // The compare tables use the main names passed through
                            // RemoveTrailingText with "_M", for example T_7_12_SRC_M becomes
                            // T_7_12_SRC. These are the names dropped, created and later purged.
                            string src_Table_Name = run_model.Model.Source_Table_Name.RemoveTrailingText("_M");
                            string trg_Table_Name = run_model.Model.Target_Table_Name.RemoveTrailingText("_M");
                            // DropTable runs before the create statements so a table left by an
                            // earlier run of the same plan and case does not remain. Any
                            // exception, such as for a table that does not exist, is swallowed and
                            // the run continues.
                            try
                            {
                                DataCompareLib.Instance.DropTable(src_Table_Name, TreeModelData.Instance.CurrentWorkschema, run_model.Model.TestCaseId, this.Test_Plan.Id);
                                DataCompareLib.Instance.DropTable(trg_Table_Name, TreeModelData.Instance.CurrentWorkschema, run_model.Model.TestCaseId, this.Test_Plan.Id);
                            }
                            catch
                            {
                            }

                            // Only three connection types are handled. For any other type both
                            // statements stay empty strings when passed to CreateTable.
                            string src_table_sql = string.Empty;
                            string trg_table_sql = string.Empty;

                            if (repo.DBType_Connection == SupportedDBType_Connection.My_SQL)
                            {
                                // String.Replace is case-sensitive and changes each "FROM" in the
                                // builder text. For example, "SELECT a, b FROM src" becomes
                                // "SELECT a, b  INTO T_7_12_SRC FROM  src".
                                src_table_sql = run_model.Model.Source_Query_Builder.Replace("FROM", " INTO " + src_Table_Name + " FROM ");
                                trg_table_sql = run_model.Model.Target_Query_Builder.Replace("FROM", " INTO " + trg_Table_Name + " FROM ");
                            }
                            else if (repo.DBType_Connection == SupportedDBType_Connection.PostgreSql)
                            {
                                // PostgreSql and REDSHIFT both wrap the builder query in CREATE
                                // TABLE ... AS (...), so the new table takes its columns from the
                                // select list.
                                src_table_sql = "CREATE TABLE " + src_Table_Name + " AS (" + run_model.Model.Source_Query_Builder + ")";
                                trg_table_sql = "CREATE TABLE " + trg_Table_Name + " AS (" + run_model.Model.Target_Query_Builder + ")";
                            }
                            else if (repo.DBType_Connection == SupportedDBType_Connection.REDSHIFT)
                            {
                                src_table_sql = "CREATE TABLE " + src_Table_Name + " AS (" + run_model.Model.Source_Query_Builder + ")";
                                trg_table_sql = "CREATE TABLE " + trg_Table_Name + " AS (" + run_model.Model.Target_Query_Builder + ")";
                            }


                            // The timestamps split loading per side: the source load ends when the
                            // source CreateTable returns, and the target load timing covers only
                            // the target statement.
                            DataCompareLib.Instance.CreateTable(src_table_sql, TreeModelData.Instance.CurrentWorkschema, run_model.Model.TestCaseId, this.Test_Plan.Id);
                            run_model.Source_Load_EndTime = DateTime.Now;
                            run_model.Target_Load_startTime = DateTime.Now;
                            DataCompareLib.Instance.CreateTable(trg_table_sql, TreeModelData.Instance.CurrentWorkschema, run_model.Model.TestCaseId, this.Test_Plan.Id);
                            run_model.Target_Load_EndTime = DateTime.Now;

                            // Copies of the join-and-mapped column lists are passed to the query
                            // generator, so the generators receive these copies rather than
                            // source_columns and target_columns themselves.
                            MappingColumnCollection model_source_columns = new MappingColumnCollection(source_columns);
                            MappingColumnCollection model_target_columns = new MappingColumnCollection(target_columns);
                            run_model.DataCompare_startTime = DateTime.Now;
                            Is_BusyModel.SetBusyIndicator(true, "Generating Queries..");
                            Selvivik.Entities.TestPlan tp4 = this.Test_Plan;
                            EventsHandler.RaiseOnBusyCursorChanged(tp4, new CommonEventArgs() { Data = this.Test_Plan, IsBusy = true });

                            string src_raw_name = run_model.Model.Source_Table_Name;
                            string trg_raw_name = run_model.Model.Target_Table_Name;

                            //NOTE: The query generators will use the Model.Table_Name as just table name and pick the schema/workbook info from repository
                            // so for HANA, we should not supply master schema prefix in the table name or will end up with two times schema in table name, so remove _M suffix when generating queries

                            if (src_raw_name.EndsWith("_M"))
                            {
                                // LastIndexOf finds the final "_M". For "T_7_12_SRC_M" that is
                                // index 10, so Substring(0, 10) gives "T_7_12_SRC", the same name
                                // the compare table was created with.
                                run_model.Model.Source_Table_Name = src_raw_name.Substring(0, src_raw_name.LastIndexOf("_M"));
                            }
                            if (trg_raw_name.EndsWith("_M"))
                            {
                                run_model.Model.Target_Table_Name = trg_raw_name.Substring(0, trg_raw_name.LastIndexOf("_M"));
                            }

                            // The factory picks a query generator for the workschema's connection
                            // type, matching the dialect used to build the tables above.
                            DataCompareQueryFactory dataCompareQueryFactory = new DataCompareQueryFactory();
                            ICompareQueryGenerator dqg = dataCompareQueryFactory.GetCompareQueryGenerator(repo.DBType_Connection);

                            // Duplicate queries are generated and counted first because their
                            // result is passed to GenerateQueries as the containsDuplicates
                            // argument.
                            Queries dqc = dqg.GenerateDuplicateQueries(run_model.Model, model_source_columns, model_target_columns);
                            bool containsDuplicates = GetDuplicateCount(run_model, dqc);
                            Queries dc = dqg.GenerateQueries(run_model.Model, model_source_columns, model_target_columns, containsDuplicates);
                            // When duplicates were found, the duplicate queries from the first
                            // pass are copied onto the main query set, so the duplicate queries
                            // run later come from dqc.
                            if (containsDuplicates)
                            {
                                dc.DuplicateQuerySource = dqc.DuplicateQuerySource;
                                dc.DuplicateQueryTarget = dqc.DuplicateQueryTarget;
                            }

                            // The "_M" names are restored right after generation, so the model
                            // again holds the main table names that CreateMainTable was given.
                            run_model.Model.Source_Table_Name = "T_" + run_model.Test_Plan.Id + "_" + run_model.TestCaseId + "_SRC_M";
                            run_model.Model.Target_Table_Name = "T_" + run_model.Test_Plan.Id + "_" + run_model.TestCaseId + "_TRG_M";

                            // The generated SQL is kept on the model next to the results. IsDirty
                            // is set so the changed model is marked as modified.
                            run_model.Model.Only_In_Src_Query = dc.OnlyAQuery;
                            run_model.Model.Only_In_Target_Query = dc.OnlyBQuery;
                            run_model.Model.Data_Diff_Query = dc.DifferenceQuery;
                            run_model.Model.Matched_Data_Query = dc.MatchedQuery;
                            run_model.Model.DuplicateQuerySource = dc.DuplicateQuerySource;
                            run_model.Model.DuplicateQueryTarget = dc.DuplicateQueryTarget;
                            run_model.DataCompare_EndTime = DateTime.Now;
                            run_model.Model.IsDirty = true;
                            Is_BusyModel.SetBusyIndicator(true, "Generating Differences..");
                            Selvivik.Entities.TestPlan tp5 = this.Test_Plan;
                            EventsHandler.RaiseOnBusyCursorChanged(tp5, new CommonEventArgs() { Data = this.Test_Plan, IsBusy = true });
                            int only_in_src_cnt = 0;
                            int only_in_trg_cnt = 0;
                            int data_diff_cnt = 0;
                            int matched_val_cnt = 0;
                            int duplicate_src_cnt = 0;
                            int duplicate_trg_cnt = 0;
                            // Each ExecuteQuery call gets the rows_count cap and writes its count
                            // through the ref argument into a local counter. The counters are
                            // copied onto run_model only after all queries have run.
                            run_model.ONLY_IN_SRC_Data = ExecuteQuery(repo, run_model.Model.Only_In_Src_Query, rows_count, ref only_in_src_cnt);
                            run_model.ONLY_IN_TGT_Data = ExecuteQuery(repo, run_model.Model.Only_In_Target_Query, rows_count, ref only_in_trg_cnt);
                            run_model.DUPLICATE_SOURCE_DATA = ExecuteQuery(repo, run_model.Model.DuplicateQuerySource, rows_count, ref duplicate_src_cnt);
                            run_model.DUPLICATE_TARGET_DATA = ExecuteQuery(repo, run_model.Model.DuplicateQueryTarget, rows_count, ref duplicate_trg_cnt);
                            run_model.MATCHED_VAL_Data = ExecuteQuery(repo, run_model.Model.Matched_Data_Query, rows_count, ref matched_val_cnt);

                            // The difference query runs only when both duplicate counts currently
                            // on run_model are zero and the query text is not empty. Otherwise the
                            // difference data is an empty string and data_diff_cnt stays 0.
                            if (run_model.DUPLICATE_SOURCE_CNT == 0 && run_model.DUPLICATE_TARGET_CNT == 0 && !string.IsNullOrEmpty(run_model.Model.Data_Diff_Query))
                            {
                                run_model.KEY_DATA_DIFF_Data = ExecuteQuery(repo, run_model.Model.Data_Diff_Query, rows_count, ref data_diff_cnt);
                            }
                            else
                            {
                                run_model.KEY_DATA_DIFF_Data = "";
                            }
                            run_model.ONLY_IN_SRC_Count = only_in_src_cnt;
                            run_model.ONLY_IN_TGT_Count = only_in_trg_cnt;
                            run_model.KEY_DATA_DIFF_Count = data_diff_cnt;
                            run_model.MATCHED_VAL_Count = matched_val_cnt;
                            run_model.DUPLICATE_SOURCE_CNT = duplicate_src_cnt;
                            run_model.DUPLICATE_TARGET_CNT = duplicate_trg_cnt;
                            // Any row only in source, only in target or differing gives Fail. For
                            // example, counts 0, 3 and 0 sum to 3, which gives Fail. Duplicate
                            // counts are not part of this sum.
                            if ((run_model.ONLY_IN_SRC_Count + run_model.ONLY_IN_TGT_Count + run_model.KEY_DATA_DIFF_Count) > 0)
                            {
                                run_model.RunStatus = EStatus.Fail;
                            }
                            else
                            {
                                // With no differences, a case where either side has rows still
                                // fails if nothing matched, for example 5 source rows and 0
                                // matched. Two sides with zero rows each count as Success.
                                if (src_data_Table.Rows.Count > 0 || trg_data_Table.Rows.Count > 0)
                                {
                                    if (run_model.MATCHED_VAL_Count == 0)
                                    {
                                        run_model.RunStatus = EStatus.Fail;
                                    }
                                    else
                                    {
                                        run_model.RunStatus = EStatus.Success;
                                    }
                                }
                                else
                                {
                                    run_model.RunStatus = EStatus.Success;
                                }
                            }

                            try
                            {
                                bool performPurge = false;
                                // Compare tables are dropped after the counts only when
                                // PurgeTablesAfterDiffCalculationDCTP parses as true. Errors from
                                // the drop are swallowed, so a purge failure cannot change the
                                // status already set.
                                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["PurgeTablesAfterDiffCalculationDCTP"].ToString(), out performPurge);
                                if (performPurge)
                                {
                                    DataCompareLib.Instance.DropTable(src_Table_Name, TreeModelData.Instance.CurrentWorkschema, run_model.Model.TestCaseId, this.Test_Plan.Id);
                                    DataCompareLib.Instance.DropTable(trg_Table_Name, TreeModelData.Instance.CurrentWorkschema, run_model.Model.TestCaseId, this.Test_Plan.Id);
                                }
                            }
                            catch
                            {

                            }
                        }
                        else
                        {
                            // Reached when either side has no join or mapped column after
                            // deserialization.
                            run_model.RunStatus = EStatus.Error;
                            run_model.Message += "Mapping not defined for this item.Please provide column mapping details in Mapping Step.";
                            return;
                        }
                    }
                    else if (run_model.Model.TC_Type == DataCompareTypes.Report)
                    {
                        // The non-DATA Report path compares the raw report files. The first item
                        // of each list is cast straight to byte[].
                        run_model.Source_Extract_startTime = DateTime.Now;

                        var lstSrc = await RunReportData(run_model.Model, "SOURCE_REPORT");
                        object byteArray = null;
                        byteArray = lstSrc.FirstOrDefault();
                        run_model.Model.Source_Data = (byte[])byteArray;
                        // Null or zero-length bytes mean no data. EmptyDataAsWarning decides
                        // Warning or Error, and the method returns before the target report is
                        // fetched.
                        if (run_model.Model.Source_Data == null || run_model.Model.Source_Data != null && run_model.Model.Source_Data.Length <= 0)
                        {
                            run_model.Message += "No Data Returned for Source Report";
                            bool isWarning = false;
                            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["EmptyDataAsWarning"].ToString(), out isWarning);
                            if (isWarning)
                            {
                                run_model.RunStatus = EStatus.Warning;
                            }
                            else
                            {
                                run_model.RunStatus = EStatus.Error;
                            }

                            return;
                        }

                        run_model.Source_extract_EndTime = DateTime.Now;
                        run_model.Target_Extract_startTime = DateTime.Now;

                        var lstTrg = await RunReportData(run_model.Model, "TARGET_REPORT");
                        byteArray = lstTrg.FirstOrDefault();
                        run_model.Model.Target_Data = (byte[])byteArray;
                        // Same empty check for the target bytes. Unlike the DATA path, the source
                        // message here carries no model message suffix.
                        if (run_model.Model.Target_Data == null || run_model.Model.Target_Data != null && run_model.Model.Target_Data.Length <= 0)
                        {
                            run_model.Message += "No Data Returned for Target Report/Query";
                            bool isWarning = false;
                            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["EmptyDataAsWarning"].ToString(), out isWarning);
                            if (isWarning)
                            {
                                run_model.RunStatus = EStatus.Warning;
                            }
                            else
                            {
                                run_model.RunStatus = EStatus.Error;
                            }

                            return;
                        }


                        run_model.Target_extract_EndTime = DateTime.Now;
                        //PDF report Comparison, value extraction and compare
                        if (run_model.Model.DefaultFormat.ToUpper().Equals("PDF"))
                        {
                            var compareResults = string.Empty;
                            bool isErrorForString = false;
                            string newHtml = string.Empty;
                            string oldHtml = string.Empty;

                            // Both byte arrays are also read as UTF-8 text. That text is used only
                            // as a fallback when PDFText extracts no text from the bytes, so the
                            // error check below still has content to scan.
                            using (StreamReader sourceReader = new StreamReader(new MemoryStream(run_model.Model.Source_Data), Encoding.UTF8))
                                newHtml = sourceReader.ReadToEnd();
                            using (StreamReader targetReader = new StreamReader(new MemoryStream(run_model.Model.Target_Data), Encoding.UTF8))
                            {
                                oldHtml = targetReader.ReadToEnd();
                            }

                            var sourcePDFTextContent = PDFText.GetTextFromPDF(run_model.Model.Source_Data);
                            if (string.IsNullOrEmpty(sourcePDFTextContent))
                            {
                                sourcePDFTextContent = newHtml;
                            }

                            var targetPDFTextContent = PDFText.GetTextFromPDF(run_model.Model.Target_Data);
                            if (string.IsNullOrEmpty(targetPDFTextContent))
                            {
                                targetPDFTextContent = oldHtml;
                            }

                            // A text error found on either side sets a flag that is applied after
                            // the result-based status. It then forces Fail even when the status
                            // chosen in between was Error or Success.
                            if (CheckHtml.CheckPDFErrors(sourcePDFTextContent) || CheckHtml.CheckPDFErrors(targetPDFTextContent))
                            {
                                isErrorForString = true;
                            }

                            var comparePdfAppearanceOutputString = ConfigSharedData.Instance.ConfigSettings["ComparePDFApperanceString"].ToString();

                            var comparePdfTextOutputString = ConfigSharedData.Instance.ConfigSettings["ComparePDFTextString"].ToString();

                            bool isTypeText = this.Settings.CompareType.Type.ToString() == EPDFCompare.Text.ToString();
                            // The compare uses the configured CompareType as a string plus each
                            // side's coordinates. The result string is logged and then scanned for
                            // message codes and fail strings.
                            compareResults = DataCompareLib.Instance.ComparePdfData(run_model.Model.Source_Data, run_model.Model.Target_Data,
                                                                                        this.Settings.CompareType.Type.ToString(),
                                                                                        run_model.Model.Source_Coordinates,
                                                                                        run_model.Model.Target_Coordinates);

                            Logger4Net.Write(LogLevel.Info, "Compare PDF result:" + compareResults);
                            bool is_warning = false;
                            var failStrings = ConfigSharedData.Instance.ConfigSettings["PDFComparisonFailStrings"].ToString();
                            // PDFComparisonFailStrings is a comma-separated list;
                            // RemoveEmptyEntries drops blank items, so "x,,y" gives "x" and "y".
                            // Matching is case-insensitive because both sides are lowercased.
                            foreach (var item in failStrings.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries))
                            {
                                if (compareResults.ToLower().Contains(item.ToLower()))
                                {
                                    is_warning = true;
                                    break;
                                }
                            }
                            // Order of checks: the message for code 0xBIV230 in the result gives
                            // Error, else a fail-string hit gives Fail with the 0xBIV227 message,
                            // else Success. For example, a result holding both the 0xBIV230
                            // message and a fail string gives Error.
                            if (!string.IsNullOrEmpty(compareResults) && compareResults.Contains(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString()))
                            {
                                run_model.Message += GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString();
                                run_model.RunStatus = EStatus.Error;
                            }
                            else if (!string.IsNullOrEmpty(compareResults) && is_warning == true)
                            {
                                run_model.Message += GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV227").ToString();
                                run_model.RunStatus = EStatus.Fail;

                            }
                            else
                            {
                                run_model.RunStatus = EStatus.Success;
                            }
                            if (isErrorForString)
                            {
                                run_model.Message += Environment.NewLine + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV374").ToString();
                                run_model.RunStatus = EStatus.Fail;
                            }
                        }
                        else
                        {
                            // The spreadsheet compare result is appended to Message in full before
                            // any status check. The code messages found below are then appended a
                            // second time.
                            var id = DataCompareLib.Instance.CompareExcelData(run_model.Model.Source_Data, run_model.Model.Target_Data, run_model.Model.DefaultFormat);
                            run_model.Message += id;
                            bool is_warning = false;
                            var failStrings = ConfigSharedData.Instance.ConfigSettings["PDFComparisonFailStrings"].ToString();
                            foreach (var item in failStrings.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries))
                            {
                                if (id.ToLower().Contains(item.ToLower()))
                                {
                                    is_warning = true;
                                    break;
                                }
                            }
                            // Checks run in order: the 0xBIV230 message gives Error, then the
                            // 0xBIV367 message gives Error, then a configured fail string gives
                            // Fail, else Success. An empty result always reaches Success.
                            if (!string.IsNullOrEmpty(id) && id.Contains(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString()))
                            {
                                run_model.Message += GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString();
                                run_model.RunStatus = EStatus.Error;
                            }
                            else if (!string.IsNullOrEmpty(id) && id.Contains(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV367").ToString()))
                            {
                                run_model.Message += GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV367").ToString();
                                run_model.RunStatus = EStatus.Error;
                            }
                            else if (!string.IsNullOrEmpty(id) && is_warning == true)
                            {
                                run_model.Message += GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV227").ToString();
                                run_model.RunStatus = EStatus.Fail;

                            }
                            else
                            {
                                run_model.RunStatus = EStatus.Success;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The inner catch handles exceptions from extraction, loading, query and file
                    // compare. It sets Error and appends the exception text, so any status set
                    // earlier in the run is replaced.
                    run_model.RunStatus = EStatus.Error;
                    run_model.Message += ex.Message;
                }
            }
            catch (Exception ex)
            {
                // Catches exceptions thrown outside the inner try, such as from the start-of-run
                // log call, with the same Error status and message handling.
                run_model.RunStatus = EStatus.Error;
                run_model.Message += ex.Message;
            }
            finally
            {
                // The finally block runs after early returns as well, so every path gets an
                // EndTime. RunDuration is in seconds, for example 42.5 when the run ends 42.5
                // seconds after StartTime.
                run_model.EndTime = DateTime.Now;
                if (run_model.StartTime != null && run_model.EndTime != null)
                {
                    run_model.RunDuration = ((DateTime)run_model.EndTime - (DateTime)run_model.StartTime).TotalSeconds;
                }

                // A release message is sent with the source browser control and SourceUniqueId
                // under the test case id. This hands the browser back to the pool.
                if (run_model.RunStatus != EStatus.Error || run_model.RunStatus != EStatus.Fail)
                {
                    // release the browsers
                    BrowserPoolCallbackMessage(new CustomDelegateArgs()
                    {
                        Name = "browser",
                        Data = run_model.Model.Source_BrowserControl,
                        Message = run_model.Model.SourceUniqueId,
                        Action = "Remove",
                        Type = CustomEventArgType.release,
                        Id = run_model.Model.TestCaseId
                    });
                    // Only Report cases have a target browser to release; Query and FileQuery
                    // targets come from RunQuery or cached bytes.
                    if (run_model.Model.TC_Type == DataCompareTypes.Report)
                    {
                        BrowserPoolCallbackMessage(new CustomDelegateArgs()
                        {
                            Name = "browser",
                            Data = run_model.Model.Target_BrowserControl,
                            Message = run_model.Model.TargetUniqueId,
                            Action = "Remove",
                            Type = CustomEventArgType.release,
                            Id = run_model.Model.TestCaseId
                        });
                    }
                }

                // Messages are appended with no separator handling, so trimming removes leading or
                // trailing whitespace such as a newline added before a final message.
                run_model.Message = run_model.Message.Trim();

                // Clearing the busy state here undoes every SetBusyIndicator(true, ...) call above
                // on all paths, including errors and early returns.
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = this.Test_Plan, IsBusy = false });
            }
        }
    }
}
