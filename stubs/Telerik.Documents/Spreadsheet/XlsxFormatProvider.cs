// Stand-in for Telerik Document Processing (xlsx format provider): reads and writes xlsx files through the
// Open XML SDK (DocumentFormat.OpenXml). Only the members the program uses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders;
using Telerik.Windows.Documents.Spreadsheet.Model;
using Telerik.Windows.Documents.Spreadsheet.Formatting;
using Telerik.Windows.Documents.Spreadsheet.Model.Shapes;
using X = DocumentFormat.OpenXml.Spreadsheet;
using Xdr = DocumentFormat.OpenXml.Drawing.Spreadsheet;
using A = DocumentFormat.OpenXml.Drawing;

namespace Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx
{
    /// <summary>
    /// Keeps only cell values, number formats, plain RGB text and fill colours, column widths, row
    /// heights, tab colours and pictures. Telerik's xlsx provider also keeps formulas, fonts,
    /// borders and merged cells, and this stub drops all of them.
    /// </summary>
    public class XlsxFormatProvider : IWorkbookFormatProvider
    {
        private const long EmuPerPixel = 9525;

        public Workbook Import(Stream input)
        {
            var copy = new MemoryStream();
            input.CopyTo(copy);
            copy.Position = 0;
            var workbook = new Workbook();
            using (var document = DocumentFormat.OpenXml.Packaging.SpreadsheetDocument.Open(copy, false))
            {
                var part = document.WorkbookPart;
                var shared = part.SharedStringTablePart?.SharedStringTable.Elements<X.SharedStringItem>().Select(s => s.InnerText).ToList() ?? new List<string>();
                var styles = part.WorkbookStylesPart?.Stylesheet;
                var formats = styles?.CellFormats?.Elements<X.CellFormat>().ToList() ?? new List<X.CellFormat>();
                var numberFormats = styles?.NumberingFormats?.Elements<X.NumberingFormat>().ToDictionary(n => n.NumberFormatId.Value, n => n.FormatCode.Value) ?? new Dictionary<uint, string>();
                foreach (var sheetEntry in part.Workbook.Sheets.Elements<X.Sheet>())
                {
                    var sheet = workbook.Worksheets.Add(sheetEntry.Name);
                    var sheetPart = (WorksheetPart)part.GetPartById(sheetEntry.Id);
                    var tab = sheetPart.Worksheet.SheetProperties?.TabColor?.Rgb?.Value;
                    if (tab != null) sheet.ViewState.TabColor = ToColor(tab);
                    foreach (var cell in sheetPart.Worksheet.Descendants<X.Cell>())
                    {
                        if (cell.CellReference == null) continue;
                        var index = ParseReference(cell.CellReference.Value);
                        var selection = sheet.Cells[index.RowIndex, index.ColumnIndex];
                        // Only the cached value is read. A formula cell therefore imports as its
                        // last computed result, where Telerik imports the formula itself.
                        string raw = cell.CellValue?.Text;
                        var type = cell.DataType?.Value;
                        if (type == X.CellValues.SharedString && int.TryParse(raw, out int s)) selection.SetValue(shared[s]);
                        else if (type == X.CellValues.InlineString) selection.SetValue(cell.InlineString?.InnerText ?? string.Empty);
                        else if (type == X.CellValues.Boolean) selection.SetValue(raw == "1" ? "TRUE" : "FALSE");
                        else if ((type == null || type == X.CellValues.Number) && double.TryParse(raw, NumberStyles.Float, CultureInfo.InvariantCulture, out double d)) selection.SetValue(d);
                        else if (raw != null) selection.SetValue(raw);
                        if (cell.StyleIndex != null && cell.StyleIndex.Value < formats.Count)
                        {
                            var format = formats[(int)cell.StyleIndex.Value];
                            var id = format.NumberFormatId?.Value ?? 0;
                            if (numberFormats.TryGetValue(id, out var code)) selection.SetFormat(new CellValueFormat(code));
                            ImportColors(selection, format, styles);
                        }
                    }
                    foreach (var column in sheetPart.Worksheet.Descendants<X.Column>().Where(c => c.Width != null && c.CustomWidth?.Value == true))
                        for (uint c = column.Min.Value; c <= column.Max.Value && c <= 16384; c++)
                            sheet.Columns[(int)c - 1].SetWidth(new ColumnWidth(column.Width.Value * 7, true));
                    foreach (var row in sheetPart.Worksheet.Descendants<X.Row>().Where(r => r.Height != null && r.CustomHeight?.Value == true && r.RowIndex != null))
                        sheet.Rows[(int)row.RowIndex.Value - 1].SetHeight(new RowHeight(row.Height.Value / 0.75, true));
                    if (sheetPart.DrawingsPart != null) ImportImages(sheet, sheetPart.DrawingsPart);
                }
            }
            if (workbook.Worksheets.Count == 0) workbook.Worksheets.Add();
            return workbook;
        }

        /// <summary>The text colour and the pattern fill a cell's format gives, where they are plain RGB.</summary>
        private static void ImportColors(CellSelection selection, X.CellFormat format, X.Stylesheet styles)
        {
            var fontColor = format.FontId != null ? styles.Fonts?.Elements<X.Font>().ElementAtOrDefault((int)format.FontId.Value)?.Color?.Rgb?.Value : null;
            var pattern = format.FillId != null ? styles.Fills?.Elements<X.Fill>().ElementAtOrDefault((int)format.FillId.Value)?.PatternFill : null;
            var kind = pattern?.PatternType?.Value;
            bool filled = kind != null && kind != X.PatternValues.None && kind != X.PatternValues.Gray125;
            string fore = filled ? pattern.ForegroundColor?.Rgb?.Value : null, back = filled ? pattern.BackgroundColor?.Rgb?.Value : null;
            if (fontColor == null && fore == null && back == null) return;
            // Pattern types other than LightUp and LightGray all import as solid. Telerik keeps
            // many more pattern types.
            var type = kind == X.PatternValues.LightUp ? PatternType.LightUp : kind == X.PatternValues.LightGray ? PatternType.Gray25Percent : PatternType.Solid;
            SetColors(selection, fontColor, type, fore, back ?? fore);
        }

        private static void SetColors(CellSelection selection, string fontColor, PatternType type, string fore, string back)
        {
            if (fontColor != null) selection.SetForeColor(ToColor(fontColor));
            if (back != null) selection.SetFill(new PatternFill(type, fore != null ? ToColor(fore) : null, ToColor(back)));
        }

        private static void ImportImages(Worksheet sheet, DrawingsPart drawings)
        {
            foreach (var anchor in drawings.WorksheetDrawing.Elements<OpenXmlCompositeElement>())
            {
                var from = anchor.GetFirstChild<Xdr.FromMarker>();
                var picture = anchor.GetFirstChild<Xdr.Picture>();
                var embed = picture?.BlipFill?.Blip?.Embed?.Value;
                if (from == null || embed == null) continue;
                var imagePart = (ImagePart)drawings.GetPartById(embed);
                byte[] data;
                using (var s = imagePart.GetStream()) using (var m = new MemoryStream()) { s.CopyTo(m); data = m.ToArray(); }
                var image = new FloatingImage(sheet, new CellIndex(int.Parse(from.RowId.Text), int.Parse(from.ColumnId.Text)),
                    long.Parse(from.ColumnOffset.Text) / (double)EmuPerPixel, long.Parse(from.RowOffset.Text) / (double)EmuPerPixel);
                image.ImageSource = new Telerik.Windows.Documents.Media.ImageSource(data, Path.GetExtension(imagePart.Uri.OriginalString).TrimStart('.'));
                var extent = anchor.GetFirstChild<Xdr.Extent>() ?? (OpenXmlElement)picture.ShapeProperties?.Transform2D?.Extents;
                if (extent is Xdr.Extent e) { image.Width = e.Cx / (double)EmuPerPixel; image.Height = e.Cy / (double)EmuPerPixel; }
                else if (extent is A.Extents x) { image.Width = x.Cx / (double)EmuPerPixel; image.Height = x.Cy / (double)EmuPerPixel; }
                sheet.Shapes.Add(image);
            }
        }

        public byte[] Export(Workbook workbook)
        {
            using (var stream = new MemoryStream())
            {
                Export(workbook, stream);
                return stream.ToArray();
            }
        }

        public void Export(Workbook workbook, Stream output)
        {
            using (var buffer = new MemoryStream())
            {
                using (var document = DocumentFormat.OpenXml.Packaging.SpreadsheetDocument.Create(buffer, SpreadsheetDocumentType.Workbook))
                {
                    var part = document.AddWorkbookPart();
                    part.Workbook = new X.Workbook();
                    var styles = new StyleTable();
                    var sheets = part.Workbook.AppendChild(new X.Sheets());
                    uint id = 1;
                    foreach (var sheet in workbook.Worksheets)
                    {
                        var sheetPart = part.AddNewPart<WorksheetPart>();
                        sheetPart.Worksheet = BuildSheet(sheet, styles);
                        if (sheet.Shapes.OfType<FloatingImage>().Any(i => i.ImageSource?.Data != null))
                            ExportImages(sheet, sheetPart);
                        sheets.Append(new X.Sheet { Id = part.GetIdOfPart(sheetPart), SheetId = id++, Name = sheet.Name });
                    }
                    var stylesPart = part.AddNewPart<WorkbookStylesPart>();
                    stylesPart.Stylesheet = styles.Build();
                }
                buffer.Position = 0;
                buffer.CopyTo(output);
            }
        }

        private static X.Worksheet BuildSheet(Worksheet sheet, StyleTable styles)
        {
            var ws = new X.Worksheet();
            if (sheet.ViewState.TabColor != null)
                ws.Append(new X.SheetProperties(new X.TabColor { Rgb = ToHex(sheet.ViewState.TabColor) }));
            List<KeyValuePair<CellIndex, CellData>> cells;
            lock (sheet.Data) cells = sheet.Data.OrderBy(c => c.Key.RowIndex).ThenBy(c => c.Key.ColumnIndex).ToList();
            if (sheet.ColumnWidths.Count > 0)
            {
                var columns = new X.Columns();
                foreach (var w in sheet.ColumnWidths.OrderBy(c => c.Key))
                    columns.Append(new X.Column { Min = (uint)w.Key + 1, Max = (uint)w.Key + 1, Width = w.Value.Value / 7.0, CustomWidth = w.Value.IsCustom });
                ws.Append(columns);
            }
            var data = new X.SheetData();
            var rowIndexes = cells.Select(c => c.Key.RowIndex).Concat(sheet.RowHeights.Keys).Distinct().OrderBy(r => r);
            var byRow = cells.ToLookup(c => c.Key.RowIndex);
            foreach (int r in rowIndexes)
            {
                var row = new X.Row { RowIndex = (uint)r + 1 };
                if (sheet.RowHeights.TryGetValue(r, out var height)) { row.Height = height.Value * 0.75; row.CustomHeight = height.IsCustom; }
                foreach (var c in byRow[r])
                {
                    var cell = new X.Cell { CellReference = Reference(c.Key) };
                    var value = c.Value.Value;
                    // Only numbers keep their type on export. Formulas, booleans and every other
                    // value are written as inline text of their raw value, where Telerik writes
                    // formulas and booleans as such.
                    if (value is NumberCellValue n)
                        cell.CellValue = new X.CellValue(n.RawValue);
                    else if (value != null && value.RawValue.Length > 0)
                    {
                        cell.DataType = X.CellValues.InlineString;
                        cell.InlineString = new X.InlineString(new X.Text(value.RawValue) { Space = SpaceProcessingModeValues.Preserve });
                    }
                    uint style = styles.Index(c.Value);
                    if (style != 0) cell.StyleIndex = style;
                    row.Append(cell);
                }
                data.Append(row);
            }
            ws.Append(data);
            return ws;
        }

        private static void ExportImages(Worksheet sheet, WorksheetPart sheetPart)
        {
            var drawings = sheetPart.AddNewPart<DrawingsPart>();
            drawings.WorksheetDrawing = new Xdr.WorksheetDrawing();
            uint id = 1;
            foreach (var image in sheet.Shapes.OfType<FloatingImage>().Where(i => i.ImageSource?.Data != null))
            {
                string ext = (image.ImageSource.Extension ?? "png").TrimStart('.').ToLowerInvariant();
                var type = ext == "jpg" || ext == "jpeg" ? ImagePartType.Jpeg : ext == "gif" ? ImagePartType.Gif : ext == "bmp" ? ImagePartType.Bmp : ImagePartType.Png;
                var imagePart = drawings.AddImagePart(type);
                using (var s = new MemoryStream(image.ImageSource.Data)) imagePart.FeedData(s);
                double width = image.Width, height = image.Height;
                if (width <= 0 || height <= 0) PixelSize(image.ImageSource.Data, out width, out height);
                long cx = (long)(width * EmuPerPixel), cy = (long)(height * EmuPerPixel);
                drawings.WorksheetDrawing.Append(new Xdr.OneCellAnchor(
                    new Xdr.FromMarker(
                        new Xdr.ColumnId(image.CellIndex.ColumnIndex.ToString(CultureInfo.InvariantCulture)),
                        new Xdr.ColumnOffset(((long)(image.OffsetX * EmuPerPixel)).ToString(CultureInfo.InvariantCulture)),
                        new Xdr.RowId(image.CellIndex.RowIndex.ToString(CultureInfo.InvariantCulture)),
                        new Xdr.RowOffset(((long)(image.OffsetY * EmuPerPixel)).ToString(CultureInfo.InvariantCulture))),
                    new Xdr.Extent { Cx = cx, Cy = cy },
                    new Xdr.Picture(
                        new Xdr.NonVisualPictureProperties(
                            new Xdr.NonVisualDrawingProperties { Id = id, Name = "Picture " + id },
                            new Xdr.NonVisualPictureDrawingProperties(new A.PictureLocks { NoChangeAspect = true })),
                        new Xdr.BlipFill(new A.Blip { Embed = drawings.GetIdOfPart(imagePart) }, new A.Stretch(new A.FillRectangle())),
                        new Xdr.ShapeProperties(
                            new A.Transform2D(new A.Offset { X = 0, Y = 0 }, new A.Extents { Cx = cx, Cy = cy }),
                            new A.PresetGeometry(new A.AdjustValueList()) { Preset = A.ShapeTypeValues.Rectangle })),
                    new Xdr.ClientData()));
                id++;
            }
            sheetPart.Worksheet.Append(new X.Drawing { Id = sheetPart.GetIdOfPart(drawings) });
        }

        /// <summary>The size of an encoded picture, in pixels.</summary>
        internal static void PixelSize(byte[] data, out double width, out double height)
        {
            var frame = BitmapFrame.Create(new MemoryStream(data), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            width = frame.PixelWidth; height = frame.PixelHeight;
        }

        private static string Reference(CellIndex index)
        {
            string letters = string.Empty;
            for (int c = index.ColumnIndex + 1; c > 0; c = (c - 1) / 26)
                letters = (char)('A' + (c - 1) % 26) + letters;
            return letters + (index.RowIndex + 1).ToString(CultureInfo.InvariantCulture);
        }

        private static CellIndex ParseReference(string reference)
        {
            int column = 0, i = 0;
            for (; i < reference.Length && char.IsLetter(reference[i]); i++)
                column = column * 26 + (char.ToUpperInvariant(reference[i]) - 'A' + 1);
            return new CellIndex(int.Parse(reference.Substring(i), CultureInfo.InvariantCulture) - 1, column - 1);
        }

        internal static string ToHex(ThemableColor color)
        {
            var c = color.LocalValue;
            return string.Format(CultureInfo.InvariantCulture, "{0:X2}{1:X2}{2:X2}{3:X2}", c.A, c.R, c.G, c.B);
        }

        private static ThemableColor ToColor(string hex)
        {
            uint v = uint.Parse(hex.Length == 6 ? "FF" + hex : hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return new ThemableColor(System.Windows.Media.Color.FromArgb((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v));
        }

        /// <summary>The fonts, fills, number formats and cell formats that the exported cells use.</summary>
        private sealed class StyleTable
        {
            private readonly List<string> _fonts = new List<string> { null };
            private readonly List<PatternFill> _fills = new List<PatternFill> { null, null };
            private readonly List<string> _numberFormats = new List<string>();
            private readonly List<Tuple<int, int, uint>> _cellFormats = new List<Tuple<int, int, uint>> { Tuple.Create(0, 0, 0u) };

            public uint Index(CellData data)
            {
                lock (this)
                {
                    int font = 0, fill = 0; uint format = 0;
                    if (data.ForeColor != null)
                    {
                        string hex = ToHex(data.ForeColor);
                        font = _fonts.IndexOf(hex);
                        if (font < 0) { _fonts.Add(hex); font = _fonts.Count - 1; }
                    }
                    if (data.Fill is PatternFill p)
                    {
                        fill = _fills.FindIndex(f => f != null && f.PatternType == p.PatternType && Same(f.PatternColor, p.PatternColor) && Same(f.BackgroundColor, p.BackgroundColor));
                        if (fill < 0) { _fills.Add(p); fill = _fills.Count - 1; }
                    }
                    if (data.Format != null && data.Format.FormatString != "General")
                    {
                        int n = _numberFormats.IndexOf(data.Format.FormatString);
                        if (n < 0) { _numberFormats.Add(data.Format.FormatString); n = _numberFormats.Count - 1; }
                        format = (uint)(164 + n);
                    }
                    var key = Tuple.Create(font, fill, format);
                    int index = _cellFormats.IndexOf(key);
                    if (index < 0) { _cellFormats.Add(key); index = _cellFormats.Count - 1; }
                    return (uint)index;
                }
            }

            private static bool Same(ThemableColor a, ThemableColor b) => a?.LocalValue == b?.LocalValue;

            public X.Stylesheet Build()
            {
                var sheet = new X.Stylesheet();
                if (_numberFormats.Count > 0)
                    sheet.Append(new X.NumberingFormats(_numberFormats.Select((f, i) => new X.NumberingFormat { NumberFormatId = (uint)(164 + i), FormatCode = f })) { Count = (uint)_numberFormats.Count });
                sheet.Append(new X.Fonts(_fonts.Select(f =>
                {
                    // Every exported font is Calibri 11, with only its colour taken from the cell.
                    // Telerik writes the cell's own font family, size and weight.
                    var font = new X.Font(new X.FontSize { Val = 11 });
                    if (f != null) font.Append(new X.Color { Rgb = f });
                    font.Append(new X.FontName { Val = "Calibri" });
                    return font;
                })) { Count = (uint)_fonts.Count });
                var fills = new X.Fills(new X.Fill(new X.PatternFill { PatternType = X.PatternValues.None }),
                    new X.Fill(new X.PatternFill { PatternType = X.PatternValues.Gray125 }));
                foreach (var f in _fills.Skip(2))
                {
                    var pattern = f.PatternType == PatternType.LightUp ? X.PatternValues.LightUp
                        : f.PatternType == PatternType.Gray25Percent ? X.PatternValues.LightGray : X.PatternValues.Solid;
                    var p = new X.PatternFill { PatternType = pattern };
                    if (f.PatternColor != null) p.Append(new X.ForegroundColor { Rgb = ToHex(f.PatternColor) });
                    if (f.BackgroundColor != null) p.Append(new X.BackgroundColor { Rgb = ToHex(f.BackgroundColor) });
                    fills.Append(new X.Fill(p));
                }
                fills.Count = (uint)_fills.Count;
                sheet.Append(fills);
                // Only one empty border is written and no cell refers to another. Cell borders are
                // therefore lost on export, unlike Telerik, which writes them.
                sheet.Append(new X.Borders(new X.Border(new X.LeftBorder(), new X.RightBorder(), new X.TopBorder(), new X.BottomBorder(), new X.DiagonalBorder())) { Count = 1 });
                sheet.Append(new X.CellStyleFormats(new X.CellFormat { NumberFormatId = 0, FontId = 0, FillId = 0, BorderId = 0 }) { Count = 1 });
                sheet.Append(new X.CellFormats(_cellFormats.Select(c => new X.CellFormat
                {
                    NumberFormatId = c.Item3, FontId = (uint)c.Item1, FillId = (uint)c.Item2, BorderId = 0, FormatId = 0,
                    ApplyFont = c.Item1 != 0, ApplyFill = c.Item2 != 0, ApplyNumberFormat = c.Item3 != 0
                })) { Count = (uint)_cellFormats.Count });
                return sheet;
            }
        }
    }
}
