/*
 * Writes a tree of test-case nodes (a collection, its workspaces and their reports) to the
 * repository database through the INSERT_POWERBI_TESTCASE and UPDATE_POWERBI_TESTCASE procedures.
 * SaveTestCase and UpdateTestCase walk the collection's children and pass each workspace to
 * Save_Workspace or Update_Reports. Those methods go down to the reports through Save_Report,
 * Update_Report and SaveDataStoreItem. A node's TestCaseId picks the path: 0 means insert and a
 * positive value means update, while IsSaved marks nodes that need no write. Only reports are
 * stored with a JSON body; collections and workspaces send an empty one, and every lookup finds
 * the database by the repository's display name.
 */
using Selvivik.CommonControls.Model.PowerBI;
using System;
using System.Collections.ObjectModel;
using System.Data.Common;
using Selvivik.Common;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using System.Configuration;
using Newtonsoft.Json;
using Selvivik.CommonControls.Model.Stress;
using Selvivik.Controls.Browser;
using Selvivik.ArchitectedInterfaces;

namespace Selvivik.TestPlans.Data
{
    public partial class DBHelper
    {
        /// <summary>
        /// Saves a top-level collection and its workspaces in one pass: the collection row and
        /// each workspace are inserted while they have no stored id (TestCaseId), and every
        /// workspace's reports are then handed to Save_Reports. Any exception is logged and
        /// swallowed, so callers get no failure signal and the flags set before the failure stay as
        /// they are.
        /// </summary>
        public static void SaveTestCase(TestPlan testPlan, BIModel bIModel, PBITestCaseBase Collection)
        {

            try
            {
                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();

                // Registers the repository so that lookups by display name find it, including the
                // one in Save_Workspace, which does not register it itself.
                DBManager.AddDatabase(bIModel.Repository);
                Database database = DBManager.Databases[bIModel.Repository.Display_name];
                // The if governs only the using block below, so the workspace loop still runs when
                // the collection was stored before; a stored collection row is not rewritten here.
                if (Collection.TestCaseId == 0)
                using (DbCommand cmd = database.CreateProcedure("INSERT_POWERBI_TESTCASE"))
                {
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    cmd.SetParameter("V_TP_NAME", testPlan.Name);
                    cmd.SetParameter("V_CONN_ID", bIModel.Id);
                    cmd.SetParameter("V_CONN_USER", bIModel.ActualUserName);
                    cmd.SetParameter("V_MODELTYPE", Collection.ModelType.ToString());
                    cmd.SetParameter("V_TCJSON", string.Empty);
                    cmd.SetParameter("V_NAME", Collection.Name);
                    // A top-level collection has no parent, so an empty parent id is sent.
                    cmd.SetParameter("V_PARENT_ID", string.Empty);
                    cmd.SetParameter("V_GROUP_ID", (Collection.GroupId));
                    cmd.SetParameter("V_DESCRIPTION", Collection.Description);
                    cmd.ExecuteNonQuery();
                    Collection.IsSaved = true;
                    Collection.Is_Settings_Changed = false;
                    // The procedure returns the new id in the output parameter V_TC_ID; it is kept
                    // as the node's key and as its stored id, which tells saved rows (id > 0) from
                    // unsaved ones (id 0).
                    Collection.Test_CaseId = cmd.GetParameterValue("V_TC_ID").ToString();
                    // If V_TC_ID is not an integer, int.Parse throws after the row exists and
                    // after IsSaved was set; the catch below logs it and the workspaces are not
                    // visited.
                    Collection.TestCaseId = int.Parse(Collection.Test_CaseId);
                    Collection.IsNew = false;
                    DB.Close(cmd);
                }
                // A failure in one workspace's own insert reaches the outer catch and leaves the
                // later workspaces unvisited, while report failures are caught inside
                // Save_Reports.
                foreach (PBITestCaseBase Workspace in Collection.Children)
                {
                    Save_Workspace(Workspace, bIModel, testPlan);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Inserts a workspace of the plan's collection while it has no stored id (its parent is
        /// the collection's row), then inserts or updates its reports. Any failure goes to the
        /// caller.
        /// </summary>
        private static void Save_Workspace(PBITestCaseBase Workspace, BIModel bIModel, TestPlan testPlan)
        {
            // Relies on the caller having registered the repository with DBManager.AddDatabase,
            // because this method does not.
            Database database = DBManager.Databases[bIModel.Repository.Display_name];
            if (Workspace.TestCaseId == 0)
            {
                using (DbCommand cmd = database.CreateProcedure("INSERT_POWERBI_TESTCASE"))
                {

                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    cmd.SetParameter("V_TP_NAME", testPlan.Name);
                    cmd.SetParameter("V_CONN_ID", bIModel.Id);
                    cmd.SetParameter("V_CONN_USER", bIModel.ActualUserName);
                    cmd.SetParameter("V_MODELTYPE", Workspace.ModelType.ToString());
                    cmd.SetParameter("V_TCJSON", string.Empty);
                    cmd.SetParameter("V_NAME", Workspace.Name);
                    // The parent id is read from the node as it stands; nothing in this method
                    // copies the collection's new id into it.
                    cmd.SetParameter("V_PARENT_ID", Workspace.Parent_Testcase_Id);
                    cmd.SetParameter("V_GROUP_ID", Workspace.GroupId);
                    cmd.SetParameter("V_DESCRIPTION", Workspace.Description);
                    cmd.ExecuteNonQuery();
                    Workspace.Test_CaseId = cmd.GetParameterValue("V_TC_ID").ToString();
                    Workspace.TestCaseId = int.Parse(Workspace.Test_CaseId);
                    DB.Close(cmd);
                    Workspace.IsSaved = true;
                    Workspace.IsNew = false;
                }
            }
            // Reports are handled for every workspace, stored or new, so reports added under an
            // existing workspace are still inserted.
            Save_Reports(Workspace, bIModel, testPlan);
        }

        /// <summary>
        /// Inserts each report of a workspace that has no id and passes the rest to Update_Report;
        /// the outer catch covers only the setup before the loop.
        /// </summary>
        private static void Save_Reports(PBITestCaseBase Workspace, BIModel bIModel, TestPlan testPlan)
        {
            try
            {
                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(bIModel.Repository);
                Database database = DBManager.Databases[bIModel.Repository.Display_name];
                foreach (PBITestCaseBase report in Workspace.Children)
                {
                    // A try per report keeps one failing report from stopping the rest of the
                    // workspace.
                    try
                    {
                        // Only id 0 takes the insert path; any other id, even a negative one, goes
                        // to Update_Report, which inserts through Save_Report when the id is not
                        // positive and the report is unsaved, and does nothing when it is saved.
                        if (report.TestCaseId == 0)
                        {
                            using (DbCommand cmd = database.CreateProcedure("INSERT_POWERBI_TESTCASE"))
                            {
                                cmd.SetParameter("V_TP_ID", testPlan.Id);
                                cmd.SetParameter("V_TP_NAME", testPlan.Name);
                                cmd.SetParameter("V_CONN_ID", bIModel.Id);
                                cmd.SetParameter("V_CONN_USER", bIModel.ActualUserName);
                                cmd.SetParameter("V_MODELTYPE", report.ModelType.ToString());
                                cmd.SetParameter("V_NAME", report.Name);
                                cmd.SetParameter("V_PARENT_ID", report.Parent_Testcase_Id);
                                cmd.SetParameter("V_GROUP_ID", report.GroupId);
                                // TypeNameHandling.Objects writes a $type entry for each object so
                                // the JSON can be read back into the concrete node types. The JSON
                                // is built before V_TC_ID is read, so it shows the report as it
                                // was before the insert.
                                string tcJSON = JsonConvert.SerializeObject(report, new JsonSerializerSettings
                                {
                                    ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                                    TypeNameHandling = TypeNameHandling.Objects
                                });

                                cmd.SetParameter("V_TCJSON", tcJSON);
                                cmd.SetParameter("V_DESCRIPTION", report.Description);
                                cmd.ExecuteNonQuery();
                                report.IsSaved = true;
                                report.Test_CaseId = cmd.GetParameterValue("V_TC_ID").ToString();
                                report.TestCaseId = int.Parse(report.Test_CaseId);
                                report.IsNew = false;
                                DB.Close(cmd);
                            }
                            // After an insert the data store item is written in every case, keyed
                            // by the new id, whatever Is_Settings_Changed holds.
                            SaveDataStoreItem(report, report.Test_CaseId);
                        }
                        else
                        {
                            Update_Report(report, bIModel, testPlan);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Walks the workspaces of a collection. Unsaved workspaces with a stored id are updated,
        /// and those without an id are inserted under it through Save_Workspace. Saved workspaces
        /// are still visited so that changed reports under them get updated.
        /// </summary>
        public static void UpdateTestCase(TestPlan testPlan, BIModel bIModel, PBITestCaseBase Collection)
        {

            try
            {
                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(bIModel.Repository);
                Database database = DBManager.Databases[bIModel.Repository.Display_name];
                // Only the children are written; the collection row itself is neither inserted nor
                // updated here.
                foreach (PBITestCaseBase testCase in Collection.Children)
                {
                    // Example: an unsaved workspace with id 42 is updated and then its reports are
                    // visited, while an unsaved one with id 0 is inserted with its reports through
                    // Save_Workspace.
                    if (!testCase.IsSaved)
                    {
                        if (testCase.TestCaseId > 0)
                        {
                            // A workspace update sends only the ids, the user and an empty JSON
                            // body; name, group and description are not passed.
                            using (DbCommand cmd = database.CreateProcedure("UPDATE_POWERBI_TESTCASE"))
                            {
                                cmd.SetParameter("V_TC_ID", testCase.TestCaseId);

                                cmd.SetParameter("V_TP_ID", testPlan.Id);
                                cmd.SetParameter("V_CONN_ID", bIModel.Id);

                                cmd.SetParameter("V_USER_NAME", bIModel.ActualUserName);
                                cmd.SetParameter("V_TCJSON", string.Empty);
                                cmd.ExecuteNonQuery();
                                DB.Close(cmd);
                                testCase.IsSaved = true;
                                testCase.IsNew = false;
                            }
                            // Update_Reports has no catch of its own, so a failure there ends this
                            // whole loop through the catch below.
                            Update_Reports(testCase, bIModel, testPlan);
                        }
                        else
                        {
                            // A workspace added to a stored collection is inserted under it,
                            // with its reports.
                            Save_Workspace(testCase, bIModel, testPlan);
                        }
                    }
                    else
                    {
                        // A workspace marked saved but with no stored id is treated as not yet
                        // stored; continue skips Update_Reports because Save_Workspace already
                        // saved its reports.
                        if (testCase.TestCaseId <= 0)
                        {
                            Save_Workspace(testCase, bIModel, testPlan);
                            continue;
                        }
                        Update_Reports(testCase, bIModel, testPlan);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Writes each unsaved report of a workspace: reports with a positive id are updated with a
        /// fresh JSON body, the others are inserted through Save_Report. Failures are not caught
        /// here and go to the caller.
        /// </summary>
        private static void Update_Reports(PBITestCaseBase Workspace, BIModel bIModel, TestPlan testPlan)
        {
            Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
            DBManager.AddDatabase(bIModel.Repository);
            Database database = DBManager.Databases[bIModel.Repository.Display_name];
            foreach (PBITestCaseBase report in Workspace.Children)
            {
                // A report whose final_status is Running is skipped and keeps IsSaved false, so a
                // later call picks it up once its status changes.
                if ((!report.IsSaved) && !report.final_status.Equals(RunStatus.Running))
                {
                    if (report.TestCaseId > 0)
                    {
                        using (DbCommand cmd = database.CreateProcedure("UPDATE_POWERBI_TESTCASE"))
                        {
                            cmd.SetParameter("V_TC_ID", report.TestCaseId);
                            cmd.SetParameter("V_TP_ID", testPlan.Id);
                            cmd.SetParameter("V_CONN_ID", bIModel.Id);
                            cmd.SetParameter("V_USER_NAME", bIModel.ActualUserName);
                            // Children with no positive Id get one from GetPBI_TestCaseId before
                            // serializing, so the JSON carries those ids; two new children mean
                            // two calls.
                            foreach (PBITestCaseBase report1 in report.Children)
                            {
                                if (report1.Id <= 0)
                                    report1.Id = GetPBI_TestCaseId(testPlan, bIModel);
                            }
                            string tcJSON = JsonConvert.SerializeObject(report, new JsonSerializerSettings
                            {
                                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                                TypeNameHandling = TypeNameHandling.Objects
                            });
                            cmd.SetParameter("V_TCJSON", tcJSON);
                            cmd.ExecuteNonQuery();
                            report.IsNew = false;
                            report.IsSaved = true;
                            DB.Close(cmd);
                        }
                        // Here the data store item is written only when Is_Settings_Changed is
                        // false, the reverse of the test in Save_Report.
                        if (!report.Is_Settings_Changed)
                        {
                            SaveDataStoreItem(report, report.Test_CaseId);
                        }
                    }
                    else
                    {
                        // A report with id 0 or below is inserted instead of updated.
                        Save_Report(report, bIModel, testPlan);
                    }
                }
            }
        }

        /// <summary>
        /// Updates a single report only when it is unsaved. It inserts instead when it has no stored
        /// id, and does nothing when it is already saved.
        /// </summary>
        private static void Update_Report(PBITestCaseBase tcModel, BIModel bIModel, TestPlan testPlan)
        {
            // These calls sit outside the try, so their failures go to the caller; from
            // Save_Reports that is the per-report catch.
            Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();

            DBManager.AddDatabase(bIModel.Repository);
            Database database = DBManager.Databases[bIModel.Repository.Display_name];
            try
            {
                // A report already saved is left as it is, with no write and no data store update.
                if (!tcModel.IsSaved)
                {
                    if (tcModel.TestCaseId > 0)
                    {
                        using (DbCommand cmd = database.CreateProcedure("UPDATE_POWERBI_TESTCASE"))
                        {
                            cmd.SetParameter("V_TC_ID", tcModel.TestCaseId);
                            cmd.SetParameter("V_TP_ID", testPlan.Id);
                            cmd.SetParameter("V_CONN_ID", bIModel.Id);
                            cmd.SetParameter("V_USER_NAME", bIModel.ActualUserName);

                            string tcJSON = JsonConvert.SerializeObject(tcModel, new JsonSerializerSettings
                            {
                                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                                TypeNameHandling = TypeNameHandling.Objects
                            });
                            // Unlike Update_Reports, this path neither fills in child ids nor
                            // writes the data store item.
                            cmd.SetParameter("V_TCJSON", tcJSON);
                            cmd.ExecuteNonQuery();
                            tcModel.IsNew = false;
                            tcModel.IsSaved = true;
                            DB.Close(cmd);
                        }
                    }
                    else
                    {
                        Save_Report(tcModel, bIModel, testPlan);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Inserts one report with its JSON body and takes the new id from V_TC_ID. It has no
        /// catch, so failures go to whichever caller handles them.
        /// </summary>
        private static void Save_Report(PBITestCaseBase tcModel, BIModel bIModel, TestPlan testPlan)
        {
            Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
            DBManager.AddDatabase(bIModel.Repository);
            Database database = DBManager.Databases[bIModel.Repository.Display_name];
            using (DbCommand cmd = database.CreateProcedure("INSERT_POWERBI_TESTCASE"))
            {
                cmd.SetParameter("V_TP_ID", testPlan.Id);
                cmd.SetParameter("V_TP_NAME", testPlan.Name);
                cmd.SetParameter("V_CONN_ID", bIModel.Id);
                cmd.SetParameter("V_CONN_USER", bIModel.ActualUserName);
                cmd.SetParameter("V_MODELTYPE", tcModel.ModelType.ToString());
                cmd.SetParameter("V_NAME", tcModel.Name);
                // As for workspaces, the parent id is taken from the node as it stands and is not
                // set here.
                cmd.SetParameter("V_PARENT_ID", tcModel.Parent_Testcase_Id);
                cmd.SetParameter("V_GROUP_ID", tcModel.GroupId);

                string tcJSON = JsonConvert.SerializeObject(tcModel, new JsonSerializerSettings
                {
                    ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                    TypeNameHandling = TypeNameHandling.Objects
                });

                cmd.SetParameter("V_TCJSON", tcJSON);
                cmd.SetParameter("V_DESCRIPTION", tcModel.Description);
                cmd.ExecuteNonQuery();
                tcModel.IsSaved = true;
                tcModel.Test_CaseId = cmd.GetParameterValue("V_TC_ID").ToString();
                // A non-integer V_TC_ID throws here after the row exists, leaving IsSaved true and
                // TestCaseId unchanged.
                tcModel.TestCaseId = int.Parse(tcModel.Test_CaseId);
                tcModel.IsNew = false;
                DB.Close(cmd);
            }
            // The data store item is written only when settings changed; the flag is cleared
            // first, so a failing SaveDataStoreItem still leaves it false.
            if (tcModel.Is_Settings_Changed)
            {
                tcModel.Is_Settings_Changed = false;
                SaveDataStoreItem(tcModel, tcModel.Test_CaseId);
            }
        }
    }
}
