/*
 * Shows the comparison results for an upgrade run when a cell edit ends on a run-history row,
 * choosing what to do from the run's selected format. For DATA it fills the comparison counts when
 * none exist yet and shows them in a modal results window. For PDF it writes PDFs for the pre and
 * post connections, then either runs comparepdfcmd and shows the difference PDFs in a zoom viewer,
 * or starts diffpdf.exe, depending on the UseDiffPDF setting. For EXCEL2003 and EXCEL2007 it
 * imports the benchmark and target workbooks from the temp path and calls CreateExcelDifferences.
 * The busy indicator is switched on first and is always reset, together with IsolateSelectedRuns,
 * in the finally block through the application dispatcher.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Logging;
using Selvivik.Common.Behaviors;
using Selvivik.Entities;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Upgrade;
using Telerik.Windows.Documents.Spreadsheet.Model;
using static Telerik.Windows.Documents.Spreadsheet.Model.SpreadsheetDocument;
using Selvivik.CommonControls.Views;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders;

namespace Selvivik.CommonControls.ViewModel
{
    public partial class RunHistoryViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// Because this is async void, no caller can observe its exceptions, so the whole body sits
        /// in a try block whose catch logs through the dispatcher. An item that is not an
        /// UpgradeRunModel skips every branch, but the busy indicator still turns on and off.
        /// </summary>
        private async void ViewRunResultCellEditEnded(object item)
        {
            try
            {
                // Turned on before the type check so every exit path, including the early returns
                // in the PDF branch, is paired with the reset in finally.
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                if (item is UpgradeRunModel)
                {
                    UpgradeRunModel run = item as UpgradeRunModel;
                    // Settings are reloaded from CurrentTestPlan on each call and attached to the
                    // run before branching, so the results view and the PDF compare type both
                    // reflect the plan's current settings.
                    UpgradeSettings settings = new UpgradeSettings();
                    settings.LoadSettings(CurrentTestPlan.Settings);
                    run.Settings = settings;
                    // ToUpper makes the format match case-insensitive, so "data" and "Data" both
                    // take this branch. A format that matches none of the three branches shows
                    // nothing.
                    if (run.Model.SelectedFormat.ToUpper().Equals("DATA"))
                    {
                        RadWindow win = new Telerik.Windows.Controls.RadWindow();
                        win.Header = "Results";
                        win.Height = 700;
                        win.Width = 900;
                        win.Owner = System.Windows.Application.Current.MainWindow;
                        win.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                        win.ResizeMode = ResizeMode.CanResize;

                        // The comparison only runs when all six counters sum to zero. With every
                        // count at 0, CompareData fills them. With MATCHED_VAL_Count at 5, the
                        // existing counts are reused and no comparison runs.
                        if (run.KEY_DATA_DIFF_Count + run.MATCHED_VAL_Count
                            + run.ONLY_IN_SRC_Count + run.ONLY_IN_TGT_Count
                            + run.DUPLICATE_SOURCE_CNT + run.DUPLICATE_TARGET_CNT == 0)
                        {
                            run.CompareData();
                        }

                        // The view receives the run with its counts already filled, plus the
                        // current test plan.
                        UpgradeRunResultsView results = new UpgradeRunResultsView(run, CurrentTestPlan);
                        results.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                        results.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                        win.Content = results;
                        win.ShowDialog();
                    }
                    else if (run.Model.SelectedFormat.ToUpper().Equals("PDF"))
                    {

                        // The existence of diffpdf.exe gates the whole PDF branch, even when
                        // UseDiffPDF is false and comparepdfcmd does the work. Without it, only
                        // the error at the bottom of this branch is logged.
                        string diffPDFPath = System.IO.Path.Combine(ConfigurationHelper.ExecutingDirectory, "diffpdf.exe");
                        if (File.Exists(diffPDFPath))
                        {
                            // The pre file is built from ConnectionOneModel and the post file from
                            // ConnectionTwoModel. Their FileName values are checked only after
                            // both calls.
                            run.PreRunModel.CreatePdfFile(run.PreRunModel.ConnectionOneModel);
                            run.PostRunModel.CreatePdfFile(run.PostRunModel.ConnectionTwoModel);
                            string message = String.Empty;
                            // An empty pre or post FileName logs a message looked up by code and
                            // returns. The finally block still clears the busy indicator.
                            if (string.IsNullOrEmpty(run.PreRunModel.FileName))
                            {
                                message = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV223").ToString();
                                Logger4Net.Write(LogLevel.Error, message);
                                return;
                            }
                            else if (string.IsNullOrEmpty(run.PostRunModel.FileName))
                            {
                                message = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV224").ToString();
                                Logger4Net.Write(LogLevel.Error, message);
                                return;
                            }
                            // DiffPDF exe
                            string diffPDFApperanceString = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["DiffPDFApperanceString"].ToString();
                            string diffPDFTextString = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["DiffPDFTextString"].ToString();
                            // For comparePDFCMD
                            string ComparePdfCmdPath = System.IO.Path.Combine(ConfigurationHelper.ExecutingDirectory, "comparepdfcmd");
                            string comparePDFPath = System.IO.Path.Combine(ComparePdfCmdPath, "comparepdfcmd.exe");
                            string folderPath = System.IO.Path.Combine(ConfigurationHelper.AppDirectory, "Report");
                            // Each comparison writes into a new GUID-named folder under Report.
                            // This way the *.pdf scan below sees only this run's output and not
                            // files from earlier comparisons.
                            string savedIn = System.IO.Path.Combine(folderPath, Guid.NewGuid().ToString());
                            if (!Directory.Exists(savedIn))
                            {
                                Directory.CreateDirectory(savedIn);
                            }
                            // PdfCompare selects which configured argument string is passed as the
                            // compare type: the text string or the appearance string.
                            string compareType = settings.PdfCompare == EPDFCompare.Text ? diffPDFTextString : diffPDFApperanceString;

                            bool useDiffPDF = false;
                            // A value that does not parse as a bool leaves useDiffPDF false, which
                            // selects the comparepdfcmd path.
                            bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["UseDiffPDF"].ToString(), out useDiffPDF);
                            if (!useDiffPDF)
                            {
                                string diffPdfOpacity = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["DiffPdfOpacity"].ToString();
                                double opacity = Convert.ToDouble(diffPdfOpacity);
                                string diffPdfDpiString = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["DiffPdfDPI"].ToString();
                                double diffPdfDpi = Convert.ToDouble(diffPdfDpiString);
                                string diffPdfColor = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["DiffPdfColor"].ToString();
                                string viewport = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["ComparePdfCMDviewport"].ToString();
                                // Every path is wrapped in quotes so folder and file names
                                // containing spaces reach the tool as single arguments.
                                string argument1 = $"-c {compareType}  -opacity  {opacity} -dpi {diffPdfDpi} -viewport {viewport} -color {diffPdfColor} -s \"{savedIn}\"  \"{run.PreRunModel.FileName}\" \"{run.PostRunModel.FileName}\"";
                                // The tool runs on a thread-pool thread so the UI stays
                                // responsive. The output folder is scanned only after this task
                                // completes.
                                await Task.Run(() =>
                                {
                                    CommandExecution.ExecuteExe(comparePDFPath, argument1);
                                });

                                var directory = new DirectoryInfo(savedIn);
                                FileInfo[] files = directory.GetFiles("*.pdf");
                                if (files.Count() > 0)
                                {
                                    // The first output PDF whose name contains "src" is used as
                                    // the source image and the first containing "tgt" as the
                                    // target image.
                                    string src_img_List = files.Where(x => Path.GetFileName(x.Name).Contains("src")).FirstOrDefault().FullName;
                                    string tgt_img_List = files.Where(x => Path.GetFileName(x.Name).Contains("tgt")).FirstOrDefault().FullName;
                                    // The viewer receives the generated difference files, and
                                    // through Src_Path and Trg_Path also the original pre and post
                                    // PDFs.
                                    DiffPDFViwer_zoom viwer = new DiffPDFViwer_zoom(src_img_List, tgt_img_List, settings.PdfCompare.ToString());
                                    viwer.Src_Path = run.PreRunModel.FileName;
                                    viwer.Trg_Path = run.PostRunModel.FileName;
                                    RadWindow win = new RadWindow();
                                    viwer.Report_A = "Pre Connection Result";
                                    viwer.Report_B = "Post Connection Result";
                                    win.Header = "PDF Differences";
                                    win.Height = 700;
                                    win.Width = 1200;
                                    win.Owner = System.Windows.Application.Current.MainWindow;
                                    win.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                                    win.ResizeMode = ResizeMode.CanResize;
                                    win.Content = viwer;
                                    win.ShowDialog();
                                }
                            }
                            else
                            {
                                // diffpdf.exe is given the pre file, the post file and the compare
                                // type. WaitForExit runs inside Task.Run, so the UI thread stays
                                // free. The method does not reach finally, and the busy indicator
                                // stays on, until the external program exits.
                                await Task.Run(
                                    () =>
                                    {
                                        Process myProcess = new Process();
                                        myProcess.StartInfo.FileName = diffPDFPath;
                                        myProcess.StartInfo.Arguments = $" \"{run.PreRunModel.FileName}\" \"{run.PostRunModel.FileName}\" {compareType}";
                                        myProcess.Start();
                                        myProcess.WaitForExit();
                                    });
                            }
                        }
                        else
                        {
                            Logger4Net.Write(LogLevel.Error, "Diffpdf file is missing");
                        }
                    }
                    else if (run.Model.SelectedFormat.ToUpper().Equals("EXCEL2003") || run.Model.SelectedFormat.ToUpper().Equals("EXCEL2007"))
                    {
                        // Starts at .xls. For EXCEL2007, .xlsx is used only when UseXLSXfor2007
                        // parses as true; a false or unparsable value keeps .xls.
                        string ext_file = ".xls";

                        if (run.Model.SelectedFormat.ToUpper().Equals("EXCEL2007"))
                        {
                            bool useXLSX = false;
                            bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["UseXLSXfor2007"].ToString(), out useXLSX);
                            if (useXLSX)
                            {
                                ext_file = ".xlsx";
                            }
                            else
                            {
                                ext_file = ".xls";
                            }
                        }
                        Workbook differences = new Workbook();
                        Workbook Benchmark = new Workbook();
                        Workbook Result = new Workbook();
                        string benchmarkfile = string.Empty;
                        string targetfile = string.Empty;
                        string diff_file = string.Empty;
                        // The file paths and imports are built on a background thread. The local
                        // strings are assigned inside the lambda, so the call after the await sees
                        // the same paths.
                        await Task.Run(() =>
                        {
                            benchmarkfile = System.IO.Path.Combine(Selvivik.Common.GlobalSharedData.Instance.AppTempPath, "benchmark_workbook.xls");
                            targetfile = System.IO.Path.Combine(Selvivik.Common.GlobalSharedData.Instance.AppTempPath, "target_workbook.xls");
                            diff_file = System.IO.Path.Combine(Selvivik.Common.GlobalSharedData.Instance.AppTempPath, "difference_workbook.xls");
                            SpreadsheetDocumentSource from_v = SpreadsheetDocument.SpreadsheetDocumentSource.FromLocalFile(benchmarkfile);
                            Telerik.Windows.Documents.Spreadsheet.FormatProviders.WorkbookFormat format_v = Telerik.Windows.Documents.Spreadsheet.FormatProviders.WorkbookFormat.Auto;
                            // WorkbookFormat.Auto lets the resolver choose the import provider
                            // from the source file itself, rather than from a fixed format.
                            Telerik.Windows.Documents.Spreadsheet.FormatProviders.ISpreadsheetProvider sp1 = SpreadsheetDocument.SpreadsheetDocumentSourceResolver.Resolve(from_v, format_v);
                            Telerik.Windows.Documents.Spreadsheet.FormatProviders.Pdf.PdfFormatProvider formatProvider = new Telerik.Windows.Documents.Spreadsheet.FormatProviders.Pdf.PdfFormatProvider();
                            Benchmark = sp1.Import();
                            SpreadsheetDocumentSource from_v1 = SpreadsheetDocument.SpreadsheetDocumentSource.FromLocalFile(targetfile);
                            Telerik.Windows.Documents.Spreadsheet.FormatProviders.WorkbookFormat format_v1 = Telerik.Windows.Documents.Spreadsheet.FormatProviders.WorkbookFormat.Auto;
                            Telerik.Windows.Documents.Spreadsheet.FormatProviders.ISpreadsheetProvider sp2 = SpreadsheetDocument.SpreadsheetDocumentSourceResolver.Resolve(from_v1, format_v1);
                            Result = sp2.Import();
                            CreateExcelDifferences(benchmarkfile, targetfile, diff_file);
                        });
                        CreateExcelDifferences(benchmarkfile, targetfile, diff_file);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logging is marshalled to the application dispatcher because, after an await, the
                // exception may surface on a thread other than the one that started the method.
                Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Logger4Net.Write(LogLevel.Error, "ViewRunResultCellEditEnded - An error occured while Loading the Results: " + ex.ToString());
                });
            }
            finally
            {
                Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    // Runs on success, failure and early return alike. Every call therefore ends
                    // with IsolateSelectedRuns set to true and the busy indicator cleared on the
                    // dispatcher.
                    IsolateSelectedRuns = true;
                    Is_BusyModel.SetBusyIndicator(false, null);
                });
            }
        }
    }
}
