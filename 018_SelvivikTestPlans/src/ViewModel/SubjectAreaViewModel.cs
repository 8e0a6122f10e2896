using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using Selvivik.Common.Command;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;
using Selvivik.Common.Events;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Microsoft.Practices.Prism.Events;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Selvivik.Common.Configuration;
using Selvivik.Data.Service_10G;
using Selvivik.Data.Service_12C;
using Selvivik.TestPlans.Services;
using System.Windows.Media;
using Selvivik.CommonControls.Model.SubjectArea;
using Selvivik.CommonControls.Views;
using System.Windows.Threading;
using Selvivik.TestPlans.FlowSteps;
using Selvivik.Data.Service_11G;
using Selvivik.Common.Context;

namespace Selvivik.TestPlans.ViewModel
{
    #region "SubjectAreaViewModel"

    public partial class SubjectAreaViewModel : SchedulerViewModelBase, IViewModel
    {
        

        private DelegateCommand<String> _navigationCommand;
        public TreeModelData TreeData
        {
            get { return TreeModelData.Instance; }
        }
        private TestPlan _testPlan = new TestPlan();
        public TestPlan Test_Plan
        {
            get { return _testPlan; }
            set
            {
                _testPlan = value;
                TestPlan_Details = _testPlan;
            }
        }



        public SubjectAreaViewModel()
        {
            EventsHandler.OnMenuSelectionChanged += EventsHandler_OnMenuSelectionChanged;          
        }

        public DelegateCommand<String> NavigationCommand
        {
            get { return _navigationCommand ?? (_navigationCommand = new DelegateCommand<String>(NavigationAction)); }
        }

        private Visibility _SearchCollectionVisibility = Visibility.Collapsed;
        private Telerik.Windows.Controls.DelegateCommand _viewBenchMarkData;
        public Telerik.Windows.Controls.DelegateCommand ViewBenchMarkDataCommand
        {
            get
            {
                return _viewBenchMarkData ?? (_viewBenchMarkData = new Telerik.Windows.Controls.DelegateCommand(item =>
                {
                    // The saved benchmark parameter is read with "as", so a missing or differently
                    // typed value gives null here and the Where below throws; the view commands
                    // assume it was stored as a SubjectAreaRunItemCollection.
                    SubjectAreaRunItemCollection benchmark_Collection = CurrentStep.Parameters.GetParameterValue(ConstantNames.SavedBenchmarkData) as SubjectAreaRunItemCollection;
                    // A capture is found by matching both the chosen user's Id and the exact
                    // capture time; if no row matches, FirstOrDefault gives null and nothing is
                    // shown.
                    var run_item = benchmark_Collection.Where(r => r.BI_Model.Id == SelectedBIConnectionUser.Id && r.Benchmark_Time == SelectedCaptureDate).FirstOrDefault();
                    if (run_item != null)
                    {
                        var xml = run_item.Benchmark_Data;
                        var dt = DBHelper.ConvertXMLToDatatable(xml);
                        ViewBenchmarkData(dt);
                    }
                }));
            }
        }

        private Telerik.Windows.Controls.DelegateCommand _benchmarkCommand;
        public Telerik.Windows.Controls.DelegateCommand BenchmarkCommand
        {
            get
            {
                return _benchmarkCommand ?? (_benchmarkCommand = new Telerik.Windows.Controls.DelegateCommand(BenchmarkAction));
            }
        }

        private DelegateCommand<string> _RefreshCountCommand;
        public DelegateCommand<string> RefreshCountCommand
        {
            get
            {
                return _RefreshCountCommand ?? (_RefreshCountCommand = new DelegateCommand<string>(RefreshCountAction));
            }
        }

        private DelegateCommand<object> _ReloadTables;
        public DelegateCommand<object> ReloadTables
        {
            get
            {
                return _ReloadTables ?? (_ReloadTables = new DelegateCommand<object>(ReloadTablesAction));
            }
        }

        async private void ReloadTablesAction(object obj)
        {
            await Task.Run(() =>
            {
                // The command parameter is expected to be a two-element array: the data source
                // settings at index 0 and the test plan file name at index 1, in that order, as
                // SaveAction builds it.
                object[] arr_objs = obj as object[];
                DataSource_settings source_Settings = (DataSource_settings)arr_objs[0];
                string filename = (string)arr_objs[1];
                // A single-slot array is passed so the tree service can report mapping errors
                // back; the result is not read afterwards.
                MappingErrorBase[] list_of_errors = new MappingErrorBase[1];
                // The tree service returns a collection whose element type depends on the server
                // version, so the type check below picks the matching SAColumn class; any result
                // that is not the 12C type is cast to the 10G type, and a different type would
                // throw on the cast.
                var GenericList = TreeService.GetTableDBList(filename, source_Settings, list_of_errors);
                if (GenericList is ObservableCollection<Selvivik.Data.Service_12C.SAColumn>)
                {
                    var SubjectArea_Collection1 = (ObservableCollection<Selvivik.Data.Service_12C.SAColumn>)GenericList;
                    List<SubjectAreaItem> tableItems = SubjectArea_Collection1.Select(e =>
                    {
                        // An object counts as selected if an item with the same name and object
                        // type is already in SubjectArea_Collection, and its previous Data_Count
                        // is carried over; a new object gets a count of zero.
                        return new SubjectAreaItem()
                        {
                            Name = e.Column_Name,
                            Object_Type = e.Object_Type,
                            Schema = e.Schema_Name,
                            Is_Selected = SubjectArea_Collection.Any(r => r.Name == e.Column_Name && r.Object_Type == e.Object_Type),
                            Data_Count = SubjectArea_Collection.Where(r => r.Name == e.Column_Name && r.Object_Type == e.Object_Type).Select(s => s.Data_Count).FirstOrDefault()
                        };
                    }).ToList();
                    // Setting the main collection also rebuilds SubjectArea_Collection from the
                    // selected items, so the selection survives a reload. This assignment runs on
                    // a pool thread inside Task.Run.
                    SubjectArea_Collection_Main = new SubjectAreaItemCollection(tableItems);
                }
                else
                {
                    var SubjectArea_Collection1 = (ObservableCollection<Selvivik.Data.Service_10G.SAColumn>)GenericList;
                    List<SubjectAreaItem> tableItems = SubjectArea_Collection1.Select(e =>
                    {
                        return new SubjectAreaItem()
                        {
                            Name = e.Column_Name,
                            Object_Type = e.Object_Type,
                            Schema = e.Schema_Name,
                            Is_Selected = SubjectArea_Collection.Any(r => r.Name == e.Column_Name && r.Object_Type == e.Object_Type),
                            Data_Count = SubjectArea_Collection.Where(r => r.Name == e.Column_Name && r.Object_Type == e.Object_Type).Select(s => s.Data_Count).FirstOrDefault()
                        };
                    }).ToList();
                    SubjectArea_Collection_Main = new SubjectAreaItemCollection(tableItems);
                }
                
            });
        }

        private CompareResults _csvCompareResults;
        public CompareResults CsvCompareResults
        {
            get { return _csvCompareResults; }
            set
            {
                _csvCompareResults = value;
                OnPropertyChanged(() => CsvCompareResults);
            }
        }

        private Telerik.Windows.Controls.DelegateCommand _ViewDifferencesDataCommand;
        public Telerik.Windows.Controls.DelegateCommand ViewDifferencesDataCommand
        {
            get
            {
                return _ViewDifferencesDataCommand ?? (_ViewDifferencesDataCommand = new Telerik.Windows.Controls.DelegateCommand(item =>
                {
                    // Culture settings are applied before the benchmark XML is parsed and
                    // compared, so that dates and numbers are read the same way as when they were
                    // captured.
                    ConfigurationHelper.SetCultureSettings();
                    SubjectAreaRunItemCollection benchmark_Collection = CurrentStep.Parameters.GetParameterValue(ConstantNames.SavedBenchmarkData) as SubjectAreaRunItemCollection;
                    var run_item = benchmark_Collection.Where(r => r.BI_Model.Id == SelectedBIConnectionUser.Id && r.Benchmark_Time == SelectedCaptureDate).FirstOrDefault();
                    if (run_item != null)
                    {
                        var xml = run_item.Benchmark_Data;
                        var benchmark_table = DBHelper.ConvertXMLToDatatable(xml);
                        // The result side is regenerated from the currently selected benchmark
                        // items and compared against the stored capture; a new, empty
                        // RunSettingsCollection is passed for the comparison.
                        var result_table = GenerateSubjectAreaTables(Settings.Benchmark_SelectedItems);
                        var filter_report = new FilterDataTable_Report();
                        CsvCompareResults = filter_report.DiffCompareTables(benchmark_table, result_table, new RunSettingsCollection());
                        if (CsvCompareResults != null && CsvCompareResults.dtDifferences != null)
                        {
                            // The differences window opens only when the comparison produced a
                            // differences table, with colour coding turned on.
                            ShowDifferencesData(CsvCompareResults, true);
                        }
                    }
                }));
            }
        }

        private string _SearchText;
        public string SearchText
        {
            get { return _SearchText; }
            set
            {
                _SearchText = value;
                OnPropertyChanged(() => SearchText);
            }
        }

        private IsBusyModel _Is_busyModel;
        public IsBusyModel Is_BusyModel
        {
            get
            {
                if (_Is_busyModel == null)
                    _Is_busyModel = new IsBusyModel();
                return _Is_busyModel;
            }
            set { _Is_busyModel = value; OnPropertyChanged(() => Is_BusyModel); }
        }

        private List<string> _BIConnections;
        public List<string> BIConnections
        {
            get
            {
                if (_BIConnections == null)
                    _BIConnections = new List<string>();
                return _BIConnections;
            }
            set
            {
                _BIConnections = value;
                OnPropertyChanged(() => BIConnections);
            }
        }

        private string _SelectedBIConnection;
        public string SelectedBIConnection
        {
            get
            {
                // An unset connection reads as an empty string instead of null, so bindings and
                // comparisons never see null.
                if (string.IsNullOrEmpty(_SelectedBIConnection))
                    _SelectedBIConnection = string.Empty;
                return _SelectedBIConnection;
            }
            set
            {
                _SelectedBIConnection = value;
                // Picking a connection fills the user list from the saved captures with that
                // mapping and selects the first user, which in turn fills the capture dates. An
                // empty value clears nothing and leaves the previous users in place.
                if (!string.IsNullOrEmpty(value))
                {
                    var benchmark_Collection = CurrentStep.Parameters.GetParameterValue(ConstantNames.SavedBenchmarkData) as SubjectAreaRunItemCollection;
                    BIConnectionsUsers = new BIModelCollection(benchmark_Collection.Where(r => r.BI_Model.Mapping == value.ToString()).Select(r=>r.BI_Model).Distinct().ToList());
                    SelectedBIConnectionUser = BIConnectionsUsers.FirstOrDefault();
                }

                OnPropertyChanged(() => SelectedBIConnection);
            }
        }

        private BIModelCollection _BIConnectionsUsers;
        public BIModelCollection BIConnectionsUsers
        {
            get
            {
                if (_BIConnectionsUsers == null)
                    _BIConnectionsUsers = new BIModelCollection();
                return _BIConnectionsUsers;
            }
            set
            {
                _BIConnectionsUsers = value;
                OnPropertyChanged(() => BIConnectionsUsers);
            }
        }


        private BIModel _SelectedBIConnectionUser;
        public BIModel SelectedBIConnectionUser
        {
            get
            {
                // A placeholder BIModel is returned when nothing is selected; its Id is expected
                // not to be positive, so it does not trigger a date lookup.
                if (_SelectedBIConnectionUser == null)
                    _SelectedBIConnectionUser = new BIModel();
                return _SelectedBIConnectionUser;
            }
            set
            {
                _SelectedBIConnectionUser = value;
                // Only a real user (Id greater than zero) loads capture dates, and the first date
                // becomes the selected one. Setting null here throws on value.Id.
                if (value.Id > 0)
                {
                    var benchmark_Collection = CurrentStep.Parameters.GetParameterValue(ConstantNames.SavedBenchmarkData) as SubjectAreaRunItemCollection;
                    CapturesDates = benchmark_Collection.Where(r => r.BI_Model.Id == value.Id).Select(r => r.Benchmark_Time).Distinct().ToList();
                    SelectedCaptureDate = CapturesDates.FirstOrDefault();
                }
                OnPropertyChanged(() => SelectedBIConnectionUser);
            }
        }


        private List<DateTime> _CapturesDates;
        public List<DateTime> CapturesDates
        {
            get
            {
                return _CapturesDates;
            }
            set
            {
                _CapturesDates = value;
                OnPropertyChanged(() => CapturesDates);
            }
        }


        private DateTime _SelectedCaptureDate;
        public DateTime SelectedCaptureDate
        {
            get
            {
                return _SelectedCaptureDate;
            }
            set
            {
                _SelectedCaptureDate = value;
                OnPropertyChanged(() => SelectedCaptureDate);
            }
        }


        private SubjectAreaSettings _settings;
        public SubjectAreaSettings Settings
        {
            get
            {
                if (_settings == null)
                    _settings = new SubjectAreaSettings();
                return _settings;
            }
            set
            {
                _settings = value;
                // Settings are written back into the step parameters on every assignment, so the
                // step always holds the same object the view edits; CurrentStep must be set before
                // this setter runs.
                CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, value);
                OnPropertyChanged(() => Settings);
            }
        }

        private SubjectAreaTestTypeCollection _SubjectAreaTestType_Collection;
        public SubjectAreaTestTypeCollection SubjectAreaTestType_Collection
        {
            get
            {
                if (_SubjectAreaTestType_Collection == null)
                    _SubjectAreaTestType_Collection = new SubjectAreaTestTypeCollection();
                return _SubjectAreaTestType_Collection;
            }
            set
            {
                _SubjectAreaTestType_Collection = value;
                OnPropertyChanged(() => SubjectAreaTestType_Collection);
            }
        }
        public bool is_loading_savedTcs = false;
        private SubjectAreaItemCollection _SubjectArea_Collection;
        public SubjectAreaItemCollection SubjectArea_Collection
        {
            get
            {
                if (_SubjectArea_Collection == null)
                    _SubjectArea_Collection = new SubjectAreaItemCollection();
                return _SubjectArea_Collection;
            }
            set
            {
                _SubjectArea_Collection = value;
                OnPropertyChanged(() => SubjectArea_Collection);
            }
        }

        private SubjectAreaItemCollection _SubjectArea_Collection_Main;
        public SubjectAreaItemCollection SubjectArea_Collection_Main
        {
            get
            {
                if (_SubjectArea_Collection_Main == null)
                    _SubjectArea_Collection_Main = new SubjectAreaItemCollection();
                return _SubjectArea_Collection_Main;
            }
            set
            {
                _SubjectArea_Collection_Main = value;
                // Null is stored as is; the getter then hands out a new empty collection, and the
                // selected list is left unchanged.
                if (value != null)
                {
                    SubjectArea_Collection = new SubjectAreaItemCollection(_SubjectArea_Collection_Main.Where(r => r.Is_Selected));
                }
                OnPropertyChanged(() => SubjectArea_Collection_Main);
            }
        }

        private Selvivik.Common.Command.DelegateCommand _saveCommand;
        public Selvivik.Common.Command.DelegateCommand SaveCommand
        {
            get
            {
                return _saveCommand ?? (_saveCommand = new Selvivik.Common.Command.DelegateCommand(SaveAction));
            }
        }

        private ProgressBarItem _currentStep;

        private async void SaveAction()
        {
            // When the step is still running, the user must confirm, then the run is flagged as
            // stopped and the log is closed before waiting.
            if (CurrentStep.IsAlive)
            {
                var result = MessageBox.Show("Do you want to Stop running and Re-Run the Test Plan item ?", "Question",
                                              MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.No) return;
                CurrentStep.IsComparing = false;
                CurrentStep.IsStopped = true;
                if (CurrentStep.Log != null && CurrentStep.Log.Log != null)
                {
                    CurrentStep.Log.StopLog();
                }
                Thread.Yield();
                // The wait loop cancels any pending JDBC refresh on each pass and checks roughly
                // every five and a half seconds until the running step clears IsAlive.
                while (CurrentStep.IsAlive)
                {
                    if (CurrentStep.CompareModel != null && CurrentStep.CompareModel.jdbc != null)
                    {
                        CurrentStep.CompareModel.jdbc.CancelRefresh();
                    }
                    await Task.Delay(5000);
                    Thread.Sleep(500);
                }
            }

            CurrentStep.ResetSubjectAreaStepValues();
            CurrentStep.IsTargetEnabled = true;

            if (CurrentStep.Log != null)
            {
                CurrentStep.Log.StartLog(true);
            }
            CurrentStep.IsComparing = true;
            CurrentStep.IsStopped = false;
            // IsAlive is set false and then true so that anything reacting to the change sees a
            // fresh start of the step.
            CurrentStep.IsAlive = false;

            CurrentStep.IsAlive = true;
            RefreshAction("Comparing");
            string filename = CurrentStep.mParameters.GetParameterValue(ConstantNames.TestPlanFileName) as string;
            DataSource_settings source_Settings = (DataSource_settings)CurrentStep.mParameters.GetParameterValue(ConstantNames.Source);
            var arr_Objs = new object[2];
            arr_Objs[0] = source_Settings;
            arr_Objs[1] = filename;
            // ReloadTables runs in the background and is not awaited, so the runner below may
            // start before SubjectArea_Collection_Main has been rebuilt.
            ReloadTables.Execute(arr_Objs);
            var subjectAreaRunner = new SubjectAreaRunner(filename, source_Settings, CurrentStep.flowItem_parameters, CurrentStep);
            subjectAreaRunner.Initializelog(CurrentStep.CompareModel, CurrentStep.Save_LogContent);
            SubjectAreaRunItemCollection benchmark_Collection = CurrentStep.Parameters.GetParameterValue(ConstantNames.SavedBenchmarkData) as SubjectAreaRunItemCollection;
            // The benchmark comparison runs only when the step's benchmark option equals the Run
            // constant; any differing row opens a report and the differences window, otherwise the
            // user is told both sides match.
            if (CurrentStep.mParameters.GetParameterValue(ConstantNames.Benchmark_Opt) == ConstantNames.Run)
            {
                CurrentStep.CsvCompareResults = subjectAreaRunner.ExecuteBenchmark(Settings);
                if (CurrentStep.CsvCompareResults != null && CurrentStep.CsvCompareResults.dtDifferences != null && CurrentStep.CsvCompareResults.dtDifferences.Rows.Count > 0)
                {
                    subjectAreaRunner.GenerateBenchmarkReport(CurrentStep.CsvCompareResults, ReportingType.BENCHMARK_COMPARE);
                    ShowDifferencesData(CurrentStep.CsvCompareResults);
                }
                else
                {
                    MessageBox.Show("Result Data and Benchmark Data are same");
                }
            }

            Thread.Yield();


            Settings.Is_TestPlanRunning = true;



            // When the results type and the benchmark type differ, the settings are flagged so the
            // run knows it compares across different result types.
            if (CurrentStep.flowItem_parameters.GetParameterValue(ConstantNames.RESULTS_TYPE) != CurrentStep.flowItem_parameters.GetParameterValue(ConstantNames.BENCHMARK_TYPE))
            {
                Settings.IsComparedWithDifferentResultsTypes = true;
            }
            CurrentStep.Status = CurrentStep.IsAlive ? "Running" : CurrentStep.Status;
            CurrentStep.StatusToolTip = CurrentStep.IsAlive ? string.Empty : CurrentStep.StatusToolTip;
            RedirectDetails(null);

            CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, Settings);

            // The step gets its own copy of the selected items, so later changes to the view's
            // collection do not alter the list the step keeps.
            CurrentStep.SubjectAreaCollection = new SubjectAreaItemCollection(SubjectArea_Collection);

            subjectAreaRunner.setParams(SubjectArea_Collection, Settings);
            // The confirmation prompt appears only when at least one object is selected and
            // benchmark items exist; without both the runner starts without asking.
            var show_view = System.Linq.Enumerable.Any(SubjectArea_Collection_Main, r => r.Is_Selected) && Settings.Benchmark_SelectedItems.Count > 0;
            if (!show_view || MessageBox.Show($"Do you want to stop the current running TP item(s) and start a new one with specified reference data?", "Run new TP item with reference data?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                subjectAreaRunner.Execute(CurrentStep);
            }

            // The benchmark window opens only when assessment results exist, a selection was made
            // and a coverage report path was produced; a failure there is shown to the user and
            // does not stop the method.
            if (CurrentStep.assessmentResults != null && show_view && !string.IsNullOrEmpty(CurrentStep.htmlCoveragepath))
            {
                try
                {
                    subjectAreaRunner.Log.Debug(@"Displaying benchmark comparison window: " + CurrentStep.htmlCoveragepath);

                    DispatcherHelper.Invoke(() => SelviVikContext.DisplayBenchmarkWindow(CurrentStep));
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Comparison DataTable exception: " + ex.Message);
                }
            }

            // Reassigning Settings to itself on the dispatcher saves it into the step parameters
            // again and raises the change notice on the UI thread.
            DispatcherHelper.Invoke(() => Settings = Settings);
        }

        private SubjectAreaItemCollection _SubjectArea_Collection_Search;

        private DelegateCommand<string> _SearchCommand;

        private DelegateCommand<string> _ClearSearchCommand;

        private DelegateCommand<string> _RefreshSACommand;

        private void RefreshSASearch(string obj)
        {
            SearchText = "";
            // Refreshing clears the search text and results and rebuilds the shown list from the
            // items marked selected in the main collection.
            SubjectArea_Collection_Search = new SubjectAreaItemCollection();
            SubjectArea_Collection = new SubjectAreaItemCollection(SubjectArea_Collection_Main.Where(r => r.Is_Selected));
        }

        /// <summary>
        /// Opens a modal, resizable 800 by 600 window centred on the main window that lists the
        /// differences, including the compared row count; it blocks until closed.
        /// </summary>
        static void ShowDifferencesData(CompareResults result, bool colorCode = false)
        {
            var window = new RadWindow();
            window.Header = "Data Differences";
            window.Height = 600;
            window.Width = 800;
            window.Owner = Application.Current.MainWindow;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ResizeMode = ResizeMode.CanResize;
            var dataDiffView = new DataDifferencesView("Only in Benchmark", "Only in Result");
            dataDiffView.HorizontalAlignment = HorizontalAlignment.Stretch;
            dataDiffView.VerticalAlignment = VerticalAlignment.Stretch;
            dataDiffView.SetDataBindings(result, colorCode, result.ComparedRows);
            window.Content = dataDiffView;
            window.ShowDialog();
        }

        /// <summary>
        /// Same window as for differences but bound to a single table with a caller-chosen header.
        /// </summary>
        static void ShowData(DataTable diff_table, string header,bool colorCode = false)
        {
            var window = new RadWindow();
            window.Header = header;
            window.Height = 600;
            window.Width = 800;
            window.Owner = Application.Current.MainWindow;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ResizeMode = ResizeMode.CanResize;
            var dataDiffView = new DataDifferencesView("Only in Benchmark", "Only in Result");
            dataDiffView.HorizontalAlignment = HorizontalAlignment.Stretch;
            dataDiffView.VerticalAlignment = VerticalAlignment.Stretch;
            dataDiffView.SetDataBindings(diff_table, colorCode);
            window.Content = dataDiffView;
            window.ShowDialog();
        }

    }
    #endregion
}
