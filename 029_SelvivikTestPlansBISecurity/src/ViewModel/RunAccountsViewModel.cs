/*
 * Runs the security-account step of a test plan. It loads the plan's saved accounts, runs the
 * selected ones against the plan's BI platform, saves per-account results and run totals, and
 * opens popups that show messages, XML data and differences. OnViewModelLoaded reads the plan,
 * settings and BI user from CurrentStep.Parameters and stores the loaded accounts back into them;
 * RunAction later reads those accounts, so CurrentStep must be set and the view loaded before a
 * run. RunAction checks the platform session, creates or reuses a run id, builds one run item per
 * selected account and runs the items in a bounded Parallel.ForEach, then posts to ALM, saves and
 * sends email. A timer saves rows while a run is in progress, and Stop and plan-close events
 * cancel the shared Task_Canceller that the loop watches. Test_Plan, Settings, BIModel and
 * Accounts_Model_Run_Collection are the state that most methods read and write.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Command;
using Selvivik.Common.Controls;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.CommonControls.Model.Security;
using EStatus = Selvivik.CommonControls.Model.Security.EStatus;
using Selvivik.CommonControls.Views;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.BISecurity.Data;
using Microsoft.Practices.Prism;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;

namespace Selvivik.TestPlans.BISecurity.ViewModel
{
    public class RunAccountsViewModel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// Created in OnViewModelLoaded and started and stopped by RunAction and SaveRunData, so
        /// OnViewModelLoaded must run before any run. It gets an interval and the
        /// OnRunTimer_Elapsed handler only when the BenchmarkDataSaveTimer setting parses to a
        /// positive number. Without a handler, starting it saves nothing.
        /// </summary>
        System.Timers.Timer run_timer;
        private TestPlan _testPlan = new TestPlan();
        /// <summary>
        /// The current plan. Its Settings string carries the serialized SecuritySettings, and its
        /// Id identifies this view model in the shared stop, close and description-save events.
        /// </summary>
        public TestPlan Test_Plan
        {
            get { return _testPlan; }
            set
            {
                _testPlan = value;
                // The same plan object is also handed to TestPlan_Details, so both properties
                // refer to one instance after every assignment.
                TestPlan_Details = _testPlan;
                OnPropertyChanged(() => Test_Plan);
            }
        }



        /// <summary>
        /// The BI user chosen for this plan, read from the SelectedBIUser step parameter. Every
        /// DBHelper load and save call in this class passes it. It is a different object from
        /// Settings.BIModel, which the session check and the OBIEE account load use.
        /// </summary>
        private BIModel _bIModel = new BIModel();
        public BIModel BIModel
        {
            get { return _bIModel; }
            set
            {
                _bIModel = value;
                OnPropertyChanged(() => BIModel);
            }
        }

        private DelegateCommand<object> _OpenRunHistoryCommand;

        public DelegateCommand<object> OpenRunHistoryCommand
        {
            get
            {

                if (_OpenRunHistoryCommand == null)
                {
                    _OpenRunHistoryCommand = new DelegateCommand<object>(OpenRunHistoryAction);
                }

                return _OpenRunHistoryCommand;
            }
        }

        /// <summary>
        /// Switches the shell to the Run History view for this plan, unless other work is still in
        /// progress.
        /// </summary>
        private void OpenRunHistoryAction(object obj)
        {
            try
            {
                // While the busy indicator is on, navigation is refused. Only the desktop client
                // shows the alert, which is looked up by message code. On the server the action
                // just returns.
                if (Is_BusyModel.IsBusy)
                {
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWindow.Alert(new DialogParameters
                            {
                                Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString() },
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });

                        });
                    }
                    return;
                }

                // The shell reacts to the "Run History" tag. The plan goes along as Data so the
                // history view knows which plan to show.
                EventsHandler.RaiseOnMenuSelectionChanged(this, new CommonEventArgs() { Tag = "Run History", Data = Test_Plan });
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
        }

        #region private Commands

        /// <summary>
        /// Bound to ViewDescriptionAction. That action first saves or updates the row and only then
        /// opens the text editor.
        /// </summary>
        private DelegateCommand<object> _ViewTextCommand;

        public DelegateCommand<object> ViewTextCommand
        {
            get
            {

                if (_ViewTextCommand == null)
                {
                    _ViewTextCommand = new DelegateCommand<object>(ViewDescriptionAction);
                }

                return _ViewTextCommand;
            }
        }

        /// <summary>
        /// This command uses Telerik's DelegateCommand, unlike the other commands here, which use
        /// the application's own DelegateCommand types.
        /// </summary>
        private Telerik.Windows.Controls.DelegateCommand _ViewErrorMessageCommand;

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
        /// Shows the message text of a run item, or a plain string, in a read-only text popup. The
        /// busy indicator and busy cursor are turned on first and are reset in the finally block,
        /// even on an early return.
        /// </summary>
        void ViewErrorMessageAction(object item)
        {
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
            try
            {
                string text = string.Empty;
                // A SecurityModelRun supplies its Message. A string argument is shown as is. Any
                // other type leaves the text empty.
                if (item is SecurityModelRun)
                {
                    SecurityModelRun securityrun = (SecurityModelRun)item;
                    text = securityrun.Message;
                }
                else if (item is string)
                {
                    text = item.ToString();
                }
                // With no text, only non-string arguments produce a "No message found" alert. An
                // empty string closes without any popup.
                if (string.IsNullOrEmpty(text))
                {
                    if (!(item is string))
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Header = "Alert",
                            Content = "No message found for selected item.",
                            Owner = Application.Current.MainWindow
                        });
                    }
                    return;
                }
                // Passing true makes ViewXml show the text as wrapped plain text, without trying
                // to parse it as XML.
                ViewXml(true, text, "Message");

            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
            }
        }

        /// <summary>
        /// Builds a fixed-size 850 by 640 modal RadWindow owned by the main window. It holds either
        /// an 800 by 600 wrapped TextBox or an XMLViewer. Errors are logged, not rethrown.
        /// </summary>
        void ViewXml(bool isText, string xml, string header)
        {
            try
            {
                ScrollViewer scrollviewer = new ScrollViewer();
                RadWindow popup = new RadWindow();
                popup.Header = header;
                popup.Height = 640;
                popup.Width = 850;
                popup.Owner = Application.Current.MainWindow;
                popup.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                popup.ResizeMode = ResizeMode.NoResize;

                if (isText)
                {
                    TextBox textbox = new TextBox
                    {
                        Text = xml,
                        TextWrapping = TextWrapping.Wrap,
                        VerticalContentAlignment = VerticalAlignment.Top,
                        HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
                        VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                    };
                    textbox.Height = 600;
                    textbox.Width = 800;
                    scrollviewer.Content = textbox;
                }
                else
                {

                    // In XML mode, the text is shown as plain text if it does not load as an
                    // XmlDocument, so malformed XML still produces a readable popup.
                    try
                    {
                        XmlDocument dataDoc = new XmlDocument();

                        dataDoc.LoadXml(xml);
                        popup.Height = 640;
                        XMLViewer tlt = new XMLViewer { xmlDocument = dataDoc };
                        scrollviewer.Content = tlt;
                    }
                    catch
                    {
                        TextBox textbox = new TextBox
                        {
                            Text = xml,
                            TextWrapping = TextWrapping.Wrap,
                            VerticalContentAlignment = VerticalAlignment.Top,
                            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
                            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                        };
                        textbox.Height = 600;
                        textbox.Width = 800;
                        scrollviewer.Content = textbox;
                    }
                }
                popup.Content = scrollviewer;
                popup.ShowDialog();
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
        }

        /// <summary>
        /// Used for both the description of a saved account (SecurityModel) and the disposition of
        /// a run item (any other argument is taken as a SecurityModelRun). The row is saved or
        /// updated first. The editor opens only when a positive database id exists after that step,
        /// because the TextViewer is keyed on that id.
        /// </summary>
        void ViewDescriptionAction(object param)
        {
            try
            {
                if (param is SecurityModel)
                {
                    SecurityModel model = param as SecurityModel;
                    // A Tc_Id of 0 means the account row is not in the database yet, so it is
                    // inserted. The editor check below then reads Tc_Id again to see whether the
                    // insert left a positive id. A negative Tc_Id is neither saved nor edited.
                    if (model.Tc_Id == 0)
                    {
                        DBHelper.SaveAccounts(Test_Plan, BIModel, model);
                        model.IsSaved = true;
                        model.IsDirty = false;
                    }
                    else
                    if (model.Tc_Id > 0)
                    {
                        DBHelper.UpdateAccounts(Test_Plan, BIModel, model);
                        model.IsDirty = false;
                    }
                    if (model.Tc_Id > 0)
                    {
                        ScrollViewer scrollviewer = new ScrollViewer();
                        RadWindow popup = new RadWindow();
                        popup.Header = "Edit Description";
                        popup.Owner = Application.Current.MainWindow;
                        popup.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        popup.ResizeMode = ResizeMode.CanResizeWithGrip;
                        // Is_Description true tells the viewer that it edits an account
                        // description. Id and Plan let the save handler find the matching row and
                        // plan.
                        TextViewer text_Viewer = new TextViewer
                        {
                            DataText = model.Description.ToString(),
                            Is_Description = true,
                            Id = model.Tc_Id,
                            Plan = Test_Plan
                        };

                        scrollviewer.Content = text_Viewer;
                        popup.Content = text_Viewer;

                        popup.ShowDialog();
                    }
                }

                else
                {
                    SecurityModelRun securityrun = param as SecurityModelRun;
                    // A TcRunId of 0 inserts the run row, passing Settings along. Any other id
                    // updates the row. The disposition editor opens only once TcRunId is positive.
                    if (securityrun.TcRunId == 0)
                    {
                        DBHelper.SaveTestCaseRun(securityrun, BIModel, Test_Plan, Settings);
                    }
                    else
                    {
                        DBHelper.UpdateTestCaseRun(securityrun, BIModel, Test_Plan);
                    }
                    if (securityrun.TcRunId > 0)
                    {
                        ScrollViewer scrollviewer = new ScrollViewer();
                        RadWindow popup = new RadWindow();
                        popup.Header = "Edit Disposition";
                        popup.Owner = Application.Current.MainWindow;
                        popup.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        popup.ResizeMode = ResizeMode.CanResizeWithGrip;
                        // Is_Description is false here. EventsHandler_OnDescriptionSave responds
                        // only to this false case, and uses Id to find the run item by TcRunId.
                        TextViewer text_Viewer = new TextViewer
                        {
                            DataText = securityrun.Disposition.ToString(),
                            Is_Description = false,
                            Id = securityrun.TcRunId,
                            Plan = Test_Plan
                        };

                        scrollviewer.Content = text_Viewer;
                        popup.Content = text_Viewer;

                        popup.ShowDialog();
                    }
                }

            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
        }
        #endregion

        /// <summary>
        /// Receives text saved in the TextViewer. It acts only when the event's plan Id matches
        /// this plan, Tag is not null and Is_description is false. It then writes the trimmed Tag
        /// into the matching run item's Disposition and updates that row.
        /// </summary>
        public async void EventsHandler_OnDescriptionSave(object sender, CommonEventArgs e)
        {
            try
            {
                if ((e.Plan as TestPlan).Id == Test_Plan.Id)
                {
                    if(e.Tag != null && !e.Is_description)
                    {
                        try
                        {

                            // The run item is found by TcRunId equal to e.Id. If none matches, the
                            // next line throws and the inner catch logs the exception, so nothing
                            // is saved.
                            SecurityModelRun case1 = Accounts_Model_Run_Collection.Where(r => r.TcRunId == e.Id).FirstOrDefault();
                            case1.Disposition = e.Tag.ToString().Trim();
                            DBHelper.UpdateTestCaseRun(case1, BIModel, Test_Plan);
                            // Raising the change on the collection makes grids that are bound to
                            // it refresh the edited disposition.
                            OnPropertyChanged(() => Accounts_Model_Run_Collection);
                        }

                        catch (Exception exs)
                        {
                            Logger4Net.WriteException(exs);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Reloads the plan, benchmark flag, settings and BI user from the step parameters. The
        /// Settings parameter must be present, because its ToString is called without a null check.
        /// </summary>
        public void RefreshModelLoaded()
        {
            Test_Plan = (this.CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan);
            // The benchmark flag may be missing or of any type. It is turned into a string here so
            // that the parse below decides the value.
            String isbench = (this.CurrentStep.Parameters.GetParameterValue(ConstantNames.IsBenchmarkSchedule))?.ToString();
            Test_Plan.Settings = (this.CurrentStep.Parameters.GetParameterValue(ConstantNames.Settings)).ToString();
            BIModel = (this.CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser)) as BIModel;
            bool isB = false;
            // Is_Benchmark is true only when the string parses as a boolean true. For example
            // "True" gives true, while null, "yes" or "1" fail to parse and give false.
            Schedule_Model.Is_Benchmark = Boolean.TryParse(isbench, out isB) && isB;
            // Settings are rebuilt from the plan's serialized Settings string that was just copied
            // from the parameter, so the two agree afterwards.
            Settings.LoadSettings(Test_Plan.Settings.ToString());
        }

        /// <summary>
        /// Sets up the step when its view loads: subscribes to the description-save, plan-close and
        /// stop events, reads state from the step parameters, loads saved accounts on a worker
        /// thread, writes the settings back and prepares the save timer. A missing CurrentStep or
        /// missing parameters skip everything except the subscriptions and the busy toggling.
        /// </summary>
        public async void OnViewModelLoaded()
        {
            try
            {
                EventsHandler.OnDescriptionSave += EventsHandler_OnDescriptionSave;
                EventsHandler.OnTPClosed += EventsHandler_OnTPClosed;
                EventsHandler.OnStopTestRun += EventsHandler_OnStopTestRun;
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
                if (CurrentStep != null && CurrentStep.Parameters != null)
                {
                    Test_Plan = (this.CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan);
                    try
                    {
                        // If the step already carries settings, they are loaded from their string
                        // form. Otherwise the default SecuritySettings object is stored, so later
                        // steps find a Settings parameter.
                        if (this.CurrentStep.Parameters.GetParameterValue(ConstantNames.Settings) != null)
                        {
                            Settings.LoadSettings((this.CurrentStep.Parameters.GetParameterValue(ConstantNames.Settings)).ToString());
                        }
                        else
                        {
                            this.CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, this.Settings);
                        }
                    }
                    catch (Exception e)
                    {
                        Logger4Net.WriteException(e);
                    }
                    // A fresh cancellation source and an empty run collection ensure that a Stop
                    // from an earlier load does not carry over into this one.
                    Task_Canceller = new CancellationTokenSource();
                    Accounts_Model_Run_Collection = new SecurityModelRunCollection();
                    BIModel = (this.CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser)) as BIModel;
                    // The database load runs off the UI thread. The loaded accounts are then
                    // published as the Accounts_Collection parameter, which RunAction reads to
                    // decide what to run.
                    await Task.Run(() =>
                    {
                        Is_BusyModel.SetBusyIndicator(true, "Loading test cases ...");
                        LoadSavedTestCases();
                        CurrentStep.Parameters.SetParameterValue(ConstantNames.Accounts_Collection, Accounts_Model_Collection);
                    });
                    // The current Settings are serialized into the plan and also stored as an
                    // object parameter, so both stay consistent for navigation and saving.
                    Test_Plan.Settings = Settings.ToString();
                    CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, Settings);
                    int SaveTimerInterval = 0;
                    // BenchmarkDataSaveTimer is read in seconds. For example "30" gives a 30000 ms
                    // interval. A missing or non-numeric value parses to 0, which leaves the timer
                    // with no handler.
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["BenchmarkDataSaveTimer"], out SaveTimerInterval);
                    run_timer = new System.Timers.Timer();
                    if (SaveTimerInterval > 0)
                    {
                        run_timer.Interval = SaveTimerInterval * 1000;
                        run_timer.Elapsed += OnRunTimer_Elapsed;
                    }
                    // Only the desktop client raises the "Run" menu selection. In server runs
                    // there is no shell to update.
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        EventsHandler.RaiseOnMenuSelectionChanged(this, new CommonEventArgs() { Tag = "Run", Data = Test_Plan });
                    }
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
            }
        }

        #region Navigation
        private DelegateCommand<string> _navigationCommand;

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

        /// <summary>
        /// Handles the Back and Next buttons. It serializes the current settings into the plan,
        /// stores the plan in the step parameters, sets the target step name, saves the plan and
        /// publishes the step on the event aggregator.
        /// </summary>
        public async void NavigationAction(object item)
        {
            // On the desktop client, navigation is refused while another action is busy. On the
            // server the busy state does not block it.
            if (Is_BusyModel.IsBusy && !GlobalSharedData.Instance.IsServer)
            {
                RadWindow.Alert(new DialogParameters
                {
                    Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString() },
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                return;
            }
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Navigating ...");
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs()
                {
                    Data = Test_Plan,
                    IsBusy = true,
                });
                if (item != null)
                {
                  
                    // A new plan starts from default SecuritySettings. The Settings setter also
                    // writes them into the step parameters.
                    if (Test_Plan.IsNew)
                    {
                        Settings = new SecuritySettings();
                    }
                    // For new Tableau or Cognos plans, ParallelAccounts is forced to 1, so the run
                    // loop processes one account at a time. For example, a default of 4 would
                    // become 1 for these two platforms only.
                    if (Test_Plan.BIModel.BI_Type.softwareType == BISoftware.TABLEAU || Test_Plan.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                        if (Test_Plan.IsNew)
                        {
                            Settings.ParallelAccounts = 1;
                        }
                    // The plan must carry the latest serialized settings before it is put into the
                    // parameters and saved below.
                    Test_Plan.Settings = Settings.ToString();
                    CurrentStep.Parameters.SetParameterValue(ConstantNames.TestPlan, Test_Plan);
                    Schedule_Model.Is_Benchmark = false;
                    // Any value other than "Back" or "Next" leaves NavigateToName unchanged. The
                    // plan is still saved and the step is still published.
                    if (item.ToString().Equals("Back"))
                    {
                        this.CurrentStep.Parameters.SetParameterValue(ConstantNames.IsBack, true);
                        this.CurrentStep.NavigateToName = "ACCOUNTS";
                        Schedule_Model.Is_Benchmark = false;
                        // Going back to ACCOUNTS marks IsBack and stores IsBenchmarkSchedule as
                        // true in the parameters, while the local Schedule_Model flag stays false.
                        this.CurrentStep.Parameters.SetParameterValue(ConstantNames.IsBenchmarkSchedule, true);
                    }
                    else if (item.ToString().Equals("Next"))
                    {
                        this.CurrentStep.NavigateToName = "RESULTS";
                    }
                }
                
                // The plan is saved before the step is published, so the target step reads stored
                // plan data. On the server SaveTestPlanData returns at once and nothing is
                // written.
                await Task.Run(() => SaveTestPlanData());
                EventAggManager.Publish(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
            }
        }
        #endregion
        #region Run
        private DelegateCommand<object> _RunCommand;
        public DelegateCommand<object> RunCommand
        {
            get
            {

                if (_RunCommand == null)
                {
                    _RunCommand = new DelegateCommand<object>(RunAction_normal);
                }

                return _RunCommand;
            }
        }

        /// <summary>
        /// An async void wrapper so the command can start RunAction, which returns a Task.
        /// RunAction catches its own exceptions.
        /// </summary>
        private async void RunAction_normal(object obj)
        {
            await RunAction(obj);
        }
        /// <summary>
        /// Get distinct Bi users from selected security models
        /// </summary>
        private static List<BIModel> GetDistinctBIUsers(List<SecurityModel> Models)
        {
            // Returns the first BIModel seen for each distinct BIModel Id, in first-seen order,
            // and skips models with no BIModel. For example, ids 3, 5, 3 give two entries: the
            // first model with id 3, then the one with id 5.
            List<int> modelids = Models.Where(d => d.BIModel != null).Select(s => s.BIModel.Id).Distinct().ToList();
            List<BIModel> distinctUserModels = new List<BIModel>();
            BIModel tempModel;
             foreach (int d in modelids)
             {
                 tempModel = Models.Where(m => m.BIModel != null && m.BIModel.Id == d).Select(s => s.BIModel).FirstOrDefault();
                 if (tempModel != null)
                     distinctUserModels.Add(tempModel);
             }
                       
            return distinctUserModels;
        }

        /// <summary>
        /// Backing fields for the Run and Stop button states. RunAction disables Run and enables
        /// Stop while it works, and resets both in its finally block. StopAction resets them
        /// immediately.
        /// </summary>
        bool _isStopEnable;
        bool _isRunEnable = true;    

        public bool IsStopEnable
        {
            get { return _isStopEnable; }
            set
            {
                _isStopEnable = value;
                OnPropertyChanged(() => IsStopEnable);
            }
        }

        public bool IsRunEnable
        {
            get { return _isRunEnable; }
            set
            {
                _isRunEnable = value;
                OnPropertyChanged(() => IsRunEnable);
            }
        }

        /// <summary>
        /// ALM post outcome fields: the status string, a message and the run id that ALM returns.
        /// They are written only when a post is attempted and are stored with the run by
        /// UpdateTestPlanRun. RunAction does not reset them, so values from an earlier post stay
        /// until the next post overwrites them.
        /// </summary>
        string alm_status = "";
        string alm_message = "";
        string alm_run_Id = "";

        /// <summary>
        /// Executes one run of the selected accounts. It validates the license limit and the
        /// selection, checks the BI session, gets a run id, creates run items, loads platform
        /// account ids per account type, runs the items in parallel, posts to ALM, saves and
        /// optionally emails. Every return inside the try still passes through the finally block,
        /// which re-enables Run, stops the timer and clears the busy state.
        /// </summary>
        public async Task RunAction(object obj)
        {
            int currentRunId = 0;
            bool Is_IntrupTimeOut = false;
            try
            {
                // Button states and the run collection change before the busy check below. If that
                // check then returns early, the finally block restores the buttons.
                IsRunEnable = false;
                IsStopEnable = true;
                // Each run gets a new cancellation source, so a Stop that cancelled the previous
                // run does not abort this one.
                Task_Canceller = new CancellationTokenSource();
                // Settings are reloaded from the plan's serialized string, so settings saved into
                // the plan before the run apply to it.
                Settings.LoadSettings(Test_Plan.Settings.ToString());
                Accounts_Model_Run_Collection.Clear();
                if (!GlobalSharedData.Instance.IsServer && Is_BusyModel.IsBusy)
                {

                    RadWindow.Alert(new DialogParameters
                    {
                        Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString() },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    return;
                }
                // On the desktop client without a license key, a plan may be run only while it has
                // fewer than 10 recorded runs. For example, 9 earlier runs allow the run and 10
                // block it with an alert and a warning in the log.
                if (!GlobalSharedData.Instance.IsServer && !TrialValidator.Instance.HasLicKey)
                {
                    int tp_run_count = DBManager.GetTestPlanRunCount(Test_Plan, BIModel);
                    if (tp_run_count >= 10)
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV034").ToString() },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV034").ToString());

                        Is_BusyModel.SetBusyIndicator(false);
                        EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
                        return;
                    }
                }
                // The empty collection created here is replaced at once. The accounts that matter
                // are the ones OnViewModelLoaded stored in the Accounts_Collection parameter.
                SecurityModelCollection securityCollection = new SecurityModelCollection();
                securityCollection = this.CurrentStep.Parameters.GetParameterValue(ConstantNames.Accounts_Collection) as SecurityModelCollection;
                if (securityCollection == null || securityCollection.Count == 0)
                {
                    if (!GlobalSharedData.Instance.IsServer)
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV035").ToString() },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                    Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV035").ToString());
                    Is_BusyModel.SetBusyIndicator(false);
                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
                    return;
                }
                // Only accounts with IsSelected set are run. If none are selected, the alert is
                // dispatched to the UI thread and the method returns.
                var accountModels = securityCollection.Where(d => d.IsSelected).ToList();
                if (accountModels.Count == 0)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV330").ToString() },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV330").ToString());
                    });
                    return;
                }
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
                Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
                Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
                // Starts as true, so platform types without a branch below skip the session check
                // and run anyway. Only the branch for the configured platform calls its service
                // context.
                bool is_connected = true;
                // authenticate BI session
                if (Settings.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                {
                    is_connected = await BIServiceContext.Instance.CheckBISession(new List<BIModel> { Settings.BIModel });
                }
                else if (Settings.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                {
                    is_connected = await SAPBOServiceContext.Instance.CheckBISession(new List<BIModel> { Settings.BIModel });
                }
                else if (Settings.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                {
                    is_connected = await CognosServiceContext.Instance.CheckBISession(new List<BIModel> { Settings.BIModel });
                }
                else if (Settings.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                {
                    is_connected = await TableauServiceContext.Instance.CheckBISession(new List<BIModel> { Settings.BIModel },false);
                }
                else if (Settings.BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                {
                    is_connected = await BIPublisherServiceContext.Instance.CheckBISession(new List<BIModel> { Settings.BIModel });
                }
                else if (Settings.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                {
                    is_connected = await MicroStrategyServiceContext.Instance.CheckBISession(new List<BIModel> { Settings.BIModel });
                }
                // A failed session check ends the run silently here. Any message has to come from
                // the service context's CheckBISession.
                if (!is_connected) return;

                // Only OBIEE needs per-user cookies before account calls. They are created for the
                // settings' BI user with the configured timeout.
                if (Settings.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                {
                    List<BIModel> bi_Models = new List<BIModel>() { Settings.BIModel };
                    await Cookie_Container.CreateUsersCookie(bi_Models, Settings.TimeOut, false);
                }
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });

                int timeoutInSeconds = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"], out timeoutInSeconds);

                var run_securityModelRun = new SecurityModelRunCollection();

                Logger4Net.Write(LogLevel.Debug, "Creating run id...");
                
                // A Server_runid of 0 means a local run, so a new run row is created. The
                // collection passed in is the one cleared at the start, so the row starts with no
                // items. Otherwise the run id given by the scheduling service is reused and that
                // row is updated with the current ALM fields.
                if (GlobalSharedData.Instance.Server_runid == 0)
                {                    
                    currentRunId = await Task.Run(() => { return DBHelper.CreateTestPlanRun(BIModel, Test_Plan, Accounts_Model_Run_Collection.ToList()); });
                }
                else //From Service
                {
                    currentRunId = GlobalSharedData.Instance.Server_runid;
                    await Task.Run(() => DBHelper.UpdateTestPlanRun(BIModel, Test_Plan, Accounts_Model_Run_Collection.ToList(), currentRunId, alm_status, alm_message, alm_run_Id));
                }                    
                // Saves the plan before execution starts. On the server this returns without
                // writing.
                await Task.Run(() => SaveTestPlanData());

                Logger4Net.Write(LogLevel.Debug, String.Format("Created RunId: {0}", currentRunId));
                Logger4Net.Write(LogLevel.Debug, "Run started.");
                // The save timer starts only after a run id exists, so the periodic saves can link
                // each item row to this run.
                run_timer.Start();
                Logger4Net.Write(LogLevel.Debug, "Timer started");

                Is_BusyModel.SetBusyIndicator(true, "Running ...");
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });

                string userId = string.Empty;

                // The run user recorded on each item is the schedule user on the server and the
                // logged-in user on the desktop client.
                if (GlobalSharedData.Instance.IsServer)
                    userId = GlobalSharedData.Instance.ScheduleUser;
                else
                    userId = TreeModelData.Instance.LoginCredentials.LoginUserName;

                // Builds one NotRun item per selected account, tied to the run id. An exception
                // while building one item is logged and that account is left out of the run.
                foreach (var m in accountModels)
                {
                    try
                    {
                        // Every account is given the same shared Settings object, not a copy per
                        // account.
                        m.Settings = Settings;
                        var run_item = new SecurityModelRun
                        {
                            tpRunId = currentRunId,
                            RunStatus = EStatus.NotRun,
                            SecurityModel_Item = m
                        };
                        run_item.RunUser = userId;
                        run_securityModelRun.Add(run_item);
                    }

                    catch (Exception e)
                    {
                        Logger4Net.WriteException(e);
                    }
                }
                // Replacing the collection raises a property change, so bound grids switch to the
                // new items. The cancel handler and all later saves work on this collection.
                Accounts_Model_Run_Collection = run_securityModelRun;

                // Account data is loaded once per distinct account type, not once per account. For
                // example, five accounts of two types cause two loads.
                var account_types = Accounts_Model_Run_Collection.Select(r => r.SecurityModel_Item.Account_type.Account_Type).Distinct().ToList();

                OBIEEAccountsCollection AllITEMcollection = new OBIEEAccountsCollection();
                foreach (OBIEEAccountType a_type in account_types)
                {
                    var ITEMcollection = new OBIEEAccountsCollection();
                    await Task.Run(() =>
                    {
                        // OBIEE is detected from Settings.BIModel, while the other platforms are
                        // detected from the BIModel property. For platforms without a branch, such
                        // as BI Publisher or MicroStrategy, the item collection stays empty.
                        if (Settings.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                        {
                            ITEMcollection = BIServiceContext.Instance.LoadAccountsData(Settings.BIModel, Settings.TimeOut, a_type, "");
                        }
                        else if (BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                        {
                            ITEMcollection = SAPBOServiceContext.Instance.LoadAccountsData(Settings.BIModel, Settings.TimeOut, a_type, "");
                        }
                        else if (BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                        {
                            ITEMcollection = CognosServiceContext.Instance.LoadAccountsData(Settings.BIModel, Settings.TimeOut, a_type, "");
                        }
                        else if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                        {
                            ITEMcollection = TableauServiceContext.Instance.LoadAccountsData(Settings.BIModel, Settings.TimeOut, a_type, "");
                        }

                        // Adding to the combined collection is dispatched to the UI thread. The
                        // per-account lookup below then searches it by type and name.
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            AllITEMcollection.Add(ITEMcollection);
                        });
                    });
                }
                

                await Task.Run(() =>
                {
                    var models = Accounts_Model_Run_Collection;
                    // ParallelAccounts sets how many accounts run at once. 0 is treated as 1. For
                    // example, a value of 3 allows up to three Run calls at the same time. The
                    // token makes Parallel.ForEach throw OperationCanceledException after a Stop
                    // or a plan close.
                    var options = new ParallelOptions()
                    {
                        MaxDegreeOfParallelism = Settings.ParallelAccounts == 0 ? 1 : Settings.ParallelAccounts,
                        CancellationToken = Task_Canceller.Token,
                    };
                    Parallel.ForEach(models, options, (run_item, loopstate) =>
                    {
                        // This check runs at the start of every item. Once Stop or plan close has
                        // cancelled the token, Break keeps later items from starting and this one
                        // returns. Items already running finish or observe the token themselves.
                        if (VerifyCancellationToken()) { loopstate.Break(); return; }
                        // An account is matched to its platform entry when both the account type
                        // text and the account name are equal. The platform's Account_id is
                        // preferred over the id stored with the account.
                        var obieConn = AllITEMcollection.Where(r => r.Account_Type.ToString() == run_item.SecurityModel_Item.Account_type.Account_Type.ToString()
                                                        && r.Account_Name == run_item.SecurityModel_Item.Account_Name).FirstOrDefault();
                        if (obieConn != null)
                        {
                            // Blocking on the Run task inside the worker keeps each parallel slot
                            // busy until its account finishes, so the degree of parallelism limits
                            // actual concurrent runs.
                            run_item.Run(Settings, obieConn.Account_id).GetAwaiter().GetResult();
                        }
                        else
                            run_item.Run(Settings, run_item.SecurityModel_Item.Account_ID).GetAwaiter().GetResult();//Added for users not having access
                        // A finished account keeps its own status if the run is stopped later.
                        run_item.run_completed = true;
                    });
                });
                // Results are posted to ALM only when the plan has a non-zero ALM connection id
                // and a non-blank ALM test plan path.
                if(Test_Plan.ALM_Con_Id != 0 && !string.IsNullOrEmpty(Test_Plan.ALM_Test_Plan_Path.Trim()))
                {
                    try
                    {
                        var data_tableview = Format_Run_data(Accounts_Model_Run_Collection);
                        string data = TreeModelData.Instance.Parse_Email_Data(Test_Plan, data_tableview);
                        var alm_conn = ((this.CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedALMConnection)) as ALMConnectionModel);
                        ALmRestConnectivity alm_obj = new ALmRestConnectivity(alm_conn);
                        // The run counts as "Failed" in ALM if any row's Run Status is neither
                        // Pass nor Success. For example, statuses Pass, Fail and Success give
                        // "Failed", while Pass, Success give "Passed". The filter relies on the
                        // "Run Status" column from Format_Run_data.
                        var filter2 = "[Run Status] <> 'Pass' and [Run Status] <> 'Success'";
                        string filter = (data_tableview.Select(filter2).Count()) > 0 ? "Failed" : "Passed";
                        alm_run_Id = alm_obj.Post_Alm_Result(data, Test_Plan.ALM_Run_Info, filter);
                        alm_status = "Success";
                        alm_message = "Test Run Id: " + alm_run_Id + " \nTest Plan Run results posted in ALM successfully.";
                    }
                    catch (Exception Ex)
                    {
                        // An ALM failure is recorded in the status fields and logged, and the run
                        // continues on to the normal save.
                        alm_status = "Failure";
                        alm_message = Ex.Message;
                        Logger4Net.WriteException(Ex);
                    }
                }

                // The final save writes the run row with the ALM fields and then every item row.
                // Email is sent only after that, and only when NotifyEmail is set.
                await SaveRunData(currentRunId);
                if (Settings.NotifyEmail)
                {
                    Is_BusyModel.SetBusyIndicator(true, "Sending Email ...");
                    Logger4Net.Write(LogLevel.Debug, String.Format("[performance] Notify mail", Test_Plan.Name, currentRunId));
                    CreateAndSendNotificationData(Accounts_Model_Run_Collection, currentRunId);
                }
            }
            catch (OperationCanceledException e)
            {
                // On cancellation, every item whose run_completed flag is not set becomes Aborted.
                // Items that finished keep their own status.
                Accounts_Model_Run_Collection.Where(r => !r.run_completed).ToList().ForEach(f => f.RunStatus = EStatus.Aborted);
                Logger4Net.Write(LogLevel.Error, String.Format("{0} Test Plan Execution Aborted", Test_Plan.Name));
                Logger4Net.WriteException(e);
                // The flag defers the save of an aborted run until after the finally block has
                // reset the buttons and busy state. SaveRunData then sets its own busy indicator.
                Is_IntrupTimeOut = true;
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            finally
            {
                IsRunEnable = true;
                IsStopEnable = false;
                run_timer.Stop();
                Logger4Net.Write(LogLevel.Debug, "[dashboard] Timer stopped");
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
            }
            // This is the only save for a cancelled run, because the normal SaveRunData call
            // inside the try block was skipped by the exception.
            if (Is_IntrupTimeOut)//to intrrupted test cases from runall to timeout to be marked as aborted
            {
                await SaveRunData(currentRunId);
            }
        }
        /// <summary>
        /// Writes every run item row in parallel: items with TcRunId 0 are inserted and the others
        /// updated. The timer thread and SaveRunData both call it.
        /// </summary>
        void SaveOrUpdateTcRuns()
        {
            try
            {
                int rows_in_parallel = 0;
                // SaveRecordsInParallel sets how many rows are written at once. A missing,
                // non-numeric or 0 value means one at a time. For example, 4 allows four
                // concurrent database calls.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["SaveRecordsInParallel"], out rows_in_parallel);
                System.Threading.Tasks.ParallelOptions options = new System.Threading.Tasks.ParallelOptions()
                {
                    MaxDegreeOfParallelism = rows_in_parallel == 0 ? 1 : rows_in_parallel
                };
                // An exception from any row surfaces from Parallel.ForEach as an
                // AggregateException, which the catch below logs. Rows already written stay
                // written.
                Parallel.ForEach(Accounts_Model_Run_Collection, options, (runModel) =>
                {
                    if (runModel.TcRunId == 0)
                    {
                        DBHelper.SaveTestCaseRun(runModel, BIModel, Test_Plan, Settings);
                    }
                    else
                    {
                        DBHelper.UpdateTestCaseRun(runModel, BIModel, Test_Plan);
                    }
                });
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
        }
        /// <summary>
        /// Final save of a run. It serializes the settings into the plan, updates the run row with
        /// the items and the ALM fields, stops the timer and then saves every item row. On the
        /// desktop client a failure shows an alert looked up by message code, and the busy state is
        /// always cleared.
        /// </summary>
        async Task SaveRunData(int currentRunId)
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Saving ...");
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
                Test_Plan.Settings = Settings.ToString();

                // The run row is updated before the item rows, using a snapshot list of the
                // current items.
                await Task.Run(() => DBHelper.UpdateTestPlanRun(BIModel, Test_Plan, Accounts_Model_Run_Collection.ToList(), currentRunId, alm_status, alm_message, alm_run_Id));

                Logger4Net.Write(LogLevel.Debug, String.Format("{0} updated. runId:{1}", Test_Plan.Name, currentRunId));
                // The timer is stopped before the final item save, so no new timer tick starts
                // another save of the same rows after this point.
                run_timer.Stop();
                await Task.Run(() => SaveOrUpdateTcRuns());
                Logger4Net.Write(LogLevel.Debug, String.Format("[dashboard] Final Save {0} runId : {1}", Test_Plan.Name, currentRunId));
            }
            catch (Exception e)
            {
                if(!GlobalSharedData.Instance.IsServer)
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV036").ToString() },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV036").ToString());
                Logger4Net.WriteException(e);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
            }
        }
        /// <summary>
        /// Runs on the timer's worker thread while a run is in progress. Partial results are saved
        /// as items finish, so they persist even if the run does not reach its final save.
        /// </summary>
        void OnRunTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                SaveOrUpdateTcRuns();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Stops and tears down this view model when its own plan is closed. The plan must match on
        /// both Id and Name.
        /// </summary>
        private void EventsHandler_OnTPClosed(object sender, CommonEventArgs e)
        {            
            if (e.Data != null && e.Data is TestPlan)
            {
                TestPlan tp = (TestPlan)e.Data;
                if (tp.Id == Test_Plan.Id && tp.Name == Test_Plan.Name)
                {
                    // Cancelling first makes the run loop stop starting new accounts before
                    // Dispose clears the run collection and disposes the step.
                    Task_Canceller.Cancel();
                    Dispose();
                }
            }
        }

        #endregion

        /// <summary>
        /// Runs on a worker thread from OnViewModelLoaded. It loads the plan's saved accounts for
        /// the current BI user into Accounts_Model_Collection.
        /// </summary>
        void LoadSavedTestCases()
        {
            try
            {
                Logger4Net.Write(LogLevel.Debug, "Loading test case details.");
                Is_BusyModel.ChangeMessage("Loading test case details.. Please wait...");
                var testcaseModels = DBHelper.LoadAccounts(Test_Plan, BIModel);
                // The property setter raises a change notification from this worker thread.
                Accounts_Model_Collection = testcaseModels;
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            finally
            {
                // The busy indicator is cleared here, before OnViewModelLoaded has finished
                // writing the settings. The caller's finally block clears it again.
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
            }
        }

        /// <summary>
        /// Saves the plan into the plan tree and the database. It raises an Add event and inserts
        /// the plan when the parent plan has no child with this Id, and otherwise raises an Update
        /// event and updates the plan. CurrentStep.IsSaved becomes true only after a save
        /// completes.
        /// </summary>
        async Task SaveTestPlanData()
        {
            // IsSaved is cleared first, so an early return or an exception leaves the step marked
            // unsaved.
            CurrentStep.IsSaved = false;
            if (Test_Plan == null)
            {
                return;
            }
            // On the server nothing is saved here. Server runs keep the plan as it is stored.
            if (GlobalSharedData.Instance.IsServer)
                return;
            Is_BusyModel.ChangeMessage("Validating test plan data.. Please wait...");
            CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, Settings);
            Test_Plan.Settings = Settings.ToString();
            Logger4Net.Write(LogLevel.Debug, "Saving test plan Data.");
            Is_BusyModel.ChangeMessage("Saving test plan data.. Please wait...");
            //get test plan action details to send notification
            TestPlanActionDetails testPlanActionDetails = new TestPlanActionDetails
            {
                TPAction = TestPlanAction.None,
                TestPlan = Test_Plan
            };
            // The parent plan is found by TestPlanId in the global tree, and this plan by Id among
            // its children. That result decides between add and update.
            TestPlan plan = Selvivik.Data.TreeModelData.Instance.TestPlanCollection.Where(p => p.TestPlanId == Test_Plan.TestPlanId).FirstOrDefault();
            TestPlan selectedPlan = plan.Children.Where(s => s.Id == Test_Plan.Id).FirstOrDefault();

            if (selectedPlan == null)
            {
                testPlanActionDetails.TPAction = TestPlanAction.Add;
                EventsHandler.RaiseOnSave(Test_Plan, new CommonEventArgs() { Data = testPlanActionDetails });
                TestPlanManager.SaveToDataBase(Test_Plan);
            }
            else
            {
                testPlanActionDetails.TPAction = TestPlanAction.Update;
                EventsHandler.RaiseOnSave(Test_Plan, new CommonEventArgs() { Data = testPlanActionDetails });
                TestPlanManager.UpdateToDatabase(Test_Plan);
            }

            CurrentStep.IsSaved = true;
            Is_BusyModel.ChangeMessage("Saved test plan data..");
        }

        /// <summary>
        /// Returns true once the current cancellation source has been cancelled. Each parallel
        /// account item calls it before doing any work.
        /// </summary>
        private bool VerifyCancellationToken()
        {
            bool IsCancellationRequested = false;
            if (Task_Canceller != null)
            {
                IsCancellationRequested = Task_Canceller.IsCancellationRequested;
                return IsCancellationRequested;
            }
            else
                return IsCancellationRequested;
        }

        #region properties

        /// <summary>
        /// The wizard step this view model serves. Its Parameters carry the plan, settings, BI
        /// user, accounts and navigation flags between steps. OnViewModelLoaded, NavigationAction,
        /// RunAction and the Settings setter all require it to be set.
        /// </summary>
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

        BIModelCollection _userCollection;
        /// <summary>
        /// Computed on each read from the global tree, using the current BIModel's Mapping.
        /// </summary>
        public BIModelCollection UserCollection => TreeModelData.Instance.GetUserCollection(BIModel.Mapping);


        /// <summary>
        /// Lazily created and replaced at load and at the start of each run. StopAction and the
        /// plan-close handler cancel whichever source is current at that moment.
        /// </summary>
        private CancellationTokenSource _Task_Canceller;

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


        private IsBusyModel _Is_busyModel;
        /// <summary>
        /// Lazily created. Every action here sets and clears it; OpenRunHistoryAction,
        /// NavigationAction and RunAction refuse to start while it reports busy.
        /// </summary>
        public IsBusyModel Is_BusyModel
        {
            get
            {
                if (_Is_busyModel == null)
                {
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

        /// <summary>
        /// Lazily defaults to new SecuritySettings. The string form produced by ToString is what
        /// gets stored in the plan's Settings.
        /// </summary>
        SecuritySettings _settings;
        public SecuritySettings Settings
        {
            get
            {
                if (_settings == null)
                {
                    _settings = new SecuritySettings();
                }
                return _settings;
            }
            set
            {
                _settings = value;
                // Assigning Settings also stores the object as the Settings step parameter, so the
                // setter needs CurrentStep to be set.
                CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, value);
                OnPropertyChanged(() => Settings);
            }
        }

        /// <summary>
        /// Holds the run items of the latest run. The getter never returns null. RunAction replaces
        /// the whole collection, and the timer, the saves, the email and the description handler
        /// all work on it.
        /// </summary>
        private SecurityModelRunCollection _Accounts_Model_Run_Collection;
        public SecurityModelRunCollection Accounts_Model_Run_Collection
        {
            get
            {
                if (_Accounts_Model_Run_Collection == null)
                {
                    _Accounts_Model_Run_Collection = new SecurityModelRunCollection();
                }
                return _Accounts_Model_Run_Collection;
            }
            set
            {
                _Accounts_Model_Run_Collection = value;
                OnPropertyChanged(() => Accounts_Model_Run_Collection);
            }
        }

        /// <summary>
        /// The plan's saved accounts as loaded from the database. The same object is stored as the
        /// Accounts_Collection parameter that RunAction reads.
        /// </summary>
        private SecurityModelCollection _Accounts_Model_Collection;
        public SecurityModelCollection Accounts_Model_Collection
        {
            get
            {
                if (_Accounts_Model_Collection == null)
                {
                    _Accounts_Model_Collection = new SecurityModelCollection();
                }
                return _Accounts_Model_Collection;
            }
            set
            {
                _Accounts_Model_Collection = value;
                OnPropertyChanged(() => Accounts_Model_Collection);
            }
        }


        #endregion

        #region Destroy Data

        /// <summary>
        /// Guards the managed cleanup so it happens once. The flag is set even when disposing is
        /// false.
        /// </summary>
        private bool disposed = false;
        /// <summary>
        /// Unsubscribes the description-save handler before disposing.
        /// </summary>
        public void DisposeViewModel()
        {
            EventsHandler.OnDescriptionSave -= EventsHandler_OnDescriptionSave;
            Dispose();

        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// On the first Dispose(true), the run items are cleared and the step is disposed.
        /// base.Dispose is called on every call, including repeated ones.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    Accounts_Model_Run_Collection.Clear();
                    CurrentStep.Dispose();
                }
            }
            disposed = true;

            base.Dispose(disposing);
        }
        #endregion


        #region Notification
        private ICollectionView notify;

        /// <summary>
        /// Built on first read from the plan's notification entries and cached.
        /// CreateAndSendNotificationData resets the cache to null, so the next read rebuilds it
        /// from current data.
        /// </summary>
        public ICollectionView Notify
        {
            get
            {
                if (notify == null)
                {
                    ObservableCollection<NotifyModel> notifyModels = TreeModelData.Instance.GetNotificaitons(Test_Plan);
                    ObservableCollection<Notification> nMCollection = new ObservableCollection<Notification>();
                    foreach (NotifyModel notifyModel in notifyModels)
                    {
                        Notification notification = new Notification();
                        // An EMAIL_SUBSCRIPTION value of exactly "Y" marks a subscription entry.
                        // Any other value, including lowercase "y", is treated as a plain
                        // notification.
                        if (notifyModel.EMAIL_SUBSCRIPTION == "Y")
                        {
                            nMCollection.Add(new Notification(notifyModel.NAME, notifyModel.EMAIL_ADDRESS, Notification.NotificationType.SubscriptionType, notifyModel.ID, Test_Plan));
                        }
                        else
                        {
                            nMCollection.Add(new Notification(notifyModel.NAME, notifyModel.EMAIL_ADDRESS, Notification.NotificationType.NotificationType, notifyModel.ID, Test_Plan));
                        }
                    }
                    // Wrapped in Telerik's QueryableCollectionView so the bound grid can sort and
                    // filter it.
                    notify = new QueryableCollectionView(nMCollection);
                }
                return notify;
            }
            set
            {
                notify = value;
            }
        }

        private DelegateCommand _saveNotifyCommand;
        public DelegateCommand SaveNotifyCommand
        {
            get
            {

                if (_saveNotifyCommand == null)
                {
                    _saveNotifyCommand = new DelegateCommand(SaveNotify);
                }

                return _saveNotifyCommand;
            }
        }

        private DelegateCommand _scheduleCommand;

        public DelegateCommand ScheduleCommand
        {
            get
            {

                if (_scheduleCommand == null)
                {
                    _scheduleCommand = new DelegateCommand(Schedule);
                }

                return _scheduleCommand;
            }
        }

        private DelegateCommand _saveCommand;
        public DelegateCommand SaveCommand
        {
            get
            {

                if (_saveCommand == null)
                {
                    _saveCommand = new DelegateCommand(SaveAction);
                }

                return _saveCommand;
            }
        }

        private DelegateCommand _stopCommand;
        public DelegateCommand StopCommand
        {
            get
            {

                if (_stopCommand == null)
                {
                    _stopCommand = new DelegateCommand(StopAction_normal);
                }

                return _stopCommand;
            }
        }

        /// <summary>
        /// Raises the stop event instead of calling StopAction directly, so every subscribed view
        /// model whose plan Id matches stops, this one included.
        /// </summary>
        void StopAction_normal()
        {
            EventsHandler.RaiseOnStopTestRun(Test_Plan, new CommonEventArgs { Plan = Test_Plan });
        }

        /// <summary>
        /// Ignores stop requests for other plans. An event without a TestPlan in Plan throws inside
        /// the try and is only logged.
        /// </summary>
        void EventsHandler_OnStopTestRun(object sender, CommonEventArgs e)
        {
            try
            {
                if ((e.Plan as TestPlan).Id == Test_Plan.Id)
                {
                    StopAction();
                }
            }
            catch (Exception Ex)
            {
                Logger4Net.WriteException(Ex);
            }
        }

        /// <summary>
        /// Requests cancellation of the current run. The loop stops starting new accounts, and
        /// RunAction marks unfinished items Aborted when the cancellation surfaces.
        /// </summary>
        void StopAction()
        {
            if (Task_Canceller != null)
            {
                Task_Canceller.Cancel();
            }
            // The "Stopping ..." indicator stays on until RunAction's finally block clears it once
            // the loop has ended.
            Is_BusyModel.SetBusyIndicator(true, "Stopping ...");
            EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
            IsStopEnable = false;
            // Run is enabled again at once, before the running accounts have finished.
            IsRunEnable = true;
        }

        void Schedule()
        {
        }

        /// <summary>
        /// Saves the plan on request from the desktop client and shows a busy state while saving.
        /// On the server it does nothing.
        /// </summary>
        async void SaveAction()
        {
            try
            {
                if (GlobalSharedData.Instance.IsServer)
                    return;
                Logger4Net.Write(LogLevel.Debug, "Save test plan details on save action.");
                Is_BusyModel.SetBusyIndicator(true, "Saving test plan details on save action.. Please wait...");
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
                await SaveTestPlanData();
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
            }
        }

        /// <summary>
        /// Saves the plan first, then raises the notify-save event with the cached Notify view as
        /// Tag and the plan, so a handler can store the notification list.
        /// </summary>
        public async void SaveNotify()
        {
            try
            {
                if (GlobalSharedData.Instance.IsServer)
                    return;
                await SaveTestPlanData();
                EventsHandler.RaiseOnNotifySave(this, new CommonEventArgs() { Tag = Notify, Plan = Test_Plan });
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
                Logger4Net.Write(LogLevel.Error, e.Message.ToString());
            }
        }

        /// <summary>
        /// Builds the result table from the run items and emails it to the plan's notification
        /// recipients, with the run id. A failure is logged and does not stop the run.
        /// </summary>
        private void CreateAndSendNotificationData(SecurityModelRunCollection run_Notify_Collection, int tprunid)
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Sending Email Notifications");
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
                DataTable dataTable = Format_Run_data(run_Notify_Collection);
                // Clearing the cache makes the Notify read in the next line rebuild the recipient
                // list from current data.
                notify = null;
                TreeModelData.Instance.SendNotificationEmail(dataTable, Test_Plan, Notify, tprunid);
                Logger4Net.Write(LogLevel.Debug, String.Format("[Security] {0} Email Notifications sent.", Test_Plan.Name));
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
                Logger4Net.Write(LogLevel.Error, e.Message.ToString());
            }
        }

        /// <summary>
        /// Turns the run items into a DataTable with one row per item and fixed column names. For
        /// example, three items give three rows. RunAction's ALM filter depends on the "Run Status"
        /// column, so renaming it changes the ALM outcome.
        /// </summary>
        private DataTable Format_Run_data(SecurityModelRunCollection run_Notify_Collection)
        {
            DataTable dataTable = new DataTable();
            Logger4Net.Write(LogLevel.Debug, String.Format("[Security] {0} Email Notify begin. count {1}", Test_Plan.Name, run_Notify_Collection.Count));
            dataTable.Columns.Add(new DataColumn("Id"));
            dataTable.Columns.Add(new DataColumn("Account Name"));
            dataTable.Columns.Add(new DataColumn("Account Type"));
            dataTable.Columns.Add(new DataColumn("Run Connection"));
            dataTable.Columns.Add(new DataColumn("Run User"));
            dataTable.Columns.Add(new DataColumn("Benchmark Connection"));
            dataTable.Columns.Add(new DataColumn("Benchmark User"));
            dataTable.Columns.Add(new DataColumn("Run Status"));
            dataTable.Columns.Add(new DataColumn("Run Duration (Sec)"));
            dataTable.Columns.Add(new DataColumn("Error"));
            DataRow data_row = null;
            foreach (var item in run_Notify_Collection)
            {
                data_row = dataTable.NewRow();
                data_row["Id"] = item.SecurityModel_Item.Tc_Id;
                data_row["Account Name"] = item.SecurityModel_Item.Account_Name;
                data_row["Account Type"] = item.SecurityModel_Item.Account_type.Account_Type.ToString();
                // The Run columns come from the run item's own BIModel, and the Benchmark columns
                // from the BIModel of the account being run.
                data_row["Run Connection"] = item.BIModel.DisplayName;
                data_row["Run User"] = item.BIModel.ActualUserName;
                data_row["Benchmark Connection"] = item.SecurityModel_Item.BIModel.DisplayName;
                data_row["Benchmark User"] = item.SecurityModel_Item.BIModel.ActualUserName;
                data_row["Run Status"] = item.RunStatus;
                data_row["Run Duration (Sec)"] = item.RunDuration;
                data_row["Error"] = item.Message;
                dataTable.Rows.Add(data_row);
            }
            return dataTable;
        }
        #endregion

        #region Results

        private DelegateCommand<object> _ViewBenchmarkDataCommand;
        public DelegateCommand<object> ViewBenchmarkDataCommand
        {
            get
            {

                if (_ViewBenchmarkDataCommand == null)
                {
                    _ViewBenchmarkDataCommand = new DelegateCommand<object>(ViewBenchmarkAction);
                }

                return _ViewBenchmarkDataCommand;
            }
        }
        private DelegateCommand<object> _ViewResultDataCommand;
        public DelegateCommand<object> ViewResultDataCommand
        {
            get
            {

                if (_ViewResultDataCommand == null)
                {
                    _ViewResultDataCommand = new DelegateCommand<object>(ViewResultAction);
                }

                return _ViewResultDataCommand;
            }
        }

        private DelegateCommand<object> _ViewDifferencesCommand;
        public DelegateCommand<object> ViewDifferencesCommand
        {
            get
            {

                if (_ViewDifferencesCommand == null)
                {
                    _ViewDifferencesCommand = new DelegateCommand<object>(ViewDifferencesAction);
                }
                return _ViewDifferencesCommand;
            }
        }

        /// <summary>
        /// Shows benchmark versus result differences for a run item. The comparison runs only when
        /// no results or no differences table exist yet, and the popup opens only if a differences
        /// table exists afterwards.
        /// </summary>
        void ViewDifferencesAction(object item)
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
                if (item is SecurityModelRun)
                {
                    var run = (SecurityModelRun)item;
                    // Results that already hold a differences table are reused, so reopening the
                    // view does not compare again.
                    if (run.CsvCompareResults == null || (run.CsvCompareResults != null && run.CsvCompareResults.dtDifferences == null))
                    {
                        run.Compare();
                    }
                    if (run.CsvCompareResults != null && run.CsvCompareResults.dtDifferences != null)
                    {
                        ShowDifferencesData(run.CsvCompareResults, true);
                    }

                }
            }
            catch (Exception e)
            {
                // A comparison or display failure is reported on the UI thread with the alert
                // looked up by message code, and then logged.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV322").ToString() },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV322").ToString());
                    Logger4Net.WriteException(e);
                });
            }
            finally
            {
                // The busy indicator is cleared through the dispatcher, because this action can be
                // called off the UI thread.
                ApplicationDispatcher.Instance.Dispatch(delegate { Is_BusyModel.SetBusyIndicator(false); });
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
            }
        }

        /// <summary>
        /// Opens a resizable 800 by 600 modal window with a DataDifferencesView that labels the
        /// sides "Only in Benchmark" and "Only in Result". It passes the compared rows, and colour
        /// coding when colorCode is set.
        /// </summary>
        private static void ShowDifferencesData(Selvivik.Data.CompareResults result, bool colorCode = false)
        {
            RadWindow popup = new RadWindow();
            popup.Header = "Account Differences";
            popup.Height = 600;
            popup.Width = 800;
            popup.Owner = Application.Current.MainWindow;
            popup.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            popup.ResizeMode = ResizeMode.CanResize;
            DataDifferencesView diffView = new DataDifferencesView("Only in Benchmark", "Only in Result")
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            };
            diffView.SetDataBindings(result, colorCode, result.ComparedRows);
            popup.Content = diffView;
            popup.ShowDialog();
        }

        /// <summary>
        /// Shows an item's result data as a table. It decodes TargetData with Encoding.Default,
        /// reads the XML into a DataSet and shows the first table.
        /// </summary>
        void ViewResultAction(object item)
        {
            try
            {
                var run = item as SecurityModelRun;
                var resultData = "";
                // With no TargetData, the string stays empty and the method ends without a popup
                // or an alert.
                if (run.TargetData != null)
                {
                    resultData = Encoding.Default.GetString(run.TargetData);
                }
                DataTable table = new DataTable();
                System.Data.DataSet dataSet = new System.Data.DataSet();
                if (!string.IsNullOrEmpty(resultData))
                {
                    // The reader clears the XmlResolver, parses DTDs and allows at most 1024
                    // characters from entity expansion.
                    var settings = new XmlReaderSettings { XmlResolver = null, ProhibitDtd = false };
#pragma warning disable CA5369 // Use XmlReader For DataSet Read Xml
                    settings.DtdProcessing = DtdProcessing.Parse;
                    settings.MaxCharactersFromEntities = 1024;
                    try
                    {
                        System.Xml.XmlReader xmlreader = System.Xml.XmlReader.Create(new System.IO.StringReader(resultData), settings);
                        // XML that cannot be read is ignored, and the table stays empty. An empty
                        // table, whether from bad XML or from XML without rows, leads to the alert
                        // below instead of the data window.
                        dataSet.ReadXml(xmlreader);
                        if (dataSet.Tables.Count > 0)
                            table = dataSet.Tables[0];
                    }
                    catch
                    { }

                    if (table.Rows.Count > 0)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            ShowData(table,"Accounts Data", false);
                        }
                        );
                    }
                    else
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWindow.Alert(new DialogParameters
                            {
                                Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString() },
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                        });
                    }
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV033").ToString() },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV033").ToString());
                });
            }
        }

        /// <summary>
        /// Opens a plain table in the same 800 by 600 DataDifferencesView window, without
        /// compared-row data.
        /// </summary>
        private static void ShowData(DataTable diff_table,String header, bool colorCode = false)
        {
            RadWindow popup = new RadWindow();
            popup.Header = header;
            popup.Height = 600;
            popup.Width = 800;
            popup.Owner = Application.Current.MainWindow;
            popup.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            popup.ResizeMode = ResizeMode.CanResize;
            DataDifferencesView diffView = new DataDifferencesView("Only in Benchmark", "Only in Result")
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            };
            diffView.SetDataBindings(diff_table, colorCode );
            popup.Content = diffView;
            popup.ShowDialog();
        }

        /// <summary>
        /// Shows an account's stored benchmark data the same way ViewResultAction shows result
        /// data. The data comes from the account's BenchmarkData instead of the run's TargetData.
        /// </summary>
        void ViewBenchmarkAction(object obj)
        {
            try
            {
                var item = obj as SecurityModelRun;
                var benchmarkData = "";
                // Missing benchmark bytes end the method silently. Unreadable or row-less XML
                // shows the alert instead.
                if (item.SecurityModel_Item.BenchmarkData != null)
                {
                    benchmarkData = Encoding.Default.GetString(item.SecurityModel_Item.BenchmarkData);
                }
                DataTable table = new DataTable();
                System.Data.DataSet dataSet = new System.Data.DataSet();
                if (!string.IsNullOrEmpty(benchmarkData))
                {
                    var settings = new XmlReaderSettings { XmlResolver = null, ProhibitDtd = false };
#pragma warning disable CA5369 // Use XmlReader For DataSet Read Xml
                    settings.DtdProcessing = DtdProcessing.Parse;
                    settings.MaxCharactersFromEntities = 1024;
                    try
                    {
                        System.Xml.XmlReader xmlreader = System.Xml.XmlReader.Create(new System.IO.StringReader(benchmarkData), settings);
                        dataSet.ReadXml(xmlreader);
                        if (dataSet.Tables.Count > 0)
                            table = dataSet.Tables[0];
                    }
                    catch
                    { }

                    if (table.Rows.Count > 0)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            ShowData(table,"Accounts Data", false);
                        }
                        );
                    }
                    else
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWindow.Alert(new DialogParameters
                            {
                                Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString() },
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                        });
                    }
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV033").ToString() },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV033").ToString());
                });
            }
        }
        #endregion
    }
}
