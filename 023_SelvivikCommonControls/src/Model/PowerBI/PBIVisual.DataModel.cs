/*
 * Builds a data-model description for a workschema from a table's column layout and runs DDL
 * statements against the workschema's database. Create_Data_Model trims the workschema's children,
 * passes a schema-only copy of the data to a ModelEditorForm through GetDataModelFromModelEditor,
 * and then copies the resulting model text and connection details onto the workschema. CreateTable
 * and DropTable both register the repository with DBManager and run the statement through
 * DB.ExecuteNonQuery for SQL Server, Oracle and Sybase. DropTable also handles other database
 * types through a per-test SQLite file.
 */
#region Namespace Imports

using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Korzh.EasyQuery.ModelEditor;
using System.Data.SQLite;

using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Data;

using Selvivik.Entities;
using Selvivik.Lib;

using System.Windows.Controls;
using Korzh.EasyQuery.ModelEditor;
using System.Windows;

#endregion //Namespace Imports

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBIVisual : PBITestCaseBase
    {

        #region Methods
        /// <summary>
        /// Returns the editor form once it has loaded the table's schema, or null if any step
        /// fails, so callers must check for null before using the form.
        /// </summary>
        async Task<ModelEditorForm> GetDataModelFromModelEditor(DataTable Source_Data, string table_name)
        {
            try
            {
                ModelEditorForm f = new ModelEditorForm();
                // Clone copies only the columns and constraints, not the rows, so the editor gets
                // the table's layout without its data.
                DataTable dummyTable = Source_Data.Clone();

                dummyTable.TableName = table_name;
                try
                {
                    f.SetSchemaTimeout(10);
                    await f.SetSchemaAllString(dummyTable);
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);

                    // The error box is shown only when a main window exists, so runs without a WPF
                    // main window just log the exception.
                    if (Application.Current?.MainWindow != null)
                    {
                        MessageBox.Show(Application.Current.MainWindow, "Error Opening Query Builder." + "Please open it from Source steps", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    // Setting f to null makes a schema failure look the same to the caller as a
                    // failure in the outer block.
                    f = null;
                }
                return f;
            }
            catch (Exception ex)
            {
                // The outer catch covers failures outside the schema step, such as creating the
                // form or cloning a null table.
                Logger4Net.WriteException(ex);
                return null;
            }
        }

        /// <summary>
        /// Returns true only for SQL Server, Oracle or Sybase repositories whose statement reports
        /// -1; any other database type returns false without running anything.
        /// </summary>
        bool CreateTable(string srctable_ddl, WorkschemaModel repository)
        {
            bool table_created = false;
            {
                try
                {

                    // The database is looked up by Display_name right after AddDatabase, so that
                    // name is the key DBManager uses for the registered repository.
                    if (repository.DBType == SupportedDBType.SqlServer || repository.DBType == SupportedDBType.Oracle || repository.DBType == SupportedDBType.Sybase)
                    {
                        DBManager.AddDatabase(repository);
                        Database target_database = DBManager.Databases[repository.Display_name];
                        int result = DB.ExecuteNonQuery(target_database, srctable_ddl);

                        // A DDL statement reports -1 rows; a failure inside ExecuteNonQuery is
                        // logged and returns 0, which leaves the result false.
                        if (result == -1)
                        {
                            table_created = true;
                        }
                    }

                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                    Logger4Net.Write(LogLevel.Error, "Unable to create table" + srctable_ddl);
                    table_created = false;
                }
            }
            return table_created;
        }
        /// <summary>
        /// The settings are written directly onto workschema, because convertClass is the same
        /// object, not a copy.
        /// </summary>
        async Task Create_Data_Model(WorkschemaModel workschema, DataTable dr_data, string table_name)
        {
            // Only the first child whose Name differs from table_name is removed. For example,
            // with children A, B and C and table C, only A is removed and B stays.
            foreach (var item in workschema.Children)
            {
                if (item.Name != table_name)
                {
                    workschema.Children.Remove(item);
                    // The break ends the loop right after Remove, so enumeration never continues
                    // over the changed collection. It also limits each call to one removal.
                    break;
                }
            }
            WorkschemaModel convertClass = workschema;
            DataTable Source_Data = null;
            Source_Data = dr_data;
            // A null dr_data leaves the workschema with only the child trimming done.
            if (Source_Data != null)
            {
                var modeleditorform = await GetDataModelFromModelEditor(Source_Data, table_name);
                // A failed schema step gives no form, so the data model settings are left as they are.
                if (modeleditorform == null)
                    return;
                string modelContent = modeleditorform.Get_Model_Data_String();
                // Any type other than Oracle is reported as "SQLServer", including Sybase. The sid
                // is filled only for Oracle and the database name only for SqlServer, so a Sybase
                // workschema gets both empty.
                string servicetype = "SeleniumEasyDB", servicehostaddress = "203.0.113.10", servicehostport = "9108", servicedbtype = workschema.DBType == SupportedDBType.Oracle ? "Oracle" : "SQLServer", servicedbhostaddress = workschema.Host, servicedbport = workschema.Port.ToString(), servicesid = workschema.DBType == SupportedDBType.Oracle ? workschema.Service_Name : "", servicedatabasename = workschema.DBType == SupportedDBType.SqlServer ? workschema.DatabaseName : "", servicedbusername = workschema.UserName, servicedbpassword = workschema.Password;
                // This flag is set together with the model content, so the two are only ever
                // updated as a pair.
                convertClass.SelectModelEditorData = true;
                convertClass.DataModelContent = modelContent;
                convertClass.DataModelOptions = "";
                convertClass.DataModelType = servicetype;
                convertClass.DataModelHost = servicehostaddress;
                convertClass.DataModelPort = servicehostport;
                convertClass.DataModelDBType = servicedbtype;
                convertClass.DataModelDBHost = servicedbhostaddress;
                convertClass.DataModelDBPort = servicedbport;
                convertClass.DataModeDBSid = servicesid;
                convertClass.DataModelDatabase = servicedatabasename;
                convertClass.DataModelDBUsername = servicedbusername;
                convertClass.DataModelDBPassword = servicedbpassword;
                convertClass.DataModelDatabase = servicedatabasename;
            }
        }
        /// <summary>
        /// Unlike CreateTable, this method is static and also covers types other than the server
        /// databases. tc_id and tp_id are used only to pick the SQLite file.
        /// </summary>
        static void DropTable(string srctable_ddl, Repository repository, string tc_id, int tp_id)
        {

            try
            {
                // The server-database branch mirrors CreateTable: register the repository, look it
                // up by Display_name, then execute the statement.
                if (repository.DBType == SupportedDBType.SqlServer || repository.DBType == SupportedDBType.Oracle || repository.DBType == SupportedDBType.Sybase)
                {
                    DBManager.AddDatabase(repository);
                    Database target_database = DBManager.Databases[repository.Display_name];
                    int result = DB.ExecuteNonQuery(target_database, srctable_ddl);

                    if (result == 1)
                    {
                    }
                }
                else
                {
                    // For types other than the server databases, the statement runs against a
                    // local SQLite file named from the test plan id and test case id, for example
                    // tp_id 7 and tc_id "12" give SelvivikSQLLite7_12.db in the Database folder.
                    var test_result_dir = System.IO.Path.Combine(ConfigurationHelper.AppDirectory, "Database");
                    var fileName = System.IO.Path.Combine(test_result_dir, "SelvivikSQLLite" + tp_id + "_" + tc_id + ".db").ToString();
                    var conString = "Data Source=" + fileName.ToString() + ";Version=3;New=False;Compress=True;";

                    // The using blocks dispose the command and the connection even if
                    // ExecuteNonQuery throws. The explicit Close before disposal has its own
                    // catch, so a close error is ignored.
                    using (var con = new SQLiteConnection(conString))
                    {
                        using (SQLiteCommand cmd = con.CreateCommand())
                        {
                            con.Open();
                            cmd.CommandText = srctable_ddl;
                            cmd.ExecuteNonQuery();
                            try
                            {
                                con.Close();
                            }
                            catch (Exception e)
                            {


                            }

                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Any failure is logged at Info level with a fixed message and no exception
                // details, and the method returns normally, so callers cannot tell whether the
                // drop succeeded.
                Logger4Net.Write(LogLevel.Info, "Error while dropping table");
            }

        }
        #endregion //Methods


        #region  Async Events
        #endregion  //Async Events
    }
}
