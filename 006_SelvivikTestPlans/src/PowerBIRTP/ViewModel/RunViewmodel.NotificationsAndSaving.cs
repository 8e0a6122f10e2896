/*
 * Handles the start, stop and saving steps of a run, plus its e-mail notifications, for this view
 * model. RunInit resets the shared run state, applies the load settings and starts the timers.
 * StopAction cancels the token that RunInit creates. SaveRunData then stops the timers and writes
 * the run's totals. The Format_* methods turn run results into DataTables, which the
 * CreateAndSend* methods mail to the recipients read through the lazily built Notify view. Every
 * long step is framed by BusyModel's indicator, and several members share the static
 * PBITestCaseBaseRunModel state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Selvivik.Common.Controls;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Selvivik.Common.Command;
using System.Data;
using System.Windows.Threading;
using Selvivik.Common;
using System.ComponentModel;
using Telerik.Windows.Data;
using Selvivik.Data;
using Selvivik.Common.Events;
using Selvivik.Common.Behaviors;
using System.Threading;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common.Logging;
using System.Threading.Tasks;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.CommonControls.PowerBI;
using Selvivik.TestPlans.Views;
using System.Windows;
using Selvivik.Controls.Browser;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    public partial class RunViewmodel:SchedulerViewModelBase,IViewModel
    {
        private void RunInit(List<PBITestCaseBaseRunModel> selectedModels, int TestPlanRunId)
        {
            // Marks a stress run as active for this plan in the shared TestPlansData singleton, so
            // other code can see which plan is running.
            TestPlansData.Instance.IsStressRunning = true;
            TestPlansData.Instance.CurrentRunningTestPlanId = TestPlan.Id;
            BusyModel.SetBusyIndicator(true, "Loading ...");
            // Resets the counters and result holders, then raises change notifications so bound
            // grids and charts empty before new data arrives.
            usersRunning = 0;
            dataSaving = false;
            resultsCollection = new PBITestRunResultCollection();
            RunData.Clear();
            OnPropertyChanged(() => RunData);
            BarChartCollection = new BarChartModelCollection();
            LineChartCollection.Clear();
            OnPropertyChanged(() => BarChartCollection);
            OnPropertyChanged(() => LineChartCollection);
            AvarageLoginTime = String.Empty;
            // Creates a fresh token source for each run, so a cancel from an earlier StopAction
            // cannot cancel this run.
            Task_Canceller = new CancellationTokenSource();

            Logger4Net.Write(LogLevel.Info, "Run started.");
            // Random load hands Settings only the selected test case ids. Otherwise Settings gets
            // the full run models to spread the load across them.
            if (Settings.UseRandomload)
            {
                Settings.Apply(selectedModels.Select(s => s.Test_CaseId).ToList());

            }
            else
            {
                Settings.ApplyDistributed(selectedModels.ToList());
            }

            // The run details are static, so one instance is shared by every run model. Start and
            // end both begin at the current time and are updated later.
            PBITestCaseBaseRunModel.PBIRun_Details = new PBIRunDetails();
            PBITestCaseBaseRunModel.PBIRun_Details.TestPlanId = TestPlan.Id;
            PBITestCaseBaseRunModel.PBIRun_Details.TestPlanRunId = TestPlanRunId;
            PBITestCaseBaseRunModel.PBIRun_Details.StartTime = DateTime.Now;
            PBITestCaseBaseRunModel.PBIRun_Details.EndTime = DateTime.Now;

            PBITestCaseBaseRunModel.PBIRun_Details.Response_Counts.Clear();

            // Timers start last, after all state above is reset, so the first tick sees a clean
            // run.
            StartTimer();
        }

        /// <summary>
        /// Stops the timers and stopwatch before saving so the last refresh and final duration
        /// match the saved data; the run's totals are those of its report runs.
        /// </summary>
        private async Task SaveRunData(int currentRunId)
        {
            try
            {
                BusyModel.SetBusyIndicator(true, "Saving ...");

                usersRunning = 0;
                // With usersRunning set to zero, one final refresh is forced by hand before the
                // timers stop.
                OnRefreshTimer(this, null);
                timer.Stop();
                refreshtimer.Stop();
                _stopWatch.Stop();


               DBHelper.UpdateTestPlanRun(TestPlan.BIModel, TestPlan, ReportRuns(), currentRunId, "", "", "0");

                Logger4Net.Write(LogLevel.Info, "Stress Final save");
            }
            catch (Exception ex)
            {
                // The alert dialog is only shown on a desktop client; in server mode the failure
                // is only logged. The error is not rethrown.
                if (!Selvivik.Common.GlobalSharedData.Instance.IsServer)
                {
                    Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters
                    {
                        Content = new System.Windows.Controls.TextBlock() { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV036").ToString() },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                }
                Logger4Net.Write(LogLevel.Error, Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV036").ToString());
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
            finally
            {
                // Clearing the indicator in finally means the busy overlay is removed whether the
                // save succeeds or fails.
                BusyModel.SetBusyIndicator(false);
            }
        }

        private void CreateAndSendNotificationData(Selvivik.CommonControls.Model.PowerBI.PBITestCaseRunModelCollection run_Notify_Collection,int tprunid)
        {
            try
            {

                BusyModel.SetBusyIndicator(true, "Sending Email Notifications");

                // Builds one row per test case and per child visual; see Format_Run_Data.
                DataTable result = Format_Run_Data(run_Notify_Collection);
                // Clearing the backing field makes the Notify getter re-read the recipients from
                // TreeModelData, so the mail goes to current subscriptions rather than a cached
                // list.
                notify = null; //to reget the Notify users

                TreeModelData.Instance.SendNotificationEmail(result, TestPlan, Notify,tprunid);
                Logger4Net.Write(LogLevel.Info, string.Format("[report] {0} Email Notifications sent.", TestPlan.Name));

            }
            catch (Exception ex)
            {
                // Send failures are logged and swallowed, so the caller continues as if sending
                // had finished.
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, ex.Message.ToString());
            }


        }



        /// <summary>
        /// Builds the stress-run mail table: fixed Report and Page columns, then one column per
        /// grid column that has a group name, named "Group_Header".
        /// </summary>
        private DataTable Format_Run_DataStress(PBITestRunResultCollection run_Notify_Collection)
        {
            DataTable result = new DataTable();
            result.Columns.Add(new DataColumn("Report"));
            result.Columns.Add(new DataColumn("Page"));
            foreach (Selvivik.Common.Controls.ColumnDefinition sd in ColumnCollection)
            {
                // Grid columns with no group name get no table column.
                if (sd.ColumnGroupName != null)
                    result.Columns.Add(new DataColumn(sd.ColumnGroupName + "_" + sd.Header));
            }

            DataRow dr = null;
            foreach (PBITestRunResult tr in run_Notify_Collection)
            {
                dr = result.NewRow();
                // Rows whose DashboardModel is null keep Report and Page empty. A page with no
                // parent gets a Page but no Report.
                if (tr.DashboardModel != null)
                {
                    if (tr.DashboardModel.Parent != null)
                    {
                        dr["Report"] = tr.DashboardModel.Parent.Name;
                    }
                    dr["Page"] = tr.DashboardModel.Name;
                }
                // Each measured value goes into the column named "GroupName_Key"; for example,
                // group "Load" with key "Avg" fills column "Load_Avg". If no column has that name,
                // the DataRow indexer throws, and CreateAndSendNotificationDataStress logs the
                // exception.
                for (int i = 0; i < tr.RunCollection.Count; i++)
                {
                    string gorupName = tr.RunCollection[i].GroupName;
                    dr[gorupName + "_" + tr.RunCollection[i].Key] = tr.RunCollection[i].Value;
                }
                result.Rows.Add(dr);
            }
            return result;


        }

        /// <summary>
        /// Same flow as CreateAndSendNotificationData, but for stress results, whose table layout
        /// comes from the grid columns.
        /// </summary>
        private void CreateAndSendNotificationDataStress(PBITestRunResultCollection run_Notify_Collection, int tprunid)
        {
            try
            {

                BusyModel.SetBusyIndicator(true, "Sending Email Notifications");

                DataTable result = Format_Run_DataStress(run_Notify_Collection);
                notify = null; //to reget the Notify users

                TreeModelData.Instance.SendNotificationEmail(result, TestPlan, Notify, tprunid);
                Logger4Net.Write(LogLevel.Info, string.Format("[report] {0} Email Notifications sent.", TestPlan.Name));

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, ex.Message.ToString());
            }


        }


        /// <summary>
        /// Produces a flat table for the notification mail. Each test case gives one row, followed
        /// by one row for each of its children.
        /// </summary>
        private DataTable Format_Run_Data(Selvivik.CommonControls.Model.PowerBI.PBITestCaseRunModelCollection pBITestCaseRunModelCollection)
        {
            
            DataTable result = new DataTable();
            result.Columns.Add(new DataColumn("Name"));
            result.Columns.Add(new DataColumn("Report Type"));
            result.Columns.Add(new DataColumn("Connection"));
            result.Columns.Add(new DataColumn("User"));
            result.Columns.Add(new DataColumn("Format"));
            result.Columns.Add(new DataColumn("Run Status"));
            result.Columns.Add(new DataColumn("Report Differences"));
            result.Columns.Add(new DataColumn("Run Duration (Sec)"));
            result.Columns.Add(new DataColumn("Benchmark Run Duration (Sec)"));
            result.Columns.Add(new DataColumn("Error"));


            DataRow dr = null;
            foreach (PBITestCaseBaseRunModel tr in pBITestCaseRunModelCollection)
            {
                dr = result.NewRow();
                dr["Name"] = tr.Model.Name;
                dr["Report Type"] = tr.Model.ModelType.ToString();
                dr["Connection"] = tr.Model.BIModel.DisplayName;
                dr["User"] =  tr.Model.BIModel.ActualUserName;
                dr["Format"] =  tr.Model.SelectedFormat;
                dr["Run Status"] = tr.final_runStatus;
                dr["Run Duration (Sec)"] = tr.RunDuration;
                dr["Benchmark Run Duration (Sec)"] = tr.Model.BenchmarkRunDuration;
                dr["Error"] = tr.Message;
                result.Rows.Add(dr);

                // Child rows repeat the parent's Name, so a reader can group visuals under their
                // report. Every other field comes from the child itself.
                foreach(PBITestCaseBaseRunModel Vis in tr.Children)
                {
                    dr = result.NewRow();
                    dr["Name"] = tr.Model.Name;
                    dr["Report Type"] = Vis.Model.ModelType.ToString();
                    dr["Connection"] = Vis.Model.BIModel.DisplayName;
                    dr["User"] = Vis.Model.BIModel.ActualUserName;
                    dr["Format"] = Vis.Model.SelectedFormat;
                    dr["Run Status"] = Vis.final_runStatus;
                    dr["Run Duration (Sec)"] = Vis.RunDuration;
                    dr["Benchmark Run Duration (Sec)"] = Vis.Model.BenchmarkRunDuration;
                    dr["Error"] = Vis.Message;
                    result.Rows.Add(dr);
                }

            }
            return result;
        }

        public ICollectionView Notify
        {
            get
            {
                // Built once and cached in notify; setting notify to null forces a rebuild from
                // TreeModelData on the next read.
                if (notify == null)
                {
                    var notificatons = TreeModelData.Instance.GetNotificaitons(TestPlan);

                    ObservableCollection<Notification> notificationCollection = new ObservableCollection<Notification>();
                    foreach (NotifyModel model in notificatons)
                    {
                        Notification notification = new Notification();

                        // Only an exact "Y" counts as subscribed. Any other value, including null,
                        // makes the entry Unsubscribed.
                        if (model.EMAIL_SUBSCRIPTION == "Y")
                        {
                            notificationCollection.Add(new Notification(model.NAME, model.EMAIL_ADDRESS, Notification.NotificationType.Subscribed, model.ID, TestPlan));
                        }
                        else
                        {
                            notificationCollection.Add(new Notification(model.NAME, model.EMAIL_ADDRESS, Notification.NotificationType.Unsubscribed, model.ID, TestPlan));
                        }

                    }

                    // Wrapped in a QueryableCollectionView so the bound grid can sort and filter.
                    // Items read from the view may be wrapper objects, which SaveNotify unwraps.
                    notify = new QueryableCollectionView(notificationCollection);
                }
                return notify;
            }
            set { notify = value; }
        }

        public DelegateCommand SaveNotifyCommand
        {
            get
            {
                // Created on first use and then reused, so bindings always get the same command
                // instance.
                if (_saveNotifyCommand == null)
                {
                    _saveNotifyCommand = new DelegateCommand(SaveNotify);
                }
                return _saveNotifyCommand;
            }
        }

        public DelegateCommand<object> OpenRunSettingsCommand
        {
            get
            {
                // Created lazily on first access, like SaveNotifyCommand.
                if (_OpenRunSettingsCommand == null)
                {
                    _OpenRunSettingsCommand = new DelegateCommand<object>(OpenRunSettingsAction);
                }
                return _OpenRunSettingsCommand;
            }
        }

        private void OpenRunSettingsAction(object obj)
        {
            try
            {

                Telerik.Windows.Controls.RadWindow screenWin = new Telerik.Windows.Controls.RadWindow();
                // The settings view uses this same view model as its DataContext, so values edited
                // in the dialog are read and written on this instance.
                screenWin.Content = new RunConfigView() { DataContext = this };
                screenWin.Height = 600;
                screenWin.Width = 750;
                screenWin.ResizeMode = System.Windows.ResizeMode.CanResizeWithGrip;
                screenWin.Header = "Run Settings";
                screenWin.Owner = Application.Current.MainWindow;
                screenWin.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                // ShowDialog blocks until the window is closed.
                screenWin.ShowDialog();
                screenWin.Closed += (s, f) =>
                {
                };
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Writes comparison results to per-user files in the Rundata folder, but only when the
        /// current settings use random load. The file names join machine, domain and user names, so
        /// each login on each machine gets its own files.
        /// </summary>
        public async void SaveScreenOneAction_normal()
        {

            BusyModel.SetBusyIndicator(true, "Saving...");
            try
            {
                PBISettings psettings = Settings.GetSettings();
                var parityDataBaseFile = FilePathResolver.Instance.GetPath(FolderType.Rundata.ToString(), "PowerBIComparisonResult_" + Environment.MachineName + Environment.UserDomainName + Environment.UserName + ".result");

                var dataBaseFile = FilePathResolver.Instance.GetPath(FolderType.Rundata.ToString(), "PowerBIComparisonResult_" + Environment.MachineName + Environment.UserDomainName + Environment.UserName + ".json");


                //Stress Save
                if (psettings.UseRandomload)
                {
                    // A local collection of a different type from the resultsCollection field set
                    // in RunInit, so that field is not touched here.
                    PBICompareResultCollection resultsCollection = new PBICompareResultCollection();

                    // Walks the children of every model in the static WSModelCollection. Each
                    // child visual is passed to Db_Helper_inner together with the .json path and
                    // the collection being filled.
                    foreach (var visual in PBITestCaseBaseRunModel.WSModelCollection.SelectMany(s => s.Children))
                    {
                        Db_Helper_inner(visual, dataBaseFile, resultsCollection, false);
                    }

                    // The .result file is written only when at least one comparison was collected,
                    // so an empty run leaves an existing file as it is.
                    if (resultsCollection.Count > 0)
                    {
                        resultsCollection.Serialize(parityDataBaseFile);
                    }

                }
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

        public async void SaveNotify()
        {

            BusyModel.SetBusyIndicator(true, "Saving Email Notifications...");
            try
            {
                // The server saves through TreeModelData with the licensed name from Settings; a
                // client saves through TestRepositoryHandler instead.
                if (Selvivik.Common.GlobalSharedData.Instance.IsServer)
                {
                    // Each item in the view is unwrapped to its underlying Notification before
                    // saving.
                    TreeModelData.Instance.UpdateNotificationSchedule(TestPlan.Id, Notify.Cast<Notification>().Select(c => (Notification)c.WrappedObjectFromBinding).ToList(), Settings.name_with_license);
                }
                else
                {
                    TestRepositoryHandler.Instance.UpdateNotificationSchedule(TestPlan, Notify.Cast<Notification>().Select(c => (Notification)c.WrappedObjectFromBinding).ToList());
                }

                Logger4Net.Write(LogLevel.Info, string.Format("[report] {0} - Saved Email Notification Settings.", TestPlan.Name));

            }
            catch (Exception ex)
            {
                Logger4Net.Write(LogLevel.Error, Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV045").ToString());
                Logger4Net.WriteException(ex);
                // The inner exception is logged separately, because it often holds the real cause
                // of a failed repository call.
                if (ex.InnerException != null)
                    Logger4Net.WriteException(ex.InnerException);
            }
            finally
            {
                BusyModel.SetBusyIndicator(false);
            }
        }

        private async Task SaveTestPlanData()
        {
            // IsSaved is cleared first, so an early return or an exception leaves the step marked
            // as not saved.
            CurrentStep.IsSaved = false;


            // Nothing is saved without a test plan, or when running as the server.
            if (TestPlan == null || Selvivik.Common.GlobalSharedData.Instance.IsServer)
                return;

            BusyModel.ChangeMessage("Validating test plan data.. Please wait...");

            // The settings object goes into the step parameters, and its string form goes onto the
            // plan, which is the form that is persisted.
            CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, Settings);
            TestPlan.Settings = Settings.ToString();

            Logger4Net.Write(LogLevel.Info, "Saving test plan Data.");
            BusyModel.ChangeMessage("Saving test plan data.. Please wait...");
            TestPlanActionDetails testactiondetail = new TestPlanActionDetails() { TPAction = TestPlanAction.None, TestPlan = TestPlan };
            // Looks for the plan in the tree by TestPlanId, then for a child with the same Id. If
            // no child is found, the plan is new and gets inserted; otherwise the existing row is
            // updated.
            TestPlan planfromcollection = TreeModelData.Instance.TestPlanCollection.Where(p => p.TestPlanId == TestPlan.TestPlanId).FirstOrDefault();
            TestPlan testplanfromcoll = planfromcollection.Children.Where(s => s.Id == TestPlan.Id).FirstOrDefault();
            if (testplanfromcoll == null)
            {
                testactiondetail.TPAction = TestPlanAction.Save;
                EventsHandler.RaiseOnSave(TestPlan, new CommonEventArgs() { Data = testactiondetail });
                TestPlanManager.SaveToDataBase(TestPlan);
            }
            else
            {
                testactiondetail.TPAction = TestPlanAction.Run;
                EventsHandler.RaiseOnSave(TestPlan, new CommonEventArgs() { Data = testactiondetail });
                TestPlanManager.UpdateToDatabase(TestPlan);
            }
            CurrentStep.IsSaved = true;
            BusyModel.ChangeMessage("Saved test plan data..");

            // Reloads Settings from the saved string so the in-memory settings match what was
            // persisted.
            Settings.LoadSettings(TestPlan.Settings.ToString());
            CurrentStep.Parameters.SetParameterValue(ConstantNames.TestPlan, TestPlan);
            // A second save event with empty arguments follows the one raised before the database
            // call.
            EventsHandler.RaiseOnSave(TestPlan, new CommonEventArgs() { });
        }

        /// <summary>
        /// Rolls the children's final statuses up into the workspace's status.
        /// </summary>
        public void TaskStatus_Finalize(PBITestCaseBaseRunModel workspace)
        {
            ArchitectedInterfaces.RunStatus status = ArchitectedInterfaces.RunStatus.Passed;
            int completedCount = workspace.Children.Where(t => t.final_runStatus == ArchitectedInterfaces.RunStatus.Passed || t.final_runStatus == ArchitectedInterfaces.RunStatus.Completed).Count();
            if (workspace.Children.Count() == completedCount)
            {
                workspace.final_runStatus = ArchitectedInterfaces.RunStatus.Completed;
            }
            else
            {
                // Used only when some child is neither Passed nor Completed. Precedence: any
                // Failed gives Failed; otherwise any Warning gives Warning; otherwise any
                // NetworkFailed gives NetworkFailed. For example, children {Warning, Failed} give
                // Failed, and {NetworkFailed, Passed} give NetworkFailed.
                int warningCount = workspace.Children.Where(t => t.final_runStatus == ArchitectedInterfaces.RunStatus.Warning).Count();
                int failedCount = workspace.Children.Where(t => t.final_runStatus == ArchitectedInterfaces.RunStatus.Failed).Count();
                int networkFailedCount = workspace.Children.Where(t => t.final_runStatus == ArchitectedInterfaces.RunStatus.NetworkFailed).Count();

                if (failedCount > 0)
                {
                    status = ArchitectedInterfaces.RunStatus.Failed;
                }
                else if (warningCount > 0 && failedCount == 0)
                {
                    status = ArchitectedInterfaces.RunStatus.Warning;
                }
                else if (warningCount == 0 && failedCount == 0 && networkFailedCount > 0)
                {
                    // If the children hold none of these three statuses, the status keeps its
                    // initial Passed value.
                    status = ArchitectedInterfaces.RunStatus.NetworkFailed;
                }
            }
            workspace.final_runStatus = status;
        }

        private void EventsHandler_OnStopTestRun(object sender, CommonEventArgs e)
        {
            try
            {
                // The event goes to every subscriber. A run stops only when the plan Id matches
                // and the selected tab shows a plan with this plan's name. A cast failure or other
                // exception is only logged.
                TestPlan plan = (TestPlan)e.Plan;
                TabModel selectedTab = TreeModelData.Instance.TabsData.Where(r => r.IsSelected).FirstOrDefault();
                if (plan.Id == TestPlan.Id && selectedTab != null && selectedTab.TestPlan.Name == TestPlan.Name)
                {
                    StopAction();
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private void StopAction()
        {
            // Cancels the token that RunInit created. If no run has started yet, the token is null
            // and this step is skipped.
            if (Task_Canceller != null)
            {
                Task_Canceller.Cancel();
            }
            // Shows the Stopping indicator and busy cursor, and turns Stop off and Run on. This
            // method does not clear the indicator.
            BusyModel.SetBusyIndicator(true, "Stopping ...");
            EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = TestPlan, IsBusy = true });
            IsStopEnable = false;
            IsRunEnable = true;
        }
    }


}
