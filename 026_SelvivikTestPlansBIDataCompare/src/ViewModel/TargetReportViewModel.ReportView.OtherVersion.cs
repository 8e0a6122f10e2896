/*
 * Builds the target side of a data comparison for a BI model as a collection of at most one row.
 * For SAPBO models it loads the columns on a worker task, joins their quoted names and their data
 * types into comma lists, builds a select query from them and stores all of it in one row. Any
 * other model type gives an empty collection. Exceptions are logged rather than thrown.
 */
#region Using directives

using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.CommonControls.Views;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

#endregion Using directives

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
    {
        public async Task<DataCompareModelCollection> GetReportViewAsync(DBModel model)
        {
            ConfigurationHelper.SetCultureSettings();
            DataCompareModelCollection collection = new DataCompareModelCollection();
            try
            {
                // These five types return the empty collection at once; a type that is neither in
                // this list nor SAPBO also ends with an empty collection.
                if (model.ModelType == BIModelType.Powerpoint || model.ModelType == BIModelType.CrystalReport ||
                    model.ModelType == BIModelType.Cognos || model.ModelType == BIModelType.SSRS ||
                    model.ModelType == BIModelType.Tableau)
                {
                    return collection;
                }
                else if(model.ModelType==BIModelType.SAPBO)
                {
                    List<DBModel> columns = new List<DBModel>();
                    columns=await Task.Run(()=> GetColumnsAsync(model as BIModel));
                    string columnNames = string.Empty;
                    string data_type = string.Empty;
                    foreach (DBModel column in columns)
                    {
                        // Names that already start with a double quote are kept as they are; all
                        // others are wrapped, so Amount becomes "Amount", with a trailing comma.
                        if(column.Name.ToString().StartsWith("\""))
                        {
                            columnNames = columnNames + column.Name + ",";
                        }
                        else
                        {
                            columnNames = columnNames + "\"" + column.Name + "\",";
                        }
                       
                        data_type = data_type + column.Data_type + ",";
                    }
                    // This drops the last comma, so "A","B", becomes "A","B". An empty list is
                    // left unchanged.
                    if(columnNames.Trim().EndsWith(","))
                    {
                        columnNames = columnNames.Trim().Substring(0, columnNames.Trim().Length - 1);
                    }
                    if (data_type.Trim().EndsWith(","))
                    {
                        data_type = data_type.Trim().Substring(0, data_type.Trim().Length - 1);
                    }
                    string query = string.Empty;
                    // Google connections always select every column from the bracketed name and
                    // ignore the column list.
                    if (model.DBType_Connection == SupportedDBType_Connection.Google)
                    {
                        query = "select * from [" + model.Name + "]";
                    }
                    else if (string.IsNullOrEmpty(columnNames))
                    {
                        query = "select * from " + model.Name;
                    }
                    else
                    {
                        query = "select " + columnNames + " from " + model.Name;
                    }
                    // The finished query, the column list and the type list go on this single row,
                    // which holds the model as its second connection.
                    DataCompareModel row = new DataCompareModel();
                    row.Target_Query = query;
                    row.DBCONN_ID_TWO = model;
                    row.Target_Name= model.Name;

                    row.Target_DataTypes=data_type;
                    row.Target_Columns = columnNames;
                    collection.Add(row);
                }
            }
            catch(Exception ex)
            {
                // After a failure the collection is returned empty, because the row is only added
                // once everything else has succeeded.
                Logger4Net.WriteException(ex);
            }

            return collection;
        }
    }
}
