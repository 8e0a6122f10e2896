/*
 * A view model for a screen where a functional test case's workbook assertions are edited,
 * benchmarked and saved. When the screen loads, it reads the test plan and test case from the
 * hosting step's parameters. If the case has no tasks yet, it adds a default workbook task.
 * Setting the tab index to zero then builds the nested task-assertion view. Commands handle
 * stopping, picking workbook views to add as new test cases, benchmarking the workbook task, and
 * saving the plan and case through the database helper. A pooled embedded browser tab is fetched
 * through a delegate handed to the nested view. Most actions raise the busy indicator and the
 * busy-cursor event together and clear both in a finally block.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Command;
using static Selvivik.Common.DelegateFactory;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Functional;
using Selvivik.CommonControls.ViewModel;
using Selvivik.CommonControls.Views;
using Selvivik.Controls.Browser;
using Selvivik.Controls.Browser.Views;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.TestPlans.BIFunctionalTestPlan.Data;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Selvivik.ArchitectedInterfaces;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;


namespace Selvivik.TestPlans.BIFunctionalTestPlan.ViewModels
{
    using System.Threading.Tasks;

    /// <summary>
    /// Several screens of the test plan wizard can create this view model. What it does depends on
    /// CurrentStep, CurrentTestCase and TestPlan, which are filled in by the constructors and by
    /// OnViewModelLoaded.
    /// </summary>
    public class WorkbookAssertionsViewModel : SelvivikViewModelBase, IViewModel
    {
        private bool _isStopEnable;
        /// <summary>
        /// Starts as true, so the run button is enabled before anything is loaded.
        /// </summary>
        private bool _isRunEnable = true;
        private int _tabSelectedIndex;
        private byte[] _viewPreviewImage;
        private DelegateCommand _stopCommand;
        /// <summary>
        /// With this constructor CurrentStep stays null, so OnViewModelLoaded raises and then
        /// clears the busy state and loads nothing.
        /// </summary>
        public WorkbookAssertionsViewModel() { }
        private string testCaseUniqueKey;

        /// <summary>
        /// The `as` cast yields null for any other model type, and the CurrentTestCase setter
        /// ignores null, so the case is then left unset.
        /// </summary>
        public WorkbookAssertionsViewModel(ITestCaseModel testcase)
        {
            CurrentTestCase = testcase as FunctionalTestCaseModel;
        }

        /// <summary>
        /// The step's Parameters bag is the source that OnViewModelLoaded, RefreshModelLoaded and
        /// LoadTaskControl read the plan and case from.
        /// </summary>
        public WorkbookAssertionsViewModel(ProgressBarItem Step)
        {
            CurrentStep = Step;
        }
        public void DisposeViewModel()
        {

        }
        public bool IsStopEnable
        {
            get
            {
                return _isStopEnable;
            }
            set
            {
                _isStopEnable = value;
                OnPropertyChanged(() => IsStopEnable);
            }
        }

        public bool IsRunEnable
        {
            get
            {
                return _isRunEnable;
            }
            set
            {
                _isRunEnable = value;
                OnPropertyChanged(() => IsRunEnable);
            }
        }

        public int TabSelectedIndex
        {
            get
            {
                return _tabSelectedIndex;
            }
            // The setter does not compare against the old value, so every assignment, even of the
            // same index, runs OnTabIndexChanged and through it LoadTaskControl.
            set
            {
                _tabSelectedIndex = value;
                OnPropertyChanged(() => TabSelectedIndex);
                OnTabIndexChanged(value);
            }
        }

        public byte[] ViewPreviewImage
        {
            get
            {
                return _viewPreviewImage;
            }
            set
            {
                _viewPreviewImage = value;
                OnPropertyChanged(() => ViewPreviewImage);
            }
        }

        /// <summary>
        /// Created lazily on first read and reused after that, so the view always binds to the same
        /// command instance.
        /// </summary>
        public DelegateCommand StopCommand
        {
            get
            {
                if (_stopCommand == null)
                {
                    _stopCommand = new DelegateCommand(StopAction);
                }
                return _stopCommand;
            }
        }

        /// <summary>
        /// Shows a "Stopping" busy state and disables the stop button. The busy state is not
        /// cleared here.
        /// </summary>
        private void StopAction()
        {
            BusyModel.SetBusyIndicator(true, "Stopping ...");
            EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs
            {
                Data = TestPlan,
                IsBusy = true
            });
            IsStopEnable = false;
        }
        public event EventHandler OnSaveDesignerXml;

        /// <summary>
        /// Wrapped in try/finally so the busy indicator and busy cursor are always cleared, even on
        /// the early return when no step or parameters exist.
        /// </summary>
        public void OnViewModelLoaded()
        {
            try
            {
                this.BusyModel.SetBusyIndicator(true, "Loading test plan...");
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs
                {
                    Data = TestPlan,
                    IsBusy = true
                });

                if (CurrentStep == null || CurrentStep.Parameters == null)
                {
                    return;
                }

                // Both lookups use `as`, so a missing or differently typed parameter gives null.
                // For the test case, the setter then keeps whatever case was already set.
                TestPlan = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
                CurrentTestCase = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestCase) as FunctionalTestCaseModel;
                if (CurrentTestCase != null)
                {
                    ViewPreviewImage = CurrentTestCase.BiObject.Icon;
                    // A case without tasks gets one workbook task bound to its BI object. It has
                    // two selected sub-jobs: display options first, then task assertion. The order
                    // matters because LoadTaskControl takes the first sub-job's Id as the nested
                    // step's Job_Id.
                    if (CurrentTestCase.SelectedTasksCollection.Count == 0)
                    {
                        var workbookTask = new GetTaskModel(Guid.NewGuid())
                        {
                            BiObject = CurrentTestCase.BiObject
                        };
                        ObservableCollection<JobBase> collection = new ObservableCollection<JobBase>();
                        JobBase optns = DataJobFactory.CreateJob(DataOption.DisplayOptions);
                        try
                        {
                            // An empty views list serialises to "[]", which is replaced by an
                            // empty string, so Data becomes a zero-length byte array rather than
                            // the bytes of "[]". A serialisation exception is swallowed and Data
                            // stays as the factory created it.
                            string data = JsonConvert.SerializeObject(CurrentTestCase.ViewsList);
                            if(data.Trim() == "[]")
                            {
                                data = string.Empty;
                            }
                            optns.Data = System.Text.Encoding.UTF8.GetBytes(data);
                        }
                        catch (Exception) { } 
                        optns.IsSelected = true;
                        collection.Add(optns);
                        var takassertion = DataJobFactory.CreateJob(DataOption.TaskAssertion);
                        takassertion.IsSelected = true;
                        collection.Add(takassertion);
                        workbookTask.SubTaskCollection = collection;
                        CurrentTestCase.SelectedTasksCollection.Add(workbookTask);
                    }

                    bool isRun = false;
                    // TryParse leaves isRun false for text it cannot read. For example, "True"
                    // gives true, while "yes" gives false, which puts the nested view in Design
                    // mode.
                    bool.TryParse(CurrentStep.Parameters.GetParameterValue("IsRun").ToString(), out isRun);
                    IsRun = isRun;
                    testCaseUniqueKey = CurrentTestCase.UniqueKey;
                    // Only the first task is edited on this screen. The WorkbookTask setter links
                    // it back to CurrentTestCase, so the case must already be set at this point.
                    var task = CurrentTestCase.SelectedTasksCollection.FirstOrDefault();
                    if (task != null)
                    {
                        WorkbookTask = task as GetTaskModel;
                    }

                    // This assignment is what builds the task-assertion view, because the setter
                    // calls OnTabIndexChanged.
                    TabSelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                this.BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs
                {
                    Data = TestPlan,
                    IsBusy = false
                });
            }
        }

        /// <summary>
        /// Re-reads the plan from the step and copies its Settings into the step's Settings
        /// parameter. It expects CurrentStep and its Parameters to be non-null.
        /// </summary>
        public void RefreshModelLoaded()
        {
            TestPlan = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
            if (TestPlan != null)
            {
                CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, TestPlan.Settings);
            }
        }
        /// <summary>
        /// Starts as an empty TestPlan so busy events raised before loading have a plan object to
        /// send. The setter raises no change notification.
        /// </summary>
        private TestPlan _testPlan = new TestPlan();
        public TestPlan TestPlan
        {
            get { return _testPlan; }
            set { _testPlan = value; }
        }
        private bool _isRun;
        public bool IsRun
        {
            get
            {
                return _isRun;
            }
            set
            {
                _isRun = value;
                OnPropertyChanged(() => IsRun);
            }
        }

        private IsBusyModel _busyModel;

        /// <summary>
        /// Created on first read. BenchmarkDataAction temporarily replaces it with the workbook
        /// task's own busy model and then installs a fresh one.
        /// </summary>
        public IsBusyModel BusyModel
        {
            get
            {
                if (_busyModel == null) { _busyModel = new IsBusyModel(); }
                return _busyModel;
            }
            set
            {
                _busyModel = value;
                OnPropertyChanged(() => BusyModel);
            }
        }

        private FunctionalTestCaseModel _currentTestCase;

        public FunctionalTestCaseModel CurrentTestCase
        {
            get
            {
                return _currentTestCase;
            }
            set
            {
                // Null assignments are ignored but still raise the change notification. So a
                // failed cast in OnViewModelLoaded leaves the previous case in place.
                if (value != null)
                {
                    _currentTestCase = value;
                }
                OnPropertyChanged(() => CurrentTestCase);
            }
        }

        private ObservableCollection<FunctionalTaskType> _taskCollection;

        public ObservableCollection<FunctionalTaskType> TaskCollection
        {
            get
            {
                // A null or empty collection is rebuilt from every value of FunctionalTaskType.
                // Assigning an empty collection therefore shows the full list again on the next
                // read.
                if (_taskCollection == null || (_taskCollection != null && _taskCollection.Count <= 0))
                {
                    var objNames = new ObservableCollection<FunctionalTaskType>();
                    foreach (var rule in
                        Enum.GetValues(typeof(FunctionalTaskType))
                            .Cast<FunctionalTaskType>()
                            .ToList())
                    {

                        objNames.Add(rule);
                    }
                    _taskCollection = objNames;
                }

                return _taskCollection;
            }
            set
            {
                _taskCollection = value;
                OnPropertyChanged(() => TaskCollection);
            }
        }

        private ProgressBarItem _currentStep;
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


        private UserControl _taskAssertionsControl;
        public UserControl TaskAssertionsControl
        {
            get
            {
                return _taskAssertionsControl;
            }
            set
            {
                _taskAssertionsControl = value;
                OnPropertyChanged(() => TaskAssertionsControl);
            }
        }

        private GetTaskModel _workbookTask;

        public GetTaskModel WorkbookTask
        {
            get
            {
                // Before a task is assigned, reading this returns a blank task with a new Guid and
                // no sub-jobs.
                if (_workbookTask == null) { _workbookTask = new GetTaskModel(Guid.NewGuid()); }
                return _workbookTask;
            }
            set
            {
                // The setter stamps the current test case onto the task. This assumes a non-null
                // value, and it assumes CurrentTestCase was set first.
                _workbookTask = value;
                _workbookTask.Testcase = CurrentTestCase;
                OnPropertyChanged(() => WorkbookTask);
            }
        }
        private UserControl _cefsharpBrowserControl;
        public UserControl CefsharpBrowserControl
        {
            get
            {
                return _cefsharpBrowserControl;
            }
            set
            {
                _cefsharpBrowserControl = value;
                OnPropertyChanged(() => CefsharpBrowserControl);
            }
        }
        private DelegateCommand _addViewsCommand;
        public DelegateCommand AddViewsCommand
        {
            get
            {
                if (_addViewsCommand == null)
                {
                    _addViewsCommand = new DelegateCommand(AddViewsAction);
                }
                return _addViewsCommand;
            }
        }
        /// <summary>
        /// The string argument passed to SaveAction is not read by it.
        /// </summary>
        private DelegateCommand<string> _saveCommand;
        public DelegateCommand<string> SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new DelegateCommand<string>(SaveAction);
                }
                return _saveCommand;
            }
        }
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
        /// The first call builds the nested TaskAssertionView with a child step. The child step
        /// carries the plan, the case, the run flag, the task Id, a browser-fetch callback and the
        /// design mode. It needs at least one sub-job for Job_Id. Later calls only hand the current
        /// sub-job list to the existing view's model, so its menu reflects jobs added since.
        /// </summary>
        async private void LoadTaskControl()
        {
            if (TaskAssertionsControl == null)
            {
                var step = new ProgressBarItem()
                {
                    Id = 1,
                    Text = CurrentStep.Text,
                    Back = System.Windows.Visibility.Collapsed,
                    Next = System.Windows.Visibility.Collapsed,
                    Job_Id = WorkbookTask.SubTaskCollection[0].Id
                };
                step.Parameters.Add(ConstantNames.TestPlan, CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan));
                step.Parameters.Add(ConstantNames.TestCase, CurrentStep.Parameters.GetParameterValue(ConstantNames.TestCase));
                step.Parameters.Add("IsRun", IsRun);
                step.Parameters.Add("TaskId", WorkbookTask.Id);
                // The nested view calls this delegate when it needs a browser. It runs against
                // this view model's CurrentTestCase and updates this screen's browser control and
                // tab index.
                Action disp = new Action(GetbrowserInstanceDelegate);
                step.Parameters.Add("GetBrowserInstance", disp);
                // IsRun picks the mode: true gives Run, false gives Design.
                if (IsRun)
                {
                    step.Parameters.SetParameterValue("DesignMode", DesignViewMode.Run);
                }
                else
                {
                    step.Parameters.SetParameterValue("DesignMode", DesignViewMode.Design);
                }
                TaskAssertionsControl = new TaskAssertionView(WorkbookTask.SubTaskCollection.ToList(), step);

            }
            else
            {
                // The menu is only refreshed when the control is a TaskAssertionView whose
                // DataContext is a TaskAssertionViewModel. Any other control is left as it is.
                if (TaskAssertionsControl is TaskAssertionView && (TaskAssertionsControl as TaskAssertionView).DataContext != null && (TaskAssertionsControl as TaskAssertionView).DataContext is TaskAssertionViewModel)
                    ((TaskAssertionViewModel)(TaskAssertionsControl as TaskAssertionView).DataContext).Update_Menu_Collection(WorkbookTask.SubTaskCollection.ToList());
            }

        }
        /// <summary>
        /// Lists the views of the plan's workbook and lets the user pick which ones become new
        /// functional test cases. The busy state raised here stays on while the picker dialog is
        /// open. It is cleared by the dialog's Closed handler, the no-views branch, or the catch
        /// block.
        /// </summary>
        async private void AddViewsAction()
        {
            BusyModel.SetBusyIndicator(true, "Loading...");
            EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs
            {
                Data = TestPlan,
                IsBusy = true
            });
            try
            {
                // The plan's BI model is matched by Id among the children of the first root of the
                // shared tree. If no match is found, the list stays empty and the user gets the
                // no-views alert.
                BIModelCollection lstAssigned = TreeModelData.Instance.Collection[0].Children;
                var selected = lstAssigned.Where(r => r.Id == TestPlan.BIModel.Id).FirstOrDefault();
                List<BIModel> list = new List<BIModel>();
                if (selected != null)
                {
                    var settings = TestPlan.Settings;
                    // The stored plan settings are JSON. Type names embedded in it are resolved
                    // through the test-case binder when the settings are deserialised.
                    var serializerSettings = new JsonSerializerSettings();
                    serializerSettings.TypeNameHandling = TypeNameHandling.Auto;
                    serializerSettings.SerializationBinder = new Selvivik.CommonControls.RunHistory.HistoryModel.TestCaseTypeBinder();
                    var functionaltaskSettings = JsonConvert.DeserializeObject<FunctionalTestPlanSettings>(settings, serializerSettings);
                    // The workbook is looked up by the path saved in the plan settings, and only
                    // the first match is used.
                    List<BIModel> workBooks = TableauServiceContext.Instance.FindItem(selected, functionaltaskSettings.Workbook.Path, "TableauWorkbook");
                    if (workBooks != null && workBooks.Count > 0)
                    {
                        // Children already loaded on the workbook are reused, with their Parent
                        // set to the workbook. Otherwise they are fetched on a thread-pool thread
                        // so the UI stays responsive.
                        if (workBooks[0].Children.Count() > 0)
                        {
                            workBooks[0].Children.ToList().ForEach(s => { s.Parent = workBooks[0]; list.Add(s); });
                        }
                        else
                        {
                            list = await Task.Run(() => TableauServiceContext.Instance.GetBIModelChildren(workBooks[0], string.Empty));
                        }
                    }
                }
                List<DataRecord> dataRecords = new List<DataRecord>();
                // These names are the columns shown in the picker grid. Each record also carries
                // Type and Software Type properties, which are not in this list.
                List<string> propertyNames = new List<string>();
                propertyNames.Add("Id");
                propertyNames.Add("View");
                propertyNames.Add("Path");
                // Rows are numbered from 1 in list order: the first view gets Id 1 and the second
                // gets Id 2.
                int i = 0;
                foreach (BIModel item in list)
                {
                    i = i + 1;
                    var record = new DataRecord(new Property("Id", i), new Property("View", item.Name), new Property("Path", item.Paths), new Property("Type", item.ModelType), new Property("Software Type", item.BI_Type.softwareType));
                    // Keeping the BIModel on the record lets the Closed handler map the selected
                    // rows back to models.
                    record.SourceModel = item;
                    dataRecords.Add(record);
                }
                // With no views found, the user is alerted, the busy indicator raised above is
                // cleared and the method returns.
                if (dataRecords != null && dataRecords.Count == 0)
                {
                    // The alert and its warning log run through the application dispatcher. The
                    // message text is looked up by its code in the shared message collection.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = new TextBlock
                            {
                                MaxWidth = 350,
                                TextWrapping = System.Windows.TextWrapping.Wrap,
                                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString().ToString()
                            },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow,
                        });

                        Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString());
                    });
                    BusyModel.SetBusyIndicator(false);
                    EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = false });
                    return;
                }

                // The picker is modal and owned by the main window. ShowDialog blocks until the
                // dialog closes, and the Closed handler runs before it returns.
                ItemSelectorGridView itemSelectorGridView = new ItemSelectorGridView(propertyNames, dataRecords)
                {
                    Owner = System.Windows.Application.Current.MainWindow
                };

                // On confirmation, the selected views are raised as new functional test cases of
                // this plan, which the plan's Add Views step makes (showing its own busy state).
                // Either way, this screen's busy state is cleared here.
                itemSelectorGridView.Closed += (s, e) =>
                {
                    try
                    {
                        var itemSelectorView = s as ItemSelectorGridView;
                        // Only an explicit true DialogResult adds test cases. A cancel or a plain
                        // close only clears the busy state.
                        if (itemSelectorView.DialogResult.HasValue && itemSelectorView.DialogResult.Value)
                        {
                            // The selected rows' source models are sent with the plan Id in the
                            // functional test-case add event.
                            var selectedBIModels = itemSelectorView.ViewModel.DataRecordCollection.Where(r => r.Selected).Select(m => m.SourceModel).ToList();
                            EventsHandler.RaiseOnFunctionalTestCaseAdd("Functional", new CommonEventArgs() { Data = selectedBIModels, Plan = TestPlan.Id });
                        }
                        BusyModel.SetBusyIndicator(false);
                        EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs
                        {
                            Data = TestPlan,
                            IsBusy = false
                        });
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                };
                itemSelectorGridView.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                // On any failure while gathering views, the error is logged and the busy state is
                // cleared, so the screen does not stay locked.
                BusyModel.SetBusyIndicator(false, "Loading...");
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs
                {
                    Data = TestPlan,
                    IsBusy = false
                });
            }

        }
        /// <summary>
        /// This only does anything on a client, not a server, and when the connection's selected
        /// browser is the Tableau CefSharp one. It asks the API for the dashboard URL of the
        /// workbook path. It builds the projects URL for the site and takes a tab from the browser
        /// pool. Then it shows that tab in CefsharpBrowserControl.
        /// </summary>
        private void GetBrowserInstanceFromPool(FunctionalTestCaseModel functionalTC, BIModel _model)
        {
            if (!GlobalSharedData.Instance.IsServer && functionalTC.BIConnection.SelectedBrowser == Browser.TableauCefsharp)
            {
                var cookiesList = _model.GetCookiesList();
                var service = new TableauDataService();
                var apimgr = new TableauJSApiManager();

                // Sets the connection model's content URL to the workbook task's path before the
                // dashboard URL is built from that model.
                _model.tableau_content_url = WorkbookTask.BiObject.Path;
                var apiMethod = service.ConstructDashboardUrl(_model);
                apimgr.AddApiParameters(new ApiParameters(apiMethod, "", 1000, dataToReturn: ResponseData.Get), null);
                // The URL to open is read from the second column of the first row of the API
                // manager's result table.
                var apiResponse = apimgr.dataTable.Rows[0][1].ToString();
                var urlSplit = string.Empty;
                // The base is everything before the first "signin" in the connection URL. For
                // example, "a/b/signin" gives "a/b/", and a missing trailing slash is then added.
                urlSplit = _model.Url.Split(new string[] { "signin" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                if (!urlSplit.EndsWith("/"))
                {
                    urlSplit += "/";
                }

                // An empty namespace gives "projects". A display name of "Default", in any case
                // and ignoring surrounding spaces, also gives "projects". Any other display name
                // gives "site/<name>/projects".
                if (string.IsNullOrEmpty(_model.Bi_namespace.Trim()))
                {
                    urlSplit += "projects";
                }
                else
                {
                    var biNameSpaceDisplay = _model.Bi_namespace_display;
                    if (biNameSpaceDisplay.ToUpper().Trim() == "DEFAULT")
                    {
                        biNameSpaceDisplay = string.Empty;
                    }
                    if (!string.IsNullOrEmpty(biNameSpaceDisplay))
                    {
                        urlSplit += "site/" + _model.Bi_namespace_display.Trim() + "/projects";
                    }
                    else
                    {
                        urlSplit += "projects";
                    }

                }
                var data = new AutoResetEvent(false);
                var browserProcess = new BrowserProcess(apiResponse, urlSplit, cookiesList, functionalTC.UniqueKey, false, data, true);
                var tabbedBrowser = browserProcess.GetPoolingResource();
                // True only when no browser control has been shown yet. This decides whether the
                // tab is jumped to after the control is set.
                var renderNewTab = CefsharpBrowserControl == null ? true : false;
                // The pooled browser reports the tab index it wants focused. Setting
                // TabSelectedIndex also runs OnTabIndexChanged, which refreshes the task menu.
                Action<int> callback = new Action<int>((index) =>
                {
                    Logger4Net.Write(LogLevel.Debug, "Focusing browser tab at index : " + index);
                    TabSelectedIndex = index;
                });
                tabbedBrowser.SetTabbedBrowserIndex(callback, 1);
                CefsharpBrowserControl = tabbedBrowser;
                if (renderNewTab)
                {
                    // On the first render the screen switches to tab index 4, where the browser is
                    // shown.
                    TabSelectedIndex = 4;
                }
                if (browserProcess != null)
                {
                    // The BrowserProcess is disposed once its pooled tab has been taken and placed
                    // in CefsharpBrowserControl.
                    browserProcess.Dispose();
                    browserProcess = null;
                }
            }
        }
        /// <summary>
        /// Any exception from the pool lookup is logged here, so it does not propagate into the
        /// nested view that invoked the delegate.
        /// </summary>
        private void GetbrowserInstanceDelegate()
        {
            try
            {
                var testCase = CurrentTestCase;
                GetBrowserInstanceFromPool(testCase, testCase.BIConnection);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Benchmarks the workbook task in Design mode and saves the case. It stops early if no
        /// sub-job is selected or if the connection session fails authentication. Every exit,
        /// including both early returns, runs the finally block, which clears the busy state and
        /// installs a fresh busy model.
        /// </summary>
        async private void BenchmarkDataAction()
        {
            BusyModel.SetBusyIndicator(true, "Benchmark Started ...");
            EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs
            {
                Data = TestPlan,
                IsBusy = true
            });
            try
            {
                //Data validation and  authentication
                if (WorkbookTask.SubTaskCollection.Where(j => j.IsSelected).Count() == 0)
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = new TextBlock
                        {
                            MaxWidth = 350,
                            TextWrapping = System.Windows.TextWrapping.Wrap,
                            Text = "Please Select atleast one View option/ Worksheet to Benchmark".ToString()
                        },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow,
                    });
                    return;
                }


                // The connection is looked up in the user's collection for the connection mapping
                // and matched on namespace. The first match is checked for a live session before
                // any work starts.
                BIModelCollection temp = TreeModelData.Instance.GetUserCollection(CurrentTestCase.BIConnection.Mapping);
                BIModelCollection lstAssigned = temp;
                var selected = lstAssigned.Where(r => r.Bi_namespace == CurrentTestCase.BIConnection.Bi_namespace).FirstOrDefault();

                var biObj = BIOperationsManager.Instance.CheckConnectionSession(selected.BI_Type.softwareType, new List<BIModel>() { selected }, 0);
                bool authenticate = await biObj;
                if (!authenticate)
                {
                    return;
                }
                var workBookTask = new TableauDataService();
                // Swapping in the task's own busy model lets the view show the progress messages
                // the task reports while it executes.
                BusyModel = WorkbookTask.BusyModel;
                await WorkbookTask.Execute(ExecutionMode.Design);
                // The save runs only after Execute completes, so the benchmark results held on the
                // case are included in what is saved.
                await Task.Run(() => SaveTestCases());
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                BusyModel.SetBusyIndicator(false, "Benchmark Completed ...");
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs
                {
                    Data = TestPlan,
                    IsBusy = false
                });
                // Replacing the swapped-in model detaches the view from the task's busy model once
                // benchmarking ends.
                BusyModel = new IsBusyModel();
            }
        }
        /// <summary>
        /// Stores the plan in the step parameters, raises the save event and then saves the case on
        /// a thread-pool thread. Errors are logged, and the busy state is cleared in every case.
        /// </summary>
        async private void SaveAction(string obj)
        {
            try
            {
                this.BusyModel.SetBusyIndicator(true, "Saving Testplan settings");
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs
                {
                    Data = TestPlan,
                    IsBusy = true
                });
                CurrentStep.Parameters.SetParameterValue(ConstantNames.TestPlan, TestPlan);
                EventsHandler.RaiseOnSave(TestPlan, new CommonEventArgs());
                await Task.Run(() => SaveTestCases());
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                this.BusyModel.SetBusyIndicator(false, "Saved Testplan settings");
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs
                {
                    Data = TestPlan,
                    IsBusy = false
                });
            }
        }
        /// <summary>
        /// A case with Id 0 is inserted and any other case is updated. After that, the step
        /// parameters receive the current plan and case, and the plan is marked as having no
        /// unsaved data. If the database call throws, that flag keeps its old value and the error
        /// is only logged.
        /// </summary>
        async private Task SaveTestCases()
        {
            try
            {
                BusyModel.SetBusyIndicator(true, "Saving TestPlan");
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs
                {
                    Data = TestPlan,
                    IsBusy = true
                });
                EventsHandler.RaiseOnSave(TestPlan, new CommonEventArgs());
                // Only the busy message changes here. The busy-cursor event raised just above
                // still applies.
                BusyModel.SetBusyIndicator(true, "Saving TestCases");
                if (CurrentTestCase.Id == 0)
                {
                    DBHelper.SaveTestCase(TestPlan, TestPlan.BIModel, CurrentTestCase);
                }
                else
                {
                    DBHelper.UpdateTestCase(TestPlan, TestPlan.BIModel, CurrentTestCase);
                }

                CurrentStep.Parameters.SetParameterValue(ConstantNames.TestPlan, TestPlan);
                CurrentStep.Parameters.SetParameterValue(ConstantNames.TestCase, CurrentTestCase);
                TestPlan.Has_UnsavedData = false;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                BusyModel.SetBusyIndicator(false, "Saving TestCases");
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs
                {
                    Data = TestPlan,
                    IsBusy = false
                });
            }
        }

        /// <summary>
        /// Runs on every tab index assignment. Its finally block clears the busy indicator and
        /// cursor whatever state they were in, including a busy state started by another action.
        /// </summary>
        async private void OnTabIndexChanged(int index)
        {
            try
            {
                LoadTaskControl();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                this.BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs
                {
                    Data = TestPlan,
                    IsBusy = false
                });
            }
        }
    }
}
