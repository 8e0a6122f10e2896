namespace Selvivik.Entities
{
    public partial class TestPlan
    {
        /// <summary>The plan this plan was made from in the plan tree (its parent); null for a root plan.</summary>
        public TestPlan BenchmarkTestPlan
        {
            get { return Parent; }
        }
    }
}
