using System.Collections.Generic;
using System.Data;

namespace Rules
{
    //This class is used to store column names data in the rule screen
    public class ColumnNamesData
    {
        #region fields

        /// <summary>
        /// This class raises no change notification, so a bound view only sees edits made through
        /// the binding itself, not ones made in code.
        /// </summary>
        private string _columnName, _tablecolumnName;
        private int _columnID;
        private string _format;
        private DataView _runHistory;
        /// <summary>
        /// Public field behind ContainsRules; writing it directly has the same effect as setting
        /// the property.
        /// </summary>
        public bool _containsRules;
        private bool _columnRequired;
        /// <summary>
        /// Not set by the constructor: SelErrorWarning starts with a null Key and Value, and
        /// IsKeyColumn and IsFailure start false.
        /// </summary>
        private KeyValuePair<string, string> _selErrorWarning;
        private bool _isKeyColumn;
        private string _tableName;
        private bool _isFailure;
        private string _schemaName;
        private string _dataType = "varchar2";

        #endregion

        #region constructor
        // Constructor to initialize all the options for a column
        public ColumnNamesData(string columnName, string tableColumnName, string dataType, string format, DataView runHistory, bool IsColumnRequired, bool containsRules, int ColumnID, string TabName,string TableSchemaName)
        {
            _columnName = columnName;
            _tablecolumnName = tableColumnName;
            _columnID = ColumnID;
            // Always replaces the field's default, so a null dataType leaves DataType null.
            _dataType = dataType;
            _format = format;
            // Kept by reference, so row and filter changes on the caller's DataView show here too.
            _runHistory = runHistory;
            _columnRequired = IsColumnRequired;
            _containsRules = containsRules;
            _tableName = TabName;
            // Goes through the property; its setter only stores the value, so this matches the
            // direct field writes above.
            SchemaName = TableSchemaName;
        }

        /// <summary>
        /// Get/Set weather the column is mandatory or not
        /// </summary>
        public bool ColumnRequired { get => _columnRequired; set => _columnRequired = value; }

        /// <summary>
        /// Get/Set the selective warning or error option
        /// </summary>
        public KeyValuePair<string, string> SelErrorWarning { get => _selErrorWarning; set => _selErrorWarning = value; }

        /// <summary>
        /// Get/Set weather the column is key column or not
        /// </summary>
        public bool IsKeyColumn { get => _isKeyColumn; set => _isKeyColumn = value; }
        
        /// <summary>
        /// Get/Set the data type of a particular cloumn
        /// </summary>
        public string DataType { get { return _dataType; } set { _dataType = value; } }

        /// <summary>
        /// Get/Set the source column name
        /// </summary>
        /// <returns></returns>
        public string ColumnName { get { return _columnName; } set { _columnName = value; } }

        /// <summary>
        /// Get/Set the target column name
        /// </summary>
        /// <returns></returns>
        public string TableColumnName { get { return _tablecolumnName; } set { _tablecolumnName = value; } }
        

        /// <summary>
        /// Get/Set the column id
        /// </summary>
        public int ColumnID { get { return _columnID; } set { _columnID = value; } }

        /// <summary>
        /// Get/Set the target table name
        /// </summary>
        public string TableName { get { return _tableName; } set { _tableName = value; } }
        
        /// <summary>
        /// Get/Set the column format
        /// </summary>
        public string Format { get { return _format; } set { _format = value; } }
        
        /// <summary>
        /// Get/Set if the column contains any rules
        /// </summary>
        public bool ContainsRules { get { return _containsRules; } set { _containsRules = value; } }
        
        /// <summary>
        /// Get/Set a dataview having run history of the column
        /// </summary>
        public DataView RunHistory { get { return _runHistory; } set { _runHistory = value; } }

        /// <summary>
        /// Get/Set weather the column has failed or not
        /// </summary>
        public bool IsFailure { get { return _isFailure; } set { _isFailure = value; } }

        /// <summary>
        /// Schema Name
        /// </summary>
        public string SchemaName { get => _schemaName; set => _schemaName = value; }

        #endregion
    }
}
