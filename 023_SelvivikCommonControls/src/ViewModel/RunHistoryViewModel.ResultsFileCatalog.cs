/*
 * Opens the post-upgrade result of a run, shows a run's stored error text, and compares the
 * pre-run and post-run catalog XML of an environment run, all for the run-history view model.
 * ViewResultsFilePro picks a path from the BI software, model type and format. It either opens an
 * existing file with the shell, rebuilds a missing file from the run's Data bytes, or loads CSV
 * bytes into a DataTable for ShowData. CatalogViewDifferencesAction first writes both catalog XML
 * files, then checks that both exist with the same extension, then hands them to WinMerge or to an
 * in-window DiffViewer depending on the UseWinMerge setting. Failures are logged through
 * Logger4Net, and most user alerts go through ApplicationDispatcher with the 0xBIV265 text from
 * the shared error-code collection.
 */
using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.Common.Logging;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Selvivik.Common.Command;
using Selvivik.Common.Behaviors;
using DiffPlex.Wpf.Controls;
using System.Windows;
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.Common;
using Selvivik.Entities;
using Selvivik.Common.Helper;
using System.Xml;
using Telerik.Windows.Controls.GridView;
using Selvivik.Common.Configuration;
using Selvivik.Data.Helper;

namespace Selvivik.CommonControls.ViewModel
{
    public partial class RunHistoryViewModel : SelvivikViewModelBase, IViewModel
    {
        #region ViewPreResultsXMLCommand


        /// <summary>
        /// Opens or shows the post-run result of an UpgradeRunModel. A null param does nothing. Any
        /// exception thrown outside the inner try blocks reaches the outer catch, which alerts with
        /// the exception message and logs it.
        /// </summary>
        private void ViewResultsFilePro(object param)
        {
            try
            {
                if (param != null)
                {
                    // The as cast yields null for a param that is not an UpgradeRunModel, so the
                    // next line then throws and the outer catch reports it.
                    var Parentrunmodel = param as UpgradeRunModel;
                    // Tableau PIC models whose SelectedFormat is DATA are handled as image files
                    // from PostRunModel. SelectedFormat is upper-cased first, so "data" or "Data"
                    // also match. Every other combination falls to the format checks in the else
                    // branch.
                    if (Parentrunmodel.Model.ConnectionTwoModel.BI_Type.softwareType == Selvivik.Entities.BISoftware.TABLEAU && Parentrunmodel.Model.ModelType == Selvivik.Entities.BIModelType.PIC && Parentrunmodel.Model.SelectedFormat.ToUpper() == "DATA")
                    {
                        RunModel item = Parentrunmodel.PostRunModel;
                        // A blank FileName is filled from CreateFileName so the directory check
                        // below has a path to test. The file itself is not written at this point.
                        if (String.IsNullOrEmpty(item.FileName))
                        {
                            item.FileName = Parentrunmodel.CreateFileName("Postew");
                        }
                        // If FileName is still empty or its folder does not exist, nothing is
                        // opened and no alert appears. Only IsExpanded is changed.
                        if (!string.IsNullOrEmpty(item.FileName) && Directory.Exists(Path.GetDirectoryName(item.FileName)))
                        {
                            // An existing file always wins: the stored bytes are written only when
                            // no file is found at FileName.
                            if (File.Exists(item.FileName))
                                Process.Start(item.FileName);
                            else if (item.Data != null && item.Data.Length > 0)
                            {
                                try
                                {
                                    // The same FileName is started right after, so CreateImageFile
                                    // with ".png" has to leave the file at item.FileName. A
                                    // failure in either call is logged without any alert.
                                    item.CreateImageFile(".png");
                                    Process.Start(item.FileName);
                                }
                                catch (Exception ex)
                                {
                                    Logger4Net.WriteException(ex);
                                }
                            }
                            else
                            {
                                // With no file and no bytes there is nothing to show, so the
                                // 0xBIV265 alert is raised and the same text is logged at Error
                                // level.
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    RadWindow.Alert(new DialogParameters()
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
                                    Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                                });
                            }
                        }
                        // Set whether or not a file was opened, but only on this Tableau PIC DATA
                        // path.
                        Parentrunmodel.IsExpanded = true;
                    }
                    else
                    {
                        // Format is upper-cased and then compared with InvariantCultureIgnoreCase,
                        // so case never matters. A null Format throws here and ends in the outer
                        // catch.
                        RunModel item = Parentrunmodel.PostRunModel;
                        if (item.Format.ToUpper().Equals("PDF", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Unlike the Tableau path, no file name is generated here. An empty
                            // FileName or a missing folder skips the PDF without any message.
                            if (!string.IsNullOrEmpty(item.FileName) && Directory.Exists(Path.GetDirectoryName(item.FileName)))
                            {
                                if (File.Exists(item.FileName))
                                    Process.Start(item.FileName);
                                else if (item.Data != null && item.Data.Length > 0)
                                {
                                    try
                                    {
                                        // CreatePdfFile builds the PDF from the stored bytes using
                                        // the run's ConnectionTwoModel. The file is opened only if
                                        // this call does not throw.
                                        item.CreatePdfFile(item.ConnectionTwoModel);
                                        Process.Start(item.FileName);
                                    }
                                    catch (Exception ex)
                                    {
                                        // Logged only, so the user sees nothing if writing or
                                        // starting the PDF fails.
                                        Logger4Net.WriteException(ex);
                                    }
                                }
                                else
                                {
                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        RadWindow.Alert(new DialogParameters()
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
                                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                                    });
                                }
                            }
                        }
                        else if (item.Format.ToUpper().Equals("DATA", StringComparison.InvariantCultureIgnoreCase))
                        {
                            try
                            {
                                // DATA runs are shown in a grid instead of an external program, so
                                // FileName plays no part in this branch.
                                if (item.Data != null && item.Data.Length > 0)
                                {
                                    // Starts empty so that a failed write or parse leaves zero
                                    // rows, which leads to the alert below rather than an
                                    // exception.
                                    DataTable dtdata = new DataTable();
                                    // The CSV copy goes to a Report folder under the application
                                    // directory, which is created on first use.
                                    string destinationFilePath = Path.Combine(ConfigurationHelper.AppDirectory, "Report");
                                    // A new GUID name gives each view its own file, so the
                                    // existence check below normally passes.
                                    var tempFilePath = Path.Combine(destinationFilePath, Guid.NewGuid().ToString() + ".csv");

                                    if (!File.Exists(tempFilePath))
                                    {
                                        if (!Directory.Exists(destinationFilePath))
                                        {
                                            // A failure here is outside the inner try, so it is
                                            // caught by the DATA branch's catch and logged without
                                            // an alert.
                                            Directory.CreateDirectory(destinationFilePath);
                                        }
                                        try
                                        {
                                            // FileMode.Create truncates any file already at that
                                            // path before the bytes are written.
                                            using (var fs = new FileStream(tempFilePath, FileMode.Create, FileAccess.Write))
                                            {
                                                fs.Write(item.Data, 0, item.Data.Length);
                                                fs.Close();
                                            }
                                            // Data is replaced by the bytes just written, so the
                                            // parser reads exactly what is on disk.
                                            item.Data = File.ReadAllBytes(tempFilePath);
                                            int maxRowsCount = 0;
                                            // MaxRowsCount from configuration is passed to the
                                            // reader as the row limit. If the value does not
                                            // parse, maxRowsCount stays 0 and that 0 is passed on.
                                            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out maxRowsCount);
                                            dtdata = ByteDataHelper.ReadToDataTable(item.Data, maxRowsCount, true, false, ".csv");
                                        }
                                        catch (Exception ex)
                                        {
                                            // A write or parse failure is logged and leaves dtdata
                                            // empty. The empty table then produces the 0xBIV265
                                            // alert below.
                                            Logger4Net.WriteException(ex);
                                        }
                                    }
                                    // Zero rows, whatever the cause, gives the same alert as a run
                                    // with no bytes.
                                    if (dtdata.Rows.Count > 0)
                                    {
                                        // The parsed table is shown under the title "Post-Upgrade
                                        // Data".
                                        ShowData(dtdata, "Post-Upgrade Data", false);
                                    }
                                    else
                                    {
                                        ApplicationDispatcher.Instance.Dispatch(() =>
                                        {
                                            RadWindow.Alert(new DialogParameters()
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
                                            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                                        });
                                    }
                                }
                                else
                                {
                                    // The run has no bytes for DATA, so the same 0xBIV265 alert is
                                    // raised and logged.
                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        RadWindow.Alert(new DialogParameters()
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
                                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                                    });
                                }
                            }
                            catch (Exception ex)
                            {
                                // Catches anything else in the DATA branch, such as a failure to
                                // create the folder, and only logs it.
                                Logger4Net.WriteException(ex);
                            }
                        }
                        else if (item.Format.ToUpper().Equals("EXCEL2003", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // EXCEL2003 follows the same open-or-rebuild steps, and when the file
                            // is missing it is rebuilt through CreateExcelFile with ".xls".
                            if (!string.IsNullOrEmpty(item.FileName) && Directory.Exists(Path.GetDirectoryName(item.FileName)))
                            {
                                if (File.Exists(item.FileName))
                                    Process.Start(item.FileName);
                                else if (item.Data != null && item.Data.Length > 0)
                                {
                                    try
                                    {
                                        item.CreateExcelFile(".xls");
                                        Process.Start(item.FileName);
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger4Net.WriteException(ex);
                                    }
                                }
                                else
                                {
                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        RadWindow.Alert(new DialogParameters()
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
                                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                                    });
                                }
                            }
                        }
                        else if (item.Format.ToUpper().Equals("EXCEL2007", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // EXCEL2007 takes the same steps and also passes ".xls" to
                            // CreateExcelFile.
                            if (!string.IsNullOrEmpty(item.FileName) && Directory.Exists(Path.GetDirectoryName(item.FileName)))
                            {
                                if (File.Exists(item.FileName))
                                    Process.Start(item.FileName);
                                else if (item.Data != null && item.Data.Length > 0)
                                {
                                    try
                                    {
                                        item.CreateExcelFile(".xls");
                                        Process.Start(item.FileName);
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger4Net.WriteException(ex);
                                    }
                                }
                                else
                                {
                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        RadWindow.Alert(new DialogParameters()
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
                                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                                    });
                                }
                            }
                        }
                        else
                        {
                            // Any other format value goes through the same open-or-rebuild steps,
                            // and a missing file is rebuilt through CreateExcelFile with ".html".
                            if (!string.IsNullOrEmpty(item.FileName) && Directory.Exists(Path.GetDirectoryName(item.FileName)))
                            {
                                if (File.Exists(item.FileName))
                                    Process.Start(item.FileName);
                                else if (item.Data != null && item.Data.Length > 0)
                                {
                                    try
                                    {
                                        item.CreateExcelFile(".html");
                                        Process.Start(item.FileName);
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger4Net.WriteException(ex);
                                    }
                                }
                                else
                                {
                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        RadWindow.Alert(new DialogParameters()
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
                                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                                    });
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Shows the raw exception message to the user, then logs it at Fatal level
                // together with the full exception.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters()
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
                    Logger4Net.Write(LogLevel.Fatal, ex.Message.ToString());
                    Logger4Net.WriteException(ex);
                });
            }
        }

        /// <summary>
        /// Backing field for the lazily created command.
        /// </summary>
        private DelegateCommand<object> _ViewUpgErrorMessageRunCommand;
        public DelegateCommand<object> ViewUpgErrorMessageRunCommand
        {
            get
            {
                // Built on first read and then cached, so every binding gets the same command
                // instance.
                if (_ViewUpgErrorMessageRunCommand == null)
                {
                    _ViewUpgErrorMessageRunCommand = new DelegateCommand<object>(ViewUpgErrorMessageRunAction);
                }
                return _ViewUpgErrorMessageRunCommand;
            }
        }

        /// <summary>
        /// Shows a run's Error text in the XML viewer. The busy indicator is turned on before any
        /// work and cleared in finally, so both the early return and any exception turn it off
        /// again.
        /// </summary>
        private void ViewUpgErrorMessageRunAction(object item)
        {
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            try
            {
                string message = string.Empty;
                // An item that is not a RunModel, including null, leaves message empty and leads
                // to the alert.
                if (item is RunModel)
                {
                    RunModel run = (RunModel)item;
                    message = run.Error;
                }
                if (string.IsNullOrEmpty(message))
                {
                    // This alert is shown directly, not through ApplicationDispatcher as in the
                    // other handlers of this class.
                    RadWindow.Alert(new DialogParameters()
                    {
                        Header = "Alert",
                        Content = "No message found for selected item.",
                        Owner = Application.Current.MainWindow
                    });
                    return;
                }

                // ViewXml receives the raw error text with "Message" as its title.
                ViewXml(true, message, "Message");
            }
            catch (Exception ex)
            {
                // Errors are only logged, and the finally block still clears the busy indicator.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }
        #endregion

        #region CatalogViewDifferencesCommand

        /// <summary>
        /// Compares the pre-run and post-run catalog XML of an EnvRunModel. Three checks run in a
        /// fixed order, and the first one that fails shows an alert and returns: pre file missing,
        /// post file missing, extensions differ. Exceptions, including an InvalidCastException from
        /// a param of another type, are logged without an alert.
        /// </summary>
        private void CatalogViewDifferencesAction(object param)
        {
            try
            {
                if (param == null)
                    return;

                var envRunModel = (EnvRunModel)param;
                // Both catalog files are written before their paths are checked. This order means
                // the existence checks below test the files CreateXmlFile has just produced.
                envRunModel.CreateXmlFile(envRunModel.PreRunModel);
                envRunModel.CreateXmlFile(envRunModel.PostRunModel);

                // If the pre-run file is missing, the method alerts and stops, so the post-run
                // file is not checked.
                if (!File.Exists(envRunModel.PreRunModel.CatalogFilePath))
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = new TextBlock
                            {
                                MaxWidth = 350,
                                TextWrapping = TextWrapping.Wrap,
                                Text = ("Catalog One Result data missing").ToString()
                            },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                    });
                    return;
                }

                // Reached only when the pre-run file exists.
                if (!File.Exists(envRunModel.PostRunModel.CatalogFilePath))
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = new TextBlock
                            {
                                MaxWidth = 350,
                                TextWrapping = TextWrapping.Wrap,
                                Text = ("Catalog Two Result data missing").ToString()
                            },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                    });
                    return;
                }

                // Path.GetExtension returns the extension with its leading dot, or an empty string
                // when the path has none.
                var extOne = Path.GetExtension(envRunModel.PreRunModel.CatalogFilePath);
                var extTwo = Path.GetExtension(envRunModel.PostRunModel.CatalogFilePath);

                // String inequality here is ordinal and case-sensitive, so ".xml" against ".XML"
                // counts as a mismatch and stops the comparison.
                if (extOne != extTwo)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = new TextBlock
                            {
                                MaxWidth = 350,
                                TextWrapping = TextWrapping.Wrap,
                                Text = ("Catalog pre & post run data mismatching.").ToString()
                            },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                    });
                    return;
                }

                    bool isWinMerge = false;
                    // UseWinMerge must parse as a boolean, either "true" or "false" in any case.
                    // Any other value leaves isWinMerge false, so the built-in viewer is used.
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseWinMerge"].ToString(), out isWinMerge);
                    if (isWinMerge)
                    {
                        // WinMergeU.exe is looked up in a WinMerge folder under the executing
                        // directory.
                        var filePath = Path.Combine(ConfigurationHelper.ExecutingDirectory, "WinMerge", "WinMergeU.exe");

                        RadTreeView resultTreeView1 = new RadTreeView();
                        resultTreeView1.Items.Clear();
                        XmlDocument xd1 = new XmlDocument();
                        // Each catalog file is loaded as XML and turned into a RadTreeView through
                        // ViewerNode and BuildTreeView. Malformed XML throws from LoadXml and ends
                        // in the catch below.
                        xd1.LoadXml(File.ReadAllText(envRunModel.PreRunModel.CatalogFilePath));
                        ViewerNode currentNode1 = new ViewerNode(xd1.DocumentElement, null);
                        BuildTreeView(resultTreeView1, currentNode1, null);

                        RadTreeView resultTreeView2 = new RadTreeView();
                        resultTreeView2.Items.Clear();
                        XmlDocument xd2 = new XmlDocument();
                        xd2.LoadXml(File.ReadAllText(envRunModel.PostRunModel.CatalogFilePath));
                        ViewerNode currentNode2 = new ViewerNode(xd2.DocumentElement, null);
                        BuildTreeView(resultTreeView2, currentNode2, null);
                        // CompareTwoTrees runs on the two built trees before the external tool is
                        // started.
                        CompareTwoTrees(resultTreeView1, resultTreeView2);

                        // If the executable is absent, the method ends here with no viewer and no
                        // alert.
                        if (File.Exists(filePath))
                        {
                            // Each path is wrapped in quotes, so any quote characters inside the
                            // paths are removed first. For example, pre.xml and post.xml give the
                            // argument /maximize "pre.xml" "post.xml".
                            var argument = String.Format("/maximize \"{0}\" \"{1}\"", envRunModel.PreRunModel.CatalogFilePath.Replace("\"", string.Empty), envRunModel.PostRunModel.CatalogFilePath.Replace("\"", string.Empty));
                            // With UseShellExecute set to true, the tool is started through the
                            // shell and the method returns without waiting for it.
                            System.Diagnostics.Process.Start(new ProcessStartInfo(filePath, argument) { UseShellExecute = true });
                        }
                    }
                    else
                    {
                        RadWindow radWindow = new RadWindow();
                        DiffViewer diffView = new DiffViewer();

                        // The built-in diff uses the in-memory CatalogXML_data bytes rather than
                        // the files checked above. The bytes are decoded with Encoding.Default,
                        // and the decoded strings are stored back on both run models.
                        envRunModel.PreRunModel.CatalogXML_dataString =  Encoding.Default.GetString(envRunModel.PreRunModel.CatalogXML_data);
                        envRunModel.PostRunModel.CatalogXML_dataString = Encoding.Default.GetString(envRunModel.PostRunModel.CatalogXML_data);


                        // OldText is the pre-run side and NewText is the post-run side of the
                        // DiffViewer.
                        diffView.OldText = envRunModel.PreRunModel.CatalogXML_dataString;
                        diffView.NewText = envRunModel.PostRunModel.CatalogXML_dataString;
                        diffView.Background = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#f3f3f4"));
                        radWindow.Content = diffView;
                        // The window is 1000 by 650, owned by the main window and centred on it.
                        // ShowDialog blocks until the user closes it.
                        radWindow.Height = 650;
                        radWindow.Width = 1000;
                        radWindow.ResizeMode = ResizeMode.CanResizeWithGrip;
                        radWindow.Header = "XML Differences";
                        radWindow.Owner = Application.Current.MainWindow;
                        radWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        radWindow.ShowDialog();
                    }
            }
            catch (Exception ex)
            {
                // Writes the full exception and then its message at Fatal level. No alert is shown
                // from this handler.
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Fatal, ex.Message);
            }
        }

        /// <summary>
        /// Returns the item followed by all of its descendants, each parent before its children. A
        /// null item gives an empty collection. For example, A with children B (which has child C)
        /// and D yields A, B, C, D.
        /// </summary>
        private ObservableCollection<RadTreeViewItem> FlattenTree(RadTreeViewItem item)
        {
            ObservableCollection<RadTreeViewItem> items = new ObservableCollection<RadTreeViewItem>();
            ObservableCollection<RadTreeViewItem> tempItems = new ObservableCollection<RadTreeViewItem>();
            if (item == null)
                return items;

            items.Add(item);
            foreach (RadTreeViewItem temp in item.Items)
            {
                // Recurses into each child in order and appends that child's flattened list. The
                // recursion is as deep as the tree.
                tempItems = FlattenTree(temp);
                if (tempItems.Count > 0)
                {
                    foreach (RadTreeViewItem itemObj in tempItems)
                    {
                        items.Add(itemObj);
                    }
                }
            }
            return items;
        }
        #endregion CatalogViewDifferencesCommand
    }
}
