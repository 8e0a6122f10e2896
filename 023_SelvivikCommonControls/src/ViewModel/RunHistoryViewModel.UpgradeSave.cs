/*
 * Writes one upgrade test-case run, and recursively all of its child runs, to the repository
 * database through the INSERT_UPGRADE_TC_RUN stored procedure. UpgradeSaveTestCaseRuns maps
 * several sources onto procedure parameters: the run model, its pre-run and post-run sub-models,
 * the test plan and the two connection models. Along the way it turns long text into byte arrays
 * and empty text into null. After the procedure runs, the id read back from V_TC_RUN_ID is stored
 * on the run model, and only then are the children saved, each with that id as its parent. Errors
 * are logged, not thrown.
 */
using System;
using System.Text;

using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.CommonControls.Model.Upgrade;

namespace Selvivik.CommonControls.ViewModel
{
    public partial class RunHistoryViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// Precondition: testPlan, bIModel.Repository, runModel.Model, its two connection models,
        /// PreRunModel, PostRunModel and Children are dereferenced without checks, so a null among
        /// them throws and is only logged. testPlan and bIModel are passed unchanged down the
        /// recursion, so a whole run tree is written to the same database under the same plan.
        /// </summary>
        public static void UpgradeSaveTestCaseRuns(TestPlan testPlan, BIModel bIModel, UpgradeRunModel runModel)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();

                // Runs on every invocation, including each recursive child save, before the
                // database is fetched by the repository's display name.
                DBManager.AddDatabase(bIModel.Repository);
                Database database = DBManager.Databases[bIModel.Repository.Display_name];

                // The using block disposes the command even when setting a parameter or executing
                // throws; DB.Close further down is reached only when execution and id parsing
                // succeed.
                using (System.Data.Common.DbCommand cmd = DB.CreateProcedure(database, "INSERT_UPGRADE_TC_RUN"))
                {
                    cmd.SetParameter("V_TC_ID", runModel.Model.TestCaseId);
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    cmd.SetParameter("V_TP_NAME", testPlan.Name);
                    cmd.SetParameter("V_TP_RUN_ID", runModel.TestPlanRunId);
                    cmd.SetParameter("V_REPORT_PATH", runModel.Model.ReportPath);

                    // Only the id and user name of each connection are stored with the run.
                    cmd.SetParameter("V_CONN_ONE_ID", runModel.Model.ConnectionOneModel.Id);
                    cmd.SetParameter("V_CONN_ONE_USER", runModel.Model.ConnectionOneModel.UserName);
                    cmd.SetParameter("V_CONN_TWO_ID", runModel.Model.ConnectionTwoModel.Id);
                    cmd.SetParameter("V_CONN_TWO_USER", runModel.Model.ConnectionTwoModel.UserName);

                    // Statuses are enums sent as their integer values, so the stored numbers
                    // follow the enum's numeric values.
                    cmd.SetParameter("V_PRE_STATUS", (int)runModel.PreRunModel.Status);
                    cmd.SetParameter("V_PRE_START_TIME", runModel.PreRunModel.StartTime);
                    cmd.SetParameter("V_PRE_END_TIME", runModel.PreRunModel.EndTime);
                    cmd.SetParameter("V_PRE_ERROR", runModel.PreRunModel.Error);

                    cmd.SetParameter("V_POST_STATUS", (int)runModel.PostRunModel.Status);
                    cmd.SetParameter("V_POST_START_TIME", runModel.PostRunModel.StartTime);
                    cmd.SetParameter("V_POST_END_TIME", runModel.PostRunModel.EndTime);
                    cmd.SetParameter("V_POST_ERROR", runModel.PostRunModel.Error);

                    // Null and empty text are both sent as null rather than as a zero-length
                    // array. Non-empty text is encoded as UTF-16 (Encoding.Unicode), two bytes per
                    // character here: "ab" becomes 4 bytes.
                    if (!string.IsNullOrEmpty(runModel.Model.Parameters))
                        cmd.SetParameter("V_PARAMETERS", Encoding.Unicode.GetBytes(runModel.Model.Parameters));
                    else
                        cmd.SetParameter("V_PARAMETERS", null);

                    // A run with no comparison results records 0 compared rows instead of failing
                    // on null.
                    cmd.SetParameter("V_COMPARE_ROWS_COUNT", runModel.ComparedResults != null ? runModel.ComparedResults.ComparedRows : 0);
                    cmd.SetParameter("V_DASHBOARD", runModel.Model.Dashboard);
                    cmd.SetParameter("V_PAGE", runModel.Model.Page);

                    if (!string.IsNullOrEmpty(runModel.DifferencesData))
                        cmd.SetParameter("V_DIFFERENCES_DATA", Encoding.Unicode.GetBytes(runModel.DifferencesData));
                    else
                        cmd.SetParameter("V_DIFFERENCES_DATA", null);

                    cmd.SetParameter("V_PRE_DATA", runModel.PreRunModel.Data);
                    cmd.SetParameter("V_POST_DATA", runModel.PostRunModel.Data);
                    cmd.SetParameter("V_FORMAT", runModel.Model.SelectedFormat);
                    cmd.SetParameter("V_TC_RUN_ID", runModel.Id);
                    cmd.SetParameter("V_RUNSTATUS", (int)runModel.Status);
                    cmd.SetParameter("V_DIFFERENCES", (int)runModel.Differences);

                    if (!string.IsNullOrEmpty(runModel.Model.RunSettings_Xml))
                        cmd.SetParameter("V_RUN_SETTINGS", Encoding.Unicode.GetBytes(runModel.Model.RunSettings_Xml));
                    else
                        cmd.SetParameter("V_RUN_SETTINGS", null);
                    // Each result category sends a status, a count and data; the data is passed as
                    // it stands when present and as null otherwise.
                    cmd.SetParameter("V_ONLY_IN_SRC_STATUS", (int)runModel.ONLY_IN_SRC_STATUS);
                    cmd.SetParameter("V_ONLY_IN_SRC_CNT", runModel.ONLY_IN_SRC_Count);
                    if (runModel.ONLY_IN_SRC_Data != null)
                        cmd.SetParameter("V_ONLY_IN_SRC_DATA", runModel.ONLY_IN_SRC_Data);
                    else
                        cmd.SetParameter("V_ONLY_IN_SRC_DATA", null);
                    cmd.SetParameter("V_ONLY_IN_TGT_STATUS", (int)runModel.ONLY_IN_TGT_STATUS);
                    cmd.SetParameter("V_ONLY_IN_TGT_CNT", runModel.ONLY_IN_TGT_Count);
                    if (runModel.ONLY_IN_TGT_Data != null)
                        cmd.SetParameter("V_ONLY_IN_TGT_DATA", runModel.ONLY_IN_TGT_Data);
                    else
                        cmd.SetParameter("V_ONLY_IN_TGT_DATA", null);
                    cmd.SetParameter("V_DATA_DIFF_STATUS", (int)runModel.KEY_DATA_DIFF_STATUS);
                    cmd.SetParameter("V_DATA_DIFF_CNT", runModel.KEY_DATA_DIFF_Count);
                    if (runModel.KEY_DATA_DIFF_Data != null)
                        cmd.SetParameter("V_DATA_DIFF_DATA", runModel.KEY_DATA_DIFF_Data);
                    else
                        cmd.SetParameter("V_DATA_DIFF_DATA", null);
                    cmd.SetParameter("V_MATCHED_DATA_STATUS", (int)runModel.MATCHED_VAL_STATUS);
                    cmd.SetParameter("V_MATCHED_DATA_CNT", runModel.MATCHED_VAL_Count);
                    if (runModel.MATCHED_VAL_Data != null)
                        cmd.SetParameter("V_MATCHED_DATA", runModel.MATCHED_VAL_Data);
                    else
                        cmd.SetParameter("V_MATCHED_DATA", null);
                    cmd.SetParameter("V_DUPLICATE_SOURCE_STATUS", (int)runModel.DUPLICATE_SOURCE_STATUS);
                    cmd.SetParameter("V_DUPLICATE_SOURCE_CNT", runModel.DUPLICATE_SOURCE_CNT);
                    if (runModel.DUPLICATE_SOURCE_DATA != null)
                        cmd.SetParameter("V_DUPLICATE_SOURCE_DATA", runModel.DUPLICATE_SOURCE_DATA);
                    else
                        cmd.SetParameter("V_DUPLICATE_SOURCE_DATA", null);
                    cmd.SetParameter("V_DUPLICATE_TARGET_STATUS", (int)runModel.DUPLICATE_TARGET_STATUS);
                    cmd.SetParameter("V_DUPLICATE_TARGET_CNT", runModel.DUPLICATE_TARGET_CNT);
                    if (runModel.DUPLICATE_TARGET_DATA != null)
                        cmd.SetParameter("V_DUPLICATE_TARGET_DATA", runModel.DUPLICATE_TARGET_DATA);
                    else
                        cmd.SetParameter("V_DUPLICATE_TARGET_DATA", null);
                    // Query texts are encoded as UTF-8, unlike the UTF-16 fields above, so readers
                    // must decode each column with its matching encoding; "ab" becomes 2 bytes
                    // here.
                    if (!string.IsNullOrEmpty(runModel.Only_In_Src_Query))
                        cmd.SetParameter("V_ONLY_IN_SRC_QUERY", Encoding.UTF8.GetBytes(runModel.Only_In_Src_Query));
                    else
                        cmd.SetParameter("V_ONLY_IN_SRC_QUERY", null);
                    if (!string.IsNullOrEmpty(runModel.Only_In_Target_Query))
                        cmd.SetParameter("V_ONLY_IN_TARGET_QUERY", Encoding.UTF8.GetBytes(runModel.Only_In_Target_Query));
                    else
                        cmd.SetParameter("V_ONLY_IN_TARGET_QUERY", null);
                    if (!string.IsNullOrEmpty(runModel.Data_Diff_Query))
                        cmd.SetParameter("V_DATA_DIFF_QUERY", Encoding.UTF8.GetBytes(runModel.Data_Diff_Query));
                    else
                        cmd.SetParameter("V_DATA_DIFF_QUERY", null);
                    if (!string.IsNullOrEmpty(runModel.Matched_Data_Query))
                        cmd.SetParameter("V_MATCHED_DATA_QUERY", Encoding.UTF8.GetBytes(runModel.Matched_Data_Query));
                    else
                        cmd.SetParameter("V_MATCHED_DATA_QUERY", null);
                    if (!string.IsNullOrEmpty(runModel.DuplicateQuerySource))
                        cmd.SetParameter("V_DUPLICATE_SOURCE_QUERY", Encoding.UTF8.GetBytes(runModel.DuplicateQuerySource));
                    else
                        cmd.SetParameter("V_DUPLICATE_SOURCE_QUERY", null);
                    if (!string.IsNullOrEmpty(runModel.DuplicateQueryTarget))
                        cmd.SetParameter("V_DUPLICATE_TARGET_QUERY", Encoding.UTF8.GetBytes(runModel.DuplicateQueryTarget));
                    else
                        cmd.SetParameter("V_DUPLICATE_TARGET_QUERY", null);


                    // V_TC_RUN_ID is given 0 here after runModel.Id was assigned to it above; its
                    // value after execution is what becomes runModel.Id.
                    cmd.SetParameter("V_TC_RUN_ID", 0);

                    // When a table name is null or empty, null is sent, as for the byte fields.
                    if (!string.IsNullOrEmpty(runModel.Source_Table_Name))
                    {
                        // Table names are sent as plain strings, not as byte arrays.
                        cmd.SetParameter("V_SOURCE_TABLE_NAME", runModel.Source_Table_Name);
                    }
                    else cmd.SetParameter("V_SOURCE_TABLE_NAME", null);
                    if (!string.IsNullOrEmpty(runModel.Target_Table_Name))
                    {
                        cmd.SetParameter("V_TARGET_TABLE_NAME", runModel.Target_Table_Name);
                    }
                    else cmd.SetParameter("V_TARGET_TABLE_NAME", null);
                    // Disposition uses UTF-16 like the other text blobs, not the UTF-8 used for
                    // the queries.
                    if (!string.IsNullOrEmpty(runModel.Disposition))
                        cmd.SetParameter("V_DISPOSITION", Encoding.Unicode.GetBytes(runModel.Disposition));
                    else
                        cmd.SetParameter("V_DISPOSITION", null);


                    // Markups and filters data are passed as they stand, without the null-or-empty
                    // check the text fields get.
                    cmd.SetParameter("V_PRE_MARKUPS_DATA", runModel.PreRunModel.MarksData);
                    cmd.SetParameter("V_PRE_FILTERS_DATA", runModel.PreRunModel.FiltersData);
                    // If serialization throws, the exception is swallowed without logging and
                    // preParams stays empty, so V_PRE_PARAMS_DATA receives null and the save
                    // continues.
                    string preParams = string.Empty;
                    try
                    {
                        preParams = XmlHelper.Serialize(runModel.PreRunModel.ParametersCollection);
                    }
                    catch
                    {

                    }

                    if (!string.IsNullOrEmpty(preParams))
                        cmd.SetParameter("V_PRE_PARAMS_DATA", Encoding.Unicode.GetBytes(preParams));
                    else
                        cmd.SetParameter("V_PRE_PARAMS_DATA", null);

                    cmd.SetParameter("V_POST_MARKUPS_DATA", runModel.PostRunModel.MarksData);
                    cmd.SetParameter("V_POST_FILTERS_DATA", runModel.PostRunModel.FiltersData);

                    // Same handling as the pre-run parameters: a serialization failure silently
                    // yields a null V_POST_PARAMS_DATA.
                    string postParams = string.Empty;
                    try
                    {
                        postParams = XmlHelper.Serialize(runModel.PostRunModel.ParametersCollection);
                    }
                    catch
                    {

                    }

                    if (!string.IsNullOrEmpty(postParams))
                        cmd.SetParameter("V_POST_PARAMS_DATA", Encoding.Unicode.GetBytes(postParams));
                    else
                        cmd.SetParameter("V_POST_PARAMS_DATA", null);



                    // For a top-level run this is whatever Parent_RunId the caller left on the
                    // model; for a child it was set by the loop below just before the recursive
                    // call.
                    cmd.SetParameter("V_PARENT_RUNID", runModel.Parent_RunId);
                    cmd.SetParameter("V_MESSAGE", runModel.Message);
                    cmd.SetParameter("V_FILTERS_DIFF_DATA", runModel.FiltersDifferences);
                    // The affected-row count returned here is ignored; the result that matters
                    // comes back through V_TC_RUN_ID.
                    cmd.ExecuteNonQuery();

                    // The output value is read back as text and parsed; a DBNull or non-numeric
                    // value makes int.Parse throw, which skips the close call and all child saves
                    // and is logged below.
                    runModel.Id = int.Parse(cmd.GetParameterValue("V_TC_RUN_ID").ToString());
                    DB.Close(cmd);
                }

                // Children are saved only after the parent, because each one needs the parent id
                // assigned above. Each recursive call catches its own exceptions, so a failing
                // child is logged and its siblings are still saved, while a failure in the parent
                // skips every child.
                foreach (UpgradeRunModel childModel in runModel.Children)
                {
                    childModel.Parent_RunId = runModel.Id;
                    UpgradeSaveTestCaseRuns(testPlan, bIModel, childModel);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so callers get no failure signal;
                // runModel.Id keeps its earlier value if the failure came before the id was read
                // back.
                Logger4Net.WriteException(ex);
            }
        }
    }
}
