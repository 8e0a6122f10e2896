/*
 * Implements ITestPlanTask for rules only as a view factory: Execute and Reset throw
 * NotSupportedException, and GetTestPlan returns a BIRuleView bound to a new BIRuleViewModel.
 */
using Selvivik.TestPlans.Rules.ViewModel;
using Selvivik.TestPlans.Rules.Views;
using Selvivik.Entities;

namespace Selvivik.TestPlans
{
    public class Rule : ITestPlanTask
    {
        public void Execute()
        {
            throw new System.NotSupportedException();
        }

        public void Reset()
        {
            throw new System.NotSupportedException();
        }

        public object GetTestPlan()
        {
            var view = new BIRuleView();
            view.DataContext = new BIRuleViewModel();
            return view;
        }

        public object GetTestPlan(object testPlan)
        {
            var view = new BIRuleView();
            // Any argument that is not a RuleItem throws InvalidCastException. Null passes the
            // cast and becomes the view model's rule item.
            var rulezItem = (RuleItem)testPlan;
            var model = new BIRuleViewModel() { Rule_Item = rulezItem };
            view.DataContext = model;
            return view;
        }
    }
}
