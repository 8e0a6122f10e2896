/*
 * Writes a DataTable as comma-separated text to a caller-supplied TextWriter, optionally starting
 * with a header line of column names, and quotes every header and value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace Selvivik.Data.Helper
{
    public class CSVWriter
    {
        #region Public Interface  : Write Methods

        public static void WriteDataTable(DataTable sourceTable, TextWriter writer, bool includeHeaders)
        {
            if (includeHeaders)
            {
                List<String> headerValues = new List<string>();
                foreach (DataColumn column in sourceTable.Columns)
                {
                    headerValues.Add(QuoteValue(column.ColumnName));
                }

                writer.WriteLine(String.Join(",", headerValues.ToArray()));
            }

            String[] items = null;
            foreach (DataRow row in sourceTable.Rows)
            {
                // Each value goes through ToString, so a DBNull field is written as an empty
                // quoted field.
                items = row.ItemArray.Select(o => QuoteValue(o.ToString())).ToArray();
                writer.WriteLine(String.Join(",", items));
            }

            // The writer is flushed but not closed, so the caller still owns it.
            writer.Flush();
        }

        #endregion Public Interface  : Write Methods

        #region Internal Functions

        /// <summary>
        /// Wraps the value in double quotes and doubles any quote inside, so He said "hi" becomes
        /// "He said ""hi""", keeping commas and quotes within one field.
        /// </summary>
        private static string QuoteValue(string value)
        {
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        #endregion Internal Functions
    }
}
