using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;

namespace Selvivik.Data.Helper
{
    /// <summary>
    /// Reads comma-separated text row by row: fields are split on commas, a field in double quotes
    /// may hold commas, line breaks and doubled quotes (""), and a row ends at CR, LF or CRLF outside
    /// quotes. maxRows limits the rows a table gets (0: no limit).
    /// </summary>
    public class CSVReader : IDisposable
    {
        private readonly TextReader reader;
        private readonly int maxRows;

        public CSVReader(string text, int maxRows)
        {
            reader = new StringReader(text ?? string.Empty);
            this.maxRows = maxRows;
        }

        public CSVReader(byte[] content, int maxRows)
        {
            reader = new StreamReader(new MemoryStream(content ?? new byte[0]), Encoding.UTF8, true);
            this.maxRows = maxRows;
        }

        public CSVReader(FileInfo file)
        {
            reader = new StreamReader(file.FullName, Encoding.UTF8, true);
        }

        /// <summary>
        /// The next row's fields as strings, or null when the text is at its end.
        /// </summary>
        public List<object> ReadRow()
        {
            int c = reader.Peek();
            if (c == -1)
                return null;
            var fields = new List<object>();
            var field = new StringBuilder();
            bool quoted = false;
            while ((c = reader.Read()) != -1)
            {
                char ch = (char)c;
                if (quoted)
                {
                    if (ch != '"')
                        field.Append(ch);
                    else if (reader.Peek() == '"')
                        field.Append((char)reader.Read());
                    else
                        quoted = false;
                }
                else if (ch == '"')
                    quoted = true;
                else if (ch == ',')
                {
                    fields.Add(field.ToString());
                    field.Clear();
                }
                else if (ch == '\r' || ch == '\n')
                {
                    if (ch == '\r' && reader.Peek() == '\n')
                        reader.Read();
                    break;
                }
                else
                    field.Append(ch);
            }
            fields.Add(field.ToString());
            return fields;
        }

        /// <summary>
        /// A table of the rows that follow, every column a string. With headerRow the first row
        /// names the columns (a blank or repeated name gets the column's place, Column1 …);
        /// without, they are Column1, Column2 …. A row longer than the columns adds columns; blank
        /// lines are skipped.
        /// </summary>
        public DataTable CreateDataTable(bool headerRow)
        {
            var table = new DataTable();
            List<object> row;
            if (headerRow && (row = ReadNonEmptyRow()) != null)
            {
                foreach (object name in row)
                    AddColumn(table, name.ToString().Trim());
            }
            while ((maxRows <= 0 || table.Rows.Count < maxRows) && (row = ReadNonEmptyRow()) != null)
            {
                while (table.Columns.Count < row.Count)
                    AddColumn(table, string.Empty);
                table.Rows.Add(row.ToArray());
            }
            return table;
        }

        /// <summary>
        /// How many rows stand above the table: the rows before the first one with the most fields
        /// (title lines over an exported report). With skipEmptyRows blank lines are not counted, so
        /// the number fits the lines of the text without its blank ones.
        /// </summary>
        public int SkipRowCount(bool skipEmptyRows)
        {
            int widest = 0, firstWidest = 0, index = 0;
            List<object> row;
            while ((row = ReadRow()) != null)
            {
                if (skipEmptyRows && IsEmpty(row))
                    continue;
                if (row.Count > widest)
                {
                    widest = row.Count;
                    firstWidest = index;
                }
                index++;
            }
            return firstWidest;
        }

        private List<object> ReadNonEmptyRow()
        {
            List<object> row;
            while ((row = ReadRow()) != null && IsEmpty(row)) { }
            return row;
        }

        private static bool IsEmpty(List<object> row)
        {
            return row.Count == 1 && string.IsNullOrWhiteSpace((string)row[0]);
        }

        private static void AddColumn(DataTable table, string name)
        {
            if (name.Length == 0 || table.Columns.Contains(name))
            {
                int place = table.Columns.Count + 1;
                while (table.Columns.Contains("Column" + place))
                    place++;
                name = "Column" + place;
            }
            table.Columns.Add(name, typeof(string));
        }

        public void Dispose()
        {
            reader.Dispose();
        }
    }
}
