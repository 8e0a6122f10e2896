// Stand-in for Telerik Document Processing (spreadsheet to PDF): lays a worksheet's cells out on pages
// of a fixed document, which the fixed PDF provider writes. Only the members the program uses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Telerik.Windows.Documents.Fixed.Model;
using Telerik.Windows.Documents.Fixed.Model.ColorSpaces;
using Telerik.Windows.Documents.Spreadsheet.Model;
using Telerik.Windows.Documents.Spreadsheet.Model.Shapes;

namespace Telerik.Windows.Documents.Spreadsheet.FormatProviders.Pdf
{
    public class PdfFormatProvider : IWorkbookFormatProvider
    {
        private const double Margin = 48;
        private static readonly Size PageSize = new Size(816, 1056);

        /// <summary>The active worksheet as a fixed document.</summary>
        public RadFixedDocument ExportToFixedDocument(Workbook workbook)
        {
            var document = new RadFixedDocument();
            if (workbook.ActiveWorksheet != null) Layout(workbook.ActiveWorksheet, document);
            return document;
        }

        /// <summary>Writes every worksheet of the workbook as PDF.</summary>
        public void Export(Workbook workbook, Stream output)
        {
            var document = new RadFixedDocument();
            foreach (var sheet in workbook.Worksheets) Layout(sheet, document);
            new Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.PdfFormatProvider().Export(document, output);
        }

        private static void Layout(Worksheet sheet, RadFixedDocument document)
        {
            List<KeyValuePair<CellIndex, CellData>> cells;
            lock (sheet.Data) cells = sheet.Data.ToList();
            int rows = sheet.Rows.Count, columns = sheet.Columns.Count;
            var left = new double[columns + 1];
            var top = new double[rows + 1];
            for (int c = 0; c < columns; c++) left[c + 1] = left[c] + sheet.Columns[c].GetWidth().Value.Value;
            for (int r = 0; r < rows; r++) top[r + 1] = top[r] + sheet.Rows[r].GetHeight().Value.Value;
            double width = PageSize.Width - 2 * Margin, height = PageSize.Height - 2 * Margin;
            // Pages run down, then across: a page holds the rows and columns that fit whole.
            var columnBreaks = Breaks(left, width);
            var rowBreaks = Breaks(top, height);
            var byIndex = cells.ToDictionary(c => c.Key, c => c.Value);
            for (int cb = 0; cb < Math.Max(1, columnBreaks.Count - 1); cb++)
                for (int rb = 0; rb < Math.Max(1, rowBreaks.Count - 1); rb++)
                {
                    var page = document.Pages.AddPage();
                    page.Size = PageSize;
                    var text = new List<string>();
                    if (columnBreaks.Count < 2 || rowBreaks.Count < 2) continue;
                    for (int r = rowBreaks[rb]; r < rowBreaks[rb + 1]; r++)
                    {
                        var line = new List<string>();
                        for (int c = columnBreaks[cb]; c < columnBreaks[cb + 1]; c++)
                        {
                            if (!byIndex.TryGetValue(new CellIndex(r, c), out var data)) continue;
                            var bounds = new Rect(Margin + left[c] - left[columnBreaks[cb]], Margin + top[r] - top[rowBreaks[rb]], left[c + 1] - left[c], top[r + 1] - top[r]);
                            if (data.Fill is PatternFill fill && fill.BackgroundColor != null)
                                page.Content.Add(new RectangleContent { Bounds = bounds, IsFilled = true, Fill = Rgb(fill.BackgroundColor) });
                            string value = data.Value?.RawValue ?? string.Empty;
                            if (value.Length == 0) continue;
                            line.Add(value);
                            // Text is always drawn at 14.67 pixels, which is 11 points at 0.75
                            // points per pixel, whatever the cell holds, whereas Telerik takes the
                            // font and its size from the cell's formatting.
                            page.Content.Add(new TextContent { Bounds = bounds, Text = value, FontSize = 14.67, Color = data.ForeColor != null ? Rgb(data.ForeColor) : null });
                        }
                        if (line.Count > 0) text.Add(string.Join(" ", line));
                    }
                    foreach (var image in sheet.Shapes.OfType<FloatingImage>().Where(i => i.ImageSource?.Data != null))
                    {
                        int r = image.CellIndex.RowIndex, c = image.CellIndex.ColumnIndex;
                        if (r < rowBreaks[rb] || r >= rowBreaks[rb + 1] || c < columnBreaks[cb] || c >= columnBreaks[cb + 1]) continue;
                        double w = image.Width, h = image.Height;
                        if (w <= 0 || h <= 0) OpenXml.Xlsx.XlsxFormatProvider.PixelSize(image.ImageSource.Data, out w, out h);
                        page.Content.Add(new ImageContent
                        {
                            Data = image.ImageSource.Data,
                            Bounds = new Rect(Margin + left[c] - left[columnBreaks[cb]] + image.OffsetX, Margin + top[r] - top[rowBreaks[rb]] + image.OffsetY, w, h)
                        });
                    }
                    page.Text = string.Join(Environment.NewLine, text);
                }
        }

        private static List<int> Breaks(double[] edges, double size)
        {
            var breaks = new List<int> { 0 };
            int count = edges.Length - 1;
            if (count == 0) return breaks;
            for (int i = 1; i <= count; i++)
                if (edges[i] - edges[breaks.Last()] > size && i - 1 > breaks.Last()) breaks.Add(i - 1);
            breaks.Add(count);
            return breaks;
        }

        private static RgbColor Rgb(ThemableColor color) => new RgbColor(color.LocalValue.R, color.LocalValue.G, color.LocalValue.B);
    }
}
