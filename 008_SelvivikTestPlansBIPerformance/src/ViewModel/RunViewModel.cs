using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Performance;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Telerik.Windows.Controls;
using DBHelper = Selvivik.TestPlans.BIPerformance.Data.DBHelper;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;

namespace Selvivik.TestPlans.BIPerformance.ViewModel
{
    /// <summary>
    /// Run step of the performance plan: measures the plan's saved pages as their users and
    /// stores the run with one result a page.
    /// </summary>
    public class RunViewModel : SchedulerViewModelBase, IViewModel
    {
        private TestPlan _testPlan = new TestPlan();
        private BIModel _bIModel;
        private PerformanceSettings _settings = new PerformanceSettings();
        private PerformanceModelCollection _pages = new PerformanceModelCollection();
        private PerformanceRunModelCollection _runCollection = new PerformanceRunModelCollection();
        private DelegateCommand _runCommand;

        public TestPlan Test_Plan
        {
            get { return _testPlan; }
            set { _testPlan = value; OnPropertyChanged(() => Test_Plan); }
        }

        /// <summary>
        /// The plan's user, whose repository keeps the runs.
        /// </summary>
        public BIModel BIModel
        {
            get { return _bIModel; }
            set { _bIModel = value; OnPropertyChanged(() => BIModel); }
        }

        public PerformanceSettings Settings
        {
            get { return _settings; }
            set { _settings = value; OnPropertyChanged(() => Settings); }
        }

        /// <summary>
        /// The plan's pages as stored.
        /// </summary>
        public PerformanceModelCollection Pages
        {
            get { return _pages; }
            set { _pages = value; OnPropertyChanged(() => Pages); }
        }

        /// <summary>
        /// One result a page of the run going on or last run.
        /// </summary>
        public PerformanceRunModelCollection RunCollection
        {
            get { return _runCollection; }
            set { _runCollection = value; OnPropertyChanged(() => RunCollection); }
        }

        public DelegateCommand RunCommand
        {
            get
            {
                if (_runCommand == null)
                {
                    _runCommand = new DelegateCommand(RunAction);
                }
                return _runCommand;
            }
        }

        private ProgressBarItem _currentStep;

        /// <summary>
        /// Setting the step takes the plan from its parameters when it carries one.
        /// </summary>
        public ProgressBarItem CurrentStep
        {
            get { return _currentStep; }
            set
            {
                _currentStep = value;
                OnPropertyChanged(() => CurrentStep);
                if (value != null && value.Parameters != null)
                    Test_Plan = value.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
            }
        }

        public void OnViewModelLoaded()
        {
            LoadStep();
        }

        public void RefreshModelLoaded()
        {
            LoadStep();
        }

        public void DisposeViewModel()
        {
            base.Dispose();
        }

        /// <summary>
        /// Takes the plan's user and settings from the step and loads its saved pages.
        /// </summary>
        private async void LoadStep()
        {
            if (CurrentStep == null || CurrentStep.Parameters == null || Test_Plan == null)
                return;
            try
            {
                BIModel = CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser) as BIModel ?? Test_Plan.BIModel;
                object settings = CurrentStep.Parameters.GetParameterValue(ConstantNames.Settings);
                Settings.LoadSettings(settings != null ? settings.ToString() : Test_Plan.Settings);
                TestPlan plan = Test_Plan;
                BIModel user = BIModel;
                Pages = await Task.Run(() => DBHelper.LoadPages(plan, user));
                foreach (PerformanceModel page in Pages.Where(p => p.BIModel == null))
                    page.BIModel = user;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Runs the pages one after another. Without a licence key a desktop plan runs at most
        /// ten times.
        /// </summary>
        private async void RunAction()
        {
            if (Is_BusyModel.IsBusy)
            {
                ShowAlert("0xBIV273");
                return;
            }
            if (Test_Plan == null || BIModel == null)
                return;
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Running ...");
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
                if (!GlobalSharedData.Instance.IsServer && !TrialValidator.Instance.HasLicKey && DBHelper.GetTestPlanRunCount(Test_Plan, BIModel) >= 10)
                {
                    ShowAlert("0xBIV034");
                    return;
                }
                if (Pages.Count == 0)
                {
                    ShowAlert("0xBIV032");
                    return;
                }
                RunCollection = new PerformanceRunModelCollection(Pages.Select(p => new PerformanceRunModel()
                {
                    Model = p,
                    BIModel = p.BIModel ?? BIModel,
                    TestCaseId = p.TestCaseId,
                    RunStatus = EStatus.Running,
                    RunUser = (p.BIModel ?? BIModel).UserName
                }));
                await Task.Run(() => Run(RunCollection.ToList()));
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

        /// <summary>
        /// Records the run, measures each page and stores its result, then writes the run's totals.
        /// </summary>
        private async Task Run(List<PerformanceRunModel> runs)
        {
            int runId = DBHelper.CreateTestPlanRun(BIModel, Test_Plan, runs);
            Logger4Net.Write(LogLevel.Info, string.Format("{0} run {1} started with {2} pages.", Test_Plan.Name, runId, runs.Count));
            foreach (PerformanceRunModel run in runs)
            {
                run.TestplanRunId = runId;
                await Measure(run);
                DBHelper.SaveResultToRunHistory(run, BIModel, Test_Plan, Settings);
            }
            DBHelper.UpdateTestPlanRun(BIModel, Test_Plan, runs, runId);
        }

        /// <summary>
        /// Signs the page's user in through the client of its BI kind (the log-in time), then
        /// loads the page with that session (the run time). A page that loads within its SLA
        /// passes, a slower one warns; a sign-in or load that fails is an error with its cause.
        /// </summary>
        private async Task Measure(PerformanceRunModel run)
        {
            PerformanceModel page = run.Model;
            run.LoginstartTime = DateTime.Now;
            bool signedIn = false;
            try
            {
                signedIn = await CheckBISession(run.BIModel);
                if (!signedIn)
                    run.Message = "The user " + run.BIModel.UserName + " could not sign in to " + run.BIModel.Url + ".";
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                run.Message = ex.Message;
            }
            run.LoginEndTime = DateTime.Now;
            run.StartTime = DateTime.Now;
            if (signedIn)
            {
                try
                {
                    run.ResultData = await Cookie_Container.GetResponseDataAsync(PageUrl(page, run.BIModel), run.BIModel.Cookie ?? new CookieContainer(), Settings.TimeOut, run.BIModel, page.Model_type);
                    if (run.ResultData == null)
                        run.Message = "The page " + page.PageName + " could not be loaded.";
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                    run.Message = ex.Message;
                }
            }
            run.EndTime = DateTime.Now;
            if (run.ResultData == null)
                run.RunStatus = EStatus.Error;
            else
                run.RunStatus = run.RunDuration <= page.SLA_Time ? EStatus.Pass : EStatus.Warning;
            Logger4Net.Write(LogLevel.Info, string.Format("{0}: {1} in {2} s. {3}", page.PageName, run.RunStatus, run.RunDuration, run.Message));
        }

        /// <summary>
        /// The page's own address when its path is one, an OBIEE page's dashboard address (its path
        /// is its dashboard's), else the connection's with the path.
        /// </summary>
        private static string PageUrl(PerformanceModel page, BIModel user)
        {
            Uri uri;
            if (Uri.TryCreate(page.PagePath, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                return page.PagePath;
            if (user.BI_Type.softwareType == BISoftware.OBIEE)
                return user.Url.Split('?').FirstOrDefault() + "?Dashboard&PortalPath=" + Uri.EscapeDataString((page.PagePath ?? string.Empty).TrimEnd('/'))
                    + "&Page=" + Uri.EscapeDataString(page.PageName ?? string.Empty) + (string.IsNullOrEmpty(page.Parameters) ? string.Empty : "&" + page.Parameters);
            return user.Url.TrimEnd('/') + "/" + (page.PagePath ?? string.Empty).TrimStart('/');
        }

        /// <summary>
        /// The user's session through the client of its BI kind, as the page capture checks it
        /// (an OBIEE user's cookie made afterwards); kinds without one count as signed in.
        /// </summary>
        private async Task<bool> CheckBISession(BIModel user)
        {
            List<BIModel> users = new List<BIModel>() { user };
            switch (user.BI_Type.softwareType)
            {
                case BISoftware.OBIEE:
                    bool signedIn = await BIServiceContext.Instance.CheckBISession(users);
                    await Cookie_Container.CreateUsersCookie(users, Settings.TimeOut, false);
                    return signedIn;
                case BISoftware.BUSINESS_OBJECTS:
                    return await SAPBOServiceContext.Instance.CheckBISession(users);
                case BISoftware.COGNOS:
                    return await CognosServiceContext.Instance.CheckBISession(users);
                case BISoftware.TABLEAU:
                    return await TableauServiceContext.Instance.CheckBISession(users, false);
                case BISoftware.BI_PUBLISHER:
                    return await BIPublisherServiceContext.Instance.CheckBISession(users);
                case BISoftware.MICROSTRATEGY:
                    return await MicroStrategyServiceContext.Instance.CheckBISession(users);
            }
            return true;
        }

        private static void ShowAlert(string code)
        {
            if (GlobalSharedData.Instance.IsServer)
                return;
            ApplicationDispatcher.Instance.Dispatch(() => RadWindow.Alert(new DialogParameters()
            {
                Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage(code).ToString() },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            }));
            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage(code).ToString());
        }
    }
}
