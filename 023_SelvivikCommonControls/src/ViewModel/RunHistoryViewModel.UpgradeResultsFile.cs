/*
 * Opens or displays the stored result of a pre-upgrade or post-upgrade run, choosing the action
 * from the run's Format. A result file that already exists on disk is launched with the shell. A
 * missing PDF, Excel or HTML file is first rebuilt from the run's Data bytes. DATA results are
 * instead written to a temporary CSV, parsed into a DataTable and shown through ShowData.
 * UpgradeViewResultsFilePost works on a RunModel passed in directly, while ViewResultsFilePre
 * takes an UpgradeRunModel, works on its PreRunModel and adds a PNG path for Tableau data tests;
 * the two command properties lazily wrap ViewResultsFilePre and ViewResultsFilePro for binding.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Command;
using Selvivik.Common.Configuration;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.Entities;
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Selvivik.CommonControls.ViewModel
{
    public partial class RunHistoryViewModel : SelvivikViewModelBase, IViewModel
    {
        #region Event Methods
        /// <summary>
        /// Handles a post-upgrade result. param must be an Upgrade RunModel; anything else only
        /// switches the busy indicator on and off. The branch is chosen by Format, compared without
        /// regard to case: PDF, DATA, EXCEL2003 and EXCEL2007 each have their own branch, and any
        /// other value takes the HTML path. Failures are only logged here, and no dialog reports
        /// them, unlike the outer catch of ViewResultsFilePre.
        /// </summary>
        private void UpgradeViewResultsFilePost(object param)
        {
            try
            {
                // The busy indicator goes on before any work and is cleared in the finally block,
                // so it is switched off on every exit path, including a thrown exception.
                ApplicationDispatcher.Instance.Dispatch(delegate { 
                    Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                });
                
                // A null param, or one of another type, skips every branch. Nothing is shown to
                // the user, and the finally block still clears the indicator.
                if (param != null && (param is Selvivik.CommonControls.Model.Upgrade.RunModel))
                {
                    var runModel = (Selvivik.CommonControls.Model.Upgrade.RunModel)param;
                    // A null Format throws on ToUpper. The outer catch then logs the exception,
                    // and no alert appears for it.
                    if(runModel.Format.ToUpper().Equals("PDF",StringComparison.InvariantCultureIgnoreCase))
                    {
                        // A file is only opened or generated when FileName is set and its
                        // directory already exists. If the directory is missing, the PDF branch
                        // does nothing visible and shows no alert.
                        if (!string.IsNullOrEmpty(runModel.FileName) && System.IO.Directory.Exists(Path.GetDirectoryName(runModel.FileName)))
                        {
                            // An existing file is opened as it is by the shell's default handler
                            // for its extension. It is not rebuilt from Data, so an old file on
                            // disk wins over newer bytes.
                            if (System.IO.File.Exists(runModel.FileName))
                            {
                                Process.Start(runModel.FileName);
                            }
                            else
                            {
                                // A missing file is rebuilt only when Data holds at least one
                                // byte. Null or empty Data leads to the coded alert in the else
                                // branch instead.
                                if (runModel.Data != null && runModel.Data.Length > 0)
                                {
                                    try
                                    {
                                        // Post-upgrade PDFs are generated against
                                        // ConnectionTwoModel, while the pre-upgrade path passes
                                        // ConnectionOneModel. Process.Start runs only if
                                        // CreatePdfFile returns without throwing.
                                        runModel.CreatePdfFile(runModel.ConnectionTwoModel);
                                        Process.Start(runModel.FileName);
                                    }
                                    catch (Exception ex)
                                    {
                                        // A failure while generating or launching the file is
                                        // written to the log and is not shown to the user.
                                        Logger4Net.WriteException(ex);
                                    }
                                }
                                else
                                {
                                    // The alert dialog and its log entry both use the same message
                                    // code. The message is looked up once for the dialog text and
                                    // again for the warning.
                                    Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(delegate
                                    {
                                        // The dialog is owned by the application's main window,
                                        // and its text wraps within a width of 350 units.
                                        RadWindow.Alert(new DialogParameters
                                        {
                                            Content = new TextBlock
                                            {
                                                MaxWidth = 350,
                                                TextWrapping = TextWrapping.Wrap,
                                                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString()
                                            },
                                            Header = "Alert",
                                            Owner = Application.Current.MainWindow
                                        });
                                        // Logged at Warn level, so an absent result is recorded as
                                        // a warning rather than as an exception.
                                        Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                                    }
                                    );
                                }
                            }
                        }
                    }
                    else if (String.Equals(runModel.Format,"DATA",StringComparison.InvariantCultureIgnoreCase))
                    {
                        // This inner try covers the whole DATA branch, including the configuration
                        // lookup. Its errors are logged in the catch below and never reach the
                        // outer catch.
                        try
                        {
                            // With no Data bytes there is nothing to parse, so the alert in the
                            // else branch is shown.
                            if (runModel.Data != null && runModel.Data.Length > 0)
                            {
                                // dt starts as an empty table. If writing or parsing fails below,
                                // the Rows.Count test sees zero and the alert is shown instead of
                                // ShowData.
                                DataTable dt = new DataTable();

                                int rows = 0;
                                // The MaxRowsCount setting is handed to ReadToDataTable as its row
                                // argument. For example, "500" gives rows = 500. If the text does
                                // not parse as an integer, TryParse leaves rows at 0, and that 0
                                // is passed on unchanged.
                                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out rows);

                                // Temporary CSV files are placed in a Report folder inside the
                                // application directory.
                                string reportFolder = System.IO.Path.Combine(ConfigurationHelper.AppDirectory, "Report");
                                // A new GUID on each call gives every temporary CSV its own name,
                                // so repeated views do not overwrite each other's files.
                                string tempFile = System.IO.Path.Combine(reportFolder, Guid.NewGuid().ToString() + ".csv");

                                // With a GUID name the file normally does not exist yet. If it
                                // did, writing and parsing would be skipped, dt would stay empty,
                                // and the alert would be shown.
                                if (!File.Exists(tempFile))
                                {

                                    // The folder is created only when it is missing.
                                    // Directory.CreateDirectory also creates any missing parent
                                    // folders.
                                    if (!System.IO.Directory.Exists(reportFolder))
                                        System.IO.Directory.CreateDirectory(reportFolder);

                                    try
                                    {
                                        // FileMode.Create makes a new file or truncates an
                                        // existing one. The using block disposes the stream even
                                        // if Write throws.
                                        using (var fs = new FileStream(tempFile, FileMode.Create, FileAccess.Write))
                                        {
                                            fs.Write(runModel.Data, 0, runModel.Data.Length);
                                            fs.Close();
                                        }
                                        // Data is replaced by the bytes just read back from the
                                        // file, so the parser below works on exactly what is on
                                        // disk.
                                        runModel.Data = File.ReadAllBytes(tempFile);
                                        // The bytes are turned into a DataTable using the row
                                        // setting from configuration, with the ".csv" extension
                                        // passed as the format argument.
                                        dt = Selvivik.Data.Helper.ByteDataHelper.ReadToDataTable(runModel.Data, rows, true, false, ".csv");
                                    }
                                    catch (Exception e)
                                    {
                                        // A write or parse failure is logged and leaves dt empty,
                                        // so the user still gets the no-data alert from the check
                                        // below.
                                        Logger4Net.WriteException(e);
                                    }
                                }
                                // Only a table with at least one row is displayed. A table that
                                // has columns but no rows is treated as no data.
                                if (dt.Rows.Count > 0)
                                {
                                    // Shows the parsed table under the Post-Upgrade Data title.
                                    // ViewResultsFilePre makes the same call with a Pre-Upgrade
                                    // title.
                                    ShowData(dt, "Post-Upgrade Data", false);
                                }
                                else
                                {
                                    // Reached when Data existed but parsing produced no rows, or
                                    // when writing or parsing failed.
                                    Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(delegate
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
                                            Owner = Application.Current.MainWindow
                                        });
                                        Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                                    }
                                    );
                                }
                            }
                            else
                            {
                                // Reached when Data is null or empty; no temporary file is written
                                // in this case.
                                Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(delegate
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
                                        Owner = Application.Current.MainWindow
                                    });
                                    Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                                }
                                );
                            }
                        }
                        catch (Exception ex)
                        {
                            var exception = ex.Message;
                            // Any exception in the DATA branch ends here and is only logged. The
                            // method's finally block still clears the busy indicator.
                            Logger4Net.WriteException(ex);


                        }
                    }
                    else if (String.Equals(runModel.Format, "EXCEL2003", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // EXCEL2003 follows the same open-or-generate steps as PDF, with the same
                        // silent skip when the directory is missing.
                        if (!string.IsNullOrEmpty(runModel.FileName) && System.IO.Directory.Exists(Path.GetDirectoryName(runModel.FileName)))
                        {
                            if (System.IO.File.Exists(runModel.FileName))
                            {
                                Process.Start(runModel.FileName);
                            }
                            else
                            {
                                if (runModel.Data != null && runModel.Data.Length > 0)
                                {
                                    try
                                    {
                                        // The extension decides the generated output: .xls here,
                                        // .xlsx for EXCEL2007, and .html for any other Format.
                                        runModel.CreateExcelFile(".xls");
                                        Process.Start(runModel.FileName);
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger4Net.WriteException(ex);
                                    }
                                }
                                else
                                {
                                    Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(delegate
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
                                            Owner = Application.Current.MainWindow
                                        });
                                        Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                                    }
                                    );
                                }
                            }
                        }
                    }
                    else if (String.Equals(runModel.Format, "EXCEL2007", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // EXCEL2007 repeats the EXCEL2003 steps and differs only in the extension
                        // passed when the file is rebuilt.
                        if (!string.IsNullOrEmpty(runModel.FileName) && System.IO.Directory.Exists(Path.GetDirectoryName(runModel.FileName)))
                        {
                            if (System.IO.File.Exists(runModel.FileName))
                            {
                                Process.Start(runModel.FileName);
                            }
                            else
                            {
                                if (runModel.Data != null && runModel.Data.Length > 0)
                                {
                                    try
                                    {
                                        // Rebuilds the workbook as .xlsx from Data before the
                                        // shell opens it.
                                        runModel.CreateExcelFile(".xlsx");
                                        Process.Start(runModel.FileName);
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger4Net.WriteException(ex);
                                    }
                                }
                                else
                                {
                                    Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(delegate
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
                                            Owner = Application.Current.MainWindow
                                        });
                                        Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                                    }
                                    );
                                }
                            }
                        }
                    }
                    else
                    {
                        // Any Format other than PDF, DATA, EXCEL2003 or EXCEL2007 lands here,
                        // including an empty string, and is treated as HTML output.
                        if (!string.IsNullOrEmpty(runModel.FileName) && System.IO.Directory.Exists(Path.GetDirectoryName(runModel.FileName)))
                        {
                            if (System.IO.File.Exists(runModel.FileName))
                            {
                                Process.Start(runModel.FileName);
                            }
                            else
                            {
                                if (runModel.Data != null && runModel.Data.Length > 0)
                                {
                                    try
                                    {
                                        // HTML output is also produced by CreateExcelFile,
                                        // selected by the .html extension.
                                        runModel.CreateExcelFile(".html");
                                        Process.Start(runModel.FileName);
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger4Net.WriteException(ex);
                                    }
                                }
                                else
                                {
                                    Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(delegate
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
                                            Owner = Application.Current.MainWindow
                                        });
                                        Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                                    }
                                    );
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches errors from outside the inner try blocks, such as a null Format or a
                // Process.Start on an existing file. They are logged only.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Runs after success, failure or a skipped param alike, so the indicator raised at
                // the start is switched off again.
                ApplicationDispatcher.Instance.Dispatch(delegate
                {
                    Is_BusyModel.SetBusyIndicator(false);
                });
            }
        }

        /// <summary>
        /// Created on first access and cached in _viewResultsFileCommandPre, so every binding that
        /// reads this property gets the same command instance.
        /// </summary>
        public DelegateCommand<object> ViewResultsFileCommandPre
        {
            get
            {
                if (this._viewResultsFileCommandPre == null)
                    this._viewResultsFileCommandPre = new DelegateCommand<object>(new Action<object>(this.ViewResultsFilePre));
                return _viewResultsFileCommandPre;
            }
        }

        /// <summary>
        /// Uses the same lazy pattern for ViewResultsFilePro and keeps it in its own field,
        /// separate from the Pre command.
        /// </summary>
        public DelegateCommand<object> ViewResultsFileCommandPro
        {
            get
            {
                if (this._viewResultsFileCommandPro == null)
                    this._viewResultsFileCommandPro = new DelegateCommand<object>(new Action<object>(this.ViewResultsFilePro));
                return _viewResultsFileCommandPro;
            }
        }

        /// <summary>
        /// Handles a pre-upgrade result from an UpgradeRunModel and always works on its
        /// PreRunModel. A Tableau data test with DATA selected is opened as a PNG image. Every
        /// other case uses the same Format dispatch as UpgradeViewResultsFilePost. This method sets
        /// no busy indicator, and an exception reaching its outer catch is shown to the user in an
        /// alert as well as logged.
        /// </summary>
        private void ViewResultsFilePre(object param)
        {
            try
            {
                // A null param skips all work without a dialog or a log entry.
                if (param != null)
                {
                    // The as cast yields null for any other type. The next line then throws, and
                    // the outer catch shows that exception's message in an alert.
                    UpgradeRunModel model = param as UpgradeRunModel;
                    // All three conditions must hold: a Tableau connection type, the Tableau data
                    // test model type, and a selected format of DATA. The format is compared after
                    // ToUpper, so "data" and "Data" also match.
                    if (model.Model.ConnectionOneModel.BI_Type.softwareType == BISoftware.TABLEAU && model.Model.ModelType == BIModelType.TABLEAU_DATA_TEST
                        && model.Model.SelectedFormat.ToUpper() == "DATA")
                    {
                        RunModel runModel = model.PreRunModel;
                        // A missing FileName is filled from CreateFileName with the "Pre" tag
                        // before the directory check. This gives the existence tests below a path
                        // to work with.
                        if (string.IsNullOrEmpty(runModel.FileName))
                            runModel.FileName = model.CreateFileName("Pre");

                        // If the directory of that path does not exist, nothing is opened and no
                        // alert is shown. IsExpanded below is still set.
                        if (!string.IsNullOrEmpty(runModel.FileName) && System.IO.Directory.Exists(Path.GetDirectoryName(runModel.FileName)))
                        {
                            if (System.IO.File.Exists(runModel.FileName))
                            {
                                // This Process.Start sits outside any inner try. If it throws,
                                // control goes to the outer catch and skips setting IsExpanded.
                                Process.Start(runModel.FileName);
                            }
                            else
                            {
                                if (runModel.Data != null && runModel.Data.Length > 0)
                                {
                                    try
                                    {
                                        // In this branch the stored Data is written out as a PNG
                                        // image rather than parsed as CSV, and the image is then
                                        // opened.
                                        runModel.CreateImageFile(".png");
                                        Process.Start(runModel.FileName);
                                    }
                                    catch (Exception ex)
                                    {
                                        // Image creation or launch errors are logged here.
                                        // Execution then continues to set IsExpanded.
                                        Logger4Net.WriteException(ex);
                                    }
                                }
                                else
                                {
                                    // The no-data alert for the Tableau path uses the same message
                                    // code as every other branch.
                                    Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(delegate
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
                                            Owner = Application.Current.MainWindow
                                        });
                                        Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                                    }
                                    );
                                }
                            }
                        }
                        // Set after the open attempt, whatever its outcome, unless an exception
                        // escaped to the outer catch.
                        model.IsExpanded = true;
                    }
                    else
                    {
                        // All other pre-upgrade cases read PreRunModel and dispatch on its Format,
                        // in the same way as the post-upgrade handler.
                        RunModel runModel = model.PreRunModel;
                        // A null Format throws here. Unlike in the post-upgrade handler, the outer
                        // catch reports it in an alert.
                        if (runModel.Format.ToUpper().Equals("PDF", StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (!string.IsNullOrEmpty(runModel.FileName) && System.IO.Directory.Exists(Path.GetDirectoryName(runModel.FileName)))
                            {
                                if (System.IO.File.Exists(runModel.FileName))
                                {
                                    Process.Start(runModel.FileName);
                                }
                                else
                                {
                                    if (runModel.Data != null && runModel.Data.Length > 0)
                                    {
                                        try
                                        {
                                            // Pre-upgrade PDFs are generated against
                                            // ConnectionOneModel.
                                            runModel.CreatePdfFile(runModel.ConnectionOneModel);
                                            Process.Start(runModel.FileName);
                                        }
                                        catch (Exception ex)
                                        {
                                            Logger4Net.WriteException(ex);
                                        }
                                    }
                                    else
                                    {
                                        // Shown when the PDF file is missing and there are no Data
                                        // bytes to rebuild it from.
                                        Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(delegate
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
                                                Owner = Application.Current.MainWindow
                                            });
                                            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                                        }
                                        );
                                    }
                                }
                            }
                        }
                        else if (String.Equals(runModel.Format, "DATA", StringComparison.InvariantCultureIgnoreCase))
                        {
                            try
                            {
                                if (runModel.Data != null && runModel.Data.Length > 0)
                                {
                                    // As in the post-upgrade path, an empty starting table makes
                                    // any failure below end in the no-data alert.
                                    DataTable dt = new DataTable();

                                    string reportFolder = System.IO.Path.Combine(ConfigurationHelper.AppDirectory, "Report");
                                    // A GUID-named CSV under the Report folder, created fresh for
                                    // each view.
                                    string tempFile = System.IO.Path.Combine(reportFolder, Guid.NewGuid().ToString() + ".csv");

                                    if (!File.Exists(tempFile))
                                    {

                                        if (!System.IO.Directory.Exists(reportFolder))
                                            System.IO.Directory.CreateDirectory(reportFolder);

                                        try
                                        {
                                            // The stream is closed by the using block before
                                            // ReadAllBytes opens the same file again.
                                            using (var fs = new FileStream(tempFile, FileMode.Create, FileAccess.Write))
                                            {
                                                fs.Write(runModel.Data, 0, runModel.Data.Length);
                                                fs.Close();
                                            }
                                            // Data is swapped for the bytes read back from disk,
                                            // which match what was just written.
                                            runModel.Data = File.ReadAllBytes(tempFile);
                                            int rows = 0;
                                            // Here the row setting is read inside the try, after
                                            // the file is written. A failed configuration lookup
                                            // is therefore logged by the catch below and leaves dt
                                            // empty, so the alert is shown.
                                            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out rows);
                                            dt = Selvivik.Data.Helper.ByteDataHelper.ReadToDataTable(runModel.Data, rows, true, false, ".csv");
                                        }
                                        catch (Exception e)
                                        {
                                            // Logged only; the empty dt then triggers the alert
                                            // below.
                                            Logger4Net.WriteException(e);
                                        }
                                    }
                                    if (dt.Rows.Count > 0)
                                    {
                                        // Shows the parsed rows under the Pre-Upgrade Data title.
                                        ShowData(dt, "Pre-Upgrade Data", false);
                                    }
                                    else
                                    {
                                        // Reached when parsing produced no rows, or when writing
                                        // or parsing failed.
                                        Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(delegate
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
                                                Owner = Application.Current.MainWindow
                                            });
                                            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                                        }
                                        );
                                    }
                                }
                                else
                                {
                                    // Reached when PreRunModel has no Data bytes.
                                    Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(delegate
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
                                            Owner = Application.Current.MainWindow
                                        });
                                        Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                                    }
                                    );
                                }
                            }
                            catch (Exception ex)
                            {
                                var exception = ex.Message;
                                // Errors in the DATA branch are logged here and not shown. Errors
                                // that reach this method's outer catch are shown in an alert.
                                Logger4Net.WriteException(ex);
                            }
                        }
                        else if (String.Equals(runModel.Format, "EXCEL2003", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // EXCEL2003 uses the shared open-or-generate steps, and a missing
                            // directory again means no action and no alert.
                            if (!string.IsNullOrEmpty(runModel.FileName) && System.IO.Directory.Exists(Path.GetDirectoryName(runModel.FileName)))
                            {
                                if (System.IO.File.Exists(runModel.FileName))
                                {
                                    Process.Start(runModel.FileName);
                                }
                                else
                                {
                                    if (runModel.Data != null && runModel.Data.Length > 0)
                                    {
                                        try
                                        {
                                            // Rebuilds the workbook as .xls from Data before
                                            // opening it.
                                            runModel.CreateExcelFile(".xls");
                                            Process.Start(runModel.FileName);
                                        }
                                        catch (Exception ex)
                                        {
                                            Logger4Net.WriteException(ex);
                                        }
                                    }
                                    else
                                    {
                                        // Shown when the .xls file is missing and Data is empty.
                                        Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(delegate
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
                                                Owner = Application.Current.MainWindow
                                            });
                                            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                                        }
                                        );
                                    }
                                }
                            }
                        }
                        else if (String.Equals(runModel.Format, "EXCEL2007", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // EXCEL2007 differs from EXCEL2003 only in the extension used when
                            // rebuilding.
                            if (!string.IsNullOrEmpty(runModel.FileName) && System.IO.Directory.Exists(Path.GetDirectoryName(runModel.FileName)))
                            {
                                if (System.IO.File.Exists(runModel.FileName))
                                {
                                    Process.Start(runModel.FileName);
                                }
                                else
                                {
                                    if (runModel.Data != null && runModel.Data.Length > 0)
                                    {
                                        try
                                        {
                                            // Rebuilds the workbook as .xlsx from Data before
                                            // opening it.
                                            runModel.CreateExcelFile(".xlsx");
                                            Process.Start(runModel.FileName);
                                        }
                                        catch (Exception ex)
                                        {
                                            Logger4Net.WriteException(ex);
                                        }
                                    }
                                    else
                                    {
                                        Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(delegate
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
                                                Owner = Application.Current.MainWindow
                                            });
                                            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                                        }
                                        );
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Any unlisted Format, including an empty string, is treated as HTML
                            // output.
                            if (!string.IsNullOrEmpty(runModel.FileName) && System.IO.Directory.Exists(Path.GetDirectoryName(runModel.FileName)))
                            {
                                if (System.IO.File.Exists(runModel.FileName))
                                {
                                    Process.Start(runModel.FileName);
                                }
                                else
                                {
                                    if (runModel.Data != null && runModel.Data.Length > 0)
                                    {
                                        try
                                        {
                                            // Produces the HTML file through CreateExcelFile,
                                            // selected by the .html extension.
                                            runModel.CreateExcelFile(".html");
                                            Process.Start(runModel.FileName);
                                        }
                                        catch (Exception ex)
                                        {
                                            Logger4Net.WriteException(ex);
                                        }
                                    }
                                    else
                                    {
                                        Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(delegate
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
                                                Owner = Application.Current.MainWindow
                                            });
                                            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                                        }
                                        );
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike the post-upgrade handler, this catch shows the exception message to the
                // user in an alert dialog.
                ApplicationDispatcher.Instance.Dispatch(delegate
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = new TextBlock
                        {
                            MaxWidth = 350,
                            TextWrapping = TextWrapping.Wrap,
                            Text = ex.Message.ToString()
                        },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    // The message is logged at Error level, and the full exception is written
                    // right after, so the log keeps both the short text and the exception details.
                    Logger4Net.Write(LogLevel.Error, ex.Message.ToString());

                    Logger4Net.WriteException(ex);
                }
                );
            }
        }

#endregion
    }

}
