/*
 * Runs a benchmark over the physical-query models the user selected, then saves their reports,
 * showing a busy indicator and a stop control while the run is in progress. RunPhysicalQuery is
 * the entry point: it creates the shared Task_Canceller and starts bm_timer before any
 * benchmarking, and the parallel loop in Preparemodel reads that token. Preparemodel checks the BI
 * sessions for the chosen software and then runs CreateBenchmark on each report in parallel.
 * CreateBenchmark sends its UI-facing status and log updates through ApplicationDispatcher.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Selvivik.Lib;
using System.Threading;
using Telerik.Windows.Controls;
using Selvivik.Common.Configuration;
using System.Threading.Tasks;
using System.Security.Cryptography;
using System.Windows.Controls;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.PhysicalQuery;
using EStatus = Selvivik.CommonControls.Model.PhysicalQuery.EStatus;
using Selvivik.Controls.ViewModel;
using Selvivik.Entities;
using Selvivik.Data;
using Selvivik.CommonControls.ViewModel;

namespace Selvivik.TestPlans.ViewModel
{
    using Task = System.Threading.Tasks.Task;

    public partial class BIPhysicalQueryViewModel : SchedulerViewModelBase
    {
        #region Public Method

        /// <summary>
        ///  Run physical Query
        /// </summary>
        private async void RunPhysicalQuery()
        {
            #region Initailize Method

            //Creating UI Dependent Task
            Func<Task> func = null;
            // Only the models ticked in PhyQuery_ModelCollection are run, and the list is fixed
            // here, so ticking a model after the run starts has no effect.
            List<PhysicalQueryModel> selectedModels = PhyQuery_ModelCollection.Where(b => b.IsSelected).ToList();
            if (selectedModels.Count == 0)
            {
                // On the server side the alert is skipped entirely, including its Fatal log entry,
                // so an empty selection ends silently there.
                if (!GlobalSharedData.Instance.IsServer)
                {
                    ApplicationDispatcher.Instance.Dispatch(new Action(() => { RadWindow.Alert(new DialogParameters { Content = (new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV032").ToString() }), Header = "Alert", Owner = Application.Current.MainWindow }); Logger4Net.Write(LogLevel.Fatal, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV032").ToString()); }));
                }
                // Returning here leaves the stop flag, busy indicator, token source and timer
                // untouched, because none of them were set up yet.
                return;
            }
            else
            {
                IsStopEnable = true;
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                // A new source is created on every run, so a cancel from an earlier run cannot
                // affect this one; Preparemodel reads its Token when it builds the parallel
                // options.
                Task_Canceller = new CancellationTokenSource();
                bm_timer.Start();
            }
            #endregion
            try
            {
                // The timer is stopped here and again in finally, so it stops whether the run
                // completes, fails or is cancelled.
                await BenchmarkSelectedModels(selectedModels.ToList(), false);
                bm_timer.Stop();
                if (func == null)
                {
                    func = async () =>
                    {
                        await SaveReportsCollection(selectedModels.ToList());
                    };
                }
                // Saving runs on a thread-pool thread, and only after benchmarking returns without
                // throwing.
                await Task.Run(func);
            }
            catch (OperationCanceledException ex)
            {
                // On cancellation, every selected model is marked BENCHMARKERROR for its final
                // status and all three stages, and its results are cleared, even if some finished
                // before the cancel; nothing is saved.
                selectedModels.ToList().ForEach(f =>
                {
                    f.IsDirty = true;
                    f.final_status = EStatus.BENCHMARKERROR;
                    f.REPORTXML_BENCHMARK_STATUS = EStatus.BENCHMARKERROR;
                    f.ReportXML_benchmarkResult = string.Empty;
                    f.LOGQUERY_BENCHMARK_STATUS = EStatus.BENCHMARKERROR;
                    f.LogQuery_benchmarkResult = string.Empty;
                    f.PHYQUERY_BENCHMARK_STATUS = EStatus.BENCHMARKERROR;
                    f.PhyQuery_benchmarkResult = string.Empty;
                });
                Logger4Net.Write(LogLevel.Info, string.Format("{0} Test Plan Execution Aborted", TestPlan.Name));
                Logger4Net.WriteException(ex);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // These resets run on every path that got past the empty-selection check.
                IsStopEnable = false;
                bm_timer.Stop();
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Method creating Prepare
        /// </summary>
        /// <param name="phyQuery_Models"></param>
        private async Task Preparemodel(List<PhysicalQueryModel> phyQuery_Models)
        {
            // Sets the culture for the calling thread; each parallel worker sets it again for
            // itself.
            Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
            Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
            // One session check per distinct BI user avoids logging in once for each report.
            List<BIModel> biModels = GetDistinctBIUsers(phyQuery_Models);
            Boolean sessionflag = true;                
            // The branch follows the software type held in the static BIModel.BI_Type. If the type
            // matches no branch, sessionflag stays true and benchmarking goes ahead with no
            // session check.
            if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
            {
                
                sessionflag = await BIServiceContext.Instance.CheckBISession(biModels);
            }
            else if (BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
            {
                sessionflag = await SAPBOServiceContext.Instance.CheckBISession(biModels);
            }
            else if (BIModel.BI_Type.softwareType == BISoftware.COGNOS)
            {
                sessionflag = await CognosServiceContext.Instance.CheckBISession(biModels);
            }
            else if(BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
            {
                sessionflag = await TableauServiceContext.Instance.CheckBISession(biModels,false);
            }
            else if(BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
            {
                sessionflag = await BIPublisherServiceContext.Instance.CheckBISession(biModels);
            }
            else if(BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
            {
                sessionflag = await MicroStrategyServiceContext.Instance.CheckBISession(biModels);
            }


            // When the session check fails, the method returns without touching any model status
            // and without clearing the "Checking Connection ..." indicator.
            if (sessionflag)
            {
                // User cookies are created only for OBIEE, with Settings.TimeOut, before any
                // report starts.
                if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                { await Cookie_Container.CreateUsersCookie(biModels, Settings.TimeOut, false); }

                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                // Every model shows "Waiting ..." for all three stages before the loop starts, so
                // reports still queued behind the parallelism limit show as pending.
                phyQuery_Models.ForEach(f =>
                {
                    f.IsDirty = true;
                    f.REPORTXML_BENCHMARK_STATUS = EStatus.NotStarted;
                    f.ReportXML_benchmarkResult = "Waiting ...";
                    f.LOGQUERY_BENCHMARK_STATUS = EStatus.NotStarted;
                    f.LogQuery_benchmarkResult = "Waiting ...";
                    f.PHYQUERY_BENCHMARK_STATUS = EStatus.NotStarted;
                    f.PhyQuery_benchmarkResult = "Waiting ...";
                });

                await Task.Run(() => 
                {
                    // A ParallelReports value of 0 becomes 1, which runs the reports one at a
                    // time. If the token is cancelled, Parallel.ForEach throws
                    // OperationCanceledException, and that exception passes out of the awaited
                    // Task.Run to the caller.
                    System.Threading.Tasks.ParallelOptions parallelOptions = new System.Threading.Tasks.ParallelOptions { MaxDegreeOfParallelism = (Settings.ParallelReports == 0) ? 1 : Settings.ParallelReports, CancellationToken = Task_Canceller.Token };
                    System.Threading.Tasks.Parallel.ForEach(phyQuery_Models, parallelOptions, (PhysicalQueryModel report, System.Threading.Tasks.ParallelLoopState loopstate) =>
                    {
                        // Break only stops later iterations from starting; a report that sees the
                        // cancel returns before CreateBenchmark.
                        if (VerifyCancellationToken()) { loopstate.Break(); return; }
                        // Culture is per thread, and Parallel.ForEach may run iterations on any
                        // pool thread, so each iteration sets it again.
                        ConfigurationHelper.SetCultureSettings();
                        // CreateBenchmark has no await, so although it is async void it runs to
                        // completion on this worker thread before the iteration ends.
                        CreateBenchmark(report);
                    });
                });
            }
        }

        /// <summary>
        /// Downloading of Physical Query And create Benchmark
        /// </summary>
        /// <param name="_model"></param>
        private async void CreateBenchmark(PhysicalQueryModel _model)
        {
            try
            {
                // Status resets go through the dispatcher because the model's statuses feed UI
                // bindings, while this code runs on a worker thread.
                ApplicationDispatcher.Instance.Dispatch(new Action(() => { _model.final_status = EStatus.NotStarted; _model.REPORTXML_BENCHMARK_STATUS = EStatus.NotStarted; _model.PHYQUERY_BENCHMARK_STATUS = EStatus.NotStarted; _model.LOGQUERY_BENCHMARK_STATUS = EStatus.NotStarted; }));
                // Each model gets the view model's current Settings before Benchmark runs.
                _model.Settings = Settings;
                _model.IsDirty = true;

                _model.Benchmark();
                // Raising the change on PhyQuery_ModelCollection tells bound views to refresh
                // after this report's benchmark.
                ApplicationDispatcher.Instance.Dispatch(new Action(() => { OnPropertyChanged(() => PhyQuery_ModelCollection); Logger4Net.Write(LogLevel.Debug, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV269").ToString()); }));
            }
            catch (Exception ex)
            {
                ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                {
                    Logger4Net.WriteException(ex);
                }));
            }
            finally
            {
                // This runs after every report, so the indicator is cleared as each benchmark
                // ends, whether or not it failed.
                ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                {
                    Is_BusyModel.SetBusyIndicator(false);
                }));
            }
        }
        #endregion
    }
}
