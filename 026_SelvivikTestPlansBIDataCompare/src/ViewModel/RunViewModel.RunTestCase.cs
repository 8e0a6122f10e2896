/*
 * Runs one data compare test case and records its outcome on the DataCompareRunModel passed in.
 * When the default format is DATA, the code pulls one or two sides into DataTables through
 * RunReport or RunQuery. It loads them into main and work tables in the current workschema. It
 * then either evaluates the data rules stored for the case against the source, or generates and
 * runs compare queries between source and target. For other formats on report-type cases, it
 * compares the two exported files as PDF or spreadsheet content through DataCompareLib and
 * config-driven fail strings. Every return and every caught exception inside the main try ends in
 * one finally block, which stamps the times, sends Remove messages to the browser pool and saves
 * the run history.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.BIDataCompare.Data;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{

    /// <summary>
    /// ViewModel class for the running data compare test case.
    /// </summary>
    public partial class RunViewModel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// RunTestPlan command binding for the test case.
        /// </summary>
        /// <param name="run_model"></param>
        /// <returns></returns>
        public async Task RunTestCase(DataCompareRunModel run_model)
        {
            // The model gets the view model's Settings before any report, query or compare call
            // below receives it. StartTime is set here so the finally block can compute
            // RunDuration however the run ends.
            run_model.Model.Settings = Settings;
            run_model.StartTime = DateTime.Now;
            run_model.RunStatus = EStatus.Running;
            // Row limit for the difference reports: Settings.ReportRowsCount wins when it is
            // positive; otherwise the MaxRowsCount config value is parsed. Example:
            // ReportRowsCount 0 and MaxRowsCount "500" gives 500. An unparsable value leaves 0,
            // because TryParse writes 0 on failure. Only the two-sided DATA path passes this limit
            // on, to ExecuteRunQueries.
            int max_rows_report = Settings.ReportRowsCount;
            if (max_rows_report <= 0)
            {
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out max_rows_report);
            }
            // The outer try/finally makes timing, browser pool removal and the run history save
            // happen on every return and after every caught exception in the body.
            try
            {
                // This level's catch covers the two logging calls; the inner try handles
                // everything after them. Both catches turn an exception into an Error status and
                // append its message.
                try
                {
                    PublishLog(LogLevel.Info, "Checking if the connection is active.");
                    Logger4Net.Write(LogLevel.Info, "Run started for Dashboard/Report: " + run_model.Model.Source_Name + "---" + run_model.Model.Target_Name);
                    try
                    {
                        // Each stage below follows the same pattern. It sets the busy indicator
                        // text, then raises OnBusyCursorChanged with Test_Plan as both sender and
                        // event data and IsBusy true, so listeners see the current stage.
                        Is_BusyModel.SetBusyIndicator(true, "Loading..");
                        CommonEventArgs busyCursorEventArgsInitial = new CommonEventArgs();
                        busyCursorEventArgsInitial.Data = Test_Plan;
                        busyCursorEventArgsInitial.IsBusy = true;
                        EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, busyCursorEventArgsInitial);
                        // Culture settings are applied once, before any extraction or comparison
                        // in either branch.
                        Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                        // The DefaultFormat test is case-insensitive through ToUpper, so "data"
                        // and "Data" both take the DataTable path. Other formats go to the file
                        // comparison branch only for DataCompare and Report cases. Any other
                        // combination does nothing inside the try, so RunStatus is still Running
                        // when the finally block saves it.
                        if (run_model.Model.DefaultFormat.ToUpper().Equals("DATA"))
                        {
                            Is_BusyModel.SetBusyIndicator(true, "Extracting Data..");
                            CommonEventArgs busyCursorEventArgs = new CommonEventArgs();
                            busyCursorEventArgs.Data = Test_Plan;
                            busyCursorEventArgs.IsBusy = true;
                            EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, busyCursorEventArgs);

                            // For analysis in Single Source
                            string source_db = System.IO.Path.Combine(ConfigurationHelper.AppDirectory, "Database", "SelvivikSQLLite.db").ToString();
                            // Each test plan and test case pair gets its own copy of the shared
                            // database file, named from both ids; plan 12 and case 34 give
                            // SelvivikSQLLite12_34.db. The copy is made once and left in place for
                            // later runs. Nothing is copied when the shared file is missing.
                            if (File.Exists(source_db))
                            {
                                string dataDbPath = System.IO.Path.Combine(ConfigurationHelper.AppDirectory, "Database", "SelvivikSQLLite" + run_model.Test_Plan.Id + "_" + run_model.TestCaseId + ".db").ToString();
                                if (!File.Exists(dataDbPath))
                                {
                                    File.Copy(source_db, dataDbPath);
                                }
                            }
                            // All table creation, rule queries and compare queries in this branch
                            // run against the workschema that is current when the run starts.
                            WorkschemaModel workschemaData = TreeModelData.Instance.CurrentWorkschema;
                            // Compare_Type Other is a single-source rule validation. Only the
                            // source report is extracted, and results come from the rules stored
                            // for this test case rather than from a source-to-target compare.
                            if (run_model.Model.Compare_Type.Equals(DataValidationTypes.Other))
                            {
                                // Main table names follow T_{plan id}_{case id}_SRC_M, so plan 12
                                // and case 34 give T_12_34_SRC_M. The "_M" text is used further
                                // down to derive the work table name.
                                run_model.Model.Source_Table_Name = "T_" + run_model.Test_Plan.Id + "_" + run_model.TestCaseId + "_SRC_M";

                                MappingColumnCollection srcColumns = new MappingColumnCollection();
                                if (!string.IsNullOrEmpty(run_model.Model.Source_Columns))
                                {
                                    srcColumns = new MappingColumnCollection(XmlHelper.Deserialize<MappingColumnCollection>(run_model.Model.Source_Columns));
                                }

                                DataTable srcDataTable = new DataTable();
                                run_model.Source_Extract_startTime = DateTime.Now;
                                // RunReport is awaited and returns an indexable collection of
                                // objects. In the DATA path its first element is read as a
                                // DataTable.
                                var src_main = await RunReport(run_model.Model, "SOURCE_REPORT");

                                srcDataTable = (DataTable)src_main.FirstOrDefault();
                                // Empty source handling, repeated for every side below. A null
                                // table or one without columns counts as no data. The message is
                                // appended, then the EmptyDataAsWarning config value decides the
                                // status: ValidationWarning when it parses as true, Error when it
                                // is false or unparsable. The method then returns and leaves the
                                // save to the finally block.
                                if (srcDataTable == null || (srcDataTable != null && srcDataTable.Columns.Count <= 0))
                                {
                                    run_model.Message += "No Data Returned for Source Report";
                                    bool bVal = false;
                                    bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["EmptyDataAsWarning"].ToString(), out bVal);
                                    if (bVal)
                                    {
                                        run_model.RunStatus = EStatus.ValidationWarning;
                                    }
                                    else
                                    {
                                        run_model.RunStatus = EStatus.Error;
                                    }
                                    return;
                                }

                                PublishLog(LogLevel.Info, srcDataTable.Rows.Count + " Number of Records Loaded from Source Report");
                                // The source rows are kept twice on the model: as the UTF-8 bytes
                                // of the CSV that GenerateCSV produces, and as the DataTable
                                // itself. The DataTable is replaced by the mapped table further
                                // down.
                                run_model.Model.Source_Data = Encoding.UTF8.GetBytes(DataCompareLib.Instance.GenerateCSV(srcDataTable));
                                run_model.Model.Source_DataTable = srcDataTable;

                                // The source extract window ends only after the CSV bytes are
                                // built, so it includes CSV generation.
                                run_model.Source_extract_EndTime = DateTime.Now;
                                MappingColumnCollection srcColls = new MappingColumnCollection();
                                // srcColls holds the model's Source_ColumnMapping_Col. Only
                                // columns of the extracted table whose trimmed names appear in it
                                // are copied into mappedDataTable.
                                srcColls.Add(run_model.Model.Source_ColumnMapping_Col);

                                DataTable mappedDataTable = new DataTable();
                                DataColumn matchingColumn = null;
                                for (int i = 0; i < srcDataTable.Columns.Count; i++)
                                {
                                    DataColumn dc = srcDataTable.Columns[i];
                                    if (srcColls.Select(r => r.Column_Name.Trim()).ToArray().Contains(dc.ColumnName.Trim()))
                                    {
                                        // The new column keeps the untrimmed extracted name so
                                        // that ImportRow, which matches columns by name, finds it.
                                        // A DataColumn built from a name alone has string type.
                                        matchingColumn = new DataColumn(dc.ColumnName);
                                        mappedDataTable.Columns.Add(matchingColumn);
                                    }
                                }
                                // ImportRow copies each source row into the narrower table. Values
                                // of unmapped columns have no matching column and are left out.
                                foreach (DataRow row in srcDataTable.Rows)
                                {
                                    mappedDataTable.ImportRow(row);
                                }
                                for (int i = 0; i < mappedDataTable.Columns.Count; i++)
                                {
                                    //This is needed for making sure that the modified name of a 
                                    //column does not collide with an existing column name
                                    Func<MappingColumn, bool> filter = null;
                                    DataColumn mappedColumn = mappedDataTable.Columns[i];
                                    string colName = mappedColumn.ColumnName.Trim();
                                    // The lookup takes the modified name from the first mapping
                                    // whose trimmed Column_Name equals this column's trimmed name.
                                    // If there is none, reading Column_Name_Mod throws, the
                                    // exception is logged, and colName stays the trimmed extracted
                                    // name.
                                    try
                                    {
                                        filter = r => r.Column_Name.Trim().Equals(mappedColumn.ColumnName.Trim());
                                        MappingColumn mapping = srcColls.Where(filter).FirstOrDefault();
                                        colName = mapping.Column_Name_Mod;
                                    }
                                    catch (Exception exception)
                                    {
                                        Logger4Net.WriteException(exception);
                                    }
                                    //Renaming columns
                                    if (mappedDataTable.Columns.Contains(colName))
                                    {
                                        // When the chosen name already exists in the table, the
                                        // column's own current name included, leading and trailing
                                        // underscores are trimmed and the column index is
                                        // appended. Example: at index 2, an existing name
                                        // "_AMOUNT_" becomes "AMOUNT_2". A name not yet present is
                                        // used as it stands.
                                        colName = colName.Trim('_');
                                        colName = colName + "_" + i;
                                    }
                                    mappedColumn.ColumnName = colName;
                                }
                                // From here on, Source_DataTable holds only the mapped columns
                                // under their renamed names.
                                run_model.Model.Source_DataTable = mappedDataTable;
                                // srcTableName names the work table that MakeWorkTable builds from
                                // Source_Query_Builder. It is derived from the main table name and
                                // the "_M" text.
                                string srcTableName = StringExtensionsLocal.RemoveTrailingText(run_model.Model.Source_Table_Name, "_M");

                                Is_BusyModel.SetBusyIndicator(true, "Dumping Data..");
                                CommonEventArgs busyCursorEventArgsDump = new CommonEventArgs();
                                busyCursorEventArgsDump.Data = Test_Plan;
                                busyCursorEventArgsDump.IsBusy = true;
                                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, busyCursorEventArgsDump);

                                // The source load window spans main table creation from the
                                // extracted data and then the work table build, in that order.
                                run_model.Source_Load_startTime = DateTime.Now;
                                DataCompareLib.Instance.CreateMainTable(run_model.Model, srcColls, run_model.Model.Source_Table_Name, DataCompareModelType.SourceReport, run_model.Model.TestCaseId, Test_Plan.Id);

                                WorkTableCompare.MakeWorkTable(workschemaData, srcTableName, run_model.Model.Source_Query_Builder, run_model.Model.TestCaseId, Test_Plan.Id);
                                run_model.Source_Load_EndTime = DateTime.Now;

                                // Once both tables are built, the model's Source_Table_Name loses
                                // its trailing "_M", so T_12_34_SRC_M becomes T_12_34_SRC for the
                                // rest of this branch.
                                string source_table_name = run_model.Model.Source_Table_Name;
                                if (source_table_name.EndsWith("_M"))
                                    run_model.Model.Source_Table_Name = source_table_name.Substring(0, source_table_name.LastIndexOf("_M"));

                                DataSet ds = new DataSet();
                                // Rules are the rows of t_data_rules whose COMP_ID equals the test
                                // case id. Each row supplies a sample query in RULE_DESC and count
                                // queries in CNT_QUERY and TOTAL_QUERY.
                                string rulesql = "select * from t_data_rules where COMP_ID=" + run_model.Model.TestCaseId;
                                ds = DBHelper.ExecuteQuery(workschemaData, rulesql);
                                DataTable table = ds.Tables[0];
                                System.Text.StringBuilder strbld = new System.Text.StringBuilder("");
                                ObservableCollection<DataValidationResults> stc = new ObservableCollection<DataValidationResults>();
                                // Each rule is evaluated on its own. Any exception while running
                                // its queries or parsing its counts is caught for that rule alone.
                                // The rule is recorded as an ERROR run with the exception message
                                // and zero counts, and the loop moves on to the next rule.
                                for (int i = 0; i < table.Rows.Count; i++)
                                {
                                    try
                                    {
                                        DataValidationResults dv_res = new DataValidationResults();
                                        dv_res.STARTTIME = DateTime.Now;
                                        dv_res.COLUMN_NAME = table.Rows[i]["COLUMN_NAME"].ToString();
                                        dv_res.RULE_DESC = table.Rows[i]["RULE_DESC"].ToString();
                                        dv_res.RULE_ID = int.Parse(table.Rows[i]["RULE_ID"].ToString());
                                        dv_res.RULE_NAME = table.Rows[i]["RULE_NAME"].ToString();
                                        dv_res.COLUMN_ID = table.Rows[i]["COLUMN_ID"].ToString();
                                        dv_res.RULE_DESC = table.Rows[i]["RULE_DESC"].ToString();
                                        dv_res.FAILED_COUNT_QUERY = table.Rows[i]["CNT_QUERY"].ToString();
                                        dv_res.TOTAL_COUNT_QUERY = table.Rows[i]["TOTAL_QUERY"].ToString();
                                        dv_res.STARTTIME = DateTime.Now;
                                        // The rule query is wrapped as a subquery and limited with
                                        // ROWNUM to at most 100 sample rows. These rows are kept
                                        // on the result and saved as XML.
                                        DataSet dt = DBHelper.ExecuteQuery(workschemaData, "select * from (" + dv_res.RULE_DESC + ") where ROWNUM<=100");
                                        dv_res.RULEDATA = dt.Tables[0];
                                        // Both count queries must return a value in the first cell
                                        // of the first row that int.Parse accepts. An empty result
                                        // or a non-integer value throws into the catch below.
                                        dv_res.TOTAL_COUNT = int.Parse(DBHelper.ExecuteQuery(workschemaData, dv_res.TOTAL_COUNT_QUERY).Tables[0].Rows[0][0].ToString());
                                        dv_res.FAILED_COUNT = int.Parse(DBHelper.ExecuteQuery(workschemaData, dv_res.FAILED_COUNT_QUERY).Tables[0].Rows[0][0].ToString());
                                        // The status is FAILURE as soon as any row fails the rule,
                                        // whatever the total.
                                        dv_res.STATUS = "SUCCESS";
                                        if (dv_res.FAILED_COUNT > 0)
                                        {
                                            dv_res.STATUS = "FAILURE";
                                        }
                                        if (dv_res.TOTAL_COUNT > 0)
                                        {
                                            if (dv_res.FAILED_COUNT > 0)
                                            {
                                                // The percentage is computed in integer arithmetic
                                                // before the cast: 7 failed of 30 gives 700 / 30 =
                                                // 23, stored as 23.0. A zero total sets 0, which
                                                // also keeps the division from running with a zero
                                                // divisor.
                                                dv_res.PercentageFailed = (double)(dv_res.FAILED_COUNT * 100 / dv_res.TOTAL_COUNT);
                                            }
                                            else
                                            {
                                                dv_res.PercentageFailed = 0;
                                            }
                                        }
                                        else
                                        {
                                            dv_res.PercentageFailed = 0;
                                        }
                                        dv_res.MESSAGE = "Execution Completed Successfully";
                                        dv_res.ENDTIME = DateTime.Now;
                                        TimeSpan ts = dv_res.ENDTIME - dv_res.STARTTIME;
                                        // Duration is stored as whole seconds, rounded to the
                                        // nearest second.
                                        dv_res.RUNDURATION = Math.Round(ts.TotalSeconds, 0);
                                        // SaveRuleRun stores the rule run under the test plan run
                                        // id and returns its id. The sampled rows are passed as
                                        // the DataSet's XML.
                                        int id = SaveRuleRun(workschemaData, run_model.TestplanRunId, run_model.Model.TestCaseId, table.Rows[i]["RULE_ID"].ToString(),
                                            table.Rows[i]["RULE_DESC"].ToString(),
                                            table.Rows[i]["RULE_NAME"].ToString(), table.Rows[i]["COLUMN_NAME"].ToString(),
                                            dv_res.MESSAGE, dt.GetXml(),
                                            table.Rows[i]["COLUMN_ID"].ToString(), dv_res.RUNDURATION, dv_res.STARTTIME, dv_res.FAILED_COUNT, dv_res.TOTAL_COUNT, dv_res.STATUS);
                                        strbld.Append(id + ",");
                                        stc.Add(dv_res);
                                    }
                                    catch (Exception exception)
                                    {
                                        int id = SaveRuleRun(workschemaData, run_model.TestplanRunId, run_model.Model.TestCaseId, table.Rows[i]["RULE_ID"].ToString(), table.Rows[i]["RULE_DESC"].ToString(), table.Rows[i]["RULE_NAME"].ToString(), table.Rows[i]["COLUMN_NAME"].ToString(), exception.Message, null,
                                            table.Rows[i]["COLUMN_ID"].ToString(), 0, DateTime.Now, 0, 0, "ERROR");
                                        strbld.Append(id);
                                        // The placeholder added for a failed rule carries only
                                        // STATUS and MESSAGE, which is all the status decision
                                        // after the loop reads.
                                        stc.Add(new DataValidationResults() { STATUS = "ERROR", MESSAGE = exception.Message });
                                    }
                                }

                                // The run is saved here, before RunStatus is decided. Id 0 takes
                                // the insert path and any other id the update path. The finally
                                // block saves the run again with its final status.
                                if (run_model.Id == 0)
                                {
                                    DBHelper.SaveResultToRunHistory(run_model, Test_Plan);
                                }
                                else
                                {
                                    DBHelper.UpdateTestCaseRun(run_model, Test_Plan);
                                }
                                // A rule that ended in ERROR makes the case an Error. Otherwise
                                // the case fails when at least one rule reported failed rows.
                                if (stc.Where(p => p.STATUS.Equals("ERROR")).Count() > 0)
                                {
                                    run_model.RunStatus = EStatus.Error;
                                }
                                else if (stc.Where(p => p.STATUS.Equals("FAILURE")).Count() > 0)
                                {
                                    run_model.RunStatus = EStatus.ValidationFailure;
                                }
                                else
                                {
                                    run_model.RunStatus = EStatus.ValidationSuccess;
                                }
                            }
                            else
                            {
                                // The two-sided compare uses a source main table and a target main
                                // table, T_{plan}_{case}_SRC_M and T_{plan}_{case}_TRG_M.
                                run_model.Model.Source_Table_Name = "T_" + run_model.Test_Plan.Id + "_" + run_model.TestCaseId + "_SRC_M";
                                run_model.Model.Target_Table_Name = "T_" + run_model.Test_Plan.Id + "_" + run_model.TestCaseId + "_TRG_M";
                                MappingColumnCollection srcColumns = new MappingColumnCollection();
                                if (!string.IsNullOrEmpty(run_model.Model.Source_Columns))
                                {
                                    srcColumns = new MappingColumnCollection(XmlHelper.Deserialize<MappingColumnCollection>(run_model.Model.Source_Columns));
                                }
                                // Only columns flagged as join keys or as mapped take part. The
                                // column sets handed to the query generator are built from these
                                // filtered collections.
                                MappingColumnCollection srcMappedColumns = new MappingColumnCollection(srcColumns.Where(r => r.Is_Join || r.Is_Mapped));

                                MappingColumnCollection trgColumns = new MappingColumnCollection();
                                if (!string.IsNullOrEmpty(run_model.Model.Target_Columns))
                                {
                                    trgColumns = new MappingColumnCollection(XmlHelper.Deserialize<MappingColumnCollection>(run_model.Model.Target_Columns));
                                }
                                MappingColumnCollection trgMappedColumns = new MappingColumnCollection(trgColumns.Where(r => r.Is_Join || r.Is_Mapped));

                                // Both sides need at least one join or mapped column. Otherwise
                                // the case ends as Error, with a message asking for mapping,
                                // before anything is extracted.
                                if (srcMappedColumns.Count <= 0 || trgMappedColumns.Count <= 0)
                                {
                                    run_model.RunStatus = EStatus.Error;
                                    run_model.Message += "Mapping not defined for this item.Please provide column mapping details in Mapping Step.";
                                    return;
                                }

                                DataTable src_data_Table = new DataTable();
                                DataTable trg_data_Table = new DataTable();
                                // DataCompare and Report cases extract both sides through
                                // RunReport. SameDBCompare, ReportToReport and Query extract the
                                // source by report and the target by RunQuery. For any other
                                // TC_Type, both tables stay empty new DataTables.
                                if (run_model.Model.TC_Type == DataCompareTypes.DataCompare || run_model.Model.TC_Type == DataCompareTypes.Report)
                                {
                                    run_model.Source_Extract_startTime = DateTime.Now;
                                    var src_main = await RunReport(run_model.Model, "SOURCE_REPORT");
                                    // A report result with more than one element is treated as a
                                    // failure. The second element's text is appended to the
                                    // message and the case ends as Error. The empty catch keeps a
                                    // null second element from raising an exception here.
                                    if (src_main.Count() > 1)
                                    {
                                        try
                                        {
                                            run_model.Message += src_main[1].ToString();
                                        }
                                        catch { }
                                        run_model.RunStatus = EStatus.Error;
                                        return;
                                    }

                                    src_data_Table = (DataTable)src_main.FirstOrDefault();
                                    if (src_data_Table == null || (src_data_Table != null && src_data_Table.Columns.Count <= 0))
                                    {
                                        // Any text already in Model.Message is appended after the
                                        // fixed no-data text.
                                        run_model.Message = run_model.Message + "No Data Returned for Source Report." + run_model.Model.Message;
                                        bool bVal = false;
                                        bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["EmptyDataAsWarning"].ToString(), out bVal);
                                        if (bVal)
                                        {
                                            run_model.RunStatus = EStatus.ValidationWarning;
                                        }
                                        else
                                        {
                                            run_model.RunStatus = EStatus.Error;
                                        }
                                        return;
                                    }

                                    PublishLog(LogLevel.Info, src_data_Table.Rows.Count + " Number of Records Loaded from Source Report");
                                    run_model.Model.Source_Data = Encoding.UTF8.GetBytes(DataCompareLib.Instance.GenerateCSV(src_data_Table));
                                    run_model.Model.Source_DataTable = src_data_Table;
                                    run_model.Source_extract_EndTime = DateTime.Now;

                                    // Target extraction repeats the source steps against
                                    // TARGET_REPORT. Its extract window starts only after the
                                    // source side has finished.
                                    run_model.Target_Extract_startTime = DateTime.Now;
                                    var trg_main = await RunReport(run_model.Model, "TARGET_REPORT");
                                    if (trg_main.Count() > 1)
                                    {
                                        try
                                        {
                                            run_model.Message += trg_main[1].ToString();
                                        }
                                        catch { }
                                        run_model.RunStatus = EStatus.Error;
                                        return;
                                    }

                                    trg_data_Table = (DataTable)trg_main.FirstOrDefault();
                                    if (trg_data_Table == null || (trg_data_Table != null && trg_data_Table.Columns.Count <= 0))
                                    {
                                        run_model.Message = run_model.Message + "No Data Returned for Target Report/Query" + run_model.Model.Message;
                                        bool bVal = false;
                                        bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["EmptyDataAsWarning"].ToString(), out bVal);
                                        if (bVal)
                                        {
                                            run_model.RunStatus = EStatus.ValidationWarning;
                                        }
                                        else
                                        {
                                            run_model.RunStatus = EStatus.Error;
                                        }
                                        return;
                                    }

                                    PublishLog(LogLevel.Info, trg_data_Table.Rows.Count + " Number of Records Loaded from Target Report/Query");
                                    // The target extract window ends before its CSV is built,
                                    // unlike the source window above.
                                    run_model.Target_extract_EndTime = DateTime.Now;
                                    run_model.Model.Target_Data = Encoding.UTF8.GetBytes(DataCompareLib.Instance.GenerateCSV(trg_data_Table));
                                    run_model.Model.Target_DataTable = trg_data_Table;
                                }
                                else if ((run_model.Model.TC_Type == DataCompareTypes.SameDBCompare) || (run_model.Model.TC_Type == DataCompareTypes.ReportToReport) || (run_model.Model.TC_Type == DataCompareTypes.Query))
                                {
                                    run_model.Source_Extract_startTime = DateTime.Now;
                                    // For SameDBCompare the ETL step runs first. If RunEtlTestCase
                                    // returns false, the method returns without setting a status
                                    // here, and the finally block saves whatever status and
                                    // message the model then holds.
                                    if (run_model.Model.TC_Type == DataCompareTypes.SameDBCompare)
                                    {
                                        bool success = RunEtlTestCase(run_model);
                                        if (!success)
                                            return;
                                    }
                                    var src_main = await RunReport(run_model.Model, "SOURCE_REPORT");
                                    src_data_Table = (DataTable)src_main.FirstOrDefault();
                                    if (src_data_Table == null || (src_data_Table != null && src_data_Table.Columns.Count <= 0))
                                    {
                                        run_model.Message += "No Data Returned for Source Report";
                                        bool bVal = false;
                                        bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["EmptyDataAsWarning"].ToString(), out bVal);
                                        if (bVal)
                                        {
                                            run_model.RunStatus = EStatus.ValidationWarning;
                                        }
                                        else
                                        {
                                            run_model.RunStatus = EStatus.Error;
                                        }
                                        return;
                                    }
                                    run_model.Source_extract_EndTime = DateTime.Now;
                                    run_model.Target_Extract_startTime = DateTime.Now;
                                    run_model.Model.Source_Data = Encoding.UTF8.GetBytes(DataCompareLib.Instance.GenerateCSV(src_data_Table));
                                    run_model.Model.Source_DataTable = src_data_Table;
                                    PublishLog(LogLevel.Info, src_data_Table.Rows.Count + " Number of Records Loaded from Source Report");
                                    // The target side comes from RunQuery with TARGET_QUERY and is
                                    // not awaited. It is checked for emptiness like the report
                                    // sides, but its DataTable is put on the model only after the
                                    // columns are renamed below.
                                    trg_data_Table = RunQuery(run_model.Model, "TARGET_QUERY");

                                    if (trg_data_Table == null || (trg_data_Table != null && trg_data_Table.Columns.Count <= 0))
                                    {
                                        run_model.Message += "No Data Returned for Target Report/Query";
                                        bool bVal = false;
                                        bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["EmptyDataAsWarning"].ToString(), out bVal);
                                        if (bVal)
                                        {
                                            run_model.RunStatus = EStatus.ValidationWarning;
                                        }
                                        else
                                        {
                                            run_model.RunStatus = EStatus.Error;
                                        }
                                        return;
                                    }

                                    PublishLog(LogLevel.Info, trg_data_Table.Rows.Count + " Number of Records Loaded from Target Report/Query");

                                    run_model.Target_extract_EndTime = DateTime.Now;
                                    run_model.Model.Target_Data = Encoding.UTF8.GetBytes(DataCompareLib.Instance.GenerateCSV(trg_data_Table));
                                }

                                string srcTableName = string.Empty;
                                string trgTableName = string.Empty;
                                MappingColumnCollection ColumnCollection_source = new MappingColumnCollection();
                                MappingColumnCollection ColumnCollection_target = new MappingColumnCollection();
                                // ColumnCollection_source and ColumnCollection_target are built
                                // from the model's column mapping collections. They drive both the
                                // renaming below and the main table creation.
                                ColumnCollection_source.Add(run_model.Model.Source_ColumnMapping_Col);
                                ColumnCollection_target.Add(run_model.Model.Target_ColumnMapping_Col);
                                var src_col_names = src_data_Table.Columns.Cast<DataColumn>().Select(x => x.ColumnName).ToList();
                                var trg_col_names = trg_data_Table.Columns.Cast<DataColumn>().Select(x => x.ColumnName).ToList();
                                // The rows' columns take the names the sides' column lists give them, the names the main
                                // tables are made with.
                                SideData.NameAsMapped(src_data_Table, ColumnCollection_source);
                                SideData.NameAsMapped(trg_data_Table, ColumnCollection_target);
                                Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    var pivotatedTable = DataCompareLib.Instance.pivoatedData(run_model.Model.TestCaseId, run_model.Model.Target_DataTable);
                                });
                                // Target_DataTable is set from the renamed target table for every
                                // route, including the query routes that did not set it above.
                                run_model.Model.Target_DataTable = trg_data_Table;

                                // srcTableName and trgTableName name the work tables built from
                                // the query builders. When purging is on, they are also the tables
                                // dropped at the end.
                                srcTableName = StringExtensionsLocal.RemoveTrailingText(run_model.Model.Source_Table_Name, "_M");
                                trgTableName = StringExtensionsLocal.RemoveTrailingText(run_model.Model.Target_Table_Name, "_M");

                                Is_BusyModel.SetBusyIndicator(true, "Dumping Data..");
                                CommonEventArgs busyCursorEventArgsDump = new CommonEventArgs();
                                busyCursorEventArgsDump.Data = Test_Plan;
                                busyCursorEventArgsDump.IsBusy = true;
                                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, busyCursorEventArgsDump);

                                run_model.Source_Load_startTime = DateTime.Now;
                                // The source main table is created first, then the target. The
                                // target is created as TargetReport for DataCompare and Report
                                // cases and as TargetQuery for the other routes.
                                DataCompareLib.Instance.CreateMainTable(run_model.Model, ColumnCollection_source, run_model.Model.Source_Table_Name, DataCompareModelType.SourceReport, run_model.Model.TestCaseId, Test_Plan.Id);
                                DataCompareModelType type = run_model.Model.TC_Type == DataCompareTypes.DataCompare || run_model.Model.TC_Type == DataCompareTypes.Report ? DataCompareModelType.TargetReport : DataCompareModelType.TargetQuery;
                                DataCompareLib.Instance.CreateMainTable(run_model.Model, ColumnCollection_target, run_model.Model.Target_Table_Name, type, run_model.Model.TestCaseId, Test_Plan.Id);

                                // Work tables are made after both main tables, source first. The
                                // source load window covers both main tables and the source work
                                // table; the target load window covers the target work table
                                // alone.
                                WorkTableCompare.MakeWorkTable(workschemaData, srcTableName, run_model.Model.Source_Query_Builder, run_model.Model.TestCaseId, Test_Plan.Id);
                                run_model.Source_Load_EndTime = DateTime.Now;

                                run_model.Target_Load_startTime = DateTime.Now;
                                WorkTableCompare.MakeWorkTable(workschemaData, trgTableName, run_model.Model.Target_Query_Builder, run_model.Model.TestCaseId, Test_Plan.Id);
                                run_model.Target_Load_EndTime = DateTime.Now;

                                // Copies of the filtered join and mapped column sets are what the
                                // query generator receives.
                                MappingColumnCollection srcCols = new MappingColumnCollection(srcMappedColumns);
                                MappingColumnCollection trgCols = new MappingColumnCollection(trgMappedColumns);
                                run_model.DataCompare_startTime = DateTime.Now;

                                #region main_table
                                Is_BusyModel.SetBusyIndicator(true, "Generating Queries..");
                                CommonEventArgs busyCursorEventArgsGenerateQueries = new CommonEventArgs();
                                busyCursorEventArgsGenerateQueries.Data = Test_Plan;
                                busyCursorEventArgsGenerateQueries.IsBusy = true;
                                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, busyCursorEventArgsGenerateQueries);

                                // While the duplicate and compare queries are generated, the
                                // model's table names lack the "_M" suffix, for example
                                // T_12_34_SRC instead of T_12_34_SRC_M. They are set back to the
                                // main table names right after, and the model keeps those names
                                // from then on.
                                string source_table_name = run_model.Model.Source_Table_Name;
                                string trg_table_name = run_model.Model.Target_Table_Name;
                                if (source_table_name.EndsWith("_M"))
                                    run_model.Model.Source_Table_Name = source_table_name.Substring(0, source_table_name.LastIndexOf("_M"));
                                if (trg_table_name.EndsWith("_M"))
                                    run_model.Model.Target_Table_Name = trg_table_name.Substring(0, trg_table_name.LastIndexOf("_M"));

                                DataCompareQueryFactory dataCompareQueryFactory = new DataCompareQueryFactory();
                                // The generator implementation is picked by the workschema's
                                // connection type.
                                ICompareQueryGenerator dataCompareQueryGenerator = dataCompareQueryFactory.GetCompareQueryGenerator(workschemaData.DBType_Connection);
                                var duplicate_queries = dataCompareQueryGenerator.GenerateDuplicateQueries(run_model.Model, srcCols, trgCols);

                                // GetDuplicateCount receives the run and the duplicate queries.
                                // Its boolean result is passed to GenerateQueries and, when true,
                                // the duplicate queries are also copied onto the generated set.
                                bool getDuplicates = GetDuplicateCount(run_model, duplicate_queries);
                                Queries generatedQuery = dataCompareQueryGenerator.GenerateQueries(run_model.Model, srcCols, trgCols, getDuplicates);
                                if (getDuplicates)
                                {
                                    generatedQuery.DuplicateQuerySource = duplicate_queries.DuplicateQuerySource;
                                    generatedQuery.DuplicateQueryTarget = duplicate_queries.DuplicateQueryTarget;
                                }
                                run_model.Model.Source_Table_Name = "T_" + run_model.Test_Plan.Id + "_" + run_model.TestCaseId + "_SRC_M";
                                run_model.Model.Target_Table_Name = "T_" + run_model.Test_Plan.Id + "_" + run_model.TestCaseId + "_TRG_M";
                                // The four compare queries and the two duplicate queries are
                                // stored on the model, which both UpdatePages and
                                // ExecuteRunQueries receive.
                                run_model.Model.Only_In_Src_Query = generatedQuery.OnlyAQuery;
                                run_model.Model.Only_In_Target_Query = generatedQuery.OnlyBQuery;
                                run_model.Model.Data_Diff_Query = generatedQuery.DifferenceQuery;
                                run_model.Model.Matched_Data_Query = generatedQuery.MatchedQuery;
                                run_model.Model.DuplicateQuerySource = generatedQuery.DuplicateQuerySource;
                                run_model.Model.DuplicateQueryTarget = generatedQuery.DuplicateQueryTarget;
                                // The DataCompare window covers query generation only; running the
                                // queries below falls outside it.
                                run_model.DataCompare_EndTime = DateTime.Now;

                                // Marking the model dirty before UpdatePages lets the generated
                                // queries be saved with the test plan pages. A failed save is
                                // logged by UpdatePages and the compare runs on the queries held
                                // here.
                                run_model.Model.IsDirty = true;
                                try
                                {
                                    DBHelper.UpdatePages(Test_Plan, run_model.Model);
                                }
                                catch { }
                                #endregion

                                Is_BusyModel.SetBusyIndicator(true, "Generating Differences..");
                                CommonEventArgs busyCursorEventArgsDiff = new CommonEventArgs();
                                busyCursorEventArgsDiff.Data = Test_Plan;
                                busyCursorEventArgsDiff.IsBusy = true;
                                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, busyCursorEventArgsDiff);
                                // ExecuteRunQueries runs with the row limit worked out at the
                                // start and with the workschema. The ONLY_IN_SRC, ONLY_IN_TGT,
                                // KEY_DATA_DIFF and MATCHED_VAL counts are read after it returns.
                                ExecuteRunQueries(run_model, max_rows_report, workschemaData);
                                #region save and update the rule data and run information
                                // As in the rules branch, the result is saved before the status
                                // below is set, and saved again in the finally block.
                                if (run_model.Id == 0)
                                {
                                    DBHelper.SaveResultToRunHistory(run_model, Test_Plan);
                                }
                                else
                                {
                                    DBHelper.UpdateTestCaseRun(run_model, Test_Plan);
                                }

                                #endregion

                                // Any row found on one side only, or with differing data, fails
                                // the case. With none of those, rows on either side but no matched
                                // rows also fail, for example when both sides have rows but all
                                // four counts are 0. Two extracted tables with columns but no rows
                                // succeed.
                                if (run_model.ONLY_IN_SRC_Count + run_model.ONLY_IN_TGT_Count + run_model.KEY_DATA_DIFF_Count > 0)
                                {
                                    run_model.RunStatus = EStatus.ValidationFailure;
                                }
                                else if ((src_data_Table.Rows.Count > 0 || trg_data_Table.Rows.Count > 0) &&
                                    run_model.MATCHED_VAL_Count == 0)
                                {
                                    run_model.RunStatus = EStatus.ValidationFailure;
                                }
                                else
                                {
                                    run_model.RunStatus = EStatus.ValidationSuccess;
                                }
                                #region table purging
                                try
                                {
                                    // Purging is opt-in: PurgeTablesAfterDiffCalculationDCTP must
                                    // parse as true for the two work tables to be dropped. Any
                                    // exception in this block is swallowed, so purging never
                                    // changes the status already set.
                                    bool purge_data_tables = false;
                                    bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["PurgeTablesAfterDiffCalculationDCTP"].ToString(), out purge_data_tables);
                                    if (purge_data_tables)
                                    {
                                        DataCompareLib.Instance.DropTable(srcTableName, TreeModelData.Instance.CurrentWorkschema, run_model.Model.TestCaseId, Test_Plan.Id);
                                        DataCompareLib.Instance.DropTable(trgTableName, TreeModelData.Instance.CurrentWorkschema, run_model.Model.TestCaseId, Test_Plan.Id);

                                    }
                                }
                                catch { }

                                #endregion
                            }
                        }
                        else if (run_model.Model.TC_Type == DataCompareTypes.DataCompare || run_model.Model.TC_Type == DataCompareTypes.Report)
                        {
                            #region Report validation
                            run_model.Source_Extract_startTime = DateTime.Now;
                            var src_main = await RunReport(run_model.Model, "SOURCE_REPORT");
                            // Outside the DATA format, the first element of the report result is
                            // the exported file as a byte array. Null or zero length counts as no
                            // data.
                            run_model.Model.Source_Data = (byte[])src_main.FirstOrDefault();
                            if (run_model.Model.Source_Data == null || (run_model.Model.Source_Data != null && run_model.Model.Source_Data.Length <= 0))
                            {
                                // When the report run left text in Model.Message, that text is
                                // appended in place of the default no-data message.
                                if (string.IsNullOrEmpty(run_model.Model.Message))
                                {
                                    run_model.Message += "No Data Returned for Source Report";
                                }
                                else
                                {
                                    run_model.Message += run_model.Model.Message;
                                }
                                bool bVal = false;
                                bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["EmptyDataAsWarning"].ToString(), out bVal);
                                if (bVal)
                                {
                                    run_model.RunStatus = EStatus.ValidationWarning;
                                }
                                else
                                {
                                    run_model.RunStatus = EStatus.Error;
                                }
                                return;
                            }
                            run_model.Source_extract_EndTime = DateTime.Now;

                            run_model.Target_Extract_startTime = DateTime.Now;
                            var trg_main = await RunReport(run_model.Model, "TARGET_REPORT");
                            run_model.Model.Target_Data = (byte[])trg_main.FirstOrDefault();
                            if (run_model.Model.Target_Data == null || (run_model.Model.Target_Data != null && run_model.Model.Target_Data.Length <= 0))
                            {
                                if (string.IsNullOrEmpty(run_model.Model.Message))
                                {
                                    run_model.Message += "No Data Returned for Target Report/Query";
                                }
                                else
                                {
                                    run_model.Message += run_model.Model.Message;
                                }
                                bool bVal = false;
                                bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["EmptyDataAsWarning"].ToString(), out bVal);
                                if (bVal)
                                {
                                    run_model.RunStatus = EStatus.ValidationWarning;
                                }
                                else
                                {
                                    run_model.RunStatus = EStatus.Error;
                                }
                                return;
                            }
                            run_model.Target_extract_EndTime = DateTime.Now;

                            // PDF output is compared as page content. Any other format goes to
                            // CompareExcelData, which receives the format name.
                            if (run_model.Model.DefaultFormat.ToUpper().Equals("PDF"))
                            {
                                string compare_result = string.Empty;
                                bool has_pdf_errors = false;
                                string src_content = string.Empty;
                                string trg_content = string.Empty;
                                // The raw bytes are also decoded as UTF-8 text. This text stands
                                // in for a side's PDF text when GetTextFromPDF returns null or
                                // empty.
                                using (StreamReader src_reader = new StreamReader(new MemoryStream(run_model.Model.Source_Data), Encoding.UTF8))
                                {
                                    src_content = src_reader.ReadToEnd();
                                }
                                using (StreamReader trg_reader = new StreamReader(new MemoryStream(run_model.Model.Target_Data), Encoding.UTF8))
                                {
                                    trg_content = trg_reader.ReadToEnd();
                                }
                                string src_pdf_text = PDFText.GetTextFromPDF(run_model.Model.Source_Data);
                                if (string.IsNullOrEmpty(src_pdf_text))
                                {
                                    src_pdf_text = src_content;
                                }
                                string trg_pdf_text = PDFText.GetTextFromPDF(run_model.Model.Target_Data);
                                if (string.IsNullOrEmpty(trg_pdf_text))
                                {
                                    trg_pdf_text = trg_content;
                                }
                                // The error check runs on the text of both sides, and a hit on
                                // either side sets has_pdf_errors. That flag is applied after the
                                // status is decided.
                                if (CheckHtml.CheckPDFErrors(src_pdf_text) || CheckHtml.CheckPDFErrors(trg_pdf_text))
                                {
                                    has_pdf_errors = true;
                                }
                                // The compare uses the raw bytes, the configured compare type and
                                // each side's coordinates. Only its result text, not the extracted
                                // text above, decides the status.
                                compare_result = DataCompareLib.Instance.ComparePdfData(run_model.Model.Source_Data, run_model.Model.Target_Data, Settings.CompareType.Type.ToString(), run_model.Model.Source_Coordinates, run_model.Model.Target_Coordinates);
                                Logger4Net.Write(LogLevel.Info, "Compare PDF result:" + compare_result);
                                bool has_fail_string = false;
                                // PDFComparisonFailStrings is a comma-separated list. Empty
                                // entries are dropped, and each remaining entry is matched
                                // case-insensitively as a substring of the compare result.
                                // Example: "mismatch,differ" matches a result containing "Pages
                                // DIFFER" on the second entry and stops there. Entries are not
                                // trimmed, so "mismatch, differ" looks for " differ" with a
                                // leading space.
                                string fail_strings = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["PDFComparisonFailStrings"].ToString();
                                string[] fail_string_list = fail_strings.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                                foreach (string fail_string in fail_string_list)
                                {
                                    if (compare_result.ToLower().Contains(fail_string.ToLower()))
                                    {
                                        has_fail_string = true;
                                        break;
                                    }
                                }
                                // The checks run in order. The text for code 0xBIV230 appearing in
                                // the result makes the case Error. Otherwise a fail string makes
                                // it ValidationFailure. An empty result, or one with neither,
                                // counts as ValidationSuccess.
                                if (!string.IsNullOrEmpty(compare_result) && compare_result.Contains(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString()))
                                {
                                    run_model.Message += GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString();
                                    run_model.RunStatus = EStatus.Error;
                                }
                                else if (!string.IsNullOrEmpty(compare_result) && has_fail_string)
                                {
                                    run_model.Message += GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV227").ToString();
                                    run_model.RunStatus = EStatus.ValidationFailure;
                                }
                                else
                                {
                                    run_model.RunStatus = EStatus.ValidationSuccess;
                                }
                                // PDF errors override the decision above. Whatever status was set,
                                // Error included, the case becomes ValidationFailure, with the
                                // 0xBIV374 text on a new line.
                                if (has_pdf_errors)
                                {
                                    run_model.Message = run_model.Message + Environment.NewLine + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV374").ToString();
                                    run_model.RunStatus = EStatus.ValidationFailure;
                                }
                            }
                            else
                            {
                                // Unlike the PDF branch, the spreadsheet compare result is
                                // appended to the run message in full. The checks that follow also
                                // treat the 0xBIV367 text as Error, ahead of the fail strings.
                                string compare_result = DataCompareLib.Instance.CompareExcelData(run_model.Model.Source_Data, run_model.Model.Target_Data, run_model.Model.DefaultFormat);
                                run_model.Message += compare_result;
                                bool has_fail_string = false;
                                string fail_strings = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["PDFComparisonFailStrings"].ToString();
                                string[] fail_string_list = fail_strings.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                                foreach (string fail_string in fail_string_list)
                                {
                                    if (compare_result.ToLower().Contains(fail_string.ToLower()))
                                    {
                                        has_fail_string = true;
                                        break;
                                    }
                                }
                                if (!string.IsNullOrEmpty(compare_result) && compare_result.Contains(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString()))
                                {
                                    run_model.Message += GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString();
                                    run_model.RunStatus = EStatus.Error;
                                }
                                else if (!string.IsNullOrEmpty(compare_result) && compare_result.Contains(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV367").ToString()))
                                {
                                    run_model.Message += GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV367").ToString();
                                    run_model.RunStatus = EStatus.Error;
                                }
                                else if (!string.IsNullOrEmpty(compare_result) && has_fail_string)
                                {
                                    run_model.Message += GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV227").ToString();
                                    run_model.RunStatus = EStatus.ValidationFailure;
                                }
                                else
                                {
                                    run_model.RunStatus = EStatus.ValidationSuccess;
                                }
                            }
                            #endregion
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception inside the body, from extraction, database work or the
                        // compares, ends the case as Error. The exception message is appended to
                        // whatever the message already holds.
                        run_model.RunStatus = EStatus.Error;
                        run_model.Message += ex.Message;
                    }
                }
                catch (Exception ex)
                {

                    // Reached only for exceptions from the two logging calls before the inner try,
                    // with the same Error handling.
                    run_model.RunStatus = EStatus.Error;
                    run_model.Message += ex.Message;

                }
            }
            finally
            {
                // EndTime is set on every way out. RunDuration is the fractional number of seconds
                // between start and end, for example 2.5 for a run of two and a half seconds.
                run_model.EndTime = DateTime.Now;
                if (run_model.StartTime.HasValue)
                {
                    if (run_model.EndTime.HasValue)
                        run_model.RunDuration = (run_model.EndTime.Value - run_model.StartTime.Value).TotalSeconds;
                }
                if (run_model.RunStatus != EStatus.Error || run_model.RunStatus != EStatus.ValidationFailure)
                {
                    // Remove from browser Pool
                    BrowserPoolCallbackMessage(new CustomDelegateArgs()
                    {
                        Name = "browser",
                        Data = run_model.Model.Source_BrowserControl,
                        Message = run_model.Model.SourceUniqueId,
                        Action = "Remove",
                        Type = CustomEventArgType.OwnerContext,
                        Id = run_model.Model.TestCaseId
                    });
                    // The target browser entry is removed only for DataCompare and Report cases,
                    // the routes whose target came from a report; the other routes send only the
                    // source Remove message. Each message carries the browser control as Data, the
                    // side's unique id as Message, and the test case id.
                    if (run_model.Model.TC_Type == DataCompareTypes.DataCompare || run_model.Model.TC_Type == DataCompareTypes.Report)
                    {
                        BrowserPoolCallbackMessage(new CustomDelegateArgs()
                        {
                            Name = "browser",
                            Data = run_model.Model.Target_BrowserControl,
                            Message = run_model.Model.TargetUniqueId,
                            Action = "Remove",
                            Type = CustomEventArgType.OwnerContext,
                            Id = run_model.Model.TestCaseId
                        });

                    }

                }
                // The run message is trimmed before saving. For example, when the PDF error text
                // was added to an empty message, the leading newline is dropped.
                run_model.Message = run_model.Message.Trim();
                // The result is stored on every way out, a side that returned no data included:
                // inserted the first time, updated with the final status after.
                if (run_model.Id == 0)
                {
                    DBHelper.SaveResultToRunHistory(run_model, Test_Plan);
                }
                else
                {
                    DBHelper.UpdateTestCaseRun(run_model, Test_Plan);
                }
            }
        }

    }
}
