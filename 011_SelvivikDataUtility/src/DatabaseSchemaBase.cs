/*
 * Reads the user tables of the database in DataSource, and each table's columns, into TableSchema
 * and TableColumn objects. It can also drop every stored procedure in that database. The SQL for
 * each step is picked by DataSource.DatabaseType, and only Firebird gets any text; for SqlServer
 * and Oracle the helpers return an empty string and the public methods return before any query.
 * LoadTableSchemaCollection runs the table query, then calls GetTableColumnCollection once per
 * table row. DataSource must be set first; while it is null the methods do nothing or return null.
 */
using Selvivik.Common.Data;
using System.Data;

namespace Selvivik.Data.Utility
{
    public abstract class DatabaseSchemaBase
    {
        private Database _dataSource;
        public Database DataSource
        {
            get { return _dataSource; }
            set { _dataSource = value; }
        }

        private TableSchemaCollection _tableCollection;
        public TableSchemaCollection TableCollection
        {
            get { return _tableCollection; }
            set { _tableCollection = value; }
        }

        /// <summary>
        /// Replaces TableCollection only when a table query actually runs. An early return leaves
        /// TableCollection at its earlier value, which is null on a fresh instance; UpgradeTables
        /// checks for exactly that.
        /// </summary>
        public virtual void LoadTableSchemaCollection()
        {
            if(DataSource == null)
            {
                return;
            }

            var tableScript = GetTableScript();

            if(string.IsNullOrEmpty(tableScript))
            {
                return;
            }

            var tableCollection = new TableSchemaCollection();
            // Each row must carry TABLE_ID and TABLE_NAME, as aliased in
            // FirebirdScripts.GetTablesScript. Values are trimmed at both ends so names compare
            // exactly when tables and columns are later matched by name. int.Parse throws on a
            // non-numeric id.
            var tables = DB.CreateDataSet(DataSource, tableScript, "Result").Tables[0];
            if (tables != null && tables.Rows.Count > 0)
            {
                TableSchema table;
                foreach (DataRow row in tables.Rows)
                {
                    table = new TableSchema
                    {
                        TableId = int.Parse(row["TABLE_ID"].ToString().TrimStart().TrimEnd()),
                        TableName = row["TABLE_NAME"].ToString().TrimStart().TrimEnd()
                    };
                    // One extra column query runs per table, so a database with 40 tables costs 41
                    // queries.
                    table.ColumnCollection = GetTableColumnCollection(DataSource, table.TableName);
                    tableCollection.Add(table);
                }
            }
            // Assigned only after the loop ends, so an exception while parsing a row keeps the
            // previous collection.
            TableCollection = tableCollection;
        }

        /// <summary>
        /// The guard checks DataSource, but the column query runs against the database argument.
        /// Returns an empty list when the query yields no rows, and null only when a guard fails.
        /// </summary>
        public virtual TableColumnCollection GetTableColumnCollection(Database database, string tableName)
        {
            if (DataSource == null)
            {
                return null;
            }

            var columnScript = GetColumnScript(tableName);

            if (string.IsNullOrEmpty(columnScript))
            {
                return null;
            }

            var columnCollection = new TableColumnCollection();
            var columns = DB.CreateDataSet(database, columnScript, "Result").Tables[0];
            if (columns != null && columns.Rows.Count > 0)
            {
                TableColumn column;
                foreach (DataRow row in columns.Rows)
                {
                    column = new TableColumn
                    {
                        ColumnName = row["COLUMN_NAME"].ToString().TrimStart().TrimEnd(),
                        DataType = row["DATATYPE"].ToString().TrimStart().TrimEnd(),
                        ColumnLength = int.Parse(row["COLUMN_LENGTH"].ToString().TrimStart().TrimEnd()),
                        Ordinal = int.Parse(row["ORDINAL"].ToString().TrimStart().TrimEnd())
                    };
                    // RDB$NULL_FLAG is 1 for a NOT NULL column and otherwise null. For example, 1
                    // sets AllowNulls to false, 0 sets it to true, and DBNull keeps the default
                    // true.
                    var allownull = row["ALLOWNULLS"];
                    if(allownull != System.DBNull.Value)
                    {
                        column.AllowNulls = int.Parse(row["ALLOWNULLS"].ToString().TrimStart().TrimEnd()) == 1 ? false : true;
                    }
                    columnCollection.Add(column);
                }
            }
            return columnCollection;
        }

        /// <summary>
        /// Runs the whole drop script as one command, so every procedure goes in a single call.
        /// </summary>
        public virtual void DropAllStoredProcedures()
        {
            if (DataSource == null)
            {
                return;
            }

            var scriptText = GetDropProceduresScript();

            if (string.IsNullOrEmpty(scriptText))
            {
                return;
            }
            DB.ExecuteNonQuery(DataSource, scriptText);
        }

        /// <summary>
        /// Any DatabaseType without Firebird text yields the empty string, which makes the caller
        /// return early.
        /// </summary>
        private string GetDropProceduresScript()
        {
            string text = string.Empty;
            switch (DataSource.DatabaseType)
            {
                case DatabaseType.Firebird:
                    text = FirebirdScripts.GetDropAllProceduresScript();
                    break;
                case DatabaseType.SqlServer:
                    break;
                case DatabaseType.Oracle:
                    break;
            }
            return text;
        }

        private string GetTableScript()
        {
            string fileName = string.Empty;
            switch (DataSource.DatabaseType)
            {
                case DatabaseType.Firebird:
                    fileName = FirebirdScripts.GetTablesScript();
                    break;
                case DatabaseType.SqlServer:
                    break;
                case DatabaseType.Oracle:
                    break;
            }
            return fileName;
        }

        /// <summary>
        /// The table name is passed through to FirebirdScripts, which quotes it into the SQL text.
        /// </summary>
        private string GetColumnScript(string tableName)
        {
            string fileName = string.Empty;
            switch (DataSource.DatabaseType)
            {
                case DatabaseType.Firebird:
                    fileName = FirebirdScripts.GetTableColumnsScript(tableName);
                    break;
                case DatabaseType.SqlServer:
                    break;
                case DatabaseType.Oracle:
                    break;
            }
            return fileName;
        }
    }
}
