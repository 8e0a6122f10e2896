using System.Data;

namespace Selvivik.TestPlans.BIDataCompare
{
    public sealed partial class DataCompareLib
    {
        /// <summary>
        /// A test case's data turned on its side: one row for each column of the data, holding
        /// the column's name and its value in each row.
        /// </summary>
        public DataTable pivoatedData(int testCaseId, DataTable data)
        {
            DataTable pivoted = new DataTable("T_" + testCaseId + "_PIVOT");
            if (data == null)
            {
                return pivoted;
            }
            pivoted.Columns.Add("Column");
            for (int i = 0; i < data.Rows.Count; i++)
            {
                pivoted.Columns.Add("Row_" + (i + 1));
            }
            foreach (DataColumn column in data.Columns)
            {
                DataRow row = pivoted.NewRow();
                row[0] = column.ColumnName;
                for (int i = 0; i < data.Rows.Count; i++)
                {
                    row[i + 1] = data.Rows[i][column];
                }
                pivoted.Rows.Add(row);
            }
            return pivoted;
        }
    }
}
