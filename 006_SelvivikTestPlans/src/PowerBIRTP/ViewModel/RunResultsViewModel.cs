/*
 * Shows the outcome of one comparison run between benchmark and result data. Assigning a run to
 * SelectedRun_Model drives everything: FillRunView loads the benchmark and result CSV bytes into
 * tables and copies the run's counts into a new RunStatus. GetValidationData then parses the XML
 * result slots, keeping duplicates and matched rows and passing the rest to GetResultSet. That
 * step names each parsed table so CustomizeResultsData can merge rows that are only in the source,
 * only in the target, or differing into ValidationRunResults, tagging each row with a RESULT TYPE
 * text. GetCurrent_RunDetails finally derives duplicate labels, matched and unmatched percentages,
 * and the chart pairs in Data. Most steps catch and log their errors, so a failed step can leave
 * properties partly filled.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Entities;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    /// <summary>
    /// View model for a single run's result view; each bindable property raises a change
    /// notification when set, so the view refreshes as the load steps fill them in.
    /// </summary>
    public class RunResultsViewModel : SelvivikViewModelBase
    {
        private DelegateCommand _ExporttoExcelCommand = null;
        /// <summary>
        /// Created on first access and cached in _ExporttoExcelCommand, so every binding gets the
        /// same command instance.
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

        DataSet dtDiffActualResult = new DataSet();
        DataTable dt = new DataTable();
        string measure_Where_Cond = "";
        private RunStatus _run_status;
        private List<ValueLabelPair> _Data;
        /// <summary>
        /// A null assignment keeps the current RunStatus but still raises the change notification.
        /// </summary>
        public RunStatus Run_Status
        {
            get { return _run_status; }
            set
            {
                if (value != null)
                {
                    _run_status = value;
                }
                OnPropertyChanged(() => Run_Status);
            }
        }
        /// <summary>
        /// Pairs for the matched and unmatched chart, rebuilt by GetCurrent_RunDetails; null is
        /// ignored the same way as for Run_Status.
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
                OnPropertyChanged(() => Data);
            }
        }
        private PBITestCaseBaseRunModel _selectedRun;
        /// <summary>
        /// Selecting a run reloads every figure. Statuses other than SUCCESS, PASS, RUNNING, QUEUED,
        /// NOT VERIFIED and INITIALIZING are shown in red, including any not listed here. SUCCESS
        /// and PASS are shown in green.
        /// </summary>
        public PBITestCaseBaseRunModel SelectedRun_Model
        {
            get { return _selectedRun; }
            set
            {
                // A null assignment keeps the previous run and skips reloading; only the
                // notification at the end is raised.
                if (value != null)
                {
                    _selectedRun = value;

                    // FillRunView finishes before the status colour is chosen, because it awaits
                    // nothing and so runs straight through on the calling thread.
                    FillRunView();

                    // The status is compared through its upper-cased text, so case does not
                    // matter. For example, "Failed" becomes "FAILED", is in none of the six names
                    // and shows in red. Every branch copies the run's message, and only the colour
                    // differs.
                    if (value.RunStatus.ToString().ToUpper() != "PASS" && value.RunStatus.ToString().ToUpper() != "SUCCESS" && value.RunStatus.ToString().ToUpper() != "RUNNING" && value.RunStatus.ToString().ToUpper() != "QUEUED" && value.RunStatus.ToString().ToUpper() != "NOT VERIFIED" && value.RunStatus.ToString().ToUpper() != "INITIALIZING")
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
                OnPropertyChanged(() => SelectedRun_Model);
            }
        }
        private string _errorMessageOnSelectedRunColor;
        public string ErrorMessageOnSelectedRunColor
        {
            get
            {
                // Null is turned into an empty string and stored, so bindings never receive null.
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
                // Same null-to-empty rule as the colour property above.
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
        private Selvivik.Entities.TestPlan _test_plan;
        public Selvivik.Entities.TestPlan Test_Plan
        {
            get { return _test_plan; }
            set
            {
                _test_plan = value;
                OnPropertyChanged(() => Test_Plan);
            }
        }
        private int _totalRowsCount;
        public int TotalRowsCount
        {
            get { return _totalRowsCount; }
            set { _totalRowsCount = value; OnPropertyChanged(() => TotalRowsCount); }
        }

        public RunResultsViewModel()
        {

        }
        /// <summary>
        /// Test_Plan is set first. Assigning SelectedRun_Model then loads the whole view at once,
        /// so a non-null runModel must already carry its data bytes, XML slots and counts.
        /// </summary>
        public RunResultsViewModel(PBITestCaseBaseRunModel runModel, Selvivik.Entities.TestPlan t_plan)
        {
            Test_Plan = t_plan;
            SelectedRun_Model = runModel;
        }

        private bool _validationResultSelected;
        public bool ValidationResultSelected
        {
            get { return _validationResultSelected; }
            set
            {
                _validationResultSelected = value;
                OnPropertyChanged(() => ValidationResultSelected);
            }
        }

        private bool _ValidationMatchedSelected;
        public bool ValidationMatchedSelected
        {
            get { return _ValidationMatchedSelected; }
            set
            {
                _ValidationMatchedSelected = value;
                OnPropertyChanged(() => ValidationMatchedSelected);
            }
        }
        private bool _sourceResultSelected;
        public bool SourceResultSelected
        {
            get { return _sourceResultSelected; }
            set
            {
                _sourceResultSelected = value;
                OnPropertyChanged(() => SourceResultSelected);
            }
        }

        private bool _targetResultSelected;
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
        /// Makes exactly one of the four result views selected. The name is matched
        /// case-insensitively, so "Source" selects SourceResultSelected, and any unrecognised name
        /// falls back to the validations view. A null parameter returns before the flags are
        /// cleared, so the current selection stays.
        /// </summary>
        private void ResultsSelectionAction(object param)
        {
            try
            {
                if (param == null) return;

                // All flags are cleared first so that two views are never selected together.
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
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Order matters. Run_Status is replaced first because GetSourceData and GetTargetData
        /// write row counts into it. The count strings are set before GetValidationData because
        /// ProcessData copies them into each row's RESULT TYPE text. GetCurrent_RunDetails comes
        /// last because it reads OnlySourceCount and OnlyTargetCount back from Run_Status.
        /// </summary>
        private async void FillRunView()
        {
            Run_Status = new RunStatus();
            GetSourceData();
            GetTargetData();
            // Counts are stored as strings; ProcessData embeds them in row texts, and
            // GetCurrent_RunDetails parses them back.
            Run_Status.DifferencesCount = SelectedRun_Model.KEY_DATA_DIFF_Count.ToString();
            Run_Status.MatchedCount = SelectedRun_Model.MATCHED_VAL_Count.ToString();
            Run_Status.MatchedRowCount = SelectedRun_Model.MATCHED_VAL_Count.ToString();
            Run_Status.OnlySourceCount = SelectedRun_Model.ONLY_IN_SRC_Count.ToString();
            Run_Status.OnlyTargetCount = SelectedRun_Model.ONLY_IN_TGT_Count.ToString();
            // The duplicate counts pass through their string form into Int64;
            // GetCurrent_RunDetails sets them again with int.Parse.
            Run_Status.SourceDuplicatesCount = Convert.ToInt64(SelectedRun_Model.DUPLICATE_SOURCE_CNT.ToString());
            Run_Status.TargetDuplicatesCount = Convert.ToInt64(SelectedRun_Model.DUPLICATE_TARGET_CNT.ToString());
            // The validations view is the default selection after each load.
            ValidationResultSelected = true;
            GetValidationData(SelectedRun_Model);
            GetCurrent_RunDetails();
        }

        private string _QueryType;
        public string QueryType
        {
            get
            {
                if (string.IsNullOrEmpty(_QueryType))
                {
                    _QueryType = string.Empty;
                }
                return _QueryType;
            }
            set
            {
                _QueryType = value;
                OnPropertyChanged(() => QueryType);
            }
        }

        /// <summary>
        /// Turns the run's counts into display values: duplicate labels and colours, unmatched and
        /// matched percentages, status text, duration and the chart pairs. A parse failure is
        /// logged and leaves Run_Status updated only up to that point.
        /// </summary>
        private async void GetCurrent_RunDetails()
        {
            try
            {
                if (SelectedRun_Model != null)
                {
                    Run_Status.SourceDuplicatesCount = int.Parse(SelectedRun_Model.DUPLICATE_SOURCE_CNT.ToString());
                    // A positive count shows, for example, as "(3)" in red; zero or less shows
                    // "(No Duplicates)" in black.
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
                    Run_Status.TargetDuplicatesCount = int.Parse(SelectedRun_Model.DUPLICATE_TARGET_CNT.ToString());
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
                    Run_Status.MatchedRowCount = SelectedRun_Model.MATCHED_VAL_Count.ToString().ToString();
                    Run_Status.DifferencesCount = SelectedRun_Model.KEY_DATA_DIFF_Count.ToString();

                    // The model's count only decides whether the value is empty. The number itself
                    // comes from the string FillRunView stored in Run_Status, and 0 is used when
                    // it is empty.
                    Int64 onlya = Convert.ToInt64(string.IsNullOrEmpty(SelectedRun_Model.ONLY_IN_SRC_Count.ToString()) ? "0 " : Run_Status.OnlySourceCount);
                    Int64 onlyb = Convert.ToInt64(string.IsNullOrEmpty(SelectedRun_Model.ONLY_IN_TGT_Count.ToString()) ? "0" : Run_Status.OnlyTargetCount);
                    Int64 differences = Convert.ToInt64(string.IsNullOrEmpty(Run_Status.DifferencesCount) ? "0" : Run_Status.DifferencesCount);
                    Int64 matched = Convert.ToInt64(string.IsNullOrEmpty(Run_Status.MatchedRowCount) ? "0" : Run_Status.MatchedRowCount);

                    if (differences + matched != 0)
                        Run_Status.UnmatchedPercentage = "(" + Math.Round((differences + onlya + onlyb) * 100 * 1.0 / (differences + matched), 1) + "%)";
                    else
                        Run_Status.UnmatchedPercentage = "(0%)";
                    Run_Status.UnmatchedCount = (onlya + onlyb + differences).ToString();

                    Int64 unmatched_count = Convert.ToInt64(string.IsNullOrEmpty(Run_Status.UnmatchedCount) ? "0" : Run_Status.UnmatchedCount);

                    // Unmatched means differences plus rows only in the source or only in the
                    // target, taken as a share of unmatched plus matched and rounded to one
                    // decimal. Example: 1 only in source, 1 only in target, 1 difference and 4
                    // matched give 3 of 7, so "(42.9%)" unmatched and "(57.1%)" matched.
                    if (unmatched_count + matched != 0)
                        Run_Status.UnmatchedPercentage = "(" + Math.Round((differences + onlya + onlyb) * 100 * 1.0 / (unmatched_count + matched), 1) + "%)";
                    else
                        Run_Status.UnmatchedPercentage = "(0%)";

                    if (unmatched_count + matched != 0)
                        Run_Status.MatchedPercentage = "(" + Math.Round((matched) * 100 * 1.0 / (unmatched_count + matched), 1) + "%)";
                    else
                        Run_Status.MatchedPercentage = "(0%)";


                    Run_Status.MatchedCount = Run_Status.MatchedRowCount;
                    Run_Status.TestCaseStatus = SelectedRun_Model.RunStatus.ToString();
                    // The run duration is rounded to two decimals, so 3.14159 becomes "3.14".
                    Run_Status.TestCaseDuration = Math.Round(SelectedRun_Model.RunDuration, 2).ToString();
                    Data = new List<ValueLabelPair>();
                    Data.Add(new ValueLabelPair { Value = int.Parse(Run_Status.UnmatchedCount), Label = "UnMatched" });
                    Data.Add(new ValueLabelPair { Value = int.Parse(Run_Status.MatchedCount), Label = "Matched" });
                    // Items are added after the new list was assigned, and adding raises no
                    // notification, so this explicit call lets bindings see both pairs.
                    OnPropertyChanged(() => Data);
                }
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }

        }

        /// <summary>
        /// Every ReadXml call here goes through this reader. DTDs are ignored and no XmlResolver is
        /// set, so a document cannot make the parser fetch external resources.
        /// </summary>
        private static XmlReader CreateSafeXmlReader(TextReader reader)
        {
            return XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null });
        }

        /// <summary>
        /// Slots in Results are 0 source duplicates, 1 target duplicates, 2 only in source, 3 only
        /// in target, 4 differences, and 5 matched. GetResultSet depends on this order. Null or
        /// empty fields become empty strings, so later Trim calls never see null.
        /// </summary>
        public void GetValidationData(PBITestCaseBaseRunModel runModel)
        {
            try
            {
                string[] Results = new string[6];
                if (!string.IsNullOrEmpty(runModel.DUPLICATE_SOURCE_DATA))
                {
                    Results[0] = runModel.DUPLICATE_SOURCE_DATA.ToString();
                }
                else
                {
                    Results[0] = string.Empty;
                }
                if (!string.IsNullOrEmpty(runModel.DUPLICATE_TARGET_DATA))
                {
                    Results[1] = runModel.DUPLICATE_TARGET_DATA.ToString();
                }
                else
                {
                    Results[1] = string.Empty;
                }
                if (!string.IsNullOrEmpty(runModel.ONLY_IN_SRC_Data))
                {
                    Results[2] = runModel.ONLY_IN_SRC_Data.ToString();
                }
                else
                {
                    Results[2] = string.Empty;
                }
                if (!string.IsNullOrEmpty(runModel.ONLY_IN_TGT_Data))
                {
                    Results[3] = runModel.ONLY_IN_TGT_Data.ToString();
                }
                else
                {
                    Results[3] = string.Empty;
                }
                if (!string.IsNullOrEmpty(runModel.KEY_DATA_DIFF_Data))
                {
                    Results[4] = runModel.KEY_DATA_DIFF_Data.ToString();
                }
                else
                {
                    Results[4] = string.Empty;
                }
                if (!string.IsNullOrEmpty(runModel.MATCHED_VAL_Data))
                {
                    Results[5] = runModel.MATCHED_VAL_Data.ToString();
                }
                else
                {
                    Results[5] = string.Empty;
                }
                // Matched rows: the first table DataSet infers from the XML becomes
                // MatchedRowsData, and XML that yields no table clears it.
                if (Results[5] != null && !string.IsNullOrEmpty(Results[5]))
                {
                    string results6 = Results[5];
                    var data6 = new StringReader(results6);
                    // Whitespace-only XML leaves the previous MatchedRowsData in place.
                    // CustomizeResultsData replaces it afterwards anyway.
                    if (!string.IsNullOrEmpty(results6.Trim()))
                    {
                        data6 = new StringReader(results6);
                        var set6 = new DataSet();
                        set6.ReadXml(CreateSafeXmlReader(data6));
                        if (set6.Tables != null && set6.Tables.Count > 0)
                            MatchedRowsData = set6.Tables[0].Copy();
                        else
                            MatchedRowsData = new DataTable();
                    }
                }
                else
                {
                    MatchedRowsData = new DataTable();
                }
                // The duplicate slots work the same way, except that XML yielding no table leaves
                // the previous duplicate table in place. An empty slot still clears it.
                if (Results[0] != null && !string.IsNullOrEmpty(Results[0]))
                {
                    string results0 = Results[0];
                    var data0 = new StringReader(results0);
                    if (!string.IsNullOrEmpty(results0.Trim()))
                    {
                        data0 = new StringReader(results0);
                        var set0 = new DataSet();
                        set0.ReadXml(CreateSafeXmlReader(data0));
                        if (set0.Tables != null && set0.Tables.Count > 0)
                            SourceDuplicateData = set0.Tables[0].Copy();
                    }
                }
                else
                {
                    SourceDuplicateData = new DataTable();
                }
                if (Results[1] != null && !string.IsNullOrEmpty(Results[1]))
                {
                    string results1 = Results[1];
                    var data1 = new StringReader(results1);
                    if (!string.IsNullOrEmpty(results1.Trim()))
                    {
                        data1 = new StringReader(results1);
                        var set1 = new DataSet();
                        set1.ReadXml(CreateSafeXmlReader(data1));
                        if (set1.Tables != null && set1.Tables.Count > 0)
                            TargetDuplicateData = set1.Tables[0].Copy();
                    }
                }
                else
                {
                    TargetDuplicateData = new DataTable();
                }
                // GetResultSet then rebuilds the grids, and its CustomizeResultsData step
                // overwrites MatchedRowsData whenever any of slots 2 to 5 produced a table.
                GetResultSet(Results);
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Parses slots 2 to 5 into tables named OnlyA, OnlyB, Differences and Matching Rows, the
        /// names CustomizeResultsData looks up. A slot that is empty or holds no table simply adds
        /// nothing.
        /// </summary>
        private void GetResultSet(string[] Results)
        {
            try
            {
                // Collects each parsed slot as its own table under the name assigned below.
                DataSet results = new DataSet();
                try
                {
                    string Results_str = Results[2];
                    var data1 = new StringReader(Results_str);
                    Results_str = Results[2];
                    if (!string.IsNullOrEmpty(Results_str.Trim()))
                    {
                        var set1 = new DataSet();
                        data1 = new StringReader(Results_str);
                        set1.ReadXml(CreateSafeXmlReader(data1));
                        if (set1.Tables != null && set1.Tables.Count > 0)
                        {
                            // The name is set before Copy so the copy keeps it. The copy is needed
                            // because a table still owned by set1 could not be added to results.
                            set1.Tables[0].TableName = "OnlyA";
                            DataTable dtonlya = new DataTable("OnlyA");
                            dtonlya = set1.Tables[0].Copy();
                            results.Tables.Add(dtonlya);
                        }
                    }
                    Results_str = Results[3];
                    if (!string.IsNullOrEmpty(Results_str.Trim()))
                    {
                        var set2 = new DataSet();
                        data1 = new StringReader(Results_str);
                        set2.ReadXml(CreateSafeXmlReader(data1));
                        if (set2.Tables != null && set2.Tables.Count > 0)
                        {
                            set2.Tables[0].TableName = "OnlyB";
                            DataTable dtonlyb = new DataTable("OnlyB");
                            dtonlyb = set2.Tables[0].Copy();
                            results.Tables.Add(dtonlyb);
                        }
                    }
                    Results_str = Results[4];
                    if (!string.IsNullOrEmpty(Results_str.Trim()))
                    {
                        var set3 = new DataSet();
                        if (!string.IsNullOrEmpty(Results_str))
                        {
                            data1 = new StringReader(Results_str);
                            set3.ReadXml(CreateSafeXmlReader(data1));
                            if (set3.Tables != null && set3.Tables.Count > 0)
                            {
                                set3.Tables[0].TableName = "Differences";
                                DataTable dtdiff = new DataTable("Differences");
                                dtdiff = set3.Tables[0].Copy();
                                results.Tables.Add(dtdiff);
                            }
                        }
                    }
                    if (Results.Count() > 5)
                    {
                        Results_str = Results[5];
                        if (!string.IsNullOrEmpty(Results_str.Trim()))
                        {
                            var set4 = new DataSet();
                            if (!string.IsNullOrEmpty(Results_str))
                            {
                                data1 = new StringReader(Results_str);
                                set4.ReadXml(CreateSafeXmlReader(data1));
                                if (set4.Tables != null && set4.Tables.Count > 0)
                                {
                                    set4.Tables[0].TableName = "Matching Rows";
                                    DataTable dtmatch = new DataTable("Matching Rows");
                                    dtmatch = set4.Tables[0].Copy();
                                    results.Tables.Add(dtmatch);
                                }
                            }
                        }
                    }

                    // This runs only if every slot parsed. An XML error in any slot jumps to the
                    // catch below without calling CustomizeResultsData, so the grids keep their
                    // previous contents.
                    CustomizeResultsData(results);
                }
                catch
                {
                    Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                    });
                }
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Merges the parsed tables into two grids. Rows only in the source, only in the target, or
        /// differing go into ValidationRunResults, and matched rows go into MatchedRowsData, each
        /// tagged with a RESULT TYPE text.
        /// </summary>
        private void CustomizeResultsData(DataSet results)
        {

            try
            {
                DataTable dt_columns = new DataTable();
                // GetResultSet adds no "Columnset" table, so this is null unless one exists.
                // change_Column_Text then leaves the names unchanged.
                dt_columns = results.Tables["Columnset"];

                DataTable resultsTable = new DataTable();

                resultsTable.TableName = "Differences";
                if (results != null && results.Tables != null && results.Tables.Count > 0)
                {
                    DataTable dt_onlyA = results.Tables["OnlyA"];
                    DataTable dt_onlyB = results.Tables["OnlyB"];
                    DataTable dt_differences = results.Tables["Differences"];
                    DataTable dt_matched = results.Tables["Matching Rows"];
                    resultsTable = dt_differences != null ? dt_differences.Clone() : new DataTable();
                    MatchedRowsData = dt_differences != null ? dt_differences.Clone() : new DataTable();
                    // Picks the shared column layout: Differences if present, else Matching Rows,
                    // else an empty table. Only the schema is cloned; ProcessData adds the rows
                    // later.
                    resultsTable = dt_differences != null ? dt_differences.Clone() : (dt_matched != null) ? dt_matched.Clone() : new DataTable();
                    MatchedRowsData = dt_differences != null ? dt_differences.Clone() : (dt_matched != null) ? dt_matched.Clone() : new DataTable();
                    // When neither Differences nor Matching Rows supplies columns, OnlyA's layout
                    // is used, else OnlyB's. The lowercase names still find OnlyA and OnlyB
                    // because DataTableCollection falls back to a case-insensitive match when only
                    // one table fits.
                    if (dt_differences == null || dt_differences.Columns.Count == 0)
                    {
                        if (dt_matched == null || dt_matched.Columns.Count == 0)
                        {
                            if (dt_onlyA != null)
                            {
                                resultsTable = results.Tables["onlyA"].Clone();
                                MatchedRowsData = results.Tables["onlyA"].Clone();
                            }
                            else if (dt_onlyB != null)
                            {
                                resultsTable = results.Tables["onlyB"].Clone();
                                MatchedRowsData = results.Tables["onlyB"].Clone();
                            }
                        }
                    }
                    // The RESULT TYPE column must exist before ProcessData writes into it for
                    // each added row.
                    resultsTable.Columns.Add(new DataColumn("RESULT TYPE", typeof(string)));
                    MatchedRowsData.Columns.Add(new DataColumn("RESULT TYPE", typeof(string)));
                    // Rows from OnlyA and OnlyB are mapped by column position onto the chosen
                    // layout, so their column order must match it.
                    if (dt_onlyA != null && dt_onlyA.Rows.Count > 0)
                    {
                        ProcessData(resultsTable, dt_onlyA, "A");
                    }

                    if (dt_onlyB != null && dt_onlyB.Rows.Count > 0)
                    {
                        ProcessData(resultsTable, dt_onlyB, "B");
                    }

                    if (dt_differences != null && dt_differences.Rows.Count > 0)
                    {
                        ProcessData(resultsTable, dt_differences, "differences");
                    }
                    if (dt_matched != null && dt_matched.Rows.Count > 0)
                    {
                        // Matched rows go to MatchedRowsData rather than resultsTable, which keeps
                        // the two grids separate.
                        ProcessData(MatchedRowsData, dt_matched, "Matching Rows");
                    }
                    // Renaming happens after every row is copied, because ProcessData matches
                    // columns by their original names.
                    resultsTable = change_Column_Text(resultsTable, dt_columns);
                    // Reassigning MatchedRowsData runs its setter again now that rows exist, so
                    // MatchedVisibility becomes true when any matched row was added; the earlier
                    // assignment saw only an empty clone.
                    MatchedRowsData = change_Column_Text(MatchedRowsData, dt_columns);

                    // ValidationRunResults is assigned inside the dispatcher call, and its setter
                    // also sets UnmatchedVisibility from the row count.
                    Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        ValidationRunResults = resultsTable;

                    });
                }
                else
                {
                    Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        ValidationRunResults = new DataTable();
                    });
                }
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Renames columns using dt_format as a lookup: a column whose name matches a dt_format
        /// column takes the text in dt_format's first row under that column. For example, a column
        /// "C1", with "Customer" under C1 in row 0, becomes "Customer". No match, an empty value,
        /// or a null or row-less dt_format keeps the name. The same table is renamed in place and
        /// returned; if a rename fails, the error is logged and earlier renames stay.
        /// </summary>
        private DataTable change_Column_Text(DataTable resultsTable, DataTable dt_format)
        {
            try
            {
                for (int j = 0; j < resultsTable.Columns.Count; j++)
                {
                    string columnname = resultsTable.Columns[j].ColumnName;
                    string replace_col_name = "";
                    if (dt_format != null && dt_format.Rows.Count > 0)
                    {
                        foreach (DataColumn col in dt_format.Columns)
                        {
                            if (columnname == col.ColumnName)
                            {
                                replace_col_name = dt_format.Rows[0][col.ColumnName].ToString();
                                break;
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(replace_col_name))
                    {
                        resultsTable.Columns[j].ColumnName = replace_col_name;
                    }
                }
                return resultsTable;
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                return resultsTable;
            }
        }

        /// <summary>
        /// Appends one row to resultsTable for each row of data, then writes the RESULT TYPE text
        /// for resultType. Values are placed by position, so the source's i-th column goes to
        /// resultsTable's i-th column. When that index is past resultsTable's columns, the source
        /// column's own name is used instead, and a value with no column of that name is dropped.
        /// </summary>
        private void ProcessData(DataTable resultsTable, DataTable data, string resultType)
        {
            string benchmarkDatasourceName = "";
            string resultDatasourceName = "";
            // Names of the selected run's tables, used to fill the {0} and {1} placeholders below.
            benchmarkDatasourceName = SelectedRun_Model.Source_Table_Name;
            resultDatasourceName = SelectedRun_Model.Target_Table_Name;
            if (resultsTable != null && data != null)
            {
                foreach (DataRow row in data.Rows)
                {
                    DataRow newRow = resultsTable.NewRow();
                    int i = 0;
                    foreach (DataColumn col in data.Columns)
                    {
                        string columnName = string.Empty;
                        try
                        {
                            columnName = resultType == "DIFF" ? col.ColumnName : resultsTable.Columns[i].ColumnName;
                        }
                        catch
                        {
                            columnName = col.ColumnName;
                        }
                        if (!resultsTable.Columns.Contains(columnName.ToLower()))
                        {
                            columnName = col.ColumnName;
                            if (newRow.Table.Columns.Contains(col.ColumnName))
                            {
                                newRow[col.ColumnName] = row[col];
                            }
                        }
                        else
                        {
                            newRow[columnName] = row[col];
                        }
                        i++;
                    }
                    resultsTable.Rows.Add(newRow);
                    // The row just added is the last one, so its RESULT TYPE is set at index Count
                    // - 1. Example for "A": with tables S and T and OnlySourceCount "4", the text
                    // reads "Data only in Benchmark (S) and not in Result (T). Total Row Count:
                    // 4".
                    if (resultType == "A")
                        resultsTable.Rows[resultsTable.Rows.Count - 1]["RESULT TYPE"] = string.Format("Data only in Benchmark ({0}) and not in Result ({1}). Total Row Count: " + Run_Status.OnlySourceCount, benchmarkDatasourceName, resultDatasourceName);
                    else if (resultType == "B")
                        resultsTable.Rows[resultsTable.Rows.Count - 1]["RESULT TYPE"] = string.Format("Data only in Result ({0}) and not in Benchmark ({1}). Total Row Count: " + Run_Status.OnlyTargetCount, resultDatasourceName, benchmarkDatasourceName);
                    // Each row carries the run's total count for its type, so every row of that
                    // type shows the same number.
                    if (resultType == "differences")
                        resultsTable.Rows[resultsTable.Rows.Count - 1]["RESULT TYPE"] = string.Format("Unmatched Results. Total Row Count: " + Run_Status.DifferencesCount, benchmarkDatasourceName, resultDatasourceName);
                    if (resultType == "Matching Rows")
                        resultsTable.Rows[resultsTable.Rows.Count - 1]["RESULT TYPE"] = string.Format("Matched Results. Total Row Count: " + Run_Status.MatchedCount);
                }
            }
        }

        private bool _UnmatchedVisibility;
        public bool UnmatchedVisibility
        {
            get
            {
                return _UnmatchedVisibility;
            }
            set
            {
                _UnmatchedVisibility = value;
                OnPropertyChanged(() => UnmatchedVisibility);
            }
        }
        private bool _matchedVisibility;
        public bool MatchedVisibility
        {
            get
            {
                return _matchedVisibility;
            }
            set
            {
                _matchedVisibility = value;
                OnPropertyChanged(() => MatchedVisibility);
            }
        }
        private DataTable _validationRunResults;
        public DataTable ValidationRunResults
        {
            get { return _validationRunResults; }
            set
            {
                _validationRunResults = value;
                // UnmatchedVisibility is true only when the table has at least one row, and false
                // for null or empty.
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
                // A null backing field yields a new empty table instead of null. It is not stored,
                // so each such read returns a different instance.
                if (_TargetDuplicateData == null)
                {
                    return new DataTable();
                }
                return this._TargetDuplicateData;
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
                // Same null rule as TargetDuplicateData.
                if (_SourceDuplicateData == null)
                {
                    return new DataTable();
                }
                return this._SourceDuplicateData;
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
                // Same null rule as the duplicate tables, so bindings never receive null here
                // either.
                if (_MatchedRowsData == null)
                {
                    return new DataTable();
                }
                return this._MatchedRowsData;
            }
            set
            {
                _MatchedRowsData = value;
                // MatchedVisibility follows the row count at the moment of assignment; rows added
                // to the table later do not change it until the property is set again.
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
        /// Loads the run's result bytes as a table. The bytes are written to a new GUID-named .csv
        /// file under the application's Report folder, read back, and parsed by
        /// ByteDataHelper.ReadToDataTable with the MaxRowsCount setting as its limit. Null or empty
        /// bytes leave TargetData and TargetCount untouched.
        /// </summary>
        public void GetTargetData()
        {
            try
            {
                if (SelectedRun_Model.TargetData != null && SelectedRun_Model.TargetData.Length > 0)
                {
                    DataTable targetData = new DataTable();
                    string tempLocation = Path.Combine(Selvivik.Common.Configuration.ConfigurationHelper.AppDirectory, "Report");
                    var result_name = Path.Combine(tempLocation, Guid.NewGuid().ToString() + ".csv");
                    if (!File.Exists(result_name))
                    {
                        if (!Directory.Exists(tempLocation))
                        {
                            Directory.CreateDirectory(tempLocation);
                        }
                        try
                        {
                            int dtRowsLimit = 0;
                            // A non-numeric MaxRowsCount value leaves the limit at 0.
                            Int32.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out dtRowsLimit);
                            using (FileStream fs = new FileStream(result_name, FileMode.Create, FileAccess.Write))
                            {
                                fs.Write(SelectedRun_Model.TargetData, 0, ((Byte[])SelectedRun_Model.TargetData).Length);  // Writes the specified byte array into the file stream.
                                fs.Close();
                            }
                            // The run's bytes are replaced by what was read back from the file,
                            // and parsing uses that copy.
                            SelectedRun_Model.TargetData = File.ReadAllBytes(result_name);
                            targetData = Selvivik.Data.Helper.ByteDataHelper.ReadToDataTable(SelectedRun_Model.TargetData, dtRowsLimit, true, false, ".csv");

                        }
                        catch (Exception ex)
                        {
                            Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                        }
                    }
                    // Also reached after a failed write or parse; the empty table created above is
                    // then published and the count becomes 0.
                    targetData.TableName = "SourceData";
                    TargetData = targetData;
                    Run_Status.TargetCount = targetData.Rows.Count;
                }
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Same steps as GetTargetData, applied to the benchmark bytes, publishing SourceData and
        /// Run_Status.SourceCount.
        /// </summary>
        public void GetSourceData()
        {
            try
            {
                if (SelectedRun_Model.BenchmarkData != null && SelectedRun_Model.BenchmarkData.Length > 0)
                {
                    DataTable sourceData = new DataTable();
                    int dtRowsLimit = 0;
                    // A non-numeric MaxRowsCount value leaves the limit at 0.
                    Int32.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out dtRowsLimit);
                    var tempLocation = Path.Combine(Selvivik.Common.Configuration.ConfigurationHelper.AppDirectory, "Report");
                    var result_name = Path.Combine(tempLocation, Guid.NewGuid().ToString() + ".csv");
                    if (!File.Exists(result_name))
                    {
                        if (!Directory.Exists(tempLocation))
                        {
                            Directory.CreateDirectory(tempLocation);
                        }
                        try
                        {
                            using (FileStream fs = new FileStream(result_name, FileMode.Create, FileAccess.Write))
                            {
                                fs.Write(SelectedRun_Model.BenchmarkData, 0, ((Byte[])SelectedRun_Model.BenchmarkData).Length);  // Writes the specified byte array into the file stream.
                                fs.Close();
                            }
                            SelectedRun_Model.BenchmarkData = File.ReadAllBytes(result_name);
                            sourceData = Selvivik.Data.Helper.ByteDataHelper.ReadToDataTable(SelectedRun_Model.BenchmarkData, dtRowsLimit, true, false, ".csv");
                        }
                        catch (Exception ex)
                        {
                            Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                        }
                    }

                    // Also reached after a failed write or parse; the empty table is then
                    // published and SourceCount becomes 0.
                    sourceData.TableName = "SourceData";
                    SourceData = sourceData;
                    Run_Status.SourceCount = sourceData.Rows.Count;
                }
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
        }
    }
}
