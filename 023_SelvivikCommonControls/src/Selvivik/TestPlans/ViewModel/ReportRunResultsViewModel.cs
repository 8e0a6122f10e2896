/*
 * Turns one stored run of a source-versus-target comparison into bindable view state: counts,
 * percentages, chart data, a coloured status message and result grids. Assigning SelectedRun_Model
 * drives all of it. FillRunView parses the source and target CSV bytes and copies the stored
 * counts into a fresh RunStatus. GetValidationData, GetResultSet, CustomizeResultsData and
 * ProcessData then parse the XML result slots into grids, and GetCurrent_RunDetails queries row
 * counts and derives the summary. Run_Status is the shared state these steps read and write, and
 * Test_Plan must be set before the run because the SQLite file name uses the plan id. Most loading
 * methods catch and log their own exceptions.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Report;
using Selvivik.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;
using Telerik.Windows.Controls.GridView;
using System.IO;
using Selvivik.Common.Configuration;
using DataTable = System.Data.DataTable;
using ValueLabelPair = Selvivik.CommonControls.ViewModel.ValueLabelPair;
using RunStatus = Selvivik.CommonControls.ViewModel.RunStatus;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class ReportRunResultsViewModel : SelvivikViewModelBase
    {
        /// <summary>
        /// Leaves Run_Status, SelectedRun_Model and Test_Plan null until they are assigned, so no
        /// loading method may run before SelectedRun_Model is set.
        /// </summary>
        public ReportRunResultsViewModel()
        {
        }
        DataSet dtDiffActualResult = new DataSet();
        DataTable dt = new DataTable();
        /// <summary>
        /// The order of the two assignments matters. Assigning SelectedRun_Model loads the whole
        /// run at once, and for SQLite repositories that load builds the database file name from
        /// Test_Plan.Id, so Test_Plan must already be in place.
        /// </summary>
        public ReportRunResultsViewModel(ReportRunModel runModel, TestPlan t_plan)
        {
            Test_Plan = t_plan;
            SelectedRun_Model = runModel;
        }
        #region Fields

        private DelegateCommand _ExporttoExcelCommand = null;
        /// <summary>
        /// Created on first read and then cached, so every binding receives the same command
        /// instance.
        /// </summary>
        public DelegateCommand ExporttoExcelCommand
        {
            get
            {
                if (_ExporttoExcelCommand == null)
                {
                    _ExporttoExcelCommand = new DelegateCommand(ExporttoExcelReport);
                }
                return _ExporttoExcelCommand;
            }
        }

        private void ExporttoExcelReport(object obj)
        {
        }

        private RunStatus _run_status = null;

        /// <summary>
        /// A null assignment is ignored but still raises PropertyChanged, so bindings refresh
        /// against the existing RunStatus. FillRunView assigns a new instance for each run, and the
        /// loading methods then write its members directly rather than through this setter.
        /// </summary>
        public RunStatus Run_Status
        {
            get
            {
                return _run_status;
            }
            set
            {
                if (value != null)
                {
                    _run_status = value;
                }
                this.OnPropertyChanged(() => Run_Status);
            }
        }

        List<ValueLabelPair> _Data = null;

        /// <summary>
        /// Chart source for the unmatched-versus-matched split. Null is ignored, as in Run_Status.
        /// List&lt;T&gt; raises no change events on Add, so GetCurrent_RunDetails raises the
        /// notification again after filling it.
        /// </summary>
        public List<ValueLabelPair> Data
        {
            get { return _Data; }
            set
            {
                if (value != null)
                {
                    _Data = value;
                }
                this.OnPropertyChanged(() => Data);
            }
        }

        string measure_Where_Cond = "";


        private ReportRunModel _selectedRun = null;

        /// <summary>
        /// Assigning a run performs the full load before the status colour is chosen and before
        /// PropertyChanged fires, so listeners of SelectedRun_Model already see a populated
        /// Run_Status and result tables.
        /// </summary>
        public ReportRunModel SelectedRun_Model
        {
            get
            {
                return _selectedRun;
            }
            set
            {
                if (value != null)
                {
                    _selectedRun = value;
                    // FillRunView and GetCurrent_RunDetails are declared async void but contain no
                    // await, so both run to completion on the caller's thread before the colour
                    // logic below runs.
                    FillRunView();

                    // Only the six statuses listed here avoid the red branch. Every other status
                    // string, compared upper-cased, shows its message in red.
                    if (value.RunStatus.ToString().ToUpper() != "PASS" && value.RunStatus.ToString().ToUpper() != "SUCCESS" && value.RunStatus.ToString().ToUpper() != "RUNNING" && value.RunStatus.ToString().ToUpper() != "QUEUED" && value.RunStatus.ToString().ToUpper() != "NOT VERIFIED" && value.RunStatus.ToString().ToUpper() != "INITIALIZING")
                    {
                        // Every branch copies the same Message; only the colour name differs by
                        // status.
                        ErrorMessageOnSelectedRun = value.Message;
                        ErrorMessageOnSelectedRunColor = "Red";
                    }
                    else if (value.RunStatus.ToString().ToUpper() == "RUNNING" || value.RunStatus.ToString().ToUpper() == "QUEUED")
                    {
                        ErrorMessageOnSelectedRun = value.Message;
                        ErrorMessageOnSelectedRunColor = "Orange";

                    }
                    else if (value.RunStatus.ToString().ToUpper() == "SUCCESS" || value.RunStatus.ToString().ToUpper() == "PASS")
                    {
                        ErrorMessageOnSelectedRun = value.Message;
                        ErrorMessageOnSelectedRunColor = "Green";

                    }
                    else if (value.RunStatus.ToString().ToUpper() == "NOT VERIFIED")
                    {
                        ErrorMessageOnSelectedRun = value.Message;
                        ErrorMessageOnSelectedRunColor = "DeepPink";

                    }
                    else if (value.RunStatus.ToString().ToUpper() == "INITIALIZING")
                    {
                        ErrorMessageOnSelectedRun = value.Message;
                        ErrorMessageOnSelectedRunColor = "Grey";

                    }
                }
                this.OnPropertyChanged(() => SelectedRun_Model);
            }
        }

        private string _errorMessageOnSelectedRunColor;
        /// <summary>
        /// Null or empty is stored back as String.Empty, so bindings never receive null.
        /// SelectedRun_Model sets this to a colour name such as Red, Orange, Green, DeepPink or
        /// Grey.
        /// </summary>
        public string ErrorMessageOnSelectedRunColor
        {
            get
            {
                if (string.IsNullOrEmpty(_errorMessageOnSelectedRunColor))
                {
                    _errorMessageOnSelectedRunColor = String.Empty;
                }
                return _errorMessageOnSelectedRunColor;
            }
            set
            {
                _errorMessageOnSelectedRunColor = value;
                this.OnPropertyChanged(() => ErrorMessageOnSelectedRunColor);
            }
        }


        string _errorMessageOnSelectedRun;
        /// <summary>
        /// Normalised like the colour: null is turned into String.Empty on read.
        /// </summary>
        public string ErrorMessageOnSelectedRun
        {
            get
            {
                if (string.IsNullOrEmpty(_errorMessageOnSelectedRun))
                {
                    _errorMessageOnSelectedRun = String.Empty;
                }
                return _errorMessageOnSelectedRun;
            }
            set
            {
                _errorMessageOnSelectedRun = value;
                this.OnPropertyChanged(() => ErrorMessageOnSelectedRun);
            }
        }
        TestPlan _test_plan = null;

        public TestPlan Test_Plan
        {
            get
            {
                return _test_plan;
            }
            set
            {
                _test_plan = value;
                this.OnPropertyChanged(() => Test_Plan);
            }
        }
        int _totalRowsCount;
        public int TotalRowsCount
        {
            get { return _totalRowsCount; }
            set
            {
                _totalRowsCount = value;
                this.OnPropertyChanged(() => TotalRowsCount);
            }
        }

        /// <summary>
        /// Four view flags. ResultsSelectionAction clears all of them and then sets exactly one,
        /// and FillRunView sets the validations flag when a run loads.
        /// </summary>
        bool _validationResultSelected;
        public bool ValidationResultSelected
        {
            get { return _validationResultSelected; }
            set
            {
                _validationResultSelected = value;
                this.OnPropertyChanged(() => ValidationResultSelected);
            }
        }
        bool _ValidationMatchedSelected;

        public bool ValidationMatchedSelected
        {
            get { return _ValidationMatchedSelected; }
            set
            {
                _ValidationMatchedSelected = value;
                this.OnPropertyChanged(() => ValidationMatchedSelected);
            }
        }


        bool _sourceResultSelected;
        public bool SourceResultSelected
        {
            get { return _sourceResultSelected; }
            set
            {
                _sourceResultSelected = value;
                this.OnPropertyChanged(() => SourceResultSelected);
            }
        }

        bool _targetResultSelected;
        public bool TargetResultSelected
        {
            get { return _targetResultSelected; }
            set
            {
                _targetResultSelected = value;
                this.OnPropertyChanged(() => TargetResultSelected);
            }
        }
        /// <summary>
        /// Picks the result view from a text parameter that is compared lower-cased. Null returns
        /// before any flag changes. Example: "Target" leaves only TargetResultSelected true, and an
        /// unrecognised value such as "all" falls back to the validations view.
        /// </summary>
        private void ResultsSelectionAction(object param)
        {
            try
            {
                if (param == null)
                {
                    return;
                }
                // Clearing all four flags first keeps at most one of them true after the switch.
                SourceResultSelected = false;
                TargetResultSelected = false;
                ValidationResultSelected = false;
                ValidationMatchedSelected = false;
                switch (param.ToString().ToLower())
                {
                    case "source":
                        {
                            SourceResultSelected = true;
                            break;
                        }
                    case "target":
                        {
                            TargetResultSelected = true;
                            break;
                        }
                    case "validations":
                        {
                            ValidationResultSelected = true;
                            break;
                        }
                    case "matched":
                        {
                            ValidationMatchedSelected = true;
                            break;
                        }
                    default:
                        {
                            ValidationResultSelected = true;
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }


        /// <summary>
        /// Loads a run in a fixed order: file-based source and target data, counts copied from the
        /// model, parsed validation results, and finally database counts with the derived summary.
        /// </summary>
        private async void FillRunView()
        {
            bool flag = true;
            // A fresh RunStatus for each run. GetSourceData and GetTargetData write SourceCount
            // and TargetCount into it, so it has to exist before they are called.
            Run_Status = new RunStatus();

            // The counts set by these two calls are the parsed CSV row counts, limited by
            // MaxRowsCount. GetCurrent_RunDetails overwrites them with database counts whenever
            // its queries return a row.
            GetSourceData();
            GetTargetData();
            // The model's counts are stored as strings. Later steps parse them back with
            // Convert.ToInt64 or Int32.Parse, and ProcessData concatenates them into its labels.
            Run_Status.DifferencesCount = this.SelectedRun_Model.KEY_DATA_DIFF_Count.ToString();
            Run_Status.MatchedCount = this.SelectedRun_Model.MATCHED_VAL_Count.ToString();
            // MatchedCount and MatchedRowCount are both taken from MATCHED_VAL_Count.
            Run_Status.MatchedRowCount = this.SelectedRun_Model.MATCHED_VAL_Count.ToString();
            Run_Status.OnlySourceCount = this.SelectedRun_Model.ONLY_IN_SRC_Count.ToString();
            Run_Status.OnlyTargetCount = this.SelectedRun_Model.ONLY_IN_TGT_Count.ToString();
            Run_Status.SourceDuplicatesCount = System.Convert.ToInt64(SelectedRun_Model.DUPLICATE_SOURCE_CNT.ToString());
            Run_Status.TargetDuplicatesCount = System.Convert.ToInt64(SelectedRun_Model.DUPLICATE_TARGET_CNT.ToString());
            // The validations view is the tab selected whenever a run is loaded.
            ValidationResultSelected = true;


            // Validation data is parsed before the run details. ProcessData builds its RESULT
            // TYPE labels from the OnlySource, OnlyTarget, Differences and Matched counts set
            // above.
            GetValidationData(SelectedRun_Model);

            // Runs last because it reads the string counts stored above and recomputes the
            // duplicate, unmatched and percentage fields from them.
            GetCurrent_RunDetails();
        }
        private string _QueryType = null;
        /// <summary>
        /// Normalised like the message properties: null becomes String.Empty on read.
        /// </summary>
        public string QueryType
        {
            get
            {
                if (string.IsNullOrEmpty(_QueryType))
                {
                    _QueryType = String.Empty;
                }
                return _QueryType;
            }
            set
            {
                _QueryType = value;
                this.OnPropertyChanged(() => QueryType);
            }
        }

        /// <summary>
        /// Runs SQL against the repository database of the run's model. AddDatabase registers the
        /// repository first, and it is then looked up by its Display_name. Errors are logged and an
        /// empty DataSet is returned, so callers check Tables.Count before reading any table.
        /// </summary>
        public static DataSet ExceuteQuery(TestPlan testPlan, ReportRunModel runModel, string sql)
        {
            DataSet dsTargetSqlLite = new DataSet();
            try
            {
                ConfigurationHelper.SetCultureSettings();
                Selvivik.Data.DBManager.AddDatabase(runModel.Model.BIModel.Repository);
                Selvivik.Common.Data.Database database = Selvivik.Data.DBManager.Databases[runModel.Model.BIModel.Repository.Display_name];
                // The result table is named "Table"; callers read it by index 0.
                dsTargetSqlLite = Selvivik.Common.Data.DB.CreateDataSet(database, sql, "Table");
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return dsTargetSqlLite;
        }

        /// <summary>
        /// Runs SQL against a per-test-case SQLite file in the application's Database folder.
        /// Example: plan id 7 and test case id 12 give Database\SelvivikSQLLite7_12.db. As in
        /// ExceuteQuery, any error is logged and an empty DataSet is returned.
        /// </summary>
        public static DataSet ExceuteSQLLIteQuery(TestPlan testPlan, ReportRunModel runModel, string sql)
        {
            DataSet dsTargetSqlLite = new DataSet();
            try
            {
                ConfigurationHelper.SetCultureSettings();
                string DestinationDBdataSource = System.IO.Path.Combine(ConfigurationHelper.AppDirectory, @"Database", ("SelvivikSQLLite" + testPlan.Id + "_" + runModel.Model.TestCaseId + ".db"));

                string strConnDestinationDB = @"Data Source=" + DestinationDBdataSource.ToString() + ";Version=3;New=False;Compress=True;";

                // The using blocks dispose the command and connection even when Open or Fill
                // throws; the outer catch then logs the exception.
                using (System.Data.SQLite.SQLiteConnection cnDestinationDB = new System.Data.SQLite.SQLiteConnection(strConnDestinationDB))
                {
                    using (System.Data.SQLite.SQLiteCommand oCmdDestinationDB = cnDestinationDB.CreateCommand())
                    {
                        cnDestinationDB.Open();
                        oCmdDestinationDB.CommandText = sql;
                        using (System.Data.SQLite.SQLiteDataAdapter dataAdapt = new System.Data.SQLite.SQLiteDataAdapter(oCmdDestinationDB))
                        {
                            // Fill adds one table per result set, so each count query yields a
                            // single one-row table.
                            dataAdapt.Fill(dsTargetSqlLite);
                            dataAdapt.Dispose();
                            try
                            {
                                cnDestinationDB.Close();
                            }
                            catch { }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return dsTargetSqlLite;
        }


        /// <summary>
        /// Fetches row counts for the source and target tables, then derives the duplicate texts,
        /// unmatched and matched totals, percentages, duration and chart data from the run's stored
        /// counts. Any exception is logged and stops the remaining steps.
        /// </summary>
        private async void GetCurrent_RunDetails()
        {
            try
            {
                DataTable dtSrc = new DataTable();
                dtSrc = new DataTable();
                DataSet dsTargetSqlLite = new DataSet();
                string sCnt = "0";
                // SQLite and SQLITETEMPL repositories are read from the per-plan SQLite file;
                // every other repository type goes through the registered database.
                if (SelectedRun_Model.Model.BIModel.Repository.DBType == SupportedDBType.SQLite || SelectedRun_Model.Model.BIModel.Repository.DBType == SupportedDBType.SQLITETEMPL)
                {
                    dsTargetSqlLite = ExceuteSQLLIteQuery(this.Test_Plan, this.SelectedRun_Model, "Select Count(*) as cnt from " + SelectedRun_Model.Source_Table_Name);
                }
                else
                {
                    dsTargetSqlLite = ExceuteQuery(this.Test_Plan, this.SelectedRun_Model, "Select Count(*) as cnt from " + SelectedRun_Model.Source_Table_Name);
                }

                // A failed query returns an empty DataSet and skips this update, so SourceCount
                // keeps the CSV row count set by GetSourceData.
                if (dsTargetSqlLite.Tables.Count > 0)
                {
                    dtSrc = dsTargetSqlLite.Tables[0];

                    if (dtSrc.Rows.Count > 0)
                    {
                        sCnt = dtSrc.Rows[0]["cnt"].ToString();
                        // Int32.Parse throws for a count above Int32.MaxValue; the catch below
                        // logs it and the rest of the summary is not computed.
                        Run_Status.SourceCount = Int32.Parse(sCnt);
                    }
                }


                if (SelectedRun_Model.Model.BIModel.Repository.DBType == SupportedDBType.SQLite || SelectedRun_Model.Model.BIModel.Repository.DBType == SupportedDBType.SQLITETEMPL)
                {
                    dsTargetSqlLite = ExceuteSQLLIteQuery(this.Test_Plan, this.SelectedRun_Model, "Select Count(*) as cnt from " + SelectedRun_Model.Target_Table_Name);
                }
                else
                {
                    dsTargetSqlLite = ExceuteQuery(this.Test_Plan, this.SelectedRun_Model, "Select Count(*) as cnt from " + SelectedRun_Model.Target_Table_Name);
                }

                // Same handling for the target count: no table or no row leaves TargetCount at the
                // value set by GetTargetData.
                if (dsTargetSqlLite.Tables.Count > 0)
                {
                    dtSrc = dsTargetSqlLite.Tables[0];

                    if (dtSrc.Rows.Count > 0)
                    {
                        sCnt = dtSrc.Rows[0]["cnt"].ToString();
                        Run_Status.TargetCount = Int32.Parse(sCnt);
                    }
                }

                Run_Status.SourceDuplicatesCount = System.Convert.ToInt64(SelectedRun_Model.DUPLICATE_SOURCE_CNT.ToString());

                // Example: 3 duplicates show "(3)" in Red, and 0 shows "(No Duplicates)" in Black.
                // A negative count also takes the second branch.
                if (Run_Status.SourceDuplicatesCount > 0)
                {
                    Run_Status.SourceDuplicatesText = "(" + Run_Status.SourceDuplicatesCount + ")";
                    Run_Status.SourceDuplicatesForeground = "Red";
                }
                else
                {
                    Run_Status.SourceDuplicatesText = "(No Duplicates)";
                    Run_Status.SourceDuplicatesForeground = "Black";
                }
                Run_Status.TargetDuplicatesCount = System.Convert.ToInt64(SelectedRun_Model.DUPLICATE_TARGET_CNT.ToString());

                if (Run_Status.TargetDuplicatesCount > 0)
                {
                    Run_Status.TargetDuplicatesText = "(" + Run_Status.TargetDuplicatesCount + ")";
                    Run_Status.TargetDuplicatesForeground = "Red";
                }
                else
                {
                    Run_Status.TargetDuplicatesText = "(No Duplicates)";
                    Run_Status.TargetDuplicatesForeground = "Black";
                }
                Run_Status.MatchedRowCount = SelectedRun_Model.MATCHED_VAL_Count.ToString();
                Run_Status.DifferencesCount = SelectedRun_Model.KEY_DATA_DIFF_Count.ToString();
                // The model's count only decides whether to fall back to zero; the parsed value is
                // the string FillRunView stored in Run_Status. The "0 " fallback still parses,
                // because Int64 parsing accepts trailing white space.
                long onlysourcecount = System.Convert.ToInt64(string.IsNullOrEmpty(SelectedRun_Model.ONLY_IN_SRC_Count.ToString()) ? "0 " : Run_Status.OnlySourceCount);
                long onlytargetcount = System.Convert.ToInt64(string.IsNullOrEmpty(SelectedRun_Model.ONLY_IN_TGT_Count.ToString()) ? "0" : Run_Status.OnlyTargetCount);
                long differencescount = System.Convert.ToInt64(string.IsNullOrEmpty(Run_Status.DifferencesCount) ? "0" : Run_Status.DifferencesCount);
                long matchedcount = System.Convert.ToInt64(string.IsNullOrEmpty(Run_Status.MatchedRowCount) ? "0" : Run_Status.MatchedRowCount);
                if ((differencescount + matchedcount) != 0)
                {
                    Run_Status.UnmatchedPercentage = "(" + Math.Round(((differencescount + onlysourcecount + onlytargetcount) * 100 * 1.0 / (differencescount + matchedcount)), 1).ToString() + "%)";
                }
                else
                {
                    Run_Status.UnmatchedPercentage = "(0%)";
                }
                // Unmatched is the sum of only-in-source, only-in-target and differences. Example:
                // 2 + 3 + 5 gives 10.
                Run_Status.UnmatchedCount = (onlysourcecount + onlytargetcount + differencescount).ToString();

                long unmatchedrowcount = System.Convert.ToInt64(string.IsNullOrEmpty(Run_Status.UnmatchedCount) ? "0" : Run_Status.UnmatchedCount);
                // This replaces the percentage set just above. Its denominator is all compared
                // rows, unmatched plus matched. Example: 10 unmatched and 90 matched give (10%)
                // here and (90%) for MatchedPercentage. Both are rounded to one decimal with
                // Math.Round's default midpoint-to-even rule.
                if ((unmatchedrowcount + matchedcount) != 0)
                {
                    Run_Status.UnmatchedPercentage = "(" + Math.Round(((differencescount + onlysourcecount + onlytargetcount) * 100 * 1.0 / (unmatchedrowcount + matchedcount)), 1).ToString() + "%)";
                }
                else
                {
                    Run_Status.UnmatchedPercentage = "(0%)";
                }
                if ((unmatchedrowcount + matchedcount) != 0)
                {
                    Run_Status.MatchedPercentage = "(" + Math.Round((matchedcount * 100 * 1.0 / (unmatchedrowcount + matchedcount)), 1).ToString() + "%)";
                }
                else
                {
                    Run_Status.MatchedPercentage = "(0%)";
                }
                // MatchedCount is copied from MatchedRowCount here, after the percentages, so the
                // chart below reads the same value used in the percentage.
                Run_Status.MatchedCount = Run_Status.MatchedRowCount;

                Run_Status.TestCaseStatus = this.SelectedRun_Model.RunStatus.ToString();
                // The duration is shown rounded to two decimal places.
                Run_Status.TestCaseDuration = Math.Round(this.SelectedRun_Model.RunDuration, 2).ToString();


                // A new list is assigned first and then filled. The explicit OnPropertyChanged
                // afterwards lets bindings see both items. Int32.Parse throws if either count
                // exceeds Int32.MaxValue, and the catch below then leaves the list partly filled.
                Data = new List<ValueLabelPair>();
                Data.Add(new ValueLabelPair { Value = Int32.Parse(Run_Status.UnmatchedCount), Label = "UnMatched" });
                Data.Add(new ValueLabelPair { Value = Int32.Parse(Run_Status.MatchedCount), Label = "Matched" });
                OnPropertyChanged(() => Data);
                sCnt = string.Empty;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }


        /// <summary>
        /// Parses a run's XML result payloads. Matched rows and the two duplicate sets are read
        /// here into bindable tables, and all six slots are then passed to GetResultSet for the
        /// combined grid.
        /// </summary>
        public void GetValidationData(ReportRunModel runModel)
        {
            try
            {
                // Slot order is fixed, and GetResultSet reads slots 2 to 5 by index. The slots
                // are 0 source duplicates, 1 target duplicates, 2 only in source, 3 only in
                // target, 4 differences and 5 matched. Empty or null inputs become empty strings,
                // so Trim never sees null.
                string[] resultDatas = new string[6];
                if (!string.IsNullOrEmpty(runModel.DUPLICATE_SOURCE_DATA))
                {
                    resultDatas[0] = runModel.DUPLICATE_SOURCE_DATA.ToString();
                }
                else { resultDatas[0] = string.Empty; }
                if (!string.IsNullOrEmpty(runModel.DUPLICATE_TARGET_DATA))
                {
                    resultDatas[1] = runModel.DUPLICATE_TARGET_DATA.ToString();
                }
                else
                    resultDatas[1] = string.Empty;
                if (!string.IsNullOrEmpty(runModel.ONLY_IN_SRC_Data))
                {
                    resultDatas[2] = runModel.ONLY_IN_SRC_Data.ToString();
                }
                else
                    resultDatas[2] = string.Empty;
                if (!string.IsNullOrEmpty(runModel.ONLY_IN_TGT_Data))
                {
                    resultDatas[3] = runModel.ONLY_IN_TGT_Data.ToString();
                }
                else
                    resultDatas[3] = string.Empty;
                if (!string.IsNullOrEmpty(runModel.KEY_DATA_DIFF_Data))
                {
                    resultDatas[4] = runModel.KEY_DATA_DIFF_Data.ToString();
                }
                else { resultDatas[4] = string.Empty; }
                if (!string.IsNullOrEmpty(runModel.MATCHED_VAL_Data))
                {
                    resultDatas[5] = runModel.MATCHED_VAL_Data.ToString();
                }
                else { resultDatas[5] = string.Empty; }

                #region Matched

                // Only the first table of the payload is kept. Whitespace-only text passes this
                // check but fails the Trim check below, so MatchedRowsData keeps its previous
                // value.
                if (resultDatas[5] != null && !string.IsNullOrEmpty(resultDatas[5]))
                {
                    string datasetJson = resultDatas[5];

                    StringReader reader = new StringReader(datasetJson);
                    if (!String.IsNullOrEmpty(datasetJson.Trim()))
                    {
                        reader = new StringReader(datasetJson);
                        DataSet dataset = new DataSet();
                        // ReadXml infers the schema from the XML when none is embedded. Malformed
                        // text throws, and the catch at the end of this method then skips every
                        // later step, GetResultSet included.
                        dataset.ReadXml(reader);
                        if (dataset.Tables != null && dataset.Tables.Count > 0)
                        {
                            // CustomizeResultsData later replaces MatchedRowsData with a schema
                            // copy of the chosen table. The table set here is what shows only if
                            // that step fails before reaching it.
                            MatchedRowsData = dataset.Tables[0].Copy();
                        }
                        else
                            MatchedRowsData = new DataTable();
                    }
                }
                else
                    MatchedRowsData = new DataTable();
                #endregion

                #region Source Duplicate Data

                if (resultDatas[0] != null && !string.IsNullOrEmpty(resultDatas[0]))
                {
                    string datasetJson = resultDatas[0];

                    StringReader reader = new StringReader(datasetJson);
                    if (!String.IsNullOrEmpty(datasetJson.Trim()))
                    {
                        reader = new StringReader(datasetJson);
                        DataSet dataset = new DataSet();
                        dataset.ReadXml(reader);
                        // Unlike the matched branch, a payload with no tables leaves
                        // SourceDuplicateData unchanged rather than emptying it.
                        if (dataset.Tables != null && dataset.Tables.Count > 0)
                        {
                            SourceDuplicateData = dataset.Tables[0].Copy();
                        }
                    }
                }
                else
                    SourceDuplicateData = new DataTable();
                #endregion

                #region Target Duplicate Data

                // Target duplicates follow the same rules as source duplicates, including keeping
                // the old value for a payload with no tables.
                if (resultDatas[1] != null && !string.IsNullOrEmpty(resultDatas[1]))
                {
                    string datasetJson = resultDatas[1];

                    StringReader reader = new StringReader(datasetJson);
                    if (!String.IsNullOrEmpty(datasetJson.Trim()))
                    {
                        reader = new StringReader(datasetJson);
                        DataSet dataset = new DataSet();
                        dataset.ReadXml(reader);
                        if (dataset.Tables != null && dataset.Tables.Count > 0)
                        {
                            TargetDuplicateData = dataset.Tables[0].Copy();
                        }
                    }
                }
                else
                    TargetDuplicateData = new DataTable();
                #endregion


                // Called after the duplicate and matched tables are set, because
                // CustomizeResultsData reassigns MatchedRowsData.
                GetResultSet(resultDatas);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Builds one DataSet from slots 2 to 5, renaming each slot's first table to the name
        /// CustomizeResultsData looks up. An empty slot adds no table, so a later lookup for that
        /// name returns null.
        /// </summary>
        private void GetResultSet(string[] Results)
        {

            try
            {
                DataSet dsResult = new DataSet();
                try
                {
                    // When the array comes from GetValidationData every slot holds at least an
                    // empty string, so Trim below never receives null.
                    string datasetJson = Results[2];

                    StringReader reader = new StringReader(datasetJson);
                    datasetJson = Results[2];
                    if (!String.IsNullOrEmpty(datasetJson.Trim()))
                    {
                        DataSet dataset = new DataSet();
                        reader = new StringReader(datasetJson);
                        dataset.ReadXml(reader);
                        if (dataset.Tables != null && dataset.Tables.Count > 0)
                        {

                            // The table is renamed before it is copied, so the copy carries the
                            // name OnlyA. CustomizeResultsData looks tables up by these exact
                            // names: OnlyA, OnlyB, Differences and Matching Rows.
                            dataset.Tables[0].TableName = "OnlyA";

                            DataTable table = new DataTable("OnlyA");

                            table = dataset.Tables[0].Copy();

                            dsResult.Tables.Add(table);
                        }


                    }
                    // OnlyB is built from slot 3 with the same steps as OnlyA.
                    datasetJson = Results[3];
                    if (!String.IsNullOrEmpty(datasetJson.Trim()))
                    {
                        DataSet dataset = new DataSet();
                        reader = new StringReader(datasetJson);
                        dataset.ReadXml(reader);
                        if (dataset.Tables != null && dataset.Tables.Count > 0)
                        {

                            dataset.Tables[0].TableName = "OnlyB";

                            DataTable table = new DataTable("OnlyB");

                            table = dataset.Tables[0].Copy();

                            dsResult.Tables.Add(table);
                        }

                    }
                    // Differences is built from slot 4; its rows form the third group of the
                    // combined grid.
                    datasetJson = Results[4];
                    if (!String.IsNullOrEmpty(datasetJson.Trim()))
                    {
                        DataSet dataset = new DataSet();
                        if (!String.IsNullOrEmpty(datasetJson))
                        {
                            reader = new StringReader(datasetJson);
                            dataset.ReadXml(reader);
                            if (dataset.Tables != null && dataset.Tables.Count > 0)
                            {

                                dataset.Tables[0].TableName = "Differences";

                                DataTable table = new DataTable("Differences");

                                table = dataset.Tables[0].Copy();

                                dsResult.Tables.Add(table);


                            }
                        }



                    }
                    // Always true for the six-slot array from GetValidationData; it only matters
                    // for shorter arrays.
                    if (Results.Count() > 5)
                    {
                        datasetJson = Results[5];
                        if (!String.IsNullOrEmpty(datasetJson.Trim()))
                        {
                            DataSet dataset = new DataSet();
                            if (!String.IsNullOrEmpty(datasetJson))
                            {
                                reader = new StringReader(datasetJson);
                                dataset.ReadXml(reader);
                                if (dataset.Tables != null && dataset.Tables.Count > 0)
                                {

                                    dataset.Tables[0].TableName = "Matching Rows";

                                    DataTable table = new DataTable("Matching Rows");

                                    table = dataset.Tables[0].Copy();

                                    dsResult.Tables.Add(table);


                                }
                            }

                        }
                    }




                    // Reached only when every slot parsed. Any ReadXml failure jumps to the catch
                    // below and skips CustomizeResultsData, so ValidationRunResults and
                    // MatchedRowsData keep the values they already had.
                    CustomizeResultsData(dsResult);
                }
                catch
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                    });
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

        }
        /// <summary>
        /// Merges the named tables into one grid table, sampleData, with a RESULT TYPE label on
        /// each row, and rebuilds MatchedRowsData from the matching rows. Both tables take the same
        /// schema, chosen from the first usable table among Differences, Matching Rows, OnlyA and
        /// OnlyB.
        /// </summary>
        private void CustomizeResultsData(DataSet results)
        {
            try
            {
                DataTable dataTable_key_mapping = new DataTable();
                // The collection indexer returns null when no table has this name, and
                // change_Column_Text then keeps every column name.
                dataTable_key_mapping = results.Tables["Columnset"];
                DataTable resultsTable = new DataTable();
                resultsTable.TableName = "Differences";
                if (results != null && results.Tables != null && results.Tables.Count > 0)
                {
                    DataTable dataTableA = results.Tables["OnlyA"];
                    DataTable dataTableB = results.Tables["OnlyB"];
                    DataTable dataTableDiffeneces = results.Tables["Differences"];
                    DataTable dataTableMatching = results.Tables["Matching Rows"];

                    DataTable sampleData = dataTableDiffeneces != null ? dataTableDiffeneces.Clone() : new DataTable();
                    MatchedRowsData = dataTableDiffeneces != null ? dataTableDiffeneces.Clone() : new DataTable();

                    // Schema precedence is Differences, then Matching Rows, then an empty table.
                    // The block below falls back to OnlyA and then OnlyB only when neither of the
                    // first two has columns. Example: with only OnlyB present, both tables take
                    // OnlyB's columns.
                    sampleData = dataTableDiffeneces != null ? dataTableDiffeneces.Clone() : dataTableMatching != null ? dataTableMatching.Clone() : new DataTable();
                    // Each assignment passes through the MatchedRowsData setter. A clone has no
                    // rows, so MatchedVisibility is false until the final reassignment below.
                    MatchedRowsData = dataTableDiffeneces != null ? dataTableDiffeneces.Clone() : dataTableMatching != null ? dataTableMatching.Clone() : new DataTable();

                    if (dataTableDiffeneces == null || dataTableDiffeneces.Columns.Count == 0)
                    {
                        if (dataTableMatching == null || dataTableMatching.Columns.Count == 0)
                        {
                            if (dataTableA != null)
                            {
                                sampleData = results.Tables["OnlyA"].Clone();
                                MatchedRowsData = results.Tables["OnlyA"].Clone();
                            }
                            else
                            {
                                if (dataTableB != null)
                                {
                                    sampleData = results.Tables["OnlyB"].Clone();
                                    MatchedRowsData = results.Tables["OnlyB"].Clone();
                                }
                            }
                        }
                    }
                    // RESULT TYPE is added after the schema is cloned, so it is always the last
                    // column. ProcessData relies on this when it matches columns by position.
                    sampleData.Columns.Add(new DataColumn("RESULT TYPE", typeof(String)));
                    MatchedRowsData.Columns.Add(new DataColumn("RESULT TYPE", typeof(String)));


                    // Rows are appended in the order only-in-source, only-in-target, differences,
                    // so the grid shows them grouped that way. Matching rows go only to
                    // MatchedRowsData.
                    if (dataTableA != null && dataTableA.Rows.Count > 0)
                    {
                        ProcessData(sampleData, dataTableA, "A");
                    }

                    if (dataTableB != null && dataTableB.Rows.Count > 0)
                    {
                        ProcessData(sampleData, dataTableB, "B");
                    }
                    if (dataTableDiffeneces != null && dataTableDiffeneces.Rows.Count > 0)
                    {
                        ProcessData(sampleData, dataTableDiffeneces, "differences");


                    }
                    if (dataTableMatching != null && dataTableMatching.Rows.Count > 0)
                    {
                        // The getter returns the table assigned above, so matching rows land in
                        // MatchedRowsData without its setter running.
                        ProcessData(MatchedRowsData, dataTableMatching, "Matching Rows");


                    }
                    // Renaming happens after ProcessData, which writes the RESULT TYPE column by
                    // that exact name; a mapping applied earlier could rename it before those
                    // writes.
                    sampleData = change_Column_Text(sampleData, dataTable_key_mapping);
                    // Reassigning runs the setter again, now with rows, so MatchedVisibility turns
                    // true when any matching row was added.
                    MatchedRowsData = change_Column_Text(MatchedRowsData, dataTable_key_mapping);
                    // ValidationRunResults is set inside a dispatched action, and its setter also
                    // sets UnmatchedVisibility from the row count.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        ValidationRunResults = sampleData;
                    });



                }
                else
                {
                    // With no result tables at all the grid is cleared, while MatchedRowsData
                    // keeps the value GetValidationData gave it.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        ValidationRunResults = new DataTable();
                    });
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Renames columns from the first row of dt_format. A column whose name matches a dt_format
        /// column takes that row's cell text as its new name. Example: a dt_format column ACC_NO
        /// holding Account Number renames column ACC_NO to Account Number. Empty cells, no match,
        /// or a null or empty dt_format keep the name. The table is changed in place and returned.
        /// </summary>
        private DataTable change_Column_Text(DataTable resultsTable, DataTable dt_format)
        {
            try
            {
                for (int i = 0; i < resultsTable.Columns.Count; i++)
                {
                    string col_name = resultsTable.Columns[i].ColumnName;
                    string col_name_1 = "";
                    if (dt_format != null && dt_format.Rows.Count > 0)
                    {
                        foreach (DataColumn dact in dt_format.Columns)
                        {
                            // String equality here is ordinal, so a match needs exactly the same
                            // case.
                            if (col_name == dact.ColumnName)
                            {
                                col_name_1 = dt_format.Rows[0][dact.ColumnName].ToString();
                                break;
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(col_name_1))
                    {
                        // Renaming to a name already used by another column throws. The catch logs
                        // it and returns the table with the earlier renames applied.
                        resultsTable.Columns[i].ColumnName = col_name_1;
                    }

                }
                return resultsTable;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                return resultsTable;
            }
        }

        /// <summary>
        /// Copies each row of data into a new row of resultsTable by column position, then labels
        /// that row's RESULT TYPE from resultType and the totals held in Run_Status. An exception
        /// from a value assignment is not caught here.
        /// </summary>
        private void ProcessData(DataTable resultsTable, DataTable data, string resultType)
        {
            string Source_RECON_TABLE_Name = "";
            string Target_RECON_TABLE_Name = "";

            Source_RECON_TABLE_Name = SelectedRun_Model.Source_Table_Name;

            Target_RECON_TABLE_Name = SelectedRun_Model.Target_Table_Name;


            if (resultsTable != null && data != null)
            {
                foreach (DataRow dr in data.Rows)
                {
                    DataRow newrow = resultsTable.NewRow();
                    int i = 0;
                    foreach (DataColumn column in data.Columns)
                    {
                        string columnname = string.Empty;
                        try
                        {
                            // No caller passes "DIFF", so the target name is the resultsTable
                            // column at the same index. Example: data columns ID, NAME into
                            // resultsTable KEY, LABEL, RESULT TYPE put ID in KEY and NAME in
                            // LABEL. An index past the last column throws and falls back to data's
                            // own column name.
                            columnname = resultType == "DIFF" ? column.ColumnName : resultsTable.Columns[i].ColumnName;
                        }
                        catch
                        {
                            columnname = column.ColumnName;
                        }
                        // When the chosen name is not found, the value goes to a column with
                        // data's own name if resultsTable has one, and is dropped otherwise.
                        if (!resultsTable.Columns.Contains(columnname.ToLower()))
                        {
                            columnname = column.ColumnName;
                            if (newrow.Table.Columns.Contains(column.ColumnName))
                            {
                                newrow[column.ColumnName] = dr[column];
                            }
                        }
                        else
                        {
                            // A value that cannot be converted to the target column type throws
                            // here. The exception is not caught in this method, so it ends
                            // CustomizeResultsData and the grid is not updated.
                            newrow[columnname] = dr[column];
                        }
                        i++;
                    }
                    resultsTable.Rows.Add(newrow);
                    // The label uses the total count from Run_Status, not the number of rows in
                    // data. Example: tables SRC_T and TGT_T with OnlySourceCount 12 give "Data
                    // only in Benchmark (SRC_T) and not in Result (TGT_T). Total Row Count: 12".
                    if (resultType == "A")
                    {
                        resultsTable.Rows[resultsTable.Rows.Count - 1]["RESULT TYPE"] = string.Format("Data only in Benchmark ({0}) and not in Result ({1}). Total Row Count: " + Run_Status.OnlySourceCount, Source_RECON_TABLE_Name, Target_RECON_TABLE_Name);
                    }
                    else if (resultType == "B")
                    {
                        // The B label lists the target table first and the source table second,
                        // with OnlyTargetCount as the total.
                        resultsTable.Rows[resultsTable.Rows.Count - 1]["RESULT TYPE"] = string.Format("Data only in Result ({0}) and not in Benchmark ({1}). Total Row Count: " + Run_Status.OnlyTargetCount, Target_RECON_TABLE_Name, Source_RECON_TABLE_Name);
                    }
                    if (resultType == "differences")
                    {
                        // The format text has no placeholders, so the table names are not shown;
                        // only the differences total is appended.
                        resultsTable.Rows[resultsTable.Rows.Count - 1]["RESULT TYPE"] = string.Format("Unmatched Results. Total Row Count: " + Run_Status.DifferencesCount, Source_RECON_TABLE_Name, Target_RECON_TABLE_Name);

                    }
                    if (resultType == "Matching Rows")
                    {
                        // Matching rows carry the matched total, and they reach only
                        // MatchedRowsData.
                        resultsTable.Rows[resultsTable.Rows.Count - 1]["RESULT TYPE"] = string.Format("Matched Results. Total Row Count: " + Run_Status.MatchedCount);

                    }
                }
            }

        }

        #region Reports
        private bool _UnmatchedVisibility = false;
        public bool UnmatchedVisibility
        {
            get { return _UnmatchedVisibility; }
            set
            {
                _UnmatchedVisibility = value;
                this.OnPropertyChanged(() => UnmatchedVisibility);
            }
        }
        private bool _matchedVisibility = false;

        public bool MatchedVisibility
        {
            get { return _matchedVisibility; }
            set
            {
                _matchedVisibility = value;
                this.OnPropertyChanged(() => MatchedVisibility);
            }
        }

        private DataTable _validationRunResults;

        /// <summary>
        /// Setting the grid also sets UnmatchedVisibility, true only when the table has at least
        /// one row.
        /// </summary>
        public DataTable ValidationRunResults
        {
            get
            {
                return _validationRunResults;
            }
            set
            {
                _validationRunResults = value;
                if (value != null && value.Rows.Count > 0)
                {
                    UnmatchedVisibility = true;
                }
                else
                    UnmatchedVisibility = false;
                OnPropertyChanged("ValidationRunResults");
            }
        }
        private DataTable _TargetDuplicateData = null;

        /// <summary>
        /// A null backing field yields a new empty DataTable on each read without storing it, so
        /// two reads return different instances.
        /// </summary>
        public DataTable TargetDuplicateData
        {
            get
            {
                if (_TargetDuplicateData is null)
                {
                    return new DataTable();
                }
                return _TargetDuplicateData;
            }
            set
            {
                _TargetDuplicateData = value;
                OnPropertyChanged("TargetDuplicateData");
            }
        }
        private DataTable _SourceDuplicateData = null;

        /// <summary>
        /// Same rule as TargetDuplicateData: a null field gives a fresh empty table on every read.
        /// </summary>
        public DataTable SourceDuplicateData
        {
            get
            {
                if (_SourceDuplicateData is null)
                {
                    return new DataTable();
                }
                return _SourceDuplicateData;
            }
            set
            {
                _SourceDuplicateData = value;
                OnPropertyChanged("SourceDuplicateData");
            }
        }
        private DataTable _MatchedRowsData = null;

        /// <summary>
        /// Reads follow the same null rule as the duplicate tables, and each assignment also sets
        /// MatchedVisibility from the row count of the new table.
        /// </summary>
        public DataTable MatchedRowsData
        {
            get
            {
                if (_MatchedRowsData is null)
                {
                    return new DataTable();
                }
                return _MatchedRowsData;
            }
            set
            {
                _MatchedRowsData = value;
                if (value != null && value.Rows.Count > 0)
                {
                    MatchedVisibility = true;
                }
                else
                    MatchedVisibility = false;
                OnPropertyChanged("MatchedRowsData");
            }
        }
        #endregion

        DataTable _sourceData;

        public DataTable SourceData
        {
            get
            {
                return _sourceData;
            }
            set
            {
                _sourceData = value;
                this.OnPropertyChanged(() => SourceData);
            }
        }
        DataTable _targetData;

        public DataTable TargetData
        {
            get
            {
                return _targetData;
            }
            set
            {
                _targetData = value;
                this.OnPropertyChanged(() => TargetData);
            }
        }


        /// <summary>
        /// Turns the run's target CSV bytes into TargetData. The bytes are written to a new
        /// Guid-named .csv in the Report folder, read back, and parsed with ReadToDataTable using
        /// the MaxRowsCount setting. Null or empty bytes leave TargetData and TargetCount
        /// untouched.
        /// </summary>
        public void GetTargetData()
        {
            try
            {
                if (SelectedRun_Model.TargetData != null && SelectedRun_Model.TargetData.Length > 0)
                {
                    DataTable dt = new DataTable();

                    int maxRowsCount = 0;
                    // A setting that does not parse as an integer leaves maxRowsCount at 0.
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out maxRowsCount);
                    string reportDataPath = System.IO.Path.Combine(Selvivik.Common.Configuration.ConfigurationHelper.AppDirectory, @"Report");
                    string path = System.IO.Path.Combine(reportDataPath, Guid.NewGuid().ToString() + ".csv");
                    if (!File.Exists(path))
                    {
                        if (!Directory.Exists(reportDataPath))
                            Directory.CreateDirectory(reportDataPath);
                        try
                        {
                            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
                            {
                                fs.Write(SelectedRun_Model.TargetData, 0, SelectedRun_Model.TargetData.Length);
                                fs.Close();
                            }
                            // TargetData on the model is replaced with the bytes read back from
                            // the file.
                            SelectedRun_Model.TargetData = File.ReadAllBytes(path);
                            dt = Selvivik.Data.Helper.ByteDataHelper.ReadToDataTable(SelectedRun_Model.TargetData, maxRowsCount, true, false, ".csv");
                        }
                        catch (Exception ex)
                        {
                            // A write or parse failure is logged and leaves dt as the empty table
                            // created above. That table is still assigned below, so TargetCount
                            // becomes 0.
                            Logger4Net.WriteException(ex);
                        }
                    }

                    dt.TableName = "SourceData";
                    TargetData = dt;
                    // The count is the parsed row count, limited by MaxRowsCount;
                    // GetCurrent_RunDetails may later replace it with the database count.
                    Run_Status.TargetCount = dt.Rows.Count;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Follows the same steps as GetTargetData, reading Model.BenchmarkData and filling
        /// SourceData and SourceCount.
        /// </summary>
        public void GetSourceData()
        {
            try
            {
                if (SelectedRun_Model.Model.BenchmarkData != null && SelectedRun_Model.Model.BenchmarkData.Length > 0)
                {
                    DataTable dt = new DataTable();

                    int maxRowsCount = 0;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out maxRowsCount);
                    string reportDataPath = System.IO.Path.Combine(Selvivik.Common.Configuration.ConfigurationHelper.AppDirectory, @"Report");
                    string path = System.IO.Path.Combine(reportDataPath, Guid.NewGuid().ToString() + ".csv");
                    if (!File.Exists(path))
                    {
                        if (!Directory.Exists(reportDataPath))
                            Directory.CreateDirectory(reportDataPath);
                        try
                        {
                            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
                            {
                                fs.Write(SelectedRun_Model.Model.BenchmarkData, 0, SelectedRun_Model.Model.BenchmarkData.Length);
                                fs.Close();
                            }
                            SelectedRun_Model.Model.BenchmarkData = File.ReadAllBytes(path);
                            dt = Selvivik.Data.Helper.ByteDataHelper.ReadToDataTable(SelectedRun_Model.Model.BenchmarkData, maxRowsCount, true, false, ".csv");
                        }
                        catch (Exception ex)
                        {
                            // As in GetTargetData, a failure leaves dt empty, so SourceCount
                            // becomes 0 unless the database count replaces it later.
                            Logger4Net.WriteException(ex);
                        }
                    }

                    dt.TableName = "SourceData";
                    SourceData = dt;
                    Run_Status.SourceCount = dt.Rows.Count;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        #endregion



    }


}
