/*
 * Shows and checks the list of worksheet columns for a data job inside a test step. On load, it
 * reads the test case, the job and the design mode from the step's parameters, then shows the
 * job's stored columns and rules. The benchmark command may first confirm a browser session and
 * run the parent Get or Switch task's mandatory part; the job then captures a fresh column list
 * that replaces the shown one. The assert command does the same preparation, fetches the current
 * columns and compares them with the shown list by name and table name. It stores three list rules
 * and a Passed or Failed status on the job. Both commands read the job that loading set, so
 * OnViewModelLoaded must run after CurrentStep and its Parameters are assigned.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Functional;
using Selvivik.Data;
using Selvivik.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Telerik.Windows;
using Telerik.Windows.Controls;
using static Selvivik.Common.Logging.Logger4Net;

namespace Selvivik.CommonControls.ViewModel
{
    /// <summary>
    /// Serves as a view's data context; each setter that calls OnPropertyChanged lets bound
    /// controls refresh when a command or a reload replaces a collection, the busy model or the
    /// read-only flag.
    /// </summary>
    public class WorksheetColumnsViewModel : ViewModelBase, IViewModel
    {
        public WorksheetColumnsViewModel()
        {
        }

        public ProgressBarItem CurrentStep
        {
            get
            {
                return _currentStep;
            }
            set
            {
                _currentStep = value;
                OnPropertyChanged(() => CurrentStep);
            }
        }

        public string Message
        {
            get
            {
                // A null backing value is turned into an empty string, so bindings never receive
                // null.
                if (string.IsNullOrEmpty(_message))
                {
                    _message = string.Empty;
                }
                return _message;
            }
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
                // Created lazily; the commands may later swap in a task's own busy model, after
                // which every indicator call here drives that task's indicator.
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

        public ITestCaseModel TestCase
        {
            get;
            set;
        }

        public DataColumnJob CurrentJob
        {
            get;
            set;
        }

        public bool ReadOnly
        {
            get
            {
                return _readOnly;
            }
            set
            {
                _readOnly = value;
                OnPropertyChanged(() => ReadOnly);
            }
        }

        public ObservableCollection<TableauDataColumn> ColumnsCollection
        {
            get
            {
                // Starts as an empty collection, so bindings and the assert comparison have
                // something to enumerate before any job data is loaded.
                if (_columnsCollection == null)
                {
                    _columnsCollection = new ObservableCollection<TableauDataColumn>();
                }
                return _columnsCollection;
            }
            set
            {
                _columnsCollection = value;
                OnPropertyChanged(() => ColumnsCollection);
            }
        }

        public ObservableCollection<IRule> RulesCollection
        {
            get
            {
                // On first read, three result-less rules are built in the order AreSame,
                // MissingInList, NewInList, the same order AssertDataAction uses. Each name ends
                // in a random number from 1 to 998, because Next excludes its upper bound.
                if (_rulesCollection == null)
                {
                    _rulesCollection = new ObservableCollection<IRule>();
                    ListRuleModel rule_cols = new ListRuleModel();
                    rule_cols.Name = string.Format("ListRule_{0}", new System.Random().Next(1, 999));
                    rule_cols.Condition = ListRuleCondition.AreSame;
                    _rulesCollection.Add(rule_cols);

                    ListRuleModel rule_missing_cols = new ListRuleModel();
                    rule_missing_cols.Name = string.Format("ListRule_{0}", new System.Random().Next(1, 999));
                    rule_missing_cols.Condition = ListRuleCondition.MissingInList;
                    _rulesCollection.Add(rule_missing_cols);

                    ListRuleModel rule_new_cols = new ListRuleModel();
                    rule_new_cols.Name = string.Format("ListRule_{0}", new System.Random().Next(1, 999));
                    rule_new_cols.Condition = ListRuleCondition.NewInList;
                    _rulesCollection.Add(rule_new_cols);
                }
                return _rulesCollection;
            }
            set
            {
                _rulesCollection = value;
                OnPropertyChanged(() => RulesCollection);
            }
        }

        public DelegateCommand BenchmarkDataCommand
        {
            get
            {
                // Built once on first access, so every binding shares the same command instance;
                // CanExecute is not supplied.
                if (_benchmarkDataCommand == null)
                {
                    this._benchmarkDataCommand = new DelegateCommand(BenchmarkDataAction);
                }
                return _benchmarkDataCommand;
            }
        }

        public DelegateCommand AssertDataCommand
        {
            get
            {
                if (_assertDataCommand == null)
                {
                    this._assertDataCommand = new DelegateCommand(AssertDataAction);
                }
                return _assertDataCommand;
            }
        }

        public void DisposeViewModel()
        {
        }

        public void OnViewModelLoaded()
        {
            try
            {
                // The indicator is raised before the early return below; the finally block lowers
                // it on every path, including that return and any caught exception.
                BusyModel.SetBusyIndicator(true, "Loading test plan...");

                if (CurrentStep == null || CurrentStep.Parameters == null)
                {
                    return;
                }

                // A parameter of another type throws InvalidCastException. It is logged by the
                // catch, and all later loading steps are skipped.
                TestCase = (ITestCaseModel)CurrentStep.Parameters.GetParameterValue(ConstantNames.TestCase);

                // Using as rather than a cast leaves CurrentJob null when the Job parameter is
                // absent or of another type, so column loading is simply skipped.
                object currentJob = CurrentStep.Parameters.GetParameterValue("Job");
                CurrentJob = currentJob as DataColumnJob;
                if (CurrentJob != null)
                {
                    // Only non-empty job data replaces the shown columns. The bytes are a UTF-8
                    // JSON array of columns, the same format AssertDataAction writes to RunData.
                    // With no data, the previous ColumnsCollection stays.
                    if (CurrentJob.Data != null && CurrentJob.Data.Length > 0)
                    {
                        SetDataRequestType();

                        string jsonData = Encoding.UTF8.GetString(CurrentJob.Data);
                        List<TableauDataColumn> listData = JsonConvert.DeserializeObject<List<TableauDataColumn>>(jsonData.ToString());
                        ColumnsCollection = new ObservableCollection<TableauDataColumn>(listData);

                        // Rules saved by an earlier assert replace the defaults. If the job has
                        // none, whatever RulesCollection already holds is kept.
                        if (CurrentJob.MetaDataRules != null)
                        {
                            RulesCollection = CurrentJob.MetaDataRules;
                        }
                    }
                }

                object obj = CurrentStep.Parameters.GetParameterValue("DesignMode");
                if (obj != null)
                {
                    // The parameter is unboxed to the enum, and ReadOnly becomes true only for
                    // DesignViewMode.ReadOnly. An absent parameter leaves ReadOnly as it was.
                    DesignViewMode mode = (DesignViewMode)obj;
                    ReadOnly = mode == DesignViewMode.ReadOnly;
                }

                // A missing parameter gives a null delegate; both commands check for null before
                // calling it.
                GetBrowserInstance = (Action)CurrentStep.Parameters.GetParameterValue("GetBrowserInstance");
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
        /// Copies DataRequestType from the parent task's properties onto the job. Only Get and
        /// Switch tasks are handled; any other task type leaves the job's value unchanged.
        /// </summary>
        private void SetDataRequestType()
        {
            if (CurrentJob != null && CurrentJob.ParentTask != null)
            {
                if (CurrentJob.ParentTask.Type == FunctionalTaskType.Get)
                {
                    var model = CurrentJob.ParentTask as GetTaskModel;
                    CurrentJob.DataRequestType = model.Properties.DataRequestType;
                }
                else if (CurrentJob.ParentTask.Type == FunctionalTaskType.Switch)
                {
                    var model = CurrentJob.ParentTask as SwitchTaskModel;
                    CurrentJob.DataRequestType = model.Properties.DataRequestType;
                }
            }
        }

        public void RefreshModelLoaded()
        {
            // Reloading re-reads every parameter, so columns and rules come back from the job's
            // current Data and MetaDataRules.
            OnViewModelLoaded();
        }

        /// <summary>
        /// Runs from BenchmarkDataCommand. Because it is async void, the try block is where all its
        /// failures end up, including those from the awaited background work.
        /// </summary>
        private async void BenchmarkDataAction(object obj)
        {
            try
            {
                Message = string.Empty;
                string return_Mesage = "";
                var functionalTC = (FunctionalTestCaseModel)CurrentStep.Parameters.GetParameterValue("TestCase");

                // The session check happens only on a client (IsServer false) when the test case's
                // browser is POWERBI. An inactive session returns early with no change to columns
                // or job; the finally block still lowers the indicator.
                if (!GlobalSharedData.Instance.IsServer && functionalTC.BIConnection.SelectedBrowser == Common.Browser.POWERBI)
                {
                    var userCollection = TreeModelData.Instance.GetUserCollection(functionalTC.BIConnection.Mapping);
                    // The first user connection whose Bi_namespace matches the test case's
                    // connection is the one whose session is checked.
                    var BIConnection = userCollection.Where(r => r.Bi_namespace == functionalTC.BIConnection.Bi_namespace).FirstOrDefault();

                    bool IsSessionActive = await BIOperationsManager.Instance.CheckConnectionSession(BIConnection.BI_Type.softwareType, new List<BIModel>() { BIConnection });
                    if (!IsSessionActive)
                    {
                        return;
                    }
                    if (GetBrowserInstance != null)
                    {
                        GetBrowserInstance();
                    }
                }

                // Awaiting the background work lets its exceptions reach the catch below, and the
                // finally block runs only after it has finished.
                await Task.Run(async () =>
                {
                    if (CurrentJob.ParentTask != null &&
                        !string.IsNullOrEmpty(CurrentJob.ParentTask.Id))
                    {
                        // The parent task is looked up by Id among the test case's selected tasks,
                        // and its mandatory part runs before the benchmark.
                        IFunctionalTask functionalTask = functionalTC.SelectedTasksCollection.Where(t => t.Id == CurrentJob.ParentTask.Id).FirstOrDefault();
                        if (functionalTask.Type == FunctionalTaskType.Get)
                        {
                            // Swapping in the task's busy model means this task's indicator shows
                            // progress, and the finally block lowers it.
                            BusyModel = ((GetTaskModel)functionalTask).BusyModel;
                            return_Mesage = await functionalTask.Execute_Mandatory(false);
                        }
                        else if (functionalTask.Type == FunctionalTaskType.Switch)
                        {
                            BusyModel = ((SwitchTaskModel)functionalTask).BusyModel;
                            return_Mesage = await functionalTask.Execute_Mandatory(false);
                        }
                    }
                    // An empty message means either the mandatory part returned nothing or there
                    // was no parent task. Any non-empty message stops the benchmark, and the
                    // columns stay as they are.
                    if (string.IsNullOrEmpty(return_Mesage))
                    {
                        BusyModel.SetBusyIndicator(true, "Loading Benchmark Data...");

                        // The flag is cleared before Benchmark runs. Benchmark refreshes
                        // CurrentJob.Data, which is then decoded the same way OnViewModelLoaded
                        // decodes it.
                        CurrentJob.Use_DataAssertion_WorksheetColumns = false;
                        await CurrentJob.Benchmark(TestCase);

                        string jsonData = Encoding.UTF8.GetString(CurrentJob.Data);
                        List<TableauDataColumn> listData = JsonConvert.DeserializeObject<List<TableauDataColumn>>(jsonData.ToString());
                        ColumnsCollection = new ObservableCollection<TableauDataColumn>(listData);
                    }
                    else
                    {
                        BusyModel.SetBusyIndicator(false);
                    }
                });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                // A failed benchmark marks the job NoData and keeps the exception text as its run
                // log.
                CurrentJob.Status = ArchitectedInterfaces.RunStatus.NoData;
                CurrentJob.RunLog = ex.Message;
            }
            finally
            {
                BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Runs from AssertDataCommand. It fetches the current columns, stores them as RunData,
        /// compares them with the benchmark list in ColumnsCollection, and records the rules and a
        /// pass/fail status on the job.
        /// </summary>
        private async void AssertDataAction(object obj)
        {
            try
            {
                var functionalTC = (FunctionalTestCaseModel)CurrentStep.Parameters.GetParameterValue("TestCase");

                if (!GlobalSharedData.Instance.IsServer && functionalTC.BIConnection.SelectedBrowser == Common.Browser.POWERBI)
                {
                    var userCollection = TreeModelData.Instance.GetUserCollection(functionalTC.BIConnection.Mapping);
                    var BIConnection = userCollection.Where(r => r.Bi_namespace == functionalTC.BIConnection.Bi_namespace).FirstOrDefault();

                    bool IsSessionActive = await BIOperationsManager.Instance.CheckConnectionSession(BIConnection.BI_Type.softwareType, new List<BIModel>() { BIConnection });
                    if (!IsSessionActive)
                    {
                        return;
                    }
                    if (GetBrowserInstance != null)
                    {
                        GetBrowserInstance();
                    }
                }

                await Task.Run(async () =>
                {
                    BusyModel.SetBusyIndicator(true, "Loading ...");

                    // Without benchmark data there is nothing to compare. The alert is shown
                    // through the application dispatcher because this code runs inside Task.Run,
                    // and the message text comes from the shared error-code collection.
                    if (CurrentJob == null || CurrentJob.Data == null)
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            RadWindow.Alert(
                                new DialogParameters
                                {
                                    Content = new System.Windows.Controls.TextBlock
                                    {
                                        MaxWidth = 350.0d,
                                        TextWrapping = System.Windows.TextWrapping.Wrap,
                                        Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1074").ToString()
                                    },
                                    Header = "Alert",
                                    Owner = System.Windows.Application.Current.MainWindow
                                }));
                        return;
                    }

                    Message = string.Empty;
                    string return_Mesage = "";

                    if (CurrentJob.ParentTask != null &&
                        CurrentJob.ParentTask != null &&
                        !string.IsNullOrEmpty(CurrentJob.ParentTask.Id))
                    {
                        IFunctionalTask functionalTask = functionalTC.SelectedTasksCollection.Where(t => t.Id == CurrentJob.ParentTask.Id).FirstOrDefault();
                        // This text only shows if the task is neither Get nor Switch; otherwise
                        // the BusyModel is replaced on the next line.
                        BusyModel.SetBusyIndicator(true, "Executing Mandatory...");
                        if (functionalTask.Type == FunctionalTaskType.Get)
                        {
                            BusyModel = ((GetTaskModel)functionalTask).BusyModel;
                            return_Mesage = await functionalTask.Execute_Mandatory(false);
                        }
                        else if (functionalTask.Type == FunctionalTaskType.Switch)
                        {
                            BusyModel = ((SwitchTaskModel)functionalTask).BusyModel;
                            return_Mesage = await functionalTask.Execute_Mandatory(false);
                        }
                    }
                    if (string.IsNullOrEmpty(return_Mesage))
                    {
                        BusyModel.SetBusyIndicator(true, "Loading...");

                        // Both the run list and the benchmark list are sorted by TableName.
                        // OrderBy is stable, so columns within a table keep their fetched order.
                        List<TableauDataColumn> listData = await CurrentJob.GetData(TestCase, true);
                        listData = listData.OrderBy(o => o.TableName).ToList();
                        var jsonData = JsonConvert.SerializeObject(listData);
                        var data = Encoding.UTF8.GetBytes(jsonData);
                        CurrentJob.RunData = data;  // rundata 保存这次从browser中抓取的list

                        // The benchmark side of the comparison is the currently shown
                        // ColumnsCollection, which may have come from the job's stored data or a
                        // just-run benchmark.
                        IEnumerable<TableauDataColumn> assertioncolumnlist = ColumnsCollection; 
                        assertioncolumnlist = assertioncolumnlist.OrderBy(o => o.TableName).ToList();

                        //---summary step
                        BusyModel.SetBusyIndicator(true, "Asserting...");
                        ObservableCollection<IRule> RulesCollection1 = new ObservableCollection<IRule>();

                        List<TableauDataColumn> extraCols = new List<TableauDataColumn>();  // 存放新增的Metadata

                        List<TableauDataColumn> missingCols = new List<TableauDataColumn>(); // 存放缺少的Metadata

                        List<TableauDataColumn> sameCols = new List<TableauDataColumn>(); // 存放一样的Metadata

                        // Columns match on both Name and TableName. For example, benchmark {A(T1),
                        // B(T1)} against run {B(T1), C(T2)} gives same {B(T1)}, missing {A(T1)}
                        // and new {C(T2)}.
                        foreach (TableauDataColumn runitem in listData)
                        {
                            TableauDataColumn item = assertioncolumnlist.Where(x => x.Name == runitem.Name && x.TableName == runitem.TableName).FirstOrDefault(); // 把brower中抓取的数据和之前存在testcase本身的数据比较
                            if (item == null)
                            {
                                extraCols.Add(runitem);
                            }
                            else if (sameCols.Where(c => c.TableName == runitem.TableName && c.Name == runitem.Name).Count() == 0)
                            {
                                sameCols.Add(runitem);
                            }
                        }

                        // This second pass finds benchmark columns that are absent from the run.
                        // Columns that match are usually already in sameCols from the first pass
                        // and are skipped by the count check.
                        foreach (TableauDataColumn bmitem in assertioncolumnlist)
                        {
                            TableauDataColumn item = listData.Where(x => x.Name == bmitem.Name && x.TableName == bmitem.TableName).FirstOrDefault();
                            if (item == null)
                            {
                                missingCols.Add(bmitem);
                            }
                            else if (sameCols.Where(c => c.TableName == bmitem.TableName && c.Name == bmitem.Name).Count() == 0)
                            {
                                sameCols.Add(bmitem);
                            }
                        }

                        // The three result rules are rebuilt in the same order as the defaults.
                        // Each entry is formatted "Name (TableName)", so a match of column B in
                        // table T1 reads "B (T1)".
                        ListRuleModel rule_cols = new ListRuleModel();
                        rule_cols.Name = string.Format("ListRule_{0}", new System.Random().Next(1, 999));
                        rule_cols.Condition = ListRuleCondition.AreSame;
                        if (sameCols != null)
                        {
                            rule_cols.RuleResult = new ObservableCollection<string>(sameCols.Select(c => string.Format("{0} ({1})", c.Name, c.TableName)));
                        }

                        ListRuleModel rule_missing_cols = new ListRuleModel();
                        rule_missing_cols.Name = string.Format("ListRule_{0}", new System.Random().Next(1, 999));
                        rule_missing_cols.Condition = ListRuleCondition.MissingInList;
                        if (missingCols != null)
                        {
                            rule_missing_cols.RuleResult = new ObservableCollection<string>(missingCols.Select(c => string.Format("{0} ({1})", c.Name, c.TableName)));
                        }

                        ListRuleModel rule_new_cols = new ListRuleModel();
                        rule_new_cols.Name = string.Format("ListRule_{0}", new System.Random().Next(1, 999));
                        rule_new_cols.Condition = ListRuleCondition.NewInList;
                        if (extraCols != null)
                        {
                            rule_new_cols.RuleResult = new ObservableCollection<string>(extraCols.Select(c => string.Format("{0} ({1})", c.Name, c.TableName)));
                        }

                        RulesCollection1.Add(rule_cols);
                        RulesCollection1.Add(rule_missing_cols);
                        RulesCollection1.Add(rule_new_cols);
                        // The bound collection is replaced, and the same instance is stored on the
                        // job, so a later OnViewModelLoaded restores exactly these results.
                        RulesCollection = new ObservableCollection<IRule>(RulesCollection1);   // RulesCollection 做对比的results结果
                        CurrentJob.MetaDataRules = RulesCollection;
                        // The AreSame list does not affect the outcome; any missing or any new
                        // column makes the job Failed.
                        if (rule_new_cols.RuleResult.Count==0 && rule_missing_cols.RuleResult.Count == 0)  // 结果进行判断，如果两个list里面没有值，则pass
                        {
                            CurrentJob.Status = ArchitectedInterfaces.RunStatus.Passed;
                        }
                        else
                        {
                            CurrentJob.Status = ArchitectedInterfaces.RunStatus.Failed;
                        }                       
                    }
                });
            }
            catch(Exception ex)
            {
                // Unlike a benchmark failure, an assert failure is only logged, and the job's
                // status and run log are left as they were.
                Write(LogLevel.Error, "Error Occured while Asserting.");
                Logger4Net.WriteException(ex);
            }
            finally
            {
                BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Taken from the step parameters during loading and invoked by both commands only after
        /// the session check has passed.
        /// </summary>
        private Action GetBrowserInstance;

        private bool _readOnly;

        private ObservableCollection<TableauDataColumn> _columnsCollection;

        private ObservableCollection<IRule> _rulesCollection;

        private DelegateCommand _benchmarkDataCommand;

        private DelegateCommand _assertDataCommand;

        private ProgressBarItem _currentStep;

        private string _message;

        /// <summary>
        /// Backing field for BusyModel; the commands may reassign it to a parent task's busy model.
        /// </summary>
        private IsBusyModel _busyModel;

    }
}
