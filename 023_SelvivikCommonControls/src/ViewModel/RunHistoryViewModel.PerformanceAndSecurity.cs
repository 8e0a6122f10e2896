/*
 * Handles the run-history actions that display stored results of performance, security,
 * data-compare and functional runs. The performance and security handlers take a run model and
 * decode its stored byte array. They then either build a DataTable and show it through ShowData,
 * or write the bytes to a GUID-named file and open it with Process.Start. In those handlers,
 * alerts and grids are posted through ApplicationDispatcher, failures are logged through
 * Logger4Net, and most failures also raise an alert whose text is looked up by message code. Busy
 * state is shared through Is_BusyModel, which several handlers switch off when their work ends.
 */
using System;
using System.Linq;
using Selvivik.Entities;
using Telerik.Windows.Controls.GridView;
using System.IO;
using System.Windows.Controls;
using System.Windows;
using Selvivik.Common.Logging;
using Selvivik.Common.Configuration;
using Telerik.Windows.Controls;
using Newtonsoft.Json;
using System.Data;
using Selvivik.Data.Helper;
using Selvivik.Common;
using Selvivik.CommonControls.Views;
using Selvivik.Common.Behaviors;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Security;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Common.Command;
using Selvivik.CommonControls.Model.Functional;
using Selvivik.CommonControls.Model.DataCompare;
using System.Xml;
using Selvivik.CommonControls.Model.Performance;

namespace Selvivik.CommonControls.ViewModel
{
    public partial class RunHistoryViewModel : SelvivikViewModelBase, IViewModel
    {
        #region Performance Methods

        /// <summary>
        /// Writes a performance result's bytes to a GUID-named file under
        /// AppDirectory\PerformanceCheck and returns the full path, or string.Empty if anything
        /// throws. The requested extension can be replaced twice: first by checking the content,
        /// then by the UseXLSXfor2007 setting. Example: ext ".pdf" with content starting
        /// "&lt;!DOCTYPE" gives "...\PerformanceCheck\&lt;guid&gt;.html".
        /// </summary>
        public string PerformanceCreateBenchmarkFile(PerformanceRunModel model, string ext)
        {
            try
            {
                byte[] rd = model.ResultData;
                string resultFolder = Path.Combine(ConfigurationHelper.AppDirectory, "PerformanceCheck");

                #region Check for ext from file content
                // The whole payload is decoded to text only to inspect how it starts. StreamReader
                // honours a byte-order mark and otherwise reads UTF-8. Excel requests skip the
                // check because workbook bytes are binary.
                using (StreamReader sr = new StreamReader(new MemoryStream(rd)))
                {
                    String filestring = sr.ReadToEnd();
                    // The comparison is case-sensitive, so an upper-case ".XLSX" still goes
                    // through the content check.
                    if (ext != ".xlsx" && ext != ".xls")
                    {
                        // Trim lets leading whitespace pass the prefix tests. Because ||
                        // short-circuits, the Tableau HTML test and the BI_Type lookup run only
                        // when both prefix tests fail.
                        if (filestring.Trim().StartsWith("<!DOCTYPE") || filestring.Trim().StartsWith("<taskResponse") || (model.Model.BIModel.BI_Type.softwareType == BISoftware.TABLEAU && CheckHtml.ContainsHTML(filestring.ToString().Trim()) == true))
                        {
                            ext = ".html";
                        }
                    }
                }
                #endregion

                #region Get current format
                // Any casing of .xlsx reaches here, and the setting picks the final extension. If
                // the setting text is not a valid bool, TryParse leaves value false and the file
                // gets ".xls".
                if (ext.ToUpper() == ".XLSX")
                {
                    bool value = false;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseXLSXfor2007"].ToString(), out value);
                    if (value)
                    {
                        ext = ".xlsx";
                    }
                    else
                    {
                        ext = ".xls";
                    }
                }
                #endregion

                // A new GUID per call makes the name unique, so the Exists check normally passes
                // and each view writes a new file instead of reusing an earlier one.
                var benchmarkFile = Path.Combine(resultFolder, System.Guid.NewGuid().ToString() + ext);
                if (!System.IO.File.Exists(benchmarkFile))
                {
                    // The folder is created on the first write that needs it.
                    if (!System.IO.Directory.Exists(resultFolder))
                        System.IO.Directory.CreateDirectory(resultFolder);
                    try
                    {


                        // FileMode.Create truncates any existing file. The using block disposes
                        // the stream even if Write throws; the inner catch then logs the error and
                        // control falls through to return string.Empty.
                        using (System.IO.FileStream fs = new System.IO.FileStream(benchmarkFile, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                        {
                            fs.Write(rd, 0, rd.Length);
                            fs.Close();
                        }
                        return benchmarkFile;
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            // Reached after any caught failure, and also when the generated path already exists.
            return string.Empty;
        }

        /// <summary>
        /// Command handler that displays a performance run's ResultData according to the run's
        /// SelectedFormat, compared case-insensitively through ToUpper. DATA is parsed into a grid.
        /// PDF, EXCEL2003, EXCEL2007 and JAVASCRIPT are saved as .pdf or .mht, .xls, .xlsx and
        /// .png, and any other format as .html. Files come from CreateBenchmarkFile and are opened
        /// only when it returns a non-empty path. Items that are not PerformanceRunModel are
        /// ignored.
        /// </summary>
        void ViewPerformanceResultAction(object item)
        {
            try
            {
                if (item is PerformanceRunModel)
                {
                    PerformanceRunModel model = (PerformanceRunModel)item;
                    if (model.ResultData != null && model.ResultData.Length > 0)
                    {
                        if (model.Model.SelectedFormat.ToUpper().Equals("DATA"))
                        {
                            #region Data Format

                            try
                            {
                                int MaxRowsTablaue = 0;
                                // If MaxRowsCount does not parse as an integer, the row limit
                                // passed on is 0.
                                bool Isvalid = int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out MaxRowsTablaue);

                                // A parse failure here lands in the inner catch, which shows the
                                // 0xBIV296 alert rather than only logging.
                                System.Data.DataTable dt = ByteDataHelper.ReadToDataTable(model.ResultData, MaxRowsTablaue, true);
                                if (dt.Rows.Count > 0)
                                {
                                    // dt is captured by the lambda and shown on the dispatcher
                                    // under the title "Result Data".
                                    ApplicationDispatcher.Instance.Dispatch(() => ShowData(dt, "Result Data"));
                                }
                                else
                                {
                                    // A table with zero rows gives the 0xBIV265 alert and a Warn
                                    // log entry, both posted to the dispatcher.
                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        RadWindow.Alert(new DialogParameters()
                                        {
                                            Content = new System.Windows.Controls.TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString() },
                                            Header = "Alert",
                                            Owner = Application.Current.MainWindow
                                        });
                                        Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                                    });
                                }
                            }
                            catch (Exception ex)
                            {
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    RadWindow.Alert(new DialogParameters()
                                    {
                                        Content = new System.Windows.Controls.TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV296").ToString() },
                                        Header = "Alert",
                                        Owner = Application.Current.MainWindow
                                    });
                                    Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV296").ToString());
                                    Logger4Net.WriteException(ex);
                                });
                            }

                            #endregion
                        }
                        else if (model.Model.SelectedFormat.ToUpper().Equals("PDF"))
                        {
                            string benchmarkFile = string.Empty;

                            #region Detect File Type by Reading Content

                            // Any read failure is swallowed and leaves IsMhtype false, so the
                            // bytes are then saved as .pdf. The check matches text that starts
                            // with "mime" after trimming and lower-casing, e.g. "MIME-Version:
                            // 1.0".
                            bool IsMhtype = false;
                            try
                            {
                                // Logic to detect Mht file as its extensionless.
                                using (StreamReader sr = new StreamReader(new MemoryStream(model.ResultData), System.Text.Encoding.UTF8))
                                {
                                    String line = sr.ReadToEnd();
                                    if (line.Trim().ToLower().StartsWith("mime"))
                                        IsMhtype = true;
                                }
                            }
                            catch { }

                            // Only Power BI runs get the .mht extension; MIME content from any
                            // other tool still goes to the .pdf branch.
                            if (model.Model.BIModel.BI_Type.softwareType == BISoftware.POWER_BI && IsMhtype != false)
                            {
                                benchmarkFile = CreateBenchmarkFile(model.ResultData, ".mht");
                                if (!string.IsNullOrEmpty(benchmarkFile))
                                {
                                    // Process.Start with a file path opens the file in the program
                                    // associated with its extension.
                                    System.Diagnostics.Process.Start(benchmarkFile);
                                }
                            }
                            else
                            {
                                benchmarkFile = CreateBenchmarkFile(model.ResultData, ".pdf");
                                if (!string.IsNullOrEmpty(benchmarkFile))
                                {
                                    System.Diagnostics.Process.Start(benchmarkFile);
                                }
                            }
                            #endregion
                        }
                        else if (model.Model.SelectedFormat.ToUpper().Equals("EXCEL2003"))
                        {
                            string benchmarkFile = CreateBenchmarkFile(model.ResultData, ".xls");
                            if (!string.IsNullOrEmpty(benchmarkFile))
                            {
                                System.Diagnostics.Process.Start(benchmarkFile);
                            }
                        }
                        else if (model.Model.SelectedFormat.ToUpper().Equals("EXCEL2007"))
                        {
                            string benchmarkFile = CreateBenchmarkFile(model.ResultData, ".xlsx");
                            if (!string.IsNullOrEmpty(benchmarkFile))
                            {
                                System.Diagnostics.Process.Start(benchmarkFile);
                            }
                        }
                        else if (model.Model.SelectedFormat.ToUpper().Equals("JAVASCRIPT"))
                        {
                            // JAVASCRIPT results are saved as .png images.
                            string benchmarkFile = CreateBenchmarkFile(model.ResultData, ".png");
                            if (!string.IsNullOrEmpty(benchmarkFile))
                            {
                                System.Diagnostics.Process.Start(benchmarkFile);
                            }
                        }
                        else
                        {
                            // Fallback for every format not matched above.
                            string benchmarkFile = CreateBenchmarkFile(model.ResultData, ".html");
                            if (!string.IsNullOrEmpty(benchmarkFile))
                            {
                                System.Diagnostics.Process.Start(benchmarkFile);
                            }
                        }
                    }
                    else
                    {
                        // Null or empty ResultData gives the 0xBIV297 alert, logged at Info level.
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = new System.Windows.Controls.TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV297").ToString() },
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                            Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV297").ToString());
                        });
                    }
                }
            }
            catch (Exception e)
            {
                // The outer catch only logs; the user sees no alert.
                Logger4Net.WriteException(e);
            }

        }

        /// <summary>
        /// Created on first access and cached in _ViewMetricsCommand, so every binding gets the
        /// same command instance.
        /// </summary>
        public DelegateCommand<Object> ViewMetricsCommand
        {
            get
            {
                if (_ViewMetricsCommand == null)
                    _ViewMetricsCommand = new DelegateCommand<Object>(ViewMetricsData);
                return _ViewMetricsCommand;
            }
        }

        /// <summary>
        /// Displays a performance run's MetricsData, decoded as UTF-16 (Encoding.Unicode), so the
        /// bytes must have been stored in that encoding. JAVASCRIPT runs show the raw text through
        /// ViewXml. Offline_Data runs hold a JSON table that is deserialized straight into a
        /// DataTable. All other runs hold a serialized WebResponseModelCollection, which
        /// ModelCollectionToDataTable flattens. Null or empty metrics, or an item that is not
        /// PerformanceRunModel, does nothing.
        /// </summary>
        void ViewMetricsData(object item)
        {
            if (item is PerformanceRunModel)
            {
                PerformanceRunModel model = (PerformanceRunModel)item;
                if (model.MetricsData != null && model.MetricsData.Length > 0)
                {
                    try
                    {
                        DataTable dataTable = new DataTable();
                        int MaxRowsTablaue = 0;
                        bool Isvalid = int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out MaxRowsTablaue);

                        if (model.Model.SelectedFormat.ToUpper().Equals("JAVASCRIPT"))
                        {
                            string str = System.Text.Encoding.Unicode.GetString(model.MetricsData);
                            // This branch skips the row check and the grid, so even empty text
                            // goes to ViewXml.
                            ViewXml(true, str, "Message");
                        }
                        else
                        {
                            if (model.Model.BITab_runtype == BITableauRunType.Offline_Data)
                            {
                                string str = System.Text.Encoding.Unicode.GetString(model.MetricsData);
                                // Newtonsoft's DataTable converter expects a JSON array of row
                                // objects; [{"A":1},{"A":2}] gives two rows with a column A.
                                dataTable = JsonConvert.DeserializeObject<DataTable>(str);
                            }
                            else
                            {
                                string str = System.Text.Encoding.Unicode.GetString(model.MetricsData);
                                // If the JSON is null, componentsCollection is null, the next call
                                // throws, and the catch below shows the 0xBIV296 alert.
                                Model.Performance.WebResponseModelCollection componentsCollection = JsonConvert.DeserializeObject<Model.Performance.WebResponseModelCollection>(str);
                                dataTable = componentsCollection.ModelCollectionToDataTable();
                            }
                            // Only the two JSON branches reach this check. An empty table gives
                            // the 0xBIV265 alert instead of a grid.
                            if (dataTable.Rows.Count > 0)
                            {
                                ApplicationDispatcher.Instance.Dispatch(() => ShowData(dataTable, "Metrics Data"));
                            }
                            else
                            {
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    RadWindow.Alert(new DialogParameters()
                                    {
                                        Content = new System.Windows.Controls.TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString() },
                                        Header = "Alert",
                                        Owner = Application.Current.MainWindow
                                    });
                                    Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                                });
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any decoding or parse failure gives the 0xBIV296 alert plus an Error log
                        // entry and the exception, all posted to the dispatcher.
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = new System.Windows.Controls.TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV296").ToString() },
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV296").ToString());
                            Logger4Net.WriteException(ex);
                        });
                    }
                }
            }
        }
        #endregion

        #region Tableau Methods

        /// <summary>
        /// Marks the filter and each of its values as selected. ToList makes a new list, so the
        /// loop walks a list rather than the FilterValues collection itself.
        /// </summary>
        private static void SelectFilterAndValues(TableauFilter f)
        {
            f.Selected = true;
            f.FilterValues.ToList().ForEach(new Action<IFilterValue>(v => v.Selected = true));
        }

        private static void DeselectVizObject(VizObject w)
        {
            w.Selected = false;
        }

        private static void SelectVizObject(VizObject w)
        {
            w.Selected = true;
        }

        /// <summary>
        /// Switches off the shared busy indicator; the run and compare variants below do the same.
        /// </summary>
        void HideBusyIndicatorAfterLoad()
        {
            Is_BusyModel.SetBusyIndicator(false);
        }

        void HideBusyIndicatorAfterRun()
        {
            Is_BusyModel.SetBusyIndicator(false);
        }

        /// <summary>
        /// Same effect as SelectFilterAndValues: the filter and all its values end up selected.
        /// </summary>
        private static void SelectFilterAndAllValues(TableauFilter f)
        {
            f.Selected = true;
            f.FilterValues.ToList().ForEach(new Action<IFilterValue>(v => v.Selected = true));
        }

        private static void UnselectVizObject(VizObject w)
        {
            w.Selected = false;
        }

        private static void MarkVizObjectSelected(VizObject w)
        {
            w.Selected = true;
        }

        private static bool IsFilterSelected(TableauFilter f)
        {
            return f.Selected;
        }

        void HideBusyIndicatorAfterCompare()
        {
            Is_BusyModel.SetBusyIndicator(false);
        }

        #endregion

        #region Security Methods

        /// <summary>
        /// Shows a security run's stored benchmark XML as a grid titled "Accounts Data". The bytes
        /// are decoded with Encoding.Default, which is the system ANSI code page on .NET Framework.
        /// They are loaded into a DataSet, and only its first table is shown. If param is not a
        /// SecurityModelRun, model is null, reading its property throws, and the outer catch shows
        /// the 0xBIV033 alert.
        /// </summary>
        void ViewSecurityBenchmarkAction(object param)
        {
            try
            {
                SecurityModelRun model = param as SecurityModelRun;

                String result = "";
                if (model.SecurityModel_Item.BenchmarkData != null)
                {
                    result = System.Text.Encoding.Default.GetString(model.SecurityModel_Item.BenchmarkData);
                }
                DataTable dt = new DataTable();
                DataSet ds = new DataSet();
                // Null or empty benchmark data skips display entirely: no grid and no alert.
                if (!String.IsNullOrEmpty(result))
                {
                    // With XmlResolver null, external resources are not fetched. DTDs are parsed,
                    // and text produced by entity expansion is capped at 1024 characters; past
                    // that limit reading throws.
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.XmlResolver = null;
                    settings.ProhibitDtd = false;
                    settings.DtdProcessing = DtdProcessing.Parse;
                    settings.MaxCharactersFromEntities = 1024;
                    try
                    {
                        XmlReader reader = XmlReader.Create(new StringReader(result), settings);
                        // ReadXml infers tables from element structure:
                        // <Accounts><Account><Name>a</Name></Account><Account><Name>b</Name></Account></Accounts>
                        // gives table Account with column Name and two rows. Any XML error is
                        // swallowed by the empty catch, leaving dt empty, so the user gets the
                        // 0xBIV265 alert rather than 0xBIV033.
                        ds.ReadXml(reader);
                        if (ds.Tables.Count > 0)
                        {
                            dt = ds.Tables[0];
                        }
                    }
                    catch { }
                    if (dt.Rows.Count > 0)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() => ShowData(dt, "Accounts Data"));
                    }
                    else
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = new System.Windows.Controls.TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString() },
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                        });
                    }
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = new System.Windows.Controls.TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV033").ToString() },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV033").ToString());
                });
            }
        }

        /// <summary>
        /// Same flow as ViewSecurityBenchmarkAction, with the same titles and messages, but it
        /// reads the run's TargetData instead of the benchmark bytes.
        /// </summary>
        void ViewSecurityResultAction(object param)
        {
            try
            {
                SecurityModelRun model = param as SecurityModelRun;

                String result = "";
                if (model.TargetData != null)
                {
                    result = System.Text.Encoding.Default.GetString(model.TargetData);
                }
                DataTable dt = new DataTable();
                DataSet ds = new DataSet();
                if (!String.IsNullOrEmpty(result))
                {
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.XmlResolver = null;
                    settings.ProhibitDtd = false;
                    settings.DtdProcessing = DtdProcessing.Parse;
                    settings.MaxCharactersFromEntities = 1024;
                    try
                    {
                        XmlReader reader = XmlReader.Create(new StringReader(result), settings);
                        ds.ReadXml(reader);
                        if (ds.Tables.Count > 0)
                        {
                            dt = ds.Tables[0];
                        }
                    }
                    catch { }
                    if (dt.Rows.Count > 0)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() => ShowData(dt, "Accounts Data"));
                    }
                    else
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = new System.Windows.Controls.TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString() },
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                        });
                    }
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = new System.Windows.Controls.TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV033").ToString() },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV033").ToString());
                });
            }
        }

        /// <summary>
        /// Shows the differences for a security run and computes them only when needed. Compare
        /// runs if CsvCompareResults or its dtDifferences is null, so later views reuse the cached
        /// result. The busy indicator is switched on directly and switched off through the
        /// dispatcher in finally, so it clears after success, after failure, and when param is not
        /// a SecurityModelRun.
        /// </summary>
        void ViewSecurityDifferencesAction(object param)
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                if (param is SecurityModelRun)
                {
                    SecurityModelRun model = (SecurityModelRun)param;
                    if (model.CsvCompareResults == null || (model.CsvCompareResults != null && model.CsvCompareResults.dtDifferences == null))
                    {
                        model.Compare();
                    }
                    // Checked again because Compare may still leave no differences table; in that
                    // case nothing is shown.
                    if (model.CsvCompareResults != null && model.CsvCompareResults.dtDifferences != null)
                    {
                        ShowDifferencesData(model.CsvCompareResults, true);
                    }
                }
            }
            catch (Exception e)
            {
                // Failures give the 0xBIV322 alert, a Warn log entry and the logged exception.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = new System.Windows.Controls.TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV322").ToString() },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV322").ToString());
                    Logger4Net.WriteException(e);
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
        #endregion

        #region Data Compare

        /// <summary>
        /// Opens a data-compare run's results in a modal, resizable 900x700 RadWindow centred on
        /// the main window. ShowDialog blocks until the window closes. Unlike the handlers above,
        /// it builds the window directly rather than through ApplicationDispatcher, so it relies on
        /// being called on the UI thread. Other parameter types are ignored.
        /// </summary>
        void ViewDataCompareResultData(object param)
        {
            if (param is DataCompareRunModel)
            {
                RadWindow Popup = new RadWindow();
                Popup.Header = "Results";
                Popup.Height = 700;
                Popup.Width = 900;
                Popup.Owner = Application.Current.MainWindow;
                Popup.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                Popup.ResizeMode = ResizeMode.CanResize;
                // The view receives both the run model and that run's Test_Plan.
                DataCompareResultsView view = new DataCompareResultsView(param as DataCompareRunModel, (param as DataCompareRunModel).Test_Plan);
                view.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                view.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                Popup.Content = view;
                Popup.ShowDialog();
            }

        }
        #endregion

        #region Functional Methons
        async void OpenFunctionalTestHistoryAction(object obj)
        {
            bool result = true;
            try
            {
                FunctionalTestCaseRunModel model = obj as FunctionalTestCaseRunModel;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Host for the functional test case view. The setter raises a change notification so bound
        /// content updates.
        /// </summary>
        public ContentControl FunctionaltestCaseHostControl
        {
            get { return _FunctionaltestCaseHostControl; }
            set
            {
                _FunctionaltestCaseHostControl = value;
                OnPropertyChanged(() => FunctionaltestCaseHostControl);
            }
        }

        /// <summary>
        /// The setter raises its own change notification first, so bindings see the new model
        /// before anything else changes. A non-null model then calls
        /// OnFunctionalSelectedTestCaseChanged. Null clears FunctionaltestCaseHostControl, which
        /// raises a second notification for that property.
        /// </summary>
        public FunctionalTestCaseRunModel FunctionalRunModel
        {
            get { return _FunctionalRunModel; }
            set
            {
                _FunctionalRunModel = value;
                OnPropertyChanged(() => FunctionalRunModel);
                if (FunctionalRunModel != null)
                {
                    this.OnFunctionalSelectedTestCaseChanged();
                }
                else
                {
                    this.FunctionaltestCaseHostControl = null;
                }
            }
        }

        void OnFunctionalSelectedTestCaseChanged()
        {
        }
        #endregion

        #region Methods

        public void DisposeViewModel()
        {
        }

        /// <summary>
        /// Stamps CurrentDate with the local time each time the view model is loaded.
        /// </summary>
        public void OnViewModelLoaded()
        {
            this.CurrentDate = DateTime.Now;
        }

        /// <summary>
        /// Reloads the history by calling RefreshAction with an empty string.
        /// </summary>
        public void RefreshModelLoaded()
        {
            RefreshAction("");
        }
        #endregion
    }
}
