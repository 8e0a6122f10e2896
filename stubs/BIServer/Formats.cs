// Stand-in BI server (not a real BI server): a report's rows written in the formats the tools answer
// with: CSV, an HTML table, a PDF (through PdfPig, standard fonts) and an xlsx workbook (through Open XML).
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;

namespace BIServer
{
    public static class Formats
    {
        public static string Csv(Table table)
        {
            var text = new StringBuilder();
            foreach (var record in new[] { table.Columns }.Concat(table.Rows))
                text.Append(string.Join(",", record.Select(CsvField))).Append("\r\n");
            return text.ToString();
        }

        private static string CsvField(string value) =>
            value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? value : "\"" + value.Replace("\"", "\"\"") + "\"";

        public static string Html(Table table, string title)
        {
            var html = new StringBuilder("<html><head><title>").Append(WebUtility.HtmlEncode(title)).Append("</title></head><body><table>");
            html.Append("<tr>").Append(string.Concat(table.Columns.Select(c => "<th>" + WebUtility.HtmlEncode(c) + "</th>"))).Append("</tr>");
            foreach (var row in table.Rows)
                html.Append("<tr>").Append(string.Concat(row.Select(v => "<td>" + WebUtility.HtmlEncode(v) + "</td>"))).Append("</tr>");
            return html.Append("</table></body></html>").ToString();
        }

        /// <summary>The title, then the column names and each row as a line of text, over as many pages as they need.</summary>
        public static byte[] Pdf(Table table, string title)
        {
            var builder = new PdfDocumentBuilder();
            var font = builder.AddStandard14Font(Standard14Font.Helvetica);
            var lines = new[] { title, string.Join("  ", table.Columns) }.Concat(table.Rows.Select(r => string.Join("  ", r))).ToList();
            const int perPage = 50;
            for (int start = 0; start < lines.Count || start == 0; start += perPage)
            {
                var page = builder.AddPage(PageSize.A4);
                double y = page.PageSize.Height - 50;
                foreach (var line in lines.Skip(start).Take(perPage))
                {
                    page.AddText(line, 10, new PdfPoint(40, y), font);
                    y -= 14;
                }
            }
            return builder.Build();
        }

        /// <summary>A column's letters in a cell reference: A … Z, AA …</summary>
        private static string ColumnName(int index) => (index < 26 ? "" : ColumnName(index / 26 - 1)) + (char)('A' + index % 26);

        /// <summary>One sheet: the column names in the first row, then the rows, every cell as text (each with its reference).</summary>
        public static byte[] Xlsx(Table table, string sheetName)
        {
            using (var stream = new MemoryStream())
            {
                using (var document = SpreadsheetDocument.Create(stream, SpreadsheetDocumentType.Workbook))
                {
                    var workbook = document.AddWorkbookPart();
                    workbook.Workbook = new Workbook();
                    var sheetPart = workbook.AddNewPart<WorksheetPart>();
                    var data = new SheetData();
                    uint row = 0;
                    foreach (var record in new[] { table.Columns }.Concat(table.Rows))
                    {
                        row++;
                        data.Append(new Row(record.Select((v, c) => new Cell { CellReference = ColumnName(c) + row, DataType = CellValues.InlineString, InlineString = new InlineString(new Text(v)) })) { RowIndex = row });
                    }
                    sheetPart.Worksheet = new Worksheet(data);
                    workbook.Workbook.AppendChild(new Sheets(new Sheet { Id = workbook.GetIdOfPart(sheetPart), SheetId = 1, Name = sheetName.Length > 31 ? sheetName.Substring(0, 31) : sheetName }));
                    workbook.Workbook.Save();
                }
                return stream.ToArray();
            }
        }
    }
}
