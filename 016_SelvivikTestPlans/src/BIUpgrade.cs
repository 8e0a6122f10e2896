using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.Entities;
using Selvivik.TestPlans.ViewModel;
using System;
using System.Linq;

namespace Selvivik.TestPlans
{
    /// <summary>
    /// The BIUpgrade module's entry: the upgrade wizard for a new plan or for the plan passed in.
    /// </summary>
    public class BIUpgrade : ITestPlanTask
    {
        public void Execute()
        {
            throw new NotSupportedException();
        }

        public void Reset()
        {
            throw new NotSupportedException();
        }

        public object GetTestPlan()
        {
            BIUpgradeView view = new BIUpgradeView()
            {
                DataContext = new BIUpgradeViewModel()
            };
            return view;
        }

        /// <summary>
        /// The argument must be a TestPlan, or the cast throws. The plan's two connections (those
        /// the connection tree holds; a plan without one has an empty model, which stays unchosen)
        /// and its saved upgrade settings are restored; a saved plan opens on step 1.
        /// </summary>
        public object GetTestPlan(object testPlan)
        {
            BIUpgradeView view = new BIUpgradeView();
            TestPlan plan = (TestPlan)testPlan;
            BIUpgradeViewModel viewModel = new BIUpgradeViewModel();
            viewModel.TestPlan = plan;

            UpgradeSettings settings = new UpgradeSettings();
            settings.LoadSettings(plan.Settings);
            viewModel.Settings = settings;

            viewModel.SelectedProgressItem = viewModel.TestPlanSteps.FirstOrDefault();
            if (plan.BIModel != null && plan.BIModel.Id > 0)
                viewModel.BIConnectionOne = plan.BIModel;
            if (plan.BIModelTwo != null && plan.BIModelTwo.Id > 0)
                viewModel.BIConnectionTwo = plan.BIModelTwo;

            if (plan.Id > 0)
            {
                var selectedStep = viewModel.TestPlanSteps.Where(s => s.Id == 1).FirstOrDefault();
                if (selectedStep != null)
                    viewModel.SelectedProgressItem = selectedStep;
            }
            view.DataContext = viewModel;
            return view;
        }
    }
}
