using Selvivik.Entities;

namespace Selvivik.TestSuites.Data
{
    /// <summary>
    /// The outcome of one suite object in a test suite run.
    /// </summary>
    public class TestSuiteRunHistory
    {
        public int TestSuite_Id { get; set; }
        public int ts_run_id { get; set; }
        public TestSuiteObjects TS_object { get; set; }
        public TestSuiteStatus Status { get; set; }
        public string Message { get; set; }
    }
}
