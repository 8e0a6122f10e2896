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
        /// <summary>
        /// Rebuilds the target PDF only when captured bytes exist and the default format is PDF, in
        /// any letter case. Whatever temp document is then set becomes the shown one, so with no
        /// new bytes the last temp document is shown again.
        /// </summary>
        internal void ClearDataAction()
        {
            try
            {
                if (DataCompare_Model.Target_Data != null && DataCompare_Model.DefaultFormat.ToUpper() == "PDF")
                {
                    using (MemoryStream stream = new MemoryStream(DataCompare_Model.Target_Data))
                    {

                        // AllAtOnce reads the whole PDF while the MemoryStream is still open. The
                        // stream is disposed when the using block ends, so the document must not
                        // need to read from it later.
                        FormatProviderSettings settings = new FormatProviderSettings(ReadingMode.AllAtOnce);



                        DataCompare_Model.Target_Temp_PDFDocument = new Telerik.Windows.Documents.Fixed.PdfDocumentSource(stream, settings);
                    }



                }
                // When no temp document was ever built, the shown document is left unchanged.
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

        public TreeModelData TreeData => TreeModelData.Instance;

        public async void RefreshBIConnections()
        {


            // The trailing ToList forces the Select to run. Without it the lambda never executes
            // and no item is collapsed. This throws if Collection holds no first element.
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

        /// <summary>
        /// Hides every BI and DB connection, then makes visible only those the current plan uses.
        /// BIVsBI outside the Performance task shows BIModelTwo. DBVsBI shows the plan's DB model
        /// and both connection panels. Nothing is shown while BIModelTwo.Id is 0. Collection[0] and
        /// DB_Collection[0] must exist, or this throws.
        /// </summary>
        public void Change_Connections_Tree()
        {
            TreeData.Collection[0].Children.ToList().Select(c => { c.ShowInTree = Visibility.Collapsed; return c; }).ToList();
            TreeData.DB_Collection[0].Children.ToList().Select(c => { c.ShowInTree = Visibility.Collapsed; return c; }).ToList();

            ShowBothConnections = Visibility.Collapsed;

            if (Test_Plan != null)
            {
                if (Test_Plan.BIModelTwo.Id != 0)
                {
                    if (Test_Plan.Compare_Type == DataCompareTypes.ReportToReport && !Test_Plan.TaskName.Equals("Performance"))
                    {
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

                    if (Test_Plan.Compare_Type == DataCompareTypes.ReportToQuery)
                    {
                       ShowBothConnections = Visibility.Visible;

                        if (TreeData.DB_Collection[0].Children.Where(p => p.Id.Equals(Test_Plan.DBModel.Id)).Count() > 0)
                        {
                            TreeData.DB_Collection[0].Children.Where(p => p.Id.Equals(Test_Plan.DBModel.Id)).Select(c => { c.ShowInTree = Visibility.Visible; return c; }).ToList();

                        }
                    }


                }


                // The plan's first BI model stays hidden. When its Id equals BIModelTwo.Id this
                // block is skipped, so the Visible set above stands.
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

            TreeData.DB_Collection[0].Children.ToList().Select(c => { c.ShowInTree = Visibility.Collapsed; return c; }).ToList();

        }
        /// <summary>
        /// Removes the connection from the store first and only then from the tree. If the store
        /// removal throws, the tree keeps the item and alert 0xBIV338 is shown.
        /// </summary>
        public void RemoveDBConnectionFromDatabase(DBModel model)
        {
            try
            {
                TreeModelData.Instance.RemoveDBConnection(model);
                // If DB_Collection is empty, FirstOrDefault gives null and the resulting exception
                // is handled by the same alert path.
                TreeData.DB_Collection.FirstOrDefault().Children.Remove(model);
            }
            catch (Exception ex)
            {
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

        /// <summary>
        /// Same order as the DB variant: the store is updated first, then the tree, and any failure
        /// shows 0xBIV338.
        /// </summary>
        public void RemoveConnectionFromDatabase(BIModel model)
        {
            try
            {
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
        /// Ends every process on the machine whose name contains chromedriver or msedgedriver,
        /// compared in lower case, not only processes started here. The loop runs on a pool thread.
        /// If one Kill throws, the remaining processes are skipped and the exception is only
        /// logged.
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
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Round-trips the connection through JSON and reads only its display name. If
        /// deserialising gives null, reading DisplayName throws and alert 0xBIV443 is shown.
        /// </summary>
        public async void Export_Connection(BIModel menu)
        {
            try
            {
                string JSON = Newtonsoft.Json.JsonConvert.SerializeObject(menu);
                JSON = (JSON == null) ? "" : JSON;
                BIModel bimodel1 = Newtonsoft.Json.JsonConvert.DeserializeObject<BIModel>(JSON);
                string displayname = bimodel1.DisplayName;

            }
            catch (Exception ex)
            {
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
                if (_Open_PDF_Columns_Page_command == null)
                {
                    _Open_PDF_Columns_Page_command = new DelegateCommand<object>(Open_PDF_Columns_Page_Action);

                }

                return _Open_PDF_Columns_Page_command;
            }
        }
        /// <summary>
        /// Opens the column picker for the Power BI side of the comparison. BICONN_ID_ONE is used
        /// when its "bitype" attribute is "powerbi", otherwise BICONN_ID_TWO. A missing "bitype"
        /// key throws and is only logged.
        /// </summary>
        private async void Open_PDF_Columns_Page_Action(object obj)
        {
            PDFTableData report = new PDFTableData();
            try
            {
                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                var MS_CHROME_PATH = ConfigurationHelper.GetSelenium("HEADLESS_CHROME", "");
                // The suffix is a random double formatted as "#.##", for example 0.4567 becomes
                // ".46". It has few distinct values, so names can repeat between runs.
                string PBIModel_FileName = "PBI_File" + "_" + new Random().NextDouble().ToString("#.##");
                BIModel BICONN = (DataCompare_Model.BICONN_ID_ONE.CustomAttributes["bitype"].ToString() == "powerbi") ? DataCompare_Model.BICONN_ID_ONE : DataCompare_Model.BICONN_ID_TWO;
                BIModel biconn = BICONN;
                string URL = string.Empty;
                string workspace_name = string.Empty;
                string Site_Name = string.Empty;
                string SAP_REPORT_PATH = string.Empty;
                // Report and dataset differ only in passing the source view name. Any other model
                // type is treated as SAP: only the CUID is taken and URL stays empty.
                if (DataCompare_Model.Source_ModelType.ToLower() == "report")
                {

                    URL = GetPowerBIUrl(BICONN, PBIModel_FileName, DataCompare_Model.Source_Report_Name, out workspace_name, out Site_Name, Page_Name: DataCompare_Model.Source_Page_Name, Bookmark_State: DataCompare_Model.Source_Apply_Bookmarks);
                }
                else if (DataCompare_Model.Source_ModelType.ToLower() == "dataset")
                {

                    URL = GetPowerBIUrl(BICONN, PBIModel_FileName, DataCompare_Model.Source_Report_Name, out workspace_name, out Site_Name, DataCompare_Model.Source_View_Name, Page_Name: DataCompare_Model.Source_Page_Name, Bookmark_State: DataCompare_Model.Source_Apply_Bookmarks);
                }
                else
                {
                    SAP_REPORT_PATH = DataCompare_Model.Source_SAP_REPORT_CUID;
                }
                // These viewer flags are set before the page opens, so the viewer starts visible,
                // closable and pausable, with its side panel collapsed.
                DataCompare_Model.Target_Viewer_isCloseCommand = true;
                DataCompare_Model.Target_Viewer_isPauseCommand = true;
                DataCompare_Model.Target_Viewer_isVisible = true;
                DataCompare_Model.Target_Viewer_isPanelVisible = Visibility.Collapsed;
                // Power BI targets are opened by report name, others by the viewer path.
                var R = report.Open_PDF_Columns_Page(biconn, URL, (DataCompare_Model.Target_isPower) ? DataCompare_Model.Target_Report_Name : DataCompare_Model.Target_Viewer_Path, workspace_name, Site_Name, DataCompare_Model.DefaultFormat, DataCompare_Model.Target_Wait_Duration, true);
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

        /// <summary>
        /// Created on first read so bindings never see null.
        /// </summary>
        public RLS_PowerBI_Model Target_Selected_SecurityModel
        {
            get
            {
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

        /// <summary>
        /// Loads users and bookmarks for the target connection (BICONN_ID_TWO) off the UI thread.
        /// </summary>
        private async void Open_RLS_Settings_Action(string obj)
        {
            await Task.Run(() => { Bookmarks_Powerbi(DataCompare_Model.BICONN_ID_TWO); });
        }


        public RLS_PowerBI_ModelCollection SecurityPowerbiCollection
        {
            get
            {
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
                if (_CaptureConnectionCommand == null)
                {
                    _CaptureConnectionCommand = new DelegateCommand<object>(CaptureConnectionAction);

                }

                return _CaptureConnectionCommand;
            }

        }
        /// <summary>
        /// Captures the target output. Tableau connections are fetched through a Tableau URL. Other
        /// connections go either through an embedded web view or a direct screenshot.
        /// </summary>
        private async Task Capture_Tableau(BIModel bimodel, string category)
        {
            try
            {
                string biurl = "";
                DataCompareModel report = null;

                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();

                string extension = "PDF";
                report = DataCompare_Model;

                if (bimodel.Type == "Tableau")
                {

                    biurl = DataCompareLib.Instance.GetTableauUrl(bimodel, report, "TARGET_REPORT", report.DefaultFormat);
                    if (extension.ToUpper() == "PDF")
                    {
                        try
                        {
                            DownloadTableauPDF(report);
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        using (WebClient client = new WebClient { UseDefaultCredentials = true })
                        {
                            ConfigurationHelper.SetCultureSettings();
                            byte[] data = client.DownloadData(biurl);

                            if (DataCompare_Model.ActivePage.ToUpper() == "SOURCE_REPORT")
                            {
                                DataCompare_Model.Target_Data = data;
                            }
                        }
                    }

                }
                else
                {
                    Logger4Net.WriteDebug($"Trying to Target Capture from powerbi {biurl}...");
                    var ss = report.Target_Viewer_Type;
                    var SAP_URL = report.Target_ModelType;
                    // Viewer types containing "dezip", or model types containing
                    // "biprwebservices", need an embedded browser. Every other case takes the
                    // screenshot directly with "PDF_550".
                    if (ss.ToLower().Contains("dezip") || SAP_URL.ToLower().Contains("biprwebservices"))
                    {
                        try
                        {
                            var csd = Application.Current.MainWindow;
                            Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                            report.Target_Source_Webview = new Selvivik.Controls.Browser.BrowserHandler(GetMsEdgePath(), new System.Windows.Controls.Grid(), "TARGET_WEBVIEW", JavaScriptLibFile.InitBookmarksFile, null, new AuthenticationHandler(AuthenticationHandler.GetEntryPage(true)).DefaultLoginHandler);
                            // The URL and dock panel are built on the browser's own dispatcher.
                            // The screenshot runs only when the panel raises
                            // OnBiDocsBrowserLoadedTarget.
                            report.Target_Source_Webview.m_browser.Dispatcher.Invoke(async () =>
                            {
                                string url_webview = await GetPowerBIUrl(report.BICONN_ID_TWO, report.Target_Report_Name, report.WorkSpaceID, report.Target_Report_ID);
                                Browser_Dock_Panel bd = new Browser_Dock_Panel(url_webview, report, report.Target_Source_Webview);
                                bd.owner = csd;
                                bd.OnBiDocsBrowserLoadedTarget += CaptureScreenShotAsync;
                            });
                        }
                        catch( Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                        }

                    }
                    else
                    {


                        CaptureScreenShotAsync("PDF_550");
                    }
                }



            }
            catch (HttpRequestException hre)
            {
                // An HTTP failure is logged only when its inner message contains "403". Every
                // other HTTP failure is dropped without an alert.
                if (hre.InnerException != null && hre.InnerException.Message.Contains("403"))
                {
                    Logger4Net.WriteException(hre);
                }
            }
            catch (Exception e)
            {
                // Any other failure shows 0xBIC5188 in the current culture's language and is
                // logged.
                CultureObject currentcultureobject = ConfigurationHelper.GetCultureSettings();
                Application.Current.Dispatcher.Invoke(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessageWithCode("0xBIC5188", currentcultureobject.CultureName).ToString() },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                });
                Logger4Net.WriteException(e);
            }
        }
        /// <summary>
        /// Always uses the first connection and the SOURCE_REPORT category, so the captured bytes
        /// are written to Source_Data.
        /// </summary>
        private void DownloadTableauPDF(DataCompareModel report)
        {
            Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();

            BIModel bimodel = report.BICONN_ID_ONE;
            string target_cat = "SOURCE_REPORT";
            string biurl = DataCompareLib.Instance.GetTableauUrl(bimodel, report, target_cat, report.DefaultFormat);
            var data = CreateBenchmark_Tableau_PDF(report, target_cat, bimodel, biurl);

            if (target_cat.ToUpper() == "SOURCE_REPORT")
            {
                report.Source_Data = data;
            }
            else if (target_cat.ToUpper() == "TARGET_REPORT")
            {
                report.Target_Data = data;
            }
        }
    }
}
