/*
 * Loads stored run results into the report step, saves dashboard data, and validates and stores
 * the stress test plan from the first screen. SaveScreenOneAction checks the required fields
 * first. On a client it then rejects a name already used by another child of the same parent plan.
 * It then writes the settings and BI model onto TestPlan, raises the save event, and inserts or
 * updates the plan. After a successful store it may start saving plan groups and load reports when
 * none are held.
 */
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Stress;
using Selvivik.CommonControls.Views;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Selvivik.TestPlans.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIStressTestingViewModel : SchedulerViewModelBase
    {



        private async Task LoadRunHistoryResultsAsync()
        {
            // Starting with an empty collection means the report view still gets a model when no
            // run history is selected.
            var stressRunWebDetailsCollection = new ObservableCollection<StressRunWebDetails>();
            if (SelectedRunHistory != null)
            {
                stressRunWebDetailsCollection = Selvivik.TestPlans.Data.DBHelper.LoadRunWebResponseDetails(TestPlan, BIModel, SelectedRunHistory.Id);
            }
            // Only the step with id 5 is expected to hold the report view; if it is missing or
            // holds another control, nothing is shown.
            var step = TestPlanSteps.Where(t => t.Id == 5).FirstOrDefault();
            if (step != null && step.Control is Selvivik.TestPlans.Views.StressRunReportView)
            {
                StressRunReportView stressRunReportPreview = (StressRunReportView)step.Control;
                // Each call replaces the DataContext with a fresh view model, so earlier results
                // are not merged.
                stressRunReportPreview.DataContext = new StressRunReportViewModel(stressRunWebDetailsCollection);

            }
        }

        private async Task SaveReportsAsync()
        {
            await SaveDashboardCollection(StressDataCollection.ToList());
            // The BI connection in the shared tree is matched by id; if none matches,
            // Settings.UserCollection keeps its old value.
            var biModel = Selvivik.Data.TreeModelData.Instance.BIConnections.Children.Where(t => t.Id == BIModel.Id).FirstOrDefault();
            if (biModel != null)
            {
                Settings.UserCollection = biModel.Children;
            }
        }

        public async Task<bool> SaveScreenOneAction()
        {
            bool isValid = Validate();
            if (!isValid)
            {
                // On a server no alert is shown, but the save still fails.
                if (!GlobalSharedData.Instance.IsServer)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadAlert("Please fill in all the required fields.");
                    });
                }
                return false;
            }

            if (!GlobalSharedData.Instance.IsServer)
            {
                var parentPlan = Selvivik.Data.TreeModelData.Instance.TestPlanCollection.Where(t => t.TestPlanId == TestPlan.TestPlanId).FirstOrDefault();
                var existingPlan = parentPlan.Children.Where(t => t.Id == TestPlan.Id).FirstOrDefault();
                // A plan not yet among the parent's children clashes with any child of the same
                // name. A stored plan is left out of its own check: plan id 7 named "A" passes
                // beside itself but fails if child id 9 is also "A".
                if (existingPlan == null)
                {
                    var sameNamePlan = parentPlan.Children.Where(t => t.Name == TestPlan.Name).FirstOrDefault();
                    if (sameNamePlan != null)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadAlert("A test plan with this name already exists.");
                        });
                        return false;
                    }
                }
                else
                {
                    var duplicatePlan = parentPlan.Children.Where(t => t.Id != TestPlan.Id && t.Name == TestPlan.Name).FirstOrDefault();
                    if (duplicatePlan != null)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadAlert("A test plan with this name already exists.");
                        });
                        return false;
                    }
                }
            }

            // Settings are serialized before the event and the store, so both see the current
            // values.
            TestPlan.Settings = Settings.ToString();
            TestPlan.BIModel = BIModel;
            EventsHandler.RaiseOnSave(TestPlan, new CommonEventArgs());
            // The plan is stored: a new one is added (and gets its id), a stored one updated.
            try
            {
                if (TestPlan.Id <= 0) TestPlanManager.SaveToDataBase(TestPlan); else TestPlanManager.UpdateToDatabase(TestPlan);
            }
            catch (Exception)
            {
                // A storage failure returns false even though the save event has already been
                // raised.
                return false;
            }
            if (SelectedProgressItem.Id == 1 && !GlobalSharedData.Instance.IsServer)
            {
                // The task is not awaited, so its outcome does not change the return value.
                _ = SaveTestPlanGroups();
            }
            // Reports are loaded only for a stored plan whose dashboard data is still empty.
            if (TestPlan.Id > 0 && StressDataCollection.Count <= 0)
            {
                await LoadReportsCollection();
            }
            return true;
        }
    }
}
