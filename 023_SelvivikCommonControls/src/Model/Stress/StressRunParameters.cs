/*
 * Carries the identity of a single stress run: user name, start time, run, test plan, plan run and
 * test case ids, and the BI model it targets.
 */
using Selvivik.Entities;
using System;

namespace Selvivik.CommonControls.Model.Stress
{
    public class StressRunParameters
    {
        public string UserName { get; set; }
        public DateTime RunStartTime { get; set; }
        public int RunId { get; set; }
        public int TestPlanId { get; set; }
        public int TestPlanRunId { get; set; }
        public int TestCaseId { get; set; }
        public BIModel BIModel { get; set; }
    }
}
