/*
 * Saves the test plan and loads its dashboard and run-history chart data for this view model.
 * Saving copies the model and serialized settings onto TestPlan, decides between add and update by
 * looking for a same-named plan under its parent in the tree, raises a save event, and then writes
 * to the database. Server instances skip saving. Dashboard data loads at most once per progress
 * item, guarded by its Isinitialized flag. Run history is fetched off the UI thread, mapped to
 * coloured chart entries and shown newest first.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using Selvivik.CommonControls.Control.Helpers;
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.CommonControls.Model.Tree;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;

using Selvivik.TestPlans.Views;
using System.Windows;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using Selvivik.Common.Events;
using Selvivik.Lib;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIRegressionViewModelCopy : SchedulerViewModelBase
    {
        private async Task SaveTestPlanData()
        {
            if (TestPlan != null && !GlobalSharedData.Instance.IsServer)
            {
                TestPlan.BIModel = BIModel;
                TestPlan.Settings = Settings.ToString();
                // Copy the settings values into these properties so they match what is about to be
                // stored.
                BICollectionOpt = Settings.BICollection;
                SelectedModelOpt = Settings.BIModel;
                Logger4Net.Write(LogLevel.Debug, "Saving test plan Data.");
                Is_BusyModel.ChangeMessage("Saving test plan data.. Please wait...");
                TestPlanActionDetails t = new TestPlanActionDetails() { TPAction = default(TestPlanAction), TestPlan = TestPlan };
                // A plan counts as existing only if its parent is in the tree and has a child with
                // the same Name. If the parent is not found, the plan is added. For example, plan
                // "A" with ParentId 5 is updated when plan 5 already has a child "A".
                TestPlan testPlanInPlace = TreeData.TestPlanCollection.Where(a => a.Id == TestPlan.ParentId).FirstOrDefault();
                TestPlan existingTestPlan = testPlanInPlace == null ? null : testPlanInPlace.Children.Where(a => a.Name == TestPlan.Name).FirstOrDefault();
                if (existingTestPlan == null)
                {
                    t.TPAction = TestPlanAction.Add;
                    // The save event is raised before the database write, so subscribers get the
                    // action before the plan is persisted.
                    Selvivik.Common.Events.EventsHandler.RaiseOnSave(this, new CommonEventArgs { Data = t });
                    TestPlanManager.SaveToDataBase(TestPlan);
                }
                else
                {
                    t.TPAction = TestPlanAction.Update;
                    Selvivik.Common.Events.EventsHandler.RaiseOnSave(this, new CommonEventArgs { Data = t });
                    TestPlanManager.UpdateToDatabase(TestPlan);
                }
                // Groups are saved only when the selected progress item has Id 1.
                if (SelectedProgressItem.Id == 1 && !GlobalSharedData.Instance.IsServer)
                {
                    SaveTestPlanGroups();
                }
            }
        }

        private async Task LoadDashboardData()
        {
            // The flag is set only after the load finishes, so a load that throws leaves it false
            // and a later call tries again.
            if (SelectedProgressItem.Isinitialized == false)
            {
                Logger4Net.Write(LogLevel.Debug, "Loading benchmark data.");
                Is_BusyModel.ChangeMessage("Loading benchmark data.. Please wait...");

                // The helper runs on a thread-pool thread, and its result is assigned after the
                // await.
                DashboardCollection = await Task.Run(() => { return DashHelper.Instance.LoadDashboardData(TestPlan.Dashboard, TestPlan.DashboardCollection, TestPlan.DashboardChartCollection); });

                SelectedProgressItem.Isinitialized = true;
            }
        }

        private async void SaveTestPlanGroups()
        {
            if (!GlobalSharedData.Instance.IsServer)
            {
                Logger4Net.Write(LogLevel.Debug, "Saving benchmark details.");
                Is_BusyModel.ChangeMessage("Saving benchmark details.. Please wait...");
                await Task.Run(() =>
                {
                });

            }
        }

        private async Task SaveToDashboardModels()
        {
            await Task.Run(() =>
            {
            });
        }
        #region Run History
        private async Task LoadRunHistoryData()
        {
            try
            {
                ChartModelCollection tempChartModel = new ChartModelCollection();
                // Chart data is fetched off the UI thread, but the mapping below runs after the
                // await.
                ChartModelCollection chartModels = await Task.Run(() => { return TestPlanManager.GetChartData(TestPlan); });
                ChartModelCollection chartModelCollection = chartModels;
                Logger4Net.Write(LogLevel.Debug, "Loading run history chart details.");
                Is_BusyModel.ChangeMessage("Loading run history chart details.. Please wait...");
                // Each entry's colour is looked up by its final_runStatus. Any exception in this
                // block is logged, and ChartCollection is left unchanged if the failure happens
                // before the clear.
                var colourCodes = ColourCodes.Instance.GetColourCodes();
                foreach (ChartModel chartModel in chartModelCollection)
                {
                    // Count becomes the plotted Value, and the status's enum description becomes
                    // the label.
                    tempChartModel.Add(new ChartModel
                    {
                        Id = chartModel.Id,
                        Time = chartModel.Time,
                        Value = chartModel.Count,
                        Name = EnumHelper.GetEnumDescription(chartModel.final_runStatus),
                        Color = new SolidColorBrush(HexToColor.GetColorFromHexString(colourCodes[chartModel.final_runStatus]))
                    });
                }
                // The old collection is emptied and change-notified before a new instance replaces
                // it.
                if (ChartCollection != null)
                    ChartCollection.Clear();
                OnPropertyChanged(() => ChartCollection);
                // Sorting by Time descending puts the most recent run first.
                ChartCollection = new ChartModelCollection(tempChartModel.OrderByDescending(cm => cm.Time));
            }
            catch (Exception e) { Logger4Net.WriteException(e); }
        }
        #endregion
    }
}
