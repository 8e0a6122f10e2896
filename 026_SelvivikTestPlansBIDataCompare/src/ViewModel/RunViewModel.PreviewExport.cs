/*
 * Opens the results of a selected data-compare run and exports a report to PDF. Preview branches
 * on the run's DefaultFormat, compared case-insensitively. DATA shows the result grid in a modal
 * RadWindow. PDF renders source and target data to PDF files and compares them with either
 * diffpdf.exe or comparepdfcmd.exe. EXCEL2003 and EXCEL2007 build source, target and differences
 * workbooks off the UI thread, then pass their paths to CreateExcelDifferences. Preview sets the
 * busy indicator first and clears it in finally, so early returns and exceptions also release it;
 * ExecuteDownload writes one report to PDF, may upload it through Settinggshareddata, then opens
 * it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx;
using Telerik.Windows.Documents.Spreadsheet.Model;
using DataRow = System.Data.DataRow;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.CommonControls.Views;
using Selvivik.Data;
using Selvivik.Data.Helper;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.BIDataCompare.Views;
using Microsoft.Practices.Prism.Commands;
using DataTable = System.Data.DataTable;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class RunViewModel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// As an async void handler, Preview cannot pass exceptions to its caller, so the catch
        /// below is the only place they are reported. An item that is not a DataCompareRunModel
        /// only toggles the busy indicator.
        /// </summary>
        private async void Preview(object item)
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, @"Loading ...");
                if (item is DataCompareRunModel)
                {
                    var runModel = item as DataCompareRunModel;
                    // ToUpper makes the match case-insensitive, so "data" and "Data" both take
                    // this branch. A null DefaultFormat throws here, and the catch below reports
                    // it.
                    if (runModel.Model.DefaultFormat.ToUpper().Equals("DATA"))
                    {
                        RadWindow window = new RadWindow
                        {
                            Header = "Results",
                            Height = 700,
                            Width = 900,
                            Owner = Application.Current.MainWindow,
                            WindowStartupLocation = WindowStartupLocation.CenterOwner,
                            ResizeMode = ResizeMode.CanResize
                        };
                        // The view receives the run and the current Test_Plan. ShowDialog blocks
                        // until the window closes, so the busy indicator stays on until then.
                        RunResultView runResultView = new RunResultView(item as DataCompareRunModel, Test_Plan);
                        runResultView.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                        runResultView.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                        window.Content = runResultView;
                        window.ShowDialog();
                    }
                    else if (runModel.Model.DefaultFormat.ToUpper().Equals("PDF"))
                    {
                        // diffpdf.exe must exist for the whole PDF branch, even when UseDiffPDF is
                        // false and comparepdfcmd.exe is the tool that runs. If it is absent, the
                        // only result is the debug log entry at the end of this branch.
                        var file = Path.Combine(ConfigurationHelper.ExecutingDirectory, "diffpdf.exe");
                        if(File.Exists(file))
                        { 
                        // CreatePdfFile renders each side's data to a PDF file. An empty returned
                        // path means that side failed, and that is checked just below.
                        var benchmarkfile = CreatePdfFile(runModel.Model.Source_Data);
                        var targetfile = CreatePdfFile(runModel.Model.Target_Data);
                        var errormessage = string.Empty;
                            var argument1 = string.Empty;
                        if (string.IsNullOrEmpty(benchmarkfile))
                        {
                            errormessage = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV223").ToString();
                            Logger4Net.Write(LogLevel.Debug, errormessage);
                            // This return still runs finally, so the busy indicator is cleared.
                            // The user sees no alert, only the debug log entry.
                            return;
                        }
                        if (string.IsNullOrEmpty(targetfile))
                        {
                                errormessage = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV224").ToString();
                                Logger4Net.Write(LogLevel.Debug, errormessage);
                            return;
                        }
                            // These two configured strings are the compare-mode flags passed to
                            // either external tool. Settings.CompareType.Type decides which one is
                            // used.
                            var appearancestring = ConfigSharedData.Instance.ConfigSettings["DiffPDFApperanceString"].ToString();
                            var textstring = ConfigSharedData.Instance.ConfigSettings["DiffPDFTextString"].ToString();
                            var diffpdfcmdpath = Path.Combine(ConfigurationHelper.ExecutingDirectory, "comparepdfcmd");
                            var pathr = Path.Combine(diffpdfcmdpath, "comparepdfcmd.exe");
                            var temppath = Path.Combine(ConfigurationHelper.AppDirectory, "Report");
                            // Each preview gets a fresh GUID-named folder under
                            // AppDirectory\Report. The *.pdf scan further down therefore sees only
                            // files produced for this run.
                            var reportfilepath = Path.Combine(temppath, Guid.NewGuid().ToString());
                            if (!Directory.Exists(reportfilepath))
                            {
                                Directory.CreateDirectory(reportfilepath);
                            }

                            // This is an exact, case-sensitive match. Only "Appearance" selects
                            // the appearance flag; any other value, "appearance" included, selects
                            // the text flag for diffpdf.
                            var comparetype = (Settings.CompareType.Type == "Appearance") ? appearancestring : textstring;

                            var useDiffPDF = false;
                            // TryParse leaves useDiffPDF false when the setting is not a valid
                            // bool, so comparepdfcmd is the default path.
                            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseDiffPDF"].ToString(), out useDiffPDF);

                            if (useDiffPDF)
                            {
                                // Only the launch runs in the background. The diffpdf process is
                                // started and not waited on, and nothing after this branch reads
                                // its output.
                                await Task.Run(() =>
                                {
                                    if (File.Exists(file))
                                    {
                                        // Example: with flag F and files a.pdf and b.pdf, the
                                        // arguments are F "a.pdf" "b.pdf". The quotes keep paths
                                        // containing spaces as single arguments.
                                        var arguments = string.Format("{0} \"{1}\" \"{2}\"", comparetype, benchmarkfile, targetfile);
                                        ProcessStartInfo startinfo = new ProcessStartInfo(file, arguments);
                                        Process.Start(startinfo);
                                    }
                                });
                            }
                            else
                            {                     
                     var opacity = ConfigSharedData.Instance.ConfigSettings["DiffPdfOpacity"].ToString();
                     var convert_opacity = Convert.ToDouble(opacity);

                     var dpi = ConfigSharedData.Instance.ConfigSettings["DiffPdfDPI"].ToString();
                     var convert_dpi =Convert.ToDouble(dpi);

                     var color = ConfigSharedData.Instance.ConfigSettings["DiffPdfColor"].ToString();
                            argument1 = string.Empty;

                    var viewports = ConfigSharedData.Instance.ConfigSettings["ComparePdfCMDviewport"].ToString();

                     // This test trims and ignores case, and defaults the other way from the
                     // diffpdf path: anything other than TEXT uses the appearance flag. For
                     // example, "appearance" gets the text flag with diffpdf but the appearance
                     // flag here.
                     if(Settings.CompareType.Type.ToUpper().Trim() == "TEXT")
                     {
                        // The result has the shape -c <flag>  -opacity  <opacity> -viewport
                        // <viewports> -color <color> -dpi <dpi> -s "<report folder>" "<benchmark>"
                        // "<target>", followed by a trailing space. The -s value is the run folder
                        // that is scanned afterwards.
                        argument1 = string.Format("{0} \"{1}\" \"{2}\" ", "-c " + textstring + "  -opacity  " + convert_opacity + " -viewport " +  viewports +" -color " + color + " -dpi " + convert_dpi + " -s \"" + reportfilepath + "\"", benchmarkfile, targetfile);
                     }
                     else
                     {
                            argument1 = string.Format("{0} \"{1}\" \"{2}\" ", "-c " + appearancestring + "  -opacity  " + convert_opacity + " -viewport " +  viewports +" -color " + color + " -dpi " + convert_dpi + " -s \"" + reportfilepath + "\"", benchmarkfile, targetfile);

                    }

                    // Optional per-run coordinates are appended after the file paths.
                    // Source_Coordinates goes in as -coordinates. Target_Coordinates goes in as a
                    // second -viewport option, after the configured one.
                    if (!string.IsNullOrEmpty(runModel.Model.Source_Coordinates))
                    {
                        argument1 = argument1 + " -coordinates " + runModel.Model.Source_Coordinates;
                    }
                    if (!string.IsNullOrEmpty(runModel.Model.Target_Coordinates))
                    {
                        argument1 = argument1 + " -viewport " + runModel.Model.Target_Coordinates;
                    }

                            // The command runs off the UI thread. Any exception from it is logged
                            // here and swallowed, so Preview continues to the folder scan and
                            // shows nothing if no PDFs appear.
                            await Task.Run(() =>
                            {
                    try
                    {
                                    Logger4Net.Write(LogLevel.Info, argument1);
                                    ProcessStartInfo info = new ProcessStartInfo(pathr, argument1);

                                    RunCommands.GetCommandOutputSimple(info, true);
                                }
                    catch(Exception ex)
                    {
                                    Logger4Net.WriteException(ex);
                    }
                            });


                            // Only .pdf files directly inside the run folder are considered. An
                            // empty folder ends the preview with no window and no alert.
                            var files = new DirectoryInfo(reportfilepath).GetFiles("*.pdf");
                            if (files.Count() > 0)
                            {
                                // Outputs are paired with inputs by name containment. The first
                                // PDF whose name contains the benchmark file's name becomes the
                                // source image, and the same rule picks the target image. If
                                // nothing matches, FirstOrDefault yields null, reading FullName
                                // throws, and the catch shows the alert.
                                var srcimg = files.Where(r=>r.Name.Contains(Path.GetFileName(benchmarkfile))).FirstOrDefault().FullName;
                                var trgimg = files.Where(r=>r.Name.Contains(Path.GetFileName(targetfile))).FirstOrDefault().FullName;

                                // The viewer receives the compared outputs, the original input
                                // paths and the same coordinates sent to the command.
                                // Target_Coordinates is mapped to Src_Viewport, just as it was
                                // passed as -viewport.
                                DiffPDFViwer_zoom PDFviewer = new DiffPDFViwer_zoom(srcimg, trgimg, Settings.CompareType.Type.ToString());
                                PDFviewer.Src_Path = benchmarkfile;
                                PDFviewer.Trg_Path = targetfile;
                                PDFviewer.Src_coordinates = runModel.Model.Source_Coordinates;
                                PDFviewer.Src_Viewport = runModel.Model.Target_Coordinates;
                                RadWindow PDFDialog = new RadWindow();
                                PDFviewer.Report_A = "Source Result";
                                PDFviewer.Report_B = "Target Result";
                                PDFDialog.Header = "PDF Differences";
                                PDFDialog.Height = 700;
                                PDFDialog.Width = 1200;
                                PDFDialog.Owner = Application.Current.MainWindow;
                                PDFDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                                PDFDialog.ResizeMode = ResizeMode.CanResize;
                                PDFDialog.Content = PDFviewer;
                                PDFDialog.ShowDialog();
                            }
                        }
                          
                        }
                        else
                        {
                            Logger4Net.Write(LogLevel.Debug, "Diffpdf file is missing");
                        }
                    }
                    else if (item as DataCompareRunModel != null &&
                             (item as DataCompareRunModel).Model.DefaultFormat.ToUpper().Equals("EXCEL2003") |
                             (item as DataCompareRunModel).Model.DefaultFormat.ToUpper().Equals("EXCEL2007"))
                    {
                        // This branch handles EXCEL2003 or EXCEL2007, matched case-insensitively.
                        // In the condition above, | binds tighter than &&, so the null check
                        // guards both format tests. Both formats default to the .xls extension.
                        var ext_file = ".xls";
                        if ((item as DataCompareRunModel).Model.DefaultFormat.ToUpper().Equals("EXCEL2007"))
                        {

                            var useXLSXfor2007 = false;
                            // EXCEL2007 switches to .xlsx only when UseXLSXfor2007 parses as true.
                            // A value that cannot be parsed leaves .xls.
                            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseXLSXfor2007"].ToString(), out useXLSXfor2007);
                            if (useXLSXfor2007)
                            {
                                ext_file = ".xlsx";
                            }
                            else
                            {
                                ext_file = ".xls";
                            }


                        }
                        // These workbooks and paths are declared outside Task.Run so that the
                        // lambda can assign them. The code after the await then reads the final
                        // paths.
                        Workbook differences = new Workbook();
                        Workbook Benchmark = new Workbook();
                        Workbook Result = new Workbook();
                        string benchmarkfile = string.Empty;
                        string targetfile = string.Empty;
                        string diff_file = string.Empty;
                        // All file and workbook work runs on a thread-pool thread. Only
                        // CreateExcelDifferences runs after the await.
                        await Task.Run(() =>
                        {
                            ExcelCompare xlCompare = new ExcelCompare();
                            benchmarkfile =
                                xlCompare.CreateExcelFile(runModel.Model.Source_Data, ext_file);
                            targetfile =
                                xlCompare.CreateExcelFile(runModel.Model.Target_Data, ext_file);

                            // Both inputs go through ConvertXLStoXLSX before import, because the
                            // XlsxFormatProvider below reads the XLSX format.
                            benchmarkfile = xlCompare.ConvertXLStoXLSX(benchmarkfile);
                            targetfile = xlCompare.ConvertXLStoXLSX(targetfile);

                            XlsxFormatProvider provider = new XlsxFormatProvider();
                            // FileShare.ReadWrite lets the import open the file even while another
                            // handle has it open for writing.
                            using (FileStream
                                src = new FileStream(benchmarkfile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            {
                                Benchmark = provider.Import(src);
                            }
                            using (FileStream
                                trg = new FileStream(targetfile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            {
                                Result = provider.Import(trg);
                            }
                            // Benchmark and Result are exported after this compare call, not taken
                            // from the input files. benchmarkfile and targetfile are then
                            // reassigned to those newly written .xlsx files, next to the
                            // differences file.
                            differences = xlCompare.PopulateDifferences_workbook(Benchmark, Result);
                            {
                                byte[] buffer = provider.Export(Benchmark);
                                benchmarkfile = xlCompare.CreateExcelFile(buffer, ".xlsx");
                            }

                            {
                                byte[] buffer = provider.Export(Result);
                                targetfile = xlCompare.CreateExcelFile(buffer, ".xlsx");
                            }

                            {
                                byte[] buffer = provider.Export(differences);
                                diff_file = xlCompare.CreateExcelFile(buffer, ".xlsx");
                            }
                        });
                        // This runs after the await with the three final .xlsx paths, in the order
                        // benchmark, target, differences.
                        CreateExcelDifferences(benchmarkfile, targetfile, diff_file);
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure in Preview ends here with one fixed message code, including
                // configuration, parse, file and viewer errors. The alert and both log entries are
                // dispatched to the UI thread.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                       Content = new TextBlock
                        {
                            MaxWidth = 350,
                            TextWrapping = System.Windows.TextWrapping.Wrap,
                            Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV322").ToString()
                        },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });

                        Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV322").ToString());
                    Logger4Net.WriteException(ex);
                });
            }
            finally
            {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        Is_BusyModel.SetBusyIndicator(false);
                    });
            }
        }

        /// <summary>
        /// Writes the report to PDF with CreatePdfFile, reads its bytes, may attach them to a
        /// configured page, and opens the file. The returned list is empty on success and on
        /// failure alike.
        /// </summary>
        protected async Task<List<object>> ExecuteDownload(DataCompareModel report, string report_type)
        {
            try
            {
                var pdffile = CreatePdfFile(report);
                if (!string.IsNullOrEmpty(pdffile))
                {
                    var file = new FileInfo(pdffile);
                    using (var fp = new FileStream(file.FullName, FileMode.Open, FileAccess.Read))
                    {
                        // The whole file is read into one buffer sized from the stream length cast
                        // to int. A zero-length file skips both the upload and the opening,
                        // without an alert.
                        int filesize = (int)(fp.Length);
                        var buffer = new Byte[filesize];
                        fp.Read(buffer, 0, filesize);
                        if (buffer.Length != 0)
                        {
                            // The URL is built before the status check, and only the attachment
                            // call uses it.
                            var webURL = CreateConfluenceURLForReport(file.Name);
                            // When getconfluencestatus is true, the PDF is sent as base64 content
                            // to the page id returned by getreportconfluencepageid. It goes with
                            // its file name minus extension and the format "pdf".
                            if (Settinggshareddata.GetInstance().getconfluencestatus())
                            {
                                var filename = Path.GetFileNameWithoutExtension(file.FullName);
                                var defaultformat = "pdf";
                                var filecontent = Convert.ToBase64String(buffer);
                                Settinggshareddata.GetInstance().CreateConfluenceAttachment(Settinggshareddata.GetInstance().getreportconfluencepageid(), filename, defaultformat, filecontent, webURL, Title, 0, 0);


                            }

                            // Opening is queued as a long-running task on SelvivikTaskScheduler
                            // and is not awaited. The log line below and the return can therefore
                            // happen before the file opens. The task only dispatches to the UI
                            // thread, where Process.Start opens the PDF with its associated
                            // program, or an alert appears if the file no longer exists.
                            var current = Task.Factory.StartNew((() =>
                            {
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    if (File.Exists(file.FullName) == true)
                                    {
                                        Process.Start(file.FullName);
                                    }
                                    else
                                    {
                                        ApplicationDispatcher.Instance.Dispatch(() =>
                                        {
                                            RadWindow.Alert(new DialogParameters
                                            {
                                                Content = new TextBlock
                                                {
                                                    MaxWidth = 350,
                                                    TextWrapping = TextWrapping.Wrap,
                                                    Text = "PDF Export Failed. " + report.Message.ToString()
                                                },
                                                Header = "Alert",
                                                Owner = Application.Current.MainWindow
                                            });

                                        });
                                    }
                                });
                            }), System.Threading.CancellationToken.None, System.Threading.Tasks.TaskCreationOptions.LongRunning, SelvivikTaskScheduler.GetScheduler());
                            Logger4Net.Write(LogLevel.Info, "Test Plan PDF Report file:" + file.FullName);
                        }
                    }
                }
                else
                {
                    // An empty path from CreatePdfFile means the export failed. The alert appends
                    // report.Message, so that value must be non-null because ToString is called on
                    // it.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = new TextBlock
                            {
                                MaxWidth = 350,
                                TextWrapping = TextWrapping.Wrap,
                                Text = "PDF Export Failed. " + report.Message.ToString()
                            },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });

                    });
                }
                // The busy text is logged at Info level after both the success path and the
                // empty-path path.
                Logger4Net.Write(LogLevel.Info, Is_BusyModel.BusyContent);
            }
            catch (Exception ex)
            {
                // This shows the same alert and message code as in Preview. The exception is
                // logged on the UI thread, and the method still returns an empty list.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(
                        new DialogParameters
                        {
                            Content = new TextBlock
                            {
                                MaxWidth = 350,
                                TextWrapping = System.Windows.TextWrapping.Wrap,
                                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV322").ToString()
                            },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });

                    Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV322").ToString());
                    Logger4Net.WriteException(ex);
                });

            }
            return new List<object>();
        }
    }
}
