/*
 * Starts a stress run of the selected Power BI test cases on a background task. It builds a list
 * of simulated users and spaces out their starts across the configured ramp-up time. Each user
 * gets its own cloned copy of the model and a unique browser key, and runs as its own task. Once
 * all tasks finish, or anything fails, it saves results, restores the UI flags and raises the
 * report event. The finally block then clears the browser pools for every key that was handed out.
 */
using Selvivik.CommonControls;
using Selvivik.CommonControls.Helper;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Controls.HeadlessBrowser.Pooling;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.Utilities;
using Microsoft.Practices.Prism.Commands;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq.Expressions;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Threading.Tasks;
using System.Threading;
using System.Timers;
using System.Windows.Input;
using System.Xml.Serialization;
using Telerik.Windows.Controls.ChartView;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.TreeView;
using Telerik.Windows.Controls;
using Selvivik.TestPlans.PowerBIRTP.View;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    public partial class RunViewmodel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// Returns at once. The run itself happens on a thread-pool task, so callers must not
        /// expect results to be saved when this returns. The run id is stamped on the root model
        /// and on every model found under it before that task starts.
        /// </summary>
        public void Setrun(int TP_Run_Id, bool stopped)
        {
            this.RunModelCollection[0].TestplanRunId = TP_Run_Id;
            this.RunModelCollection[0].Children.FindItem(p => p.Children).ToList().ForEach(p => { p.TestplanRunId = TP_Run_Id; });
            Task.Run(() =>
            {
                List<User> users;
                List<User> temp_users;
                List<int> temp_tc_ids;
                // Taken once and shared with every user task and with both SaveRunDatas calls, so
                // all of them see the same selection.
                List<PBITestCaseBaseRunModel> selectedModels = this.RunModelCollection[0].Children.FindItem(p => p.Children).Where(IsSelectedRunModel).ToList();
                try
                {
                    try
                    {
                        this.SaveStressData();
                        ConfigurationHelper.SetCultureSettings();
                        resultsCollection = new PBITestRunResultCollection();
                        usersRunning = 0;
                        var runId = 1;
                        // The run id is fixed at 1, so only users whose RunId is 1 take part. The
                        // zeroed response-count entry goes into a static collection.
                        Selvivik.CommonControls.Model.PowerBI.PBITestCaseBaseRunModel.PBIRun_Details.Response_Counts.Add(new RunResponseCount { Run_Id = runId, ResponseCount = 0, ResponseCount_Pre = 0 });

                        try
                        {
                            // Distinct ids of the Power BI models in the tree. Their count decides
                            // between one record per user and spreading the users across test
                            // cases.
                            temp_tc_ids = (this.RunModelCollection[0].Children.FindItem(p => p.Children).ToList().Where(r => r.ModelType == BIModelType.PowerBIBIModel).ToList().Select(r => r.Model.BIModel.Id)).Distinct().ToList();
                            // Dedupes by UserId and keeps the first record of each. With 3 users
                            // having 2 records each, this yields 3 users.
                            if (Settings.UsersWithPassword) // Get only users having passwords
                                users = Settings.UserList.Where(u => u.RunId == runId).GroupBy(x => x.UserId).Select(x => x.First()).ToList();
                            else
                            {
                                if (temp_tc_ids.Count == 1) // Get only users not having passwords
                                    users = Settings.UserList.Where(u => u.RunId == runId).GroupBy(x => x.UserId).Select(x => x.First()).ToList();
                                else // Get Combination of Users if mutliple tests are present for a particular run
                                {
                                    // Groups the records by UserId. Each group re-queries the full
                                    // list for its own records.
                                    var queryResult = Settings.UserList.Where(u => u.RunId == runId).GroupBy(x => x.UserId).ToList()
                                         .Select(g => new { g.Key, Items = Settings.UserList.Where(u => u.RunId == runId && u.UserId == g.Key).ToList() });
                                    temp_users = new List<User>();
                                    users = new List<User>();
                                    int temp_no_users = 0;
                                    // temp_no_users ends as the number of distinct users.
                                    // temp_users keeps only the first record seen for each TcId
                                    // across all groups.
                                    foreach (var item in queryResult)
                                    {
                                        temp_no_users++;
                                        foreach (var s in item.Items.ToList().Distinct().ToList())
                                        {
                                            if (temp_users.Where(u => u.TcId == s.TcId).Count() == 0)
                                                temp_users.Add(s);
                                        }

                                    }
                                    // Fills users by cycling through temp_users until it reaches
                                    // temp_no_users. For example, 3 users and test cases A and B
                                    // give A, B, A. The same record can be added more than once,
                                    // and a test case only some users have may still appear.
                                    while (users.Count < temp_no_users)
                                    {
                                        foreach (var x in temp_users)
                                        {
                                            if (users.Count >= temp_no_users)
                                            {
                                                break;
                                            }
                                            users.Add(x);
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {
                            // Any failure while building the combination falls back to one record
                            // per user.
                            users = Settings.UserList.Where(u => u.RunId == runId).GroupBy(x => x.UserId).Select(x => x.First()).ToList();
                        }

                        // Returning here still runs the finally block. The stopped-save and
                        // notification code after it is skipped.
                        if (users.Count <= 0)
                            return;

                        // Integer division, with a floor of 1 second per user. For example, 60 s
                        // over 4 users gives 15 s. 3 s over 10 users gives 0, which is raised to
                        // 1.
                        int rampUpTime = Settings.RampUpTime / users.Count;
                        if (rampUpTime <= 0)
                            rampUpTime = 1;
                        for (int i = 0; i < users.Count; i++)
                        {
                            users[i].UserRampupTime = rampUpTime;
                        }

                        var tasks = new List<Task>();

                        usersRunning = 0;

                        // Create the Queue Keys
                        for (int i = 0; i < users.Count; i++)
                        {
                            // One key per user is queued before any task starts. The index plus a
                            // new GUID keeps each key unique for this run.
                            var guid = Guid.NewGuid();
                            _availableKeys.Enqueue($"{i}_{guid}");
                        }

                        for (int j = 0; j < users.Count; j++)
                        {
                            // Cancellation stops only the launching of new users. Tasks already
                            // started are still awaited.
                            if (VerifyCancellationToken())
                                break;

                            var currentUser = users[j];
                            Logger4Net.Write(LogLevel.Debug, String.Format("UserId: {0} - User RamupTime: {1} - ThreadId: {2} - CurrentTime: {3} - RunId: {4} ", currentUser.UserId, currentUser.UserRampupTime, Thread.CurrentThread.ManagedThreadId, DateTime.Now, runId));
                            // The delay is applied before every launch, including the first. Users
                            // therefore start at rampUpTime, 2×rampUpTime and so on.
                            System.Threading.Thread.Sleep((int)(Math.Ceiling(currentUser.UserRampupTime)) * 1000);
                            Logger4Net.Write(LogLevel.Debug, String.Format("UserId: {0} - User RamupTime: {1} - ThreadId: {2} - CurrentTime: {3} - RunId: {4} ", currentUser.UserId, currentUser.UserRampupTime, Thread.CurrentThread.ManagedThreadId, DateTime.Now, runId));

                            // A user whose TcId matches no selected model keeps the cloned user's
                            // existing bimodel.
                            var curr_model = selectedModels.Where(m => m.Test_CaseId == currentUser.TcId).FirstOrDefault();
                            // The user and the model are cloned, so concurrent tasks never share
                            // or mutate the same instances.
                            User user = currentUser.Clone();
                            if (curr_model != null)
                            {
                                BIModel bimodel = (BIModel)curr_model.Model.BIModel.Clone();
                                user.bimodel = bimodel;
                            }
                            var key = string.Empty;
                            // Keys taken here are recorded in _inUseKeys so the finally block can
                            // clear their browser pools.
                            _availableKeys.TryDequeue(out key);

                            // Listing all the keys in use
                            _inUseKeys.Add(key);

                            var action = GetUserRunAction();
                            var data = new RequiredData
                            {
                                CurrentUser = user,
                                RunId = runId,
                                Browser_Key = key,
                                PBIModels = selectedModels,
                                Total_UsersCount = users.Count,
                                UserNumber = j + 1
                            };

                            currentUser.Required_Data = data;
                            // StartNew with an action that itself returns a task yields a nested
                            // task. Unwrap makes t complete only when the user's inner work
                            // finishes.
                            var t = Task.Factory.StartNew(action, data, Task_Canceller.Token).Unwrap();
                            tasks.Add(t);

                            // The refresh timer handler is invoked once, right after the first
                            // user starts.
                            if (j == 0 && runId == 1)
                            {
                                OnRefreshTimer(this, null);
                            }
                        }

                        // Throws AggregateException if any task faulted or was cancelled. The
                        // outer catch then performs the same UI reset without saving run data.
                        Task.WaitAll(tasks.ToArray());

                        //Working indicator
                        Is_BusyModel.SetBusyIndicator(true, "Loading ...");

                        int waitTime = 0;
                        // A missing or unparsable setting leaves waitTime at 0, so there is no
                        // extra delay before saving.
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["StressAfterRunWaitTime"], out waitTime);
                        Thread.Sleep(waitTime * 1000);

                        // Saves on the normal path. The stopped flag triggers a second save after
                        // the finally block.
                        this.SaveRunDatas(selectedModels, TP_Run_Id);

                        Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, "[report] Timer stopped");
                        this.OnPropertyChanged(() => this.RunModelCollection);
                        IsRunEnable = true;
                        var evtArgs = new ExplorerEventArgs { PlanId = this.TestPlan.Id, Name = this.CurrentStep.Text, Items = null, Operation = ExplorerOperation.Report, CanExecute = true };
                        Selvivik.Common.Events.EventsHandler.RaiseOnManageExplorerItems(this, evtArgs);

                        Selvivik.Data.TestPlansData.Instance.IsStressRunning = false;
                        IsStopEnable = false;
                        this.BusyModel.SetBusyIndicator(false);
                        Selvivik.Common.Events.EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan, new Selvivik.Common.Events.CommonEventArgs { Data = this.TestPlan, IsBusy = false });
                    }
                    catch (Exception ex)
                    {
                        Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                        // The failure path mirrors the success path's UI and event updates, so the
                        // view is left usable after an error.
                        this.timer.Stop();
                        Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Debug, "[report] Timer stopped");
                        this.OnPropertyChanged(() => this.RunModelCollection);
                        IsRunEnable = true;
                        var evtArgs = new ExplorerEventArgs { PlanId = this.TestPlan.Id, Name = this.CurrentStep.Text, Items = null, Operation = ExplorerOperation.Report, CanExecute = true };
                        Selvivik.Common.Events.EventsHandler.RaiseOnManageExplorerItems(this, evtArgs);

                        Selvivik.Data.TestPlansData.Instance.IsStressRunning = false;
                        IsStopEnable = false;
                        this.BusyModel.SetBusyIndicator(false);
                        Selvivik.Common.Events.EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan, new Selvivik.Common.Events.CommonEventArgs { Data = this.TestPlan, IsBusy = false });
                    }
                }
                finally
                {
                    // Dispatched to the UI thread because the tree's models are bound to the view.
                    // The run id is stamped again after the run.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        this.RunModelCollection[0].Children.FindItem(p => p.Children).ToList().ForEach(p => { p.TestplanRunId = TP_Run_Id; });
                    });

                    // Every key that was handed out is cleared, whether the run succeeded or
                    // failed. The pool used depends on the selected browser.
                    foreach (var key in _inUseKeys)
                    {
                        try
                        {
                            if (this.BIModel.SelectedBrowser == Selvivik.Common.Browser.EdgeHeadless)
                            {
                                BrowserObjectPoolManager.Instance.ClearPool(key);
                            }

                            else
                            {
                                SeleniumDriverPoolManager.Instance.ClearPool(key);
                            }
                        }
                        catch (Exception e)
                        {
                            // Errors are logged per key, so one failing pool clear does not stop
                            // the remaining keys from being cleared.
                            Logger4Net.WriteException(e);
                        }

                    }
                }

                // Reached after both the success path and the exception path, but not after the
                // early return for zero users.
                if (stopped == true)
                {
                    this.SaveRunDatas(selectedModels, TP_Run_Id);
                }

                // The email notification is sent from the background task. The busy indicator is
                // cleared again afterwards.
                if (Settings.NotifyEmail)
                {
                    this.CreateAndSendNotificationDataStress(this.RunData, TP_Run_Id);
                    this.BusyModel.SetBusyIndicator(false);
                }
            });

        }
    }
}
