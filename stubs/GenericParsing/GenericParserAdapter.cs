// Stand-in for GenericParsing: GenericParserAdapter reads a delimited text file into a DataSet
// (one table, every column a string), with the settings the program uses.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace GenericParsing
{
    public class GenericParserAdapter : IDisposable
    {
        private readonly string fileName;

        public GenericParserAdapter(string fileName) { this.fileName = fileName; }

        public bool FirstRowHasHeader { get; set; }
        public bool TrimResults { get; set; }
        public int MaxBufferSize { get; set; } = 4096;
        public char? TextQualifier { get; set; }
        public char ColumnDelimiter { get; set; } = ',';
        public int MaxRows { get; set; }
        public bool StripControlChars { get; set; }

        public DataSet GetDataSet()
        {
            var set = new DataSet();
            var table = set.Tables.Add();
            using (var reader = new StreamReader(fileName, Encoding.UTF8, true, Math.Max(MaxBufferSize, 128)))
            {
                List<string> row;
                bool header = FirstRowHasHeader;
                while ((MaxRows <= 0 || table.Rows.Count < MaxRows) && (row = ReadRow(reader)) != null)
                {
                    if (row.Count == 1 && row[0].Length == 0) continue;
                    if (header)
                    {
                        foreach (var name in row) AddColumn(table, name);
                        header = false;
                        continue;
                    }
                    while (table.Columns.Count < row.Count) AddColumn(table, "Column" + (table.Columns.Count + 1));
                    table.Rows.Add(row.Cast<object>().ToArray());
                }
            }
            return set;
        }

        private static void AddColumn(DataTable table, string name)
        {
            string unique = name; int n = 1;
            while (table.Columns.Contains(unique)) unique = name + (++n);
            table.Columns.Add(unique, typeof(string));
        }

        /// <summary>One record; a qualified field may hold delimiters, line breaks and doubled qualifiers.</summary>
        private List<string> ReadRow(TextReader reader)
        {
            if (reader.Peek() < 0) return null;
            var fields = new List<string>(); var field = new StringBuilder();
            bool quoted = false; int c;
            while ((c = reader.Read()) >= 0)
            {
                char ch = (char)c;
                if (quoted)
                {
                    if (ch == TextQualifier)
                    {
                        if (reader.Peek() == TextQualifier) { field.Append(ch); reader.Read(); }
                        else quoted = false;
                    }
                    else field.Append(ch);
                }
                else if (TextQualifier.HasValue && ch == TextQualifier && field.ToString().Trim().Length == 0) { field.Clear(); quoted = true; }
                else if (ch == ColumnDelimiter) { fields.Add(Clean(field)); field.Clear(); }
                else if (ch == '\r' || ch == '\n')
                {
                    if (ch == '\r' && reader.Peek() == '\n') reader.Read();
                    break;
                }
                else field.Append(ch);
            }
            fields.Add(Clean(field));
            return fields;
        }

        private string Clean(StringBuilder field)
        {
            string value = field.ToString();
            if (StripControlChars) value = new string(value.Where(ch => !char.IsControl(ch)).ToArray());
            return TrimResults ? value.Trim() : value;
        }

        public void Dispose() { }
    }
}
