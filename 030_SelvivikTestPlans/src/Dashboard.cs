/*
 * Builds a BIRegressionView for a test plan and sets a BIRegressionViewModel as its data context,
 * either empty or filled from a given plan. Each GetTestPlan call makes a new view and stores it
 * in control, so control holds the latest one. Execute and Reset throw NotSupportedException.
 */
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.Entities;
using Selvivik.TestPlans.ViewModel;
using Selvivik.TestPlans.Views;
using System;
using System.Linq;using System.Text;
using System.Threading.Tasks;
using Selvivik.Common;

namespace Selvivik.TestPlans
{
    public class Dashboard : ITestPlanTask
    {
        private Views.BIRegressionView _control = null;
        public void Execute()
        {
            throw new NotSupportedException();
        }

        public void Reset()
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Creates a view on first read if none has been set.
        /// </summary>
        public BIRegressionView control
        {
            get
            {
                if (_control == null)
                {
                    _control = new BIRegressionView();
                }
                return _control;
            }
            set
            {
                _control = value;
            }
        }
        public object GetTestPlan()
        {
            control = new BIRegressionView();
            control.DataContext = new BIRegressionViewModel();
            return control;
        }

        /// <summary>
        /// The argument must be a TestPlan, or the cast throws.
        /// </summary>
        public object GetTestPlan(object testPlan)
        {
            control = new BIRegressionView();
            TestPlan plan = (TestPlan)testPlan;
            BIRegressionViewModel model = new BIRegressionViewModel() {
                TestPlan = plan
            };
            DashboardSettings setting = new DashboardSettings();
            setting.LoadSettings(plan.Settings);
            model.Settings = setting;
            // Starts with the first step marked IsSelected, or null when no step is marked.
            model.SelectedProgressItem = model.TestPlanSteps.Where(r => r.IsSelected == true).FirstOrDefault();
            if (plan.BIModel != null)
            {
                // Looks up the plan's model in the view model's collection by both Mapping and
                // Name. Without a match, the first entry is used, which is null when the
                // collection is empty.
                var item = model.BICollection.Where(c => c.Mapping == plan.BIModel.Mapping && c.Name == plan.BIModel.Name).FirstOrDefault();
                if (item != null)
                {
                    model.BIModel = item;
                }
                else
                {
                    model.BIModel = model.BICollection.FirstOrDefault();
                }
            }
            model.Settings.LoadSettings(plan.Settings);

            // For a plan with an Id above zero, this opens the "Properties" node, matched
            // case-insensitively. It also moves the selection to the step with Id 1 when one
            // exists.
            if (model.TestPlan.Id > 0)
            {
                model.SelectedDCITEM = model.Root.Children.Where(r => r.Header.ToUpper() == "Properties".ToUpper()).FirstOrDefault();
                var firsttap = model.TestPlanSteps.Where(s => s.Id == 1).FirstOrDefault();
                if (firsttap != null)
                {
                    model.SelectedProgressItem = firsttap;
                }
            }
            control.DataContext = model;
            return control;
        }
    }
}
