/*
 * Saves test-plan data to the repository database through stored procedures: the column selections
 * for a catalog view, and one record per test-plan run that is created before results are final
 * and updated once they are. Each method registers the model's repository with DBManager and looks
 * up its handle by display name. It then runs one or more procedures through DB, closing each
 * command inside its using block. CreateTestPlanRun returns the run id that UpdateTestPlanRun
 * needs, so it must run first for a given run. Each method catches and logs every exception
 * instead of rethrowing, so the only failure signal a caller gets is a run id of 0 from
 * CreateTestPlanRun.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Selvivik.Common;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.Common.Configuration;
using System.Data.Common;
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.Data;

namespace Selvivik.TestPlans.Data
{
	public partial class DBHelper
	{
		/// <summary>
		/// Registers the view rule with SAVENEW_VIEWRULE, then makes one
		/// INSERT_UPDATE_CATALOG_VIEW_COLUMNS call per column setting. If View_Column_Settings is
		/// empty, the rule is saved with no column rows.
		/// </summary>
		public static void Save_New_Rule(BIModel model, TestPlan testPlan, Catalog_View View)
		{
			try
			{
				ConfigurationHelper.SetCultureSettings();
				DBManager.AddDatabase(model.Repository);
				// The Databases lookup is keyed by Display_name, so it relies on the AddDatabase
				// call just before it for this repository.
				var db_handle = DBManager.Databases[model.Repository.Display_name];

				DbCommand command;
				using (var jobCommand = DB.CreateProcedure(db_handle, "SAVENEW_VIEWRULE"))
				{
					jobCommand.SetParameter("V_TESTPLAN_ID", testPlan.Id);
					jobCommand.SetParameter("V_T_CATALOG_VIEW_ID", View.ViewId);
					jobCommand.ExecuteNonQuery();
					DB.Close(jobCommand);
				}
				foreach (RunSettings item in View.View_Column_Settings)
				{
					using (command = DB.CreateProcedure(db_handle, "INSERT_UPDATE_CATALOG_VIEW_COLUMNS"))
					{
						command.SetParameter("V_TESTPLAN_ID", testPlan.Id);
						command.SetParameter("V_T_CATALOG_VIEW_ID", View.ViewId);
						command.SetParameter("V_COL_ID", item.Id);
						// Flags are sent as "Y"/"N" strings. The three view-level flags below are
						// the same for every column, so each column row carries a copy of them.
						command.SetParameter("V_IS_SELECTED", item.Is_Mapped ? "Y" : "N");
						command.SetParameter("V_IS_JOIN", item.Is_Joined ? "Y" : "N");
						command.SetParameter("V_ONLY_IN_BENCHMARK", View.OnlyinBenchmark ? "Y" : "N");
						command.SetParameter("V_ONLY_IN_RUN", View.OnlyinRun ? "Y" : "N");
						command.SetParameter("V_DATA_DIFFERENCES", View.JoinBased_Differences ? "Y" : "N");
						command.ExecuteNonQuery();
						DB.Close(command);
					}
				}


			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}
		}


		/// <summary>
		/// Deletes every stored column row for this plan and view, then inserts one row per current
		/// setting, so the stored selection ends up matching the list. If an insert throws, the
		/// exception is logged and the method returns, leaving the delete in place and only the
		/// rows inserted before the failure.
		/// </summary>
		public static void SaveorUpdateColumnSelection(BIModel model, TestPlan testPlan, Catalog_View View)
		{
			try
			{
				ConfigurationHelper.SetCultureSettings();
				DBManager.AddDatabase(model.Repository);
				var db_handle = DBManager.Databases[model.Repository.Display_name];

				using (var jobCommand = DB.CreateProcedure(db_handle, "DELETE_CATALOG_VIEW_COLUMNS"))
				{
					jobCommand.SetParameter("V_TESTPLAN_ID", testPlan.Id);
					jobCommand.SetParameter("V_T_CATALOG_VIEW_ID", View.ViewId);
					jobCommand.ExecuteNonQuery();
					DB.Close(jobCommand);
				}
				DbCommand command;
				foreach (RunSettings item in View.View_Column_Settings)
				{
					using (command = DB.CreateProcedure(db_handle, "INSERT_UPDATE_CATALOG_VIEW_COLUMNS"))
					{
						command.SetParameter("V_TESTPLAN_ID", testPlan.Id);
						command.SetParameter("V_T_CATALOG_VIEW_ID", View.ViewId);
						command.SetParameter("V_COL_ID", item.Id);
						command.SetParameter("V_IS_SELECTED", item.Is_Mapped ? "Y" : "N");
						command.SetParameter("V_IS_JOIN", item.Is_Joined ? "Y" : "N");
						command.SetParameter("V_ONLY_IN_BENCHMARK", View.OnlyinBenchmark ? "Y" : "N");
						command.SetParameter("V_ONLY_IN_RUN", View.OnlyinRun ? "Y" : "N");
						command.SetParameter("V_DATA_DIFFERENCES", View.JoinBased_Differences ? "Y" : "N");
						command.ExecuteNonQuery();
						DB.Close(command);
					}
				}
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}
		}


		/// <summary>
		/// Inserts a run record with status NotStarted and the counts so far. It returns the new id
		/// from the output parameter, or 0 if anything fails.
		/// </summary>
		public static int CreateTestPlanRun(BIModel model, TestPlan testPlan, List<EnvRunModel> results)
		{
			int runId = 0;
			string userName = string.Empty;

			// Scheduled server runs are recorded under the schedule user, and interactive runs
			// under the logged-in user.
			if (GlobalSharedData.Instance.IsServer)
			{
				userName = GlobalSharedData.Instance.ScheduleUser;
			}
			else
			{
				userName = TreeModelData.Instance.LoginCredentials.LoginUserName;
			}

			//Database handling for repository
			try
			{
				ConfigurationHelper.SetCultureSettings();
				DBManager.AddDatabase(model.Repository);
				var db_handle = DBManager.Databases[model.Repository.Display_name];

				using (var jobCommand = DB.CreateProcedure(db_handle, "INSERT_TESTPLAN_RUN"))
				{
					jobCommand.SetParameter("V_TP_ID", testPlan.Id);
					jobCommand.SetParameter("V_TP_NAME", testPlan.Name);
					jobCommand.SetParameter("V_BI_CONN_ID", model.Id);
					jobCommand.SetParameter("V_BI_USER", model.UserName);
					jobCommand.SetParameter("V_TP_TYPE", (int)testPlan.BIModel.ModelType);
					jobCommand.SetParameter("V_SETTINGS", testPlan.Settings);
					// Pass and KeyNotUnique count as successes, and Fail and DefinitionChanges as
					// failures. For example, Pass, KeyNotUnique, Fail and Error give total 4,
					// success 2, failed 1, error 1 and timeout 0.
					var successCount = results.Where(r => r.final_Run_Status == EStatus.Pass || r.final_Run_Status == EStatus.KeyNotUnique).Count();
					var totCount = results.Count;
					var failedCount = results.Where(r => r.final_Run_Status == EStatus.Fail || r.final_Run_Status == EStatus.DefinitionChanges).Count();
					var errCount = results.Where(r => r.final_Run_Status == EStatus.Error).Count();
					var timeout = results.Where(r => r.final_Run_Status == EStatus.TimedOut).Count();
					jobCommand.SetParameter("V_TOTAL_TC", totCount);
					jobCommand.SetParameter("V_SUCCESS_TC", successCount);
					jobCommand.SetParameter("V_FAILED_TC", failedCount);
					jobCommand.SetParameter("V_ERROR_TC", errCount);
					jobCommand.SetParameter("V_TIMEOUT_TC", timeout);
					jobCommand.SetParameter("V_STATUS", (int)EStatus.NotStarted);
					// 0 is passed here and read back after execution, so the procedure must fill
					// V_TP_RUN_ID as an output value.
					jobCommand.SetParameter("V_TP_RUN_ID", runId);
					jobCommand.SetParameter("V_RUN_USER", userName);
					// Unlike the column flags, this flag is passed as a char, not a string.
					jobCommand.SetParameter("V_IS_SERVER_RUN", GlobalSharedData.Instance.IsServer ? 'Y' : 'N');
					jobCommand.ExecuteNonQuery();
					// If the returned value does not parse as an integer, Parse throws. The catch
					// logs it, and runId stays 0.
					runId = Int32.Parse(jobCommand.GetParameterValue("V_TP_RUN_ID").ToString());

					DB.Close(jobCommand);
				}
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}
			return runId;
		}

		/// <summary>
		/// Rewrites the run record with final counts, an overall status and the ALM fields, then
		/// writes a RUN_FINISHED audit entry when the status could be decided.
		/// </summary>
		public static void UpdateTestPlanRun(BIModel model, TestPlan testPlan, List<EnvRunModel> results, int runId, string alm_status = "", string alm_Message = "", string alm_run_id = "0")
		{
			string user = string.Empty;
			if (GlobalSharedData.Instance.IsServer)
			{
				user = GlobalSharedData.Instance.ScheduleUser;
			}
			else
			{
				user = TreeModelData.Instance.LoginCredentials.LoginUserName;
			}
			//Database handling for repository
			try
			{
				ConfigurationHelper.SetCultureSettings();
				DBManager.AddDatabase(model.Repository);
				var db_handle = DBManager.Databases[model.Repository.Display_name];

				using (var jobCommand = DB.CreateProcedure(db_handle, "UPDATE_TESTPLAN_RUN"))
				{
					jobCommand.SetParameter("V_RUNID", runId);
					jobCommand.SetParameter("V_TP_ID", testPlan.Id);
					jobCommand.SetParameter("V_TP_NAME", testPlan.Name);
					jobCommand.SetParameter("V_BI_CONN_ID", model.Id);
					jobCommand.SetParameter("V_BI_USER", model.UserName);
					jobCommand.SetParameter("V_TP_TYPE", (int)testPlan.BIModel.ModelType);
					jobCommand.SetParameter("V_SETTINGS", testPlan.Settings);
					var successCount = results.Where(r => r.final_Run_Status == EStatus.Pass || r.final_Run_Status == EStatus.KeyNotUnique).Count();
					var totCount = results.Count;
					var failedCount = results.Where(r => r.final_Run_Status == EStatus.Fail || r.final_Run_Status == EStatus.DefinitionChanges).Count();
					var errCount = results.Where(r => r.final_Run_Status == EStatus.Error).Count();
					var timeout = results.Where(r => r.final_Run_Status == EStatus.TimedOut).Count();
					EStatus overAllRunStatus = EStatus.Unknown;

					// Checks are made in order: all successes, then any error, then any failure,
					// then any timeout. For example, total 5, success 3 and timeout 2 gives
					// TimedOut. Empty results give Pass, because 0 equals 0. Statuses in none of
					// the counted groups can leave the result Unknown.
					if (totCount == successCount)
					{
						overAllRunStatus = EStatus.Pass;
					}
					else if (errCount > 0)
					{
						overAllRunStatus = EStatus.Error;
					}
					else if (errCount == 0 && failedCount > 0)
					{
						overAllRunStatus = EStatus.Fail;
					}
					else if (errCount == 0 && failedCount == 0 && timeout > 0)
					{
						overAllRunStatus = EStatus.TimedOut;
					}


					jobCommand.SetParameter("V_TOTAL_TC", totCount);
					jobCommand.SetParameter("V_SUCCESS_TC", successCount);
					jobCommand.SetParameter("V_FAILED_TC", failedCount);
					jobCommand.SetParameter("V_ERROR_TC", errCount);
					jobCommand.SetParameter("V_TIMEOUT_TC", timeout);
					jobCommand.SetParameter("V_STATUS", (int)overAllRunStatus);
					jobCommand.SetParameter("V_RUN_USER", user);
					jobCommand.SetParameter("V_IS_SERVER_RUN", GlobalSharedData.Instance.IsServer ? 'Y' : 'N');
					//ALM
					jobCommand.SetParameter("V_ALM_STATUS", alm_status);
					jobCommand.SetParameter("V_ALM_MESSAGE", alm_Message);
					// An empty or null ALM run id is sent as "0".
					if (string.IsNullOrEmpty(alm_run_id))
					{
						alm_run_id = "0";
					}
					jobCommand.SetParameter("V_ALM_RUN_ID", alm_run_id);
					jobCommand.ExecuteNonQuery();
					DB.Close(jobCommand);

					// An Unknown status produces no audit entry. The audit uses the login user's
					// UserId, even on server runs.
					if (!overAllRunStatus.Equals(EStatus.Unknown))
					{
						DBManager.Insert_Audit_Information(model.Repository, TreeModelData.Instance.LoginCredentials.UserId,
							EVENT_TYPE.RUN_FINISHED, testPlan.Id, overAllRunStatus.ToString());
					}
				}

			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
				// The stack trace is also logged as a separate error entry.
				Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, ex.StackTrace);
			}

		}
	}
}
