/*
 * Handles the run-screen actions for the current test plan. It reacts to queue-job refresh events,
 * opens result windows for a selected run, and compares benchmark and target PDFs with external
 * tools. It also imports a user/password list from a file, and provides small projection helpers
 * for walking model trees. The methods share the view model's TestPlan, Settings, BusyModel,
 * BIModel and ReportsCollection. Each UI action raises a busy notification through EventsHandler
 * and BusyModel, and clears it again when it finishes, often from a finally block or a lambda
 * dispatched to the UI thread.
 */
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.CommonControls.ViewModel;
using Selvivik.CommonControls.Views;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Selvivik.TestPlans.PowerBIRTP.Views;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    public partial class RunViewmodel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// Any event that is not a queue-job event only ends the busy state. A queue-job event
        /// reloads reports for a benchmark model, but only when it names this test plan and carries
        /// a non-null FindText.
        /// </summary>
        private async void QueueJobs_RefreshNeeded(object sender, CommonEventArgs e)
        {
            // Every event type other than QUEUEJOB is handled as a signal that background work
            // finished: the busy indicator is cleared and listeners are told the plan is no longer
            // busy.
            if (e.TypeId != EventArgType.QUEUEJOB)
            {
                CommonEventArgs args = new CommonEventArgs();
                args.Data = TestPlan;
                args.IsBusy = false;
                BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, args);
                return;
            }

            // The name match ignores case, so "Plan1" and "PLAN1" both match; an empty or null
            // name never matches.
            if (!string.IsNullOrEmpty(e.Name) && TestPlan.Name.Equals(e.Name, StringComparison.InvariantCultureIgnoreCase))
            {
                if (e.FindText != null)
                {
                    var biModel = e.Data as BIModel;
                    // A fresh cancellation source replaces Task_Canceller for every matching
                    // event, before the model type is checked, so even non-benchmark models reset
                    // it.
                    Task_Canceller = new CancellationTokenSource();
                    if (biModel.ModelType == BIModelType.TableauWorkbookBenchmark || biModel.ModelType == BIModelType.PowerBIEmbeddedBenchmark)
                    {
                        // The false argument is passed unchanged to AddReportsToPage; only Tableau
                        // workbook and Power BI embedded benchmark models reach this call.
                        await AddReportsToPage(biModel, false);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the result of one run item and picks the view from the run's model type.
        /// Image-diff runs open a data comparison window. Tableau, Power BI embedded and Cognos PDF
        /// benchmark runs compare PDFs. Any other type or a non-run item shows nothing, and the
        /// finally block still clears the busy state.
        /// </summary>
        private async void onRunNowClick(object p)
        {
            var item = p;
            try
            {
                CommonEventArgs args = new CommonEventArgs();
                args.Data = TestPlan;
                args.IsBusy = true;
                BusyModel.SetBusyIndicator(true, "Loading ...");
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, args);

                if (item is PBITestCaseBaseRunModel)
                {
                    PBITestCaseBaseRunModel run = (PBITestCaseBaseRunModel)item;

                    if (run.Model.ModelType.Equals(BIModelType.PowerBIEmbeddedImageDiff))
                    {
                        RadWindow window = new RadWindow();
                        window.Header = "Results";
                        window.Height = 700;
                        window.Width = 900;
                        window.Owner = (ContentControl)Application.Current.MainWindow;
                        window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                        window.ResizeMode = System.Windows.ResizeMode.CanResize;
                        // The six counters are summed to detect a run with no stored comparison;
                        // for example, all zero gives 0, so CompareReportData runs and the result
                        // is saved, while a run with 3 matched values is shown with its existing
                        // counts and no recomparison.
                        if ((run.KEY_DATA_DIFF_Count + run.MATCHED_VAL_Count + run.ONLY_IN_SRC_Count + run.ONLY_IN_TGT_Count + run.DUPLICATE_SOURCE_CNT + run.DUPLICATE_TARGET_CNT) == 0)
                        {
                            run.CompareReportData();
                            // A TcRunId of 0 means the run has no database row yet, so it is
                            // inserted; any other id updates the existing row.
                            if (run.TcRunId == 0)
                            {
                                DBHelper.SaveTestCaseRun(run, run.Model.BIModel, TestPlan);
                            }
                            else
                            {
                                DBHelper.UpdateTestCaseRun(run, run.Model.BIModel, TestPlan);
                            }
                        }

                        RunResultView view = new RunResultView(run, TestPlan);
                        view.HorizontalAlignment = HorizontalAlignment.Stretch;
                        view.VerticalAlignment = VerticalAlignment.Stretch;
                        window.Content = view;
                        // ShowDialog blocks until the user closes the window, so the finally block
                        // clears the busy state only after that.
                        window.ShowDialog();
                    }
                    else if (run.Model.ModelType.Equals(BIModelType.TableauWorkbookBenchmark) || run.Model.ModelType.Equals(BIModelType.PowerBIEmbeddedBenchmark) || run.Model.ModelType.Equals(BIModelType.Cognos_PDF_Benchmark))
                    {
                        string imgPath;

                        // The PDF branch runs only when diffpdf.exe sits in the executing
                        // directory, even when the comparepdfcmd tool is the one used further
                        // down.
                        imgPath = Path.Combine(ConfigurationHelper.ExecutingDirectory, "diffpdf.exe");

                        if (File.Exists(imgPath))
                        {
                            // Both data sets are written to PDF files first; an empty path from
                            // CreatePdfFile means the file could not be produced, and the method
                            // logs the message code and returns, with finally still clearing the
                            // busy state.
                            string benchmarkfile = run.CreatePdfFile(run.Model.BenchmarkData);
                            string targetfile = run.CreatePdfFile(run.TargetData);
                            string message = string.Empty;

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

                            /*------------------------------PdfComparisionCMD------------------------*/

                            string appearanceCompareType = ConfigSharedData.Instance.ConfigSettings["DiffPDFApperanceString"].ToString();
                            string textCompareType = ConfigSharedData.Instance.ConfigSettings["DiffPDFTextString"].ToString();

                            string RelativeFullpaths = System.IO.Path.Combine(ConfigurationHelper.ExecutingDirectory, "comparepdfcmd");

                            string PdfcomDifffilepath = Path.Combine(RelativeFullpaths, "comparepdfcmd.exe");

                            string compareresPath = System.IO.Path.Combine(ConfigurationHelper.AppDirectory, "Report");
                            // Each comparison gets its own GUID-named folder under Report, so the
                            // PDFs that comparepdfcmd writes there are not mixed with files from
                            // earlier comparisons.
                            var desTempDir = Path.Combine(compareresPath, Guid.NewGuid().ToString());
                            if (!Directory.Exists(desTempDir))
                            {
                                Directory.CreateDirectory(desTempDir);
                            }

                            // Appearance mode uses the DiffPDFApperanceString setting; every other
                            // PdfCompare value falls back to the text compare string.
                            string compareType = Settings.PdfCompare == EPDFCompare.Appearance ? appearanceCompareType : textCompareType;

                            bool isUseDiffPdf = false;
                            // TryParse leaves isUseDiffPdf false when the setting is not "true" or
                            // "false", so any unparsable value selects the comparepdfcmd path.
                            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseDiffPDF"].ToString(), out isUseDiffPdf);

                            if (isUseDiffPdf)
                            {
                                // Process.Start is not awaited for exit: diffpdf opens its own
                                // window and this method goes on to finally, clearing the busy
                                // state while the tool is still open.
                                await Task.Run(() =>
                                {
                                    if (File.Exists(imgPath))
                                    {
                                        string arguments = string.Format("{0} \"{1}\" \"{2}\"", compareType, benchmarkfile, targetfile);
                                        ProcessStartInfo startInfo = new ProcessStartInfo(imgPath, arguments);
                                        Process.Start(startInfo);
                                    }
                                });
                            }
                            else
                            {
                                string opacityValue = ConfigSharedData.Instance.ConfigSettings["DiffPdfOpacity"].ToString();
                                double opacity = Convert.ToDouble(opacityValue);
                                string dpiValue = ConfigSharedData.Instance.ConfigSettings["DiffPdfDPI"].ToString();
                                double dpi = Convert.ToDouble(dpiValue);
                                string color = ConfigSharedData.Instance.ConfigSettings["DiffPdfColor"].ToString();
                                string viewport = ConfigSharedData.Instance.ConfigSettings["ComparePdfCMDviewport"].ToString();

                                // With compare type T, opacity 0.5 and dpi 150, the options part
                                // reads "-c T  -opacity  0.5 -dpi 150 -viewport V -color C -s
                                // "folder" ", followed by the quoted benchmark and target paths;
                                // -s directs the tool's output into desTempDir.
                                string argument = string.Format("{0} \"{1}\" \"{2}\"", String.Concat("-c ", compareType, "  -opacity  ", opacity, " -dpi ", dpi, " -viewport ", viewport, " -color ", color, " -s \"", desTempDir, "\" "), benchmarkfile, targetfile);

                                // The tool runs on a worker thread so the UI is not blocked. Its
                                // exceptions are logged and swallowed here, so the code still goes
                                // on to scan the output folder.
                                await Task.Run(() =>
                                {
                                    try
                                    {
                                        ProcessStartInfo startInfo = new ProcessStartInfo(PdfcomDifffilepath, argument);
                                        string output = RunCommands.GetCommandOutputSimple(startInfo, true);
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger4Net.WriteException(ex);
                                    }
                                });

                                // Results are found only by scanning the GUID folder for PDFs; if
                                // the tool wrote nothing, no viewer is shown and no message is
                                // given.
                                var files = new DirectoryInfo(desTempDir).GetFiles("*.pdf");

                                if (files.Count() > 0)
                                {
                                    // Each result is matched by its name containing the file name
                                    // of the input PDF, which ties the two output files to the
                                    // benchmark and target sides.
                                    string benchmarkResult = files.Where(r => r.Name.Contains(Path.GetFileName(benchmarkfile))).FirstOrDefault().FullName;
                                    string targetResult = files.Where(r => r.Name.Contains(Path.GetFileName(targetfile))).FirstOrDefault().FullName;

                                    // The viewer gets the marked-up result files for display plus
                                    // the original input paths through Src_Path and Trg_Path.
                                    DiffPDFViwer_zoom viewer = new DiffPDFViwer_zoom(benchmarkResult, targetResult, Settings.PdfCompare.ToString());
                                    viewer.Src_Path = benchmarkfile;
                                    viewer.Trg_Path = targetfile;
                                    RadWindow window = new RadWindow();

                                    viewer.Report_A = "Benchmark Result";
                                    viewer.Report_B = "Run Result";

                                    window.Header = "PDF Differences";
                                    window.Height = 700;
                                    window.Width = 1200;
                                    window.Owner = (ContentControl)Application.Current.MainWindow;
                                    window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                                    window.ResizeMode = System.Windows.ResizeMode.CanResize;
                                    window.Content = viewer;
                                    window.ShowDialog();
                                }
                            }
                        }
                        else
                        {
                            Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Error, "Diffpdf file is missing");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is copied into a local so the lambda dispatched to the UI thread
                // can log it after the catch block has exited.
                var vex = ex;
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV322").ToString() },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Debug, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV322").ToString());
                    Selvivik.Common.Logging.Logger4Net.WriteException(vex);
                });
            }
            finally
            {
                // The busy reset is dispatched to the UI thread, and another not-busy event is
                // then raised directly, so listeners receive the not-busy notification twice.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    CommonEventArgs args = new CommonEventArgs();
                    args.Data = TestPlan;
                    args.IsBusy = false;
                    BusyModel.SetBusyIndicator(false);
                    EventsHandler.RaiseOnBusyCursorChanged(TestPlan, args);
                });
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = false });
            }
        }

        /// <summary>
        /// These selectors, like the similar ones below, return an item's Children, which lets
        /// LINQ-style tree flattening reach every nested test case.
        /// </summary>
        private static IEnumerable<PBITestCaseBase> collectionChildrenSelector(PBITestCaseBase p)
        {
            return p.Children;
        }

        /// <summary>
        /// Predicate used to find the selected tab.
        /// </summary>
        private static bool getSelected(TabModel r)
        {
            return r.IsSelected;
        }

        private static IEnumerable<PBITestCaseBase> _Childrenselctor( PBITestCaseBase p)
        {
            return p.Children;
        }

        private static IEnumerable<PBITestCaseBase> CollectionSelector(PBITestCaseBase p)
        {
            return p.Children;
        }

        /// <summary>
        /// Same child projection as above, for run models.
        /// </summary>
        private static IEnumerable<PBITestCaseBaseRunModel> ColllectionSelector_Run(PBITestCaseBaseRunModel p)
        {
            return p.Children;
        }

        private static IEnumerable<PBITestCaseBaseRunModel> ColllectionSelector_Run_1(PBITestCaseBaseRunModel p)
        {
            return p.Children;
        }

        private static bool HasMapping(PBITestCaseBase p)
        {
            // A report counts as mapped only when it has a non-empty mapping name and a positive
            // connection id; for example, a name with id 0 gives false. The item is cast with
            // "as", so it is expected to be a PBIReport.
            return !string.IsNullOrEmpty((p as PBIReport).Mapping_Name) && (p as PBIReport).Mapping_ConnectionId > 0;
        }

        private bool IsCurrentModel(BIModel p)
        {
            // Matches a model against the view model's current BIModel by Id.
            return p.Id.Equals(BIModel.Id);
        }

        /// <summary>
        /// Imports a user account list from the file path given as p and replaces
        /// Settings.BIUserAccountCollection with it. Lines are kept only when
        /// Settings.UsersWithPassword is on and the line contains a comma.
        /// </summary>
        private async void DownloadDashBoardCollection(object p)
        {
            string impFileName = p.ToString();

            await Task.Run(() =>
            {
                try
                {
                    // Culture settings are applied on this worker thread before the file is read.
                    ConfigurationHelper.SetCultureSettings();

                    //imported file
                    var collection = File.ReadAllLines((impFileName));
                    ObservableCollection<string> userColl = new ObservableCollection<string>();
                    foreach (var item in collection)
                    {
                        if (!string.IsNullOrEmpty(item) && Settings.UsersWithPassword)
                        {
                            if (item.Contains(','))
                            {
                                // Only the first and last comma-separated fields are kept, each
                                // trimmed; for example, "user1 , x , pw" becomes "user1,pw" and
                                // the middle field is dropped.
                                var user = item.Split(',').FirstOrDefault().Trim();

                                var c = user + "," + item.Split(',').LastOrDefault().Trim();

                                userColl.Add(c);
                            }
                        }
                    }

                    // Without a licence key, more than 20 entries are refused: 20 lines are
                    // accepted and 21 show the 0xBIV278 alert.
                    if (Selvivik.Data.TrialValidator.Instance.HasLicKey == false && userColl.Count > 20)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV278"),
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });

                            BusyModel.SetBusyIndicator(false);
                        });
                        // This return leaves the worker lambda and skips the final dispatch below,
                        // so the alert dispatch above clears the busy indicator itself.
                        return;
                    }

                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        if (Settings != null)
                        {
                            // The collection is replaced on the UI thread and the selected index
                            // is reset to the first entry, because bound controls observe these
                            // properties.
                            Settings.BIUserAccountCollection = userColl;
                            Settings.biUserAccountIndex = 0;
                            OnPropertyChanged(() => Settings.BIUserAccountCollection);
                            OnPropertyChanged(() => Settings.biUserAccountIndex);
                        }
                    });
                }
                catch (Exception eex)
                {
                    Logger4Net.WriteException(eex);
                }

                // Runs after a successful import or after a logged exception, so the busy
                // indicator is always cleared except on the licence-limit return.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    BusyModel.SetBusyIndicator(false);

                    OnPropertyChanged(() => Settings.BIUserAccountCollection);
                });
            });
        }

        /// <summary>
        /// Opens a results window for a run item; anything that is not a PBITestCaseBaseRunModel is
        /// ignored. Errors show the 0xBIV322 alert, and finally clears the busy state after the
        /// dialog closes.
        /// </summary>
        private async void onSeeTestifyClick(object p)
        {
            RadWindow window = new RadWindow();
            window.Header = "Results";
            window.Height = 450;
            window.Width = 500;
            window.Owner = Application.Current.MainWindow;
            window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            window.ResizeMode = System.Windows.ResizeMode.CanResize;

            var item = p;
            if (item is PBITestCaseBaseRunModel)
            {
                PBITestCaseBaseRunModel runModel = (PBITestCaseBaseRunModel)item;
                try
                {
                    UCTestifyResultView view = new UCTestifyResultView(runModel);
                    view.HorizontalAlignment = HorizontalAlignment.Stretch;
                    view.VerticalAlignment = VerticalAlignment.Stretch;
                    window.Content = view;
                    window.ShowDialog();
                }
                catch (Exception ex)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV322").ToString() },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV322").ToString());
                        Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                    });
                }

                finally
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        CommonEventArgs args = new CommonEventArgs();
                        args.Data = TestPlan;
                        args.IsBusy = false;
                        BusyModel.SetBusyIndicator(false);
                        EventsHandler.RaiseOnBusyCursorChanged(TestPlan, args);
                    });
                }
            }
        }

        /// <summary>
        /// Both this method and the next pass the same three values to
        /// Update_Testcase_Run_Mapping_Json, so they store the same data.
        /// </summary>
        private void UpdateRunModelMapping()
        {
            DBHelper.Update_Testcase_Run_Mapping_Json(ReportsCollection,BIModel,TestPlan);
        }

        private void UpdateTestCaseRunLogAndMapping()
        {
            DBHelper.Update_Testcase_Run_Mapping_Json(ReportsCollection, BIModel, TestPlan);
        }

        /// <summary>
        /// Hides the model in the tree and returns the same instance, so it can be used as a
        /// projection inside a Select.
        /// </summary>
        private static BIModel SetDataConvertType(BIModel c)
        {
            c.ShowInTree = Visibility.Collapsed;
            return c;
        }

        /// <summary>
        /// Same hiding step for database connection models.
        /// </summary>
        private static DBModel SetDBConnectionType(DBModel c)
        {
            c.ShowInTree = Visibility.Collapsed;
            return c;
        }

        /// <summary>
        /// Opposite of the hiding helpers: it makes the model visible in the tree and returns it.
        /// </summary>
        private static BIModel SetVisibleInTree(BIModel c)
        {
            c.ShowInTree = Visibility.Visible;
            return c;
        }

        /// <summary>
        /// Child projections for BIModel trees, used when flattening embedded models.
        /// </summary>
        private static IEnumerable<BIModel> embeddedChildrenSelector(BIModel p)
        {
            return p.Children;
        }

        private static IEnumerable<BIModel> embeddedChildrenSelector1(BIModel p)
        {
            return p.Children;
        }
    }
}
