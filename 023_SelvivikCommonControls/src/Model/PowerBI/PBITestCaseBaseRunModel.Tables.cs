using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBITestCaseBaseRunModel : SelvivikViewModelBase
    {
        /// <summary>The work-table name of a column, unique within ColumnsList, as the mapping columns name it.</summary>
        public string GetUpdatedColumn(string ColumnName, List<string> ColumnsList)
        {
            return new MappingColumn().GetUpdatedColumn(ColumnName, ColumnsList);
        }

        /// <summary>
        /// Runs the drop statement in the work schema; a failure (a table not there yet) is
        /// logged and passed over.
        /// </summary>
        private static void DropTable(string srctable_ddl, WorkschemaModel workschema, string tc_id, int tp_id)
        {
            try
            {
                DBManager.AddDatabase(workschema);
                Database db = DBManager.Databases[workschema.Display_name];
                DB.ExecuteNonQuery(db, srctable_ddl);
            }
            catch (Exception)
            {
                Logger4Net.Write(LogLevel.Info, "Error while dropping table " + srctable_ddl);
            }
        }

        /// <summary>
        /// Runs the drop statement in the repository when it is a server database, else in the
        /// run's local SQLite file; a failure is logged and passed over.
        /// </summary>
        private static void DropTable(string srctable_ddl, Repository repository, string tc_id, int tp_id)
        {
            try
            {
                if (repository.DBType == SupportedDBType.Oracle || repository.DBType == SupportedDBType.SqlServer || repository.DBType == SupportedDBType.PostgreSql)
                {
                    DBManager.AddDatabase(repository);
                    Database db = DBManager.Databases[repository.Display_name];
                    DB.ExecuteNonQuery(db, srctable_ddl);
                }
                else
                {
                    string local_db_file = Path.Combine(ConfigurationHelper.AppDirectory, "Database", "SelvivikSQLLite" + tp_id + "_" + tc_id + ".db");
                    using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + local_db_file + ";Version=3;New=False;Compress=True;"))
                    using (SQLiteCommand command = conn.CreateCommand())
                    {
                        conn.Open();
                        command.CommandText = srctable_ddl;
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception)
            {
                Logger4Net.Write(LogLevel.Info, "Error while dropping table " + srctable_ddl);
            }
        }
    }
}
