/*
 * Runs comparison queries and saves upgrade test-case run results. Queries go either to a SQLite
 * file chosen by plan and case id, or to connection one's repository through DBManager. The two
 * duplicate checks run a source and a target duplicate query and report whether either returned
 * any rows. SaveResultToRunHistory writes one run row through a stored procedure, takes the new
 * run id from the output parameter, then saves each child run with that id as its parent. The
 * query and save methods catch and log exceptions instead of throwing, so a failure shows up as an
 * empty DataSet or a run left without a new Id.
 */
using System;
using System.Text;
using Selvivik.Entities;
using System.Data;
using Selvivik.Common.Data;
using System.IO;
using Selvivik.Data;
using Selvivik.Common.Logging;
using Selvivik.Common.Configuration;
using Selvivik.Common.Helper;

namespace Selvivik.CommonControls.Model.Upgrade
{
	public partial class UpgradeRunModel : SelvivikViewModelBase, IDisposable
	{
		#region SQLIte DataBase Run

		/// <summary>
		/// Runs a query against the per-plan, per-case SQLite file in the application's Database
		/// folder, named from tp_id then tc_id (tp_id 3, tc_id 17 gives SelvivikSQLLite3_17.db). Any
		/// failure is logged and an empty or partly filled DataSet is returned instead of throwing,
		/// so callers must check Tables.Count before reading.
		/// </summary>
		public static DataSet ExceuteSQLLIteQuery(UpgradeRunModel runModel, string sql, int tc_id, int tp_id)
		{
			// Created before the try so that any failure, including a missing database file or bad
			// SQL, still returns a usable (empty) DataSet.
			DataSet ds = new DataSet();
			try
			{
				ConfigurationHelper.SetCultureSettings();
				var sqlLiteDB = Path.Combine(ConfigurationHelper.AppDirectory, "Database", "SelvivikSQLLite" + tp_id + "_" + tc_id + ".db").ToString();

				var cs = @"Data Source=" + sqlLiteDB.ToString() + ";Version=3;New=False;Compress=True;";
				using (var connection = new System.Data.SQLite.SQLiteConnection(cs))
				{
					using (var command = connection.CreateCommand())
					{
						// The connection is opened only after the command is created, but before
						// the adapter fills from the command.
						connection.Open();
						command.CommandText = sql;
						System.Data.SQLite.SQLiteDataAdapter da = new System.Data.SQLite.SQLiteDataAdapter(command);
						// Fill adds one DataTable per result set, named "Table", "Table1" and so
						// on, so a single SELECT lands in Tables[0].
						da.Fill(ds);
						da.Dispose();
						// Errors from Close are swallowed, so only open, query or fill errors
						// reach the logger; the using blocks still dispose the connection.
						try
						{
							connection.Close();
						}
						catch
						{
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}
			return ds;
		}
		/// <summary>
		/// Returns true when at least one non-blank duplicate query returns at least one row from
		/// the SQLite file. Both query strings must be non-null, because Trim runs before the empty
		/// check and this method has no catch.
		/// </summary>
		private bool GetDuplicateCountSQLIte(UpgradeRunModel run_model, Queries dupQueries, int tc_id, int tp_id)
		{
			int srcCount = 0;
			int targetCount = 0;

			if (!string.IsNullOrEmpty(dupQueries.DuplicateQuerySource.Trim()))
			{
				var ds = ExceuteSQLLIteQuery(run_model, dupQueries.DuplicateQuerySource, tc_id, tp_id);
				// Both checks are needed because a failed query comes back as a DataSet with no
				// tables, not as an exception.
				if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
				{
					srcCount = ds.Tables[0].Rows.Count;
				}
			}
			if (!string.IsNullOrEmpty(dupQueries.DuplicateQueryTarget.Trim()))
			{
				var ds1 = ExceuteSQLLIteQuery(run_model, dupQueries.DuplicateQueryTarget, tc_id, tp_id);
				if (ds1.Tables.Count > 0 && ds1.Tables[0].Rows.Count > 0)
				{
					targetCount = ds1.Tables[0].Rows.Count;
				}
			}
			// Example: source query gives 0 rows and target gives 2, so srcCount is 0, targetCount
			// is 2, and the result is true. Only when both are 0 or blank is it false.
			if (srcCount > 0 || targetCount > 0)
			{
				return true;
			}
			return false;
		}
		#endregion

		/// <summary>
		/// Runs sql against the repository of connection one and returns the result as a table
		/// named "Table". On error the exception is logged and an empty DataSet is returned.
		/// </summary>
		public static DataSet ExecuteQuery(TestPlan testPlan, UpgradeRunModel runModel, string sql)
		{
			DataSet ds = new DataSet();
			try
			{
				ConfigurationHelper.SetCultureSettings();
				// Registration comes first because the lookup on the next line finds the database
				// by the repository's Display_name.
				DBManager.AddDatabase(runModel.Model.ConnectionOneModel.Repository);
				var db = DBManager.Databases[runModel.Model.ConnectionOneModel.Repository.Display_name];

				ds = Selvivik.Common.Data.DB.CreateDataSet(db, sql, "Table");
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}
			return ds;
		}

		/// <summary>
		/// Same rule as GetDuplicateCountSQLIte, but both queries run against connection one's
		/// repository through ExecuteQuery. A null query string throws from Trim before any query
		/// runs.
		/// </summary>
		private bool GetDuplicateCount(UpgradeRunModel run_model, Queries dupQueries)
		{
			int srcCount = 0;
			int targetCount = 0;

			if (!string.IsNullOrEmpty(dupQueries.DuplicateQuerySource.Trim()))
			{
				var ds = ExecuteQuery(Test_Plan, run_model, dupQueries.DuplicateQuerySource);
				if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
				{
					srcCount = ds.Tables[0].Rows.Count;
				}
			}
			if (!string.IsNullOrEmpty(dupQueries.DuplicateQueryTarget.Trim()))
			{
				var ds1 = ExecuteQuery(Test_Plan, run_model, dupQueries.DuplicateQueryTarget);
				if (ds1.Tables.Count > 0 && ds1.Tables[0].Rows.Count > 0)
				{
					targetCount = ds1.Tables[0].Rows.Count;
				}
			}
			if (srcCount > 0 || targetCount > 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Inserts one run-history row for runModel through the INSERT_UPGRADE_TC_RUN procedure and
		/// stores the returned run id in runModel.Id. Then it recurses into runModel.Children, so
		/// the rows are written depth-first, with each parent before its children.
		/// </summary>
		public static void SaveResultToRunHistory(UpgradeRunModel runModel,BIModel model, TestPlan testPlan)
		{
			try
			{
				ConfigurationHelper.SetCultureSettings();
				DBManager.AddDatabase(model.Repository);
				var db = DBManager.Databases[model.Repository.Display_name];
				using (var command = Selvivik.Common.Data.DB.CreateProcedure(db, "INSERT_UPGRADE_TC_RUN"))
				{
					command.SetParameter("V_TC_ID", runModel.Model.TestCaseId);
					command.SetParameter("V_TP_ID", testPlan.Id);
					command.SetParameter("V_TP_NAME", testPlan.Name);
					command.SetParameter("V_TP_RUN_ID", runModel.TestPlanRunId);
					command.SetParameter("V_REPORT_PATH", runModel.Model.ReportPath);
					command.SetParameter("V_CONN_ONE_ID", runModel.Model.ConnectionOneModel.Id);
					command.SetParameter("V_CONN_ONE_USER", runModel.Model.ConnectionOneModel.UserName);
					command.SetParameter("V_CONN_TWO_ID", runModel.Model.ConnectionTwoModel.Id);
					command.SetParameter("V_CONN_TWO_USER", runModel.Model.ConnectionTwoModel.UserName);
					command.SetParameter("V_PRE_STATUS", (int)runModel.PreRunModel.Status);
					command.SetParameter("V_PRE_START_TIME", runModel.PreRunModel.StartTime);
					command.SetParameter("V_PRE_END_TIME", runModel.PreRunModel.EndTime);
					command.SetParameter("V_PRE_ERROR", runModel.PreRunModel.Error);
					command.SetParameter("V_POST_STATUS", (int)runModel.PostRunModel.Status);
					command.SetParameter("V_POST_START_TIME", runModel.PostRunModel.StartTime);
					command.SetParameter("V_POST_END_TIME", runModel.PostRunModel.EndTime);
					command.SetParameter("V_POST_ERROR", runModel.PostRunModel.Error);
					if (!string.IsNullOrEmpty(runModel.Model.Parameters))
					{
						// Free-text fields such as parameters, differences, run settings,
						// disposition and serialized parameter collections are sent as UTF-16
						// bytes (Encoding.Unicode). Readers must decode them the same way. "AB"
						// becomes 4 bytes here, but only 2 in UTF-8.
						command.SetParameter("V_PARAMETERS", System.Text.Encoding.Unicode.GetBytes(runModel.Model.Parameters));
					}
					else
					{
						command.SetParameter("V_PARAMETERS", null);
					}
					// If no comparison result exists, the compared-row count is stored as 0 rather
					// than null.
					command.SetParameter("V_COMPARE_ROWS_COUNT", runModel.ComparedResults != null ? runModel.ComparedResults.ComparedRows : 0);
					command.SetParameter("V_DASHBOARD", runModel.Model.Dashboard);
					command.SetParameter("V_PAGE", runModel.Model.Page);
					if (!string.IsNullOrEmpty(runModel.DifferencesData))
					{
						command.SetParameter("V_DIFFERENCES_DATA", System.Text.Encoding.Unicode.GetBytes(runModel.DifferencesData));
					}
					else
					{
						command.SetParameter("V_DIFFERENCES_DATA", null);
					}
					command.SetParameter("V_PRE_DATA", runModel.PreRunModel.Data);
					command.SetParameter("V_POST_DATA", runModel.PostRunModel.Data);
					command.SetParameter("V_FORMAT", runModel.Model.SelectedFormat);
					command.SetParameter("V_TC_RUN_ID", runModel.Id);
					command.SetParameter("V_RUNSTATUS", (int)runModel.Status);
					command.SetParameter("V_DIFFERENCES", (int)runModel.Differences);
					if (!string.IsNullOrEmpty(runModel.Model.RunSettings_Xml))
					{
						command.SetParameter("V_RUN_SETTINGS", System.Text.Encoding.Unicode.GetBytes(runModel.Model.RunSettings_Xml));
					}
					else
					{
						command.SetParameter("V_RUN_SETTINGS", null);
					}
					// Each comparison category is sent as a status, a count and data. Null data is
					// sent as a null parameter.
					command.SetParameter("V_ONLY_IN_SRC_STATUS", (int)runModel.ONLY_IN_SRC_STATUS);
					command.SetParameter("V_ONLY_IN_SRC_CNT", runModel.ONLY_IN_SRC_Count);
					if (runModel.ONLY_IN_SRC_Data != null)
					{
						command.SetParameter("V_ONLY_IN_SRC_DATA", (string)runModel.ONLY_IN_SRC_Data);
					}
					else
					{
						command.SetParameter("V_ONLY_IN_SRC_DATA", null);
					}
					command.SetParameter("V_ONLY_IN_TGT_STATUS", (int)runModel.ONLY_IN_TGT_STATUS);
					command.SetParameter("V_ONLY_IN_TGT_CNT", runModel.ONLY_IN_TGT_Count);
					if (runModel.ONLY_IN_TGT_Data !=  null)
					{
						command.SetParameter("V_ONLY_IN_TGT_DATA", (string)runModel.ONLY_IN_TGT_Data);
					}
					else
					{
						command.SetParameter("V_ONLY_IN_TGT_DATA",  null);
					}
					command.SetParameter("V_DATA_DIFF_STATUS", (int)runModel.KEY_DATA_DIFF_STATUS);
					command.SetParameter("V_DATA_DIFF_CNT", runModel.KEY_DATA_DIFF_Count);
					if (runModel.KEY_DATA_DIFF_Data != null)
					{
						command.SetParameter("V_DATA_DIFF_DATA", (string)runModel.KEY_DATA_DIFF_Data);
					}
					else
					{
						command.SetParameter("V_DATA_DIFF_DATA", null);
					}
					command.SetParameter("V_MATCHED_DATA_STATUS", (int)runModel.MATCHED_VAL_STATUS);
					command.SetParameter("V_MATCHED_DATA_CNT", runModel.MATCHED_VAL_Count);
					if (runModel.MATCHED_VAL_Data != null)
					{
						command.SetParameter("V_MATCHED_DATA", (string)runModel.MATCHED_VAL_Data);
					}
					else
					{
						command.SetParameter("V_MATCHED_DATA", null);
					}
					command.SetParameter("V_DUPLICATE_SOURCE_STATUS", (int)runModel.DUPLICATE_SOURCE_STATUS);
					command.SetParameter("V_DUPLICATE_SOURCE_CNT", runModel.DUPLICATE_SOURCE_CNT);
					if (runModel.DUPLICATE_SOURCE_DATA != null)
					{
						command.SetParameter("V_DUPLICATE_SOURCE_DATA", (string)runModel.DUPLICATE_SOURCE_DATA);
					}
					else
					{
						command.SetParameter("V_DUPLICATE_SOURCE_DATA", null);
					}
					command.SetParameter("V_DUPLICATE_TARGET_STATUS", (int)runModel.DUPLICATE_TARGET_STATUS);
					command.SetParameter("V_DUPLICATE_TARGET_CNT", runModel.DUPLICATE_TARGET_CNT);
					if (runModel.DUPLICATE_TARGET_DATA != null)
					{
						command.SetParameter("V_DUPLICATE_TARGET_DATA", (string)runModel.DUPLICATE_TARGET_DATA);
					}
					else
					{
						command.SetParameter("V_DUPLICATE_TARGET_DATA", null);
					}

					// The query texts are encoded as UTF-8. This differs from the UTF-16 fields
					// above, so the two groups need different decoding when read back.
					if (!string.IsNullOrEmpty(runModel.Only_In_Src_Query))
					{
						command.SetParameter("V_ONLY_IN_SRC_QUERY", System.Text.Encoding.UTF8.GetBytes(runModel.Only_In_Src_Query));
					}
					else
					{
						command.SetParameter("V_ONLY_IN_SRC_QUERY", null);
					}
					if (!string.IsNullOrEmpty(runModel.Only_In_Target_Query))
					{
						command.SetParameter("V_ONLY_IN_TARGET_QUERY", System.Text.Encoding.UTF8.GetBytes(runModel.Only_In_Target_Query));
					}
					else
					{
						command.SetParameter("V_ONLY_IN_TARGET_QUERY", null);
					}
					if (!string.IsNullOrEmpty(runModel.Data_Diff_Query))
					{
						command.SetParameter("V_DATA_DIFF_QUERY", System.Text.Encoding.UTF8.GetBytes(runModel.Data_Diff_Query));
					}
					else
					{
						command.SetParameter("V_DATA_DIFF_QUERY", null);
					}
					if (!string.IsNullOrEmpty(runModel.Matched_Data_Query))
					{
						command.SetParameter("V_MATCHED_DATA_QUERY", System.Text.Encoding.UTF8.GetBytes(runModel.Matched_Data_Query));
					}
					else
					{
						command.SetParameter("V_MATCHED_DATA_QUERY", null);
					}
					if (!string.IsNullOrEmpty(runModel.DuplicateQuerySource))
					{
						command.SetParameter("V_DUPLICATE_SOURCE_QUERY", System.Text.Encoding.UTF8.GetBytes(runModel.DuplicateQuerySource));
					}
					else
					{
						command.SetParameter("V_DUPLICATE_SOURCE_QUERY", null);
					}
					if (!string.IsNullOrEmpty(runModel.DuplicateQueryTarget))
					{
						command.SetParameter("V_DUPLICATE_TARGET_QUERY", System.Text.Encoding.UTF8.GetBytes(runModel.DuplicateQueryTarget));
					}
					else
					{
						command.SetParameter("V_DUPLICATE_TARGET_QUERY", null);
					}

					command.SetParameter("V_TC_RUN_ID", 0);


					// An empty table name is passed as null.
					if (!string.IsNullOrEmpty(runModel.Source_Table_Name))
					{
						command.SetParameter("V_SOURCE_TABLE_NAME", runModel.Source_Table_Name);
					}
					else command.SetParameter("V_SOURCE_TABLE_NAME", null);

					if (!string.IsNullOrEmpty(runModel.Target_Table_Name))
					{
						command.SetParameter("V_TARGET_TABLE_NAME", runModel.Target_Table_Name);
					}
					else command.SetParameter("V_TARGET_TABLE_NAME", null);
					if (!string.IsNullOrEmpty(runModel.Disposition))
					{
						command.SetParameter("V_DISPOSITION", System.Text.Encoding.Unicode.GetBytes(runModel.Disposition));
					}
					else
					{
						command.SetParameter("V_DISPOSITION", null);
					}
					command.SetParameter("V_PRE_MARKUPS_DATA", runModel.PreRunModel.MarksData);
					command.SetParameter("V_PRE_FILTERS_DATA", runModel.PreRunModel.FiltersData);
					string data = string.Empty;
					// If serialization fails, data stays empty and the branch below sends null
					// instead of aborting the whole save.
					try
					{
						data = XmlHelper.Serialize(runModel.PreRunModel.ParametersCollection);
					}
					catch { }
					if (!string.IsNullOrEmpty(data))
					{
						command.SetParameter("V_PRE_PARAMS_DATA", System.Text.Encoding.Unicode.GetBytes(data));
					}
					else
					{
						command.SetParameter("V_PRE_PARAMS_DATA", null);
					}

					command.SetParameter("V_POST_MARKUPS_DATA", runModel.PostRunModel.MarksData);
					command.SetParameter("V_POST_FILTERS_DATA", runModel.PostRunModel.FiltersData);
					string data1 = string.Empty;
					try
					{
						// Same fallback as for the pre-run parameters: on a serialization error,
						// null is stored.
						data1 = XmlHelper.Serialize(runModel.PostRunModel.ParametersCollection);
					}
					catch { }
					if (!string.IsNullOrEmpty(data1))
					{
						command.SetParameter("V_POST_PARAMS_DATA", System.Text.Encoding.Unicode.GetBytes(data1));
					}
					else
					{
						command.SetParameter("V_POST_PARAMS_DATA", null);
					}
					command.SetParameter("V_PARENT_RUNID", runModel.Parent_RunId);
					command.SetParameter("V_MESSAGE", runModel.Message);
					command.SetParameter("V_FILTERS_DIFF_DATA", runModel.FiltersDifferences);
					command.ExecuteNonQuery();
					// The procedure's V_TC_RUN_ID value after execution becomes this run's Id. If
					// it is null or not an integer, int.Parse throws, the outer catch logs it, and
					// the children are not saved.
					runModel.Id = int.Parse(command.GetParameterValue("V_TC_RUN_ID").ToString());
					DB.Close(command);
				}
				// Each child gets the Id just assigned above before its own save. A child whose
				// save fails logs inside its own call, and the loop goes on to the next sibling.
				foreach (UpgradeRunModel runModel1 in runModel.Children)
				{
					runModel1.Parent_RunId = runModel.Id;
					SaveResultToRunHistory(runModel1, model, testPlan);
				}
			}
			catch (Exception ex)
			{
				// A failure anywhere before the Id is read leaves runModel.Id unchanged, and none
				// of its children are written.
				Logger4Net.WriteException(ex);
			}
		}
	}
}
