using System.Collections.Generic;
using Selvivik.Common.Logging;
using Selvivik.Entities;

namespace Selvivik.TestPlans.Data
{
    public partial class DBHelper
    {
        /// <summary>
        /// Writes the end of a plan run to the log file: the plan, the run's message and the run
        /// of each of its test cases.
        /// </summary>
        public static void UpdateTestPlanRunLogFile(TestPlan testPlan, string message, Dictionary<int, int> tcRunMapping)
        {
            Logger4Net.Write(LogLevel.Info, string.Format("{0} run finished. {1}", testPlan.Name, message));
            foreach (KeyValuePair<int, int> tcRun in tcRunMapping)
            {
                Logger4Net.Write(LogLevel.Info, string.Format("{0} test case {1}: run {2}", testPlan.Name, tcRun.Key, tcRun.Value));
            }
        }
    }
}
