using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Collections.Generic;

namespace Selvivik.TestPlans.BIDataCompare.Data
{
    public partial class DBHelper
    {
        /// <summary>
        /// A new run of the plan: its run row is written (INSERT_TESTPLAN_RUN) and the id the
        /// repository gives it is returned, 0 when the insert fails. The row names the given
        /// connection, or the plan's when that connection has no repository (a query target).
        /// </summary>
        public static int GetNextTestPlanRunId(BIModel model, TestPlan testPlan)
        {
            return CreateTestPlanRun(RunConnection(model, testPlan), testPlan, new List<DataCompareRunModel>());
        }

        /// <summary>
        /// A run whose id is already given (a server run): its run row is written under that id.
        /// </summary>
        public static void InsertNewRunId(BIModel model, TestPlan testPlan, int runId)
        {
            CreateTestPlanRun(RunConnection(model, testPlan), testPlan, new List<DataCompareRunModel>(), runId);
        }

        /// <summary>
        /// The run's summary before its test cases run: the number of queued test cases, status
        /// Running (UPDATE_TESTPLAN_RUN).
        /// </summary>
        public static void InsertIntoRunSummaryTable(BIModel model, TestPlan testPlan, int testCaseCount, int runId)
        {
            BIModel connection = RunConnection(model, testPlan);
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(connection.Repository);
                var database = DBManager.Databases[connection.Repository.Display_name];
                using (var command = DB.CreateProcedure(database, "UPDATE_TESTPLAN_RUN"))
                {
                    command.SetParameter("V_RUNID", runId);
                    command.SetParameter("V_TP_ID", testPlan.Id);
                    command.SetParameter("V_TP_NAME", testPlan.Name);
                    command.SetParameter("V_BI_CONN_ID", connection.Id);
                    command.SetParameter("V_BI_USER", connection.UserName);
                    command.SetParameter("V_TP_TYPE", (int)testPlan.BIModel.ModelType);
                    command.SetParameter("V_SETTINGS", testPlan.Settings);
                    command.SetParameter("V_TOTAL_TC", testCaseCount);
                    command.SetParameter("V_SUCCESS_TC", 0);
                    command.SetParameter("V_FAILED_TC", 0);
                    command.SetParameter("V_ERROR_TC", 0);
                    command.SetParameter("V_TIMEOUT_TC", 0);
                    command.SetParameter("V_STATUS", (int)EStatus.Running);
                    command.SetParameter("V_RUN_USER", GlobalSharedData.Instance.IsServer ? GlobalSharedData.Instance.ScheduleUser : TreeModelData.Instance.LoginCredentials.LoginUserName);
                    command.SetParameter("V_IS_SERVER_RUN", GlobalSharedData.Instance.IsServer ? 'Y' : 'N');
                    command.SetParameter("V_ALM_STATUS", string.Empty);
                    command.SetParameter("V_ALM_MESSAGE", string.Empty);
                    command.SetParameter("V_ALM_RUN_ID", "0");
                    command.ExecuteNonQuery();
                    DB.Close(command);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private static BIModel RunConnection(BIModel model, TestPlan testPlan)
        {
            return model != null && model.Repository != null ? model : testPlan.BIModel;
        }
    }
}
