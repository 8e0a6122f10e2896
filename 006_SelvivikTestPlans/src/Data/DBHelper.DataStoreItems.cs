/*
 * Writes Power BI test case data to the selected repository database through the
 * SAVE_POWERBI_DATA, DELETE_POWERBI_DATA and UPDATE_POWERBI_TESTCASE stored procedures. Each
 * method applies the culture settings, registers the repository with DBManager, and fetches the
 * database under the repository's Display_name. It then fills procedure parameters from the test
 * case model and the logged-in user's id. Writes follow the test case tree: a node is stored
 * together with its ancestors or its descendants, and related rows share one V_TC_ID. Exceptions
 * are logged and not rethrown, so callers get no failure signal, and writes already executed are
 * not undone.
 */
using System;
using System.Data.Common;
using System.Text;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Data;
using Selvivik.Entities;
using Newtonsoft.Json;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.Data
{
    public partial class DBHelper
    {
        /// <summary>
        /// Chooses what to save from ModelType. PowerBI saves only the node. PowerBIRTP_Report
        /// saves the parent and then the node. DataSet saves the grandparent and then the node.
        /// Both rows of a pair get V_TC_ID from the top ancestor. Any other model type matches no
        /// case, so nothing is written.
        /// </summary>
        public static void SaveDataStoreItem_Filters(PBITestCaseBase tcModel)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                // The database is fetched by Display_name right after AddDatabase, so these two
                // lines stay together and in this order.
                DBManager.AddDatabase(TreeModelData.Instance.SelectedRepository);
                var db = DBManager.Databases[TreeModelData.Instance.SelectedRepository.Display_name];
                switch (tcModel.ModelType)
                {
                    case BIModelType.PowerBI:
                        using (DbCommand cmd = db.CreateProcedure("SAVE_POWERBI_DATA"))
                        {
                            // V_TC_ID
                            cmd.SetParameter("V_TC_ID", int.Parse(tcModel.Test_CaseId));

                            // V_TC_ID gets the parsed integer and V_ID gets the same id as a
                            // string. A non-numeric Test_CaseId makes int.Parse throw before any
                            // write, and the outer catch logs it.
                            cmd.SetParameter("V_ID", tcModel.Test_CaseId);
                            cmd.SetParameter("V_DATA", tcModel.BenchmarkData);
                            cmd.SetParameter("V_FILTERS", tcModel.FiltersData);
                            // The filter table list is converted to JSON text and then to UTF-8
                            // bytes, so this parameter carries a byte array. A null list
                            // serializes to the text "null".
                            cmd.SetParameter("V_FILTERS_TABLE_LIST", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(tcModel.FilterTableList)));
                            cmd.SetParameter("V_MODEL_TYPE", tcModel.ModelType.ToString());
                            cmd.SetParameter("V_PARENT_ID", tcModel.Parent_Testcase_Id);
                            cmd.SetParameter("V_UPDATEDBY", TreeModelData.Instance.LoginCredentials.UserId);
                            cmd.ExecuteNonQuery();
                            DB.Close(cmd);
                        }

                        break;

                    // A report row also rewrites its parent's row. If the parent save throws, the
                    // node's own save below is skipped.
                    case BIModelType.PowerBIRTP_Report:
                        using (DbCommand cmd = db.CreateProcedure("SAVE_POWERBI_DATA"))
                        {
                            // V_TC_ID
                            cmd.SetParameter("V_TC_ID", int.Parse(tcModel.Parent.Test_CaseId));

                            cmd.SetParameter("V_ID", tcModel.Parent.Test_CaseId);
                            cmd.SetParameter("V_DATA", tcModel.Parent.BenchmarkData);
                            cmd.SetParameter("V_FILTERS", tcModel.Parent.FiltersData);
                            cmd.SetParameter("V_FILTERS_TABLE_LIST", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(tcModel.Parent.FilterTableList)));
                            cmd.SetParameter("V_MODEL_TYPE", tcModel.Parent.ModelType.ToString());
                            cmd.SetParameter("V_PARENT_ID", tcModel.Parent_Testcase_Id);
                            cmd.SetParameter("V_UPDATEDBY", TreeModelData.Instance.LoginCredentials.UserId);
                            cmd.ExecuteNonQuery();
                            DB.Close(cmd);
                        }

                        // The node's row reuses the parent's V_TC_ID. For example, with a parent
                        // id of "12" and a node id of "15", both rows get V_TC_ID 12, with V_ID
                        // "12" and "15".
                        using (DbCommand cmd = db.CreateProcedure("SAVE_POWERBI_DATA"))
                        {
                            // V_TC_ID
                            cmd.SetParameter("V_TC_ID", int.Parse(tcModel.Parent.Test_CaseId));

                            cmd.SetParameter("V_ID", tcModel.Test_CaseId);
                            cmd.SetParameter("V_DATA", tcModel.BenchmarkData);
                            cmd.SetParameter("V_FILTERS", tcModel.FiltersData);
                            cmd.SetParameter("V_FILTERS_TABLE_LIST", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(tcModel.FilterTableList)));
                            cmd.SetParameter("V_MODEL_TYPE", tcModel.ModelType.ToString());
                            cmd.SetParameter("V_PARENT_ID", tcModel.Parent_Testcase_Id);
                            cmd.SetParameter("V_UPDATEDBY", TreeModelData.Instance.LoginCredentials.UserId);
                            cmd.ExecuteNonQuery();
                            DB.Close(cmd);
                        }
                        break;

                    // The dataset case goes two levels up. The grandparent row is written first,
                    // and the middle parent gets no row here.
                    case BIModelType.DataSet:
                        using (DbCommand cmd = db.CreateProcedure("SAVE_POWERBI_DATA"))
                        {
                            // V_TC_ID
                            cmd.SetParameter("V_TC_ID", int.Parse(tcModel.Parent.Parent.Test_CaseId));

                            cmd.SetParameter("V_ID", tcModel.Parent.Parent.Test_CaseId);
                            cmd.SetParameter("V_DATA", tcModel.Parent.Parent.BenchmarkData);
                            cmd.SetParameter("V_FILTERS", tcModel.Parent.Parent.FiltersData);
                            cmd.SetParameter("V_FILTERS_TABLE_LIST", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(tcModel.Parent.Parent.FilterTableList)));
                            cmd.SetParameter("V_MODEL_TYPE", tcModel.Parent.Parent.ModelType.ToString());
                            cmd.SetParameter("V_PARENT_ID", tcModel.Parent.Parent_Testcase_Id);
                            cmd.SetParameter("V_UPDATEDBY", TreeModelData.Instance.LoginCredentials.UserId);
                            cmd.ExecuteNonQuery();
                            DB.Close(cmd);
                        }

                        // The dataset's own row is grouped under the grandparent's id, like the
                        // report case one level lower.
                        using (DbCommand cmd = db.CreateProcedure("SAVE_POWERBI_DATA"))
                        {
                            // V_TC_ID
                            cmd.SetParameter("V_TC_ID", int.Parse(tcModel.Parent.Parent.Test_CaseId));

                            cmd.SetParameter("V_ID", tcModel.Test_CaseId);
                            cmd.SetParameter("V_DATA", tcModel.BenchmarkData);
                            cmd.SetParameter("V_FILTERS", tcModel.FiltersData);
                            cmd.SetParameter("V_FILTERS_TABLE_LIST", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(tcModel.FilterTableList)));
                            cmd.SetParameter("V_MODEL_TYPE", tcModel.ModelType.ToString());
                            cmd.SetParameter("V_PARENT_ID", tcModel.Parent_Testcase_Id);
                            cmd.SetParameter("V_UPDATEDBY", TreeModelData.Instance.LoginCredentials.UserId);
                            cmd.ExecuteNonQuery();
                            DB.Close(cmd);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a failed int.Parse or database call, ends the method
                // here. Rows already written stay written.
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Saves a report node and its descendants in this order: the report row, a delete keyed by
        /// Report_Tc_Id, then for each child a save followed by a delete keyed by that child's id,
        /// then that child's own children. Each delete for a parent id runs before the rows that
        /// carry that parent id are written. Moving the deletes after the saves would change that
        /// order.
        /// </summary>
        public static void SaveDataStoreItem(PBITestCaseBase tcModel, string Report_Tc_Id)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(TreeModelData.Instance.SelectedRepository);
                var db = DBManager.Databases[TreeModelData.Instance.SelectedRepository.Display_name];


                using (DbCommand cmd = db.CreateProcedure("SAVE_POWERBI_DATA"))
                {
                    // V_TC_ID
                    cmd.SetParameter("V_TC_ID", int.Parse(tcModel.Test_CaseId));

                    // The report row is keyed by its own Test_CaseId and does not use
                    // Report_Tc_Id.
                    cmd.SetParameter("V_ID", tcModel.Test_CaseId);
                    cmd.SetParameter("V_DATA", tcModel.BenchmarkData);
                    cmd.SetParameter("V_FILTERS", tcModel.FiltersData);
                    cmd.SetParameter("V_FILTERS_TABLE_LIST", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(tcModel.FilterTableList)));
                    cmd.SetParameter("V_MODEL_TYPE", tcModel.ModelType.ToString());
                    cmd.SetParameter("V_PARENT_ID", tcModel.Parent_Testcase_Id);
                    cmd.SetParameter("V_UPDATEDBY", TreeModelData.Instance.LoginCredentials.UserId);
                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                }

                // V_MODE 1 and V_TC_ID 0 are passed with the parent id. The same triple is used
                // again below for each child.
                using (DbCommand _cmd = db.CreateProcedure("DELETE_POWERBI_DATA"))
                {
                    _cmd.SetParameter("V_PARENT_ID", Report_Tc_Id);
                    _cmd.SetParameter("V_MODE", 1);
                    _cmd.SetParameter("V_TC_ID", 0);

                    _cmd.ExecuteNonQuery();
                    DB.Close(_cmd);
                }

                // Each child has its own try. A failing child is logged, and the loop continues
                // with the next child.
                foreach (var item in tcModel.Children)
                {
                    try
                    {
                        using (DbCommand cmd1 = db.CreateProcedure("SAVE_POWERBI_DATA"))
                        {
                            // V_TC_ID
                            cmd1.SetParameter("V_TC_ID", int.Parse(Report_Tc_Id));
                            // Every child row takes V_TC_ID and V_PARENT_ID from Report_Tc_Id. If
                            // Report_Tc_Id is not numeric, int.Parse throws for every child and
                            // grandchild, and each of those failures is logged separately.
                            cmd1.SetParameter("V_ID", item.Test_CaseId);
                            cmd1.SetParameter("V_DATA", item.BenchmarkData);
                            cmd1.SetParameter("V_FILTERS", item.FiltersData);
                            cmd1.SetParameter("V_FILTERS_TABLE_LIST", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(item.FilterTableList)));
                            cmd1.SetParameter("V_MODEL_TYPE", item.ModelType.ToString());
                            cmd1.SetParameter("V_PARENT_ID", Report_Tc_Id);
                            cmd1.SetParameter("V_UPDATEDBY", TreeModelData.Instance.LoginCredentials.UserId);
                            cmd1.ExecuteNonQuery();
                            DB.Close(cmd1);
                        }

                        using (DbCommand _cmd1 = db.CreateProcedure("DELETE_POWERBI_DATA"))
                        {
                            _cmd1.SetParameter("V_PARENT_ID", item.Test_CaseId);
                            _cmd1.SetParameter("V_MODE", 1);
                            _cmd1.SetParameter("V_TC_ID", 0);

                            _cmd1.ExecuteNonQuery();
                            DB.Close(_cmd1);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }

                    // The grandchild loop sits outside the child's try, so it still runs when the
                    // child's save or delete failed. For example, with a report "40", a child "41"
                    // and a grandchild "42", the rows are (40, "41", parent "40") and (40, "42",
                    // parent "41").
                    foreach (var subitem in item.Children)
                    {
                        try
                        {
                            using (DbCommand cmd2 = db.CreateProcedure("SAVE_POWERBI_DATA"))
                            {
                                // V_TC_ID
                                cmd2.SetParameter("V_TC_ID", int.Parse(Report_Tc_Id));
                                cmd2.SetParameter("V_ID", subitem.Test_CaseId);
                                cmd2.SetParameter("V_DATA", subitem.BenchmarkData);
                                cmd2.SetParameter("V_FILTERS", subitem.FiltersData);
                                cmd2.SetParameter("V_FILTERS_TABLE_LIST", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(subitem.FilterTableList)));
                                cmd2.SetParameter("V_MODEL_TYPE", subitem.ModelType.ToString());
                                cmd2.SetParameter("V_PARENT_ID", item.Test_CaseId);
                                cmd2.SetParameter("V_UPDATEDBY", TreeModelData.Instance.LoginCredentials.UserId);
                                cmd2.ExecuteNonQuery();
                                DB.Close(cmd2);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failing grandchild is logged, and the loop moves on to the next
                            // one.
                            Logger4Net.WriteException(ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached only when the report save, the first delete or the database lookup
                // fails, so no children are processed in that case.
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Stores each report as a JSON document with its test plan, connection id and user name. A
        /// single command is created once, its parameters are set again for each item, and it is
        /// closed after the loop. Only items whose call succeeds are marked as saved.
        /// </summary>
        public static void Update_Testcase_Run_Mapping_Json(PBITestCaseBaseCollection list, BIModel bimodel, TestPlan testPlan)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(bimodel.Repository);
                var db = DBManager.Databases[bimodel.Repository.Display_name];
                DbCommand command = db.CreateProcedure("UPDATE_POWERBI_TESTCASE");
                // The foreach casts every element to PBIReport. An element of another type throws
                // outside the per-item try, reaches the outer catch, and leaves the remaining
                // items unprocessed.
                foreach (PBIReport item in list)
                {
                    try
                    {
                        // A non-numeric Test_CaseId throws here. The inner catch logs it, the item
                        // keeps its IsNew and IsSaved values, and the loop continues.
                        command.SetParameter("V_TC_ID", int.Parse(item.Test_CaseId));
                        command.SetParameter("V_TP_ID", testPlan.Id);
                        command.SetParameter("V_CONN_ID", bimodel.Id);
                        command.SetParameter("V_USER_NAME", bimodel.ActualUserName);

                        // TypeNameHandling.Auto adds $type entries where a value's runtime type
                        // differs from its declared type, so derived types can be restored when
                        // the JSON is read back. ConstructorHandling only affects deserialization
                        // and has no effect on this call.
                        var obj = JsonConvert.SerializeObject(item,
                                      new JsonSerializerSettings()
                                      {
                                          ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                                          TypeNameHandling = TypeNameHandling.Auto
                                      });

                        command.SetParameter("V_TCJSON", obj);

                        command.ExecuteNonQuery();
                        // The flags change only after ExecuteNonQuery returns. A failed call
                        // leaves the item marked as unsaved.
                        item.IsNew = false;
                        item.IsSaved = true;
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                }
                DB.Close(command);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                // The stack trace is also written at Info level, next to the exception entry.
                Logger4Net.Write(Common.Logging.LogLevel.Info, ex.StackTrace);
            }
        }
    }
}
