/*
 * Opens a comparison view for one report run, choosing the path by the run's selected format. DATA
 * shows the run's result view in a dialog. PDF writes both reports to files, runs an external
 * compare tool and shows the highlighted output pages. EXCEL2003 and EXCEL2007 build benchmark,
 * result and difference workbooks and hand the three file paths to CreateExcelDifferences. File,
 * process and workbook work runs inside Task.Run, while windows are created after each await on
 * the calling context. A busy indicator is raised first and cleared in finally, and any exception
 * is reported through an alert and the log.
 */
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Report;
using Selvivik.Entities;
using Selvivik.Common.Configuration;
using Selvivik.Data;
using Selvivik.Data.Helper;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Views;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Linq;
using System.Diagnostics;
using System.IO.Compression;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx;
using Telerik.Windows.Documents.Spreadsheet.Model;

namespace Selvivik.CommonControls.ViewModel
{
    public partial class RunHistoryViewModel: SelvivikViewModelBase, IViewModel
    {

        /// <summary>
        /// Async void handler: callers cannot await it or observe its errors, so every exception is
        /// handled inside. An item that is not a ReportRunModel only toggles the busy indicator on
        /// and off.
        /// </summary>
        private async void Open(object item)
        {
            try
            {
                // Raised before any branch runs. The finally block clears it on every exit,
                // including the early returns in the PDF branch and the time spent in a modal
                // dialog.
                this.Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                #region
                if (item is ReportRunModel)
                {
                    ReportRunModel runModel = (ReportRunModel)item;
                    // ToUpper makes the format match case-insensitive, so "data", "Pdf" and
                    // "excel2007" select the same branches as their upper-case forms.
                    if (runModel.Model.SelectedFormat.ToUpper().Equals("DATA"))
                    {
                        RadWindow diffWindow = new RadWindow();
                        diffWindow.Header = "Results";
                        diffWindow.Height = 700;
                        diffWindow.Width = 900;
                        diffWindow.Owner = Application.Current.MainWindow;

                        diffWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        diffWindow.ResizeMode = ResizeMode.CanResize;
                        // The six counts sum to zero when nothing has been counted yet, so
                        // CompareReportData runs first. For example, counts 0,0,0,0,0,0 trigger
                        // it, while a single matched value (MATCHED_VAL_Count = 1) reuses the
                        // existing results.
                        if (runModel.KEY_DATA_DIFF_Count + runModel.MATCHED_VAL_Count + runModel.ONLY_IN_SRC_Count + runModel.ONLY_IN_TGT_Count + runModel.DUPLICATE_SOURCE_CNT + runModel.DUPLICATE_TARGET_CNT == 0)
                        {
                            runModel.CompareReportData();
                        }
                        ReportRunResultView resultView = new ReportRunResultView(runModel, this.CurrentTestPlan);
                        resultView.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                        resultView.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                        diffWindow.Content = resultView;
                        // ShowDialog blocks until the window closes, so the busy indicator stays
                        // on until then.
                        diffWindow.ShowDialog();
                    }
                    else if (runModel.Model.SelectedFormat.ToUpper().Equals("PDF"))
                    {
                        #region
                        // The presence of diffpdf.exe gates the whole PDF branch, even when the
                        // comparepdfcmd tool is the one that actually runs.
                        string path = System.IO.Path.Combine(ConfigurationHelper.ExecutingDirectory, "diffpdf.exe");

                        if (System.IO.File.Exists(path))
                        {
                            string benchmarkfile = String.Empty; string targetfile = String.Empty; string compareType = string.Empty;
                            // An empty path returned here is treated as a failed file creation by
                            // the checks below.
                            benchmarkfile = runModel.CreatePdfFile(runModel.Model.BenchmarkData);
                            targetfile = runModel.CreatePdfFile(runModel.TargetData);
                            string msg = string.Empty;

                            // These failures are only logged with message codes 0xBIV223 and
                            // 0xBIV224 and then return without an alert. The finally block still
                            // clears the busy state.
                            if (string.IsNullOrEmpty(benchmarkfile))
                            {
                                msg = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV223")
                                        .ToString();
                                Logger4Net.Write(LogLevel.Error, msg);
                                return;
                            }
                            else
                            {
                                if(string.IsNullOrEmpty(targetfile))
                                {
                                    msg = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV224")
                                            .ToString();
                                    Logger4Net.Write(LogLevel.Error, msg);
                                    return;
                                }
                            }
                            string path_App = System.IO.Path.Combine(ConfigurationHelper.ExecutingDirectory, "comparepdfcmd");
                            string pathr = System.IO.Path.Combine(path_App, "comparepdfcmd.exe");

                            string path2 = System.IO.Path.Combine(ConfigurationHelper.AppDirectory, "Report");
                            // Each call gets a new GUID folder under Report, so the *.pdf search
                            // below only sees files produced by this run.
                            string ResultPath = System.IO.Path.Combine(path2, Guid.NewGuid().ToString());
                            if (!System.IO.Directory.Exists(ResultPath))
                            {
                                System.IO.Directory.CreateDirectory(ResultPath);
                            }
                            string Appre = ConfigSharedData.Instance.ConfigSettings["DiffPDFApperanceString"].ToString();
                            string Txt = ConfigSharedData.Instance.ConfigSettings["DiffPDFTextString"].ToString();

                            ReportSettings settings = new ReportSettings();
                            // Settings come from the current test plan. Its PdfCompare value
                            // selects which of the two configured mode strings becomes
                            // compareType.
                            settings.LoadSettings(this.CurrentTestPlan.Settings);

                            compareType = settings.PdfCompare == EPDFCompare.Appearance ? Appre : Txt;
                            bool useOldPdf = false;
                            // TryParse leaves useOldPdf false when the value is missing text or
                            // unparseable, so the comparepdfcmd path is the default.
                            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseDiffPDF"].ToString(), out useOldPdf);
                            if (!useOldPdf)
                            {
                                string Opacity = ConfigSharedData.Instance.ConfigSettings["DiffPdfOpacity"].ToString();
                                double opacity = Convert.ToDouble(Opacity);
                                string dpi = ConfigSharedData.Instance.ConfigSettings["DiffPdfDPI"].ToString();
                                double res = Convert.ToDouble(dpi);
                                string color = ConfigSharedData.Instance.ConfigSettings["DiffPdfColor"].ToString();
                                string viewport = ConfigSharedData.Instance.ConfigSettings["ComparePdfCMDviewport"].ToString();
                                // Produces, for example: -c <mode>  -opacity  0.5 -dpi 150
                                // -viewport <v> -color <c> -s "<ResultPath>"  "<benchmark>"
                                // "<target>". Here 0.5 and 150 are the configured opacity and DPI.
                                // Results are written into ResultPath.
                                string argument1 = string.Format("{0} \"{1}\" \"{2}\"", "-c " + compareType + "  -opacity  " + opacity + " -dpi " + res +" -viewport "+viewport+" -color " +color+" -s \"" + ResultPath + "\" ", benchmarkfile, targetfile);
                                string result = string.Empty;
                                // The tool runs off the UI thread. If starting it fails, the error
                                // is logged and result is empty, and flow continues to the folder
                                // scan.
                                await Task.Run(() =>
                                {

                                    try
                                    {
                                        var startInfo_cmd = new ProcessStartInfo(pathr, argument1);

                                        result = RunCommands.GetCommandOutputSimple(startInfo_cmd);
                                    }
                                    catch (Exception ex)
                                    {
                                        result = string.Empty;
                                        Logger4Net.WriteException(ex);
                                    }
                                });

                                Logger4Net.Write(LogLevel.Info, result);
                                var directory = new DirectoryInfo(ResultPath);

                                // Only PDFs the tool wrote into this run's result folder are
                                // considered. An empty folder means no window is shown.
                                var diff_files = (from file in directory.GetFiles("*.pdf") select file).ToArray();
                                if (diff_files.Count() > 0)
                                {
                                    // The source and target files are each the first match on
                                    // either their Orignal or Highlighted name marker, spelled as
                                    // the tool's output names are matched here.
                                    string Src_Path = diff_files.Where(r => r.Name.Contains("Src-Orignal") || r.Name.Contains("Src-Highlighted")).FirstOrDefault().FullName;
                                    string Trg_Path = diff_files.Where(r => r.Name.Contains("Trg-Orignal") || r.Name.Contains("Trg-Highlighted")).FirstOrDefault().FullName;

                                    // The constructor receives the tool's output files, while the
                                    // Src_Path and Trg_Path properties are then set to the two
                                    // generated input PDFs.
                                    DiffPDFViwer_zoom win = new DiffPDFViwer_zoom(Src_Path, Trg_Path, ((EPDFCompare)settings.PdfCompare).ToString());
                                    win.Src_Path = benchmarkfile;
                                    win.Trg_Path = targetfile;
                                    RadWindow diffWindow = new RadWindow();
                                    win.Report_A = "Benchmark";
                                    win.Report_B = "Result";
                                    diffWindow.Content = win;
                                    diffWindow.Header = "PDF Differences";
                                    diffWindow.Height = 700;
                                    diffWindow.Width = 1200;
                                    diffWindow.Owner = Application.Current.MainWindow;

                                    diffWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                                    diffWindow.ResizeMode = ResizeMode.CanResize;
                                    diffWindow.ShowDialog();
                                }
                            }
                            else
                            {
                                // Alternative path: diffpdf is launched with the mode and both
                                // files and is not waited on. No in-app window is opened here.
                                await Task.Run(() =>
                                {
                                    if (System.IO.File.Exists(path))
                                    {
                                        string argument = string.Format("{0} \"{1}\" \"{2}\"", compareType, benchmarkfile, targetfile);
                                        var startInfo = new ProcessStartInfo(path, argument);
                                        Process.Start(startInfo);
                                    }
                                });
                            }
                        }
                        else
                        {
                            // A missing diffpdf.exe is only logged; the user sees no alert.
                            Logger4Net.Write(LogLevel.Error, "Diffpdf file is missing");
                        }
                        #endregion
                    }
                    else if ((runModel.Model.SelectedFormat.ToUpper().Equals("EXCEL2003") || runModel.Model.SelectedFormat.ToUpper().Equals("EXCEL2007")))
                    {
                        // EXCEL2003 always uses .xls. EXCEL2007 uses .xlsx only when
                        // UseXLSXfor2007 parses as true.
                        string ext_file = ".xls";
                        if (runModel.Model.SelectedFormat.ToUpper().Equals("EXCEL2007"))
                        {
                            bool useXLSX = false;
                            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseXLSXfor2007"].ToString(), out useXLSX);
                            if (useXLSX)
                            {
                                ext_file = ".xlsx";
                            }
                            else {
                                ext_file = ".xls";
                            }
                        }
                        Workbook differences = new Workbook();
                        Workbook Benchmark = new Workbook();
                        Workbook Result = new Workbook();
                        string benchmarkfile = String.Empty;
                        string targetfile = String.Empty;
                        string diff_file = string.Empty;
                        // All file creation and workbook work runs on a background thread. The
                        // three path variables are captured and read after the await.
                        await Task.Run(() =>
                        {
                          
                            ExcelCompare excelcompare = new ExcelCompare();                                  

                            benchmarkfile = excelcompare.CreateExcelFile(runModel.Model.BenchmarkData, ext_file);
                            targetfile = excelcompare.CreateExcelFile(runModel.TargetData, ext_file);

                            // Both files pass through ConvertXLStoXLSX, so the XLSX provider below
                            // can import them whichever extension was chosen.
                            benchmarkfile = excelcompare.ConvertXLStoXLSX(benchmarkfile);
                            targetfile = excelcompare.ConvertXLStoXLSX(targetfile);

                            XlsxFormatProvider provider = new XlsxFormatProvider();
                            // The file is opened read-only with ReadWrite sharing, so the import
                            // can still open it if another handle has it open for writing.
                            using (System.IO.FileStream input = new System.IO.FileStream(benchmarkfile, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                            {                                        
                                Benchmark = provider.Import(input);
                            }

                            using (System.IO.FileStream input = new System.IO.FileStream(targetfile, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                            {                                       
                                Result = provider.Import(input);
                            }

                            // The difference workbook is computed from the two imported workbooks
                            // before any of them is exported.
                            differences = excelcompare.PopulateDifferences_workbook(Benchmark, Result);

                            // All three workbooks are re-exported to new .xlsx files. The
                            // benchmark and target paths are reassigned to these exported copies,
                            // replacing the converted inputs.
                            byte[] data = provider.Export(Benchmark);
                            benchmarkfile = excelcompare.CreateExcelFile(data, ".xlsx");
                            data = provider.Export(Result);                                   
                            targetfile = excelcompare.CreateExcelFile(data, ".xlsx");
                            data = provider.Export(differences);
                            diff_file = excelcompare.CreateExcelFile(data, ".xlsx");
                            

                        });
                        // Runs after the await on the calling context, using the three exported
                        // .xlsx paths.
                        CreateExcelDifferences(benchmarkfile, targetfile, diff_file);
                    }
                }
                #endregion
            }
            catch(Exception ex)
            {
                // The alert and the logging are marshalled through the dispatcher, which shows
                // message 0xBIV322 to the user and logs it with the exception.
                ApplicationDispatcher.Instance.Dispatch(() => {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = new TextBlock() { MaxWidth = 350,
                                      TextWrapping = TextWrapping.Wrap,
                                      Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV322")
                                                    .ToString() },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV322")
                                                    .ToString());
                    Logger4Net.WriteException(ex);
                });
                
            }
            finally 
            {
                // Both the flag and the text are reset through the dispatcher, so the indicator is
                // cleared from the UI context even after background work.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    this.Is_BusyModel.IsBusy = false;
                    this.Is_BusyModel.Content = string.Empty;
                });
            }
            
        }

    }
            
}
