/*
 * Manages the target side of a data-compare view model. It loads the target PDF bytes into a
 * viewable document and decides which saved Power BI and database connection nodes the shared
 * connection tree shows for the current test plan. It removes connections from both the store and
 * the tree, and exposes lazily built commands for the browser viewer, row-level-security bookmarks
 * and connection capture. Tree visibility works by collapsing every child under the first root of
 * each collection, then showing again only the nodes whose Id matches the plan's models. Failures
 * are logged, and removal or export failures also raise an alert built from a message code.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Command;
using Selvivik.Common.Configuration;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.CommonControls.ViewModel;
using Selvivik.Controls.Browser;
using Selvivik.Data;
using Selvivik.Entities;
using Microsoft.PowerBI.Api.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Xml.Serialization;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.Fixed.FormatProviders;
using Telerik.Windows.Documents.Fixed.FormatProviders.Pdf;
using Telerik.Windows.Documents.Fixed.Model.Editing;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Telerik.Windows.Documents.Fixed.Model;
using Path = System.IO.Path;
namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
    {
        internal void ClearDataAction()
        {
            try
            {
                // Rebuilds the document only when bytes exist and the format is PDF, compared
                // case-insensitively through ToUpper, so "pdf" also matches. A null DefaultFormat
                // throws here, and the catch below logs it.
                if (DataCompare_Model.Target_Data != null && DataCompare_Model.DefaultFormat.ToUpper() == "PDF")
                {
                    using (MemoryStream stream = new MemoryStream(DataCompare_Model.Target_Data))
                    {

                        // AllAtOnce makes the Telerik source read the whole PDF while it is being
                        // built, so the document does not depend on the MemoryStream after the
                        // using block disposes it.
                        FormatProviderSettings settings = new FormatProviderSettings(ReadingMode.AllAtOnce);



                        DataCompare_Model.Target_Temp_PDFDocument = new Telerik.Windows.Documents.Fixed.PdfDocumentSource(stream, settings);
                    }



                }
                // Promotes whatever temp document exists, including one left from an earlier call
                // when this call built nothing, so the bound Target_PDFDocument changes in a
                // single assignment.
                if (DataCompare_Model.Target_Temp_PDFDocument != null)
                {
                    DataCompare_Model.Target_PDFDocument = DataCompare_Model.Target_Temp_PDFDocument;
                }



            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Every access returns the shared TreeModelData singleton, so visibility changes made here
        /// are seen by anything else bound to that instance.
        /// </summary>
        public TreeModelData TreeData => TreeModelData.Instance;

        public async void RefreshBIConnections()
        {


            // Hides every BI connection node under the first root. ToList on the Select is what
            // forces the lambda to run for each child; without it the deferred query would set
            // nothing.
            TreeData.Collection[0].Children.ToList().Select(c => { c.ShowInTree = Visibility.Collapsed; return c; }).ToList();
        }
        public bool ShowBiCons
        {
            get
            {
                return _ShowBiCons;
            }
            set
            {
                // Raises the change notification on every set, even when the value is unchanged.
                this._ShowBiCons = value;
                OnPropertyChanged(nameof(ShowBiCons));
            }
        }
        public Visibility ShowBothConnections
        {
            get
            {
                return _ShowBothConnections;
            }
            set
            {
                this._ShowBothConnections = value;
                OnPropertyChanged(nameof(ShowBothConnections));
            }
        }

        public void Change_Connections_Tree()
        {
            // Starts from a fully hidden state in both trees, so only the nodes re-shown below end
            // up visible.
            TreeData.Collection[0].Children.ToList().Select(c => { c.ShowInTree = Visibility.Collapsed; return c; }).ToList();
            TreeData.DB_Collection[0].Children.ToList().Select(c => { c.ShowInTree = Visibility.Collapsed; return c; }).ToList();

            ShowBothConnections = Visibility.Collapsed;

            // With no test plan, both trees stay fully collapsed and the two-connection panel
            // stays hidden.
            if (Test_Plan != null)
            {
                // A BIModelTwo Id of 0 skips both compare-type branches, including
                // report-to-query, so ShowBothConnections stays collapsed in that case.
                if (Test_Plan.BIModelTwo.Id != 0)
                {
                    // Report-to-report outside the "Performance" task shows only the second BI
                    // model's node. For example, BIModel 5 and BIModelTwo 7 leave node 7 visible
                    // and node 5 hidden.
                    if (Test_Plan.Compare_Type == DataCompareTypes.ReportToReport && !Test_Plan.TaskName.Equals("Performance"))
                    {
                        // Collapses the database tree a second time, so it stays hidden in this
                        // mode.
                        TreeData.DB_Collection[0].Children.ToList().Select(c => { c.ShowInTree = Visibility.Collapsed; return c; }).ToList();

                        if (TreeData.Collection[0].Children.Where(p => p.Id.Equals(Test_Plan.BIModelTwo.Id)).Count() > 0)
                        {
                            var item = TreeData.Collection[0].Children.Where(p => p.Id.Equals(Test_Plan.BIModelTwo.Id)).Select(c => { return c; }).ToList();
                            foreach (var v in item)
                            {
                                v.ShowInTree = Visibility.Visible;
                            }
                        }


                    }

                    // Report-to-query shows both connection panes and the database node whose Id
                    // matches DBModel.Id. It does not show a BI node itself.
                    if (Test_Plan.Compare_Type == DataCompareTypes.ReportToQuery)
                    {
                       ShowBothConnections = Visibility.Visible;

                        if (TreeData.DB_Collection[0].Children.Where(p => p.Id.Equals(Test_Plan.DBModel.Id)).Count() > 0)
                        {
                            TreeData.DB_Collection[0].Children.Where(p => p.Id.Equals(Test_Plan.DBModel.Id)).Select(c => { c.ShowInTree = Visibility.Visible; return c; }).ToList();

                        }
                    }


                }


                // When both models share an Id, this is skipped, so a node shown above is not
                // hidden again. With BIModel 7 and BIModelTwo 7, node 7 stays visible.
                if (Test_Plan.BIModel.Id != 0 && Test_Plan.BIModel.Id != Test_Plan.BIModelTwo.Id)
                {
                    if (TreeData.Collection[0].Children.Where(p => p.Id.Equals(Test_Plan.BIModel.Id)).Count() > 0)
                    {
                        var item = TreeData.Collection[0].Children.Where(p => p.Id.Equals(Test_Plan.BIModel.Id)).Select(c => { return c; }).ToList();
                        foreach (var v in item)
                        {
                            v.ShowInTree = Visibility.Collapsed;
                        }
                    }
                }
            }
        }
        internal async void RefreshDBConnections()
        {

            // Hides every database connection node under the first DB root, forcing the Select
            // with ToList as in the BI version.
            TreeData.DB_Collection[0].Children.ToList().Select(c => { c.ShowInTree = Visibility.Collapsed; return c; }).ToList();

        }
        public void RemoveDBConnectionFromDatabase(DBModel model)
        {
            try
            {
                // If the store removal throws, the tree removal below does not run, so the node
                // stays listed. The same happens when DB_Collection is empty and FirstOrDefault
                // returns null.
                TreeModelData.Instance.RemoveDBConnection(model);
                TreeData.DB_Collection.FirstOrDefault().Children.Remove(model);
            }
            catch (Exception ex)
            {
                // Dispatcher.Invoke runs the alert and the logging synchronously on the
                // application's UI dispatcher, since RadWindow needs that thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV338").ToString() },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.WriteException(ex);
                });
            }
        } 

        public void RemoveConnectionFromDatabase(BIModel model)
        {
            try
            {
                // Same order as the database version: first the store, then the first BI root's
                // children, so a failing store call leaves the tree untouched.
                TreeModelData.Instance.RemoveBiConnection(model);
                TreeData.Collection.FirstOrDefault().Children.Remove(model);
            }
            catch (Exception ex)
            {
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV338").ToString() },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.WriteException(ex);
                });

            }
        }

        /// <summary>
        /// Runs on the thread pool so enumerating and killing processes does not block the caller.
        /// </summary>
        private async Task KillChromeDrivers()
        {
            try
            {
                await Task.Run(() =>
                {
                    // Iterate through all running processes
                    foreach (Process process in Process.GetProcesses())
                    {
                        // Check if the process name contains the chrome or edge driver name
                        if (process.ProcessName.ToLower().Contains("chromedriver") || process.ProcessName.ToLower().Contains("msedgedriver"))
                        {
                            // Kill the process
                            process.Kill();
                        }
                    }
                    Logger4Net.WriteDebug("All chrome drivers killed successfully.");
                });
            }
            catch (Exception ex)
            {
                // A Kill that throws ends the loop early, skips the debug message above, and is
                // only logged here.
                Logger4Net.WriteException(ex);
            }
        }
        public async void Export_Connection(BIModel menu)
        {
            try
            {
                // Round-trips the model through JSON to get a separate BIModel instance. A null
                // menu serializes to the text "null", deserializes to null, and then DisplayName
                // throws into the catch.
                string JSON = Newtonsoft.Json.JsonConvert.SerializeObject(menu);
                JSON = (JSON == null) ? "" : JSON;
                BIModel bimodel1 = Newtonsoft.Json.JsonConvert.DeserializeObject<BIModel>(JSON);
                string displayname = bimodel1.DisplayName;

            }
            catch (Exception ex)
            {
                // The failure is shown as an alert with message code 0xBIV443, then logged.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV443").ToString() },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.WriteException(ex);
                });
            }
        }

        public DelegateCommand<object> Open_PDF_Columns_Page_command
        {

            get
            {
                // Built on first access and cached, so every binding shares one command instance.
                if (_Open_PDF_Columns_Page_command == null)
                {
                    _Open_PDF_Columns_Page_command = new DelegateCommand<object>(Open_PDF_Columns_Page_Action);

                }

                return _Open_PDF_Columns_Page_command;
            }
        }
        /// <summary>
        /// Opens the report's page in the step's embedded browser, as the source step does: the
        /// viewer starts visible, closable and pausable, with its side panel collapsed. (The Power BI
        /// column picker over another edition's PDF table reader does not run here.)
        /// </summary>
        private void Open_PDF_Columns_Page_Action(object obj)
        {
            try
            {
                DataCompare_Model.Target_Viewer_isCloseCommand = true;
                DataCompare_Model.Target_Viewer_isPauseCommand = true;
                DataCompare_Model.Target_Viewer_isVisible = true;
                DataCompare_Model.Target_Viewer_isPanelVisible = Visibility.Collapsed;
                // The viewer flags are set before this call so the browser sees them when it
                // opens. The command parameter is passed through unchanged.
                ShowBrowserAction(obj);
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
        }

        public DelegateCommand<string> Open_RLS_Settings_command
        {
            get
            {
                if (_Open_RLS_Settings_command == null)
                {
                    _Open_RLS_Settings_command = new DelegateCommand<string>(Open_RLS_Settings_Action);
                }
                return _Open_RLS_Settings_command;
            }
        }

        public RLS_PowerBI_Model Target_Selected_SecurityModel
        {
            get
            {
                // The getter never returns null. Setting null makes the next read create a fresh,
                // empty model without raising another notification.
                if (_Target_Selected_SecurityModel == null)
                {
                    _Target_Selected_SecurityModel = new RLS_PowerBI_Model();
                }
                return _Target_Selected_SecurityModel;
            }
            set
            {
                _Target_Selected_SecurityModel = value;
                OnPropertyChanged(() => Target_Selected_SecurityModel);
            }
        }

        public UserandRoles Target_UserandRoles
        {
            get
            {
                // Lazily creates an empty UserandRoles on first read, following the same rule as
                // the security model above.
                if (_Target_UserandRoles == null)
                {
                    _Target_UserandRoles = new UserandRoles();
                }
                return _Target_UserandRoles;
            }
            set
            {
                _Target_UserandRoles = value;
                OnPropertyChanged(() => Target_UserandRoles);
            }
        }

        public bool Target_Apply_RLS
        {
            get
            {
                return _Target_Apply_RLS;
            }
            set
            {
                _Target_Apply_RLS = value;
                OnPropertyChanged(() => Target_Apply_RLS);
            }
        }

        private async void Open_RLS_Settings_Action(string obj)
        {
            // Ignores the string parameter and loads bookmarks for the second connection id,
            // BICONN_ID_TWO, on a thread-pool thread.
            await Task.Run(() => { Bookmarks_Powerbi(DataCompare_Model.BICONN_ID_TWO); });
        }


        public RLS_PowerBI_ModelCollection SecurityPowerbiCollection
        {
            get
            {
                // Lazily creates an empty collection, so bindings never see null.
                if (_SecurityPowerbiCollection == null)
                {
                    _SecurityPowerbiCollection = new RLS_PowerBI_ModelCollection();
                }
                return _SecurityPowerbiCollection;
            }
            set
            {
                _SecurityPowerbiCollection = value;
                OnPropertyChanged(() => SecurityPowerbiCollection);
            }
        }
        public DelegateCommand<object> GetBookmarksCommand
        {

            get
            {
                // Built once on first access, then reused.
                if (_GetBookmarksCommand == null)
                {
                    _GetBookmarksCommand = new DelegateCommand<object>(GetBookmarksAction);

                }

                return _GetBookmarksCommand;
            }

        }

        public DelegateCommand<object> CaptureConnectionCommand
        {

            get
            {
                // Built once on first access, then reused, like the other commands.
                if (_CaptureConnectionCommand == null)
                {
                    _CaptureConnectionCommand = new DelegateCommand<object>(CaptureConnectionAction);

                }

                return _CaptureConnectionCommand;
            }

        }
    }
}
