/*
 * Compares each run row with its prerun model using the execute type chosen in Settings, and
 * reacts to three plan events. PerformComparisonAsync fetches report XML, physical query or
 * logical query data for every run row in parallel, then derives each row's final status from the
 * comparison flag and the status of that type. Each of the three event handlers acts only when the
 * event's plan has this view model's plan Id and the tab its predicate picks shows a plan of the
 * same name. The handler's work then runs on the thread pool.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Selvivik.TestPlans.View;
using Telerik.Windows.Controls;
using Selvivik.Common.Helper;
using Selvivik.CommonControls.Model.PhysicalQuery;
using EStatus = Selvivik.CommonControls.Model.PhysicalQuery.EStatus;
using System.Threading.Tasks;
using System.Xml.XPath;
using System.Timers;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIPhysicalQueryViewModel : SchedulerViewModelBase
    {
        private void PerformComparisonAsync()
        {
            // A ParallelReports of 0 is mapped to 1, since a degree of 0 is rejected: 0 gives one
            // row at a time, 4 gives up to four. Cancelling Task_Canceller stops new rows from
            // starting.
            var parallelOption = new ParallelOptions { MaxDegreeOfParallelism = Settings.ParallelReports == 0 ? 1 : Settings.ParallelReports, CancellationToken = Task_Canceller.Token };
            Parallel.ForEach(PhyQuery_RunModelCollection, parallelOption, async (run_item,loopstate) =>
            {

                // Each branch fetches the row's own data first, passing true as the second
                // argument when the row has no prerun model, then fetches the prerun model's data
                // with true. A throw marks only that type's status as Exception and is logged, so
                // the other rows carry on.
                switch (Settings.ExecuteType)
                {
                    case EExecuteTypes.ReportXML:
                        try
                        {
                            await FetchRunReportXMLInfo(run_item, run_item.PreRunModel == null);
                            await FetchRunReportXMLInfo(run_item.PreRunModel, true);
                        }
                        catch (Exception exc)
                        {
                            run_item.ReportXML_runStatus = EStatus.Exception;
                            Logger4Net.WriteException(exc);
                        }
                        break;
                    case EExecuteTypes.PhysicalQuery:
                        try
                        {
                            await FetchRunPhysicalQueryInfo(run_item, run_item.PreRunModel == null);
                            await FetchRunPhysicalQueryInfo(run_item.PreRunModel, true);
                        }
                        catch (Exception exc)
                        {
                            run_item.PhyQuery_runStatus = EStatus.Exception;
                            Logger4Net.WriteException(exc);
                        }
                        break;

                    case EExecuteTypes.LogQuery:
                        try
                        {
                            await FetchRunLogQueryInfo(run_item, run_item.PreRunModel == null);
                            await FetchRunLogQueryInfo(run_item.PreRunModel, true);
                        }
                        catch (Exception exc)
                        {
                            run_item.LogQuery_runStatus = EStatus.Exception;
                            Logger4Net.WriteException(exc);
                        }
                        break;
                }


                // Any value other than true gives Fail. Otherwise the final status copies the
                // status of the type that ran: for example, PhysicalQuery with query_equal true
                // and PhyQuery_runStatus Exception ends as Exception.
                if (run_item.query_equal != true)
                {
                    run_item.final_runStatus = EStatus.Fail;
                }
                else
                {
                    if (Settings.ExecuteType == EExecuteTypes.ReportXML)
                    {
                        run_item.final_runStatus = run_item.ReportXML_runStatus;
                    }
                    if (Settings.ExecuteType == EExecuteTypes.PhysicalQuery)
                    {
                        run_item.final_runStatus = run_item.PhyQuery_runStatus;
                    }
                    if (Settings.ExecuteType == EExecuteTypes.LogQuery)
                    {
                        run_item.final_runStatus = run_item.LogQuery_runStatus;
                    }

                }

            });
        }


        /// <summary>
        /// This is async void, so the catch is the only place its errors surface; a Plan that is
        /// not a TestPlan fails the cast and is logged. The first tab that IsFirstEventTab matches
        /// must exist and show a plan with this name.
        /// </summary>
        private async void OnFirstPlanEvent(CommonEventArgs e)
        {
            try
            {
                TestPlan plan = (TestPlan)e.Plan;
                TabModel tab = TreeModelData.Instance.TabsData.Where(IsFirstEventTab).FirstOrDefault();
                if (plan.Id == TestPlan.Id && tab != null && tab.TestPlan.Name == TestPlan.Name)
                {
                    await Task.Run(() => HandleFirstPlanEvent());
                }
            }
            catch (Exception exc)
            {
                Logger4Net.WriteException(exc);
            }
        }

        /// <summary>
        /// The checks match the first event, but IsSecondEventTab chooses the tab and
        /// HandleSecondPlanEvent runs on the thread pool.
        /// </summary>
        private async void OnSecondPlanEvent(CommonEventArgs e)
        {
            try
            {
                TestPlan plan = (TestPlan)e.Plan;
                TabModel tab = TreeModelData.Instance.TabsData.Where(IsSecondEventTab).FirstOrDefault();
                if (plan.Id == TestPlan.Id && tab != null && tab.TestPlan.Name == TestPlan.Name)
                {
                    await Task.Run(() => HandleSecondPlanEvent());
                }
            }
            catch (Exception exc)
            {
                Logger4Net.WriteException(exc);
            }
        }

        /// <summary>
        /// The checks are the same again, with IsThirdEventTab choosing the tab and
        /// HandleThirdPlanEvent doing the work on the thread pool.
        /// </summary>
        private async void OnThirdPlanEvent(CommonEventArgs e)
        {
            try
            {
                TestPlan plan = (TestPlan)e.Plan;
                TabModel tab = TreeModelData.Instance.TabsData.Where(IsThirdEventTab).FirstOrDefault();
                if (plan.Id == TestPlan.Id && tab != null && tab.TestPlan.Name == TestPlan.Name)
                {
                    await Task.Run(() => HandleThirdPlanEvent());
                }
            }
            catch (Exception exc)
            {
                Logger4Net.WriteException(exc);
            }
        }

    }
}
