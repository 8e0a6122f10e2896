/*
 * Tests the DataReader and DataTable extensions on a Runs table that holds one filled row and one
 * all-null row. They cover typed getters with defaults for nulls, export to CSV, checking of row
 * indexes and comparison of schemas.
 */
using System;
using System.Data;
using System.IO;
using Selvivik.Common.Data;
using Xunit;

namespace Selvivik.Tests
{
    public class DataExtensionsTests
    {
        /// <summary>
        /// The all-DBNull second row tests the defaults. The tab inside the first Name tests how
        /// WriteCsv handles a separator inside a value.
        /// </summary>
        private static DataTable Runs()
        {
            var table = new DataTable("Runs");
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Count", typeof(int));
            table.Columns.Add("Score", typeof(double));
            table.Rows.Add("first\tplan", 3, 1.5);
            table.Rows.Add(DBNull.Value, DBNull.Value, DBNull.Value);
            return table;
        }

        [Fact]
        public void ReaderAccessorsGiveDefaultsForNullsAndCsvKeepsEveryField()
        {
            using (var reader = Runs().CreateDataReader())
            {
                Assert.True(reader.Read());
                Assert.Equal(3, reader.GetInt("Count"));
                Assert.True(reader.Read());
                // For the null row, GetInt gives 0, GetIntNullable gives null and GetString gives
                // "".
                Assert.Equal(0, reader.GetInt("Count"));
                Assert.Null(reader.GetIntNullable("Count"));
                Assert.Equal("", reader.GetString("Name"));
            }
            string file = Path.GetTempFileName();
            using (var reader = Runs().CreateDataReader())
                Assert.Equal(2, reader.WriteCsv(file));
            string[] lines = File.ReadAllLines(file);
            File.Delete(file);
            Assert.Equal(new[] { "first plan\t3\t" + 1.5, "\t\t" }, lines);
        }

        [Fact]
        public void TableRowIndexIsCheckedAndSchemasCompareByNameAndType()
        {
            DataTable runs = Runs();
            Assert.Equal(3, runs.GetInt(0, "Count"));
            // Only rows 0 and 1 exist. The IndexOutOfRangeException thrown for row 2 names the
            // table.
            var error = Assert.Throws<IndexOutOfRangeException>(() => runs.GetString(2, "Name"));
            Assert.Contains("Runs", error.Message);

            DataTable reordered = new DataTable();
            reordered.Columns.Add("Score", typeof(double));
            reordered.Columns.Add("Name", typeof(string));
            reordered.Columns.Add("Count", typeof(int));
            // SchemaEquals ignores the order of the columns but not their names, so renaming Count
            // to Total makes it false.
            Assert.True(runs.SchemaEquals(reordered));
            reordered.Columns["Count"].ColumnName = "Total";
            Assert.False(runs.SchemaEquals(reordered));
        }
    }
}
