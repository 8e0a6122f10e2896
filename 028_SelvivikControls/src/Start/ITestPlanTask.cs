namespace Selvivik
{
    /// <summary>
    /// A test-plan module's entry: gives the screen of a new plan, or of the plan passed in.
    /// </summary>
    public interface ITestPlanTask
    {
        void Execute();

        void Reset();

        object GetTestPlan();

        object GetTestPlan(object testPlan);
    }
}
