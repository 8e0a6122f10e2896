/*
 * Compares two table lists by exact, case-sensitive name and marks each table and column with a
 * SchemaAction, gathering the tables in TableDiffCollection. GenerateDiffScript then turns the
 * marked columns of tables left at Alter into ALTER statements in TableScript, so
 * CheckTableDifferences must run first. The comparison changes the objects passed in: actions are
 * set on the source tables and columns, and target-only columns are appended to the matching
 * source table's column list. Calling CheckTableDifferences again on the same instance appends to
 * the existing diff collection.
 */
using System;
using System.Linq;
using System.Text;

namespace Selvivik.Data.Utility
{
    public class SourceTargetTablesCompare
    {
        /// <summary>
        /// Starts empty and is never cleared, so UpgradeTables makes a new instance for each
        /// comparison.
        /// </summary>
        private TableSchemaCollection _tableDiffCollection = new TableSchemaCollection();
        public TableSchemaCollection TableDiffCollection
        {
            get { return _tableDiffCollection; }
            set { _tableDiffCollection = value; }
        }

        public void CheckTableDifferences(TableSchemaCollection sourceCollection, TableSchemaCollection targetCollection)
        {
            if(TableDiffCollection == null)
            {
                return;
            }

            // The source pass runs first, so tables that exist only in the target, marked Drop,
            // follow all source tables in the result.
            CheckSourceTablesAction(sourceCollection, targetCollection, TableDiffCollection);

            CheckTargetTablesAction(sourceCollection, targetCollection, TableDiffCollection);
        }

        /// <summary>
        /// A target table is added only when no source table has its name, and it is marked Drop.
        /// </summary>
        private void CheckTargetTablesAction(TableSchemaCollection sourceTableCollection, TableSchemaCollection targetTableCollection, TableSchemaCollection finalCollection)
        {
            TableSchema table;
            foreach (var targetTable in targetTableCollection)
            {
                table = sourceTableCollection.Where(s => s.TableName == targetTable.TableName).FirstOrDefault();
                if (table == null)
                {
                    targetTable.TableAction = SchemaAction.Drop;
                    finalCollection.Add(targetTable);
                }
            }
        }
        /// <summary>
        /// Every source table is added, including unchanged ones left at None. A missing table
        /// becomes Create, and a differing column count sets Alter before the column checks run.
        /// </summary>
        private void CheckSourceTablesAction(TableSchemaCollection sourceTableCollection, TableSchemaCollection targetTableCollection, TableSchemaCollection finalCollection)
        {
            TableSchema table;
            foreach (var sourceTable in sourceTableCollection)
            {
                table = targetTableCollection.Where(t => t.TableName == sourceTable.TableName).FirstOrDefault();
                if (table == null)
                {
                    sourceTable.TableAction = SchemaAction.Create;
                }
                else
                {
                    if(sourceTable.ColumnCollection.Count != table.ColumnCollection.Count)
                    {
                        sourceTable.TableAction = SchemaAction.Alter;
                    }
                    // The source-column pass runs before target-only columns are appended, so it
                    // never revisits those Drop columns.
                    CheckSourceColumnsAction(sourceTable, table);

                    CheckTargetColumnsAction(sourceTable, table);
                }

                finalCollection.Add(sourceTable);
            }
        }

        private void CheckTargetColumnsAction(TableSchema sourceTable, TableSchema targetTable)
        {
            TableColumn column;
            foreach (var targetColumn in targetTable.ColumnCollection)
            {
                column = sourceTable.ColumnCollection.Where(s => s.ColumnName == targetColumn.ColumnName).FirstOrDefault();
                if (column == null)
                {
                    targetColumn.ColumnAction = SchemaAction.Drop;
                    // Putting the target's column into the source list makes GenerateDiffScript
                    // emit an ALTER TABLE ... DROP for it. This step sets no table action itself.
                    sourceTable.ColumnCollection.Add(targetColumn);
                }
            }
        }

        /// <summary>
        /// Compares only DataType and ColumnLength; AllowNulls and Ordinal are ignored. Table
        /// actions are last-write-wins across columns. For example, column A with a new type sets
        /// DropAndCreate, then column B with a new length resets the table to Alter.
        /// </summary>
        private void CheckSourceColumnsAction(TableSchema sourceTable, TableSchema targetTable)
        {
            TableColumn columnItem1;
            foreach (var columnItem in sourceTable.ColumnCollection)
            {
                columnItem1 = targetTable.ColumnCollection.Where(c => c.ColumnName == columnItem.ColumnName).FirstOrDefault();
                if(columnItem1 == null)
                {
                    columnItem.ColumnAction = SchemaAction.Add;
                    sourceTable.TableAction = SchemaAction.Alter;
                }
                else
                {
                    if(columnItem.DataType != columnItem1.DataType)
                    {
                        columnItem.ColumnAction = SchemaAction.Alter;
                        sourceTable.TableAction = SchemaAction.DropAndCreate;
                    }
                    // When both type and length differ, this runs second, so the table ends as
                    // Alter instead of DropAndCreate.
                    if (columnItem.ColumnLength != columnItem1.ColumnLength)
                    {
                        columnItem.ColumnAction = SchemaAction.Alter;
                        sourceTable.TableAction = SchemaAction.Alter;
                    }
                }
            }
        }

        /// <summary>
        /// Only tables at Alter get a script; Create, Drop and DropAndCreate tables keep an empty
        /// TableScript. Columns at None produce empty text and are skipped, and TableScript is set
        /// only when at least one line was produced.
        /// </summary>
        public void GenerateDiffScript()
        {
            if(TableDiffCollection == null)
            {
                return;
            }

            StringBuilder scriptText;
            string columnText;
            foreach (var table in TableDiffCollection)
            {
                if(table.TableAction == SchemaAction.Alter)
                {
                    scriptText = new StringBuilder("");
                    foreach (var column in table.ColumnCollection)
                    {
                        columnText = column.GetColumnScript(table);
                        if (!string.IsNullOrEmpty(columnText))
                        {
                            scriptText.AppendLine(columnText);
                        }
                    }
                    if (!string.IsNullOrEmpty(scriptText.ToString()))
                    {
                        table.TableScript = scriptText.ToString();
                    }
                }
            }
        }
    }
}
