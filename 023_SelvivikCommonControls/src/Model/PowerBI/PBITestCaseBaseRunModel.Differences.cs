using Selvivik.Entities;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBITestCaseBaseRunModel
    {
        /// <summary>
        /// Runs the difference queries of a run in the repository of the run's connection; the
        /// procedure keeps their rows (at most rowscount) and counts with the run.
        /// </summary>
        public static void ExceuteDifferenceQueries_PowerBI(TestPlan testPlan, PBITestCaseBaseRunModel runModel, int rowscount)
        {
            ExceuteDifferenceQueries_PowerBI_Workschema(testPlan, runModel, rowscount, null);
        }
    }
}
