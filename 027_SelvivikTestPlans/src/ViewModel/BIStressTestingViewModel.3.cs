/*
 * Private helpers for the stress-test view model, covering a whole run from setup to charting.
 * RunInit resets the shared run state (resultsCollection, charts, StressRun_Details) and gets a
 * run id, after CanProceedRun has approved the start. Per simulated user, GetUserSession or
 * GetUserCookie times a login and appends a login row to resultsCollection. ProcessParameters
 * builds each user's query string. The Save/Update methods write the result collection to the
 * database, ClearCookies logs cached sessions off, and GetBarChartModelCollection folds results
 * into one bar per run index.
 */
using Selvivik.CommonControls.Model.Stress;
using EStatus = Selvivik.CommonControls.Model.Stress.EStatus;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Telerik.Windows.Data;
using Selvivik.Common.Behaviors;
using Telerik.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIStressTestingViewModel : SchedulerViewModelBase
    {
        #region Private Methods

        /// <summary>
        /// Builds a query string in which each multi-valued parameter gets one randomly chosen
        /// value. For example, "a=1,2,3&amp;b=x" can return "a=2&amp;b=x": a gets one of its three
        /// values and b is kept. Tokens are split on "&amp;" and then "=", with empty entries
        /// removed, so "&amp;&amp;" or a leading "&amp;" adds no parameter.
        /// </summary>
        static string ProcessParameters(StressModel dashboard)
        {
            string parameters = dashboard.Parameters;
            ObservableCollection<Parameter_Collection_Values> parameterCollection = new ObservableCollection<Parameter_Collection_Values>();

            string[] mySplitter = new string[] { "&" };
            string[] mySplitter1 = new string[] { "=" };
            string[] mySplitter2 = new string[] { "," };

            var parameterToken = parameters.Split(mySplitter, StringSplitOptions.RemoveEmptyEntries);

            foreach (var parameter in parameterToken)
            {
                string[] kv = parameter.Split(mySplitter1, StringSplitOptions.RemoveEmptyEntries);
                var parameterObj = new Parameter_Collection_Values();
                parameterObj.model_id = dashboard.Id;

                if (kv.Length >= 1)
                {
                    parameterObj.Parameter_Name = kv[0];
                }

                if (kv.Length >= 2)
                {
                    parameterObj.Parameter_Value = kv[1];
                }
                parameterCollection.Add(parameterObj);
            }

            // Only values containing more than one comma-separated item are rewritten; single
            // values pass through unchanged.
            foreach (var parameter in parameterCollection)
            {
                var parameterDataSplit = parameter.Parameter_Value.Split(mySplitter2, StringSplitOptions.RemoveEmptyEntries);
                if (parameterDataSplit.Length > 1)
                {
                    try
                    {
                        Random rnd = new Random();
                        // Next's upper bound is exclusive, so i runs from 1 to Length and i - 1 is
                        // always a valid index.
                        int i = rnd.Next(1, parameterDataSplit.Length + 1);
                        parameter.Parameter_Value = parameterDataSplit[i - 1];
                    }
                    catch { parameter.Parameter_Value = parameterDataSplit[0]; }
                }
            }
            
            // Create parameter string for User
            string parameterString = string.Empty;
            // Each pair is appended with a trailing "&", which is stripped below; an empty
            // parameter string yields an empty result.
            foreach (var param in parameterCollection)
            {
                parameterString += param.Parameter_Name + "=" + param.Parameter_Value + "&";
            }
            parameterString = parameterString.Trim();

            if (parameterString.EndsWith("&"))
            {
                parameterString = parameterString.Substring(0, parameterString.Length - 1);
            }

            return parameterString;
        }

        /// <summary>
        /// Logs off every non-null cached cookie container through the given model. The dictionary
        /// itself is left unchanged, and a null model makes the call a no-op.
        /// </summary>
        static void ClearCookies(Dictionary<int, CookieContainerData> cookieCache, StressModel sModel)
        {
            if (sModel == null)
                return;

            foreach (var cModel in cookieCache)
            {
                if (cModel.Value != null)
                    sModel.LogOff(cModel.Value.Container);
            }
        }

        /// <summary>
        /// First updates the test plan run row with the whole collection. Then it upserts one
        /// history row per result: GetTestCaseRunId returning 0 means no row exists yet, so the
        /// result is inserted; otherwise the row with that id is updated.
        /// </summary>
        private void SaveRunToDatabase(StressRunResultCollection collection)
        {
            try
            {
                DBHelper.UpdateTestPlanRun(BIModel, TestPlan, collection, StressModel.StressRun_Details.TestPlanRunId);

                // Get the maximum degree of parallelism from configuration
                int maxDop = 0;
                // A missing or non-numeric setting leaves maxDop at 0, which maps to 1, so results
                // are saved one at a time. A value of -1 lets Parallel.ForEach use as many workers
                // as it likes.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["SaveRecordsInParallel"] , out maxDop);

                // Set up parallel options
                var parallelOptions = new ParallelOptions { MaxDegreeOfParallelism = maxDop == 0 ? 1 : maxDop };

                // Execute the loop in parallel
                Parallel.ForEach(collection, parallelOptions, (_result) =>
                {
                    int testCaseId = DBHelper.GetTestCaseRunId(BIModel, _result.DashboardModel.Id, TestPlan.Id, StressModel.StressRun_Details.TestPlanRunId);
                    if (testCaseId != 0)
                    {
                        DBHelper.UpdateResultToRunHistory(_result, BIModel, TestPlan, StressModel.StressRun_Details.TestPlanRunId, testCaseId);
                        Logger4Net.Write(LogLevel.Info, string.Format("Results for {0} updated.", _result.DashboardModel.PageName));
                    }
                    else
                    {
                        DBHelper.SaveResultToRunHistory(_result, BIModel, TestPlan, StressModel.StressRun_Details.TestPlanRunId);
                        Logger4Net.Write(LogLevel.Info, string.Format("Results for {0} inserted.", _result.DashboardModel.PageName));
                    }
                });
            }
            catch (Exception e)
            {
                // Logging and the alert run through the application dispatcher, so the user sees
                // one alert per failed save rather than an exception.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Logger4Net.WriteException(e);
                    Logger4Net.Write(LogLevel.Error, e.StackTrace);
                    RadWindow.Alert(new DialogParameters { Header = "Alert", Owner = Application.Current.MainWindow, Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV241").ToString() });
                });
            }
        }

        /// <summary>
        /// Performs the same run update and per-result insert-or-update as SaveRunToDatabase, with
        /// the same parallelism setting and error handling.
        /// </summary>
        private void UpdateRunToDatabase(StressRunResultCollection collection)
        {
            try
            {
                DBHelper.UpdateTestPlanRun(BIModel, TestPlan, collection, StressModel.StressRun_Details.TestPlanRunId);

                // Get the maximum degree of parallelism from configuration
                int maxDop = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["SaveRecordsInParallel"], out maxDop);

                // Set up parallel options
                var parallelOptions = new ParallelOptions { MaxDegreeOfParallelism = maxDop == 0 ? 1 : maxDop };

                // Execute the loop in parallel
                Parallel.ForEach(collection, parallelOptions, (_result) =>
                {
                    int testCaseId = DBHelper.GetTestCaseRunId(BIModel, _result.DashboardModel.Id, TestPlan.Id, StressModel.StressRun_Details.TestPlanRunId);
                    if (testCaseId != 0)
                    {
                        DBHelper.UpdateResultToRunHistory(_result, BIModel, TestPlan, StressModel.StressRun_Details.TestPlanRunId, testCaseId);
                        Logger4Net.Write(LogLevel.Info, string.Format("Results for {0} updated.", _result.DashboardModel.PageName));
                    }
                    else
                    {
                        DBHelper.SaveResultToRunHistory(_result, BIModel, TestPlan, StressModel.StressRun_Details.TestPlanRunId);
                        Logger4Net.Write(LogLevel.Info, string.Format("Results for {0} inserted.", _result.DashboardModel.PageName));
                    }
                });
            }
            catch (Exception e)
            {
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Logger4Net.WriteException(e);
                    Logger4Net.Write(LogLevel.Error, e.StackTrace);
                    RadWindow.Alert(new DialogParameters { Header = "Alert", Owner = Application.Current.MainWindow, Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV241").ToString() });
                });
            }
        }

        /// <summary>
        /// Writes history only for results whose RunId equals runid. It always inserts and never
        /// looks up an existing test case run row, so those results are assumed to be new.
        /// </summary>
        private void SaveRunToDatabaseN(StressRunResultCollection collection, int runid)
        {
            try
            {
                DBHelper.UpdateTestPlanRun(BIModel, TestPlan, collection, StressModel.StressRun_Details.TestPlanRunId);

                foreach (StressRunResult _result in collection)
                {
                    if (runid == _result.RunId)
                    {
                        DBHelper.SaveResultToRunHistory(_result, BIModel, TestPlan, StressModel.StressRun_Details.TestPlanRunId);
                        Logger4Net.Write(LogLevel.Info, String.Format("Results for {0} saved.", _result.DashboardModel.PageName));
                    }
                }
            }
            catch (Exception e)
            {
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Logger4Net.WriteException(e);
                    Logger4Net.Write(LogLevel.Error, e.StackTrace);
                    RadWindow.Alert(new DialogParameters { Header = "Alert", Owner = Application.Current.MainWindow, Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV241").ToString() });
                });
            }
        }

        /// <summary>
        /// Times one user's login and records it as a login result row with TcId -1 and the Login
        /// model type rather than a test case. The row is appended to resultsCollection and also
        /// returned through the ref parameter. The method returns whether Login succeeded.
        /// </summary>
        private bool GetUserSession(StressModel model, User user, string imp_username, BIModel temp_model,ref StressRunResult loginResults)
        {
            bool loginResult = false;
            try
            {
                loginResults = new StressRunResult();
                loginResults.TcId = -1;
                loginResults.RunId = user.RunId;
                loginResults.RunIndex = user.RunIndex;
                loginResults.DashboardModel = new StressModel() { Name = "Average Login Time", PageName = "Average Login Time", RunStatus = EStatus.Running, Model_type = BIModelType.Login };
                
                // In users-only mode the admin credentials log in, and the first comma-separated
                // field of imp_username is used for both impersonation and act-as.
                if (Settings.UsersOnly)
                {
                    temp_model.UserName = Settings.AdminUser.UserName.Trim();
                    temp_model.Password = Settings.AdminUser.Password.Trim();
                    temp_model.IsImpersonate = Settings.IsImpersonate;
                    temp_model.ImpersonateUserName = (imp_username.Split(',')).FirstOrDefault().Trim();
                    temp_model.IsActAs = Settings.IsActAs;
                    temp_model.ActAsUserName = (imp_username.Split(',')).FirstOrDefault().Trim();
                }
                else if (Settings.UsersWithPassword)
                {
                    // In users-with-password mode imp_username holds "name,password": "u1,p1"
                    // gives UserName "u1" and Password "p1". A value with no comma uses the whole
                    // string for both.
                    temp_model.UserName = (imp_username.Split(',')).FirstOrDefault().Trim();
                    temp_model.Password = (imp_username.Split(',')).LastOrDefault().Trim();
                }
                // The clock starts only after the credentials are prepared, so the measured time
                // covers building the login URL and the login call.
                loginResults.DashboardModel.StartTime = DateTime.Now;

                model.TimeOut = Settings.TimeOut;
                String LogInUrl = string.Empty;
                LogInUrl = model.GetLoginUrl(temp_model, Settings, imp_username);
                loginResult = model.Login(LogInUrl);
                // Login_Status is set only on failure; a successful login leaves the model's own
                // status as it is.
                if (!loginResult)
                {
                    loginResults.DashboardModel.Login_Status = EStatus.Fail;
                }

                loginResults.DashboardModel.EndTime = DateTime.Now;

                string resCode = string.Empty;
                // For BUSINESS_OBJECTS models a failed login counts as "Fail" for the BO11G and
                // BIP4X versions; every other combination counts as "Pass".
                if (temp_model.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                {
                    if (temp_model.ModelVersion == BIModelVersion.BO11G && !loginResult)
                        resCode = "Fail";
                    else if (temp_model.ModelVersion == BIModelVersion.BIP4X && !loginResult)
                        resCode = "Fail";
                    else
                        resCode = "Pass";
                }

                // Tallies the response code in the login row's ResponseCode dictionary, adding the
                // key on first use.
                if (loginResults.DashboardModel.ResponseCode.ContainsKey(resCode.ToString()))
                    loginResults.DashboardModel.ResponseCode[resCode] += 1;
                else
                    loginResults.DashboardModel.ResponseCode.Add(resCode, 1);

                resultsCollection.Add(loginResults);
            }
            catch (Exception e)
            {
                // Exceptions are only logged. The current loginResult is returned (false unless
                // Login had already succeeded), and a row that was not yet added stays out of
                // resultsCollection.
                Logger4Net.WriteException(e);
            }
            return loginResult;
        }

        /// <summary>
        /// Like GetUserSession, but it signs in by fetching a dashboard cookie and returns that
        /// cookie for later requests. If an exception occurs before the fetch, the initial empty
        /// container is returned; otherwise the fetched value, which may be null.
        /// </summary>
        private CookieContainerData GetUserCookie(StressModel model, User user, string imp_username, BIModel temp_model,ref StressRunResult loginResults)
        {
            CookieContainerData cookie = new CookieContainerData();
            try
            {
                loginResults = new StressRunResult();
                loginResults.TcId = -1;
                loginResults.RunId = user.RunId;
                loginResults.RunIndex = user.RunIndex;
                loginResults.DashboardModel = new StressModel() { Name = "Average Login Time", PageName = "Average Login Time", RunStatus = EStatus.Running, Model_type = BIModelType.Login };
                loginResults.DashboardModel.StartTime = DateTime.Now;

                model.TimeOut = Settings.TimeOut;
                cookie = model.Get11GDashboardCookie(temp_model, Settings, imp_username);

                // A null cookie or a cookie that is not signed in both mark the login as failed.
                if (cookie == null)
                {
                    loginResults.DashboardModel.Login_Status = EStatus.Fail;
                }
                else
                {
                    if (!cookie.isUserSiggnedin)
                    {
                        loginResults.DashboardModel.Login_Status = EStatus.Fail;
                    }
                }

                loginResults.DashboardModel.EndTime = DateTime.Now;
                bool bol = false;
                // When ExcludeSeleniumBrowserLoadTime is true, the browser start-up time is taken
                // out of the login time, but only if the measured time exceeds it. With TotalTime
                // 12 and Selenium_BrowserTime 5, EndTime moves 5 seconds back from now.
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["ExcludeSeleniumBrowserLoadTime"].ToString(), out bol);
                if (bol && loginResults.DashboardModel.TotalTime > temp_model.Selenium_BrowserTime)
                {
                    loginResults.DashboardModel.EndTime = DateTime.Now.AddSeconds(-temp_model.Selenium_BrowserTime);
                }

                string resCode = string.Empty;
                // Only the BO11G version can record "Fail" here. Other BUSINESS_OBJECTS versions
                // always record "Pass", even when the cookie failed.
                if (temp_model.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                {
                    if (temp_model.ModelVersion == BIModelVersion.BO11G)
                    {
                        if (cookie == null)
                            resCode = "Fail";
                        else if (cookie != null && !cookie.isUserSiggnedin)
                            resCode = "Fail";
                        else
                            resCode = "Pass";
                    }
                    else
                        resCode = "Pass";
                }

                if (loginResults.DashboardModel.ResponseCode.ContainsKey(resCode.ToString()))
                    loginResults.DashboardModel.ResponseCode[resCode] += 1;
                else
                    loginResults.DashboardModel.ResponseCode.Add(resCode, 1);

                // The login row is shared with the run's results, so it is saved and charted along
                // with page results.
                resultsCollection.Add(loginResults);
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            return cookie;
        }

        /// <summary>
        /// Prepares a new run. The global running flag and plan id are set first so that
        /// CanProceedRun rejects further starts. Counters, results, collections and charts are
        /// reset with change notifications so bound views clear. A fresh cancellation source is
        /// created, the settings are applied to the selected model ids, and a new run-details
        /// record is started. The timer starts last, once all state is in place.
        /// </summary>
        private void RunInit(List<StressModel> selectedModels)
        {
            TestPlansData.Instance.IsStressRunning = true;
            TestPlansData.Instance.CurrentRunningTestPlanId = TestPlan.Id;
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            usersRunning = 0;
            dataSaving = false;
            resultsCollection = new StressRunResultCollection();
            StressRunsCollection.Clear();
            RunData.Clear();
            OnPropertyChanged(() => StressRunsCollection);
            OnPropertyChanged(() => RunData);

            BarChartCollection = new BarChartModelCollection();
            LineChartCollection.Clear();
            OnPropertyChanged(() => BarChartCollection);
            OnPropertyChanged(() => LineChartCollection);

            AvarageLoginTime = string.Empty;
            Task_Canceller = new CancellationTokenSource();
            Logger4Net.Write(LogLevel.Info, "Run started.");
            Settings.Apply(selectedModels.Select(s => s.Id).ToList());
            StressModel.StressRun_Details = new StressRunDetails();
            StressModel.StressRun_Details.TestPlanId = TestPlan.Id;

            // A server-supplied run id of 0 means no existing run, so a run row is created in the
            // database; otherwise results attach to the server's run.
            if (GlobalSharedData.Instance.Server_runid == 0)
                StressModel.StressRun_Details.TestPlanRunId = DBHelper.CreateTestPlanRun(this.BIModel, TestPlan, new StressRunResultCollection());
            else
                StressModel.StressRun_Details.TestPlanRunId = GlobalSharedData.Instance.Server_runid;

            // Start and end begin equal; EndTime is presumably moved on as the run progresses.
            StressModel.StressRun_Details.StartTime = DateTime.Now;
            StressModel.StressRun_Details.EndTime = DateTime.Now;
            StressModel.StressRun_Details.Response_Counts.Clear();

            DownloadVisibility = Visibility.Hidden;

            StartTimer();
        }

        /// <summary>
        /// Returns false, after showing an alert, when a stress run is already flagged as running
        /// anywhere in the application. It also returns false when there is no license key and this
        /// plan already has 10 or more recorded runs. So an unlicensed plan can run ten times and
        /// the eleventh is refused.
        /// </summary>
        private bool CanProceedRun()
        {
            if (TestPlansData.Instance.IsStressRunning)
            {
                // The alert is dispatched rather than awaited, so the method returns false right
                // away.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV274").ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
                    Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV274").ToString());
                });
                return false;
            }
            else if (!TrialValidator.Instance.HasLicKey)
            {
                int cnt = DBManager.GetTestPlanRunCount(TestPlan, BIModel);
                if (cnt >= 10)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV034").ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
                        Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV034").ToString());
                    });
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Aggregates results into one bar per run index. Each result adds its total render time
        /// and bytes per second to the bar for that index and increments Count. For example, two
        /// dashboards with TOTALRUNTIME 2.0 and 3.0 on index 0 give one bar with RunId 1, Value 5.0
        /// and Count 2.
        /// </summary>
        static BarChartModelCollection GetBarChartModelCollection(StressRunResultCollection collection)
        {
            var barChartCollection = new BarChartModelCollection();

            foreach (StressRunResult result in collection)
            {
                var runIds = result.RunCollection.Select(r => r.RunIndex).Distinct();
                foreach (var runId in runIds)
                {
                    var run = runId;
                    // A missing Run entry converts to 0, so run indices without a positive running
                    // time are left out of the chart.
                    var runningTime = result.RunCollection.Where(r => r.GroupType == eGroup.Run && r.RunIndex == run).Select(s => s.Value).FirstOrDefault();
                    if (Convert.ToDouble(runningTime) > 0)
                    {
                        var renderTime = result.RunCollection.Where(r => r.GroupType == eGroup.TOTALRUNTIME && r.RunIndex == run).Select(s => s.Value).FirstOrDefault();
                        var bytePerSecond = result.RunCollection.Where(r => r.GroupType == eGroup.BytesPerSec && r.RunIndex == run).Select(s => s.Value).FirstOrDefault();
                        var currentBarModel = barChartCollection.Where(w => w.RunNumber == run.ToString() && w.Run == run).FirstOrDefault();                      
                        // Response counts are keyed by a 1-based Run_Id, hence the run index plus
                        // 1, matching the bar's RunId.
                        var runresponsecount = StressModel.StressRun_Details.Response_Counts.Where(r => r.Run_Id == (int)run + 1).FirstOrDefault();
                        if (currentBarModel == null)
                        {                                                     
                            barChartCollection.Add(new BarChartModel { RunId = (int)run + 1, Run = run, RunNumber = run.ToString(), Value = Convert.ToDouble(renderTime), Count = 1, BytePerSec = Convert.ToDouble(bytePerSecond), Response_Count = runresponsecount.ResponseCount });
                        }
                        else
                        {                         
                            currentBarModel.Value += Convert.ToDouble(renderTime);
                            currentBarModel.BytePerSec += Convert.ToDouble(bytePerSecond);
                            // Unlike Value and BytePerSec, the response count is replaced rather
                            // than summed, because it already describes the whole run.
                            currentBarModel.Response_Count = Convert.ToInt32(runresponsecount.ResponseCount);
                            currentBarModel.Count += 1;
                        }
                    }
                }
            }
            return barChartCollection;
        }
        #endregion
    }
}
