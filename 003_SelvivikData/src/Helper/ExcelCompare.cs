/*
 * Converts, writes and compares spreadsheet files. ConvertXLStoPDF and ConvertXLStoXLSX drive a
 * hidden Excel instance through COM, and each call starts its own instance and hands it to
 * QuitExcel in a finally block. CreateExcelFile writes raw bytes to a uniquely named file under
 * the application's Report folder. ExtractExcelFile and CompareExcelSheets read each file's active
 * sheet with the Telerik xlsx provider into a string table, then walk rows by their first-column
 * key to decide whether any difference exists. PopulateDifferences and
 * PopulateDifferences_workbook build a new workbook whose cells show either the shared value or a
 * "Benchmark : / Result :" pair, shade differing cells in the input workbooks, and copy pictures:
 * benchmark pictures inverted through Transform, and result pictures either made half transparent
 * or, for result-only sheets, inverted. Nearly every method catches exceptions, passes them to
 * Logger4Net.WriteException and returns a fallback value instead of throwing.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Excel = Microsoft.Office.Interop.Excel;
using Selvivik.Common.Logging;
using Selvivik.Common.Configuration;
using System.Threading.Tasks;


namespace Selvivik.Data.Helper
{
    public partial class ExcelCompare
    {
        /// <summary>
        /// Copies the stream from its current position into destPath and leaves the source stream
        /// open for the caller to dispose. Errors such as a bad path or an unreadable stream are
        /// only logged, so the caller gets no signal of failure.
        /// </summary>
        public void CopyStream(Stream stream, string destPath)
        {
            try
            {
                // FileMode.Create truncates an existing file, so anything already at destPath is
                // replaced completely rather than appended to.
                using (var fileStream = new FileStream(destPath, FileMode.Create, FileAccess.Write))
                {
                    stream.CopyTo(fileStream);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Returns the same path it was given whether or not the export succeeded. Any failure in
        /// creating Excel, opening the file or exporting is only logged, and the hidden instance is
        /// still shut down in the finally block.
        /// </summary>
        public string ConvertXLStoPDF(string filepath)
        {
            string value = filepath;
            Excel.Application app = null;
            try
            {
                // Creates the COM class registered under this CLSID and casts it with as. If the
                // object is not an Excel.Application, app stays null and the next line throws into
                // the catch.
                app = Activator.CreateInstance(
                Type.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046"))) as Excel.Application;
                // A hidden window and suppressed alerts keep automation from showing UI or
                // stopping at a prompt that nobody can answer.
                app.Visible = false;
                app.DisplayAlerts = false;
                // Every optional Open argument is Type.Missing, so Excel applies its own defaults
                // for read-only mode, passwords, format and the rest.
                Microsoft.Office.Interop.Excel.Workbook workbook = app.Workbooks.Open(filepath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                // The arguments are: PDF output, the target path, standard quality, include
                // document properties, ignore print areas, no from/to page limits, and do not open
                // the PDF after publishing.
                workbook.ExportAsFixedFormat(Excel.XlFixedFormatType.xlTypePDF, value, Excel.XlFixedFormatQuality.xlQualityStandard, true,
                        true, Type.Missing, Type.Missing, false, Type.Missing);
                // The workbook is closed with default arguments before the finally block quits the
                // application.
                workbook.Close(Missing.Value, Missing.Value, Missing.Value);
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            finally
            {
                // Runs on both success and failure, so a hidden Excel process started above is
                // asked to quit even when Open or the export throws. If creation failed, app is
                // null here and QuitExcel does nothing.
                QuitExcel(app);
            }
            return value;
        }

        /// <summary>
        /// Writes data to a new file named by a fresh GUID plus extension in the Report folder
        /// under ConfigurationHelper.AppDirectory, and returns its full path. extension must carry
        /// its dot; for example ".xlsx" gives a name like Report\{guid}.xlsx. The method returns
        /// string.Empty if that name already exists or if the write throws.
        /// </summary>
        public string CreateExcelFile(byte[] data, string extension)
        {
            string FolderPath = Path.Combine(ConfigurationHelper.AppDirectory, "Report");
            // A new GUID on every call makes a name collision practically impossible, so the
            // existence check below nearly always passes.
            string nfile = Path.Combine(FolderPath, System.Guid.NewGuid().ToString() + extension);


            if (!File.Exists(nfile))
            {
                // Creates the Report folder on first use. CreateDirectory also creates any missing
                // parent folders.
                if (!Directory.Exists(FolderPath))
                {
                    Directory.CreateDirectory(FolderPath);
                }
                try
                {
                    // FileMode.Create would overwrite an existing file, but the File.Exists check
                    // above has already ruled that out for this name.
                    using (var sourceStream = new FileStream(
                        nfile,
                        FileMode.Create, FileAccess.Write))
                    {
                        // Write the data to the local file
                        sourceStream.Write(data, 0, data.Length);

                        // Close file
                        sourceStream.Close();
                        // Returning inside the using block still disposes the stream on the way
                        // out.
                        return nfile;
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
            // Reached only when the generated name already existed or the write threw. Callers
            // must treat an empty string as failure.
            return string.Empty;
        }

        /// <summary>
        /// Opens filepath in a hidden Excel instance and saves a copy beside it in Open XML
        /// workbook format, with the extension changed to .xlsx. It returns that new path; for
        /// example C:\in\a.xls gives C:\in\a.xlsx. If anything fails, value still holds the input
        /// path and that is what comes back.
        /// </summary>
        public string ConvertXLStoXLSX(string filepath)
        {
            string value = filepath;
            Excel.Application app = null;
            try
            {
                app = Activator.CreateInstance(
               Type.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046"))) as Excel.Application;
                app.Visible = false;
                app.DisplayAlerts = false;
                Microsoft.Office.Interop.Excel.Workbook workbook = app.Workbooks.Open(filepath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                // ChangeExtension replaces only the last extension, so "data.v1.xls" becomes
                // "data.v1.xlsx".
                string filepathnew = Path.ChangeExtension(filepath, ".xlsx");
                // xlOpenXMLWorkbook selects the .xlsx format and xlNoChange keeps the access mode.
                // Because DisplayAlerts is off, an existing file at filepathnew is replaced
                // without a prompt.
                workbook.SaveAs(filepathnew, Excel.XlFileFormat.xlOpenXMLWorkbook,
                    Missing.Value, Missing.Value, Missing.Value, Missing.Value,
                    Excel.XlSaveAsAccessMode.xlNoChange,
                    Missing.Value, Missing.Value, Missing.Value, Missing.Value,
                    Missing.Value);
                // value changes only after SaveAs returns. If SaveAs throws, the caller gets the
                // original path back, not a half-written one.
                value = filepathnew;
                workbook.Close(Missing.Value, Missing.Value, Missing.Value);

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Shuts down the hidden instance on every path, including when the workbook failed
                // to open.
                QuitExcel(app);
            }
            return value;
        }

        /// <summary>
        /// Quits the hidden Excel instance and releases it; a failure is logged.
        /// </summary>
        private static void QuitExcel(Excel.Application app)
        {
            // app is null when CreateInstance or the cast failed; then there is no process to
            // quit.
            if (app != null)
            {
                try
                {
                    app.Quit();
                    // Releasing the COM wrapper after Quit drops this runtime's reference to the
                    // Excel object. If Quit throws, control goes straight to the catch and this
                    // release does not run.
                    Marshal.ReleaseComObject(app);
                }
                catch (Exception e)
                {
                    Logger4Net.WriteException(e);
                }
            }
        }

        /// <summary>
        /// Reads every used cell of the file's active sheet into a table, one row a sheet row and
        /// one text column a sheet column. A file that cannot be read sets error and gives an
        /// empty table.
        /// </summary>
        public DataTable ExtractExcelFile(string filename, ref bool error)
        {
            // The table is created before the try, so the caller always receives a table. After a
            // failure it may hold the columns or rows that were added before the exception.
            DataTable table = new DataTable();
            try
            {
                // The xlsx provider reads the Open XML workbook format. Legacy files can be turned
                // into that format first with ConvertXLStoXLSX.
                var provider = new Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx.XlsxFormatProvider();
                Telerik.Windows.Documents.Spreadsheet.Model.Workbook workbook;
                // FileShare.ReadWrite lets the file be read even while another process still holds
                // it open for writing.
                using (var stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // The stream is closed as soon as Import returns; from here on the workbook
                    // lives only in memory.
                    workbook = provider.Import(stream) as Telerik.Windows.Documents.Spreadsheet.Model.Workbook;
                }
                var sheet = workbook.ActiveWorksheet;
                // ToIndex is the zero-based bottom-right used cell, so adding one gives counts. If
                // the last used cell is D10, RowIndex is 9 and ColumnIndex is 3, which gives 10
                // rows and 4 columns named Column1 to Column4. Reading always starts at A1, so
                // leading empty rows and columns appear as empty entries.
                int rows = sheet.UsedCellRange.ToIndex.RowIndex + 1;
                int columns = sheet.UsedCellRange.ToIndex.ColumnIndex + 1;
                for (int j = 0; j < columns; j++)
                {
                    table.Columns.Add("Column" + (j + 1), typeof(string));
                }
                for (int i = 0; i < rows; i++)
                {
                    DataRow row = table.NewRow();
                    for (int j = 0; j < columns; j++)
                    {
                        // Every cell is stored as its raw text in a string column, so later
                        // comparisons are textual: "1.0" and "1" count as different.
                        row[j] = sheet.Cells[i, j].GetValue().Value.RawValue;
                    }
                    table.Rows.Add(row);
                }
            }
            catch (Exception ex)
            {
                // error is only ever set to true here and never reset. A caller that reuses one
                // flag across calls has to clear it first.
                error = true;
                Logger4Net.WriteException(ex);
            }
            return table;
        }

        /// <summary>
        /// Returns true when it finds any difference, when either file cannot be read, or when an
        /// exception occurs. It returns false only when the walk below finds nothing. Rows are
        /// paired by the trimmed text of their first column while both sheets are read in their
        /// stored order. For example, source keys A,B,C against destination keys A,C: A matches and
        /// j becomes 1, B sorts before C and is flagged, C matches and j becomes 2, so the result
        /// is true.
        /// </summary>
        public bool CompareExcelSheets(string filename1, string filename2, ref bool error)
        {
            bool DifferenceisPresent = false;
            try
            {
                DataTable src = ExtractExcelFile(filename1, ref error);
                // A failed first read returns before the second file is touched; error stays true
                // for the caller.
                if (error == true) { return true; }
                DataTable dest = ExtractExcelFile(filename2, ref error);
                if (error == true) { return true; }

                // Select with no filter returns every row in table order, giving indexable arrays
                // for the walk.
                DataRow[] s = src.Select();
                DataRow[] d = dest.Select();
                // j is the position in the destination rows. It advances only when a source key
                // matches, so unmatched destination rows wait for a later source row.
                int j = 0;
                for (int i = 0; i < src.Rows.Count; i++)
                {
                    DataRow rs = s[i];
                    string varkey = rs[0].ToString().Trim();
                    // If source rows remain after every destination row has been matched, d[j]
                    // indexes past the end and the catch returns true.
                    DataRow rd = d[j];
                    string varvalkey = rd[0].ToString().Trim();
                    // CompareTo is culture-sensitive, so the ordering used below follows the
                    // current culture's sort rules rather than raw character codes.
                    if (varkey.CompareTo(varvalkey) == 0)
                    {
                        // Column 0 holds the key, so the value check starts at 1. If the
                        // destination row has fewer columns, the index throws and the catch
                        // returns true. break stops at the first mismatch in this row, but the
                        // outer loop carries on with the remaining rows.
                        for (int k = 1; k < rs.ItemArray.Length; k++)
                        {
                            string vals = rs.ItemArray[k].ToString().Trim();
                            string vald = rd.ItemArray[k].ToString().Trim();
                            if (vals.CompareTo(vald) != 0)
                            {
                                DifferenceisPresent = true;
                                break;
                            }

                        }
                        j++;
                    }
                    else
                    {
                        // A source key that sorts before the destination key has no partner in the
                        // destination and counts as a difference. A key that sorts after it flags
                        // nothing here and leaves j unchanged.
                        if (varkey.CompareTo(varvalkey) < 0)
                        {
                            DifferenceisPresent = true;
                        }
                    }
                }
                // Any destination rows from j onward were never matched by a source key, so each
                // one marks a difference.
                for (int i = j; i < d.Length; i++)
                {
                    DataRow rd = d[i];
                    DifferenceisPresent = true;
                }
                return DifferenceisPresent;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                return true;
            }
        }
        /// <summary>
        /// Imports both xlsx files and builds a one-sheet workbook that compares their active
        /// sheets cell by cell. Equal cells, compared case-insensitively after trimming, show the
        /// benchmark text in black. A differing cell shows both values in red, and the matching
        /// cells in the two imported workbooks get a pink LightUp fill. Pictures from both sheets
        /// are then copied onto the output sheet. Only temp_workbook is returned, and after an
        /// exception it holds whatever was built up to that point.
        /// </summary>
        public Telerik.Windows.Documents.Spreadsheet.Model.Workbook PopulateDifferences(string benchmarkfile, string targetfile)
        {
            // Created before the try, so the caller receives a workbook even when an import fails.
            var temp_workbook = new Telerik.Windows.Documents.Spreadsheet.Model.Workbook();
            temp_workbook.Worksheets.Add();
            var temp_worksheet = temp_workbook.Worksheets[0];
            try
            {
                // These placeholder workbooks are replaced by the imported ones below.
                var benchmark = new Telerik.Windows.Documents.Spreadsheet.Model.Workbook();
                var result = new Telerik.Windows.Documents.Spreadsheet.Model.Workbook();
                var provider = new Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx.XlsxFormatProvider();
                using (var stream = new FileStream(benchmarkfile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    benchmark = provider.Import(stream) as Telerik.Windows.Documents.Spreadsheet.Model.Workbook;
                }
                using (var stream = new FileStream(targetfile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    result = provider.Import(stream) as Telerik.Windows.Documents.Spreadsheet.Model.Workbook;
                }

                // Rows run up to the benchmark sheet's last used row. Result rows below that are
                // not examined.
                for (int i = 0; i < benchmark.ActiveWorksheet.UsedCellRange.ToIndex.RowIndex + 1; i++)
                {

                    // The rows are processed one after another. Within a row, the columns are
                    // handed to Parallel.For, so the order in which that row's cells are written
                    // is not fixed. The column bound comes from the sheet's column collection
                    // rather than its used range.
                    Parallel.For(0, benchmark.ActiveWorksheet.Columns.Count, new ParallelOptions() { MaxDegreeOfParallelism = 1000 }, j =>
                    {

                        var benchmarkValue = benchmark.ActiveWorksheet.Cells[i, j].GetValue().Value.RawValue;
                        var resultValue = result.ActiveWorksheet.Cells[i, j].GetValue().Value.RawValue;
                        // When both cells are empty, the output cell is left untouched and blank.
                        if (string.IsNullOrEmpty(benchmarkValue) && string.IsNullOrEmpty(resultValue))
                        {
                            return;
                        }
                        string msg = string.Empty;

                        Telerik.Windows.Documents.Spreadsheet.Model.ThemableColor fill = new Telerik.Windows.Documents.Spreadsheet.Model.ThemableColor(System.Windows.Media.Color.FromRgb(0, 0, 0));
                        // Convert.ToString turns null into an empty string, and ToUpper with Trim
                        // make "abc " equal to "ABC".
                        if (Convert.ToString(benchmarkValue).ToUpper().Trim() == Convert.ToString(resultValue).ToUpper().Trim())
                        {
                            // For a match, the output keeps the benchmark text in its original
                            // case.
                            msg = benchmarkValue;
                            try
                            {

                                temp_worksheet.Cells[i, j].SetForeColor(fill);

                            }
                            catch { }
                        }
                        else
                        {
                            // Benchmark "10" against result "12" gives a two-line cell reading
                            // "Benchmark : 10" then "Result : 12". An empty side leaves nothing
                            // after its colon.
                            msg = "Benchmark : " + benchmarkValue.ToString() + System.Environment.NewLine + "Result : " + resultValue.ToString();
                            fill = new Telerik.Windows.Documents.Spreadsheet.Model.ThemableColor(System.Windows.Media.Color.FromRgb(255, 0, 0));
                            var borderColor = new Telerik.Windows.Documents.Spreadsheet.Model.ThemableColor(System.Windows.Media.Color.FromRgb(255, 222, 222));
                            var backGroundColor = new Telerik.Windows.Documents.Spreadsheet.Model.ThemableColor(System.Windows.Media.Color.FromRgb(255, 222, 222));
                            // The LightUp pattern uses light pink (255,222,222) for both its
                            // pattern and background colors. It is applied to the imported sheets,
                            // not to the output sheet.
                            var background = new Telerik.Windows.Documents.Spreadsheet.Model.PatternFill(Telerik.Windows.Documents.Spreadsheet.Model.PatternType.LightUp, backGroundColor, borderColor);
                            try
                            {
                                temp_worksheet.Cells[i, j].SetForeColor(fill);
                                benchmark.ActiveWorksheet.Cells[i, j].SetFill(background);
                                result.ActiveWorksheet.Cells[i, j].SetFill(background);

                            }
                            catch { }
                        }
                        // The text is set in its own try so a styling failure above cannot stop
                        // the value from being written.
                        try
                        {
                            temp_worksheet.Cells[i, j].SetValue(msg);
                        }
                        catch { }
                    });
                }
                // The shape collections are copied into ObservableCollection snapshots before they
                // are iterated.
                var benchmarkshape = benchmark.ActiveWorksheet.Shapes;
                var benchmarkshapes = new ObservableCollection<Telerik.Windows.Documents.Spreadsheet.Model.Shapes.FloatingShapeBase>(benchmarkshape.AsEnumerable());

                var resultshape = result.ActiveWorksheet.Shapes;
                var resultshapes = new ObservableCollection<Telerik.Windows.Documents.Spreadsheet.Model.Shapes.FloatingShapeBase>(resultshape.AsEnumerable());

                Telerik.Windows.Documents.Spreadsheet.Model.Shapes.FloatingImage shape = null;
                System.Drawing.Image img = null;
                foreach (var benchmarkshapeitem in benchmarkshapes)
                {
                    // This is a direct cast, so a shape that is not a FloatingImage throws. That
                    // ends the method through the catch, keeping only the pictures copied so far.
                    var nn = (Telerik.Windows.Documents.Spreadsheet.Model.Shapes.FloatingImage)benchmarkshapeitem;
                    var imageSource = nn.ImageSource;
                    // The copy is anchored at the same cell and offsets on the output sheet.
                    shape = new Telerik.Windows.Documents.Spreadsheet.Model.Shapes.FloatingImage(temp_worksheet, benchmarkshapeitem.CellIndex, benchmarkshapeitem.OffsetX, benchmarkshapeitem.OffsetY);
                    // The original bytes and extension are assigned first so that
                    // ImageSource.Extension can be read when the image is re-encoded below.
                    var imagesource = new Telerik.Windows.Documents.Media.ImageSource(imageSource.Data, imageSource.Extension);
                    (shape as Telerik.Windows.Documents.Spreadsheet.Model.Shapes.FloatingImage).ImageSource = imagesource;
                    using (var ms = new MemoryStream(imageSource.Data))
                    {
                        img = System.Drawing.Image.FromStream(ms);
                        // Transform keeps each pixel's alpha, so drawing the inverted copy at 0,0
                        // over the original gives the inverted color on opaque pixels and a blend
                        // on partly transparent ones.
                        System.Drawing.Bitmap bitmapChange = new System.Drawing.Bitmap(img);
                        var bngg = System.Drawing.Graphics.FromImage(bitmapChange);
                        System.Drawing.Bitmap BitmapToChange = new System.Drawing.Bitmap(img);
                        BitmapToChange = Transform(BitmapToChange);
                        bngg.DrawImage(BitmapToChange, new System.Drawing.Point(0, 0));
                        var yupgit = bitmapChange;
                        (shape as Telerik.Windows.Documents.Spreadsheet.Model.Shapes.FloatingImage).ImageSource = new Telerik.Windows.Documents.Media.ImageSource(imageToByteArray(yupgit, "." + (shape as Telerik.Windows.Documents.Spreadsheet.Model.Shapes.FloatingImage).ImageSource.Extension), (shape as Telerik.Windows.Documents.Spreadsheet.Model.Shapes.FloatingImage).ImageSource.Extension);
                        temp_worksheet.Shapes.Add(shape);
                    }
                }
                foreach (var resultshapeitem in resultshapes)
                {
                    var nn = (Telerik.Windows.Documents.Spreadsheet.Model.Shapes.FloatingImage)resultshapeitem;
                    var imageSource = nn.ImageSource;
                    shape = new Telerik.Windows.Documents.Spreadsheet.Model.Shapes.FloatingImage(temp_worksheet, resultshapeitem.CellIndex, resultshapeitem.OffsetX, resultshapeitem.OffsetY);
                    var imagesource = new Telerik.Windows.Documents.Media.ImageSource(imageSource.Data, imageSource.Extension);
                    (shape as Telerik.Windows.Documents.Spreadsheet.Model.Shapes.FloatingImage).ImageSource = imagesource;
                    using (var ms = new MemoryStream(imageSource.Data))
                    {
                        img = System.Drawing.Image.FromStream(ms);
                        System.Drawing.Bitmap bitmapChange = new System.Drawing.Bitmap(img);
                        var bngg = System.Drawing.Graphics.FromImage(bitmapChange);
                        System.Drawing.Bitmap BitmapToChange = new System.Drawing.Bitmap(img);

                        // The colors of the pixels at (0,0) and (1,1) are taken as background
                        // colors. MakeTransparent clears every pixel of each color, so a picture
                        // with a white corner loses all of its white. A picture narrower or
                        // shorter than two pixels makes GetPixel(1,1) throw.
                        System.Drawing.Color trans = BitmapToChange.GetPixel(0, 0);
                        System.Drawing.Color trans2 = BitmapToChange.GetPixel(1, 1);
                        BitmapToChange.MakeTransparent(trans);
                        BitmapToChange.MakeTransparent(trans2);
                        const float transparency = 0.5f;
                        var cm = new System.Drawing.Imaging.ColorMatrix();
                        // Matrix33 scales alpha, so 0.5 turns a fully opaque pixel (255) into
                        // about 127.
                        cm.Matrix33 = transparency;

                        var ia = new System.Drawing.Imaging.ImageAttributes();
                        ia.SetColorMatrix(cm);
                        // The same matrix is registered for the default category and for the
                        // bitmap category.
                        ia.SetColorMatrix(cm, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);

                        //Create a new (blank) bitmap
                        var Out = new System.Drawing.Bitmap(BitmapToChange.Width, BitmapToChange.Height);

                        //Create a new graphics object on our new (blank) bitmap
                        bngg = System.Drawing.Graphics.FromImage(Out);

                        //Draw our image using the ImageAttributes object
                        bngg.DrawImage(BitmapToChange, new System.Drawing.Rectangle(0, 0, Out.Width, Out.Height), 0, 0, Out.Width, Out.Height, System.Drawing.GraphicsUnit.Pixel, ia);
                        var g = Out;
                        (shape as Telerik.Windows.Documents.Spreadsheet.Model.Shapes.FloatingImage).ImageSource = new Telerik.Windows.Documents.Media.ImageSource(imageToByteArray(g, "." + (shape as Telerik.Windows.Documents.Spreadsheet.Model.Shapes.FloatingImage).ImageSource.Extension), (shape as Telerik.Windows.Documents.Spreadsheet.Model.Shapes.FloatingImage).ImageSource.Extension);
                        temp_worksheet.Shapes.Add(shape);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            // Returned even after an exception, holding whatever cells and pictures were written
            // up to that point.
            return temp_workbook;
        }
        /// <summary>
        /// Builds an output workbook that pairs the two workbooks' sheets by name. A benchmark
        /// sheet with no partner becomes "BM_" plus its name, with each value shown as "Benchmark :
        /// x". A paired sheet keeps its name, or becomes "DIFF_" plus its name once any cell
        /// differs. A result sheet with no partner becomes "RS_" plus its name. The caller's
        /// workbooks are changed too: differing cells get a pink fill, and a single-sheet pair may
        /// be renamed.
        /// </summary>
        public Telerik.Windows.Documents.Spreadsheet.Model.Workbook PopulateDifferences_workbook(Telerik.Windows.Documents.Spreadsheet.Model.Workbook Benchmark, Telerik.Windows.Documents.Spreadsheet.Model.Workbook Result)
        {
            var Benchmark_sheets = Benchmark.Worksheets.ToArray();
            var Result_sheets = Result.Worksheets.ToArray();
            var temp_workbook = new Telerik.Windows.Documents.Spreadsheet.Model.Workbook();
            try
            {
                
                // count is the index of the next output sheet. It grows once per benchmark sheet
                // and once per result-only sheet, so Worksheets[count] is always the sheet just
                // added.
                var count = 0;
                Telerik.Windows.Documents.Spreadsheet.Model.Shapes.FloatingImage shape = null;
                System.Drawing.Image img = null;
                try
                {
                    // When each workbook has exactly one sheet and either name does not parse as a
                    // GUID, both sheets are renamed Sheet_0 so they pair up. Both branches of the
                    // name check do the same thing. For example "Sheet1" against "Report" become a
                    // compared pair; two GUID names are left as they are.
                    if (Benchmark_sheets.Count() == 1 && Result_sheets.Count() == 1)
                    {
                        var sheet = (Result_sheets).Where(r => (r.Name) == (Benchmark_sheets[0].Name)).FirstOrDefault();
                        if (sheet == null)
                        {
                            Guid guid1, guid2;
                            if (!Guid.TryParse(Benchmark_sheets[0].Name, out guid1))
                                guid1 = Guid.Empty;
                            if (!Guid.TryParse(Result_sheets[0].Name, out guid2))
                                guid2 = Guid.Empty;
                            if (guid1 == Guid.Empty || guid2 == Guid.Empty)
                            {
                                Benchmark_sheets[0].Name = "Sheet_0";
                                Result_sheets[0].Name = "Sheet_0";
                            }
                        }
                        else
                        {
                            Guid guid1, guid2;
                            if (!Guid.TryParse(Benchmark_sheets[0].Name, out guid1))
                                guid1 = Guid.Empty;
                            if (!Guid.TryParse(Result_sheets[0].Name, out guid2))
                                guid2 = Guid.Empty;
                            if (guid1 == Guid.Empty || guid2 == Guid.Empty)
                            {
                                Benchmark_sheets[0].Name = "Sheet_0";
                                Result_sheets[0].Name = "Sheet_0";
                            }
                        }
                    }
                }
                catch { }
                foreach (var benchmarkSheet in Benchmark_sheets)
                {
                    var benchmarkshape = benchmarkSheet.Shapes;
                    var benchmarkshapes = new ObservableCollection<Telerik.Windows.Documents.Spreadsheet.Model.Shapes.FloatingShapeBase>(benchmarkshape.AsEnumerable());
                    // This stays empty for a benchmark-only sheet, so only its own pictures are
                    // copied.
                    var resultshapes = new ObservableCollection<Telerik.Windows.Documents.Spreadsheet.Model.Shapes.FloatingShapeBase>();
                    var worksheet_Name = benchmarkSheet.Name;
                    var resultWorksheet = (Result_sheets.Where(r => (r.Name) == (worksheet_Name))).FirstOrDefault();
                    // The sheet is added and then fetched by count, which matches the index it was
                    // just given.
                    temp_workbook.Worksheets.Add();
                    var temp_worksheet = temp_workbook.Worksheets[count];
                    if (resultWorksheet == null)
                    {
                        // A benchmark sheet named "Data" with no result partner produces
                        // "BM_Data".
                        temp_worksheet.Name = "BM_" + worksheet_Name;

                        for (int i = 0; i < benchmarkSheet.UsedCellRange.ToIndex.RowIndex + 1; i++)
                        {

                            // MaxDegreeOfParallelism 1 runs the columns one at a time, which in
                            // effect makes this a sequential loop.
                            Parallel.For(0, benchmarkSheet.Columns.Count, new ParallelOptions() { MaxDegreeOfParallelism = 1 }, j =>
                            {
                                var benchmarkValue = benchmarkSheet.Cells[i, j].GetValue().Value.RawValue;

                                if (string.IsNullOrEmpty(benchmarkValue))
                                {
                                    return;
                                }
                                string msg = string.Empty;
                                msg = "Benchmark : " + benchmarkValue.ToString();
                                Telerik.Windows.Documents.Spreadsheet.Model.ThemableColor fill = new Telerik.Windows.Documents.Spreadsheet.Model.ThemableColor(System.Windows.Media.Color.FromRgb(0, 0, 0));

                                fill = new Telerik.Windows.Documents.Spreadsheet.Model.ThemableColor(System.Windows.Media.Color.FromRgb(255, 0, 0));
                                var borderColor = new Telerik.Windows.Documents.Spreadsheet.Model.ThemableColor(System.Windows.Media.Color.FromRgb(255, 222, 222));
                                var backGroundColor = new Telerik.Windows.Documents.Spreadsheet.Model.ThemableColor(System.Windows.Media.Color.FromRgb(255, 222, 222));
                                var background = new Telerik.Windows.Documents.Spreadsheet.Model.PatternFill(Telerik.Windows.Documents.Spreadsheet.Model.PatternType.LightUp, backGroundColor, borderColor);
                                try
                                {
                                    // Each populated cell gets a custom row height of 35 and a
                                    // column width of 90, so the longer text stays readable.
                                    temp_worksheet.Rows[i].SetHeight(new Telerik.Windows.Documents.Spreadsheet.Model.RowHeight(35, true));
                                }
                                catch { }
                                try
                                {
                                    temp_worksheet.Columns[j].SetWidth(new Telerik.Windows.Documents.Spreadsheet.Model.ColumnWidth(90, true));
                                }
                                catch { }
                                try
                                {
                                    temp_worksheet.Cells[i, j].SetForeColor(fill);
                                    // The red tab marks a sheet that exists only in the benchmark
                                    // workbook.
                                    temp_worksheet.ViewState.TabColor = fill;
                                    benchmarkSheet.Cells[i, j].SetFill(background);
                                }
                                catch { }
                                try
                                {
                                    temp_worksheet.Cells[i, j].SetValue(msg);
                                    // Copying the benchmark cell's number format lets dates and
                                    // numbers in the output keep their display format.
                                    temp_worksheet.Cells[i, j].SetFormat(benchmarkSheet.Cells[i, j].GetFormat().Value);
                                }
                                catch { }
                            });
                        }
                    }



                    else
                    {
                        // The plain name stays only until the first differing cell renames the
                        // sheet below.
                        temp_worksheet.Name = worksheet_Name;
                        var Resulttemp_Wrksheet = (Result_sheets.Where(r => (r.Name) == worksheet_Name)).FirstOrDefault();
                        var resultshape = Resulttemp_Wrksheet.Shapes;
                        resultshapes = new ObservableCollection<Telerik.Windows.Documents.Spreadsheet.Model.Shapes.FloatingShapeBase>(resultshape.AsEnumerable());

                        // Rows run to the larger of the two last used rows. Last rows 9 and 14
                        // give rows 0 to 14, so extra rows on either side are shown as
                        // differences. The columns still follow the benchmark sheet.
                        for (int i = 0; i < Math.Max(benchmarkSheet.UsedCellRange.ToIndex.RowIndex, Resulttemp_Wrksheet.UsedCellRange.ToIndex.RowIndex) + 1; i++)
                        {

                            Parallel.For(0, benchmarkSheet.Columns.Count, new ParallelOptions() { MaxDegreeOfParallelism = 1 }, j =>
                            {
                                var benchmarkValue = benchmarkSheet.Cells[i, j].GetValue().Value.RawValue;
                                var resultValue = Resulttemp_Wrksheet.Cells[i, j].GetValue().Value.RawValue;
                                if (string.IsNullOrEmpty(benchmarkValue) && string.IsNullOrEmpty(resultValue))
                                {
                                    return;
                                }
                                string msg = string.Empty;

                                Telerik.Windows.Documents.Spreadsheet.Model.ThemableColor fill = new Telerik.Windows.Documents.Spreadsheet.Model.ThemableColor(System.Windows.Media.Color.FromRgb(0, 0, 0));
                                // The test is the same as in PopulateDifferences: case-insensitive
                                // after trimming, with null treated as empty.
                                if (Convert.ToString(benchmarkValue).ToUpper().Trim() == Convert.ToString(resultValue).ToUpper().Trim())
                                {
                                    msg = benchmarkValue;
                                    try
                                    {
                                        temp_worksheet.Cells[i, j].SetForeColor(fill);
                                    }
                                    catch { }
                                }
                                else
                                {
                                    msg = "Benchmark : " + benchmarkValue.ToString() + System.Environment.NewLine + "Result : " + resultValue.ToString();
                                    fill = new Telerik.Windows.Documents.Spreadsheet.Model.ThemableColor(System.Windows.Media.Color.FromRgb(255, 0, 0));
                                    // Every difference sets the same tab color and name, so only
                                    // the first one changes anything. A sheet "Data" becomes
                                    // "DIFF_Data".
                                    temp_worksheet.ViewState.TabColor = fill;
                                    temp_worksheet.Name = "DIFF_" + worksheet_Name;
                                    var borderColor = new Telerik.Windows.Documents.Spreadsheet.Model.ThemableColor(System.Windows.Media.Color.FromRgb(255, 222, 222));
                                    var backGroundColor = new Telerik.Windows.Documents.Spreadsheet.Model.ThemableColor(System.Windows.Media.Color.FromRgb(255, 222, 222));
                                    var background = new Telerik.Windows.Documents.Spreadsheet.Model.PatternFill(Telerik.Windows.Documents.Spreadsheet.Model.PatternType.LightUp, backGroundColor, borderColor);
                                    try
                                    {
                                        // Only differing cells change the row height and column
                                        // width, so rows where everything matches keep their
                                        // default size.
                                        temp_worksheet.Rows[i].SetHeight(new Telerik.Windows.Documents.Spreadsheet.Model.RowHeight(35, true));
                                    }
                                    catch { }
                                    try
                                    {
                                        temp_worksheet.Columns[j].SetWidth(new Telerik.Windows.Documents.Spreadsheet.Model.ColumnWidth(90, true));
                                    }
                                    catch { }
                                    try
                                    {
                                        temp_worksheet.Cells[i, j].SetForeColor(fill);
                                        benchmarkSheet.Cells[i, j].SetFill(background);
                                        Resulttemp_Wrksheet.Cells[i, j].SetFill(background);
                                        temp_worksheet.ViewState.TabColor = fill;
                                    }
                                    catch { }
                                }
                                try
                                {
                                    temp_worksheet.Cells[i, j].SetValue(msg);
                                    temp_worksheet.Cells[i, j].SetFormat(benchmarkSheet.Cells[i, j].GetFormat().Value);
                                }
                                catch { }
                            });
                        }
                    }
                    foreach (var benchmarkshapeitem in benchmarkshapes)
                    {
                        // The as cast with continue skips shapes that are not pictures, such as
                        // charts.
                        var nn = benchmarkshapeitem as Telerik.Windows.Documents.Spreadsheet.Model.Shapes.FloatingImage;
                        if (nn == null)
                            continue;
                        var imageSource = nn.ImageSource;
                        shape = new Telerik.Windows.Documents.Spreadsheet.Model.Shapes.FloatingImage(temp_worksheet, benchmarkshapeitem.CellIndex, benchmarkshapeitem.OffsetX, benchmarkshapeitem.OffsetY);
                        var imagesource = new Telerik.Windows.Documents.Media.ImageSource(imageSource.Data, imageSource.Extension);
                        (shape as Telerik.Windows.Documents.Spreadsheet.Model.Shapes.FloatingImage).ImageSource = imagesource;
                        using (var ms = new MemoryStream(imageSource.Data))
                        {
                            img = System.Drawing.Image.FromStream(ms);
                            System.Drawing.Bitmap bitmapChange = new System.Drawing.Bitmap(img);
                            var bngg = System.Drawing.Graphics.FromImage(bitmapChange);
                            System.Drawing.Bitmap BitmapToChange = new System.Drawing.Bitmap(img);
                            BitmapToChange = Transform(BitmapToChange);
                            bngg.DrawImage(BitmapToChange, new System.Drawing.Point(0, 0));
                            var yupgit = bitmapChange;
                            (shape as Telerik.Windows.Documents.Spreadsheet.Model.Shapes.FloatingImage).ImageSource = new Telerik.Windows.Documents.Media.ImageSource(imageToByteArray(yupgit, "." + (shape as Telerik.Windows.Documents.Spreadsheet.Model.Shapes.FloatingImage).ImageSource.Extension), (shape as Telerik.Windows.Documents.Spreadsheet.Model.Shapes.FloatingImage).ImageSource.Extension);
                            temp_worksheet.Shapes.Add(shape);
                        }
                    }
                    // Pictures from the paired result sheet are made half transparent, unlike the
                    // inverted benchmark pictures, so the two sets can be told apart on the output
                    // sheet.
                    foreach (var resultshapeitem in resultshapes)
                    {
                        var nn = resultshapeitem as Telerik.Windows.Documents.Spreadsheet.Model.Shapes.FloatingImage;
                        if (nn == null)
                            continue;
                        var imageSource = nn.ImageSource;
                        shape = new Telerik.Windows.Documents.Spreadsheet.Model.Shapes.FloatingImage(temp_worksheet, resultshapeitem.CellIndex, resultshapeitem.OffsetX, resultshapeitem.OffsetY);
                        var imagesource = new Telerik.Windows.Documents.Media.ImageSource(imageSource.Data, imageSource.Extension);
                        (shape as Telerik.Windows.Documents.Spreadsheet.Model.Shapes.FloatingImage).ImageSource = imagesource;
                        using (var ms = new MemoryStream(imageSource.Data))
                        {
                            img = System.Drawing.Image.FromStream(ms);
                            System.Drawing.Bitmap bitmapChange = new System.Drawing.Bitmap(img);
                            var bngg = System.Drawing.Graphics.FromImage(bitmapChange);
                            System.Drawing.Bitmap BitmapToChange = new System.Drawing.Bitmap(img);
                            System.Drawing.Color trans = BitmapToChange.GetPixel(0, 0);
                            System.Drawing.Color trans2 = BitmapToChange.GetPixel(1, 1);
                            BitmapToChange.MakeTransparent(trans);
                            BitmapToChange.MakeTransparent(trans2);
                            const float transparency = 0.5f;
                            var cm = new System.Drawing.Imaging.ColorMatrix();
                            cm.Matrix33 = transparency;

                            var ia = new System.Drawing.Imaging.ImageAttributes();
                            ia.SetColorMatrix(cm);
                            ia.SetColorMatrix(cm, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);

                            //Create a new (blank) bitmap
                            var Out = new System.Drawing.Bitmap(BitmapToChange.Width, BitmapToChange.Height);

                            //Create a new graphics object on our new (blank) bitmap
                            bngg = System.Drawing.Graphics.FromImage(Out);

                            //Draw our image using the ImageAttributes object
                            bngg.DrawImage(BitmapToChange, new System.Drawing.Rectangle(0, 0, Out.Width, Out.Height), 0, 0, Out.Width, Out.Height, System.Drawing.GraphicsUnit.Pixel, ia);
                            var g = Out;
                            (shape as Telerik.Windows.Documents.Spreadsheet.Model.Shapes.FloatingImage).ImageSource = new Telerik.Windows.Documents.Media.ImageSource(imageToByteArray(g, "." + (shape as Telerik.Windows.Documents.Spreadsheet.Model.Shapes.FloatingImage).ImageSource.Extension), (shape as Telerik.Windows.Documents.Spreadsheet.Model.Shapes.FloatingImage).ImageSource.Extension);
                            temp_worksheet.Shapes.Add(shape);
                        }
                    }
                    // Advances once per benchmark sheet, whether or not it had a partner.
                    count += 1;
                }
                // Paired sheets were handled in the loop above, so this pass only adds result
                // sheets whose names have no benchmark match.
                foreach (var resultSheet in Result_sheets)
                {
                    var worksheet_Name = resultSheet.Name;
                    // This lookup runs after any Sheet_0 renaming, so a renamed single-sheet pair
                    // counts as matched here.
                    var r2 = Benchmark_sheets.Where(r => (r.Name) == (worksheet_Name)).FirstOrDefault();
                    var resultshape = resultSheet.Shapes;
                    var resultshapes = new ObservableCollection<Telerik.Windows.Documents.Spreadsheet.Model.Shapes.FloatingShapeBase>(resultshape.AsEnumerable());
                    if (r2 == null)
                    {
                        temp_workbook.Worksheets.Add();
                        var temp_worksheet = temp_workbook.Worksheets[count];
                        // A result sheet "Data" with no benchmark partner produces "RS_Data".
                        temp_worksheet.Name = "RS_" + worksheet_Name;

                        for (int i = 0; i < resultSheet.UsedCellRange.ToIndex.RowIndex + 1; i++)
                        {

                            Parallel.For(0, resultSheet.Columns.Count, new ParallelOptions() { MaxDegreeOfParallelism = 1 }, j =>
                            {
                                var resultValue = resultSheet.Cells[i, j].GetValue().Value.RawValue;
                                if (string.IsNullOrEmpty(resultValue))
                                {
                                    return;
                                }
                                string msg = string.Empty;
                                msg = "Result : " + resultValue.ToString();
                                Telerik.Windows.Documents.Spreadsheet.Model.ThemableColor fill = new Telerik.Windows.Documents.Spreadsheet.Model.ThemableColor(System.Windows.Media.Color.FromRgb(0, 0, 0));
                                fill = new Telerik.Windows.Documents.Spreadsheet.Model.ThemableColor(System.Windows.Media.Color.FromRgb(255, 0, 0));

                                temp_worksheet.ViewState.TabColor = fill;

                                var borderColor = new Telerik.Windows.Documents.Spreadsheet.Model.ThemableColor(System.Windows.Media.Color.FromRgb(255, 222, 222));
                                var backGroundColor = new Telerik.Windows.Documents.Spreadsheet.Model.ThemableColor(System.Windows.Media.Color.FromRgb(255, 222, 222));
                                var background = new Telerik.Windows.Documents.Spreadsheet.Model.PatternFill(Telerik.Windows.Documents.Spreadsheet.Model.PatternType.LightUp, backGroundColor, borderColor);
                                try
                                {
                                    temp_worksheet.Rows[i].SetHeight(new Telerik.Windows.Documents.Spreadsheet.Model.RowHeight(35, true));
                                }
                                catch { }
                                try
                                {
                                    temp_worksheet.Columns[j].SetWidth(new Telerik.Windows.Documents.Spreadsheet.Model.ColumnWidth(90, true));
                                }
                                catch { }
                                try
                                {
                                    temp_worksheet.Cells[i, j].SetForeColor(fill);
                                    // The pink fill is applied to the caller's result sheet
                                    // itself.
                                    resultSheet.Cells[i, j].SetFill(background);
                                    temp_worksheet.ViewState.TabColor = fill;
                                }
                                catch { }
                                try
                                {
                                    temp_worksheet.Cells[i, j].SetValue(msg);
                                    temp_worksheet.Cells[i, j].SetFormat(resultSheet.Cells[i, j].GetFormat().Value);
                                }
                                catch { }
                            });
                        }
                        // Pictures on result-only sheets are inverted through Transform, like
                        // benchmark pictures, rather than made half transparent.
                        foreach (var resultshapeitem in resultshapes)
                        {
                            var nnw = resultshapeitem as Telerik.Windows.Documents.Spreadsheet.Model.Shapes.FloatingImage;
                            if (nnw == null)
                                continue;
                            var imageSource = nnw.ImageSource;
                            shape = new Telerik.Windows.Documents.Spreadsheet.Model.Shapes.FloatingImage(temp_worksheet, resultshapeitem.CellIndex, resultshapeitem.OffsetX, resultshapeitem.OffsetY);
                            var imagesource = new Telerik.Windows.Documents.Media.ImageSource(imageSource.Data, imageSource.Extension);
                            (shape as Telerik.Windows.Documents.Spreadsheet.Model.Shapes.FloatingImage).ImageSource = imagesource;
                            using (var ms = new MemoryStream(imageSource.Data))
                            {
                                img = System.Drawing.Image.FromStream(ms);
                                System.Drawing.Bitmap bitmapChange = new System.Drawing.Bitmap(img);
                                var bngg = System.Drawing.Graphics.FromImage(bitmapChange);
                                System.Drawing.Bitmap BitmapToChange = new System.Drawing.Bitmap(img);
                                BitmapToChange = Transform(BitmapToChange);
                                bngg.DrawImage(BitmapToChange, new System.Drawing.Point(0, 0));
                                var yupgit = bitmapChange;
                                (shape as Telerik.Windows.Documents.Spreadsheet.Model.Shapes.FloatingImage).ImageSource = new Telerik.Windows.Documents.Media.ImageSource(imageToByteArray(yupgit, "." + (shape as Telerik.Windows.Documents.Spreadsheet.Model.Shapes.FloatingImage).ImageSource.Extension), (shape as Telerik.Windows.Documents.Spreadsheet.Model.Shapes.FloatingImage).ImageSource.Extension);
                                temp_worksheet.Shapes.Add(shape);
                            }
                        }
                        // Advances only when an output sheet was actually added.
                        count += 1;
                    }
                }
            }
            catch (Exception ex)
            {
                // Whatever sheets were built before the exception are still returned.
                Logger4Net.WriteException(ex);
            }
            return temp_workbook;
        }

        /// <summary>
        /// Returns a new bitmap of the same size with each color channel inverted and alpha kept;
        /// Source itself is not changed. In the matrix, each channel is multiplied by -1 and then
        /// offset by 1 in the last row, so (200,50,0) becomes (55,205,255). The Graphics object is
        /// disposed here, but the returned bitmap belongs to the caller.
        /// </summary>
        public System.Drawing.Bitmap Transform(System.Drawing.Bitmap Source)
        {
            var result = new System.Drawing.Bitmap(Source.Width, Source.Height);
            var g = System.Drawing.Graphics.FromImage(result);
            System.Drawing.Imaging.ColorMatrix cm = new System.Drawing.Imaging.ColorMatrix(new float[][]{new float[]{-1,0,0,0,0},
                                                                      new float[]{0,-1,0,0,0},
                                                                      new float[]{0,0,-1,0,0},
                                                                      new float[]{0,0,0,1,0},
                                                                      new float[]{1,1,1,0,1}});
            var ia = new System.Drawing.Imaging.ImageAttributes();
            ia.SetColorMatrix(cm);
            g.DrawImage(Source, new System.Drawing.Rectangle(0, 0, Source.Width, Source.Height), 0, 0, Source.Width, Source.Height, System.Drawing.GraphicsUnit.Pixel, ia);
            g.Dispose();
            return result;
        }

        /// <summary>
        /// Encodes the image in the format picked from extension and returns the bytes. extension
        /// needs its dot, for example ".png". A null, empty or unsupported extension makes
        /// GetImageFormat throw before anything is saved.
        /// </summary>
        public byte[] imageToByteArray(System.Drawing.Image imageIn, string extension)
        {
            using (var ms = new MemoryStream())
            {
                imageIn.Save(ms, GetImageFormat(extension));
                return ms.ToArray();
            }
        }
        private static System.Drawing.Imaging.ImageFormat GetImageFormat(string extension)
        {
            // A null or empty extension is rejected with ArgumentException, and the message then
            // contains an empty value.
            if (string.IsNullOrEmpty(extension))
                throw new ArgumentException(string.Format("Unable to determine file extension: {0}", extension));

            // ToLower makes the match case-insensitive, so ".PNG" works, while "png" without a dot
            // reaches the default case.
            switch (extension.ToLower())
            {
                case ".bmp":
                    return System.Drawing.Imaging.ImageFormat.Bmp;

                case ".gif":
                    return System.Drawing.Imaging.ImageFormat.Gif;

                case ".ico":
                    return System.Drawing.Imaging.ImageFormat.Icon;

                // Both common spellings of the JPEG extension map to the same format.
                case ".jpg":
                case ".jpeg":
                    return System.Drawing.Imaging.ImageFormat.Jpeg;

                case ".png":
                    return System.Drawing.Imaging.ImageFormat.Png;

                case ".tif":
                case ".tiff":
                    return System.Drawing.Imaging.ImageFormat.Tiff;

                case ".wmf":
                    return System.Drawing.Imaging.ImageFormat.Wmf;

                default:
                    // Any other extension, such as ".emf" or ".svg", throws NotSupportedException.
                    throw new NotSupportedException();
            }
        }
    }
}
