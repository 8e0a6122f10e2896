/*
 * Builds the BI subject area test plan view, either blank or bound to an existing plan.
 * GetTestPlan(object) casts its argument to a plan, wraps it in a view model, loads the plan's
 * settings and restores the saved BI connection and user by matching them against the view model's
 * collections. For a plan with a positive Id it also selects the Properties item and step 1, then
 * publishes that step through the application event aggregator. Execute and Reset do nothing.
 */
using Selvivik.Common.Events;
using Selvivik.Lib;
using Selvivik.Entities;
using System;
using System.Linq;
using Selvivik.TestPlans.BISubjectArea.Behaviors;
using Selvivik.TestPlans.ViewModel;

namespace Selvivik.TestPlans
{
    public class SubjectArea : ITestPlanTask
    {
        public void Execute()
        {
        }

        public void Reset()
        {
        }

        public object GetTestPlan()
        {
            return new View.BISubjectAreaView { DataContext = new BISubjectAreaViewModel() };
        }

        public object GetTestPlan(object testPlan)
        {
            var retVal = new View.BISubjectAreaView();

            // A non-TestPlan argument throws InvalidCastException here, and a null argument passes
            // the cast but fails when the next lines read its members.
            var plan = (TestPlan)testPlan;

            var viewModel = new BISubjectAreaViewModel { TestPlan = plan };

            var settings = new CommonControls.Model.SubjectArea.SubjectAreaSettings();
            settings.LoadSettings(plan.Settings);
            viewModel.Settings = settings;

            if (plan.BIModel != null)
            {
                // A connection matches only when both Mapping and Name agree; with no match the
                // first connection is chosen, or null if the collection is empty.
                var model = viewModel.BICollection.Where(c => ((c.Mapping == plan.BIModel.Mapping) && (c.Name == plan.BIModel.Name))).FirstOrDefault();
                if (model != null)
                {
                    viewModel.Selected_bIConnection = model;
                }
                else
                {
                    viewModel.Selected_bIConnection = viewModel.BICollection.FirstOrDefault();
                }
            }

            if (plan.BIModelTwo != null)
            {
                var userModel = viewModel.UserCollection.Where(b => b.Id == plan.BIModelTwo.Id).FirstOrDefault();
                if (userModel != null)
                {
                    viewModel.Selected_bIUser = userModel;
                }
                else
                {
                    // Unlike the connection fallback, an unmatched user falls back to the last
                    // entry in the collection.
                    viewModel.Selected_bIUser = viewModel.UserCollection.LastOrDefault();
                }
            }

            // Plans with Id 0 or below skip this block, so no item or step is preselected.
            if (viewModel.TestPlan.Id > 0)
            {
                // A saved plan is opened for editing: its stored subject areas are read back.
                plan.Is_EditItemSelected = true;
                // Headers are compared after ToUpper, so "properties" or "PROPERTIES" also match;
                // a child with a null Header would throw.
                viewModel.SelectedDCITEM = viewModel.Root.Children.Where(r => r.Header.ToUpper() == "Properties".ToUpper()).FirstOrDefault();
                var step = viewModel.TestPlanSteps.Where(s => s.Id == 1).FirstOrDefault();
                // The step is published only when a step with Id 1 exists.
                if (step != null)
                {
                    viewModel.CurrentStep = step;
                    EventAggManager.Publish(viewModel.CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
                }

            }

            retVal.DataContext = viewModel;
            return retVal;
        }
    }
}
