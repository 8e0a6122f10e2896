/*
 * Loads one saved data-compare benchmark from the results database into a DataCompareModel and
 * fills in settings the stored row does not have. LoadDataFromResultsDB calls the GET_BYTEA_DATA
 * procedure and reads only the first returned row. It decodes each non-null byte column into the
 * matching model property, and parses the source and target data blobs as CSV into DataTables,
 * passing the MaxRowsCount setting as the row limit. If neither main-column value is stored, it
 * builds both from the plain column lists and renames clashing column names; it then appends _M to
 * the table names and generates default select queries where none were stored, marking the model
 * dirty. DataLoadStatus is set to Running at the start and to Completed at the end, and most
 * decode steps catch their own exceptions so one bad column does not stop the rest from loading.
 */
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Helper;
using Selvivik.Data.Helper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Selvivik.Common.Logging;

namespace Selvivik.TestPlans.BIDataCompare.Data
{
    public partial class DBHelper
    {
        #region MethodsToManipulateResultsDBInformation

        /// <summary>
        /// Fills dashboard in place and returns nothing. The procedure is keyed by testPlanId and
        /// dashboard.TestCaseId, and the same TestCaseId value is also sent as V_TP_RUN_ID.
        /// loadCount is passed by ref so the caller sees the increment made here.
        /// </summary>
        public static void LoadDataFromResultsDB(DataCompareModel dashboard, ParallelLoopState loopstate, Common.Data.Database database, object testPlanId, ref int loadCount)
        {
            // Runs before anything is read, so the parsing steps below use the configured culture
            // settings.
            ConfigurationHelper.SetCultureSettings();
            // Counted on entry, whether or not a row is found and whether or not parsing succeeds.
            loadCount++;

            // Stays Running until the using block has finished; it is set to Completed even when
            // no row comes back.
            dashboard.DataLoadStatus = Entities.EStatus.Running;

            // The using block disposes the command even if an exception escapes the row handling.
            using (var command = DB.CreateProcedure(database, "GET_BYTEA_DATA"))
            {
                command.SetParameter("V_TESTPLAN_TYPE", "datacompare");
                command.SetParameter("V_TYPE", "benchmark");
                command.SetParameter("V_TP_ID", testPlanId);
                command.SetParameter("V_TC_ID", dashboard.TestCaseId);
                command.SetParameter("V_TP_RUN_ID", dashboard.TestCaseId);

                // Reads the procedure's result into a DataSet with a table named Result; only its
                // first table is used.
                var sourceds = DB.CreateCachedDataSet(command, "Result");

                var dt = sourceds.Tables[0];

                // With no row, the model keeps all its earlier values and only loadCount and the
                // status change.
                if (dt != null && dt.Rows.Count > 0)
                {
                    var row = dt.Rows[0];
                    int maxRowsToLoad = 0;
                    // If the setting is not an integer, TryParse leaves maxRowsToLoad at 0, and
                    // that 0 is passed as is to both CSV reads.
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out maxRowsToLoad);
                    var source_dataval = row["SOURCE_DATA"];
                    // The raw bytes are stored before parsing, so Source_Data is set even if the
                    // CSV read below fails.
                    if(source_dataval != DBNull.Value)
                    {
                        dashboard.Source_Data = (byte[])source_dataval;
                        try
                        {
                            // If the read throws, the exception is swallowed and Source_DataTable
                            // keeps whatever value it had before, while Source_Data already holds
                            // the new bytes.
                            dashboard.Source_DataTable = ByteDataHelper.ReadToDataTable(dashboard.Source_Data, maxRowsToLoad, true, false, ".csv");
                        }
                        catch
                        {
                        }
                    }

                    var source_columnsval = row["SOURCE_COLUMNS"];
                    if (source_columnsval != DBNull.Value)
                    {
                        // Text columns are stored as bytes and decoded as UTF-8; the same pattern
                        // repeats for most of the columns below.
                        dashboard.Source_Columns = Encoding.UTF8.GetString((byte[])row["SOURCE_COLUMNS"]);
                    }

                    // The raw value is kept in col because the rebuild block further down tests it
                    // against DBNull to decide whether main-column lists must be generated.
                    var col = row["SOURCE_COLUMNS_MAIN"];
                    if(col != DBNull.Value)
                    {
                        dashboard.Source_Columns_Main = Encoding.UTF8.GetString((byte[])row["SOURCE_COLUMNS_MAIN"]);
                        if (!string.IsNullOrEmpty(dashboard.Source_Columns_Main))
                        {
                            try
                            {
                                // Deserialising, serialising and deserialising again rewrites
                                // Source_Columns_Main in XmlHelper's own output form and builds
                                // the collection from that exact string. If any step throws, the
                                // raw decoded text stays in Source_Columns_Main.
                                dashboard.Source_ColumnMapping_Col =
                                    XmlHelper.Deserialize<MappingColumnCollection>(dashboard.Source_Columns_Main);
                                dashboard.Source_Columns_Main = XmlHelper.Serialize(dashboard.Source_ColumnMapping_Col);
                                dashboard.Source_ColumnMapping_Col = XmlHelper.Deserialize<MappingColumnCollection>(dashboard.Source_Columns_Main);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }

                    var source_ddlval = row["SOURCE_DDL"];
                    if (source_ddlval != DBNull.Value)
                    {
                        // Each of the following columns is optional in the row: when it is DBNull,
                        // the matching property is left unchanged rather than cleared.
                        dashboard.Source_DDL = Encoding.UTF8.GetString((byte[])row["SOURCE_DDL"]);
                    }

                    var source_paramsval = row["SOURCE_PARAMETERS"];
                    if (source_paramsval != DBNull.Value)
                    {
                        dashboard.Source_Parameters = Encoding.UTF8.GetString((byte[])row["SOURCE_PARAMETERS"]);
                    }

                    var target_queryval = row["TARGET_QUERY"];
                    if (target_queryval != DBNull.Value)
                    {
                        dashboard.Target_Query = Encoding.UTF8.GetString((byte[])row["TARGET_QUERY"]);
                    }

                    var dataTypesval = row["TARGET_DATATYPES"];
                    if (dataTypesval != DBNull.Value)
                    {
                        dashboard.Target_DataTypes = Encoding.UTF8.GetString((byte[])row["TARGET_DATATYPES"]);
                    }

                    var target_columnsval = row["TARGET_COLUMNS"];
                    if (target_columnsval != DBNull.Value)
                    {
                        dashboard.Target_Columns = Encoding.UTF8.GetString((byte[])row["TARGET_COLUMNS"]);
                    }

                    // column_mainval is kept, like col, for the check that decides whether
                    // main-column lists must be rebuilt.
                    var column_mainval = row["TARGET_COLUMNS_MAIN"];
                    if(column_mainval != DBNull.Value)
                    {
                        dashboard.Target_Columns_Main = Encoding.UTF8.GetString((byte[])row["TARGET_COLUMNS_MAIN"]);
                        if (!string.IsNullOrEmpty(dashboard.Target_Columns_Main))
                        {
                            try
                            {
                                // Same round trip as on the source side, so Target_Columns_Main
                                // and Target_ColumnMapping_Col match XmlHelper's serialised form.
                                dashboard.Target_ColumnMapping_Col =
                                    XmlHelper.Deserialize<MappingColumnCollection>(dashboard.Target_Columns_Main);
                                dashboard.Target_Columns_Main = XmlHelper.Serialize(dashboard.Target_ColumnMapping_Col);
                                dashboard.Target_ColumnMapping_Col = XmlHelper.Deserialize<MappingColumnCollection>(dashboard.Target_Columns_Main);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }

                    var targetdataval = row["TARGET_DATA"];
                    if (targetdataval != DBNull.Value)
                    {
                        // Mirrors the source read: Target_Data is set first, and a failed CSV
                        // parse leaves Target_DataTable unchanged.
                        dashboard.Target_Data = (byte[])targetdataval;
                        try
                        {
                            dashboard.Target_DataTable = ByteDataHelper.ReadToDataTable(dashboard.Target_Data, maxRowsToLoad, true, false, ".csv");
                        }
                        catch
                        {
                        }
                    }

                    var target_ddlval = row["TARGET_DDL"];
                    if (target_ddlval != DBNull.Value)
                    {
                        dashboard.Target_DDL = Encoding.UTF8.GetString((byte[])row["TARGET_DDL"]);
                    }

                    var target_paramsval = row["TARGET_PARAMETERS"];
                    if (target_paramsval != DBNull.Value)
                    {
                        dashboard.Target_Parameters = Encoding.UTF8.GetString((byte[])row["TARGET_PARAMETERS"]);
                    }

                    var mappingval = row["MAPPING"];
                    if (mappingval != DBNull.Value)
                    {
                        dashboard.Mapping = Encoding.UTF8.GetString((byte[])row["MAPPING"]);
                    }

                    // The raw value is kept so that, further down, a default source query is
                    // generated only when this column was DBNull.
                    var sourcequerybuilder = row["SOURCE_QUERY_BUILDER"];
                    if (sourcequerybuilder != DBNull.Value)
                    {
                        dashboard.Source_Query_Builder = Encoding.UTF8.GetString((byte[])row["SOURCE_QUERY_BUILDER"]);
                    }

                    // Kept for the same reason as sourcequerybuilder, for the target side.
                    var targetquerybuilder = row["TARGET_QUERY_BUILDER"];
                    if (targetquerybuilder != DBNull.Value)
                    {
                        dashboard.Target_Query_Builder = Encoding.UTF8.GetString((byte[])row["TARGET_QUERY_BUILDER"]);
                    }

                    var onlyinsourcequery = row["ONLY_IN_SRC_QUERY"];
                    if (onlyinsourcequery != DBNull.Value)
                    {
                        dashboard.Only_In_Src_Query = Encoding.UTF8.GetString((byte[])row["ONLY_IN_SRC_QUERY"]);
                    }

                    var onlyintargetquery = row["ONLY_IN_TARGET_QUERY"];
                    if (onlyintargetquery != DBNull.Value)
                    {
                        dashboard.Only_In_Target_Query = Encoding.UTF8.GetString((byte[])row["ONLY_IN_TARGET_QUERY"]);
                    }

                    var datadiffquery = row["DATA_DIFF_QUERY"];
                    if (datadiffquery != DBNull.Value)
                    {
                        dashboard.Data_Diff_Query = Encoding.UTF8.GetString((byte[])row["DATA_DIFF_QUERY"]);
                    }

                    var matchedquery = row["MATCHED_DATA_QUERY"];
                    if (matchedquery != DBNull.Value)
                    {
                        dashboard.Matched_Data_Query = Encoding.UTF8.GetString((byte[])row["MATCHED_DATA_QUERY"]);
                    }

                    var dupsourcequery = row["DUPLICATE_SOURCE_QUERY"];
                    if (dupsourcequery != DBNull.Value)
                    {
                        dashboard.DuplicateQuerySource = Encoding.UTF8.GetString((byte[])row["DUPLICATE_SOURCE_QUERY"]);
                    }

                    var duptargetquery = row["DUPLICATE_TARGET_QUERY"];
                    if (duptargetquery != DBNull.Value)
                    {
                        dashboard.DuplicateQueryTarget = Encoding.UTF8.GetString((byte[])row["DUPLICATE_TARGET_QUERY"]);
                    }

                    var messageval = row["MESSAGE"];
                    if (messageval != DBNull.Value)
                    {
                        dashboard.Message = Encoding.UTF8.GetString((byte[])row["MESSAGE"]);
                    }

                    // DESCRIPTION is decoded as UTF-16 (Encoding.Unicode), unlike the UTF-8
                    // columns above. The try means a missing column or a bad cast only skips the
                    // description.
                    try
                    {
                        var descriptionVal = row["DESCRIPTION"];
                        if (descriptionVal != DBNull.Value)
                        {
                            dashboard.Description = Encoding.Unicode.GetString((byte[])descriptionVal);
                        }
                    }
                    catch
                    {

                    }

                    try
                    {
                        // Both main-column values absent: the main lists are created from the
                        // plain column lists. If only one of them is present, neither side is
                        // rebuilt.
                        if (col == DBNull.Value && column_mainval == DBNull.Value)
                        {
                            dashboard.IsDirty = true;
                            //Assign Source Column Setting to Main
                            dashboard.Source_Columns_Main = dashboard.Source_Columns;
                            //append underscore and position to duplicate column name
                            MappingColumnCollection source_cols_original = new MappingColumnCollection();
                            // An empty or null Source_Columns gives an empty collection, so the
                            // loop below does nothing and an empty collection is serialised back.
                            if (!string.IsNullOrEmpty(dashboard.Source_Columns))
                            {
                                source_cols_original =
                               XmlHelper.Deserialize<MappingColumnCollection>(dashboard.Source_Columns);
                            }

                            int i = 0;
                            // Renames entries of the source collection in place. A failure on one
                            // column leaves its name unchanged and moves on to the next.
                            foreach (MappingColumn rs in source_cols_original)
                            {
                                try
                                {

                                    // The name list is rebuilt on each pass, so names changed for
                                    // earlier entries are visible when later entries are checked.
                                    var colName = rs.GetUpdatedColumn(rs.Column_Name, source_cols_original.Select(r => r.Column_Name).ToList());

                                    // The comparison ignores case: the returned name is used only
                                    // if no entry's Column_Name matches it in any casing.
                                    if (source_cols_original.Where(r => r.Column_Name.ToUpper() == colName.ToUpper()).FirstOrDefault() == null)

                                    {
                                        rs.Column_Name = colName;
                                    }
                                    else
                                    {
                                        // Clashing names are cut to 23 characters, trailing
                                        // underscores are trimmed, and the zero-based position is
                                        // appended. Example: ORDER_LINE_ITEM_AMOUNT_USD at index 4
                                        // becomes ORDER_LINE_ITEM_AMOUNT_ after the cut, then
                                        // ORDER_LINE_ITEM_AMOUNT, then ORDER_LINE_ITEM_AMOUNT_4.
                                        if (colName.Length > 23)
                                        {
                                            colName = colName.Substring(0, 23).Trim('_');
                                        }
                                        rs.Column_Name = colName + "_" + i;
                                    }
                                }
                                catch
                                {

                                }
                                // Incremented outside the try, so the suffix always equals the
                                // entry's position in the collection, failures included.
                                i++;
                            }

                            // Written back so that the default source query built below uses the
                            // renamed names.
                            dashboard.Source_Columns = XmlHelper.Serialize(source_cols_original);

                            var source_cols_main = new MappingColumnCollection();
                            if (!string.IsNullOrEmpty(dashboard.Source_Columns_Main))
                            {
                                source_cols_main =
                               XmlHelper.Deserialize<MappingColumnCollection>(dashboard.Source_Columns_Main);
                            }
                            i = 0;
                            // This pass sets Column_Name_Mod rather than Column_Name, and works on
                            // the copy taken from Source_Columns before the renaming above.
                            foreach (MappingColumn rs in source_cols_main)
                            {
                                try
                                {

                                    var colName = rs.GetUpdatedColumn(rs.Column_Name, source_cols_main.Select(r => r.Column_Name).ToList());

                                    // The clash check here is made against Column_Name_Mod values,
                                    // while the list given to GetUpdatedColumn holds Column_Name
                                    // values.
                                    if (source_cols_main.Where(r => r.Column_Name_Mod.ToUpper() == colName.ToUpper()).FirstOrDefault() == null)

                                    {
                                        rs.Column_Name_Mod = colName;
                                    }
                                    else
                                    {
                                        if (colName.Length > 23)
                                        {
                                            colName = colName.Substring(0, 23).Trim('_');
                                        }
                                        rs.Column_Name_Mod = colName + "_" + i;
                                    }
                                }
                                catch
                                {
                                    // On failure the column still gets a Column_Name_Mod, copied
                                    // from its Column_Name.
                                    rs.Column_Name_Mod = rs.Column_Name;
                                }
                                i++;
                            }

                            // Serialised and then deserialised again, so the string and
                            // Source_ColumnMapping_Col describe the same collection.
                            dashboard.Source_Columns_Main = XmlHelper.Serialize(source_cols_main);
                            if (!string.IsNullOrEmpty(dashboard.Source_Columns_Main))
                            {
                                dashboard.Source_ColumnMapping_Col =
                               XmlHelper.Deserialize<MappingColumnCollection>(dashboard.Source_Columns_Main);
                            }

                            //Assign Target Column Setting to Main
                            dashboard.Target_Columns_Main = dashboard.Target_Columns;
                            //append underscore to duplicate column name
                            var target_cols_original = new MappingColumnCollection();
                            if (!string.IsNullOrEmpty(dashboard.Target_Columns))
                            {
                                target_cols_original =
                               XmlHelper.Deserialize<MappingColumnCollection>(dashboard.Target_Columns);
                            }

                            // The two target loops mirror the source loops: the first renames
                            // Column_Name in Target_Columns, and the second sets Column_Name_Mod
                            // in the copy stored as Target_Columns_Main.
                            i = 0;
                            foreach (MappingColumn rs in target_cols_original)
                            {

                                try
                                {
                                    var colName = rs.GetUpdatedColumn(rs.Column_Name, target_cols_original.Select(r => r.Column_Name).ToList());

                                    if (target_cols_original.Where(r => r.Column_Name.ToUpper() == colName.ToUpper()).FirstOrDefault() == null)

                                    {
                                        rs.Column_Name = colName;
                                    }
                                    else
                                    {
                                        if (colName.Length > 23)
                                        {
                                            colName = colName.Substring(0, 23).Trim('_');
                                        }
                                        rs.Column_Name = colName + "_" + i;
                                    }
                                }
                                catch
                                {

                                }
                                i++;
                            }
                            dashboard.Target_Columns = XmlHelper.Serialize(target_cols_original);

                            var target_cols_main = new MappingColumnCollection();
                            if (!string.IsNullOrEmpty(dashboard.Target_Columns_Main))
                            {
                                target_cols_main =
                               XmlHelper.Deserialize<MappingColumnCollection>(dashboard.Target_Columns_Main);
                            }
                            i = 0;
                            foreach (MappingColumn rs in target_cols_main)
                            {
                                try
                                {
                                    var colName = rs.GetUpdatedColumn(rs.Column_Name, target_cols_main.Select(r => r.Column_Name).ToList());

                                    if (target_cols_main.Where(r => r.Column_Name_Mod.ToUpper() == colName.ToUpper()).FirstOrDefault() == null)

                                    {
                                        rs.Column_Name_Mod = colName;
                                    }
                                    else
                                    {
                                        if (colName.Length > 23)
                                        {
                                            colName = colName.Substring(0, 23).Trim('_');
                                        }
                                        rs.Column_Name_Mod = colName + "_" + i;
                                    }
                                }
                                catch
                                {
                                    rs.Column_Name_Mod = rs.Column_Name;
                                }
                                i++;
                            }

                            dashboard.Target_Columns_Main = XmlHelper.Serialize(target_cols_main);
                            if (!string.IsNullOrEmpty(dashboard.Target_Columns_Main))
                            {
                                dashboard.Target_ColumnMapping_Col =
                               XmlHelper.Deserialize<MappingColumnCollection>(dashboard.Target_Columns_Main);
                            }
                        }

                        // Runs for every loaded row, not only when the main columns were rebuilt.
                        // It comes before query generation so generated queries use the suffixed
                        // name. A null table name throws here, and the outer catch then skips the
                        // query generation below.
                        if (!dashboard.Source_Table_Name.EndsWith("_M"))
                        {
                            dashboard.Source_Table_Name = dashboard.Source_Table_Name + "_M";
                            dashboard.IsDirty = true;
                        }
                        if (!dashboard.Target_Table_Name.EndsWith("_M"))
                        {
                            dashboard.Target_Table_Name = dashboard.Target_Table_Name + "_M";
                            dashboard.IsDirty = true;
                        }

                        // A default query is generated only when no stored source query builder
                        // exists; a stored value is never replaced.
                        if (sourcequerybuilder == DBNull.Value)
                        {
                            var source_cols = new MappingColumnCollection();
                            if (!string.IsNullOrEmpty(dashboard.Source_Columns))
                            {
                                source_cols =
                               XmlHelper.Deserialize<MappingColumnCollection>(dashboard.Source_Columns);
                            }

                            // Only columns flagged Is_Mapped or Is_Join are selected, in
                            // collection order.
                            var tcn_Source = source_cols.Where(r => r.Is_Mapped || r.Is_Join).Select(r => r.Column_Name.ToString()).ToList();
                            string[] inQuotes_Source = tcn_Source.Select(r => r = @"""" + r + @"""").ToArray();
                            // Example: with mapped A, unmapped B, join C and table SALES_M, this
                            // gives ' Select "A","C" from SALES_M' with a leading space. With no
                            // flagged columns it gives ' Select  from SALES_M'.
                            dashboard.Source_Query_Builder = " Select " + String.Join(",", inQuotes_Source) + " from " + dashboard.Source_Table_Name;
                            dashboard.IsDirty = true;
                        }

                        // Same generation for the target side, again only when no target query
                        // builder was stored.
                        if (targetquerybuilder == DBNull.Value)
                        {
                            var target_cols = new MappingColumnCollection();
                            if (!string.IsNullOrEmpty(dashboard.Target_Columns))
                            {
                                target_cols =
                               XmlHelper.Deserialize<MappingColumnCollection>(dashboard.Target_Columns);
                            }

                            var tcn_Target = target_cols.Where(r => r.Is_Mapped || r.Is_Join).Select(r => r.Column_Name.ToString()).ToList();
                            string[] inQuotes_Target = tcn_Target.Select(r => r = @"""" + r + @"""").ToArray();
                            dashboard.Target_Query_Builder = " Select " + String.Join(",", inQuotes_Target) + " from " + dashboard.Target_Table_Name;
                            dashboard.IsDirty = true;
                        }
                    }
                    catch
                    {

                    }

                    try
                    {
                        // These columns are checked with Contains before they are read, so a
                        // result set without them leaves the matching properties unchanged.
                        if(row.Table.Columns.Contains("SOURCE_MARKUPS_DATA") && row["SOURCE_MARKUPS_DATA"]!= DBNull.Value)
                        {
                            dashboard.SourceMarksData =(byte[]) row["SOURCE_MARKUPS_DATA"];
                        }
                        if (row.Table.Columns.Contains("TARGET_MARKUPS_DATA") && row["TARGET_MARKUPS_DATA"] != DBNull.Value)
                        {
                            dashboard.TargetMarksData = (byte[])row["TARGET_MARKUPS_DATA"];
                        }

                        if (row.Table.Columns.Contains("SOURCE_FILTERS_DATA") && row["SOURCE_FILTERS_DATA"] != DBNull.Value)
                        {
                            dashboard.SourceFiltersData = (byte[])row["SOURCE_FILTERS_DATA"];
                        }

                        if (row.Table.Columns.Contains("TARGET_FILTERS_DATA") && row["TARGET_FILTERS_DATA"] != DBNull.Value)
                        {
                            dashboard.TargetFiltersData = (byte[])row["TARGET_FILTERS_DATA"];
                        }
                        if (row.Table.Columns.Contains("SOURCE_DATAMODELXML") && row["SOURCE_DATAMODELXML"] != DBNull.Value)
                        {
                            // Unlike the other columns, this value is taken through ToString
                            // rather than decoded from bytes.
                            dashboard.Source_Model_Xml = row["SOURCE_DATAMODELXML"].ToString();
                        }

                        if (row.Table.Columns.Contains("SOURCE_PARAMS_DATA") && row["SOURCE_PARAMS_DATA"] != DBNull.Value)
                        {
                            object dataparams = row["SOURCE_PARAMS_DATA"];
                            if (dataparams != DBNull.Value)
                            {
                                // Parameters are decoded as UTF-16 and deserialised as XML. A
                                // deserialisation error is logged and an empty list is assigned,
                                // so the collection is set whenever the column holds a value.
                                string strdataparams = System.Text.Encoding.Unicode.GetString((byte[])dataparams);

                                var params_list = new List<Entities.TableauParameter>();

                                try
                                {
                                    params_list = XmlHelper.Deserialize<List<Entities.TableauParameter>>(strdataparams);
                                }
                                catch(Exception ex) {
                                    Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                                }

                                dashboard.SourceParametersCollection = params_list;
                            }
                        }

                        // Same handling as the source parameters, stored in
                        // TargetParametersCollection.
                        if (row.Table.Columns.Contains("TARGET_PARAMS_DATA") && row["TARGET_PARAMS_DATA"] != DBNull.Value)
                        {
                            object dataparams = row["TARGET_PARAMS_DATA"];
                            if (dataparams != DBNull.Value)
                            {
                                string strdataparams = System.Text.Encoding.Unicode.GetString((byte[])dataparams);

                                var params_list = new List<Entities.TableauParameter>();

                                try
                                {
                                    params_list = XmlHelper.Deserialize<List<Entities.TableauParameter>>(strdataparams);
                                }
                                catch (Exception ex) {
                                    Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                                }

                                dashboard.TargetParametersCollection = params_list;
                            }
                        }

                        // The coordinate columns are read without a Contains check; if the column
                        // is missing, the exception goes to the catch below, and the values
                        // assigned earlier in this try stay set.
                        var val = row["SOURCE_CORDINATES"];
                        if (val != DBNull.Value)
                        {
                            dashboard.Source_Coordinates = Encoding.UTF8.GetString((byte[])row["SOURCE_CORDINATES"]);
                        }

                        var valtarget = row["TARGET_CORDINATES"];
                        if (valtarget != DBNull.Value)
                        {
                            dashboard.Target_Coordinates = Encoding.UTF8.GetString((byte[])row["TARGET_CORDINATES"]);
                        }


                    }
                    catch (Exception ex)
                    {
                        // Logs the exception and continues, so the method still reaches DB.Close
                        // and sets the status to Completed.
                        Logger4Net.WriteException(ex);
                    }
                }

                // Called inside the using block, after all reads from the row have finished.
                DB.Close(command);
            }

            // Set whether or not a row was found and whether or not any decode step failed.
            dashboard.DataLoadStatus = Entities.EStatus.Completed;
        }
        #endregion

    }
}
