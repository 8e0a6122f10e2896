/*
 * Captures the target side of a data compare into the shared DataCompare_Model. For a Tableau
 * model it fetches a PDF through DownloadTableauPDF and stores the bytes on the model. For any
 * other model type it either opens a browser panel whose load event triggers
 * CaptureScreenShotAsync, or calls CaptureScreenShotAsync directly. Culture settings are applied
 * before URLs are built and downloads made. Failures are logged, and errors other than HTTP
 * request errors also raise an alert on the UI thread.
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
    public partial class TargetReportViewModel
    {
        /// <summary>
        /// Contains no await, so the whole capture runs on the caller's thread before the returned
        /// task completes.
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
                            // Any exception from the PDF download is swallowed here, so a failed
                            // download leaves the model's data unchanged and shows no alert.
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
                            // Downloads with the current Windows credentials; the bytes become
                            // Target_Data only while the model's active page is "SOURCE_REPORT".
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
                    // Matching is on lower-cased text, so a model type containing
                    // "BIPRWebServices" also takes the browser path. A null viewer type or model
                    // type throws here, outside the inner try, and ends in the outer alert.
                    if (ss.ToLower().Contains("dezip") || SAP_URL.ToLower().Contains("biprwebservices"))
                    {
                        try
                        {
                            var csd = Application.Current.MainWindow;
                            Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                            // The handler is built on a new, detached Grid with the Edge path,
                            // kept on the report and handed to the dock panel.
                            report.Target_Source_Webview = new Selvivik.Controls.Browser.BrowserHandler(GetMsEdgePath(), new System.Windows.Controls.Grid(), "TARGET_WEBVIEW", JavaScriptLibFile.InitBookmarksFile, null, new AuthenticationHandler(AuthenticationHandler.GetEntryPage(true)).DefaultLoginHandler);
                            // The lambda is async, so Invoke returns at its first await. The panel
                            // is built and its event hooked later on the browser's dispatcher, and
                            // exceptions raised after that point do not reach the catch below.
                            report.Target_Source_Webview.m_browser.Dispatcher.Invoke(async () =>
                            {
                                string url_webview = await GetPowerBIUrl(report.BICONN_ID_TWO, report.Target_Report_Name, report.WorkSpaceID, report.Target_Report_ID);
                                Browser_Dock_Panel bd = new Browser_Dock_Panel(url_webview, report, report.Target_Source_Webview);
                                bd.owner = csd;
                                // Screenshot capture starts only when the panel raises its
                                // target-loaded event.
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


                        // Models outside the browser path are captured at once with the "PDF_550"
                        // argument.
                        CaptureScreenShotAsync("PDF_550");
                    }
                }



            }
            catch (HttpRequestException hre)
            {
                // Only request errors whose inner message contains "403" are logged; any other
                // HttpRequestException ends here with no log and no alert.
                if (hre.InnerException != null && hre.InnerException.Message.Contains("403"))
                {
                    Logger4Net.WriteException(hre);
                }
            }
            catch (Exception e)
            {
                CultureObject currentcultureobject = ConfigurationHelper.GetCultureSettings();
                // The alert runs through the application dispatcher so it is shown on the UI
                // thread, owned by the main window, with the coded message looked up for the
                // current culture.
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
        /// Builds a Tableau URL from the report's first connection for the "SOURCE_REPORT" category
        /// and stores the benchmark PDF bytes as the report's source data.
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
