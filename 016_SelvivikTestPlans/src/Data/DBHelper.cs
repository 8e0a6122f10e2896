/*
 * Stores upgrade-comparison test cases and their run results in a repository database through
 * named stored procedures, and reads them back into model objects. Test cases and runs form
 * parent/child trees. The save methods write a parent first, read back its generated id, stamp
 * that id on each child and then recurse. The load methods rebuild the tree from parent ids and
 * then fill the large binary columns in a second, parallel pass. Text blobs are written as UTF-16
 * bytes, except comparison query texts, which use UTF-8. Most methods log exceptions and return
 * empty or zero results instead of rethrowing.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.CommonControls.Model;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.CommonControls.Model.Upgrade;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Data.SQLite;
using System.Threading.Tasks;
using EStatus = Selvivik.CommonControls.Model.Upgrade.EStatus;

namespace Selvivik.TestPlans.Data
{
    /// <summary>
    /// The class has no fields, so no state is shared between calls. Methods that touch the
    /// repository resolve it on every call from the connection model they receive. Calls can come
    /// in any order, except that update calls need the ids produced by the matching insert calls.
    /// </summary>
    public class DBHelper
    {
        /// <summary>
        /// Inserts one test case and then, recursively, every non-null child under it. The inserted
        /// row's id comes back through V_TC_ID into model.TestCaseId before the children are
        /// visited, because each child stores that id as its Parent_Id. Exceptions are logged, not
        /// rethrown. A failure before the insert saves nothing below this node. A failure inside a
        /// child's call is caught in that call, so its siblings are still saved.
        /// </summary>
        public static void SaveReports(TestPlan testPlan, UpgradeCompareModel model)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();

                // If both connection models are null, the exception goes straight to the outer
                // catch and is only logged. The caller sees no sign of it except that TestCaseId
                // and Is_New stay unchanged.
                if (model.ConnectionOneModel == null && model.ConnectionTwoModel == null)
                {
                    throw new Exception("Save Upgrade - BI connection model can not be null.");
                }
                // The repository of the first connection decides where the test case is stored.
                // After AddDatabase is called with that repository, the same database is looked up
                // in DBManager.Databases by its Display_name.
                DBManager.AddDatabase(model.ConnectionOneModel.Repository);
                Database database = DBManager.Databases[model.ConnectionOneModel.Repository.Display_name];
                using (DbCommand command = DB.CreateProcedure(database, "INSERT_UPGRADE_TESTCASES"))
                {
                    command.SetParameter("V_TP_ID", testPlan.Id);
                    command.SetParameter("V_TP_NAME", testPlan.Name);
                    // Both connections are stored as an id plus ActualUserName. When the plan
                    // still uses a different connection, LoadSavedReports matches CONN_ONE_USER
                    // and CONN_TWO_USER against ActualUserName to resolve the user again.
                    command.SetParameter("V_CONN_ONE_ID", model.ConnectionOneModel.Id);
                    command.SetParameter("V_CONN_ONE_USER", model.ConnectionOneModel.ActualUserName);
                    command.SetParameter("V_CONN_TWO_ID", model.ConnectionTwoModel.Id);
                    command.SetParameter("V_CONN_TWO_USER", model.ConnectionTwoModel.ActualUserName);
                    // Doubled single quotes in the path are collapsed before storing, so "Q1
                    // ''Plan'' view" becomes "Q1 'Plan' view". LoadSavedReports applies the same
                    // collapse when it reads the path back. A null ReportPath throws here, and the
                    // whole save is then logged and abandoned, children included.
                    command.SetParameter("V_REPORT_PATH", model.ReportPath.Replace("''", "'"));
                    // Page, name and, further down, dashboard and format are plain strings passed
                    // unchanged. LoadSavedReports reads PAGE_NAME, NAME, DASHBOARD and FORMAT back
                    // as text.
                    command.SetParameter("V_PAGE_NAME", model.Page);
                    command.SetParameter("V_NAME", model.Name);
                    // The status is stored as its integer enum value, and LoadSavedReports casts
                    // REPORT_STATUS back to EStatus. A stored value with no matching member still
                    // casts without error, so no check happens on load.
                    command.SetParameter("V_STATUS", (int)model.Status);

                    // Free-text fields are stored as UTF-16 bytes (Encoding.Unicode), two bytes
                    // per character for common text, so "ab" becomes 4 bytes. Null and empty
                    // strings are both sent as null rather than as an empty array. LoadReportsData
                    // decodes REPORT_PARAMETER with the same encoding.
                    if (!string.IsNullOrEmpty(model.Parameters))
                    {                        
                        command.SetParameter("V_PARAMETERS", Encoding.Unicode.GetBytes(model.Parameters));
                    }
                    else
                    {
                        command.SetParameter("V_PARAMETERS", null);
                    }
                    // On insert, model.Error becomes the stored message. UpdateReports always
                    // writes an empty message instead.
                    command.SetParameter("V_MESSAGE", model.Error);
                    command.SetParameter("V_DASHBOARD", model.Dashboard);
                    command.SetParameter("V_FORMAT", model.SelectedFormat);
                    command.SetParameter("V_TC_ID", model.TestCaseId);
                    if (!string.IsNullOrEmpty(model.RunSettings_Xml))
                    {
                        command.SetParameter("V_RUN_SETTINGS", Encoding.Unicode.GetBytes(model.RunSettings_Xml));
                    }
                    else
                    {
                        command.SetParameter("V_RUN_SETTINGS", null);
                    }

                    // The model type is stored as its enum name, not its number. LoadSavedReports
                    // parses it back from MODEL_TYPE with Enum.Parse.
                    command.SetParameter("V_MODEL_TYPE", model.ModelType.ToString());

                    // The identifiers and the content URL that follow are stored as text.
                    // LoadSavedReports treats each of these columns as optional and uses an empty
                    // string when one is absent.
                    command.SetParameter("V_SAP_REPORT_CUID", model.sap_Report_CUID);
                    command.SetParameter("V_TC_ID", 0);
                    command.SetParameter("V_TAB_USER_ID", model.Tab_User_id);                    
                    command.SetParameter("V_SITE_ID", model.SiteId);
                    command.SetParameter("V_PROJECT_ID", model.Project_Id);
                    command.SetParameter("V_WORKBOOK_ID", model.Workbook_id);
                    command.SetParameter("V_VIEW_ID", model.View_id);
                    command.SetParameter("V_TAB_CONTENT_URL", model.tableau_content_url);
                    // Client state XML follows the same rule as the other text blobs: null when
                    // empty, otherwise UTF-16 bytes. LoadReportsData decodes it from
                    // CLIENTSTATE_XML.
                    if (!string.IsNullOrEmpty(model.ClientStateXML))
                    {
                        command.SetParameter("V_CLIENTSTATE_XML", Encoding.Unicode.GetBytes(model.ClientStateXML));
                    }
                    else
                    {
                        command.SetParameter("V_CLIENTSTATE_XML", null);
                    }
                    // Serializing the selector list is best-effort. Any exception from
                    // XmlHelper.Serialize leaves xml_Data empty, and the column is then written as
                    // null instead of failing the whole save.
                    string xml_Data = string.Empty;
                    try
                    {
                        xml_Data = XmlHelper.Serialize(model.SelectorModel_Collection);
                    }
                    catch { }
                    if (!string.IsNullOrEmpty(xml_Data))
                    {
                        command.SetParameter("V_SELECTORS_DATA", Encoding.Unicode.GetBytes(xml_Data));
                    }
                    else
                    {
                        command.SetParameter("V_SELECTORS_DATA", null);
                    }
                    if (!string.IsNullOrEmpty(model.Description))
                    {
                        command.SetParameter("V_DESCRIPTION", Encoding.Unicode.GetBytes(model.Description));
                    }
                    else
                    {
                        command.SetParameter("V_DESCRIPTION", null);
                    }
                    // Marks and filter data are already byte arrays on the model and are passed on
                    // without re-encoding. LoadReportsData assigns them back only when their
                    // columns exist and are non-null.
                    command.SetParameter("V_MARKUPS_DATA", model.MarksData);
                    command.SetParameter("V_FILTERS_DATA", model.FiltersData);

                    // ParametersCollection is handled like the selector list: a serialization
                    // failure stores null. LoadReportsData reads PARAMS_DATA back as UTF-16 XML of
                    // List<TableauParameter>.
                    string param_Data = string.Empty;
                    try
                    {
                        param_Data = XmlHelper.Serialize(model.ParametersCollection);
                    }
                    catch { }
                    if (!string.IsNullOrEmpty(param_Data))
                    {
                        command.SetParameter("V_PARAMS_DATA", Encoding.Unicode.GetBytes(param_Data));
                    }
                    else
                    {
                        command.SetParameter("V_PARAMS_DATA", null);
                    }
                    // For children, the recursive caller sets Parent_Id just before this call. For
                    // a top-level save it is whatever the model holds, and LoadSavedReports treats
                    // a stored 0 as a root.
                    command.SetParameter("V_PARENT_ID", model.Parent_Id);
                    // Data_ResultSet is stored as its enum name. LoadSavedReports restores it with
                    // Enum.TryParse.
                    command.SetParameter("V_DATA_RESULTSET", model.Data_ResultSet.ToString());
                    // The refresh flag is stored as 1 or 0. On load, only a value of exactly 1
                    // becomes true again.
                    command.SetParameter("V_REFRESH_REPORTDATA", model.RefreshReportData ? 1 : 0);
                    command.ExecuteNonQuery();
                    // The new test case id is parsed from V_TC_ID after execution. A null or
                    // non-numeric value makes int.Parse throw; that is logged, Is_New is not
                    // cleared and the child loop is skipped.
                    model.TestCaseId = int.Parse(command.GetParameterValue("V_TC_ID").ToString());
                    // Is_New is cleared only after the insert and the id read-back have both
                    // succeeded.
                    model.Is_New = false;

                    DB.Close(command);
                }

                foreach (UpgradeCompareModel children in model.Children)
                {
                    if (children != null)
                    {
                        // Parent_Id and RefreshReportData are copied down before recursing, so a
                        // whole tree shares the root's refresh flag. For example, if the root is
                        // saved as id 15, both of its children get Parent_Id 15 before each is
                        // inserted, and their own children then get the children's new ids.
                        children.Parent_Id = model.TestCaseId;
                        children.RefreshReportData = model.RefreshReportData;
                        SaveReports(testPlan, children);
                    }
                }
            }
            catch (Exception e) { Logger4Net.WriteException(e); }
        }

        /// <summary>
        /// Rewrites an existing test case row keyed by model.TestCaseId with the model's current
        /// values, then walks the children. A child with a positive TestCaseId was saved before and
        /// is updated recursively. A child with 0 or less is new and is inserted through
        /// SaveReports under this node's id. For example, children with ids 42 and 0 lead to one
        /// UPDATE_UPGRADE_TC call for 42 and one INSERT_UPGRADE_TESTCASES call whose Parent_Id is
        /// this model's id.
        /// </summary>
        public static void UpdateReports(TestPlan testPlan, UpgradeCompareModel model)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();

                // A null ConnectionOneModel throws here. The outer catch logs it, and nothing is
                // updated for this node or its children.
                DBManager.AddDatabase(model.ConnectionOneModel.Repository);
                Database database = DBManager.Databases[model.ConnectionOneModel.Repository.Display_name];
                using (DbCommand command = DB.CreateProcedure(database, "UPDATE_UPGRADE_TC"))
                {
                    // TestCaseId selects the row to rewrite, so the model must already have been
                    // saved. New models go through SaveReports instead.
                    command.SetParameter("V_TC_ID", model.TestCaseId);
                    command.SetParameter("V_TESTPLAN_ID", testPlan.Id);
                    command.SetParameter("V_TESTPLAN_NAME", testPlan.Name);
                    // The stored connection ids and ActualUserName values are replaced with the
                    // model's current ones, along with the other fields below.
                    command.SetParameter("V_CONN_ONE_ID", model.ConnectionOneModel.Id);
                    command.SetParameter("V_CONN_ONE_USER", model.ConnectionOneModel.ActualUserName);
                    // Doubled single quotes are collapsed here exactly as in SaveReports.
                    command.SetParameter("V_REPORT_PATH", model.ReportPath.Replace("''", "'"));
                    command.SetParameter("V_PAGE_NAME", model.Page);
                    command.SetParameter("V_NAME", model.Name);
                    command.SetParameter("V_REPORT_STATUS", (int)model.Status);
                    command.SetParameter("V_CONN_TWO_ID", model.ConnectionTwoModel.Id);
                    command.SetParameter("V_CONN_TWO_USER", model.ConnectionTwoModel.ActualUserName);
                    // The stored message is reset to an empty string on every update, whatever
                    // model.Error holds.
                    command.SetParameter("V_MESSAGE", string.Empty);
                    command.SetParameter("V_DASHBOARD", model.Dashboard);
                    // The update procedure names this input V_REPORT_PARAMETER, while the insert
                    // uses V_PARAMETERS. Both carry the same UTF-16 text or null, and
                    // LoadReportsData reads it from the REPORT_PARAMETER column.
                    if (!string.IsNullOrEmpty(model.Parameters))
                    {
                        command.SetParameter("V_REPORT_PARAMETER", Encoding.Unicode.GetBytes(model.Parameters));
                    }
                    else
                    {
                        command.SetParameter("V_REPORT_PARAMETER", null);
                    }
                    
                    command.SetParameter("V_FORMAT", model.SelectedFormat);
                    if (!string.IsNullOrEmpty(model.RunSettings_Xml))
                    {
                        command.SetParameter("V_RUN_SETTINGS", Encoding.Unicode.GetBytes(model.RunSettings_Xml));
                    }
                    else
                    {
                        command.SetParameter("V_RUN_SETTINGS", null);
                    }

                    command.SetParameter("V_MODEL_TYPE", model.ModelType.ToString());
                    command.SetParameter("V_SAP_REPORT_CUID", model.sap_Report_CUID);
                                        
                    command.SetParameter("V_TAB_USER_ID", model.Tab_User_id);
                    command.SetParameter("V_SITE_ID", model.SiteId);
                    command.SetParameter("V_PROJECT_ID", model.Project_Id);
                    command.SetParameter("V_WORKBOOK_ID", model.Workbook_id);
                    command.SetParameter("V_VIEW_ID", model.View_id);
                    command.SetParameter("V_TAB_CONTENT_URL", model.tableau_content_url);
                    if (!string.IsNullOrEmpty(model.ClientStateXML))
                    {
                        command.SetParameter("V_CLIENTSTATE_XML", Encoding.Unicode.GetBytes(model.ClientStateXML));
                    }
                    else
                    {
                        command.SetParameter("V_CLIENTSTATE_XML", null);
                    }
                    // Selector and parameter lists are serialized best-effort, as on insert: any
                    // serialization exception stores null for that column.
                    string xml_Data = string.Empty;
                    try
                    {
                        xml_Data = XmlHelper.Serialize(model.SelectorModel_Collection);
                    }
                    catch { }
                    if (!string.IsNullOrEmpty(xml_Data))
                    {
                        command.SetParameter("V_SELECTORS_DATA", Encoding.Unicode.GetBytes(xml_Data));
                    }
                    else
                    {
                        command.SetParameter("V_SELECTORS_DATA", null);
                    }
                    if (!string.IsNullOrEmpty(model.Description))
                    {
                        command.SetParameter("V_DESCRIPTION", Encoding.Unicode.GetBytes(model.Description));
                    }
                    else
                    {
                        command.SetParameter("V_DESCRIPTION", null);
                    }

                    command.SetParameter("V_MARKUPS_DATA", model.MarksData);
                    command.SetParameter("V_FILTERS_DATA", model.FiltersData);

                    string param_Data = string.Empty;
                    try
                    {
                        param_Data = XmlHelper.Serialize(model.ParametersCollection);
                    }
                    catch { }
                    if (!string.IsNullOrEmpty(param_Data))
                    {
                        command.SetParameter("V_PARAMS_DATA", Encoding.Unicode.GetBytes(param_Data));
                    }
                    else
                    {
                        command.SetParameter("V_PARAMS_DATA", null);
                    }
                    // Parent_Id is written again, so the stored parent always follows what the
                    // model holds at update time.
                    command.SetParameter("V_PARENT_ID", model.Parent_Id);
                    command.SetParameter("V_DATA_RESULTSET", model.Data_ResultSet.ToString());
                    command.SetParameter("V_REFRESH_REPORTDATA", model.RefreshReportData ? 1 : 0);
                    // No id is read back, because the row keeps the TestCaseId it already had.
                    command.ExecuteNonQuery();

                    DB.Close(command);
                }

                foreach (UpgradeCompareModel children in model.Children)
                {
                    if (children != null)
                    {
                        // The refresh flag is pushed down to every non-null child, whether that
                        // child is then updated or inserted.
                        children.RefreshReportData = model.RefreshReportData;
                        if (children.TestCaseId > 0)
                        {
                            UpdateReports(testPlan, children);
                        }
                        else
                        {
                            children.Parent_Id = model.TestCaseId;
                            SaveReports(testPlan, children);
                        }
                    }
                }
            }
            catch (Exception e) { Logger4Net.WriteException(e); }
        }

        /// <summary>
        /// Reads all test cases of a plan, rebuilds their parent/child tree, and resolves both
        /// connection models against the current connection tree. It then loads the blob columns
        /// through LoadReportsData. The result holds only top-level test cases, ordered by
        /// TestCaseId, with children hanging from their parents. Null inputs return an empty
        /// collection at once. After an exception, the partial collection is still sorted and
        /// passed to LoadReportsData.
        /// </summary>
        public static UpgradeCompareModelCollection LoadSavedReports(TestPlan testPlan, BIModel biModel)
        {
            UpgradeCompareModelCollection collection = new UpgradeCompareModelCollection();
            try
            {
                ConfigurationHelper.SetCultureSettings();

                // If the plan, the connection or its repository is missing, the empty collection
                // is returned before any database work, and LoadReportsData is not called.
                if (testPlan == null || biModel == null || biModel.Repository == null)
                {
                    Logger4Net.Write(LogLevel.Error, "Input parameters for LoadDashboards can not be null.");
                    return collection;
                }
                // Test cases are read from the repository of the biModel argument, not from the
                // connections stored on each test case.
                DBManager.AddDatabase(biModel.Repository);
                Database database = DBManager.Databases[biModel.Repository.Display_name];
                using (DbCommand command = DB.CreateProcedure(database, "GET_UPGRADE_TESTCASES"))
                {
                    command.SetParameter(@"V_TP_ID", testPlan.Id);
                    // Only the first table of the cached data set is used. A null table leaves the
                    // collection empty.
                    DataTable datatable = DB.CreateCachedDataSet(command, "Result").Tables[0];
                    if (datatable != null)
                    {
                        // The sort matters for tree building below. A child row is attached only
                        // if its parent row has already been added, so a parent must have a
                        // smaller TC_ID than its children. DataView.ToTable returns a new table in
                        // view order.
                        datatable = new DataView(datatable) { Sort = "TC_ID ASC" }.ToTable();
                        foreach (DataRow row in datatable.Rows)
                        {
                            // Fields read with int.Parse here are required. A null or non-numeric
                            // TC_ID or REPORT_STATUS throws and ends the whole loop through the
                            // outer catch. IsSaved is set and Is_New cleared because the row
                            // exists in the repository.
                            UpgradeCompareModel compareModel = new UpgradeCompareModel()
                            {
                                TestCaseId = int.Parse(row["TC_ID"].ToString()),
                                TestPlan = testPlan,
                                ReportPath = row["REPORT_PATH"].ToString(),
                                Status = (EStatus)int.Parse(row["REPORT_STATUS"].ToString()),
                                Error = row["MESSAGE"].ToString(),
                                IsSaved = true,
                                Page = row["PAGE_NAME"].ToString(),
                                Name = row["NAME"].ToString(),
                                Dashboard = row["DASHBOARD"].ToString(),
                                Is_New = false
                            };
                            // The stored path gets the same quote collapse as on save. An empty
                            // path is left as it is.
                            if (!string.IsNullOrEmpty(compareModel.ReportPath))
                            {
                                compareModel.ReportPath = compareModel.ReportPath.Replace("''", "'");
                            }
                            // PARENT_ID is optional. TryParse leaves 0 for a null or non-numeric
                            // value, and 0 marks a top-level test case.
                            int parent_Id = 0;
                            int.TryParse(row["PARENT_ID"].ToString(), out parent_Id);
                            compareModel.Parent_Id = parent_Id;

                            // The flag records that a stored connection or user could not be
                            // matched and that the plan's own user was used instead. It later
                            // decides IsDirty.
                            bool isConnectionChanged = false;
                            // This branches on whether the plan's first connection is still the
                            // one stored with the test case. If the plan now points elsewhere, the
                            // stored user is looked up by ActualUserName in the user collection of
                            // the plan's connection. If none matches, the user whose
                            // ActualUserName and UserName equal the plan's own is taken, and the
                            // row is flagged as changed.
                            if (testPlan.BIModel.Id != int.Parse(row["CONN_ONE_ID"].ToString()))
                            {
                                BIModel _biModelOne = testPlan.BIModel;
                                // A connection without a Mapping has no user collection to search.
                                // The row is then skipped entirely and never added to the result.
                                if (_biModelOne.Mapping == null) continue;
                                BIModelCollection collectionOne = _biModelOne != null ? TreeModelData.Instance.GetUserCollection(_biModelOne.Mapping) : null;
                                string user_one = row["CONN_ONE_USER"].ToString();
                                try
                                {
                                    if (collectionOne != null)
                                    {
                                        compareModel.ConnectionOneModel = collectionOne != null ? collectionOne.Where(u => u.ActualUserName == user_one).FirstOrDefault() : null;
                                    }

                                    if (compareModel.ConnectionOneModel == null)
                                    {
                                        compareModel.ConnectionOneModel = collectionOne != null ? collectionOne.Where(u => u.ActualUserName == _biModelOne.ActualUserName && u.UserName == _biModelOne.UserName).FirstOrDefault() : null;
                                        isConnectionChanged = true;
                                    }
                                }
                                catch
                                {
                                    // Any exception during the lookup falls back to the plan's own
                                    // user in the same way and flags the row as changed.
                                    compareModel.ConnectionOneModel = collectionOne != null ? collectionOne.Where(u => u.ActualUserName == _biModelOne.ActualUserName && u.UserName == _biModelOne.UserName).FirstOrDefault() : null;
                                    isConnectionChanged = true;
                                }
                            }
                            else
                            {
                                // When the connection id matches, the connection is fetched by id
                                // from TreeModelData. If it no longer exists, the plan's
                                // connection is used and the row is flagged. The user is then
                                // matched on that connection's ActualUserName and UserName, not on
                                // the stored CONN_ONE_USER.
                                BIModel _biModelOne = TreeModelData.Instance.GetBIConnection(int.Parse(row["CONN_ONE_ID"].ToString()));
                                if (_biModelOne == null)
                                {
                                    _biModelOne = testPlan.BIModel;
                                    isConnectionChanged = true;
                                }
                                // Here too, a connection without a Mapping causes the row to be
                                // skipped and left out of the result.
                                if (_biModelOne.Mapping == null) 
                                {
                                    isConnectionChanged = true;
                                    continue;
                                }
                                BIModelCollection collectionOne = _biModelOne != null ? TreeModelData.Instance.GetUserCollection(_biModelOne.Mapping) : null;
                                if (collectionOne != null)
                                {
                                    compareModel.ConnectionOneModel = collectionOne != null ? collectionOne.Where(u => u.ActualUserName == _biModelOne.ActualUserName && u.UserName == _biModelOne.UserName).FirstOrDefault() : null;
                                }
                            }

                            // The second connection goes through the same two branches, using
                            // CONN_TWO_ID, CONN_TWO_USER and the plan's BIModelTwo.
                            if (testPlan.BIModelTwo.Id != int.Parse(row["CONN_TWO_ID"].ToString()))
                            {
                                BIModel _biModelTwo = testPlan.BIModelTwo;
                                if (_biModelTwo == null)
                                {
                                    _biModelTwo = testPlan.BIModelTwo;
                                    isConnectionChanged = true;
                                }
                                // Rows whose second connection has no Mapping are also skipped.
                                if (_biModelTwo.Mapping == null) 
                                {
                                    isConnectionChanged = true;
                                    continue;
                                }
                                BIModelCollection collectionTwo = TreeModelData.Instance.GetUserCollection(_biModelTwo.Mapping);
                                string user_two = row["CONN_TWO_USER"].ToString();
                                try
                                {
                                    if (collectionTwo != null)
                                    {
                                        compareModel.ConnectionTwoModel = collectionTwo.Where(u => u.ActualUserName == user_two).FirstOrDefault();
                                    }
                                    if (compareModel.ConnectionTwoModel == null)
                                    {
                                        compareModel.ConnectionTwoModel = collectionTwo != null ? collectionTwo.Where(u => u.ActualUserName == _biModelTwo.ActualUserName && u.UserName == _biModelTwo.UserName).FirstOrDefault() : null;
                                        isConnectionChanged = true;
                                    }
                                }
                                catch
                                {
                                    compareModel.ConnectionTwoModel = collectionTwo != null ? collectionTwo.Where(u => u.ActualUserName == _biModelTwo.ActualUserName && u.UserName == _biModelTwo.UserName).FirstOrDefault() : null;
                                    isConnectionChanged = true;
                                }
                            }
                            else
                            {
                                // When the id matches but the connection cannot be found by id,
                                // BIModelTwo replaces it. This substitution does not set
                                // isConnectionChanged, unlike the matching case for the first
                                // connection.
                                BIModel _biModelTwo = TreeModelData.Instance.GetBIConnection(int.Parse(row["CONN_TWO_ID"].ToString()));
                                if (_biModelTwo == null)
                                {
                                    _biModelTwo = testPlan.BIModelTwo;
                                }
                                if (_biModelTwo.Mapping == null) continue;
                                BIModelCollection collectionTwo = TreeModelData.Instance.GetUserCollection(_biModelTwo.Mapping);
                                if (collectionTwo != null)
                                {
                                    compareModel.ConnectionTwoModel = collectionTwo.Where(u => u.ActualUserName == _biModelTwo.ActualUserName && u.UserName == _biModelTwo.UserName).FirstOrDefault();
                                }
                            }

                            try
                            {
                                // A MODEL_TYPE text that is missing or is not a member name of
                                // BIModelType falls back to SAPBW.
                                compareModel.ModelType = (BIModelType)Enum.Parse(typeof(BIModelType), row["MODEL_TYPE"].ToString());
                            }
                            catch
                            {
                                compareModel.ModelType = BIModelType.SAPBW;
                            }

                            // The format is kept exactly as stored. LoadReportsData later compares
                            // it with DATA without regard to case.
                            compareModel.SelectedFormat = row["FORMAT"].ToString();

                            // Each optional column is read in its own try block because the
                            // DataRow indexer throws when a column is absent from the result. The
                            // field then becomes an empty string. A column that is present but
                            // null also yields an empty string, since DBNull.ToString returns
                            // empty.
                            try
                            {
                                compareModel.sap_Report_CUID = row["SAP_REPORT_CUID"].ToString();
                            }
                            catch
                            {
                                compareModel.sap_Report_CUID = string.Empty;
                            }

                            try
                            {
                                compareModel.Tab_User_id = row["TAB_USER_ID"].ToString();
                            }
                            catch
                            {
                                compareModel.Tab_User_id = string.Empty;
                            }
                            
                            try
                            {
                                compareModel.SiteId = row["SITE_ID"].ToString();
                            }
                            catch
                            {
                                compareModel.SiteId = string.Empty;
                            }

                            try
                            {
                                compareModel.Project_Id = row["PROJECT_ID"].ToString();
                            }
                            catch
                            {
                                compareModel.Project_Id = string.Empty;
                            }

                            try
                            {
                                compareModel.Workbook_id = row["WORKBOOK_ID"].ToString();
                            }
                            catch
                            {
                                compareModel.Workbook_id = string.Empty;
                            }

                            try
                            {
                                compareModel.View_id = row["VIEW_ID"].ToString();
                            }
                            catch
                            {
                                compareModel.View_id = string.Empty;
                            }

                            try
                            {
                                compareModel.tableau_content_url = row["TAB_CONTENT_URL"].ToString();
                            }
                            catch
                            {
                                compareModel.tableau_content_url = string.Empty;
                            }

                            // IsDirty ends up true only when a connection or user had to be
                            // substituted. A test case whose stored connections resolve exactly is
                            // therefore loaded clean.
                            compareModel.IsDirty = true;

                            if (!isConnectionChanged)
                            {
                                compareModel.IsDirty = false;
                            }

                            compareModel.Is_New = false;
                            try
                            {
                                // Only a stored value of exactly 1 turns RefreshReportData on.
                                // Null, 0, or text that does not parse all give false.
                                string data_disp = row["REFRESH_REPORTDATA"].ToString();
                                int data_disp_flag = 0;
                                int.TryParse(data_disp, out data_disp_flag);
                                compareModel.RefreshReportData = data_disp_flag == 1 ? true : false;
                            }
                            catch { }

                            try
                            {
                                // Enum.TryParse sets the out value to the enum default when the
                                // text does not parse. An unknown or null DATA_RESULTSET therefore
                                // yields the ResultDataType value 0, not an error.
                                ResultDataType result_data;
                                Enum.TryParse<ResultDataType>(row["DATA_RESULTSET"].ToString(), out result_data);
                                compareModel.Data_ResultSet = result_data;
                            }
                            catch { }
                                                        
                            // Parents are searched among the top-level entries only. A row is not
                            // added anywhere if its parent comes later in TC_ID order, was
                            // skipped, or is itself a child.
                            if (compareModel.Parent_Id > 0)
                            {
                                UpgradeCompareModel parent_compareModel = collection.Where(r => r.TestCaseId == compareModel.Parent_Id).FirstOrDefault();
                                if (parent_compareModel != null)
                                {
                                    parent_compareModel.Children.Add(compareModel);
                                }
                            }
                            else
                            {                               
                                collection.Add(compareModel);
                            }
                        }
                    }
                    DB.Close(command);
                }
            }
            catch (Exception e) { Logger4Net.WriteException(e); }

            // The collection is re-created in TestCaseId order, and the blob columns are then
            // loaded for it and, recursively, for the children. This also runs after an exception
            // above, with whatever was collected.
            collection = new UpgradeCompareModelCollection(collection.OrderBy(r => r.TestCaseId));
            LoadReportsData(testPlan, biModel, collection);
            return collection;
        }

        /// <summary>
        /// Fills the large columns of each test case from GET_BYTEA_DATA in benchmark mode: run
        /// settings, parameters, client state, selectors, description, marks, filters and parameter
        /// lists. Up to 50 items are processed at once, and each item recurses into its children
        /// through a nested parallel loop. Each model's DataLoadStatus goes from Running to
        /// Completed around its work. Afterwards the method polls every 5000 ms until no top-level
        /// item is Running or Waiting, unless an exception ends it first and is logged.
        /// </summary>
        public static void LoadReportsData(TestPlan testPlan, BIModel model, UpgradeCompareModelCollection collection)
        {
            try
            {
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                // MaxDegreeOfParallelism caps one loop at 50 concurrent iterations. Because
                // children recurse with the same options, nested loops can add further concurrent
                // calls on the same database.
                var options = new ParallelOptions() { MaxDegreeOfParallelism = 50 };
                Parallel.ForEach(collection, options, (compareModel, loopstate) =>
                {
                    // This is called inside each iteration because iterations may run on pool
                    // threads other than the caller's.
                    ConfigurationHelper.SetCultureSettings();
                    // Running is set before any database access, so the wait loop below counts
                    // this item as in progress until its work ends.
                    compareModel.DataLoadStatus = EStatus.Running;
                    using (DbCommand command = DB.CreateProcedure(database, "GET_BYTEA_DATA"))
                    {
                        // The procedure inputs select upgrade plans, the benchmark data set, this
                        // plan and this test case. The test case id is also passed as V_TP_RUN_ID.
                        command.SetParameter(@"V_TESTPLAN_TYPE", "upgrade");
                        command.SetParameter(@"V_TYPE", "benchmark");
                        command.SetParameter(@"V_TP_ID", testPlan.Id);
                        command.SetParameter(@"V_TC_ID", compareModel.TestCaseId);
                        command.SetParameter(@"V_TP_RUN_ID", compareModel.TestCaseId);

                        DataTable datatable = DB.CreateCachedDataSet(command, "Result").Tables[0];
                        // Only the first row is used. With no rows, the model keeps its current
                        // values and is still marked Completed.
                        if (datatable != null && datatable.Rows.Count > 0)
                        {
                            DataRow row = datatable.Rows[0];
                            // DBNull.ToString returns an empty string, while a byte array's
                            // ToString does not. This check therefore acts as a null test before
                            // the cast to byte[].
                            if (!string.IsNullOrEmpty(row["RUN_SETTINGS"].ToString()))
                            {
                                compareModel.RunSettings_Xml = Encoding.Unicode.GetString((byte[])row["RUN_SETTINGS"]);
                            }
                            // For the DATA format, the run settings XML is parsed into
                            // Run_Settings using whatever RunSettings_Xml the model now holds. A
                            // null string is caught inside CreateRunSettings and gives an empty
                            // collection.
                            if (compareModel.SelectedFormat.ToUpper().Equals("DATA"))
                            {
                                compareModel.Run_Settings = CreateRunSettings(compareModel.RunSettings_Xml);
                            }
                            // Report parameters use the same null test and UTF-16 decoding as the
                            // run settings. A null column leaves the model's Parameters unchanged.
                            var paramData = row["REPORT_PARAMETER"];
                            if (!string.IsNullOrEmpty(paramData.ToString()))
                            {
                                compareModel.Parameters = Encoding.Unicode.GetString((byte[])paramData);
                            }
                            if (!string.IsNullOrEmpty(row["CLIENTSTATE_XML"].ToString()))
                            {
                                compareModel.ClientStateXML = Encoding.Unicode.GetString((byte[])row["CLIENTSTATE_XML"]);
                            }
                            var selectors_data = row["SELECTORS_DATA"];
                            // Selectors are stored as UTF-16 XML. If deserialization fails, the
                            // error is logged and an empty SelectorModelCollection is assigned
                            // instead.
                            if (selectors_data != DBNull.Value)
                            {
                                string xml_Data = Encoding.Unicode.GetString((byte[])selectors_data);
                                SelectorModelCollection selectorsData = new SelectorModelCollection();
                                try
                                {
                                    selectorsData = XmlHelper.Deserialize<SelectorModelCollection>(xml_Data);
                                }
                                catch (Exception e) { Logger4Net.WriteException(e); }
                                compareModel.SelectorModel_Collection = selectorsData;
                                // The benchmark messages come from the shared message collection,
                                // looked up by code. A pair of messages is set when at least one
                                // selector was stored. A single different message is set when the
                                // list is empty or the column is null.
                                if (compareModel.SelectorModel_Collection.Count > 0)
                                {
                                    compareModel.Selectors_benchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                                    compareModel.Selectors_benchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                                }
                                else
                                {
                                    compareModel.Selectors_benchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV257").ToString();
                                }
                            }
                            else
                            {
                                compareModel.Selectors_benchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV257").ToString();
                            }

                            // The description is decoded in its own try block, so a bad value is
                            // logged without stopping the remaining columns.
                            try
                            {
                                var description = row["DESCRIPTION"];
                                if (description != DBNull.Value)
                                {
                                    compareModel.Description = Encoding.Unicode.GetString((byte[])description);
                                }
                            }
                            catch (Exception e) { Logger4Net.WriteException(e); }
                            try
                            {
                                // These columns are read only if the result contains them, so
                                // results lacking them still load. Marks and filters are kept as
                                // raw bytes.
                                if (row.Table.Columns.Contains(@"MARKUPS_DATA") && row[@"MARKUPS_DATA"] != DBNull.Value)
                                {
                                    compareModel.MarksData = (byte[])row[@"MARKUPS_DATA"];
                                }

                                if (row.Table.Columns.Contains(@"FILTERS_DATA") && row[@"FILTERS_DATA"] != DBNull.Value)
                                {
                                    compareModel.FiltersData = (byte[])row[@"FILTERS_DATA"];
                                }

                                // The parameter list is stored as UTF-16 XML of
                                // List<TableauParameter>. A parse failure is logged and an empty
                                // list is assigned.
                                if (row.Table.Columns.Contains(@"PARAMS_DATA") && row[@"PARAMS_DATA"] != DBNull.Value)
                                {
                                    var paramsData = row["PARAMS_DATA"];
                                    if (paramsData != DBNull.Value)
                                    {
                                        string param_Data = Encoding.Unicode.GetString((byte[])paramsData);
                                        List<TableauParameter> parameters = new List<TableauParameter>();
                                        try
                                        {
                                            parameters = XmlHelper.Deserialize<List<TableauParameter>>(param_Data);
                                        }
                                        catch (Exception e) { Logger4Net.WriteException(e); }
                                        compareModel.ParametersCollection = parameters;
                                    }
                                }
                            }
                            catch (Exception e) { Logger4Net.WriteException(e); }
                        }
                        DB.Close(command);
                    }

                    // Children are loaded by a recursive call before this model is marked
                    // Completed. A parent therefore reports Completed only after its whole subtree
                    // has finished or failed, since the recursive call logs its own exceptions.
                    if (compareModel.Children != null && compareModel.Children.Count > 0)
                    {
                        LoadReportsData(testPlan, model, compareModel.Children);
                    }

                    compareModel.DataLoadStatus = EStatus.Completed;
                });

                // The wait loop checks only the top-level items of this collection. Each recursive
                // call waits on its own children.
                int testCaseCount = 0;
                testCaseCount = collection.ToList().Where(r => r.DataLoadStatus == EStatus.Running || r.DataLoadStatus == EStatus.Waiting).Count();
                while (testCaseCount > 0)
                {
                    System.Threading.Thread.Sleep(5000);
                    testCaseCount = collection.ToList().Where(r => r.DataLoadStatus == EStatus.Running || r.DataLoadStatus == EStatus.Waiting).Count();
                }
            }
            catch (Exception e) { Logger4Net.WriteException(e); }
        }

        /// <summary>
        /// Deletes a test case by id, then each of its children recursively, each through its own
        /// DELETE_UPGRADE_TESTCASE call. The parent row goes first. If one child's call fails, the
        /// failure is logged inside that call and the remaining children are still deleted.
        /// </summary>
        public static void DropReports(TestPlan testplan, BIModel model, UpgradeCompareModel testCaseModel)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand command = DB.CreateProcedure(database, "DELETE_UPGRADE_TESTCASE"))
                {
                    command.SetParameter(@"V_TC_ID", testCaseModel.TestCaseId);
                    command.ExecuteNonQuery();
                    DB.Close(command);
                }
                foreach (UpgradeCompareModel children in testCaseModel.Children)
                {
                    DropReports(testplan, model, children);
                }
            }
            catch (Exception e) { Logger4Net.WriteException(e); }
        }

        /// <summary>
        /// Inserts a run record for a plan with the status Running and summary counts taken from
        /// results. It returns the new run id read back from V_TP_RUN_ID. On any failure it logs
        /// and returns 0, so callers must treat 0 as meaning no run was created.
        /// </summary>
        public static int CreateTestPlanRun(BIModel model, TestPlan testPlan, List<UpgradeRunModel> results)
        {
            int runId = 0;
            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                string userName = string.Empty;


                // The recorded run user depends on the mode: the schedule user on a server,
                // otherwise the logged-in user.
                if (GlobalSharedData.Instance.IsServer)
                {
                    userName = GlobalSharedData.Instance.ScheduleUser;
                }
                else
                {
                    userName = TreeModelData.Instance.LoginCredentials.LoginUserName;
                }

                using (DbCommand command = DB.CreateProcedure(database, "INSERT_TESTPLAN_RUN"))
                {
                    command.SetParameter("V_TP_ID", testPlan.Id);
                    command.SetParameter("V_TP_NAME", testPlan.Name);
                    command.SetParameter("V_BI_CONN_ID", model.Id);
                    command.SetParameter("V_BI_USER", model.UserName);
                    // The stored plan type is the model type of the plan's first connection, not
                    // of the model argument.
                    command.SetParameter("V_TP_TYPE", (int)testPlan.BIModel.ModelType);
                    command.SetParameter("V_SETTINGS", testPlan.Settings);

                    // These are counts per status. Fail and Warning both count as failed, and
                    // results with any other status appear only in the total. For example,
                    // statuses Completed, Completed, Warning, Error and TimedOut give total 5,
                    // success 2, failed 1, error 1 and timed out 1.
                    var success = results.Where(r => r.Status == EStatus.Completed).Count();
                    var total = results.Count;
                    var failed = results.Where(r => r.Status == EStatus.Fail || r.Status == EStatus.Warning).Count();
                    var error = results.Where(r => r.Status == EStatus.Error).Count();
                    var timedout = results.Where(r => r.Status == EStatus.TimedOut).Count();

                    command.SetParameter("V_TOTAL_TC", total);
                    command.SetParameter("V_SUCCESS_TC", success);
                    command.SetParameter("V_FAILED_TC", failed);
                    command.SetParameter("V_ERROR_TC", error);
                    command.SetParameter("V_TIMEOUT_TC", timedout);
                    command.SetParameter("V_STATUS", (int)EStatus.Running);

                    command.SetParameter("V_RUN_USER", userName);

                    // A char, 'Y' or 'N', marks whether the run happened in server mode.
                    command.SetParameter(@"V_IS_SERVER_RUN", GlobalSharedData.Instance.IsServer ? 'Y' : 'N');

                    // runId is still 0 at this point. The value read back from this parameter
                    // after execution becomes the returned run id.
                    command.SetParameter(@"V_TP_RUN_ID", runId);

                    command.ExecuteNonQuery();
                    // A null or non-numeric returned id throws here, so the catch leaves runId at
                    // 0.
                    runId = int.Parse(command.GetParameterValue("V_TP_RUN_ID").ToString());
                    DB.Close(command);
                }
            }
            catch (Exception e) { Logger4Net.WriteException(e); }
            return runId;
        }

        /// <summary>
        /// Rewrites the run record identified by runId with fresh counts, a derived overall status,
        /// the run user and the ALM fields. The user is resolved before the try block, so an
        /// exception there reaches the caller. Later failures are logged with both the exception
        /// and its stack trace.
        /// </summary>
        public static void UpdateTestPlanRun(BIModel model, TestPlan testPlan, List<UpgradeRunModel> results, int runId, string alm_status = "", string alm_Message = "", string alm_run_id = "0")
        {


            string userName = string.Empty;
            if (GlobalSharedData.Instance.IsServer)
            {
                userName = GlobalSharedData.Instance.ScheduleUser;
            }
            else
            {
                userName = TreeModelData.Instance.LoginCredentials.LoginUserName;
            }

            try
            {                
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand command = DB.CreateProcedure(database, "UPDATE_TESTPLAN_RUN"))
                {
                    // runId selects the record to rewrite, for example the id returned by
                    // CreateTestPlanRun for the same run.
                    command.SetParameter("V_RUNID", runId);
                    command.SetParameter("V_TP_ID", testPlan.Id);
                    command.SetParameter("V_TP_NAME", testPlan.Name);
                    command.SetParameter("V_BI_CONN_ID", model.Id);
                    command.SetParameter("V_BI_USER", model.UserName);
                    command.SetParameter("V_TP_TYPE", (int)testPlan.BIModel.ModelType);
                    command.SetParameter("V_SETTINGS", testPlan.Settings);

                    // Counts are computed as in CreateTestPlanRun, so the totals written by the
                    // insert and the update follow the same rules.
                    var success = results.Where(r => r.Status == EStatus.Completed).Count();
                    var total = results.Count;
                    var failed = results.Where(r => r.Status == EStatus.Fail || r.Status == EStatus.Warning).Count();
                    var error = results.Where(r => r.Status == EStatus.Error).Count();
                    var timedout = results.Where(r => r.Status == EStatus.TimedOut).Count();

                    // The status is derived in order. All results completed gives Completed.
                    // Otherwise any error gives Error, then any failed or warning gives Fail, then
                    // any timeout gives TimedOut, and otherwise it stays Waiting. For example, 10
                    // results with 8 completed and 2 warnings give Fail, while 9 completed and 1
                    // still Running give Waiting. An empty list gives Completed, since 0 equals 0.
                    EStatus status = EStatus.Waiting;
                    if (results.Count == success)
                    {
                        status = EStatus.Completed;
                    }
                    else if (error > 0)
                    {
                        status = EStatus.Error;
                    }
                    else if (error == 0 && failed > 0)
                    {
                        status = EStatus.Fail;
                    }
                    else if (error == 0 && failed == 0 && timedout > 0)
                    {
                        status = EStatus.TimedOut;
                    }

                    command.SetParameter("V_TOTAL_TC", total);
                    command.SetParameter("V_SUCCESS_TC", success);
                    command.SetParameter("V_FAILED_TC", failed);
                    command.SetParameter("V_ERROR_TC", error);
                    command.SetParameter("V_TIMEOUT_TC", timedout);
                    command.SetParameter("V_STATUS", (int)status);
                    command.SetParameter("V_RUN_USER", userName);
                    command.SetParameter(@"V_IS_SERVER_RUN", GlobalSharedData.Instance.IsServer ? 'Y' : 'N');
                    command.SetParameter("V_ALM_STATUS", alm_status);
                    command.SetParameter("V_ALM_MESSAGE", alm_Message);

                    // A null or empty ALM run id is stored as "0", the same default the method
                    // signature uses.
                    if (string.IsNullOrEmpty(alm_run_id))
                    {
                        alm_run_id = "0";
                    }

                    command.SetParameter("V_ALM_RUN_ID", alm_run_id);
                    command.ExecuteNonQuery();

                    DB.Close(command);
                }
            }
            catch (Exception e)
            {

                // The stack trace is logged a second time at error level after the exception
                // itself.
                Logger4Net.WriteException(e);

                Logger4Net.Write(LogLevel.Error, e.StackTrace);
            }
        }

        /// <summary>
        /// Inserts one run result for a test case, holding before and after data, comparison blobs
        /// and query texts. The new id comes back through V_TC_RUN_ID into runModel.Id. Each child
        /// run is then saved after being given that id as Parent_RunId. The connection users stored
        /// here are UserName values, whereas the test case tables receive ActualUserName.
        /// </summary>
        public static void SaveTestCaseRuns(TestPlan testPlan, BIModel bIModel, UpgradeRunModel runModel)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(bIModel.Repository);
                Database database = DBManager.Databases[bIModel.Repository.Display_name];
                using (DbCommand command = DB.CreateProcedure(database, "INSERT_UPGRADE_TC_RUN"))
                {
                    // The test case id and the plan run id link this row to its test case and to
                    // the run record from CreateTestPlanRun.
                    command.SetParameter("V_TC_ID", runModel.Model.TestCaseId);
                    command.SetParameter("V_TP_ID", testPlan.Id);
                    command.SetParameter("V_TP_NAME", testPlan.Name);
                    command.SetParameter("V_TP_RUN_ID", runModel.TestPlanRunId);
                    // The report path gets the same doubled-quote collapse as the test case saves.
                    command.SetParameter("V_REPORT_PATH", runModel.Model.ReportPath.Replace("''", "'"));
                    command.SetParameter("V_CONN_ONE_ID", runModel.Model.ConnectionOneModel.Id);
                    command.SetParameter("V_CONN_ONE_USER", runModel.Model.ConnectionOneModel.UserName);
                    command.SetParameter("V_CONN_TWO_ID", runModel.Model.ConnectionTwoModel.Id);
                    command.SetParameter("V_CONN_TWO_USER", runModel.Model.ConnectionTwoModel.UserName);
                    // The before and after halves are stored side by side, each with a status
                    // integer, start and end times, and error text.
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
                        command.SetParameter("V_PARAMETERS", Encoding.Unicode.GetBytes(runModel.Model.Parameters));
                    }
                    else
                    {
                        command.SetParameter("V_PARAMETERS", null);
                    }
                    // If ComparedResults is missing, 0 compared rows are recorded.
                    command.SetParameter("V_COMPARE_ROWS_COUNT", runModel.ComparedResults != null ? runModel.ComparedResults.ComparedRows : 0);
                    command.SetParameter("V_DASHBOARD", runModel.Model.Dashboard);
                    command.SetParameter("V_PAGE", runModel.Model.Page);
                    // DifferencesData is UTF-16 encoded. LoadRunTestCasesData decodes
                    // DIFFERENCES_DATA byte arrays with the same encoding.
                    if (!string.IsNullOrEmpty(runModel.DifferencesData))
                    {
                        command.SetParameter("V_DIFFERENCES_DATA", Encoding.Unicode.GetBytes(runModel.DifferencesData));
                    }
                    else
                    {
                        command.SetParameter("V_DIFFERENCES_DATA", null);
                    }
                    // PreRunModel.Data and PostRunModel.Data are passed as stored.
                    // LoadRunTestCasesData reads them back from PRE_RESULT_DATA and
                    // POST_RESULT_DATA as raw bytes.
                    command.SetParameter("V_PRE_DATA", runModel.PreRunModel.Data);
                    command.SetParameter("V_POST_DATA", runModel.PostRunModel.Data);
                    command.SetParameter("V_FORMAT", runModel.Model.SelectedFormat);
                    command.SetParameter("V_TC_RUN_ID", runModel.Id);
                    // The run status and the differences flag are stored as enum integers. On
                    // load, RUNSTATUS and DIFFERENCES override the statuses derived from the data
                    // columns.
                    command.SetParameter("V_RUNSTATUS", (int)runModel.Status);
                    command.SetParameter("V_DIFFERENCES", (int)runModel.Differences);
                    if (!string.IsNullOrEmpty(runModel.Model.RunSettings_Xml))
                    {
                        command.SetParameter("V_RUN_SETTINGS", Encoding.Unicode.GetBytes(runModel.Model.RunSettings_Xml));
                    }
                    else
                    {
                        command.SetParameter("V_RUN_SETTINGS", null);
                    }
                    // Each comparison category is stored as a status integer, a count and an
                    // optional byte array that is null when absent. The categories are: only in
                    // source, only in target, key data differences, matched values, and duplicates
                    // in source and target.
                    command.SetParameter("V_ONLY_IN_SRC_STATUS", (int)runModel.ONLY_IN_SRC_STATUS);
                    command.SetParameter("V_ONLY_IN_SRC_CNT", runModel.ONLY_IN_SRC_Count);
                    if (runModel.ONLY_IN_SRC_Data != null)
                    {
                        command.SetParameter("V_ONLY_IN_SRC_DATA", runModel.ONLY_IN_SRC_Data);
                    }
                    else
                    {
                        command.SetParameter("V_ONLY_IN_SRC_DATA", null);
                    }
                    command.SetParameter("V_ONLY_IN_TGT_STATUS", (int)runModel.ONLY_IN_TGT_STATUS);
                    command.SetParameter("V_ONLY_IN_TGT_CNT", runModel.ONLY_IN_TGT_Count);
                    if (runModel.ONLY_IN_TGT_Data != null)
                    {
                        command.SetParameter("V_ONLY_IN_TGT_DATA", runModel.ONLY_IN_TGT_Data);
                    }
                    else
                    {
                        command.SetParameter("V_ONLY_IN_TGT_DATA", null);
                    }
                    command.SetParameter("V_DATA_DIFF_STATUS", (int)runModel.KEY_DATA_DIFF_STATUS);
                    command.SetParameter("V_DATA_DIFF_CNT", runModel.KEY_DATA_DIFF_Count);
                    if (runModel.KEY_DATA_DIFF_Data != null)
                    {
                        command.SetParameter("V_DATA_DIFF_DATA", runModel.KEY_DATA_DIFF_Data);
                    }
                    else
                    {
                        command.SetParameter("V_DATA_DIFF_DATA", null);
                    }
                    command.SetParameter("V_MATCHED_DATA_STATUS", (int)runModel.MATCHED_VAL_STATUS);
                    command.SetParameter("V_MATCHED_DATA_CNT", runModel.MATCHED_VAL_Count);
                    if (runModel.MATCHED_VAL_Data != null)
                    {
                        command.SetParameter("V_MATCHED_DATA", runModel.MATCHED_VAL_Data);
                    }
                    else
                    {
                        command.SetParameter("V_MATCHED_DATA", null);
                    }
                    command.SetParameter("V_DUPLICATE_SOURCE_STATUS", (int)runModel.DUPLICATE_SOURCE_STATUS);
                    command.SetParameter("V_DUPLICATE_SOURCE_CNT", runModel.DUPLICATE_SOURCE_CNT);
                    if (runModel.DUPLICATE_SOURCE_DATA != null)
                    {
                        command.SetParameter("V_DUPLICATE_SOURCE_DATA", runModel.DUPLICATE_SOURCE_DATA);
                    }
                    else
                    {
                        command.SetParameter("V_DUPLICATE_SOURCE_DATA", null);
                    }
                    command.SetParameter("V_DUPLICATE_TARGET_STATUS", (int)runModel.DUPLICATE_TARGET_STATUS);
                    command.SetParameter("V_DUPLICATE_TARGET_CNT", runModel.DUPLICATE_TARGET_CNT);
                    if (runModel.DUPLICATE_TARGET_DATA != null)
                    {
                        command.SetParameter("V_DUPLICATE_TARGET_DATA", runModel.DUPLICATE_TARGET_DATA);
                    }
                    else
                    {
                        command.SetParameter("V_DUPLICATE_TARGET_DATA", null);
                    }

                    // Query texts are encoded as UTF-8, unlike the other text columns, and
                    // LoadRunTestCasesData decodes them with UTF-8 as well. The encodings must
                    // stay paired: "SELECT" is 6 bytes in UTF-8 but 12 in UTF-16, and decoding
                    // with the wrong one garbles the text.
                    if (!string.IsNullOrEmpty(runModel.Only_In_Src_Query))
                    {
                        command.SetParameter("V_ONLY_IN_SRC_QUERY", Encoding.UTF8.GetBytes(runModel.Only_In_Src_Query));
                    }
                    else
                    {
                        command.SetParameter("V_ONLY_IN_SRC_QUERY", null);
                    }
                    if (!string.IsNullOrEmpty(runModel.Only_In_Target_Query))
                    {
                        command.SetParameter("V_ONLY_IN_TARGET_QUERY", Encoding.UTF8.GetBytes(runModel.Only_In_Target_Query));
                    }
                    else
                    {
                        command.SetParameter("V_ONLY_IN_TARGET_QUERY", null);
                    }
                    if (!string.IsNullOrEmpty(runModel.Data_Diff_Query))
                    {
                        command.SetParameter("V_DATA_DIFF_QUERY", Encoding.UTF8.GetBytes(runModel.Data_Diff_Query));
                    }
                    else
                    {
                        command.SetParameter("V_DATA_DIFF_QUERY", null);
                    }
                    if (!string.IsNullOrEmpty(runModel.Matched_Data_Query))
                    {
                        command.SetParameter("V_MATCHED_DATA_QUERY", Encoding.UTF8.GetBytes(runModel.Matched_Data_Query));
                    }
                    else
                    {
                        command.SetParameter("V_MATCHED_DATA_QUERY", null);
                    }
                    if (!string.IsNullOrEmpty(runModel.DuplicateQuerySource))
                    {
                        command.SetParameter("V_DUPLICATE_SOURCE_QUERY", Encoding.UTF8.GetBytes(runModel.DuplicateQuerySource));
                    }
                    else
                    {
                        command.SetParameter("V_DUPLICATE_SOURCE_QUERY", null);
                    }
                    if (!string.IsNullOrEmpty(runModel.DuplicateQueryTarget))
                    {
                        command.SetParameter("V_DUPLICATE_TARGET_QUERY", Encoding.UTF8.GetBytes(runModel.DuplicateQueryTarget));
                    }
                    else
                    {
                        command.SetParameter("V_DUPLICATE_TARGET_QUERY", null);
                    }

                    command.SetParameter("V_TC_RUN_ID", 0);
                    // Empty source and target table names are stored as null.
                    command.SetParameter("V_SOURCE_TABLE_NAME", !string.IsNullOrEmpty(runModel.Source_Table_Name) ? runModel.Source_Table_Name : null);
                    command.SetParameter("V_TARGET_TABLE_NAME", !string.IsNullOrEmpty(runModel.Target_Table_Name) ? runModel.Target_Table_Name : null);
                    // The disposition is UTF-16 text, null when empty. LoadRunTestCasesData
                    // decodes it in a try block that ignores errors.
                    if (!string.IsNullOrEmpty(runModel.Disposition))
                    {
                        command.SetParameter("V_DISPOSITION", Encoding.Unicode.GetBytes(runModel.Disposition));
                    }
                    else
                    {
                        command.SetParameter("V_DISPOSITION", null);
                    }
                    command.SetParameter("V_PRE_MARKUPS_DATA", runModel.PreRunModel.MarksData);
                    command.SetParameter("V_PRE_FILTERS_DATA", runModel.PreRunModel.FiltersData);

                    // The before and after parameter lists are serialized independently. A
                    // serialization failure on one side sends null for that side only.
                    string pre_param_Data = string.Empty;
                    try
                    {
                        pre_param_Data = XmlHelper.Serialize(runModel.PreRunModel.ParametersCollection);
                    }
                    catch { }
                    if (!string.IsNullOrEmpty(pre_param_Data))
                    {
                        command.SetParameter("V_PRE_PARAMS_DATA", Encoding.Unicode.GetBytes(pre_param_Data));
                    }
                    else
                    {
                        command.SetParameter("V_PRE_PARAMS_DATA", null);
                    }

                    command.SetParameter("V_POST_MARKUPS_DATA", runModel.PostRunModel.MarksData);
                    command.SetParameter("V_POST_FILTERS_DATA", runModel.PostRunModel.FiltersData);
                    // Filter differences are passed through as bytes, exactly as they are stored
                    // on the run model.
                    command.SetParameter("V_FILTERS_DIFF_DATA", runModel.FiltersDifferences);

                    string post_param_Data = string.Empty;
                    try
                    {
                        post_param_Data = XmlHelper.Serialize(runModel.PostRunModel.ParametersCollection);
                    }
                    catch { }
                    if (!string.IsNullOrEmpty(post_param_Data))
                    {
                        command.SetParameter("V_POST_PARAMS_DATA", Encoding.Unicode.GetBytes(post_param_Data));
                    }
                    else
                    {
                        command.SetParameter("V_POST_PARAMS_DATA", null);
                    }
                    // For a child, Parent_RunId was set by the parent's call just before this
                    // call. For a top-level run it is whatever the model holds.
                    command.SetParameter("V_PARENT_RUNID", runModel.Parent_RunId);
                    command.SetParameter("V_MESSAGE", runModel.Message);
                    command.ExecuteNonQuery();
                    // The id must be known before the child loop, which copies it into each
                    // child's Parent_RunId. A null or non-numeric return throws here and leaves
                    // the children unsaved.
                    runModel.Id = int.Parse(command.GetParameterValue("V_TC_RUN_ID").ToString());
                    DB.Close(command);
                }

                // Each child's call catches its own failures, so one failing child does not stop
                // the rest.
                foreach (UpgradeRunModel children in runModel.Children)
                {
                    children.Parent_RunId = runModel.Id;
                    SaveTestCaseRuns(testPlan, bIModel, children);
                }
            }
            catch (Exception e) { Logger4Net.WriteException(e); }
        }

        /// <summary>
        /// Updates an existing run result selected by runModel.Id with the same fields as
        /// SaveTestCaseRuns, then updates each child run recursively. Nothing is read back, and
        /// Parent_RunId is sent as it is on each model. The ids must therefore already have been
        /// set by an earlier save.
        /// </summary>
        public static void UpdateTestCaseRuns(TestPlan testPlan, BIModel bIModel, UpgradeRunModel runModel)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(bIModel.Repository);
                Database database = DBManager.Databases[bIModel.Repository.Display_name];
                using (DbCommand command = DB.CreateProcedure(database, "UPDATE_UPGRADE_TC_RUN"))
                {
                    // runModel.Id selects the row. It is the id SaveTestCaseRuns read back from
                    // V_TC_RUN_ID.
                    command.SetParameter("V_TC_RUN_ID", runModel.Id);
                    command.SetParameter("V_TC_ID", runModel.Model.TestCaseId);
                    command.SetParameter("V_TP_ID", testPlan.Id);
                    command.SetParameter("V_TP_NAME", testPlan.Name);
                    command.SetParameter("V_TP_RUN_ID", runModel.TestPlanRunId);
                    command.SetParameter("V_REPORT_PATH", runModel.Model.ReportPath.Replace("''", "'"));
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
                        command.SetParameter("V_PARAMETERS", Encoding.Unicode.GetBytes(runModel.Model.Parameters));
                    }
                    else
                    {
                        command.SetParameter("V_PARAMETERS", null);
                    }
                    command.SetParameter("V_COMPARE_ROWS_COUNT", runModel.ComparedResults != null ? runModel.ComparedResults.ComparedRows : 0);
                    command.SetParameter("V_DASHBOARD", runModel.Model.Dashboard);
                    command.SetParameter("V_PAGE", runModel.Model.Page);
                    if (!string.IsNullOrEmpty(runModel.DifferencesData))
                    {
                        command.SetParameter("V_DIFFERENCES_DATA", Encoding.Unicode.GetBytes(runModel.DifferencesData));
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
                        command.SetParameter("V_RUN_SETTINGS", Encoding.Unicode.GetBytes(runModel.Model.RunSettings_Xml));
                    }
                    else
                    {
                        command.SetParameter("V_RUN_SETTINGS", null);
                    }
                    command.SetParameter("V_ONLY_IN_SRC_STATUS", (int)runModel.ONLY_IN_SRC_STATUS);
                    command.SetParameter("V_ONLY_IN_SRC_CNT", runModel.ONLY_IN_SRC_Count);
                    if (runModel.ONLY_IN_SRC_Data != null)
                    {
                        command.SetParameter("V_ONLY_IN_SRC_DATA", runModel.ONLY_IN_SRC_Data);
                    }
                    else
                    {
                        command.SetParameter("V_ONLY_IN_SRC_DATA", null);
                    }
                    command.SetParameter("V_ONLY_IN_TGT_STATUS", (int)runModel.ONLY_IN_TGT_STATUS);
                    command.SetParameter("V_ONLY_IN_TGT_CNT", runModel.ONLY_IN_TGT_Count);
                    if (runModel.ONLY_IN_TGT_Data != null)
                    {
                        command.SetParameter("V_ONLY_IN_TGT_DATA", runModel.ONLY_IN_TGT_Data);
                    }
                    else
                    {
                        command.SetParameter("V_ONLY_IN_TGT_DATA", null);
                    }
                    command.SetParameter("V_DATA_DIFF_STATUS", (int)runModel.KEY_DATA_DIFF_STATUS);
                    command.SetParameter("V_DATA_DIFF_CNT", runModel.KEY_DATA_DIFF_Count);
                    if (runModel.KEY_DATA_DIFF_Data != null)
                    {
                        command.SetParameter("V_DATA_DIFF_DATA", runModel.KEY_DATA_DIFF_Data);
                    }
                    else
                    {
                        command.SetParameter("V_DATA_DIFF_DATA", null);
                    }
                    command.SetParameter("V_MATCHED_DATA_STATUS", (int)runModel.MATCHED_VAL_STATUS);
                    command.SetParameter("V_MATCHED_DATA_CNT", runModel.MATCHED_VAL_Count);
                    if (runModel.MATCHED_VAL_Data != null)
                    {
                        command.SetParameter("V_MATCHED_DATA", runModel.MATCHED_VAL_Data);
                    }
                    else
                    {
                        command.SetParameter("V_MATCHED_DATA", null);
                    }
                    command.SetParameter("V_DUPLICATE_SOURCE_STATUS", (int)runModel.DUPLICATE_SOURCE_STATUS);
                    command.SetParameter("V_DUPLICATE_SOURCE_CNT", runModel.DUPLICATE_SOURCE_CNT);
                    if (runModel.DUPLICATE_SOURCE_DATA != null)
                    {
                        command.SetParameter("V_DUPLICATE_SOURCE_DATA", runModel.DUPLICATE_SOURCE_DATA);
                    }
                    else
                    {
                        command.SetParameter("V_DUPLICATE_SOURCE_DATA", null);
                    }
                    command.SetParameter("V_DUPLICATE_TARGET_STATUS", (int)runModel.DUPLICATE_TARGET_STATUS);
                    command.SetParameter("V_DUPLICATE_TARGET_CNT", runModel.DUPLICATE_TARGET_CNT);
                    if (runModel.DUPLICATE_TARGET_DATA != null)
                    {
                        command.SetParameter("V_DUPLICATE_TARGET_DATA", runModel.DUPLICATE_TARGET_DATA);
                    }
                    else
                    {
                        command.SetParameter("V_DUPLICATE_TARGET_DATA", null);
                    }

                    if (!string.IsNullOrEmpty(runModel.Only_In_Src_Query))
                    {
                        command.SetParameter("V_ONLY_IN_SRC_QUERY", Encoding.UTF8.GetBytes(runModel.Only_In_Src_Query));
                    }
                    else
                    {
                        command.SetParameter("V_ONLY_IN_SRC_QUERY", null);
                    }
                    if (!string.IsNullOrEmpty(runModel.Only_In_Target_Query))
                    {
                        command.SetParameter("V_ONLY_IN_TARGET_QUERY", Encoding.UTF8.GetBytes(runModel.Only_In_Target_Query));
                    }
                    else
                    {
                        command.SetParameter("V_ONLY_IN_TARGET_QUERY", null);
                    }
                    if (!string.IsNullOrEmpty(runModel.Data_Diff_Query))
                    {
                        command.SetParameter("V_DATA_DIFF_QUERY", Encoding.UTF8.GetBytes(runModel.Data_Diff_Query));
                    }
                    else
                    {
                        command.SetParameter("V_DATA_DIFF_QUERY", null);
                    }
                    if (!string.IsNullOrEmpty(runModel.Matched_Data_Query))
                    {
                        command.SetParameter("V_MATCHED_DATA_QUERY", Encoding.UTF8.GetBytes(runModel.Matched_Data_Query));
                    }
                    else
                    {
                        command.SetParameter("V_MATCHED_DATA_QUERY", null);
                    }
                    if (!string.IsNullOrEmpty(runModel.DuplicateQuerySource))
                    {
                        command.SetParameter("V_DUPLICATE_SOURCE_QUERY", Encoding.UTF8.GetBytes(runModel.DuplicateQuerySource));
                    }
                    else
                    {
                        command.SetParameter("V_DUPLICATE_SOURCE_QUERY", null);
                    }
                    if (!string.IsNullOrEmpty(runModel.DuplicateQueryTarget))
                    {
                        command.SetParameter("V_DUPLICATE_TARGET_QUERY", Encoding.UTF8.GetBytes(runModel.DuplicateQueryTarget));
                    }
                    else
                    {
                        command.SetParameter("V_DUPLICATE_TARGET_QUERY", null);
                    }
                    command.SetParameter("V_SOURCE_TABLE_NAME", !string.IsNullOrEmpty(runModel.Source_Table_Name) ? runModel.Source_Table_Name : null);
                    command.SetParameter("V_TARGET_TABLE_NAME", !string.IsNullOrEmpty(runModel.Target_Table_Name) ? runModel.Target_Table_Name : null);
                    if (!string.IsNullOrEmpty(runModel.Disposition))
                    {
                        command.SetParameter("V_DISPOSITION", Encoding.Unicode.GetBytes(runModel.Disposition));
                    }
                    else
                    {
                        command.SetParameter("V_DISPOSITION", null);
                    }
                    command.SetParameter("V_PRE_MARKUPS_DATA", runModel.PreRunModel.MarksData);
                    command.SetParameter("V_PRE_FILTERS_DATA", runModel.PreRunModel.FiltersData);

                    string pre_param_Data = string.Empty;
                    try
                    {
                        pre_param_Data = XmlHelper.Serialize(runModel.PreRunModel.ParametersCollection);
                    }
                    catch { }
                    if (!string.IsNullOrEmpty(pre_param_Data))
                    {
                        command.SetParameter("V_PRE_PARAMS_DATA", Encoding.Unicode.GetBytes(pre_param_Data));
                    }
                    else
                    {
                        command.SetParameter("V_PRE_PARAMS_DATA", null);
                    }

                    command.SetParameter("V_POST_MARKUPS_DATA", runModel.PostRunModel.MarksData);
                    command.SetParameter("V_POST_FILTERS_DATA", runModel.PostRunModel.FiltersData);
                    command.SetParameter("V_FILTERS_DIFF_DATA", runModel.FiltersDifferences);

                    string post_param_Data = string.Empty;
                    try
                    {
                        post_param_Data = XmlHelper.Serialize(runModel.PostRunModel.ParametersCollection);
                    }
                    catch { }
                    if (!string.IsNullOrEmpty(post_param_Data))
                    {
                        command.SetParameter("V_POST_PARAMS_DATA", Encoding.Unicode.GetBytes(post_param_Data));
                    }
                    else
                    {
                        command.SetParameter("V_POST_PARAMS_DATA", null);
                    }
                    command.SetParameter("V_PARENT_RUNID", runModel.Parent_RunId);
                    command.SetParameter("V_MESSAGE", runModel.Message);
                    command.ExecuteNonQuery();
                    DB.Close(command);
                }

                // Each child keeps the Parent_RunId it received when it was saved.
                foreach (UpgradeRunModel children in runModel.Children)
                {
                    UpdateTestCaseRuns(testPlan, bIModel, children);
                }
            }
            catch (Exception e) { Logger4Net.WriteException(e); }
        }

        /// <summary>
        /// Lists the runs of a plan, newest first, as UpgradeRunHistoryModel items holding the
        /// summary counts written by CreateTestPlanRun and UpdateTestPlanRun. Required fields are
        /// parsed with int.Parse, so one bad row ends the load and the runs read before it are
        /// returned. The optional ALM and settings columns fall back to defaults.
        /// </summary>
        public static UpgradeRunHistoryCollection LoadRunHistory(TestPlan testPlan, BIModel model)
        {
            UpgradeRunHistoryCollection upgradeTPRuns = new UpgradeRunHistoryCollection();
            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand command = DB.CreateProcedure(database, "GET_T_TESTPLAN_RUN"))
                {
                    command.SetParameter("V_TP_ID", testPlan.Id);
                    DataTable datatable = DB.CreateCachedDataSet(command, "Result").Tables[0];
                    // The row-count check matters because CopyToDataTable throws on an empty
                    // sequence. Field<DateTime> also throws on a null TP_RUNTIME, which ends the
                    // load through the outer catch and returns an empty collection.
                    if (datatable != null && datatable.Rows.Count > 0)
                    {
                        datatable = datatable.AsEnumerable().OrderByDescending(r => r.Field<DateTime>("TP_RUNTIME")).CopyToDataTable();
                        foreach (DataRow row in datatable.Rows)
                        {
                            UpgradeRunHistoryModel testPlanRun = new UpgradeRunHistoryModel();
                            testPlanRun.Id = int.Parse(row["TP_RUN_ID"].ToString());
                            testPlanRun.TP_Id = int.Parse(row["TP_ID"].ToString());
                            testPlanRun.TP_Name = row["TP_NAME"].ToString();
                            // The run time is converted with Convert.ToDateTime and then passed
                            // through TreeModelData's ParseRequestDate before it is assigned.
                            testPlanRun.Time = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(row["TP_RUNTIME"]));
                            testPlanRun.RunType = int.Parse(row["TP_TYPE"].ToString());
                            testPlanRun.Total = int.Parse(row["TOTAL_TC"].ToString());
                            testPlanRun.Success = int.Parse(row["SUCCESS_TC"].ToString());
                            // FAILED_TC counts Fail and Warning results together and is shown as
                            // Warning.
                            testPlanRun.Warning = int.Parse(row["FAILED_TC"].ToString());
                            testPlanRun.TimedOut = int.Parse(row["TIMEOUT_TC"].ToString());
                            testPlanRun.Error = int.Parse(row["ERROR_TC"].ToString());
                            // STATUS is the overall status written by CreateTestPlanRun (Running)
                            // and later by UpdateTestPlanRun.
                            testPlanRun.Status = (EStatus)int.Parse(row["STATUS"].ToString());
                            testPlanRun.RunUser = row["RUN_USER"].ToString();
                            try
                            {
                                testPlanRun.ALM_Status = Convert.ToString((row["ALM_Status"].ToString()));
                            }
                            catch
                            {
                                testPlanRun.ALM_Status = string.Empty;
                            }
                            try
                            {
                                testPlanRun.ALM_Message = Convert.ToString(row["ALM_Message"].ToString());
                            }
                            catch
                            {
                                testPlanRun.ALM_Message = string.Empty;
                            }
                            // ALM_Run_Id falls back to "0" when the column is absent, matching the
                            // default stored by UpdateTestPlanRun.
                            try
                            {
                                testPlanRun.ALM_Run_ID = Convert.ToString(row["ALM_Run_Id"].ToString());
                            }
                            catch
                            {
                                testPlanRun.ALM_Run_ID = "0";
                            }
                            try
                            {
                                // The settings text is handed to the run's own settings object.
                                // Any failure is ignored and leaves those settings as they were.
                                testPlanRun.Settings.LoadSettings(Convert.ToString(row["SETTINGS"].ToString()));
                            }
                            catch { }
                            upgradeTPRuns.Add(testPlanRun);
                        }
                    }
                    DB.Close(command);
                }
            }
            catch (Exception e) { Logger4Net.WriteException(e); }
            return upgradeTPRuns;
        }

        #region Load Run history data
        /// <summary>
        /// Loading the run's test cases is delegated to the shared history model's
        /// LoadUpgradeRunTestCases.
        /// </summary>
        public static void LoadRunTestCases(BIModel model, UpgradeRunHistoryModel runHistory)
        {
            Selvivik.CommonControls.RunHistory.HistoryModel.Instance.LoadUpgradeRunTestCases(model, runHistory);
        }

        /// <summary>
        /// Fills each run result of a history entry with its stored blobs from GET_BYTEA_DATA in
        /// runhistory mode, keyed by plan id, test case id and run id. Up to 50 items run at once,
        /// child runs are handled recursively, and progress is tracked through each run's
        /// Model.DataLoadStatus. Afterwards it polls every 5000 ms until no top-level item is
        /// Running or Waiting.
        /// </summary>
        private static void LoadRunTestCasesData(BIModel model, UpgradeRunHistoryModel runHistory, UpgradeRunModelCollection runHistoryCollection)
        {
            try
            {
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                var options = new ParallelOptions() { MaxDegreeOfParallelism = 50 };
                Parallel.ForEach(runHistoryCollection, options, (runModel, loopstate) =>
                {
                    ConfigurationHelper.SetCultureSettings();

                    // Progress is recorded on the run's test case model, not on the run itself.
                    runModel.Model.DataLoadStatus = EStatus.Running;
                    using (DbCommand command = DB.CreateProcedure(database, "GET_BYTEA_DATA"))
                    {
                        command.SetParameter(@"V_TESTPLAN_TYPE", "upgrade");
                        // This is the same procedure as the benchmark load, here with runhistory,
                        // the history entry's plan id, the test case and the history run id.
                        command.SetParameter(@"V_TYPE", "runhistory");
                        command.SetParameter(@"V_TP_ID", runHistory.TP_Id);
                        command.SetParameter(@"V_TC_ID", runModel.Model.TestCaseId);
                        command.SetParameter(@"V_TP_RUN_ID", runHistory.Id);

                        DataTable datatable = DB.CreateCachedDataSet(command, "Result").Tables[0];
                        if (datatable != null && datatable.Rows.Count > 0)
                        {
                            DataRow row = datatable.Rows[0];
                            // As in LoadReportsData, an empty ToString means a null column. A byte
                            // array is decoded as UTF-16.
                            var runsettings = row["RUN_SETTINGS"];
                            if (!string.IsNullOrEmpty(runsettings.ToString()))
                            {
                                runModel.Model.RunSettings_Xml = Encoding.Unicode.GetString((byte[])runsettings);
                            }
                            // The run's parameters come from a column named PARAMETER here, not
                            // REPORT_PARAMETER as in the benchmark load.
                            var paramData = row["PARAMETER"];
                            if (!string.IsNullOrEmpty(paramData.ToString()))
                            {
                                runModel.Model.Parameters = Encoding.Unicode.GetString((byte[])paramData);
                            }
                            try
                            {
                                var description = row["DESCRIPTION"];
                                if (description != DBNull.Value)
                                {
                                    runModel.Model.Description = Encoding.Unicode.GetString((byte[])description);
                                }
                            }
                            catch { }

                            // Before and after data stay as raw bytes. For the DATA format, run
                            // settings are parsed only when before data exists.
                            var pre_data = row["PRE_RESULT_DATA"];
                            if (pre_data != DBNull.Value)
                            {
                                runModel.PreRunModel.Data = (byte[])pre_data;
                                if (runModel.Model.SelectedFormat.ToUpper().Equals("DATA"))
                                {
                                    runModel.Model.Run_Settings = CreateRunSettings(runModel.Model.RunSettings_Xml);
                                }
                            }
                            var post_data = row["POST_RESULT_DATA"];
                            if (post_data != DBNull.Value)
                            {
                                runModel.PostRunModel.Data = (byte[])post_data;
                            }
                            var diff_data = row["DIFFERENCES_DATA"];
                            if (diff_data != DBNull.Value)
                            {
                                // The blob type decides the status. Byte data is decoded as UTF-16,
                                // matching how the save methods write this column, and the
                                // run is marked Failed. Any other non-null value is only used when
                                // its text is empty.
                                if (diff_data is byte[])
                                {
                                    string difference = Encoding.Unicode.GetString((byte[])diff_data);
                                    runModel.DifferencesData = difference;
                                    runModel.Status = EStatus.Fail;
                                }
                                else if (string.IsNullOrEmpty(diff_data.ToString()))
                                {
                                    runModel.DifferencesData = diff_data.ToString();
                                    runModel.Status = EStatus.Completed;
                                }
                            }
                            else
                            {
                                // With no differences column, both halves completed counts as a
                                // clean run with empty DifferencesData, since DBNull.ToString is
                                // empty. Otherwise the run is marked Error.
                                if (runModel.PreRunModel.Status == EStatus.Completed && runModel.PostRunModel.Status == EStatus.Completed)
                                {
                                    //Completed
                                    runModel.DifferencesData = diff_data.ToString();
                                    runModel.Status = EStatus.Completed;
                                }
                                else
                                {
                                    //Failed due to error in Benchmark
                                    runModel.Status = EStatus.Error;
                                }
                            }
                            // Differences is derived from whether any difference text was loaded.
                            // It is overwritten below when the DIFFERENCES column holds a number.
                            if (string.IsNullOrEmpty(runModel.DifferencesData))
                            {
                                runModel.Differences = EStatus.NotRun;
                            }
                            else
                            {
                                runModel.Differences = EStatus.Differences_Found;
                            }

                            // A stored RUNSTATUS overrides the status derived above. The derived
                            // status survives only when RUNSTATUS is missing or not numeric, in
                            // which case the exception is logged.
                            try
                            {
                                runModel.Status = (EStatus)int.Parse(row["RUNSTATUS"].ToString());
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }
                            try
                            {
                                // File names are set for every format other than DATA, compared
                                // without regard to case.
                                if (runModel.Model.SelectedFormat.ToUpper() != "DATA")
                                {
                                    runModel.SetFileNames();
                                }
                                // An empty DIFFERENCES column, null included, means NotRun.
                                // Otherwise its integer is cast to EStatus. A missing column
                                // throws and is logged, keeping the derived value.
                                if (string.IsNullOrEmpty(row["DIFFERENCES"].ToString()))
                                {
                                    runModel.Differences = EStatus.NotRun;
                                }
                                else
                                {
                                    runModel.Differences = (EStatus)int.Parse(row["DIFFERENCES"].ToString());
                                }

                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }
                            // Query texts are decoded as UTF-8, matching how the save methods
                            // encode them. Null columns leave the model's queries unchanged.
                            if (!string.IsNullOrEmpty(row["ONLY_IN_SRC_QUERY"].ToString()))
                            {
                                runModel.Only_In_Src_Query = Encoding.UTF8.GetString((byte[])row["ONLY_IN_SRC_QUERY"]);
                            }
                            if (!string.IsNullOrEmpty(row["ONLY_IN_TARGET_QUERY"].ToString()))
                            {
                                runModel.Only_In_Target_Query = Encoding.UTF8.GetString((byte[])row["ONLY_IN_TARGET_QUERY"]);
                            }
                            if (!string.IsNullOrEmpty(row["DATA_DIFF_QUERY"].ToString()))
                            {
                                runModel.Data_Diff_Query = Encoding.UTF8.GetString((byte[])row["DATA_DIFF_QUERY"]);
                            }
                            if (!string.IsNullOrEmpty(row["MATCHED_DATA_QUERY"].ToString()))
                            {
                                runModel.Matched_Data_Query = Encoding.UTF8.GetString((byte[])row["MATCHED_DATA_QUERY"]);
                            }
                            if (!string.IsNullOrEmpty(row["DUPLICATE_SOURCE_QUERY"].ToString()))
                            {
                                runModel.DuplicateQuerySource = Encoding.UTF8.GetString((byte[])row["DUPLICATE_SOURCE_QUERY"]);
                            }
                            if (!string.IsNullOrEmpty(row["DUPLICATE_TARGET_QUERY"].ToString()))
                            {
                                runModel.DuplicateQueryTarget = Encoding.UTF8.GetString((byte[])row["DUPLICATE_TARGET_QUERY"]);
                            }
                            // The disposition is UTF-16 text. Decoding errors are ignored and
                            // leave the previous value.
                            try
                            {
                                var disposition = row["DISPOSITION"];
                                if (disposition != DBNull.Value)
                                {
                                    runModel.Disposition = Encoding.Unicode.GetString((byte[])disposition);
                                }
                            }
                            catch { }

                            // Markup, filter and parameter columns are optional and are read only
                            // when present and non-null. Parameter lists are UTF-16 XML of
                            // List<TableauParameter>; a parse failure is logged and an empty list
                            // assigned.
                            try
                            {
                                if (row.Table.Columns.Contains(@"PRE_MARKUPS_DATA") && row[@"PRE_MARKUPS_DATA"] != DBNull.Value)
                                {
                                    runModel.PreRunModel.MarksData = (byte[])row[@"PRE_MARKUPS_DATA"];
                                }

                                if (row.Table.Columns.Contains(@"POST_MARKUPS_DATA") && row[@"POST_MARKUPS_DATA"] != DBNull.Value)
                                {
                                    runModel.PostRunModel.MarksData = (byte[])row[@"POST_MARKUPS_DATA"];
                                }

                                if (row.Table.Columns.Contains(@"PRE_FILTERS_DATA") && row[@"PRE_FILTERS_DATA"] != DBNull.Value)
                                {
                                    runModel.PreRunModel.FiltersData = (byte[])row[@"PRE_FILTERS_DATA"];
                                }

                                if (row.Table.Columns.Contains(@"POST_FILTERS_DATA") && row[@"POST_FILTERS_DATA"] != DBNull.Value)
                                {
                                    runModel.PostRunModel.FiltersData = (byte[])row[@"POST_FILTERS_DATA"];
                                }

                                if (row.Table.Columns.Contains(@"FILTERS_DIFF_DATA") && row[@"FILTERS_DIFF_DATA"] != DBNull.Value)
                                {
                                    runModel.FiltersDifferences = (byte[])row[@"FILTERS_DIFF_DATA"];
                                }

                                if (row.Table.Columns.Contains(@"PRE_PARAMS_DATA") && row[@"PRE_PARAMS_DATA"] != DBNull.Value)
                                {
                                    var paramsData = row["PRE_PARAMS_DATA"];
                                    if (paramsData != DBNull.Value)
                                    {
                                        string param_Data = Encoding.Unicode.GetString((byte[])paramsData);
                                        List<TableauParameter> parameters = new List<TableauParameter>();
                                        try
                                        {
                                            parameters = XmlHelper.Deserialize<List<TableauParameter>>(param_Data);
                                        }
                                        catch (Exception e) { Logger4Net.WriteException(e); }
                                        runModel.PreRunModel.ParametersCollection = parameters;
                                    }
                                }

                                if (row.Table.Columns.Contains(@"POST_PARAMS_DATA") && row[@"POST_PARAMS_DATA"] != DBNull.Value)
                                {
                                    var paramsData = row["POST_PARAMS_DATA"];
                                    if (paramsData != DBNull.Value)
                                    {
                                        string param_Data = Encoding.Unicode.GetString((byte[])paramsData);
                                        List<TableauParameter> parameters = new List<TableauParameter>();
                                        try
                                        {
                                            parameters = XmlHelper.Deserialize<List<TableauParameter>>(param_Data);
                                        }
                                        catch (Exception e) { Logger4Net.WriteException(e); }
                                        runModel.PostRunModel.ParametersCollection = parameters;
                                    }
                                }

                            }
                            catch (Exception e) { Logger4Net.WriteException(e); }
                        }
                        DB.Close(command);
                    }

                    // Child runs are loaded before this run is marked Completed, so its status
                    // covers the whole subtree.
                    if (runModel.Children != null && runModel.Children.Count > 0)
                    {
                        LoadRunTestCasesData(model, runHistory, runModel.Children);
                    }

                    runModel.Model.DataLoadStatus = EStatus.Completed;
                });

                // Only the top-level runs of this collection are polled. Each recursive call waits
                // on its own children.
                int testCaseCount = 0;
                testCaseCount = runHistoryCollection.ToList().Where(r => r.Model.DataLoadStatus == EStatus.Running || r.Model.DataLoadStatus == EStatus.Waiting).Count();
                while (testCaseCount > 0)
                {
                    System.Threading.Thread.Sleep(5000);
                    testCaseCount = runHistoryCollection.ToList().Where(r => r.Model.DataLoadStatus == EStatus.Running || r.Model.DataLoadStatus == EStatus.Waiting).Count();
                }
            }
            catch (Exception e) { Logger4Net.WriteException(e); }
            return;
        }
        #endregion
        /// <summary>
        /// Parses run-settings XML through DataSet.ReadXml and turns each row of the first table
        /// into a RunSettings. Id, Is_Integer, Column_Name and Var_Percentage are required: a
        /// missing column or bad value ends parsing and returns the settings collected so far.
        /// Is_Primary, Is_Mapped and SpecialisedColumnName are optional and keep their defaults
        /// when missing or unparsable. A null argument throws on Trim, is logged, and gives an
        /// empty collection.
        /// </summary>
        public static RunSettingsCollection CreateRunSettings(string RunSettings_Xml)
        {
            RunSettingsCollection dbRunSettingsList = new RunSettingsCollection();
            try
            {
                // Whitespace-only XML is treated like empty XML and yields an empty collection.
                if (!string.IsNullOrEmpty(RunSettings_Xml.Trim()))
                {
                    StringReader theReader = new StringReader(RunSettings_Xml);
                    DataSet objDataSet = new DataSet();
                    objDataSet.ReadXml(theReader);
                    if (objDataSet.Tables.Count > 0)
                    {
                        RunSettings _settings;
                        foreach (DataRow row in objDataSet.Tables[0].Rows)
                        {
                            // Required values use Convert, so text that does not fit aborts the
                            // whole parse. For example, a Var_Percentage of 5 parses, but 5.5
                            // throws and ends the loop.
                            _settings = new RunSettings()
                            {
                                Id = Convert.ToInt32(row["Id"].ToString()),
                                Is_Integer = Convert.ToBoolean(row["Is_Integer"].ToString()),
                                Column_Name = row["Column_Name"].ToString(),
                                Var_Percentage = Convert.ToInt32(row["Var_Percentage"].ToString())
                            };
                            // Convert.ToBoolean accepts only the texts True or False, in any case.
                            // A value such as 1 therefore leaves Is_Primary at its default instead
                            // of failing the row.
                            try
                            {
                                _settings.Is_Primary = Convert.ToBoolean(row["Is_Primary"].ToString());
                            }
                            catch { }
                            try
                            {
                                _settings.Is_Mapped = Convert.ToBoolean(row["Is_Mapped"].ToString());
                            }
                            catch { }
                            try
                            {
                                _settings.SpecialisedColumnName = Convert.ToString(row["SpecialisedColumnName"].ToString());
                            }
                            catch { }
                            dbRunSettingsList.Add(_settings);
                        }
                    }
                }
            }
            catch(Exception e) { Logger4Net.WriteException(e); }
            return dbRunSettingsList;
        }

        /// <summary>
        /// Builds chart points for a plan's run history, one ChartModel per row with run id,
        /// status, time and count. Rows come back in the procedure's order, since no sort is
        /// applied here.
        /// </summary>
        public static ChartModelCollection LoadRunHistoryChartData(TestPlan testPlan, BIModel model)
        {
            ChartModelCollection collection = new ChartModelCollection();
            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand command = DB.CreateProcedure(database, "GET_UPGRADE_CHARTS_DATA"))
                {
                    command.SetParameter("V_TP_ID", testPlan.Id);
                    DataTable datatable = DB.CreateCachedDataSet(command, "Result").Tables[0];
                    if (datatable != null)
                    {
                        foreach (DataRow row in datatable.Rows)
                        {
                            try
                            {
                                // Any conversion failure in a row skips only that row, without
                                // logging. A status without an enum description leaves DisplayName
                                // unset.
                                ChartModel chartModel = new ChartModel();
                                chartModel.Id = Convert.ToInt32(row["TP_RUN_ID"].ToString());
                                chartModel.Status = (EStatus)Convert.ToInt32(row["RUN_STATUS"].ToString());
                                chartModel.Time = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(row["TP_RUNTIME"]));
                                chartModel.Count = Convert.ToInt32(row["STATUS_COUNT"].ToString());
                                try
                                {
                                    chartModel.DisplayName = EnumHelper.GetEnumDescription(chartModel.Status);
                                }
                                catch { }
                                collection.Add(chartModel);
                            }
                            catch { }
                        }
                    }
                    DB.Close(command);
                }
            }
            catch (Exception e) { Logger4Net.WriteException(e); }
            return collection;
        }

        /// <summary>
        /// Deletes one run: V_ID carries the run id and the condition text is Selected.
        /// </summary>
        public static void RemoveSelectedTestPlanRun(UpgradeRunHistoryModel selectedRun, BIModel model)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand command = DB.CreateProcedure(database, "DELETE_UPGRADE_TESTPLAN_RUNS"))
                {
                    command.SetParameter("V_ID", selectedRun.Id);
                    command.SetParameter("V_CONDITIONSTRING", "Selected");
                    command.ExecuteNonQuery();
                    DB.Close(command);
                }
            }
            catch (Exception e) { Logger4Net.WriteException(e); }
        }

        /// <summary>
        /// Uses the same procedure as RemoveSelectedTestPlanRun, but V_ID carries the plan id and
        /// the condition text is ALL.
        /// </summary>
        public static void RemoveAllTestPlanRuns(TestPlan testPlan, BIModel model)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand command = DB.CreateProcedure(database, "DELETE_UPGRADE_TESTPLAN_RUNS"))
                {
                    command.SetParameter("V_ID", testPlan.Id);
                    command.SetParameter("V_CONDITIONSTRING", "ALL");
                    command.ExecuteNonQuery();
                    DB.Close(command);
                }
            }
            catch (Exception e) { Logger4Net.WriteException(e); }
        }

        /// <summary>
        /// Runs the given SQL text against the repository of the run's first connection and returns
        /// the DataSet from DB.CreateDataSet, with Table passed as the table name. On failure it
        /// logs and returns an empty DataSet.
        /// </summary>
        public static DataSet ExceuteQuery(TestPlan testPlan, UpgradeRunModel runModel, string sql)
        {
            DataSet dataSet = new DataSet();
            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(runModel.Model.ConnectionOneModel.Repository);
                Database database = DBManager.Databases[runModel.Model.ConnectionOneModel.Repository.Display_name];
                dataSet = DB.CreateDataSet(database, sql, "Table");
            }
            catch (Exception e) { Logger4Net.WriteException(e); }
            return dataSet;
        }

        /// <summary>
        /// Runs the given SQL against the local SQLite file of a single test case and returns the
        /// filled DataSet. Errors are logged and the DataSet is returned as it stands, often empty.
        /// </summary>
        public static DataSet ExceuteSQLLIteQuery(TestPlan testPlan, UpgradeRunModel runModel, string sql)
        {
            DataSet dataSet = new DataSet();
            try
            {
                ConfigurationHelper.SetCultureSettings();

                // Each test case has its own local SQLite file, named from the plan id and test
                // case id. For example, plan 12 and case 7 give SelvivikSQLLite12_7.db under the
                // Database folder. New=False means the file is expected to exist already.
                string databasePath = Path.Combine(ConfigurationHelper.AppDirectory, @"Database", "SelvivikSQLLite" + testPlan.Id + "_" + runModel.Model.TestCaseId + ".db").ToString();
                string conString = "Data Source=" + databasePath.ToString() + ";Version=3;New=False;Compress=True;";
                using (SQLiteConnection con = new SQLiteConnection(conString))
                {
                    using (SQLiteCommand cmd = con.CreateCommand())
                    {
                        // The connection is opened before filling. SQLiteDataAdapter.Fill then
                        // adds one table per result set to dataSet.
                        con.Open();
                        cmd.CommandText = sql;
                        var da = new SQLiteDataAdapter(cmd);
                        da.Fill(dataSet);
                        da.Dispose();
                        try
                        {
                            // A failure while closing is ignored rather than logged. The using
                            // blocks dispose the command and the connection afterwards.
                            con.Close();
                        }
                        catch { }
                    }
                }
            }
            catch (Exception e) { Logger4Net.WriteException(e); }
            return dataSet;
        }
    }
}
