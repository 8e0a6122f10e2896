/*
 * Runs a stress run as run 1 with per-user tasks. OnRunNow first builds the user list from
 * Settings.UserList and splits RampUpTime evenly across the users. It then takes the selected test
 * cases one after another, the one with the most users first. For each test case it starts one
 * task per user, staggered by that user's ramp-up, with its own browser key from _availableKeys,
 * and waits for all of them before moving on. Afterwards it waits a configured time, saves the run
 * data and restores the run controls, and the finally block resets the busy flags and clears the
 * browser pool of every key.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.Data;
using Newtonsoft.Json;
using Telerik.Windows.Controls;
using Selvivik.Controls.Browser;
using Selvivik.Common;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    using Task = System.Threading.Tasks.Task;

    /// <summary>
    /// View Model for StressRun
    /// </summary>
    public partial class RunViewmodel : SchedulerViewModelBase, IViewModel
    {
        public void OnRunNow()
        {
            try
            {
                RunViewmodel viewModel = this;
                // The stress data is saved before the run starts.
                this.SaveStressData();
                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                this.resultsCollection = new Selvivik.CommonControls.Model.PowerBI.PBITestRunResultCollection();
                int runId = 1;
                // Adds a zero entry for run 1 to Response_Counts, the list whose count
                // RefreshAggregateData plots as Response_Count.
                Selvivik.CommonControls.Model.PowerBI.PBITestCaseBaseRunModel.PBIRun_Details.Response_Counts.Add(new Selvivik.CommonControls.Model.PowerBI.RunResponseCount()
                {
                    Run_Id = runId,
                    ResponseCount = 0,
                    ResponseCount_Pre = 0
                });
                try
                {
                    //Get all the test case in the response
                    temp_tc_ids = this.RunModelCollection[0].Children
                        .FindItem(p => p.Children)
                        .Where(r => r.ModelType == BIModelType.LiveConnection)
                        .ToList()
                        .Select(r => r.Model.BIModel.Id)
                        .Distinct()
                        .ToList();
                    // With a password per user, or a single live connection, each user id of run 1
                    // is taken once, using its first entry.
                    if (this.Settings.UsersWithPassword)
                    {
                        users = Settings.UserList.Where(u => u.RunId == runId).GroupBy(x => x.UserId).Select(x => x.First()).ToList();
                    }
                    else if (temp_tc_ids.Count == 1)
                    {
                        users = Settings.UserList.Where(u => u.RunId == runId).GroupBy(x => x.UserId).Select(x => x.First()).ToList();
                    }
                    else
                    {
                        // Otherwise users are grouped by user id. round_num counts the groups, and
                        // temp_users keeps the first entry seen for each TcId across all groups.
                        var tcGroups = Settings.UserList.Where(u => u.RunId == runId).GroupBy(x => x.UserId);
                        var tctorecs = tcGroups.Select(g => new { TcValue = g.Key, Items = Settings.UserList.Where(u => u.RunId == runId && u.UserId == g.Key).ToList() });
                        temp_users = new List<Selvivik.CommonControls.Model.PowerBI.User>();
                        users = new List<Selvivik.CommonControls.Model.PowerBI.User>();

                        int round_num = 0;
                        foreach (var tcvalue in tctorecs)
                        {
                            round_num++;
                            foreach (var sr in tcvalue.Items.Distinct().ToList())
                            {
                                if (temp_users.Where(s => s.TcId == sr.TcId).Count() == 0)
                                {
                                    temp_users.Add(sr);
                                }
                            }
                        }

                        // Fills users by cycling through temp_users until it holds one entry per
                        // user id. For example, 5 ids and the entries A and B give A, B, A, B, A.
                        while (users.Count < round_num)
                        {
                            foreach (Selvivik.CommonControls.Model.PowerBI.User t in temp_users)
                            {
                                if (users.Count >= round_num)
                                {
                                    break;
                                }
                                users.Add(t);
                            }
                        }
                    }
                }
                catch
                {
                    // Any failure while building the list falls back to the first entry for each
                    // user id.
                    users = Settings.UserList.Where(u => u.RunId == runId).GroupBy(x => x.UserId).Select(x => x.First()).ToList();
                }
                // Returning here still runs the finally block, which resets the flags and clears
                // the browser pools, but skips the stop save and email below.
                if (this.users.Count <= 0)
                {
                    return;
                }
                // RampUpTime is split evenly using integer division. For example, 30 over 4 users
                // gives 7, while 3 over 4 gives 0, which is raised to 1.
                int ll_Sleeptime = Settings.RampUpTime / this.users.Count;
                if (ll_Sleeptime <= 0)
                {
                    ll_Sleeptime = 1;
                }

                for (int i = 0; i < users.Count; i++)
                {
                    this.users[i].UserRampupTime = ll_Sleeptime;
                }

                var tasklist = new List<Task>();
                this.usersRunning = 0;
                ConcurrentQueue<string> __availableKeysTemp = new ConcurrentQueue<string>();
                // Adds one key per user, made from the user's index and a new Guid, to the shared
                // key list that the finally block later clears.
                for (int i = 0; i < users.Count; i++)
                {
                    Guid guid = Guid.NewGuid();
                    _availableKeys.Enqueue(string.Format("{0}_{1}", i, guid.ToString()));
                }

                var max_users = selectedModels.Select(r => r.Model.NoOfUsers).Max();
                var total_users = selectedModels.Select(r => r.Model.NoOfUsers).Sum();
                // Test cases run one after another, starting with the one that has the most users.
                List<String> tc_ids = selectedModels.OrderByDescending(r => r.Model.NoOfUsers).Select(s => s.Test_CaseId).ToList();
                bool flag_login = true;
                foreach (string tc_id_t in tc_ids)
                {
                    if (VerifyCancellationToken()) break;
                    usersRunning = 0;
                    foreach (var key in _availableKeys)
                    {
                        __availableKeysTemp.Enqueue(key);
                    }
                    _inUseKeys.Clear();
                    // tc_id_t comes from selectedModels, so a matching model exists.
                    int no_of_user_in_tc = selectedModels.Where(s => s.Test_CaseId == tc_id_t).FirstOrDefault().Model.NoOfUsers;
                    // Starts the first NoOfUsers entries of users, in order, so users must hold at
                    // least that many.
                    for (int i = 0; i < no_of_user_in_tc; i++)
                    {
                        Selvivik.CommonControls.Model.PowerBI.User currentUser = users[i];
                        Logger4Net.Write(LogLevel.Debug, string.Format("UserId: {0} - User RamupTime: {1} - ThreadId: {2} - CurrentTime: {3} - RunId: {4} ", currentUser.UserId, currentUser.UserRampupTime, Thread.CurrentThread.ManagedThreadId, DateTime.Now, runId));

                        // Waits the user's ramp-up in whole seconds, rounded up, before the start.
                        // A ramp-up of 7 gives 7000 ms, so users start staggered.
                        int sleepDuration = (int)Math.Ceiling(currentUser.UserRampupTime) * 1000;
                        Thread.Sleep(sleepDuration);
                        Logger4Net.Write(LogLevel.Debug, string.Format("UserId: {0} - User RamupTime: {1} - ThreadId: {2} - CurrentTime: {3} - RunId: {4} ", currentUser.UserId, currentUser.UserRampupTime, Thread.CurrentThread.ManagedThreadId, DateTime.Now, runId));

                        // The model is matched by the user's TcId, and the user copy gets a cloned
                        // BIModel of it, so parallel users each hold their own BIModel object.
                        Selvivik.CommonControls.Model.PowerBI.PBITestCaseBaseRunModel temp_model = selectedModels.Where(m => m.Test_CaseId == currentUser.TcId).FirstOrDefault();
                        Selvivik.CommonControls.Model.PowerBI.User userCopy = currentUser.Clone();
                        if (temp_model != null)
                            userCopy.bimodel = (BIModel)temp_model.Model.BIModel.Clone();
                        String UUIDT = String.Empty;
                        // Takes the next browser key from the queue; if the queue is empty, UUIDT
                        // is set to null.
                        __availableKeysTemp.TryDequeue(out UUIDT);
                        _inUseKeys.Add(UUIDT);                        
                        Func<object, Task> action = GetUserRunActionDistributed();
                        Selvivik.CommonControls.Model.PowerBI.RequiredData currentUser_RequiredData = new Selvivik.CommonControls.Model.PowerBI.RequiredData
                        {
                            CurrentUser = userCopy,
                            RunId = runId,
                            TcId = tc_id_t,
                            Required_userlogin = flag_login,
                            Browser_Key = UUIDT,
                            PBIModels = selectedModels,
                            Total_UsersCount = users.Count,
                            UserNumber = i + 1
                        };
                        currentUser.Required_Data = currentUser_RequiredData;

                        // Unwrap turns StartNew's Task<Task> into the user's run task, so WaitAll
                        // waits for the run itself and not just for its start.
                        Task task = Task.Factory.StartNew(action, currentUser_RequiredData, Task_Canceller.Token).Unwrap();
                        tasklist.Add(task);
                        // The first user of run 1 triggers one immediate refresh instead of
                        // waiting for the timer.
                        if (i == 0 && runId == 1)
                        {
                            OnRefreshTimer(this, null);
                        }
                    }
                    // Blocks until every task started so far has finished before the next test
                    // case begins.
                    Task.WaitAll(tasklist.ToArray());
                }
                
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");

                int PollingInterval = 0;
                // StressAfterRunWaitTime is in seconds; a non-numeric value leaves 0, which means
                // no wait.
                Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["StressAfterRunWaitTime"], out PollingInterval);
                Thread.Sleep(PollingInterval * 1000);
                this.SaveRunDatas(selectedModels, TP_Run_Id);
                Logger4Net.Write(LogLevel.Debug, "[report] Timer stopped");
                OnPropertyChanged(() => this.RunModelCollection);

                this.IsRunEnable = true;

                // Tells the explorer that the current step can run again.
                var evt = new ExplorerEventArgs
                {
                    PlanId = this.TestPlan.Id,
                    Name = this.CurrentStep.Text,
                    Items = null,
                    Operation = ExplorerOperation.SetCanExecute,
                    CanExecute = true
                };
                Selvivik.Common.Events.EventsHandler.RaiseOnManageExplorerItems(viewModel, evt);

                TestPlansData.Instance.IsStressRunning = false;
                this.IsStopEnable = false;
                BusyModel.SetBusyIndicator(false);
                Selvivik.Common.Events.EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan, new CommonEventArgs { Data = this.TestPlan, IsBusy = false });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                // On failure the timer is stopped and then the same UI state as on success is
                // restored.
                timer.Stop();
                Logger4Net.Write(LogLevel.Debug, "[report] Timer stopped");
                OnPropertyChanged(() => this.RunModelCollection);

                this.IsRunEnable = true;

                var evt = new ExplorerEventArgs
                {
                    PlanId = this.TestPlan.Id,
                    Name = this.CurrentStep.Text,
                    Items = null,
                    Operation = ExplorerOperation.SetCanExecute,
                    CanExecute = true
                };
                Selvivik.Common.Events.EventsHandler.RaiseOnManageExplorerItems(this, evt);

                TestPlansData.Instance.IsStressRunning = false;
                this.IsStopEnable = false;
                BusyModel.SetBusyIndicator(false);
                Selvivik.Common.Events.EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan, new CommonEventArgs { Data = this.TestPlan, IsBusy = false });
            }
            finally
            {
                // The flags are reset on the UI thread through the dispatcher.
                Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    this.dataSaving = false;
                    this.BusyModel.SetBusyIndicator(false);
                    TestPlansData.Instance.IsStressRunning = false;
                });

                // Each key's browser pool is cleared, headless or Selenium depending on the
                // connection's browser. A failed clear is logged and the remaining keys are still
                // cleared.
                foreach (var key in this._availableKeys)
                {
                    try
                    {
                        if (this.BIModel.SelectedBrowser == Selvivik.Common.Browser.Headless)
                        {
                            Selvivik.Controls.HeadlessBrowser.Pooling.BrowserObjectPoolManager.Instance.ClearPool(key);
                        }
                        else 
                        {
                            Selvivik.Entities.SeleniumDriverPoolManager.Instance.ClearPool(key);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                }
            }

            // After a stop, the run data is saved once more.
            if (stopped)
            {
                this.SaveRunDatas(selectedModels, TP_Run_Id);
            }

            if (this.Settings.NotifyEmail)
            {
                this.CreateAndSendNotificationDataStress(this.RunData, TP_Run_Id);
                this.BusyModel.SetBusyIndicator(false);
            }
        }


    }
}
