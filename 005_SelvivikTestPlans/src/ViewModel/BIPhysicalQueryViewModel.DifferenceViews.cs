/*
 * Lets the user inspect and compare a test plan's stored benchmark data against a run's result
 * data for three kinds of content: report XML, physical query and logical query. It also handles
 * stopping a run, builds the notification list and exposes several commands. Each command is
 * created on first read and cached in its backing field. Each single-view command passes one byte
 * array to ViewBenchmarkData. Each difference action derives a pair of file paths under
 * AppDirectory\PhyQuery, puts placeholder text in place of null data, writes both files, checks
 * that they exist, and then opens them in WinMerge or in a modal DiffViewer window.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Command;
using DelegateCommand = Telerik.Windows.Controls.DelegateCommand;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.PhysicalQuery;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Data;
using Telerik.Windows.Controls;
using DiffPlex.Wpf.Controls;


namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIPhysicalQueryViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Stops the run only when two things hold: the event's plan has the same Id as this view
        /// model's plan, and the selected tab shows a plan with the same name. Without the second
        /// check, every open view of that plan would react. Any exception, including an
        /// InvalidCastException when e.Plan is not a TestPlan, is logged and not rethrown.
        /// </summary>
        private void EventsHandler_OnStopTestRun(object sender, CommonEventArgs e)
        {
            try
            {
                var plan = (TestPlan)e.Plan;
                // FirstOrDefault yields null when no tab is selected, and the condition below then
                // treats the event as not meant for this view.
                var TabModel = TreeModelData.Instance.TabsData.Where(r => r.IsSelected).FirstOrDefault();
                if (plan.Id == this.TestPlan.Id && TabModel != null && TabModel.TestPlan.Name == this.TestPlan.Name)
                {
                    StopAction();
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Requests cancellation, turns the busy indicator on with "Stopping ...", and swaps the
        /// Stop and Run buttons so only Run is enabled. The indicator is switched on here, not off.
        /// </summary>
        private void StopAction()
        {
            // Task_Canceller is null when no run has been started, so the null check prevents a
            // NullReferenceException. Cancel only signals the token; the running work must observe
            // it to actually stop.
            if (Task_Canceller != null)
                Task_Canceller.Cancel();
            this.Is_BusyModel.SetBusyIndicator(true, "Stopping ...");
            this.IsStopEnable = false;
            this.IsRunEnable = true;

        }


        /// <summary>
        /// Built lazily on the first get and stored in _saveNotifyCommand, so every binding that
        /// reads it gets the same instance, which invokes SaveNotify.
        /// </summary>
        public Selvivik.Common.Command.DelegateCommand SaveNotifyCommand
        {
            get
            {
                if (this._saveNotifyCommand == null)
                    this._saveNotifyCommand = new Selvivik.Common.Command.DelegateCommand( SaveNotify);
                return this._saveNotifyCommand;
            }
        }


        /// <summary>
        /// The parameter is tested by type. A null or any object other than a PhysicalQueryModel
        /// makes the command do nothing, so a wrong binding fails silently rather than throwing.
        /// </summary>
        public Telerik.Windows.Controls.DelegateCommand ViewReportXML_BM_DataCommand
        {
            get
            {
                return this._ViewReportXML_BM_DataCommand ?? (this._ViewReportXML_BM_DataCommand = new Telerik.Windows.Controls.DelegateCommand(item =>
                {
                    if (item is PhysicalQueryModel)
                    {
                        var PhysicalQueryModel = (PhysicalQueryModel)item;
                        // Shows the benchmark-side report XML bytes of the plan-level model under
                        // the title "Catalog Xml Data".
                        ViewBenchmarkData(PhysicalQueryModel.ReportXML_benchmarkData, false, "Catalog Xml Data");
                    }

                }));
            }
           
        }


        /// <summary>
        /// Run-side counterpart of the command above. It reads ReportXML_TargetData from a
        /// PhysicalQueryRunModel and uses the same title, so both sides open in the same kind of
        /// view.
        /// </summary>
        public Telerik.Windows.Controls.DelegateCommand ViewReportXML_RS_DataCommand
        {
            get
            {
                return this._ViewReportXML_RS_DataCommand ?? (this._ViewReportXML_RS_DataCommand = new Telerik.Windows.Controls.DelegateCommand(item =>
                {
                    if (item is PhysicalQueryRunModel)
                    {
                        var PhysicalQueryRunModel = (PhysicalQueryRunModel)item;
                        ViewBenchmarkData(PhysicalQueryRunModel.ReportXML_TargetData, false, "Catalog Xml Data");
                    }

                }));
            }
          
        }


        public Telerik.Windows.Controls.DelegateCommand ViewReportXMLDifferencesCommand
        {
            get
            {
                return _ViewReportXMLDifferencesCommand ?? (_ViewReportXMLDifferencesCommand = new Telerik.Windows.Controls.DelegateCommand(ViewReportXMLDifferencesAction));
            }
        }
        /// <summary>
        /// Compares the benchmark report XML of the run's PreRunModel with the run's own report
        /// XML. A null parameter returns at once. A parameter of another type makes the cast throw,
        /// and the catch at the end logs that.
        /// </summary>
        private void ViewReportXMLDifferencesAction(object param)
        {
            try
            {
                if (param == null)
                {
                    return;
                }
                // xmlconnection carries the benchmark file path. It is passed by ref to
                // CreateXmlFile, so the existence check and the WinMerge arguments later use
                // whatever path that call leaves in it.
                string xmlconnection = null;
                var runModel = (PhysicalQueryRunModel)param;

                string phyQueryDirectory = Path.Combine(ConfigurationHelper.AppDirectory, "PhyQuery");
                // The file name is the prefix plus the report path with separators and quotes
                // turned into "_" and spaces removed, plus the benchmark end time as 18 digits
                // (yyyyMMddHHmmssffff). For example, "/Sales/Q1 Report" becomes "_Sales_Q1Report".
                // "//" is replaced before "/", so a double slash becomes one underscore.
                // Path.Combine with one argument returns it unchanged; the separator comes from
                // the "\\" literal.
                string benchmarkPath = Path.Combine(phyQueryDirectory + "\\ReportXML_BM_" + runModel.PreRunModel.ReportPath.Replace("\\", "_").Replace("//", "_").Replace("/", "_").Replace(" ", "").Replace("'", "_").Replace("\"", "_") +
                                                   TreeModelData.Instance.ParseRequestDate(Convert.ToString(runModel.PreRunModel.BenchmarkEndTime)).ToString("yyyyMMddHHmmssffff"));
                xmlconnection = benchmarkPath;

                // The result file uses the same report path and the same benchmark end time as the
                // benchmark file, not a run time. The two files therefore differ only in the BM/RS
                // prefix, and each new comparison of the same report and benchmark reuses the same
                // pair of names.
                var targetPath = Path.Combine(phyQueryDirectory + "\\ReportXML_RS_" + runModel.PreRunModel.ReportPath.Replace("\\", "_").Replace("//", "_").Replace("/", "_").Replace(" ", "").Replace("'", "_").Replace("\"", "_") +
                                             TreeModelData.Instance.ParseRequestDate(Convert.ToString(runModel.PreRunModel.BenchmarkEndTime)).ToString("yyyyMMddHHmmssffff"));

                // Missing data is replaced with readable placeholder text. The diff then shows a
                // message instead of passing null to CreateXmlFile or to Encoding.GetString. The
                // assignment goes through the application dispatcher, where the model's property
                // is set.
                if (runModel.PreRunModel.ReportXML_benchmarkData == null)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        runModel.PreRunModel.ReportXML_benchmarkData = Encoding.UTF8.GetBytes("Benchmark data missing.");
                    });
                }
                // Same placeholder treatment for the run side, with a distinct message so the user
                // can tell which side had no data.
                if (runModel.ReportXML_TargetData == null)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        runModel.ReportXML_TargetData = Encoding.UTF8.GetBytes("Result data missing.");
                    });
                }

                #region Temporary files
                // Both files are written before any existence check. CreateXmlFile may update
                // either path through its ref argument.
                runModel.CreateXmlFile(runModel.PreRunModel.ReportXML_benchmarkData, ref xmlconnection);
                runModel.CreateXmlFile(runModel.ReportXML_TargetData, ref targetPath);
                #endregion

                #region show error

                // The benchmark file is checked first, and each failure returns. At most one alert
                // appears, and the benchmark message wins when both files are missing. The alert
                // is raised through the dispatcher and owned by the main window.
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

                // Reached only when the benchmark file exists.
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
                // UseWinMerge stays false when the setting does not parse as a boolean
                // ("True"/"false" in any case parse), so the built-in viewer becomes the default.
                bool UseWinMerge = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseWinMerge"].ToString(), out UseWinMerge);
                if (UseWinMerge)
                {
                    string winMergeU = System.IO.Path.Combine(ConfigurationHelper.ExecutingDirectory, "WinMerge", "WinMergeU.exe");
                    // When the option is on but WinMergeU.exe is absent from the WinMerge folder
                    // under the executing directory, neither WinMerge nor the built-in viewer
                    // opens.
                    if (System.IO.File.Exists(winMergeU))
                    {
                        // Both paths are wrapped in quotes so paths containing spaces reach
                        // WinMerge as single arguments. /maximize opens WinMerge maximized. The
                        // process is started and not awaited.
                        string arguments = string.Format("/maximize \"{0}\" \"{1}\"", xmlconnection, targetPath);
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(winMergeU, arguments) { UseShellExecute = true });
                    }
                }
                else
                {
                    // The built-in path works on the byte arrays in memory, not on the files
                    // written above. The files only serve the existence checks and WinMerge.
                    RadWindow window = new RadWindow();
                    DiffViewer viewer = new DiffViewer();

                    StringBuilder builder = new StringBuilder();
                    TextWriter writer = new StringWriter(builder);
                    // Encoding.Default is the system ANSI code page on .NET Framework and UTF-8 on
                    // .NET Core and later. Non-ASCII characters can therefore decode differently
                    // from the UTF-8 placeholders. The placeholder text itself is plain ASCII and
                    // decodes the same either way.
                    string oldValue = System.Text.Encoding.Default.GetString(runModel.PreRunModel.ReportXML_benchmarkData);
                    string newValue = System.Text.Encoding.Default.GetString(runModel.ReportXML_TargetData);
                    // DiffViewer compares OldText (benchmark) with NewText (run result), so
                    // benchmark content appears on the old side.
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
                    // ShowDialog blocks this method until the user closes the window. The window
                    // is owned by and centered over the main window.
                    window.ShowDialog();
                }

            }
            catch (Exception ex)
            {
                // Logs both the full exception and, separately, its message at Error level. No
                // alert is shown, so a failure here is visible only in the log.
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, ex.Message);
            }
        }


        /// <summary>
        /// Opens the plan-level physical query benchmark bytes under the title "Physical Query".
        /// Anything but a PhysicalQueryModel is ignored.
        /// </summary>
        public Telerik.Windows.Controls.DelegateCommand ViewPhyQuery_BM_DataCommand
        {
            get
            {
                return this._ViewPhyQuery_BM_DataCommand ?? (this._ViewPhyQuery_BM_DataCommand = new Telerik.Windows.Controls.DelegateCommand(item =>
                {
                    if (item is PhysicalQueryModel)
                    {
                        var PhysicalQueryModel = (PhysicalQueryModel)item;
                        ViewBenchmarkData(PhysicalQueryModel.PhyQuery_benchmarkData, false, "Physical Query");
                    }

                }));
            }
           
        }


        /// <summary>
        /// Run-side physical query view. It reads PhyQuery_TargetData and ignores any parameter
        /// that is not a PhysicalQueryRunModel.
        /// </summary>
        public Telerik.Windows.Controls.DelegateCommand ViewPhyQuery_RS_DataCommand
        {
            get
            {
                return this._ViewPhyQuery_RS_DataCommand ?? (this._ViewPhyQuery_RS_DataCommand = new Telerik.Windows.Controls.DelegateCommand(item =>
                {
                    if (item is PhysicalQueryRunModel)
                    {
                        var PhysicalQueryRunModel = (PhysicalQueryRunModel)item;
                        ViewBenchmarkData(PhysicalQueryRunModel.PhyQuery_TargetData, false, "Physical Query");
                    }

                }));
            }
            
        }


        /// <summary>
        /// Lazily created and bound to ViewPhyQueryDifferencesAction, which receives the command
        /// parameter as its argument.
        /// </summary>
        public Telerik.Windows.Controls.DelegateCommand ViewPhyQueryDifferencesCommand
        {
            get
            {
                return _ViewPhyQueryDifferencesCommand ?? (_ViewPhyQueryDifferencesCommand = new Telerik.Windows.Controls.DelegateCommand(ViewPhyQueryDifferencesAction));
            }
        }
        /// <summary>
        /// Same steps as the report XML comparison, but for the physical query data. The files use
        /// the PhyQuery_BM_ and PhyQuery_RS_ prefixes in the same PhyQuery directory, so they
        /// cannot collide with the report XML files for the same report.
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
                // Uses the same naming rule as the report XML paths. Only the prefix differs, and
                // the suffix again comes from the benchmark end time for both files.
                string benchmarkPath = Path.Combine(phyQueryDirectory + "\\PhyQuery_BM_" + runModel.PreRunModel.ReportPath.Replace("\\", "_").Replace("//", "_").Replace("/", "_").Replace(" ", "").Replace("'", "_").Replace("\"", "_") +
                                                   TreeModelData.Instance.ParseRequestDate(Convert.ToString(runModel.PreRunModel.BenchmarkEndTime)).ToString("yyyyMMddHHmmssffff"));
                xmlconnection = benchmarkPath;

                var targetPath = Path.Combine(phyQueryDirectory + "\\PhyQuery_RS_" + runModel.PreRunModel.ReportPath.Replace("\\", "_").Replace("//", "_").Replace("/", "_").Replace(" ", "").Replace("'", "_").Replace("\"", "_") +
                                             TreeModelData.Instance.ParseRequestDate(Convert.ToString(runModel.PreRunModel.BenchmarkEndTime)).ToString("yyyyMMddHHmmssffff"));

                // Null physical query data on either side gets placeholder text through the
                // dispatcher before the files are written.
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
                // Writes the two physical query files. The ref arguments may change the paths
                // checked next.
                runModel.CreateXmlFile(runModel.PreRunModel.PhyQuery_benchmarkData, ref xmlconnection);
                runModel.CreateXmlFile(runModel.PhyQuery_TargetData, ref targetPath);
                #endregion

                #region show error

                // Benchmark checked first; each missing file raises its own alert and ends the
                // action.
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
                // Reads the same UseWinMerge setting as the other comparisons, so one setting
                // switches all three.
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
                    // The window header says "XML Differences" even though this shows physical
                    // query text.
                    RadWindow window = new RadWindow();
                    DiffViewer viewer = new DiffViewer();

                    StringBuilder builder = new StringBuilder();
                    TextWriter writer = new StringWriter(builder);
                    // Decoded with Encoding.Default, as in the report XML comparison.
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
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, ex.Message);
            }
        }


        /// <summary>
        /// Opens the plan-level logical query benchmark bytes under the title "Logical Query".
        /// </summary>
        public Telerik.Windows.Controls.DelegateCommand ViewLogQuery_BM_DataCommand
        {
            get
            {
                return this._ViewLogQuery_BM_DataCommand ?? (this._ViewLogQuery_BM_DataCommand = new Telerik.Windows.Controls.DelegateCommand(item =>
                {
                    if (item is PhysicalQueryModel)
                    {
                        var PhysicalQueryModel = (PhysicalQueryModel)item;
                        ViewBenchmarkData(PhysicalQueryModel.LogQuery_benchmarkData, false, "Logical Query");
                    }
                }));
            }
            
        }
       

        /// <summary>
        /// Run-side logical query view. It reads LogQuery_TargetData from a PhysicalQueryRunModel.
        /// </summary>
        public Telerik.Windows.Controls.DelegateCommand ViewLogQuery_RS_DataCommand
        {
            get
            {
                return this._ViewLogQuery_RS_DataCommand ?? (this._ViewLogQuery_RS_DataCommand = new Telerik.Windows.Controls.DelegateCommand(item =>
                {
                    if (item is PhysicalQueryRunModel)
                    {
                        var PhysicalQueryRunModel = (PhysicalQueryRunModel)item;
                        ViewBenchmarkData(PhysicalQueryRunModel.LogQuery_TargetData, false, "Logical Query");
                    }
                }));
            }
           
        }


        /// <summary>
        /// Lazily created and bound to ViewLogQueryDifferencesAction.
        /// </summary>
        public Telerik.Windows.Controls.DelegateCommand ViewLogQueryDifferencesCommand
        {
            get
            {
                return _ViewLogQueryDifferencesCommand ?? (_ViewLogQueryDifferencesCommand = new Telerik.Windows.Controls.DelegateCommand(ViewLogQueryDifferencesAction));
            }
        }
        /// <summary>
        /// Logical query version of the comparison. The files are prefixed LogQuery_BM_ and
        /// LogQuery_RS_, and the same placeholder, existence-check and viewer-choice steps apply.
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
                // For example, a report path of "/Sales/Q1 Report" gives
                // LogQuery_BM__Sales_Q1Report followed by the 18-digit benchmark end time.
                string benchmarkPath = Path.Combine(phyQueryDirectory + "\\LogQuery_BM_" + runModel.PreRunModel.ReportPath.Replace("\\", "_").Replace("//", "_").Replace("/", "_").Replace(" ", "").Replace("'", "_").Replace("\"", "_") +
                                                   TreeModelData.Instance.ParseRequestDate(Convert.ToString(runModel.PreRunModel.BenchmarkEndTime)).ToString("yyyyMMddHHmmssffff"));
                xmlconnection = benchmarkPath;

                var targetPath = Path.Combine(phyQueryDirectory + "\\LogQuery_RS_" + runModel.PreRunModel.ReportPath.Replace("\\", "_").Replace("//", "_").Replace("/", "_").Replace(" ", "").Replace("'", "_").Replace("\"", "_") +
                                             TreeModelData.Instance.ParseRequestDate(Convert.ToString(runModel.PreRunModel.BenchmarkEndTime)).ToString("yyyyMMddHHmmssffff"));

                // Placeholder text replaces null logical query data so both files can still be
                // written and compared.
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
                // Both logical query files are written before their existence is checked.
                runModel.CreateXmlFile(runModel.PreRunModel.LogQuery_benchmarkData, ref xmlconnection);
                runModel.CreateXmlFile(runModel.LogQuery_TargetData, ref targetPath);
                #endregion

                #region show error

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
                bool UseWinMerge = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseWinMerge"].ToString(), out UseWinMerge);
                // WinMerge is used only when the setting parses as true and the executable exists.
                // Otherwise nothing opens, or the built-in viewer opens when the setting is false.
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
                    RadWindow window = new RadWindow();
                    DiffViewer viewer = new DiffViewer();

                    StringBuilder builder = new StringBuilder();
                    TextWriter writer = new StringWriter(builder);
                    // The benchmark is the old side and the run result the new side, matching the
                    // other two comparisons.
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
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, ex.Message);
            }
        }

        /// <summary>
        /// Built once on first read from the notification records of the current TestPlan. Later
        /// reads return the cached view until the setter replaces it. Assigning null makes the next
        /// read rebuild the list from TreeModelData.
        /// </summary>
        public ICollectionView Notify
        {
            get
            {
                if (notify == null)
                {
                    var notemailList = TreeModelData.Instance.GetNotificaitons(TestPlan);
                    ObservableCollection<Entities.Notification> notify_collection = new ObservableCollection<Entities.Notification>();
                    foreach (var users in notemailList)
                    {
                        Entities.Notification notification = new Entities.Notification();
                        // The comparison is exact and case-sensitive. Only "Y" yields
                        // SubscriptionType; "y", null or any other value yields NotificationType.
                        if (users.EMAIL_SUBSCRIPTION == "Y")
                        {
                            notify_collection.Add(new Entities.Notification(users.NAME, users.EMAIL_ADDRESS, Entities.Notification.NotificationType.SubscriptionType, users.ID, TestPlan));
                        }
                        else
                        {
                            notify_collection.Add(new Entities.Notification(users.NAME, users.EMAIL_ADDRESS, Entities.Notification.NotificationType.NotificationType, users.ID, TestPlan));
                        }
                    }
                    // The collection is wrapped in Telerik's QueryableCollectionView so bound
                    // grids can sort, filter and group it. Items added here keep their source
                    // order.
                    notify = new QueryableCollectionView(notify_collection);
                }
                return notify;
            }
            set
            {
                notify = value;
            }
        }

        /// <summary>
        /// Lazily created generic command that passes its parameter to RemoveTestPlanRuns. The
        /// cached instance is reused on every read.
        /// </summary>
        public DelegateCommand<object> RemoveTestPlanRunsCommand
        {
            get
            {
                if (this._removeTestPlanRunsCommand == null)
                {
                    this._removeTestPlanRunsCommand = new DelegateCommand<object>(RemoveTestPlanRuns);
                }
                return this._removeTestPlanRunsCommand;
            }
        }


        /// <summary>
        /// Lazily created command that invokes RefreshSelectedRun.
        /// </summary>
        public Selvivik.Common.Command.DelegateCommand RefreshRunHistoryCommand
        {
            get
            {
                if (this._refreshRunHistoryCommand == null)
                {
                    this._refreshRunHistoryCommand = new Selvivik.Common.Command.DelegateCommand(RefreshSelectedRun);
                }
                return this._refreshRunHistoryCommand;
            }
        }


        /// <summary>
        /// Lazily created command that invokes RefreshBenchmark.
        /// </summary>
        public Selvivik.Common.Command.DelegateCommand RefreshBenchmarkCommand
        {
            get
            {
                if (this._refreshBenchmarkCommand == null)
                {
                    this._refreshBenchmarkCommand = new Selvivik.Common.Command.DelegateCommand(RefreshBenchmark);
                }
                return this._refreshBenchmarkCommand;
            }
        }




        /// <summary>
        /// Lazily created command whose parameter goes to ViewDescriptionAction.
        /// </summary>
        public DelegateCommand<object> ViewTextCommand
        {
            get
            {

                if (this._ViewTextCommand == null)
                {
                    this._ViewTextCommand = new DelegateCommand<object>(ViewDescriptionAction);
                }
                return this._ViewTextCommand;
            }
        }
    }
}
