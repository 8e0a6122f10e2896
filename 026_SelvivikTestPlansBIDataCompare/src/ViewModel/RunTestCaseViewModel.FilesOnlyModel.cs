/*
 * Opens the comparison result for a selected run item, choosing the path by the model's
 * DefaultFormat. DATA shows a result view in a modal window. PDF writes both sides to PDF files
 * and runs an external PDF comparison tool, then shows its output side by side. EXCEL2003 and
 * EXCEL2007 write both sides to workbooks, build a difference workbook off the UI thread and pass
 * the three files to CreateExcelDifferences. A busy indicator wraps the whole call, and any
 * exception that reaches the outer handler ends in a coded alert plus a log entry.
 */
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.CommonControls.Views;
using Selvivik.Data.Helper;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.BIDataCompare.Views;
using Microsoft.Win32;
using Selvivik.Common.Behaviors;
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx;
using Telerik.Windows.Documents.Spreadsheet.Model;
using Selvivik.Common.Logging;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Controls.Browser;


namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class RunTestCaseViewModel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// Because the method is async void, the outer try must cover every step, including work
        /// after each await, or exceptions would escape unobserved. An item that is not a
        /// DataCompareRunModel, or whose format matches no branch, only raises and clears the busy
        /// indicator.
        /// </summary>
        private async void DatacompareFilesOnlyModel(object item)
        {
             try
            {
                // Cleared in the finally block, so it is also cleared after the early returns at
                // the missing-PDF checks.
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                if (item is DataCompareRunModel)
                {

                   
                    var runModel = item as DataCompareRunModel;
                    // ToUpper makes the format match case-insensitive, so "Data" and "data" both
                    // take this branch.
                    if (runModel.Model.DefaultFormat.ToUpper().Equals("DATA"))
                    {
                      

                        // ShowDialog blocks until the user closes the window, so the finally
                        // block, and with it the busy indicator reset, runs only after that.
                        RadWindow rw = new RadWindow();
                        rw.Header = "Results";
                        rw.Height = 700;
                        rw.Width = 900;
                        rw.Owner = Application.Current.MainWindow;
                        rw.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                        rw.ResizeMode = System.Windows.ResizeMode.CanResize;
                        RunResultView view = new RunResultView(item as DataCompareRunModel, Test_Plan);
                        view.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                        view.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                        rw.Content = view;
                        rw.ShowDialog();
                       
                    }

                    else if (runModel.Model.DefaultFormat.ToUpper().Equals("PDF"))
                    {
                        // The PDF branch needs diffpdf.exe to be present, even when the
                        // configuration selects comparepdfcmd below.
                        var diffpdf = Path.Combine(ConfigurationHelper.ExecutingDirectory, "diffpdf.exe");
                        if (File.Exists(diffpdf))
                        {
                            // Each side's data is written out to a PDF file; an empty result means
                            // the file could not be produced.
                            var benchmarkfile = CreatePdfFile(runModel.Model.Source_Data);
                            var targetfile = CreatePdfFile(runModel.Model.Target_Data);
                            string message = "";
                            // These failures are only logged before returning; the user sees no
                            // alert, only the busy indicator clearing.
                            if (string.IsNullOrEmpty(benchmarkfile))
                            {
                                message = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV223").ToString();
                                Logger4Net.Write(LogLevel.Error, message);
                                return;
                            }
                            if (string.IsNullOrEmpty(targetfile))
                            {
                                message = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV224").ToString();
                                Logger4Net.Write(LogLevel.Error, message);
                                return;
                            }


                            var appearance = ConfigSharedData.Instance.ConfigSettings["DiffPDFApperanceString"].ToString();
                            var text = ConfigSharedData.Instance.ConfigSettings["DiffPDFTextString"].ToString();

                            var path = Path.Combine(ConfigurationHelper.ExecutingDirectory, "comparepdfcmd");
                            var pathr = Path.Combine(path, "comparepdfcmd.exe");
                            var reportPath = Path.Combine(ConfigurationHelper.AppDirectory, "Report");
                            // A new GUID-named folder per run keeps this run's tool output apart,
                            // since the PDFs read back below come only from this folder.
                            var parentdir = Path.Combine(reportPath, Guid.NewGuid().ToString());
                            if (!Directory.Exists(parentdir))
                            {
                                Directory.CreateDirectory(parentdir);
                            }

                            // Only the diffpdf path uses this, and the match is exact and
                            // case-sensitive: any Type other than "Appearance" selects the text
                            // string.
                            var comparetype = Settings.CompareType.Type == "Appearance" ? appearance : text;

                            bool useOldDiffPDF = false;
                            // TryParse leaves false on a missing or unparseable value, so
                            // comparepdfcmd is the default tool.
                            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseDiffPDF"].ToString(), out useOldDiffPDF);
                            if (useOldDiffPDF)
                            {
                                // The diffpdf process is started but not waited on, so this method
                                // returns without showing anything itself.
                                await Task.Run(() =>

                                {
                                    if (File.Exists(diffpdf))
                                    {
                                        // Produces the mode string followed by the two quoted
                                        // paths, for example <mode> "<benchmark>" "<target>".
                                        string arg2 = string.Format("{0} \"{1}\" \"{2}\"", comparetype, benchmarkfile, targetfile);

                                        ProcessStartInfo pinfo = new ProcessStartInfo(diffpdf, arg2);
                                        Process.Start(pinfo);
                                    }
                                });
                            }
                            else
                            {
                                string opacity = ConfigSharedData.Instance.ConfigSettings["DiffPdfOpacity"].ToString();
                                double opacityVal = Convert.ToDouble(opacity);
                                string dpi = ConfigSharedData.Instance.ConfigSettings["DiffPdfDPI"].ToString();
                                double dpiVal = Convert.ToDouble(dpi);
                                string diffColor = ConfigSharedData.Instance.ConfigSettings["DiffPdfColor"].ToString();
                                string argument1 = string.Empty;
                                string viewport = ConfigSharedData.Instance.ConfigSettings["ComparePdfCMDviewport"].ToString();
                                // Unlike the check used for comparetype, this one is trimmed and
                                // case-insensitive: "text " selects the text string, and any other
                                // value selects appearance.
                                if (Settings.CompareType.Type.ToUpper().Trim() == "TEXT")
                                {
                                    // Builds -c, -opacity, -viewport, -color, -dpi and -s with the
                                    // output folder, then the two quoted input paths. The doubles
                                    // are turned into text with the current culture, so an opacity
                                    // of 0.5 can appear as "0,5".
                                    argument1 = string.Format("{0} \"{1}\" \"{2}\" ", "-c " + text + "  -opacity  " + opacityVal + " -viewport " + viewport + " -color " + diffColor + " -dpi " + dpiVal + " -s \"" + parentdir + "\"", benchmarkfile, targetfile);
                                }
                                else
                                {
                                    argument1 = string.Format("{0} \"{1}\" \"{2}\" ", "-c " + appearance + "  -opacity  " + opacityVal + " -viewport " + viewport + " -color " + diffColor + " -dpi " + dpiVal + " -s \"" + parentdir + "\"", benchmarkfile, targetfile);
                                }
                                // Optional settings are appended after the file paths. When
                                // present, Target_Coordinates adds a second -viewport after the
                                // configured one.
                                if (!string.IsNullOrEmpty(runModel.Model.Source_Coordinates))
                                {
                                    argument1 = argument1 + " -coordinates " + runModel.Model.Source_Coordinates;
                                }
                                if (!string.IsNullOrEmpty(runModel.Model.Target_Coordinates))
                                {
                                    argument1 = argument1 + " -viewport " + runModel.Model.Target_Coordinates;
                                }

                                // Awaiting keeps the UI responsive while the tool runs. Errors
                                // inside are logged and swallowed, so the code still goes on to
                                // look for output files.
                                await Task.Run(() =>
                                {
                                    try
                                    {
                                        Logger4Net.Write(LogLevel.Info, argument1);
                                        ProcessStartInfo pinfo = new ProcessStartInfo(pathr, argument1);
                                        Selvivik.Data.RunCommands.GetCommandOutputSimple(pinfo, true);
                                    }
                                    catch (Exception exc)
                                    {
                                        Logger4Net.WriteException(exc);
                                    }
                                });


                                // If the tool wrote no PDFs into the run folder, nothing is shown
                                // and no message is given.
                                var files = new DirectoryInfo(parentdir).GetFiles("*.pdf");
                                if (files.Count() > 0)
                                {
                                    // Each output file is paired with its input by checking that
                                    // the output name contains the input file name.
                                    var srcFile = files.Where(r => r.Name.Contains(Path.GetFileName(benchmarkfile))).FirstOrDefault().FullName;
                                    var trgFile = files.Where(r => r.Name.Contains(Path.GetFileName(targetfile))).FirstOrDefault().FullName;
                                    // The viewer receives the tool's output files plus the
                                    // original paths. Src_Viewport gets Target_Coordinates, the
                                    // same value passed as the extra -viewport argument.
                                    DiffPDFViwer_zoom view = new DiffPDFViwer_zoom(srcFile, trgFile, Settings.CompareType.Type.ToString());
                                    view.Src_Path = benchmarkfile;
                                    view.Trg_Path = targetfile;
                                    view.Src_coordinates = runModel.Model.Source_Coordinates;
                                    view.Src_Viewport = runModel.Model.Target_Coordinates;
                                    RadWindow rw = new RadWindow();
                                    view.Report_A = "Source Result";
                                    view.Report_B = "Target Result";
                                    rw.Header = "PDF Differences";
                                    rw.Height = 700;
                                    rw.Width = 1200;
                                    rw.Owner = Application.Current.MainWindow;
                                    rw.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                                    rw.ResizeMode = System.Windows.ResizeMode.CanResize;
                                    rw.Content = view;
                                    rw.ShowDialog();

                                }

                            }
                        }
                        else
                        {
                            Logger4Net.Write(LogLevel.Error, "Diffpdf file is missing");
                        }
                    }
                    else if ((item as DataCompareRunModel).Model.DefaultFormat.ToUpper().Equals("EXCEL2003") || (item as DataCompareRunModel).Model.DefaultFormat.ToUpper().Equals("EXCEL2007"))
                    {
                        // EXCEL2003 always uses .xls. EXCEL2007 uses .xlsx only when
                        // UseXLSXfor2007 parses as true, and falls back to .xls otherwise.
                        var ext_file = ".xls";
                        if (runModel.Model.DefaultFormat.ToUpper().Equals("EXCEL2007"))
                        {
                            bool useXlsxfor2007 = false;
                            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseXLSXfor2007"].ToString(), out useXlsxfor2007);
                            if (useXlsxfor2007)
                            {
                                ext_file = ".xlsx";
                            }
                            else
                            {
                                ext_file = ".xls";
                            }
                        }
                       

                        // These placeholders are replaced inside the background task. The path
                        // strings are likewise assigned in the closure and read after the await.
                        Workbook differences = new Workbook();
                        Workbook Benchmark = new Workbook();
                        Workbook Result = new Workbook();

                        string benchmarkfile = string.Empty;
                        string targetfile = string.Empty;
                        string diff_file = string.Empty;

                        // File creation, conversion, import and comparison all run off the UI
                        // thread.
                        await Task.Run(() =>
                        {
                            ExcelCompare comp = new ExcelCompare();
                            benchmarkfile = comp.CreateExcelFile(runModel.Model.Source_Data, ext_file);
                            targetfile = comp.CreateExcelFile(runModel.Model.Target_Data, ext_file);
                            // Both files are converted because the xlsx provider below imports
                            // only the xlsx format.
                            benchmarkfile = comp.ConvertXLStoXLSX(benchmarkfile);
                            targetfile = comp.ConvertXLStoXLSX(targetfile);

                           
                            XlsxFormatProvider xlsxFormatProvider = new XlsxFormatProvider();
                            // FileShare.ReadWrite lets the file open even if another handle still
                            // has it open for writing.
                            using (FileStream stream = new FileStream(benchmarkfile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            {
                                Benchmark = (Workbook)xlsxFormatProvider.Import(stream);
                            }

                            using (FileStream stream = new FileStream(targetfile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            {
                                Result = (Workbook)xlsxFormatProvider.Import(stream);
                            }

                            // The comparison receives both imported workbooks. Both are exported
                            // again afterwards, so the files handed on reflect the workbooks as
                            // they stand after this call.
                            differences = comp.PopulateDifferences_workbook(Benchmark, Result);

                            var benchmarkstream = xlsxFormatProvider.Export(Benchmark);
                            benchmarkfile = comp.CreateExcelFile(benchmarkstream, ".xlsx");

                            var targetstrem = xlsxFormatProvider.Export(Result);
                            targetfile = comp.CreateExcelFile(targetstrem, ".xlsx");

                            var differencestrem = xlsxFormatProvider.Export(differences);
                            diff_file = comp.CreateExcelFile(differencestrem, ".xlsx");

                        });

                        // After the await this runs back on the calling context, with all three
                        // file paths set by the task.
                        CreateExcelDifferences(benchmarkfile, targetfile, diff_file);
                    }
                }
            }
            catch (Exception ex)
            {
                // The alert is raised through the dispatcher so it is created on the UI thread
                // wherever the exception arose. Every failure shows the same coded message, and
                // the exception is logged for detail.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = new TextBlock()
                        {
                            MaxWidth = 350,
                            TextWrapping = TextWrapping.Wrap,
                            Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV322").ToString()
                        },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV322").ToString());
                    Logger4Net.WriteException(ex);
                });
            }
            finally
            {
                // Runs on every exit path: normal completion, early return, exception, and after a
                // modal window closes.
                ApplicationDispatcher.Instance.Dispatch(()=> { Is_BusyModel.SetBusyIndicator(false, null); } );
            }
        }
    }
}
