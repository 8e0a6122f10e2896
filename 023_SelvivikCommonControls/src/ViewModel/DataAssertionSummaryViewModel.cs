/*
 * Backs a screen that lists the worksheet jobs of one Get task inside a functional test case and
 * lets the user add, delete, open, benchmark and assert them. OnViewModelLoaded pulls the test
 * plan, test case, job, task id and callbacks out of the current progress step's parameters and
 * binds JobCollection to that task's worksheet collection. Every action then finds the same task
 * again through GetParentTask. Benchmark, add and delete actions finish by persisting the whole
 * test case: the instance SaveTestCase picks an insert or an update stored procedure, and both
 * write the serialized model and then one data item per job. Long work runs behind BusyModel's
 * indicator, and failures are logged and in most actions also shown in an alert.
 */
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Functional;
using Selvivik.CommonControls.Views;
using Selvivik.Common;
using Selvivik.Common.Command;
using Selvivik.Common.Configuration;
using Selvivik.Common.Controls;
using Selvivik.Common.Data;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Selvivik.CommonControls.ViewModel
{
    /// <summary>
    /// CurrentStep must be set before OnViewModelLoaded runs, because that method returns without
    /// loading anything while CurrentStep or its Parameters is null, and GetParentTask and
    /// SaveTestCase also read through it.
    /// </summary>
    public class DataAssertionSummaryViewModel : DataModelBase, IViewModel
    {
        private IsBusyModel _busyModel;
        /// <summary>
        /// Created on first read, so every action can call SetBusyIndicator without a null check;
        /// assigning a new instance raises change notification so bindings move to it.
        /// </summary>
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

        private ProgressBarItem _currentStep;
        /// <summary>
        /// Every value this view model loads comes from this step's Parameters, and SaveTestCase
        /// writes the plan and test case back into them.
        /// </summary>
        public ProgressBarItem CurrentStep
        {
            get { return _currentStep; }
            set
            {
                _currentStep = value;
                OnPropertyChanged(() => CurrentStep);
            }
        }

        private SummaryJob _currentJob;
        /// <summary>
        /// Taken from the "Job" parameter with an as-cast, so it is null when that value is not a
        /// SummaryJob; the add and delete actions always put it first in the list sent to
        /// RefreshWorksheetsList.
        /// </summary>
        public SummaryJob CurrentJob
        {
            get { return _currentJob; }
            set
            {
                _currentJob = value;
                OnPropertyChanged(() => CurrentJob);
            }
        }

        private bool _readOnly;
        /// <summary>
        /// Set to true when the "DesignMode" parameter is VIEW, and to false for any other mode.
        /// </summary>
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
        /// Actions cast this to FunctionalTestCaseModel, so anything assigned here has to be that
        /// type for GetParentTask and the Power BI check to work.
        /// </summary>
        public Selvivik.ArchitectedInterfaces.ITestCaseModel TestCase { get; set; }

        /// <summary>
        /// Read from the step on load, passed to both save procedures, and has its Has_UnsavedData
        /// flag cleared after a save completes.
        /// </summary>
        private TestPlan TestPlan { get; set; }

        private ObservableCollection<JobBase> _jobCollection;
        /// <summary>
        /// Set to the parent task's WorksheetTaskcollection on load and after adding worksheets, so
        /// when both point at the same instance a change made through one is seen through the
        /// other.
        /// </summary>
        public ObservableCollection<JobBase> JobCollection
        {
            get
            {
                if (_jobCollection == null)
                {
                    _jobCollection = new ObservableCollection<JobBase>();
                }
                return _jobCollection;
            }
            set
            {
                _jobCollection = value;
                OnPropertyChanged(() => JobCollection);
            }
        }

        private GetTaskProperties _taskProperties;
        /// <summary>
        /// Copied from the task on load and copied back onto the task before benchmarks run; its
        /// DataRequestType is also pushed onto each job before it is benchmarked.
        /// </summary>
        public GetTaskProperties TaskProperties
        {
            get { return _taskProperties; }
            set
            {
                _taskProperties = value;
                OnPropertyChanged(() => TaskProperties);
            }
        }

        /// <summary>
        /// Callback read from the "RefreshDelegate" parameter. After an add or delete it receives
        /// CurrentJob followed by the task's remaining worksheet jobs, and it is skipped while
        /// null.
        /// </summary>
        private Action<List<JobBase>> RefreshWorksheetsList;
        /// <summary>
        /// Callback read from the "GetBrowserInstance" parameter; it is invoked after a successful
        /// Power BI session check and handed to the ManageWorksheets dialog.
        /// </summary>
        private Action GetBrowserInstance;

        public void DisposeViewModel()
        {

        }

        /// <summary>
        /// Reads every input of the screen from CurrentStep.Parameters. Any exception stops the
        /// remaining steps and is only logged, so later fields such as GetBrowserInstance keep
        /// their previous values, and the finally block clears the busy indicator on every path,
        /// including the early return.
        /// </summary>
        public void OnViewModelLoaded()
        {
            try
            {
                BusyModel.SetBusyIndicator(true, "Loading test plan...");

                if (CurrentStep == null || CurrentStep.Parameters == null)
                {
                    return;
                }

                TestPlan = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
                // A direct cast, unlike the as-cast above, so a value of another type throws
                // InvalidCastException here instead of giving null.
                TestCase = (Selvivik.ArchitectedInterfaces.ITestCaseModel)CurrentStep.Parameters.GetParameterValue(ConstantNames.TestCase);
                RefreshWorksheetsList = (Action<List<JobBase>>)CurrentStep.Parameters.GetParameterValue("RefreshDelegate");

                var job = CurrentStep.Parameters.GetParameterValue("Job");
                this.CurrentJob = job as SummaryJob;

                // The next line dereferences the result, so a missing or non-Get task throws here
                // and is caught by the logging handler.
                var task = GetParentTask();

                TaskProperties = task.Properties;

                this.JobCollection = task.WorksheetTaskcollection;

                // ReadOnly is changed only when a job with data is present and a design mode was
                // passed; otherwise it keeps its earlier value.
                if (CurrentJob != null && CurrentJob.Data != null)
                {
                    var designMode = CurrentStep.Parameters.GetParameterValue("DesignMode");
                    if (designMode != null)
                    {
                        this.ReadOnly = (Selvivik.ArchitectedInterfaces.DesignViewMode)designMode == Selvivik.ArchitectedInterfaces.DesignViewMode.VIEW;
                    }
                }

                this.GetBrowserInstance = (Action)CurrentStep.Parameters.GetParameterValue("GetBrowserInstance");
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
        /// Matches the "TaskId" parameter, turned into a string, against each selected task's Id
        /// and takes the first hit; for example a TaskId of 7 matches a task whose Id is "7".
        /// Returns null when nothing matches or the match is not a GetTaskModel.
        /// </summary>
        private GetTaskModel GetParentTask()
        {
            GetTaskModel task = null;

            var taskId = CurrentStep.Parameters.GetParameterValue("TaskId");
            var funtask = ((FunctionalTestCaseModel)TestCase).SelectedTasksCollection.Where(t => t.Id == taskId.ToString()).FirstOrDefault();
            if (funtask != null)
            {
                task = funtask as GetTaskModel;
            }
            return task;
        }

        /// <summary>
        /// Repeats the whole load, so it picks up the plan and test case that SaveTestCase wrote
        /// back into the step parameters.
        /// </summary>
        public void RefreshModelLoaded()
        {
            OnViewModelLoaded();
        }

        #region Commands
        /// <summary>
        /// Each command below is created on first read and the same instance is returned
        /// afterwards, so a bound control always keeps one command.
        /// </summary>
        private DelegateCommand<object> _addWorksheetsCommand;
        public DelegateCommand<object> AddWorksheetsCommand
        {
            get
            {
                if (_addWorksheetsCommand == null)
                {
                    _addWorksheetsCommand = new DelegateCommand<object>(AddWorksheetsAction);
                }
                return _addWorksheetsCommand;
            }
        }


        private DelegateCommand<object> _assertSelectedWorksheetsCommand;
        public DelegateCommand<object> AssertSelectedWorksheetsCommand
        {
            get
            {
                if (_assertSelectedWorksheetsCommand == null)
                {
                    _assertSelectedWorksheetsCommand = new DelegateCommand<object>(AssertSelectedWorksheetsAction);
                }
                return _assertSelectedWorksheetsCommand;
            }
        }

        private DelegateCommand<object> _benchmarkSelectedWorksheetsCommand;
        public DelegateCommand<object> BenchmarkSelectedWorksheetsCommand
        {
            get
            {
                if (_benchmarkSelectedWorksheetsCommand == null)
                {
                    _benchmarkSelectedWorksheetsCommand = new DelegateCommand<object>(BenchmarkSelectedWorksheetsAction);
                }
                return _benchmarkSelectedWorksheetsCommand;
            }
        }


        private DelegateCommand<object> _benchmarkWorksheetCommand;
        public DelegateCommand<object> BenchmarkWorksheetCommand
        {
            get
            {
                if (_benchmarkWorksheetCommand == null)
                {
                    _benchmarkWorksheetCommand = new DelegateCommand<object>(BenchmarkWorksheetAction);
                }
                return _benchmarkWorksheetCommand;
            }
        }

        private DelegateCommand<object> _deleteSelectedWorksheetsCommand;
        public DelegateCommand<object> DeleteSelectedWorksheetsCommand
        {
            get
            {
                if (_deleteSelectedWorksheetsCommand == null)
                {
                    _deleteSelectedWorksheetsCommand = new DelegateCommand<object>(DeleteSelectedWorksheetsAction);
                }
                return _deleteSelectedWorksheetsCommand;
            }
        }


        private DelegateCommand<object> _deleteWorksheetCommand;
        public DelegateCommand<object> DeleteWorksheetCommand
        {
            get
            {
                if (_deleteWorksheetCommand == null)
                {
                    _deleteWorksheetCommand = new DelegateCommand<object>(DeleteWorksheetAction);
                }
                return _deleteWorksheetCommand;
            }
        }


        private DelegateCommand<object> _navigateToWorksheetCommand;
        public DelegateCommand<object> NavigateToWorksheetCommand
        {
            get
            {
                if (_navigateToWorksheetCommand == null)
                {
                    _navigateToWorksheetCommand = new DelegateCommand<object>(NavigateToWorksheetAction);
                }
                return _navigateToWorksheetCommand;
            }
        }

        #endregion

        #region Actions
        /// <summary>
        /// Benchmarks one worksheet job passed as the command parameter. The parent task gets the
        /// current TaskProperties, runs its mandatory steps, and then the task's own copy of the
        /// job is benchmarked and the test case is saved.
        /// </summary>
        private async void BenchmarkWorksheetAction(object obj)
        {
            try
            {

                // A null parameter only clears the indicator; nothing runs and nothing is saved.
                if (obj == null)
                {
                    this.BusyModel.SetBusyIndicator(false);
                    return;
                }

                var benchmarkJob = (JobBase)obj;

                this.BusyModel.SetBusyIndicator(true, "Loading...");

                var getTask = GetParentTask();

                if (getTask != null)
                {
                    // Pushed onto the task before its mandatory steps, so they run with the
                    // properties as currently edited on this screen.
                    getTask.Properties = TaskProperties;

                    this.BusyModel.SetBusyIndicator(true, "Executing Mandatory Steps...");

                    var mappingTest = ((FunctionalTestCaseModel)TestCase);
                    // Only on a client and only for a Power BI connection: the BI model whose
                    // namespace matches the connection is looked up and its session checked. A
                    // failed login returns before any benchmark or save, and the finally block
                    // clears the indicator.
                    if (!Selvivik.Common.GlobalSharedData.Instance.IsServer && mappingTest.BIConnection.SelectedBrowser == Selvivik.Common.Browser.POWERBI)
                    {
                        var TempBIModels = TreeModelData.Instance.GetUserCollection(mappingTest.BIConnection.Mapping);
                        BIModel TempBIModel = TempBIModels.Where(r => r.Bi_namespace == mappingTest.BIConnection.Bi_namespace).FirstOrDefault();
                        Boolean loginsuccess = await BIOperationsManager.Instance.CheckConnectionSession(TempBIModel.BI_Type.softwareType, new List<BIModel> { TempBIModel });

                        if (!loginsuccess)
                        {
                            return;
                        }
                        else
                        {
                            if (GetBrowserInstance != null)
                            {
                                GetBrowserInstance();
                            }
                        }
                    }

                    var validationResult = await getTask.Execute_Mandatory(false, true);


                    this.BusyModel.SetBusyIndicator(true, "Retrieving worksheet data...");
                    try
                    {
                        // Swaps the passed object for the job with the same Id inside the task's
                        // collection, so the benchmark writes into the instance that SaveJobData
                        // later persists; with no match, nothing is benchmarked.
                        benchmarkJob = getTask.WorksheetTaskcollection.Where(j => j.Id == benchmarkJob.Id).FirstOrDefault();
                        if (benchmarkJob != null)
                        {
                            (benchmarkJob as DataJob).DataRequestType = TaskProperties.DataRequestType;

                            // The job needs its parent task set before Benchmark, which runs
                            // against that task.
                            benchmarkJob.ParentTask = getTask;
                            this.BusyModel.SetBusyIndicator(true, "Retrieving worksheet data for " + benchmarkJob.Name + "...");
                            await benchmarkJob.Benchmark(TestCase);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed benchmark is logged and shown, but the code goes on to the save
                        // below.
                        Logger4Net.WriteException(ex);
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = new TextBlock() { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = ex.Message },
                            Header = "Alert",
                            Owner = System.Windows.Application.Current.MainWindow
                        });
                    }

                    // Called whether or not the benchmark succeeded, which stores the
                    // mandatory-step and benchmark results held in the model.
                    this.SaveTestCase();
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                RadWindow.Alert(new DialogParameters()
                {
                    Content = new TextBlock() { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = ex.Message },
                    Header = "Alert",
                    Owner = System.Windows.Application.Current.MainWindow
                });
            }
            finally
            {
                this.BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Benchmarks every selected job in JobCollection in turn after one run of the parent
        /// task's mandatory steps, then saves. With nothing selected it shows the message for that
        /// code and returns, and the finally block clears the indicator.
        /// </summary>
        private async void BenchmarkSelectedWorksheetsAction(object obj)
        {
            this.BusyModel.SetBusyIndicator(true, "Loading...");
            try
            {
                if (JobCollection.Where(p => p.IsSelected).Count() == 0)
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = new TextBlock() { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1073").ToString() },
                        Header = "Alert",
                        Owner = System.Windows.Application.Current.MainWindow
                    });
                    return;
                }

                var getTask = GetParentTask();

                if (getTask != null)
                {
                    getTask.Properties = TaskProperties;

                    this.BusyModel.SetBusyIndicator(true, "Executing Mandatory Steps...");

                    var mappingTest = ((FunctionalTestCaseModel)TestCase);
                    // Same client-only Power BI session check as the single benchmark; a failed
                    // login ends the action before any mandatory step or save.
                    if (!Selvivik.Common.GlobalSharedData.Instance.IsServer && mappingTest.BIConnection.SelectedBrowser == Selvivik.Common.Browser.POWERBI)
                    {
                        var TempBIModels = TreeModelData.Instance.GetUserCollection(mappingTest.BIConnection.Mapping);
                        BIModel TempBIModel = TempBIModels.Where(r => r.Bi_namespace == mappingTest.BIConnection.Bi_namespace).FirstOrDefault();
                        Boolean loginsuccess = await BIOperationsManager.Instance.CheckConnectionSession(TempBIModel.BI_Type.softwareType, new List<BIModel> { TempBIModel });

                        if (!loginsuccess)
                        {
                            return;
                        }
                        else
                        {
                            if (GetBrowserInstance != null)
                            {
                                GetBrowserInstance();
                            }
                        }
                    }

                    // The mandatory steps and the benchmarks run on a thread-pool thread, so
                    // busy-indicator updates inside are made from off the UI thread; alerts are
                    // shown through the UI dispatcher.
                    await Task.Run(async () =>
                    {
                        var validationResult = await getTask.Execute_Mandatory(false, true);
                        // A non-empty validation result returns from the lambda only, so no job is
                        // benchmarked but the save after the Task.Run still runs.
                        if (!string.IsNullOrEmpty(validationResult))
                        {
                            return;
                        }

                        this.BusyModel.SetBusyIndicator(true, "Retrieving worksheet data...");
                        //Benchmarking all the SELECTED worksheets
                        foreach (var job in JobCollection.Where(j => j.IsSelected))
                        {
                            // This cast is outside the per-job try, so a selected job that is not
                            // a DataJob ends the loop and skips the save, reaching the outer alert
                            // instead.
                            var tempJob = (DataJob)job;
                            tempJob.ParentTask = getTask;
                            this.BusyModel.SetBusyIndicator(true, "Retrieving worksheet data for " + tempJob.Name + "...");
                            try
                            {
                                tempJob.DataRequestType = TaskProperties.DataRequestType;
                                // A failure here is logged and alerted and the loop carries on
                                // with the next selected job.
                                await tempJob.Benchmark(TestCase);
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                                System.Windows.Application.Current.Dispatcher.Invoke(() => RadWindow.Alert(new DialogParameters()
                                {
                                    Content = new TextBlock() { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = ex.Message },
                                    Header = "Alert",
                                    Owner = System.Windows.Application.Current.MainWindow
                                }));
                            }
                        }
                    });

                    // Task.Run unwraps the returned task and it is awaited, so the finally block
                    // clears the indicator only after the save finishes.
                    await Task.Run(() => this.SaveTestCase());
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                RadWindow.Alert(new DialogParameters()
                {
                    Content = new TextBlock() { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = ex.Message },
                    Header = "Alert",
                    Owner = System.Windows.Application.Current.MainWindow
                });
            }
            finally
            {
                this.BusyModel.SetBusyIndicator(false);
            }

            return;
        }

        /// <summary>
        /// Deletes one worksheet job after the user confirms, keeps the task's page objects, the
        /// refresh callback and the stored test case in step with it, and saves. Declining leaves
        /// everything unchanged.
        /// </summary>
        private void DeleteWorksheetAction(object obj)
        {
            try
            {
                // Returns before the indicator is set, so nothing needs clearing.
                if (obj == null)
                {
                    return;
                }

                var task = GetParentTask();

                this.BusyModel.SetBusyIndicator(true, "Loading...");

                if (RadWindowConfirmation.Confirm("By deleting Worksheet, benchmark data & rules created on this sheet will be deleted automatically." + Environment.NewLine + " Do you want to continue?"))
                {
                    var worksheetToDelete = obj as DataJob;

                    // Removing from both collections covers the case where they are different
                    // instances; when they are the same, the second Remove just returns false.
                    task.WorksheetTaskcollection.Remove(worksheetToDelete);

                    this.JobCollection.Remove(worksheetToDelete);

                    // Deselects every page object whose name equals the deleted job's name, so the
                    // sheet no longer shows as chosen in the task's worksheet list.
                    task.WorksheetsCollection.Where(s => ((PageObject)s).Name == worksheetToDelete.Name).ToList().ForEach(e => ((PageObject)e).Selected = false);

                    if (RefreshWorksheetsList != null)
                    {
                        // The list sent to the callback is CurrentJob followed by the task's
                        // remaining worksheets; for example with three worksheets left it holds
                        // four entries.
                        var selectedJobs = new List<JobBase>();
                        selectedJobs.Add(CurrentJob);
                        selectedJobs.AddRange(task.WorksheetTaskcollection.ToList());
                        RefreshWorksheetsList(selectedJobs);
                    }

                    this.SaveTestCase();
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                RadWindow.Alert(new DialogParameters()
                {
                    Content = new TextBlock() { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = ex.Message },
                    Header = "Alert",
                    Owner = System.Windows.Application.Current.MainWindow
                });
            }
            finally
            {
                this.BusyModel.SetBusyIndicator(false);
            }

            return;
        }

        /// <summary>
        /// Deletes all selected worksheet jobs of the parent task after one confirmation, then
        /// refreshes and saves. Selection is checked on the task's own collection, and with nothing
        /// selected an alert is shown and nothing changes.
        /// </summary>
        private void DeleteSelectedWorksheetsAction(object obj)
        {
            try
            {
                var task = GetParentTask();

                if (task.WorksheetTaskcollection == null || task.WorksheetTaskcollection.Where(p => p.IsSelected).Count() == 0)
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = new TextBlock() { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1073").ToString() },
                        Header = "Alert",
                        Owner = System.Windows.Application.Current.MainWindow
                    });
                    return;
                }

                this.BusyModel.SetBusyIndicator(true, "Loading...");
                if (RadWindowConfirmation.Confirm("By deleting Worksheet, benchmark data & rules created on this sheet will be deleted automatically." + Environment.NewLine + "Do you want to continue ?"))
                {
                    // The selected jobs are copied to a list first because removing items from the
                    // collection while enumerating it directly would throw.
                    foreach (var wsTask in task.WorksheetTaskcollection.Where(p => p.IsSelected).ToList())
                    {
                        task.WorksheetTaskcollection.Remove(wsTask);
                        this.JobCollection.Remove(wsTask);
                    }

                    // Unlike the single delete, every page object of the task is deselected, not
                    // only those whose names match the deleted jobs.
                    task.WorksheetsCollection.ToList().ForEach(e => ((PageObject)e).Selected = false);

                    if (RefreshWorksheetsList != null)
                    {
                        var selectedJobs = new List<JobBase>();
                        selectedJobs.Add(CurrentJob);
                        selectedJobs.AddRange(task.WorksheetTaskcollection.ToList());
                        // Marks CurrentJob and every remaining worksheet job as selected before
                        // handing them to the callback.
                        selectedJobs.ForEach(j => j.IsSelected = true);
                        RefreshWorksheetsList(selectedJobs);
                    }

                    this.SaveTestCase();
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                RadWindow.Alert(new DialogParameters()
                {
                    Content = new TextBlock() { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = ex.Message },
                    Header = "Alert",
                    Owner = System.Windows.Application.Current.MainWindow
                });
            }
            finally
            {
                this.BusyModel.SetBusyIndicator(false);
            }

            return;
        }

        /// <summary>
        /// Raises the navigation event for the job passed as the command parameter, carrying the
        /// parent task's Id as Plan; a null parameter does nothing, and errors are only logged.
        /// </summary>
        private void NavigateToWorksheetAction(object obj)
        {
            try
            {
                if (obj != null)
                {
                    var dataJob = obj as JobBase;
                    var task = GetParentTask();

                    EventsHandler.RaiseOnNavigationViewChanged(this, new CommonEventArgs() { Plan = task.Id, Data = dataJob, Name = dataJob.Name });
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Opens the worksheet manager modally. Once it closes, the screen picks up the task's
        /// worksheet collection, which may have changed, refreshes the list, and saves. An error
        /// is logged and shown, and turns the busy indicator off.
        /// </summary>
        private async void AddWorksheetsAction(object obj)
        {
            try
            {
                // The dialog is built before the busy indicator is set, so a failure in that part
                // is reported with the indicator untouched.
                var lWindow = new RadWindow();
                lWindow.Header = "Add Worksheets";

                lWindow.Height = 400;
                lWindow.Width = 550;
                lWindow.Owner = System.Windows.Application.Current.MainWindow;
                lWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                lWindow.ResizeMode = System.Windows.ResizeMode.NoResize;
                lWindow.VerticalAlignment = System.Windows.VerticalAlignment.Top;

                this.BusyModel.SetBusyIndicator(true, "Loading ...");

                var getTask = GetParentTask();

                var oldWS = getTask.WorksheetTaskcollection.Where(j => j.IsSelected).Select(j => j.Name).ToList();

                lWindow.Content = new ManageWorksheets(getTask, TestCase, GetBrowserInstance);
                // ShowDialog blocks until the manager closes, so the lines after it see whatever
                // the dialog changed on getTask.
                lWindow.ShowDialog();

                // Assigning the property raises change notification, so the list rebinds even if
                // the dialog replaced the collection instance.
                JobCollection = getTask.WorksheetTaskcollection;

                if (RefreshWorksheetsList != null)
                {
                    var selectedJobs = new List<JobBase>();
                    selectedJobs.Add(CurrentJob);
                    selectedJobs.AddRange(getTask.WorksheetTaskcollection.ToList());
                    RefreshWorksheetsList(selectedJobs);
                }

                // On this path the indicator is cleared by the finally block inside SaveTestCase,
                // since this method has no finally of its own.
                await Task.Run(() => SaveTestCase());
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                this.BusyModel.SetBusyIndicator(false);
                RadWindow.Alert(new DialogParameters()
                {
                    Content = new TextBlock() { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = ex.Message },
                    Header = "Alert",
                    Owner = System.Windows.Application.Current.MainWindow
                });
            }
        }

        /// <summary>
        /// Runs the parent task's mandatory steps and then Run on each selected job in
        /// JobCollection, off the UI thread. It neither sets TaskProperties nor saves, and an outer
        /// failure is only logged, with no alert.
        /// </summary>
        private async void AssertSelectedWorksheetsAction(object obj)
        {
            try
            {
                this.BusyModel.SetBusyIndicator(true, "Loading...");

                if (JobCollection.Where(p => p.IsSelected).Count() == 0)
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = new TextBlock() { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1073").ToString() },
                        Header = "Alert",
                        Owner = System.Windows.Application.Current.MainWindow
                    });
                    return;
                }

                var getTask = GetParentTask();
                if (getTask != null)
                {

                    this.BusyModel.SetBusyIndicator(true, "Executing Mandatory Steps...");

                    await Task.Run(async () =>
                    {
                        // The value returned here is not inspected, so the assertions run whatever
                        // the mandatory steps report.
                        await getTask.Execute_Mandatory(false, true);

                        this.BusyModel.SetBusyIndicator(true, "Retrieving worksheet data...");
                        foreach (var job in JobCollection.Where(j => j.IsSelected))
                        {
                            var tempJob = (DataJob)job;
                            tempJob.ParentTask = getTask;
                            this.BusyModel.SetBusyIndicator(true, "Asserting worksheet data for " + tempJob.Name + "...");
                            try
                            {
                                // Per-job failures are logged and alerted through the dispatcher,
                                // and the loop continues with the next selected job.
                                await tempJob.Run(TestCase);
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                                System.Windows.Application.Current.Dispatcher.Invoke(() => RadWindow.Alert(new DialogParameters()
                                {
                                    Content = new TextBlock() { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = ex.Message },
                                    Header = "Alert",
                                    Owner = System.Windows.Application.Current.MainWindow
                                }));
                            }
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                this.BusyModel.SetBusyIndicator(false);
            }
        }
        #endregion

        #region Save Test Case Handling
        /// <summary>
        /// Persists the whole test case and then stores the plan and test case back into the step
        /// parameters. Any exception is logged only, and the finally block always clears the busy
        /// indicator.
        /// </summary>
        private async Task SaveTestCase()
        {
            bool markerISBusy = true;

            try
            {
                BusyModel.SetBusyIndicator(true, "Saving TestPlan");
                {
                    BusyModel.SetBusyIndicator(true, "Saving TestCases");

                    // An Id of zero means the test case has no row yet: for example a new case
                    // goes to the insert procedure, receives a key such as 42, and every later
                    // save with Id 42 takes the update path.
                    if (TestCase.Id == 0)
                    {
                        DataAssertionSummaryViewModel.SaveTestCase(TestPlan, TestPlan.BIModel, TestCase as FunctionalTestCaseModel);
                    }
                    else
                    {
                        DataAssertionSummaryViewModel.UpdateTestCase(TestPlan, TestPlan.BIModel, TestCase as FunctionalTestCaseModel);
                    }
                }

                // Writing the objects back lets a later RefreshModelLoaded read the same
                // instances, including the Id the insert set.
                CurrentStep.Parameters.SetParameterValue(ConstantNames.TestPlan, TestPlan);
                CurrentStep.Parameters.SetParameterValue(ConstantNames.TestCase, TestCase);
                // Reached only when neither static save threw out; both log their own errors and
                // rethrow them, so a failed database write leaves the flag set.
                TestPlan.Has_UnsavedData = false;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                if (markerISBusy)
                {
                    BusyModel.SetBusyIndicator(false, "Saving TestCases");
                }

            }
        }

        /// <summary>
        /// Inserts a new functional test case row for the plan and connection in the connection's
        /// repository database, reads the generated key back onto the model, then stores every
        /// job's data. Errors are logged and rethrown.
        /// </summary>
        public static void SaveTestCase(TestPlan testPlan, BIModel bIModel, FunctionalTestCaseModel tcModel)
        {
            try
            {
                // Culture settings are applied before any values are bound to the command.
                ConfigurationHelper.SetCultureSettings();

                // The repository is registered first so that the lookup by its display name on the
                // next line can find it.
                DBManager.AddDatabase(bIModel.Repository);
                var db = DBManager.Databases[bIModel.Repository.Display_name];
                using (var cmd = Selvivik.Common.Data.DB.CreateProcedure(db, "INSERT_FUNCTIONAL_TESTCASE"))
                {
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    cmd.SetParameter("V_TP_NAME", testPlan.Name);
                    cmd.SetParameter("V_CONN_ID", bIModel.Id);
                    cmd.SetParameter("V_CONN_USER", bIModel.ActualUserName);
                    // TypeNameHandling.Auto adds a $type entry wherever a value's runtime type
                    // differs from its declared type, so the concrete task and job types are
                    // recorded in the stored JSON.
                    cmd.SetParameter("V_TCJSON", JsonConvert.SerializeObject(tcModel, new JsonSerializerSettings
                    {
                        ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                        TypeNameHandling = TypeNameHandling.Auto
                    }));
                    cmd.SetParameter("V_DIAGRAMXML", tcModel.DiagramDesingerXml);
                    cmd.SetParameter("V_DESCRIPTION", tcModel.Description);
                    cmd.ExecuteNonQuery();
                    // The new key is written back onto the model, so the next save sees a non-zero
                    // Id and goes down the update path instead of inserting a second row. If the
                    // output is null, ToString throws and the catch below logs and rethrows it,
                    // leaving Id at zero.
                    tcModel.Id = int.Parse(cmd.GetParameterValue("V_TC_ID").ToString());
                    Selvivik.Common.Data.DB.Close(cmd);
                }

                // Job data is saved only after the test case row is written, and it is keyed by
                // each task's Id and each job's Id.
                SaveJobData(tcModel);
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                throw;
            }
        }


        /// <summary>
        /// Writes one data-store item per job, grouped by task type. Open and Get tasks store their
        /// selected subtasks and all their set jobs; Get tasks also store every worksheet job;
        /// Switch tasks store only their selected subtasks; any other task type stores nothing. For
        /// example a Get task with one selected subtask, two set jobs and four worksheets makes
        /// seven calls.
        /// </summary>
        private static void SaveJobData(FunctionalTestCaseModel tcModel)
        {
            foreach (var task in tcModel.SelectedTasksCollection)
            {
                switch (task.Type)
                {
                    case Selvivik.ArchitectedInterfaces.FunctionalTaskType.Open:
                        foreach (var job in ((OpenTaskModel)task).SubTaskCollection.Where(j => j.IsSelected))
                        {
                            DBManager.SaveDataStoreItem(((OpenTaskModel)task).Id, job.Id, job.Data, job.Type);
                        }
                        foreach (var job in ((OpenTaskModel)task).SetJobsCollection)
                        {
                            DBManager.SaveDataStoreItem(((OpenTaskModel)task).Id, job.Id, job.Data, job.Type);
                        }
                        break;
                    case Selvivik.ArchitectedInterfaces.FunctionalTaskType.Get:
                        var getTask = (GetTaskModel)task;

                        foreach (var job in getTask.SubTaskCollection.Where(j => j.IsSelected))
                        {
                            DBManager.SaveDataStoreItem(getTask.Id, job.Id, job.Data, job.Type);
                        }
                        foreach (var job in getTask.SetJobsCollection)
                        {
                            DBManager.SaveDataStoreItem(getTask.Id, job.Id, job.Data, job.Type);
                        }

                        foreach (var job in getTask.WorksheetTaskcollection)
                        {
                            // Worksheet jobs store their Source_Model_Xml as UTF-8 bytes instead
                            // of job.Data; a null value makes GetBytes throw, which goes out
                            // through the calling save method.
                            byte[] TempSourceModelXmlAsBytes = System.Text.Encoding.UTF8.GetBytes(((job as DataJob).Source_Model_Xml));
                            DBManager.SaveDataStoreItem(getTask.Id, job.Id, TempSourceModelXmlAsBytes, job.Type);
                        }

                        break;

                    case Selvivik.ArchitectedInterfaces.FunctionalTaskType.Switch:
                        var switchTask = (SwitchTaskModel)task;

                        foreach (var job in switchTask.SubTaskCollection.Where(j => j.IsSelected))
                        {
                            DBManager.SaveDataStoreItem(switchTask.Id, job.Id, job.Data, job.Type);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Unlike SaveTestCase, this expects tcModel.Id to already be set and sends the user under
        /// V_USER_NAME instead of V_CONN_USER. The procedure returns no key. Failures are logged
        /// and rethrown to the caller.
        /// </summary>
        public static void UpdateTestCase(TestPlan testPlan, BIModel bIModel, FunctionalTestCaseModel tcModel)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(bIModel.Repository);
                var db = DBManager.Databases[bIModel.Repository.Display_name];
                // Within the using block the same parameters are bound as for the insert, plus
                // V_TC_ID as an input, so the stored JSON, diagram and description take the same
                // shape on both paths.
                using (var cmd = Selvivik.Common.Data.DB.CreateProcedure(db, "UPDATE_FUNCTIONAL_TESTCASE"))
                {
                    cmd.SetParameter("V_TC_ID", tcModel.Id);
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    cmd.SetParameter("V_TP_NAME", testPlan.Name);
                    cmd.SetParameter("V_CONN_ID", bIModel.Id);
                    cmd.SetParameter("V_USER_NAME", bIModel.ActualUserName);
                    cmd.SetParameter("V_TCJSON", JsonConvert.SerializeObject(tcModel, new JsonSerializerSettings
                    {
                        ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                        TypeNameHandling = TypeNameHandling.Auto
                    }));
                    cmd.SetParameter("V_DIAGRAMXML", tcModel.DiagramDesingerXml);
                    cmd.SetParameter("V_DESCRIPTION", tcModel.Description);
                    cmd.ExecuteNonQuery();
                    Selvivik.Common.Data.DB.Close(cmd);
                }

                // Every job data item is written again on each update, the same way as after an
                // insert.
                SaveJobData(tcModel);
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                throw;
            }
        }
        #endregion

    }

}
