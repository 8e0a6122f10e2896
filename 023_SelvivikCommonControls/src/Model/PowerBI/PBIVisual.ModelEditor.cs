/*
 * Builds a model editor form for a source DataTable and table name, using the current workschema
 * from TreeModelData. Each DataTable column becomes a MappingColumn in the shared ColumnCollection
 * field. A DBModel is built from the workschema, schema or user names are collected, and any
 * reverse-engineered tables are attached to that model. The editor is then initialised with the
 * model, and the model's XML is stored in Source_Model_Xml.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Selvivik.Common.Helper;
using Selvivik.Data;
using Selvivik.Entities;
using Korzh.EasyQuery.ModelEditor;
namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBIVisual : PBITestCaseBase
    {

        /// <summary>
        /// Needs a non-null CurrentWorkschema, because its connection type is read on every call.
        /// It also writes the shared fields ColumnCollection, col, Table_Columns_List and
        /// Source_Model_Xml.
        /// </summary>
        private async Task<ModelEditorForm> GetEditor(DataTable Source_Data, string table_name)
        {
            DBModel db_model_source;
            string src_tab_name;

            WorkschemaModel workschemaModel = null;

            workschemaModel = TreeModelData.Instance.CurrentWorkschema;

            #region Getting Columns From Source DB

            // A null or column-less DataTable leaves ColumnCollection as it was, rather than
            // emptying it.
            if (Source_Data != null && Source_Data.Columns.Count > 0)
            {
                ColumnCollection = new MappingColumnCollection();
                foreach (DataColumn dc in Source_Data.Columns)
                {
                    col = new MappingColumn();
                    if (workschemaModel.DBType_Connection == SupportedDBType_Connection.SqlServer)
                    {
                        col.Column_Name = "\"" + dc.ColumnName + "\"";
                    }
                    else
                    {
                        col.Column_Name = "\"" + dc.ColumnName + "\"";
                    }

                    // Takes the first mapping whose MAPPED_TYPE, lower-cased, contains the
                    // lower-cased .NET type name. For example, a System.Decimal column searches
                    // for "decimal". If no mapping contains it, the column falls back to "STRING".
                    MAPPING_TYPE result = (col.Column_DataTypeCollection.Where(type => type.MAPPED_TYPE.ToLowerInvariant().Contains(dc.DataType.Name.ToLowerInvariant())).FirstOrDefault());
                    if (result != null)
                    {
                        col.DataType = result.DATATYPE;
                    }
                    else
                    {
                        col.DataType = "STRING";
                    }
                    col.Column_Format = "NONE";
                    ColumnCollection.Add(col);
                }
            }

            // The model is built from the workschema, and the connection type is then copied onto
            // its repository.
            db_model_source = new DBModel();
            db_model_source.CreateDBModel(workschemaModel);
            db_model_source.Repository.DBType_Connection = workschemaModel.DBType_Connection;

            #endregion


            ModelEditorForm editor = null;
            editor = new ModelEditorForm();
            List<string> tables = new List<string>();
            int Source_Model_Literal = editor.ModelId;
            // Only SQL Server, Oracle and Teradata connections are registered with DBManager,
            // keyed by the workschema display name.
            if (workschemaModel.DBType_Connection == SupportedDBType_Connection.SqlServer || workschemaModel.DBType_Connection == SupportedDBType_Connection.Oracle || workschemaModel.DBType_Connection == SupportedDBType_Connection.TERADATA)
            {
                DBManager.AddDatabase(workschemaModel);
                var Target_KCS = DBManager.Databases[workschemaModel.Display_name];
            }
            List<string> Source_DBNameList = new List<string>();
            // Teradata is listed by its schema name. Other databases are listed by the repository
            // user name, which the Contains check keeps from being added twice.
            if (workschemaModel.DBType_Connection == SupportedDBType_Connection.TERADATA)
            {
                Source_DBNameList = new List<string>();
                Source_DBNameList.Add(workschemaModel.SchemaName);
            }
            else
            {
                if (!Source_DBNameList.Contains(db_model_source.Repository.UserName))
                {
                    Source_DBNameList.Add(db_model_source.Repository.UserName);

                }
            }
            src_tab_name = table_name;
            #region Reverse Engineering changes
            List<DBModel> Source_DBModelList = new List<DBModel>();
            Source_DBModelList = await Task.Run(() =>
            {
                var listOfTables = new List<DBModel>();
                return listOfTables;
            });
            foreach (DBModel dbTable in Source_DBModelList)
            {
                // Matching is a case-insensitive substring test. For example, a table named
                // "Sales" matches "dbo.SALES_2020", because "DBO.SALES_2020" contains "SALES".
                // Tables that don't match keep their existing Children.
                if (!src_tab_name.ToUpper().Contains(dbTable.Name.ToUpper()))
                {
                    continue;
                }
                dbTable.Children = new DBModelCollection(await Task.Run(() =>
                {
                    var listOfColumns = new List<DBModel>();
                    return listOfColumns;
                }));
            }
            // Tables are appended to the model's children, creating the collection if it is null.
            // Table_Columns_List is replaced only when at least one table exists.
            if (Source_DBModelList != null && Source_DBModelList.Count > 0)
            {

                if (db_model_source.Children == null)
                {
                    db_model_source.Children = new DBModelCollection();
                }
                Source_DBModelList.ForEach(table =>
                {
                    db_model_source.Children.Add(table);
                });

                Table_Columns_List = new ObservableCollection<DBModel>(Source_DBModelList);
            }



            #endregion
            _ = XmlHelper.Serialize(ColumnCollection);

            tables.Add(table_name);
            // The flag is true only when the ModelId, read before initialisation, is zero. The
            // model XML is read on the next line, after this call completes.
            await editor.ModelEditorFormConstructorMethod(true, db_model_source, tables, Source_Model_Literal == 0 ? true : false, Source_DBNameList, false, "DBCOMP", 0, 0, 0);
            Source_Model_Xml = db_model_source.DataModelXml;

            return editor;
        }

    }
}
