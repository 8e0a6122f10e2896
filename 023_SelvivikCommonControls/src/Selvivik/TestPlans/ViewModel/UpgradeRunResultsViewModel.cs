/*
 * Shows the results of one run that compares a pre-connection data set with a post-connection one:
 * both raw data sets, rows found only on one side, differing and matched rows, duplicates, counts
 * and percentages. Setting SelectedRun_Model drives everything by calling FillRunView. FillRunView
 * loads the two CSV payloads, copies the stored counts onto a new RunStatus, and parses the XML
 * result sets through GetValidationData, GetResultSet, CustomizeResultsData and ProcessData. It
 * then queries table row counts and computes percentages in GetCurrent_RunDetails. The RunStatus
 * counts must be set before the XML is parsed, because ProcessData writes them into each row's
 * RESULT TYPE text. Most methods log and swallow exceptions, so a failure leaves earlier values in
 * place and later ones unset.
 */
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.Entities;
using Telerik.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Runtime.CompilerServices;
using System.IO;
using System.Windows;
using Selvivik.Common;
using System.Linq;
using Selvivik.Common.Behaviors;
using Selvivik.Data.Helper;
using System.Windows.Threading;
using ValueLabelPair = Selvivik.CommonControls.ViewModel.ValueLabelPair;
using RunStatus = Selvivik.CommonControls.ViewModel.RunStatus;
#pragma warning disable CS8625
#pragma warning disable CS8604
#pragma warning disable CS8619
#pragma warning disable CS8602
#pragma warning disable CS1998

namespace Selvivik.TestPlans.ViewModel
{
    public partial class UpgradeRunResultsViewModel : SelvivikViewModelBase
    {
        /// <summary>
        /// Created on the first read of ExporttoExcelCommand and then reused, so every binding gets
        /// the same command instance.
        /// </summary>
        private Telerik.Windows.Controls.DelegateCommand _ExporttoExcelCommand;

        /// <summary>
        /// Leaves all data empty until SelectedRun_Model is assigned.
        /// </summary>
        public UpgradeRunResultsViewModel() { }

        /// <summary>
        /// Test_Plan is assigned first because setting SelectedRun_Model runs FillRunView at once,
        /// and the SQLite count query builds its database file name from the plan's Id.
        /// </summary>
        public UpgradeRunResultsViewModel(UpgradeRunModel runModel, TestPlan t_plan)
        {
            Test_Plan = t_plan;
            SelectedRun_Model = runModel;
        }

        public Telerik.Windows.Controls.DelegateCommand ExporttoExcelCommand
        {
            get
            {
                if (_ExporttoExcelCommand == null)
                {
                    _ExporttoExcelCommand =
                        new Telerik.Windows.Controls.DelegateCommand(ExporttoExcelReport);
                }
                return _ExporttoExcelCommand;
            }
        }

        private void ExporttoExcelReport(object obj)
        {
        }

        private RunStatus _run_status;

        public RunStatus Run_Status
        {                
            get 
            {
                return _run_status;
            }
            set
            {
                // A null assignment keeps the current RunStatus, but the change notification is
                // raised either way, so bindings re-read the old value.
                if (value != null)
                {
                    _run_status = value;
                }
                OnPropertyChanged(() => Run_Status);
            }
        }     
        private List<ValueLabelPair> _Data;

        public List<ValueLabelPair> Data
        {
            get
            {
                return _Data;
            }
            set
            {
                // As with Run_Status, null keeps the previous list while still raising the
                // notification.
                if (value != null)
                {
                    _Data = value;
                }
                OnPropertyChanged(() => Data);
            }
        }

        private UpgradeRunModel _selectedRun;

        public UpgradeRunModel SelectedRun_Model
        {
            get
            {
                return _selectedRun;
            }
            set
            {
                // A null run loads nothing and keeps the previous run's data and message.
                if (value != null)
                {
                    // The field is stored before FillRunView, because FillRunView and every method
                    // it calls read the run through SelectedRun_Model.
                    _selectedRun = value;
                    // FillRunView is async void but contains no await, so it runs to completion
                    // here, before the message and its colour are set below.
                    FillRunView();
                    // Anything whose status is not PASS, SUCCESS, RUNNING, QUEUED, NOT VERIFIED or
                    // INITIALIZING is shown in red with the run message. This test runs first, so
                    // every later branch only ever sees one of those six names. Matching is
                    // case-insensitive through ToUpper. PASS and SUCCESS show the message in green.
                    if (value.Status.ToString().ToUpper() != "PASS" && value.Status.ToString().ToUpper() != "SUCCESS" && value.Status.ToString().ToUpper() != "RUNNING" && value.Status.ToString().ToUpper() != "QUEUED" &&
                        value.Status.ToString().ToUpper() != "NOT VERIFIED" && value.Status.ToString().ToUpper() != "INITIALIZING")
                    {
                        ErrorMessageOnSelectedRun = value.Message;
                        ErrorMessageOnSelectedRunColor = "Red";
                    }
                    else if (value.Status.ToString().ToUpper() == "RUNNING" || value.Status.ToString().ToUpper() == "QUEUED")
                    {
                        ErrorMessageOnSelectedRun = value.Message;
                        ErrorMessageOnSelectedRunColor = "Orange";
                    }
                    else if (value.Status.ToString().ToUpper() == "SUCCESS" || value.Status.ToString().ToUpper() == "PASS")
                    {
                        ErrorMessageOnSelectedRun = value.Message;
                        ErrorMessageOnSelectedRunColor = "Green";
                    }
                    else if (value.Status.ToString().ToUpper() == "NOT VERIFIED")
                    {
                        ErrorMessageOnSelectedRun = value.Message;
                        ErrorMessageOnSelectedRunColor = "DeepPink";
                    }
                    else if (value.Status.ToString().ToUpper() == "INITIALIZING")
                    {
                        ErrorMessageOnSelectedRun = value.Message;
                        ErrorMessageOnSelectedRunColor = "Grey";
                    }
                }
                OnPropertyChanged(() => SelectedRun_Model);
            }
        }

        private string _errorMessageOnSelectedRunColor;

        public string ErrorMessageOnSelectedRunColor
        {
            get
            {
                // The getter turns null into an empty string and stores it, so bindings never
                // receive null. ErrorMessageOnSelectedRun does the same.
                if (string.IsNullOrEmpty(_errorMessageOnSelectedRunColor))
                {
                    _errorMessageOnSelectedRunColor = string.Empty;
                }
                return _errorMessageOnSelectedRunColor;
            }
            set
            {
                _errorMessageOnSelectedRunColor = value;
                OnPropertyChanged(() => ErrorMessageOnSelectedRunColor);
            }
        }

        private string _errorMessageOnSelectedRun;

        public string ErrorMessageOnSelectedRun
        {
            get
            {
                if (string.IsNullOrEmpty(_errorMessageOnSelectedRun))
                {
                    _errorMessageOnSelectedRun = string.Empty;
                }
                return _errorMessageOnSelectedRun;
            }
            set
            {
                _errorMessageOnSelectedRun = value;
                OnPropertyChanged(() => ErrorMessageOnSelectedRun);
            }           
        }

        DataSet dtDiffActualResult = new DataSet();

        DataTable dt = new DataTable();

        private TestPlan _test_plan;

        public TestPlan Test_Plan
        {
            get
            {
                return _test_plan;
            }
            set
            {
                _test_plan = value;
                OnPropertyChanged(() => Test_Plan);
            }
        }

        string measure_Where_Cond = "";

        private int _totalRowsCount;

        public int TotalRowsCount
        {
            get
            {
                return _totalRowsCount;
            }
            set
            {
                _totalRowsCount = value;
                OnPropertyChanged(() => TotalRowsCount);
            }
        }
                
        /// <summary>
        /// These four selection flags back ResultsSelectionAction, which clears all four and then
        /// sets one.
        /// </summary>
        private bool _validationResultSelected;
        public bool ValidationResultSelected
        {
            get
            {
                return _validationResultSelected;
            }
            set
            {
                _validationResultSelected = value;
                OnPropertyChanged(() => ValidationResultSelected);
            }
        }
        private bool _ValidationMatchedSelected;
        public bool ValidationMatchedSelected
        {
            get
            {
                return _ValidationMatchedSelected;
            }
            set
            {
                _ValidationMatchedSelected = value;
                OnPropertyChanged(() => ValidationMatchedSelected);
            }
        }

        private bool _sourceResultSelected;
        public bool SourceResultSelected
        {
            get
            {
                return _sourceResultSelected;
            }
            set
            {
                _sourceResultSelected = value;
                OnPropertyChanged(() => SourceResultSelected);
            }
        }

        private bool _targetResultSelected;
        public bool TargetResultSelected
        {
            get
            {
                return _targetResultSelected;
            }
            set
            {
                _targetResultSelected = value;
                OnPropertyChanged(() => TargetResultSelected);
            }
        }

        /// <summary>
        /// The four result views are switched by name. All flags are cleared, then the one named by
        /// param is set. Matching ignores case, so "Source" and "SOURCE" both select the source
        /// view. Any unknown name falls back to the validation view. A null param returns before
        /// anything is cleared, so the current selection stays.
        /// </summary>
        private void ResultsSelectionAction(object param)
        {
            try
            {
                if (param == null)
                    return;
                SourceResultSelected = false;
                TargetResultSelected = false;
                ValidationResultSelected = false;
                ValidationMatchedSelected = false;
                switch (param.ToString().ToLower())
                {
                    case "source":
                        SourceResultSelected = true;
                        break;
                    case "target":
                        TargetResultSelected = true;
                        break;
                    case "validations":
                        ValidationResultSelected = true;
                        break;
                    case "matched":
                        ValidationMatchedSelected = true;
                        break;
                    default:
                        ValidationResultSelected = true;
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Rebuilds every displayed value for SelectedRun_Model. A fresh RunStatus is created first
        /// so that no count from a previously selected run survives. The count strings are copied
        /// before GetValidationData, because ProcessData embeds them in each row's RESULT TYPE
        /// text. GetCurrent_RunDetails runs last and replaces the SourceCount and TargetCount taken
        /// from the CSV row counts with counts queried from the tables.
        /// </summary>
        private async void FillRunView()
        {
            Run_Status = new RunStatus();
            GetSourceData();
            GetTargetData();
            // Counts are kept as strings. MatchedCount and MatchedRowCount receive the same value.
            Run_Status.DifferencesCount = SelectedRun_Model.KEY_DATA_DIFF_Count.ToString();
            Run_Status.MatchedCount = SelectedRun_Model.MATCHED_VAL_Count.ToString();
            Run_Status.MatchedRowCount = SelectedRun_Model.MATCHED_VAL_Count.ToString();
            Run_Status.OnlySourceCount = SelectedRun_Model.ONLY_IN_SRC_Count.ToString();
            Run_Status.OnlyTargetCount = SelectedRun_Model.ONLY_IN_TGT_Count.ToString();
            // Both duplicate counts are converted through their string form into Int64.
            // GetCurrent_RunDetails assigns them again using Int32.Parse.
            Run_Status.SourceDuplicatesCount = Convert.ToInt64(SelectedRun_Model.DUPLICATE_SOURCE_CNT.ToString());
            Run_Status.TargetDuplicatesCount = Convert.ToInt64(SelectedRun_Model.DUPLICATE_TARGET_CNT.ToString());
            // Selects the validation view by default. The flag is set directly, so the other three
            // flags keep whatever values they had.
            ValidationResultSelected = true;
            GetValidationData(SelectedRun_Model);
            GetCurrent_RunDetails();
        }
        private string _QueryType;
        /// <summary>
        /// The getter normalises null to an empty string and stores it.
        /// </summary>
        public string QueryType { get { if (string.IsNullOrEmpty(_QueryType)) _QueryType = string.Empty; return _QueryType; } set { _QueryType = value; OnPropertyChanged(() => QueryType); } }

        /// <summary>
        /// Runs sql against the repository of runModel.Model.ConnectionOneModel. The repository is
        /// registered with DBManager and then fetched back by its display name. Culture settings
        /// are applied first. Any failure is logged and an empty DataSet is returned, so callers
        /// check Tables.Count before reading.
        /// </summary>
        public static DataSet ExceuteQuery(TestPlan testPlan, UpgradeRunModel runModel, string sql)
        {
            DataSet ds = new DataSet();
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(runModel.Model.ConnectionOneModel.Repository);
                Database db = DBManager.Databases[runModel.Model.ConnectionOneModel.Repository.Display_name];
                ds = DB.CreateDataSet(db, sql, "Table");
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return ds;
        }

        /// <summary>
        /// Runs sql against a per-run SQLite file in the Database folder under the application
        /// directory. The file is named from the test plan Id and the run's test case Id: plan 7
        /// and test case 12 give SelvivikSQLLite7_12.db. Any failure is logged and an empty DataSet
        /// is returned.
        /// </summary>
        public static DataSet ExceuteSQLLIteQuery(TestPlan testPlan, UpgradeRunModel runModel, string sql)
        {
            DataSet ds = new DataSet();
            try
            {
                ConfigurationHelper.SetCultureSettings();
                string dbpath = Path.Combine(ConfigurationHelper.AppDirectory, "Database", "SelvivikSQLLite" + testPlan.Id + "_" + runModel.Model.TestCaseId + ".db").ToString();
                var sb = "Data Source=" + dbpath.ToString() + ";Version=3;New=False;Compress=True;";
                using (var sqlite = new SQLiteConnection(sb))
                {
                    using (var cmd = sqlite.CreateCommand())
                    {
                        sqlite.Open();
                        cmd.CommandText = sql;
                        SQLiteDataAdapter adapter = new SQLiteDataAdapter(cmd);
                        // The adapter opens no connection of its own here; it uses the one opened
                        // above and fills ds from the query result.
                        adapter.Fill(ds);
                        adapter.Dispose();
                        // Errors from Close are ignored, since the using blocks dispose the
                        // connection and command anyway.
                        try
                        {
                            sqlite.Close();
                        }
                        catch { }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

            return ds;
        }
        /// <summary>
        /// Fills the rest of Run_Status: the row counts of the source and target tables, duplicate
        /// labels, unmatched and matched totals and percentages, status, duration and the two-slice
        /// chart data. Any exception is logged, and fields not yet reached keep their earlier
        /// values. One example is a count that Int32.Parse cannot read.
        /// </summary>
        private async void GetCurrent_RunDetails()
        {
            try
            {
                DataTable dt = new DataTable();
                DataSet dt_source = new DataSet();
                string Cnt = "0";
                // Repositories of either SQLite type are counted from the per-run file. All other
                // types are counted through the registered repository.
                if (SelectedRun_Model.Model.ConnectionOneModel.Repository.DBType == SupportedDBType.SQLite || SelectedRun_Model.Model.ConnectionOneModel.Repository.DBType == SupportedDBType.SQLITE64)
                {
                    dt_source = ExceuteSQLLIteQuery(Test_Plan, SelectedRun_Model, "Select Count(*) as cnt from " + SelectedRun_Model.Source_Table_Name);
                }
                else
                {
                    dt_source = ExceuteQuery(Test_Plan, SelectedRun_Model, "Select Count(*) as cnt from " + SelectedRun_Model.Source_Table_Name);
                }
                // The count is read from the alias cnt. An empty DataSet from a failed query
                // leaves SourceCount as GetSourceData set it.
                if (dt_source.Tables.Count > 0)
                {
                    dt = dt_source.Tables[0];
                    if (dt.Rows.Count > 0)
                    {
                        Cnt = dt.Rows[0]["cnt"].ToString();
                        Run_Status.SourceCount = Int32.Parse(Cnt);
                    }
                }
                if (SelectedRun_Model.Model.ConnectionOneModel.Repository.DBType == SupportedDBType.SQLite || SelectedRun_Model.Model.ConnectionOneModel.Repository.DBType == SupportedDBType.SQLITE64)
                {
                    dt_source = ExceuteSQLLIteQuery(Test_Plan, SelectedRun_Model, "Select Count(*) as cnt from " + SelectedRun_Model.Target_Table_Name);
                }
                else
                {
                    dt_source = ExceuteQuery(Test_Plan, SelectedRun_Model, "Select Count(*) as cnt from " + SelectedRun_Model.Target_Table_Name);
                }
                // Same check for the target table. TargetCount changes only when the count query
                // returned a row.
                if (dt_source.Tables.Count > 0)
                {
                    dt = dt_source.Tables[0];
                    if (dt.Rows.Count > 0)
                    {
                        Cnt = dt.Rows[0]["cnt"].ToString();
                        Run_Status.TargetCount = Int32.Parse(Cnt);
                    }
                }

                // A count of 3 gives "(3)" in red. A count of 0 gives "(No Duplicates)" in black.
                Run_Status.SourceDuplicatesCount = Int32.Parse(SelectedRun_Model.DUPLICATE_SOURCE_CNT.ToString());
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
                Run_Status.TargetDuplicatesCount = Int32.Parse(SelectedRun_Model.DUPLICATE_TARGET_CNT.ToString());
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
                // Zero is used when the model's count string is empty. Otherwise the value is the
                // copy FillRunView stored on Run_Status.
                long onlyA = Convert.ToInt64(String.IsNullOrEmpty(SelectedRun_Model.ONLY_IN_SRC_Count.ToString()) ? "0 " : Run_Status.OnlySourceCount);
                long onlyB = Convert.ToInt64(String.IsNullOrEmpty(SelectedRun_Model.ONLY_IN_TGT_Count.ToString()) ? "0" : Run_Status.OnlyTargetCount);
                long differences = Convert.ToInt64(String.IsNullOrEmpty(Run_Status.DifferencesCount) ? "0" : Run_Status.DifferencesCount);

                long matched = Convert.ToInt64(String.IsNullOrEmpty(Run_Status.MatchedRowCount) ? "0" : Run_Status.MatchedRowCount);

                // This percentage uses differences plus matched as its base. It is replaced below,
                // so only the later value is shown.
                if (differences + matched != 0)
                {
                    Run_Status.UnmatchedPercentage = "(" + Math.Round((((differences + onlyA + onlyB) * 100.0) / (differences + matched)), 1).ToString() + "%)";
                }
                else
                {
                    Run_Status.UnmatchedPercentage = "(0%)";
                }

                // Unmatched is the sum of the three mismatch kinds. Example: onlyA 2, onlyB 3 and
                // differences 5 give 10.
                Run_Status.UnmatchedCount = (Convert.ToInt64(onlyA) + onlyB + differences).ToString();

                long unmatched = Convert.ToInt64(String.IsNullOrEmpty(Run_Status.UnmatchedCount) ? "0" : Run_Status.UnmatchedCount);

                // With 10 unmatched and 90 matched the base is 100, which gives "(10%)". The zero
                // check keeps an empty run at "(0%)" instead of dividing by zero.
                if (unmatched + matched != 0)
                {
                    Run_Status.UnmatchedPercentage = "(" + Math.Round((((differences + onlyA + onlyB) * 100.0) / (unmatched + matched)), 1).ToString() + "%)";
                }
                else
                {
                    Run_Status.UnmatchedPercentage = "(0%)";
                }

                if (unmatched + matched != 0)
                {
                    // The value is rounded to one decimal: 2 matched out of 3 gives 66.666…, shown
                    // as "(66.7%)". Both percentages share the same base, so together they come to
                    // about 100.
                    Run_Status.MatchedPercentage = "(" + Math.Round((matched * 100.0) / (unmatched + matched), 1).ToString() + "%)";
                }
                else
                {
                    Run_Status.MatchedPercentage = "(0%)";
                }

                Run_Status.MatchedCount = Run_Status.MatchedRowCount;

                Run_Status.TestCaseStatus = SelectedRun_Model.Status.ToString();
                // Duration is the pre-run duration plus the post-run duration, rounded to two
                // decimals.
                Run_Status.TestCaseDuration = Math.Round(SelectedRun_Model.PreRunModel.Duration + SelectedRun_Model.PostRunModel.Duration, 2).ToString();

                // Assigning the list raises a notification while it is still empty. The explicit
                // notification below announces the two items added afterwards.
                Data = new List<ValueLabelPair>();
                Data.Add(new ValueLabelPair { Value = Int32.Parse(Run_Status.UnmatchedCount), Label = "UnMatched" });
                Data.Add(new ValueLabelPair { Value = Int32.Parse(Run_Status.MatchedCount), Label = "Matched" });
                OnPropertyChanged(() => Data);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

        }

        /// <summary>
        /// Reads the six XML result strings of runModel, keeps the duplicate and matched tables as
        /// properties, and passes all six strings to GetResultSet. Each XML string is loaded with
        /// DataSet.ReadXml, and only its first table is kept.
        /// </summary>
        public void GetValidationData(UpgradeRunModel runModel)
        {
            try
            {
                // Slot order: 0 source duplicates, 1 target duplicates, 2 only in source, 3 only
                // in target, 4 differences, 5 matched. GetResultSet reads slots 2 to 5 by these
                // positions.
                string[] Results = new string[6];
                // Null or empty strings become string.Empty, so the Trim calls here and in
                // GetResultSet never meet null.
                if (!string.IsNullOrEmpty(runModel.DUPLICATE_SOURCE_DATA))
                {
                    Results[0] = runModel.DUPLICATE_SOURCE_DATA.ToString();
                }else
                    Results[0] = string.Empty;
                if (!string.IsNullOrEmpty(runModel.DUPLICATE_TARGET_DATA))
                {
                    Results[1] = runModel.DUPLICATE_TARGET_DATA.ToString();
                }
                else
                    Results[1] = string.Empty;
                if (!string.IsNullOrEmpty(runModel.ONLY_IN_SRC_Data))
                {
                    Results[2] = runModel.ONLY_IN_SRC_Data.ToString();
                }
                else
                    Results[2] = string.Empty;
                if (!string.IsNullOrEmpty(runModel.ONLY_IN_TGT_Data))
                {
                    Results[3] = runModel.ONLY_IN_TGT_Data.ToString();
                }
                else
                    Results[3] = string.Empty;
                if (!string.IsNullOrEmpty(runModel.KEY_DATA_DIFF_Data))
                {
                    Results[4] = runModel.KEY_DATA_DIFF_Data.ToString();
                }
                else
                    Results[4] = string.Empty;
                if (!string.IsNullOrEmpty(runModel.MATCHED_VAL_Data))
                {
                    Results[5] = runModel.MATCHED_VAL_Data.ToString();
                }
                else
                    Results[5] = string.Empty;
                // This matched table is temporary: CustomizeResultsData later replaces
                // MatchedRowsData with its own table built from the same XML.
                if ((Results[5] != null) && (!string.IsNullOrEmpty(Results[5])))
                {
                    string stringId = Results[5];
                    System.IO.StringReader aa = new System.IO.StringReader(stringId);
                    // A whitespace-only string passes the outer check but fails this one, so the
                    // property keeps its previous value. The duplicate branches below behave the
                    // same way.
                    if (!string.IsNullOrEmpty(stringId.Trim()))
                    {
                        aa = new System.IO.StringReader(stringId);                        
                        DataSet ds = new DataSet();
                        ds.ReadXml(aa);
                        if (ds.Tables != null && ds.Tables.Count > 0)
                            MatchedRowsData = ds.Tables[0].Copy();
                        else
                            MatchedRowsData = new DataTable();
                    }
                }
                else
                    MatchedRowsData = new DataTable();

                #region Duplicate data
                if ((Results[0] != null) && (!string.IsNullOrEmpty(Results[0])))
                {
                    string stringId = Results[0];
                    System.IO.StringReader aa = new System.IO.StringReader(stringId);
                    if (!string.IsNullOrEmpty(stringId.Trim()))
                    {
                        aa = new System.IO.StringReader(stringId);
                        DataSet ds = new DataSet();
                        ds.ReadXml(aa);
                        if (ds.Tables != null && ds.Tables.Count > 0)
                            SourceDuplicateData = ds.Tables[0].Copy();
                    }
                }
                else
                    SourceDuplicateData = new DataTable();
                if ((Results[1] != null) && (!string.IsNullOrEmpty(Results[1])))
                {
                    string stringId = Results[1];
                    System.IO.StringReader aa = new System.IO.StringReader(stringId);
                    if (!string.IsNullOrEmpty(stringId.Trim()))
                    {
                        aa = new System.IO.StringReader(stringId);                       
                        DataSet ds = new DataSet();
                        ds.ReadXml(aa);
                        if (ds.Tables != null && ds.Tables.Count > 0)
                            TargetDuplicateData = ds.Tables[0].Copy();
                    }
                }
                else
                    TargetDuplicateData = new DataTable();
                #endregion Duplicate data

                // GetResultSet parses slots 2 to 5 again, including the matched XML already read
                // above.
                GetResultSet(Results);               
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Loads slots 2 to 5 into one DataSet under fixed table names. CustomizeResultsData finds
        /// the tables by these names, so the names must stay in step with it.
        /// </summary>
        private void GetResultSet(string[] Results)
        {
            try
            {
                DataSet results = new DataSet();
                try
                {
                    string stringId = Results[2];
                    System.IO.StringReader aa = new System.IO.StringReader(stringId);

                    #region OnlyA
                    stringId = Results[2];
                    if (!string.IsNullOrEmpty(stringId.Trim()))
                    {
                        DataSet ds = new DataSet();
                        aa = new System.IO.StringReader(stringId);                                                                      
                        ds.ReadXml(aa);
                        if (ds.Tables != null && ds.Tables.Count > 0)
                        {
                            // The table is renamed before Copy because Copy carries the name over;
                            // the new DataTable("OnlyA") is simply replaced by the copy. The copy
                            // is needed because a table still owned by ds cannot be added to
                            // results. The same pattern repeats for the other three slots.
                            ds.Tables[0].TableName = "OnlyA";
                            DataTable dt = new DataTable("OnlyA");
                            dt = ds.Tables[0].Copy();
                            results.Tables.Add(dt);
                        }
                    }
                    #endregion OnlyA

                    #region OnlyB
                    stringId = Results[3];
                    if (!string.IsNullOrEmpty(stringId.Trim()))
                    {
                        DataSet ds = new DataSet();
                        aa = new System.IO.StringReader(stringId);                                                                      
                        ds.ReadXml(aa);
                        if (ds.Tables != null && ds.Tables.Count > 0)
                        {
                            ds.Tables[0].TableName = "OnlyB";
                            DataTable dt = new DataTable("OnlyB");
                            dt = ds.Tables[0].Copy();
                            results.Tables.Add(dt);
                        }
                    }
                    #endregion OnlyB

                    #region Diff
                    stringId = Results[4];
                    if (!string.IsNullOrEmpty(stringId.Trim()))
                    {
                        DataSet ds = new DataSet();
                        string input = stringId;
                        if (!string.IsNullOrEmpty(input))
                        {
                            aa = new System.IO.StringReader(input);
                            ds.ReadXml(aa);
                            if (ds.Tables != null && ds.Tables.Count > 0)
                            {
                                ds.Tables[0].TableName = "Differences";
                                DataTable dt = new DataTable("Differences");
                                dt = ds.Tables[0].Copy();
                                results.Tables.Add(dt);
                            }
                        }
                    }
                    #endregion Diff

                    #region Matching Rows
                    // This is always true for the six-slot array GetValidationData builds. A
                    // shorter array would skip the matched rows.
                    if (Results.Count() > 5)
                    {
                        stringId = Results[5];
                        if (!string.IsNullOrEmpty(stringId.Trim()))
                        {
                            DataSet ds = new DataSet();
                            string input = stringId;
                            if (!string.IsNullOrEmpty(input))
                            {
                                aa = new System.IO.StringReader(input);
                                ds.ReadXml(aa);
                                if (ds.Tables != null && ds.Tables.Count > 0)
                                {
                                    ds.Tables[0].TableName = "Matching Rows";
                                    DataTable dt = new DataTable("Matching Rows");
                                    dt = ds.Tables[0].Copy();
                                    results.Tables.Add(dt);
                                }
                            }
                        }
                    }
                    #endregion Matching Rows

                    // A missing slot table is simply absent from results; CustomizeResultsData
                    // handles each absent table as null.
                    CustomizeResultsData(results);

                }
                catch
                {
                    // A parsing failure ends here. Nothing reaches CustomizeResultsData, so
                    // ValidationRunResults keeps its previous table.
                    ApplicationDispatcher.Instance.Dispatch((Action)delegate
                    {
                        return;
                    });
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Merges the only-in-source, only-in-target and difference rows into one table for
        /// ValidationRunResults, and the matched rows into MatchedRowsData. Every row is tagged in
        /// a RESULT TYPE column. Both targets clone their schema from one input table, chosen in
        /// the order Differences, Matching Rows, OnlyA, OnlyB. Rows from the other tables are then
        /// mapped onto that schema by column position in ProcessData.
        /// </summary>
        private void CustomizeResultsData(DataSet results)
        {
            try
            {
                DataTable headerTable;
                DataTable onlyAdata;
                DataTable onlyBdata;
                DataTable diffdata;
                DataTable matchdata;
                DataTable resultsTable;
                #region 

                headerTable = new DataTable();
                // Columnset is never added by GetResultSet, so headerTable can be null here.
                // change_Column_Text then leaves the column names unchanged.
                headerTable = results.Tables["Columnset"];

                resultsTable = new DataTable();
                resultsTable.TableName = "Differences";
                // results is never empty of tables unless every slot from 2 to 5 was empty. In
                // that case ValidationRunResults is set to an empty table.
                if (results != null && results.Tables != null && results.Tables.Count > 0)
                {
                    onlyAdata = results.Tables["OnlyA"];

                    onlyBdata = results.Tables["OnlyB"];

                    diffdata = results.Tables["Differences"];

                    matchdata = results.Tables["Matching Rows"];

                    resultsTable = diffdata != null ? diffdata.Clone() : new DataTable();
                    MatchedRowsData = diffdata != null ? diffdata.Clone() : new DataTable();

                    // Clone copies the columns without rows. If only OnlyB has columns, every
                    // earlier test fails and both targets take OnlyB's schema through the branch
                    // below.
                    resultsTable = diffdata != null ? diffdata.Clone() : matchdata != null ? matchdata.Clone() : new DataTable();
                    MatchedRowsData = diffdata != null ? diffdata.Clone() : matchdata != null ? matchdata.Clone() : new DataTable();

                    if (diffdata == null || diffdata.Columns.Count == 0)
                    {
                        if (matchdata == null || matchdata.Columns.Count == 0)
                        {
                            // DataTableCollection falls back to a case-insensitive lookup when
                            // there is no exact match, so "onlyA" finds the table named OnlyA.
                            if (onlyAdata != null)
                            {
                                resultsTable = results.Tables["onlyA"].Clone();
                                MatchedRowsData = results.Tables["onlyA"].Clone();
                            }
                            else if (onlyBdata != null)
                            {
                                resultsTable = results.Tables["onlyB"].Clone();
                                MatchedRowsData = results.Tables["onlyB"].Clone();
                            }
                        }
                    }
                    // RESULT TYPE is added after cloning, so it is always the last column.
                    // ProcessData fills it by name after each row is copied.
                    resultsTable.Columns.Add(new DataColumn("RESULT TYPE", typeof(String)));
                    MatchedRowsData.Columns.Add(new DataColumn("RESULT TYPE", typeof(String)));

                    // Rows go in a fixed order: only-in-source, then only-in-target, then
                    // differences. The merged table therefore stays grouped in that order.
                    if (onlyAdata != null && onlyAdata.Rows.Count > 0)
                    {
                        ProcessData(resultsTable, onlyAdata, "A");
                    }
                    if (onlyBdata != null && onlyBdata.Rows.Count > 0)
                    {
                        ProcessData(resultsTable, onlyBdata, "B");
                    }
                    if (diffdata != null && diffdata.Rows.Count > 0)
                    {
                        ProcessData(resultsTable, diffdata, "differences");
                    }
                    if (matchdata != null && matchdata.Rows.Count > 0)
                    {
                        ProcessData(MatchedRowsData, matchdata, "Matching Rows");
                    }
                    // change_Column_Text returns the same instance. Reassigning MatchedRowsData
                    // mainly reruns its setter, which now sees the added rows and sets
                    // MatchedVisibility.
                    resultsTable = change_Column_Text(resultsTable, headerTable);
                    MatchedRowsData = change_Column_Text(MatchedRowsData, headerTable);
                    // ValidationRunResults is set through ApplicationDispatcher, so its setter and
                    // notifications run there. MatchedRowsData above is set on the calling thread.
                    ApplicationDispatcher.Instance.Dispatch((Action)delegate
                    {
                        ValidationRunResults = resultsTable;
                        return;
                    });
                }
                else
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        ValidationRunResults = new DataTable();
                    });
                }
                #endregion
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Renames each column of resultsTable to the text in row 0 of dt_format under the same
        /// column name. An empty or missing value keeps the old name, and a null or row-less
        /// dt_format changes nothing. Example: a column C1 whose header cell holds Customer Id is
        /// renamed to Customer Id.
        /// </summary>
        private System.Data.DataTable change_Column_Text(System.Data.DataTable resultsTable, System.Data.DataTable dt_format)
        {
            try
            {
                for (int i = 0; i < resultsTable.Columns.Count; i++)
                {
                    string colname = resultsTable.Columns[i].ColumnName;
                    string val = "";
                    if (dt_format != null && dt_format.Rows.Count > 0)
                    {
                        foreach (System.Data.DataColumn dc in dt_format.Columns)
                        {
                            if (colname == dc.ColumnName)
                            {
                                val = dt_format.Rows[0][dc.ColumnName].ToString();
                                break;
                            }
                        }
                    }
                    if (!String.IsNullOrEmpty(val))
                    {
                        resultsTable.Columns[i].ColumnName = val;
                    }
                }
                return resultsTable;
            }
            catch (Exception ex)
            {
                // If a rename fails, for example when two columns are given the same text, the
                // error is logged and the table is returned with the columns renamed so far.
                Logger4Net.WriteException(ex);
                return resultsTable;
            }
        }

        /// <summary>
        /// Appends each row of data to resultsTable and writes a RESULT TYPE message. The message
        /// names the source and target tables and gives the matching count from Run_Status.
        /// </summary>
        private void ProcessData(DataTable resultsTable, DataTable data, string resultType)
        {
            string sourceTableName = "";
            string targetTableName = "";
            sourceTableName = SelectedRun_Model.Source_Table_Name;
            targetTableName = SelectedRun_Model.Target_Table_Name;
            if (resultsTable != null && data != null)
            {
                foreach (DataRow row in data.Rows)
                {
                    DataRow newrow = resultsTable.NewRow();
                    int indexVal = 0;
                    foreach (DataColumn col in data.Columns)
                    {
                        string col_Str = string.Empty;
                        try
                        {
                            // Values are mapped by position: data column i goes into resultsTable
                            // column i. Past the last column the indexer throws, and the catch
                            // falls back to the data column's own name.
                            col_Str = resultType == "DIFF" ? col.ColumnName : resultsTable.Columns[indexVal].ColumnName;
                        }
                        catch
                        {
                            col_Str = col.ColumnName;
                        }
                        // DataColumnCollection.Contains ignores case. If the chosen name is
                        // missing, the value goes only into a column carrying the data column's
                        // own name; otherwise that cell stays empty.
                        if (!resultsTable.Columns.Contains(col_Str.ToLower()))
                        {
                            col_Str = col.ColumnName;
                            if (newrow.Table.Columns.Contains(col.ColumnName))
                            {
                                newrow[col.ColumnName] = row[col];
                            }
                        }
                        else
                            newrow[col_Str] = row[col];

                        indexVal++;
                    }
                    // The row is added before RESULT TYPE is written, so the message is set on the
                    // last row.
                    resultsTable.Rows.Add(newrow);
                    if (resultType == "A")
                    {
                        // With source PRE_T, target POST_T and OnlySourceCount 4, this reads: Data
                        // only in Pre-Connection (PRE_T) and not in Post-Connection (POST_T).
                        // Total Row Count: 4.
                        resultsTable.Rows[resultsTable.Rows.Count - 1]["RESULT TYPE"] = string.Format("Data only in Pre-Connection ({0}) and not in Post-Connection ({1})." + " Total Row Count: " + Run_Status.OnlySourceCount, sourceTableName, targetTableName);
                    }
                    else if (resultType == "B")
                    {
                        // For only-in-target rows the table names are passed in swapped order, so
                        // the post table is named first.
                        resultsTable.Rows[resultsTable.Rows.Count - 1]["RESULT TYPE"] = string.Format("Data only in Post-Connection ({0}) and not in Pre-Connection ({1})." + " Total Row Count: " + Run_Status.OnlyTargetCount, targetTableName, sourceTableName);
                    }
                    if (resultType == "differences")
                    {
                        resultsTable.Rows[resultsTable.Rows.Count - 1]["RESULT TYPE"] = string.Format("Unmatched Results." + " Total Row Count: " + Run_Status.DifferencesCount, sourceTableName, targetTableName);
                    }
                    if (resultType == "Matching Rows")
                    {
                        resultsTable.Rows[resultsTable.Rows.Count - 1]["RESULT TYPE"] = string.Format("Matched Results." + " Total Row Count: " + Run_Status.MatchedCount);
                    }
                }
            }
        }



        private bool _UnmatchedVisibility;

        public bool UnmatchedVisibility { get { return _UnmatchedVisibility; } set { _UnmatchedVisibility = value; OnPropertyChanged(() => UnmatchedVisibility); } }
        
        private bool _matchedVisibility;

        public bool MatchedVisibility { get { return _matchedVisibility; } set { _matchedVisibility = value; OnPropertyChanged(() => MatchedVisibility); } }

        private DataTable _validationRunResults;

        /// <summary>
        /// UnmatchedVisibility follows the row count, so a null or empty result turns it off.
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
                {
                    UnmatchedVisibility = false;
                }
                OnPropertyChanged("ValidationRunResults");
            }
        }
        private DataTable _TargetDuplicateData;
        public DataTable TargetDuplicateData
        {
            get
            {
                // A null backing field yields a fresh empty table on each read. The table is not
                // stored, so two reads return different instances. SourceDuplicateData and
                // MatchedRowsData work the same way.
                if(_TargetDuplicateData == null)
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

        private DataTable _SourceDuplicateData;
        public DataTable SourceDuplicateData
        {
            get
            {
                if (_SourceDuplicateData == null)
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

        private DataTable _MatchedRowsData;

        public DataTable MatchedRowsData
        {
            get
            {
                if (_MatchedRowsData == null)
                {
                    return new DataTable();
                }
                return _MatchedRowsData;
            }
            set
            {
                _MatchedRowsData = value;
                // MatchedVisibility is recomputed only on assignment. Rows added later to the same
                // table do not change it until the property is assigned again.
                if (value != null && value.Rows.Count > 0)
                {
                    MatchedVisibility = true;
                }
                else
                {
                    MatchedVisibility = false;
                }
                OnPropertyChanged("MatchedRowsData");
            }
        }

        private DataTable _sourceData;

        public DataTable SourceData
        {
            get
            {
                return _sourceData;
            }
            set
            {
                _sourceData = value;
                OnPropertyChanged(() => SourceData);
            }
        }

        private DataTable _targetData;

        public DataTable TargetData
        {
            get
            {
                return _targetData;
            }
            set
            {
                _targetData = value;
                OnPropertyChanged(() => TargetData);
            }
        }        
        
        /// <summary>
        /// Turns the post-run CSV bytes into TargetData and does nothing when there are no bytes.
        /// The bytes are written to a GUID-named .csv file in the Report folder under the
        /// application directory. They are then read back and parsed by
        /// ByteDataHelper.ReadToDataTable using the MaxRowsCount setting. The TargetCount set here
        /// is replaced in GetCurrent_RunDetails when the count query returns a row.
        /// </summary>
        public void GetTargetData()
        {
            try
            {
                if (SelectedRun_Model.PostRunModel.Data != null && SelectedRun_Model.PostRunModel.Data.Length > 0)
                {
                    DataTable dtresultStats = new DataTable();
                    int maxRowsCount = 0;
                    // TryParse leaves maxRowsCount at 0 when the setting is not a number.
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out maxRowsCount);
                    string dirReport = System.IO.Path.Combine(ConfigurationHelper.AppDirectory, "Report");
                    string tempPath = System.IO.Path.Combine(dirReport, Guid.NewGuid().ToString() + ".csv");
                    // A fresh GUID name makes an existing file unlikely. If one did exist,
                    // dtresultStats would stay an empty table.
                    if (!File.Exists(tempPath))
                    {
                        if (!Directory.Exists(dirReport))
                        {
                            Directory.CreateDirectory(dirReport);
                        }
                        try
                        {
                            using (FileStream fs = new FileStream(tempPath, FileMode.Create, FileAccess.Write))
                            {
                                fs.Write(SelectedRun_Model.PostRunModel.Data, 0, SelectedRun_Model.PostRunModel.Data.Length);
                                fs.Close();
                            }

                            // The bytes on the model are replaced with what was read back from the
                            // file.
                            SelectedRun_Model.PostRunModel.Data = File.ReadAllBytes(tempPath);
                            dtresultStats = Selvivik.Data.Helper.ByteDataHelper.ReadToDataTable(SelectedRun_Model.PostRunModel.Data, maxRowsCount, true, false, ".csv");
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                        }
                    }
                    dtresultStats.TableName = "SourceData";
                    TargetData = dtresultStats;
                    Run_Status.TargetCount = dtresultStats.Rows.Count;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Follows the same steps as GetTargetData, using the pre-run bytes to fill SourceData and
        /// SourceCount.
        /// </summary>
        public void GetSourceData()
        {
            try
            {
                if (SelectedRun_Model.PreRunModel.Data != null && SelectedRun_Model.PreRunModel.Data.Length > 0)
                {
                    DataTable dtresultStats = new DataTable();
                    int maxRowsCount = 0;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out maxRowsCount);
                    string dirReport = System.IO.Path.Combine(ConfigurationHelper.AppDirectory, "Report");
                    string tempPath = System.IO.Path.Combine(dirReport, Guid.NewGuid().ToString() + ".csv");
                    if (!File.Exists(tempPath))
                    {
                        if (!Directory.Exists(dirReport))
                        {
                            Directory.CreateDirectory(dirReport);
                        }
                        try
                        {
                            using (FileStream fs = new FileStream(tempPath, FileMode.Create, FileAccess.Write))
                            {
                                fs.Write(SelectedRun_Model.PreRunModel.Data, 0, SelectedRun_Model.PreRunModel.Data.Length);
                                fs.Close();
                            }

                            SelectedRun_Model.PreRunModel.Data = File.ReadAllBytes(tempPath);
                            dtresultStats = Selvivik.Data.Helper.ByteDataHelper.ReadToDataTable(SelectedRun_Model.PreRunModel.Data, maxRowsCount, true, false, ".csv");
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                        }
                    }
                    dtresultStats.TableName = "SourceData";
                    SourceData = dtresultStats;
                    Run_Status.SourceCount = dtresultStats.Rows.Count;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
