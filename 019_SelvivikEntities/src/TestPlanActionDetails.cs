/*
 * Carries a test plan action together with its test plan.
 */
namespace Selvivik.Entities
{
    public class TestPlanActionDetails
    {
        public TestPlanAction TPAction{get; set;}
        public TestPlan TestPlan { get; set; }
    }
}
