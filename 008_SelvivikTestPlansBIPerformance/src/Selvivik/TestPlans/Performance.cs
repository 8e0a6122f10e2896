/*
 * Builds the BI performance test plan view with its view model, either empty or filled from a
 * given TestPlan. The overload taking a plan casts it to TestPlan, loads its settings string, then
 * selects the matching BI connection and user from the view model's collections, with fallbacks
 * when no match exists. For a plan with a positive Id it also selects a properties node and step
 * 1, then attaches the view model to the view.
 */
using Selvivik.Entities;
using System;
using System.Linq;
using Selvivik.Common.Events;
using Selvivik.TestPlans.BIPerformance.Views;
using Selvivik.TestPlans.BIPerformance.ViewModel;
namespace Selvivik.TestPlans
{
   public class Performance :ITestPlanTask
    {
        #region ITestplanTask Implementation
        public void Execute()
        {
        }

        public void Reset()
        {
        }
        #endregion

        public object GetTestPlan()
        {
            return new BIPerformanceView() { DataContext = new PerformanceViewModel() };
        }
        public object GetTestPlan(object testPlan)
        {
            BIPerformanceView performance = new BIPerformanceView();
            // A non-TestPlan argument throws InvalidCastException here; a null argument passes the
            // cast but fails at plan.Settings.
            TestPlan plan = (TestPlan)testPlan;
            PerformanceViewModel maincontext = new PerformanceViewModel() { TestPlan = plan };
            CommonControls.Model.Performance.PerformanceSettings settings = new CommonControls.Model.Performance.PerformanceSettings();
            // A null or empty settings string keeps the defaults of a new PerformanceSettings.
            if (!string.IsNullOrEmpty(plan.Settings))
            {
                settings.LoadSettings(plan.Settings);
            }
            maincontext.Settings = settings;
            if (plan.BIModel != null)
            {
                // A connection matches only if both Mapping and Name are equal; without a match
                // the first connection is used, or null if BICollection is empty.
                BIModel bIConnction = maincontext.BICollection.Where(c => (c.Mapping == plan.BIModel.Mapping && c.Name == plan.BIModel.Name)).FirstOrDefault();
                if (bIConnction != null)
                {
                    maincontext.Selected_bIConnection = bIConnction;
                }
                else
                {
                    maincontext.Selected_bIConnection = maincontext.BICollection.FirstOrDefault();

                }

            }
            else
            {
                maincontext.Selected_bIConnection = maincontext.BICollection.FirstOrDefault();
            }
            if (plan.BIModelTwo != null)
            {
                BIModel user = maincontext.UserCollection.Where(b => b.Id == plan.BIModelTwo.Id).FirstOrDefault();
                if (user != null)
                {
                    maincontext.Selected_bIUser = user;
                }
                else
                {
                    // Without a matching Id the fallback is the last user, not the first.
                    maincontext.Selected_bIUser = maincontext.UserCollection.LastOrDefault();

                }

            }
            else
            {
                // Here the first user is written to the plan, not to Selected_bIUser.
                plan.BIModelTwo = maincontext.UserCollection.FirstOrDefault();
            }

            if (maincontext.TestPlan.Id > 0)
            {
                // Headers are compared upper-cased, so "properties" also matches; a null Header
                // would throw.
                maincontext.SelectedDCITEM = maincontext.Root.Children.Where(r => r.Header.ToUpper() == "Properties".ToUpper()).FirstOrDefault();
                ProgressBarItem SelectedStep = maincontext.TestPlanSteps.Where(s => s.Id == 1).FirstOrDefault();
                if (SelectedStep != null)
                {
                    maincontext.CurrentStep = SelectedStep;
                    // For reselecting the menu
                    EventAggManager.Publish(maincontext.CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
                }
            }
            performance.DataContext = maincontext;
            return performance;
        }
    }
}
