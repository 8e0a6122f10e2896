/*
 * Runs the pending report runs in parallel and reports progress while they execute. A background
 * task polls RunModelCollection every five seconds and rewrites Report_Run_Message. The main path
 * checks for cancellation and builds runs when none were passed. It then keeps only None or Queued
 * runs and executes each through ReportRun inside a Parallel.ForEach on the thread pool, awaited
 * by the caller. Each iteration sets the loading state on the UI dispatcher and refreshes command
 * availability.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Selvivik.CommonControls.Model.Report;
using EStatus = Selvivik.CommonControls.Model.Report.EStatus;
using Selvivik.Entities;
using Selvivik.Lib;
using Microsoft.Win32;
using System.Web.Services.Description;
using System.Runtime;
using System.Data.Common;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.CommonControls.ViewModel;
using Telerik.Windows.Data;
using Selvivik.Common.Behaviors;
using DiffPlex;
using System.Data.SqlTypes;
using System.Threading.Tasks;
using BusinessObjects.DSWS.Session;
using BusinessObjects.DSWS;


namespace Selvivik.TestPlans.ViewModel
{
	public partial class BIReportViewModel : SchedulerViewModelBase
	{
        private async System.Threading.Tasks.Task CPU_OSRun_TC(bool showInfo, List<ReportModel> reportCollection, List<BIModel> browserDetails, bool entire_testcase_running, List<ReportRunModel> runCollection)
        {
            int rp_count = 0;
            // Counts runs not yet started, e.g. 10 runs with 3 Completed gives 7, which keeps the
            // progress poller alive.
            int run_count = runCollection.Count(r => r.final_runStatus == EStatus.Queued || r.final_runStatus == EStatus.None);
            try
            {
                // Started but not awaited; the loop ends once RunModelCollection holds no Queued
                // or None runs, or at once if run_count starts at zero.
                new System.Threading.Tasks.Task(() =>
                {
                    while (run_count > 0)
                    {
                        System.Threading.Tasks.Task.Delay(5000).Wait();
                        run_count = RunModelCollection.Where<ReportRunModel>(r => r.final_runStatus == EStatus.Queued || r.final_runStatus == EStatus.None).Count();
                        // With 10 runs and 4 still pending this reads "Completed 6 of 10".
                        this.Report_Run_Message = "Completed " + (runCollection.Count() - run_count).ToString() + " of " + runCollection.Count();
                        OnPropertyChanged(() => Report_Run_Message);
                    }
                }).Start();

                if (VerifyCancellationToken())
                {
                    return;
                }

                // When the caller passes no runs, runs are built from the reports and browser
                // details instead.
                if (runCollection.Count == 0)
                {
                    InitialiseReportRun(reportCollection, browserDetails);
                }

                // Runs with any other status are skipped, so finished runs are not executed again.
                runCollection = runCollection.Where(r => r.final_runStatus == EStatus.None || r.final_runStatus == EStatus.Queued).ToList();

				// Task.Run keeps the blocking Parallel.ForEach off the calling thread.
				ParallelLoopResult result = await System.Threading.Tasks.Task.Run(() => Parallel.ForEach(runCollection, (run_item, loopstate) =>
				{
					if (VerifyCancellationToken())
					{
						// Break lets current iterations finish but starts no new ones.
						loopstate.Break();
						return;
					}
					rp_count = RunModelCollection.Where<ReportRunModel>(r => r.final_runStatus == EStatus.Completed || r.final_runStatus == EStatus.Cancelled).Count();
                    Report_Run_Message = "Completed " + rp_count + " of " + runCollection.Count();
                    
                    ConfigurationHelper.SetCultureSettings();
                    // IsLoading and the command states are UI-bound, so they change on the
                    // dispatcher.
                    ApplicationDispatcher.Instance.Dispatch(delegate
                    {
                        this.IsLoading = true;
                        PreviewReportCommand.RaiseCanExecuteChanged();
                        ExportReportCommand.RaiseCanExecuteChanged();
                        SaveCommand.RaiseCanExecuteChanged();
                    });
                    // Only the two remote browser providers get the browser pool callback.
                    if(run_item.Model.BIModel.SelectedBrowser == Browser.Browser_Stack || run_item.Model.BIModel.SelectedBrowser == Browser.Lambda_Test)
                    {
                        run_item.BrowserPoolDelegate = BrowserPoolCallbackMessage;
                    }
                    // Blocks this worker until the run finishes, so each parallel slot handles one
                    // run at a time.
                    ReportRun(run_item).GetAwaiter().GetResult();
                    rp_count = RunModelCollection.Where<ReportRunModel>(r => r.final_runStatus == EStatus.Completed || r.final_runStatus == EStatus.Cancelled).Count();
				}));
            }
            catch (Exception ex)
            {
                // Exceptions from the loop end here and are not passed on to the caller.
                rp_count = runCollection.Count(r => r.final_runStatus == EStatus.Pass || r.final_runStatus == EStatus.Fail);
            }
            
        }
    }
}
