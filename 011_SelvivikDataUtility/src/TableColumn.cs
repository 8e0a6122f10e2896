/*
 * Holds one column's metadata and the SchemaAction set by the compare. It turns that action into a
 * Firebird ALTER TABLE statement for a given table. GetColumnScript picks the statement builder;
 * None and Create produce an empty string. Text properties never return null. Names and types are
 * inserted into the SQL unquoted.
 */
using System.Collections.Generic;

namespace Selvivik.Data.Utility
{
    public class TableColumn
    {
        private int _columnId;
        public int ColumnId
        {
            get { return _columnId; }
            set { _columnId = value; }
        }

        private string _columnName;
        public string ColumnName
        {
            get
            {
                // Null becomes empty so name comparisons and ToLower calls in the script builders
                // never see null.
                if (string.IsNullOrEmpty(_columnName)) _columnName = string.Empty;

                return _columnName;
            }
            set { _columnName = value; }
        }

        private int _columnLength;
        public int ColumnLength
        {
            get { return _columnLength; }
            set { _columnLength = value; }
        }

        private string _dataType;
        public string DataType
        {
            get
            {
                if (string.IsNullOrEmpty(_dataType)) _dataType = string.Empty;

                return _dataType;
            }
            set { _dataType = value; }
        }

        private int _ordinal;
        public int Ordinal
        {
            get { return _ordinal; }
            set { _ordinal = value; }
        }

        /// <summary>
        /// Defaults to true, which the loader keeps when the null flag is DBNull.
        /// </summary>
        private bool _allowNulls = true;
        public bool AllowNulls
        {
            get { return _allowNulls; }
            set { _allowNulls = value; }
        }


        private SchemaAction _columnAction;
        public SchemaAction ColumnAction
        {
            get { return _columnAction; }
            set { _columnAction = value; }
        }

        public string ColumnScript { get; set; }

        public string GetColumnScript(TableSchema tableSchema)
        {
            string script =  string.Empty;
            switch (ColumnAction)
            {
                case SchemaAction.Drop:
                    script = GetDropScript(tableSchema);
                    break;
                case SchemaAction.Alter:
                    script = GetAlterScript(tableSchema);
                    break;
                case SchemaAction.Add:
                    script = GetAddScript(tableSchema);
                    break;
                case SchemaAction.DropAndCreate:
                    script = GetDropScript(tableSchema);
                    // Joins the two statements with CRLF, for example "ALTER TABLE T DROP
                    // C;\r\nALTER TABLE T ADD C VARCHAR(50);".
                    script = script + "\r\n" + GetAddScript(tableSchema);
                    break;
            }
            return script;
        }

        /// <summary>
        /// Each script builder returns an empty string when the table is null or has no name.
        /// </summary>
        public string GetAddScript(TableSchema tableSchema)
        {
            string addScript = string.Empty;
            if (tableSchema == null || string.IsNullOrEmpty(tableSchema.TableName))
            {
                return addScript;
            }
            // Any type containing "char" gets a length. For example, VARCHAR with ColumnLength 50
            // on table ORDERS and column NOTE gives "ALTER TABLE ORDERS ADD NOTE VARCHAR(50);".
            // INTEGER gets no length.
            if(DataType.ToLower().Contains("varchar") || DataType.ToLower().Contains("char"))
            {
                addScript = string.Format("ALTER TABLE {0} ADD {1} {2}({3});", tableSchema.TableName, ColumnName, DataType, ColumnLength);
            }
            else
            {
                addScript = string.Format("ALTER TABLE {0} ADD {1} {2};", tableSchema.TableName, ColumnName, DataType);
            }
            return addScript;
        }

        public string GetDropScript(TableSchema tableSchema)
        {
            string dropScript = string.Empty;
            if (tableSchema == null || string.IsNullOrEmpty(tableSchema.TableName))
            {
                return dropScript;
            }


            // The drop needs only the column name, so type and length are not used.
            dropScript = string.Format("ALTER TABLE {0} DROP {1};", tableSchema.TableName, ColumnName);
            return dropScript;
        }

        public string GetAlterScript(TableSchema tableSchema)
        {
            string alterScript = string.Empty;
            if (tableSchema == null || string.IsNullOrEmpty(tableSchema.TableName))
            {
                return alterScript;
            }

            if (DataType.ToLower().Contains("varchar") || DataType.ToLower().Contains("char"))
            {
                // Uses Firebird's ALTER column TYPE form, with the same char-length rule as
                // GetAddScript.
                alterScript = string.Format("ALTER TABLE {0} ALTER {1} TYPE {2}({3});", tableSchema.TableName, ColumnName, DataType, ColumnLength);
            }
            else
            {
                alterScript = string.Format("ALTER TABLE {0} ALTER {1} TYPE {2};", tableSchema.TableName, ColumnName, DataType);
            }
            return alterScript;
        }

        public override string ToString()
        {
            // For example, "NOTE - Add".
            return ColumnName + " - " + ColumnAction.ToString();
        }
    }

    /// <summary>
    /// A plain list; nothing prevents two columns with the same name.
    /// </summary>
    public class TableColumnCollection : List<TableColumn>
    {
    }
}
