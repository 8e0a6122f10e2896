/*
 * View model for running a single data-compare test case. Its commands are created lazily and
 * bound by the view, and they open modal dialogs, save test cases and run records, and move
 * between progress-bar steps. Each ProgressBarItem step carries the DataCompareModel, the test
 * plan and the settings in its Parameters bag, and CurrentStep_Mapping decides which step every
 * action reads and writes. Other screens are told about saves, step changes and Run/Stop state
 * through events on EventsHandler, and Uninitialize detaches this instance's handlers from it.
 * RefreshModelLoaded and the Settings setter both read CurrentStep_Mapping, so it must be assigned
 * before either is used.
 */
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.CommonControls.Views;
using Selvivik.Common;
using Selvivik.Common.Command;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;
using Selvivik.Common.Data;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.BIDataCompare.Data;
using Selvivik.TestPlans.BIDataCompare.Views;
using Snowflake.Data.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SQLite;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Security;
using System.Security.Permissions;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using System.Xml;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class RunTestCaseViewModel : SchedulerViewModelBase, IViewModel
    {
        private System.Timers.Timer timer;
        #region Navigation

        /// <summary>
        /// Backing field for NavigationCommand; stays null until the property is first read.
        /// </summary>
        protected DelegateCommand<string> _navigationCommand = null;

        /// <summary>
        /// Created on first read and the same instance is returned afterwards, so bindings always
        /// see one command; its parameter is the name of the target step passed to
        /// NavigationAction.
        /// </summary>
        public DelegateCommand<string> NavigationCommand
        {
            get
            {
                if (_navigationCommand == null)
                {
                    _navigationCommand = new DelegateCommand<string>(NavigationAction);
                }

                return _navigationCommand;
            }
        }

        protected DelegateCommand<string> _RunCommand = null;

        /// <summary>
        /// Lazily created once like NavigationCommand; hands its string parameter to RunAction.
        /// </summary>
        public DelegateCommand<string> RunCommand
        {
            get
            {
                if (_RunCommand == null)
                {
                    _RunCommand = new DelegateCommand<string>(RunAction);
                }

                return _RunCommand;
            }
        }
        #endregion
        #region ViewErrorMessage
        protected Telerik.Windows.Controls.DelegateCommand _ViewErrorMessageCommand = null;

        /// <summary>
        /// Uses the Telerik DelegateCommand, whose parameter is a plain object, so the action can
        /// receive either a run record or a raw string.
        /// </summary>
        public Telerik.Windows.Controls.DelegateCommand ViewErrorMessageCommand
        {
            get
            {
                if (_ViewErrorMessageCommand == null)
                {
                    _ViewErrorMessageCommand = new Telerik.Windows.Controls.DelegateCommand(ViewErrorMessageAction);
                }

                return _ViewErrorMessageCommand;
            }
        }
        /// <summary>
        /// Accepts a DataCompareRunModel (its Message is shown) or a string (shown as is); any
        /// other type leaves the message empty. The busy indicator and busy-cursor event are
        /// switched on first, and the finally block switches both off on every exit, including the
        /// early returns and a logged exception.
        /// </summary>
        private void ViewErrorMessageAction(object item)
        {
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
            try
            {
                string message = string.Empty;
                if (item is DataCompareRunModel)
                {
                    DataCompareRunModel model = (DataCompareRunModel)item;
                    message = model.Message;
                }
                else if (item is string)
                {
                    message = item.ToString();
                }

                // An empty message from a run model, or from a null or unknown item, triggers an
                // alert. An empty string argument returns silently.
                if (string.IsNullOrEmpty(message))
                {
                    if (!(item is string))
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Header = "Alert",
                            Content = "No message found for selected item.",
                            Owner = System.Windows.Application.Current.MainWindow
                        });
                    }
                    return;
                }

                // Shown as plain text. ViewXml blocks on ShowDialog, so the busy indicator stays
                // on until the user closes the window.
                ViewXml(true, message, "Message");
                return;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
            }
        }
        #endregion

        #region View Target query

        protected DelegateCommand<Object> _ViewTargetQueryCommand = null;

        public DelegateCommand<Object> ViewTargetQueryCommand
        {
            get
            {
                if (_ViewTargetQueryCommand == null)
                {
                    _ViewTargetQueryCommand = new DelegateCommand<Object>(ViewTargetQueryAction);
                }

                return _ViewTargetQueryCommand;
            }
        }

        /// <summary>
        /// Lazily creates the close command around CloseAction; its backing field _closeCommand is
        /// declared further down.
        /// </summary>
        public Selvivik.Common.Command.DelegateCommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                {
                    _closeCommand = new Selvivik.Common.Command.DelegateCommand(CloseAction);
                }

                return _closeCommand;
            }
        }
        /// <summary>
        /// Despite the name, this binds ViewDescriptionAction, which edits either a test case
        /// description or a run disposition depending on the parameter type.
        /// </summary>
        public DelegateCommand<Object> ViewTextCommand
        {
            get
            {
                if (_ViewTextCommand == null)
                {
                    _ViewTextCommand = new DelegateCommand<Object>(ViewDescriptionAction);
                }

                return _ViewTextCommand;
            }
        }

        /// <summary>
        /// For a DataCompareModel, TestCaseId 0 is saved with SavePages and a positive id is
        /// updated with UpdatePages; a negative id is neither. The editor then opens only if
        /// TestCaseId is positive at that point, so a new case gets a dialog only when the save
        /// left a positive id. Any other parameter is treated as a DataCompareRunModel, with the
        /// same save-or-update and positive-id check on Id. Exceptions are logged, not shown.
        /// </summary>
        private void ViewDescriptionAction(object param)
        {
            try
            {
                if (param is DataCompareModel)
                {
                    DataCompareModel model = param as DataCompareModel;
                    
                    if (model.TestCaseId == 0)
                    {
                        DBHelper.SavePages(Test_Plan, model);
                    }
                    else if (model.TestCaseId > 0)
                    {
                        DBHelper.UpdatePages(Test_Plan, model);
                    }

                    if (model.TestCaseId > 0)
                    {
                        ScrollViewer Scroll = new ScrollViewer();


                        RadWindow win = new RadWindow();
                        win.Header = "Edit Description";
                        win.Owner = System.Windows.Application.Current.MainWindow;
                        win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        win.ResizeMode = ResizeMode.CanResizeWithGrip;
                        // Is_Description = true, together with the id and plan, tells TextViewer
                        // it is editing a test case description; the disposition branch below
                        // passes false.
                        TextViewer control = new TextViewer
                        {
                            DataText = model.Description.ToString(),
                            Is_Description = true,
                            Id = model.TestCaseId,
                            Plan = Test_Plan
                        };
                        Scroll.Content = control;
                        win.Content = control;
                        win.ShowDialog();
                    }
                }
                else
                {
                    DataCompareRunModel model = param as DataCompareRunModel;
                    // Id 0 means the run is not yet in run history, so it is inserted; every other
                    // Id, negative ones included, goes to UpdateTestCaseRun.
                    if (model.Id == 0)
                    {
                        DBHelper.SaveResultToRunHistory(model, Test_Plan);
                    }
                    else
                    {
                        DBHelper.UpdateTestCaseRun(model, Test_Plan);
                    }
                    if (model.Id > 0)
                    {

                        ScrollViewer Scroll = new ScrollViewer();

                        RadWindow win = new RadWindow();
                        win.Header = "Edit Disposition";
                        win.Owner = System.Windows.Application.Current.MainWindow;
                        win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        win.ResizeMode = ResizeMode.CanResizeWithGrip;
                        // Opens the disposition text of the run record, identified by model.Id, in
                        // the same TextViewer.
                        TextViewer control = new TextViewer
                        {
                            DataText = model.Disposition.ToString(),
                            Is_Description = false,
                            Id = model.Id,
                            Plan = Test_Plan
                        };

                        Scroll.Content = control;
                        win.Content = control;

                        win.ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        protected Selvivik.Common.Command.DelegateCommand _closeCommand = null;

        /// <summary>
        /// On the server instance it returns at once: handlers stay attached and no save event is
        /// raised, though the finally block still clears the busy indicator. Otherwise handlers are
        /// detached first, then the current DataCompare_Model is announced through the DCTC save
        /// event.
        /// </summary>
        async private void CloseAction()
        {
            bool isBusyBusyIndicator = true;
            try
            {
                if (GlobalSharedData.Instance.IsServer)
                {
                    return;
                }

                Uninitialize();
                EventsHandler.RaiseOnDCTCSave(Test_Plan, new CommonEventArgs() { Data = DataCompare_Model });
                return;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Clears the busy state on every exit path, so a close during a pending busy state
                // never leaves the cursor stuck.
                if (isBusyBusyIndicator == true)
                {
                    // Sets All Model Busy False
                    Is_BusyModel.SetBusyIndicator(false);
                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
                }
            }
        }
        /// <summary>
        /// These events are reached through the type EventsHandler, so each subscription keeps this
        /// instance reachable and its handlers firing. Removing all six here stops this view model
        /// reacting after the screen closes.
        /// </summary>
        private void Uninitialize()
        {
            EventsHandler.OnTPClosed -= EventsHandler_OnTPClosed;
            EventsHandler.OnDCTestCaseSave -= EventsHandler_OnDCTestCaseSave;
            EventsHandler.OnDCTestCaseClose -= EventsHandler_OnDCTestCaseClose;
            EventsHandler.OnDCTestCaseNavigate -= EventsHandler_OnDCTestCaseNavigate;
            EventsHandler.OnDCTestCaseRunClick -= EventsHandler_OnDCTestCaseRunClick;
            EventsHandler.OnDCTestCaseStopClick -= EventsHandler_OnDCTestCaseStopClick;
        }

        protected DelegateCommand<Object> _ViewTextCommand = null;

        BIModelCollection _userCollection_One;
        BIModelCollection _userCollection_Two;

        /// <summary>
        /// With isText true, the string is shown raw in a wrapped, scrollable 800x600 TextBox
        /// inside a fixed 850x640 RadWindow. With false, it is parsed as XML and shown in
        /// ViewSchemaWindow, using header as both window header and title. Both callers in this
        /// class pass true.
        /// </summary>
        private void ViewXml(bool isText, string xml, string header)
        {
            try
            {
                ScrollViewer Scroll = new ScrollViewer();

                RadWindow win = new RadWindow();
                win.Header = header;
                win.Height = 640;
                win.Width = 850;
                win.Owner = System.Windows.Application.Current.MainWindow;
                win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                win.ResizeMode = ResizeMode.NoResize;

                if (isText)
                {
                    TextBox control = new TextBox
                    {
                        Text = xml,
                        TextWrapping = TextWrapping.Wrap,
                        VerticalContentAlignment = VerticalAlignment.Top,
                        HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
                        VerticalScrollBarVisibility = ScrollBarVisibility.Auto
                    };
                    control.Height = 600;
                    control.Width = 800;
                    Scroll.Content = control;

                    win.Content = Scroll;
                    win.ShowDialog();
                }
                else
                {
                    // Any failure in the XML path, such as LoadXml throwing on malformed text,
                    // falls back to the same plain text view. A parse error therefore still shows
                    // the content instead of an error.
                    try
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.LoadXml(xml);
                        ViewSchemaWindow window = new ViewSchemaWindow();
                        window.xmlDocument = doc;
                        window.Title = header;
                        window.Height = 600;
                        window.Width = 800;
                        window.Owner = System.Windows.Application.Current.MainWindow;
                        window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        window.ResizeMode = ResizeMode.NoResize;
                        window.ShowDialog();
                    }
                    catch
                    {
                        TextBox control = new TextBox
                        {
                            Text = xml,
                            TextWrapping = TextWrapping.Wrap,
                            VerticalContentAlignment = VerticalAlignment.Top,
                            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
                            VerticalScrollBarVisibility = ScrollBarVisibility.Auto
                        };
                        control.Height = 600;
                        control.Width = 800;
                        Scroll.Content = control;

                        win.Content = Scroll;
                        win.ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// The direct cast throws for anything that is not a DataCompareRunModel, and that lands in
        /// the catch, which shows the "No Data found" alert. A null argument passes the cast and
        /// does nothing. A null Model or Target_Query also ends in the alert, and so does an empty
        /// query.
        /// </summary>
        private void ViewTargetQueryAction(object obj)
        {
            try
            {
                DataCompareRunModel model = (DataCompareRunModel)obj;
                if (model != null)
                {
                    string xml = model.Model.Target_Query.ToString();
                    if (string.IsNullOrEmpty(xml))
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Header = "Alert",
                            Content = "No Data found for selected item.",
                            Owner = System.Windows.Application.Current.MainWindow
                        });
                        return;
                    }

                    ViewXml(true, xml, "Target Query");
                }
            }
            catch (Exception)
            {
                RadWindow.Alert(new DialogParameters
                {
                    Header = "Alert",
                    Content = "No Data found for selected item.",
                    Owner = System.Windows.Application.Current.MainWindow
                });
            }

        }
        #endregion

        /// <summary>
        /// The setter also pushes the plan into the base class's TestPlan_Details, so both always
        /// refer to the same plan.
        /// </summary>
        public Selvivik.Entities.TestPlan Test_Plan
        {
            get
            {
                return _testPlan;
            }
            set
            {
                _testPlan = value;
                base.TestPlan_Details = _testPlan;
                OnPropertyChanged(() => Test_Plan);
            }
        }
        public BIModel BIModel_One
        {
            get
            {
                return _bIModel_One;
            }
            set
            {
                _bIModel_One = value;

                OnPropertyChanged(() => BIModel_One);
            }
        }
        public BIModel BIModel_Two
        {
            get
            {
                return _bIModel_Two;
            }
            set
            {
                _bIModel_Two = value;

                OnPropertyChanged(() => BIModel_Two);
            }
        }

        public DBModel DBModel
        {
            get
            {
                return _dbModel;
            }
            set
            {
                _dbModel = value;

                OnPropertyChanged(() => DBModel);
            }
        }

        /// <summary>
        /// Recomputed on every read from the TreeModelData singleton using BIModel_One.Mapping; no
        /// change notification is raised, and reading it while BIModel_One is null throws.
        /// </summary>
        public BIModelCollection UserCollection_One
        {
            get
            {
                return Selvivik.Data.TreeModelData.Instance.GetUserCollection(BIModel_One.Mapping);
            }
        }
        /// <summary>
        /// Same lookup as UserCollection_One, keyed by BIModel_Two.Mapping.
        /// </summary>
        public BIModelCollection UserCollection_Two
        {
            get
            {
                return Selvivik.Data.TreeModelData.Instance.GetUserCollection(BIModel_Two.Mapping);
            }
        }

        IsBusyModel _Is_busyModel;
        /// <summary>
        /// Created on first read without raising PropertyChanged; only an explicit assignment
        /// notifies the view.
        /// </summary>
        public IsBusyModel Is_BusyModel
        {
            get
            {
                if (_Is_busyModel == null)
                {
                    _Is_busyModel = new Entities.IsBusyModel();
                }
                return _Is_busyModel;
            }
            set
            {
                _Is_busyModel = value;
                OnPropertyChanged(() => Is_BusyModel);
            }
        }

        DataCompareSettings _settings;
        /// <summary>
        /// The getter never returns null and creates default settings on demand. The setter also
        /// stores the value in the current step's Parameters under ConstantNames.Settings, so
        /// CurrentStep_Mapping must be non-null before Settings is assigned.
        /// </summary>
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
                CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.Settings, value);
                OnPropertyChanged(() => Settings);
            }
        }
        ProgressBarItem _CurrentStep_Mapping;
        /// <summary>
        /// Assigning a step marks it selected and gives it the highlighted header background.
        /// Repainting the step being left is done by NavigationAction before it assigns this
        /// property.
        /// </summary>
        public ProgressBarItem CurrentStep_Mapping
        {
            get
            {
                return _CurrentStep_Mapping;
            }
            set
            {
                _CurrentStep_Mapping = value;
                if (value != null)
                {
                    value.IsSelected = true;
                    value.HeaderBackground = "#FFD9D9D9";
                }
                OnPropertyChanged(() => CurrentStep_Mapping);
            }
        }

        protected DelegateCommand<object> _viewResultCommand = null;

        /// <summary>
        /// Lazily created command that passes its parameter to ViewResultData.
        /// </summary>
        public DelegateCommand<object> ViewResultCommand
        {
            get
            {
                if (_viewResultCommand == null)
                {
                    _viewResultCommand = new DelegateCommand<object>(ViewResultData);
                }

                return _viewResultCommand;
            }
        }

        CancellationTokenSource _Task_Canceller;
        /// <summary>
        /// A missing source is created on first read, so StopAction always has one to cancel. A
        /// cancelled CancellationTokenSource cannot be reset, so a live token again needs a new
        /// source assigned, or null assigned so the getter makes a fresh one.
        /// </summary>
        public CancellationTokenSource Task_Canceller
        {
            get
            {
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

        private void Schedule()
        {

        }
        /// <summary>
        /// Events are raised only after SaveTestCaseData completes: a generic save with this view
        /// model as sender, the DCTC save carrying DataCompare_Model, then a plan save tagged
        /// "save". Any exception skips all three and is logged; the catch keeps an async void
        /// failure from escaping to the dispatcher.
        /// </summary>
        private async void SaveAction()
        {
            try
            {

                await SaveTestCaseData();
                Selvivik.Common.Events.EventsHandler.RaiseOnSave(this, new CommonEventArgs());

                EventsHandler.RaiseOnDCTCSave(Test_Plan, new CommonEventArgs() { Data = DataCompare_Model });
                EventsHandler.RaiseOnSave(Test_Plan, new CommonEventArgs() { Data = Test_Plan, Tag = "save" });


            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Runs only when the test case is not already in the plan's collection and the screen is
        /// not showing history. It takes the model from the current step, blanks its Description
        /// and saves it through Test_Plan. A missing model throws, which SaveAction logs.
        /// </summary>
        private async System.Threading.Tasks.Task SaveTestCaseData()
        {
            if (!TestCaseSavedToCollection && !IsHistory)
            {
                DataCompareModel tcModel = CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.DataCompareModel) as DataCompareModel;
                tcModel.Description = string.Empty;
                await Test_Plan.SaveTestCase(tcModel);
            }
        }

        /// <summary>
        /// item is the name of the target step. The model on the target step inherits the outgoing
        /// step's description if its own is blank. Pending schedule settings are saved. The
        /// outgoing step is repainted, the target becomes current, and events are raised when the
        /// step really changes.
        /// </summary>
        private async void NavigationAction(object item)
        {
            if (StartsBefore(item))
            {
                return;
            }
            string newStep = item as string;
            var step = GetProgressBarItem(CurrentStep_Mapping, newStep);
            DataCompareModel datacomparemodel = null;
            DataCompareModel olddatacompareModel = CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.DataCompareModel) as DataCompareModel;

            if (step.Parameters.Contains(ConstantNames.DataCompareModel))
            {
                datacomparemodel = step.Parameters.GetParameterValue(ConstantNames.DataCompareModel) as Selvivik.CommonControls.Model.DataCompare.DataCompareModel;

                // Example: old model Description "abc", target model Description "" → the target
                // becomes "abc". If the current step is Mapping and the models differ, the block
                // below then clears it back to "".
                if (datacomparemodel != null && olddatacompareModel != null && String.IsNullOrWhiteSpace(datacomparemodel.Description))
                {
                    datacomparemodel.Description = olddatacompareModel.Description;
                }
            }
            var oldStep = GetProgressBarItem(CurrentStep_Mapping, (item as string));
            if (oldStep != null)
            {
                oldStep.Parameters.GetParameterValue(ConstantNames.DataCompareModel);
            }
            if (newStep != null)
            {
                // Pending schedule changes are persisted before the step switch so they are not
                // lost when another step's view takes over.
                if (Settings != null && Settings.IsScheduleChanged)
                {
                    Settings.SaveSettings();
                }

                // Leaving Mapping with a model that differs from the target step's model clears
                // the target's description and sets Target_Data_Collected to false on the step
                // being left. The description is cleared only when the target step holds a model.
                if (CurrentStep_Mapping.Name == "Mapping")
                {
                    if (olddatacompareModel != null && !olddatacompareModel.IsEqualTo(datacomparemodel))
                    {
                        if (datacomparemodel != null)
                        {
                            datacomparemodel.Description = string.Empty;
                        }
                        CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.Target_Data_Collected, false);
                    }
                }

                // HasOpened chooses which palette is used to repaint the step being left: the open
                // state, or merely visited.
                bool isOpened = CurrentStep_Mapping.HasOpened();
                string oldStepName = string.Empty;

                if (CurrentStep_Mapping != null)
                {
                    oldStepName = CurrentStep_Mapping.Name;
                }

                if (isOpened)
                {
                    if (CurrentStep_Mapping.State == StateEnum.Open)
                    {
                        CurrentStep_Mapping.HeaderForeground = "#CED4DA";
                        CurrentStep_Mapping.TitleBackground = "#454545";
                        CurrentStep_Mapping.HeaderBackground = "#3F3F3F";
                        CurrentStep_Mapping.TitleForeground = "#CED4DA";
                        CurrentStep_Mapping.BackgroundColor = Colors.Black;
                        if (Settings.IsScheduleChanged)
                        {
                            Settings.SaveSettings();
                        }
                    }
                }
                else
                {
                    if (CurrentStep_Mapping.IsVisited)
                    {
                        CurrentStep_Mapping.HeaderForeground = "#CED4DA";
                        CurrentStep_Mapping.HeaderBackground = "#3F3F3F";
                        CurrentStep_Mapping.TitleBackground = "#454545";
                        CurrentStep_Mapping.TitleForeground = "#C4D3DF";
                        CurrentStep_Mapping.BackgroundColor = Colors.Black;
                    }
                }
                // Assigning through the property selects and highlights the target step.
                CurrentStep_Mapping = step;

                // Arriving at Mapping reopens the step's model and makes it the shared
                // DataCompare_Model that later events carry.
                if (CurrentStep_Mapping.Name == "Mapping")
                {
                    if (datacomparemodel != null)
                    {
                        datacomparemodel.State = StateEnum.Open;
                        DataCompare_Model = datacomparemodel;
                    }
                }
                // The outgoing step's Name is compared with the target step's Tag; events fire
                // only when they differ. The step-changed event reads
                // DataCompare_Model.TestCaseId, so a model must be set by this point.
                if (oldStepName != (string)step.Tag)
                {
                    EventsHandler.RaiseOnDCTCSave(Test_Plan, new CommonEventArgs() { Data = DataCompare_Model });
                    EventsHandler.RaiseOnDCStepChanged(this, new CommonEventArgs() { Id = DataCompare_Model.TestCaseId, Data = Test_Plan, Tag = (string)step.Tag });
                }
            }
        }

        DataCompareRunModelCollection _DataCompareModelRun_Collection;
        /// <summary>
        /// Created empty on first read; assigning a new collection notifies the view.
        /// </summary>
        public DataCompareRunModelCollection DataCompareModelRun_Collection
        {
            get
            {
                if (_DataCompareModelRun_Collection == null)
                {
                    _DataCompareModelRun_Collection = new DataCompareRunModelCollection();
                }
                return _DataCompareModelRun_Collection;
            }
            set
            {
                _DataCompareModelRun_Collection = value;
                OnPropertyChanged(() => DataCompareModelRun_Collection);
            }
        }
        bool _isStopEnable = false;

        /// <summary>
        /// Every assignment, even of an unchanged value, raises EnableStop with the current step's
        /// Id and the value as "True" or "False". CurrentStep_Mapping must therefore be non-null.
        /// </summary>
        public bool IsStopEnable
        {
            get
            {
                return _isStopEnable;
            }
            set
            {
                _isStopEnable = value;
                EventsHandler.RaiseOnDCTestCaseEnableStop(Test_Plan, new CommonEventArgs() { Id = CurrentStep_Mapping.Id, Data = Test_Plan, Tag = value.ToString() });
                OnPropertyChanged(() => IsStopEnable);
            }
        }

        /// <summary>
        /// Mirrors IsStopEnable: each assignment broadcasts EnableRun with the current step Id and
        /// "True" or "False".
        /// </summary>
        public bool IsRunEnable
        {
            get
            {
                return _isRunEnable;
            }
            set
            {
                _isRunEnable = value;
                EventsHandler.RaiseOnDCTestCaseEnableRun(Test_Plan, new CommonEventArgs() { Id = CurrentStep_Mapping.Id, Data = Test_Plan, Tag = value.ToString() });
                OnPropertyChanged(() => IsRunEnable);
            }
        }
        #region STOP Command

        protected Selvivik.Common.Command.DelegateCommand _stopCommand = null;

        public Selvivik.Common.Command.DelegateCommand StopCommand
        {
            get
            {
                if (_stopCommand == null)
                {
                    _stopCommand = new Selvivik.Common.Command.DelegateCommand(StopAction);
                }

                return _stopCommand;
            }
        }

        /// <summary>
        /// Requests cancellation through the shared token source, then shows "Stopping ..." and
        /// raises the busy-cursor event. Stop is disabled so it cannot be requested twice; this
        /// method does not clear the busy indicator.
        /// </summary>
        private void StopAction()
        {
            if (Task_Canceller != null)
            {
                Task_Canceller.Cancel();
            }

            Is_BusyModel.SetBusyIndicator(true, "Stopping ...");
            EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });

            IsStopEnable = false;
        }
        #endregion
        /// <summary>
        /// Marks whether a test case run is in progress; RefreshModelLoaded resets it to false.
        /// </summary>
        bool is_tc_running = false;

        DataCompareModel _DataCompare_Model;
        DelegateCommand<object> _Show_Target_BrowserCommand;
        DelegateCommand<object> _Show_Source_BrowserCommand;
        List<string> _browser_list;

        /// <summary>
        /// Calls only base.Dispose; Uninitialize is not called from here, so event handlers are
        /// detached only through CloseAction.
        /// </summary>
        public void DisposeViewModel()
        {
            base.Dispose();
        }
        /// <summary>
        /// Reload order matters: the plan comes first because Settings.LoadSettings reads
        /// Test_Plan.Settings, then the model, then the running flag is cleared. InitializeData
        /// runs last, after all of these are in place. CurrentStep_Mapping must already hold the
        /// test plan in its parameters, or the Settings line throws.
        /// </summary>
        public void RefreshModelLoaded()
        {
            Test_Plan = CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
            Settings.LoadSettings(Test_Plan.Settings.ToString());
            DataCompare_Model = CurrentStep_Mapping.Parameters.GetParameterValue(ConstantNames.DataCompareModel) as DataCompareModel;
            is_tc_running = false;
            InitializeData();
        }
    }
}
