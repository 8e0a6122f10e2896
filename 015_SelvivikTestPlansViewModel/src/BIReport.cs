using Selvivik.Entities;
using Selvivik.TestPlans.ViewModel;
using Selvivik.TestPlans.Views;
using System;
using System.Linq;

namespace Selvivik.TestPlans
{
    /// <summary>
    /// The BIReport module's entry: the report test wizard for a new plan or for the plan passed in.
    /// </summary>
    public class BIReport : ITestPlanTask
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
            BIReportView view = new BIReportView()
            {
                DataContext = new BIReportViewModel()
            };
            return view;
        }

        /// <summary>
        /// The argument must be a TestPlan, or the cast throws. The saved connection is matched on
        /// mapping and name among the listed ones, else the first is used; a saved plan opens on step 1.
        /// </summary>
        public object GetTestPlan(object testPlan)
        {
            BIReportView view = new BIReportView();
            TestPlan plan = (TestPlan)testPlan;
            BIReportViewModel model = new BIReportViewModel()
            {
                TestPlan = plan
            };
            model.SelectedProgressItem = model.TestPlanSteps.Where(r => r.IsSelected == true).FirstOrDefault();
            if (plan.BIModel != null)
            {
                var item = model.BICollection.Where(c => c.Mapping == plan.BIModel.Mapping && c.Name == plan.BIModel.Name).FirstOrDefault();
                model.BIModelR = item ?? model.BICollection.FirstOrDefault();
            }
            model.Settings.LoadSettings(plan.Settings);
            if (plan.Id > 0)
            {
                var firstStep = model.TestPlanSteps.Where(s => s.Id == 1).FirstOrDefault();
                if (firstStep != null)
                    model.SelectedProgressItem = firstStep;
            }
            view.DataContext = model;
            return view;
        }
    }
}
