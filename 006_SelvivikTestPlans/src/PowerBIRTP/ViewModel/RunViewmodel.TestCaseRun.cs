/*
 * Runs one simulated user of a Power BI stress test: an optional login, then one report page, each
 * recorded as a timed result. RunPBITestCase takes a RequiredData bundle, clears the user's
 * BIModel session, runs a session check as the login, and records that login as a result with TcId
 * "-1". It then waits the think time, clones the page model whose Test_CaseId matches TcId, loads
 * it through the report object shared by all clones of that page, grades it against the SLA and
 * adds it to resultsCollection. The shared usersRunning counter tracks users in the page phase and
 * decides when the refresh timer fires. A call that reaches the end aggregates resultsCollection
 * under lock(this) and refreshes the aggregate view.
 */
#region Namespaces

using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.CommonControls.ViewModel;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;

#endregion

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    public partial class RunViewmodel : SchedulerViewModelBase, IViewModel
    {
        #region Methods

        /// <summary>
        /// Runs one user's pass; obj must be a RequiredData, or the cast throws. As async void, the
        /// caller can't await it or catch its exceptions. In this method resultsCollection is only
        /// touched inside lock(this).
        /// </summary>
        private async void RunPBITestCase(object obj)
        {
            try
            {
                RequiredData requiredData = (RequiredData)obj;
                // Holds "Pass" or "Fail" for the login; the same string is the key counted in the
                // login result's ResponseCode map.
                string overallRunStatus = "Pass";
                PBITestRunResult login_summary = new PBITestRunResult();
                Dictionary<string, CookieContainer> cookieContainerDictionary = new Dictionary<string, CookieContainer>();
                // A missing or unparsable AddUserToChartBeforeLogin leaves result false. When
                // true, the user joins usersRunning before login and leaves it again if login
                // fails; when false, the user is counted only once pages start.
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["AddUserToChartBeforeLogin"]?.ToString(), out bool result);

                Logger4Net.Write(LogLevel.Fatal, $"Stress run started for test plan : {TestPlan.Name} and Run-Id :{requiredData.RunId} and User Number :{requiredData.UserNumber}");
                var pBITestCaseBaseRunModels = requiredData.PBIModels;
                User userPassingtoThread = requiredData.CurrentUser;
                var tU = requiredData.Total_UsersCount;
                string runId = requiredData.RunId;
                // The entry with Test_CaseId -1 stands for the login among the run models; only
                // its TimeOut is set below.
                var model = pBITestCaseBaseRunModels.Where((PBITestCaseBaseRunModel q) => q.Test_CaseId == -1).FirstOrDefault();
                CookieContainerData cookie2 = new CookieContainerData();

                var username1 = userPassingtoThread.impUser;
                var model1 = userPassingtoThread.bimodel;
                bool status = false;
                bool PBIlogin_Status_isValid = true;

                // Login runs only when the run asks for it; otherwise status is set true with no
                // session check at all.
                if (requiredData.Required_userlogin == true)

                {
                    // Before the session check, the model's cookie, session id and web session are
                    // cleared and its expiry is set 30 minutes in the past; SSO_MSAL and
                    // ServicePrincipal connections keep their Additional_cookie.
                    if (model1 != null)
                    {
                        if (model1.BI_Conn_Type != BIConnectionType.SSO_MSAL && model1.BI_Conn_Type != BIConnectionType.ServicePrincipal)
                        {
                            model1.Additional_cookie = null;
                        }
                        model1.Cookie = null;
                        model1.SessionId = string.Empty;
                        model1.wSession = null;

                        model1.ExpiresOn = DateTime.Now.AddMinutes(-30);

                    }
                    if (Settings.UsersWithPassword && model1 != null)
                    {
                        model1.IsImpersonate = false;
                        model1.IsActAs = false;
                        model1.ImpersonateUserName = string.Empty;
                        model1.ActAsUserName = string.Empty;

                        // The user string is read as "name,password": the first comma-separated
                        // part becomes UserName and the last part Password, each trimmed. "u1 ,
                        // pw1" gives "u1" and "pw1"; with no comma both get the whole string.
                        if (!string.IsNullOrEmpty(username1.Trim()))
                        {
                            model1.UserName = username1.Split(',').FirstOrDefault().Trim();
                            model1.Password = username1.Split(',').LastOrDefault().Trim();

                        }
                    }


                    if (result == true)
                    {
                        usersRunning += 1;
                    }

                    // The login becomes its own result, named "Average Login Time" and starting as
                    // Passed; its Login_Status is set to Failed below if the check fails.
                    login_summary = new PBITestRunResult();
                    login_summary.TcId = "-1";
                    login_summary.RunId = userPassingtoThread.RunId;
                    login_summary.RunIndex = userPassingtoThread.RunIndex;
                    login_summary.DashboardModel = new PBITestCaseBaseRunModel
                    {
                        Name = "Average Login Time",
                        RunStatus = ArchitectedInterfaces.RunStatus.Passed,
                        ModelType = BIModelType.StressRunLogin
                    };

                    login_summary.DashboardModel.StartTime = DateTime.Now;
                    model.TimeOut = Settings.TimeOut;

                    try
                    {
                        // A throwing session check is logged and leaves status false, so it counts
                        // as a failed login.
                        status = PowerBIServiceContext.Instance.CheckBISessionNormalStress(new List<BIModel> { model1 });
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }

                    if (status == false)
                    {
                        login_summary.DashboardModel.Login_Status = ArchitectedInterfaces.RunStatus.Failed;
                        overallRunStatus = "Fail";
                    }
                    else
                    {
                        overallRunStatus = "Pass";
                    }

                    login_summary.DashboardModel.EndTime = DateTime.Now;

                    // Counts the login outcome under "Pass" or "Fail": a first hit adds the key
                    // with 1, later hits add one to it.
                    if (login_summary.DashboardModel.ResponseCode.ContainsKey(overallRunStatus.ToString()))
                    {
                        login_summary.DashboardModel.ResponseCode[overallRunStatus] = login_summary.DashboardModel.ResponseCode[overallRunStatus] + 1;
                    }
                    else
                    {
                        login_summary.DashboardModel.ResponseCode.Add(overallRunStatus, 1);
                    }

                    // Locked because resultsCollection is also read for aggregation at the end of
                    // this method under the same lock.
                    lock (this)
                    {
                        resultsCollection.Add(login_summary);
                    }

                    // Builds the per-request record for the login; any exception while building or
                    // storing it is swallowed, so it can't change the login outcome.
                    try
                    {
                        WebResponseModel wrm = new WebResponseModel()
                        {
                            Url = model1.Url,
                            Model_type = BIModelType.StressRunLogin
                        };
                        wrm.Bi_soft_type = model1.BI_Type.softwareType;

                        if (!status)
                        {
                            wrm.StatusCode = "Fail";
                        }
                        else
                        {
                            wrm.StatusCode = "Pass";
                        }
                        wrm.PageName = "Login";
                        wrm.StartTime = (DateTime)login_summary.DashboardModel.StartTime;
                        wrm.EndTime = (DateTime)login_summary.DashboardModel.EndTime;
                        // Login length in seconds less Ignore_time; a start at 10:00:00.0 and end
                        // at 10:00:03.5 with Ignore_time 0 gives 3.5.
                        wrm.TotalTime = (wrm.EndTime - wrm.StartTime).TotalSeconds - wrm.Ignore_time;
                        wrm.UserCount = userPassingtoThread.UserId;
                        wrm.CurrentRunId = userPassingtoThread.RunId;
                        // Offset of this login from the run start, rounded to two places; a login
                        // 12.3456 s after the run start gives 12.35.
                        wrm.TotalRunTime = Math.Round(((DateTime)login_summary.DashboardModel.StartTime - PBITestCaseBaseRunModel.PBIRun_Details.StartTime).TotalSeconds, 2);
                        
                        wrm.RunStartTime = PBITestCaseBaseRunModel.PBIRun_Details.StartTime;
                        wrm.User = model1.DisplayName + " : " + model1.UserName;
                        wrm.RequestType = "Login request";

                        // The login record is stored and kept on the result only when the
                        // LogTestResult group is selected in Settings.
                        var logingroup = Settings.GroupCollection.Where(w => w.IsSelected).Select(s => s.GroupType).ToList();
                        if (logingroup.Contains(eGroup.LogTestResult))
                        {

                            login_summary.DashboardModel.InsertWebResponseDetails(model1, TestPlan.Id,0, PBITestCaseBaseRunModel.PBIRun_Details.TestPlanRunId, userPassingtoThread.RunId, wrm);
                            login_summary.DashboardModel.WebResponseModelCollection.Add(wrm);
                        }
                    }
                    catch (Exception exp) { }

                    // On failure, PBIlogin_Status_isValid false decides below whether pages run.
                    // The pre-login count is undone, so a failed user doesn't stay in
                    // usersRunning, and OnRefreshTimer is fired.
                    if (status == false)
                    {
                        PBIlogin_Status_isValid = false;

                        Logger4Net.Write(LogLevel.Fatal, $"Login Failed for Stress User at run Time : {username1?.Split(',').FirstOrDefault()} - RunId :{runId}");

                        Logger4Net.Write(LogLevel.Fatal, $"Login Failed for Stress User  for test plan : {TestPlan.Name} and Run-Id :{requiredData.RunId} and User Number :{requiredData.UserNumber}");

                        if (result == true)
                        {
                            usersRunning -= 1;
                        }
                        OnRefreshTimer(this, null);


                    }
                    else
                    {
                        Logger4Net.Write(LogLevel.Fatal, $"Login Success for Stress User  for test plan : {TestPlan.Name} and Run-Id :{requiredData.RunId} and User Number :{requiredData.UserNumber}");
                    }
                }
                else
                {
                    // With no login, the user still joins usersRunning here when result is true,
                    // just as a logged-in user would.
                    status = true;
                    if (result == true)
                    {
                        usersRunning += 1;
                    }
                }


                // thinktimes is the selected user with this user's UserId; its RunId and RunIndex
                // tag the page result below.
                var user2 = Settings.UserList.Where((User q) => q.IsSelected == true).ToList();

                var thinktimes = user2.FirstOrDefault((User q) => q.Id == userPassingtoThread.UserId);
                // When this setting parses as true, a user whose login failed runs no page. A
                // missing or unparsable value leaves it false, so every user goes on to the pages.
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["StressSkipRunningRequestsWhenLoginFailed"]?.ToString(), out bool ReturnIfLoginFailed);

                Logger4Net.Write(LogLevel.Fatal, $"UserId: {userPassingtoThread.UserId} - User RamupTime: {userPassingtoThread.UserRampupTime} - ThreadId: {Thread.CurrentThread.ManagedThreadId} - CurrentTime: {DateTime.Now} - RunId: {runId} ");
                ConfigurationHelper.SetCultureSettings();
                Logger4Net.Write(LogLevel.Fatal, $"Stress Run Pages Status : {PBIlogin_Status_isValid}");
                // Pages run when login succeeded or the skip setting is off; a failed login with
                // skipping on goes straight to the count cleanup and aggregation.
                if (PBIlogin_Status_isValid || !ReturnIfLoginFailed)
                {
                    var pbiModelsForReport = pBITestCaseBaseRunModels;
                    if (result == false || !PBIlogin_Status_isValid)
                    {
                        // Users not counted before login, or taken off the count after a failed
                        // login, are counted here, so each user is counted once in the page run.
                        usersRunning += 1;
                    }


                    // Holds this thread for MaxThinkTime seconds (5 gives 5000 ms) before the
                    // page; Thread.Sleep blocks the thread rather than yielding it.
                    Thread.Sleep(Settings.MaxThinkTime * 1000);

                    Logger4Net.Write(LogLevel.Fatal, $"Running ReportPage for Stress User  for test plan : {TestPlan.Name} and Run-Id :{requiredData.RunId} and User Number :{requiredData.UserNumber} and DashboardId :{requiredData.TcId}");

                    // Picks the page model whose Test_CaseId is requiredData.TcId; no match gives
                    // null, which only logs an error and adds no page result.
                    var item3 = pbiModelsForReport.Where((PBITestCaseBaseRunModel q) => q.Test_CaseId == requiredData.TcId).FirstOrDefault();

                    // The clone keeps this user's times and status apart from other users'. Parent
                    // is cloned too, but its Model is set back to the original, so every clone of
                    // a page shares one PBIReport.
                    var formattedItm = item3?.Clone();

                    if (formattedItm == null)
                    {
                        Logger4Net.Write(LogLevel.Error, "Report can not be null");
                    }
                    else
                    {
                        formattedItm.TimeOut = Settings.TimeOut;
                        formattedItm.Parent = item3.Parent.Clone();
                        formattedItm.Parent.Model = item3.Parent.Model;
                        // Copies this view model's settings into the clone through their string
                        // form.
                        formattedItm.Settings.LoadSettings(this.Settings.ToString());

                        // status is false here only when login failed and pages weren't skipped;
                        // the page is then recorded as Error with "Login Failed" and never loaded.
                        if (status == false)
                        {

                            formattedItm.Login_Status = ArchitectedInterfaces.RunStatus.Failed;
                            formattedItm.Message = "Login Failed";
                            formattedItm.RunStatus = ArchitectedInterfaces.RunStatus.Error;

                            Logger4Net.Write(LogLevel.Fatal, $"Login Failed--Stopped running ReportPage for Stress User  for test plan : {TestPlan.Name} and Run-Id :{requiredData.RunId} and User Number :{requiredData.UserNumber} and DashboardId :{requiredData.TcId}");
                        }
                        else
                        {
                            Logger4Net.Write(LogLevel.Fatal, $"Started running ReportPage for Stress User  for test plan : {TestPlan.Name} and Run-Id :{requiredData.RunId} and User Number :{requiredData.UserNumber} and DashboardId :{requiredData.TcId}");

                            try
                            {

                                formattedItm.StartTime = DateTime.Now;
                                formattedItm.final_runStatus = ArchitectedInterfaces.RunStatus.Running;
                                // InsertPBIRunResult goes out through ApplicationDispatcher with
                                // the page marked Running before the load; UpdatePBIRunResult
                                // later sends the outcome the same way.
                                ApplicationDispatcher.Instance.Dispatch(new Action(delegate
                                {
                                    formattedItm.InsertPBIRunResult();
                                }));
                                PBIReport PBIReport = (PBIReport)formattedItm.Parent.Model;
                                try
                                {
                                    formattedItm.TestplanRunId = requiredData.TP_Run_Id;
                                    BusyModel = PBIReport.BusyModel;
                                    // An empty Browser_Key marks the report Invalid and returns
                                    // from the whole method. Nothing after this runs for this
                                    // user: no page result, no usersRunning decrement and no
                                    // aggregation.
                                    if (string.IsNullOrEmpty(requiredData.Browser_Key))
                                    {
                                        PBIReport.Status = ArchitectedInterfaces.RunStatus.Invalid;
                                        PBIReport.RunLog = "Testcase Id is null.";
                                        return;
                                    }
                                    PBIReport.ChangeUniqueKey(requiredData.Browser_Key);
                                    formattedItm.TimeOut = Settings.TimeOut;
                                    formattedItm.RunStatus = ArchitectedInterfaces.RunStatus.Running;
                                    // ResponseCode gets an empty map, so the counts below cover
                                    // only this run of the page.
                                    formattedItm.ResponseCode = new Dictionary<string, int>();
                                    WebResponseModel data = new WebResponseModel();
                                    data.Url = formattedItm.Parent.Name + "---" + formattedItm.Name;
                                    data.StartTime = DateTime.Now;
                                    data.Model_type = formattedItm.ModelType;
                                    data.Format = "HTML";
                                    WebResponseModel data_Email = data;
                                    data_Email.Bi_soft_type = BIModel.BI_Type.softwareType;
                                    data_Email.StartTime = DateTime.Now;

                                    // Adds one to the response count kept for this RunId before
                                    // the page loads; a RunId with no entry is passed over.
                                    var countUpdate = PBITestCaseBaseRunModel.PBIRun_Details.Response_Counts.Where(q => q.RunId == requiredData.RunId).FirstOrDefault();
                                    if (countUpdate != null)
                                        countUpdate.ResponseCount += 1;

                                    // The page load. Its RP_Load_StartTime and RP_Load_EndTime,
                                    // not the times taken here, become the page's StartTime,
                                    // EndTime and TotalTime below.
                                    var response = await PBIReport.StressRun(requiredData.Browser_Key, formattedItm.Name);

                                    var responseExt = response;

                                    if (responseExt.Data != null && responseExt.Data.Length > 0)
                                        data_Email.StatusCode = "Pass";
                                    else
                                        data_Email.StatusCode = "Fail";

                                    if (responseExt.RP_PG_Success)
                                        data_Email.StatusCode = "Pass";
                                    else
                                        data_Email.StatusCode = "Fail";

                                    data_Email.RP_Message = responseExt.RP_Message;
                                    data_Email.RP_PG_Success = responseExt.RP_PG_Success;

                                    formattedItm.StartTime = response.RP_Load_StartTime;
                                    formattedItm.EndTime = response.RP_Load_EndTime;
                                    // Load length in seconds; GetValueOrDefault gives 0 when
                                    // either time is null.
                                    formattedItm.TotalTime = (formattedItm.EndTime - formattedItm.StartTime).GetValueOrDefault().TotalSeconds;
                                    data_Email.PageName = responseExt.PageName;
                                    data_Email.Data = responseExt.Data;
                                    data_Email.StartTime = responseExt.RP_Load_StartTime;
                                    data_Email.EndTime = responseExt.RP_Load_EndTime;
                                    data_Email.TotalTime = (responseExt.RP_Load_EndTime - responseExt.RP_Load_StartTime).TotalSeconds;
                                    data_Email.RunStartTime = PBITestCaseBaseRunModel.PBIRun_Details.StartTime;
                                    data_Email.User = model1.DisplayName + " : " + model1.UserName;
                                    data_Email.RequestType = "Page Run";
                                    data_Email.PageName = formattedItm.Name;
                                    data_Email.ReportName = formattedItm.Parent.Name;
                                    data_Email.UserCount = userPassingtoThread.UserId;
                                    data_Email.CurrentRunId = userPassingtoThread.RunId;
                                    // The page's offset from the run start, rounded to two places
                                    // as for the login.
                                    data_Email.TotalRunTime = Math.Round(((DateTime)formattedItm.StartTime - PBITestCaseBaseRunModel.PBIRun_Details.StartTime).TotalSeconds, 2);

                                    // The HTTPStatus group turns on the Pass/Fail count, and
                                    // LogTestResult turns on storing the request record.
                                    var group = Settings.GroupCollection.Where(w => w.IsSelected).Select(s => s.GroupType).ToList();
                                    if (group.Contains(eGroup.HTTPStatus))
                                    {
                                        if (formattedItm.ResponseCode.ContainsKey(data_Email.StatusCode.ToString()))
                                        {
                                            formattedItm.ResponseCode[data_Email.StatusCode] = formattedItm.ResponseCode[data_Email.StatusCode] + 1;
                                        }
                                        else
                                        {
                                            formattedItm.ResponseCode.Add(data_Email.StatusCode, 1);
                                        }
                                    }

                                    if (group.Contains(eGroup.LogTestResult))
                                    {
                                        formattedItm.InsertWebResponseDetails(model1, TestPlan.Id,formattedItm.Id, PBITestCaseBaseRunModel.PBIRun_Details.TestPlanRunId, userPassingtoThread.RunId, data_Email);

                                        formattedItm.WebResponseModelCollection.Add(data_Email);

                                    }

                                    // The SLA check wins over the page outcome: a load longer than
                                    // Settings.SLA is Failed, with the message looked up under
                                    // 0xBIV242 appended, even if the page succeeded. With SLA 10,
                                    // 12.4 s is Failed; 8 s is Passed if RP_PG_Success and Error
                                    // otherwise.
                                    if (formattedItm.TotalTime > Settings.SLA)
                                    {
                                        formattedItm.RunStatus = ArchitectedInterfaces.RunStatus.Failed;
                                        formattedItm.Message += $"{GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV242").ToString()}";
                                    }
                                    else
                                    {
                                        if (responseExt.RP_PG_Success)
                                        {
                                            formattedItm.RunStatus = ArchitectedInterfaces.RunStatus.Passed;
                                        }
                                        else
                                        {
                                            formattedItm.RunStatus = ArchitectedInterfaces.RunStatus.Error;
                                        }
                                    }



                                    // Keeps the returned data and its length on the clone whenever
                                    // any data came back.
                                    if (data_Email.Data != null)
                                    {
                                        formattedItm.TargetData = data_Email.Data;
                                        formattedItm.ByteCount = data_Email.Data.Length;
                                    }
                                    ApplicationDispatcher.Instance.Dispatch(new Action(delegate
                                    {
                                        formattedItm.UpdatePBIRunResult();
                                    }));
                                }
                                catch (Exception ex)
                                {
                                    // A message containing "timed out" is graded Failed, like an
                                    // SLA breach; any other exception becomes EXCEPTION. Status is
                                    // Error either way, and the message is appended.
                                    Logger4Net.WriteException(ex);
                                    formattedItm.Status = ArchitectedInterfaces.RunStatus.Error;
                                    formattedItm.EndTime = DateTime.Now;
                                    formattedItm.RunStatus = !ex.Message.Contains("timed out") ? ArchitectedInterfaces.RunStatus.EXCEPTION : ArchitectedInterfaces.RunStatus.Failed;
                                    formattedItm.Message += ex.Message;
                                }

                                Logger4Net.Write(LogLevel.Fatal, $"Completed running ReportPage for Stress User  for test plan : {TestPlan.Name} and Run-Id :{requiredData.RunId} and User Number :{requiredData.UserNumber} and DashboardId :{requiredData.TcId}");
                            }
                            catch (Exception exp1)
                            {
                                Logger4Net.Write(LogLevel.Fatal, $"Exception while running ReportPage for Stress User  for test plan : {TestPlan.Name} and Run-Id :{requiredData.RunId} and User Number :{requiredData.UserNumber} and DashboardId :{requiredData.TcId}");
                                Logger4Net.WriteException(exp1);
                                formattedItm.RunStatus = ArchitectedInterfaces.RunStatus.Error;
                            }
                        }
                        // The page result is added even when login failed or the load threw,
                        // tagged with thinktimes' RunId and RunIndex.
                        lock (this)
                        {
                            string errorMessage = "";
                            if (formattedItm.TotalTime == 0)
                            {
                                errorMessage = formattedItm.Message;
                            }
                            resultsCollection.Add(new PBITestRunResult()
                            {
                                TcId = formattedItm.Test_CaseId,
                                RunId = thinktimes.RunId,
                                DashboardModel = formattedItm,
                                RunIndex = thinktimes.RunIndex
                            });
                        }
                        // The refresh timer fires when usersRunning equals Total_UsersCount as
                        // this user finishes, and then the user leaves the count. With 5 users all
                        // in the page phase, the one finishing at count 5 fires it and the count
                        // drops to 4.
                        if (tU == usersRunning)
                        {
                            OnRefreshTimer(this, null);
                        }
                        usersRunning -= 1;
                    }


                }
                // A response count below zero is set back to 0. Every user that reaches this point
                // runs this step, including those whose pages were skipped.
                var runResponseCount = PBITestCaseBaseRunModel.PBIRun_Details.Response_Counts.Where((RunResponseCount q) => q.RunId == requiredData.RunId).FirstOrDefault();
                if (runResponseCount != null)
                {
                    if (runResponseCount.ResponseCount < 0)
                    {

                        {
                            runResponseCount.ResponseCount = 0;
                        }
                    }
                }
                try
                {
                    PBITestRunResultCollection pbirunresult;
                    // Aggregation reads resultsCollection under the same lock as this method's
                    // adds. A null aggregate ends the method without a refresh.
                    lock (this)
                    {
                        pbirunresult = AggregateResults(resultsCollection);  // Aggregates PBI run result
                    }

                    if (pbirunresult == null)
                        return;

                    RefreshAggregateData(pbirunresult);
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
            catch (Exception ex)
            {
                // Rethrows with the original stack trace; because the method is async void, the
                // exception goes to the synchronization context that was current at its start, not
                // to a caller.
                throw;
            }
        }



        #endregion
    }
}
