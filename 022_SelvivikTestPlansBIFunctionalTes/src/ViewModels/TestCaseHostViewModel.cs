/*
 * Hosts the editor for one functional test case: it holds the test plan and test case, turns each
 * selected task type (Open, Get or Switch) into a task model and a ProgressBarItem step, and
 * handles navigation and task deletion. Selecting a step through SelectedTask,
 * StepSelectionCommand or DeleteTask runs OnStepSelectionChange. It reuses the task whose id
 * matches, or creates, ranks and appends a new one to CurrentTestCase.SelectedTasksCollection,
 * then publishes it as CurrentStep. CurrentStep.Parameters is the shared channel:
 * OnViewModelLoaded reads TestPlan and IsRun from it, and every new step is filled with TestCase,
 * TestPlan, IsRun and TaskId. CurrentTestCase must be set before any step is selected, because
 * task lookup and creation read it without a null check.
 */
namespace Selvivik.TestPlans.BIFunctionalTestPlan.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Selvivik.ArchitectedInterfaces;
    using Selvivik.CommonControls.Model.Functional;
    using Selvivik.Common;
    using Selvivik.Common.Command;
    using Selvivik.Common.Events;
    using Selvivik.Common.Logging;
    using Selvivik.Data;
    using Selvivik.Entities;
    using Newtonsoft.Json.Linq;
    using Telerik.Windows.Controls;

    public class TestCaseHostViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// Starts as an empty plan, so TestPlan is non-null until OnViewModelLoaded replaces it
        /// with whatever the step parameters hold, which may be null.
        /// </summary>
        private TestPlan _testPlan = new TestPlan();
        private bool _isRun;
        private IsBusyModel _busyModel;
        /// <summary>
        /// The current test case
        /// </summary>
        private FunctionalTestCaseModel _currentTestCase;
        /// <summary>
        /// Backs CanUseDesigner, which the CurrentTestCase setter keeps in step with whether the
        /// last assigned value was non-null.
        /// </summary>
        private bool _canUseDesigner;
        /// <summary>
        /// the task collection
        /// </summary>
        private ObservableCollection<FunctionalTaskType> _taskCollection;
        /// <summary>
        /// The selected task
        /// </summary>
        private FunctionalTaskType _selectedTask;
        /// <summary>
        /// The user control currently shown for the active operation; it is only stored and
        /// announced, never built here.
        /// </summary>
        private UserControl _currentOperationControl;
        /// <summary>
        /// Gets or sets the current step.
        /// </summary>
        /// <value>The current step.</value>
        private ProgressBarItem _currentStep;
        /// <summary>
        /// Created lazily by NavigationCommand so that every binding shares one command instance.
        /// </summary>
        private DelegateCommand<string> _navigationCommand;
        /// <summary>
        /// Created lazily by StepSelectionCommand, in the same way as the navigation command.
        /// </summary>
        private DelegateCommand<object> _stepSelectionCommand;

        /// <summary>
        /// Leaves CurrentTestCase null and CanUseDesigner false until a test case is assigned.
        /// </summary>
        public TestCaseHostViewModel()
        {
        }

        public TestCaseHostViewModel(ITestCaseModel testcase)
        {
            // The as-cast gives null for any ITestCaseModel that is not a FunctionalTestCaseModel,
            // so the designer stays disabled and no test case is stored.
            CurrentTestCase = testcase as FunctionalTestCaseModel;
        }

        /// <summary>
        /// Occurs when [on save designer XML].
        /// </summary>
        public event EventHandler OnSaveDesignerXml;

        public TestPlan TestPlan
        {
            get
            {
                return this._testPlan;
            }
            set
            {
                this._testPlan = value;
            }
        }
        /// <summary>
        /// gets or sets the is run
        /// </summary>
        /// <value>The is run.</value>
        public bool IsRun
        {
            get
            {
                return this._isRun;
            }
            set
            {
                this._isRun = value;
                OnPropertyChanged(() => IsRun);
            }
        }
        /// <summary>
        /// Gets or sets the busy model.
        /// </summary>
        internal IsBusyModel BusyModel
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
        /// Gets or sets the current test case.
        /// </summary>
        /// <value>The current test case.</value>
        public FunctionalTestCaseModel CurrentTestCase
        {
            get
            {
                return _currentTestCase;
            }
            set
            {
                // A null assignment turns the designer off but keeps the previous test case in the
                // field, and the change notification still fires.
                CanUseDesigner = value != null;
                if (value != null)
                    _currentTestCase = value;

                OnPropertyChanged(() => CurrentTestCase);
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [can use designer].
        /// </summary>
        /// <value><c>true</c> if [can use designer]; otherwise, <c>false</c>.</value>
        public bool CanUseDesigner
        {
            get
            {
                return _canUseDesigner;
            }
            set
            {
                _canUseDesigner = value;
                OnPropertyChanged(() => CanUseDesigner);
            }
        }
        /// <summary>
        /// Gets or sets the task collection.
        /// </summary>
        public ObservableCollection<FunctionalTaskType> TaskCollection
        {
            get
            {
                // Rebuilt from every FunctionalTaskType value whenever the collection is null or
                // empty, so assigning an empty collection yields the full enum list on the next
                // read. The rebuild raises no change notification.
                if (_taskCollection == null || (_taskCollection != null && _taskCollection.Count <= 0))
                {
                    ObservableCollection<FunctionalTaskType> taskCol = new ObservableCollection<FunctionalTaskType>();

                    foreach (FunctionalTaskType type in (System.Enum.GetValues(typeof(FunctionalTaskType))).Cast<FunctionalTaskType>().ToList())
                    {
                        taskCol.Add(type);
                    }

                    _taskCollection = taskCol;
                }

                return _taskCollection;
            }
            set
            {
                _taskCollection = value;
                OnPropertyChanged(() => TaskCollection);
            }
        }
        /// <summary>
        /// Gets or sets the selected task.
        /// </summary>
        public FunctionalTaskType SelectedTask
        {
            get
            {
                return _selectedTask;
            }
            set
            {
                _selectedTask = value;
                // Passes an empty id and no shape, so OnStepSelectionChange matches an existing
                // task by that empty id or creates one with no previous task.
                OnStepSelectionChange(value, string.Empty, null);
                OnPropertyChanged(() => SelectedTask);
            }
        }
        /// <summary>
        /// Gets or sets the current operation control.
        /// </summary>
        public UserControl CurrentOperationControl
        {
            get
            {
                return _currentOperationControl;
            }
            set
            {
                _currentOperationControl = value;

                OnPropertyChanged(() => CurrentOperationControl);
            }
        }
        /// <summary>
        /// Gets or sets the current step.
        /// </summary>
        /// <value>The current step.</value>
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
        /// <summary>
        /// Gets or sets the navigation command.
        /// </summary>
        public DelegateCommand<string> NavigationCommand
        {
            get
            {
                if (_navigationCommand == null)
                {
                    _navigationCommand = new DelegateCommand<string>(this.NavigationAction);
                }
                return _navigationCommand;
            }
        }
        /// <summary>
        /// Gets or sets the step selection command.
        /// </summary>
        public DelegateCommand<Object> StepSelectionCommand
        {
            get
            {
                if (_stepSelectionCommand == null)
                {
                    _stepSelectionCommand = new DelegateCommand<Object>(this.StepSelectionAction);
                }
                return _stepSelectionCommand;
            }
        }

        /// <summary>
        /// Disposes the view model.
        /// </summary>
        public void DisposeViewModel()
        {
        }

        /// <summary>
        /// Called when [view model loaded].
        /// </summary>
        public void OnViewModelLoaded()
        {
            try
            {
                // The busy indicator and the busy-cursor event are switched on here and switched
                // off in the finally block, so they are reset even when loading throws.
                BusyModel.SetBusyIndicator(true, "Loading test plan...");
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = TestPlan, IsBusy = true });

                if (CurrentStep != null && CurrentStep.Parameters != null)
                {
                    // The as-cast yields null when the parameter is missing or of another type,
                    // and that null replaces the default empty plan.
                    TestPlan = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
                    if (TestPlan != null)
                    {
                        // Copies the plan's Settings back into the same step parameters so that
                        // later consumers of this step can read them.
                        CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, TestPlan.Settings);
                    }

                    bool isRun = false;
                    // TryParse leaves isRun false when the stored value's text is not "True" or
                    // "False" in any letter case.
                    bool.TryParse(CurrentStep.Parameters.GetParameterValue("IsRun").ToString(), out isRun);
                    IsRun = isRun;

                    // A plan that is not new is treated as already saved for this step.
                    CurrentStep.IsSaved = !TestPlan.IsNew;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so a failed load leaves the properties with whatever
                // values had been assigned before the failure.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = TestPlan, IsBusy = false });
            }
        }

        /// <summary>
        /// Refreshes the model loaded.
        /// </summary>
        public void RefreshModelLoaded()
        {
        }

        /// <summary>
        /// Navigations the action.
        /// </summary>
        /// <param name="item">The item.</param>
        [DebuggerStepThrough()]
        public async void NavigationAction(object item)
        {
            bool IsFinallyExecuted;
            IsFinallyExecuted = true;

            // While busy, a second navigation is refused with an alert, except when running as
            // server, where the call goes on. The early return leaves the busy state untouched.
            if (BusyModel.IsBusy && !GlobalSharedData.Instance.IsServer)
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString() },
                    Header = "Alert",
                    Owner = System.Windows.Application.Current.MainWindow
                });

                return;
            }
            try
            {
                BusyModel.SetBusyIndicator(true, "Navigating ...");
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = TestPlan, IsBusy = true });

                // The command parameter is compared as a string, so any value other than "Next" or
                // "Back" changes nothing on the step. The busy indicator is still toggled on and
                // off.
                if ("Next".Equals(item))
                {
                    CurrentStep.Parameters.SetParameterValue(ConstantNames.IsBack, false);
                    // Next only records the target name and the IsBack flag on the current step.
                    CurrentStep.NavigateToName = "Run";
                }
                else if ("Back".Equals(item))
                {
                    CurrentStep.Parameters.SetParameterValue(ConstantNames.IsBack, true);
                    CurrentStep.NavigateToName = "Start";
                    // Back also publishes the updated step through the application event
                    // aggregator after setting its target and IsBack flag.
                    EventAggManager.Publish(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
                }
            }
            catch (Exception ex)
            {
                // A missing CurrentStep or a failing publish ends up here and is only logged. The
                // finally block still clears the busy state.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                if (IsFinallyExecuted)
                {
                    BusyModel.SetBusyIndicator(false);
                    EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = TestPlan, IsBusy = false });
                }
            }
        }

        /// <summary>
        /// Depth-first search, below the given property's value, for the first property whose name
        /// is VIEWIDS in any letter case; returns null when none exists. For a property "a" whose
        /// value is {"b":{"viewIds":[1]}}, property b does not match and the search recurses into
        /// it, which returns viewIds.
        /// </summary>
        public JProperty FindProperty(JProperty j_object)
        {
            JProperty result = null;
            JEnumerable<JToken> children = ((JToken)j_object).Children();

            foreach (JToken jToken in children)
            {
                // Only children whose runtime type is exactly JObject are searched, so properties
                // held inside arrays are not reached.
                if (jToken.GetType().ToString() == "Newtonsoft.Json.Linq.JObject")
                {
                    foreach (JProperty jProperty in ((JObject)jToken).Properties())
                    {
                        // A match at this level wins before any recursion into the current
                        // property.
                        if (jProperty.Name.ToUpper() == "VIEWIDS")
                        {
                            result = jProperty;
                            break;
                        }

                        // Recursing into a non-matching property searches its value. The loop
                        // stops at the first non-null result, so earlier properties take
                        // precedence.
                        result = FindProperty(jProperty);
                        if (result != null)
                            break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Retrieves the sheets.
        /// </summary>
        /// <param name="model">The model.</param>
        private List<VizObject> RetrieveWorkSheets(BIModel model)
        {
            List<VizObject> worksheetNames = new List<VizObject>();

            int browserTimeout = 300;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out browserTimeout);

            bool useBootstrapForWorksheets = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseBootStarpForWorksheets"].ToString(), out useBootstrapForWorksheets);

            // Without WebAPI access, the connection yields an empty worksheet list instead of
            // contacting the service.
            if (!model.APIAccess.Contains(API_ACCESSLEVEL.WebAPI))
            {
                Logger4Net.Write(LogLevel.Info, "Current Connection does not have WebAPI access.");
                return worksheetNames;
            }

            // Existing child models are reused as worksheets, with zero-based indexes in
            // collection order. Children A, B and C become VizObjects indexed 0, 1 and 2, each
            // typed "worksheet".
            if (model.Children != null && model.Children.Count > 0)
            {
                int index = 0;
                foreach (BIModel resultantModel in model.Children)
                {
                    VizObject _object = new VizObject();
                    _object.Index = index++;
                    _object.Type = "worksheet";
                    _object.Name = resultantModel.Name;
                    worksheetNames.Add(_object);
                }
            }
            else
            {
                // With no cached children, the worksheets are fetched from the Tableau service
                // context. model.Children is then set to a new, empty collection, and the fetched
                // models are only mapped into VizObjects below.
                List<BIModel> worksheets = TableauServiceContext.Instance.RetrieveWorkSheets(model);
                model.Children = new BIModelCollection();
                int index = 0;
                foreach (BIModel resultantModel in worksheets)
                {
                    VizObject _object = new VizObject();
                    _object.Index = index++;
                    _object.Type = "worksheet";
                    _object.Name = resultantModel.Name;
                    worksheetNames.Add(_object);
                }
            }

            return worksheetNames;
        }

        /// <summary>
        /// Called when [step selection change].
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="Id">The task id.</param>
        /// <param name="shape">The shape.</param>
        private void OnStepSelectionChange(FunctionalTaskType value, string Id, RadDiagramShape shape)
        {
            // Default step caption is the enum name. It is kept when an existing task is
            // reselected, while newly created tasks get an upper-case caption from the switch.
            ProgressBarItem _progressbarItem = new ProgressBarItem()
            {
                Id = 1,
                Text = value.ToString(),
                Back = Visibility.Collapsed,
                Next = Visibility.Collapsed
            };

            // Ids are compared with string equality, so an empty id from SelectedTask matches a
            // task that was stored with an empty id.
            IFunctionalTask task = CurrentTestCase.SelectedTasksCollection.Where(t => t.Id == Id).FirstOrDefault();

            if (task == null)
            {
                switch (value)
                {
                    case FunctionalTaskType.Open:
                        _progressbarItem = new ProgressBarItem() { Id = 1, Text = "OPEN", Back = Visibility.Collapsed, Next = Visibility.Collapsed };
                        // Repeats the task == null condition above, so within this branch the
                        // block always runs.
                        if (CurrentTestCase.SelectedTasksCollection.Where(t => t.Id == Id).Count() == 0)
                        {
                            OpenTaskModel openTask = new OpenTaskModel(Id) { Name = value.ToString() };
                            openTask.LoadDefaultJobCollection();
                            // Worksheets for an Open task always come from the test case's BI
                            // connection.
                            openTask.WorksheetsCollection = new ObservableCollection<VizObject>(RetrieveWorkSheets(CurrentTestCase.BIConnection));

                            // The shape's Tag carries the id of the task this shape follows in the
                            // diagram.
                            if (shape != null && ((RadDiagramShape)shape).Tag != null)
                                openTask.Previous_Task_Id = ((RadDiagramShape)shape).Tag.ToString();

                            openTask.Testcase = CurrentTestCase;
                            openTask.BiObject = this.CurrentTestCase.BiObject;

                            // Runs after BiObject is set, so on success its clone of the source
                            // object replaces the one assigned just above.
                            AssignDataFromPreviousTask((IFunctionalTask)openTask);

                            task = (IFunctionalTask)openTask;
                        }

                        break;
                    case FunctionalTaskType.Get:
                        _progressbarItem = new ProgressBarItem() { Id = 1, Text = "GET", Back = Visibility.Collapsed, Next = Visibility.Collapsed };
                        if (CurrentTestCase.SelectedTasksCollection.Where(t => t.Id == Id).Count() == 0)
                        {
                            GetTaskModel getTask = new GetTaskModel(Id) { Name = value.ToString() };
                            getTask.LoadDefaultJobCollection(null);
                            getTask.LoadDefaultSetCollection();

                            // A Get task loads worksheets only when it has no preceding task in
                            // the diagram.
                            if (shape == null || ((RadDiagramShape)shape).Tag == null)
                                getTask.WorksheetsCollection = new ObservableCollection<VizObject>(RetrieveWorkSheets(CurrentTestCase.BIConnection));

                            if (shape != null && ((RadDiagramShape)shape).Tag != null)
                                getTask.Previous_Task_Id = ((RadDiagramShape)shape).Tag.ToString();

                            AssignDataFromPreviousTask((IFunctionalTask)getTask);

                            // Unlike Open and Switch, this assignment comes after
                            // AssignDataFromPreviousTask, so the test case's own BiObject replaces
                            // the clone that method set.
                            getTask.BiObject = this.CurrentTestCase.BiObject;
                            task = (IFunctionalTask)getTask;
                        }
                        break;
                    case FunctionalTaskType.Switch:
                        _progressbarItem = new ProgressBarItem() { Id = 1, Text = "SWITCH", Back = Visibility.Collapsed, Next = Visibility.Collapsed };

                        if (CurrentTestCase.SelectedTasksCollection.Where(t => t.Id == Id).Count() == 0)
                        {
                            SwitchTaskModel switchTask = new SwitchTaskModel(Id) { Name = value.ToString() };
                            switchTask.LoadDefaultJobCollection();
                            switchTask.WorksheetsCollection = new ObservableCollection<VizObject>(RetrieveWorkSheets(CurrentTestCase.BIConnection));

                            if (shape != null && ((RadDiagramShape)shape).Tag != null)
                                switchTask.Previous_Task_Id = ((RadDiagramShape)shape).Tag.ToString();

                            switchTask.BiObject = this.CurrentTestCase.BiObject;
                            // As with Open, the cloned source object from this call overrides the
                            // BiObject set on the line before.
                            AssignDataFromPreviousTask((IFunctionalTask)switchTask);
                            task = (IFunctionalTask)switchTask;
                        }


                        break;
                    default:
                        break;
                }

                if (_testPlan != null && !string.IsNullOrEmpty(_testPlan.Settings))
                {
                    // Applies the test plan's stored settings as the task's default job selection,
                    // but only when the settings text is non-empty.
                    task.SetDefaultJobSelection(_testPlan.Settings);
                }

                // The new rank is one more than the highest existing rank, or 1 when the
                // collection is empty. With ranks 1, 2 and 5 present, the new task gets 6; ranks
                // are not renumbered when tasks are deleted.
                int tempRank = 0;

                if (CurrentTestCase.SelectedTasksCollection.Count == 0)
                {
                    tempRank = 1;
                }
                else
                {
                    var max = CurrentTestCase.SelectedTasksCollection.Max(p => p.Rank);
                    tempRank = max + 1;
                }

                task.Rank = tempRank;

                // New tasks are appended, so collection order is creation order, which DeleteTask
                // relies on when relinking.
                CurrentTestCase.SelectedTasksCollection.Add(task);
            }

            if (task != null)
            {
                if (_progressbarItem != null)
                {
                    // These parameters hand the test case, plan, run flag and task id to whatever
                    // consumes the new step. The TestPlan and IsRun keys match those read in
                    // OnViewModelLoaded.
                    _progressbarItem.Parameters.SetParameterValue(ConstantNames.TestCase, CurrentTestCase);
                    _progressbarItem.Parameters.SetParameterValue(ConstantNames.TestPlan, TestPlan);
                    _progressbarItem.Parameters.SetParameterValue("IsRun", IsRun);
                    _progressbarItem.Parameters.SetParameterValue("TaskId", task.Id);
                }

                // Assigning CurrentStep raises its change notification and replaces the previous
                // step object.
                CurrentStep = _progressbarItem;
            }

        }

        /// <summary>
        /// Chooses the source for a new task's name and BI object. That source is the previous
        /// task's object when Previous_Task_Id resolves, and otherwise the test case's own object.
        /// </summary>
        private void AssignDataFromPreviousTask(IFunctionalTask taskModel)
        {
            try
            {
                IBIObject previousTaskObj = null;
                if (!string.IsNullOrEmpty(taskModel.Previous_Task_Id))
                {
                    IFunctionalTask previousTask = CurrentTestCase.SelectedTasksCollection.Where(t => t.Id == taskModel.Previous_Task_Id).FirstOrDefault();
                    if (previousTask != null)
                    {
                        taskModel.Name = previousTask.Name;
                        previousTaskObj = previousTask.BiObject;
                    }
                    else
                    {
                        // A Previous_Task_Id that matches no task in the collection falls back to
                        // the test case's BI object, just as an empty id does.
                        taskModel.Name = CurrentTestCase.BiObject.Name;
                        previousTaskObj = CurrentTestCase.BiObject;
                    }
                }
                else
                {
                    taskModel.Name = CurrentTestCase.BiObject.Name;
                    previousTaskObj = CurrentTestCase.BiObject;
                }

                // Stores the result of Clone on the source object rather than the source reference
                // itself.
                taskModel.BiObject = previousTaskObj.Clone();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Steps the selection action.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void StepSelectionAction(object obj)
        {
            // Expects a RadDiagramShape whose Name is a FunctionalTaskType name. Any other
            // argument makes the cast yield null, and an unknown name makes Enum.Parse throw.
            RadDiagramShape shape = obj as RadDiagramShape;
            FunctionalTaskType type = (FunctionalTaskType)Enum.Parse(typeof(FunctionalTaskType), shape.Name.ToString());
            // The shape's Id becomes the task id, and the shape itself is passed so its Tag can
            // supply the previous task id.
            OnStepSelectionChange(type, shape.Id, shape);
        }

        /// <summary>
        /// Removes the task bound to a diagram shape, relinks the task that followed it and selects
        /// the first remaining task. If no task has the shape's id, nothing changes.
        /// </summary>
        public void DeleteTask(object value)
        {
            RadDiagramShape shape = value as RadDiagramShape;
            FunctionalTaskType type = (FunctionalTaskType)Enum.Parse(typeof(FunctionalTaskType), shape.Name.ToString());

            if (CurrentTestCase.SelectedTasksCollection.Where(t => t.Id == shape.Id).Count() > 0)
            {
                IFunctionalTask deleteTask = CurrentTestCase.SelectedTasksCollection.Where(t => t.Id == shape.Id).FirstOrDefault();
                CurrentTestCase.SelectedTasksCollection.Remove(deleteTask);

                // Only the first task that pointed at the deleted one is relinked, and its new
                // predecessor is the task just before it in collection order, not the deleted
                // task's own predecessor. For [A, B(prev A), C(prev B)], deleting B leaves C at
                // index 1, so C now follows A.
                if (CurrentTestCase.SelectedTasksCollection.Where(t => t.Previous_Task_Id == shape.Id).Count() > 0)
                {
                    for (int i = 0; i < CurrentTestCase.SelectedTasksCollection.Count; i++)
                    {
                        if (shape.Id.Equals(CurrentTestCase.SelectedTasksCollection[i].Previous_Task_Id))
                        {
                            if (i > 0)
                            {
                                CurrentTestCase.SelectedTasksCollection[i].Previous_Task_Id = CurrentTestCase.SelectedTasksCollection[i - 1].Id;
                            }
                            else
                            {
                                // A task that ends up first in the collection gets no predecessor.
                                CurrentTestCase.SelectedTasksCollection[i].Previous_Task_Id = null;
                            }

                            break;
                        }
                    }
                }

                IFunctionalTask nextTask = CurrentTestCase.SelectedTasksCollection.FirstOrDefault();
                if (nextTask != null)
                {
                    // The id matches an existing task, so the call only rebuilds the step for it
                    // and creates nothing.
                    OnStepSelectionChange(nextTask.Type, nextTask.Id, null);
                }
                else
                {
                    // With no tasks left, the step is captioned "NULL". It takes over the current
                    // step's Parameters, refreshed with the test case and plan, which requires
                    // CurrentStep to be set.
                    ProgressBarItem _progressbarItem = new ProgressBarItem()
                    {
                        Id = 1,
                        Text = "NULL",
                        Back = Visibility.Collapsed,
                        Next = Visibility.Collapsed
                    };

                    _progressbarItem.Parameters = this.CurrentStep.Parameters;
                    _progressbarItem.Parameters.SetParameterValue(ConstantNames.TestCase, CurrentTestCase);
                    _progressbarItem.Parameters.SetParameterValue(ConstantNames.TestPlan, TestPlan);
                    this.CurrentStep = _progressbarItem;
                }
            }
        }
    }
}
