using System;
using Selvivik.Entities;

namespace Selvivik.TestSuites.Data
{
    /// <summary>
    /// One rule failure of a test suite run (a row of the RULE_FAILURES procedures): the rule,
    /// the suite object it failed on, its status, message and failure XML.
    /// </summary>
    public class RuleFailures
    {
        public int Failure_id { get; set; }
        public int TestSuite_Id { get; set; }
        public int ts_run_id { get; set; }
        public int ts_obj_id { get; set; }
        public string Rule_Id { get; set; }
        public BIModel BIModel { get; set; }
        public string FailureXML { get; set; }
        public string Message { get; set; }
        public TestSuiteStatus Status { get; set; }
        public DateTime? CreatedDate { get; set; }
        public DateTime? ModifiedDate { get; set; }
        public string Owner_Created { get; set; }
        public string Owner_updated { get; set; }
    }
}
