/*
 * Compares the active worksheets of two spreadsheet workbooks cell by cell and builds a third
 * workbook that shows where they agree and where they differ. The refresh command first clears the
 * Differences workbook, then runs PopulateDifferences on a worker thread. That method reads
 * Benchmark and Result, shades mismatched cells in both of them, and writes each cell's value or a
 * two-line benchmark/result text into a fresh sheet. It then copies floating images from both
 * source sheets into that sheet: benchmark images are colour-inverted, and result images get their
 * corner colours made transparent and their opacity halved. A separate helper writes a byte array
 * to a uniquely named file under a report folder.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Selvivik.Entities;
using Selvivik.Common.Command;
using Telerik.Windows.Documents.Spreadsheet.Model;
using Telerik.Windows.Documents.Spreadsheet.Model.Shapes;
using System.IO;
using Selvivik.Common.Logging;
using Selvivik.Common.Configuration;
using System.Drawing;
using System.Threading.Tasks;

namespace Selvivik.CommonControls.ViewModel
{
    /// <summary>
    /// Each workbook property creates an empty workbook on first read if none was assigned, so the
    /// comparison never sees a null workbook, and each setter raises a change notification for data
    /// binding.
    /// </summary>
    public class ExcelDifferencesViewModel : SelvivikViewModelBase
    {
        private DelegateCommand<object> _RefreshDifferenceCommand;
        private IsBusyModel _Is_busyModel;
        private Workbook _Benchmark;
        private Workbook _Result;
        private Workbook _Differences;




        public DelegateCommand<object> RefreshDifferenceCommand

        {

            get

            {

                if (_RefreshDifferenceCommand == null)

                {

                    // The command is built on first access and then reused; its parameter reaches
                    // RefreshDifference but is not read there.
                    _RefreshDifferenceCommand = new DelegateCommand<object>(RefreshDifference);

                }

                return _RefreshDifferenceCommand;

            }

        }
        public IsBusyModel Is_BusyModel

        {

            get

            {

                if (_Is_busyModel == null)

                {

                    _Is_busyModel = new IsBusyModel();

                }

                return _Is_busyModel;

            }

            set

            {

                _Is_busyModel = value;

                OnPropertyChanged(() => Is_BusyModel);

            }

        }
        public Workbook Benchmark

        {

            get

            {

                if (_Benchmark == null)

                {

                    _Benchmark = new Workbook();

                }

                return _Benchmark;

            }

            set

            {

                _Benchmark = value;

                OnPropertyChanged(() => Benchmark);

            }

        }

        public Workbook Result

        {

            get

            {

                if (_Result == null)

                {

                    _Result = new Workbook();

                }

                return _Result;

            }

            set

            {

                _Result = value;

                OnPropertyChanged(() => Result);

            }

        }


        public Workbook Differences

        {

            get

            {

                if (_Differences == null)

                {

                    _Differences = new Workbook();

                }

                return _Differences;

            }

            set

            {

                _Differences = value;

                OnPropertyChanged(() => Differences);

            }

        }

        #region Command Functions

        /// <summary>
        /// Any exception from the background comparison is awaited here and logged, so the command
        /// never throws to its caller.
        /// </summary>
        async private void RefreshDifference(object obj)
        {
            try
            {
                // Resetting first means the view shows an empty workbook while the comparison
                // runs, until PopulateDifferences assigns the filled one at its end.
                Differences = new Workbook();
                await Task.Run(PopulateDifferences);
                
            }
            catch(Exception e)
            {
                Logger4Net.WriteException(e);
            }
        }

        #endregion
        #region Differences

        /// <summary>
        /// Runs on a pool thread when started from the command, and changes the fills of Benchmark
        /// and Result in place as well as building the new sheet.
        /// </summary>
        public void PopulateDifferences()
        {
            // The output is built in a local workbook and published only at the end, so
            // Differences never holds a half-filled sheet.
            Workbook temp_workbook = new Workbook();
            temp_workbook.Worksheets.Add();
            Worksheet temp_worksheet = temp_workbook.Worksheets[0];
            // The row bound is the larger last used row index of the two sheets plus one, so the last used row is included;
            // columns run over the sheet's full column count, not just the used range.
            for (int i = 0; i < Math.Max(Benchmark.ActiveWorksheet.UsedCellRange.ToIndex.RowIndex, Result.ActiveWorksheet.UsedCellRange.ToIndex.RowIndex) + 1; i++)
            {
                // MaxDegreeOfParallelism of 1 makes the columns run one at a time, so writes to
                // the shared sheets never overlap; Benchmark's column count is used for both
                // sheets.
                Parallel.For(0, Benchmark.ActiveWorksheet.Columns.Count, new ParallelOptions { MaxDegreeOfParallelism = 1 }, j =>
                {
                    string benchmarkVal = Benchmark.ActiveWorksheet.Cells[i, j].GetValue().Value.RawValue;
                    string resultVal = Result.ActiveWorksheet.Cells[i, j].GetValue().Value.RawValue;
                    // A cell empty in both sheets is skipped and stays unset in the output.
                    if (String.IsNullOrEmpty(benchmarkVal) && String.IsNullOrEmpty(resultVal))
                        return;

                    string difference = string.Empty;
                    ThemableColor foreColor = new ThemableColor(System.Windows.Media.Color.FromRgb(0, 0, 0));
                    // The match ignores case and surrounding spaces, so " abc" and "ABC" count as
                    // equal, and the benchmark's raw value is what gets written.
                    if (Convert.ToString(benchmarkVal).ToUpper().Trim() == Convert.ToString(resultVal).ToUpper().Trim())
                    {
                        difference = benchmarkVal;
                        try { temp_worksheet.Cells[i, j].SetForeColor(foreColor); } catch { }
                    }
                    else
                    {
                        // For a benchmark value of 10 and a result of 12, the cell text becomes
                        // "Benchmark : 10", a line break, then "Result : 12".
                        difference = "Benchmark : " + benchmarkVal.ToString() + Environment.NewLine + "Result : " + resultVal.ToString();
                        foreColor = new ThemableColor(System.Windows.Media.Color.FromRgb(255, 0, 0));
                        var backColor = new ThemableColor(System.Windows.Media.Color.FromRgb(255, 222, 222));
                        var fillColor = new ThemableColor(System.Windows.Media.Color.FromRgb(255, 222, 222));
                        // The same light-red 25% grey pattern goes on the matching cell of both
                        // source sheets, so the mismatch also shows in the Benchmark and Result
                        // workbooks.
                        IFill fill = new PatternFill(PatternType.Gray25Percent, backColor, fillColor);
                        try
                        {
                            temp_worksheet.Cells[i, j].SetForeColor(foreColor);
                            Benchmark.ActiveWorksheet.Cells[i, j].SetFill(fill);
                            Result.ActiveWorksheet.Cells[i, j].SetFill(fill);
                        }
                        catch { }
                    }
                    // Every cell that was not skipped receives either the matched value or the
                    // two-line mismatch text.
                    try { temp_worksheet.Cells[i, j].SetValue(difference); } catch { }
                });
            }

            ShapeCollection benchmarkShapes = Benchmark.ActiveWorksheet.Shapes;
            // The shapes are copied into a separate collection before the loop reads them.
            ObservableCollection<FloatingShapeBase> originalImagesBenchmark = new ObservableCollection<FloatingShapeBase>(benchmarkShapes.AsEnumerable());
            ShapeCollection resultShapes = Result.ActiveWorksheet.Shapes;
            ObservableCollection<FloatingShapeBase> originalImagesResult = new ObservableCollection<FloatingShapeBase>(resultShapes.AsEnumerable());

            FloatingImage image = null;
            System.Drawing.Image img = null;

            foreach (var shape in originalImagesBenchmark)
            {
                // Shapes that are not a FloatingImage are skipped.
                FloatingImage floatingImage = shape as FloatingImage;
                if (floatingImage == null)
                    continue;
                var imageSource = floatingImage.ImageSource;
                // The copy is anchored in the output sheet at the same cell and offsets as the
                // source shape.
                image = new FloatingImage(temp_worksheet, shape.CellIndex, shape.OffsetX, shape.OffsetY);
                var temp = new Telerik.Windows.Documents.Media.ImageSource(imageSource.Data, imageSource.Extension);
                image.ImageSource = temp;

                // The image data is cast to a byte array and decoded so that it can be redrawn.
                var ms = new System.IO.MemoryStream((byte[])imageSource.Data);
                img = System.Drawing.Image.FromStream((System.IO.Stream)ms);
                System.Drawing.Bitmap b = new System.Drawing.Bitmap(img);
                System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(b);
                System.Drawing.Bitmap b1 = new System.Drawing.Bitmap(img);
                // Transform returns an inverted copy; drawing it over the original at the origin
                // replaces every fully opaque pixel with its inverse.
                b1 = Transform(b1);
                g.DrawImage(b1, new System.Drawing.Point(0, 0));
                System.Drawing.Image i = b;

                // The image is re-encoded in its own format; an extension that GetImageFormat does
                // not list throws, and RefreshDifference logs the exception.
                image.ImageSource = new Telerik.Windows.Documents.Media.ImageSource(imageToByteArray(i, "." + image.ImageSource.Extension), image.ImageSource.Extension);
                temp_worksheet.Shapes.Add(image);
            }

            foreach (var shape in originalImagesResult)
            {
                FloatingImage floatingImage = shape as FloatingImage;
                if (floatingImage == null)
                    continue;
                var imageSource = floatingImage.ImageSource;
                image = new FloatingImage(temp_worksheet, shape.CellIndex, shape.OffsetX, shape.OffsetY);
                var temp = new Telerik.Windows.Documents.Media.ImageSource(imageSource.Data, imageSource.Extension);
                image.ImageSource = temp;

                var ms = new System.IO.MemoryStream((byte[])imageSource.Data);
                img = System.Drawing.Image.FromStream((System.IO.Stream)ms);
                System.Drawing.Bitmap b = new System.Drawing.Bitmap(img);
                System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(b);
                System.Drawing.Bitmap b1 = new System.Drawing.Bitmap(img);
                // The pixels at (0,0) and (1,1) are treated as background colours and made
                // transparent, so the image must be at least 2 by 2 pixels.
                System.Drawing.Color background = b1.GetPixel(0, 0);
                System.Drawing.Color background1 = b1.GetPixel(1, 1);
                b1.MakeTransparent(background);
                b1.MakeTransparent(background1);
                
                System.Drawing.Imaging.ColorMatrix _colorMatrix = new System.Drawing.Imaging.ColorMatrix();
                // Matrix33 scales alpha while colour stays unchanged: 0.5 turns a fully opaque
                // alpha of 255 into about 127.
                _colorMatrix.Matrix33 = 0.5f;

                //Using the ImageAttributes Class to assign this color matrix to an image
                System.Drawing.Imaging.ImageAttributes _imageAttributes = new System.Drawing.Imaging.ImageAttributes();
                _imageAttributes.SetColorMatrix(_colorMatrix);

                _imageAttributes.SetColorMatrix(_colorMatrix, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);
                System.Drawing.Bitmap opaque = new System.Drawing.Bitmap(b1.Width, b1.Height);
                g = System.Drawing.Graphics.FromImage(opaque);
                // Drawing onto a blank bitmap of the same size keeps the new transparency and
                // applies the half-opacity matrix to every pixel.
                g.DrawImage(b1, new System.Drawing.Rectangle(0, 0, opaque.Width, opaque.Height), 0, 0, opaque.Width, opaque.Height, System.Drawing.GraphicsUnit.Pixel, _imageAttributes);

                System.Drawing.Image i = opaque;
                image.ImageSource = new Telerik.Windows.Documents.Media.ImageSource(imageToByteArray(i, "." + image.ImageSource.Extension), image.ImageSource.Extension);
                temp_worksheet.Shapes.Add(image);
            }
            
    
            // The assignment raises the property change from the worker thread when the method
            // runs through the command.
            Differences = temp_workbook;
        }

        /// <summary>
        /// Draws Source into a new bitmap of the same size and leaves Source unchanged; the matrix
        /// maps each colour channel c to 1 − c and keeps alpha, so (255, 0, 64) becomes (0, 255,
        /// 191).
        /// </summary>
        public Bitmap Transform(Bitmap Source)
        {
            Bitmap bmp = new Bitmap(Source.Width, Source.Height);
            Graphics g = Graphics.FromImage(bmp);

            float[][] matrix = {
                new[] { -1f,  0f,  0f,  0f,  0f },
                new[] {  0f, -1f,  0f,  0f,  0f },
                new[] {  0f,  0f, -1f,  0f,  0f },
                new[] {  0f,  0f,  0f,  1f,  0f },
                new[] {  1f,  1f,  1f,  0f,  1f }
        };
            var cm = new System.Drawing.Imaging.ColorMatrix(matrix);
            var attributes = new System.Drawing.Imaging.ImageAttributes();
            attributes.SetColorMatrix(cm);
            g.DrawImage(Source, new System.Drawing.Rectangle(0, 0, Source.Width, Source.Height),
                        0, 0, Source.Width, Source.Height, System.Drawing.GraphicsUnit.Pixel,
                        attributes);
            g.Dispose();
            return bmp;
        }

        /// <summary>
        /// Encodes the image in the format chosen from the extension and returns the whole stream
        /// as bytes.
        /// </summary>
        public byte[] imageToByteArray(System.Drawing.Image imageIn, string extension)
        {
            MemoryStream ms = new MemoryStream();
            imageIn.Save(ms, GetImageFormat(extension));
            return ms.ToArray();
        }

        /// <summary>
        /// Expects a leading dot and ignores case, so ".PNG" gives Png; a null or empty extension
        /// throws ArgumentException and an unlisted one throws NotImplementedException.
        /// </summary>
        private static System.Drawing.Imaging.ImageFormat GetImageFormat(string extension)
        {
            if (String.IsNullOrEmpty(extension))
                throw new ArgumentException(String.Format("Unable to determine file extension: {0}", extension));

            switch (extension.ToLower()) // jpg works too
            {
                case ".bmp": return System.Drawing.Imaging.ImageFormat.Bmp;
                case ".gif": return System.Drawing.Imaging.ImageFormat.Gif;
                case ".ico": return System.Drawing.Imaging.ImageFormat.Icon;
                case ".jpg":
                case ".jpeg": return System.Drawing.Imaging.ImageFormat.Jpeg;
                case ".png": return System.Drawing.Imaging.ImageFormat.Png;
                case ".tif":
                case ".tiff": return System.Drawing.Imaging.ImageFormat.Tiff;
                case ".wmf": return System.Drawing.Imaging.ImageFormat.Wmf;
                default: throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Writes the bytes to a file named with a new GUID plus the given extension in a Report
        /// folder under the application directory, and creates that folder when it is missing.
        /// </summary>
        public string CreateExcelFile(byte[] data, string extension)
        {
            string directory = Path.Combine(ConfigurationHelper.AppDirectory, "Report");
            // The caller must include the dot in extension, because it is appended to the GUID as
            // it is.
            string excelFilePath = Path.Combine(directory, Guid.NewGuid() + extension);
            if (!File.Exists(excelFilePath))
            {
                if (!Directory.Exists(directory))
                    Directory.CreateDirectory(directory);
                try
                {
                    using (FileStream fs = new FileStream(excelFilePath, FileMode.Create, FileAccess.Write))
                    {
                        fs.Write(data, 0, data.Length);
                        fs.Close();
                    }
                    // The full path is returned only after the write succeeds; a failed write is
                    // logged and the method returns an empty string, as it also does when the path
                    // already exists.
                    return excelFilePath;
                }
                catch (Exception e)
                {
                    Logger4Net.WriteException(e);
                }
            }
            return string.Empty;
        }
        #endregion
    }
}
