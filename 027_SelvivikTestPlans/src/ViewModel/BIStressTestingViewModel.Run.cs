using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Stress;
using Selvivik.Entities;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIStressTestingViewModel : Selvivik.Lib.SchedulerViewModelBase
    {
        /// <summary>
        /// Starts a stress run of the selected dashboards (RunThread).
        /// </summary>
        public DelegateCommand RunCommand
        {
            get
            {
                if (_runCommand == null)
                {
                    _runCommand = new DelegateCommand(async () => await RunThread());
                }
                return _runCommand;
            }
        }

        /// <summary>
        /// Stops the run going on; the stop is sent as an event, so the plan whose tab is selected
        /// stops (EventsHandler_OnStopTestRun).
        /// </summary>
        public DelegateCommand StopCommand
        {
            get
            {
                if (_stopCommand == null)
                {
                    _stopCommand = new DelegateCommand(() => EventsHandler.RaiseOnStopTestRun(TestPlan, new CommonEventArgs { Plan = TestPlan }));
                }
                return _stopCommand;
            }
        }

        /// <summary>
        /// Add, Search and Import of dashboards: each is sent as an event for this plan, which the
        /// plan's handlers act on (EventsHandler_OnAddTestCase, _OnSearchTestCase, _OnImportTestCase).
        /// </summary>
        public Selvivik.Common.Command.DelegateCommand<object> AddDashboardPagesCommand
        {
            get
            {
                if (_addDashboardPagesCommand == null)
                {
                    _addDashboardPagesCommand = new Selvivik.Common.Command.DelegateCommand<object>(o => EventsHandler.RaiseOnAddTestCase(TestPlan, new CommonEventArgs { Plan = TestPlan }));
                }
                return _addDashboardPagesCommand;
            }
        }

        public Selvivik.Common.Command.DelegateCommand<object> TableauSearchCommand
        {
            get
            {
                if (_TableauSearchCommand == null)
                {
                    _TableauSearchCommand = new Selvivik.Common.Command.DelegateCommand<object>(o => EventsHandler.RaiseOnSearchTestCase(TestPlan, new CommonEventArgs { Plan = TestPlan }));
                }
                return _TableauSearchCommand;
            }
        }

        public DelegateCommand ImportDashboardUrlsCommand
        {
            get
            {
                if (_importDashboardUrlsCommand == null)
                {
                    _importDashboardUrlsCommand = new DelegateCommand(() => EventsHandler.RaiseOnImportTestCase(TestPlan, new CommonEventArgs { Plan = TestPlan }));
                }
                return _importDashboardUrlsCommand;
            }
        }

        /// <summary>
        /// Reads the plan's runs and their status chart again (LoadRunHistoryAction).
        /// </summary>
        public DelegateCommand RefreshRunHistoryCommand
        {
            get
            {
                if (_refreshRunHistoryCommand == null)
                {
                    _refreshRunHistoryCommand = new DelegateCommand(() =>
                    {
                        try
                        {
                            LoadRunHistoryAction();
                        }
                        catch (Exception e)
                        {
                            Logger4Net.WriteException(e);
                        }
                    });
                }
                return _refreshRunHistoryCommand;
            }
        }

        /// <summary>
        /// Loads the charts and results of the run chosen in the run history.
        /// </summary>
        public Telerik.Windows.Controls.DelegateCommand SelectedRunHistoryChangeCommand
        {
            get
            {
                if (_selectedRunHistoryChangeCommand == null)
                {
                    _selectedRunHistoryChangeCommand = new Telerik.Windows.Controls.DelegateCommand(OnSelectedItemChanged);
                }
                return _selectedRunHistoryChangeCommand;
            }
        }

        /// <summary>
        /// The Run screen's dashboards: a saved plan's dashboards are read from the repository when
        /// none are loaded yet, so that they can be chosen for the run.
        /// </summary>
        public async void LoadRunDashboards()
        {
            if (TestPlan != null && TestPlan.Id > 0 && BIModel != null && StressDataCollection.Count == 0)
            {
                await LoadReportsCollection();
            }
        }

        /// <summary>
        /// The plan's dashboards (its stress data) stored before the run: new ones inserted,
        /// changed ones updated, so the run's results are kept under the dashboards as they run.
        /// </summary>
        private void SaveStressData()
        {
            SaveDashboards().Wait();
        }

        /// <summary>
        /// One run of the stress test. Every user of the run gets copies of its own of the
        /// dashboards it was dealt for this run (Settings.UserList), each with one value picked
        /// from every parameter list; the users start one after another, spread over the ramp-up
        /// time, and then work in parallel. Returns when every user has finished; a stop ends the
        /// starts and, once the started users have finished, ends the run with
        /// OperationCanceledException.
        /// </summary>
        private void RunParallel(List<StressModel> selectedModels, List<User> users, int runId)
        {
            if (users == null || users.Count == 0)
            {
                return;
            }
            DateTime runStartTime = DateTime.Now;
            var userData = new List<RequiredData>();
            for (int j = 0; j < users.Count; j++)
            {
                User currentUser = users[j];
                User user = currentUser.Clone();
                List<StressModel> pages = Settings.UserList.Where(u => u.RunId == runId && u.UserId == currentUser.UserId)
                    .Select(u => selectedModels.FirstOrDefault(m => m.Id == u.TcId)).Where(m => m != null).ToList();
                if (pages.Count == 0)
                {
                    // Every user visits at least one page, so it also has a model to sign off with.
                    pages.Add(selectedModels.FirstOrDefault(m => m.Id == currentUser.TcId) ?? selectedModels.First());
                }
                var copies = new List<StressModel>();
                foreach (StressModel page in pages)
                {
                    StressModel copy = ModelSerializer.Clone(page);
                    copy.BIModel = page.BIModel;
                    copy.Parameters = ProcessParameters(page);
                    copies.Add(copy);
                }
                user.bimodel = (BIModel)(pages[0].BIModel ?? BIModel).Clone();
                var data = new RequiredData
                {
                    CurrentUser = user,
                    RunId = runId,
                    impUser = user.impUser,
                    StressModels = copies,
                    UserNumber = j + 1,
                    Total_UsersCount = users.Count
                };
                // Set on the run's own entry, where the sign-off after the run reads it.
                currentUser.Required_Data = data;
                userData.Add(data);
            }

            // Integer division spreads the starts over the ramp-up time: 20 seconds for 5 users
            // starts one user every 4 seconds.
            int rampUpTime = Settings.RampUpTime / users.Count;
            var tasks = new List<Task>();
            for (int j = 0; j < userData.Count; j++)
            {
                if (VerifyCancellationToken())
                {
                    break;
                }
                if (j > 0 && rampUpTime > 0)
                {
                    // Waits the user's share of the ramp-up, or less when the run is stopped.
                    Task_Canceller.Token.WaitHandle.WaitOne(rampUpTime * 1000);
                    if (VerifyCancellationToken())
                    {
                        break;
                    }
                }
                RequiredData data = userData[j];
                tasks.Add(Task.Run(() => RunUser(data, runStartTime)));
            }
            Task.WaitAll(tasks.ToArray());
            Task_Canceller.Token.ThrowIfCancellationRequested();
        }

        /// <summary>
        /// One user's visit: on an OBIEE connection the user signs in first (its login time is
        /// recorded as the "Average Login Time" row), then its dashboards run one after another
        /// with a random think time of up to MaxThinkTime seconds between them; each execution is
        /// added to the run's results, whatever its status.
        /// </summary>
        private void RunUser(RequiredData data, DateTime runStartTime)
        {
            User user = data.CurrentUser;
            lock (this)
            {
                usersRunning++;
            }
            try
            {
                ConfigurationHelper.SetCultureSettings();
                StressModel first = data.StressModels.First();
                CookieContainer container = null;
                if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                {
                    StressRunResult loginResults = null;
                    if (user.bimodel.ModelVersion == BIModelVersion.Eleven_G)
                    {
                        container = GetUserCookie(first, user, user.impUser, user.bimodel, ref loginResults)?.Container;
                    }
                    else if (GetUserSession(first, user, user.impUser, user.bimodel, ref loginResults))
                    {
                        container = first.LoginCookies;
                    }
                }
                data.Cookie_Data.Container = container;

                var random = new Random(Guid.NewGuid().GetHashCode());
                for (int i = 0; i < data.StressModels.Count; i++)
                {
                    if (VerifyCancellationToken())
                    {
                        break;
                    }
                    if (i > 0 && Settings.MaxThinkTime > 0)
                    {
                        Task_Canceller.Token.WaitHandle.WaitOne(random.Next(Settings.MaxThinkTime + 1) * 1000);
                    }
                    StressModel page = data.StressModels[i];
                    var parameters = new StressRunParameters
                    {
                        UserName = user.impUser,
                        RunStartTime = runStartTime,
                        RunId = data.RunId,
                        TestPlanId = TestPlan.Id,
                        TestPlanRunId = StressModel.StressRun_Details.TestPlanRunId,
                        TestCaseId = page.Id,
                        BIModel = user.bimodel
                    };
                    page.Run(Settings, container, parameters, data.UserNumber, data.RunId);
                    lock (this)
                    {
                        resultsCollection.Add(new StressRunResult { TcId = page.Id, RunId = data.RunId, RunIndex = user.RunIndex, DashboardModel = page });
                    }
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            finally
            {
                lock (this)
                {
                    usersRunning--;
                }
            }
        }
    }
}
