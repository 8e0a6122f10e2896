/*
 * Handles the run-history, access-group, notification and dashboard persistence side of a BI
 * regression view model. Most of the work is handed to DBHelper and DBManager, after which
 * property changes are raised so bound views re-read their data. Deleting runs goes through a
 * RadWindow confirmation, and its Closed callback performs the database removal and then updates
 * RunHistoryCollection, ChartCollection and PieChartCollection. A timer tick calls
 * SaveOrUpdateTcRuns, which waits until testEnvironment reports a complete, uncancelled, unpaused
 * execution; it then stops the timer, saves the active dashboards, reloads the statistics tab,
 * syncs test plan parameters and closes the dashboard view. CreateAndSendNotificationData groups
 * run notifications by CGM_Id into email and non-email sets, writes run summaries to disk for some
 * notification types, and stores each grouped body as a notification log.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Threading.Tasks;
using Selvivik.Common.Logging;
using Selvivik.Common.Command;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;
using Selvivik.Common.Controls;
using Selvivik.Common.Events;
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.CommonControls.View.Dashboard;
using Selvivik.Common;
using Selvivik.Entities;
using Selvivik.Data;
using Selvivik.Lib;
using Telerik.Windows.Controls;
using Selvivik.TestPlans.Data;
using Selvivik.Common.Helper;
using Selvivik.Data.Service;
using Selvivik.Common.Behaviors;




namespace Selvivik.TestPlans.ViewModel
{
    using Task = System.Threading.Tasks.Task;

    public partial class BIRegressionViewModelCopy : SchedulerViewModelBase
    {
        #region BI regression methods
        /// <summary>
        /// Starts an external process with the given command and argument. When readOutput is true,
        /// it returns everything the process wrote to standard output; otherwise it returns an
        /// empty string straight away without waiting. Any exception while starting or reading is
        /// logged, and the method then also returns an empty string.
        /// </summary>
        private string ExecuteCommand(string comamnd, string argument, bool readOutput = false)
        {
            string output = string.Empty;
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(comamnd, argument);
                // A window is hidden only when output is read. Redirecting requires
                // UseShellExecute to be false, and only standard output is returned; standard
                // error is redirected too and drained in the background.
                startInfo.CreateNoWindow = readOutput;
                if (readOutput)
                {
                    startInfo.UseShellExecute = false;
                    startInfo.RedirectStandardOutput = true;
                    startInfo.RedirectStandardError = true;
                    using (var process = Process.Start(startInfo))
                    {
                        // Without this asynchronous read, the redirected error pipe could fill and
                        // stall the child process while ReadToEnd below is still waiting for
                        // standard output to close.
                        process.BeginErrorReadLine();
                        using (StreamReader reader = process.StandardOutput)
                        {
                            // ReadToEnd returns only once the process closes its standard output,
                            // so the calling thread blocks until then.
                            output = reader.ReadToEnd(); 
                        }
                    }
                }
                else
                    Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
            return output;
        }
        
        /// <summary>
        /// Removes run history according to param: "All" targets every run of the test plan and
        /// "Selected" targets SelectedRunHistory, and each asks for confirmation first. ToString is
        /// called on param, so param must not be null. Any other value, an empty history, or no
        /// selected run falls through to the final else branch.
        /// </summary>
        private void RemoveTestPlanRuns(object param)
        {
            Is_BusyModel.SetBusyIndicator(true);
            Logger4Net.Write(LogLevel.Debug, $"Removing selected test plan runs");
            try
            {
                // The "All" branch applies only when at least one run exists; with an empty
                // history, control reaches the last else branch instead.
                if (param.ToString() == "All" && RunHistoryCollection.Count > 0)
                {
                    Is_BusyModel.ChangeMessage($"Removing complete test plan runs");

                
                    var datawin = new DialogParameters();
                    datawin.Owner = Application.Current.MainWindow;
                    datawin.DialogStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                    datawin.Content = $"{GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV205").ToString()}";
                    // The deletion runs in the dialog's Closed callback, once the user answers.
                    datawin.Closed = (s, args) =>
                    {
                        if (args.DialogResult == true)
                        {
                            // The stored runs are deleted first, and only after that call returns
                            // are the run, chart and pie collections emptied in memory.
                            DBHelper.RemoveAllTestPlanRuns(TestPlan, BIModel);
                            RunHistoryCollection.Clear();
                            Logger4Net.Write(LogLevel.Debug, $"Cleared all runs.");
                            ChartCollection.Clear();
                            PieChartCollection.Clear();
                            OnPropertyChanged(() => RunHistoryCollection);
                            // The history is empty at this point, so FirstOrDefault yields null
                            // and no run stays selected.
                            SelectedRunHistory = RunHistoryCollection.FirstOrDefault();
                        }
                    };
                    RadWindow.Confirm(datawin);
                }
                else if (param.ToString() == "Selected" && SelectedRunHistory != null)
                {
                    Is_BusyModel.ChangeMessage($"Removing selected test plan runs");

                    var datawin = new DialogParameters();
                    datawin.Owner = Application.Current.MainWindow;
                    datawin.DialogStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                    datawin.Content = $"{GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV206").ToString()}";
                    datawin.Closed = (s, args) =>
                    {
                        if (args.DialogResult == true)
                        {
                            DBHelper.RemoveSelectedTestPlanRun(SelectedRunHistory, BIModel);
                            Logger4Net.Write(LogLevel.Debug, $"{SelectedRunHistory.TP_Name} {SelectedRunHistory.Time} removed.");

                            // Charts belong to a run through a matching Id. They are gathered into
                            // a list first because removing items from ChartCollection while
                            // enumerating the Where query would change the sequence being read.
                            var charts = ChartCollection.Where(r => r.Id == SelectedRunHistory.Id).ToList();
                            foreach (var model in charts)
                            {
                                ChartCollection.Remove(model);
                            }
                            
                            // SelectedRunHistory is read for the log line and the chart lookup
                            // before it is removed from the list. Afterwards, selection moves to
                            // the first remaining run, or to null when no runs remain.
                            RunHistoryCollection.Remove(SelectedRunHistory);
                            PieChartCollection.Clear();
                            OnPropertyChanged(() => RunHistoryCollection);
                            SelectedRunHistory = RunHistoryCollection.FirstOrDefault();
                        }
                    };
                    RadWindow.Confirm(datawin);
                }
                // When no dialog is shown, the pie charts are cleared and the first run is
                // reselected here; otherwise this happens once the deletion is confirmed.
                else
                {
                    PieChartCollection.Clear();
                    OnPropertyChanged(() => RunHistoryCollection);
                    SelectedRunHistory = RunHistoryCollection.FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
            finally
            {
                // The busy indicator is switched off here whichever branch ran, including after a
                // logged exception.
                Is_BusyModel.SetBusyIndicator(false);
            }
        }
        /// <summary>
        /// Opens the connections page.
        /// </summary>
        private void AddConnectionAction()
        {
            // Uses the first configuration in the shared tree as the source of the add event and
            // enables it before raising the event. When no configuration exists at all, the user
            // sees an alert and the same message text is written to the debug log.
            BIModel firstConfig = TreeModelData.Instance.Collection.FirstOrDefault();
            if (firstConfig != null)
            {
                firstConfig.IsEnabled = true;
                EventsHandler.RaiseOnAdd(firstConfig, new CommonEventArgs { Data = true, Tag = "AddBIConnection" });
            }
            else
            {
                RadWindow.Alert(new DialogParameters
                {
                    Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV039"),
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                Logger4Net.Write(LogLevel.Debug, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV039").ToString());
            }
        }

        /// <summary>
        /// Sets the user selection of the groups which are available to save for the current test plan
        /// </summary>
        private void SetGroupsSelection()
        {
            // When running as the server, GroupsCollection is left unchanged and no property
            // change is raised.
            if (GlobalSharedData.Instance.IsServer)
            {
                return;
            }

            // The candidate groups are the current login's access groups. A new collection is
            // built on every call, so selection flags from an earlier call are discarded.
            GroupsCollection = new AccessGroupsModelCollection(TreeModelData.Instance.LoginCredentials.AccessGroups.ToList());
            AccessGroupsModelCollection selectedCollection = new AccessGroupsModelCollection();
            // Only a stored test plan (Id not 0) is queried for saved groups. A new plan keeps the
            // empty selection, so every group ends up selected.
            if (TestPlan != null && TestPlan.Id != 0)
            {
                // The plan's BIModel, created if missing, is given the currently selected
                // repository before the group lookup runs.
                if (TestPlan.BIModel == null)
                {
                    TestPlan.BIModel = new BIModel();
                }
                TestPlan.BIModel.Repository = TreeModelData.Instance.SelectedRepository;
                selectedCollection = DBManager.GetTestPlanGroups(TestPlan);
            }
            // No stored groups means every group is selected by default; otherwise a group is
            // selected exactly when a stored group has the same GroupId. Example: stored groups
            // {2, 5} against login groups {1, 2, 5} leave 1 unselected and select 2 and 5.
            if (selectedCollection.Count == 0 && GroupsCollection != null)
            {
                foreach (var model in GroupsCollection)
                {
                    model.IsSelected = true;
                }
            }
            else if (GroupsCollection != null)
            {
                foreach (var model in GroupsCollection)
                {
                    var selectedComparableModel = selectedCollection.Where(g => g.GroupId == model.GroupId).FirstOrDefault();
                    if (selectedComparableModel != null)
                    {
                        model.IsSelected = true;
                    }
                    else
                    {
                        model.IsSelected = false;
                    }
                }
            }
            OnPropertyChanged(() => GroupsCollection);
        }
        #endregion

        #region Load
        /// <summary>
        /// Saves/Updates test plan groups
        /// </summary>
        /// <returns></returns>
        private async void SaveTestPlanGroups()
        {
            // Writes the group selection back one group at a time: selected groups are saved and
            // unselected ones removed. A failure on one group is logged and its name added to
            // failedGroups, and the loop moves on to the remaining groups.
            var failedGroups = new List<string>();
            Logger4Net.Write($"Saving test plan groups for test plan '{TestPlan.Name}'");

            // ToList takes a snapshot, so the loop runs over a fixed list of groups.
            foreach (var model in GroupsCollection.ToList())
            {
                try
                {
                    if (model.IsSelected)
                    {
                        Logger4Net.Write(string.Format("Saving test plan group: {0} with group id {1} group folder path {2} reference type {3} reference id {4} for test plan: {5}", model.GroupName, model.GroupId, model.GroupFolderPath, model.GroupFolderRefType, model.GroupFolderRefId, TestPlan.Name));
                        // TestPlan.BIModel must be non-null here; SetGroupsSelection creates it
                        // for stored plans. Only the save path sets the repository on it.
                        TestPlan.BIModel.Repository = TreeModelData.Instance.SelectedRepository;
                        DBManager.SaveTestPlanGroup(TestPlan, model);
                    }
                    else
                    {
                        Logger4Net.Write(string.Format("Removing test plan group: {0} with group id {1} group folder path {2} reference type {3} reference id {4} for test plan: {5}", model.GroupName, model.GroupId, model.GroupFolderPath, model.GroupFolderRefType, model.GroupFolderRefId, TestPlan.Name));
                        DBManager.RemoveTestPlanGroup(TestPlan, model);
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                    failedGroups.Add(model.GroupName);
                }
            }

            Logger4Net.Write(string.Format("Write '{0}' to the test plan '{1}' logs", GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV196"), TestPlan.Name));

            // After the loop the plan is marked Updated even if some groups failed. The same
            // message goes to the run table, the status is stored as its integer value, and a
            // timestamped copy goes to the log info.
            Selvivik.Common.Enums.ERunStatus status = Selvivik.Common.Enums.ERunStatus.Updated;
            // The format string is the message text with " {1}" appended. {0} receives the plan
            // name and {1} a newline, so the message text can place the name wherever it contains
            // {0}.
            string description = string.Format(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV196") + " {1}", TestPlan.Name, Environment.NewLine);

            // Example: with description D, message becomes "D Updated", and messageInfo is the
            // current time followed by a space and "D Updated".
            string message = string.Format("{0} {1}", description, status.ToString());
            string messageInfo = string.Format("{0} {1}", DateTime.Now.ToString(), message);

            DBManager.SaveTP_RT(TestPlan, status, message);
            DBManager.SaveTPStatus(TestPlan, (int)status);
            DBManager.SaveTP_J_RT_Log_Info(TestPlan, messageInfo);

            Logger4Net.Write($"Execution {status.ToString()}");

            // The in-memory plan is given the same status and log text that were stored, so bound
            // views show them without a reload.
            TestPlan.TestPlanLastRunStatus = status;
            TestPlan.TestPlanLog = messageInfo;
        }
        /// <summary>
        /// Refreshes the groups.
        /// </summary>
        private async void RefreshGRoups()
        {
            try
            {
                // Nothing is fetched here; raising the change alone makes bound views read
                // DashboardCollection again.
                OnPropertyChanged(() => DashboardCollection);
            }
            catch(Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Called when [timer elapsed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ElapsedEventArgs" /> instance containing the event data.</param>
        private async void OnTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Each tick asks SaveOrUpdateTcRuns to check whether the execution has finished
                // and, if it has, to save the results.
                SaveOrUpdateTcRuns();
                if (!Task.CurrentId.HasValue)
                    Logger4Net.Write(string.Format("Task completed Id: ({0})", Task.CurrentId));
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Saves the or update test case summary runs.
        /// </summary>
        /// <returns>Task.</returns>
        private async void SaveOrUpdateTcRuns()
        {
            ProgressMonitorModel model=new ProgressMonitorModel() { IsTimerBusy = true };
            if (model.IsTimerBusy)
            {
                // Saving starts only when execution is complete and neither canceled nor paused. A
                // null IsCompleteExecution counts as not complete, so the timer keeps polling.
                if (testEnvironment.IsCompleteExecution.HasValue && testEnvironment.IsCompleteExecution.Value == true  && testEnvironment.IsCanceledExecution == false && testEnvironment.IsPauseExecution==false)
                {
                    // The timer is stopped first so that later ticks cannot start a second save
                    // while the awaited work below is still running.
                    TimerSchedule.Stop();
                    Logger4Net.Write(string.Format("Task started Id: ({0})", Task.CurrentId));
                    // The dashboards saved are those of the view model behind the active window's
                    // top child, which may be a different instance from this one; when that child
                    // is not a dashboard view, this instance's dashboards are saved.
                    var BIDashboardView = Application.Current.GetActiveWindow().GetTopChildren() as BiDashboardView;
                    var biVm = BIDashboardView?.DataContext as BIRegressionViewModelCopy ?? this;
                    var DashboardCollection = new DashboardModelCollection(biVm.DashboardCollection);
                    // The save and the update run one after the other on the thread pool, each
                    // awaited, and both receive the full dashboard list.
                    await Task.Run(() => DBHelper.SaveDashboardCollection(TestPlan, BIModel,DashboardCollection.ToList()));
                    await Task.Run(() => DBHelper.UpdateDashboardCollection(TestPlan, BIModel, DashboardCollection.ToList()));
                    // Once IsSaved is true and IsDirty is false, SaveRecord and
                    // SaveDashboardCollectionOld skip these dashboards until they change again.
                    foreach (var dashboard in DashboardCollection.ToList())
                    {
                        dashboard.IsDirty = false;
                        dashboard.IsSaved = true;
                    }
                    // The statistics chart is reloaded only when this tab's DataContext is a
                    // TestcaseBIRegressionView whose selected tab is "Execution Statistics". After
                    // that reload, the first tab is selected.
                    var biRegression=Application.Current.GetActiveWindow().GetTabControlById("ptab_Testcase_BI_Regression");
                    if(biRegression.DataContext is TestcaseBIRegressionView)
                    {
                        var biRegressionView= (biRegression.DataContext as TestcaseBIRegressionView);
                        if(biRegressionView.SelectedTab.Header.ToString().Equals("Execution Statistics"))
                        {
                            await biRegressionView.LoadBIChart(this.TestPlan, this.BIModel, biRegressionView.BIChartCollection);
                            biRegressionView.SelectedTab = biRegressionView.Tabs[0];
                        }
                    }

                    // Parameters not marked IsModify are dropped before saving, and a snapshot is
                    // iterated so removal is allowed. The list is then replaced by what the
                    // database returns for the plan Id.
                    if(TestPlan.TestParameterModelCollection!=null && TestPlan.TestParameterModelCollection.Count>0)
                    {
                        foreach (var testParameterModel in TestPlan.TestParameterModelCollection.ToList())
                        {
                            if(!testParameterModel.IsModify)
                            {
                                TestPlan.TestParameterModelCollection.Remove(testParameterModel);
                            }
                        }
                    }
                    DBManager.AddorUpdateTestPlanParameter(TestPlan);
                    TestPlan.TestParameterModelCollection = new TestParameterModelCollection(DBManager.GetTestPlanParameters(TestPlan.Id));
                    // Closing the current dashboard view is the last step, after saving and
                    // parameter sync are done.
                    CloseBIDashboardView(CloseOption.Current);
                }
            }
        }
        /// <summary>
        /// Notifications the collection.
        /// </summary>
        /// <value>The notify.</value>
        public ICollectionView Notify { get { if (notify == null) { GetNotificationEmails(); } return notify; } set { notify = value; } }
        /// <summary>
        /// Gets the notification emails.
        /// </summary>
        private async void GetNotificationEmails()
        {
            try
            {
                // Only a stored plan (Id above 0) is queried. For a null TestPlan the lifted
                // comparison is false, so Notify stays null.
                if (TestPlan?.Id > 0)
                {
                    AccessGroupsModelCollection collection = null;
                    var groups = DBHelper.GetGroups(TreeModelData.Instance.Logins);
                    // When the logins map to no groups, notification groups are fetched by plan Id
                    // alone; otherwise the query is narrowed to those groups.
                    if (groups.Count == 0)
                    {
                        collection = DBHelper.GetTestPlanNotificationGroupByTestPlanId(TestPlan.Id);
                    }
                    else
                    {
                        collection = DBHelper.GetTestPlanNotificationGroupByTestPlanId(TestPlan.Id, groups);
                    }
                    Notify = collection.GetCheckNotificationSingleViewByTryingNotifyEmails();

                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Gets or sets the save notify command.
        /// </summary>
        /// <value>The save notify command.</value>
        public DelegateCommand SaveNotifyCommand
        {
            get
            {
                // The command is created on first access and reused after that, so every binding
                // shares one instance.
                if (_saveNotifyCommand == null)
                {
                    _saveNotifyCommand = new DelegateCommand(SaveNotify);
                }
                return _saveNotifyCommand;
            }
        }

        /// <summary>
        /// Saves the notify.
        /// </summary>
        public async void SaveNotify()
        {
            // The run status is saved only when Notify is set, and reading Notify may itself
            // trigger the load. The alert is shown in either case. Afterwards, the run history is
            // loaded and passed to SendNotificationData on a worker thread.
            if (Notify != null)
                await Task.Run(()=> DBHelper.SaveRunStatus(Notify as CheckNotificationModelViewCollection, TestPlan.Id));
            RadWindow.Alert(new DialogParameters
            {
                Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV196"),
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
            await Task.Run(()=>SendNotificationData(DBHelper.LoadRunHistory(TestPlan, BIModel)));
        }

        #endregion
        /// <summary>
        /// Sends the notification email data.
        /// </summary>
        /// <param name="run_Notify_Collection">The run notification collection.</param>
        private async void CreateAndSendNotificationData(DashboardsRunModelCollection run_Notify_Collection)
        {
            #region For Emails
            // Each set of dictionaries is keyed by CGM_Id and holds EV cells, the dashboard title,
            // and an HtmlTableHelper body with one coloured cell per run status message. The email
            // set is filled only for notifications handled in plain mode; the non-email set is
            // filled for every notification whose type is neither 1 nor 2.
            var email_EV_Dict = new Dictionary<long, List<HtmlTableHelper.StartingCell>>();
            var email_Title_Dict = new Dictionary<long, string>();
            var email_messageBody_Dict = new Dictionary<long, HtmlTableHelper>();

            var nonEmail_EV_Dict = new Dictionary<long, List<HtmlTableHelper.StartingCell>>();
            var nonEmail_Title_Dict = new Dictionary<long, string>();
            var nonEmail_messageBody_Dict = new Dictionary<long, HtmlTableHelper>();

            string descriptionWithStatus = string.Empty;
            string emailSubject = string.Empty;
            bool isHTML = false;

            // The subject comes from the custom text when present; otherwise it is a formatted
            // message built from the dashboard title and run type. The subject left after the
            // loop, the last notification's, is the one used when logs are saved below.
            foreach (var notificationModel in run_Notify_Collection)
            {
                #region CustomEmail
                if (!string.IsNullOrWhiteSpace(notificationModel.CheckNotificationMaster.CustomText))
                {
                    emailSubject = notificationModel.CheckNotificationMaster.CustomText;
                }
                else
                {
                    emailSubject = string.Format(
                        GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage(
                            "0xBIV146"),
                        notificationModel.Run_DashboardTitle,
                        notificationModel.CheckNotificationMaster.RunType);
                }

                var message = notificationModel.Title;
                var filePath = string.Empty;
                isHTML = false;
                // On the server, HTML depends on the server email key unless data is compressed,
                // in which case the output is plain. On a client it depends on the "Email" key.
                // isHTML is reset for each notification, so after the loop it holds the last
                // notification's value.
                if (GlobalSharedData.Instance.IsServer)
                {
                    if (!GlobalSharedData.Instance.IsCompressedData)
                    {
                        isHTML = GetBooleanConfigSharedDataValue(ConfigSharedData.Instance.ConfigSettings["HTMLResponseKeys"], ConfigConstants.HTML_RESPONSE_KEY_SERVER_EMAIL);
                    }
                    else
                    {
                        isHTML = false;
                    }
                }
                else
                {
                    isHTML = GetBooleanConfigSharedDataValue(ConfigSharedData.Instance.ConfigSettings["HTMLResponseKeys"], "Email");
                }

                if (isHTML)
                {
                    // DisplayEmailSettings is a comma-separated list. Each entry that contains
                    // complexityreport or executionstatistics, matched case-insensitively, sets
                    // the matching flag from that entry, and a later entry for the same name
                    // overrides an earlier one.
                    string allSetting = ConfigSharedData.Instance.ConfigSettings["DisplayEmailSettings"];
                    bool executionStatistics = false;
                    bool complexityReport = false;
                    if (!string.IsNullOrWhiteSpace(allSetting))
                    {
                        var allSettings = allSetting.Split(',');
                        foreach (var setting in allSettings)
                        {
                            if (setting.ToLower().Contains("complexityreport"))
                            {
                                complexityReport = GetBooleanConfigSharedDataValue(setting, "complexityreport");
                            }
                            if (setting.ToLower().Contains("executionstatistics"))
                            {
                                executionStatistics = GetBooleanConfigSharedDataValue(setting, "executionStatistics");
                            }
                        }
                    }

                    // In HTML mode the message becomes a full report built by CreateHTML with
                    // exportReport false and the two optional sections. This report is what the
                    // file branches below write.
                    message = DBHelper.CreateHTML(notificationModel: notificationModel
                        , loginName: TreeModelData.Instance.LoginCredentials.LoginId
                        , testPlan: TestPlan
                        , biModel: BIModel, exportReport: false
                        , isExecutionStatistics: executionStatistics
                        , isComplexityReport: complexityReport);
                }
                else
                {
                    // In plain mode the notification joins its CGM_Id group. The first
                    // notification for an id creates the EV list, title and body, and later ones
                    // append an EV cell and a status cell. Example: three notifications with
                    // CGM_Id 7 produce one body with three status cells, titled from the first of
                    // them.
                    var helper = new HtmlTableHelper();
                    if (email_Title_Dict.ContainsKey(notificationModel.CGM_Id))
                    {
                        email_EV_Dict[notificationModel.CGM_Id].Add(new HtmlTableHelper.StartingCell(notificationModel.EV, Color.FromRgb(255, 255, 255)));
                        var existingValue = email_messageBody_Dict[notificationModel.CGM_Id];
                        existingValue.Cells.Add(notificationModel.RunStatusMsg.ToColoredUIElement());
                        email_messageBody_Dict[notificationModel.CGM_Id] = existingValue;
                    }
                    else
                    {
                        email_EV_Dict.Add(notificationModel.CGM_Id, new List<HtmlTableHelper.StartingCell> { new HtmlTableHelper.StartingCell(notificationModel.EV, Color.FromRgb(255, 255, 255)) });
                        email_Title_Dict.Add(notificationModel.CGM_Id, notificationModel.Run_DashboardTitle);
                        helper.Cells.Add(notificationModel.RunStatusMsg.ToColoredUIElement());
                        email_messageBody_Dict.Add(notificationModel.CGM_Id, helper);
                    }
                }
                #endregion


                #region NonEmail
                // Type 3 writes the message to the run summary folder, type 4 to the log folder,
                // and type 5 to both. When the run summary path is not configured, types 3 and 5
                // only log a message and write no file.
                if ((notificationModel.EmailNotificationTypeVal == 3) && true)
                {
                    if (ConfigSharedData.Instance.ConfigSettings.ContainsKey(ConfigConstants.TCR_RUN_SUMMARY_PATH))
                    {
                        // The file name is the current tick count. Any existing file with that
                        // name is deleted first, because File.OpenWrite would otherwise overwrite
                        // from the start and keep the tail of a longer old file.
                        filePath = Path.Combine(ConfigSharedData.Instance.ConfigSettings[ConfigConstants.TCR_RUN_SUMMARY_PATH], $"{DateTime.Now.Ticks}.html");

                        if (File.Exists(filePath))
                        {
                            File.Delete(filePath);
                        }

                        using (var streamWriter = new StreamWriter(File.OpenWrite(filePath)))
                        {
                            streamWriter.Write(message);
                        }
                    }
                    else
                    {
                        Logger4Net.Write(string.Format(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV247").ToString()));
                    }
                }
                else if (notificationModel.EmailNotificationTypeVal == 4 && true)
                {
                    string dirpath = null;
                    if (GlobalSharedData.Instance.IsServer)
                    {
                        // On the server, summaries go to a LogFiles folder under the application
                        // path. On a client the configured log path is used, or the UAT path when
                        // IsUAT is set.
                        dirpath = GlobalSharedData.Instance.ApplicationPath + "\\LogFiles";
                    }
                    else
                    {
                        dirpath = ConfigSharedData.Instance.ConfigSettings[ConfigSharedData.Instance.IsUAT
                            ? ConfigConstants.UAT_LOG_FILE_PATH : ConfigConstants.LOG_FILE_PATH];
                    }

                    // The name has second resolution and a 12-hour clock ("hh") with no AM/PM
                    // marker, so a unique suffix keeps summaries written at the same clock time
                    // from sharing a file name.
                    filePath = Path.Combine(dirpath, string.Format("RunSummary_{0}_{1}.html", DateTime.Now.ToString("yyyy-MM-dd-hh-mm-ss"), Guid.NewGuid().ToString("N")));
                    bool reSave = true;
                    // The loop exits once a write succeeds; a failed write is logged and not
                    // retried.
                    while (reSave)
                    {
                        try
                        {

                            using (var writer = new StreamWriter(filePath))
                            {
                                writer.Write(message);
                            }
                            reSave = false;
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                            reSave = false;
                        }
                    }
                }
                else if (notificationModel.EmailNotificationTypeVal == 5 && true)
                {
                    if (ConfigSharedData.Instance.ConfigSettings.ContainsKey(ConfigConstants.TCR_RUN_SUMMARY_PATH))
                    {
                        filePath = Path.Combine(ConfigSharedData.Instance.ConfigSettings[ConfigConstants.TCR_RUN_SUMMARY_PATH], $"{DateTime.Now.Ticks}.html");

                        if (File.Exists(filePath))
                        {
                            File.Delete(filePath);
                        }

                        using (var streamWriter = new StreamWriter(File.OpenWrite(filePath)))
                        {
                            streamWriter.Write(message);
                        }

                        // After the run summary copy is written, type 5 writes the same message
                        // again into the log folder, exactly as type 4 does.
                        string dirpath = null;
                        if (GlobalSharedData.Instance.IsServer)
                        {
                            dirpath = GlobalSharedData.Instance.ApplicationPath + "\\LogFiles";
                        }
                        else
                        {
                            dirpath = ConfigSharedData.Instance.ConfigSettings[ConfigSharedData.Instance.IsUAT
                                ? ConfigConstants.UAT_LOG_FILE_PATH : ConfigConstants.LOG_FILE_PATH];
                        }

                        filePath = Path.Combine(dirpath, string.Format("RunSummary_{0}_{1}.html", DateTime.Now.ToString("yyyy-MM-dd-hh-mm-ss"), Guid.NewGuid().ToString("N")));
                        bool reSave = true;
                        while (reSave)
                        {
                            try
                            {

                                using (var writer = new StreamWriter(filePath))
                                {
                                    writer.Write(message);
                                }
                                reSave = false;
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                                reSave = false;
                            }
                        }
                    }
                    else
                    {
                        Logger4Net.Write(string.Format(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV247").ToString()));
                    }
                }

                // Every notification other than types 1 and 2 is also grouped for the non-email
                // log, the same way as the plain email grouping above but whether or not isHTML is
                // set.
                if (notificationModel.EmailNotificationTypeVal != 1 && notificationModel.EmailNotificationTypeVal != 2)
                {
                    var helper = new HtmlTableHelper();
                    if (nonEmail_Title_Dict.ContainsKey(notificationModel.CGM_Id))
                    {
                        nonEmail_EV_Dict[notificationModel.CGM_Id].Add(new HtmlTableHelper.StartingCell(notificationModel.EV, Color.FromRgb(255, 255, 255)));
                        var existingValue = nonEmail_messageBody_Dict[notificationModel.CGM_Id];
                        existingValue.Cells.Add(notificationModel.RunStatusMsg.ToColoredUIElement());
                        nonEmail_messageBody_Dict[notificationModel.CGM_Id] = existingValue;
                    }
                    else
                    {
                        nonEmail_EV_Dict.Add(notificationModel.CGM_Id, new List<HtmlTableHelper.StartingCell> { new HtmlTableHelper.StartingCell(notificationModel.EV, Color.FromRgb(255, 255, 255)) });
                        nonEmail_Title_Dict.Add(notificationModel.CGM_Id, notificationModel.Run_DashboardTitle);
                        helper.Cells.Add(notificationModel.RunStatusMsg.ToColoredUIElement());
                        nonEmail_messageBody_Dict.Add(notificationModel.CGM_Id, helper);
                    }
                }
                #endregion
            }

            #region For Email Sending
            // Nothing is logged here when no plain email bodies were gathered, which is the case
            // whenever every notification was handled in HTML mode.
            if (email_EV_Dict.Count > 0)
            {
                // The "Please see" text takes the first EV value of the first group that has any
                // entries, plus its second value when that differs after trimming. Example: EVs
                // "A" and "A " give "Please see A, File attached.", while "A" and "B" give "Please
                // see A and B, File attached."
                var builder = new StringBuilder("Please see ");
                foreach (var evVal in email_EV_Dict.Values)
                {
                    if (evVal.Count > 0)
                    {
                        builder.AppendFormat("{0}", evVal[0].Value);
                        if (evVal.Count > 1 && evVal[1].Value.Trim() != evVal[0].Value.Trim())
                        {
                            builder.AppendFormat(" and {0}", evVal[1].Value);
                        }
                        break;
                    }
                }
                builder.Append(", File attached.");
                var description = descriptionWithStatus.Trim().Trim(':') + ": " + Environment.NewLine;
                foreach (var val in email_EV_Dict)
                {
                    // One log line per CGM_Id lists its title and its EV cells joined by commas.
                    Logger4Net.Write(string.Format("Notification added to CGM Id :{0}, {1} for EV {2}", val.Key, email_Title_Dict[val.Key], string.Join(", ", val.Value)));
                }

                foreach (var model in email_messageBody_Dict)
                {
                    // Each grouped body is saved as a notification log against the first
                    // notification in the collection, using the subject from the loop. The isHTML
                    // value left by the last notification decides between ToHtml and ToString.
                    if (isHTML)
                        await Task.Run(() => DBHelper.SaveTestPlanNotificationLog(runnotificationmodel: run_Notify_Collection.FirstOrDefault(), message: model.Value.ToHtml(), description: emailSubject, stautsid: 0, isNotificationLog: true));
                    else
                        await Task.Run(() => DBHelper.SaveTestPlanNotificationLog(runnotificationmodel: run_Notify_Collection.FirstOrDefault(), message: model.Value.ToString(), description: emailSubject, stautsid: 0, isNotificationLog: true));
                }


                if (isHTML)
                {
                    // When HTML is still on, it is re-read from the test case run key, so that key
                    // decides the format of the non-email logs below.
                    isHTML = GetBooleanConfigSharedDataValue(ConfigSharedData.Instance.ConfigSettings["HTMLResponseKeys"], ConfigConstants.HTML_RESPONSE_KEY_TESTCASE_RUN);
                }
            }
            #endregion

            #region For Non-Email Sending
            if (nonEmail_EV_Dict.Count > 0)
            {
                // Non-email bodies are logged in the same way, and this description follows the
                // same "Please see" rule as above.
                var builder = new StringBuilder("Please see ");
                foreach (var evVal in nonEmail_EV_Dict.Values)
                {
                    if (evVal.Count > 0)
                    {
                        builder.AppendFormat("{0}", evVal[0].Value);
                        if (evVal.Count > 1 && evVal[1].Value.Trim() != evVal[0].Value.Trim())
                        {
                            builder.AppendFormat(" and {0}", evVal[1].Value);
                        }
                        break;
                    }
                }
                builder.Append(", File attached.");
                var description = builder.ToString();
                foreach (var val in nonEmail_EV_Dict)
                {
                    Logger4Net.Write(string.Format("Notification added to CGM Id :{0}, {1} for EV {2}", val.Key, nonEmail_Title_Dict[val.Key], string.Join(", ", val.Value)));
                }

                foreach (var model in nonEmail_messageBody_Dict)
                {
                    if (isHTML)
                        await Task.Run(() => DBHelper.SaveTestPlanNotificationLog(runnotificationmodel: run_Notify_Collection.FirstOrDefault(), message: model.Value.ToHtml(), description: emailSubject, stautsid: 0, isNotificationLog: true));
                    else
                        await Task.Run(() => DBHelper.SaveTestPlanNotificationLog(runnotificationmodel: run_Notify_Collection.FirstOrDefault(), message: model.Value.ToString(), description: emailSubject, stautsid: 0, isNotificationLog: true));
                }
            }
            #endregion
            #endregion
        }
        /// <summary>
        /// Schedules this instance.
        /// </summary>
        private void Schedule()
        {
        }

        /// <summary>
        /// Refreshes the selected run.
        /// </summary>
        private async void RefreshSelectedRun()
        {
            // SelectedRunHistory must be non-null, since its Time is read before the try block.
            // Run data and then chart data load one after the other on the thread pool. This
            // method only turns the busy indicator on; other code, such as LoadDashboards, turns
            // it off.
            Is_BusyModel.SetBusyIndicator(true);
            Is_BusyModel.ChangeMessage("Refreshing details for run on " + SelectedRunHistory.Time.ToString());

            Logger4Net.Write(LogLevel.Debug, "Refreshing details for run on " + SelectedRunHistory.Time.ToString());
            try
            {
                await Task.Run(() => LoadRunData());
                await Task.Run(() => LoadChartUsingRunHistoryData());
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Follows the same flow as RefreshSelectedRun with the Old loaders, loading pie chart data
        /// between the run data and the chart data.
        /// </summary>
        private async void RefreshSelectedRunOld()
        {
            Is_BusyModel.SetBusyIndicator(true);
            Is_BusyModel.ChangeMessage("Refreshing details for run on " + SelectedRunHistory.Time.ToString());

            Logger4Net.Write(LogLevel.Debug, "Refreshing details for run on " + SelectedRunHistory.Time.ToString());
            try
            {
                await Task.Run(() => LoadRunDataOld());

                await Task.Run(() => LoadPieChartDataOld());
                await Task.Run(() => LoadChartUsingRunHistoryDataOld());
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Notifies that the dashboards changed and clears the busy indicator.
        /// </summary>
        private void LoadDashboards()
        {
            OnPropertyChanged(() => DashboardCollection);
            Is_BusyModel.SetBusyIndicator(false);
        }

        /// <summary>
        /// Determines whether the tab is selected.
        /// </summary>
        private static bool IsTabSelected(TabModel tab)
        {
            return tab.IsSelected;
        }

        /// <summary>
        /// Selects the test plan step before the selected progress item.
        /// </summary>
        private void LoadTestEnvironmentSteps()
        {
            // Steps are matched by Id, which relies on consecutive Ids. With
            // SelectedProgressItem.Id 4, the step with Id 3 is selected; if no step has Id 3, the
            // selection stays as it is.
            var previousItem = TestPlanSteps.Where(s => s.Id == SelectedProgressItem.Id - 1).FirstOrDefault();
            if (previousItem != null)
            {
                SelectedProgressItem = previousItem;
            }
        }

        /// <summary>
        /// Each of these predicates compares a candidate plan with the current TestPlan on a single
        /// key. TestPlanId and Id are separate keys, and each has its own check.
        /// </summary>
        private bool HasSameTestPlanId(TestPlan plan)
        {
            return plan.TestPlanId == TestPlan.TestPlanId;
        }

        private bool HasSameId(TestPlan plan)
        {
            return plan.Id == TestPlan.Id;
        }

        /// <summary>
        /// Names match case-insensitively after outer whitespace is trimmed, so " Plan A " equals
        /// "plan a". Both plans need a non-null Name.
        /// </summary>
        private bool HasSameName(TestPlan plan)
        {
            return plan.Name.ToUpper().Trim() == TestPlan.Name.ToUpper().Trim();
        }

        private static void ShowDuplicateNameAlert()
        {
            RadWindow.Alert(new DialogParameters
            {
                Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV375").ToString(),
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
        }

        /// <summary>
        /// Works like HasSameName but leaves out the current plan by Id, so an update does not
        /// clash with the plan's own stored name.
        /// </summary>
        private bool IsOtherPlanWithSameName(TestPlan plan)
        {
            return plan.Id != TestPlan.Id && plan.Name.ToUpper().Trim() == TestPlan.Name.ToUpper().Trim();
        }

        /// <summary>
        /// Shows the same alert message as ShowDuplicateNameAlert.
        /// </summary>
        private static void ShowDuplicateNameAlertOnUpdate()
        {
            RadWindow.Alert(new DialogParameters
            {
                Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV375").ToString(),
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
        }

        private void SaveBenchmarkedDataAction()
        {
            SaveBenchmarkedData();
        }

        private bool HasSameTestPlanIdOnSave(TestPlan plan)
        {
            return plan.TestPlanId == TestPlan.TestPlanId;
        }

        private bool HasSameIdOnSave(TestPlan plan)
        {
            return plan.Id == TestPlan.Id;
        }

        /// <summary>
        /// Loads the dash board data.
        /// </summary>
        /// <returns>DashboardModelCollection.</returns>
        private DashboardModelCollection LoadDashBoardData()
        {
            // Fetches the dashboards for the current test plan and connection on every call.
            return DBHelper.LoadDashboards(TestPlan, BIModel);
        }
        /// <summary>
        /// Saves the dashboard collection.
        /// </summary>
        private void SaveDashboardCollectionOld()
        {
            // SaveRecordsInParallel caps the number of parallel saves. An unparsable or
            // non-positive value becomes -1, meaning no limit. Example: "4" runs at most four
            // saves at once, while "0" runs them unbounded.
            int maxDegreeOfParallelism = 0;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["SaveRecordsInParallel"], out maxDegreeOfParallelism);
            Parallel.ForEach(DashboardCollection, new ParallelOptions { MaxDegreeOfParallelism = maxDegreeOfParallelism > 0 ? maxDegreeOfParallelism : -1 }, model =>
            {
                try
                {
                    // Unsaved dashboards are inserted, saved-but-dirty ones are updated, and clean
                    // saved ones skip the database. All are then marked saved and clean, except
                    // when the call throws: the exception is logged and that dashboard's flags
                    // stay unchanged.
                    if (!model.IsSaved)
                    {
                        DBHelper.SaveDashboard(TestPlan, BIModel, model);
                    }
                    else if (model.IsDirty)
                    {
                        DBHelper.UpdateDashboard(TestPlan, BIModel, model);
                    }

                    model.IsDirty = false;
                    model.IsSaved = true;
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            });

            OnPropertyChanged(() => DashboardCollection);
        }

        /// <summary>
        /// Saves the record.
        /// </summary>
        /// <param name="model">The model.</param>
        private void SaveRecord(DashboardModel model)
        {
            try
            {
                // Applies the same save-or-update rule as SaveDashboardCollectionOld to a single
                // dashboard, and leaves the flags unchanged when the database call throws.
                if (!model.IsSaved)
                {
                    DBHelper.SaveDashboard(TestPlan, BIModel, model);
                }
                else if (model.IsDirty)
                {
                    DBHelper.UpdateDashboard(TestPlan, BIModel, model);
                }

                model.IsDirty = false;
                model.IsSaved = true;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Loads the run history data.
        /// </summary>
        private void LoadRunHistoryData()
        {
            // Runs are loaded and sorted newest first. Chart loading and selection are then
            // dispatched through ApplicationDispatcher rather than done inline.
            Logger4Net.Write(LogLevel.Debug, "Loading run history details.");
            Is_BusyModel.ChangeMessage("Loading run history details.. Please wait...");
            var dashboradRunHistoryCollection =
                DBHelper.LoadRunHistory(TestPlan, BIModel);
            RunHistoryCollection = new DashboardRunHistoryCollection(dashboradRunHistoryCollection.OrderByDescending(r => r.Time));

            Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
            {
                LoadChartData();
                SelectedRunHistory = new DashboardRunHistory();

                // The run with the largest Time is selected and passed to
                // OnRunHistorySelectionChanged; with no runs, both the selection and the argument
                // are null.
                SelectedRunHistory = RunHistoryCollection.OrderBy(o => o.Time).LastOrDefault();
                OnRunHistorySelectionChanged(SelectedRunHistory);
            });
        }

        /// <summary>
        /// Loads the run chart data.
        /// </summary>
        private ChartModelCollection LoadRunChartData()
        {
            return DBHelper.LoadRunHistoryChartData(TestPlan, BIModel);
        }

        /// <summary>
        /// GetChartTime and GetLatestChartTime return the same value, the chart's Time, unchanged.
        /// </summary>
        private static DateTime GetChartTime(ChartModel chart)
        {
            return chart.Time;
        }

        private static DateTime GetLatestChartTime(ChartModel chart)
        {
            return chart.Time;
        }
    }
}
