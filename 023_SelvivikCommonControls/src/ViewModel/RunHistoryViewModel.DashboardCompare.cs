/*
 * Lets a user compare the PDF from a dashboard run against its benchmark PDF. The command first
 * checks the run's files and stops quietly for passing runs. It then takes one of two paths. It
 * can launch a standalone diff executable and return at once. Otherwise it runs a command-line
 * comparer that writes into a fresh folder under the application's Report directory, and opens the
 * PDFs it produced in a zoomable diff viewer dialog. Shared configuration settings supply the
 * compare type strings, opacity, DPI, viewport and color, and the busy indicator raised at the
 * start is cleared in the finally block on every path.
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
        #region RebuildUI Command
        /// <summary>
        /// A new DelegateCommand wrapping an async lambda is created on every get, so the handler's
        /// own try/catch/finally is the only place its exceptions are handled.
        /// </summary>
        public ICommand CompareCommand_DV
        {
            get
            {
                return new DelegateCommand(new Action<object>(async item =>
                {
                    Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                    try
                    {
                        if (item is DashboardsRunModel)
                        {
                            DashboardsRunModel runResult = (DashboardsRunModel)item;
                            // A false Key means the check failed; its Value is the message shown
                            // to the user before the command stops.
                            KeyValuePair<bool, string> checkFiles =  CheckPDFFiles(runResult);
                            if (!checkFiles.Key)
                            {
                                ApplicationDispatcher.Instance.Dispatch((Action)(() =>
                                {
                                    RadWindow.Alert(new DialogParameters()
                                    {
                                        Content = new TextBlock()
                                        {
                                            MaxWidth = 350,
                                            TextWrapping = TextWrapping.Wrap,
                                            Text = checkFiles.Value.ToString()
                                        },
                                        Header = "Alert",
                                        Owner = Application.Current.MainWindow
                                    });
                                }));
                                return;
                            }
                           
                            // Passing runs end here with no comparison; the finally block still
                            // clears the busy indicator.
                            if (runResult.RunStatus == Entities.EStatus.Pass)
                                return;

                            string path = System.IO.Path.Combine(ConfigurationHelper.ExecutingDirectory, "diffpdf.exe");
                            string Apperance = ConfigSharedData.Instance.ConfigSettings["DiffPDFApperanceString"].ToString();
                            string Text = ConfigSharedData.Instance.ConfigSettings["DiffPDFTextString"].ToString();

                            string projpath = System.IO.Path.Combine(ConfigurationHelper.ExecutingDirectory, "comparepdfcmd");

                            string pathr = System.IO.Path.Combine(projpath, "comparepdfcmd.exe");

                            string grandActualReport = System.IO.Path.Combine(ConfigurationHelper.AppDirectory, "Report");

                            // A GUID-named subfolder gives each comparison its own output folder,
                            // so the later *.pdf scan only picks up files written by this call.
                            string subFolder = System.IO.Path.Combine(grandActualReport, Guid.NewGuid().ToString());

                            if (!Directory.Exists(subFolder)) Directory.CreateDirectory(subFolder);

                            DashboardSettings dbSettings = new DashboardSettings();
                            dbSettings.LoadSettings(this.CurrentTestPlan.Settings);

                            // Any compare type other than exactly "Appearance" falls back to the
                            // configured text compare string.
                            string CompareType = dbSettings.CompareType.Type == "Appearance" ? Apperance : Text;

                            bool compareUsingStandAlone = false;
                            // TryParse leaves the flag false when the setting cannot be parsed, so
                            // the command-line comparer is the default path.
                            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseDiffPDF"].ToString(), out compareUsingStandAlone);

                            if (compareUsingStandAlone)
                            {
                                // The standalone tool is started without waiting for it to finish.
                                // If the executable is absent, nothing is started and the command
                                // simply ends.
                                await Task.Run(() =>
                                {
                                    if (File.Exists(path))
                                    {
                                        var argument = string.Format("{0} \"{1}\" \"{2}\"", CompareType, runResult.Model.BenchmarkLocation, runResult.SourceFile);
                                        ProcessStartInfo pro = new ProcessStartInfo(path, argument);
                                        Process.Start(pro);
                                    }
                                });
                                return;
                            }

                            string opacity = ConfigSharedData.Instance.ConfigSettings["DiffPdfOpacity"].ToString();
                            double opacitydouble = Convert.ToDouble(opacity);
                            string dpi = ConfigSharedData.Instance.ConfigSettings["DiffPdfDPI"].ToString();
                            double dpidouble = Convert.ToDouble(dpi);
                            string color = ConfigSharedData.Instance.ConfigSettings["DiffPdfColor"].ToString();
                            var viewport = ConfigSharedData.Instance.ConfigSettings["ComparePdfCMDviewport"].ToString();
                            // The argument takes the form -c <type>  -opacity <o> -dpi <d>
                            // -viewport <v> -color <c> -s "<subFolder>" followed by the quoted
                            // benchmark path and the quoted run file. For example, opacity 0.5 and
                            // dpi 96 give "-opacity  0.5 -dpi 96".
                            string argument1 = string.Format("{0} \"{1}\" \"{2}\"", "-c " + CompareType + "  -opacity  " + opacitydouble + " -dpi " + dpidouble + " -viewport " + viewport + " -color " + color + " -s \"" + subFolder + "\" ", runResult.Model.BenchmarkLocation, runResult.SourceFile);

                            await Task.Run(() =>
                            {
                                // Failures of the comparer are only logged, not shown, so the flow
                                // continues and an empty output folder simply means no dialog
                                // opens.
                                try
                                {
                                    ProcessStartInfo processInfo = new ProcessStartInfo(pathr, argument1);
                                    RunCommands.GetCommandOutputSimple(processInfo, true);
                                }
                                catch (Exception ex)
                                {
                                    Logger4Net.WriteException(ex);
                                }
                            });
                            DirectoryInfo dirInfo = new DirectoryInfo(subFolder);
                            // get the files
                            FileInfo[] files = dirInfo.GetFiles("*.pdf");

                            // The viewer is shown only when the comparer left at least one PDF in
                            // the subfolder.
                            if (files.Count() > 0)
                            {
                                // Output files are matched by whether their names contain the
                                // original file names. If no file matches, FirstOrDefault returns
                                // null, the FullName access throws, and the outer catch reports
                                // the error.
                                string file1 = files.Where(r => r.Name.Contains(Path.GetFileName(runResult.Model.BenchmarkLocation))).FirstOrDefault().FullName;
                                string file2 = files.Where(r => r.Name.Contains(Path.GetFileName(runResult.SourceFile))).FirstOrDefault().FullName;

                                // The viewer receives the generated PDFs for display and the raw
                                // compare type string. The original paths and labels are set on it
                                // afterwards.
                                DiffPDFViwer_zoom diffPDFViwer = new DiffPDFViwer_zoom(file1, file2, dbSettings.CompareType.Type);
                                diffPDFViwer.Src_Path = runResult.Model.BenchmarkLocation;
                                diffPDFViwer.Trg_Path = runResult.SourceFile;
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
                                // ShowDialog blocks until the user closes the diff window, so the
                                // finally block clears the busy indicator only after that.
                                rdWindow.ShowDialog();
                            }
                        }
                       
                    }
                    catch (Exception ex)
                    {
                        // Any exception in the command shows the alert for code 0xBIV322 on the
                        // dispatcher. The same message and the exception are then written to the
                        // log.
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
                        // Clearing the indicator in finally covers every path: the early returns,
                        // the standalone launch, the dialog and the error path.
                        ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                        {
                            this.Is_BusyModel.SetBusyIndicator(false, null);
                        }));
                    }
                }));
            }
        }

        #endregion
    }
}
