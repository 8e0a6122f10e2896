/*
 * Drives the run screen for one test plan: lazily built commands feed actions that run the plan,
 * stop it, save it, manage its email subscribers and open descriptions, links and messages. A run
 * saves the subscriber list, executes the plan on a long-running worker task, stores the run and
 * mails a results table. It then restores the Run and Stop buttons and the busy indicator.
 * Stopping goes through a broadcast stop event whose handler checks the plan id before cancelling
 * the shared Task_Canceller. IsRunEnable, IsStopEnable, Is_BusyModel, the cached Notify view and
 * SubjectAreaRun_Collection are the state these paths share.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using Selvivik.CommonControls;
using Selvivik.CommonControls.Model.SubjectArea;
using Selvivik.CommonControls.Views;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Command;
using Selvivik.Common.Data.LoB.Crud;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Data.Service_10G;
using Selvivik.Data.Service_11G;
using Selvivik.Data.Service_12C;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Microsoft.Practices.Prism;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class RunViewModel : SchedulerViewModelBase, IViewModel
    {
        private System.Timers.Timer timer;
        private bool disposed;
        /// <summary>
        /// Sent as TempTestPlanRunId in the reset event raised at the end of a run. The run id
        /// returned by DoTestPlanAction stays local to the worker task and is not copied here.
        /// </summary>
        private int currentRunId;

        #region Command Handlers

        #region OpenRunHistoryCommand
        private DelegateCommand<object> _OpenRunHistoryCommand;

        public DelegateCommand<Object> OpenRunHistoryCommand
        {
            get
            {
                // Built on first read and then cached, so every binding to this property shares
                // one command instance; each command property in this class follows the same lazy
                // pattern.
                if (_OpenRunHistoryCommand == null)
                {
                    _OpenRunHistoryCommand = new DelegateCommand<Object>(OpenRunHistoryAction);
                }
                return _OpenRunHistoryCommand;
            }
        }

        private void OpenRunHistoryAction(Object obj)
        {
            try
            {
                // While a run holds the busy indicator, navigating to run history is refused and
                // an alert is shown, except in a server process, where nothing happens. Only when
                // not busy is the menu-selection event raised, with the tag "Run History" and the
                // plan as its data.
                if (Is_BusyModel.IsBusy)
                {
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        // The alert goes through ApplicationDispatcher so the RadWindow is created
                        // on the UI thread, whichever thread invokes the command. Its text is
                        // looked up by code in the shared message collection.
                        ApplicationDispatcher.Instance.Dispatch(
                            () =>
                            RadWindow.Alert(
                                new DialogParameters()
                                {
                                    Content =
                                        new TextBlock()
                                        {
                                            MaxWidth = 350,
                                            TextWrapping = TextWrapping.Wrap,
                                            Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString()
                                        },
                                    Header = "Alert",
                                    Owner = Application.Current.MainWindow
                                }));
                    }
                }
                else
                    EventsHandler.RaiseOnMenuSelectionChanged(this, new CommonEventArgs() { Tag = "Run History", Data = this.Test_Plan });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

        }
        #endregion

        #region NavigationCommand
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

        #endregion

        #region RunLogicalQueryCommand
        private DelegateCommand<string> _RunLogicalQueryCommand;
        public DelegateCommand<string> RunLogicalQueryCommand
        {
            get
            {
                if (_RunLogicalQueryCommand == null)
                {
                    _RunLogicalQueryCommand = new DelegateCommand<string>(RunLogicalQueryAction_normal);
                }
                return _RunLogicalQueryCommand;
            }
        }

        public Visibility IsRunVisibility
        {
            get { return _IsRunVisibility; }
            // Keeps IsRunAgainVisibility the opposite of this value: Visible gives Collapsed,
            // while Collapsed or Hidden give Visible. The two controls are therefore never shown
            // together.
            set
            {
                _IsRunVisibility = value;
                if (_IsRunVisibility == System.Windows.Visibility.Visible)
                {
                    IsRunAgainVisibility = Visibility.Collapsed;
                }
                else
                {
                    IsRunAgainVisibility = Visibility.Visible;
                }
                this.OnPropertyChanged(() => IsRunVisibility);
            }
        }

        public Visibility IsRunAgainVisibility
        {
            get { return _IsRunAgainVisibility; }
            set { _IsRunAgainVisibility = value; this.OnPropertyChanged(() => IsRunAgainVisibility); }
        }
        private Visibility _IsRunAgainVisibility = Visibility.Visible;

        /// <summary>
        /// Being async void, this method has no caller that could observe an exception, so the two
        /// catch blocks below are its only error handling. Both branches run the same worker
        /// sequence. Only the configured branch marks the run model as started and switches the
        /// buttons before the worker starts; the other branch first asks the user.
        /// </summary>
        private async void RunLogicalQueryAction_normal(string obj)
        {
            try
            {
                if (GlobalSharedData.Instance.IsConfiguredToRun)
                {
                    // The buttons flip before the worker starts, so Stop is enabled and Run
                    // disabled for the whole run. The visibility refresh event carries this view
                    // model so listeners can update their command state.
                    MarkTestRunModelForStart();
                    IsStopEnable = true;
                    IsRunEnable = false;
                    EventsHandler.RaiseOnRefreshCommandVisibility(this, new CommonEventArgs() { IsBusy = false, Data = this });
                    // LongRunning asks the scheduler for a dedicated thread, because the worker
                    // blocks synchronously on the notify save and on the plan run. Awaiting the
                    // task keeps the UI thread free until everything inside has finished.
                    await Task.Factory.StartNew(() =>
                                                {
                                                    // The subscriber list is stored before the run
                                                    // starts.
                                                    SaveNotifyListAsync().GetAwaiter().GetResult();
                                                    // The integer returned here is passed to both
                                                    // SaveRunSaperately and
                                                    // CreateAndSendNotificationData as the run id.
                                                    int tprunid = DoTestPlanAction();
                                                    SaveRunSaperately(tprunid);
                                                    // Mail is sent only when at least one subscriber
                                                    // exists. The cast relies on Notify wrapping an
                                                    // ObservableCollection<Notification>, which is what
                                                    // the Notify getter builds.
                                                    // SubjectAreaRun_Collection's getter creates an
                                                    // empty collection instead of returning null.
                                                    if (Notify.SourceCollection != null && ((ObservableCollection<Notification>)(Notify.SourceCollection)).Count > 0)
                                                    {
                                                        if (SubjectAreaRun_Collection != null)
                                                        {
                                                            CreateAndSendNotificationData(SubjectAreaRun_Collection, tprunid);
                                                        }
                                                    }
                                                    // Completion state is restored inside the worker, so
                                                    // the button, busy-cursor and visibility changes
                                                    // happen before the awaiting method resumes and
                                                    // resets the buttons a second time.
                                                    IsStopEnable = false;
                                                    IsRunEnable = true;
                                                    Is_BusyModel.SetBusyIndicator(false);
                                                    EventsHandler.RaiseOnBusyCursorChanged(this, new CommonEventArgs() { IsBusy = false, Data = this });
                                                    EventsHandler.RaiseOnRefreshCommandVisibility(this, new CommonEventArgs() { IsBusy = false, Data = this });
                                                    MarkTestRunModelForStop();

                                                }, TaskCreationOptions.LongRunning);
                }
                else
                {
                    // The question text is joined with a bare carriage return. A No answer returns
                    // at once, before any save, run or reset event, so nothing changes.
                    var result = await MessageBoxHelper.ShowQuestionDialog("The Executive Agent is not configured to execute the test case(s)."
                        + "\r Do you want to continue?", Application.Current.MainWindow);
                    if (result == DialogResult.No)
                    {
                        return;
                    }
                    // Same worker sequence as the configured branch, except that
                    // MarkTestRunModelForStop is called before the busy indicator is cleared
                    // instead of after.
                    await Task.Factory.StartNew(() =>
                                                    {
                                                        SaveNotifyListAsync().GetAwaiter().GetResult();
                                                        int temptestPlanRunId = DoTestPlanAction();
                                                        SaveRunSaperately(temptestPlanRunId);

                                                        if (Notify.SourceCollection != null &&
                                                            ((ObservableCollection<Notification>)
                                                             (Notify.SourceCollection)).Count > 0)
                                                        {
                                                            if (SubjectAreaRun_Collection != null)
                                                            {
                                                                CreateAndSendNotificationData(SubjectAreaRun_Collection,
                                                                                              temptestPlanRunId);
                                                            }
                                                        }
                                                        IsStopEnable = false;
                                                        IsRunEnable = true;
                                                        MarkTestRunModelForStop();
                                                        Is_BusyModel.SetBusyIndicator(false);
                                                        EventsHandler.RaiseOnBusyCursorChanged(this, new CommonEventArgs()
                                                        {
                                                            IsBusy = false,
                                                            Data = this
                                                        });
                                                        EventsHandler.RaiseOnRefreshCommandVisibility(this, new CommonEventArgs() { IsBusy = false, Data = this });
                                                    }, TaskCreationOptions.LongRunning);
                }


                // Reached after either worker finishes, back on the context captured by await. The
                // reset event tells listeners which plan and which temporary run id to reset the
                // run view for.
                IsStopEnable = false;
                IsRunEnable = true;
                CommonEventArgs args = new CommonEventArgs();
                args.PlanId = Test_Plan.Id;
                args.TempTestPlanRunId = this.currentRunId;
                EventsHandler.RaiseOnManageTestRunViewReset(this, args);


            }
            catch (AggregateException ae)
            {
                // await rethrows the task's own exception instead of an AggregateException
                // wrapper, so this branch handles only an AggregateException thrown as such from
                // the worker. It logs, either "Task cancelled" or the inner message, and leaves
                // the buttons and busy indicator as they were.
                if (ae.InnerException is TaskCanceledException)
                    Logger4Net.Write(LogLevel.Error, "Task cancelled");
                else
                    Logger4Net.Write(LogLevel.Error, ae.InnerException.Message);
            }
            catch (Exception exception)
            {
                // Any other failure, including one raised inside the worker, is logged and the run
                // state is rolled back, so the plan can be run again.
                Logger4Net.WriteException(exception);
                IsStopEnable = false;
                IsRunEnable = true;
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(this, new CommonEventArgs() { IsBusy = false, Data = this });
                EventsHandler.RaiseOnRefreshCommandVisibility(this, new CommonEventArgs() { IsBusy = false, Data = this });
                MarkTestRunModelForStop();
            }

        }


        #endregion

        #region ViewPhysicalQueryCommand
        private DelegateCommand<object> _ViewPhysicalQueryCommand;
        public DelegateCommand<object> ViewPhysicalQueryCommand
        {
            get
            {
                if (_ViewPhysicalQueryCommand == null)
                {
                    _ViewPhysicalQueryCommand = new DelegateCommand<object>(ViewPhysicalQueryAction);
                }
                return _ViewPhysicalQueryCommand;
            }
        }


        #endregion

        #region ViewLogicalQueryCommand
        private DelegateCommand<object> _ViewLogicalQueryCommand;
        public DelegateCommand<object> ViewLogicalQueryCommand
        {
            get
            {
                if (_ViewLogicalQueryCommand == null)
                {
                    _ViewLogicalQueryCommand = new DelegateCommand<object>(ViewLogicalQueryAction);
                }
                return _ViewLogicalQueryCommand;
            }
        }

        #endregion

        #region ViewQueryResultCommand
        private DelegateCommand<object> _ViewQueryResultCommand;
        public DelegateCommand<object> ViewQueryResultCommand
        {
            get
            {
                if (_ViewQueryResultCommand == null)
                {
                    _ViewQueryResultCommand = new DelegateCommand<object>(ViewQueryResultAction);
                }
                return _ViewQueryResultCommand;
            }
        }

        #endregion

        public Selvivik.Entities.TestPlan Test_Plan
        {
            get { return _testPlan; }
            set
            {
                // Each assignment also mirrors the plan into TestPlan_Details before raising the
                // change notification, so both properties refer to the same object.
                _testPlan = value;
                this.TestPlan_Details = _testPlan;
                this.OnPropertyChanged(() => Test_Plan);
            }
        }

        private IsBusyModel _Is_busyModel;

        /// <summary>
        /// Gets the isBusy model.
        /// </summary>
        /// <value>The is_busy model.</value>
        public IsBusyModel Is_BusyModel
        {
            get
            {
                // Created on first read, so callers can call SetBusyIndicator without a null
                // check; the setter replaces the instance and notifies bindings.
                if (_Is_busyModel == null)
                    _Is_busyModel = new IsBusyModel();
                return _Is_busyModel;
            }
            set
            {
                _Is_busyModel = value;
                this.OnPropertyChanged(() => Is_BusyModel);
            }
        }

        /// <summary>
        /// Holds the parameter set that the Settings setter writes into and that
        /// ViewDescriptionAction reads the selected BI user from.
        /// </summary>
        private ProgressBarItem _currentStep;

        /// <summary>
        /// Gets or sets the current step.
        /// </summary>
        /// <value>The current step.</value>
        public ProgressBarItem CurrentStep
        {
            get { return _currentStep; }
            set
            {
                _currentStep = value;
                this.OnPropertyChanged(() => CurrentStep);
            }
        }

        private SubjectAreaSettings _settings;

        public SubjectAreaSettings Settings
        {
            get
            {
                // Reading creates default settings on first use and does not touch CurrentStep;
                // only assignment writes through to it.
                if (_settings == null)
                    _settings = new SubjectAreaSettings();
                return _settings;
            }
            set
            {
                _settings = value;
                // Assigning Settings also stores the value in CurrentStep's parameters under
                // ConstantNames.Settings. CurrentStep must therefore be set first, or this line
                // throws a NullReferenceException.
                CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, value);
                this.OnPropertyChanged(() => Settings);
            }
        }

        /// <summary>
        /// Gets the ViewErrorMessageCommand.
        /// </summary>
        /// <value>The ViewErrorMessageCommand.</value>
        /// 
        #region ViewErrorMessageCommand
        private Telerik.Windows.Controls.DelegateCommand _ViewErrorMessageCommand;

        public Telerik.Windows.Controls.DelegateCommand ViewErrorMessageCommand
        {
            get
            {
                if (_ViewErrorMessageCommand == null)
                    _ViewErrorMessageCommand = new Telerik.Windows.Controls.DelegateCommand(ViewErrorMessageAction);
                return _ViewErrorMessageCommand;
            }
        }

        /// <summary>
        /// Actions to be done when the ViewErrorMessageCommand Command is executed
        /// </summary>
        private void ViewErrorMessageAction(object item)
        {
            // The busy indicator and busy cursor are raised before anything else and cleared in
            // the finally block. They drop again on every exit, including the early return and a
            // logged exception.
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
            try
            {
                var message = String.Empty;

                // A run item supplies its Message, and a plain string is shown as given. Any other
                // argument, including null, leaves the message empty.
                if (item is SubjectAreaRunItem)
                {
                    SubjectAreaRunItem rowData = (SubjectAreaRunItem)item;
                    message = rowData.Message;
                }
                else if (item is string)
                {
                    message = item.ToString();
                }


                if (string.IsNullOrEmpty(message))
                {
                    // An empty or null message returns without opening the viewer. The alert
                    // appears only when the argument was not a string, so an empty string
                    // parameter returns silently.
                    if (!(item is string))
                        RadWindow.Alert(
                            new DialogParameters()
                            {
                                Header = "Alert",
                                Content = "No message found for selected item.",
                                Owner = Application.Current.MainWindow
                            });

                    return;
                }

                ViewXml(true, message, "Message");



            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
            }
        }
        #endregion

        #region Notification List
        /// <summary>
        /// Cached view of the plan's subscribers. Null means the next read of Notify rebuilds it
        /// from TreeModelData.
        /// </summary>
        private ICollectionView notify;

        public ICollectionView Notify
        {
            get
            {

                if (notify == null)
                {
                    // Rebuilding loads the stored rows for whatever Test_Plan is at the moment of
                    // the read, and each new Notification keeps a reference to that plan.
                    ObservableCollection<NotifyModel> dataNotification = TreeModelData.Instance.GetNotificaitons(Test_Plan);
                    ObservableCollection<Notification> notifications = new ObservableCollection<Notification>();

                    foreach (NotifyModel model in dataNotification)
                    {
                        Entities.Notification newMessage = new Notification();
                        // A subscription flag of exactly "Y" maps to SubscriptionType. Any other value,
                        // including null, maps to NotificationType.
                        if (model.EMAIL_SUBSCRIPTION == "Y")
                        {
                            notifications.Add(new Notification(model.NAME, model.EMAIL_ADDRESS, Notification.NotificationType.SubscriptionType, model.ID, Test_Plan));
                        }
                        else
                        {
                            notifications.Add(new Notification(model.NAME, model.EMAIL_ADDRESS, Notification.NotificationType.NotificationType, model.ID, Test_Plan));
                        }
                    }
                    // Wrapping the list in a QueryableCollectionView gives bindings a Telerik
                    // collection view. Its SourceCollection stays the list built here, which the
                    // run code casts back to.
                    notify = (new QueryableCollectionView(notifications));

                }
                return notify;
            }
            set
            {
                // Assigning replaces the cache without a change notification. Assigning null
                // forces the next read to reload from storage.
                notify = value;
            }
        }

        #region SaveNotifyCommand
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

        #endregion

        #region ScheduleCommand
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


        #endregion
        #endregion


        #region SaveCommand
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
        #endregion
        #region stopCommand
        /// <summary>
        /// Lazily created and kept. StopAction cancels it, and because a cancelled
        /// CancellationTokenSource cannot be reset, it stays cancelled until the setter installs a
        /// new one.
        /// </summary>
        private CancellationTokenSource _Task_Canceller;

        public CancellationTokenSource Task_Canceller
        {
            get
            {
                if (_Task_Canceller == null)
                    _Task_Canceller = new CancellationTokenSource();
                return _Task_Canceller;
            }
            set
            {
                _Task_Canceller = value;
                this.OnPropertyChanged(() => Task_Canceller);
            }
        }

        /// <summary>
        /// Every place in this class that sets IsStopEnable and IsRunEnable sets them together as
        /// opposites: at run start, at completion, on stop and on failure.
        /// </summary>
        private bool _isStopEnable;

        public bool IsStopEnable
        {
            get { return _isStopEnable; }
            set
            {
                _isStopEnable = value;
                this.OnPropertyChanged(() => IsStopEnable);
            }
        }

        public bool IsRunEnable
        {
            get { return _isRunEnable; }
            set
            {
                _isRunEnable = value;
                this.OnPropertyChanged(() => IsRunEnable);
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
        /// Stop does not cancel directly. It broadcasts OnStopTestRun with the plan, so any handler
        /// that receives the event can check whether the stop is meant for it.
        /// </summary>
        private void StopAction_normal()
        {
            EventsHandler.RaiseOnStopTestRun(Test_Plan, new CommonEventArgs() { Plan = Test_Plan });
        }

        void EventsHandler_OnStopTestRun(object sender, CommonEventArgs e)
        {
            try
            {
                // Only the view model whose plan has the same Id stops. A Plan that is null or not
                // a TestPlan throws here, and the exception is only logged.
                if (((Selvivik.Entities.TestPlan)e.Plan).Id == Test_Plan.Id)
                {
                    StopAction();
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Cancels the shared token and shows "Stopping ..." on the busy indicator. The buttons
        /// flip back at once, while the busy indicator is cleared only when a running worker
        /// reaches its completion steps.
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
            IsRunEnable = true;
        }

        #endregion

        #region Scheduler Command

        private void Schedule()
        {
        }

        #endregion
        #region Save Action
        /// <summary>
        /// The order matters. The entry activity is logged, the run rows are copied onto the plan,
        /// the plan is saved and the stored copy updated, and only then is the run model marked
        /// unmodified and the exit logged. Any exception skips the remaining steps, so a failed
        /// save never calls MarkTestRunModelUnModified.
        /// </summary>
        private async void SaveAction()
        {
            try
            {
                // The entry log runs on a thread-pool thread through Task.Run, while the exit log
                // at the end is awaited directly.
                await Task.Run(() => Data.DBHelper.LogUserFunctionActivity(Selvivik.Entities.ConstantNames.CMD_SAVE, true, Test_Plan));
                //Update Test Plan
                Test_Plan.TestPlanRunDetails = SubjectAreaRun_Collection;
                //Save Async
                await TreeModelData.Instance.SaveModifiedTestPlan(Test_Plan);
                //Below function will update the existing saved content in the database with the current saved content minus the current changes that we have made
                await TestPlanData.Instance.UpdateSavedTestPlan(Test_Plan);
                MarkTestRunModelUnModified();
                //Mark the Exit
                await Data.DBHelper.LogUserFunctionActivity(Selvivik.Entities.ConstantNames.CMD_SAVE, false, Test_Plan);
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }
        }
        #endregion
        #endregion
        #region Notify Event and Save Notify Commannd

        /// <summary>
        /// Public async void entry point for SaveNotifyCommand. The try block keeps a failed save
        /// from escaping an async void method, where no caller could observe it.
        /// </summary>
        public async void SaveNotify()
        {
            try
            {
                await SaveNotifyListAsync();
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }
        }

        /// <summary>
        /// Writes an audit entry before and after the save. If SaveNotifyList throws, the second
        /// entry is not written, so the audit trail shows an attempt with no completion.
        /// </summary>
        private async Task SaveNotifyListAsync()
        {
            AuditTrail.Instance.WriteUIOperations(Test_Plan.Project, "Save",
                String.Format("User attempts to save notification for Test Plan {0}", Test_Plan.Name));
            await TreeModelData.Instance.SaveNotifyList(Test_Plan, Notify);
            AuditTrail.Instance.WriteUIOperations(Test_Plan.Project, "Save",
              String.Format("Notification for Test Plan {0} saved", Test_Plan.Name));

        }

        /// <summary>
        /// Turns the run rows into a table and passes it to SendNotificationEmail, together with
        /// the plan, a freshly reloaded subscriber view and the run id. Errors are logged twice,
        /// once as the exception and once as its message, and never reach the run worker. A mail
        /// failure therefore does not stop the button and busy resets that follow.
        /// </summary>
        private void CreateAndSendNotificationData(SubjectAreaRunItemCollection run_Notify_Collection, int tprunid)
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Sending Email Notifications");
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
                DataTable run_notify_data = Format_Run_Data(run_Notify_Collection);
                // Clearing the cache makes the Notify read on the next line rebuild the subscriber
                // list from TreeModelData for this plan, instead of reusing the cached view.
                notify = null;
                TreeModelData.Instance.SendNotificationEmail(run_notify_data, Test_Plan, Notify, tprunid);
                Logger4Net.Write(LogLevel.Info, String.Format("[dashboard] {0} Email Notifications sent.", Test_Plan.Name));
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
                Logger4Net.Write(LogLevel.Error, e.Message.ToString());
            }
        }
        #endregion
       
        #region Privates

        /// <summary>
        /// Builds a table of eight string columns with one row per run item, in collection order;
        /// for example, three run items give three rows. An empty collection gives the columns with
        /// no rows. A null collection throws at the Count in the log line, before any column is
        /// added.
        /// </summary>
        private DataTable Format_Run_Data(SubjectAreaRunItemCollection run_Notify_Collection)
        {
            DataTable Dtable = new DataTable();
            Logger4Net.Write(LogLevel.Info, String.Format("[dashboard] {0} Email Notify begin. count {1}", Test_Plan.Name, run_Notify_Collection.Count));
            Dtable.Columns.Add(new DataColumn("Subject Area"));
            Dtable.Columns.Add(new DataColumn("Test Type"));
            Dtable.Columns.Add(new DataColumn("Test Details"));
            Dtable.Columns.Add(new DataColumn("Run Status"));
            Dtable.Columns.Add(new DataColumn("Logical Query"));
            Dtable.Columns.Add(new DataColumn("Physical Query"));
            Dtable.Columns.Add(new DataColumn("Result Data Status"));
            Dtable.Columns.Add(new DataColumn("Message"));
            DataRow dr = null;
            foreach (SubjectAreaRunItem model in run_Notify_Collection)
            {
                dr = Dtable.NewRow();
                // SubjectArea_Item must be non-null for every item. Otherwise building the row
                // throws, and the whole notification is abandoned in the caller's catch.
                dr["Subject Area"] = model.SubjectArea_Item.SubjectArea_Name;
                dr["Test Type"] = model.SubjectAreaType_desc;
                dr["Test Details"] = model.Test_details;
                dr["Run Status"] = model.Run_Status;
                dr["Logical Query"] = model.Logical_Query;
                dr["Physical Query"] = model.Physical_Query;
                dr["Result Data Status"] = model.QueryResult_Run_Status;
                dr["Message"] = model.Message;

                Dtable.Rows.Add(dr);
            }
            return Dtable;
        }

        /// <summary>
        /// Nothing opens unless the user answers Yes to the unsaved-changes question. Three item
        /// kinds carry a link: a subject area's Tc_Ref_Url, a run item's ReferenceLink, and a
        /// non-versionable tree node whose DataObject is a NonVersionableSAItem. Any other argument
        /// is ignored after the dialog closes.
        /// </summary>
        private async void NavigationAction(Object item)
        {
            try
            {
                var result = await MessageBoxHelper.ShowQuestionDialog("Any unsaved settings or changes to Test Plan would be lost. Do you still want to continue?", Application.Current.MainWindow);
                if (result == DialogResult.Yes)
                {
                    if (item is SubjectAreaItem)
                    {
                        SubjectAreaItem rowData = (SubjectAreaItem)item;
                        AuditTrail.Instance.WriteUIOperations(Test_Plan.Project, "Navigation",
                            String.Format("Navigate to {0} specified for the selected Subject area {1}", rowData.Tc_Ref_Url, rowData.SubjectArea_Name));
                        // Process.Start is given the stored link as it is. The audit entry above
                        // is written first, so it is recorded even when starting fails and the
                        // exception is logged below.
                        Process.Start(rowData.Tc_Ref_Url);
                    }
                    else if (item is SubjectAreaRunItem)
                    {
                        SubjectAreaRunItem rowData = (SubjectAreaRunItem)item;
                        AuditTrail.Instance.WriteUIOperations(Test_Plan.Project, "Navigation",
                            String.Format("Navigate to {0} specified for the selected Subject area {1}", rowData.ReferenceLink, rowData.SubjectArea_Item.SubjectArea_Name));
                        Process.Start(rowData.ReferenceLink);
                    }
                    #region NonVersionable items
                    else if (item is NonVersionableTreeViewItem)
                    {
                        NonVersionableTreeViewItem treeViewItem = item as NonVersionableTreeViewItem;
                        if (treeViewItem.DataObject is NonVersionableSAItem)
                        {
                            NonVersionableSAItem rowData = (NonVersionableSAItem)treeViewItem.DataObject;
                            AuditTrail.Instance.WriteUIOperations(Test_Plan.Project, "Navigation",
                                String.Format("Navigate to {0} specified for the selected Subject area {1}", rowData.Link_Value, rowData.Name));
                            Process.Start(rowData.Link_Value);
                        }
                    }
                    #endregion
                }
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }

        }
        #endregion

        private SubjectAreaRunItemCollection _SubjectAreaRun_Collection;

        /// <summary>
        /// Never null on read, because the getter creates an empty collection on first access. This
        /// is the collection that SaveAction copies onto the plan and that a run sends in the
        /// notification mail.
        /// </summary>
        public SubjectAreaRunItemCollection SubjectAreaRun_Collection
        {
            get
            {
                if (_SubjectAreaRun_Collection == null)
                    _SubjectAreaRun_Collection = new SubjectAreaRunItemCollection();
                return _SubjectAreaRun_Collection;
            }
            set
            {
                _SubjectAreaRun_Collection = value;
                this.OnPropertyChanged(() => SubjectAreaRun_Collection);
            }
        }

        #region IViewModel
        /// <summary>
        /// Satisfies IViewModel by forwarding to Dispose.
        /// </summary>
        public void DisposeViewModel()
        {
            Dispose();
        }

        public async void RefreshModelLoaded()
        {
            try
            {
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        #endregion

        #region Description

        #region ViewTextCommand
        private DelegateCommand<Object> _ViewTextCommand;

        public DelegateCommand<Object> ViewTextCommand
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
        /// Saves or updates the record before its text is edited. A subject area with a Tc_Id of
        /// zero or below is saved as a new test case and flagged Is_Saved; otherwise it is updated,
        /// and a run item uses TcRunId the same way. The editor window opens only if the id is
        /// positive afterwards, so a save that leaves the id unset shows nothing.
        /// </summary>
        private void ViewDescriptionAction(Object param)
        {
            try
            {
                // The BI user comes from CurrentStep's parameters, so CurrentStep must be set. The
                // cast throws if the stored value is not a BIModel, and a null value passes
                // through as null.
                var biUser = (BIModel)CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser);
                if (param is SubjectAreaItem)
                {
                    var item = param as SubjectAreaItem;
                    if (item.Tc_Id <= 0)
                    {
                        DBHelper.SaveTestCase(item, biUser, Test_Plan);
                        item.Is_Saved = true;
                    }
                    else
                    {
                        DBHelper.UpdateTestCase(item, biUser, Test_Plan);
                    }
                    if (item.Tc_Id > 0)
                    {
                        ScrollViewer scrollViewer = new ScrollViewer();
                        RadWindow window = new RadWindow();
                        window.Header = "Edit Description";
                        window.Owner = Application.Current.MainWindow;
                        window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        window.ResizeMode = ResizeMode.CanResizeWithGrip;
                        TextViewer textEditor = new TextViewer() { DataText = item.Description.ToString(), Is_Description = true, Id = item.Tc_Id, Plan = Test_Plan };
                        scrollViewer.Content = textEditor;
                        window.Content = textEditor;
                        // ShowDialog blocks until the editor closes. TextViewer receives the
                        // test-case id and the plan along with the text, and Is_Description true
                        // marks the description case.
                        window.ShowDialog();
                    }

                }
                else
                {
                    // Any param that is not a SubjectAreaItem is treated as a run item. If it is
                    // neither, as yields null and the next line throws; the exception is caught
                    // and logged.
                    var item = param as SubjectAreaRunItem;
                    if (item.TcRunId <= 0)
                    {
                        DBHelper.SaveTestCaseRun(item, biUser, Test_Plan);
                    }
                    else
                    {
                        DBHelper.UpdateTestCaseRun(item, biUser, Test_Plan);
                    }
                    if (item.TcRunId > 0)
                    {
                        ScrollViewer scrollViewer = new ScrollViewer();
                        RadWindow window = new RadWindow();
                        window.Header = "Edit Disposition";
                        window.Owner = Application.Current.MainWindow;
                        window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        window.ResizeMode = ResizeMode.CanResizeWithGrip;
                        // Is_Description false marks the disposition case, and the run id is
                        // passed instead of the test-case id.
                        TextViewer textEditor = new TextViewer() { DataText = item.Disposition.ToString(), Is_Description = false, Id = item.TcRunId, Plan = Test_Plan };
                        scrollViewer.Content = textEditor;
                        window.Content = textEditor;
                        window.ShowDialog();
                    }
                }

            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }
        }
        #endregion
        #endregion

        private SubjectAreaItemCollection _SubjectArea_Collection_Main;

        private SubjectAreaTestTypeCollection _SubjectAreaTestType_Collection;
    }

}
