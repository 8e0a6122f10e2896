/*
 * Backs a subject-area benchmarking screen: it keeps the full list of subject areas and a second
 * list holding only the selected ones, and lets the user pick a saved benchmark through a chain of
 * selections. Choosing a BI connection fills its users, choosing a user fills its capture dates,
 * and each step picks the first entry of the list below it. All of these lookups filter the
 * SubjectAreaRunItemCollection stored under ConstantNames.SavedBenchmarkData in
 * CurrentStep.Parameters, so that parameter must be set before any selection changes. The commands
 * find the run item for the chosen user and date and turn its XML into a DataTable. They then
 * either show that table or compare it with a freshly generated result table and show the
 * differences in a modal RadWindow.
 */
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
using System.Windows.Media;
using Selvivik.CommonControls.Model.SubjectArea;
using Selvivik.CommonControls.Views;
using System.Windows.Threading;
using Selvivik.Data.Service_11G;

namespace Selvivik.TestPlans.ViewModel
{
    #region "SubjectAreaViewModel"

    public partial class SubjectAreaViewModel : SchedulerViewModelBase, IViewModel
    {
        

        /// <summary>
        /// Backing field for NavigationCommand, created on first read and kept for the life of the
        /// view model.
        /// </summary>
        private DelegateCommand<String> _navigationCommand;
        public TreeModelData TreeData
        {
            // Always hands back the shared TreeModelData.Instance, so every view model reading
            // TreeData sees the same tree.
            get { return TreeModelData.Instance; }
        }
        private TestPlan _testPlan = new TestPlan();
        public TestPlan Test_Plan
        {
            get { return _testPlan; }
            // Assigning a plan also passes the same object to TestPlan_Details, so both properties
            // point to one instance.
            set
            {
                _testPlan = value;
                TestPlan_Details = _testPlan;
            }
        }



        public SubjectAreaViewModel()
        {
            // The static event keeps a reference to this instance from construction onward, so the
            // handler keeps firing for as long as that subscription stays in place.
            EventsHandler.OnMenuSelectionChanged += EventsHandler_OnMenuSelectionChanged;          
        }

        public DelegateCommand<String> NavigationCommand
        {
            // Created once on first access; later reads return the same command wrapping
            // NavigationAction.
            get { return _navigationCommand ?? (_navigationCommand = new DelegateCommand<String>(NavigationAction)); }
        }

        /// <summary>
        /// Starts collapsed, so the search results area is hidden until something changes this
        /// field.
        /// </summary>
        private Visibility _SearchCollectionVisibility = Visibility.Collapsed;
        private Telerik.Windows.Controls.DelegateCommand _viewBenchMarkData;
        public Telerik.Windows.Controls.DelegateCommand ViewBenchMarkDataCommand
        {
            get
            {
                return _viewBenchMarkData ?? (_viewBenchMarkData = new Telerik.Windows.Controls.DelegateCommand(item =>
                {
                    // The lookup needs an exact match on both the model Id and Benchmark_Time. For
                    // example, user Id 5 with capture date 10:00:00 matches only a run item of
                    // model 5 stamped with that same instant. If nothing matches, the command does
                    // nothing.
                    SubjectAreaRunItemCollection benchmark_Collection = CurrentStep.Parameters.GetParameterValue(ConstantNames.SavedBenchmarkData) as SubjectAreaRunItemCollection;
                    var run_item = benchmark_Collection.Where(r => r.BI_Model.Id == SelectedBIConnectionUser.Id && r.Benchmark_Time == SelectedCaptureDate).FirstOrDefault();
                    if (run_item != null)
                    {
                        var xml = run_item.Benchmark_Data;
                        // The stored benchmark is kept as XML and turned into a DataTable before
                        // it is displayed.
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
                // Built once on first read around BenchmarkAction and reused afterwards.
                return _benchmarkCommand ?? (_benchmarkCommand = new Telerik.Windows.Controls.DelegateCommand(BenchmarkAction));
            }
        }

        private DelegateCommand<string> _RefreshCountCommand;
        public DelegateCommand<string> RefreshCountCommand
        {
            get
            {
                // Built once on first read around RefreshCountAction and reused afterwards.
                return _RefreshCountCommand ?? (_RefreshCountCommand = new DelegateCommand<string>(RefreshCountAction));
            }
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
                    // Culture settings are applied first, so the XML conversion and the comparison
                    // below both run after the change.
                    ConfigurationHelper.SetCultureSettings();
                    SubjectAreaRunItemCollection benchmark_Collection = CurrentStep.Parameters.GetParameterValue(ConstantNames.SavedBenchmarkData) as SubjectAreaRunItemCollection;
                    var run_item = benchmark_Collection.Where(r => r.BI_Model.Id == SelectedBIConnectionUser.Id && r.Benchmark_Time == SelectedCaptureDate).FirstOrDefault();
                    if (run_item != null)
                    {
                        var xml = run_item.Benchmark_Data;
                        var benchmark_table = DBHelper.ConvertXMLToDatatable(xml);
                        // The result side is generated again from Settings.Benchmark_SelectedItems
                        // on every run. It is compared with the benchmark using an empty
                        // RunSettingsCollection.
                        var result_table = GenerateSubjectAreaTables(Settings.Benchmark_SelectedItems);
                        var filter_report = new FilterDataTable_Report();
                        // CsvCompareResults is assigned, and raises its change notification, even
                        // when the comparison returns null.
                        CsvCompareResults = filter_report.DiffCompareTables(benchmark_table, result_table, new RunSettingsCollection());
                        // The dialog opens only when a differences table exists; otherwise the
                        // command ends silently.
                        if (CsvCompareResults != null && CsvCompareResults.dtDifferences != null)
                        {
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
                // Created on first read without a change notification. Only an explicit assignment
                // notifies bindings.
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
                // A null field is turned into an empty string, so readers never get null from this
                // property.
                if (string.IsNullOrEmpty(_SelectedBIConnection))
                    _SelectedBIConnection = string.Empty;
                return _SelectedBIConnection;
            }
            set
            {
                _SelectedBIConnection = value;
                // An empty or null value stores the selection but leaves the previous user list
                // and user selection untouched.
                if (!string.IsNullOrEmpty(value))
                {
                    var benchmark_Collection = CurrentStep.Parameters.GetParameterValue(ConstantNames.SavedBenchmarkData) as SubjectAreaRunItemCollection;
                    // The user list holds the models of every run item whose Mapping equals the
                    // chosen connection. Distinct removes duplicates by BIModel's own equality.
                    // The list is assigned before the selection below, so the selected user is
                    // always an entry of the new list.
                    BIConnectionsUsers = new BIModelCollection(benchmark_Collection.Where(r => r.BI_Model.Mapping == value.ToString()).Select(r=>r.BI_Model).Distinct().ToList());
                    // Selecting the first user cascades on, through that setter, to the capture
                    // dates.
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
                // A placeholder BIModel is returned instead of null, so the command lambdas can
                // read Id without first checking for null.
                if (_SelectedBIConnectionUser == null)
                    _SelectedBIConnectionUser = new BIModel();
                return _SelectedBIConnectionUser;
            }
            set
            {
                _SelectedBIConnectionUser = value;
                // Only a positive Id reloads the dates. Any other Id keeps the previous dates and
                // selected date.
                if (value.Id > 0)
                {
                    var benchmark_Collection = CurrentStep.Parameters.GetParameterValue(ConstantNames.SavedBenchmarkData) as SubjectAreaRunItemCollection;
                    // These are the distinct capture times saved for this model. When the list is
                    // empty, FirstOrDefault gives default(DateTime), which matches no saved run in
                    // the command lookups.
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
                // Unlike the other list properties, this one is not created on read and stays null
                // until a user with a positive Id is selected.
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
                // The default instance created here is not written to the step parameters; only
                // the setter does that.
                if (_settings == null)
                    _settings = new SubjectAreaSettings();
                return _settings;
            }
            set
            {
                _settings = value;
                // The new settings are stored in the current step's parameters as well, so the
                // step and this view model share one object.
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
        /// <summary>
        /// Public field with no change notification; writing it does not update bindings.
        /// </summary>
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
                // The visible collection is a snapshot of the items whose Is_Selected was true at
                // the moment of assignment. Later changes to Is_Selected show only after another
                // assignment or RefreshSASearch.
                if (value != null)
                {
                    SubjectArea_Collection = new SubjectAreaItemCollection(_SubjectArea_Collection_Main.Where(r => r.Is_Selected));
                }
                OnPropertyChanged(() => SubjectArea_Collection_Main);
            }
        }

        private ProgressBarItem _currentStep;

        private SubjectAreaItemCollection _SubjectArea_Collection_Search;

        private DelegateCommand<string> _SearchCommand;

        private DelegateCommand<string> _ClearSearchCommand;

        private DelegateCommand<string> _RefreshSACommand;

        /// <summary>
        /// Clears the search text, replaces the search results with an empty collection and
        /// rebuilds the visible list from the currently selected items of the main collection. The
        /// visible list then again matches the main list's selection flags.
        /// </summary>
        private void RefreshSASearch(string obj)
        {
            SearchText = "";
            SubjectArea_Collection_Search = new SubjectAreaItemCollection();
            SubjectArea_Collection = new SubjectAreaItemCollection(SubjectArea_Collection_Main.Where(r => r.Is_Selected));
        }

        /// <summary>
        /// Opens an 800 by 600 resizable modal window centered on the application's main window,
        /// labelling the two sides "Only in Benchmark" and "Only in Result". ShowDialog blocks the
        /// caller until the window closes. The compared rows from the result are passed on together
        /// with the colour flag.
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
        /// Uses the same window layout as ShowDifferencesData but with a caller-supplied header. It
        /// binds a plain DataTable and passes no compared-row information.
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
            // This overload receives only the table and the colour flag.
            dataDiffView.SetDataBindings(diff_table, colorCode);
            window.Content = dataDiffView;
            window.ShowDialog();
        }

    }
    #endregion
}
