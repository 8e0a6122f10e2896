/*
 * Runs a BI test plan's selected reports from start to finish. It guards against a duplicate start
 * and the trial run limit, then checks BI sessions for the distinct users. It opens or reuses a
 * test plan run record and executes the reports in pages of 100 on background tasks, updating a
 * progress message after each page. It then optionally posts a pass/fail result to ALM and saves
 * the run data. Cancellation marks unfinished reports as aborted, and the run controls and busy
 * indicator are always reset at the end.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Controls;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Report;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIReportViewModel : SchedulerViewModelBase
    {
        private async Task RunTask()
        {
            bool abort = false;
            // A second start while busy is refused on clients; this return is outside the try, so
            // the run and stop flags stay as they were.
            if (this.Is_BusyModel.IsBusy && !GlobalSharedData.Instance.IsServer)
            {
                ApplicationDispatcher.Instance.Dispatch(() => this.Is_BusyModel.SetBusyIndicator(false));
                return;
            }

            try
            {
                IsStopEnable = true;
                IsRunEnable = false;
                // Each run gets a fresh cancellation source; its token is checked per item in
                // server mode and also handed to RunReports.
                Task_Canceller = new CancellationTokenSource();

                // Unlicensed clients may run a plan only while fewer than 10 runs are recorded: 9
                // prior runs proceed, 10 stop here. This return is inside the try, so the finally
                // block still re-enables Run.
                if (!GlobalSharedData.Instance.IsServer && !TrialValidator.Instance.HasLicKey)
                {
                    int total_runs = DBManager.GetTestPlanRunCount(this.TestPlan, this.BIModel);
                    if (total_runs >= 10)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() => this.Is_BusyModel.SetBusyIndicator(false));
                        return;
                    }
                }
                var reportModelCollection = ReportModelCollection;
                var selectedReportModels = reportModelCollection.Where(report => report.CanRun).ToList();
                if (selectedReportModels.Count == 0)
                {
                    ApplicationDispatcher.Instance.Dispatch(() => this.Is_BusyModel.SetBusyIndicator(false));
                    return;
                }
                DisplayLogPanel = true;
                ReInitialize_BrowserCollection();
                Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                var users = BIReportViewModel.GetDistinctBIUsers(selectedReportModels.ToList());
                bool response = true;
                // response starts as true, so a software type not listed here skips the session
                // check and the run proceeds.
                switch (BIModel.BI_Type.softwareType)
                {
                    case BISoftware.OBIEE:
                        response = await BIServiceContext.Instance.CheckBISession(users);
                        break;
                    case BISoftware.BUSINESS_OBJECTS:
                        response = await SAPBOServiceContext.Instance.CheckBISession(users);
                        break;
                    case BISoftware.COGNOS:
                        response = await CognosServiceContext.Instance.CheckBISession(users);
                        break;
                    case BISoftware.BI_PUBLISHER:
                        response = await BIPublisherServiceContext.Instance.CheckBISession(users);
                        break;
                    case BISoftware.TABLEAU:
                        response = await TableauServiceContext.Instance.CheckBISession(users);
                        break;
                    case BISoftware.MICROSTRATEGY:
                        response = await MicroStrategyServiceContext.Instance.CheckBISession(users);
                        break;
                }

                if (response)
                {
                    // Only OBIEE needs per-user cookies, built with the configured timeout; the
                    // other types fall through with nothing to do.
                    switch (BIModel.BI_Type.softwareType)
                    {
                        case BISoftware.OBIEE:
                            await Cookie_Container.CreateUsersCookie(users, Settings.TimeOut);
                            break;
                        case BISoftware.BUSINESS_OBJECTS:
                            break;
                        case BISoftware.COGNOS:
                            break;
                        case BISoftware.BI_PUBLISHER:
                            break;
                        case BISoftware.TABLEAU:
                            break;
                        case BISoftware.MICROSTRATEGY:
                            break;
                    }

                    Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                    // Models from the previous run are set back to Waiting before the collection
                    // is emptied.
                    RunModelCollection.ToList().ForEach(x => x.run_state = ReportRunStatus.Waiting);
                    RunModelCollection.Clear();
                    var runCollection = new ReportRunModelCollection();
                    timer.Start();
                    Logger4Net.Write(LogLevel.Debug, "[report] Timer started");
                    // A server run id of 0 means no run was assigned, so a new run record is
                    // created on a background task. Otherwise the given id is reused and its
                    // record updated.
                    if (GlobalSharedData.Instance.Server_runid == 0)
                    {
                        currentRunId = await Task.Run(() =>
                        {
                            // runCollection is still empty at this point; run models are added to
                            // it only after the run record exists.
                            return DBManager.CreateNewTestPlanRun(this.TestPlan, this.BIModel, runCollection.ToList());
                        });
                    }
                    else
                    {
                        currentRunId = GlobalSharedData.Instance.Server_runid;
                        Selvivik.TestPlans.Data.DBHelper.UpdateTestPlanRun(this.BIModel, this.TestPlan, RunModelCollection.ToList(),
                                this.currentRunId, this.alm_status, this.alm_Message, this.alm_run_Id);
                    }

                    SaveTestPlanSettings();
                    foreach (var model in selectedReportModels)
                    {
                        var runModel = CreateRunModel(model);
                        runCollection.Add(runModel);
                    }
                    List<ReportRunModel> collection = new List<ReportRunModel>();
                    Report_Run_Message = String.Empty;
                    // rp_count is taken once before execution and passed with the live completed
                    // count to Report_Run_View_IEnumerable after each page.
                    int rp_count = runCollection.Where(r => r.run_state == ReportRunStatus.Waiting).Count();
                    int j = 0;
                    // Paging works by offset: for 250 reports, j takes 0, 100 and 200 for pages of
                    // 100, 100 and 50. At j = 300 the page is empty and the loop ends. Each page
                    // is added to RunModelCollection before it runs, so the view shows only pages
                    // already started.
                    collection = runCollection.Skip(j).Take(100).ToList();
                    RunModelCollection.Add(collection.AsEnumerable());
                    do
                    {
                        await Task.Run(() =>
                        {
                            if (GlobalSharedData.Instance.IsServer)
                            {
                                foreach (ReportRunModel item in collection)
                                {
                                    ReportRunModel _runModel = item;
                                    // In server mode cancellation is checked before each item; the
                                    // thrown OperationCanceledException is handled by the outer
                                    // catch, which marks leftover reports as aborted.
                                    if (Task_Canceller.IsCancellationRequested)
                                    {
                                        Task_Canceller.Token.ThrowIfCancellationRequested();
                                    }
                                    // Every entry sharing this benchmark and report bench id is
                                    // marked Running, not only the current item.
                                    runCollection.Where(r => r.benchmark_is == _runModel.benchmark_is && r.report_bench_id == _runModel.report_bench_id).ToList().ForEach(r => r.run_state = ReportRunStatus.Running);
                                    if (_runModel.report_run_id == 0)
                                    {
                                        // A run data row is created only for models without a
                                        // report run id; the model is passed by ref so the call
                                        // can update it.
                                        DBManager.CreateTestPlanRunData(ref _runModel, currentRunId);
                                    }

                                    _runModel.run_state = ReportRunStatus.Running;
                                }
                            }
                            // Receives only the current page of 100.
                            BIReportHelper.RunReports(new ReportRunModelCollection(collection), BIModel, TestPlan, currentRunId, this.Task_Canceller.Token);
                        });
                        int run_count = 0;
                        // Counts Ended models among the pages added so far against the full total.
                        // If all of the first 100 of 250 end, the message reads "Completed 100 of
                        // 250".
                        run_count = RunModelCollection.Where(r => r.run_state == ReportRunStatus.Ended).Count();
                        Report_Run_Message = "Completed " + run_count + " of " + runCollection.Count();
                        OnPropertyChanged(() => Report_Run_Message);
                        await Task.Run(() =>
                        {
                            Report_Run_View_IEnumerable(run_count, rp_count);
                        });
                        j += 100;
                        collection = runCollection.Skip(j).Take(100).ToList();
                        RunModelCollection.Add(collection.AsEnumerable());
                    }
                    while (collection.Count > 0);
                    // ALM posting happens only when the plan has an ALM connection id and a
                    // non-blank test plan path.
                    if (this.TestPlan.ALM_Con_Id != 0 && !String.IsNullOrEmpty(this.TestPlan.ALM_Test_Plan_Path.Trim()))
                    {
                        try
                        {
                            var tblResult = Format_Run_Data(this.RunModelCollection);
                            string almResult_data = TreeModelData.Instance.Parse_Email_Data(TestPlan, tblResult);
                            var connection = new Common.Controls.ALmRestConnectivity(this.SelectedALMConnection);
                            // Any row whose status is neither Pass nor Success makes the whole
                            // posted result Failed; otherwise it is Passed.
                            string dataFilter = "[Run Status] <> 'Pass' and [Run Status] <> 'Success'";
                            string finalStatus = "Passed";
                            if (tblResult.Select(dataFilter).Count() > 0)
                                finalStatus = "Failed";
                            this.alm_run_Id = connection.Post_Alm_Result(almResult_data, this.TestPlan.ALM_Run_Info, finalStatus);
                            this.alm_status = "Success";
                            this.alm_Message = "Test Run Id: " + this.alm_run_Id + " \nTest Plan Run results posted in ALM successfully.";
                        }
                        catch (Exception ex)
                        {
                            this.alm_status = "Failure";
                            this.alm_Message = ex.Message;
                            Logger4Net.WriteException(ex);
                        }
                    }
                    // Run data is saved here only on normal completion; an aborted run is saved
                    // after the finally block, and other exceptions are only logged.
                    await SaveRunData(currentRunId);
                    if (Settings.NotifyEmail)
                        CreateAndSendNotificationData(RunModelCollection, currentRunId);
                }
            }
            catch (OperationCanceledException oe)
            {
                // Reports that never finished are marked Aborted, so saved run data does not leave
                // them Waiting or Running.
                RunModelCollection.Where(r => r.run_state == ReportRunStatus.Waiting || r.run_state == ReportRunStatus.Running).ToList().ForEach(r => r.run_state = ReportRunStatus.Aborted);
                abort = true;
                Logger4Net.Write(LogLevel.Warn, string.Format("{0} Test Plan Execution Aborted", this.TestPlan.Name));
                Logger4Net.WriteException(oe);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // This runs on every exit from the try, including the trial limit and no-selection
                // returns, so the timer stops and Run is re-enabled.
                timer.Stop();
                Logger4Net.Write(LogLevel.Debug, "[report] Timer stopped");
                OnPropertyChanged(() => RunModelCollection);
                IsRunEnable = true;
                IsStopEnable = false;
                Is_BusyModel.SetBusyIndicator(false);
            }
            // The aborted run is saved only after the controls and busy indicator have been reset.
            if (abort)
                await SaveRunData(currentRunId);


        }

    }
}
