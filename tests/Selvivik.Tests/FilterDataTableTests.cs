/*
 * Checks CompareTables on two Region/Sales tables. A row of the first table counts as missing
 * unless the second table holds the same values in both columns.
 */
using System.Data;
using System.Linq;
using Selvivik.Data;
using Xunit;

namespace Selvivik.Tests
{
    /// <summary>
    /// The upgrade comparison's rule for the rows of one result that the other lacks.
    /// </summary>
    public class FilterDataTableTests
    {
        /// <summary>
        /// The rows are given flat, as alternating Region and Sales values, so the number of
        /// arguments must be even.
        /// </summary>
        private static DataTable Table(params object[] rows)
        {
            var table = new DataTable();
            table.Columns.Add("Region", typeof(string));
            table.Columns.Add("Sales", typeof(int));
            for (int i = 0; i < rows.Length; i += 2) table.Rows.Add(rows[i], rows[i + 1]);
            return table;
        }

        [Fact]
        public void CompareTables_KeepsTheRowsTheSecondTableLacks_QuotesAndEmptyValuesIncluded()
        {
            var filter = new FilterDataTable_Upgrade();
            // Only O'Hare/20 is missing, because the second table holds O'Hare/25. The rows with a
            // quote and with an empty Region still match. In the second call, extra rows in the
            // second table add nothing.
            var difference = filter.CompareTables(Table("East", 10, "O'Hare", 20, "", 5), Table("East", 10, "O'Hare", 25, "", 5));
            var row = Assert.Single(difference.Rows.Cast<DataRow>());
            Assert.Equal("O'Hare", row["Region"]);
            Assert.Equal(20, row["Sales"]);

            Assert.Empty(filter.CompareTables(Table("East", 10), Table("West", 1, "East", 10)).Rows);
        }

        [Fact]
        public void CompareTables_FindsARowWhoseKeyHoldsBrackets()
        {
            // With FilterDataTable_Report, a Region in brackets matches itself, so no rows remain.
            Assert.Empty(new FilterDataTable_Report().CompareTables(Table("[North]", 10), Table("[North]", 10)).Rows);
        }
    }
}
