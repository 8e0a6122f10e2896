using System.Data.Common;
using System.Linq;
using Selvivik.Common.Data;
using Selvivik.Data;
using Selvivik.Entities;

namespace Selvivik.TestPlans.Data
{
    /// <summary>
    /// The repository connection the subject-area plan's data services work on: the repository of
    /// the BI connection set last.
    /// </summary>
    public static class DataConnection
    {
        private static BIModel _model;

        public static void SetBIModel(BIModel model)
        {
            _model = model;
        }

        public static DataServices Services
        {
            get { return new DataServices(_model); }
        }
    }

    /// <summary>The subject-area plan's repository work on the connection's repository.</summary>
    public class DataServices
    {
        private readonly BIModel _model;

        public DataServices(BIModel model)
        {
            _model = model;
        }

        /// <summary>
        /// Removes the subject areas stored for the plan that its current selection no longer
        /// holds, so that a changed selection replaces the stored one.
        /// </summary>
        public void DeleteSelectedTestPlanSubjectArea(TestPlan testPlan)
        {
            var kept = testPlan.SubjectArea_Collection.Select(r => r.Tc_Id).ToList();
            DBManager.AddDatabase(_model.Repository);
            Database database = DBManager.Databases[_model.Repository.Display_name];
            foreach (var stored in DBHelper.LoadTestCases(_model, testPlan).Where(r => !kept.Contains(r.Tc_Id)))
            {
                using (DbCommand cmd = DB.CreateProcedure(database, "DELETE_SUBJECTAREA_TESTCASE"))
                {
                    cmd.SetParameter("V_TC_ID", stored.Tc_Id);
                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                }
            }
        }
    }
}
