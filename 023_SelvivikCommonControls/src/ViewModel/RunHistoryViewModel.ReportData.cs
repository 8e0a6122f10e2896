/*
 * Opens the stored outputs of report runs for the user: a run's or model's message text, a model's
 * benchmark bytes and a run's result bytes. Byte payloads in the DATA format go through this path:
 * they are written to a GUID-named .csv under the application's Report folder, parsed into a
 * DataTable with ByteDataHelper using the MaxRowsCount setting, and shown in a modal
 * DataDifferencesView window. Payloads in other formats are saved through CreateBenchmarkFile with
 * an extension chosen from SelectedFormat and then opened with Process.Start. Failures end in a
 * RadWindow alert carrying a message looked up by code, plus a log entry, both raised through
 * ApplicationDispatcher. Every window builder here sets the shared busy indicator on entry and
 * clears it in finally, after its dialog closes.
 */
using Selvivik.CommonControls.Model.Report;
using Selvivik.CommonControls.Views;
using Selvivik.Data;
using Selvivik.Data.Helper;
using Selvivik.Entities;
using System;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using System.Diagnostics;
using Selvivik.Common;
using Telerik.Windows.Controls;
using Selvivik.Common.Logging;

namespace Selvivik.CommonControls.ViewModel
{
    public partial class RunHistoryViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// Picks the message text by the item's runtime type. A ReportRunModel or ReportModel
        /// supplies its Message property, a string is used as is, and any other type leaves the
        /// text empty. Non-empty text goes to ViewXml with the title "Message". The busy indicator
        /// is raised first and cleared in finally, so it also drops on the early return and after
        /// an exception.
        /// </summary>
        private void ReportViewErrorMessageAction(object item)
        {
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            try
            {
                string message = string.Empty;
                if (item is ReportRunModel)
                {
                    ReportRunModel runModel = (ReportRunModel)item;
                    message = runModel.Message;
                }
                else if (item is ReportModel)
                {
                    ReportModel model = (ReportModel)item;
                    message = model.Message;
                }
                else if (item is string)
                {
                    message = item.ToString();
                }

                // An empty message from a model or from an unmatched type shows an alert. A null
                // item also gets the alert, because null is not a string. An empty string item
                // returns without any dialog.
                if (string.IsNullOrEmpty(message))
                {
                    if (!(item is string))
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Header = "Alert",
                            Content = "No message found for selected item.",
                            Owner = Application.Current.MainWindow as ContentControl
                        });
                    }
                    return;
                }
                ViewXml(true, message, "Message");
            }
            catch (Exception ex)
            {
                // Exceptions here, including any from ViewXml, are only logged; the user sees no
                // dialog.
                Logger4Net.WriteException(ex);
            }
            finally { Is_BusyModel.SetBusyIndicator(false); }
        }

        /// <summary>
        /// Shows a model's benchmark bytes in the form named by SelectedFormat, compared
        /// case-insensitively. DATA opens a table window. PDF, EXCEL2003 and EXCEL2007 are saved as
        /// .pdf, .xls and .xlsx and opened, and any other value is saved as .html and opened. A
        /// null or empty payload shows the 0xBIV297 alert instead. A null model or SelectedFormat
        /// throws into the outer catch, which shows the 0xBIV296 alert and logs the exception.
        /// </summary>
        private void ReportViewBenchmarkData(ReportModel model)
        {
            try
            {
                if (model.BenchmarkData != null && model.BenchmarkData.Length > 0)
                {
                    // The try/catch below is the whole body of this if, so the else further down
                    // chains from this test. This check does not trim, so a value such as " DATA"
                    // fails here and falls through the other tests to the .html branch.
                    if (model.SelectedFormat.ToUpper().Equals("DATA"))
                        try
                        {
                            if ((model.SelectedFormat.Trim().ToUpper() == "DATA"))
                            {
                                DataTable table = new DataTable();
                                // Each call writes to a new GUID-named .csv under the Report
                                // folder of the application directory. The File.Exists test
                                // therefore normally passes, and the folder is created on first
                                // use.
                                string BenchmarkFilePath = Path.Combine(ConfigurationHelper.AppDirectory, "Report");
                                string filepath = string.Empty;
                                filepath = Path.Combine(BenchmarkFilePath, Guid.NewGuid().ToString() + ".csv");
                                if (!File.Exists(filepath))
                                {
                                    if (!Directory.Exists(BenchmarkFilePath))
                                    {
                                        Directory.CreateDirectory(BenchmarkFilePath);
                                    }
                                    try
                                    {
                                        using (FileStream fs = new FileStream(filepath, FileMode.Create, FileAccess.Write))
                                        {
                                            fs.Write(model.BenchmarkData, 0, model.BenchmarkData.Length);
                                            fs.Close();
                                        }
                                        // The table is built from the bytes read back from the
                                        // written file, and those bytes replace
                                        // model.BenchmarkData.
                                        model.BenchmarkData = File.ReadAllBytes(filepath);
                                        int MaxRow = 0;
                                        // If the setting does not parse as an integer, TryParse
                                        // leaves MaxRow at 0, and 0 is what ReadToDataTable
                                        // receives. A null setting value makes ToString throw into
                                        // the catch below.
                                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out MaxRow);
                                        table = ByteDataHelper.ReadToDataTable(model.BenchmarkData, MaxRow, true, false, ".csv");
                                    }
                                    catch (Exception ex)
                                    {
                                        // Any failure while writing or parsing is only logged
                                        // here. The table keeps zero rows, so control reaches the
                                        // 0xBIV265 alert below, not the outer 0xBIV296 one.
                                        Logger4Net.WriteException(ex);
                                    }
                                }
                                // A table with rows is shown modally through ShowData under the
                                // header "Benchmark Data". Zero rows, whether from an empty file
                                // or a logged failure, gives a wrapped-text alert and a Warn log
                                // entry with the 0xBIV265 message.
                                if (table.Rows.Count > 0)
                                {
                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        ShowData(table, "Benchmark Data", false);
                                    });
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
                                                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString()
                                            },
                                            Header = "Alert",
                                            Owner = Application.Current.MainWindow as ContentControl
                                        });
                                        Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                                    });
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Reached only by exceptions that escape the DATA branch outside the
                            // inner write-and-parse try, for example while creating the Report
                            // folder. It shows the 0xBIV296 alert and logs both the message and
                            // the exception.
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                RadWindow.Alert(new DialogParameters
                                {
                                    Content = new TextBlock
                                    {
                                        MaxWidth = 350,
                                        TextWrapping = TextWrapping.Wrap,
                                        Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV296").ToString()
                                    },
                                    Header = "Alert",
                                    Owner = Application.Current.MainWindow as ContentControl
                                });
                                Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV296").ToString());
                                Logger4Net.WriteException(ex);
                            });
                        }
                    else
                    if (model.SelectedFormat.ToUpper().Equals("PDF"))
                    {
                        // An empty path from CreateBenchmarkFile skips the launch. Otherwise
                        // Process.Start opens the saved file with the program the shell associates
                        // with its extension.
                        string path = this.CreateBenchmarkFile(model.BenchmarkData, ".pdf");
                        if (!string.IsNullOrEmpty(path))
                            Process.Start(path);
                    }
                    else
                        if (model.SelectedFormat.ToUpper().Equals("EXCEL2003"))
                    {
                        string path = this.CreateBenchmarkFile(model.BenchmarkData, ".xls");
                        if (!string.IsNullOrEmpty(path))
                            Process.Start(path);
                    }
                    else
                                if (model.SelectedFormat.ToUpper().Equals("EXCEL2007"))
                    {

                        string path = this.CreateBenchmarkFile(model.BenchmarkData, ".xlsx");
                        if (!string.IsNullOrEmpty(path))
                            Process.Start(path);
                    }
                    else
                    {
                        // Any format not matched above ends here and is saved and opened as .html,
                        // for example "CSV" or an empty string.
                        string path = this.CreateBenchmarkFile(model.BenchmarkData,".html");
                        if (!string.IsNullOrEmpty(path))
                            Process.Start(path);
                    }
                }
                else
                {
                    // For null or zero-length benchmark data, the 0xBIV297 message is shown in an
                    // alert and logged at Info level.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = new TextBlock
                            {
                                MaxWidth = 350,
                                TextWrapping = TextWrapping.Wrap,
                                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV297").ToString()
                            },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow as ContentControl
                        });
                        Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV297").ToString());
                    });
                }
            }
            catch (Exception ex)
            {
                // Catches anything thrown by the checks and branches above, such as a null model
                // or SelectedFormat. It reports it through the same 0xBIV296 alert and an Error
                // log entry with the exception.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = new TextBlock
                        {
                            MaxWidth = 350,
                            TextWrapping = TextWrapping.Wrap,
                            Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV296").ToString()
                        },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow as ContentControl
                    });
                    Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV296").ToString());
                    Logger4Net.WriteException(ex);
                });
            }
        }

        /// <summary>
        /// Hosts the table in a DataDifferencesView, built with the labels "Only in Benchmark" and
        /// "Only in Result". The view sits inside an 800 by 600 resizable RadWindow centred on the
        /// main window. ShowDialog blocks until the user closes the window, so the finally clears
        /// the busy indicator only after that. Errors while building the window are logged, not
        /// shown.
        /// </summary>
        private void ShowData(DataTable Diff_table, string header, bool colorCode = false)
        {
            try
            {
                ApplicationDispatcher.Instance.Dispatch(() => { Is_BusyModel.SetBusyIndicator(true, "Loading ..."); });
                RadWindow window = new RadWindow();
                window.Header = header;
                window.Height = 600;
                window.Width = 800;
                window.Owner = Application.Current.MainWindow as ContentControl;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                window.ResizeMode = ResizeMode.CanResizeWithGrip;
                DataDifferencesView DiffView = new DataDifferencesView("Only in Benchmark", "Only in Result");
                DiffView.HorizontalAlignment = HorizontalAlignment.Stretch;
                DiffView.VerticalAlignment = VerticalAlignment.Stretch;
                DiffView.SetDataBindings(Diff_table, colorCode);
                window.Content = DiffView;
                window.ShowDialog();
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            finally
            {
                ApplicationDispatcher.Instance.Dispatch(() => { Is_BusyModel.SetBusyIndicator(false); });
            }
        }

        /// <summary>
        /// Same window as ShowData, except that the view is built with the labels "Only in
        /// Pre-upgrade" and "Only in Post-upgrade".
        /// </summary>
        private void ShowDataUpgrade(DataTable Diff_table, string header, bool colorCode = false)
        {
            try
            {
                ApplicationDispatcher.Instance.Dispatch(() => { Is_BusyModel.SetBusyIndicator(true, "Loading ..."); });
                RadWindow window = new RadWindow();
                window.Header = header;
                window.Height = 600;
                window.Width = 800;
                window.Owner = Application.Current.MainWindow as ContentControl;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                window.ResizeMode = ResizeMode.CanResizeWithGrip;
                DataDifferencesView DiffView = new DataDifferencesView("Only in Pre-upgrade", "Only in Post-upgrade");
                DiffView.HorizontalAlignment = HorizontalAlignment.Stretch;
                DiffView.VerticalAlignment = VerticalAlignment.Stretch;
                DiffView.SetDataBindings(Diff_table, colorCode);
                window.Content = DiffView;
                window.ShowDialog();
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            finally
            {
                ApplicationDispatcher.Instance.Dispatch(() => { Is_BusyModel.SetBusyIndicator(false); });
            }
        }

        /// <summary>
        /// Unlike ShowData, this binds a CompareResults object and its ComparedRows through the
        /// other SetDataBindings overload, under the fixed header "Data Differences".
        /// Busy-indicator handling, window size and modal behaviour match ShowData.
        /// </summary>
        private void ShowDifferencesData(CompareResults results, bool colorCode = false)
        {
            try
            {
                ApplicationDispatcher.Instance.Dispatch(() => { Is_BusyModel.SetBusyIndicator(true, "Loading ..."); });
                RadWindow window = new RadWindow();
                window.Header = "Data Differences";
                window.Height = 600;
                window.Width = 800;
                window.Owner = Application.Current.MainWindow as ContentControl;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                window.ResizeMode = ResizeMode.CanResizeWithGrip;
                DataDifferencesView DiffView = new DataDifferencesView("Only in Benchmark", "Only in Result");
                DiffView.HorizontalAlignment = HorizontalAlignment.Stretch;
                DiffView.VerticalAlignment = VerticalAlignment.Stretch;
                DiffView.SetDataBindings(results, colorCode, results.ComparedRows);
                window.Content = DiffView;
                window.ShowDialog();
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            finally
            {
                ApplicationDispatcher.Instance.Dispatch(() => { Is_BusyModel.SetBusyIndicator(false); });
            }
        }

        /// <summary>
        /// Same binding of results and ComparedRows as ShowDifferencesData, but the view gets the
        /// pre-upgrade and post-upgrade labels.
        /// </summary>
        private void ShowDifferencesDataUpgrade(CompareResults results, bool colorCode = false)
        {
            try
            {
                ApplicationDispatcher.Instance.Dispatch(() => { Is_BusyModel.SetBusyIndicator(true, "Loading ..."); });
                RadWindow window = new RadWindow();
                window.Header = "Data Differences";
                window.Height = 600;
                window.Width = 800;
                window.Owner = Application.Current.MainWindow as ContentControl;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                window.ResizeMode = ResizeMode.CanResizeWithGrip;
                DataDifferencesView DiffView = new DataDifferencesView("Only in Pre-upgrade", "Only in Post-upgrade");
                DiffView.HorizontalAlignment = HorizontalAlignment.Stretch;
                DiffView.VerticalAlignment = VerticalAlignment.Stretch;
                DiffView.SetDataBindings(results, colorCode, results.ComparedRows);
                window.Content = DiffView;
                window.ShowDialog();
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            finally
            {
                ApplicationDispatcher.Instance.Dispatch(() => { Is_BusyModel.SetBusyIndicator(false); });
            }
        }

        /// <summary>
        /// Shows a run's result bytes the same way ReportViewBenchmarkData shows benchmark bytes,
        /// under the header "Result Data", with one case tested first. For a Microsoft BI model of
        /// type Data_Diff in DATA format, the bytes are saved as .png and opened, and the run is
        /// marked expanded. That branch runs before the empty-data test, so that test does not
        /// apply to it. A null Model or BIModel makes the first condition throw into the outer
        /// catch.
        /// </summary>
        private void ReportViewTargetData(ReportRunModel runModel)
        {
            try
            {
                if (runModel.Model.BIModel.BI_Type.softwareType == BISoftware.Microsoft && runModel.Model.ModelType == BIModelType.Data_Diff && runModel.Model.SelectedFormat.ToUpper()=="DATA")
                {
                    string path = this.CreateBenchmarkFile(runModel.TargetData, ".png");
                    if (!string.IsNullOrEmpty(path))
                        Process.Start(path);
                    // IsExpanded is set on this image branch after the launch attempt, even when
                    // the returned path was empty.
                    runModel.IsExpanded = true;
                }
                else if (runModel.TargetData != null && runModel.TargetData.Length > 0)
                {
                    // As in the benchmark method, the try/catch is the sole body of this if and
                    // the following else belongs to it. Matching is case-insensitive and
                    // untrimmed.
                    if (runModel.Model.SelectedFormat.ToUpper().Equals("DATA"))
                        try
                        {
                            {
                                DataTable table = new DataTable();
                                string BenchmarkFilePath = Path.Combine(ConfigurationHelper.AppDirectory, "Report");
                                string filepath = string.Empty;
                                filepath = Path.Combine(BenchmarkFilePath, Guid.NewGuid().ToString() + ".csv");
                                if (!File.Exists(filepath))
                                {
                                    if (!Directory.Exists(BenchmarkFilePath))
                                    {
                                        Directory.CreateDirectory(BenchmarkFilePath);
                                    }
                                    try
                                    {
                                        using (FileStream fs = new FileStream(filepath, FileMode.Create, FileAccess.Write))
                                        {
                                            fs.Write(runModel.TargetData, 0, runModel.TargetData.Length);
                                            fs.Close();
                                        }
                                        // The bytes read back from the temporary .csv replace
                                        // runModel.TargetData before parsing, with the same
                                        // MaxRowsCount handling as for benchmark data.
                                        runModel.TargetData = File.ReadAllBytes(filepath);
                                        int MaxRow = 0;
                                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out MaxRow);
                                        table = ByteDataHelper.ReadToDataTable(runModel.TargetData, MaxRow, true, false, ".csv");
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger4Net.WriteException(ex);
                                    }
                                }
                                // A table with rows goes to ShowData titled "Result Data". An
                                // empty table, including one left empty by a logged write or parse
                                // error, gets the 0xBIV265 alert and a Warn log entry.
                                if (table.Rows.Count > 0)
                                {
                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        ShowData(table, "Result Data", false);
                                    });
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
                                                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString()
                                            },
                                            Header = "Alert",
                                            Owner = Application.Current.MainWindow as ContentControl
                                        });
                                        Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                                    });
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                RadWindow.Alert(new DialogParameters
                                {
                                    Content = new TextBlock
                                    {
                                        MaxWidth = 350,
                                        TextWrapping = TextWrapping.Wrap,
                                        Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV296").ToString()
                                    },
                                    Header = "Alert",
                                    Owner = Application.Current.MainWindow as ContentControl
                                });
                                Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV296").ToString());
                                Logger4Net.WriteException(ex);
                            });
                        }
                    else
                    if (runModel.Model.SelectedFormat.ToUpper().Equals("PDF"))
                    {
                        // PDF, EXCEL2003 and EXCEL2007 map to .pdf, .xls and .xlsx. An empty path
                        // from CreateBenchmarkFile means nothing is launched.
                        string path = this.CreateBenchmarkFile(runModel.TargetData, ".pdf");
                        if (!string.IsNullOrEmpty(path))
                            Process.Start(path);
                    }
                    else
                        if (runModel.Model.SelectedFormat.ToUpper().Equals("EXCEL2003"))
                    {
                        string path = this.CreateBenchmarkFile(runModel.TargetData, ".xls");
                        if (!string.IsNullOrEmpty(path))
                            Process.Start(path);
                    }
                    else
                        if (runModel.Model.SelectedFormat.ToUpper().Equals("EXCEL2007"))
                    {
                        string path = this.CreateBenchmarkFile(runModel.TargetData, ".xlsx");
                        if (!string.IsNullOrEmpty(path))
                            Process.Start(path);
                    }
                    else
                    {
                        // Formats not recognised above are saved and opened as .html.
                        string path = this.CreateBenchmarkFile(runModel.TargetData, ".html");
                        if (!string.IsNullOrEmpty(path))
                            Process.Start(path);
                    }
                }
                else
                {
                    // Null or empty result bytes give the 0xBIV297 alert and an Info log entry.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = new TextBlock
                            {
                                MaxWidth = 350,
                                TextWrapping = TextWrapping.Wrap,
                                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV297").ToString()
                            },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow as ContentControl
                        });
                        Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV297").ToString());
                    });
                }
            }
            catch (Exception ex)
            {
                // Exceptions from any branch above, including null members in the first condition,
                // end here with the 0xBIV296 alert and an Error log entry.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = new TextBlock
                        {
                            MaxWidth = 350,
                            TextWrapping = TextWrapping.Wrap,
                            Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV296").ToString()
                        },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow as ContentControl
                    });
                    Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV296").ToString());
                    Logger4Net.WriteException(ex);
                });
            }
        }

        /// <summary>
        /// Writes data to a new GUID-named file in the Report folder and returns its full path, or
        /// an empty string on failure. The extension is adjusted first. A requested .xlsx, in any
        /// case, becomes .xlsx or .xls according to the UseXLSXfor2007 setting. A non-Excel
        /// extension becomes .html when the content looks like markup. A null ext or null data
        /// throws inside the outer try, which logs it and returns empty.
        /// </summary>
        public string ReportCreateBenchmarkFile(byte[] data, string ext, BIModel model)
        {
            try
            {
                if (ext.ToUpper() == ".XLSX")
                {
                    bool UseXLSX = false;
                    // A setting value that does not parse as a boolean leaves UseXLSX false, so
                    // the file is written as .xls.
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseXLSXfor2007"].ToString(), out UseXLSX);
                    if (UseXLSX)
                    {
                        ext = ".xlsx";
                    }
                    else
                    {
                        ext = ".xls";
                    }
                }
                string BenchmarkFilePath = Path.Combine(ConfigurationHelper.AppDirectory, "Report");
                // The whole payload is decoded as text only to check how it starts. Example: ext
                // ".pdf" with bytes beginning "  <!DOCTYPE html>" trims to a match and is saved as
                // .html, while ".xls" or ".xlsx" never changes here. && binds tighter than ||, so
                // the COGNOS test pairs only with ContainsHTML, and model is dereferenced only
                // when neither prefix matches. The Excel comparisons are case-sensitive, so an
                // ".XLS" passed in still goes through the check.
                using (StreamReader sr = new StreamReader(new MemoryStream(data)))
                {
                    string line = sr.ReadToEnd();
                    if (ext != ".xlsx" && ext != ".xls" && (line.Trim().StartsWith("<!DOCTYPE") || line.Trim().StartsWith("<taskResponse") || model.BI_Type.softwareType == BISoftware.COGNOS && CheckHtml.ContainsHTML(line.ToString().Trim())))
                        ext = ".html";
                }
                string filepath = string.Empty;
                filepath = Path.Combine(BenchmarkFilePath, Guid.NewGuid().ToString() + ext);
                // A fresh GUID name is not expected to exist. If it did, neither return inside
                // would run, and the method would fall through to the empty string at the end.
                if (!File.Exists(filepath))
                {
                    if (!Directory.Exists(BenchmarkFilePath))
                    {
                        Directory.CreateDirectory(BenchmarkFilePath);
                    }
                    try
                    {
                        using (FileStream fs = new FileStream(filepath, FileMode.Create, FileAccess.Write))
                        {
                            fs.Write(data, 0, data.Length);
                            fs.Close();
                        }
                        return filepath;
                    }
                    catch (Exception ex)
                    {
                        // A failure opening or writing the file is logged and returned to the
                        // caller as an empty path.
                        Logger4Net.WriteException(ex);
                        return string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            // Reached after an exception in the extension or text-reading steps, or when the
            // generated path already existed.
            return string.Empty;
        }

    }
}
