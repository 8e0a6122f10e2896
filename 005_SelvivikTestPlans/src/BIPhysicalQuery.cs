/*
 * Builds the WPF view for a physical-query test plan and gives it a view model as its DataContext.
 * The parameterless overload returns a view over a fresh view model. The other overload reads a
 * stored TestPlan and fills the view model from it: plan, settings, the chosen BI model, the
 * selected tree node and the progress step.
 */
using Selvivik.CommonControls.Model.PhysicalQuery;
using Selvivik.Entities;
using Selvivik.TestPlans.ViewModel;
using Selvivik.TestPlans.Views;
using System;
using System.Linq;
using System.Windows;

namespace Selvivik.TestPlans
{
    public class BIPhysicalQuery : ITestPlanTask
    {
        public void Execute()
        {
            throw new NotImplementedException();
        }

        public void Reset()
        {
            throw new NotImplementedException();
        }

        public object GetTestPlan()
        {
            var testControl = new BIPhysicalQueryView();
            var view = new BIPhysicalQueryViewModel();
            testControl.DataContext = view;
            return testControl;
        }

        /// <summary>
        /// The argument is cast to TestPlan, so any other type throws InvalidCastException, and
        /// null fails at the first use of plan.
        /// </summary>
        public object GetTestPlan(object testPlan)
        {
            var testControl = new BIPhysicalQueryView();
            TestPlan plan = (TestPlan)testPlan;
            var view = new BIPhysicalQueryViewModel();
            view.TestPlan = plan;
            PhysicalQuerySettings setting = new PhysicalQuerySettings();
            setting.LoadSettings(plan.Settings);
            view.Settings = setting;
            // The first step is the default selection. It is replaced below only when the plan has
            // an Id above zero and a step with Id 1 exists.
            view.SelectedProgressItem = view.TestPlanSteps.FirstOrDefault();
            if (plan.BIModel != null)
            {
                // The stored model is matched on Mapping and Name, not by reference. If nothing
                // matches, the first collection entry is used, or null when the collection is
                // empty.
                BIModel model = view.BICollection.Where(c => c.Mapping == plan.BIModel.Mapping && c.Name == plan.BIModel.Name).FirstOrDefault();
                if (model != null)
                {
                    view.BIModel = model;
                }
                else
                {
                    view.BIModel = view.BICollection.FirstOrDefault();
                }
            }

            view.Settings.LoadSettings(plan.Settings);

            // Only plans with Id above zero get the Properties node selected. The header match
            // ignores case through ToUpper.
            if (view.TestPlan.Id > 0)
            {
                view.SelectedDCITEM = view.Root.Children.Where(r => r.Header.ToUpper() == "Properties".ToUpper()).FirstOrDefault();
                ProgressBarItem item = view.TestPlanSteps.Where(s => s.Id == 1).FirstOrDefault();
                if (item != null)
                {
                    view.SelectedProgressItem = item;
                }
            }

            // DataContext is assigned only after the view model is fully set up.
            testControl.DataContext = view;
            return testControl;
        }
    }
}
