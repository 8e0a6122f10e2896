/*
 * Collects the helpers a report-comparison run needs: querying configured databases, staging
 * report data in work-schema tables, building export URLs for several BI servers, and comparing
 * downloaded PDF or spreadsheet exports. Callers use the single shared object from Instance, and
 * the methods take their state from their arguments, from configuration settings and from other
 * shared singletons such as TreeModelData and ConfigSharedData. Staging runs as CreateMainTable
 * converting a report DataTable, then DropTable, CreateTable and a bulk upload into the current
 * work schema. Export comparison writes downloaded bytes to GUID-named files under the Report
 * folder, turns spreadsheets into PDFs, and hands both files to an external compare tool or a text
 * extractor. The outcome is an empty string for a match or a message for a failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Data;
using Selvivik.Data.Helper;
using Selvivik.Entities;
using Telerik.Windows.Documents.Fixed.Model;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.Pdf;
using Telerik.Windows.Documents.Spreadsheet.Model;

namespace Selvivik.TestPlans.BIDataCompare
{
    public sealed partial class DataCompareLib : IDisposable
    {
        /// <summary>
        /// The one shared instance, built when the type is initialized; the private constructor
        /// below leaves Instance as the only way to reach it.
        /// </summary>
        private static readonly DataCompareLib instance = new DataCompareLib();

        private DataCompareLib()
        {
        }

        /// <summary>
        /// Every caller gets the same object, so nothing set on it through one caller is private to
        /// that caller.
        /// </summary>
        public static DataCompareLib Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Dispose only tells the garbage collector to skip finalization for this object and frees
        /// nothing, so calling it on the shared instance leaves that instance fully usable.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns one DBModel for each distinct DBCONN_ID_TWO.Id, taking the first model object
        /// that carries that id, in the order the ids first appear. Example: second connections
        /// with ids 5, 2, 5 give [first model with 5, first model with 2]. Entries whose
        /// DBCONN_ID_TWO is null are skipped. Any exception, for example from a null Models list,
        /// is logged and thrown again.
        /// </summary>
        public List<DBModel> GetDistinctDBUsers(List<DataCompareModel> Models)
        {
            List<DBModel> DistinctDB = new List<DBModel>();
            try
            {
                //Get distinct Destination DataBase
                List<int> DestDatabase = Models.Where(d => d.DBCONN_ID_TWO != null).Select(s => s.DBCONN_ID_TWO.Id).Distinct().ToList();
                // Each id came from a model with a non-null second connection, so the lookup below
                // finds at least that model and picks the earliest one carrying the id.
                foreach (int item in DestDatabase)
                {
                    DBModel DistinctDbItem = Models.Where(m => m.DBCONN_ID_TWO != null && m.DBCONN_ID_TWO.Id == item).Select(s => s.DBCONN_ID_TWO).FirstOrDefault();
                    if (DistinctDbItem != null)
                    {
                        DistinctDB.Add(DistinctDbItem);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                throw ex;
            }
            return DistinctDB;
        }

        /// <summary>
        /// Runs a query on the given database and returns its rows; an error the database reports
        /// on the result is thrown.
        /// </summary>
        public static DataSet ExecuteTargetQuery(DBModel db_model, string query, string table_name)
        {
            // Culture settings are applied before the connection is built.
            DataSet dataset = new DataSet();
            ConfigurationHelper.SetCultureSettings();
            // The model is registered with DBManager as a Repository and then fetched back by
            // Display_name, so the lookup on the next line depends on Display_name naming the
            // entry AddDatabase registered.
            DBManager.AddDatabase((Repository)db_model, true);
            Database database = DBManager.Databases[db_model.Display_name];
            // Connection and command come from the provider factory that matches the registered
            // connection string, so the same code serves every provider DB supports; the timeout
            // is the one stored on the registered Database.
            System.Data.Common.DbProviderFactory factory = DB.GetFactory(database.ConnectionStringBuilder);
            System.Data.Common.DbConnection connection = factory.CreateConnection();
            connection.ConnectionString = database.ConnectionStringBuilder.ConnectionString;
            System.Data.Common.DbCommand command = factory.CreateCommand();
            command.Connection = connection;
            command.CommandText = query;
            command.CommandTimeout = database.CommandTimeout;
            dataset = DB.CreateDataSet(command, table_name);
            // DB.CreateDataSet reports a failure through an "Error" extended property on the
            // returned DataSet rather than an exception; this check turns that into an exception
            // carrying the stored text, so a caller never receives a DataSet marked with an error.
            if (dataset.ExtendedProperties != null && dataset.ExtendedProperties.ContainsKey("Error"))
            {
                throw new Exception(Convert.ToString(dataset.ExtendedProperties["Error"]));
            }
            return dataset;
        }

        /// <summary>
        /// SQLite and OBIEE repositories run the DDL against a SQLite file kept for the test plan
        /// and case; every other type goes through DBManager. Returns true only when the statement
        /// ran and, on the DBManager path, DB.ExecuteNonQuery returned -1. Any exception is logged
        /// together with the DDL text and gives false.
        /// </summary>
        internal bool CreateTable(string createTable_ddl, Repository repository, int testCaseId, int testPlanId)
        {
            bool IsSuccess = false;
            try
            {
                if (repository.DBType == SupportedDBType.SQLite || repository.DBType == SupportedDBType.OBIEE)
                {
                    // The file name joins plan and case ids, e.g. plan 7 and case 3 give
                    // Database\SelvivikSQLLite7_3.db under the application directory; DropTable
                    // builds the same path, so both reach the same file for the same ids.
                    string file_path_test_plan = Path.Combine(ConfigurationHelper.AppDirectory, "Database", "SelvivikSQLLite" + testPlanId + "_" + testCaseId + ".db").ToString();
                    string string_connection = "Data Source=" + file_path_test_plan.ToString() + ";Version=3;New=False;Compress=True;";
                    using (System.Data.SQLite.SQLiteConnection sqlite_connection = new System.Data.SQLite.SQLiteConnection(string_connection))
                    {
                        using (System.Data.SQLite.SQLiteCommand command1 = sqlite_connection.CreateCommand())
                        {
                            sqlite_connection.Open();
                            command1.CommandText = createTable_ddl;
                            command1.ExecuteNonQuery();
                            // Success is recorded right after the DDL runs and before Close, whose
                            // errors are discarded, so a failing Close cannot turn a created table
                            // into a false result.
                            IsSuccess = true;
                            try
                            {
                                sqlite_connection.Close();
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                else
                {
                    DBManager.AddDatabase(repository);
                    Database db = DBManager.Databases[repository.Display_name];
                    int i = DB.ExecuteNonQuery(db, createTable_ddl);
                    // Only -1 counts as success; a statement that reports any other count returns
                    // false even though it ran.
                    if (i == -1)
                    {
                        IsSuccess = true;
                    }
                }
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
                Logger4Net.Write(LogLevel.Warn, "Unable to create table" + createTable_ddl + "");
                IsSuccess = false;
            }
            return IsSuccess;
        }

        /// <summary>
        /// Work-schema variant: registers the schema with DBManager, passing true as
        /// ExecuteTargetQuery does, and runs the DDL there, with the same -1 success rule and the
        /// same log-and-return-false handling.
        /// </summary>
        public bool CreateTable(string createTable_ddl, WorkschemaModel workschema, int testCaseId, int testPlanId)
        {
            bool IsSuccess = false;
            try
            {
                DBManager.AddDatabase(workschema, true);
                Database db = DBManager.Databases[workschema.Display_name];
                int i = DB.ExecuteNonQuery(db, createTable_ddl);
                if (i == -1)
                {
                    IsSuccess = true;
                }
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
                Logger4Net.Write(LogLevel.Warn, "Unable to create table" + createTable_ddl + "");
                IsSuccess = false;
            }
            return IsSuccess;
        }

        /// <summary>
        /// Drops tableName on the same per-test SQLite file as CreateTable for SQLite and OBIEE
        /// repositories, and with a statement built for the database type otherwise. Every error is
        /// only logged at Info level, so a caller cannot tell whether the table is gone.
        /// </summary>
        internal void DropTable(string tableName, Repository repository, int testCaseId, int testPlanId)
        {
            try
            {
                if (repository.DBType == SupportedDBType.SQLite || repository.DBType == SupportedDBType.OBIEE)
                {
                    string file_path_test_plan = Path.Combine(ConfigurationHelper.AppDirectory, "Database", "SelvivikSQLLite" + testPlanId + "_" + testCaseId + ".db").ToString();
                    string string_connection = "Data Source=" + file_path_test_plan.ToString() + ";Version=3;New=False;Compress=True;";
                    using (System.Data.SQLite.SQLiteConnection sqlite_connection = new System.Data.SQLite.SQLiteConnection(string_connection))
                    {
                        using (System.Data.SQLite.SQLiteCommand command1 = sqlite_connection.CreateCommand())
                        {
                            sqlite_connection.Open();
                            // The table name goes into the statement as given, so it must already
                            // be a valid identifier for SQLite.
                            command1.CommandText = string.Format("DROP TABLE IF EXISTS {0}", tableName);
                            command1.ExecuteNonQuery();
                            try
                            {
                                sqlite_connection.Close();
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                else
                {
                    DBManager.AddDatabase(repository);
                    Database db = DBManager.Databases[repository.Display_name];
                    // The statement text depends on the repository's type; see
                    // get_DropTableStatement for which types tolerate a missing table.
                    string ddl = get_DropTableStatement(repository.DBType, tableName);
                    int i = DB.ExecuteNonQuery(db, ddl);
                }
            }
            catch (Exception)
            {
                Logger4Net.Write(LogLevel.Info, "Error while dropping table");
            }
        }

        /// <summary>
        /// Work-schema variant that CreateMainTable calls before recreating its table. Failures are
        /// logged at Info and otherwise ignored, so the CreateTable that follows can meet a table
        /// that still exists.
        /// </summary>
        public void DropTable(string tableName, WorkschemaModel workschema, int testCaseId, int testPlanId)
        {
            try
            {
                DBManager.AddDatabase(workschema, true);
                Database db = DBManager.Databases[workschema.Display_name];
                string ddl = get_DropTableStatement(workschema.DBType, tableName);
                int i = DB.ExecuteNonQuery(db, ddl);
            }
            catch (Exception)
            {
                Logger4Net.Write(LogLevel.Info, "Error while dropping table");
            }
        }

        /// <summary>
        /// Maps a database type to DROP statement text. SqlServer, SQLite, OBIEE and the default
        /// case use DROP TABLE IF EXISTS. PostgreSql uses a plain Drop Table, which errors when the
        /// table is absent; callers log that error and go on. Oracle wraps the drop in an anonymous
        /// PL/SQL block.
        /// </summary>
        private string get_DropTableStatement(SupportedDBType supportedDBType, string tableToDropped)
        {
            string ddl = string.Empty;
            switch (supportedDBType)
            {
                case SupportedDBType.SqlServer:
                    ddl = string.Format("DROP TABLE IF EXISTS {0}", tableToDropped);
                    break;

                case SupportedDBType.Oracle:
                    // Inside the block, errors whose SQLCODE is one of the two listed values are
                    // swallowed; any other error is raised again to the caller.
                    ddl = string.Format(@"BEGIN 
                            EXECUTE IMMEDIATE 'DROP TABLE {0}';
                          EXCEPTION   
                            WHEN OTHERS 
                                 THEN  
                                    IF SQLCODE != -942 AND SQLCODE != -903 THEN RAISE;
                                   END IF;
                        END;", tableToDropped);
                    break;

                case SupportedDBType.SQLite:
                    ddl = string.Format("DROP TABLE IF EXISTS {0}", tableToDropped);
                    break;

                case SupportedDBType.OBIEE:
                    ddl = string.Format("DROP TABLE IF EXISTS {0}", tableToDropped);
                    break;

                case SupportedDBType.PostgreSql:
                    ddl = string.Format("Drop Table {0}", tableToDropped);
                    break;

                default:
                    ddl = string.Format("DROP TABLE IF EXISTS {0}", tableToDropped);
                    break;
            }

            return ddl;
        }

        /// <summary>
        /// Builds a work-schema table from the report's source or target DataTable and loads the
        /// data into it. Each mapping is matched to a data column, given an SQL type from its
        /// mapping-type entry, and its values are reformatted. Then the old table is dropped, the
        /// new one created, and rows are bulk uploaded when there are any. Returns the
        /// Column_Name_Mod of every mapping, matched or not. An empty column list marks report as
        /// Error, but the drop and create still run.
        /// </summary>
        public List<string> CreateMainTable(DataCompareModel report, MappingColumnCollection columnCollection, string table_name, DataCompareModelType report_type, int testPlan_Id, int testCase_Id)
        {
            string y = string.Empty;
            List<string> Columns;
            var dataRepo = TreeModelData.Instance.CurrentWorkschema;
            // Copy detaches the work from the report's own tables, so the type changes and value
            // rewrites below leave report.Source_DataTable and Target_DataTable as they were.
            var data = report_type == DataCompareModelType.SourceReport ? report.Source_DataTable.Copy() : report.Target_DataTable.Copy();
            // dtTemp receives the rows with every column switched to string, so formatted text
            // fits any column; dtTempr keeps the original schema, has its column types set per
            // mapping, and receives the finished rows last.
            DataTable dtTemp = data.Clone();
            DataTable dtTempr = data.Clone();

            // DataColumn.DataType can only change while a table holds no rows, so the columns are
            // switched to string before the rows are imported.
            for (int i = 0; i < dtTemp.Columns.Count; i++)
            {
                if (dtTemp.Columns[i].DataType != typeof(string))
                {
                    dtTemp.Columns[i].DataType = typeof(string);
                }
            }
            foreach (DataRow r in data.Rows)
            {
                dtTemp.ImportRow(r);
            }
            // Maps each column name to itself; it is used only to find the real column name for a
            // mapping by trimmed comparison.
            var colList = dtTemp.Columns.Cast<DataColumn>().Select((DataColumn dc) => dc.ColumnName).ToDictionary((string col) => col, (string col) => col);
            string create_table_ddl = "Create Table " + table_name + " ( {0} )";
            string dataType = string.Empty;
            string y2 = string.Empty;
            // Default SQL type for the work-schema database. A column uses it only when no
            // mapping-type entry matches; for any other database type it stays empty.
            if (dataRepo.DBType_Connection == SupportedDBType_Connection.PostgreSql)
            {
                dataType = "TEXT";
            }
            else if (dataRepo.DBType_Connection == SupportedDBType_Connection.Oracle)
            {
                dataType = "VARCHAR2(4000)";
            }
            else if (dataRepo.DBType_Connection == SupportedDBType_Connection.SqlServer)
            {
                dataType = "NVARCHAR(MAX)";
            }
            Dictionary<string, string> cols = new Dictionary<string, string>();
            // y collects every Column_Name_Mod for the returned list, while y2 collects only the
            // column clauses of mappings that resolve to a data column.
            foreach (MappingColumn _mapColl in columnCollection)
            {
                y += _mapColl.Column_Name_Mod + ",";
                string col_name = _mapColl.Column_Name_Mod.Trim();
                string col_formatr = _mapColl.Column_Format;
                try
                {
                    var list = colList.ToList();
                    // Finds the column whose trimmed name equals the trimmed Column_Name_Mod, e.g.
                    // mapping "Amount " finds column "Amount". With no match, FirstOrDefault
                    // yields a default pair, so col_name becomes null rather than the call
                    // throwing.
                    KeyValuePair<string, string> item = list.Where((KeyValuePair<string, string> r) => r.Key.Trim() == _mapColl.Column_Name_Mod.Trim()).FirstOrDefault();
                    col_name = item.Value;
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
                try
                {
                    // The fallback compares column names with the first 23 characters of
                    // Column_Name_Mod, the length TrimColumnName cuts generated names to. When
                    // Column_Name_Mod is shorter than 23 characters, Substring throws and the
                    // catch logs it. col_name then stays empty and the mapping is skipped.
                    if (string.IsNullOrEmpty(col_name))
                    {
                        var list2 = colList.ToList();
                        var item2 = list2.Where((KeyValuePair<string, string> r) => r.Key.Trim() == _mapColl.Column_Name_Mod.Trim().Substring(0, 23)).FirstOrDefault();
                        col_name = item2.Value;
                    }
                }
                catch (Exception ex2)
                {
                    Logger4Net.WriteException(ex2);
                }
                MAPPING_TYPECollection tc = _mapColl.Column_DataTypeCollection;
                // Picks the first mapping-type entry whose MAPPED_TYPE contains the mapping's
                // DataType, ignoring case and outer spaces. When none matches, dataType is not
                // reset, so this column keeps the default or the type chosen for an earlier
                // mapping.
                MAPPING_TYPE tcType = tc.Where((MAPPING_TYPE r) => r.MAPPED_TYPE.ToUpper().Trim().Contains(_mapColl.DataType.ToUpper().Trim())).FirstOrDefault();
                if (tcType != null)
                {
                    switch (dataRepo.DBType_Connection)
                    {
                        case SupportedDBType_Connection.SqlServer:
                            dataType = tcType.SQLSERVER_MAPP_TYPE;
                            break;
                        case SupportedDBType_Connection.Oracle:
                            dataType = tcType.ORACLE_MAPP_TYPE;
                            break;
                        case SupportedDBType_Connection.PostgreSql:
                            dataType = tcType.PostgreSql_Mapped_Type;
                            break;
                    }
                }
                string datatype = _mapColl.DataType;
                // A mapping with no resolved column adds nothing to the DDL, to cols or to the
                // data, though its name is still in the returned list.
                if (!string.IsNullOrEmpty(col_name))
                {
                    // STRING and OBJECT make the dtTempr column string and replace each value with
                    // its text. A DataRow indexer returns DBNull.Value, not null, for an empty
                    // cell, so such cells take the first branch and become DBNull's text, an empty
                    // string.
                    if (datatype == "STRING" || datatype == "OBJECT")
                    {
                        int rowCount = dtTemp.Rows.Cast<DataRow>().ToList().Count();
                        var checkDataRows = dtTemp.Rows.Cast<DataRow>().ToList();
                        checkDataRows.ForEach(delegate (DataRow a)
                        {
                            dtTempr.Columns[col_name].DataType = typeof(string);
                            if (a[col_name] != null)
                            {
                                try
                                {
                                    a[col_name] = ((a[col_name] != null) ? a[col_name].ToString() : string.Empty);
                                }
                                catch (Exception ex6)
                                {
                                    Logger4Net.WriteException(ex6);
                                }
                            }
                            else
                            {
                                try
                                {
                                    a[col_name] = "";
                                }
                                catch (Exception ex5)
                                {
                                    Logger4Net.WriteException(ex5);
                                }
                            }
                        });
                    }
                    else if (datatype == "NUMBER" || datatype == "DOUBLE" || datatype == "DATETIME")
                    {
                        if (datatype == "NUMBER")
                        {
                            var checkRows = dtTemp.Rows.Cast<DataRow>().ToList();
                            // The dtTempr column is set to int at the start of each row and to
                            // string after a formatted write, so after the loop its type follows
                            // the last row. That type is string when the last row was formatted,
                            // and int when it had no format or failed to convert. With no rows,
                            // the cloned type stays.
                            checkRows.ForEach(delegate (DataRow a)
                            {
                                dtTempr.Columns[col_name].DataType = typeof(int);
                                if (a[col_name] != null)
                                {
                                    try
                                    {
                                        // Worked example: with format "N2", 1234.5 becomes
                                        // "1,234.50" under an en-US culture. With NONE,
                                        // Convert.ToInt32 rounds half to even, so 2.5 stores 2 and
                                        // 3.5 stores 4. A value that fails to convert, such as
                                        // DBNull or non-numeric text, is logged and left as it is.
                                        decimal k = Convert.ToDecimal(a[col_name]);
                                        if (col_formatr.ToUpper().Trim() != "NONE")
                                        {
                                            a[col_name] = k.ToString(col_formatr.ToString());
                                            dtTempr.Columns[col_name].DataType = typeof(string);
                                        }
                                        else
                                        {
                                            a[col_name] = Convert.ToInt32(k);
                                        }
                                    }
                                    catch (Exception ex12)
                                    {
                                        Logger4Net.WriteException(ex12);
                                    }
                                }
                            });
                        }
                        else if (datatype == "DOUBLE")
                        {
                            var checkRows2 = dtTemp.Rows.Cast<DataRow>().ToList();
                            // DOUBLE follows the NUMBER scheme but targets a decimal column, and
                            // with NONE it keeps the full decimal value, stored as text in
                            // dtTemp's string column until the import converts it back.
                            checkRows2.ForEach(delegate (DataRow a)
                            {
                                dtTempr.Columns[col_name].DataType = typeof(decimal);
                                if (a[col_name] != null)
                                {
                                    try
                                    {
                                        decimal l = Convert.ToDecimal(a[col_name]);
                                        if (col_formatr.ToUpper().Trim() != "NONE")
                                        {
                                            a[col_name] = l.ToString(col_formatr.ToString());
                                            dtTempr.Columns[col_name].DataType = typeof(string);
                                        }
                                        else
                                        {
                                            a[col_name] = Convert.ToDecimal(l);
                                        }
                                    }
                                    catch (Exception ex10)
                                    {
                                        Logger4Net.WriteException(ex10);
                                    }
                                }
                            });
                        }
                        else if (datatype == "DATETIME")
                        {
                            var checkRows3 = dtTemp.Rows.Cast<DataRow>().ToList();
                            // DATETIME follows the same scheme with a DateTime target column: a
                            // format other than NONE stores the formatted text and switches the
                            // column to string, while NONE stores the parsed value for the import
                            // to convert back.
                            checkRows3.ForEach(delegate (DataRow a)
                            {
                                dtTempr.Columns[col_name].DataType = typeof(DateTime);
                                if (a[col_name] != null)
                                {
                                    try
                                    {
                                        DateTime m = Convert.ToDateTime(a[col_name]);
                                        if (col_formatr.ToUpper().Trim() != "NONE")
                                        {
                                            a[col_name] = m.ToString(col_formatr.ToString());
                                            dtTempr.Columns[col_name].DataType = typeof(string);
                                        }
                                        else
                                        {
                                            a[col_name] = Convert.ToDateTime(m);
                                        }
                                    }
                                    catch (Exception ex8)
                                    {
                                        Logger4Net.WriteException(ex8);
                                    }
                                }
                            });
                        }
                    }
                    // Identifiers are quoted per database: double quotes for Oracle and
                    // PostgreSql, square brackets for SqlServer. Other work-schema types add no
                    // clause, which leaves the column list empty.
                    if (dataRepo.DBType_Connection == SupportedDBType_Connection.Oracle)
                    {
                        y2 = y2 + "\"" + col_name + "\" " + dataType + ", ";
                    }
                    else if (dataRepo.DBType_Connection == SupportedDBType_Connection.SqlServer)
                    {
                        y2 = y2 + "[" + col_name + "] " + dataType + ", ";
                    }
                    else if (dataRepo.DBType_Connection == SupportedDBType_Connection.PostgreSql)
                    {
                        y2 = y2 + "\"" + col_name + "\" " + dataType + ", ";
                    }
                    // cols maps each declared column to its SQL type for the bulk upload. Two
                    // mappings that resolve to the same column make Add throw, and this method
                    // does not catch that.
                    cols.Add(col_name, dataType);
                }
            }
            // Rows enter dtTempr only now, after all its column types are set, since types cannot
            // change once the table holds rows; ImportRow converts each text value to the column's
            // type.
            foreach (DataRow r2 in dtTemp.Rows)
            {
                dtTempr.ImportRow(r2);
            }
            // Removes the trailing separator. Example for SqlServer with columns A and B and no
            // mapping-type match: "[A] NVARCHAR(MAX), [B] NVARCHAR(MAX), " becomes "[A]
            // NVARCHAR(MAX), [B] NVARCHAR(MAX)", and the DDL reads "Create Table T ( [A]
            // NVARCHAR(MAX), [B] NVARCHAR(MAX) )".
            if (y2.Trim().EndsWith(","))
            {
                y2 = y2.Trim().Substring(0, y2.Trim().Length - 1);
            }
            if (y.Trim().EndsWith(","))
            {
                y = y.Trim().Substring(0, y.Trim().Length - 1);
            }
            create_table_ddl = string.Format(create_table_ddl, y2);
            // An empty column list only flags the report and logs the message; the code carries on
            // and CreateTable receives DDL with nothing between the parentheses.
            if (string.IsNullOrEmpty(y2.Trim()))
            {
                report.Message += "Unable to get source columns";
                Logger4Net.Write(LogLevel.Error, report.Message);
                report.Status = EStatus.Error;
            }
            // The returned list splits y on commas and drops empty entries, so it holds the
            // Column_Name_Mod of each mapping in collection order.
            Columns = y.Split(new string[1] { "," }, StringSplitOptions.RemoveEmptyEntries).ToList();
            // Drop then create, so each run starts from an empty table. Both calls swallow their
            // own errors, and CreateTable's boolean result is not checked here, so a failed create
            // shows only in the log.
            DropTable(table_name, TreeModelData.Instance.CurrentWorkschema, testCase_Id, testPlan_Id);
            CreateTable(create_table_ddl, TreeModelData.Instance.CurrentWorkschema, testCase_Id, testPlan_Id);
            // For a table with no rows the upload is skipped, leaving the freshly created table
            // empty.
            if (dtTempr.Rows.Count > 0)
            {
                DBManager.BulkUploadData(TreeModelData.Instance.CurrentWorkschema, dtTempr, table_name, testCase_Id, testPlan_Id, cols);
            }
            return Columns;
        }

        /// <summary>
        /// Rewrites values in data in place for each mapping, keyed by Column_Name rather than
        /// Column_Name_Mod. STRING values become their text. NUMBER and DOUBLE are read as double
        /// and DATETIME as DateTime, then written back as text, formatted when Column_Format is not
        /// NONE. Conversion and write failures are logged and leave the cell unchanged. A
        /// Column_Name the table lacks throws from the null check, which sits outside the try.
        /// </summary>
        internal void ApplyDataFormatsToColumnValues(MappingColumnCollection columnMappingCollection, ref DataTable data)
        {
            foreach (MappingColumn _mapColl in columnMappingCollection)
            {
                string col_name = _mapColl.Column_Name;
                string dataType = _mapColl.DataType;
                string col_formatr = _mapColl.Column_Format;
                if (dataType == "STRING")
                {
                    List<DataRow> rows = data.Rows.Cast<DataRow>().ToList();
                    rows.ForEach(delegate (DataRow a)
                    {
                        if (a[col_name] != null)
                        {
                            try
                            {
                                a[col_name] = a[col_name].ToString();
                            }
                            catch (Exception ex4)
                            {
                                Logger4Net.WriteException(ex4);
                            }
                        }
                        else
                        {
                            try
                            {
                                a[col_name] = "";
                            }
                            catch (Exception ex3)
                            {
                                Logger4Net.WriteException(ex3);
                            }
                        }
                    });
                }
                else if (dataType == "NUMBER" || dataType == "DOUBLE" || dataType == "DATETIME")
                {
                    if (dataType == "NUMBER")
                    {
                        // NUMBER and DOUBLE are handled the same way here, both going through
                        // double. Example: format "0.00" turns 3.14159 into "3.14"; NONE gives
                        // double's default text under the current culture. A typed column must
                        // accept the text back: the DataTable converts it to the column type or
                        // throws, and the catch logs that.
                        List<DataRow> rows2 = data.Rows.Cast<DataRow>().ToList();
                        rows2.ForEach(delegate (DataRow a)
                        {
                            if (a[col_name] != null)
                            {
                                try
                                {
                                    double j = Convert.ToDouble(a[col_name]);
                                    if (col_formatr.ToUpper().Trim() != "NONE")
                                    {
                                        a[col_name] = j.ToString(col_formatr.ToString());
                                    }
                                    else
                                    {
                                        a[col_name] = j.ToString();
                                    }
                                }
                                catch (Exception ex8)
                                {
                                    Logger4Net.WriteException(ex8);
                                }
                            }
                        });
                    }
                    else if (dataType == "DOUBLE")
                    {
                        List<DataRow> rows3 = data.Rows.Cast<DataRow>().ToList();
                        rows3.ForEach(delegate (DataRow a)
                        {
                            if (a[col_name] != null)
                            {
                                try
                                {
                                    double i = Convert.ToDouble(a[col_name]);
                                    if (col_formatr.ToUpper().Trim() != "NONE")
                                    {
                                        a[col_name] = i.ToString(col_formatr.ToString());
                                    }
                                    else
                                    {
                                        a[col_name] = i.ToString();
                                    }
                                }
                                catch (Exception ex6)
                                {
                                    Logger4Net.WriteException(ex6);
                                }
                            }
                        });
                    }
                    else if (dataType == "DATETIME")
                    {
                        List<DataRow> rows4 = data.Rows.Cast<DataRow>().ToList();
                        // The formatted date text is written back into the same cell, so for a
                        // DateTime column the DataTable has to parse it again; a format it cannot
                        // read is logged and the cell keeps its value.
                        rows4.ForEach(delegate (DataRow a)
                        {
                            if (a[col_name] != null)
                            {
                                try
                                {
                                    DateTime h = Convert.ToDateTime(a[col_name]);
                                    if (col_formatr.ToUpper().Trim() != "NONE")
                                    {
                                        a[col_name] = h.ToString(col_formatr.ToString());
                                    }
                                    else
                                    {
                                        a[col_name] = h.ToString();
                                    }
                                }
                                catch (Exception ex4)
                                {
                                    Logger4Net.WriteException(ex4);
                                }
                            }
                        });
                    }
                }
                else
                {
                    data.Rows.Cast<DataRow>().ToList().ForEach(delegate
                    {
                    });
                }
            }
        }

        /// <summary>
        /// Decodes the whole payload as text with StreamReader's default, UTF-8 with
        /// byte-order-mark detection. Reports true when the trimmed text starts with "&lt;!DOCTYPE"
        /// or "&lt;taskResponse". The test is case-sensitive, so "&lt;!doctype" does not count. The
        /// compare methods return the 0xBIV230 message as soon as either payload tests true.
        /// </summary>
        private bool CheckForHtmlData(byte[] benchmarkData)
        {
            bool HasError = false;
            using (StreamReader readerBench = new StreamReader(new MemoryStream(benchmarkData)))
            {
                string errContent1 = readerBench.ReadToEnd();
                if (errContent1.Trim().StartsWith("<!DOCTYPE") || errContent1.Trim().StartsWith("<taskResponse"))
                {
                    HasError = true;
                }
            }
            return HasError;
        }

        /// <summary>
        /// Writes the bytes to a new GUID-named file with the given extension in the Report folder
        /// under the application directory, creating the folder when needed. Returns the full path,
        /// or an empty string when the path already exists or writing fails, e.g. for null data.
        /// Directory creation sits outside the try, so its failure reaches the caller.
        /// </summary>
        public string CreateExcelFile(byte[] data, string extension)
        {
            string reportFilePath = Path.Combine(ConfigurationHelper.AppDirectory, "Report");
            string reportSourcePath = Path.Combine(reportFilePath, Guid.NewGuid().ToString() + extension);
            if (!File.Exists(reportSourcePath))
            {
                if (!Directory.Exists(reportFilePath))
                {
                    Directory.CreateDirectory(reportFilePath);
                }
                try
                {
                    using (FileStream stream = new FileStream(reportSourcePath, FileMode.Create, FileAccess.Write))
                    {
                        stream.Write(data, 0, data.Length);
                        stream.Close();
                    }
                    return reportSourcePath;
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Compares two downloaded spreadsheet exports. Both are written to files and converted to
        /// .xlsx, every worksheet of each is rendered into one PDF, and the PDFs are compared by an
        /// external tool or by extracted text. Returns an empty string for a match and a message
        /// otherwise; early failures return their message straight away.
        /// </summary>
        public string CompareExcelData(byte[] benchmarkData, byte[] target, string format)
        {
            // The PDF and XLSX providers are registered with the workbook provider manager before
            // any import or export runs.
            WorkbookFormatProvidersManager.RegisterFormatProvider(new PdfFormatProvider());
            WorkbookFormatProvidersManager.RegisterFormatProvider(new XlsxFormatProvider());
            // EXCEL2007 gives .xlsx only when UseXLSXfor2007 parses as true. A false value, an
            // unparsable value or any other format gives .xls.
            string ext = ".xls";
            if (format.ToUpper().Equals("EXCEL2007"))
            {
                bool bval = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseXLSXfor2007"].ToString(), out bval);
                if (bval)
                {
                    ext = ".xlsx";
                }
                else
                {
                    ext = ".xls";
                }
            }
            string errMessge = string.Empty;
            string Pdf_Source1_Path = string.Empty;
            string Pdf_Source2_Path = string.Empty;
            // The HTML check is skipped for EXCEL2003 and EXCEL2007. For other formats the
            // benchmark is checked first, so when both payloads match only that first check's
            // message comes back.
            if (!format.ToUpper().Equals("EXCEL2003") && !format.ToUpper().Equals("EXCEL2007"))
            {
                if (CheckForHtmlData(benchmarkData))
                {
                    errMessge = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString();
                    Logger4Net.Write(LogLevel.Error, errMessge);
                    return errMessge;
                }
                else if (CheckForHtmlData(target))
                {
                    errMessge = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString();
                    Logger4Net.Write(LogLevel.Error, errMessge);
                    return errMessge;
                }
            }
            Workbook workbook1 = new Workbook();
            Workbook workbook2 = new Workbook();
            string excelSource1Path = CreateExcelFile(benchmarkData, ext);
            string excelSource2Path = CreateExcelFile(target, ext);
            ExcelCompare excelCompare = new ExcelCompare();
            // ConvertXLStoXLSX returns the path used from here on. An empty result on either side
            // returns that side's own message code: 0xBIV223 for the benchmark, 0xBIV224 for the
            // target.
            excelSource1Path = excelCompare.ConvertXLStoXLSX(excelSource1Path);
            excelSource2Path = excelCompare.ConvertXLStoXLSX(excelSource2Path);
            if (string.IsNullOrEmpty(excelSource1Path))
            {
                errMessge = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV223").ToString();
                Logger4Net.Write(LogLevel.Error, errMessge);
                return errMessge;
            }
            if (string.IsNullOrEmpty(excelSource2Path))
            {
                errMessge = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV224").ToString();
                Logger4Net.Write(LogLevel.Error, errMessge);
                return errMessge;
            }
            // Both files are imported with the XLSX provider, which is why the conversion above is
            // needed even for .xls downloads.
            XlsxFormatProvider provider = new XlsxFormatProvider();
            using (FileStream fs1 = new FileStream(excelSource1Path, FileMode.Open))
            {
                workbook1 = provider.Import(fs1);
            }
            using (FileStream fs2 = new FileStream(excelSource2Path, FileMode.Open))
            {
                workbook2 = provider.Import(fs2);
            }
            PdfFormatProvider pdfFormatProvider = new Telerik.Windows.Documents.Spreadsheet.FormatProviders.Pdf.PdfFormatProvider();
            using (Stream s1 = new MemoryStream())
            {
                new MemoryStream();
                try
                {
                    RadFixedDocument hanlder = new RadFixedDocument();
                    // Each worksheet is made active in turn and exported on its own, and the fixed
                    // documents are merged, so the PDF holds every sheet. If any step throws, the
                    // workbook is exported directly with the spreadsheet PDF provider into the
                    // same stream.
                    for (int sheet = 0; sheet < workbook1.Worksheets.Count; sheet++)
                    {
                        workbook1.ActiveWorksheet = workbook1.Worksheets[sheet];
                        RadFixedDocument tempDoc = pdfFormatProvider.ExportToFixedDocument(workbook1);
                        hanlder.Merge(tempDoc);
                    }
                    Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.PdfFormatProvider formatProvider = new Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.PdfFormatProvider();
                    formatProvider.Export(hanlder, s1);
                }
                catch
                {
                    pdfFormatProvider.Export(workbook1, s1);
                }
                // The rendered bytes are written as a PDF in the Report folder, and the comparison
                // below works on that file path.
                string PDF_Source1_Content = CreatePdfFile(((MemoryStream)s1).ToArray());
                using (Stream s = new MemoryStream())
                {
                    try
                    {
                        RadFixedDocument hanlder = new RadFixedDocument();
                        for (int sheet = 0; sheet < workbook2.Worksheets.Count; sheet++)
                        {
                            workbook2.ActiveWorksheet = workbook2.Worksheets[sheet];
                            RadFixedDocument tempDoc = pdfFormatProvider.ExportToFixedDocument(workbook2);
                            hanlder.Merge(tempDoc);
                        }
                        Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.PdfFormatProvider formatProvider = new Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.PdfFormatProvider();
                        formatProvider.Export(hanlder, s);
                    }
                    catch
                    {
                        pdfFormatProvider.Export(workbook2, s);
                    }
                    string PDF_Source2_Content = CreatePdfFile(((MemoryStream)s).ToArray());
                    string compareTypeText_Appearance = ConfigSharedData.Instance.ConfigSettings["ComparePDFApperanceString"].ToString();
                    string compareTypeText = ConfigSharedData.Instance.ConfigSettings["ComparePDFTextString"].ToString();
                    // compareType is always the ComparePDFTextString setting, so the appearance
                    // branch below runs only when that setting equals ComparePDFApperanceString
                    // and UseComparePDFForAppearanceComparison is true.
                    string compareType = compareTypeText;
                    errMessge = string.Empty;
                    string executing_path1 = ConfigurationHelper.ExecutingDirectory;
                    string filename2 = ConfigSharedData.Instance.ConfigSettings["ComparePDFApplicationExe"].ToString();
                    string cmd_commad1 = Path.Combine(executing_path1, filename2);
                    // Both the configured compare executable and pdftotext.exe must exist in the
                    // executing directory, even for branches that use neither, or the 0xBIV233
                    // message is returned. These returns leave the spreadsheet and PDF files on
                    // disk.
                    if (!File.Exists(cmd_commad1))
                    {
                        errMessge = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV233").ToString();
                        Logger4Net.Write(LogLevel.Error, errMessge);
                        return errMessge;
                    }
                    string cmd_commad2 = Path.Combine(executing_path1, "pdftotext.exe");
                    if (!File.Exists(cmd_commad2))
                    {
                        errMessge = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV233").ToString();
                        Logger4Net.Write(LogLevel.Error, errMessge);
                        return errMessge;
                    }
                    bool bval1 = false;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseComparePDFForAppearanceComparison"].ToString(), out bval1);
                    bool bval2 = false;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseComparePDFCMDForPDFComparison"].ToString(), out bval2);
                    // First branch, chosen when UseComparePDFCMDForPDFComparison is true: runs
                    // comparepdfcmd.exe from its subfolder. Example with switch S, opacity 0.5,
                    // dpi 96, viewport V and color C: "-c S  -opacity  0.5 -viewport V -dpi 96
                    // -viewport V -color C "a.pdf" "b.pdf"", so the viewport is passed twice. The
                    // tool's output becomes the result text.
                    if (bval2)
                    {
                        string PdfExePath = Path.Combine(ConfigurationHelper.ExecutingDirectory, "comparepdfcmd");
                        string PdfCmpPath = Path.Combine(PdfExePath, "comparepdfcmd.exe");
                        string diffPdfOpacity = ConfigSharedData.Instance.ConfigSettings["DiffPdfOpacity"].ToString();
                        double opacity = Convert.ToDouble(diffPdfOpacity);
                        string diffPdfDPI = ConfigSharedData.Instance.ConfigSettings["DiffPdfDPI"].ToString();
                        double dpi = Convert.ToDouble(diffPdfDPI);
                        string diffPdfApperanceString = ConfigSharedData.Instance.ConfigSettings["DiffPDFApperanceString"].ToString();
                        string diffPdfTextString = ConfigSharedData.Instance.ConfigSettings["DiffPDFTextString"].ToString();
                        // The appearance switch is picked only when compareType equals the name of
                        // EPDFCompare.Appearance, which here means the ComparePDFTextString
                        // setting holds that name.
                        string FlagSwitch = compareType == EPDFCompare.Appearance.ToString() ? diffPdfApperanceString : diffPdfTextString;
                        string diffPdfColor = ConfigSharedData.Instance.ConfigSettings["DiffPdfColor"].ToString();
                        string compareViewports = ConfigSharedData.Instance.ConfigSettings["ComparePdfCMDviewport"].ToString();
                        string argument2 = string.Format("{0} \"{1}\" \"{2}\"", "-c " + FlagSwitch + "  -opacity  " + opacity + " -viewport " + compareViewports
                            + " -dpi " + dpi + " -viewport " + compareViewports + " -color " + diffPdfColor + "",
                            PDF_Source1_Content, PDF_Source2_Content);
                        try
                        {
                            errMessge = ComparePdfCommand(PdfCmpPath, argument2);
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                        }
                    }
                    else if (compareType == compareTypeText_Appearance && bval1)
                    {
                        TreeModelData.Instance.RemoveStringfrompdf(PDF_Source1_Content);
                        TreeModelData.Instance.RemoveStringfrompdf(PDF_Source2_Content);
                        string argument1 = string.Format("{0} \"{1}\" \"{2}\"", compareType, PDF_Source1_Content, PDF_Source2_Content);
                        try
                        {
                            try
                            {
                                errMessge = ComparePdfCommand(cmd_commad1, argument1);
                                Logger4Net.Write(LogLevel.Error, "Compare excel result:" + errMessge);
                            }
                            catch (Exception exception)
                            {
                                Logger4Net.WriteException(exception);
                            }
                        }
                        finally
                        {
                            File.Delete(excelSource1Path);
                            File.Delete(excelSource2Path);
                        }
                    }
                    else
                    {
                        string commadString1 = string.Format("{0} -", PDF_Source1_Content);
                        string commadString2 = string.Format("{0} -", PDF_Source2_Content);
                        try
                        {
                            try
                            {
                                // Third branch: extracts text from each PDF through PDFDateParser
                                // and compares the two after lower-casing and trimming. Equal
                                // texts give an empty result, different ones the 0xBIV227 message.
                                // An exception while extracting is logged and leaves the result
                                // empty, which the normalization below treats as a match.
                                Pdf_Source1_Path = Selvivik.Data.PDFDateParser.ReadTextFromPdf(PDF_Source1_Content);
                                Pdf_Source1_Path = Selvivik.Data.PDFDateParser.ParsePDFDocumentData(Pdf_Source1_Path);
                                Pdf_Source2_Path = Selvivik.Data.PDFDateParser.ReadTextFromPdf(PDF_Source2_Content);
                                Pdf_Source2_Path = Selvivik.Data.PDFDateParser.ParsePDFDocumentData(Pdf_Source2_Path);
                                if (string.Compare(Pdf_Source1_Path.ToLower().Trim(), Pdf_Source2_Path.ToLower().Trim()) == 0)
                                {
                                    errMessge = string.Empty;
                                }
                                else
                                {
                                    errMessge = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV227").ToString();
                                }
                                Logger4Net.Write(LogLevel.Error, "Compare PDF result:" + errMessge);
                            }
                            catch (Exception exception)
                            {
                                Logger4Net.WriteException(exception);
                            }
                        }
                        finally
                        {
                            // Only the spreadsheet files are deleted here; the PDFs written above
                            // remain in the Report folder.
                            File.Delete(excelSource1Path);
                            File.Delete(excelSource2Path);
                        }
                    }
                    // Normalizes the result. Text containing the 0xBIV230 message becomes the
                    // 0xBIV367 message. Otherwise, non-empty text containing any comma-separated
                    // PDFComparisonFailStrings entry, compared case-insensitively, becomes the
                    // 0xBIV227 message; anything else is empty, a match. Example: fail strings
                    // "mismatch,error" and tool output "2 pages mismatch" give the 0xBIV227
                    // message, while "pages identical" gives empty.
                    bool hasFailedStrings = false;
                    string failStrings = ConfigSharedData.Instance.ConfigSettings["PDFComparisonFailStrings"].ToString();
                    string[] failStringsArray = failStrings.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string failstr in failStringsArray)
                    {
                        if (errMessge.ToLower().Contains(failstr.ToLower()))
                        {
                            hasFailedStrings = true;
                            break;
                        }
                    }
                    if (!string.IsNullOrEmpty(errMessge) && errMessge.Contains(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString()))
                    {
                        errMessge = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV367").ToString();
                    }
                    else if (!string.IsNullOrEmpty(errMessge) && hasFailedStrings != false)
                    {
                        errMessge = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV227").ToString();
                    }
                    else
                    {
                        errMessge = string.Empty;
                    }
                    return errMessge;
                }
            }
        }

        /// <summary>
        /// Compares two PDF payloads with the same three-branch choice as CompareExcelData, but
        /// compareType comes from the caller and the bytes are written straight to PDF files.
        /// Results are not normalized against fail strings: the tool branches return the tool's
        /// output as is, and the text branch returns empty on equal text or the 0xBIV227 message.
        /// </summary>
        public string ComparePdfDataOldTest(byte[] benchmarkData, byte[] target, string compareType)
        {
            string errMessge = string.Empty;
            string Pdf_Source1_Path = string.Empty;
            string Pdf_Source2_Path = string.Empty;

            if (CheckForHtmlData(benchmarkData))
            {
                errMessge = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString();
                Logger4Net.Write(LogLevel.Error, errMessge);
                return errMessge;
            }
            else if (CheckForHtmlData(target))
            {
                errMessge = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString();
                Logger4Net.Write(LogLevel.Error, errMessge);
                return errMessge;
            }
            string PDF_Source1_Content = CreatePdfFile(benchmarkData);
            string PDF_Source2_Content = CreatePdfFile(target);
            // An empty path from CreatePdfFile means the write failed; each side returns its own
            // message code.
            if (string.IsNullOrEmpty(PDF_Source1_Content))
            {
                errMessge = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV223").ToString();
                Logger4Net.Write(LogLevel.Error, errMessge);
                return errMessge;
            }
            if (string.IsNullOrEmpty(PDF_Source2_Content))
            {
                errMessge = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV224").ToString();
                Logger4Net.Write(LogLevel.Error, errMessge);
                return errMessge;
            }
            string executing_path = ConfigurationHelper.ExecutingDirectory;
            string filename = ConfigSharedData.Instance.ConfigSettings["ComparePDFApplicationExe"].ToString();
            string cmd_commad1 = Path.Combine(executing_path, filename);
            if (!File.Exists(cmd_commad1))
            {
                errMessge = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV233").ToString();
                Logger4Net.Write(LogLevel.Error, errMessge);
                return errMessge;
            }
            string cmd_commad2 = Path.Combine(executing_path, "pdftotext.exe");
            if (!File.Exists(cmd_commad2))
            {
                errMessge = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV233").ToString();
                Logger4Net.Write(LogLevel.Error, errMessge);
                return errMessge;
            }
            string compareTypeText_Appearance = ConfigSharedData.Instance.ConfigSettings["ComparePDFApperanceString"].ToString();
            string compareTypeText = ConfigSharedData.Instance.ConfigSettings["ComparePDFTextString"].ToString();
            errMessge = string.Empty;
            bool bval1 = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseComparePDFForAppearanceComparison"].ToString(), out bval1);
            bool bval2 = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseComparePDFCMDForPDFComparison"].ToString(), out bval2);
            // The first branch leaves both PDF files on disk; only the other two branches delete
            // them in their finally blocks.
            if (bval2)
            {
                string PdfExePath = Path.Combine(ConfigurationHelper.ExecutingDirectory, "comparepdfcmd");
                string PdfCmpPath = Path.Combine(PdfExePath, "comparepdfcmd.exe");
                string diffPdfOpacity = ConfigSharedData.Instance.ConfigSettings["DiffPdfOpacity"].ToString();
                double opacity = Convert.ToDouble(diffPdfOpacity);
                string diffPdfDPI = ConfigSharedData.Instance.ConfigSettings["DiffPdfDPI"].ToString();
                double dpi = Convert.ToDouble(diffPdfDPI);
                string diffPdfApperanceString = ConfigSharedData.Instance.ConfigSettings["DiffPDFApperanceString"].ToString();
                string diffPdfTextString = ConfigSharedData.Instance.ConfigSettings["DiffPDFTextString"].ToString();
                string FlagSwitch = compareType == EPDFCompare.Appearance.ToString() ? diffPdfApperanceString : diffPdfTextString;
                string diffPdfColor = ConfigSharedData.Instance.ConfigSettings["DiffPdfColor"].ToString();
                string compareViewports = ConfigSharedData.Instance.ConfigSettings["ComparePdfCMDviewport"].ToString();
                string argument = string.Format("{0} \"{1}\" \"{2}\"", "-c " + FlagSwitch + "  -opacity  " + opacity + " -viewport " + compareViewports
                    + " -dpi " + dpi + " -viewport " + compareViewports + " -color " + diffPdfColor + "",
                    PDF_Source1_Content, PDF_Source2_Content);
                try
                {
                    errMessge = ComparePdfCommand(PdfCmpPath, argument);
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
            else if (compareType == compareTypeText_Appearance && bval1)
            {
                // RemoveStringfrompdf runs on both files before the executable sees them, so the
                // comparison works on the files as that call leaves them.
                TreeModelData.Instance.RemoveStringfrompdf(PDF_Source1_Content);
                TreeModelData.Instance.RemoveStringfrompdf(PDF_Source2_Content);
                string argument = string.Format("{0} \"{1}\" \"{2}\"", compareType, PDF_Source1_Content, PDF_Source2_Content);
                try
                {
                    try
                    {
                        errMessge = ComparePdfCommand(cmd_commad1, argument);
                        Logger4Net.Write(LogLevel.Error, "Compare PDF result:" + errMessge);
                    }
                    catch (Exception exception)
                    {
                        Logger4Net.WriteException(exception);
                    }
                }
                finally
                {
                    File.Delete(PDF_Source1_Content);
                    File.Delete(PDF_Source2_Content);
                }
            }
            else
            {
                string commadString1 = string.Format("{0} -", PDF_Source1_Content);
                string commadString2 = string.Format("{0} -", PDF_Source2_Content);
                try
                {
                    try
                    {
                        Pdf_Source1_Path = PDFDateParser.ReadTextFromPdf(PDF_Source1_Content);
                        Pdf_Source1_Path = PDFDateParser.ParsePDFDocumentData(Pdf_Source1_Path);
                        Pdf_Source2_Path = PDFDateParser.ReadTextFromPdf(PDF_Source2_Content);
                        Pdf_Source2_Path = PDFDateParser.ParsePDFDocumentData(Pdf_Source2_Path);
                        if (string.Compare(Pdf_Source1_Path.ToLower().Trim(), Pdf_Source2_Path.ToLower().Trim()) == 0)
                        {
                            errMessge = string.Empty;
                        }
                        else
                        {
                            errMessge = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV227").ToString();
                        }
                        Logger4Net.Write(LogLevel.Error, "Compare PDF result:" + errMessge);
                    }
                    catch (Exception exception)
                    {
                        Logger4Net.WriteException(exception);
                    }
                }
                finally
                {
                    File.Delete(PDF_Source1_Content);
                    File.Delete(PDF_Source2_Content);
                }
            }
            return errMessge;
        }

        /// <summary>
        /// Always compares with comparepdfcmd.exe. A compareType of "TEXT", ignoring case and outer
        /// spaces, selects the text switch; anything else selects the appearance switch.
        /// Coordinates are appended when given, and a non-empty viewport replaces the configured
        /// one. Returns the tool's output as is, and both PDF files are deleted afterwards.
        /// </summary>
        public string ComparePdfData(byte[] benchmarkData, byte[] target, string compareType, string coordinates, string viewport)
        {
            string errMessge = string.Empty;
            string Pdf_Source1_Path = string.Empty;
            string Pdf_Source2_Path = string.Empty;
            if (CheckForHtmlData(benchmarkData))
            {
                errMessge = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString();
                Logger4Net.Write(LogLevel.Error, errMessge);
                return errMessge;
            }
            else if (CheckForHtmlData(target))
            {
                errMessge = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV230").ToString();
                Logger4Net.Write(LogLevel.Error, errMessge);
                return errMessge;
            }
            string PDF_Source1_Content = CreatePdfFile(benchmarkData);
            string PDF_Source2_Content = CreatePdfFile(target);
            if (string.IsNullOrEmpty(PDF_Source1_Content))
            {
                errMessge = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV223").ToString();
                Logger4Net.Write(LogLevel.Error, errMessge);
                return errMessge;
            }
            if (string.IsNullOrEmpty(PDF_Source2_Content))
            {
                errMessge = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV224").ToString();
                Logger4Net.Write(LogLevel.Error, errMessge);
                return errMessge;
            }
            string PdfExePath = Path.Combine(ConfigurationHelper.ExecutingDirectory, "comparepdfcmd");
            string PdfCmpPath = Path.Combine(PdfExePath, "comparepdfcmd.exe");
            // Unlike the older variant, only comparepdfcmd.exe has to exist here.
            if (!File.Exists(PdfCmpPath))
            {
                errMessge = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV233").ToString();
                Logger4Net.Write(LogLevel.Error, errMessge);
                return errMessge;
            }
            string compareTypeText_Appearance = ConfigSharedData.Instance.ConfigSettings["ComparePDFApperanceString"].ToString();
            string compareTypeText = ConfigSharedData.Instance.ConfigSettings["ComparePDFTextString"].ToString();
            errMessge = string.Empty;
            TreeModelData.Instance.RemoveStringfrompdf(PDF_Source1_Content);
            TreeModelData.Instance.RemoveStringfrompdf(PDF_Source2_Content);
            string argument = string.Empty;
            string diffPdfApperanceString = ConfigSharedData.Instance.ConfigSettings["DiffPDFApperanceString"].ToString();
            string diffPdfTextString = ConfigSharedData.Instance.ConfigSettings["DiffPDFTextString"].ToString();
            string diffPdfOpacity = ConfigSharedData.Instance.ConfigSettings["DiffPdfOpacity"].ToString();
            double opacity = Convert.ToDouble(diffPdfOpacity);
            string diffPdfDPI = ConfigSharedData.Instance.ConfigSettings["DiffPdfDPI"].ToString();
            double dpi = Convert.ToDouble(diffPdfDPI);
            string diffPdfColor = ConfigSharedData.Instance.ConfigSettings["DiffPdfColor"].ToString();
            string compareViewports = ConfigSharedData.Instance.ConfigSettings["ComparePdfCMDviewport"].ToString();
            // Example with text switch S, opacity 0.5, color C, dpi 96, coordinates K and no
            // viewport: "-c S  -opacity  0.5 -color C -dpi 96 "a.pdf" "b.pdf"  -coordinates K
            // -viewport V", where V is the ComparePdfCMDviewport setting.
            if (compareType.ToUpper().Trim() == "TEXT")
            {
                argument = string.Format("{0} \"{1}\" \"{2}\" ", "-c " + diffPdfTextString + "  -opacity  " + opacity + " -color " + diffPdfColor
                    + " -dpi " + dpi + "",
                    PDF_Source1_Content, PDF_Source2_Content);
            }
            else
            {
                argument = string.Format("{0} \"{1}\" \"{2}\" ", "-c " + diffPdfApperanceString + "  -opacity  " + opacity + " -color " + diffPdfColor
                    + " -dpi " + dpi + "",
                    PDF_Source1_Content, PDF_Source2_Content);
            }
            if (!string.IsNullOrEmpty(coordinates))
            {
                argument = argument + " -coordinates " + coordinates;
            }
            if (!string.IsNullOrEmpty(viewport))
            {
                argument = argument + " -viewport " + viewport;
            }
            else
            {
                argument = argument + " -viewport " + compareViewports;
            }
            try
            {
                try
                {
                    // The full argument is logged at Debug before the run, and the result is
                    // logged at Error level whatever it is.
                    Logger4Net.Write(LogLevel.Debug, argument);
                    errMessge = ComparePdfCommand(PdfCmpPath, argument);
                    Logger4Net.Write(LogLevel.Error, "Compare PDF result:" + errMessge);
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
            finally
            {
                File.Delete(PDF_Source1_Content);
                File.Delete(PDF_Source2_Content);
            }
            return errMessge;
        }

        /// <summary>
        /// Starts the executable with its path in quotes, so paths with spaces work, and returns
        /// what RunCommands.GetCommandOutputSimple gives back. If starting or reading throws, the
        /// result is the 0xBIV227 message, the same text the text comparisons return for differing
        /// content.
        /// </summary>
        private string ComparePdfCommand(string comamnd, string argument)
        {
            string CommandOutput = string.Empty;
            try
            {
                ProcessStartInfo info = new ProcessStartInfo("\"" + comamnd + "\"", argument);
                CommandOutput = RunCommands.GetCommandOutputSimple(info, true);
            }
            catch (Exception ex)
            {
                CommandOutput = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV227").ToString();
                Logger4Net.WriteException(ex);
            }
            return CommandOutput;
        }

        /// <summary>
        /// Launches the same way as ComparePdfCommand, but a failure yields an empty string instead
        /// of a message.
        /// </summary>
        private string CompareTextCommand(string comamnd, string argument)
        {
            string CommandOutput = string.Empty;
            try
            {
                ProcessStartInfo info = new ProcessStartInfo("\"" + comamnd + "\"", argument);
                CommandOutput = RunCommands.GetCommandOutputSimple(info, true);
            }
            catch (Exception ex)
            {
                CommandOutput = string.Empty;
                Logger4Net.WriteException(ex);
            }
            return CommandOutput;
        }

        /// <summary>
        /// Same as CreateExcelFile with a fixed .pdf extension: a new GUID-named file under the
        /// Report folder, the full path on success, an empty string when writing fails.
        /// </summary>
        public string CreatePdfFile(byte[] data)
        {
            string reportFilePath = Path.Combine(ConfigurationHelper.AppDirectory, "Report");
            string reportSourcePath = Path.Combine(reportFilePath, Guid.NewGuid().ToString() + ".pdf");
            if (!File.Exists(reportSourcePath))
            {
                if (!Directory.Exists(reportFilePath))
                {
                    Directory.CreateDirectory(reportFilePath);
                }
                try
                {
                    using (FileStream stream = new FileStream(reportSourcePath, FileMode.Create, FileAccess.Write))
                    {
                        stream.Write(data, 0, data.Length);
                        stream.Close();
                    }
                    return reportSourcePath;
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds CSV text: a header line of column names, then one line per row, with commas
        /// between values and Environment.NewLine after each line. A value containing a comma or a
        /// double quote is wrapped in quotes with inner quotes doubled, e.g. He said "hi", ok
        /// becomes "He said ""hi"", ok". No columns gives an empty string. An exception appends its
        /// message and stack trace to the text built so far.
        /// </summary>
        public string GenerateCSV(DataTable data)
        {
            StringBuilder sb = new StringBuilder("");
            try
            {
                // totalcnt starts at 1 so the comma after a header name is skipped only for the
                // last column.
                int totalcnt = 1, totallen = data.Columns.Count;
                if (totallen > 0)
                {
                    foreach (DataColumn datacolumn in data.Columns)
                    {
                        sb.Append(datacolumn.ColumnName);
                        if (totalcnt < totallen)
                        {
                            sb.Append(",");
                        }
                        totalcnt++;
                    }
                    sb.AppendLine();
                    string str1 = string.Empty;
                    foreach (DataRow row in data.Rows)
                    {
                        for (int i = 0; i < totallen; i++)
                        {
                            str1 = row[i].ToString();
                            if (str1.Contains(",") || str1.Contains("\""))
                                str1 = '"' + str1.Replace("\"", "\"\"") + '"';
                            sb.Append(str1);
                            if (i != totallen - 1)
                            {
                                sb.Append(",");
                            }
                        }
                        sb.AppendLine();
                    }
                }
            }
            catch (Exception ex)
            {
                sb.Append(ex.Message + Environment.NewLine + ex.StackTrace);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Turns a source name into a work-schema column name. Special characters become
        /// underscores, a name equal to an entry of Keywords_collection gets "_" plus
        /// columnNameDuplicateCount, then TrimColumnName adds "C_" and cuts to 23 characters.
        /// Example: "Total Sales (USD)" becomes "Total_Sales_USD_" and then "C_Total_Sales_USD";
        /// keyword "SELECT" with count 2 becomes "C_SELECT_2". The keyword test is exact and
        /// case-sensitive and runs before the prefix is added.
        /// </summary>
        internal string GetUpdatedColumn(string ColumnName, int columnNameDuplicateCount)
        {
            ColumnName = RemoveSpecialCharactersInColumnName(ColumnName);
            string[] restrictedNames = TreeModelData.Instance.Keywords_collection.Select(r => r.Keyword_Value.ToString().Trim()).ToArray();
            if (restrictedNames.Contains(ColumnName))
            {
                ColumnName = ColumnName + "_" + columnNameDuplicateCount;
            }
            ColumnName = TrimColumnName(ColumnName);
            return ColumnName;
        }

        /// <summary>
        /// Double quotes are removed outright before the loop, so the quote entry in the list never
        /// matches; every other listed character becomes an underscore.
        /// </summary>
        public string RemoveSpecialCharactersInColumnName(string dataString)
        {
            //Replacing double quotes with empty in source value.
            dataString = dataString.Replace("\"", "");
            string[] splChars = new string[] {
            "!", "~", "@", "`", "#", "$", "%", "^", "&","*", "(", ")", ":", ";", "|", "'", "<", ">", ".",
            "/","?", "-","+", "=", " ","\"", "{", "}", "[", "]",","};
            for (int i = 0; i < splChars.Length; i++)
            {
                dataString = dataString.Replace(splChars[i], "_");
            }
            // \p{Z} catches Unicode separators the list lacks, such as the non-breaking space.
            // Runs of underscores then collapse to one, e.g. "a - b" becomes "a___b" and then
            // "a_b".
            dataString = System.Text.RegularExpressions.Regex.Replace(dataString, @"\p{Z}", "_");
            dataString = System.Text.RegularExpressions.Regex.Replace(dataString, "_+", "_");
            return dataString;
        }

        /// <summary>
        /// Strips outer underscores, adds "C_" and cuts to 23 characters, trimming any underscore
        /// left at the cut. Example: "Customer_Account_Number_Value" becomes
        /// "C_Customer_Account_Numb". CreateMainTable's fallback lookup relies on the same
        /// 23-character length.
        /// </summary>
        private string TrimColumnName(string ColumnName)
        {
            ColumnName = ColumnName.Trim(new char[] { '_' });
            ColumnName = "C_" + ColumnName;
            if (ColumnName.Length > 23)
            {
                ColumnName = ColumnName.Substring(0, 23).Trim(new char[] { '_' });
            }
            return ColumnName;
        }

        /// <summary>
        /// Builds a report export URL. The base is the part of Url before '?', or of Additional_url
        /// when both IsSeleniumConnection and UseCustomCredentials are set. The report path goes
        /// into Path with trailing slashes trimmed and escaped. PDF, DATA (csv), EXCEL2003 and
        /// EXCEL2007 add an Extract action; other formats add none. Example: base B, path
        /// "/shared/Sales/" and PDF give
        /// "B?Go&amp;Path=%2Fshared%2FSales&amp;Action=Extract&amp;format=Pdf".
        /// </summary>
        public string GetUrl(BIModel bIModel, string reportpath, string format)
        {
            string url = string.Empty;
            if (!bIModel.IsSeleniumConnection
                || !bIModel.UseCustomCredentials)
            {
                url = bIModel.Url.Split(new char[] { '?' }).FirstOrDefault();
            }
            else
            {
                url = bIModel.Additional_url.Split(new char[] { '?' }).FirstOrDefault();
            }
            if (format.ToUpper() == "PDF")
            {
                url = url + "?Go&Path=" + Uri.EscapeDataString(reportpath.Trim().TrimEnd(new char[] { '/' })) + "&Action=Extract&format=Pdf";
            }
            else if (format.ToUpper() == "DATA")
            {
                url = url + "?Go&Path=" + Uri.EscapeDataString(reportpath.Trim().TrimEnd(new char[] { '/' })) + "&Action=Extract&format=csv";
            }
            else if (format.ToUpper() == "EXCEL2003")
            {
                url = url + "?Go&Path=" + Uri.EscapeDataString(reportpath.Trim().TrimEnd(new char[] { '/' })) + "&Action=Extract&format=excel2003";
            }
            else if (format.ToUpper() == "EXCEL2007")
            {
                url = url + "?Go&Path=" + Uri.EscapeDataString(reportpath.Trim().TrimEnd(new char[] { '/' })) + "&Action=Extract&format=excel2007";
            }
            else
            {
                url = url + "?Go&Path=" + Uri.EscapeDataString(reportpath.Trim().TrimEnd(new char[] { '/' }));
            }
            // For the OBIEE model version, the escaped user name and password are appended.
            // IsImpersonate wins over IsActAs, adding Impersonate or RUNAS with the matching user
            // name.
            if (bIModel.ModelVersion == BIModelVersion.OBIEE)
            {
                if (bIModel.IsImpersonate)
                {
                    url = url + "&NQUser=" + Uri.EscapeDataString(bIModel.UserName.Trim()) + "&NQPassword=" + Uri.EscapeDataString(bIModel.Password.Trim()) +
                        "&Impersonate=" + Uri.EscapeDataString(bIModel.ImpersonateUserName.Trim());
                }
                else if (bIModel.IsActAs)
                {
                    url = url + "&NQUser=" + Uri.EscapeDataString(bIModel.UserName.Trim()) + "&NQPassword=" + Uri.EscapeDataString(bIModel.Password.Trim()) +
                        "&RUNAS=" + Uri.EscapeDataString(bIModel.ActAsUserName.Trim());
                }
                else
                {
                    url = url + "&NQUser=" + Uri.EscapeDataString(bIModel.UserName.Trim()) + "&NQPassword=" + Uri.EscapeDataString(bIModel.Password.Trim());
                }
            }
            return url;
        }

        /// <summary>
        /// The base is the text before the first "BOE" or "InfoViewApp" in the chosen URL, matched
        /// case-sensitively. The document form is decided from the primary Url even when
        /// Additional_url supplied the base. The output flag is P for PDF, empty for DATA and E
        /// otherwise, followed by the escaped document id and the session token as stored.
        /// </summary>
        public string GetSAPUrl(BIModel bIModel, string sap_uid, string format)
        {
            string url = string.Empty;
            if (!bIModel.IsSeleniumConnection
                || !bIModel.UseCustomCredentials)
            {
                url = bIModel.Url.Split(new string[] { "BOE", "InfoViewApp" }, StringSplitOptions.RemoveEmptyEntries)
                    .FirstOrDefault();
            }
            else
            {
                url = bIModel.Additional_url.Split(new string[] { "BOE", "InfoViewApp" }, StringSplitOptions.RemoveEmptyEntries)
                    .FirstOrDefault();
            }
            // INFOVIEWAPP is tested before BOE, both ignoring case, and only the BOE form adds the
            // "BOE/" segment. Example: Url "R/BOE/BI" with PDF gives
            // "R/BOE/OpenDocument/opendoc/openDocument.jsp?sIDType=CUID&iDocID=...&sOutputFormat=P&sRefresh=Y&token=T".
            // When Url contains neither, only the base is returned.
            if (bIModel.Url.ToUpper().Contains("INFOVIEWAPP"))
            {
                if (format.ToUpper() == "PDF")
                {
                    url = url + "OpenDocument/opendoc/openDocument.jsp?sIDType=CUID&iDocID=" + Uri.EscapeDataString(sap_uid.Trim()) +
                        "&sOutputFormat=P&sRefresh=Y&token=" + bIModel.SessionId;
                }
                else if (format.ToUpper() == "DATA")
                {
                    url = url + "OpenDocument/opendoc/openDocument.jsp?sIDType=CUID&iDocID=" + Uri.EscapeDataString(sap_uid.Trim()) +
                        "&sOutputFormat=&sRefresh=Y&token=" + bIModel.SessionId;
                }
                else
                {
                    url = url + "OpenDocument/opendoc/openDocument.jsp?sIDType=CUID&iDocID=" + Uri.EscapeDataString(sap_uid.Trim()) +
                        "&sOutputFormat=E&sRefresh=Y&token=" + bIModel.SessionId;
                }
            }
            else if (bIModel.Url.ToUpper().Contains("BOE"))
            {
                if (format.ToUpper() == "PDF")
                {
                    url = url + "BOE/OpenDocument/opendoc/openDocument.jsp?sIDType=CUID&iDocID=" + Uri.EscapeDataString(sap_uid.Trim()) +
                        "&sOutputFormat=P&sRefresh=Y&token=" + bIModel.SessionId;
                }
                else if (format.ToUpper() == "DATA")
                {
                    url = url + "BOE/OpenDocument/opendoc/openDocument.jsp?sIDType=CUID&iDocID=" + Uri.EscapeDataString(sap_uid.Trim()) +
                        "&sOutputFormat=&sRefresh=Y&token=" + bIModel.SessionId;
                }
                else
                {
                    url = url + "BOE/OpenDocument/opendoc/openDocument.jsp?sIDType=CUID&iDocID=" + Uri.EscapeDataString(sap_uid.Trim()) +
                        "&sOutputFormat=E&sRefresh=Y&token=" + bIModel.SessionId;
                }
            }
            return url;
        }

        /// <summary>
        /// Builds a published-report URL from the scheme, host and port of Url or Additional_url,
        /// the report path, the escaped credentials and an output-format flag. For OBIEE software
        /// the path keeps all its segments; otherwise its first segment is dropped.
        /// </summary>
        public string GetPublishedReportUrl(BIModel bIModel, string reportpath, string format)
        {
            ConfigurationHelper.SetCultureSettings();
            // The primary Url is parsed before the choice below, so an invalid Url throws even
            // when Additional_url would be used.
            Uri uri = new Uri(bIModel.Url);
            if (!bIModel.IsSeleniumConnection
                || !bIModel.UseCustomCredentials)
            {
                uri = new Uri(bIModel.Url);
            }
            else
            {
                uri = new Uri(bIModel.Additional_url);
            }
            string url = string.Empty;

            string path = string.Empty;
            if (bIModel.BI_Type.softwareType == BISoftware.OBIEE)
            {
                path = reportpath.Trim().TrimStart(new char[] { '/' });
            }
            else
            {
                string validReportPath = reportpath.Trim().TrimStart(new char[] { '/' });
                // Drops the first segment. Example: "/Sales/Reports/R1.xdo" becomes
                // "Reports/R1.xdo", giving authority +
                // "/xmlpserver/Reports/R1.xdo?_xpf=&_xpt=1&_xdo=Reports%2FR1.xdo" before the
                // credentials. A path with no second segment makes IndexOf return -1, so Substring
                // throws, and nothing here catches it.
                string v_path = validReportPath.Substring(reportpath.Trim().TrimStart(new char[] { '/' }).IndexOf('/'));
                path = v_path.TrimEnd(new char[] { '/' });
            }
            if (!string.IsNullOrEmpty(path))
            {
                if (path.StartsWith("/"))
                {
                    path = path.Trim(new char[] { '/' });
                }
            }

            // Version5 servers get _xpf=2 and _xmode=2, and xls for EXCEL2003; other versions get
            // an empty _xpf and excel. Formats not listed below fall back to html.
            if (bIModel.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
            {
                url = uri.GetLeftPart(System.UriPartial.Authority) +
                    "/xmlpserver/" + path.TrimStart(new char[] { '/' }) + "?_xpf=2&_xpt=1&_xmode=2&_xdo=" + Uri.EscapeDataString(path);
            }
            else
            {
                url = uri.GetLeftPart(System.UriPartial.Authority) +
                    "/xmlpserver/" + path.TrimStart(new char[] { '/' }) + "?_xpf=&_xpt=1&_xdo=" + Uri.EscapeDataString(path);
            }
            url = url + "&id=" + Uri.EscapeDataString(bIModel.UserName.Trim()) + "&passwd=" + Uri.EscapeDataString(bIModel.Password.Trim());
            if (format.ToUpper() == "PDF")
            {
                url += "&_xf=pdf";
            }
            else if (format.ToUpper() == "DATA")
            {
                url += "&_xf=csv";
            }
            else if (format.ToUpper() == "EXCEL2003")
            {
                if (bIModel.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
                {
                    url += "&_xf=xls";
                }
                else
                {
                    url += "&_xf=excel";
                }
            }
            else if (format.ToUpper() == "EXCEL2007")
            {
                url += "&_xf=xlsx";
            }
            else
            {
                url += "&_xf=html";
            }
            return url;
        }

        /// <summary>
        /// Builds an export URL for the source or target view of a report. With
        /// UseRestAPIForTableauPDF true it returns the REST form: the part of SAP_Rest_Url before
        /// "auth", then sites/{site}/views/{view}/data or /pdf and the stored parameters. Otherwise
        /// the URL gets views/{workbook}{.csv|.pdf}, prefixed by "t/{namespace}/" when a namespace
        /// other than DEFAULT is set, then embed, refresh and the parameters. Exceptions are logged
        /// and the URL built so far is returned.
        /// </summary>
        public string GetTableauUrl(BIModel bIModel, DataCompareModel report, string report_type, string format)
        {
            string url = string.Empty;
            try
            {
                bool bval = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseRestAPIForTableauPDF"].ToString(), out bval);
                // On work version tableau rest api url also used
                if (bval)
                {
                    url = bIModel.SAP_Rest_Url.Split(new string[] { "auth" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                    string restFormat = format.ToUpper().Trim().ToUpper() == "DATA" ? "data" : "pdf";
                    // A report_type other than SOURCE_REPORT and TARGET_REPORT returns only the
                    // REST base, with no view path or parameters.
                    if (report_type.ToUpper() == "SOURCE_REPORT")
                    {
                        url = url + "sites/" + report.Source_SiteId + "/views/" + report.Source_View_id;
                        url = url + "/" + restFormat;
                        url = url + "?" + report.Source_Parameters;
                    }
                    else if (report_type.ToUpper() == "TARGET_REPORT")
                    {
                        url = url + "sites/" + report.Target_SiteId + "/views/" + report.Target_View_id;
                        url = url + "/" + restFormat;
                        url = url + "?" + report.Target_Parameters;
                    }
                    return url;
                }
                if (!bIModel.IsSeleniumConnection
                || !bIModel.UseCustomCredentials)
                {
                    // The whole URL is lower-cased and cut before "#/signin", and the
                    // trailing-slash step below makes sure it ends with exactly one "/".
                    url = bIModel.Url.ToLower().Split(new string[] { "#/signin" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                }
                else
                {
                    url = bIModel.Additional_url.ToLower().Split(new string[] { "#/signin" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                }

                url = url.TrimEnd(new char[] { '/', '\\' }) + "/";
                string format1 = format.ToUpper().Trim().ToUpper() == "DATA" ? ".csv" : ".pdf";
                string Report_View_id = string.Empty;
                string tableau_content_url = string.Empty;
                string Report_Workbook_id = string.Empty;
                string Parameters = string.Empty;
                // The refresh flag starts from the source report's setting; the target branch
                // replaces it with the target report's own setting.
                string data_refresh = report.RefreshSourceReportData ? "yes" : "no";
                if (report_type.ToUpper() == "SOURCE_REPORT")
                {
                    Report_View_id = report.Source_View_id;
                    tableau_content_url = report.Source_tableau_content_url;
                    Report_Workbook_id = report.Source_Workbook_id;
                    Parameters = report.Source_Parameters;
                    data_refresh = report.RefreshSourceReportData ? "yes" : "no";
                }
                else if (report_type.ToUpper() == "TARGET_REPORT")
                {
                    Report_View_id = report.Target_View_id;
                    tableau_content_url = report.Target_tableau_content_url;
                    Report_Workbook_id = report.Target_Workbook_id;
                    Parameters = report.Target_Parameters;
                    data_refresh = report.RefreshTargetReportData ? "yes" : "no";
                }
                if (report.Model_type == BIModelType.Tableau9
                    || report.Model_type == BIModelType.Tableau10
                    || report.Model_type == BIModelType.Tableau2018)
                {
                    if (!string.IsNullOrEmpty(tableau_content_url))
                    {
                        string workbookName = string.Empty;
                        // The content URL is cut at "//", keeping the second piece when there is
                        // one, and "sheets/" and trailing slashes are removed. Example:
                        // "Sales/sheets/Overview" becomes "Sales/Overview", giving base +
                        // "views/Sales/Overview.pdf" for a PDF request.
                        var val = tableau_content_url.Split(new string[] { "//" }, StringSplitOptions.RemoveEmptyEntries);
                        if (val.Length > 1)
                        {
                            var sizes = val[1].Replace("sheets/", "").TrimEnd('/');
                            workbookName = sizes.TrimEnd('\\');
                        }
                        else
                        {
                            var sizes = val[0].Replace("sheets/", "").TrimEnd('/');
                            workbookName = sizes.TrimEnd('\\');
                        }
                        if (!string.IsNullOrEmpty(bIModel.Bi_namespace))
                        {
                            // The namespace counts only when Bi_namespace is set and its display
                            // name is not DEFAULT, compared ignoring case.
                            string nameSpace = bIModel.Bi_namespace_display;
                            if (nameSpace.ToUpper().Trim() == "DEFAULT")
                            {
                                nameSpace = string.Empty;
                            }
                            if (!string.IsNullOrEmpty(nameSpace))
                            {
                                url = url + "t/" + bIModel.Bi_namespace_display + "/views/" + workbookName + format1;
                            }
                            else
                            {
                                url = url + "views/" + workbookName + format1;
                            }
                        }
                        else
                        {
                            url = url + "views/" + workbookName + format1;
                        }
                    }
                }
                else if (report.Model_type == BIModelType.TableauServer_TabAuto_DataAPI)
                {
                    // This model type builds the path exactly as the branch above does.
                    if (!string.IsNullOrEmpty(tableau_content_url))
                    {
                        string workbookId = string.Empty;
                        var val = tableau_content_url.Split(new string[] { "//" }, StringSplitOptions.RemoveEmptyEntries);
                        if (val.Length > 1)
                        {
                            var sizes = val[1].Replace("sheets/", "").TrimEnd('/');
                            workbookId = sizes.TrimEnd('\\');
                        }
                        else
                        {
                            var sizes = val[0].Replace("sheets/", "").TrimEnd('/');
                            workbookId = sizes.TrimEnd('\\');
                        }
                        if (!string.IsNullOrEmpty(bIModel.Bi_namespace))
                        {
                            string nameSpace = bIModel.Bi_namespace_display;
                            if (nameSpace.ToUpper().Trim() == "DEFAULT")
                            {
                                nameSpace = string.Empty;
                            }
                            if (!string.IsNullOrEmpty(nameSpace))
                            {
                                url = url + "t/" + bIModel.Bi_namespace_display + "/views/" + workbookId + format1;
                            }
                            else
                            {
                                url = url + "views/" + workbookId + format1;
                            }
                        }
                        else
                        {
                            url = url + "views/" + workbookId + format1;
                        }
                    }
                }
                // For model types not listed above, or an empty content URL, no view path is added
                // and only the query part follows the base. Example:
                // "…/views/Sales/Overview.pdf?:embed=y&:refresh=yes&P" for parameters P.
                url = string.Format("{0}?:embed=y&:refresh={1}&{2}", url, data_refresh, Parameters);
                return url;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                return url;
            }
        }

        /// <summary>
        /// Builds an export URL for a report. The base is the chosen URL up to "mstrWeb" or
        /// "Main.aspx". The MicroStrategyApiForExport setting selects a task-style URL or a
        /// web-page event URL. An unknown setting makes Enum.Parse throw; that is logged and the
        /// bare base is returned.
        /// </summary>
        public string GetMicroStrategyUrl(BIModel userData, string report_cud, string parameters, string format, int MicroExportPDF_Type)
        {
            string url = string.Empty;
            try
            {
                if (!userData.IsSeleniumConnection
                || !userData.UseCustomCredentials)
                {
                    url = userData.Url.Split(new string[] { "mstrWeb", "Main.aspx" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                }
                else
                {
                    url = userData.Additional_url.Split(new string[] { "mstrWeb", "Main.aspx" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                }
                string msStrategyApi = ConfigSharedData.Instance.ConfigSettings["MicroStrategyApiForExport"].ToString();
                MicroApi microApi = (MicroApi)Enum.Parse(typeof(MicroApi), msStrategyApi);
                // Task-style form: a configured JSP or ASP suffix picked by whether Url contains
                // "mstrweb", ignoring case, then row and column limits from configuration (0 when
                // unparsable), the session, the report id, an executionMode per format and, when
                // given, the URL-encoded prompt answers. Other formats add no executionMode.
                if (microApi.ToString() == MicroApi.MicroStrategyRestApi.ToString())
                {
                    if (userData.Url.ToLower().Contains("mstrweb"))
                    {
                        string v_mstrWebJava = ConfigSharedData.Instance.ConfigSettings["MicrostrategyJSP"].ToString();
                        url += v_mstrWebJava;
                    }
                    else
                    {
                        string v_mstrWebAsp = ConfigSharedData.Instance.ConfigSettings["MicrostrategyASP"].ToString();
                        url += v_mstrWebAsp;
                    }
                    int maxRows = 0;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["MicroMaxRowsCount"].ToString(), out maxRows);
                    int maxColumns = 0;
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["MicroMaxColumnCount"].ToString(), out maxColumns);
                    // Example with limits 1000 and 50:
                    // "?taskId=exportReport&expandPageBy=true&maxRows=1000&maxCols=50&taskEnv=xml&taskContentType=xml".
                    url = url + "?taskId=exportReport&expandPageBy=true" + "&maxRows=" + maxRows + "&maxCols=" + maxColumns + "&taskEnv=xml&taskContentType=xml";
                    url = url + "&sessionState=" + userData.SessionId;
                    url = url + "&reportID=" + report_cud;
                    if (format.ToUpper() == "PDF")
                    {
                        url += "&executionMode=2&";
                    }
                    else if (format.ToUpper() == "DATA")
                    {
                        url += "&executionMode=4";
                    }
                    else if (format.ToUpper() == "EXCEL2003")
                    {
                        url += "&executionMode=3&excelVersion=2&";
                    }
                    else if (format.ToUpper() == "EXCEL2007")
                    {
                        url += "&executionMode=3&excelVersion=4&";
                    }
                    if (parameters != null && !string.IsNullOrEmpty(parameters.ToString()))
                    {
                        url = url + "&promptsAnswerXML=" + HttpUtility.UrlEncode(parameters);
                    }
                }
                else
                {
                    // Web-page form: server, HTML-encoded project, port and report id, then two
                    // event blocks chosen by format. PDF has its own pair. DATA, EXCEL2003 and
                    // EXCEL2007 share the second block, and their first blocks differ only in
                    // defaultRunMode: csv for DATA, the Excel grid mode for both Excel formats.
                    // Other formats add neither block.
                    if (userData.Url.ToLower().Contains("mstrweb"))
                    {
                        url = url + "mstrWeb";
                        url += "?server=" + userData.Bi_namespace + "&project=" + WebUtility.HtmlEncode(userData.Project_Id) + "&port=" + userData.Port.ToString()
                        + "&reportID=" + report_cud;
                        if (format.ToUpper() == "PDF")
                        {
                            url += "&evt=4001&src=mstrWeb.4001&executionMode=3&rwExportMode=1&group=export&fastExport=true&showOptionsPage=false&";
                        }
                        else if (format.ToUpper() == "DATA")
                        {
                            url += "&evt=4001&src=mstrWeb.4001&evt=3067&src=mstrWeb.3067&executionMode=4&defaultRunMode=csv&group=export&fastExport=true&showOptionsPage=false";
                        }
                        else if (format.ToUpper() == "EXCEL2003")
                        {
                            url += "&evt=4001&src=mstrWeb.4001&evt=3067&src=mstrWeb.3067&executionMode=4&defaultRunMode=excelFormattingGridsIServer&group=export&fastExport=true&showOptionsPage=false";
                        }
                        else if (format.ToUpper() == "EXCEL2007")
                        {
                            url += "&evt=4001&src=mstrWeb.4001&evt=3067&src=mstrWeb.3067&executionMode=4&defaultRunMode=excelFormattingGridsIServer&group=export&fastExport=true&showOptionsPage=false";
                        }
                        if (format.ToUpper() == "PDF")
                        {
                            url += "&evt=3014&src=mstrWeb.3014&evtOrder=4001,3014&3014=1&4001=1";
                        }
                        else if (format.ToUpper() == "DATA")
                        {
                            url += "&evt=3012&src=mstrWeb.3012&evtOrder=4001,3067,3012&4001=1&3012=1&3067=1";
                        }
                        else if (format.ToUpper() == "EXCEL2003")
                        {
                            url += "&evt=3012&src=mstrWeb.3012&evtOrder=4001,3067,3012&4001=1&3012=1&3067=1";
                        }
                        else if (format.ToUpper() == "EXCEL2007")
                        {
                            url += "&evt=3012&src=mstrWeb.3012&evtOrder=4001,3067,3012&4001=1&3012=1&3067=1";
                        }
                    }
                    else
                    {
                        // The Main.aspx form mirrors the mstrWeb form with Main.aspx in the event
                        // sources.
                        url = url + "Main.aspx";
                        url += "?server=" + userData.Bi_namespace + "&project=" + WebUtility.HtmlEncode(userData.Project_Id) + "&port=" + userData.Port.ToString()
                        + "&reportID=" + report_cud;
                        if (format.ToUpper() == "PDF")
                        {
                            url += "&evt=4001&src=Main.aspx.4001&executionMode=3&rwExportMode=1&group=export&fastExport=true&showOptionsPage=false&";
                        }
                        else if (format.ToUpper() == "DATA")
                        {
                            url += "&evt=4001&src=Main.aspx.4001&evt=3067&src=Main.aspx.3067&executionMode=4&defaultRunMode=csv&group=export&fastExport=true&showOptionsPage=false";
                        }
                        else if (format.ToUpper() == "EXCEL2003")
                        {
                            url += "&evt=4001&src=Main.aspx.4001&evt=3067&src=Main.aspx.3067&executionMode=4&defaultRunMode=excelFormattingGridsIServer&group=export&fastExport=true&showOptionsPage=false";
                        }
                        else if (format.ToUpper() == "EXCEL2007")
                        {
                            url += "&evt=4001&src=Main.aspx.4001&evt=3067&src=Main.aspx.3067&executionMode=4&defaultRunMode=excelFormattingGridsIServer&group=export&fastExport=true&showOptionsPage=false";
                        }
                        if (format.ToUpper() == "PDF")
                        {
                            url += "&evt=3014&src=Main.aspx.3014&evtOrder=4001,3014&3014=1&4001=1";
                        }
                        else if (format.ToUpper() == "DATA")
                        {
                            url += "&evt=3012&src=Main.aspx.3012&evtOrder=4001,3067,3012&4001=1&3012=1&3067=1";
                        }
                        else if (format.ToUpper() == "EXCEL2003")
                        {
                            url += "&evt=3012&src=Main.aspx.3012&evtOrder=4001,3067,3012&4001=1&3012=1&3067=1";
                        }
                        else if (format.ToUpper() == "EXCEL2007")
                        {
                            url += "&evt=3012&src=Main.aspx.3012&evtOrder=4001,3067,3012&4001=1&3012=1&3067=1";
                        }
                    }
                    // Both web-page forms carry the session as usrSmgr.
                    url = url + "&usrSmgr=" + userData.SessionId;
                    // Every format except DATA gets reportViewMode 1 when MicroExportPDF_Type is
                    // 1, and 2 for any other value.
                    if (format.ToUpper() != "DATA")
                    {
                        try
                        {
                            if (MicroExportPDF_Type == 1)
                            {
                                url += "&reportViewMode=1&";
                            }
                            else
                            {
                                url += "&reportViewMode=2&";
                            }
                        }
                        catch
                        {
                            url += "&reportViewMode=1&";
                        }
                    }
                    // Prompt answers follow a fixed set of export options and are appended as
                    // given, without encoding.
                    if (parameters != null && !string.IsNullOrEmpty(parameters.ToString()))
                    {
                        url = url + "&exportReportTitle=0&exportPageByInfo=0&exportFilterDetails=0&exportExpandPageByFields=1"
                            + "&exportUseSeparateSheets=0&excelEmbedImages=0&exportPlaintextDelimiter=1&exportSection=1&exportMetricValuesAsText=0"
                            + "&exportHeadersAsText=0&exportOverlapGridTitles=3&exportReportOfficeRefresh=0&promptAnswerMode=1&"
                            + "promptsAnswerXML=" + parameters;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            // ReplaceQueryStringParam's result is used only for the log line; the caller receives
            // url as built, including when an exception stopped the build early.
            string fnlUrl = url;
            fnlUrl = HttpWebUtility.ReplaceQueryStringParam(fnlUrl);
            Logger4Net.Write(LogLevel.Error, "Requesting Url : " + fnlUrl);
            return url;
        }
    }
}
