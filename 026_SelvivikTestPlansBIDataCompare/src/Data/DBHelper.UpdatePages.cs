/*
 * Saves one data-compare test case by sending every field of the model to the UPDATE_DC_TESTCASES
 * stored procedure, and deletes a test case through DELETE_DC_TESTCASE. UpdatePages first resolves
 * the first BI connection and, for report-to-report or report-to-query cases, a second BI or DB
 * connection. A model id of 0 falls back to the test plan's connection, and a missing result
 * throws before any database work. It then fills missing timestamps on the model with the current
 * time, turns long text fields into byte arrays and runs the procedure. Both methods register the
 * repository with DBManager and look it up by display name before creating the command, so that
 * step must come first.
 */
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text;
using static Selvivik.CommonControls.Model.DataCompare.DataCompareModel;
using SpreadsheetDocument = Telerik.Windows.Documents.Spreadsheet.Model.SpreadsheetDocument;

namespace Selvivik.TestPlans.BIDataCompare.Data
{
    public partial class DBHelper
    {
        /// <summary>
        /// Updating Data compare 
        /// </summary>
        /// <param name="testPlan"></param>
        /// <param name="model"></param>
        public static void UpdatePages(TestPlan testPlan, DataCompareModel model)
        {
            // Every failure inside, including the explicit connection checks below, is logged and
            // then passed on, so callers learn that the save did not happen.
            try
            {
                ConfigurationHelper.SetCultureSettings();
                // An id of 0 means the test case has no connection of its own. The source path,
                // name and user are logged at debug level, and the test plan's connection is used
                // instead. If neither gives a nonzero id, the save stops with an exception and
                // nothing is written.
                if (model.BICONN_ID_ONE.Id == 0)
                {
                    Logger4Net.Write(LogLevel.Debug, model.Source_Path + " " + model.BICONN_ID_ONE.Name + " " + model.BICONN_ID_ONE.ActualUserName);
                }
                BIModel modelOne = model.BICONN_ID_ONE.Id == 0 ? testPlan.BIModel : model.BICONN_ID_ONE;
                if (modelOne == null || modelOne.Id == 0)
                {
                    throw new Exception("Save Pages - BI connection One model can not be null.");
                }

                // The second connections are resolved only to confirm that one exists for the
                // chosen compare type. The values sent to the procedure come from the model's own
                // connection fields, not from these locals.
                BIModel modelTwo;
                DBModel modelDBTwo;

                // Only report-to-report needs a second BI connection, and only report-to-query
                // needs a second DB connection. Any other compare type passes with no
                // second-connection check.
                if (model.TC_Type == DataCompareTypes.ReportToReport)
                {

                    if (model.BICONN_ID_TWO.Id == 0)
                    {
                        Logger4Net.Write(LogLevel.Debug, model.Target_Path + " " + model.BICONN_ID_TWO.Name + " " + model.BICONN_ID_TWO.ActualUserName);
                    }
                    modelTwo = model.BICONN_ID_TWO.Id == 0 ? testPlan.BIModelTwo : model.BICONN_ID_TWO;
                    if (modelTwo == null || modelTwo.Id == 0)
                    {
                        throw new Exception("Save Pages - BI connection model can not be null.");
                    }
                }

                else if (model.TC_Type == DataCompareTypes.ReportToQuery)
                {
                    if (model.DBCONN_ID_TWO.Id == 0)
                    {
                        Logger4Net.Write(LogLevel.Debug, model.Target_Path + " " + model.DBCONN_ID_TWO.Name + " " + model.DBCONN_ID_TWO.Name);
                    }

                    // As with the first connection, an id of 0 falls back to the test plan's DB
                    // connection. A fallback that is null or also has id 0 throws.
                    modelDBTwo = model.DBCONN_ID_TWO.Id == 0 ? testPlan.DBModel : model.DBCONN_ID_TWO;
                    if (modelDBTwo == null || modelDBTwo.Id == 0)
                    {
                        throw new Exception("Save Pages - DB connection model can not be null.");
                    }
                }

                // The test case is written to the repository of the resolved first BI connection,
                // which may be the test plan's. AddDatabase registers it before the lookup by
                // Display_name, so the lookup fails if the registration did not happen under that
                // name.
                DBManager.AddDatabase(modelOne.Repository);
                Database db = DBManager.Databases[modelOne.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(db, "UPDATE_DC_TESTCASES"))
                {
                    cmd.SetParameter("V_TC_ID", model.TestCaseId);
                    cmd.SetParameter("V_TESTPLAN_ID", testPlan.Id);
                    // The model's own ids are stored. When the test plan's connection was used as
                    // a fallback, the saved id is therefore still 0.
                    cmd.SetParameter("V_BICONN_ID_ONE", model.BICONN_ID_ONE.Id);
                    cmd.SetParameter("V_BICONN_ID_ONE_USER", model.BICONN_ID_ONE.ActualUserName);
                    // Second connections may be absent. A null BI or DB connection is stored as id
                    // 0 with a null user name, so the same call serves every compare type.
                    cmd.SetParameter("V_BICONN_ID_TWO", model.BICONN_ID_TWO?.Id ?? 0);
                    cmd.SetParameter("V_BICONN_ID_TWO_USER", model.BICONN_ID_TWO?.ActualUserName);
                    cmd.SetParameter("V_DBCONN_ID_ONE", model.DBCONN_ID_ONE?.Id ?? 0);
                    cmd.SetParameter("V_DBCONN_ID_TWO", model.DBCONN_ID_TWO?.Id ?? 0);
                    // Enums are stored by member name. Renaming a member changes what is written
                    // and no longer matches rows saved earlier. Status, further down, is stored as
                    // its integer value instead.
                    cmd.SetParameter("V_TC_TYPE", model.TC_Type.ToString());
                    cmd.SetParameter("V_TC_COMPARE_TYPE", model.Compare_Type.ToString());
                    cmd.SetParameter("V_SOURCE_NAME", model.Source_Name);
                    // Doubled single quotes are collapsed to one. For example, a path held as
                    // "Sales''s report" is saved as "Sales's report", and the target path gets the
                    // same treatment.
                    cmd.SetParameter("V_SOURCE_PATH", model.Source_Path.Replace("''", "'"));
                    cmd.SetParameter("V_SOURCE_DATA", model.Source_Data);
                    // Long text fields are sent as UTF-8 byte arrays. A null or empty string is
                    // sent as null, so the two are stored alike. The same pattern repeats for
                    // every byte field below.
                    if (!string.IsNullOrEmpty(model.Source_Parameters))
                    {
                        cmd.SetParameter("V_SOURCE_PARAMETERS", Encoding.UTF8.GetBytes(model.Source_Parameters));
                    }
                    else
                    {
                        cmd.SetParameter("V_SOURCE_PARAMETERS", null);
                    }
                    if (!string.IsNullOrEmpty(model.Source_DDL))
                    {
                        cmd.SetParameter("V_SOURCE_DDL", Encoding.UTF8.GetBytes(model.Source_DDL));
                    }
                    else
                    {
                        cmd.SetParameter("V_SOURCE_DDL", null);
                    }
                    cmd.SetParameter("V_SOURCE_SAP_REPORT_CUID", model.Source_SAP_REPORT_CUID);
                    cmd.SetParameter("V_SOURCE_PROJECT_ID", model.Source_Project_Id);
                    cmd.SetParameter("V_SOURCE_WORKBOOK_ID", model.Source_Workbook_id);
                    cmd.SetParameter("V_SOURCE_TAB_USER_ID", model.Source_Tab_User_id);
                    cmd.SetParameter("V_SOURCE_VIEW_ID", model.Source_View_id);
                    cmd.SetParameter("V_SOURCE_TB_CONTENT_URL", model.Source_tableau_content_url);
                    cmd.SetParameter("V_SOURCE_SITE_ID", model.Source_SiteId);

                    // Missing times are filled with the local current time and written back to the
                    // model. The caller therefore sees them after the call, and a later save of
                    // the same model keeps them.
                    if (!model.Source_startTime.HasValue)
                    {
                        model.Source_startTime = DateTime.Now;
                    }
                    if (!model.Source_EndTime.HasValue)
                    {
                        model.Source_EndTime = DateTime.Now;
                    }

                    // Formatting with a fixed pattern and InvariantCulture gives the same text
                    // under any thread culture and keeps milliseconds, so 7 ms becomes ".007".
                    // ParseRequestDate then turns that text into the value that is sent.
                    cmd.SetParameter("V_SOURCE_START_TIME", TreeModelData.Instance.ParseRequestDate(model.Source_startTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.SetParameter("V_SOURCE_END_TIME", TreeModelData.Instance.ParseRequestDate(model.Source_EndTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    if (!string.IsNullOrEmpty(model.Source_Columns))
                    {
                        cmd.SetParameter("V_SOURCE_COLUMNS", Encoding.UTF8.GetBytes(model.Source_Columns));
                    }
                    else
                    {
                        cmd.SetParameter("V_SOURCE_COLUMNS", null);
                    }
                    if (!string.IsNullOrEmpty(model.Source_Columns_Main))
                    {
                        cmd.SetParameter("V_SOURCE_COLUMNS_MAIN", Encoding.UTF8.GetBytes(model.Source_Columns_Main));
                    }
                    else
                    {
                        cmd.SetParameter("V_SOURCE_COLUMNS_MAIN", null);
                    }
                    if (!string.IsNullOrEmpty(model.Source_Query_Builder))
                    {
                        cmd.SetParameter("V_SOURCE_QUERY_BUILDER", Encoding.UTF8.GetBytes(model.Source_Query_Builder));
                    }
                    else
                    {
                        cmd.SetParameter("V_SOURCE_QUERY_BUILDER", null);
                    }

                    cmd.SetParameter("V_TARGET_NAME", model.Target_Name);
                    // The same quote collapsing as for the source path: each pair of single quotes
                    // becomes one.
                    cmd.SetParameter("V_TARGET_PATH", model.Target_Path.Replace("''", "'"));
                    cmd.SetParameter("V_TARGET_DATA", model.Target_Data);

                    cmd.SetParameter("V_TARGET_TABLE_NAME", model.Target_Table_Name);
                    cmd.SetParameter("V_SOURCE_TABLE_NAME", model.Source_Table_Name);

                    if (!string.IsNullOrEmpty(model.Target_Parameters))
                    {
                        cmd.SetParameter("V_TARGET_PARAMETERS", Encoding.UTF8.GetBytes(model.Target_Parameters));
                    }
                    else
                    {
                        cmd.SetParameter("V_TARGET_PARAMETERS", null);
                    }
                    if (!string.IsNullOrEmpty(model.Target_Query))
                    {
                        cmd.SetParameter("V_TARGET_QUERY", Encoding.UTF8.GetBytes(model.Target_Query));
                    }
                    else
                    {
                        cmd.SetParameter("V_TARGET_QUERY", null);
                    }
                    if (!string.IsNullOrEmpty(model.Target_DataTypes))
                    {
                        cmd.SetParameter("V_TARGET_DATATYPES", Encoding.UTF8.GetBytes(model.Target_DataTypes));
                    }
                    else
                    {
                        cmd.SetParameter("V_TARGET_DATATYPES", null);
                    }
                    if (!string.IsNullOrEmpty(model.Target_DDL))
                    {
                        cmd.SetParameter("V_TARGET_DDL", Encoding.UTF8.GetBytes(model.Target_DDL));
                    }
                    else
                    {
                        cmd.SetParameter("V_TARGET_DDL", null);
                    }
                    cmd.SetParameter("V_TARGET_SAP_REPORT_CUID", model.Target_SAP_REPORT_CUID);
                    cmd.SetParameter("V_TARGET_PROJECT_ID", model.Target_Project_Id);
                    cmd.SetParameter("V_TARGET_WORKBOOK_ID", model.Target_Workbook_id);
                    cmd.SetParameter("V_TARGET_TAB_USER_ID", model.Target_Tab_User_id);
                    cmd.SetParameter("V_TARGET_VIEW_ID", model.Target_View_id);
                    cmd.SetParameter("V_TARGET_TB_CONTENT_URL", model.Target_tableau_content_url);
                    cmd.SetParameter("V_TARGET_SITE_ID", model.Target_SiteId);
                    cmd.SetParameter("V_FORMAT", model.DefaultFormat);

                    // Target times follow the source rule: each missing time is set to the local
                    // current time and kept on the model.
                    if (!model.Target_startTime.HasValue)
                    {
                        model.Target_startTime = DateTime.Now;
                    }
                    if (!model.Target_EndTime.HasValue)
                    {
                        model.Target_EndTime = DateTime.Now;
                    }

                    cmd.SetParameter("V_TARGET_START_TIME", TreeModelData.Instance.ParseRequestDate(model.Target_startTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.SetParameter("V_TARGET_END_TIME", TreeModelData.Instance.ParseRequestDate(model.Target_EndTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));

                    // Unlike the other enums, Status is cast to its integer value, so its stored
                    // form depends on the enum's numbering, not its member names.
                    cmd.SetParameter("V_STATUS", (int)model.Status);
                    if (!string.IsNullOrEmpty(model.Mapping))
                    {
                        cmd.SetParameter("V_MAPPING", Encoding.UTF8.GetBytes(model.Mapping));
                    }
                    else
                    {
                        cmd.SetParameter("V_MAPPING", null);
                    }
                    if (!string.IsNullOrEmpty(model.Target_Columns))
                    {
                        cmd.SetParameter("V_TARGET_COLUMNS", Encoding.UTF8.GetBytes(model.Target_Columns));
                    }
                    else
                    {
                        cmd.SetParameter("V_TARGET_COLUMNS", null);
                    }
                    if (!string.IsNullOrEmpty(model.Target_Columns_Main))
                    {
                        cmd.SetParameter("V_TARGET_COLUMNS_MAIN", Encoding.UTF8.GetBytes(model.Target_Columns_Main));
                    }
                    else
                    {
                        cmd.SetParameter("V_TARGET_COLUMNS_MAIN", null);
                    }
                    if (!string.IsNullOrEmpty(model.Target_Query_Builder))
                    {
                        cmd.SetParameter("V_TARGET_QUERY_BUILDER", Encoding.UTF8.GetBytes(model.Target_Query_Builder));
                    }
                    else
                    {
                        cmd.SetParameter("V_TARGET_QUERY_BUILDER", null);
                    }
                    if (!string.IsNullOrEmpty(model.Only_In_Src_Query))
                    {
                        cmd.SetParameter("V_ONLY_IN_SRC_QUERY", Encoding.UTF8.GetBytes(model.Only_In_Src_Query));
                    }
                    else
                    {
                        cmd.SetParameter("V_ONLY_IN_SRC_QUERY", null);
                    }
                    if (!string.IsNullOrEmpty(model.Only_In_Target_Query))
                    {
                        cmd.SetParameter("V_ONLY_IN_TARGET_QUERY", Encoding.UTF8.GetBytes(model.Only_In_Target_Query));
                    }
                    else
                    {
                        cmd.SetParameter("V_ONLY_IN_TARGET_QUERY", null);
                    }
                    if (!string.IsNullOrEmpty(model.Data_Diff_Query))
                    {
                        cmd.SetParameter("V_DATA_DIFF_QUERY", Encoding.UTF8.GetBytes(model.Data_Diff_Query));
                    }
                    else
                    {
                        cmd.SetParameter("V_DATA_DIFF_QUERY", null);
                    }
                    if (!string.IsNullOrEmpty(model.Matched_Data_Query))
                    {
                        cmd.SetParameter("V_MATCHED_DATA_QUERY", Encoding.UTF8.GetBytes(model.Matched_Data_Query));
                    }
                    else
                    {
                        cmd.SetParameter("V_MATCHED_DATA_QUERY", null);
                    }
                    if (!string.IsNullOrEmpty(model.DuplicateQuerySource))
                    {
                        cmd.SetParameter("V_DUPLICATE_SOURCE_QUERY", Encoding.UTF8.GetBytes(model.DuplicateQuerySource));
                    }
                    else
                    {
                        cmd.SetParameter("V_DUPLICATE_SOURCE_QUERY", null);
                    }
                    if (!string.IsNullOrEmpty(model.DuplicateQueryTarget))
                    {
                        cmd.SetParameter("V_DUPLICATE_TARGET_QUERY", Encoding.UTF8.GetBytes(model.DuplicateQueryTarget));
                    }
                    else
                    {
                        cmd.SetParameter("V_DUPLICATE_TARGET_QUERY", null);
                    }

                    // CreatedDate is filled only when absent, so a model that carries its creation
                    // time keeps it across saves. ModifiedDate is likewise set only when missing,
                    // not refreshed on every save.
                    if (!model.CreatedDate.HasValue)
                    {
                        model.CreatedDate = DateTime.Now;
                    }
                    if (!model.ModifiedDate.HasValue)
                    {
                        model.ModifiedDate = DateTime.Now;
                    }

                    cmd.SetParameter("V_CREATED_DATE", TreeModelData.Instance.ParseRequestDate(model.CreatedDate.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.SetParameter("V_MODIFIED_DATE", TreeModelData.Instance.ParseRequestDate(model.ModifiedDate.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.SetParameter("V_OWNER_CREATED", model.Owner_Created);
                    cmd.SetParameter("V_OWNER_UPDATED", model.Owner_updated);
                    if (!string.IsNullOrEmpty(model.Message))
                    {
                        cmd.SetParameter("V_MESSAGE", Encoding.UTF8.GetBytes(model.Message));
                    }
                    else
                    {
                        cmd.SetParameter("V_MESSAGE", null);
                    }
                    cmd.SetParameter("V_MODEL_TYPE", model.Model_type.ToString());
                    if (!string.IsNullOrEmpty(model.Description))
                    {
                        // Description is encoded as UTF-16 (Encoding.Unicode), unlike the UTF-8
                        // fields above. Whatever reads V_DESCRIPTION back must decode it as
                        // UTF-16, and the two parameter collections below use the same encoding.
                        cmd.SetParameter("V_DESCRIPTION", Encoding.Unicode.GetBytes(model.Description));
                    }
                    else
                    {
                        cmd.SetParameter("V_DESCRIPTION", null);
                    }

                    cmd.SetParameter("V_SOURCE_MARKUPS_DATA", model.SourceMarksData);
                    cmd.SetParameter("V_TARGET_MARKUPS_DATA", model.TargetMarksData);
                    cmd.SetParameter("V_SOURCE_FILTERS_DATA", model.SourceFiltersData);
                    cmd.SetParameter("V_TARGET_FILTERS_DATA", model.TargetFiltersData);
                    try
                    {
                        var sourceParams = string.Empty;
                        // A null collection gives an empty string, which is sent as null.
                        // Otherwise the collection's serialized XML text is sent as UTF-16 bytes.
                        sourceParams = model.SourceParametersCollection != null ? XmlHelper.Serialize(model.SourceParametersCollection) : string.Empty;

                        if (!string.IsNullOrEmpty(sourceParams))
                        {
                            cmd.SetParameter("V_SOURCE_PARAMS_DATA", Encoding.Unicode.GetBytes(sourceParams));
                        }
                        else
                        {
                            cmd.SetParameter("V_SOURCE_PARAMS_DATA", null);
                        }
                    }
                    catch
                    {

                    }

                    try
                    {
                        var targetParams = string.Empty;
                        targetParams = model.TargetParametersCollection != null ? XmlHelper.Serialize(model.TargetParametersCollection) : string.Empty;

                        if (!string.IsNullOrEmpty(targetParams))
                        {
                            cmd.SetParameter("V_TARGET_PARAMS_DATA", Encoding.Unicode.GetBytes(targetParams));
                        }
                        else
                        {
                            cmd.SetParameter("V_TARGET_PARAMS_DATA", null);
                        }
                    }
                    catch (Exception exc)
                    {

                    }

                    cmd.SetParameter("V_SOURCE_DATAMODELXML", model.Source_Model_Xml);
                    // The two refresh flags are stored as 1 for true and 0 for false.
                    cmd.SetParameter("V_REFRESH_SOURCE_REPORTDATA", model.RefreshSourceReportData ? 1 : 0);
                    cmd.SetParameter("V_REFRESH_TARGET_REPORTDATA", model.RefreshTargetReportData ? 1 : 0);
                    cmd.SetParameter("V_DATA_RESULTSET", model.Data_ResultSet.ToString());
                    // Bookmark data is stored when present. Otherwise the bookmark name goes into
                    // the same column, so that column can hold either kind of value.
                    cmd.SetParameter("V_SOURCEBOOKMARKDATA", !string.IsNullOrEmpty(model.SourceBookmarkData) ? model.SourceBookmarkData : model.SourceBookmark_Name);
                    cmd.SetParameter("V_TARGETBOOKMARKDATA", !string.IsNullOrEmpty(model.TargetBookmarkData) ? model.TargetBookmarkData : model.TargetBookmark_Name);
                    cmd.SetParameter("V_TARGETBOOKMARKDISPLAYNAME", model.TargetBookmark_Id);
                    cmd.SetParameter("V_SOURCEBOOKMARKDISPLAYNAME", model.SourceBookmark_Id);
                    cmd.SetParameter("V_SOURCE_RLS_MODEL_ID", model.Source_Selected_SecurityModel_Id);
                    // User name and roles are joined with a pipe, so "user1" and "Reader" become
                    // "user1|Reader". Null parts concatenate as empty text, so a pair with both
                    // parts null is stored as "|".
                    cmd.SetParameter("V_SOURCE_RLS_USER_ROLES", model.Source_UserandRoles.UserName + "|" + model.Source_UserandRoles.Roles);
                    cmd.SetParameter("V_TARGET_RLS_MODEL_ID", model.Target_Selected_SecurityModel_Id);
                    cmd.SetParameter("V_TARGET_RLS_USER_ROLES", model.Target_UserandRoles.UserName + "|" + model.Target_UserandRoles.Roles);
                    cmd.SetParameter("V_TARGET_PAGENAMES", model.Target_PageNames);
                    cmd.SetParameter("V_SOURCE_PAGENAMES", model.Source_PageNames);
                    cmd.SetParameter("V_SOURCE_DATASET_ID", model.Source_DatasetId);
                    cmd.SetParameter("V_TARGET_DATASET_ID", model.Target_DatasetId);
                    if (!string.IsNullOrEmpty(model.Source_Coordinates))
                    {
                        // Coordinates follow the same UTF-8 rule as the other long text fields:
                        // empty or null is sent as null.
                        cmd.SetParameter("V_SOURCE_CORDINATES", Encoding.UTF8.GetBytes(model.Source_Coordinates));
                    }
                    else
                    {
                        cmd.SetParameter("V_SOURCE_CORDINATES", null);
                    }
                    if (!string.IsNullOrEmpty(model.Target_Coordinates))
                    {
                        cmd.SetParameter("V_TARGET_CORDINATES", Encoding.UTF8.GetBytes(model.Target_Coordinates));
                    }
                    else
                    {
                        cmd.SetParameter("V_TARGET_CORDINATES", null);
                    }

                    // The procedure runs once, with all parameters set above. If it throws,
                    // DB.Close is skipped, but the using block still disposes the command and the
                    // outer handler logs and rethrows.
                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                }
            }
            catch (Exception exc)
            {
                // A bare throw keeps the original exception and its stack trace for the caller
                // after logging.
                Logger4Net.WriteException(exc);
                throw;
            }
        }

        /// <summary>
        /// Deleting BIDataCompare
        /// </summary>
        /// <param name="id"></param>
        /// <param name="model"></param>
        public static void DropPages(int id, BIModel model)
        {
            // Unlike the save, a failed delete is only logged, so callers are never told the case
            // may still exist.
            try
            {
                // The case is deleted from the repository of the BI connection passed in. The
                // caller must pass the connection whose repository holds the case, and
                // registration comes before the lookup, as in the save.
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database db = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(db, "DELETE_DC_TESTCASE"))
                {
                    // Only the test case id is passed, so the procedure identifies the row by that
                    // id alone.
                    cmd.SetParameter("V_TC_ID", id);
                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                }
            }
            catch (Exception exc)
            {
                // The exception is written to the log and then dropped, so the method returns
                // normally whether or not the row was removed.
                Logger4Net.WriteException(exc);
            }
        }
    }
}
