/*
 * Holds one table's id, name, columns, assigned SchemaAction and generated ALTER script. Text
 * getters return empty instead of null, and ColumnCollection starts as an empty list.
 */
using System.Collections.Generic;

namespace Selvivik.Data.Utility
{
    public class TableSchema
    {
        private int _tableId;
        public int TableId
        {
            get { return _tableId; }
            set { _tableId = value; }
        }

        private string _tableName;
        public string TableName
        {
            get
            {
                if (string.IsNullOrEmpty(_tableName)) _tableName = string.Empty;

                return _tableName;
            }
            set { _tableName = value; }
        }

        private SchemaAction _tableAction;
        public SchemaAction TableAction
        {
            get { return _tableAction; }
            set { _tableAction = value; }
        }


        /// <summary>
        /// LoadTableSchemaCollection replaces this with the queried list. The compare reads Count
        /// and appends to it without null checks.
        /// </summary>
        private TableColumnCollection _columnCollection = new TableColumnCollection();
        public TableColumnCollection ColumnCollection
        {
            get { return _columnCollection; }
            set { _columnCollection = value; }
        }

        private string _columnCollectionStartScript;
        public string ColumnCollectionStartScript
        {
            get
            {
                if (string.IsNullOrEmpty(_columnCollectionStartScript)) _columnCollectionStartScript = string.Empty;

                return _columnCollectionStartScript;
            }
            set { _columnCollectionStartScript = value; }
        }


        /// <summary>
        /// An empty value means nothing to run; UpgradeTables executes only non-empty scripts.
        /// </summary>
        private string _tableScript;
        public string TableScript
        {
            get
            {
                if (string.IsNullOrEmpty(_tableScript)) _tableScript = string.Empty;

                return _tableScript;
            }
            set { _tableScript = value; }
        }

        public override string ToString()
        {
            // For example, "ORDERS - Alter - 5"; after the compare, the count includes any
            // appended Drop columns.
            return TableName + " - " + TableAction.ToString() + " - " + ColumnCollection.Count;
        }
    }

    public class TableSchemaCollection : List<TableSchema>
    {
    }
}
