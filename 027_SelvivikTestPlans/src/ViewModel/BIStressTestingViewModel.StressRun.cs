/*
 * Runs a stress test plan over a configured number of runs: for each run it picks a list of users,
 * runs the selected models in parallel, logs the users off and pauses before the next run. Results
 * gather in resultsCollection, which is replaced at the start of each call, and placeholder
 * entries flagged as missing are added for models that have no entry for the run. After the loop
 * the run data is saved and, if the settings ask for it, a notification is sent. On any exit the
 * UI state is reset through the application dispatcher, and a cancelled run still has its data
 * saved afterwards.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Stress;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIStressTestingViewModel : SchedulerViewModelBase
    {
        private void RunStressTest(List<StressModel> selectedModels)
        {
            // Set only on cancellation, so that run data is still saved after the finally block
            // has reset the UI.
            bool stopped = false;
            // Declared outside the try block so the abort handlers can log off the users of the
            // run that was in progress.
            List<User> users = null;
            List<User> temp_users;
            List<int> temp_tc_ids;
            try
            {
                ConfigurationHelper.SetCultureSettings();
                SaveStressData();
                this.resultsCollection = new StressRunResultCollection();
                for (int i = 0; i < Settings.TotalRuns; i++)
                {
                    // Cancellation is checked once, at the top of each run; breaking out here
                    // still saves run data and sends the notification.
                    if (VerifyCancellationToken())
                    {
                        break;
                    }
                    usersRunning = 0;
                    // runId is 1-based and i is 0-based. runId matches User.RunId and the
                    // Response_Counts entries, while i is cast to eRun as the run index.
                    var runId = i + 1;
                    Logger4Net.Write(LogLevel.Info, string.Format("Stress run started for test plan : {0} and Run-Id :{1}", TestPlan.Name, runId));
                    // Adds one zeroed response-count entry per run before any test case runs.
                    StressModel.StressRun_Details.Response_Counts.Add(new RunResponseCount() { Run_Id = runId, ResponseCount = 0, ResponseCount_Pre = 0 });
                    try
                    {
                        // The number of distinct BIModel ids chooses the user selection: with one
                        // id, or with a users-only setting, each user id is taken once.
                        temp_tc_ids = selectedModels.Select(r => r.BIModel.Id).Distinct().ToList();
                        if (Settings.UsersOnly || Settings.UsersWithPassword)
                        {
                            // Keeps the first entry in list order for each user id in this run.
                            users = Settings.UserList.Where(x => x.RunId == runId).GroupBy(x => x.UserId).Select(x => x.First()).ToList();
                        }
                        else if (temp_tc_ids.Count == 1)
                        {
                            users = Settings.UserList.Where(x => x.RunId == runId).GroupBy(x => x.UserId).Select(x => x.First()).ToList();
                        }
                        else
                        {
                            // Each group's Items query the full user list again for entries with
                            // this run and user id.
                            var group_user_list = Settings.UserList.Where(u => u.RunId == runId).GroupBy(u => u.UserId).Select(g => new
                            {
                                Key = g.Key,
                                Items = Settings.UserList.Where(u => u.RunId == runId && u.UserId == g.Key).ToList(),
                            });
                            // temp_users keeps the first entry seen for each distinct TcId across
                            // all users. users is then filled by cycling through temp_users until
                            // it holds one entry per distinct user id. For example, 3 user ids
                            // whose entries cover TcIds A and B give users = [A, B, A].
                            temp_users = new List<User>();
                            users = new List<User>();
                            int users_count = 0;
                            foreach (var g in group_user_list)
                            {
                                users_count += 1;
                                // Distinct relies on User's own equality.
                                foreach (var sr in g.Items.Distinct().ToList())
                                {
                                    if (temp_users.Where(s => s.TcId == sr.TcId).Count() == 0)
                                    {
                                        temp_users.Add(sr);
                                    }
                                }
                            }
                            while (users.Count < users_count)
                            {
                                foreach (var u in temp_users)
                                {
                                    if (users.Count >= users_count)
                                    {
                                        break;
                                    }
                                    users.Add(u);
                                }
                            }
                        }
                    }
                    catch
                    {
                        // Any failure while building the list falls back to one entry per user id
                        // for this run.
                        users = Settings.UserList.Where(u => u.RunId == runId).GroupBy(u => u.UserId).Select(x => x.First()).ToList();
                    }
                    foreach (var item in selectedModels)
                    {
                        // Adds a placeholder flagged IsMissingItem for each model that has no
                        // result with the same Id, runId and run index.
                        if (this.resultsCollection.Where(r => r.DashboardModel.Id == item.Id && r.RunId == runId && r.RunIndex == (eRun)i).FirstOrDefault() == null)
                        {
                            this.resultsCollection.Add(new StressRunResult
                            {
                                TcId = item.Id,
                                RunId = runId,
                                DashboardModel = item,
                                RunIndex = (eRun)i,
                                IsMissingItem = true
                            });
                        }
                    }
                    Is_BusyModel.SetBusyIndicator(true, "Started Running test cases ...");
                    // The check after this call uses the same match on Id, runId and run index.
                    RunParallel(selectedModels, users, runId);
                    foreach (var item in selectedModels)
                    {
                        if (this.resultsCollection.Where(r => r.DashboardModel.Id == item.Id && r.RunId == runId && r.RunIndex == (eRun)i).FirstOrDefault() == null)
                        {
                            this.resultsCollection.Add(new StressRunResult
                            {
                                TcId = item.Id,
                                RunId = runId,
                                DashboardModel = item,
                                RunIndex = (eRun)i,
                                IsMissingItem = true
                            });
                        }
                    }
                    Is_BusyModel.SetBusyIndicator(true, "Logging off users...");
                    ParallelOptions parallelOptions = new ParallelOptions();
                    // At most five log-offs run at the same time.
                    parallelOptions.MaxDegreeOfParallelism = 5;
                    Parallel.ForEach(users, parallelOptions, (user) =>
                    {
                        // Users without Required_Data are skipped. Here the log-off gets the
                        // current user's bimodel, while the abort handlers pass the cookie
                        // container instead.
                        if (user.Required_Data != null)
                        {
                            var bimodel = user.Required_Data.StressModels.FirstOrDefault();
                            bimodel.LogOff(user.Required_Data.CurrentUser.bimodel);
                        }
                    });
                    Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                    int waitSeconds = 0;
                    // The value is read as seconds; if it cannot be parsed, TryParse leaves 0 and
                    // there is no pause. For example, "10" sleeps 10000 ms after every run, the
                    // last one included.
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["StressAfterRunWaitTime"], out waitSeconds);
                    Thread.Sleep(waitSeconds * 1000);
                }
                // Also reached after a break on cancellation, so partial runs are saved.
                SaveRunData(selectedModels);
                if (Settings.NotifyEmail)
                {
                    CreateAndSendNotificationData(RunData, StressModel.StressRun_Details.TestPlanRunId);
                }
                Is_BusyModel.SetBusyIndicator(false);
            }
            catch (OperationCanceledException ex)
            {
                Logger4Net.Write(LogLevel.Error, string.Format("{0} Test Plan Execution Aborted", TestPlan.Name));
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, ex.StackTrace);
                // users is still null if cancellation came before any user list was built.
                if (users != null)
                {
                    foreach (var user in users)
                    {
                        if (user.Required_Data != null)
                        {
                            var bimodel = user.Required_Data.StressModels.FirstOrDefault();
                            bimodel.LogOff(user.Required_Data.Cookie_Data.Container);
                        }
                    }
                }               
                stopped =  true;
            }
            catch (AggregateException ae)
            {
                // Logs users off the same way as on cancellation, but does not set stopped, so
                // SaveRunData is not called on this path.
                if (users != null)
                {
                    foreach (var user in users)
                    {
                        if (user.Required_Data != null)
                        {
                            var bimodel = user.Required_Data.StressModels.FirstOrDefault();
                            bimodel.LogOff(user.Required_Data.Cookie_Data.Container);
                        }
                    }
                }               
                Logger4Net.Write(LogLevel.Info, string.Format("{0} Test Plan Execution Aborted", TestPlan.Name));
                Logger4Net.WriteException(ae);
                Logger4Net.Write(LogLevel.Error, ae.StackTrace);
            }
            catch (Exception ex)
            {                
                // Other exceptions are only logged; users are not logged off here.
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, ex.StackTrace);
            }
            finally
            {                
                // Runs on every exit path and restores the run and stop buttons, the busy
                // indicator, the download visibility and the shared running flag.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    StopTimer();
                    IsStopEnable = false;
                    IsRunEnable = true;
                    dataSaving = false;
                    Is_BusyModel.SetBusyIndicator(false);
                    this.DownloadVisibility = Visibility.Visible;
                    TestPlansData.Instance.IsStressRunning = false;
                });                
            }
            if (stopped)
            {
                // Saves on the cancellation path only after the UI has been reset in the finally
                // block.
                SaveRunData(selectedModels);
            }
        }
    }
}
