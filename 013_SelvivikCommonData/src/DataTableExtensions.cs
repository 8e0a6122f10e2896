/*
 * Reads single cells by row index and column name through the DataRow getters after a bounds
 * check, and compares two tables' column sets ignoring column order.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;

namespace Selvivik.Common.Data
{
	public static class DataTableExtensions
	{
		public static int GetInt(this DataTable table, int rowIndex, string columnName)
		{
			return GetRow(table, rowIndex).GetInt(columnName);
		}

		public static string GetString(this DataTable table, int rowIndex, string columnName)
		{
			return GetRow(table, rowIndex).GetString(columnName);
		}

		static DataRow GetRow(DataTable table, int rowIndex)
		{
			// Valid indexes run from 0 to Rows.Count - 1; with 3 rows, index 3 or -1 throws,
			// naming the table.
			if (rowIndex < 0 || rowIndex > table.Rows.Count - 1)
				throw new IndexOutOfRangeException("Table " + table.TableName + " does not have a row with index " + rowIndex);

			return table.Rows[rowIndex];
		}


		public static bool SchemaEquals(this DataTable dt, DataTable value)
		{
			// Except only finds columns of dt absent from value, so without this count check extra
			// columns in value would go unnoticed.
			if (dt.Columns.Count != value.Columns.Count)
				return false;

			var columns = dt.Columns.Cast<DataColumn>();
			var valueColumns = value.Columns.Cast<DataColumn>();
			var differences = columns.Except(valueColumns, DataColumnEqualityComparer.Instance);
			var count = differences.Count();
			return count == 0;
		}
	}
}
