/*
 * Writes and removes Power BI and Qlik test-case run records through stored procedures, as part of
 * the partial DBHelper class. Each method registers a repository with DBManager, looks it up by
 * display name, and runs one procedure command per tree node, closing each command before the
 * next. SaveTestCase_Run inserts a parent run and its direct children and writes the generated run
 * ids back onto the models. UpdateTestCase_Run depends on those ids to update the same rows.
 * Through SaveDataStoreItem_Run, it then stores the comparison data for each child and up to two
 * levels below it. Every method logs and swallows its exceptions, so callers get no failure
 * signal.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Data;
using Selvivik.Entities;
using Newtonsoft.Json;

namespace Selvivik.TestPlans.Data
{
    public partial class DBHelper
    {
        /// <summary>
        /// Deletes stored data for each selected node, choosing procedure modes by the node's
        /// ModelType. For page and story nodes it also flags the owning report as changed and
        /// passes it to Update_Report. The whole loop shares one try block. An exception on one
        /// model, such as a FormatException from int.Parse on a non-numeric Test_CaseId, is logged
        /// and every model after it in the list is skipped. Models handled earlier stay deleted.
        /// </summary>
        public static void Drop_Report_Json(List<PBITestCaseBase> selectedModels, BIModel bimodel, TestPlan testplan)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                // The repository comes from TreeModelData's current selection rather than from
                // bimodel. It must be registered before the Databases lookup by Display_name below
                // can find it.
                DBManager.AddDatabase(TreeModelData.Instance.SelectedRepository);
                var database = DBManager.Databases[TreeModelData.Instance.SelectedRepository.Display_name];
                foreach (var model in selectedModels)
                {
                    switch (model.ModelType)
                    {
                        // A report page clears modes 1 and 2 against its own id with V_TC_ID fixed
                        // at 0. After that, its Parent is the node marked unsaved and refreshed.
                        case BIModelType.ReportPage:
                            using (var command = DB.CreateProcedure(database, "DELETE_POWERBI_DATA"))
                            {
                                command.SetParameter("V_PARENT_ID", model.Test_CaseId);
                                command.SetParameter("V_MODE", 1);
                                command.SetParameter("V_TC_ID", 0);
                                command.ExecuteNonQuery();
                                DB.Close(command);
                            }
                            using (var command2 = DB.CreateProcedure(database, "DELETE_POWERBI_DATA"))
                            {
                                command2.SetParameter("V_PARENT_ID", model.Test_CaseId);
                                command2.SetParameter("V_MODE", 2);
                                command2.SetParameter("V_TC_ID", 0);
                                command2.ExecuteNonQuery();
                                DB.Close(command2);
                            }
                            // Setting these two flags before Update_Report means it receives a
                            // parent already marked as changed and not yet saved.
                            model.Parent.Is_Settings_Changed = true;
                            model.Parent.IsSaved = false;
                            Update_Report(model.Parent, bimodel, testplan);
                            break;
                        // Visual and Qlik sheet nodes share one branch. Modes 3 and 0 are run
                        // against the node itself, with V_PARENT_ID given as the id string and
                        // V_TC_ID as the same id parsed to an int.
                        case BIModelType.Visual:
                        case BIModelType.QlikSheet:
                            using (var command = DB.CreateProcedure(database, "DELETE_POWERBI_DATA"))
                            {
                                command.SetParameter("V_PARENT_ID", model.Test_CaseId);
                                command.SetParameter("V_MODE", 3);
                                // int.Parse throws on an empty or non-numeric Test_CaseId, which
                                // ends the whole loop through the outer catch.
                                command.SetParameter("V_TC_ID", int.Parse(model.Test_CaseId));
                                command.ExecuteNonQuery();
                                DB.Close(command);
                            }
                            using (var command3 = DB.CreateProcedure(database, "DELETE_POWERBI_DATA"))
                            {
                                command3.SetParameter("V_PARENT_ID", model.Test_CaseId);
                                command3.SetParameter("V_MODE", 0);
                                command3.SetParameter("V_TC_ID", int.Parse(model.Test_CaseId));
                                command3.ExecuteNonQuery();
                                DB.Close(command3);
                            }

                            // The parent row is also cleared, with mode 0 and the parent's own id,
                            // only when its Children collection is empty at this point. This
                            // branch does not change that collection, so the count reflects the
                            // state the caller left.
                            if (model.Parent.Children.Count == 0)
                            {
                                using (var command5 = DB.CreateProcedure(database, "DELETE_POWERBI_DATA"))
                                {
                                    command5.SetParameter("V_PARENT_ID", model.Parent.Test_CaseId);
                                    command5.SetParameter("V_MODE", 0);
                                    command5.SetParameter("V_TC_ID", int.Parse(model.Parent.Test_CaseId));
                                    command5.ExecuteNonQuery();
                                    DB.Close(command5);
                                }
                            }
                            break;
                        // A Qlik story clears only mode 2 on its own id. Unlike a report page, it
                        // refreshes its grandparent, so model.Parent.Parent must be non-null or
                        // the exception is logged and the loop stops.
                        case BIModelType.QlikStory:
                            using (var command4 = DB.CreateProcedure(database, "DELETE_POWERBI_DATA"))
                            {
                                command4.SetParameter("V_PARENT_ID", model.Test_CaseId);
                                command4.SetParameter("V_TC_ID", 0);
                                command4.SetParameter("V_MODE", 2);
                                command4.ExecuteNonQuery();
                                DB.Close(command4);
                            }
                            model.Parent.Parent.Is_Settings_Changed = true;
                            model.Parent.Parent.IsSaved = false;
                            Update_Report(model.Parent.Parent, bimodel, testplan);
                            break;
                        // Dashboards and any unlisted type fall through with no database work.
                        case BIModelType.QlikDashboard:
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Inserts a run row for Collection and then one row per direct child, in that order
        /// because each child's V_PARENT_RUN_ID is the id the parent insert returns. Generated run
        /// ids are written back into Tc_RunId on the models, and UpdateTestCase_Run later parses
        /// them. Grandchildren get no rows of their own here.
        /// </summary>
        public static void SaveTestCase_Run(TestPlan testPlan, BIModel bIModel, PBITestCaseBaseRunModel Collection)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(bIModel.Repository);
                var database = DBManager.Databases[bIModel.Repository.Display_name];
                // The run status is bound as the enum's integer value and the model type as its
                // enum name string.
                using (var command = DB.CreateProcedure(database, "INSERT_POWERBI_TESTCASE_RUN"))
                {
                    command.SetParameter("V_TP_ID", testPlan.Id);
                    command.SetParameter("V_TP_NAME", testPlan.Name);
                    command.SetParameter("V_TC_ID", int.Parse(Collection.Model.Test_CaseId));
                    command.SetParameter("V_TP_RUN_ID", Collection.TestplanRunId);
                    command.SetParameter("V_BI_CONN_ID", Collection.Model.BIModel.Id);
                    command.SetParameter("V_BI_USER", Collection.Model.BIModel.ActualUserName);
                    command.SetParameter("V_RUN_STATUS", (int)Collection.RunStatus);
                    // Unlike the child rows, the parent row gets empty strings for both the JSON
                    // and the parent run id.
                    command.SetParameter("V_TCJSON", string.Empty);
                    command.SetParameter("V_NAME", Collection.Name);
                    command.SetParameter("V_START_TIME", Collection.StartTime);
                    command.SetParameter("V_END_TIME", Collection.EndTime);
                    command.SetParameter("V_PARENT_RUN_ID", string.Empty);
                    command.SetParameter("V_MODELTYPE", Collection.ModelType.ToString());
                    command.ExecuteNonQuery();
                    // The procedure's V_TC_RUN_ID output is read after execution and kept as a
                    // string. A null value there would throw and skip every child insert.
                    Collection.Tc_RunId = command.GetParameterValue("V_TC_RUN_ID").ToString();
                    DB.Close(command);
                }

                foreach (var item in Collection.Children)
                {
                    // Parent_Run_Id is set on the child before serializing, so the JSON stored
                    // below also carries the parent's run id.
                    item.Parent_Run_Id = Collection.Tc_RunId;
                    using (DbCommand command2 = DB.CreateProcedure(database, "INSERT_POWERBI_TESTCASE_RUN"))
                    {
                        command2.SetParameter("V_TP_ID", testPlan.Id);
                        command2.SetParameter("V_TP_NAME", testPlan.Name);
                        command2.SetParameter("V_TC_ID", int.Parse(item.Model.Test_CaseId));
                        command2.SetParameter("V_TP_RUN_ID", item.TestplanRunId);
                        command2.SetParameter("V_BI_CONN_ID", item.Model.BIModel.Id);
                        command2.SetParameter("V_BI_USER", item.Model.BIModel.ActualUserName);
                        command2.SetParameter("V_RUN_STATUS", (int)item.RunStatus);
                        command2.SetParameter("V_NAME", item.Name);
                        command2.SetParameter("V_START_TIME", item.StartTime);
                        command2.SetParameter("V_END_TIME", item.EndTime);
                        command2.SetParameter("V_PARENT_RUN_ID", item.Parent_Run_Id);
                        command2.SetParameter("V_MODELTYPE", item.ModelType.ToString());
                        // TypeNameHandling.Auto writes a $type entry wherever an object's runtime
                        // type differs from its declared type, so derived run models can be
                        // rebuilt from V_TCJSON. AllowNonPublicDefaultConstructor only matters
                        // when that JSON is deserialized.
                        string value = JsonConvert.SerializeObject(item, new JsonSerializerSettings
                        {
                            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                            TypeNameHandling = TypeNameHandling.Auto
                        });
                        command2.SetParameter("V_TCJSON", value);
                        command2.ExecuteNonQuery();
                        // Each child's generated id is written back so UpdateTestCase_Run and
                        // SaveDataStoreItem_Run can parse it later. If an insert fails partway,
                        // earlier rows remain and later children keep whatever Tc_RunId they had.
                        item.Tc_RunId = command2.GetParameterValue("V_TC_RUN_ID").ToString();
                        DB.Close(command2);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Updates the rows created by SaveTestCase_Run, so Collection.Tc_RunId and each child's
        /// Tc_RunId must already hold numeric strings. An empty one makes int.Parse throw, and the
        /// exception is logged with the remaining children left untouched. After each child's row
        /// is updated, its comparison data is saved through SaveDataStoreItem_Run. The parent
        /// Collection itself is not passed there.
        /// </summary>
        public static void UpdateTestCase_Run(TestPlan testPlan, BIModel bIModel, PBITestCaseBaseRunModel Collection)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(bIModel.Repository);
                var database = DBManager.Databases[bIModel.Repository.Display_name];
                using (var command = DB.CreateProcedure(database, "UPDATE_POWERBI_TESTCASE_RUN"))
                {
                    command.SetParameter("V_TC_RUN_ID", int.Parse(Collection.Tc_RunId));
                    command.SetParameter("V_RUN_STATUS", (int)Collection.RunStatus);
                    command.SetParameter("V_FINAL_RUN_STATUS", (int)Collection.final_runStatus);
                    // As on insert, the parent row's JSON is set to empty while the child rows get
                    // their serialized state.
                    command.SetParameter("V_TCJSON", string.Empty);
                    command.SetParameter("V_START_TIME", Collection.StartTime);
                    command.SetParameter("V_END_TIME", Collection.EndTime);
                    command.ExecuteNonQuery();
                    DB.Close(command);
                }

                // Each child is updated and then has its data saved before the next child is
                // touched. A failure therefore leaves earlier children fully processed and later
                // ones not at all.
                foreach (var item in Collection.Children)
                {
                    using (var command2 = DB.CreateProcedure(database, "UPDATE_POWERBI_TESTCASE_RUN"))
                    {
                        command2.SetParameter("V_TC_RUN_ID", int.Parse(item.Tc_RunId));
                        command2.SetParameter("V_RUN_STATUS", (int)item.RunStatus);
                        command2.SetParameter("V_FINAL_RUN_STATUS", (int)item.final_runStatus);
                        command2.SetParameter("V_START_TIME", item.StartTime);
                        command2.SetParameter("V_END_TIME", item.EndTime);
                        string value = JsonConvert.SerializeObject(item, new JsonSerializerSettings
                        {
                            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                            TypeNameHandling = TypeNameHandling.Auto
                        });
                        command2.SetParameter("V_TCJSON", value);
                        command2.ExecuteNonQuery();
                        DB.Close(command2);
                        // Called per child after its update command is closed. It does its own
                        // database lookup from TreeModelData's selected repository, which is not
                        // necessarily bIModel.Repository used here.
                        SaveDataStoreItem_Run(item);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Saves benchmark, target and diff data for tcModel, each of its children and each
        /// grandchild. It makes one SAVE_POWERBI_DATA_RUN call per node, parents before their
        /// children. V_TC_ID and V_TC_RUN_ID stay the top node's ids parsed to ints on every call,
        /// while V_ID and V_RUN_ID are the current node's own ids as strings. For example, take
        /// tcModel 42/7, a child 43/8 and its child 44/9. The child is saved with V_TC_ID 42,
        /// V_TC_RUN_ID 7, V_ID "43" and parent "42"/"7". The grandchild is saved with V_TC_ID 42,
        /// V_TC_RUN_ID 7, V_ID "44" and parent "43"/"8".
        /// </summary>
        public static void SaveDataStoreItem_Run(PBITestCaseBaseRunModel tcModel)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(TreeModelData.Instance.SelectedRepository);
                var database = DBManager.Databases[TreeModelData.Instance.SelectedRepository.Display_name];
                using (var command = DB.CreateProcedure(database, "SAVE_POWERBI_DATA_RUN"))
                {
                    // Both ids are parsed before anything executes, so a non-numeric Test_CaseId
                    // or Tc_RunId on tcModel stops the save of the whole tree.
                    command.SetParameter("V_TC_ID", int.Parse(tcModel.Test_CaseId));
                    command.SetParameter("V_TC_RUN_ID", int.Parse(tcModel.Tc_RunId));
                    command.SetParameter("V_ID", tcModel.Test_CaseId);
                    command.SetParameter("V_RUN_ID", tcModel.Tc_RunId);
                    command.SetParameter("V_BENCHMARK_DATA", tcModel.BenchmarkData);
                    command.SetParameter("V_RUN_DATA", tcModel.TargetData);
                    command.SetParameter("V_BENCHMARK_FILTERS", tcModel.BenchmarkFiltersData);
                    command.SetParameter("V_RUN_FILTERS", tcModel.TargetFiltersData);
                    command.SetParameter("V_BENCHMARK_PAGE_LIST", tcModel.BenchmarkPageListData);
                    command.SetParameter("V_RUN_PAGE_LIST", tcModel.TargetPageListData);
                    command.SetParameter("V_BENCHMARK_VISUAL_LIST", tcModel.BenchmarkVisualListData);
                    command.SetParameter("V_RUN_VISUAL_LIST", tcModel.TargetVisualListData);
                    command.SetParameter("V_MODEL_TYPE", tcModel.ModelType.ToString());
                    // The top node's parent ids come from tcModel.Parent. A node without a Parent
                    // throws here, and nothing for it or its descendants is saved.
                    command.SetParameter("V_PARENT_ID", tcModel.Parent.Test_CaseId);
                    command.SetParameter("V_PARENT_RUN_ID", tcModel.Parent.Tc_RunId);
                    command.SetParameter("v_MATCHED_DATA", tcModel.MATCHED_VAL_Data);
                    command.SetParameter("V_DIFF_DATA", tcModel.KEY_DATA_DIFF_Data);
                    command.SetParameter("V_ONLY_SRC_DATA", tcModel.ONLY_IN_SRC_Data);
                    command.SetParameter("V_ONLY_TGT_DATA", tcModel.ONLY_IN_TGT_Data);
                    command.SetParameter("V_DUP_SRC_DATA", tcModel.DUPLICATE_SOURCE_DATA);
                    command.SetParameter("V_DUP_TGT_DATA", tcModel.DUPLICATE_TARGET_DATA);
                    command.ExecuteNonQuery();
                    DB.Close(command);
                }
                // Children are visited after the top node, and each child before its own children.
                // Levels deeper than grandchildren are not visited.
                foreach (var item in tcModel.Children)
                {
                    using (var command2 = DB.CreateProcedure(database, "SAVE_POWERBI_DATA_RUN"))
                    {
                        command2.SetParameter("V_TC_ID", int.Parse(tcModel.Test_CaseId));
                        command2.SetParameter("V_TC_RUN_ID", int.Parse(tcModel.Tc_RunId));
                        command2.SetParameter("V_ID", item.Test_CaseId);
                        command2.SetParameter("V_RUN_ID", item.Tc_RunId);
                        command2.SetParameter("V_BENCHMARK_DATA", item.BenchmarkData);
                        command2.SetParameter("V_RUN_DATA", item.TargetData);
                        command2.SetParameter("V_BENCHMARK_FILTERS", item.BenchmarkFiltersData);
                        command2.SetParameter("V_RUN_FILTERS", item.TargetFiltersData);
                        command2.SetParameter("V_BENCHMARK_PAGE_LIST", item.BenchmarkPageListData);
                        command2.SetParameter("V_RUN_PAGE_LIST", item.TargetPageListData);
                        command2.SetParameter("V_BENCHMARK_VISUAL_LIST", item.BenchmarkVisualListData);
                        command2.SetParameter("V_RUN_VISUAL_LIST", item.TargetVisualListData);
                        command2.SetParameter("V_MODEL_TYPE", item.ModelType.ToString());
                        // For a child row, the parent is always tcModel, matching the row saved
                        // above.
                        command2.SetParameter("V_PARENT_ID", tcModel.Test_CaseId);
                        command2.SetParameter("V_PARENT_RUN_ID", tcModel.Tc_RunId);
                        command2.SetParameter("v_MATCHED_DATA", item.MATCHED_VAL_Data);
                        command2.SetParameter("V_DIFF_DATA", item.KEY_DATA_DIFF_Data);
                        command2.SetParameter("V_ONLY_SRC_DATA", item.ONLY_IN_SRC_Data);
                        command2.SetParameter("V_ONLY_TGT_DATA", item.ONLY_IN_TGT_Data);
                        command2.SetParameter("V_DUP_SRC_DATA", item.DUPLICATE_SOURCE_DATA);
                        command2.SetParameter("V_DUP_TGT_DATA", item.DUPLICATE_TARGET_DATA);
                        command2.ExecuteNonQuery();
                        DB.Close(command2);
                    }
                    // Grandchildren are saved right after their own parent item, before the loop
                    // moves on to the next child.
                    foreach (var item2 in item.Children)
                    {
                        using (var command3 = DB.CreateProcedure(database, "SAVE_POWERBI_DATA_RUN"))
                        {
                            command3.SetParameter("V_TC_ID", int.Parse(tcModel.Test_CaseId));
                            command3.SetParameter("V_TC_RUN_ID", int.Parse(tcModel.Tc_RunId));
                            command3.SetParameter("V_ID", item2.Test_CaseId);
                            command3.SetParameter("V_RUN_ID", item2.Tc_RunId);
                            command3.SetParameter("V_BENCHMARK_DATA", item2.BenchmarkData);
                            command3.SetParameter("V_RUN_DATA", item2.TargetData);
                            command3.SetParameter("V_BENCHMARK_FILTERS", item2.BenchmarkFiltersData);
                            command3.SetParameter("V_RUN_FILTERS", item2.TargetFiltersData);
                            command3.SetParameter("V_BENCHMARK_PAGE_LIST", item2.BenchmarkPageListData);
                            command3.SetParameter("V_RUN_PAGE_LIST", item2.TargetPageListData);
                            command3.SetParameter("V_BENCHMARK_VISUAL_LIST", item2.BenchmarkVisualListData);
                            command3.SetParameter("V_RUN_VISUAL_LIST", item2.TargetVisualListData);
                            command3.SetParameter("V_MODEL_TYPE", item2.ModelType.ToString());
                            // Grandchildren name their immediate parent item, not tcModel, as
                            // V_PARENT_ID and V_PARENT_RUN_ID, while V_TC_ID still holds tcModel's
                            // id.
                            command3.SetParameter("V_PARENT_ID", item.Test_CaseId);
                            command3.SetParameter("V_PARENT_RUN_ID", item.Tc_RunId);
                            command3.SetParameter("v_MATCHED_DATA", item2.MATCHED_VAL_Data);
                            command3.SetParameter("V_DIFF_DATA", item2.KEY_DATA_DIFF_Data);
                            command3.SetParameter("V_ONLY_SRC_DATA", item2.ONLY_IN_SRC_Data);
                            command3.SetParameter("V_ONLY_TGT_DATA", item2.ONLY_IN_TGT_Data);
                            command3.SetParameter("V_DUP_SRC_DATA", item2.DUPLICATE_SOURCE_DATA);
                            command3.SetParameter("V_DUP_TGT_DATA", item2.DUPLICATE_TARGET_DATA);
                            command3.ExecuteNonQuery();
                            DB.Close(command3);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // As in the other methods, a failure stops the remaining saves. Rows already
                // written by earlier commands are not undone here.
                Logger4Net.WriteException(ex);
            }
        }
    }
}
