/*
 * Builds the main comparison table for a source or target report and, when the model has no query
 * for that side, generates a default SELECT over its columns, materializes it as a table in the
 * current work schema and stores that table's columns as a serialized mapping collection.
 * CreateMainTable first gets the column list from the library, then may clear an existing query
 * after user confirmation, then regenerates the query only if it is empty, so the order of these
 * steps matters. Both sides share DataCompare_Model and TreeModelData.Instance.CurrentWorkschema.
 * GetParameters separately fetches report prompts into the model's source or target parameter
 * field.
 */
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Controls;
using Selvivik.Common.Helper;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.TestPlans.BIDataCompare.Data;
using Selvivik.Common;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Web;
using System.Data.SqlClient;
using System.Threading.Tasks;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
    {
        #region Methods
        /// <summary>
        /// The source and target branches mirror each other, differing in which model properties
        /// they read and write and in the source branch also numbering its columns with Col_Index.
        /// </summary>
        private async Task CreateMainTable(DataCompareModel report, MappingColumnCollection ColumnCollection, string table_name, DataCompareModelType report_type)
        {
            // Runs off the UI thread; the returned column names are used only if a default query
            // is generated below.
            List<string> columns_old = await Task.Run(() => DataCompareLib.Instance.CreateMainTable(report, ColumnCollection, table_name, report_type, this.Test_Plan.Id, this.DataCompare_Model.TestCaseId));

            if (report_type==DataCompareModelType.SourceReport)
            {
              // An existing query is kept unless the serialized current mapping differs from the
              // stored Source_Columns_Main and the user confirms; clearing it lets the next block
              // regenerate the query, while declining leaves the query untouched and skips
              // regeneration.
              if (!String.IsNullOrEmpty(this.DataCompare_Model.Source_Query_Builder))
              {
                var cols_comp = XmlHelper.Serialize(this.DataCompare_Model.Source_ColumnMapping_Col);
                if (cols_comp!=this.DataCompare_Model.Source_Columns_Main)
                {
                    if (RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1066").ToString()))
                    {
                        this.DataCompare_Model.Source_Query_Builder = string.Empty;
                    }
                }
              }
            }
            else
            {
              // Same check as the source side, against Target_Columns_Main, with its own
              // confirmation message.
              if (!String.IsNullOrEmpty(this.DataCompare_Model.Target_Query_Builder))
              {
                var cols_comp = XmlHelper.Serialize(this.DataCompare_Model.Target_ColumnMapping_Col);
                if (cols_comp!=this.DataCompare_Model.Target_Columns_Main)
                {
                    if (RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1067").ToString()))
                    {
                        this.DataCompare_Model.Target_Query_Builder = string.Empty;
                    }
                }
              }
            }


            if (report_type==DataCompareModelType.SourceReport)
            {
                // Regeneration runs only with an empty query, either because none existed or
                // because it was cleared above.
                if (String.IsNullOrEmpty(this.DataCompare_Model.Source_Query_Builder))
                {
                    List<string> columns = columns_old;
                    // Each name is wrapped in double quotes; with columns ID and NAME and
                    // table_name T_M the query becomes ` Select "ID","NAME" from T_M`, including
                    // the leading space.
                    columns = columns.Select(r => r = "\"" + r + "\"").ToList();
                    this.DataCompare_Model.Source_Query_Builder = " Select " + String.Join(",",columns) + " from "+table_name;
                    this.DataCompare_Model.Is_queryChanged = true;
                    string src_tab_name = this.DataCompare_Model.Source_Table_Name;
                    // Strips a trailing _M to derive the materialized table name, so ORDERS_M
                    // becomes ORDERS; EndsWith guarantees LastIndexOf finds that suffix.
                    if (src_tab_name.EndsWith("_M"))
                    {
                        src_tab_name = src_tab_name.Substring(0,src_tab_name.LastIndexOf("_M"));
                    }
                    // Any earlier table with the derived name is dropped first; a failed drop,
                    // such as for a table that does not exist, is swallowed so creation still
                    // runs.
                    try
                    {
                        await Task.Run(() => DataCompareLib.Instance.DropTable(src_tab_name,TreeModelData.Instance.CurrentWorkschema,this.DataCompare_Model.TestCaseId,Test_Plan.Id));
                    }
                    catch {}

                    var workschema2 = TreeModelData.Instance.CurrentWorkschema;
                    string src_create_table = string.Empty;
                    // For SQL Server the lowercase " from " that the generated query contains
                    // becomes SELECT INTO, e.g. ` Select "ID" INTO ORDERS FROM ORDERS_M`; for
                    // connection types other than the four handled, the statement stays empty.
                    if (workschema2.DBType_Connection == SupportedDBType_Connection.SqlServer)
                    {
                        src_create_table = this.DataCompare_Model.Source_Query_Builder.Replace(" from "," INTO " + src_tab_name + " FROM ");
                    }
                    if (workschema2.DBType_Connection == SupportedDBType_Connection.Oracle || workschema2.DBType_Connection == SupportedDBType_Connection.SnowFlake || workschema2.DBType_Connection == SupportedDBType_Connection.PostgreSql)
                    {
                        src_create_table = "CREATE TABLE " + src_tab_name + " AS (" + this.DataCompare_Model.Source_Query_Builder + ")";
                    }
                    // The returned flag is not checked; the table is read back below whatever it
                    // reports.
                    bool create = await Task.Run(() => DataCompareLib.Instance.CreateTable(src_create_table,TreeModelData.Instance.CurrentWorkschema,this.DataCompare_Model.TestCaseId,Test_Plan.Id));
                    DataSet dsSRC_WardTable = new DataSet();
                    // Reads the new table so its columns and .NET types can be turned into
                    // mappings.
                    dsSRC_WardTable = DBHelper.ExecuteQuery(workschema2, "Select * from " + src_tab_name);


                    MappingColumnCollection ColumnCollectionR = new MappingColumnCollection();
                    MappingColumn cols = null;
                    var j = 0;
                    if(dsSRC_WardTable.Tables.Count > 0)
                    {
                        // Each result column becomes a MappingColumn with a running index; its
                        // type is the first entry of its own Column_DataTypeCollection whose
                        // MAPPED_TYPE contains the upper-cased .NET type name, such as
                        // SYSTEM.INT32, falling back to STRING, and every format is NONE.
                        foreach(DataColumn dc in dsSRC_WardTable.Tables[0].Columns)
                        {
                            cols = new MappingColumn();
                            cols.Column_Name = dc.ColumnName;
                            cols.Col_Index = j;
                            j++;
                            var mapped_col = cols.Column_DataTypeCollection.Where(r => r.MAPPED_TYPE.ToUpper().Trim().Contains(dc.DataType.ToString().ToUpper().Trim())).FirstOrDefault();
                            if (mapped_col != null)
                            {
                                cols.DataType = mapped_col.DATATYPE;
                            }
                            else
                            {
                                cols.DataType = "STRING";
                            }
                            cols.Column_Format = "NONE";
                            ColumnCollectionR.Add(cols);
                        }
                    }
                    // Model properties are set through the dispatcher; the previous Source_Columns
                    // value is kept in Source_Columns_old before it is replaced.
                    ApplicationDispatcher.Instance.Dispatch(()=> 
                    {
                       var serializedCollection_R= XmlHelper.Serialize(ColumnCollectionR);
                       this.DataCompare_Model.Source_Columns_old = this.DataCompare_Model.Source_Columns;
                       this.DataCompare_Model.Source_Columns = serializedCollection_R;
                    });
                }
            }
            else
            {
                  // Target counterpart of the regeneration above, writing the Target_ properties.
                  if (String.IsNullOrEmpty(this.DataCompare_Model.Target_Query_Builder))
                  {
                    List<string> columns = columns_old;
                    columns = columns.Select(r => r = "\"" + r + "\"").ToList();
                    this.DataCompare_Model.Target_Query_Builder = " Select " + String.Join(",",columns) + " from "+table_name;
                    this.DataCompare_Model.Is_queryChanged = true;

                    // Same _M suffix removal as the source side, e.g. SALES_M becomes SALES.
                    string trg_tab_name = this.DataCompare_Model.Target_Table_Name;
                    if (trg_tab_name.EndsWith("_M"))
                    {
                        trg_tab_name = trg_tab_name.Substring(0,trg_tab_name.LastIndexOf("_M"));
                    }
                    try
                    {
                        // As on the source side, a failed drop is ignored.
                        await Task.Run(() => DataCompareLib.Instance.DropTable(trg_tab_name,TreeModelData.Instance.CurrentWorkschema,this.DataCompare_Model.TestCaseId,Test_Plan.Id));
                    }
                    catch {}


                
                   var workschema = TreeModelData.Instance.CurrentWorkschema;
                   string trg_create_table = string.Empty;
                    // The same per-database choice of SELECT INTO versus CREATE TABLE AS as the
                    // source side.
                    if (workschema.DBType_Connection == SupportedDBType_Connection.SqlServer)
                    {
                        trg_create_table = this.DataCompare_Model.Target_Query_Builder.Replace(" from "," INTO " + trg_tab_name + " FROM ");
                    }
                    if (workschema.DBType_Connection == SupportedDBType_Connection.Oracle || workschema.DBType_Connection == SupportedDBType_Connection.SnowFlake || workschema.DBType_Connection == SupportedDBType_Connection.PostgreSql)
                    {
                        trg_create_table = "CREATE TABLE " + trg_tab_name + " AS (" + this.DataCompare_Model.Target_Query_Builder + ")";
                    }


                    // Uses the work schema captured above rather than reading TreeModelData again.
                    bool create = await Task.Run(() => DataCompareLib.Instance.CreateTable(trg_create_table,workschema,this.DataCompare_Model.TestCaseId,Test_Plan.Id));
                    DataSet dsTRG_WardTable = new DataSet();
                    dsTRG_WardTable = DBHelper.ExecuteQuery(workschema, "Select * from " + trg_tab_name);

                    // Unlike the source side, target mappings get no Col_Index.
                    MappingColumnCollection ColumnCollection_tg = new MappingColumnCollection();
                    MappingColumn cols = null;
                    if(dsTRG_WardTable.Tables.Count > 0)
                    {
                        foreach(DataColumn dc in dsTRG_WardTable.Tables[0].Columns)
                        {
                            cols = new MappingColumn();
                            cols.Column_Name = dc.ColumnName;
                            var mapped_col = cols.Column_DataTypeCollection.Where(r => r.MAPPED_TYPE.ToUpper().Trim().Contains(dc.DataType.ToString().ToUpper().Trim())).FirstOrDefault();
                            if (mapped_col != null)
                            {
                                cols.DataType = mapped_col.DATATYPE;
                            }
                            else
                            {
                                cols.DataType = "STRING";
                            }
                            cols.Column_Format = "NONE";
                            ColumnCollection_tg.Add(cols);
                        }
                    }
                    // The old Target_Columns value is kept in Target_Columns_Old before the new
                    // serialized collection replaces it.
                    ApplicationDispatcher.Instance.Dispatch(()=> 
                    {
                       var serializedCollection_T= XmlHelper.Serialize(ColumnCollection_tg);
                       this.DataCompare_Model.Target_Columns_Old = this.DataCompare_Model.Target_Columns;
                       this.DataCompare_Model.Target_Columns = serializedCollection_T;
                    });
                  }
            }
        }

        /// <summary>
        /// This is async void, so callers cannot await it; a failed prompt call is logged and
        /// nothing is stored. The prompts are fetched off the UI thread and stored as returned.
        /// </summary>
        private async void GetParameters(DataCompareModel report, BIModel model, string reportpath, string report_type)
        {
            Logger4Net.Write(LogLevel.Info, "Get parameters started");

            string parameters;
            try
            {
                // The prompt call runs on a worker thread with the configured Settings.TimeOut.
                parameters = await Task.Run(() => {
                    return Selvivik.Data.BIPublisherServiceContext.Instance.GetReportPrompts(model, reportpath, this.Settings.TimeOut);
                });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                return;
            }


            // report_type is matched case-insensitively through ToUpper; any value other than the
            // two shown leaves both parameter fields unchanged.
            if (report_type.ToUpper() == "SOURCE_REPORT")
            {
                report.Source_Parameters = parameters;
            }
            else if (report_type.ToUpper() == "TARGET_REPORT")
            {
                report.Target_Parameters = parameters;
            }
        }
        #endregion
    }
}
