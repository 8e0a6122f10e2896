/*
 * Runs every Power BI Desktop data source under a workspace in parallel while a background task
 * polls the tree and reports progress. The monitor task starts first and is not awaited. It
 * re-counts running items every five seconds and rewrites Report_Run_Message for the UI. The
 * parallel loop is bounded by Settings.ParallelReports and Task_Canceller. For each data source it
 * marks the descendants Running, clears its stored page rows and, when offline validation is on,
 * builds offline reports.
 */
using BusinessObjects.DSWS.Session;
using Selvivik.ArchitectedInterfaces;
using Selvivik.CommonControls;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Common;
using Selvivik.Common.Data;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Entities.PowerBI.Model;
using Selvivik.Lib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Selvivik.Controls;
using Selvivik.Controls.Browser;
using Selvivik.TestPlans.PowerBIRTP.Views;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    public partial class RunViewmodel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// The polling loop only runs when run_count starts above zero, so with the default of 0 no
        /// progress message is written. Cancellation comes out as an exception from
        /// Parallel.ForEach, not as a false result.
        /// </summary>
        private Boolean RunAllWorkSpace(PBITestCaseBaseRunModel Workspace, Boolean dist_remain, int run_count = 0)
        {
            var rp_count = 0;

            Task.Factory.StartNew(() => {
                while (run_count > 0)
                {
                    Thread.Sleep(5000);

                    // Each pass recomputes run_count from the items FindItem yields under the
                    // first root's children, and the monitor ends once that count reaches 0.
                    run_count =
                        RunModelCollection[0].Children.FindItem(p => p.Children)
                            .Where(r => r.final_runStatus == ArchitectedInterfaces.RunStatus.Running).Count();

                    rp_count =
                        RunModelCollection[0].Children
                            .Where(r => r.final_runStatus != ArchitectedInterfaces.RunStatus.Running && r.final_runStatus != ArchitectedInterfaces.RunStatus.NotExecuted)
                            .Count();

                    // The message counts top-level children, so "Completed" shows those no longer
                    // Running or NotRun; with 10 children and 3 finished it reads "Completed 3 of
                    // 10".
                    Report_Run_Message = "Completed " + rp_count + " of " + RunModelCollection[0].Children.Count();
                    OnPropertyChanged(() => Report_Run_Message);
                }
            });

            // The workspace itself is marked Running only when Settings.N1qlExecutes is set.
            if (Settings.N1qlExecutes)
            {
                Workspace.final_runStatus = ArchitectedInterfaces.RunStatus.Running;
                Workspace.RunStatus = ArchitectedInterfaces.RunStatus.Running;
            }

            Logger4Net.Write(LogLevel.Debug, "In parallel Running  testcases");
            // Only items FindItem yields from the workspace's children whose model type is
            // PowerBIDesktop are run.
            var datasources =
                Workspace.Children.FindItem(p => p.Children)
                .Where(d => (d.Model.ModelType.Equals(BIModelType.PowerBIDesktop) || d.Model.ModelType.Equals(BIModelType.PowerBIDesktop))).ToList();

            // A ParallelReports value of 0 becomes 1, which makes the run sequential, while 4
            // allows up to four bodies at once. The token stops new iterations from starting after
            // cancellation.
            var po = new ParallelOptions() {
                MaxDegreeOfParallelism = Settings.ParallelReports == 0 ? 1 : Settings.ParallelReports,
                CancellationToken = Task_Canceller.Token
            };

            // Parallel.ForEach returns once every body has ended; an exception thrown inside the
            // body is rethrown here.
            Parallel.ForEach(datasources, po, (runModel, loopstate) =>
             {
                 // This check runs at the start of each body, so an iteration already in progress
                 // is not interrupted.
                 if (Task_Canceller.Token.IsCancellationRequested)
                 {
                     Task_Canceller.Token.ThrowIfCancellationRequested();
                 }

                 // ToList materializes the descendants before each one's status is set to Running.
                 runModel.Children.FindItem(p => p.Children).ToList().ForEach(p => p.final_runStatus = ArchitectedInterfaces.RunStatus.Running);

                 //delete datasource run page models
                 using (var logPDFTableHelper = new DataTableHelper(DataTableName.ReportPageLogPDF))
                 using (var pageModelHelper = new DataTableHelper(DataTableName.ReportPage))
                 {                   
                     // Rows for this item are cleared from both tables by run id and then by
                     // parent test id, all before CreateOfflineReports runs in the same iteration.
                     logPDFTableHelper.Delete().ByKey(BIAttribute.ZES_RUN_ID).Key(runModel.Model.RunId, false);
                     logPDFTableHelper.Delete().ByKey(BIAttribute.ZES_PARENT_TEST_ID).Key(runModel.Model.ParentId);
                     pageModelHelper.Delete().ByKey(BIAttribute.ZES_RUN_ID).Key(runModel.Model.RunId, false);
                     pageModelHelper.Delete().ByKey(BIAttribute.ZES_PARENT_TEST_ID).Key(runModel.Model.ParentId);
                 }

                 if (runModel.Model.EnableOfflineValidation)
                 {
                     // The offline reports cover six render types across view, attachment and
                     // download.
                     List<PowerBIRenderTypes> renderTypes = new List<PowerBIRenderTypes>();
                     renderTypes.Add(PowerBIRenderTypes.VIEW.HTML);
                     renderTypes.Add(PowerBIRenderTypes.VIEW.PDF);
                     renderTypes.Add(PowerBIRenderTypes.VIEW.PPT);
                     renderTypes.Add(PowerBIRenderTypes.ATTACHMENT.TIFF);
                     renderTypes.Add(PowerBIRenderTypes.DOWNLOAD.EXCEL);
                     renderTypes.Add(PowerBIRenderTypes.DOWNLOAD.CSV);

                     CreateOfflineReports(runModel, renderTypes, false/*smoke testing*/);
                 }
             });

            // The method returns true whenever every iteration finishes without throwing.
            return true;
        }
    }
}
