using System;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Entities;

namespace Selvivik.AutomationServer.Tasks.Datacompare
{
    /// <summary>
    /// The automation server's data-validation engine. The server is not part of this program, so
    /// its calls fail as an unreachable server does, and the caller records the failure on the
    /// test case.
    /// </summary>
    public class DataValidationProcessor
    {
        public string GetDCSrcPagesDataSQL(TestPlan testPlan, DataCompareModel model)
        {
            throw new InvalidOperationException("The automation server is not reachable.");
        }
    }
}
