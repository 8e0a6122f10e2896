/*
 * Builds the host window for a BI functional test plan. It wraps the given plan in a
 * BIFunctionalHostViewModel, picks its BI connection and, for a saved plan, opens the first step.
 * The view model becomes the host's DataContext, and the host is returned as object.
 */
using Selvivik.CommonControls.Model;
using Selvivik.Common.Events;
using Selvivik.Entities;
using Selvivik.TestPlans.BIFunctionalTestPlan.ViewModels;
using Selvivik.TestPlans.BIFunctionalTestPlan.Views;
using System;
using System.Linq;

namespace Selvivik.TestPlans
{
    public class BIFunctional : ITestPlanTask
    {
        public void Execute() => throw new NotImplementedException();

        public void Reset() => throw new NotImplementedException();

        public object GetTestPlan() => (object)null;

        public object GetTestPlan(object testPlan)
        {
            BIFunctionalHost biFunctionalHost = new BIFunctionalHost();
            // The argument must be a TestPlan; any other non-null type makes this cast throw
            // InvalidCastException.
            TestPlan TestPlan = (TestPlan)testPlan;
            BIFunctionalHostViewModel functionalHostViewModel = new BIFunctionalHostViewModel() { TestPlan = TestPlan };
            if (TestPlan.BIModel != null)
            {
                // A connection counts as the plan's own only when both Mapping and Name match;
                // otherwise the first in the collection is taken, or null if the collection is
                // empty.
                BIModel biModel = functionalHostViewModel.BICollection.Where<BIModel>((Func<BIModel, bool>)(c => c.Mapping == TestPlan.BIModel.Mapping && c.Name == TestPlan.BIModel.Name)).FirstOrDefault<BIModel>();
                if (biModel != null)
                    functionalHostViewModel.Selected_BIConnection = biModel;
                else
                    functionalHostViewModel.Selected_BIConnection = functionalHostViewModel.BICollection.FirstOrDefault<BIModel>();
            }
            else
                functionalHostViewModel.Selected_BIConnection = functionalHostViewModel.BICollection.FirstOrDefault<BIModel>();
            // An Id above zero marks a stored plan, which opens on the "Properties" explorer item,
            // matched ignoring case, and on the step whose Id is 1.
            if (functionalHostViewModel.TestPlan.Id > 0)
            {
                functionalHostViewModel.CurrentExplorerItem = functionalHostViewModel.Root.Children.Where<ExplorerItem>((Func<ExplorerItem, bool>)(r => r.Header.ToUpper() == "Properties".ToUpper())).FirstOrDefault<ExplorerItem>();
                ProgressBarItem progressBarItem = functionalHostViewModel.TestPlanSteps.Where<ProgressBarItem>((Func<ProgressBarItem, bool>)(s => s.Id == 1)).FirstOrDefault<ProgressBarItem>();
                if (progressBarItem != null)
                {
                    functionalHostViewModel.CurrentStep = progressBarItem;
                    // Publishing the step through the shared event aggregator lets subscribers
                    // react to the same step the host now shows.
                    EventAggManager.Publish<ProgressBarItem>(functionalHostViewModel.CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
                }
            }
            biFunctionalHost.DataContext = (object)functionalHostViewModel;
            return (object)biFunctionalHost;
        }
    }
}
