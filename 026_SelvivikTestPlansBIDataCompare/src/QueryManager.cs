using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Selvivik.CommonControls.Model.DataCompare;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.Pdf;
using Telerik.Windows.Documents.Spreadsheet.Model;

namespace Selvivik.TestPlans.BIDataCompare
{
    /// <summary>Turns a side's query rows and exported files into the documents the report step shows.</summary>
    public static class QueryManager
    {
        /// <summary>A spreadsheet of the rows: a header row of column names, then one row a data row.</summary>
        public static SpreadSheetModel BuildExcelDataTable(string fileExtension, DataRow[] rows, string sheetName)
        {
            SpreadSheetModel document = new SpreadSheetModel(null);
            Worksheet sheet = document.ActiveWorksheet;
            if (!string.IsNullOrEmpty(sheetName))
                sheet.Name = sheetName;
            if (rows != null && rows.Length > 0)
            {
                DataColumnCollection columns = rows[0].Table.Columns;
                for (int c = 0; c < columns.Count; c++)
                    sheet.Cells[0, c].SetValue(columns[c].ColumnName);
                for (int r = 0; r < rows.Length; r++)
                    for (int c = 0; c < columns.Count; c++)
                        sheet.Cells[r + 1, c].SetValue(System.Convert.ToString(rows[r][c]));
            }
            document.Save();
            return document;
        }

        /// <summary>The rows as a PDF document of the table (header row, then the data rows).</summary>
        public static byte[] DataTableToPDF(DataRow[] rows)
        {
            SpreadSheetModel document = BuildExcelDataTable("pdf", rows, null);
            using (MemoryStream pdf = new MemoryStream())
            {
                new PdfFormatProvider().Export(document.Workbook, pdf);
                return pdf.ToArray();
            }
        }

        /// <summary>The document's active sheet as CSV (the stream, when the document has no cells yet).</summary>
        public static byte[] BuildCSV(Stream data, SpreadSheetModel document, string name)
        {
            Worksheet sheet = document == null ? null : document.ActiveWorksheet;
            if (sheet == null || sheet.UsedCellRange == null)
            {
                using (MemoryStream copy = new MemoryStream())
                {
                    data.CopyTo(copy);
                    return copy.ToArray();
                }
            }
            StringBuilder csv = new StringBuilder();
            CellRange range = sheet.UsedCellRange;
            for (int r = range.FromIndex.RowIndex; r <= range.ToIndex.RowIndex; r++)
            {
                var values = Enumerable.Range(range.FromIndex.ColumnIndex, range.ToIndex.ColumnIndex - range.FromIndex.ColumnIndex + 1)
                    .Select(c => sheet.Cells[r, c].GetValue().Value.RawValue)
                    .Select(v => v.Contains(",") || v.Contains("\"") ? "\"" + v.Replace("\"", "\"\"") + "\"" : v);
                csv.AppendLine(string.Join(",", values));
            }
            return Encoding.UTF8.GetBytes(csv.ToString());
        }

        /// <summary>Writes the exported text (one line a row, tab- or comma-separated) into the sheet and stores the document.</summary>
        public static void BuildExcelExportFile(Stream data, SpreadSheetModel document, Worksheet sheet)
        {
            using (StreamReader reader = new StreamReader(data))
            {
                string line;
                int r = 0;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] values = line.Split(line.Contains("\t") ? '\t' : ',');
                    for (int c = 0; c < values.Length; c++)
                        sheet.Cells[r, c].SetValue(values[c]);
                    r++;
                }
            }
            document.Save();
        }
    }
}
