/*
 * Runs the validation rules of a data job and shows their results, working through a step object
 * (CurrentStep_Mapping). That step's Parameters bag carries the test plan, test case, job,
 * settings and compare model from one step to the next. Loading and the run command read those
 * parameters, and the run calls RunRules on the job; picking a run-history row copies its status
 * and rule data into bound properties. Navigation and saving write state back into the same bag
 * and publish the step through the application event aggregator. The constructor subscribes to
 * static EventsHandler events; closing the matching test plan cancels the token source, removes
 * those subscriptions and disposes the models.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Selvivik.Entities;
using Selvivik.Common.Logging;
using Selvivik.Common.Command;
using Selvivik.Common.Events;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Behaviors;
using System.Text;
using System.Threading;
using System.Windows;
using Selvivik.Data;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.CommonControls.Model;
using System.Data.Common;
using Selvivik.Common.Data;
using Selvivik.ArchitectedInterfaces;
using Korzh.EasyQuery.ModelEditor;
using System.Text.RegularExpressions;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;

namespace Selvivik.CommonControls.ViewModel
{
    public class Run_validation_ViewModel : SelvivikViewModelBase, IViewModel
    {
        #region Private Members

        /// <summary>
        /// Step object whose Parameters bag is shared between steps; it must be set before
        /// OnViewModelLoaded, the run command, navigation, disposal or any assignment to Settings,
        /// since all of them dereference it.
        /// </summary>
        private ProgressBarItem _CurrentStep_Mapping;
        private string _ruleDescription = "";
        private string _ruleStatus = "";
        private string _noRulesWaterMark;
        private DataValidationResults _selectedRow;
        private DataTable _errResults;
        private Visibility _noRulesVisibility = Visibility.Collapsed;
        private bool _onRun = false;
        /// <summary>
        /// Starts as an empty TestPlan so that Id and Has_UnsavedData can be read before the real
        /// plan is loaded from the step parameters.
        /// </summary>
        private TestPlan _testPlan = new TestPlan();
        /// <summary>
        /// Created lazily by the Task_Canceller getter and cancelled when the matching test plan is
        /// closed.
        /// </summary>
        private CancellationTokenSource _Task_Canceller;

        #endregion Private Members

        #region Public Properties
      
        public ProgressBarItem CurrentStep_Mapping
        {
            get
            {
                return _CurrentStep_Mapping;
            }
            set
            {
                _CurrentStep_Mapping = value;
                // A non-null step is marked selected and gets its header background set; assigning
                // null only clears the field and still raises the change notification.
                if (value != null)
                {
                    value.IsSelected = true;
                    value.HeaderBackground = "#FFD9D9D9";
                }
                OnPropertyChanged(() => CurrentStep_Mapping);
            }
        }

        public string NoRulesWaterMark
        {
            get
            {
                // Null is normalised to an empty string on read, so bindings receive an empty
                // string rather than null.
                if (string.IsNullOrEmpty(_noRulesWaterMark))
                {
                    _noRulesWaterMark = string.Empty;
                }
                return _noRulesWaterMark;
            }
            set
            {
                _noRulesWaterMark = value;
                OnPropertyChanged("NoRulesWaterMark");
            }
        }
        public DataValidationResults SelectedRow
        {
            get
            {
                return _selectedRow;
            }
            set
            {
                // A null assignment is ignored and the previous row stays selected, so clearing
                // the grid selection does not blank the displayed results.
                if (value != null)
                {
                    _selectedRow = value;
                    OnPropertyChanged("SelectedRow");
                    // Copies the chosen row's status and rule data into RuleStatus and ErrResults
                    // so the details pane follows the selection.
                    SelectDataGridView(value);
                }
            }
        }
        public string RuleDescription
        {
            get
            {
                if (string.IsNullOrEmpty(_ruleDescription))
                {
                    _ruleDescription = string.Empty;
                }
                return _ruleDescription;
            }
            set
            {
                _ruleDescription = value;
                OnPropertyChanged("RuleDescription");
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
        public DataTable ErrResults
        {
            get
            {
                // Created lazily as an empty table so the results grid has something to bind to
                // before any row is selected.
                if (_errResults == null)
                {
                    _errResults = new DataTable();
                }
                return _errResults;
            }
            set
            {
                _errResults = value;
                OnPropertyChanged("ErrResults");
            }
        }
        /// <summary>
        /// RuleStatus receives the row's STATUS as text before the data is read, so a failure
        /// reading RULEDATA is logged but still leaves the new status with the previous ErrResults
        /// table.
        /// </summary>
        private void SelectDataGridView(DataValidationResults DRV, bool IsCleaned = false)
        {
            if (DRV == null) return;
            RuleStatus = DRV.STATUS.ToString();
            try
            {
                ErrResults = DRV.RULEDATA;
            }            
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

        }
        public Visibility NoRulesVisibility { get { return _noRulesVisibility; } set { _noRulesVisibility = value; OnPropertyChanged("NoRulesVisibility"); } }
        public bool OnRun
        {
            get
            {
                return _onRun;
            }
            set
            {
                _onRun = value;
                OnPropertyChanged("OnRun");
            }
        }
        public TestPlan Test_Plan
        {
            get
            {
                return _testPlan;
            }
            set
            {
                _testPlan = value;
            }
        }
        public CancellationTokenSource Task_Canceller
        {
            get
            {
                // Created on first read, so callers get a non-null source; the same source is
                // reused until the setter replaces it.
                if (_Task_Canceller == null)
                {
                    _Task_Canceller = new CancellationTokenSource();
                }
                return _Task_Canceller;
            }
            set
            {
                _Task_Canceller = value;
                OnPropertyChanged(() => Task_Canceller);
            }
        }

        private IsBusyModel _Is_busyModel;
        public IsBusyModel Is_BusyModel
        {
            get
            {
                if (_Is_busyModel == null)
                {
                    // Lazily created so every action can call SetBusyIndicator without a null
                    // check.
                    _Is_busyModel = new IsBusyModel();
                }
                return _Is_busyModel;
            }
            set
            {
                _Is_busyModel = value;
                OnPropertyChanged(() => Is_BusyModel);
            }
        }
        private bool _ResultDataview;
        public bool ResultDataview
        {
            get
            {
                return _ResultDataview;
            }
            set
            {
                _ResultDataview = value;
                OnPropertyChanged(() => ResultDataview);
            }
        }

        private DataTable _Source_Data;
        public DataTable Source_Data
        {
            get
            {
                return _Source_Data;
            }
            set
            {
                _Source_Data = value;
                OnPropertyChanged(() => Source_Data);
            }
        }

        private MappingColumnCollection _Source_Cols_Mapping;
        public MappingColumnCollection Source_Cols_Mapping
        {
            get
            {
                if (_Source_Cols_Mapping == null)
                {
                    _Source_Cols_Mapping = new MappingColumnCollection();
                }
                return _Source_Cols_Mapping;
            }
            set
            {
                _Source_Cols_Mapping = value;
                OnPropertyChanged(() => Source_Cols_Mapping);
            }
        }

        private string _Source_tab_Name;
        public string Source_tab_Name
        {
            get
            {
                if (string.IsNullOrEmpty(_Source_tab_Name))
                {
                    _Source_tab_Name = string.Empty;
                }
                return _Source_tab_Name;
            }
            set
            {
                _Source_tab_Name = value;
                OnPropertyChanged(() => Source_tab_Name);
            }
        }

        private string _Compid;
        public string Compid
        {
            get
            {
                if (string.IsNullOrEmpty(_Compid))
                {
                    _Compid = string.Empty;
                }
                return _Compid;
            }
            set
            {
                _Compid = value;
                OnPropertyChanged(() => Compid);
            }
        }

        private DataCompareSettings _settings;
        public DataCompareSettings Settings
        {
            get
            {
                if (_settings == null)
                {
                    _settings = new DataCompareSettings();
                }
                return _settings;
            }
            set
            {
                _settings = value;
                // Also stores the new settings in the step's Parameters, so CurrentStep_Mapping
                // must be non-null whenever Settings is assigned; the lazy getter does not touch
                // the step.
                CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.Settings, value);
                OnPropertyChanged(() => Settings);
            }
        }
        private DataCompareModel _DataCompare_Model;
        public DataCompareModel DataCompare_Model
        {
            get
            {
                // Lazily created; if RefreshModelLoaded stores null because the step holds no
                // compare model, the next read here creates a fresh empty one.
                if (_DataCompare_Model == null)
                {
                    _DataCompare_Model = new DataCompareModel();
                }
                return _DataCompare_Model;
            }
            set
            {
                _DataCompare_Model = value;
                OnPropertyChanged(() => DataCompare_Model);
            }
        }

        #endregion Public Properties

        #region Commands

        /// <summary>
        /// Command for NavigationCommand action
        /// </summary>
        private DelegateCommand<string> _navigationCommand;
        public DelegateCommand<string> NavigationCommand
        {
            get
            {
                if (_navigationCommand == null)
                {
                    // The command parameter string is passed to NavigationAction, which picks the
                    // target step from it.
                    _navigationCommand = new DelegateCommand<string>(NavigationAction);
                }
                return _navigationCommand;
            }
        }


        /// <summary>
        /// Command for BtnRunAtServerClick action
        /// </summary>
        private DelegateCommand<object> _BtnRunAtServerClick;
        public DelegateCommand<object> BtnRunAtServerClick
        {
            get
            {
                if (_BtnRunAtServerClick == null)
                {
                    // Bound to the run button; the command parameter is passed through but not
                    // read by the action.
                    _BtnRunAtServerClick = new DelegateCommand<object>(BtnRunAtServerClickAction);
                }
                return _BtnRunAtServerClick;
            }
        }
        private DelegateCommand _closeCommand;
        public DelegateCommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                {
                    _closeCommand = new DelegateCommand(CloseAction);
                }
                return _closeCommand;
            }

        }

        /// <summary>
        /// When IsServer is set it returns at once; otherwise it raises RaiseOnDCTCSave with the
        /// test plan as sender and the compare model as data. Errors are logged, and the finally
        /// clears the busy indicator on every path.
        /// </summary>
        private async void CloseAction()
        {
            bool disableBusyIndicator = true;
            try
            {
                if (GlobalSharedData.Instance.IsServer) return;

                EventsHandler.RaiseOnDCTCSave(this.Test_Plan, new CommonEventArgs() { Data = this.DataCompare_Model });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                if (disableBusyIndicator)
                {
                    Is_BusyModel.SetBusyIndicator(false);
                }
            }
        }
        #endregion Commands

        #region Constructors
        /// <summary>
        /// Identifiers are stored before the event subscriptions are made, and the results view
        /// starts hidden until a run is started.
        /// </summary>
        public Run_validation_ViewModel(string tablename, string Compid)
        {
            this.Compid = Compid;
            Source_tab_Name = tablename;
            InitializeData();
            ResultDataview = false;
        }
        #endregion Constructors

        #region Private Members
        /// <summary>
        /// Subscribes to three static events. These subscriptions keep this instance reachable from
        /// the static handler until UnInitializeData removes them, which happens only when the
        /// matching test plan is closed.
        /// </summary>
        private void InitializeData()
        {
            EventsHandler.OnChanged += EventsHandler_OnChanged;
            EventsHandler.OnTPClosed += EventsHandler_OnTPClosed;
            EventsHandler.OnDCSave += EventsHandler_OnDCSave;
        }
        /// <summary>
        /// Removes every subscription made in InitializeData from the static EventsHandler.
        /// </summary>
        private void UnInitializeData()
        {
            EventsHandler.OnChanged -= EventsHandler_OnChanged;
            EventsHandler.OnTPClosed -= EventsHandler_OnTPClosed;
            EventsHandler.OnDCSave -= EventsHandler_OnDCSave;
        }
        /// <summary>
        /// Reports whether cancellation was requested. The Task_Canceller getter creates a source
        /// when none exists, so the null check always passes, and a freshly created source reports
        /// false.
        /// </summary>
        private bool VerifyCancellationToken()
        {
            bool isCancelled = false;
            if (Task_Canceller != null)
            {
                return Task_Canceller.IsCancellationRequested;
            }
            return isCancelled;
        }

        /// <summary>
        /// Handles the close of a test plan. Only events carrying a TestPlan whose Id equals this
        /// plan's Id are acted on; e.Close is the reply the raiser reads back.
        /// </summary>
        private void EventsHandler_OnTPClosed(object sender, CommonEventArgs e)
        {
            if (e.Data != null && e.Data is TestPlan)
            {
                var d = (TestPlan)e.Data;
                //Checking the testplan object is the one being closed
                if (d.Id == Test_Plan.Id)
                {
                    // Closing is agreed by default; only unsaved data can turn it off.
                    e.Close = true;

                    if (Test_Plan.Has_UnsavedData)
                    {
                        // When a single plan is closed, the user is asked to confirm. On
                        // application shutdown no dialog is shown: the close is refused and
                        // HasUnsavedData is set on the event args so the caller can handle the
                        // unsaved plan.
                        if (!e.isApplicationClose)
                        {
                            #region Unsaved Data
                            // Prompt a dialog (using the RadWindow) to confirm closing with unsaved data.
                            DialogParameters prm = new DialogParameters();
                            prm.Owner = (ContentControl)Application.Current.MainWindow;
                            prm.DialogStartupLocation = WindowStartupLocation.CenterOwner;
                            prm.Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV383").ToString();
                            // The dialog result rewrites e.Close: confirming drops the unsaved
                            // flag and allows the close, while declining keeps the flag and
                            // refuses it.
                            prm.Closed = (object s, WindowClosedEventArgs args) =>
                            {
                                if (args.DialogResult == true) // if the user confirmed closing
                                {
                                    e.Close = true;
                                    Test_Plan.Has_UnsavedData = false;

                                }
                                else
                                {
                                    e.Close = false;
                                    Test_Plan.Has_UnsavedData = true;
                                    return;
                                }
                            };

                            RadWindow.Confirm(prm);
                            #endregion
                        }
                        else
                        {
                            Test_Plan.Has_UnsavedData = true;
                            e.Close = false;
                            e.HasUnsavedData = true;
                        }

                    }
                    // Once closing is agreed, pending work is cancelled first, then the event
                    // subscriptions are removed so no handler runs on a disposed instance, and
                    // finally the models are disposed.
                    if (e.Close)
                    {
                        Task_Canceller.Cancel();
                        UnInitializeData();
                        Dispose();
                    }

                }
            }
        }

        /// <summary>
        /// Set after the first Dispose so that repeated calls release the managed models only once.
        /// </summary>
        private bool disposed;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Managed models are released only on the first call with disposing true, while the base
        /// Dispose runs on every call. Reading DataCompare_Model here creates a model if none
        /// exists, and CurrentStep_Mapping must already be set.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {

            if (!disposed)
            {
                if (disposing)
                {
                    // Release managed resources.
                    DataCompare_Model.Dispose();
                    CurrentStep_Mapping.Dispose();
                }
            }
            disposed = true;
            base.Dispose(disposing);
        }
        /// <summary>
        /// Handles the shared change event. Name-typed events are ignored unless they carry this
        /// plan's name, compared case-insensitively. The finally clears the busy indicator on every
        /// path, including those early returns.
        /// </summary>
        private void EventsHandler_OnChanged(object sender, CommonEventArgs e)
        {
            try
            {
                if (e.TypeId == EventArgType.Name)
                {
                    if (string.IsNullOrEmpty(e.Name)) return;
                    if (!Test_Plan.Name.Equals(e.Name, StringComparison.InvariantCultureIgnoreCase)) return;
                }
                else
                {
                    Is_BusyModel.SetBusyIndicator(false);
                }
            }
            catch (Exception err)
            {
                Logger4Net.WriteException(err);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Reacts only when the sender is this plan, matched by Id; the sender must be a TestPlan
        /// because the cast sits outside the try. In every matching case, including the IsServer
        /// return, the finally clears the busy indicator.
        /// </summary>
        private void EventsHandler_OnDCSave(object sender, CommonEventArgs e)
        {
            if (((TestPlan)sender).Id == this.Test_Plan.Id)
            {
                try
                {
                    if (GlobalSharedData.Instance.IsServer) return;
                }
                catch (Exception err)
                {
                    Logger4Net.WriteException(err);
                }
                finally
                {
                    Is_BusyModel.SetBusyIndicator(false);
                }
            }
        }
        /// <summary>
        /// action for  NavigationCommand
        /// </summary>
        public async void NavigationAction(object item)
        {
            // Sets the step's target and publishes it; culture settings are applied before any
            // message text is read.
            ConfigurationHelper.SetCultureSettings();
            // While an operation is busy on a client, navigation is refused with an alert. It
            // returns before touching the busy indicator, so the running operation keeps control
            // of it.
            if (Is_BusyModel.IsBusy && !GlobalSharedData.Instance.IsServer)
            {
                RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString() }, Header = "Alert", Owner = (ContentControl)Application.Current.MainWindow });
                return;
            }
            bool disableBusyIndicator = true;
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Navigating ...");

                // "Back" targets the REPORT step and "Back_Validation" the RULES step, and both
                // hand over the current compare model. Any other value, or null, publishes the
                // step with its NavigateToName unchanged.
                if (item != null)
                {
                    if (item.ToString().Equals("Back"))
                    {
                        CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.DataCompareModel, DataCompare_Model);
                        CurrentStep_Mapping.NavigateToName = "REPORT";
                    }
                    else if (item.ToString().Equals("Back_Validation"))
                    {

                        CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.DataCompareModel, DataCompare_Model);
                        CurrentStep_Mapping.NavigateToName = "RULES";
                    }
                }
                // Publishing the step through the event aggregator performs the navigation;
                // subscribers read NavigateToName and Parameters from it.
                EventAggManager.Publish(CurrentStep_Mapping, ApplicationEventAggregator.Instance.EventAggregator);
            }
            catch (Exception err)
            {
                Logger4Net.WriteException(err);
            }
            finally
            {
                if (disableBusyIndicator)
                {
                    Is_BusyModel.SetBusyIndicator(false);
                }
            }
        }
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
        /// <summary>
        /// Checks that the needed query text exists before saving. An empty type requires both the
        /// source and the target query, while any other type requires only the source query. A
        /// missing query shows the alert and returns; IsServer returns at once. The finally clears
        /// the busy indicator in all cases.
        /// </summary>
        private async void SaveAction(string type = "")
        {
            bool disableBusyIndicator = true;
            try
            {
                if (GlobalSharedData.Instance.IsServer) return;
                Logger4Net.Write(LogLevel.Info, "Save selected pages on save action.");
                Is_BusyModel.SetBusyIndicator(true, "Saving pages on save action.. Please wait...");

                if (string.IsNullOrEmpty(type))
                {
                    if (string.IsNullOrEmpty(this.DataCompare_Model.Source_Query_Builder) || string.IsNullOrEmpty(this.DataCompare_Model.Target_Query_Builder))
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV432").ToString() },
                            Header = "Alert",
                            Owner = (ContentControl)Application.Current.MainWindow
                        });
                        return;
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(this.DataCompare_Model.Source_Query_Builder))
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV432").ToString() },
                            Header = "Alert",
                            Owner = (ContentControl)Application.Current.MainWindow
                        });
                        return;
                    }

                }
            }
            catch (Exception err)
            {
                Logger4Net.WriteException(err);
            }
            finally
            {
                if (disableBusyIndicator)
                {
                    Is_BusyModel.SetBusyIndicator(false);
                }
            }
        }
        /// <summary>
        /// Persists the test plan. IsSaved is cleared first so it stays false if any later step
        /// throws, and it is set again only after the database call returns. The current Settings
        /// are serialised into the plan before saving.
        /// </summary>
        private async System.Threading.Tasks.Task SaveTestPlanData()
        {
            ConfigurationHelper.SetCultureSettings();
            this.CurrentStep_Mapping.IsSaved = false;
            if (this.Test_Plan == null || GlobalSharedData.Instance.IsServer) return;

            this.Is_BusyModel.ChangeMessage("Validating test plan data.. Please wait...");

            this.Test_Plan.Settings = this.Settings.ToString();

            Logger4Net.Write(LogLevel.Info, "Saving test plan Data.");
            this.Is_BusyModel.ChangeMessage("Saving test plan data.. Please wait...");

            TestPlanActionDetails details = new TestPlanActionDetails() { TPAction = TestPlanAction.Save, TestPlan = this.Test_Plan };
            // The plan counts as new when its Id is not among the children of the tree entry with
            // the same TestPlanId: new plans are added and known ones updated, with the save event
            // raised before the database write. A tree entry with that TestPlanId must exist,
            // since its Children are read directly.
            var treeData = TreeModelData.Instance.TestPlanCollection.Where(p => p.TestPlanId == this.Test_Plan.TestPlanId).FirstOrDefault();
            var tpData = treeData.Children.Where(s => s.Id == this.Test_Plan.Id).FirstOrDefault();
            if (tpData == null)
            {
                details.TPAction = TestPlanAction.Add;
                EventsHandler.RaiseOnSave(this.Test_Plan, new CommonEventArgs() { Data = details });
                TestPlanManager.SaveToDataBase(this.Test_Plan);
            }
            else
            {
                details.TPAction = TestPlanAction.Update;
                EventsHandler.RaiseOnSave(this.Test_Plan, new CommonEventArgs() { Data = details });
                TestPlanManager.UpdateToDatabase(this.Test_Plan);
            }

            this.CurrentStep_Mapping.IsSaved = true;
            this.Is_BusyModel.ChangeMessage("Saved test plan data..");

            //Refreshing the settings

            Settings.LoadSettings(this.Test_Plan.Settings.ToString());

            // After the settings are reloaded from the saved text, the plan and settings are
            // written back into the step parameters so later steps see the saved state.
            this.CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.TestPlan, this.Test_Plan);
            this.CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.Settings, this.Settings);

        }
        /// <summary>
        /// With an empty type, the check needs non-blank source and target columns and a positive
        /// test case id. Any other type needs only non-blank source columns and a non-zero id.
        /// Source_Columns_Main must be non-null because it is trimmed, and the plan's unsaved flag
        /// is cleared after the checks whatever their outcome.
        /// </summary>
        private async System.Threading.Tasks.Task SaveTestCases(string type="")
        {
            ConfigurationHelper.SetCultureSettings();

            if (string.IsNullOrEmpty(type))
            {
                if (!string.IsNullOrEmpty(this.DataCompare_Model.Source_Columns_Main.Trim()) && !string.IsNullOrEmpty(this.DataCompare_Model.Target_Columns_Main.Trim()) && this.DataCompare_Model.TestCaseId != 0 && this.DataCompare_Model.TestCaseId > 0)
                {
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(this.DataCompare_Model.Source_Columns_Main.Trim()) && this.DataCompare_Model.TestCaseId != 0)
                {
                    int Testcaseid = this.DataCompare_Model.TestCaseId;
                }
            }

            this.Test_Plan.Has_UnsavedData = false;
        }

        /// <summary>
        /// Refreshing the model on navigation show
        /// </summary>
        public void RefreshModelLoaded()
        {

            // Test_Plan has to be loaded first because the settings are rebuilt from its Settings
            // text. If the step holds no compare model, the as-cast yields null and the next
            // DataCompare_Model read creates an empty one.
            Test_Plan = this.CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
            Settings.LoadSettings(this.Test_Plan.Settings.ToString());
            this.DataCompare_Model = this.CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.DataCompareModel) as DataCompareModel;

        }

        /// <summary>
        /// Rereads the plan, test case, run flag and job from the step parameters, then preselects
        /// the first run-history entry so its status and results show at once. Errors during that
        /// selection are swallowed, and the finally clears the busy indicator.
        /// </summary>
        public async void OnViewModelLoaded()
        {
            // The busy indicator turned on here is turned off in the finally block below.
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            Test_Plan = this.CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
            Testcase = CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.TestCase) as ITestCaseModel;
            bool IsRunOrViewOpen = false;
            // A value that does not parse as a bool leaves IsRun false; for example "True" gives
            // true, while "yes" gives false.
            bool.TryParse(CurrentStep_Mapping.Parameters.GetParameterValue("IsRun").ToString(), out IsRunOrViewOpen);
            this.IsRun = IsRunOrViewOpen;
            WorksheetDatajob = CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.Job) as DataJob;
            try
            {
                if (this.WorksheetDatajob.RulesRunHistory != null && this.WorksheetDatajob.RulesRunHistory.Count > 0)
                {
                    this.SelectedRow = this.WorksheetDatajob.RulesRunHistory.FirstOrDefault();
                }
                
            }
            catch (Exception)
            {

            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        #endregion Private Members

        #region Public Methods

        public ModelEditorForm dataModel;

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
        /// <summary>
        /// Runs the query against the repository selected in the tree. A DBModel is built from the
        /// repository, registered with DBManager and looked up again by display name. A connection
        /// and command are created from its provider factory with the configured timeout, and
        /// DB.CreateDataSet fills a DataSet whose table is named table_name. Failures are logged
        /// and rethrown to the caller.
        /// </summary>
        public static System.Data.DataSet ExecuteQuery(string query, string table_name)
        {
            System.Data.DataSet ds = new System.Data.DataSet();
            try
            {
                var sourceToRepo = TreeModelData.Instance.SelectedRepository;
                DBModel sModel = new DBModel();
                sModel.CreateDBModel(sourceToRepo);

                DBManager.AddDatabase(sModel, true);
                var sDB = DBManager.Databases[sModel.Display_name];
                DbProviderFactory factory = DB.GetFactory(sDB.ConnectionStringBuilder);
                DbConnection conn = factory.CreateConnection();
                conn.ConnectionString = sDB.ConnectionStringBuilder.ConnectionString;

                DbCommand cmd = factory.CreateCommand();
                cmd.Connection = conn;
                cmd.CommandText = query;
                cmd.CommandTimeout = sDB.CommandTimeout;

                ds = DB.CreateDataSet(cmd, table_name);

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                throw ex;
            }
            return ds;
        }

        private string testCaseUniqueKey;
        private ITestCaseModel testcase;
        public ITestCaseModel Testcase
        {
            get
            {
                return testcase;
            }
            set
            {
                testcase = value;

                // Any non-null value must be a FunctionalTestCaseModel, because the result of the
                // as-cast is dereferenced directly.
                if (value != null)
                {
                    var task = ((value as CommonControls.Model.Functional.FunctionalTestCaseModel).SelectedTasksCollection .Where(t => t.Type == FunctionalTaskType.DATACOMPARE)).FirstOrDefault();
                }

                OnPropertyChanged(() => Testcase);
            }
        }
        private DataJob _WorksheetDatajob;
        public DataJob WorksheetDatajob
        {
            get
            {
                return _WorksheetDatajob;
            }
            set
            {
                _WorksheetDatajob = value;
                OnPropertyChanged(() => WorksheetDatajob);
            }
        }
        /// <summary>
        /// Runs the job's rules. The plan, test case and job are reread from the step parameters so
        /// the run uses the latest values. A missing or empty rule collection stops with an alert
        /// before the results view is shown. Errors are logged and alerted through
        /// ApplicationDispatcher so the dialog is raised on the dispatcher.
        /// </summary>
        private async void BtnRunAtServerClickAction(object obj)
        {
            bool disableBusyIndicator = true;
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Running...");

                Test_Plan = CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
                Testcase = CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.TestCase) as ITestCaseModel;
                WorksheetDatajob = CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.Job) as DataJob;

                #region Validate
                if (WorksheetDatajob.Rule_Collection == null || WorksheetDatajob.Rule_Collection.Count == 0)
                {
                    RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = "No Rules to Run".ToString() }, Header = "Alert", Owner = (ContentControl)Application.Current.MainWindow });
                    return;
                }

                #endregion

                // The results view is switched on before RunRules, so it stays visible even if the
                // run throws; OnRun is set only after RunRules returns.
                ResultDataview = true;

                WorksheetDatajob.RunRules();
                OnRun = true;
            }
            catch (Exception ex)
            {
                var exceptt = ex;
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Logger4Net.WriteException(exceptt);
                    RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = exceptt.Message.ToString() }, Header = "Alert", Owner = (ContentControl)Application.Current.MainWindow });

                }
                );
            }
            finally
            {

                if (disableBusyIndicator)
                {
                    Is_BusyModel.SetBusyIndicator(false);
                }
            }
        }
        private DataTable _RunResultsView;
        public DataTable RunResultsView
        {
            get
            {
                // Created lazily as an empty table named "Table" so the results grid binds before
                // any results are loaded.
                if (_RunResultsView == null)
                {
                    _RunResultsView = new DataTable("Table");
                }
                return _RunResultsView;
            }
            set
            {
                _RunResultsView = value;
                OnPropertyChanged("RunResultsView");
            }
        }
        /// <summary>
        /// Loads rows of T_RULES_RUN for the run ids in test, which is expected to be a
        /// comma-separated list ending in one trailing separator. Culture settings and the busy
        /// indicator are set before parsing, and the finally clears the indicator.
        /// </summary>
        private void Load_RunResults(StringBuilder test)
        {
            DataSet ds = new DataSet();
            try
            {
                string runIdsText = test.ToString();
                ConfigurationHelper.SetCultureSettings();
                Is_BusyModel.SetBusyIndicator(true, "Loading Results...");
                var rt = TreeModelData.Instance.SelectedRepository;
                DBModel model = new DBModel();
                // The last character is dropped, each piece is trimmed, and only bare words of
                // letters, digits, underscores or hyphens (optionally in single quotes) are kept.
                // For example, "12, 'a-b',x y," becomes 12,'a-b', because "x y" holds a space. An
                // empty input makes Substring throw, which ends in the alert.
                string runIds = string.Join(",", runIdsText.Substring(0, runIdsText.Length - 1).Split(',')
                    .Select(id => id.Trim())
                    .Where(id => Regex.IsMatch(id, @"^('[\w\-]+'|[\w\-]+)$")));
                ds = ExecuteQuery("select * from T_RULES_RUN where RULE_RUN_ID in (" + runIds +
                    ")", "sql");

                // The first table of the returned set becomes the bound run results.
                RunResultsView = ds.Tables[0];
            }
            catch (Exception err)
            {
                var exceptt = err;
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Logger4Net.WriteException(exceptt);
                    RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = exceptt.Message.ToString() }, Header = "Alert", Owner = (ContentControl)Application.Current.MainWindow });
                }
                );
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Loads the compare model's source query results into Source_Data, and only for Oracle,
        /// SQL Server and JDBC repositories. The source results table is reset before querying.
        /// When the source query text is blank, ds holds no tables, so reading Tables[0] throws and
        /// ends in the alert.
        /// </summary>
        private void Get_Data()
        {
            try
            {
                System.Data.DataSet ds = new System.Data.DataSet();
                ConfigurationHelper.SetCultureSettings();
                Is_BusyModel.SetBusyIndicator(true, "Executing Query ...");
                var dbrepo = TreeModelData.Instance.SelectedRepository;
                DBModel model = new DBModel();

                model.CreateDBModel(dbrepo);
                if (dbrepo.DBType == SupportedDBType.Oracle || dbrepo.DBType == SupportedDBType.SqlServer || dbrepo.DBType == SupportedDBType.JDBC)
                {
                    DBManager.AddDatabase(dbrepo);
                    var dbmodel = DBManager.Databases[dbrepo.Display_name];

                    DataCompare_Model.SourceQueryResults = new System.Data.DataTable();
                    if (!String.IsNullOrEmpty(DataCompare_Model.Source_Query_Builder.Trim()))
                        ds = ExecuteQuery(DataCompare_Model.Source_Query_Builder, "TABLE");

                    Source_Data = ds.Tables[0];
                }
            }
            catch (Exception ex)
            {
                var exceptt = ex;
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Logger4Net.WriteException(exceptt);
                    RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = exceptt.Message.ToString() }, Header = "Alert", Owner = (ContentControl)Application.Current.MainWindow });
                }
                );
            }
        }


        /// <summary>
        /// Public entry point that disposes through the same path as Dispose.
        /// </summary>
        public void DisposeViewModel()
        {
            Dispose();
        }
        #endregion Public Methods

    }
}
