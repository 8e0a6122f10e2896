/*
 * Builds the Firebird SQL text that DatabaseSchemaBase runs against the RDB$ system tables. The
 * three scripts list user tables, list the columns of one table, and drop every user stored
 * procedure. The column aliases (TABLE_ID, TABLE_NAME, COLUMN_NAME, DATATYPE, COLUMN_LENGTH,
 * ORDINAL, ALLOWNULLS) are the names the loader reads from each row.
 */
using System.Text;

namespace Selvivik.Data.Utility
{
    public class FirebirdScripts
    {
        public static string GetTablesScript()
        {
            // RDB$SYSTEM_FLAG = 0 keeps only user relations, and a null RDB$VIEW_SOURCE drops
            // views, so only tables are returned, in relation-id order.
            return "SELECT RDB$RELATION_NAME AS TABLE_NAME, RDB$RELATION_ID as TABLE_ID FROM RDB$RELATIONS WHERE RDB$SYSTEM_FLAG = 0 AND RDB$VIEW_SOURCE IS NULL Order by RDB$RELATION_ID;";
        }

        public static string GetTableColumnsScript(string tableName)
        {
            StringBuilder script = new StringBuilder("");
            script.AppendLine("SELECT RF.RDB$FIELD_NAME AS COLUMN_NAME,");
            script.AppendLine("CASE");
            // Maps Firebird internal type names to the SQL keywords used later in ALTER
            // statements; for example, VARYING becomes VARCHAR and LONG becomes INTEGER. Any other
            // name passes through unchanged.
            script.AppendLine("    WHEN T.RDB$TYPE_NAME = 'VARYING' THEN 'VARCHAR'");
            script.AppendLine("    WHEN T.RDB$TYPE_NAME = 'TEXT' THEN 'CHAR'");
            script.AppendLine("    WHEN T.RDB$TYPE_NAME = 'INT64' THEN 'BIGINT'");
            script.AppendLine("    WHEN T.RDB$TYPE_NAME = 'LONG' THEN 'INTEGER'");
            script.AppendLine("ELSE");
            script.AppendLine("    T.RDB$TYPE_NAME");
            script.AppendLine("END AS DATATYPE,");
            script.AppendLine("    F.RDB$FIELD_LENGTH AS COLUMN_LENGTH,");
            script.AppendLine("    RF.RDB$FIELD_POSITION AS ORDINAL,");
            // Returns the raw null flag; DatabaseSchemaBase turns 1 into AllowNulls = false.
            script.AppendLine("    RF.RDB$NULL_FLAG AS ALLOWNULLS,");
            script.AppendLine("    RF.RDB$DEFAULT_SOURCE AS DEFAULTVALUE,");
            script.AppendLine("    CS.RDB$DEFAULT_COLLATE_NAME AS CHARACTERSET,");
            script.AppendLine("    F.RDB$COMPUTED_SOURCE AS COMPUTEDSOURCE,");
            script.AppendLine("    F.RDB$FIELD_SUB_TYPE AS SUBTYPE,");
            script.AppendLine("    F.RDB$FIELD_PRECISION AS FIELDPRECISION");
            script.AppendLine("FROM RDB$RELATION_FIELDS RF");
            script.AppendLine("        LEFT JOIN RDB$FIELDS F ON (F.RDB$FIELD_NAME = RF.RDB$FIELD_SOURCE)");
            script.AppendLine("        LEFT JOIN RDB$TYPES T ON (T.RDB$TYPE = F.RDB$FIELD_TYPE)");
            script.AppendLine("        LEFT JOIN RDB$CHARACTER_SETS CS ON (CS.RDB$CHARACTER_SET_ID = F.RDB$CHARACTER_SET_ID)");
            // Doubles single quotes so the name stays one literal; for example, O'NEIL becomes
            // 'O''NEIL'. A null name becomes ''.
            script.AppendLine(string.Format("WHERE RF.RDB$RELATION_NAME = '{0}' AND", (tableName ?? string.Empty).Replace("'", "''")));
            // RDB$TYPES lists codes for several system fields, so restricting to RDB$FIELD_TYPE
            // leaves one type-name row per column.
            script.AppendLine("      T.RDB$FIELD_NAME = 'RDB$FIELD_TYPE'");
            script.AppendLine("        ORDER BY RF.RDB$FIELD_POSITION;");
            return script.ToString();
        }

        public static string GetDropAllProceduresScript()
        {
            StringBuilder script = new StringBuilder("");
            // An EXECUTE BLOCK loops over procedures whose system flag is null or 0 and issues a
            // dynamic DROP PROCEDURE for each, so one statement removes them all.
            script.AppendLine("EXECUTE BLOCK");
            script.AppendLine("AS");
            script.AppendLine("DECLARE procName varchar(100);");
            script.AppendLine("begin");
            script.AppendLine("    FOR SELECT rdb$Procedure_name FROM rdb$procedures WHERE rdb$system_flag IS NULL OR rdb$system_flag = 0");
            script.AppendLine("        INTO :procName");
            script.AppendLine("            DO");
            script.AppendLine("            begin");
            script.AppendLine("                 EXECUTE STATEMENT 'DROP PROCEDURE ' || procName;");
            script.AppendLine("            end");
            script.AppendLine("end");
            return script.ToString();
        }
    }
}
