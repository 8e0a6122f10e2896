using System;
using System.Threading.Tasks;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;

namespace Selvivik.TestPlans.Data
{
    /// <summary>One message a step logged in a plan's run, as the repository stores it.</summary>
    public class Log_Row
    {
        public int RunID { get; set; }

        public int StepID { get; set; }

        public int StepRun { get; set; }

        public string LogMessage { get; set; }

        public string LogLevel { get; set; }

        public DateTime LogTime { get; set; }

        public string CreatedBy { get; set; }

        public DateTime CreatedTime { get; set; }
    }

    /// <summary>The audit of what the user does on the screens, kept in the repository's audit.</summary>
    public class AuditTrail
    {
        private static readonly AuditTrail instance = new AuditTrail();

        public static AuditTrail Instance { get { return instance; } }

        /// <summary>Records a UI operation (Save, Navigation …) with what it did, filed under the project.</summary>
        public void WriteUIOperations(string project, string operation, string message)
        {
            try
            {
                string text = string.IsNullOrEmpty(project) ? message : "[" + project + "] " + message;
                DBHelper.WriteAudit(TreeModelData.Instance.SelectedRepository, operation, 0, text);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }

    /// <summary>The stored content of the plans.</summary>
    public class TestPlanData
    {
        private static readonly TestPlanData instance = new TestPlanData();

        public static TestPlanData Instance { get { return instance; } }

        /// <summary>Brings the plan's stored subject areas in line with the plan.</summary>
        public Task UpdateSavedTestPlan(TestPlan testPlan)
        {
            return DBHelper.SaveSubjectAreaTestCase(testPlan.BIModel, testPlan, testPlan.SubjectArea_Collection);
        }
    }

    /// <summary>What the plans' runs may post to ALM.</summary>
    public static class BIModelTestPlanHelper
    {
        /// <summary>Whether a run's status is posted to the ALM test lab (setting TestLabEnabled).</summary>
        public static bool IsTestLabEnabled()
        {
            bool enabled;
            return bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["TestLabEnabled"], out enabled) && enabled;
        }
    }
}
