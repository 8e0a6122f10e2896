using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Collections.Generic;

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
    }
}
