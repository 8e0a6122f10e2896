/*
 * Command handlers for the run history view model open details of a selected run: a result grid,
 * the physical or logical query text, or a side-by-side comparison of benchmark and latest-run
 * content. The result and query handlers take a SubjectAreaRunItem and pass its data to ShowData
 * or ViewXml, and show alert dialogs when there is nothing to show or an exception occurs. The
 * three difference handlers take a PhysicalQueryRunModel and differ only in file-name prefix and
 * in which byte arrays they read (ReportXML, PhyQuery, LogQuery). Each writes both sides to files
 * under the application's PhyQuery folder through CreateXmlFile, then opens either an external
 * merge executable or an in-app DiffViewer window, depending on the UseWinMerge setting.
 * Exceptions raised inside each try block are shown or logged there rather than passed to the
 * caller.
 */
using Selvivik.CommonControls.Helper;
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.CommonControls.Model.Performance;
using Selvivik.CommonControls.Model.PhysicalQuery;
using Selvivik.CommonControls.Model.Security;
using Selvivik.CommonControls.Model.SubjectArea;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Command;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Telerik.Windows.Controls;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Windows.Media;
using Selvivik.Data;
using DiffPlex.Wpf.Controls;
using DelegateCommand = Telerik.Windows.Controls.DelegateCommand;

namespace Selvivik.CommonControls.ViewModel
{
    public partial class RunHistoryViewModel
    {
        /// <summary>
        /// Backing store for IsolateSelectedRuns; bindings are only notified when the property is
        /// assigned, so assigning this field directly skips the change notification.
        /// </summary>
        private bool _isolateSelectedRuns;
        /// <summary>Set once a PDF comparison of the selected runs has ended, whatever its outcome.</summary>
        public bool IsolateSelectedRuns
        {
            get { return _isolateSelectedRuns; }
            // Raises the change notification on every assignment, even when the value is
            // unchanged, because there is no equality check.
            set { _isolateSelectedRuns = value; OnPropertyChanged(() => IsolateSelectedRuns); }
        }

        /// <summary>
        /// Shows the Run_Result table of the selected SubjectAreaRunItem in a data window titled
        /// "Result Data". A null argument does nothing. An argument of another type fails the cast
        /// and goes to the catch, as does a null Run_Result once Rows is read.
        /// </summary>
        private void ViewQueryResultAction(object obj)
        {
            try
            {
                SubjectAreaRunItem selected_test_case = (SubjectAreaRunItem)obj;
                if (selected_test_case != null)
                {
                    DataTable query_result = selected_test_case.Run_Result;

                    // An empty table (zero rows) shows an alert with message 0xBIV265 from the
                    // shared message collection and logs it at Error level, instead of opening an
                    // empty grid.
                    if (query_result.Rows.Count > 0)
                    {
                        ShowData(query_result, "Result Data", false);
                    }
                    else
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString() },
                            Header = "Alert",
                            Owner = System.Windows.Application.Current.MainWindow
                        });
                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a bad cast, shows message 0xBIV296 and logs it at Warn
                // level, followed by the exception details.
                RadWindow.Alert(new DialogParameters()
                {
                    Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV296").ToString() },
                    Header = "Alert",
                    Owner = System.Windows.Application.Current.MainWindow
                });
                Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV296").ToString());
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Opens the selected item's physical query text in the XML viewer titled "Physical Query";
        /// ViewLogicalQueryAction follows the same pattern for Logical_Query.
        /// </summary>
        private void ViewPhysicalQueryAction(object obj)
        {
            try
            {
                SubjectAreaRunItem selected_test_case = (SubjectAreaRunItem)obj;
                if (selected_test_case != null)
                {
                    // ToString is called on the stored value, so a null Physical_Query throws
                    // here. The catch then shows the same no-data alert as an empty string does.
                    String querytext = selected_test_case.Physical_Query.ToString();
                    if (string.IsNullOrEmpty(querytext))
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Header = "Alert",
                            Content = "No Data found for selected item.",
                            Owner = System.Windows.Application.Current.MainWindow
                        });
                        return;
                    }
                    ViewXml(true, querytext, "Physical Query");
                }
            }
            catch (Exception ex)
            {
                // Every exception, whatever its cause, is shown as missing data and is not logged.
                RadWindow.Alert(new DialogParameters()
                {
                    Header = "Alert",
                    Content = "No Data found for selected item.",
                    Owner = System.Windows.Application.Current.MainWindow
                });
            }
        }

        /// <summary>
        /// Same as ViewPhysicalQueryAction, but reads the Logical_Query value and titles the viewer
        /// "Logical Query".
        /// </summary>
        private void ViewLogicalQueryAction(object obj)
        {
            try
            {
                SubjectAreaRunItem selected_test_case = (SubjectAreaRunItem)obj;
                if (selected_test_case != null)
                {
                    // A null Logical_Query throws on ToString and reaches the catch below; an
                    // empty string is handled by the check that follows, which returns early.
                    String querytext = selected_test_case.Logical_Query.ToString();
                    if (string.IsNullOrEmpty(querytext))
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Header = "Alert",
                            Content = "No Data found for selected item.",
                            Owner = System.Windows.Application.Current.MainWindow
                        });
                        return;
                    }
                    ViewXml(true, querytext, "Logical Query");
                }
            }
            catch (Exception ex)
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Header = "Alert",
                    Content = "No Data found for selected item.",
                    Owner = System.Windows.Application.Current.MainWindow
                });
            }
        }

        /// <summary>
        /// Compares the benchmark and latest-run report XML of a PhysicalQueryRunModel. The steps
        /// run in order: build the two file paths, put placeholder bytes in place of missing data,
        /// write both files, check that they exist, then open the comparison. The other two
        /// difference handlers repeat this flow with different prefixes and byte properties, so a
        /// change here usually belongs in all three.
        /// </summary>
        private void ViewReportXMLDifferencesAction(object param)
        {
            try
            {
                // A null parameter returns without any alert or log entry.
                if (param == null)
                {
                    return;
                }
                // Holds the benchmark file path; it starts null and takes the value of
                // benchmarkPath before being passed by ref.
                string xmlconnection = null;
                // A non-null argument of another type throws InvalidCastException here, and the
                // catch only logs it.
                var runModel = (PhysicalQueryRunModel)param;

                string phyQueryDirectory = Path.Combine(ConfigurationHelper.AppDirectory, "PhyQuery");
                // The file name joins the prefix, the cleaned ReportPath and the benchmark end
                // time as an 18-digit yyyyMMddHHmmssffff stamp. Backslashes, slashes, apostrophes
                // and double quotes become underscores, and spaces are dropped. "//" is replaced
                // before "/", so "/Sales//Q1 Report" becomes "_Sales_Q1Report" rather than
                // "_Sales__Q1Report". No extension is added here.
                string benchmarkPath = Path.Combine(phyQueryDirectory + "\\ReportXML_BM_" + runModel.PreRunModel.ReportPath.Replace("\\", "_").Replace("//", "_").Replace("/", "_").Replace(" ", "").Replace("'", "_").Replace("\"", "_") +
                                                   TreeModelData.Instance.ParseRequestDate(Convert.ToString(runModel.PreRunModel.BenchmarkEndTime)).ToString("yyyyMMddHHmmssffff"));
                xmlconnection = benchmarkPath;

                // The result file uses the same ReportPath and the same benchmark end time, so the
                // two names differ only in _BM_ versus _RS_. Repeating the comparison for the same
                // run produces the same two names.
                var targetPath = Path.Combine(phyQueryDirectory + "\\ReportXML_RS_" + runModel.PreRunModel.ReportPath.Replace("\\", "_").Replace("//", "_").Replace("/", "_").Replace(" ", "").Replace("'", "_").Replace("\"", "_") +
                                             TreeModelData.Instance.ParseRequestDate(Convert.ToString(runModel.PreRunModel.BenchmarkEndTime)).ToString("yyyyMMddHHmmssffff"));

                // Missing byte arrays are set to a placeholder sentence through the application
                // dispatcher, so the diff still has text on that side. The assignment changes the
                // model itself, so the placeholder stays on the run afterwards.
                if (runModel.PreRunModel.ReportXML_benchmarkData == null)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        runModel.PreRunModel.ReportXML_benchmarkData = Encoding.UTF8.GetBytes("Benchmark data missing.");
                    });
                }
                if (runModel.ReportXML_TargetData == null)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        runModel.ReportXML_TargetData = Encoding.UTF8.GetBytes("Result data missing.");
                    });
                }

                #region Temporary files
                // Both paths are passed by ref, so CreateXmlFile can change them; the existence
                // checks and the external tool below use whatever paths it leaves.
                runModel.CreateXmlFile(runModel.PreRunModel.ReportXML_benchmarkData, ref xmlconnection);
                runModel.CreateXmlFile(runModel.ReportXML_TargetData, ref targetPath);
                #endregion

                #region show error

                // If a file was not produced, an alert names the missing side and no comparison
                // opens. The benchmark side is checked first, so only one alert appears even when
                // both are missing.
                if (!File.Exists(xmlconnection))
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = new TextBlock()
                            {
                                MaxWidth = 350,
                                TextWrapping = TextWrapping.Wrap,
                                Text = "Benchmark data missing."
                            },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow,
                        });
                    });
                    return;
                }

                if (!File.Exists(targetPath))
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = new TextBlock()
                            {
                                MaxWidth = 350,
                                TextWrapping = TextWrapping.Wrap,
                                Text = "Result data missing."
                            },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow,
                        });
                    });
                    return;
                }
                #endregion
                // The UseWinMerge setting is read as text. Any value that bool.TryParse rejects
                // leaves the flag false, which selects the in-app viewer. A null value throws on
                // ToString, and the catch logs it.
                bool UseWinMerge = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseWinMerge"].ToString(), out UseWinMerge);
                if (UseWinMerge)
                {
                    // The executable is looked for in the WinMerge folder under the executing
                    // directory. If it is absent, this branch opens nothing and shows no message.
                    string winMergeU = System.IO.Path.Combine(ConfigurationHelper.ExecutingDirectory, "WinMerge", "WinMergeU.exe");
                    if (System.IO.File.Exists(winMergeU))
                    {
                        // Each path is wrapped in quotes so that paths containing spaces reach the
                        // tool as single arguments, benchmark first and result second. The
                        // /maximize switch is passed to the tool unchanged.
                        string arguments = string.Format("/maximize \"{0}\" \"{1}\"", xmlconnection, targetPath);
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(winMergeU, arguments) { UseShellExecute = true });
                    }
                }
                else
                {
                    // In-app path: a modal Telerik window hosting a DiffPlex DiffViewer, 1000 by
                    // 650 and resizable, centred on the main window.
                    RadWindow window = new RadWindow();
                    DiffViewer viewer = new DiffViewer();

                    StringBuilder builder = new StringBuilder();
                    TextWriter writer = new StringWriter(builder);
                    // The texts are decoded with the system default encoding from the in-memory
                    // byte arrays, not read back from the written files. On this path the files
                    // only serve the existence checks above.
                    string oldValue = System.Text.Encoding.Default.GetString(runModel.PreRunModel.ReportXML_benchmarkData);
                    string newValue = System.Text.Encoding.Default.GetString(runModel.ReportXML_TargetData);
                    viewer.OldText = oldValue;
                    viewer.NewText = newValue;
                    viewer.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#f3f3f4"));
                    window.Content = viewer;
                    window.Height = 650;
                    window.Width = 1000;
                    window.ResizeMode = ResizeMode.CanResizeWithGrip;
                    window.Header = "XML Differences";
                    window.Owner = Application.Current.MainWindow;
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    // ShowDialog blocks this handler until the user closes the window.
                    window.ShowDialog();
                }

            }
            catch (Exception ex)
            {
                // Failures, including file-write errors and bad casts, are logged with full
                // details and then the message, but no alert is shown.
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, ex.Message);
            }
        }

        /// <summary>
        /// Same flow as ViewReportXMLDifferencesAction, for physical query text. Files use the
        /// PhyQuery_BM_ and PhyQuery_RS_ prefixes, and content comes from PhyQuery_benchmarkData on
        /// PreRunModel and PhyQuery_TargetData on this run.
        /// </summary>
        private void ViewPhyQueryDifferencesAction(object param)
        {
            try
            {
                if (param == null)
                {
                    return;
                }
                string xmlconnection = null;
                var runModel = (PhysicalQueryRunModel)param;

                string phyQueryDirectory = Path.Combine(ConfigurationHelper.AppDirectory, "PhyQuery");
                // Same naming rule as the report XML comparison, so these files sit beside the
                // ReportXML_ files in the same folder and differ only by prefix.
                string benchmarkPath = Path.Combine(phyQueryDirectory + "\\PhyQuery_BM_" + runModel.PreRunModel.ReportPath.Replace("\\", "_").Replace("//", "_").Replace("/", "_").Replace(" ", "").Replace("'", "_").Replace("\"", "_") +
                                                   TreeModelData.Instance.ParseRequestDate(Convert.ToString(runModel.PreRunModel.BenchmarkEndTime)).ToString("yyyyMMddHHmmssffff"));
                xmlconnection = benchmarkPath;

                var targetPath = Path.Combine(phyQueryDirectory + "\\PhyQuery_RS_" + runModel.PreRunModel.ReportPath.Replace("\\", "_").Replace("//", "_").Replace("/", "_").Replace(" ", "").Replace("'", "_").Replace("\"", "_") +
                                             TreeModelData.Instance.ParseRequestDate(Convert.ToString(runModel.PreRunModel.BenchmarkEndTime)).ToString("yyyyMMddHHmmssffff"));

                // The placeholder texts match the alert texts, so a missing side appears as that
                // sentence in the diff rather than as an empty pane.
                if (runModel.PreRunModel.PhyQuery_benchmarkData == null)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        runModel.PreRunModel.PhyQuery_benchmarkData = Encoding.UTF8.GetBytes("Benchmark data missing.");
                    });
                }
                if (runModel.PhyQuery_TargetData == null)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        runModel.PhyQuery_TargetData = Encoding.UTF8.GetBytes("Result data missing.");
                    });
                }

                #region Temporary files
                // As in the report comparison, CreateXmlFile may rewrite the ref paths before they
                // are checked.
                runModel.CreateXmlFile(runModel.PreRunModel.PhyQuery_benchmarkData, ref xmlconnection);
                runModel.CreateXmlFile(runModel.PhyQuery_TargetData, ref targetPath);
                #endregion

                #region show error

                // The benchmark check comes before the result check; each missing file ends the
                // handler after its alert.
                if (!File.Exists(xmlconnection))
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = new TextBlock()
                            {
                                MaxWidth = 350,
                                TextWrapping = TextWrapping.Wrap,
                                Text = "Benchmark data missing."
                            },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow,
                        });
                    });
                    return;
                }

                if (!File.Exists(targetPath))
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = new TextBlock()
                            {
                                MaxWidth = 350,
                                TextWrapping = TextWrapping.Wrap,
                                Text = "Result data missing."
                            },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow,
                        });
                    });
                    return;
                }
                #endregion
                // The same configuration value chooses the viewer for all three comparisons.
                bool UseWinMerge = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseWinMerge"].ToString(), out UseWinMerge);
                if (UseWinMerge)
                {
                    string winMergeU = System.IO.Path.Combine(ConfigurationHelper.ExecutingDirectory, "WinMerge", "WinMergeU.exe");
                    if (System.IO.File.Exists(winMergeU))
                    {
                        string arguments = string.Format("/maximize \"{0}\" \"{1}\"", xmlconnection, targetPath);
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(winMergeU, arguments) { UseShellExecute = true });
                    }
                }
                else
                {
                    // The window header is "XML Differences" here too, so the title does not show
                    // which of the three comparisons is open.
                    RadWindow window = new RadWindow();
                    DiffViewer viewer = new DiffViewer();

                    StringBuilder builder = new StringBuilder();
                    TextWriter writer = new StringWriter(builder);
                    // Decoded from the model's bytes with the default encoding, as in the report
                    // comparison.
                    string oldValue = System.Text.Encoding.Default.GetString(runModel.PreRunModel.PhyQuery_benchmarkData);
                    string newValue = System.Text.Encoding.Default.GetString(runModel.PhyQuery_TargetData);
                    viewer.OldText = oldValue;
                    viewer.NewText = newValue;
                    viewer.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#f3f3f4"));
                    window.Content = viewer;
                    window.Height = 650;
                    window.Width = 1000;
                    window.ResizeMode = ResizeMode.CanResizeWithGrip;
                    window.Header = "XML Differences";
                    window.Owner = Application.Current.MainWindow;
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    window.ShowDialog();
                }

            }
            catch (Exception ex)
            {
                // Logged only; the user sees no alert for failures here.
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, ex.Message);
            }
        }

        /// <summary>
        /// Logical query version of the two comparisons above. It uses the LogQuery_BM_ and
        /// LogQuery_RS_ prefixes with LogQuery_benchmarkData and LogQuery_TargetData.
        /// </summary>
        private void ViewLogQueryDifferencesAction(object param)
        {
            try
            {
                if (param == null)
                {
                    return;
                }
                string xmlconnection = null;
                var runModel = (PhysicalQueryRunModel)param;

                string phyQueryDirectory = Path.Combine(ConfigurationHelper.AppDirectory, "PhyQuery");
                // These files also go to the PhyQuery folder under the application directory, like
                // those of the other two comparisons.
                string benchmarkPath = Path.Combine(phyQueryDirectory + "\\LogQuery_BM_" + runModel.PreRunModel.ReportPath.Replace("\\", "_").Replace("//", "_").Replace("/", "_").Replace(" ", "").Replace("'", "_").Replace("\"", "_") +
                                                   TreeModelData.Instance.ParseRequestDate(Convert.ToString(runModel.PreRunModel.BenchmarkEndTime)).ToString("yyyyMMddHHmmssffff"));
                xmlconnection = benchmarkPath;

                var targetPath = Path.Combine(phyQueryDirectory + "\\LogQuery_RS_" + runModel.PreRunModel.ReportPath.Replace("\\", "_").Replace("//", "_").Replace("/", "_").Replace(" ", "").Replace("'", "_").Replace("\"", "_") +
                                             TreeModelData.Instance.ParseRequestDate(Convert.ToString(runModel.PreRunModel.BenchmarkEndTime)).ToString("yyyyMMddHHmmssffff"));

                // Benchmark data is read from PreRunModel and result data from the run model
                // itself; each is set to a placeholder if it is null.
                if (runModel.PreRunModel.LogQuery_benchmarkData == null)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        runModel.PreRunModel.LogQuery_benchmarkData = Encoding.UTF8.GetBytes("Benchmark data missing.");
                    });
                }
                if (runModel.LogQuery_TargetData == null)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        runModel.LogQuery_TargetData = Encoding.UTF8.GetBytes("Result data missing.");
                    });
                }

                #region Temporary files
                // Writes both sides; the ref paths may come back changed and are what the checks
                // below test.
                runModel.CreateXmlFile(runModel.PreRunModel.LogQuery_benchmarkData, ref xmlconnection);
                runModel.CreateXmlFile(runModel.LogQuery_TargetData, ref targetPath);
                #endregion

                #region show error

                // Same existence checks and alerts as the other comparisons; the benchmark side is
                // checked first.
                if (!File.Exists(xmlconnection))
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = new TextBlock()
                            {
                                MaxWidth = 350,
                                TextWrapping = TextWrapping.Wrap,
                                Text = "Benchmark data missing."
                            },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow,
                        });
                    });
                    return;
                }

                if (!File.Exists(targetPath))
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = new TextBlock()
                            {
                                MaxWidth = 350,
                                TextWrapping = TextWrapping.Wrap,
                                Text = "Result data missing."
                            },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow,
                        });
                    });
                    return;
                }
                #endregion
                // A value that does not parse as a boolean selects the DiffViewer window.
                bool UseWinMerge = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseWinMerge"].ToString(), out UseWinMerge);
                if (UseWinMerge)
                {
                    string winMergeU = System.IO.Path.Combine(ConfigurationHelper.ExecutingDirectory, "WinMerge", "WinMergeU.exe");
                    if (System.IO.File.Exists(winMergeU))
                    {
                        string arguments = string.Format("/maximize \"{0}\" \"{1}\"", xmlconnection, targetPath);
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(winMergeU, arguments) { UseShellExecute = true });
                    }
                }
                else
                {
                    // Builds the same 1000 by 650 modal DiffViewer window as the other two
                    // comparisons.
                    RadWindow window = new RadWindow();
                    DiffViewer viewer = new DiffViewer();

                    StringBuilder builder = new StringBuilder();
                    TextWriter writer = new StringWriter(builder);
                    // The benchmark text goes to OldText and the latest result to NewText, so the
                    // benchmark appears as the old side of the diff.
                    string oldValue = System.Text.Encoding.Default.GetString(runModel.PreRunModel.LogQuery_benchmarkData);
                    string newValue = System.Text.Encoding.Default.GetString(runModel.LogQuery_TargetData);
                    viewer.OldText = oldValue;
                    viewer.NewText = newValue;
                    viewer.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#f3f3f4"));
                    window.Content = viewer;
                    window.Height = 650;
                    window.Width = 1000;
                    window.ResizeMode = ResizeMode.CanResizeWithGrip;
                    window.Header = "XML Differences";
                    window.Owner = Application.Current.MainWindow;
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    window.ShowDialog();
                }

            }
            catch (Exception ex)
            {
                // Exceptions end here after being logged; the command that invoked the handler
                // does not see them.
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, ex.Message);
            }
        }
    }
}
