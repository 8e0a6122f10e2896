/*
 * Persists one data-compare test case by resolving its connections, binding every field of the
 * model to the INSERT_DC_TESTCASES stored procedure and reading back the id it returns. SavePages
 * first picks connection one, and for BIModel or TableView comparisons a second BI or database
 * connection, falling back to the test plan's own connections when the model's ids are 0. It then
 * registers connection one's repository with DBManager and runs the procedure against that
 * database, so the record is written there whatever the comparison type. Long text fields are sent
 * as byte arrays, dates as fixed-pattern strings passed through ParseRequestDate, and enums as
 * names or integers. The method fills missing timestamps on the model and, on success, writes the
 * new id and Is_New back, so the caller's model is changed in place.
 */
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.Data.Common;
using System.Globalization;
using System.Text;
using System.Windows;
using Selvivik.Data;
using Selvivik.CommonControls.Model.DataCompare;
using System.Security.Cryptography;

namespace Selvivik.TestPlans.BIDataCompare.Data
{
    public partial class DBHelper
    {
        /// <summary>
        /// save the testcase 
        /// </summary>
        public static void SavePages(TestPlan testPlan, DataCompareModel model)
        {
            // Every exception, including the validation throws below, is caught and only logged,
            // so callers get no error; a failed save shows only as TestCaseId and Is_New left as
            // they were.
            try
            {
                // Runs before any parameter is bound; the date strings below still fix
                // InvariantCulture themselves, so their format does not depend on this call.
                ConfigurationHelper.SetCultureSettings();
                // An id of 0 means the model carries no usable connection one; a warning with the
                // source path, connection name and user is logged before the fallback is tried.
                if (model.BICONN_ID_ONE.Id == 0)
                {
                    Logger4Net.Write(LogLevel.Warn, model.Source_Path + " " + model.BICONN_ID_ONE.Name + " " + model.BICONN_ID_ONE.ActualUserName);
                }
                // Fallback example: model id 0 with a plan BIModel of id 7 gives connection 7,
                // while a null plan BIModel, or one with id 0, reaches the throw below.
                var biConnectionOne = model.BICONN_ID_ONE.Id == 0 ? testPlan.BIModel : model.BICONN_ID_ONE;

                if (biConnectionOne == null || biConnectionOne.Id == 0)
                {
                    // This throw lands in the outer catch, so the method returns without touching
                    // the database.
                    throw new Exception("Save Pages - BI connection One model can not be null.");
                }


                // Second-side connections stay null unless the comparison type needs one; they are
                // resolved here only to check that a usable connection exists, since the
                // parameters below send the model's own ids.
                BIModel biConnectionTwo = null;
                DBModel dbConnectionTwo = null;

                // Only BIModel and TableView comparisons check a second connection; any other type
                // goes straight to saving with connection one.
                if (model.TC_Type == DataCompareTypes.BIModel)
                {
                    // Same pattern as connection one: warn with the target path, name and user
                    // when the model's id is 0, then fall back to the plan's BIModelTwo.
                    if (model.BICONN_ID_TWO.Id == 0)
                    {
                        Logger4Net.Write(LogLevel.Warn, model.Target_Path + " " + model.BICONN_ID_TWO.Name + " " + model.BICONN_ID_TWO.ActualUserName);
                    }

                    biConnectionTwo = model.BICONN_ID_TWO.Id == 0 ? testPlan.BIModelTwo : model.BICONN_ID_TWO;

                    if (biConnectionTwo == null || biConnectionTwo.Id == 0)
                    {
                        throw new Exception("Save Pages - BI connection model can not be null.");
                    }
                }
                else if (model.TC_Type == DataCompareTypes.TableView)
                {
                    // DBCONN_ID_TWO is cast to Repository to reach its Id and Name; an id of 0
                    // triggers the warning and the fallback to the plan's DBModel.
                    if (((Repository)model.DBCONN_ID_TWO).Id == 0)
                    {
                        Logger4Net.Write(LogLevel.Warn, model.Target_Path + " " + ((Repository)model.DBCONN_ID_TWO).Name);
                    }

                    // The chosen database model is again cast to Repository in the check below,
                    // and an id of 0 or a null there throws.
                    dbConnectionTwo = ((Repository)model.DBCONN_ID_TWO).Id == 0 ? testPlan.DBModel : model.DBCONN_ID_TWO;

                    if (dbConnectionTwo == null || ((Repository)dbConnectionTwo).Id == 0)
                    {
                        throw new Exception("Save Pages - DB connection model can not be null.");
                    }
                }

                // The save always uses connection one's repository: it is registered with
                // DBManager and then fetched from DBManager.Databases by its Display_name.
                DBManager.AddDatabase(biConnectionOne.Repository);

                var database = DBManager.Databases[biConnectionOne.Repository.Display_name];

                // The using block disposes the command however the block is left, including when a
                // later binding or the execution throws.
                using (var cmd = DB.CreateProcedure(database, "INSERT_DC_TESTCASES"))
                {
                    // V_TC_ID carries the current id in and is read back after execution, which is
                    // how a new test case receives its id.
                    cmd.SetParameter("V_TC_ID", model.TestCaseId);
                    cmd.SetParameter("V_TESTPLAN_ID", testPlan.Id);
                    // These ids come straight from the model, not from the fallbacks resolved
                    // above, so a connection taken from the test plan is stored as 0.
                    cmd.SetParameter("V_BICONN_ID_ONE", model.BICONN_ID_ONE.Id);
                    cmd.SetParameter("V_BICONN_ID_ONE_USER", model.BICONN_ID_ONE.ActualUserName);
                    // The null-conditional operators send 0 and null when a second BI connection
                    // or a database connection is absent, as in comparisons that do not use them.
                    cmd.SetParameter("V_BICONN_ID_TWO", model.BICONN_ID_TWO?.Id ?? 0);
                    cmd.SetParameter("V_BICONN_ID_TWO_USER", model.BICONN_ID_TWO?.ActualUserName);
                    cmd.SetParameter("V_DBCONN_ID_ONE", ((Repository)model.DBCONN_ID_ONE)?.Id ?? 0);
                    cmd.SetParameter("V_DBCONN_ID_TWO", ((Repository)model.DBCONN_ID_TWO)?.Id ?? 0);
                    // Comparison type and compare type are stored by enum name, not by number.
                    cmd.SetParameter("V_TC_TYPE", model.TC_Type.ToString());
                    cmd.SetParameter("V_TC_COMPARE_TYPE", model.Compare_Type.ToString());
                    cmd.SetParameter("V_SOURCE_NAME", model.Source_Name);
                    // Doubled single quotes are collapsed to one, so a path held as a''b is sent
                    // as a'b.
                    cmd.SetParameter("V_SOURCE_PATH", model.Source_Path.Replace("''", "'"));
                    cmd.SetParameter("V_SOURCE_DATA", model.Source_Data);
                    // Text fields of this kind follow one rule: null or empty is sent as a null
                    // parameter and anything else as its UTF-8 bytes, so an empty string and a
                    // null are saved alike.
                    if (!string.IsNullOrEmpty(model.Source_Parameters))
                        cmd.SetParameter("V_SOURCE_PARAMETERS", Encoding.UTF8.GetBytes(model.Source_Parameters));
                    else
                        cmd.SetParameter("V_SOURCE_PARAMETERS", null);
                    if (!string.IsNullOrEmpty(model.Source_DDL))
                        cmd.SetParameter("V_SOURCE_DDL", Encoding.UTF8.GetBytes(model.Source_DDL));
                    else
                        cmd.SetParameter("V_SOURCE_DDL", null);
                    cmd.SetParameter("V_SOURCE_SAP_REPORT_CUID", model.Source_SAP_REPORT_CUID);
                    cmd.SetParameter("V_SOURCE_PROJECT_ID", model.Source_Project_Id);
                    cmd.SetParameter("V_SOURCE_WORKBOOK_ID", model.Source_Workbook_id);
                    cmd.SetParameter("V_SOURCE_TAB_USER_ID", model.Source_Tab_User_id);
                    cmd.SetParameter("V_SOURCE_VIEW_ID", model.Source_View_id);
                    cmd.SetParameter("V_SOURCE_TB_CONTENT_URL", model.Source_tableau_content_url);
                    cmd.SetParameter("V_SOURCE_SITE_ID", model.Source_SiteId);

                    // A missing start or end time is set to the current local time on the model
                    // itself, so the caller's model keeps these values after the save.
                    if (!model.Source_startTime.HasValue)
                        model.Source_startTime = DateTime.Now;
                    if (!model.Source_EndTime.HasValue)
                        model.Source_EndTime = DateTime.Now;

                    cmd.SetParameter("V_SOURCE_START_TIME", TreeModelData.Instance.ParseRequestDate(model.Source_startTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));//it should be in this format, without it values are not getting updated due to implicit conversion in the database
                    // The end time goes through the same fixed pattern and ParseRequestDate as the
                    // start time.
                    cmd.SetParameter("V_SOURCE_END_TIME", TreeModelData.Instance.ParseRequestDate(model.Source_EndTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    if (!string.IsNullOrEmpty(model.Source_Columns))
                        cmd.SetParameter("V_SOURCE_COLUMNS", Encoding.UTF8.GetBytes(model.Source_Columns));
                    else
                        cmd.SetParameter("V_SOURCE_COLUMNS", null);

                    if (!string.IsNullOrEmpty(model.Source_Columns_Main))
                        cmd.SetParameter("V_SOURCE_COLUMNS_MAIN", Encoding.UTF8.GetBytes(model.Source_Columns_Main));
                    else
                        cmd.SetParameter("V_SOURCE_COLUMNS_MAIN", null);


                    cmd.SetParameter("V_TARGET_NAME", model.Target_Name);
                    // The target path gets the same quote collapsing as the source path.
                    cmd.SetParameter("V_TARGET_PATH", model.Target_Path.Replace("''", "'"));
                    cmd.SetParameter("V_TARGET_DATA", model.Target_Data);
                    cmd.SetParameter("V_TARGET_TABLE_NAME", model.Target_Table_Name);
                    cmd.SetParameter("V_SOURCE_TABLE_NAME", model.Source_Table_Name);

                    if (!string.IsNullOrEmpty(model.Target_Parameters))
                        cmd.SetParameter("V_TARGET_PARAMETERS", Encoding.UTF8.GetBytes(model.Target_Parameters));
                    else
                        cmd.SetParameter("V_TARGET_PARAMETERS", null);

                    if (!string.IsNullOrEmpty(model.Target_Query))
                        cmd.SetParameter("V_TARGET_QUERY", Encoding.UTF8.GetBytes(model.Target_Query));
                    else
                        cmd.SetParameter("V_TARGET_QUERY", null);

                    if (!string.IsNullOrEmpty(model.Target_DataTypes))
                        cmd.SetParameter("V_TARGET_DATATYPES", Encoding.UTF8.GetBytes(model.Target_DataTypes));
                    else
                        cmd.SetParameter("V_TARGET_DATATYPES", null);

                    if (!string.IsNullOrEmpty(model.Target_DDL))
                        cmd.SetParameter("V_TARGET_DDL", Encoding.UTF8.GetBytes(model.Target_DDL));
                    else
                        cmd.SetParameter("V_TARGET_DDL", null);

                    cmd.SetParameter("V_TARGET_SAP_REPORT_CUID", model.Target_SAP_REPORT_CUID);
                    cmd.SetParameter("V_TARGET_PROJECT_ID", model.Target_Project_Id);
                    cmd.SetParameter("V_TARGET_WORKBOOK_ID", model.Target_Workbook_id);
                    cmd.SetParameter("V_TARGET_TAB_USER_ID", model.Target_Tab_User_id);
                    cmd.SetParameter("V_TARGET_VIEW_ID", model.Target_View_id);
                    cmd.SetParameter("V_TARGET_TB_CONTENT_URL", model.Target_tableau_content_url);
                    cmd.SetParameter("V_TARGET_SITE_ID", model.Target_SiteId);



                    cmd.SetParameter("V_FORMAT", model.DefaultFormat);
                    if (!model.Target_startTime.HasValue)
                        model.Target_startTime = DateTime.Now;
                    if (!model.Target_EndTime.HasValue)
                        model.Target_EndTime = DateTime.Now;

                    cmd.SetParameter("V_TARGET_START_TIME", TreeModelData.Instance.ParseRequestDate(model.Target_startTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.SetParameter("V_TARGET_END_TIME", TreeModelData.Instance.ParseRequestDate(model.Target_EndTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));

                    // Status is stored as its integer value, unlike the enums above, which go by
                    // name.
                    cmd.SetParameter("V_STATUS", (int)model.Status);
                    if (!string.IsNullOrEmpty(model.Mapping))
                        cmd.SetParameter("V_MAPPING", Encoding.UTF8.GetBytes(model.Mapping));
                    else
                        cmd.SetParameter("V_MAPPING", null);
                    if (!string.IsNullOrEmpty(model.Target_Columns))
                        cmd.SetParameter("V_TARGET_COLUMNS", Encoding.UTF8.GetBytes(model.Target_Columns));
                    else
                        cmd.SetParameter("V_TARGET_COLUMNS", null);
                    if (!string.IsNullOrEmpty(model.Target_Columns_Main))
                        cmd.SetParameter("V_TARGET_COLUMNS_MAIN", Encoding.UTF8.GetBytes(model.Target_Columns_Main));
                    else
                        cmd.SetParameter("V_TARGET_COLUMNS_MAIN", null);

                    if (!string.IsNullOrEmpty(model.Source_Query_Builder))
                        cmd.SetParameter("V_SOURCE_QUERY_BUILDER", Encoding.UTF8.GetBytes(model.Source_Query_Builder));
                    else
                        cmd.SetParameter("V_SOURCE_QUERY_BUILDER", null);
                    if (!string.IsNullOrEmpty(model.Target_Query_Builder))
                        cmd.SetParameter("V_TARGET_QUERY_BUILDER", Encoding.UTF8.GetBytes(model.Target_Query_Builder));
                    else
                        cmd.SetParameter("V_TARGET_QUERY_BUILDER", null);

                    if (!string.IsNullOrEmpty(model.Only_In_Src_Query))
                        cmd.SetParameter("V_ONLY_IN_SRC_QUERY", Encoding.UTF8.GetBytes(model.Only_In_Src_Query));
                    else
                        cmd.SetParameter("V_ONLY_IN_SRC_QUERY", null);
                    if (!string.IsNullOrEmpty(model.Only_In_Target_Query))
                        cmd.SetParameter("V_ONLY_IN_TARGET_QUERY", Encoding.UTF8.GetBytes(model.Only_In_Target_Query));
                    else
                        cmd.SetParameter("V_ONLY_IN_TARGET_QUERY", null);

                    if (!string.IsNullOrEmpty(model.Data_Diff_Query))
                        cmd.SetParameter("V_DATA_DIFF_QUERY", Encoding.UTF8.GetBytes(model.Data_Diff_Query));
                    else
                        cmd.SetParameter("V_DATA_DIFF_QUERY", null);

                    if (!string.IsNullOrEmpty(model.Matched_Data_Query))
                        cmd.SetParameter("V_MATCHED_DATA_QUERY", Encoding.UTF8.GetBytes(model.Matched_Data_Query));
                    else
                        cmd.SetParameter("V_MATCHED_DATA_QUERY", null);

                    if (!string.IsNullOrEmpty(model.DuplicateQuerySource))
                        cmd.SetParameter("V_DUPLICATE_SOURCE_QUERY", Encoding.UTF8.GetBytes(model.DuplicateQuerySource));
                    else
                        cmd.SetParameter("V_DUPLICATE_SOURCE_QUERY", null);

                    if (!string.IsNullOrEmpty(model.DuplicateQueryTarget))
                        cmd.SetParameter("V_DUPLICATE_TARGET_QUERY", Encoding.UTF8.GetBytes(model.DuplicateQueryTarget));
                    else
                        cmd.SetParameter("V_DUPLICATE_TARGET_QUERY", null);

                    // Created and modified dates default to now only when unset and are written
                    // back onto the model; neither is refreshed when already set, so a resave
                    // keeps the earlier ModifiedDate unless the caller changes it.
                    if (!model.CreatedDate.HasValue)
                        model.CreatedDate = DateTime.Now;

                    if (!model.ModifiedDate.HasValue)
                        model.ModifiedDate = DateTime.Now;
                    cmd.SetParameter("V_CREATED_DATE", TreeModelData.Instance.ParseRequestDate(model.CreatedDate.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.SetParameter("V_MODIFIED_DATE", TreeModelData.Instance.ParseRequestDate(model.ModifiedDate.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.SetParameter("V_OWNER_CREATED", model.Owner_Created);
                    cmd.SetParameter("V_OWNER_UPDATED", model.Owner_updated);

                    if (!string.IsNullOrEmpty(model.Message))
                        cmd.SetParameter("V_MESSAGE", Encoding.UTF8.GetBytes(model.Message));
                    else
                        cmd.SetParameter("V_MESSAGE", null);
                    cmd.SetParameter("V_MODEL_TYPE", model.Model_type.ToString());

                    // Description is encoded with Encoding.Unicode, that is UTF-16, unlike the
                    // UTF-8 text fields, so it has to be decoded as UTF-16 when read back.
                    if (!string.IsNullOrEmpty(model.Description))
                        cmd.SetParameter("V_DESCRIPTION", Encoding.Unicode.GetBytes(model.Description));
                    else
                        cmd.SetParameter("V_DESCRIPTION", null);

                    // Markup and filter data are passed as they are, with no empty-to-null
                    // conversion.
                    cmd.SetParameter("V_SOURCE_MARKUPS_DATA", model.SourceMarksData);
                    cmd.SetParameter("V_TARGET_MARKUPS_DATA", model.TargetMarksData);
                    cmd.SetParameter("V_SOURCE_FILTERS_DATA", model.SourceFiltersData);
                    cmd.SetParameter("V_TARGET_FILTERS_DATA", model.TargetFiltersData);

                    // Each parameter collection is serialized to XML and stored as UTF-16 bytes;
                    // if serialization throws, the empty catch leaves the parameter unbound and
                    // the save goes on without it.
                    try
                    {
                        string soruceSerializedData = string.Empty;
                        soruceSerializedData = Selvivik.Common.Helper.XmlHelper.Serialize(model.SourceParametersCollection);
                        if (!string.IsNullOrEmpty(soruceSerializedData))
                            cmd.SetParameter("V_SOURCE_PARAMS_DATA", Encoding.Unicode.GetBytes(soruceSerializedData));
                        else
                            cmd.SetParameter("V_SOURCE_PARAMS_DATA", null);
                    }
                    catch { }

                    // The target collection is handled the same way, independent of whether the
                    // source collection succeeded.
                    try
                    {
                        string targetSerializedData = string.Empty;
                        targetSerializedData = Selvivik.Common.Helper.XmlHelper.Serialize(model.TargetParametersCollection);
                        if (!string.IsNullOrEmpty(targetSerializedData))
                            cmd.SetParameter("V_TARGET_PARAMS_DATA", Encoding.Unicode.GetBytes(targetSerializedData));
                        else
                            cmd.SetParameter("V_TARGET_PARAMS_DATA", null);
                    }
                    catch { }

                    // Refresh flags are sent as 1 or 0.
                    cmd.SetParameter("V_REFRESH_SOURCE_REPORTDATA", model.RefreshSourceReportData ? 1 : 0);
                    cmd.SetParameter("V_REFRESH_TARGET_REPORTDATA", model.RefreshTargetReportData ? 1 : 0);
                    cmd.SetParameter("V_DATA_RESULTSET", model.Data_ResultSet.ToString());

                    // Bookmark data falls back to the bookmark display name when it is empty; the
                    // display names are also stored on their own just below.
                    cmd.SetParameter("V_SOURCEBOOKMARKDATA", !string.IsNullOrEmpty(model.SourceBookmarkData) ? model.SourceBookmarkData : model.SourceBookmark_Name);
                    cmd.SetParameter("V_TARGETBOOKMARKDATA", !string.IsNullOrEmpty(model.TargetBookmarkData) ? model.TargetBookmarkData : model.TargetBookmark_Name);
                    cmd.SetParameter("V_TARGETBOOKMARKDISPLAYNAME", model.TargetBookmark_Name);
                    cmd.SetParameter("V_SOURCEBOOKMARKDISPLAYNAME", model.SourceBookmark_Name);

                    cmd.SetParameter("V_SOURCE_RLS_MODEL_ID", model.Source_Selected_SecurityModel_Id);
                    // User name and roles are joined with a pipe, so user u1 with roles r1 gives
                    // u1|r1; a null side becomes empty text, so both null gives just the pipe.
                    cmd.SetParameter("V_SOURCE_RLS_USER_ROLES", model.Source_UserandRoles.UserName + "|" + model.Source_UserandRoles.Roles);
                    cmd.SetParameter("V_TARGET_RLS_MODEL_ID", model.Target_Selected_SecurityModel_Id);
                    cmd.SetParameter("V_TARGET_RLS_USER_ROLES", model.Target_UserandRoles.UserName + "|" + model.Target_UserandRoles.Roles);

                    cmd.SetParameter("V_SOURCE_DATASET_ID", model.Source_DatasetId);
                    cmd.SetParameter("V_TARGET_DATASET_ID", model.Target_DatasetId);
                    cmd.SetParameter("V_TARGET_PAGENAMES", model.Target_PageNames);
                    cmd.SetParameter("V_SOURCE_PAGENAMES", model.Source_PageNames);
                    // Coordinates follow the same null-or-UTF-8 rule as the other text fields.
                    if (!string.IsNullOrEmpty(model.Source_Coordinates))
                        cmd.SetParameter("V_SOURCE_CORDINATES", Encoding.UTF8.GetBytes(model.Source_Coordinates));
                    else
                        cmd.SetParameter("V_SOURCE_CORDINATES", null);
                    if (!string.IsNullOrEmpty(model.Target_Coordinates))
                        cmd.SetParameter("V_TARGET_CORDINATES", Encoding.UTF8.GetBytes(model.Target_Coordinates));
                    else
                        cmd.SetParameter("V_TARGET_CORDINATES", null);

                    // If execution throws, the outer catch logs the error, and the id and Is_New
                    // below are not updated.
                    cmd.ExecuteNonQuery();
                    // The value the procedure leaves in V_TC_ID becomes the model's id; int.Parse
                    // throws on a non-numeric value, which also ends in the outer catch, after the
                    // insert has already run.
                    model.TestCaseId = int.Parse(cmd.GetParameterValue("V_TC_ID").ToString());
                    // Is_New is cleared only after the id has been read back successfully.
                    model.Is_New = false;
                    // Close is reached only on success; on every path the using block still
                    // disposes the command.
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
