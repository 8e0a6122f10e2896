/*
 * Builds the BI stress testing view, either with an empty view model or with one filled from a
 * given TestPlan. The fill path copies the plan's site, settings and advanced settings into a new
 * view model and picks the matching BI model. When the settings hold no users, it takes them from
 * the shared BIConnections tree. Plans with a positive Id also get the Properties node and step 1
 * selected, and the view model becomes the view's DataContext only at the end.
 */
using Selvivik.CommonControls.Model.Stress;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.TestPlans.ViewModel;
using Selvivik.TestPlans.Views;
using System.Linq;

namespace Selvivik.TestPlans
{
    public class BIStressTesting : ITestPlanTask
    {
        public void Execute() => throw new System.NotImplementedException();

        public void Reset() => throw new System.NotImplementedException();

        /// <summary>
        /// Returns a view bound to a fresh view model with no plan data loaded.
        /// </summary>
        public object GetTestPlan()
        {
            return new BIStressTestingView() { DataContext = new BIStressTestingViewModel() };
        }

        /// <summary>
        /// The argument must be a TestPlan; the cast throws for any other type.
        /// </summary>
        public object GetTestPlan(object testPlan)
        {
            var _view = new BIStressTestingView();

            var viewModel = new BIStressTestingViewModel();
            TestPlan plan = (TestPlan)testPlan;
            viewModel.TestPlan = plan;

            viewModel.Tab_Site = plan.Site_Name_One;
            // Default selection is the first step; it is replaced further down when the plan has
            // an Id and a step with Id 1 exists.
            viewModel.SelectedProgressItem = viewModel.TestPlanSteps.FirstOrDefault();
            var set = new StressSettings();
            set.LoadSettings(plan.Settings);
            viewModel.Settings = set;

            viewModel.Adv_Settings = plan.Adv_Settings;
            if (plan.BIModel != null)
            {
                // A stored model counts as a match only when both Mapping and Name agree;
                // otherwise the first entry is used, which is null if the collection is empty.
                BIModel bI = viewModel.BICollection.Where(c => c.Mapping == plan.BIModel.Mapping && c.Name == plan.BIModel.Name).FirstOrDefault();
                if (bI != null)
                {
                    viewModel.BIModelR = bI;
                }
                else
                {
                    viewModel.BIModelR = viewModel.BICollection.FirstOrDefault();
                }

            }

            // Users come from the connection tree only when none were loaded from the plan's
            // settings, so stored users are never overwritten.
            if (viewModel.BIModelR != null && viewModel.Settings.UserCollection.Count <= 0)
            {
                var BModel = Selvivik.Data.TreeModelData.Instance.BIConnections.Children.Where(w => w.Mapping.Equals(viewModel.BIModelR.Mapping.ToString(), System.StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                if (BModel != null)
                {
                    viewModel.Settings.UserCollection = Selvivik.Data.TreeModelData.Instance.BIConnections.Children.Where(w => w.Mapping.Equals(viewModel.BIModelR.Mapping.ToString(), System.StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault().Children;
                }

                // If no tree node matched, the collection is still empty and AdminUser becomes
                // null.
                viewModel.Settings.AdminUser = viewModel.Settings.UserCollection.FirstOrDefault();
            }

            if (viewModel.TestPlan.Id > 0)
            {
                // Both sides are upper-cased, so a header such as "properties" also matches.
                viewModel.SelectedDCITEM = viewModel.Root.Children.Where(r => r.Header.ToUpper() == "Properties".ToUpper()).FirstOrDefault();
                ProgressBarItem selectedItem = viewModel.TestPlanSteps.Where(s => s.Id == 1).FirstOrDefault();
                if (selectedItem != null)
                {
                    viewModel.SelectedProgressItem = selectedItem;
                }
            }

            _view.DataContext = viewModel; return _view;
        }
    }
}
