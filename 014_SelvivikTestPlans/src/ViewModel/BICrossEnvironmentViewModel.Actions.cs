using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BICrossEnvironmentViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Shows the rule runs of every view of the run chosen on the run screen.
        /// </summary>
        private void BindRules()
        {
            VisualRule_RunCollection runs = new VisualRule_RunCollection();
            if (Selected_Run_tc != null)
            {
                foreach (Catalog_View view in Selected_Run_tc.View_List)
                {
                    foreach (VisualRule_Run run in view.Catalog_Views_Runs)
                    {
                        runs.Add(run);
                    }
                }
            }
            Catalog_Views_Runs = runs;
        }

        /// <summary>
        /// Stores each rule run of a view in the repository of the plan's connection.
        /// </summary>
        private void SaveRuleRuns(List<VisualRule_Run> runs)
        {
            foreach (VisualRule_Run run in runs)
            {
                DBHelper.SaveRuleRunToRunHistory(run, TestPlan.BIModel, TestPlan);
            }
        }

        private async void OnRunHistorySelectionChanged_normal(object obj)
        {
            await OnRunHistorySelectionChanged(obj);
        }

        /// <summary>
        /// Loads the test cases and rule runs of the chosen past run once (a second request while
        /// one loads is left out), and opens its first test case.
        /// </summary>
        private async Task OnRunHistorySelectionChanged(object param)
        {
            try
            {
                EnvRunHistory runHistory = param as EnvRunHistory;
                if (runHistory == null || runHistory.Id <= 0 || Is_BusyModel.IsStillLoadingData)
                {
                    return;
                }
                if (runHistory.Collection.Count == 0)
                {
                    Is_BusyModel.IsStillLoadingData = true;
                    try
                    {
                        // The run's test cases with their views' results, then its rule runs (filled off
                        // the UI thread, so the rules grid gets them as a list made on it).
                        await Task.Run(() => DBHelper.LoadRunTestCases(TestPlan.BIModel, runHistory));
                        runHistory.Catalog_Views_Runs = new VisualRule_RunCollection(runHistory.Catalog_Views_Runs);
                    }
                    finally
                    {
                        Is_BusyModel.IsStillLoadingData = false;
                    }
                }
                Selected_Run_tc_RH = runHistory.Collection.FirstOrDefault();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Opens a test case of the current run: its views' results replace the run grid.
        /// </summary>
        public void OpenAction(EnvRunModel runModel)
        {
            Selected_Run_tc = runModel;
            Report_grid_Visibility = Visibility.Collapsed;
            CatalogViews_result_Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Opens a test case of the chosen past run.
        /// </summary>
        public void OpenAction_RH(EnvRunModel runModel)
        {
            Selected_Run_tc_RH = runModel;
        }

        /// <summary>
        /// The breadcrumb back to the run ("Run") or run history list shows the grid of test
        /// cases again.
        /// </summary>
        public void Bread_Crumb_Click(string target)
        {
            Report_grid_Visibility = Visibility.Visible;
            CatalogViews_result_Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// A saved plan loads its test cases, views and rules when a step after its properties is
        /// first chosen (its views and rules also when it has none yet, as a plan saved on this screen),
        /// and its past runs each time the run history is chosen.
        /// </summary>
        private async void OnStepSelected(ProgressBarItem step)
        {
            if (step == null || TestPlan == null || TestPlan.Id <= 0)
            {
                return;
            }
            try
            {
                if (step.Tag == "Run History")
                {
                    await Task.Run(() => OnExecuteClearTriageLogsExecute());
                }
                else if (step.Id > 1 && PreRunCollection == null)
                {
                    await Task.Run(() => ExecuteCatalogRow());
                }
                else if (step.Id > 1 && Catalog_Views.Count == 0)
                {
                    await Task.Run(() => LoadRulesScreen(false));
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        private void BenchmarkAction()
        {
            CalculateBenchmarkAction();
        }
    }
}
