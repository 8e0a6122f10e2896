/*
 * Loads the stored results of one data-compare run and shapes them for a results view. Assigning
 * SelectedRun_Model drives all of it. Rule-based runs read per-rule rows from T_RULES_RUN into
 * RulesRunHistory. Other runs go through FillRunView, which queries the source and target tables,
 * parses the run's XML result strings into DataTables through GetValidationData, GetResultSet,
 * CustomizeResultsData and ProcessData, and then derives counts, percentages and chart pairs in
 * GetCurrent_RunDetails. Run_Status is the shared object these steps write into one after another,
 * so their order matters; most steps catch and log their own exceptions, leaving earlier values
 * bound.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Command;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Controls.EdgeBrowser.Views;
using Selvivik.Data;
using Selvivik.Entities;
using Telerik.Windows.Controls;


namespace Selvivik.CommonControls.ViewModel
{
    /// <summary>
    /// Exposes one run, its counts and its result tables as bindable properties; each property
    /// setter below raises a change notification so bound views re-read the value.
    /// </summary>
    public class DataCompareRunResultsViewModel : SelvivikViewModelBase
    {
        #region Fields

        private Telerik.Windows.Controls.DelegateCommand _ExporttoExcelCommand;

        /// <summary>
        /// Created on first read and reused afterwards, so every binding receives the same command
        /// instance.
        /// </summary>
        public Telerik.Windows.Controls.DelegateCommand ExporttoExcelCommand
        {
            get
            {
                if (_ExporttoExcelCommand == null)
                {
                    _ExporttoExcelCommand = new Telerik.Windows.Controls.DelegateCommand(ExporttoExcelReport);
                }

                return _ExporttoExcelCommand;
            }
        }

        private void ExporttoExcelReport(object obj)
        {
        }
        /// <summary>
        /// Replaced with a fresh object by FillRunView, after which GetSourceData, GetTargetData
        /// and GetCurrent_RunDetails write counts and display text into it; it stays null until
        /// FillRunView or an outside caller assigns it.
        /// </summary>
        private RunStatus _run_status;
        /// <summary>
        /// Two-entry chart data, unmatched and matched totals, rebuilt by GetCurrent_RunDetails.
        /// </summary>
        private List<ValueLabelPair> _Data;
        /// <summary>
        /// Per-rule results for rule-based runs; while this is null the property getter hands out a
        /// throwaway empty collection.
        /// </summary>
        private ObservableCollection<DataValidationResults> _rulesRunHistory;
        /// <summary>
        /// Status text of the currently selected rule row; starts as empty text rather than null.
        /// </summary>
        string _ruleStatus = "";
        private Selvivik.CommonControls.Model.DataCompare.DataCompareRunModel _selectedRun;

        private DataValidationResults _selectedRow;
        /// <summary>
        /// View over the failing rows of the selected rule, or an empty view when that rule
        /// succeeded.
        /// </summary>
        private DataView _errResults;
        private string _errorMessageOnSelectedRunColor;
        private string _errorMessageOnSelectedRun;
        private TestPlan _test_plan;
        private int _totalRowsCount;

        /// <summary>
        /// One of four tab flags; ResultsSelectionAction clears all four before setting one.
        /// </summary>
        private bool _validationResultSelected;
        private bool _ValidationMatchedSelected;
        private bool _sourceResultSelected;
        private bool _targetResultSelected;
        private string _QueryType;
        private bool _UnmatchedVisibility;
        private bool _matchedVisibility;
        private DataSet dtDiffActualResult = new DataSet();

        /// <summary>
        /// Combined unmatched rows (only in A, only in B, differing), each labelled in a RESULT
        /// TYPE column.
        /// </summary>
        private System.Data.DataTable _validationRunResults;
        private System.Data.DataTable _TargetDuplicateData;
        private System.Data.DataTable _SourceDuplicateData;
        private System.Data.DataTable _MatchedRowsData;
        private System.Data.DataTable _sourceData;
        private System.Data.DataTable _targetData;
        private System.Data.DataTable _sourceQueryData;
        private System.Data.DataTable _targetQueryData;
        System.Data.DataTable dt = new DataTable();

        #endregion  Fields
        String measure_Where_Cond = "";

        /// <summary>
        /// Leaves every field at its default, so nothing is loaded and Run_Status stays null until
        /// SelectedRun_Model is assigned.
        /// </summary>
        public DataCompareRunResultsViewModel()
        {
        }

        /// <summary>
        /// Loads the run at once: the assignment to SelectedRun_Model below runs the whole query
        /// and parsing chain before the constructor returns.
        /// </summary>
        public DataCompareRunResultsViewModel(DataCompareRunModel runModel, TestPlan t_plan)
        {
            Test_Plan = t_plan;
            // Going through the property rather than the field is what starts loading; a null
            // runModel is ignored and nothing is loaded.
            SelectedRun_Model = runModel;
        }




        public RunStatus Run_Status
        {
            get { return _run_status; }
            set
            {
                // A null assignment keeps the previous status, yet the notification below still
                // fires, so bindings re-read the unchanged object.
                if (value != null)
                {
                    _run_status = value;
                }
                OnPropertyChanged(() => Run_Status);
            }
        }
        public List<ValueLabelPair> Data
        {
            get { return _Data; }
            set
            {
                // As with Run_Status, null is ignored but still announced. Data is a plain List,
                // so adding items does not update bindings by itself, which is why
                // GetCurrent_RunDetails raises the notification again after filling it.
                if (value != null)
                {
                    _Data = value;
                }

                OnPropertyChanged(() => Data);
            }
        }

        public ObservableCollection<DataValidationResults> RulesRunHistory
        {
            get
            {
                // While the field is null each read returns a new empty collection that is not
                // stored, so items added to it are lost; the rule-based load assigns a collection
                // first for that reason.
                if (_rulesRunHistory == null)
                    return new ObservableCollection<DataValidationResults> { };

                else
                    return _rulesRunHistory;
            }
            set
            {
                _rulesRunHistory = value;
                OnPropertyChanged("RulesRunHistory");
            }
        }
        /// <summary>
        /// Runs one SQL statement against a repository and returns the result as a DataSet whose
        /// first table is named Table. Any failure while registering the database, looking it up or
        /// running the query is logged, and the empty DataSet created at the start is returned. For
        /// that reason each caller in this class checks Tables.Count before it reads Tables[0].
        /// </summary>
        public static DataSet ExecuteQuery(Selvivik.Entities.Repository repository, string sql)
        {
            DataSet ds1 = new DataSet();
            try
            {
                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(repository);
                Selvivik.Common.Data.Database db1 = DBManager.Databases[repository.Display_name];
                ds1 = DB.CreateDataSet(db1, sql, "Table");
            }
            catch (Exception exec)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(exec);
            }
            return ds1;
        }
        public Selvivik.CommonControls.Model.DataCompare.DataCompareRunModel SelectedRun_Model
        {
            get { return _selectedRun; }
            // A null value is ignored apart from the notification. Otherwise the run type picks
            // the load path: RULE_BASED_TABLE runs read per-rule rows, and every other type fills
            // the run view and then sets the message and its colour from the run status.
            set
            {
                if (value != null)
                {
                    _selectedRun = value;
                    if (_selectedRun.Model.TC_Type != DataCompareTypes.RULE_BASED_TABLE)
                    {
                        // FillRunView is marked async but contains no await, so it runs to
                        // completion here before the colour is chosen.
                        FillRunView();
                        // The status text is upper-cased before comparison, so case does not
                        // matter. Any status outside the six listed ones is shown in red; for
                        // example Failed becomes FAILED, matches none of them and takes this
                        // branch. The message is copied in every branch, and only the colour
                        // differs.
                        if (value.RunStatus.ToString().ToUpper() != "PASS" &&
                            value.RunStatus.ToString().ToUpper() != "SUCCESS" &&
                            value.RunStatus.ToString().ToUpper() != "RUNNING" &&
                            value.RunStatus.ToString().ToUpper() != "QUEUED" &&
                            value.RunStatus.ToString().ToUpper() != "NOT VERIFIED" &&
                            value.RunStatus.ToString().ToUpper() != "INITIALIZING")
                        {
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
                    else
                    {
                        // A stored collection is assigned before any Add, because the getter would
                        // otherwise return a fresh empty one each time; assigning it also drops
                        // rules left from a previously shown run.
                        RulesRunHistory = new ObservableCollection<DataValidationResults>();

                        // Rows are selected by the run's test case id and test-plan run id, both
                        // inserted into the SQL text as they are.
                        String query = "select * from T_RULES_RUN where COMP_ID=" + _selectedRun.Model.TestCaseId + " and TP_RUN_ID=" + (_selectedRun.TestplanRunId);
                        // Rule history is read from the tree's SelectedRepository, while the
                        // source and target table loads use CurrentWorkschema.
                        Entities.Repository currentProject = Selvivik.Data.TreeModelData.Instance.SelectedRepository;
                        DataSet ds1 = ExecuteQuery(currentProject, query);

                        // With no table, as after a failed query, the loop does not run and the
                        // history stays empty.
                        if (ds1.Tables.Count > 0)
                        foreach (DataRow dr in ds1.Tables[0].Rows)
                        {
                            // Each row is parsed inside its own try. A row with a non-numeric
                            // count, unreadable XML or XML without any table is dropped without
                            // logging, and the remaining rows still load.
                            try
                            {
                                DataValidationResults dr2 = new DataValidationResults();
                                dr2.COLUMN_NAME = dr["COLUMN_NAME"].ToString();
                                dr2.RULE_DESC = dr["RULE_DESC"].ToString();
                                dr2.RULE_ID = int.Parse(dr["RULE_ID"].ToString());
                                dr2.RULE_NAME = dr["RULE_NAME"].ToString();
                                dr2.COLUMN_ID = dr["COLUMN_ID"].ToString();
                                dr2.RULE_DESC = dr["RULE_DESC"].ToString();
                                DataSet DSResut = new DataSet();
                                // ERR_RESULTS holds an XML document that is read into a DataSet;
                                // its first table becomes the rule's failing-row data shown
                                // through ErrResults. If the XML produces no table, Tables[0]
                                // throws and the row is dropped.
                                StringReader sr = new StringReader(dr["ERR_RESULTS"].ToString());
                                DSResut.ReadXml(sr);

                                dr2.RULEDATA = DSResut.Tables[0];
                                dr2.TOTAL_COUNT = int.Parse(dr["TOTAL_ROW_CNT"].ToString());
                                dr2.FAILED_COUNT = int.Parse(dr["FAILURE_CNT"].ToString());
                                dr2.STATUS = dr["STATUS"].ToString();
                                // Whole-number percentage with the fraction cut off: 7 failures
                                // out of 30 rows give 700 / 30 = 23. If either count is zero the
                                // result is 0, and no division takes place.
                                if (dr2.TOTAL_COUNT > 0 && dr2.FAILED_COUNT > 0)
                                {
                                    dr2.PercentageFailed = (dr2.FAILED_COUNT * 100) / dr2.TOTAL_COUNT;
                                }
                                else
                                {
                                    dr2.PercentageFailed = 0;
                                }
                                dr2.MESSAGE = dr["MESSAGE"].ToString();
                                // ENDTIME is the moment this view loaded the row, not a value read
                                // from the table.
                                dr2.ENDTIME = DateTime.Now;
                                // double.Parse reads the duration with the current culture's
                                // number format; text that does not parse drops the whole row.
                                dr2.RUNDURATION = double.Parse(dr["RUNDURATION"].ToString());

                                RulesRunHistory.Add(dr2);
                            }
                            catch (Exception ex_col_name)
                            {

                            }

                        }


                    }
                }
                // Raised for null assignments too, while loading runs only for non-null runs.
                OnPropertyChanged(() => SelectedRun_Model);
            }
        }

        public DataValidationResults SelectedRow
        {
            get { return _selectedRow; }
            set
            {
                // A null selection is ignored entirely, without a notification, so clearing the
                // grid selection leaves the last rule's rows in ErrResults.
                if (value != null)
                {
                    _selectedRow = value;
                    OnPropertyChanged("SelectedRow");
                    SelectDataGridView(value, false);
                }
            }
        }
        public string RuleStatus
        {

            get
            {
                return _ruleStatus;
            }
            set
            {
                _ruleStatus = value;
                OnPropertyChanged("RuleStatus");
            }
        }
        public DataView ErrResults
        {
            get { return _errResults; }
            set
            {
                _errResults = value;
                OnPropertyChanged("ErrResults");
            }
        }
        /// <summary>
        /// Shows the selected rule's failing rows. Any status other than SUCCESS, compared
        /// case-insensitively, binds ErrResults to the DefaultView of RULEDATA, while SUCCESS shows
        /// an empty view. If reading RULEDATA fails, the error is logged and ErrResults keeps the
        /// previous rule's view.
        /// </summary>
        private void SelectDataGridView(DataValidationResults DRV, bool IsCleaned = false)
        {
            if (DRV == null)
            {
                return;
            }
            // RuleStatus is set before the data, so the status text updates even when loading the
            // rows fails.
            RuleStatus = DRV.STATUS.ToString();
            if (RuleStatus.ToUpper() != "SUCCESS")
            {

                try
                {

                    ErrResults = DRV.RULEDATA.DefaultView;

                }
                catch (Exception ex)
                {
                    Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                }
            }
            else
            {
                ErrResults = new DataView();
            }
        }
        public string ErrorMessageOnSelectedRunColor
        {
            get
            {
                // Null is turned into a stored empty string, so bindings receive empty text rather
                // than null before any run is assigned.
                if (string.IsNullOrEmpty(_errorMessageOnSelectedRunColor))
                { _errorMessageOnSelectedRunColor = string.Empty; }
                return _errorMessageOnSelectedRunColor;
            }
            set
            {
                _errorMessageOnSelectedRunColor = value;
                OnPropertyChanged(() => ErrorMessageOnSelectedRunColor);
            }
        }
        public string ErrorMessageOnSelectedRun
        {
            get
            {
                // Same null-to-empty rule as the colour property above.
                if (string.IsNullOrEmpty(_errorMessageOnSelectedRun))
                { _errorMessageOnSelectedRun = string.Empty; }
                return _errorMessageOnSelectedRun;
            }
            set
            {
                _errorMessageOnSelectedRun = value;
                OnPropertyChanged(() => ErrorMessageOnSelectedRun);
            }
        }

        public TestPlan Test_Plan
        {
            get { return _test_plan; }
            set
            {
                _test_plan = value;
                OnPropertyChanged(() => Test_Plan);
            }
        }
      
        public int TotalRowsCount
        {
            get { return _totalRowsCount; }
            set
            {
                _totalRowsCount = value;
                OnPropertyChanged(() => TotalRowsCount);
            }
        }
      
        /// <summary>
        /// ResultsSelectionAction keeps exactly one of the four flags true, while FillRunView sets
        /// this one directly without clearing the others.
        /// </summary>
        public bool ValidationResultSelected
        {
            get { return _validationResultSelected; }
            set
            {
                _validationResultSelected = value;
                OnPropertyChanged(() => ValidationResultSelected);
            }
        }
        public bool ValidationMatchedSelected
        {
            get { return _ValidationMatchedSelected; }
            set
            {
                _ValidationMatchedSelected = value;
                OnPropertyChanged(() => ValidationMatchedSelected);
            }
        }

        public bool SourceResultSelected
        {
            get { return _sourceResultSelected; }
            set
            {
                _sourceResultSelected = value;
                OnPropertyChanged(() => SourceResultSelected);
            }
        }

        public bool TargetResultSelected
        {
            get { return _targetResultSelected; }
            set
            {
                _targetResultSelected = value;
                OnPropertyChanged(() => TargetResultSelected);
            }
        }

        /// <summary>
        /// Maps a tab key to the four flags. All flags are cleared first and then the one matching
        /// the lower-cased key is set, so Source, SOURCE and source all select the source tab. An
        /// unknown key falls back to validations; a null key returns before anything is cleared,
        /// which keeps the current tab.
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
                        this.SourceResultSelected = true;
                        break;

                    case "target":
                        this.TargetResultSelected = true;
                        break;

                    case "validations":
                        this.ValidationResultSelected = true;
                        break;
                    case "matched":
                        this.ValidationMatchedSelected = true;
                        break;

                    default:
                        this.ValidationResultSelected = true;
                        break;
                }
            }
            catch (Exception exec)
            {
                Logger4Net.WriteException(exec);
            }
        }

        private async void FillRunView()
        {
            // The order of these steps matters. Run_Status is replaced first because the Get*Data
            // calls write SourceCount and TargetCount into it. The counts are then copied in
            // before GetValidationData, because ProcessData writes OnlySourceCount,
            // OnlyTargetCount, DifferencesCount and MatchedCount into each row label.
            // GetCurrent_RunDetails comes last because it divides by the row counts loaded above.
            bool useRowSet = true;

            // The setter stores this non-null object, so counts from a previously shown run are
            // gone before any loading starts.
            Run_Status = new RunStatus();

            // If either query fails, its count on the new object is left unset.
            GetSourceData();
            GetTargetData();

            // The query tables are read from the same names with a trailing _M removed, and they
            // add no counts.
            GetSourceQueryData();
            GetTargetQueryData();

            // The model's counts are stored as text here and converted back to numbers in
            // GetCurrent_RunDetails.
            Run_Status.DifferencesCount = SelectedRun_Model.KEY_DATA_DIFF_Count.ToString();
            Run_Status.MatchedCount = SelectedRun_Model.MATCHED_VAL_Count.ToString();
            Run_Status.MatchedRowCount = SelectedRun_Model.MATCHED_VAL_Count.ToString();
            Run_Status.OnlySourceCount = SelectedRun_Model.ONLY_IN_SRC_Count.ToString();
            Run_Status.OnlyTargetCount = SelectedRun_Model.ONLY_IN_TGT_Count.ToString();
            // Both duplicate counts set here are replaced in GetCurrent_RunDetails, which
            // recomputes them from SourceCount and TargetCount.
            Run_Status.SourceDuplicatesCount = Convert.ToInt64(SelectedRun_Model.DUPLICATE_SOURCE_CNT.ToString());
            Run_Status.TargetDuplicatesCount = Convert.ToInt64(SelectedRun_Model.DUPLICATE_TARGET_CNT.ToString());
            ValidationResultSelected = true;
            // The model is passed in explicitly, but ProcessData still reads table names from
            // SelectedRun_Model, so both must refer to the same run.
            GetValidationData(SelectedRun_Model);


            GetCurrent_RunDetails();
        }

        public string QueryType
        {
            get
            {
                // Null becomes a stored empty string, as with the message properties.
                if (string.IsNullOrEmpty(_QueryType))
                { _QueryType = string.Empty; }
                return _QueryType;
            }
            set
            {
                _QueryType = value;
                OnPropertyChanged(() => QueryType);
            }
        }
       
        /// <summary>
        /// Turns the loaded counts into display values on Run_Status: unique and duplicate figures
        /// for each side, unmatched and matched totals with percentages, the status and duration,
        /// and the two chart pairs in Data. Any exception is logged and leaves Run_Status holding
        /// whatever had been written up to that point.
        /// </summary>
        private async void GetCurrent_RunDetails()
        {
            try
            {
                DataTable UnMatchedResult = new DataTable();
                DataTable MatchedResult = new DataTable();

                DataSet trndDifference = new DataSet();

                String source_Table = SelectedRun_Model.Model.Source_Table_Name;
                        

                // A zero DUPLICATE_SOURCE_CNT means every source row counts as unique. Otherwise
                // that value is taken as the unique count, and duplicates are what remains of
                // SourceCount: 100 source rows and a value of 90 give 90 unique and 10 duplicates.
                if (SelectedRun_Model.DUPLICATE_SOURCE_CNT == 0)
                {
                    Run_Status.SourceUniqueCount = Run_Status.SourceCount;                 
                    Run_Status.SourceDuplicatesCount = 0;
                }
                else
                {
                    Run_Status.SourceUniqueCount = (int)int.Parse(SelectedRun_Model.DUPLICATE_SOURCE_CNT.ToString());                    
                    Run_Status.SourceDuplicatesCount = (Run_Status.SourceCount - Run_Status.SourceUniqueCount);
                }

                if (Run_Status.SourceDuplicatesCount > 0)
                {
                    // Duplicates are shown with their share of all source rows, rounded to three
                    // decimals: 10 of 100 reads 10 (10%), and 1 of 3 reads 1 (33.333%).
                    Run_Status.SourceDuplicatesText = Run_Status.SourceDuplicatesCount.ToString() + " (" +
                                                        Math.Round((Run_Status.SourceDuplicatesCount * 1.0 / Run_Status.SourceCount * 100), 3) + "%)";
                    Run_Status.SourceDuplicatesForeground = "Red";
                }
                else
                {
                    Run_Status.SourceDuplicatesText = "No Duplicates";
                    Run_Status.SourceDuplicatesForeground = "Black";
                }

                // This check keeps the division below from running with a zero denominator; both
                // zero cases print a 0% share.
                if (Run_Status.SourceUniqueCount == 0 || Run_Status.SourceCount == 0)
                {
                    Run_Status.SourceUniqueText = Run_Status.SourceUniqueCount + " (" + 0 + "%)";
                }
                else
                {
                    // 90 unique of 100 source rows reads 90 (90%).
                    Run_Status.SourceUniqueText = Run_Status.SourceUniqueCount + " (" +
                        Math.Round((Run_Status.SourceUniqueCount * 1.0 / Run_Status.SourceCount * 100), 3) + "%)";
                }

                //Target

                if (SelectedRun_Model.DUPLICATE_TARGET_CNT == 0)
                {
                    // The target side follows the same rules as the source side, taking the
                    // model's DUPLICATE_TARGET_CNT as the unique target count when it is not zero.
                    Run_Status.TargetUniqueCount = (int)Run_Status.TargetCount;                    
                    Run_Status.TargetDuplicatesCount = 0;
                }
                else
                {
                    Run_Status.TargetUniqueCount = (int)int.Parse(SelectedRun_Model.DUPLICATE_TARGET_CNT.ToString());
                    Run_Status.TargetDuplicatesCount = (Run_Status.TargetCount - Run_Status.TargetUniqueCount);
                }

                if (Run_Status.TargetDuplicatesCount > 0)
                {
                    Run_Status.TargetDuplicatesText = Run_Status.TargetDuplicatesCount.ToString() + " (" +
                                                        Math.Round((Run_Status.TargetDuplicatesCount * 1.0 / Run_Status.TargetCount * 100), 3) + "%)";
                    Run_Status.TargetDuplicatesForeground = "Red";
                }
                else
                {
                    Run_Status.TargetDuplicatesText = "No Duplicates";
                    Run_Status.TargetDuplicatesForeground = "Black";
                }

                if (Run_Status.TargetUniqueCount == 0 || Run_Status.TargetCount == 0)
                {
                    Run_Status.TargetUniqueText = Run_Status.TargetUniqueCount + " (" + 0 + "%)";
                }
                else
                {
                    Run_Status.TargetUniqueText = Run_Status.TargetUniqueCount + " (" +
                        Math.Round((Run_Status.TargetUniqueCount * 1.0 / Run_Status.TargetCount * 100), 3) + "%)";
                }


                // Re-read from the model, so these strings match what FillRunView stored.
                Run_Status.MatchedRowCount = SelectedRun_Model.MATCHED_VAL_Count.ToString();
                Run_Status.DifferencesCount = SelectedRun_Model.KEY_DATA_DIFF_Count.ToString();

                // The emptiness check reads the model field, but the number parsed comes from the
                // Run_Status string that FillRunView filled from that same field. Convert.ToInt64
                // accepts surrounding spaces, so the zero text with a trailing space still parses
                // as 0.
                Int64 OnlySourceCnt = Convert.ToInt64(string.IsNullOrEmpty(SelectedRun_Model.ONLY_IN_SRC_Count.ToString()) == true ? "0 " :  Run_Status.OnlySourceCount);
                Int64 OnlyTargetCnt = Convert.ToInt64(string.IsNullOrEmpty(SelectedRun_Model.ONLY_IN_TGT_Count.ToString()) == true ? "0" :  Run_Status.OnlyTargetCount);
                Int64 DifferenceCnt = Convert.ToInt64(string.IsNullOrEmpty(Run_Status.DifferencesCount) == true ? "0" : Run_Status.DifferencesCount);
                Int64 MatchedCnt = Convert.ToInt64(string.IsNullOrEmpty(Run_Status.MatchedRowCount) == true ? "0" : Run_Status.MatchedRowCount);

                if ((DifferenceCnt + MatchedCnt) != 0)
                {
                    Run_Status.UnmatchedPercentage = "(" + Math.Round((((DifferenceCnt + OnlySourceCnt + OnlyTargetCnt) * 100 * 1.0) / (DifferenceCnt + MatchedCnt)), 1) + "%)";
                }
                else
                {
                    Run_Status.UnmatchedPercentage = "(0%)";
                }
                // Unmatched is the sum of rows only in source, rows only in target and differing
                // rows; 5, 3 and 2 give 10.
                Run_Status.UnmatchedCount = (OnlySourceCnt + OnlyTargetCnt + DifferenceCnt).ToString();

                // Parsed back from the string just built, so it equals that sum.
                Int64 UMCnt = Convert.ToInt64(string.IsNullOrEmpty(Run_Status.UnmatchedCount) == true ? "0" : Run_Status.UnmatchedCount);

                if ((UMCnt + MatchedCnt) != 0)
                {
                    // The unmatched share of all compared rows is cut to three decimals and then
                    // rounded to two. With 10 unmatched and 20 matched rows, 1000 / 30 = 33.3333,
                    // which is cut to 33.333, rounded to 33.33 and shown as (33.33%). With no rows
                    // at all the text is (0%).
                    double scaledNumber = (Math.Truncate(1000 * (((DifferenceCnt + OnlySourceCnt + OnlyTargetCnt) * 100 * 1.0) / (UMCnt + MatchedCnt))) / 1000);

                    Run_Status.UnmatchedPercentage = "(" + Math.Round(scaledNumber, 2) + "%)";

                    

                }
                else
                {
                    Run_Status.UnmatchedPercentage = "(0%)";
                }
                if ((UMCnt + MatchedCnt) != 0)
                {
                    // The matched share uses the same denominator: 20 of 30 gives 66.6666, cut to
                    // 66.666 and rounded to 66.67. Each share is cut on its own, so the two
                    // figures need not add up to exactly 100.
                    double scaledNumber = (Math.Truncate(1000 * ((MatchedCnt * 100 * 1.0) / (UMCnt + MatchedCnt))) / 1000);
                    Run_Status.MatchedPercentage = "(" + Math.Round(scaledNumber, 2) + "%)";
                }
                else
                {
                    Run_Status.MatchedPercentage = "(0%)";
                
                }

                // MatchedCount gets the same text as MatchedRowCount; both come from
                // MATCHED_VAL_Count.
                Run_Status.MatchedCount = Run_Status.MatchedRowCount;


                Run_Status.TestCaseStatus = SelectedRun_Model.RunStatus.ToString();
                // The duration is rounded to two decimals before it becomes text.
                Run_Status.TestCaseDuration = Math.Round(SelectedRun_Model.RunDuration, 2).ToString();
                // Data is first assigned an empty list, so its setter announces an empty chart;
                // pairs are then added, and the explicit notification below makes bindings read
                // them. int.Parse fails for totals beyond the Int32 range, and the catch then
                // leaves the chart with fewer than two pairs.
                Data = new List<ValueLabelPair>();
                Data.Add(new ValueLabelPair { Value = int.Parse(Run_Status.UnmatchedCount), Label = "UnMatched" });
                Data.Add(new ValueLabelPair { Value = int.Parse(Run_Status.MatchedCount), Label = "Matched" });
                OnPropertyChanged(() => Data);
            }
            catch (Exception exec)
            {
                Logger4Net.WriteException(exec);
            }
        }

                
        /// <summary>
        /// Parses the run's six XML result strings. Matched rows and both duplicate sets are loaded
        /// into their bound tables here, and the four comparison slots are passed on to
        /// GetResultSet. Any exception is logged, and tables assigned before it keep their new
        /// values.
        /// </summary>
        public void GetValidationData(DataCompareRunModel runModel)
        {
            try
            {


                // The six slots have a fixed meaning: 0 source duplicates, 1 target duplicates, 2
                // only in source, 3 only in target, 4 differing rows, 5 matched rows.
                // GetResultSet reads slots 2 to 5 by these positions, so the order must not
                // change. Empty text marks a slot with no data, which keeps the later Trim calls
                // from meeting null.
                String[] KeyValuesList = new string[6];

                if (!string.IsNullOrEmpty(runModel.DUPLICATE_SOURCE_DATA))
                    KeyValuesList[0] = runModel.DUPLICATE_SOURCE_DATA.ToString();
                else
                    KeyValuesList[0] = string.Empty;

                if (!string.IsNullOrEmpty(runModel.DUPLICATE_TARGET_DATA))
                    KeyValuesList[1] = runModel.DUPLICATE_TARGET_DATA.ToString();
                else
                    KeyValuesList[1] = string.Empty;

                if (!string.IsNullOrEmpty(runModel.ONLY_IN_SRC_Data))
                    KeyValuesList[2] = runModel.ONLY_IN_SRC_Data.ToString();
                else
                    KeyValuesList[2] = string.Empty;

                if (!string.IsNullOrEmpty(runModel.ONLY_IN_TGT_Data))
                    KeyValuesList[3] = runModel.ONLY_IN_TGT_Data.ToString();
                else
                    KeyValuesList[3] = string.Empty;

                if (!string.IsNullOrEmpty(runModel.KEY_DATA_DIFF_Data))
                    KeyValuesList[4] = runModel.KEY_DATA_DIFF_Data.ToString();
                else
                    KeyValuesList[4] = string.Empty;

                if (!string.IsNullOrEmpty(runModel.MATCHED_VAL_Data))
                    KeyValuesList[5] = runModel.MATCHED_VAL_Data.ToString();
                else
                    KeyValuesList[5] = string.Empty;

                // Matched rows are loaded first; CustomizeResultsData replaces MatchedRowsData
                // again whenever the combined result set has any table. Text that is only
                // whitespace fails the Trim check below and leaves the previous MatchedRowsData in
                // place.
                if (KeyValuesList[5] != null && !string.IsNullOrEmpty(KeyValuesList[5]))
                {
                    String source = KeyValuesList[5];
                    StringReader sr1 = new StringReader(source);
                    if (!string.IsNullOrEmpty(source.Trim()))
                    {
                        sr1 = new StringReader(source);
                        DataSet ds_Source = new DataSet();
                        // ReadXml builds tables from the document; the first one holds the rows.
                        ds_Source.ReadXml(sr1);
                        if (ds_Source.Tables != null && ds_Source.Tables.Count > 0)
                        {

                            // Copy gives a table separate from the temporary DataSet, with the
                            // same columns and rows.
                            MatchedRowsData = ds_Source.Tables[0].Copy();

                        }
                        else
                            MatchedRowsData = new DataTable();
                    }
                }
                else
                    MatchedRowsData = new DataTable();


                // A duplicate table is replaced only when its text parses into at least one table.
                // Whitespace-only text or XML without tables leaves the previous value; only empty
                // text assigns an empty table.
                if (KeyValuesList[0] != null && !string.IsNullOrEmpty(KeyValuesList[0]))
                {
                    String source = KeyValuesList[0];
                    StringReader sr1 = new StringReader(source);
                    if (!string.IsNullOrEmpty(source.Trim()))
                    {
                        sr1 = new StringReader(source);
                        DataSet ds_Source = new DataSet();
                        ds_Source.ReadXml(sr1);
                        if (ds_Source.Tables != null && ds_Source.Tables.Count > 0)
                        {

                            SourceDuplicateData = ds_Source.Tables[0].Copy();

                        }
                    }
                }
                else
                    SourceDuplicateData = new DataTable();

                // Target duplicates follow the same rules as source duplicates.
                if (KeyValuesList[1] != null && !string.IsNullOrEmpty(KeyValuesList[1]))
                {
                    String source = KeyValuesList[1];
                    StringReader sr1 = new StringReader(source);
                    if (!string.IsNullOrEmpty(source.Trim()))
                    {
                        sr1 = new StringReader(source);
                        DataSet ds_Source = new DataSet();
                        ds_Source.ReadXml(sr1);
                        if (ds_Source.Tables != null && ds_Source.Tables.Count > 0)
                        {

                            TargetDuplicateData = ds_Source.Tables[0].Copy();

                        }


                    }
                }
                else
                    TargetDuplicateData = new DataTable();


                // All six slots are passed, though GetResultSet reads only positions 2 to 5.
                GetResultSet(KeyValuesList);
            }

            catch (Exception exec)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(exec);
            }


        }

        /// <summary>
        /// This builds one DataSet whose tables are named OnlyA, OnlyB, Differences and Matching
        /// Rows. CustomizeResultsData finds each table by those names, so renaming one here
        /// requires the same change there.
        /// </summary>
        private void GetResultSet(String[] Results)
        {
            try
            {
                DataSet results = new DataSet();
                try
                {
                    String source = Results[2];
                    StringReader sr = new StringReader(source);
                    source = Results[2];
                    if (!string.IsNullOrEmpty(source.Trim()))
                    {
                        DataSet resultsA = new DataSet();
                        sr = new StringReader(source);
                        resultsA.ReadXml(sr);
                        if (resultsA.Tables != null)
                        {
                            if (resultsA.Tables.Count > 0)
                            {
                                // The copy takes its TableName from the parsed table, so this
                                // rename is what gives the added table the name OnlyA.
                                resultsA.Tables[0].TableName = "OnlyA";
                                DataTable A = new DataTable("OnlyA");
                                A = resultsA.Tables[0].Copy();

                                // A DataSet rejects two tables with the same name; each slot uses
                                // its own name and adds at most one table.
                                results.Tables.Add(A);
                            }
                        }
                    }


                    source = Results[3];
                    if (!string.IsNullOrEmpty(source.Trim()))
                    {
                        DataSet resultsB = new DataSet();
                        sr = new StringReader(source);
                        resultsB.ReadXml(sr);
                        if (resultsB.Tables != null)
                        {
                            if (resultsB.Tables.Count > 0)
                            {
                                resultsB.Tables[0].TableName = "OnlyB";
                                DataTable B = new DataTable("OnlyB");

                                B = resultsB.Tables[0].Copy();
                                results.Tables.Add(B);
                            }
                        }
                    }
                   



                    source = Results[4];
                    if (!string.IsNullOrEmpty(source.Trim()))
                    {
                        DataSet resultDif = new DataSet();
                        if (!string.IsNullOrEmpty(source))
                        {
                            sr = new StringReader(source);
                            resultDif.ReadXml(sr);
                            if (resultDif.Tables != null)
                            {
                                if (resultDif.Tables.Count > 0)
                                {
                                    resultDif.Tables[0].TableName = "Differences";
                                    DataTable Diff = new DataTable("Differences");
                                    Diff = resultDif.Tables[0].Copy();

                                    results.Tables.Add(Diff);
                                }
                            }
                        }
                    }

                    // The six-slot array from GetValidationData always passes this check; a
                    // shorter array would skip the matched rows.
                    if (Results.Count() > 5)
                    {
                        source = Results[5];
                        if (!string.IsNullOrEmpty(source.Trim()))
                        {
                            DataSet resultModify = new DataSet();
                            if (!string.IsNullOrEmpty(source))
                            {
                                sr = new StringReader(source);
                                resultModify.ReadXml(sr);
                                if (resultModify.Tables != null)
                                {
                                    if (resultModify.Tables.Count > 0)
                                    {
                                        resultModify.Tables[0].TableName = "Matching Rows";
                                        DataTable Modify = new DataTable("Matching Rows");
                                        Modify = resultModify.Tables[0].Copy();

                                        results.Tables.Add(Modify);
                                    }
                                }
                            }
                        }
                    }

                    // Called even when no slot held data; CustomizeResultsData then takes its
                    // empty branch and binds an empty ValidationRunResults.
                    CustomizeResultsData(results);
                }
                catch
                {
                    // If any slot fails to parse, no table reaches CustomizeResultsData and
                    // ValidationRunResults keeps its previous value.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        return;
                    });
                }
            }
            catch (Exception exec)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(exec);
            }
            
        }


        /// <summary>
        /// Merges the parsed slots into two bound tables. Rows only in A, only in B and differing
        /// rows go into ValidationRunResults, and matching rows go into MatchedRowsData, each row
        /// labelled in a RESULT TYPE column. The column layout is cloned from one parsed table and
        /// filled by column position in ProcessData, so values land by position.
        /// </summary>
        private void CustomizeResultsData(DataSet results)
        {
            try
            {
                // This is null when the set has no table named Columnset, as with the set
                // GetResultSet builds; change_Column_Text then keeps every column name.
                DataTable dt_columns = results.Tables["Columnset"];

                DataTable resultsTable = new DataTable();
                resultsTable.TableName = "Differences";
                if (results != null && results.Tables != null && results.Tables.Count > 0)
                {
                    DataTable onlyFirst = results.Tables["OnlyA"];
                    DataTable onlySecond = results.Tables["OnlyB"];
                    DataTable differences = results.Tables["Differences"];
                    DataTable MatchingRows = results.Tables["Matching Rows"];

                    resultsTable = null != differences ? differences.Clone() : new DataTable();
                    MatchedRowsData = differences != null ? differences.Clone() : new DataTable();

                    // The layout comes from Differences when present, otherwise from Matching
                    // Rows, otherwise an empty table; Clone copies the columns but no rows.
                    resultsTable = null != differences ? differences.Clone() : MatchingRows != null ? MatchingRows.Clone() : new DataTable();
                    MatchedRowsData = differences != null ? differences.Clone() : MatchingRows != null ? MatchingRows.Clone() : new DataTable();

                    // When neither of those has columns, the layout falls back to OnlyA and then
                    // OnlyB. The lower-case names still find those tables, because DataSet table
                    // lookup ignores case when only one table matches.
                    if (null == differences || differences.Columns.Count == 0)
                    {
                        if (null == MatchingRows || MatchingRows.Columns.Count == 0)
                        {
                            if (onlyFirst != null)
                            {
                                resultsTable = results.Tables["onlyA"].Clone();
                                MatchedRowsData = results.Tables["onlyA"].Clone();
                            }
                            else if (onlySecond != null)
                            {
                                resultsTable = results.Tables["onlyB"].Clone();
                                MatchedRowsData = results.Tables["onlyB"].Clone();
                            }
                        }
                    }


                    // The column is added after cloning so that every row, whatever its origin,
                    // can say which group it came from. ProcessData writes into this exact name.
                    resultsTable.Columns.Add(
                    new DataColumn("RESULT TYPE", typeof(string)));
                    MatchedRowsData.Columns.Add(
                    new DataColumn("RESULT TYPE", typeof(string)));


                    // Rows appear in the grid in the order of these calls: only-in-A rows first,
                    // then only-in-B rows, then differing rows. Missing or empty tables are
                    // skipped.
                    if (onlyFirst != null && onlyFirst.Rows.Count > 0)
                    {
                        ProcessData(resultsTable, onlyFirst, "A");
                    }
                    if (onlySecond != null && onlySecond.Rows.Count > 0)
                    {
                        ProcessData(resultsTable, onlySecond, "B");
                    }

                    if (differences != null && differences.Rows.Count > 0)
                    {
                        ProcessData(resultsTable, differences, "differences");
                    }

                    if (MatchingRows != null && MatchingRows.Rows.Count > 0)
                    {
                        // Matching rows go into the separate matched table, not into resultsTable.
                        ProcessData(MatchedRowsData, MatchingRows, "Matching Rows");
                    }

                    // Renaming happens after all rows are copied, because ProcessData matches
                    // columns by their stored names.
                    resultsTable = change_Column_Text(resultsTable, dt_columns);
                    // Reassigning through the setter after the rows are in is what lets
                    // MatchedVisibility see them; the earlier assignment ran while the clone was
                    // still empty.
                    MatchedRowsData = change_Column_Text(MatchedRowsData, dt_columns);
                    // ValidationRunResults is handed to ApplicationDispatcher, whereas
                    // MatchedRowsData above is assigned directly.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        ValidationRunResults = resultsTable;
                    });
                }
                else
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        ValidationRunResults = new DataTable();
                    });
                }
            }
            catch (Exception exec)
            {
                Logger4Net.WriteException(exec);
            }
        }

        /// <summary>
        /// TO change column names
        /// </summary>
        /// <param name="resultsTable"></param>
        /// <returns></returns>
        private DataTable change_Column_Text(DataTable resultsTable, DataTable dt_format)
        {
            try
            {
                // Renames columns in place, using the first row of dt_format as a map: a result
                // column whose name equals a dt_format column takes that column's value from row
                // 0. If dt_format has a column C1 holding Customer Id, result column C1 becomes
                // Customer Id. Columns with no match or an empty value keep their names.
                for (int i = 0; i < resultsTable.Columns.Count; i++)
                {
                    string col_name_result = resultsTable.Columns[i].ColumnName;

                    String new_column_name = "";
                    // A null format table, or one with no rows, leaves every name unchanged.
                    if (dt_format != null && dt_format.Rows.Count > 0)
                    {
                        foreach (DataColumn column in dt_format.Columns)
                        {
                            if (col_name_result == column.ColumnName)
                            {
                                new_column_name = dt_format.Rows[0][column.ColumnName].ToString();
                                break;
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(new_column_name))
                        resultsTable.Columns[i].ColumnName = new_column_name;

                }

                // The same table instance is returned, with its columns renamed.
                return resultsTable;
            }
            catch (Exception exec)
            {
                // A failed rename, such as a name already taken by another column, is logged, and
                // the table is returned with the renames made before it.
                Logger4Net.WriteException(exec);
                return resultsTable;
            }

        }

        /// <summary>
        /// Appends one new row to resultsTable for each row in data, then writes a fixed label into
        /// its RESULT TYPE column. The label depends on resultType and includes that group's total
        /// from Run_Status. Data columns that find no matching target column are dropped.
        /// </summary>
        private void ProcessData(DataTable resultsTable, DataTable data, string resultType)
        {

            string src_name = "";
            string target_name = "";


            // The table names appear only in the RESULT TYPE text.
            src_name = SelectedRun_Model.Model.Source_Table_Name;
            target_name = SelectedRun_Model.Model.Target_Table_Name;

            if (resultsTable != null && data != null)
            {
                foreach (DataRow row in data.Rows)
                {
                    var newRow = resultsTable.NewRow();
                    // i is the position of the current data column and picks the resultsTable
                    // column at the same position.
                    int i = 0;
                    foreach (DataColumn columns in data.Columns)
                    {
                        String columnName = string.Empty;
                        try
                        {
                            // Only a resultType of DIFF, compared case-sensitively, keeps the data
                            // column's own name. The callers in CustomizeResultsData pass A, B,
                            // differences and Matching Rows, so each of them maps by position.
                            if (("DIFF").Equals(resultType))
                            {
                                columnName = columns.ColumnName;
                            }
                            else
                            {
                                columnName = resultsTable.Columns[i].ColumnName;
                            }
                        }
                        catch
                        {
                            // Past the last resultsTable column, Columns[i] throws, and the data
                            // column's own name is used instead.
                            columnName = columns.ColumnName;
                        }

                        // If the lower-cased positional name is not found, the value goes to a
                        // column with the data column's own name when one exists and is dropped
                        // otherwise. For a data column amt at the same position as a result column
                        // amount, amount is found and the value lands there even though the names
                        // differ.
                        if (!resultsTable.Columns.Contains(columnName.ToLower()))
                        {
                            columnName = columns.ColumnName;
                            if (newRow.Table.Columns.Contains(columns.ColumnName))
                            {
                                newRow[columns.ColumnName] = row[columns];
                            }
                        }
                        else
                        {
                            newRow[columnName] = row[columns];
                        }

                        i++;
                    }
                    // After Add the new row is the last one, so Rows.Count - 1 addresses it for
                    // the label.
                    resultsTable.Rows.Add(newRow);
                    if (resultType == "A")
                    {
                        // The count is appended to the format text before formatting, and then {0}
                        // and {1} take the source and target names: names S and T with 5 rows give
                        // Data only in A (S) and not in B (T). Total Row Count: 5.
                        resultsTable.Rows[resultsTable.Rows.Count - 1]["RESULT TYPE"] = String.Format("Data only in A ({0}) and not in B ({1}). Total Row Count: " + Run_Status.OnlySourceCount, src_name, target_name);
                    }
                    else if (resultType == "B")
                    {
                        // For B the placeholders are filled the other way round, target name
                        // first.
                        resultsTable.Rows[resultsTable.Rows.Count - 1]["RESULT TYPE"] = String.Format("Data only in B ({0}) and not in A({1}). Total Row Count: " + Run_Status.OnlyTargetCount, target_name, src_name);
                    }
                    if (resultType == "differences")
                    {

                        // This text has no placeholders, so the names passed do not appear; only
                        // the differences total is shown.
                        resultsTable.Rows[resultsTable.Rows.Count - 1]["RESULT TYPE"] = String.Format("Unmatched Results. Total Row Count: " + Run_Status.DifferencesCount, new Object[] {src_name,target_name });
                    }
                    if (resultType == "Matching Rows")
                    {

                        resultsTable.Rows[resultsTable.Rows.Count - 1]["RESULT TYPE"] = String.Format("Matched Results. Total Row Count: " + Run_Status.MatchedCount);
                    }
                }
            }
        }

        /// <summary>
        /// Set in this class only by the ValidationRunResults setter, from whether the assigned
        /// table has rows.
        /// </summary>
        public bool UnmatchedVisibility
        {
            get { return _UnmatchedVisibility; }
            set
            {
                _UnmatchedVisibility = value;
                OnPropertyChanged(() => UnmatchedVisibility);
            }
        }

        /// <summary>
        /// Set in this class only by the MatchedRowsData setter, from whether the assigned table
        /// has rows.
        /// </summary>
        public bool MatchedVisibility
        {
            get { return _matchedVisibility; }
            set
            {
                _matchedVisibility = value;
                OnPropertyChanged(() => MatchedVisibility);
            }
        }

        public DataTable ValidationRunResults
        {
            get
            {
                return _validationRunResults;
            }
            // Visibility is taken from the row count at assignment time only, so a table must be
            // filled before it is assigned; rows added later do not change the flag.
            set
            {
                _validationRunResults = value;

                //Hiding Unmatched tab if no data found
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

        public DataTable TargetDuplicateData
        {
            get
            {
                // A missing table reads as a new empty DataTable that is not stored, so each read
                // gets a different instance and edits to it are lost.
                if (_TargetDuplicateData == null)
                {
                    return new DataTable();
                }
                else
                {
                    return _TargetDuplicateData;
                }
            }
            set
            {
                _TargetDuplicateData = value;

                OnPropertyChanged("TargetDuplicateData");
            }

        }

        public DataTable SourceDuplicateData
        {
            get
            {
                // Same empty-table fallback as TargetDuplicateData.
                if (_SourceDuplicateData == null)
                {
                    return new DataTable();
                }
                else
                {
                    return _SourceDuplicateData;
                }
            }
            set
            {
                _SourceDuplicateData = value;

                OnPropertyChanged("SourceDuplicateData");
            }

        }

        public DataTable MatchedRowsData
        {
            get
            {
                // Same empty-table fallback; MatchedVisibility is computed only in the setter
                // below.
                if (_MatchedRowsData == null)
                {
                    return new DataTable();
                }
                else
                {
                    return _MatchedRowsData;
                }
            }
            set
            {
                _MatchedRowsData = value;

                //Hiding Matched tab if no data found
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

        /// <summary>
        /// Full contents of the source table named in the model; GetSourceData also sets
        /// Run_Status.SourceCount from its rows.
        /// </summary>
        public DataTable SourceData
        {
            get { return _sourceData; }
            set
            {
                _sourceData = value;
                OnPropertyChanged(() => SourceData);
            }
        }

        public DataTable TargetData
        {
            get { return _targetData; }
            set
            {
                _targetData = value;
                OnPropertyChanged(() => TargetData);
            }
        }
        /// <summary>
        /// Contents of the source table whose name has a trailing _M removed, loaded by
        /// GetSourceQueryData.
        /// </summary>
        public DataTable SourceQueryData
        {
            get { return _sourceQueryData; }
            set
            {
                _sourceQueryData = value;
                OnPropertyChanged(() => SourceQueryData);
            }
        }

        public DataTable TargetQueryData
        {
            get { return _targetQueryData; }
            set
            {
                _targetQueryData = value;
                OnPropertyChanged(() => TargetQueryData);
            }
        }
        /// <summary>
        /// Loads the target table with a trailing _M removed from its name, so ORDERS_M is read as
        /// ORDERS, while a name without that ending is read unchanged. A failed query leaves
        /// TargetQueryData as it was.
        /// </summary>
        public void GetTargetQueryData()
        {
            try
            {
                String tableName = SelectedRun_Model.Model.Target_Table_Name;
                if (tableName.EndsWith("_M"))
                {
                    tableName = tableName.Substring(0, tableName.LastIndexOf("_M"));
                }
                DataSet ds = new DataSet();

                // Reads from CurrentWorkschema, appending the table name to the SQL text as it is.
                ds = ExecuteQuery(Selvivik.Data.TreeModelData.Instance.CurrentWorkschema, "Select * from " + tableName);


                if (ds.Tables.Count > 0)
                {
                    TargetQueryData = ds.Tables[0];
                }
            }
            catch (Exception exec)
            {
                Logger4Net.WriteException(exec);
            }
        }

        /// <summary>
        /// Loads the full target table and records its row count as TargetCount, the base for the
        /// target unique and duplicate figures. If the query fails, TargetData and the count keep
        /// their earlier values. If Run_Status is still null, the count line throws after
        /// TargetData is set, and the error is logged.
        /// </summary>
        public void GetTargetData()
        {
            try
            {
                DataSet ds = new DataSet();

                ds = ExecuteQuery(Selvivik.Data.TreeModelData.Instance.CurrentWorkschema, "Select * from " + SelectedRun_Model.Model.Target_Table_Name);


                if (ds.Tables.Count > 0)
                {
                    TargetData = ds.Tables[0];
                    Run_Status.TargetCount = (ds.Tables[0].Rows.Count);
                }
            }
            catch (Exception exec)
            {
                Logger4Net.WriteException(exec);
            }
        }


        /// <summary>
        /// Source counterpart of GetTargetData: it sets SourceData and Run_Status.SourceCount.
        /// </summary>
        public void GetSourceData()
        {
            try
            {
                DataSet ds = new DataSet();

                ds = ExecuteQuery(Selvivik.Data.TreeModelData.Instance.CurrentWorkschema, "Select * from " + SelectedRun_Model.Model.Source_Table_Name);

                if (ds.Tables.Count > 0)
                {
                    SourceData = ds.Tables[0];
                    Run_Status.SourceCount = (ds.Tables[0].Rows.Count);
                }
            }
            catch (Exception exec)
            {
                Logger4Net.WriteException(exec);
            }
        }
        public void GetSourceQueryData()
        {
            try
            {
                // Same _M removal as GetTargetQueryData; a null table name throws on EndsWith, and
                // the error is logged.
                String tableName = SelectedRun_Model.Model.Source_Table_Name;
                if (tableName.EndsWith("_M"))
                {
                    tableName = tableName.Substring(0, tableName.LastIndexOf("_M"));
                }

                DataSet ds = new DataSet();

                ds = ExecuteQuery(Selvivik.Data.TreeModelData.Instance.CurrentWorkschema, "Select * from " + tableName);


                if (ds.Tables.Count > 0)
                {
                    SourceQueryData = ds.Tables[0];
                }
            }
            catch (Exception exec)
            {
                Logger4Net.WriteException(exec);
            }
        }

        #region Show_Source_BrowserCommand

        private DelegateCommand<object> _Show_Target_BrowserCommand;

        /// <summary>
        /// Created on first read and reused afterwards, like the source command below.
        /// </summary>
        public DelegateCommand<object> Show_Target_BrowserCommand
        {
            get
            {
                if (_Show_Target_BrowserCommand == null)
                {
                    _Show_Target_BrowserCommand = new DelegateCommand<object>(Show_Target_BrowserAction);
                }

                return _Show_Target_BrowserCommand;
            }
        }

        private DelegateCommand<object> _Show_Source_BrowserCommand;

        public DelegateCommand<object> Show_Source_BrowserCommand
        {
            get
            {
                if (_Show_Source_BrowserCommand == null)
                {
                    _Show_Source_BrowserCommand = new DelegateCommand<object>(Show_Source_BrowserAction);
                }

                return _Show_Source_BrowserCommand;
            }
        }

        /// <summary>
        /// Shows a passed EdgeBrowserControl in a modal RadWindow that is centred on screen, sized
        /// to three quarters of the primary screen, owned by the main window and given the Fluent
        /// theme. Any other argument, including null, does nothing, and errors are logged.
        /// </summary>
        private void Show_Source_BrowserAction(object obj)
        {
            try
            {
                if (obj != null)
                {
                    if (obj is EdgeBrowserControl)
                    {
                        EdgeBrowserControl ds = (EdgeBrowserControl)obj;
                        RadWindow rw = new RadWindow();
                        rw.Content = ds;
                        rw.Height = SystemParameters.PrimaryScreenHeight * 0.75;
                        rw.Width = SystemParameters.PrimaryScreenWidth * 0.75;
                        rw.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        rw.ResizeMode = System.Windows.ResizeMode.CanResizeWithGrip;
                        rw.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
                        rw.Header = "Browser";
                        rw.Owner = System.Windows.Application.Current.MainWindow;
                        StyleManager.SetTheme(rw, new Telerik.Windows.Controls.FluentTheme());
                        rw.ShowDialog();

                        rw.Closed += (s, f) =>
                        {

                        };
                    }
                }
            }
            catch (Exception exec)
            {
                Logger4Net.WriteException(exec);
            }
        }

        /// <summary>
        /// Same behaviour as the source action; the two commands differ only in name.
        /// </summary>
        private void Show_Target_BrowserAction(object obj)
        {
            try
            {
                if (obj != null)
                {
                    if (obj is EdgeBrowserControl)
                    {
                        EdgeBrowserControl ds = (EdgeBrowserControl)obj;
                        RadWindow rw = new RadWindow();
                        rw.Content = ds;
                        rw.Height = SystemParameters.PrimaryScreenHeight * 0.75;
                        rw.Width = SystemParameters.PrimaryScreenWidth * 0.75;
                        rw.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        rw.ResizeMode = System.Windows.ResizeMode.CanResizeWithGrip;
                        rw.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
                        rw.Header = "Browser";
                        rw.Owner = System.Windows.Application.Current.MainWindow;
                        StyleManager.SetTheme(rw, new Telerik.Windows.Controls.FluentTheme());
                        rw.ShowDialog();

                        rw.Closed += (s, f) =>
                        {

                        };
                    }
                }
            }
            catch (Exception exec)
            {
                Logger4Net.WriteException(exec);
            }
        }
        #endregion Show_Source_BrowserCommand

    }
}
