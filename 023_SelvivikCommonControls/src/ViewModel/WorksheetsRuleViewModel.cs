/*
 * Loads a stored metadata job's captured list of workbook items or views, refreshes that snapshot
 * on demand, and asserts a freshly fetched list against it. OnViewModelLoaded pulls the test case,
 * job, design mode and a browser callback out of CurrentStep's parameters, then decodes the job's
 * UTF-8 JSON Data into SourceCollection, picking the element type from the job's Type. The
 * benchmark and assert commands first check the connection session when running client-side with
 * the Selenium browser, may run the job's parent Get or Switch task, and then do their work on a
 * thread-pool task. Asserting compares item names between SourceCollection and the new data,
 * builds Missing, Added and Altered rules, and writes them and a Passed or Failed status back onto
 * CurrentJob. CurrentStep must be set before loading, because TestCase, CurrentJob and
 * GetBrowserInstance all come from its parameters.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Web;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Windows.Controls;
using Selvivik.Entities;
using Selvivik.ArchitectedInterfaces;
using System.Windows.Threading;
using Newtonsoft.Json;
using System.Text;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Common;
using System.Threading.Tasks;
using Selvivik.CommonControls.Model;

using PBIViz = Selvivik.Entities.VizObject;
using TabViz = Selvivik.Entities.BIModel;
using Selvivik.CommonControls.Model.Functional;
using Newtonsoft.Json.Linq;
using Selvivik.Common.Data;
using System.IO;

namespace Selvivik.CommonControls.ViewModel
{
    /// <summary>
    /// Presents one metadata job to the view; the two commands mutate both this view model and
    /// CurrentJob.
    /// </summary>
    public class WorksheetsRuleViewModel : ViewModelBase, IViewModel
    {
        public WorksheetsRuleViewModel() : base()
        {
            
        }
        /// <summary>
        /// Backing field for ReadOnly, which OnViewModelLoaded sets to true only when the step's
        /// design mode is Run.
        /// </summary>
        private bool _readOnly;
        public bool ReadOnly
        {
            get { return _readOnly; }
            set
            {
                _readOnly = value;
                OnPropertyChanged(() => ReadOnly);
            }
        }

        /// <summary>
        /// Backing field for CurrentStep; its Parameters bag is the only input OnViewModelLoaded
        /// reads.
        /// </summary>
        private ProgressBarItem _currentStep;
        public ProgressBarItem CurrentStep
        {
            get { return _currentStep; }
            set
            {
                _currentStep = value;
                OnPropertyChanged(() => CurrentStep);
            }
        }

        private string _message = string.Empty;
        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                OnPropertyChanged(() => Message);
            }
        }

        /// <summary>
        /// Created lazily on first read; the commands may later replace it with a parent task's
        /// BusyModel, so later indicator calls (including the finally blocks) then drive that
        /// task's indicator.
        /// </summary>
        private IsBusyModel _busyModel;
        public IsBusyModel BusyModel
        {
            get
            {
                if (_busyModel == null)
                {
                    _busyModel = new IsBusyModel();
                }
                return _busyModel;
            }
            set
            {
                _busyModel = value;
                OnPropertyChanged(() => BusyModel);
            }
        }

        /// <summary>
        /// Callback taken from the step parameter "GetBrowserInstance"; invoked before benchmarking
        /// or asserting when the client-side Selenium browser is in use, and skipped if null.
        /// </summary>
        Action GetBrowserInstance;
        /// <summary>
        /// Holds no resources of its own, so there is nothing to release here.
        /// </summary>
        public void DisposeViewModel()
        {
            
        }

        /// <summary>
        /// Any exception is logged and swallowed, and the finally block always clears the busy
        /// indicator, so a partial load can leave some properties unset.
        /// </summary>
        public void OnViewModelLoaded()
        {
            try
            {
                BusyModel.SetBusyIndicator(true, "Loading test plan...");
                // Without a step or parameters nothing is loaded and every property keeps its
                // previous value.
                if (CurrentStep != null && CurrentStep.Parameters != null)
                {
                    // The explicit cast throws if the stored value is some other type; that lands
                    // in the catch and stops the rest of the load.
                    TestCase = (ITestCaseModel)CurrentStep.Parameters.GetParameterValue(ConstantNames.TestCase);
                    object job = CurrentStep.Parameters.GetParameterValue("Job");
                    // The "as" cast leaves CurrentJob null for any other type, which skips all
                    // job-dependent loading below.
                    CurrentJob = job as MetaDataJob;

                    if (CurrentJob != null)
                    {
                        // The subscription is added on every load, including each
                        // RefreshModelLoaded call, and each one keeps SourceCollection in step
                        // with later changes to Data.
                        CurrentJob.PropertyChanged += CurrentJob_PropertyChanged;
                        // Null or empty Data leaves SourceCollection untouched, as does a Type
                        // other than Workbook or Views.
                        if (CurrentJob.Data != null && CurrentJob.Data.Length > 0)
                        {
                            if (CurrentJob.Type == DataOption.Workbook)
                            {
                                // Data is read as UTF-8 JSON text; Workbook jobs hold PBIViz items
                                // and Views jobs hold TabViz items, both stored as plain objects.
                                string s = Encoding.UTF8.GetString(CurrentJob.Data);
                                List<PBIViz> userGetResponse = JsonConvert.DeserializeObject<List<PBIViz>>(s);
                                SourceCollection = new ObservableCollection<object>(userGetResponse);
                            }
                            else if (CurrentJob.Type == DataOption.Views)
                            {
                                string s = Encoding.UTF8.GetString(CurrentJob.Data);
                                List<TabViz> userGetResponse = JsonConvert.DeserializeObject<List<TabViz>>(s);
                                SourceCollection = new ObservableCollection<object>(userGetResponse);
                            }
                        }
                        // A null rule list keeps the current RulesCollection rather than clearing
                        // it.
                        if (CurrentJob.MetaDataRules != null)
                        {
                            RulesCollection = CurrentJob.MetaDataRules;
                        }

                        // When no design mode is supplied, ReadOnly keeps its previous value.
                        object oDesignMode = CurrentStep.Parameters.GetParameterValue("DesignMode");
                        if (oDesignMode != null)
                        {
                            // Unboxing cast; the stored object must be a DesignViewMode or the
                            // catch block handles the failure.
                            DesignViewMode designMode = (DesignViewMode)oDesignMode;
                            ReadOnly = (designMode == DesignViewMode.Run);
                        }
                    }

                    GetBrowserInstance = (Action)CurrentStep.Parameters.GetParameterValue("GetBrowserInstance");
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Only a change to Data is handled; the payload is decoded with the same type choice as
        /// the initial load.
        /// </summary>
        private void CurrentJob_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Data")
            {
                // A null Data or unparseable JSON is swallowed here, leaving the previous
                // SourceCollection in place.
                try
                {
                    if (CurrentJob.Type == DataOption.Workbook)
                    {
                        string s = Encoding.UTF8.GetString(CurrentJob.Data);
                        List<PBIViz> userGetResponse = JsonConvert.DeserializeObject<List<PBIViz>>(s);
                        SourceCollection = new ObservableCollection<object>(userGetResponse);
                    }
                    else if (CurrentJob.Type == DataOption.Views)
                    {
                        string s = Encoding.UTF8.GetString(CurrentJob.Data);
                        List<TabViz> userGetResponse = JsonConvert.DeserializeObject<List<TabViz>>(s);
                        SourceCollection = new ObservableCollection<object>(userGetResponse);
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        

        /// <summary>
        /// Reruns the full load, rereading every parameter from CurrentStep.
        /// </summary>
        public void RefreshModelLoaded()
        {
            OnViewModelLoaded();
        }
        /// <summary>
        /// Backing field for CurrentJob, the job whose Data, rules and status this view model reads
        /// and writes.
        /// </summary>
        private MetaDataJob _currentJob;
        public MetaDataJob CurrentJob
        {
            get { return _currentJob; }
            set
            {
                _currentJob = value;
                OnPropertyChanged(() => CurrentJob);
            }
        }

        /// <summary>
        /// Decodes a UTF-8 JSON byte array into a PBIViz list; null JSON text yields a null list.
        /// </summary>
        private List<PBIViz> ByteArrayToObject(byte[] arrBytes)
        {
            string json = Encoding.UTF8.GetString(arrBytes);
            return JsonConvert.DeserializeObject<List<PBIViz>>(json);
        }
        /// <summary>
        /// Set from the step parameters; the commands cast it to FunctionalTestCaseModel to reach
        /// the connection and task list.
        /// </summary>
        public Selvivik.ArchitectedInterfaces.ITestCaseModel TestCase { get; set; }

        /// <summary>
        /// Created lazily as an empty collection; items are stored as plain objects, so the assert
        /// methods round-trip it through JSON to get a typed list.
        /// </summary>
        private ObservableCollection<object> _sourceCollection;
        public ObservableCollection<object> SourceCollection
        {
            get
            {
                if (_sourceCollection == null)
                {
                    _sourceCollection = new ObservableCollection<object>();
                }
                return _sourceCollection;
            }
            set
            {
                _sourceCollection = value;
                OnPropertyChanged(() => SourceCollection);
            }

        }

        /// <summary>
        /// Created lazily; replaced by a new three-rule collection on each successful assert.
        /// </summary>
        private ObservableCollection<IRule> _rulesCollection;
        public ObservableCollection<IRule> RulesCollection
        {
            get
            {
                if (_rulesCollection == null)
                {
                    _rulesCollection = new ObservableCollection<IRule>();
                }
                return _rulesCollection;
            }
            set
            {
                _rulesCollection = value;
                OnPropertyChanged(() => RulesCollection);
            }

        }

        /// <summary>
        /// Created on first access and then reused for every binding.
        /// </summary>
        private DelegateCommand _benchmarkDataCommand;
        public DelegateCommand BenchmarkDataCommand
        {
            get
            {
                if (_benchmarkDataCommand == null)
                {
                    _benchmarkDataCommand = new DelegateCommand(BenchmarkDataAction);
                }
                return _benchmarkDataCommand;
            }
        }

        /// <summary>
        /// Async void command handler, so every failure must be caught here: the exception is
        /// logged and the job is marked Error with the exception message as its run log.
        /// </summary>
        private async void BenchmarkDataAction(object obj)
        {
            try
            {
                FunctionalTestCaseModel functionalTC = TestCase as FunctionalTestCaseModel;
                // The session check and browser callback happen only on a client (IsServer false)
                // using the Selenium browser; server runs and other browsers go straight to the
                // benchmark.
                if (!GlobalSharedData.Instance.IsServer && ((functionalTC.BIConnection.SelectedBrowser == Common.Browser.SeleniumBrowser)))
                {
                    BIModelCollection collection = TreeModelData.Instance.GetUserCollection(functionalTC.BIConnection.Mapping);
                    // If no entry matches the connection's namespace, model is null and the next
                    // line throws, which marks the job Error through the catch.
                    TabViz model = collection.Where(r => r.Bi_namespace == functionalTC.BIConnection.Bi_namespace).FirstOrDefault();
                    bool sessionValid = await BIOperationsManager.Instance.CheckConnectionSession(model.BI_Type.softwareType, new List<BIModel> { model }, 0);
                    if (!sessionValid)
                    {
                        // An invalid session returns without benchmarking; the finally block still
                        // clears the busy indicator.
                        return;
                    }
                    if (GetBrowserInstance != null)
                    {
                        GetBrowserInstance.Invoke();
                    }
                }
                // The benchmark runs on a thread-pool thread, so Message and SourceCollection are
                // assigned from that thread.
                await Task.Run(async () =>
                {
                    Message = string.Empty;
                    if (CurrentJob.Type == DataOption.Workbook)
                    {
                        if (CurrentJob.ParentTask != null)
                        {
                            string errorString = "";
                            // The parent task is looked up in the test case's selected tasks by
                            // Id, and only Get or Switch tasks are run; any other type leaves
                            // errorString empty and the benchmark continues.
                            if (CurrentJob.ParentTask != null && !string.IsNullOrEmpty(CurrentJob.ParentTask.Id))
                            {
                                var task = functionalTC.SelectedTasksCollection.Where(t => t.Id == CurrentJob.ParentTask.Id).FirstOrDefault();
                                // If no selected task has that Id, task is null and this check
                                // throws, marking the job Error.
                                if (task.Type == FunctionalTaskType.Get)
                                {
                                    // The view shows the parent task's own busy indicator while
                                    // its mandatory steps run.
                                    BusyModel = (task as GetTaskModel).BusyModel;
                                    errorString = await task.Execute_Mandatory(false, true);
                                }
                                else if (task.Type == FunctionalTaskType.Switch)
                                {
                                    BusyModel = (task as SwitchTaskModel).BusyModel;
                                    errorString = await task.Execute_Mandatory(false, true);
                                }
                            }

                            // A non-empty error string from the parent task stops before
                            // Benchmark, so the job's stored data stays as it was.
                            if (!string.IsNullOrEmpty(errorString))
                            {
                                BusyModel.SetBusyIndicator(false);
                                return;
                            }
                        }
                        // The refreshed snapshot is read back from CurrentJob.Data once Benchmark
                        // completes and replaces SourceCollection.
                        await CurrentJob.Benchmark(TestCase);
                        string rulejson = Encoding.UTF8.GetString(CurrentJob.Data);
                        List<PBIViz> prev_data = JsonConvert.DeserializeObject<List<PBIViz>>(rulejson);
                        SourceCollection = new ObservableCollection<object>(prev_data);
                    }
                    else if (CurrentJob.Type == DataOption.Views)
                    {
                        // Views jobs have no parent-task step; they benchmark and reload
                        // immediately.
                        await CurrentJob.Benchmark(TestCase);
                        string rulejson = Encoding.UTF8.GetString(CurrentJob.Data);
                        List<TabViz> prev_data = JsonConvert.DeserializeObject<List<TabViz>>(rulejson);
                        SourceCollection = new ObservableCollection<object>(prev_data);
                    }
                });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                CurrentJob.Status = ArchitectedInterfaces.RunStatus.Error;
                CurrentJob.RunLog = ex.Message;
            }
            finally
            {
                BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Fetches the worksheet list for the parent task's path through TableauDataService and
        /// returns an empty list on any failure.
        /// </summary>
        private List<PBIViz> DownloadWorkSheets()
        {
            List<PBIViz> retvalue = new List<PBIViz>();
            try
            {
                FunctionalTestCaseModel functionalTC = TestCase as FunctionalTestCaseModel;
                int timeSeconds = 0;
                // A missing or non-numeric "SeleniumBrowserTimeOut" setting leaves the timeout at
                // 0 when parsing fails; a missing key throws before parsing and is caught below.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out timeSeconds);

                BrowserProperties browser = new BrowserProperties(functionalTC.UniqueKey, functionalTC.BIConnection.SelectedBrowser,
                                                                timeSeconds, functionalTC.BIConnection.Mapping);

                TableauDataService tableauService = new TableauDataService();

                // The content URL is set on the object returned by Clone, using the parent task's
                // object path.
                TabViz context = (TabViz)functionalTC.BIConnection.Clone();

                TableauObject tabObj = (TableauObject)functionalTC.BiObject;
                
                context.tableau_content_url = CurrentJob.ParentTask.BiObject.Path;

                object worksheets = tableauService.GetWorkSheetsFromViz(context, browser);
                if (worksheets != null)
                {
                    // The service result is treated as a dictionary; any other type makes the "as"
                    // cast null and the next line throws into the outer catch.
                    Dictionary<string, object> worksheetsList = worksheets as Dictionary<string, object>;
                    if (worksheetsList.ContainsKey("WorkSheetsList"))
                    {
                        // Parse errors in the worksheet JSON are ignored, so the method can still
                        // return an empty list while reporting an "Error" entry.
                        try
                        {
                            List<PBIViz> wsvizlst = JsonConvert.DeserializeObject<List<PBIViz>>(worksheetsList["WorkSheetsList"].ToString());
                            if (wsvizlst != null)
                            {
                                retvalue.AddRange(wsvizlst);
                            }
                        }
                        catch { }
                    }
                    // "WorkSheetsList" and "Error" are checked independently, so a result can both
                    // return items and set Message.
                    if (worksheetsList.ContainsKey("Error"))
                    {

                        Message = worksheetsList["Error"].ToString();
                    }
                }
            }
            catch (Exception ex)
            {

                Logger4Net.Write(LogLevel.Error, "Error Occured while Updating Worksheets List.");
                Logger4Net.WriteException(ex);
            }
            return retvalue;
        }
        /// <summary>
        /// Fetches the current views of the test case's workbook, returning an empty list if the
        /// session is invalid or anything fails.
        /// </summary>
        private async Task<List<TabViz>> DownloadViews()
        {
            List<TabViz> retvalue = new List<TabViz>();
            try
            {
                FunctionalTestCaseModel functionalTC = TestCase as FunctionalTestCaseModel;
                BIModelCollection collection = TreeModelData.Instance.GetUserCollection(functionalTC.BIConnection.Mapping);
                TabViz model = collection.Where(r => r.Bi_namespace == functionalTC.BIConnection.Bi_namespace).FirstOrDefault();
                TableauObject _biObject = (TableauObject)functionalTC.BiObject;
                // The content URL is written onto the matched collection entry itself before the
                // session check uses it.
                model.tableau_content_url = _biObject.Path;
                bool sessionValid = await BIOperationsManager.Instance.CheckConnectionSession(functionalTC.BIConnection.BI_Type.softwareType, new List<BIModel> { model }, 0);
                if (!sessionValid)
                {
                    return retvalue;
                }
                // The views request runs on a thread-pool thread using the Tableau object's site
                // and workbook ids.
                var result = await Task.Run(() => {
                    TableauServiceContext serviceContext = TableauServiceContext.Instance;
                    return serviceContext.GetWorkbookViews(model, _biObject.SiteId, _biObject.WorkBookId);
                });
                // retvalue is replaced only after the request succeeds, so an exception still
                // returns the empty list.
                retvalue = result;
            }
            catch (Exception ex)
            {
                Logger4Net.Write(LogLevel.Error, "Error Occured while Updating Views List.");
                Logger4Net.WriteException(ex);
            }
            return retvalue;
        }
        private DelegateCommand _assertDataCommand;
        public DelegateCommand AssertDataCommand
        {
            get
            {
                if (_assertDataCommand == null)
                {
                    _assertDataCommand = new DelegateCommand(AssertDataAction);
                }
                return _assertDataCommand;
            }
        }

        /// <summary>
        /// Async void command handler; failures are logged, and the finally block always clears the
        /// busy indicator.
        /// </summary>
        private async void AssertDataAction(object obj)
        {
            try
            {
                BusyModel.SetBusyIndicator(true, "Loading ...");
                // Without a job or stored data there is no baseline to compare against, so an
                // alert is shown and nothing is asserted.
                if (CurrentJob == null || CurrentJob.Data == null)
                {

                    Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters
                    {
                        Content = new TextBlock { Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1074").ToString(), MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    return;
                }
                Message = string.Empty;
                BusyModel.SetBusyIndicator(true, "Asserting ..."+CurrentJob.Type.ToString());
                // The test case is read from the step parameter "TestCase" here rather than from
                // the TestCase property.
                FunctionalTestCaseModel functionalTC = (FunctionalTestCaseModel)CurrentStep.Parameters.GetParameterValue("TestCase");
                if (!GlobalSharedData.Instance.IsServer && ((functionalTC.BIConnection.SelectedBrowser == Common.Browser.SeleniumBrowser)))
                {
                    BIModelCollection collection = TreeModelData.Instance.GetUserCollection(functionalTC.BIConnection.Mapping);
                    TabViz model = collection.Where(r => r.Bi_namespace == functionalTC.BIConnection.Bi_namespace).FirstOrDefault();
                    bool sessionValid = await BIOperationsManager.Instance.CheckConnectionSession(model.BI_Type.softwareType, new List<BIModel> { model }, 0);
                    if (!sessionValid)
                    {
                        return;
                    }
                    if (GetBrowserInstance != null)
                    {
                        GetBrowserInstance.Invoke();
                    }
                }
                // As in benchmarking, a Workbook job first runs its parent Get or Switch task, and
                // a non-empty error string from it skips the assert.
                await Task.Run(async () =>
                {
                    if (CurrentJob.Type == DataOption.Workbook)
                    {
                        if (CurrentJob.ParentTask != null)
                        {
                            string errorString = "";
                            if (CurrentJob.ParentTask != null && !string.IsNullOrEmpty(CurrentJob.ParentTask.Id))
                            {
                                var task = functionalTC.SelectedTasksCollection.Where(t => t.Id == CurrentJob.ParentTask.Id).FirstOrDefault();
                                BusyModel.SetBusyIndicator(true, "Executing Mandatory...");
                                if (task.Type == FunctionalTaskType.Get)
                                {
                                    BusyModel = (task as GetTaskModel).BusyModel;
                                    errorString = await task.Execute_Mandatory(false, true);
                                }
                                else if (task.Type == FunctionalTaskType.Switch)
                                {
                                    BusyModel = (task as SwitchTaskModel).BusyModel;
                                    errorString = await task.Execute_Mandatory(false, true);
                                }
                            }

                            if (!string.IsNullOrEmpty(errorString))
                            {
                                BusyModel.SetBusyIndicator(false);
                                return;
                            }
                        }
                        // Workbook assertion fetches new data through CurrentJob.GetData.
                        await AssertWorkSheets();
                    }
                    else if (CurrentJob.Type == DataOption.Views)
                    {
                        // Views assertion downloads the workbook views directly.
                        await AssertViews();
                    }
                });
            }
            catch (Exception ex)
            {
                Logger4Net.Write(LogLevel.Error, "Error Occured while Asserting.");
                Logger4Net.WriteException(ex);
            }
            finally
            {
                BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Compares names in the stored snapshot with the job's current data, then stores Missing,
        /// Added and Altered rules and a status on CurrentJob. Errors are logged and leave the
        /// job's rules and status unchanged.
        /// </summary>
        private async Task AssertWorkSheets()
        {
            try
            {
                List<PBIViz> prev_data = new List<PBIViz>();
                // Round-tripping SourceCollection through JSON turns its untyped items into PBIViz
                // objects.
                var rulejson = JsonConvert.SerializeObject(SourceCollection);
                prev_data = JsonConvert.DeserializeObject<List<PBIViz>>(rulejson);

                // The result must be a List of PBIViz; any other type throws on this cast and ends
                // in the catch.
                List<PBIViz> new_data = (List<PBIViz>)await CurrentJob.GetData(TestCase);
                // set1 holds names from the new data and set2 holds names from the stored
                // snapshot; the rule lists below are built from these two.
                List<string> set1 = new_data.Select(s => s.Name).ToList();
                List<string> set2 = prev_data.Select(s => s.Name).ToList();

                HashSet<string> Set1 = new HashSet<string>(prev_data.Select(s => s.Name));
                var diff1 = new_data.Where(m => !Set1.Contains(m.Name)).ToList();

                HashSet<string> Set2 = new HashSet<string>(new_data.Select(s => s.Name));
                var diff2 = prev_data.Where(m => !Set2.Contains(m.Name)).ToList();

                HashSet<string> Set3 = new HashSet<string>(new_data.Select(s => s.Name));
                var diff3 = prev_data.Where(m => Set3.Contains(m.Name)).ToList();

                ObservableCollection<IRule> rules = new ObservableCollection<IRule>();
                // Each rule gets a name "ListRule_" plus a random number from 1 to 998, since the
                // upper bound of Next is exclusive.
                rules.Add(new ListRuleModel() { Name = string.Format("ListRule_{0}", new Random().Next(1, 999)), Condition = ListRuleCondition.Missing });
                rules.Add(new ListRuleModel() { Name = string.Format("ListRule_{0}", new Random().Next(1, 999)), Condition = ListRuleCondition.Added });
                rules.Add(new ListRuleModel() { Name = string.Format("ListRule_{0}", new Random().Next(1, 999)), Condition = ListRuleCondition.Altered });
                RulesCollection = rules;
                int missingCount = 0;
                int addedCount = 0;
                // Each list is computed with Except or Intersect, which return distinct names, so
                // a duplicated name counts once.
                foreach (ListRuleModel listModel in RulesCollection)
                {
                    if (listModel.Condition == ListRuleCondition.Missing)
                    {
                        // Example: stored names {A, B} and new names {B, C} give [C] here, [A] for
                        // Added and [B] for Altered.
                        var missingList = set1.Except(set2).ToList();
                        missingCount = missingList.Count();
                        listModel.RuleResult = new ObservableCollection<string>(missingList);
                    }
                    else if (listModel.Condition == ListRuleCondition.Added)
                    {
                        var addedList = set2.Except(set1).ToList();
                        addedCount = addedList.Count();
                        listModel.RuleResult = new ObservableCollection<string>(addedList);
                    }
                    else if (listModel.Condition == ListRuleCondition.Altered)
                    {
                        var alteredList = set2.Intersect(set1).ToList();
                        listModel.RuleResult = new ObservableCollection<string>(alteredList);
                    }

                }
                // The new rules replace the job's rules before the status is decided.
                CurrentJob.MetaDataRules = RulesCollection;
                // Only Missing and Added affect the outcome; with {A, B} against {B, C} both
                // counts are 1, so the job is Failed, and Altered names never fail it.
                if (missingCount == 0 && addedCount == 0)
                {
                    CurrentJob.Status = ArchitectedInterfaces.RunStatus.Passed;
                }
                else
                {
                    CurrentJob.Status = ArchitectedInterfaces.RunStatus.Failed;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.Write(LogLevel.Error, "Error Occured while Asserting.");
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Same name comparison as AssertWorkSheets, but the new list comes from DownloadViews and
        /// the snapshot is typed as TabViz.
        /// </summary>
        private async Task AssertViews()
        {
            try
            {
                FunctionalTestCaseModel functionalTC = TestCase as FunctionalTestCaseModel;
                TableauObject _biObject = (TableauObject)functionalTC.BiObject;
                // DownloadViews returns an empty list on an invalid session or failure; then every
                // stored name lands in Added and the job is Failed unless the snapshot is also
                // empty.
                List<TabViz> new_data = await DownloadViews();
                List<TabViz> prev_data = new List<TabViz>();
                var rulejson = JsonConvert.SerializeObject(SourceCollection);
                // JSON round-trip of SourceCollection yields typed TabViz items for the name
                // comparison.
                prev_data = JsonConvert.DeserializeObject<List<TabViz>>(rulejson);

                List<string> set1 = new_data.Select(s => s.Name).ToList();
                List<string> set2 = prev_data.Select(s => s.Name).ToList();

                HashSet<string> Set1 = new HashSet<string>(prev_data.Select(s => s.Name));
                var diff1 = new_data.Where(m => !Set1.Contains(m.Name)).ToList();

                HashSet<string> Set2 = new HashSet<string>(new_data.Select(s => s.Name));
                var diff2 = prev_data.Where(m => !Set2.Contains(m.Name)).ToList();

                HashSet<string> Set3 = new HashSet<string>(new_data.Select(s => s.Name));
                var diff3 = prev_data.Where(m => Set3.Contains(m.Name)).ToList();

                ObservableCollection<IRule> rules = new ObservableCollection<IRule>();
                rules.Add(new ListRuleModel() { Name = string.Format("ListRule_{0}", new Random().Next(1, 999)), Condition = ListRuleCondition.Missing });
                rules.Add(new ListRuleModel() { Name = string.Format("ListRule_{0}", new Random().Next(1, 999)), Condition = ListRuleCondition.Added });
                rules.Add(new ListRuleModel() { Name = string.Format("ListRule_{0}", new Random().Next(1, 999)), Condition = ListRuleCondition.Altered });
                RulesCollection = rules;
                int missingCount = 0;
                int addedCount = 0;
                // With stored {X} and new {X, Y}: Missing gets [Y], Added gets nothing, Altered
                // gets [X], and the status is Failed.
                foreach (ListRuleModel listModel in RulesCollection)
                {
                    if (listModel.Condition == ListRuleCondition.Missing)
                    {
                        var missingList = set1.Except(set2).ToList();
                        listModel.RuleResult = new ObservableCollection<string>(missingList);
                        missingCount = missingList.Count();
                    }
                    else if (listModel.Condition == ListRuleCondition.Added)
                    {
                        var addedList = set2.Except(set1).ToList();
                        listModel.RuleResult = new ObservableCollection<string>(addedList);
                        addedCount = addedList.Count();
                    }
                    else if (listModel.Condition == ListRuleCondition.Altered)
                    {
                        var alteredList = set2.Intersect(set1).ToList();
                        listModel.RuleResult = new ObservableCollection<string>(alteredList);
                    }

                }
                // Rules are stored on the job first, then the status follows from the Missing and
                // Added counts alone.
                CurrentJob.MetaDataRules = RulesCollection;
                if (missingCount == 0 && addedCount == 0)
                {
                    CurrentJob.Status = ArchitectedInterfaces.RunStatus.Passed;
                }
                else
                {
                    CurrentJob.Status = ArchitectedInterfaces.RunStatus.Failed;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.Write(LogLevel.Error, "Error Occured while Asserting.");
                Logger4Net.WriteException(ex);
            }
        }
    }
}
