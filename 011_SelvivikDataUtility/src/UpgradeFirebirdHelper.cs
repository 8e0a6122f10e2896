/*
 * Brings a target Firebird database's tables toward a source's. Upgrade binds both schemas to
 * their databases and drops all target stored procedures. It then compares table lists and runs
 * each generated per-table ALTER script on the target, and finally reads procedure rows from the
 * source. SchemaAction is the shared marker that the compare sets and TableColumn turns into SQL.
 * The helper is reached through a lazily created single Instance whose schema objects persist
 * between calls.
 */
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Selvivik.Common.Data;
using FirebirdSql.Data.FirebirdClient;

namespace Selvivik.Data.Utility
{
    /// <summary>
    /// Drop marks target-only tables and columns, Create marks source-only tables, Add marks
    /// source-only columns, Alter marks changed ones, and DropAndCreate marks a table with a column
    /// type change. None is the default.
    /// </summary>
    public enum SchemaAction
    {
        None = 0,
        Drop = 1,
        Create = 2,
        Alter = 3,
        Add = 4,
        DropAndCreate = 5
    }

    public class UpgradeFirebirdHelper
    {
        /// <summary>
        /// Created on the first Instance read and reused afterwards.
        /// </summary>
        private static UpgradeFirebirdHelper instance = null;
        public static UpgradeFirebirdHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new UpgradeFirebirdHelper();
                }
                return instance;
            }

        }

        /// <summary>
        /// Reused across Upgrade calls, so collections loaded earlier stay until they are reloaded.
        /// </summary>
        private SourceDatabaseSchema _sourceSchema = new SourceDatabaseSchema();
        public SourceDatabaseSchema SourceSchema
        {
            get { return _sourceSchema; }
            set { _sourceSchema = value; }
        }

        private TargetDatabaseSchema _targetSchema = new TargetDatabaseSchema();
        public TargetDatabaseSchema TargetSchema
        {
            get { return _targetSchema; }
            set { _targetSchema = value; }
        }

        /// <summary>
        /// Opens a Firebird connection for the file, then points the variable at a SqlConnection
        /// and reads ADO.NET schema collections into locals. In the restriction arrays, position
        /// matters; for example, a fourth entry of "TABLE" selects ordinary tables.
        /// </summary>
        public void SampleMethod(string fileName)
        {
            var connString = Helper.GetFbConnectionString(fileName);
            DbConnection dbConnection = new FbConnection(connString);
            dbConnection.Open();
            dbConnection = new SqlConnection("data source=sqlhost.example;initial catalog=SampleCatalog;user id=sa;password=YOUR_PASSWORD;MultipleActiveResultSets=True");
            dbConnection.Open();
            var databaseTables = dbConnection.GetSchema("Tables");
            var stru = dbConnection.GetSchema("Procedures");
            var views = dbConnection.GetSchema("Views");
            var columns = dbConnection.GetSchema("COLUMNS", new string[4] { null, null, null, "TABLE" });
            var dd = dbConnection.GetSchema();
            var dt = dbConnection.GetSchema(DbMetaDataCollectionNames.DataTypes);
            var di = dbConnection.GetSchema(DbMetaDataCollectionNames.DataSourceInformation);
            var rw = dbConnection.GetSchema(DbMetaDataCollectionNames.ReservedWords);
            var tables = dbConnection.GetSchema("Tables", new string[4] { null, null, null, "TABLE" });
            var s_ = dbConnection.GetSchema("Procedures", new string[3] { null, null, "GpehModule" });
            var wer = dbConnection.GetSchema("Tables", new string[4] { null, null, null, "SYSTEM TABLE" });
            var test = dbConnection.GetSchema("Columns", new string[3] { null, null, "T_TEST_CASE" });
            dbConnection.Close();
        }

        /// <summary>
        /// Returns without changes if either argument is null. The casts throw InvalidCastException
        /// for anything that is not a Database, such as the result of Helper.GetFirebirdDatabase.
        /// </summary>
        public void Upgrade( object sourceDb, object targetDb)
        {
            if (sourceDb == null || targetDb == null)
            {
                return;
            }

            SourceSchema.DataSource = (Database)sourceDb;
            TargetSchema.DataSource = (Database)targetDb;


            // Target procedures are dropped before any column changes, so their dependencies on
            // columns do not block drops or type changes.
            TargetSchema.DropAllStoredProcedures();

            UpgradeTables();

            // Reads BLR and source text for every procedure in the source, with no system-flag
            // filter; the values are held only in locals.
            var procedures = DB.CreateDataSet(SourceSchema.DataSource, "SELECT RDB$PROCEDURE_BLR, RDB$PROCEDURE_SOURCE FROM RDB$PROCEDURES;", "Results");
            var procRow = procedures.Tables[0];
            foreach (DataRow procedure in procRow.Rows)
            {
                var bytes = (byte[])procedure[0];
                var scriptText = procedure[1].ToString();
            }
        }

        /// <summary>
        /// A fresh comparison runs on each call. Scripts run one ExecuteNonQuery per table, in
        /// diff-collection order.
        /// </summary>
        private void UpgradeTables()
        {
            SourceSchema.LoadTableSchemaCollection();
            TargetSchema.LoadTableSchemaCollection();
            // TableCollection is still null here when a load returned early on a fresh schema, for
            // example for a non-Firebird source.
            if (SourceSchema.TableCollection == null)
            {
                return;
            }
            if (TargetSchema.TableCollection == null)
            {
                return;
            }

            var compare = new SourceTargetTablesCompare();
            compare.CheckTableDifferences(SourceSchema.TableCollection, TargetSchema.TableCollection);
            compare.GenerateDiffScript();

            foreach(var table in compare.TableDiffCollection)
            {
                if(!string.IsNullOrEmpty(table.TableScript))
                {
                    DB.ExecuteNonQuery(TargetSchema.DataSource, table.TableScript);
                }
            }
        }
        
        
        /// <summary>
        /// Builds the same embedded Firebird entry as Helper.GetFirebirdDatabase, typed as
        /// Database.
        /// </summary>
        private static Database GetDatabase(string databaseFile)
        {
            var connString = GetFbConnectionString(databaseFile);

            var name = "sysdba";
            var dbCol = new DatabaseCollection();
            dbCol.Add(name, connString, DatabaseType.Firebird, 3600, 3600, 1000);
            var dbSource = dbCol[name];

            return dbSource;
        }


        public static string GetFbConnectionString(string path)
        {
            FbConnectionStringBuilder builder = new FbConnectionStringBuilder();
            builder.Database = path;
            builder.UserID = "sysdba";
            builder.Password = "masterkey";
            builder.Charset = "UTF8";
            builder.ServerType = FbServerType.Embedded;
            return builder.ToString();
        }
    }
}
