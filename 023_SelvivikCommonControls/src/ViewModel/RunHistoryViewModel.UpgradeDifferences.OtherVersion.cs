/*
 * Compares the before and after reports of an upgrade run and shows where they differ. For DVO
 * files, a report's bytes are replaced by its serialized parameter-panel XML; other reports are
 * written into a per-run folder under Report/Upgrade in the application directory. Both byte sets
 * then go through _CreatePdfFile, whose returned paths serve as benchmark and target. The
 * UseDiffPDF setting then decides between two tools. One is comparepdfcmd, whose output PDFs are
 * shown side by side in a modal viewer; the other is diffpdf.exe launched on the original file
 * names. The busy indicator stays on for the whole call; any exception ends in one alert and a log
 * entry.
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
        /// Only toggles the busy indicator unless item is an UpgradeRunModel. As an async void
        /// method it can't pass exceptions to the caller, so the catch below handles them all.
        /// </summary>
        private async void UpgradeDifferences(object item)
        {
            this.Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            try
            {
                if (item is UpgradeRunModel)
                {
                    UpgradeRunModel runModel = (UpgradeRunModel)item;

                    UpgradeSettings upgradeSettings = new UpgradeSettings();
                    // The test plan's settings decide the PDF comparison mode used further down.
                    upgradeSettings.LoadSettings(this.CurrentTestPlan.Settings);
                    // Builds Report/Upgrade/<suite id>/<plan id>/<run id> under the application
                    // directory. The plan level is never checked on its own; CreateDirectory on
                    // the run folder creates it as well.
                    var path = System.IO.Path.Combine(ConfigurationHelper.AppDirectory, "Report", "Upgrade");
                    if (!System.IO.Directory.Exists(path))
                    {
                        System.IO.Directory.CreateDirectory(path);
                    }

                    path = System.IO.Path.Combine(path, this.CurrentTestSuite.Id.ToString());
                    if (!System.IO.Directory.Exists(path))
                    {
                        System.IO.Directory.CreateDirectory(path);
                    }

                    path = System.IO.Path.Combine(path, this.CurrentTestPlan.Id.ToString());

                    string directoryPath = System.IO.Path.Combine(path, runModel.Id.ToString());

                    if (!System.IO.Directory.Exists(directoryPath))
                    {
                        System.IO.Directory.CreateDirectory(directoryPath);
                    }

                    // Only the file names are kept, so the copies land in the run folder whatever
                    // directory the originals came from.
                    string preInstallFileName = System.IO.Path.GetFileName(runModel.PreRunModel.FileName);
                    string postInstallFileName = System.IO.Path.GetFileName(runModel.PostRunModel.FileName);
                    string preInstallPath = System.IO.Path.Combine(directoryPath, preInstallFileName);
                    string postInstallPath = System.IO.Path.Combine(directoryPath, postInstallFileName);

                    // For DVO files, the report content is rebuilt as a dashboard model, and its
                    // runtime parameter panel is serialized to indented XML whose bytes replace
                    // Data. Nothing is written to the run folder in this branch. The temporary
                    // name uses the current tick count and a relative path, so the file is created
                    // in the working directory and deleted right after reading.
                    if (runModel.PreRunModel.FileType.Equals("DVO", StringComparison.CurrentCultureIgnoreCase))
                    {
                        DashboardViewModel model = new DashboardViewModel(runModel.PreRunModel.fileContent);
                        ExportService exportService = new ExportService();
                        model.IsParamPanelHidden = false;
                        var param = exportService.CreateWPFParameterPanelRunTime(model);
                        var file_path = "sample_"+DateTime.Now.Ticks + ".xml";
                        XmlWriterSettings xmlWriterSettings = new XmlWriterSettings()
                        {
                            Indent = true
                        };
                        var writer = XmlWriter.Create(file_path, xmlWriterSettings);
                        param.Serialize(writer);
                        writer.Flush();
                        writer.Close();

                        runModel.PreRunModel.Data = File.ReadAllBytes(file_path);
                        File.Delete(file_path);
                    }
                    else
                    {
                        // Other file types are copied as they are into the run folder, overwriting
                        // a file of the same name there.
                        File.WriteAllBytes(preInstallPath, runModel.PreRunModel.Data);
                    }
                    if (runModel.PostRunModel.FileType.Equals("DVO", StringComparison.CurrentCultureIgnoreCase))
                    {
                        DashboardViewModel model = new DashboardViewModel(runModel.PostRunModel.fileContent);
                        ExportService exportService = new ExportService();
                        model.IsParamPanelHidden = false;
                        var param = exportService.CreateWPFParameterPanelRunTime(model);
                        var file_path = "sample_" + DateTime.Now.Ticks + ".xml";
                        XmlWriterSettings xmlWriterSettings = new XmlWriterSettings()
                        {
                            Indent = true
                        };
                        var writer = XmlWriter.Create(file_path, xmlWriterSettings);
                        param.Serialize(writer);
                        writer.Flush();
                        writer.Close();

                        runModel.PostRunModel.Data = File.ReadAllBytes(file_path);
                        File.Delete(file_path);
                    }
                    else
                    {
                        File.WriteAllBytes(postInstallPath, runModel.PostRunModel.Data);
                    }

                    // Every comparison path sits behind this check: without diffpdf.exe next to
                    // the executable, only an error is logged, even when comparepdfcmd would be
                    // the tool used.
                    path = System.IO.Path.Combine(ConfigurationHelper.ExecutingDirectory, "diffpdf.exe");

                    if (System.IO.File.Exists(path))
                    {

                        string benchmarkfile = String.Empty; string targetfile = String.Empty; string compareType = string.Empty;

                        // _CreatePdfFile receives the bytes left by the DVO step above, so DVO
                        // reports go in as their serialized parameter panels.
                        benchmarkfile = _CreatePdfFile(runModel.PreRunModel.Data);
                        targetfile = _CreatePdfFile(runModel.PostRunModel.Data);

                        string path_App = System.IO.Path.Combine(ConfigurationHelper.ExecutingDirectory, "comparepdfcmd");
                        string pathr = System.IO.Path.Combine(path_App, "comparepdfcmd.exe");

                        string path2 = System.IO.Path.Combine(ConfigurationHelper.AppDirectory, "Report");
                        // A new GUID folder for each comparison keeps outputs of separate runs
                        // apart, so the scan below sees only this run's files.
                        string ResultPath = System.IO.Path.Combine(path2, Guid.NewGuid().ToString());
                        if (!System.IO.Directory.Exists(ResultPath))
                        {
                            System.IO.Directory.CreateDirectory(ResultPath);
                        }
                        string Appre = ConfigSharedData.Instance.ConfigSettings["DiffPDFApperanceString"].ToString();
                        string Txt = ConfigSharedData.Instance.ConfigSettings["DiffPDFTextString"].ToString();
                        // Appearance mode picks the DiffPDFApperanceString setting; any other mode
                        // uses DiffPDFTextString.
                        compareType = upgradeSettings.PdfCompare == EPDFCompare.Appearance ? Appre : Txt;
                        bool useOldPdf = false;
                        // If the UseDiffPDF text isn't a boolean, TryParse leaves false, so
                        // comparepdfcmd is used.
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseDiffPDF"].ToString(), out useOldPdf);
                        if (!useOldPdf)
                        {
                            string Opacity = ConfigSharedData.Instance.ConfigSettings["DiffPdfOpacity"].ToString();
                            double opacity = Convert.ToDouble(Opacity);
                            string dpi = ConfigSharedData.Instance.ConfigSettings["DiffPdfDPI"].ToString();
                            double res = Convert.ToDouble(dpi);
                            string color = ConfigSharedData.Instance.ConfigSettings["DiffPdfColor"].ToString();
                            string viewport = ConfigSharedData.Instance.ConfigSettings["ComparePdfCMDviewport"].ToString();
                            // With compareType X, opacity 0.5, dpi 96, viewport V and colour C
                            // this gives: -c X  -opacity  0.5 -dpi 96 -viewport V -color C -s
                            // "<ResultPath>"  "<benchmark>" "<target>". The paths are quoted so
                            // that spaces in them survive.
                            string argument1 = string.Format("{0} \"{1}\" \"{2}\"", "-c " + compareType + "  -opacity  " + opacity + " -dpi " + res+" -viewport "+viewport +" -color " + color +   " -s \"" + ResultPath + "\" ", benchmarkfile, targetfile);
                            // The command runs on a pool thread so the caller isn't held up while
                            // it works. Its failures are only logged inside the task, so the
                            // result folder is scanned either way.
                            await Task.Run(() =>
                            {

                                try
                                {
                                    var startInfo_cmd = new ProcessStartInfo(pathr, argument1);

                                    RunCommands.GetCommandOutputSimple(startInfo_cmd, true);
                                }
                                catch (Exception ex)
                                {
                                    Logger4Net.WriteException(ex);
                                }
                            });

                            var directory = new DirectoryInfo(ResultPath);

                            // No PDF output means no window; the user only sees the busy indicator
                            // end.
                            var diff_files = (from file in directory.GetFiles("*.pdf") select file).ToArray();
                            if (diff_files.Count() > 0)
                            {
                                // Output files are matched to the inputs by the original file
                                // names appearing in their names. If no output contains a name,
                                // FirstOrDefault returns null, the FullName access throws and the
                                // general alert is shown.
                                string Src_Path = diff_files.Where(r => r.Name.Contains(System.IO.Path.GetFileName(runModel.PreRunModel.FileName))).FirstOrDefault().FullName;
                                string Trg_Path = diff_files.Where(r => r.Name.Contains(System.IO.Path.GetFileName(runModel.PostRunModel.FileName))).FirstOrDefault().FullName;

                                // The viewer gets the diff outputs and the comparison mode's name
                                // in its constructor. It then gets the generated benchmark and
                                // target PDFs through Src_Path and Trg_Path, labelled Benchmark
                                // and Result.
                                DiffPDFViwer_zoom win = new DiffPDFViwer_zoom(Src_Path, Trg_Path, ((EPDFCompare)upgradeSettings.PdfCompare).ToString());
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
                        else {
                            // diffpdf.exe gets the mode text and the original file names, not the
                            // generated PDFs. Process.Start doesn't wait for it, so the busy
                            // indicator clears while the tool may still be open.
                            await Task.Run(() =>
                            {
                                if (System.IO.File.Exists(path))
                                {
                                    string argument = string.Format("{0} \"{1}\" \"{2}\"", compareType, runModel.PreRunModel.FileName, runModel.PostRunModel.FileName);
                                    var startInfo = new ProcessStartInfo(path, argument);
                                    Process.Start(startInfo);
                                }
                            });
                        }
                    }
                    else
                    {
                        Logger4Net.Write(LogLevel.Error, "Diffpdf file is missing");
                    }
                }
            }
            catch (Exception ex)
            {
                // The alert and logging are dispatched to the UI thread. The text comes from the
                // error message collection under that code, and the exception itself is logged
                // after the warning.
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
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    // Clears IsBusy and Content directly rather than through SetBusyIndicator.
                    // Being in finally, this runs after success, after failure, and for a
                    // non-upgrade item.
                    this.Is_BusyModel.IsBusy = false;
                    this.Is_BusyModel.Content = string.Empty;
                });
            }
        }
    }
}
