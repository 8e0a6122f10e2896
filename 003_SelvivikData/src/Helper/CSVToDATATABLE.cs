/*
 * Turns delimited text files into DataTables by three separate routes: the Jet OLE DB text driver,
 * the Visual Basic TextFieldParser, or GenericParser after a cleanup pass. The GenericParser route
 * reads its options from ConfigSharedData, removes blank and filler lines, strips configured text
 * from the header line, drops leading rows counted by CSVReader, and writes the result back over
 * the input file before parsing it. Column names are then trimmed, with a random suffix as a
 * fallback.
 */
using System;
using System.Data;
using System.Linq;
using Microsoft.VisualBasic.FileIO;
using System.Data.OleDb;
using System.IO;
using GenericParsing;
using Selvivik.Common;

namespace Selvivik.Data.Helper
{
    public static class CSVToDATATABLE
    {
        public static DataTable CsvFileToDatatable(string path, bool IsFirstRowHeader)
        {
            string header = "No";
            string sql = string.Empty;
            DataTable dataTable = null;
            string pathOnly = string.Empty;
            string fileName = string.Empty;

            pathOnly = Path.GetDirectoryName(path);
            fileName = Path.GetFileName(path);
            // The Jet text driver treats the folder as the database and the file name as the
            // table, so the query selects from the bracketed file name.
            sql = @"SELECT * FROM [" + fileName + "]";

            if (IsFirstRowHeader)
            {
                // HDR=Yes makes the driver take column names from the first line; with No it
                // generates its own names.
                header = "Yes";
            }

            using (OleDbConnection connection = new OleDbConnection(
                @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + pathOnly +
                ";Extended Properties=\"Text;HDR=" + header + "\""))
            using (OleDbCommand command = new OleDbCommand(sql, connection))
            using (OleDbDataAdapter adapter = new OleDbDataAdapter(command))
            {
                dataTable = new DataTable();
                dataTable.Locale = System.Globalization.CultureInfo.CurrentCulture;
                adapter.Fill(dataTable);
            }
            return dataTable;
        }

        /// <summary>
        /// The first parsed line becomes the column names, and each later line is added as a row of
        /// string fields.
        /// </summary>
        public static DataTable ToDataTable(string FileName, string Delimiter = ",")
        {
            DataTable dt = new DataTable();
            using (Microsoft.VisualBasic.FileIO.TextFieldParser parser = new Microsoft.VisualBasic.FileIO.TextFieldParser(FileName))
            {
                parser.HasFieldsEnclosedInQuotes = true;
                parser.TextFieldType = FieldType.Delimited;
                parser.SetDelimiters(Delimiter);
                //To trim spaces.
                parser.TrimWhiteSpace = true;
                //Read columns from CSV file
                parser.ReadFields().ToList().ForEach(x => dt.Columns.Add(x));
                //Read row from CSV file
                while (!parser.EndOfData)
                {
                    string[] rowFields = parser.ReadFields();
                    for (int i = 0; i < rowFields.Length; i++) if (rowFields[i] == "") rowFields[i] = null; //To avoid ConstraintException. Replace Emplty string into null.
                    dt.Rows.Add(rowFields);
                }
                return dt;
            }
        }
        /// <summary>
        /// rowcount caps the rows GenericParser returns; 0 leaves the parser without a cap.
        /// </summary>
        public static DataTable genericParse(string fileName, int rowcount = 0)
        {
            DataSet ds = new DataSet();

            ds = new DataSet();
            int rowCount = 0;
            // Settings that fail to parse leave these values at 0.
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out rowCount);
            int bufferSize = 0;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["GenericParserBufferSize"].ToString(), out bufferSize);
            int rowToSkip = 0; 
            using (CSVReader reader = new CSVReader(new FileInfo(fileName)))
            {
                // The returned count is the number of leading lines dropped before the header line
                // below.
                rowToSkip = reader.SkipRowCount(true);
            }
            string[] rows = System.IO.File.ReadAllLines(fileName);
            var notEmptyRows = rows.Where(s => !s.Trim().Equals("")).ToArray();
            bool result_excldecomma = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["TrimCommaInEmptyRows"].ToString(), out result_excldecomma);
            if (result_excldecomma)
            {
                // Drops lines made only of commas, such as ",,,".
                notEmptyRows = notEmptyRows.Where(s => !s.Trim(',').Equals("")).ToArray();
            }
            bool exclc4ELines = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["TrimdoublequotesInEmptyRows"].ToString(), out exclc4ELines);
            if (exclc4ELines)
            {
                // Drops lines of empty quoted fields: for "","","" removing each "," sequence
                // leaves "", which trims to empty.
                notEmptyRows = notEmptyRows.Where(s => !s.Replace("\",\"", "").Trim('\"', ',').Equals("")).ToArray();
            }
            string[] seperatorchar = { "," };
            string excludechars = ConfigSharedData.Instance.ConfigSettings["GenericParserExcludeChars"].ToString().ToLower().Trim();
            // Exclusion tokens come from a comma-separated setting, lowercased and trimmed as a
            // whole, with empty entries dropped.
            string[] exclude = excludechars.Split(seperatorchar, StringSplitOptions.RemoveEmptyEntries);

            // A negative skip count is clamped so the header index stays valid.
            int headerIndex = Math.Max(0, rowToSkip);
            if (notEmptyRows.Length > headerIndex)
            {
                // Only the header line, the first line left after the leading rows are skipped,
                // is cleaned.
                foreach (string replacetext in exclude)
                {
                    notEmptyRows[headerIndex] = notEmptyRows[headerIndex].Replace(replacetext,"");
                }
            }

            // The input file is overwritten with the cleaned lines minus the skipped leading ones,
            // so the parser below reads the cleaned text and the file's original content is
            // replaced.
            System.IO.File.WriteAllLines(fileName, notEmptyRows.Skip(rowToSkip).ToArray());

            using (GenericParserAdapter genericParse = new GenericParserAdapter(fileName))
            {
                genericParse.FirstRowHasHeader = true;
                genericParse.TrimResults = true;
                // A buffer size setting that fails to parse passes 0 here.
                genericParse.MaxBufferSize = bufferSize;
                genericParse.TextQualifier = '\"';
                if (rowcount != 0)
                    genericParse.MaxRows = rowcount;
                bool CSVStripControlChar = true;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["GenericParserStripControlCharacter"].ToString(), out CSVStripControlChar);

                // The flag is only assigned when the setting parses to true; otherwise the parser
                // keeps its own default.
                if (CSVStripControlChar)
                {
                    genericParse.StripControlChars = CSVStripControlChar;
                }

                ds = genericParse.GetDataSet();
            }
            var rand = new Random();
            // One random suffix from 0 to 19 is shared by every column renamed in this call.
            int intValue = rand.Next(0, 20);
            DataTable dt = new DataTable("CSVTable");
            if (ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
                foreach (DataColumn dc in dt.Columns)
                {
                    try
                    {
                        // Setting the trimmed name can throw, for instance when it duplicates
                        // another column's name; the fallback appends the suffix, and if that also
                        // fails the name stays as it was.
                        dc.ColumnName = dc.ColumnName.Trim();
                    }
                    catch
                    {
                        try
                        {
                            dc.ColumnName = dc.ColumnName.Trim() + "_" + intValue;
                        }
                        catch
                        {
                            // ignored
                        }
                    }
                }
            }
            return dt;
        }
        
    }
}
