/*
 * Column-name strings kept as const fields, so assemblies that reference them compile the literal
 * values in and must be rebuilt when one changes.
 */
namespace Selvivik.Entities
{
    public class ColumnNameConstants
    {
        public const string TableName = "TABLE_NAME";
        public const string ViewName = "VIEW_NAME";
        public const string SynonymName = "SYNONYM_NAME";
        public const string IndexName = "INDEX_NAME";
        public const string ConstraintName = "CONSTRAINT_NAME";
        /// <summary>
        /// Owner and schema lookups share this single column name.
        /// </summary>
        public const string OwnerOrSchemaName = "OWNER";
        public const string ColumnName = "COLUMN_NAME";
        public const string DataType = "DATA_TYPE";
        public const string DataLength = "DATA_LENGTH";
        public const string IsColumnNullable = "NULLABLE";
    }
}
