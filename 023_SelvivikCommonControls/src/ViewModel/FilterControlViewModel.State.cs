/*
 * Holds the state behind the Tableau filters screen and moves filters between three places: the
 * step parameters of a functional test case, the bound collections, and the step's FiltersJob.
 * OnViewModelLoaded reads the test plan, test case, job and flags from CurrentStep and turns the
 * job's UTF-8 JSON bytes into FiltersCollection. SaveAction writes the collection back in that
 * form and raises the test case save. Capture runs ExecuteCapture on a worker thread, which fills
 * the shared filtersList field that CaptureTableau_Filters then returns. PostMessage keeps the
 * browser control the page hands back for later reads.
 */
using Newtonsoft.Json;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Command;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Functional;
using Selvivik.Controls.EdgeBrowser.Views;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Telerik.Windows.Controls;

namespace Selvivik.CommonControls.ViewModel
{
    /// <summary>
    /// The state of the Tableau filters screen: the filters and worksheets it shows, the functional
    /// step's filters job it edits, or the connection and report it reads filters from.
    /// </summary>
    public partial class FilterControlViewModel
    {
        private string _message;
        private IsBusyModel _busyModel;
        private FiltersJob _currentJob;
        private ProgressBarItem _currentStep;
        private bool _readOnly;
        private ObservableCollection<TableauFilter> _filtersCollection = new ObservableCollection<TableauFilter>();
        private ObservableCollection<VizObject> _worksheetsCollection = new ObservableCollection<VizObject>();
        private KeyValuePair<string, string> _selectedUpdate;
        private TableauFilter _newFilter;
        private DelegateCommand<object> _queryFiltersCommand, _applyCommand, _syncCommand, _saveCommand;
        // Filters the capture (ExecuteCapture) leaves for CaptureTableau_Filters.
        private List<TableauFilter> filtersList;
        private EdgeBrowserControl BrowserControl;
        /// <summary>
        /// Callback delegate kept beside BrowserControl for the page's messages.
        /// </summary>
        private DelegateFactory.PostMessageDelegate PostCallBack;

        public FilterControlViewModel()
        {
            // UpdateTypes builds its dictionary with "add" first, so a new model starts on the Add
            // pair.
            SelectedUpdate = UpdateTypes.FirstOrDefault();
        }

        public FilterControlViewModel(ObservableCollection<TableauFilter> filters) : this()
        {
            // A null collection becomes an empty one, so the rest of the class can use
            // FiltersCollection without null checks.
            FiltersCollection = filters ?? new ObservableCollection<TableauFilter>();
        }

        public FilterControlViewModel(ObservableCollection<TableauFilter> filters, BIModel biConnection, string reportUrl, ObservableCollection<VizObject> worksheets, bool readOnly) : this(filters)
        {
            BIConnection = biConnection;
            ReportUrl = reportUrl;
            // Without worksheets, the empty collection from the field initializer stays in place.
            if (worksheets != null)
                WorksheetsCollection = worksheets;
            ReadOnly = readOnly;
        }

        /// <summary>The capture works on this view model's job, worksheets and filters.</summary>
        private FilterControlViewModel self { get { return this; } }

        /// <summary>
        /// Null when the test case is not functional; Login dereferences it without a check.
        /// </summary>
        private FunctionalTestCaseModel functionalTC { get { return Testcase as FunctionalTestCaseModel; } }

        public ITestCaseModel Testcase { get; set; }

        public TestPlan Testplan { get; set; }

        public BIModel BIConnection { get; set; }

        /// <summary>The report (view) URL the filters are read from when there is no job.</summary>
        public string ReportUrl { get; set; }

        public Action GetBrowserInstance { get; set; }

        public bool Is_Refresh { get; set; }

        public FiltersJob CurrentJob
        {
            get { return _currentJob; }
            // The setter raises no change notification of its own; Message raises one for the
            // job's run log.
            set
            {
                _currentJob = value;
                // A null job leaves Message and CurrentWorksheet as they were.
                if (value != null)
                {
                    Message = value.RunLog;
                    CurrentWorksheet = value.CurrentWorksheet;
                }
            }
        }

        /// <summary>The selected worksheet names, joined by commas.</summary>
        public string CurrentWorksheet { get; set; }

        public string UpdateType { get; set; }

        public Dictionary<string, string> UpdateTypes
        {
            // A new dictionary is built on every read, so each binding gets its own copy of the
            // two pairs.
            get { return new Dictionary<string, string> { { "add", "Add" }, { "replace", "Replace" } }; }
        }

        public KeyValuePair<string, string> SelectedUpdate
        {
            get { return _selectedUpdate; }
            set
            {
                _selectedUpdate = value;
                OnPropertyChanged(() => SelectedUpdate);
            }
        }

        public ObservableCollection<TableauFilter> FiltersCollection
        {
            get { return _filtersCollection; }
            set
            {
                _filtersCollection = value;
                OnPropertyChanged(() => FiltersCollection);
            }
        }

        public ObservableCollection<VizObject> WorksheetsCollection
        {
            get { return _worksheetsCollection; }
            set
            {
                _worksheetsCollection = value;
                OnPropertyChanged(() => WorksheetsCollection);
            }
        }

        /// <summary>A blank filter the user fills in to add one by hand.</summary>
        public TableauFilter NewFilter
        {
            get { return _newFilter; }
            set
            {
                _newFilter = value;
                OnPropertyChanged(() => NewFilter);
            }
        }

        public string Message
        {
            // Bindings never see null; an unset message reads as an empty string.
            get { return _message ?? string.Empty; }
            set
            {
                _message = value;
                OnPropertyChanged(() => Message);
            }
        }

        public IsBusyModel BusyModel
        {
            get
            {
                // Created lazily on first read; creating it raises no change notification.
                if (_busyModel == null) _busyModel = new IsBusyModel();
                return _busyModel;
            }
            set
            {
                _busyModel = value;
                OnPropertyChanged(() => BusyModel);
            }
        }

        public bool ReadOnly
        {
            get { return _readOnly; }
            set
            {
                _readOnly = value;
                OnPropertyChanged(() => ReadOnly);
            }
        }

        public Selvivik.ArchitectedInterfaces.DesignViewMode DesignMode { get; set; }

        public ProgressBarItem CurrentStep
        {
            get { return _currentStep; }
            set
            {
                _currentStep = value;
                OnPropertyChanged(() => CurrentStep);
            }
        }

        public DelegateCommand<object> GetWorksheetsCommand
        {
            // Each command is built on first read and cached, so every binding gets the same
            // instance.
            get { return _getWorksheetsCommand ?? (_getWorksheetsCommand = new DelegateCommand<object>(GetWorksheetsAction)); }
        }

        public DelegateCommand<object> QueryFiltersCommand
        {
            get { return _queryFiltersCommand ?? (_queryFiltersCommand = new DelegateCommand<object>(QueryFiltersAction)); }
        }

        public DelegateCommand<object> ApplyCommand
        {
            get { return _applyCommand ?? (_applyCommand = new DelegateCommand<object>(o => Apply())); }
        }

        public DelegateCommand<object> SyncCommand
        {
            get { return _syncCommand ?? (_syncCommand = new DelegateCommand<object>(o => SyncData())); }
        }

        public DelegateCommand<object> SaveCommand
        {
            get { return _saveCommand ?? (_saveCommand = new DelegateCommand<object>(SaveAction)); }
        }

        private void GetWorksheetsAction(object obj)
        {
            GetWorksheets(obj);
        }

        public void Renew_NewFilterModel()
        {
            NewFilter = new TableauFilter();
        }

        /// <summary>
        /// Loads the step's test plan, test case, filters job, mode and browser action; without a
        /// step (the filters window) the filters it was given stay.
        /// </summary>
        public void OnViewModelLoaded()
        {
            try
            {
                // The filters window has no step, so it returns here and keeps the filters passed
                // to the constructor.
                if (CurrentStep == null || CurrentStep.Parameters == null) return;
                Testplan = (TestPlan)CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan);
                Testcase = (ITestCaseModel)CurrentStep.Parameters.GetParameterValue(ConstantNames.TestCase);
                // The "as" cast yields null when the "Job" parameter is not a FiltersJob, and the
                // filters are then left alone.
                CurrentJob = CurrentStep.Parameters.GetParameterValue("Job") as FiltersJob;
                if (CurrentJob != null && CurrentJob.Data != null && CurrentJob.Data.Length > 0)
                {
                    // Data holds the UTF-8 JSON that SaveAction writes; FilterValueConverter is
                    // used when reading the filter values back.
                    var list = JsonConvert.DeserializeObject<List<TableauFilter>>(Encoding.UTF8.GetString(CurrentJob.Data), new Converter.FilterValueConverter());
                    // A JSON "null" deserializes to a null list, which becomes an empty
                    // collection.
                    FiltersCollection = new ObservableCollection<TableauFilter>(list ?? new List<TableauFilter>());
                }
                var readOnly = CurrentStep.Parameters.GetParameterValue("ReadOnly");
                // ReadOnly changes only when the step passes the flag; a value that is not a bool
                // throws and ends the load in the catch.
                if (readOnly != null)
                    ReadOnly = (bool)readOnly;
                GetBrowserInstance = (Action)CurrentStep.Parameters.GetParameterValue("GetBrowserInstance");
                if (Testcase is FunctionalTestCaseModel && functionalTC.WorksheetsCollection != null)
                    WorksheetsCollection = functionalTC.WorksheetsCollection;
            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed; properties set before the failing step keep
                // their new values.
                Logger4Net.WriteException(ex);
            }
        }

        public void RefreshModelLoaded()
        {
            // A refresh repeats the whole load, so job data and step parameters are read again.
            OnViewModelLoaded();
        }

        public void DisposeViewModel()
        {
        }

        /// <summary>
        /// Stores the filters, the selected worksheets and the update type in the step's job and
        /// raises the test case's save; without a job there is nothing to store.
        /// </summary>
        private void SaveAction(object obj)
        {
            try
            {
                // Without a job nothing is written and no save is raised.
                if (CurrentJob == null) return;
                // Filters are stored as UTF-8 JSON bytes, the form OnViewModelLoaded reads back.
                CurrentJob.Data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(FiltersCollection.ToList()));
                CurrentJob.CurrentWorksheet = CurrentWorksheet;
                CurrentJob.UpdateType = UpdateType;
                // The job is already updated at this point; only raising the save needs a test
                // case and a step.
                if (Testcase == null || CurrentStep == null) return;
                CommonEventArgs commonEventArgs = new CommonEventArgs();
                // The save event names the step by its text and carries the test case id in Plan.
                commonEventArgs.Name = CurrentStep.Text;
                commonEventArgs.Plan = Testcase.Id;
                EventsHandler.RaiseOnFTTestCaseSave(Testplan, commonEventArgs);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>Captures the selected worksheet's filters in the browser.</summary>
        private async Task<List<TableauFilter>> CaptureTableau_Filters()
        {
            // The field is reset before each capture so the result holds only this run's filters.
            filtersList = new List<TableauFilter>();
            // ExecuteCapture runs on a thread-pool thread and fills filtersList; the list is
            // returned only after it finishes.
            await Task.Run(() => ExecuteCapture());
            return filtersList;
        }

        /// <summary>Reads the filters of the report at ReportUrl on BIConnection.</summary>
        private async Task GetFilterCollection()
        {
            // A thin async wrapper, so callers await one call for the report's filters.
            await LoadTableauFilters();
        }

        /// <summary>Signs in to the test case's Tableau connection in an automated browser.</summary>
        private async Task<bool> Login()
        {
            // The browser size comes from the task's properties.
            GetTaskProperties properties = new GetTaskProperties();
            // Needs a functional test case, because functionalTC is null otherwise; the result is
            // whatever SSO_Login reports for that test case's key and connection.
            return await new TableauLoginJob().SSO_Login(functionalTC.UniqueKey, functionalTC.BIConnection, properties.BrowserWidth, properties.BrowserHeight);
        }

        /// <summary>Keeps the browser the page hands back, for the next read.</summary>
        private void PostMessage(CustomDelegateArgs args)
        {
            // Only a request named "browser" (in any letter case) that carries data is taken up;
            // every other message is ignored.
            if (args != null && args.Type == CustomEventArgType.Request && args.Data != null
                && "browser".Equals(args.Name, StringComparison.InvariantCultureIgnoreCase))
            {
                // Data that is not an EdgeBrowserControl sets BrowserControl to null through the
                // "as" cast.
                BrowserControl = args.Data as EdgeBrowserControl;
            }
        }
    }
}
