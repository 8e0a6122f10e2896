/*
 * Starts a test plan run of physical BI queries. The run command first checks the BI session
 * through the service context that matches the model's BI software type. Only when that check
 * passes does it start a background worker. The worker gathers the distinct queries, prepares a
 * run collection limited to Settings.ParallelRuns, records a test plan run, sends an email
 * notification if enabled, and then swaps the new collection in on the UI thread. On cancellation,
 * unfinished runs are marked aborted. Each item in the parallel loop checks for cancellation
 * before its query runs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using Selvivik.CommonControls.Model.PhysicalQuery;
using EStatus = Selvivik.CommonControls.Model.PhysicalQuery.EStatus;
using Selvivik.CommonControls.ViewModel;
using Selvivik.Common;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Telerik.Windows.Controls;
using System.ComponentModel.Composition;


using System.Data.SqlClient;
using Telerik.Windows.Controls.TransitionEffects;
using Selvivik.Controls.EdgeBrowser;

using BusinessObjects;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIPhysicalQueryViewModel : SchedulerViewModelBase
    {
        #region "Execution"

        #region "Run Command"
        public async void ExecuteRun(object model)
        {
            // The command parameter must be a PhysicalQueryModel, because this cast throws for any
            // other type.
            PhysicalQueryModel _model = (PhysicalQueryModel)model;
            Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");

            // Starts as true, so a software type not matched below skips the session check and
            // goes straight to the run.
            bool checkConnectionStatus = true;
            if (_model.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
            {
                checkConnectionStatus = await BIServiceContext.Instance.CheckBISession(new List<BIModel>() { _model.BIModel });
            }
            else if (_model.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
            {
                checkConnectionStatus = await SAPBOServiceContext.Instance.CheckBISession(new List<BIModel>() { _model.BIModel });
            }
            else if (_model.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
            {
                checkConnectionStatus = await CognosServiceContext.Instance.CheckBISession(new List<BIModel>() { _model.BIModel });
            }
            else if (_model.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
            {
                // Tableau's check takes an extra false argument that the other contexts' calls do
                // not pass.
                checkConnectionStatus = await TableauServiceContext.Instance.CheckBISession(new List<BIModel>() { _model.BIModel }, false);
            }
            else if (_model.BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
            {
                checkConnectionStatus = await BIPublisherServiceContext.Instance.CheckBISession(new List<BIModel>() { _model.BIModel });
            }
            else if (_model.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
            {
                checkConnectionStatus = await MicroStrategyServiceContext.Instance.CheckBISession(new List<BIModel>() { _model.BIModel });
            }

            // When the session check fails, no run is started and the busy indicator is cleared.
            if (checkConnectionStatus)
            {
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");

                // RunPBIQuery is async void, so this thread returns at its first await and the
                // work carries on in Task.Run.
                Thread thrd = new Thread(RunPBIQuery);
                // A background thread does not keep the process alive when the application exits.
                thrd.IsBackground = true;
                thrd.Start();
            }
            else
            {
                Is_BusyModel.SetBusyIndicator(false, string.Empty);
            }
        }
        #endregion "Run Command"

        #region "RunPBIQuery"
        public async void RunPBIQuery()
        {
            try
            {
                await System.Threading.Tasks.Task.Run(async () =>
                {
                    // Declared outside the try so the email closure can capture the id once the
                    // run record has been created.
                    int currentRunId = 0;
                    bool stopped = false;
                    try
                    {
                        List<PhysicalQueryModel> listPhyQueries = null;
                        // Distinct depends on PhysicalQueryModel's equality. For example, three
                        // run entries that point to two query objects give two queries.
                        listPhyQueries = PhyQuery_RunModelCollection.Select(item => item.query).Distinct().ToList(); //Distinct function added to avoid dulicate queries in QueryCount
                        PhysicalQueryRunModelCollection runCollection = PhysicalQuery.PrepareRun(this.BIModel, this.TestPlan, listPhyQueries);
                        runCollection.maxParallelRuns = Settings.ParallelRuns;
                        // The run record is created before the email step, so the notification
                        // gets the new run id instead of 0.
                        currentRunId = await System.Threading.Tasks.Task.Run(() => DBHelper.CreateTestPlanRun(this.BIModel, this.TestPlan, runCollection.ToList()));

                        Action handlingEmail = () =>
                        {
                            if (Settings.NotifyEmail)
                            {
                                CreateAndSendNotificationData(PhyQuery_RunModelCollection, currentRunId);
                            }
                        };
                        // The notification is built from the collection still on display, because
                        // the swap to runCollection happens only after this await finishes.
                        await System.Threading.Tasks.Task.Run(handlingEmail);

                        Action updateUI = () =>
                        {
                            PhyQuery_RunModelCollection = runCollection;
                            OnPropertyChanged(() => PhyQuery_RunModelCollection);
                        };
                        // The collection is replaced and its change raised on the dispatcher
                        // thread, so bound controls are updated from the UI thread.
                        Application.Current.Dispatcher.Invoke(updateUI);
                    }
                    catch (OperationCanceledException ex)
                    {
                        Action abortRuns = () =>
                        {
                            // Only runs with run_completed false become Aborted, so finished runs
                            // keep their own final status.
                            PhyQuery_RunModelCollection.Where(r => r.run_completed == false).ToList().ForEach(r => r.final_runStatus = EStatus.Aborted);

                            Logger4Net.Write(LogLevel.Warn, string.Format("{0} Test Plan Execution Aborted", TestPlan.Name));

                            Logger4Net.WriteException(ex);
                            stopped = true;
                        };
                        Application.Current.Dispatcher.Invoke(abortRuns);
                    }
                    catch (Exception ex)
                    {
                        // Failures other than cancellation are only logged here, and
                        // PhyQuery_RunModelCollection is left as it was.
                        Action logError = () => Logger4Net.WriteException(ex);
                        Application.Current.Dispatcher.Invoke(logError);
                    }
                });
            }
            catch (Exception ex)
            {
                // Catches anything thrown outside the inner handlers, so an async void method does
                // not pass an unobserved exception to the caller's context.
                Logger4Net.WriteException(ex);
            }
        }
        #endregion "RunPBIQuery"


        #region "PhysicalQueryRun"

        /// <summary>
        /// Parallel loop body. Because it is async void, the loop treats the iteration as done at
        /// its first await, not when the query finishes.
        /// </summary>
        public async void PhysicalQueryRun(PhysicalQueryRunModel run_item, ParallelLoopState loopstate)
        {
            if (VerifyCancellationToken())
            {
                // Break stops the parallel loop from starting later iterations; this item's query
                // is not run either.
                loopstate.Break();
                return;
            }
            // The overload that takes only the run item performs the actual query run.
            await PhysicalQueryRun(run_item);
        }

        #endregion "PhysicalQueryRun"

        #endregion "Execution"
    }
}
