/*
 * Sets up the physical query view model and its navigation. Each constructor fills two step lists:
 * a four-step wizard list and a three-entry tab list. It then calls InitializeData, which
 * subscribes the instance to the shared static events, prepares the two save timers from
 * configuration and builds the Root menu that tab selection maps onto. UnInitializeData removes
 * the same twelve subscriptions. TabSelectionAction keeps the tab list and SelectedDCITEM in step,
 * and ViewDescriptionAction stores a report or run before opening its text dialog. The OnSendEmail
 * handler mails the formatted run history only from the instance whose plan matches the selected
 * tab.
 */
using Selvivik.CommonControls.Model.PhysicalQuery;
using Selvivik.CommonControls.Views;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Command;
using DelegateCommand = Telerik.Windows.Controls.DelegateCommand;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Selvivik.TestPlans.Views;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIPhysicalQueryViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Start empty rather than null, so string operations on these fields before any run sets
        /// them do not throw.
        /// </summary>
        private string alm_status = "";
        private string alm_Message = "";
        private string alm_run_Id = "";
        private string _message = string.Empty;
        /// <summary>
        /// Non-null placeholder until InitializeData points the selection at the first wizard step.
        /// </summary>
        ProgressBarItem _selectedProgressItem = new ProgressBarItem();
        PhysicalQueryRunModelCollection _history_collection = new PhysicalQueryRunModelCollection();
        PhysicalQueryHistoryModel _selectedRunHistory = new PhysicalQueryHistoryModel();
        /// <summary>
        /// Starts true, so the run action is available as soon as the view model exists.
        /// </summary>
        bool _isRunEnable = true;
        /// <summary>
        /// Initial value only; both constructors set ColumnCount to 3 before InitializeData runs.
        /// </summary>
        int _columnCount = 2;
        bool _can_navigate = true;
        /// <summary>
        /// Builds the wizard steps in TestPlanSteps and the breadcrumb entries in
        /// TestPlanSteps_Tab. Each item gets its own new view instance, so the two lists never
        /// share a control.
        /// </summary>
        public BIPhysicalQueryViewModel()
        {
            // The first step hides Back, since there is nothing before it; the last step hides
            // Next instead. Progress rises by 25 per step, so the four steps end at 100.
            TestPlanSteps.Add(new ProgressBarItem
            {
                Id = 1,
                Tab_id = 0,
                IsEnabled = true,
                IsSelected = true,
                Tag = "Properties",
                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV192").ToString(),
                Command = TestPlanCommand,
                Control = new StartView(),
                Back = Visibility.Collapsed,
                Next = Visibility.Visible,
                Progress = 25
            });
            TestPlanSteps.Add(new ProgressBarItem
            {
                Id = 2,
                Tab_id = 1,
                IsEnabled = true,
                Tag = "Home",
                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV251").ToString(),
                Command = TestPlanCommand,
                Control = new SelectReportView(),
                Back = Visibility.Visible,
                Next = Visibility.Visible,
                Progress = 50
            });

            TestPlanSteps.Add(new ProgressBarItem
            {
                Id = 3,
                Tab_id = 2,
                IsEnabled = true,
                Tag = "Run",
                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV194").ToString(),
                Command = TestPlanCommand,
                Control = new RunView(),
                Back = Visibility.Visible,
                Next = Visibility.Visible,
                Progress = 75
            });
            TestPlanSteps.Add(new ProgressBarItem
            {
                Id = 4,
                Tab_id = 3,
                IsEnabled = true,
                Tag = "Run History",
                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV252").ToString(),
                Command = TestPlanCommand,
                Control = new RunHistoryView(),
                Back = Visibility.Visible,
                Next = Visibility.Collapsed,
                Progress = 100
            });
            // Sets 4 here and raises a change notification, but the assignment of 3 below replaces
            // it before the constructor returns.
            ColumnCount = TestPlanSteps.Count;
            // Tab entries carry a text arrow after the first two labels as a separator; the last
            // entry has none. Their Tag values must match the Tag passed to TabSelectionAction.
            TestPlanSteps_Tab.Add(new ProgressBarItem
            {
                Id = 1,
                Tab_id = 0,
                IsEnabled = true,
                IsSelected = true,
                Tag = "Properties",
                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV192").ToString() + "       >  ",
                Command = TestPlanCommand,
                Control = new StartView(),
                Back = Visibility.Collapsed,
                Next = Visibility.Visible,
                Progress = 20
            });
            TestPlanSteps_Tab.Add(new ProgressBarItem
            {
                Id = 2,
                Tab_id = 1,
                IsEnabled = true,
                Tag = "Home",
                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV251").ToString() + "       >  ",
                Command = TestPlanCommand,
                Control = new SelectReportView(),
                Back = Visibility.Visible,
                Next = Visibility.Visible,
                Progress = 40
            });

            // The tab list stops at Run with Progress 60, so "Run History" has no breadcrumb
            // entry.
            TestPlanSteps_Tab.Add(new ProgressBarItem
            {
                Id = 3,
                Tab_id = 2,
                IsEnabled = true,
                Tag = "Run",
                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV194").ToString(),
                Command = TestPlanCommand,
                Control = new RunView(),
                Back = Visibility.Visible,
                Next = Visibility.Visible,
                Progress = 60
            });
            // Three columns, one for each entry in TestPlanSteps_Tab.
            ColumnCount = 3;
            // Must run after both lists are filled, because InitializeData selects
            // TestPlanSteps.FirstOrDefault(); with an empty list the selection would be null.
            InitializeData();
        }

        /// <summary>
        /// The args parameter is not read; this overload builds the same lists as the parameterless
        /// one and skips the interim ColumnCount of 4.
        /// </summary>
        public BIPhysicalQueryViewModel(object args)
        {
            TestPlanSteps.Add(new ProgressBarItem
            {
                Id = 1,
                Tab_id = 0,
                IsEnabled = true,
                IsSelected = true,
                Tag = "Properties",
                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV192").ToString(),
                Command = TestPlanCommand,
                Control = new StartView(),
                Back = Visibility.Collapsed,
                Next = Visibility.Visible,
                Progress = 25
            });
            TestPlanSteps.Add(new ProgressBarItem
            {
                Id = 2,
                Tab_id = 1,
                IsEnabled = true,
                Tag = "Home",
                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV251").ToString(),
                Command = TestPlanCommand,
                Control = new SelectReportView(),
                Back = Visibility.Visible,
                Next = Visibility.Visible,
                Progress = 50
            });

            TestPlanSteps.Add(new ProgressBarItem
            {
                Id = 3,
                Tab_id = 2,
                IsEnabled = true,
                Tag = "Run",
                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV194").ToString(),
                Command = TestPlanCommand,
                Control = new RunView(),
                Back = Visibility.Visible,
                Next = Visibility.Visible,
                Progress = 75
            });
            TestPlanSteps.Add(new ProgressBarItem
            {
                Id = 4,
                Tab_id = 3,
                IsEnabled = true,
                Tag = "Run History",
                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV252").ToString(),
                Command = TestPlanCommand,
                Control = new RunHistoryView(),
                Back = Visibility.Visible,
                Next = Visibility.Collapsed,
                Progress = 100
            });
            TestPlanSteps_Tab.Add(new ProgressBarItem
            {
                Id = 1,
                Tab_id = 0,
                IsEnabled = true,
                IsSelected = true,
                Tag = "Properties",
                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV192").ToString() + "       >  ",
                Command = TestPlanCommand,
                Control = new StartView(),
                Back = Visibility.Collapsed,
                Next = Visibility.Visible,
                Progress = 20
            });
            TestPlanSteps_Tab.Add(new ProgressBarItem
            {
                Id = 2,
                Tab_id = 1,
                IsEnabled = true,
                Tag = "Home",
                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV251").ToString() + "       >  ",
                Command = TestPlanCommand,
                Control = new SelectReportView(),
                Back = Visibility.Visible,
                Next = Visibility.Visible,
                Progress = 40
            });

            TestPlanSteps_Tab.Add(new ProgressBarItem
            {
                Id = 3,
                Tab_id = 2,
                IsEnabled = true,
                Tag = "Run",
                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV194").ToString(),
                Command = TestPlanCommand,
                Control = new RunView(),
                Back = Visibility.Visible,
                Next = Visibility.Visible,
                Progress = 60
            });
            ColumnCount = 3;
            InitializeData();
        }

        /// <summary>
        /// The events are static, so each subscription keeps this instance reachable and still
        /// handling events after its view closes. Calling this removes exactly the twelve handlers
        /// InitializeData adds.
        /// </summary>
        private void UnInitializeData()
        {
            Selvivik.Common.Events.EventsHandler.OnTPClosed -= this.EventsHandler_OnTPClosed;
            Selvivik.Common.Events.EventsHandler.OnChanged -= this.EventsHandler_OnChanged;
            Selvivik.Common.Events.EventsHandler.OnParametersSave -= this.EventsHandler_OnParametersSave;
            Selvivik.Common.Events.EventsHandler.OnReplaceGridTextChanged -= this.EventsHandler_OnReplaceGridTextChanged;
            Selvivik.Common.Events.EventsHandler.OnDescriptionSave -= this.EventsHandler_OnDescriptionSave;
            Selvivik.Common.Events.EventsHandler.OnAddTestCase -= this.EventsHandler_OnAddTestCase;
            Selvivik.Common.Events.EventsHandler.OnRemoveTestCase -= this.EventsHandler_OnRemoveTestCase;
            Selvivik.Common.Events.EventsHandler.OnImportTestCase -= this.EventsHandler_OnImportTestCase;
            Selvivik.Common.Events.EventsHandler.OnExportTestCase -= this.EventsHandler_OnExportTestCase;
            Selvivik.Common.Events.EventsHandler.OnStopTestRun -= this.EventsHandler_OnStopTestRun;
            Selvivik.Common.Events.EventsHandler.OnSendEmail -= this.EventsHandler_OnSendEmail;
            EventsHandler.OnMenuSelectionChanged -= EventsHandler_OnMenuSelectionChanged;
        }
        /// <summary>
        /// Each call adds another copy of every handler, so a second call without UnInitializeData
        /// in between would make each event run its handler twice.
        /// </summary>
        void InitializeData()
        {
            Selvivik.Common.Events.EventsHandler.OnDescriptionSave += this.EventsHandler_OnDescriptionSave;
            Selvivik.Common.Events.EventsHandler.OnTPClosed += this.EventsHandler_OnTPClosed;
            Selvivik.Common.Events.EventsHandler.OnChanged += this.EventsHandler_OnChanged;
            Selvivik.Common.Events.EventsHandler.OnParametersSave += this.EventsHandler_OnParametersSave;
            Selvivik.Common.Events.EventsHandler.OnReplaceGridTextChanged += this.EventsHandler_OnReplaceGridTextChanged;
            Selvivik.Common.Events.EventsHandler.OnAddTestCase += this.EventsHandler_OnAddTestCase;
            Selvivik.Common.Events.EventsHandler.OnRemoveTestCase += this.EventsHandler_OnRemoveTestCase;
            Selvivik.Common.Events.EventsHandler.OnImportTestCase += this.EventsHandler_OnImportTestCase;
            Selvivik.Common.Events.EventsHandler.OnExportTestCase += this.EventsHandler_OnExportTestCase;
            Selvivik.Common.Events.EventsHandler.OnStopTestRun += this.EventsHandler_OnStopTestRun;
            Selvivik.Common.Events.EventsHandler.OnSendEmail += this.EventsHandler_OnSendEmail;
            // Opens the wizard on the first step. IsDirty starts true, so the plan counts as
            // unsaved from the outset.
            SelectedProgressItem = TestPlanSteps.FirstOrDefault();
            IsDirty = true;

            int DataSaveTimer = 0;
            // The config value is in seconds and converted to milliseconds. For example, "30"
            // gives an interval of 30000 ms. If the value is missing or not a number, TryParse
            // leaves 0 and the run data is saved only when the run ends.
            Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["RunDataSaveTimer"], out DataSaveTimer);
            // The timer object is always created, but without a positive interval nothing is
            // attached to Elapsed. It is not started here.
            timer = new System.Timers.Timer();
            if (DataSaveTimer > 0)
            {
                timer.Interval = DataSaveTimer * 1000;
                timer.Elapsed += OnTimer_Elapsed;
            }

            // Same rule as the run data timer: seconds from configuration, and 0 when missing or
            // invalid leaves the benchmark save unhooked.
            int bmDataSaveTimer = 0;
            Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["BenchmarkDataSaveTimer"], out bmDataSaveTimer);
            bm_timer = new System.Timers.Timer();
            if (bmDataSaveTimer > 0)
            {
                // For example, a setting of "15" gives 15000 ms between OnBMTimer_Elapsed calls
                // once the timer is started.
                bm_timer.Interval = bmDataSaveTimer * 1000;
                bm_timer.Elapsed += OnBMTimer_Elapsed;
            }

            EventsHandler.OnMenuSelectionChanged += EventsHandler_OnMenuSelectionChanged;

            // Root stands for "Home". TabSelectionAction assigns Root itself for Home and looks up
            // the other headers among its children.
            Root = new Selvivik.CommonControls.Model.PhysicalQuery.PQMenuItem() { Header = "Home", Children = new ObservableCollection<Selvivik.CommonControls.Model.PhysicalQuery.PQMenuItem>() };

            Selvivik.CommonControls.Model.PhysicalQuery.PQMenuItem dcmenu = (new Selvivik.CommonControls.Model.PhysicalQuery.PQMenuItem() { Header = "Run" });
            Selvivik.CommonControls.Model.PhysicalQuery.PQMenuItem rvmenu = (new Selvivik.CommonControls.Model.PhysicalQuery.PQMenuItem() { Header = "Run History" });
            Selvivik.CommonControls.Model.PhysicalQuery.PQMenuItem pmenu = (new Selvivik.CommonControls.Model.PhysicalQuery.PQMenuItem() { Header = "Properties" });

            // The children are cleared and then replaced by a new collection. Anything bound to
            // the old collection instance does not see the new items.
            Root.Children.Clear();
            // Child headers must match the tab Tags ignoring case ("Run", "Run History",
            // "Properties"), or the lookup in TabSelectionAction gives null.
            Root.Children = new ObservableCollection<Selvivik.CommonControls.Model.PhysicalQuery.PQMenuItem> { dcmenu, rvmenu, pmenu };
        }

        public int ColumnCount
        {
            get
            {
                return _columnCount;
            }
            set
            {
                // Notifies only on a real change, so setting the same count again causes no
                // rebinding.
                if (_columnCount != value)
                {
                    _columnCount = value;
                    this.OnPropertyChanged(() => ColumnCount);
                }
            }
        }

        /// <summary>
        /// Created lazily on first access and then reused, so every binding shares one command
        /// instance.
        /// </summary>
        public DelegateCommand<object> TabSelectionCommand
        {
            get
            {
                if (_TabSelectionCommand == null)
                {
                    _TabSelectionCommand = new DelegateCommand<object>(TabSelectionAction);
                }
                return _TabSelectionCommand;
            }
        }

        /// <summary>
        /// Raises a change notification on every set, even when the value is unchanged.
        /// TabSelectionAction relies on this to signal both the start and the end of a breadcrumb
        /// click.
        /// </summary>
        public bool Is_BreadCrumClick
        {
            get
            {
                return _is_BreadCrumClick;
            }
            set
            {
                _is_BreadCrumClick = value;
                this.OnPropertyChanged(() => Is_BreadCrumClick);
            }
        }

        /// <summary>
        /// The parameter must be a ProgressBarItem with a non-null Tag; any other argument makes
        /// the cast throw.
        /// </summary>
        private void TabSelectionAction(object obj)
        {
            // The flag is true only while this method changes the selection, so code reacting to
            // SelectedDCITEM changes can tell a breadcrumb click apart from other navigation.
            Is_BreadCrumClick = true;
            string selectedmenu = ((ProgressBarItem)obj).Tag.ToString();
            // Clears every entry first, so exactly one tab is left selected when the Tag matches.
            TestPlanSteps_Tab.ToList().ForEach(c => c.IsSelected = false);
            TestPlanSteps_Tab.Where(r => r.Tag == selectedmenu).FirstOrDefault().IsSelected = true;

            if (Root != null)
            {
                // Case-insensitive match: "Home" or "Reports" selects Root itself. Any other tag,
                // such as "Run", selects the Root child whose header upper-cases to "RUN".
                if (selectedmenu.ToString().ToUpper() != "HOME" && selectedmenu.ToString().ToUpper() != "REPORTS")
                {
                    SelectedDCITEM = Root.Children.Where(r => r.Header.ToUpper() == selectedmenu.ToUpper()).FirstOrDefault();
                }
                else
                    SelectedDCITEM = Root;
            }

            Is_BreadCrumClick = false;
        }

        /// <summary>
        /// Stores the item before its editor opens, so the dialog's Id refers to a stored row. A
        /// PhysicalQueryModel takes the description path; any other argument is treated as a
        /// PhysicalQueryRunModel.
        /// </summary>
        private void ViewDescriptionAction(object param)
        {
            try
            {
                if (param is PhysicalQueryModel)
                {
                    PhysicalQueryModel model = param as PhysicalQueryModel;

                    // An unsaved report is inserted and then marked saved and clean. A saved
                    // report with a positive TestCaseId is updated instead; a saved report without
                    // an id is neither stored nor edited.
                    if (model.IsSaved == false)
                    {
                        DBHelper.SaveReports(this.TestPlan, BIModel, model);

                        model.IsSaved = true;
                        model.IsDirty = false;
                        // The log write is sent through the application dispatcher rather than
                        // called directly.
                        ApplicationDispatcher.Instance.Dispatch(delegate
                        {
                            Logger4Net.Write(LogLevel.Info, model.ReportPath + " saved.");
                        });
                    }
                    else if (model.TestCaseId > 0)
                    {
                        DBHelper.UpdateReports(this.TestPlan, BIModel, model);
                        model.IsDirty = false;
                        ApplicationDispatcher.Instance.Dispatch(delegate
                        {
                            Logger4Net.Write(LogLevel.Info, model.ReportPath + " updated.");
                        });
                    }

                    // Checked after the save step, so a report stored just above is edited if it
                    // has a positive id by this point.
                    if (model.TestCaseId > 0)
                    {
                        ScrollViewer scrollViewer = new ScrollViewer();
                        RadWindow descWindow = new RadWindow();
                        descWindow.Header = "Edit Description";
                        descWindow.Owner = System.Windows.Application.Current.MainWindow;
                        descWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                        descWindow.ResizeMode = System.Windows.ResizeMode.CanResizeWithGrip;
                        // Is_Description true marks the text as a report description keyed by
                        // TestCaseId; the run branch below passes false with the run id.
                        var textViewer = new TextViewer() { DataText = model.Description.ToString(), Is_Description = true, Id = model.TestCaseId, Plan = this.TestPlan };
                        scrollViewer.Content = textViewer;
                        descWindow.Content = textViewer;

                        // Modal: the command does not return until the dialog is closed.
                        descWindow.ShowDialog();
                    }
                }
                else
                {
                    // A param that is neither model type gives null here, and the property access
                    // then throws into the catch below, which only logs it.
                    PhysicalQueryRunModel m = param as PhysicalQueryRunModel;
                    // A TcRunId of 0 means the run has no stored row yet, so it is inserted; any
                    // other value updates the existing row.
                    if (m.TcRunId == 0)
                    {
                        DBHelper.SaveTestCaseRun(m, BIModel, this.TestPlan);
                    }
                    else
                        DBHelper.UpdateTestCaseRun(m, BIModel, this.TestPlan);

                    // The disposition dialog opens only for a run with a positive id after the
                    // save or update.
                    if (m.TcRunId > 0)
                    {
                        ScrollViewer scrollViewer = new ScrollViewer();
                        RadWindow descWindow = new RadWindow();
                        descWindow.Header = "Edit Disposition";
                        descWindow.Owner = System.Windows.Application.Current.MainWindow;
                        descWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                        descWindow.ResizeMode = System.Windows.ResizeMode.CanResizeWithGrip;
                        var textViewer = new TextViewer() { DataText = m.Disposition.ToString(), Is_Description = false, Id = m.TcRunId, Plan = this.TestPlan };
                        scrollViewer.Content = textViewer;
                        descWindow.Content = textViewer;

                        descWindow.ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures in storing or showing the dialog are logged and not rethrown, so the
                // command never propagates an exception to the UI.
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Lazily created and cached like TabSelectionCommand.
        /// </summary>
        public DelegateCommand SendEmailCommand
        {
            get
            {
                if (_SendEmailCommand == null)
                {
                    _SendEmailCommand = new DelegateCommand(SendEmailAction);
                }
                return _SendEmailCommand;
            }
        }

        /// <summary>
        /// Opens the recipient dialog for the currently selected run history entry;
        /// SelectedRunHistory must be non-null, or its Id access throws into the catch.
        /// </summary>
        void SendEmailAction(object obj)
        {
            try
            {
                ScrollViewer scrollViewer = new ScrollViewer();
                RadWindow descWindow = new RadWindow();
                descWindow.Header = "Add Email Id";
                descWindow.Owner = System.Windows.Application.Current.MainWindow;
                descWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                descWindow.ResizeMode = System.Windows.ResizeMode.CanResizeWithGrip;
                var textViewer = new EmailViewer() { Is_Email = true, Id = SelectedRunHistory.Id, Plan = this.TestPlan };
                scrollViewer.Content = textViewer;
                descWindow.Content = textViewer;

                descWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Every open instance receives this static event. The plan id must match, and the selected
        /// tab's plan name must equal this plan's name, so only the view model behind the active
        /// tab sends mail.
        /// </summary>
        void EventsHandler_OnSendEmail(object sender, CommonEventArgs e)
        {
            try
            {
                TestPlan tp = (TestPlan)e.Plan;
                Selvivik.Entities.TabModel tc = Selvivik.Data.TreeModelData.Instance.TabsData.Where(r => r.IsSelected).FirstOrDefault();
                if (tp.Id == TestPlan.Id && tc != null && tc.TestPlan.Name == TestPlan.Name)
                {
                    int Id = e.Id;
                    // The recipient text comes from Tag and is trimmed. Events without the email
                    // flag or without a Tag are ignored.
                    if (e.Tag != null && e.IsEmail)
                    {
                        string to = e.Tag.ToString().Trim();
                        try
                        {
                            // The busy indicator stays on for the formatting and the send; the
                            // outer finally turns it off.
                            this.Is_BusyModel.SetBusyIndicator(true, "Sending Email Notifications");
                            // The mail is built from the whole run history collection, formatted
                            // as a DataTable. The id from the event is passed along with it.
                            DataTable _dataTable = Format_Run_Data(this.History_collection);

                            Selvivik.Data.TreeModelData.Instance.SendNotificationEmail(_dataTable, TestPlan, to, Id);
                            Logger4Net.Write(LogLevel.Info, string.Format("[report] {0} Email Notifications sent.", TestPlan.Name));
                        }
                        catch (Exception ex)
                        {
                            // A send failure is logged twice, once as an exception and once as an
                            // error message, and the handler then returns normally.
                            Logger4Net.WriteException(ex);
                            Logger4Net.Write(LogLevel.Error, ex.Message.ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Runs on every path, including when the plan check skipped sending, so the
                // indicator is cleared even if it was never set.
                Is_BusyModel.SetBusyIndicator(false);
            }
        }
    }
}
