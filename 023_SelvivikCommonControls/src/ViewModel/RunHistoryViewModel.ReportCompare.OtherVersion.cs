/*
 * Compares a report run's benchmark PDF with its run output using external command-line tools,
 * then shows the two resulting PDFs side by side in a dialog. When run with a ReportRunModel, the
 * command turns on the busy indicator and creates a new GUID-named output folder under the
 * application's Report directory. It takes the compare mode from the current test plan's report
 * settings and the tool options from shared configuration. For runs whose type and source type are
 * both PowerBI it also starts a separate viewer tool, and in every case it runs the command-line
 * comparer, whose PDF output feeds the viewer window. Failures raise an alert and are logged, and
 * the busy indicator is cleared in all outcomes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Data;
using Selvivik.Data.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Telerik.Windows.Controls;
using System.Diagnostics;
using System.IO;
using Selvivik.Common.Configuration;

using Selvivik.CommonControls.Model.Dashboard;
using System.Threading.Tasks;
using Selvivik.CommonControls.Views;
using Selvivik.Entities.Interfaces;
using Selvivik.CommonControls.Model.Report;

namespace Selvivik.CommonControls.ViewModel
{
    public partial class RunHistoryViewModel : SelvivikViewModelBase, IViewModel
    {

        /// <summary>
        /// Each read of this property builds a new DelegateCommand around an async lambda, so no
        /// command instance is cached.
        /// </summary>
        public ICommand CompareCommand_R
        {
            get
            {
                return new DelegateCommand(new Action<object>(async item =>
                {
                    Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                    try
                    {
                        // Any parameter that is not a ReportRunModel skips the compare entirely;
                        // only the busy indicator is set and then cleared.
                        if (item is ReportRunModel)
                        {
                            var runModel = (ReportRunModel)item;

                            string path = System.IO.Path.Combine(ConfigurationHelper.ExecutingDirectory, "diffpdf.exe");
                            string Apperance = ConfigSharedData.Instance.ConfigSettings["DiffPDFApperanceString"].ToString();
                            string Text = ConfigSharedData.Instance.ConfigSettings["DiffPDFTextString"].ToString();

                            string projpath = System.IO.Path.Combine(ConfigurationHelper.ExecutingDirectory, "comparepdfcmd");

                            string pathr = System.IO.Path.Combine(projpath, "comparepdfcmd.exe");

                            string grandActualReport = System.IO.Path.Combine(ConfigurationHelper.AppDirectory, "Report");

                            // A fresh GUID folder per compare keeps the later "*.pdf" scan limited
                            // to the files produced by this run of the comparer.
                            string subFolder = System.IO.Path.Combine(grandActualReport, Guid.NewGuid().ToString());

                            if (!Directory.Exists(subFolder)) Directory.CreateDirectory(subFolder);

                            ReportSettings dbSettings = new ReportSettings();
                            // Needs CurrentTestPlan to be set. Any exception here, or from a
                            // missing configuration key above, goes to the catch block and shows
                            // the alert.
                            dbSettings.LoadSettings(this.CurrentTestPlan.Settings);

                            // Only the exact type "Appearance" selects the appearance option
                            // string; every other value selects the text option string.
                            string CompareType = dbSettings.ReportCompareType.Type == "Appearance" ? Apperance : Text;

                            bool compareUsingStandAlone = false;
                            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseDiffPDF"].ToString(), out compareUsingStandAlone);

                            // Both Type and SourceType must equal "PowerBI". The viewer tool is
                            // started only if its executable exists, and its exit is not awaited.
                            if (runModel.Model.Type == "PowerBI" && runModel.Model.SourceType == "PowerBI")
                            {
                                await Task.Run(() =>
                                {
                                    if (File.Exists(path))
                                    {
                                        // Produces the compare option followed by the quoted
                                        // benchmark path and the quoted run target path.
                                        var argument = string.Format("{0} \"{1}\" \"{2}\"", CompareType, runModel.Model.BenchmarkLocation, runModel.TargetPath);
                                        ProcessStartInfo pro = new ProcessStartInfo(path, argument);
                                        Process.Start(pro);
                                    }
                                });
                            }

                            {
                                string result = string.Empty;
                                string viewport = ConfigSharedData.Instance.ConfigSettings["ComparePdfCMDviewport"].ToString();
                                string opacity = ConfigSharedData.Instance.ConfigSettings["DiffPdfOpacity"].ToString();
                                double opacitydouble = Convert.ToDouble(opacity);
                                string dpi = ConfigSharedData.Instance.ConfigSettings["DiffPdfDPI"].ToString();
                                double dpidouble = Convert.ToDouble(dpi);
                                string color = ConfigSharedData.Instance.ConfigSettings["DiffPdfColor"].ToString();
                                // With compare option X, opacity 0.5, DPI 150, viewport V and
                                // color C, this yields: -c X  -opacity  0.5 -dpi 150 -viewport V
                                // -log -color C -s "<subFolder>" "<benchmark>" "<target>".
                                string argument1 = string.Format("{0} \"{1}\" \"{2}\"", "-c " + CompareType + "  -opacity  " + opacitydouble + " -dpi " + dpidouble + " -viewport " + viewport + " -log -color " + color + " -s \"" + subFolder + "\" ", runModel.Model.BenchmarkLocation, runModel.TargetPath);

                                // Runs the comparer off the UI thread. A failure is logged and the
                                // result is reset to empty, so the code still goes on to scan the
                                // output folder.
                                await Task.Run(() =>
                                {
                                    try
                                    {
                                        ProcessStartInfo processInfo = new ProcessStartInfo(pathr, argument1);
                                        result = RunCommands.GetCommandOutputSimple(processInfo, true);
                                    }
                                    catch (Exception ex)
                                    {
                                        result = string.Empty;
                                        Logger4Net.WriteException(ex);
                                    }
                                });
                                DirectoryInfo dirInfo = new DirectoryInfo(subFolder);
                                // get the files
                                FileInfo[] files = dirInfo.GetFiles("*.pdf");

                                // If the comparer wrote no PDF into the folder, no window opens
                                // and the command finishes without a message.
                                if (files.Count() > 0)
                                {
                                    // Chooses the output files whose names contain the benchmark
                                    // file name and the target file name respectively.
                                    string file1 = files.Where(r => r.Name.Contains(Path.GetFileName(runModel.Model.BenchmarkLocation))).FirstOrDefault().FullName;
                                    string file2 = files.Where(r => r.Name.Contains(Path.GetFileName(runModel.TargetPath))).FirstOrDefault().FullName;

                                    DiffPDFViwer_zoom diffPDFViwer = new DiffPDFViwer_zoom(file1, file2, dbSettings.ReportCompareType.Type, true);
                                    // The viewer gets the generated files for display, while the
                                    // run's own benchmark and target paths are set as its source
                                    // and target paths.
                                    diffPDFViwer.Src_Path = runModel.BenchmarkPath;
                                    diffPDFViwer.Trg_Path = runModel.TargetPath;
                                    RadWindow rdWindow = new RadWindow();
                                    diffPDFViwer.Report_A = "Benchmark Result";
                                    diffPDFViwer.Report_B = "Run Result";
                                    rdWindow.Header = "PDF Differences";
                                    rdWindow.Height = 700;
                                    rdWindow.Width = 1200;
                                    rdWindow.Owner = Application.Current.MainWindow;
                                    rdWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                                    rdWindow.ResizeMode = ResizeMode.CanResize;
                                    rdWindow.Content = diffPDFViwer;
                                    rdWindow.ShowDialog();
                                }

                            }
                            // Leaves the lambda after the compare, and the finally block still
                            // clears the busy indicator.
                            return;
                        }

                    }
                    catch (Exception ex)
                    {
                        // Shows the alert and writes the log entries through the application
                        // dispatcher, first the looked-up error message and then the exception.
                        ApplicationDispatcher.Instance.Dispatch((Action)(() =>
                        {
                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = new TextBlock()
                                {
                                    MaxWidth = 350,
                                    TextWrapping = TextWrapping.Wrap,
                                    Text = (GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV322")).ToString()
                                },
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                            Logger4Net.Write(LogLevel.Error, (GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV322")).ToString());
                            Logger4Net.WriteException(ex);
                        }));
                    }
                    finally
                    {
                        // Runs for every outcome, including non-report parameters and failures, so
                        // the busy indicator set at the start never stays on.
                        ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                        {
                            this.Is_BusyModel.SetBusyIndicator(false, null);
                        }));
                    }
                }));
            }
        }
    }
}
