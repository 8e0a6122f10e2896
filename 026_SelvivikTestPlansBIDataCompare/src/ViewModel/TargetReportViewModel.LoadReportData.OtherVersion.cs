/*
 * Loads one side of a data-compare test case, source or target, from its BI server and passes the
 * resulting bytes to EvaluateData. Load_Report_Data picks the connection, parameters, path, CUID
 * and model type for the side named by report_type. It builds a URL for the server kind and then
 * fetches by that kind: OBIEE and MicroStrategy over HTTP with cookies; BI Publisher, Business
 * Objects and Cognos through their service contexts; Power BI through PDF export or a
 * browser-driven test case; and Tableau through tabcmd, a scripted browser or an HTML download.
 * Parameters, filters, marks and messages found on the way are written back onto report and
 * DataCompare_Model. Errors are logged or shown through the UI dispatcher and never reach the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.TreeView;
using System.Windows.Controls.Primitives;
using System.Collections.ObjectModel;
using Telerik.Windows.Data;
using System.Collections;
using Selvivik.Entities;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Data;
using Selvivik.Common;
using System.Net;
using System.IO;
using System.Data;
using System.Threading;
using Selvivik.Controls;
using Selvivik.CommonControls;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.DataCompare;
using System.Web;
using System.Runtime.Remoting.Messaging;
using Selvivik.Common.Logging;
using BusinessObjects.DSWS.Session;
using Selvivik.Common.Events;
using Microsoft.PowerBI.Api.Models;
using BrowserProperties = Selvivik.Entities.BrowserProperties;
using System.Threading.Tasks;
using Microsoft.Practices.Prism;
using Microsoft.Win32;
using System.Windows.Threading;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BICONFIG = Selvivik.Entities.Configuration;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
    {
        public async Task Load_Report_Data(DataCompareModel report, string report_type, string action)
        {
            try
            {
                // The step's display row count wins when it is positive. Otherwise the configured
                // MaxRowsCount is used, and if that text is not a number TryParse leaves maxRows
                // at 0.
                int maxRows = Settings.DisplayRowsCount;

                if (maxRows <= 0)
                {
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings[BICONFIG.MaxRowsCount.ToString()].ToString(), out maxRows);
                }

                Common.Configuration.ConfigurationHelper.SetCultureSettings();

                BIModel bIModel = null;
                string defaultParameters = string.Empty;
                BIModelType modelType = BIModelType.Tableau;
                string defaultPath = string.Empty;
                string path_SAP = string.Empty;
                byte[] file = null;

                // The busy indicator and busy-cursor event are raised here. This method does not
                // clear them on any path.
                Is_BusyModel.SetBusyIndicator(true, "Loading Target Report...");
                TestPlan testPlan = Test_Plan;
                CommonEventArgs args = new CommonEventArgs() { Data = Test_Plan, IsBusy = true };
                EventsHandler.RaiseOnBusyCursorChanged(testPlan, args);

                // report_type is upper-cased and compared with the enum names. SOURCE_REPORT reads
                // the BICONN_ID_ONE and Source_* fields, and TARGET_REPORT reads BICONN_ID_TWO and
                // Target_*. Any other value leaves bIModel null.
                if (report_type.ToUpper() == ReportType.SOURCE_REPORT.ToString())
                {
                    bIModel = report.BICONN_ID_ONE;
                    defaultParameters = report.Source_Parameters;
                    defaultPath = report.Source_Path;
                    path_SAP = report.Source_SAP_REPORT_CUID;
                    modelType = report.Source_ModelType;
                }
                else if (report_type.ToUpper() == ReportType.TARGET_REPORT.ToString())
                {
                    bIModel = report.BICONN_ID_TWO;
                    defaultParameters = report.Target_Parameters;
                    defaultPath = report.Target_Path;
                    path_SAP = report.Target_SAP_REPORT_CUID;
                    modelType = report.Target_ModelType;
                }

                string url = string.Empty;
                // The URL is built by the connection's software type. OBIEE uses the
                // published-report builder only for PowerBIReportRDL models, Business Objects
                // builds from the CUID, Tableau's builder gets the whole report, and MicroStrategy
                // gets the CUID plus the parameters.
                if (bIModel.BI_Type.softwareType == BISoftware.OBIEE)
                {
                    if(report.Model_type != BIModelType.PowerBIReportRDL)
                        url = GetUrl(bIModel, defaultPath, report.DefaultFormat);
                    else
                        url = GetPublishedReportUrl(bIModel, defaultPath, report.DefaultFormat);

                }
                else if (bIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                {

                    url = GetSAPUrl(bIModel, path_SAP, report.DefaultFormat);
                }
                else if (bIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                {
                    url = DataCompareLib.Instance.GetTableauUrl(bIModel, report, report_type, report.DefaultFormat);
                }
                else if (bIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                {

                    url = GetMicroStrategyUrl(bIModel, path_SAP, defaultParameters, report.DefaultFormat);
                }
                // The builders for MicroStrategy and Tableau already receive the parameters, so
                // only the other software types get the stored parameter string appended as a
                // query fragment, e.g. "…?x=1" with "p=2" becomes "…?x=1&p=2".
                if (bIModel.BI_Type.softwareType != BISoftware.MICROSTRATEGY && bIModel.BI_Type.softwareType != BISoftware.TABLEAU && !string.IsNullOrEmpty(defaultParameters))
                {
                    url += "&" + defaultParameters;
                }

                if (bIModel.BI_Type.softwareType == BISoftware.OBIEE)
                {
                    // OBIEE data format goes through the CSV download with the connection's main
                    // cookie. Every other format downloads the file bytes with the step's timeout.
                    if (report.DefaultFormat.ToUpper().Equals(ReportFormat.DATA.ToString()))
                    {
                        file = DownloadCsvData(report, url, bIModel.Cookie, report_type);
                    }
                    else
                    {
                        file = Cookie_Container.Download11GFileBytes(url, bIModel.Cookie, Settings.TimeOut, bIModel, modelType);
                    }
                }
                else if (bIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                {
                    // With no stored parameters, the prompts XML is fetched from the server and
                    // appended as promptsAnswerXML. It is also written back onto the report side
                    // being loaded, so the next load finds it stored and skips this lookup.
                    if (string.IsNullOrEmpty(defaultParameters.Trim()))
                    {
                        string str = string.Empty;
                        defaultParameters = MicroStrategyServiceContext.Instance.GetMicroStrategyParametersXML(bIModel, false, path_SAP, ref str);
                        Logger4Net.Write(LogLevel.Info, str);

                        if (defaultParameters != null && !string.IsNullOrEmpty(defaultParameters.ToString()))
                        {
                            url += "&promptAnswerMode=1&promptsAnswerXML=" + defaultParameters;
                        }

                        if (report_type.ToUpper() == ReportType.SOURCE_REPORT.ToString())
                            report.Source_Parameters = defaultParameters;
                        else if (report_type.ToUpper() == ReportType.TARGET_REPORT.ToString())
                            report.Target_Parameters = defaultParameters;
                    }

                    // Same split as OBIEE, but MicroStrategy requests carry Additional_cookie
                    // rather than Cookie.
                    if (report.DefaultFormat.ToUpper().Equals(ReportFormat.DATA.ToString()))
                    {
                        file = DownloadCsvData(report, url, bIModel.Additional_cookie, report_type);
                    }
                    else
                    {
                        file = Cookie_Container.Download11GFileBytes(url, bIModel.Additional_cookie, Settings.TimeOut, bIModel, modelType);
                    }
                }
                else if (bIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                {

                    // BI Publisher returns the document directly from the path, format,
                    // parameters, row limit and timeout. No URL is used.
                    file = BIPublisherServiceContext.Instance.GetReportDocumentData(bIModel, defaultPath, report.DefaultFormat, defaultParameters, maxRows, Settings.TimeOut);
                }
                else if (bIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                {
                    Logger4Net.Write(LogLevel.Info, "In Benchmark");
                    // Business Objects loads only when a path is stored. An empty path leaves file
                    // null for EvaluateData.
                    if (!string.IsNullOrEmpty(defaultPath))
                    {
                        string reportid = string.Empty;
                        if (report_type.ToUpper() == ReportType.SOURCE_REPORT.ToString())
                        {
                            // The report id comes from the side's connection and CUID. If the
                            // first "--" segment of the path has a second "_" piece, that piece is
                            // appended. For example, "Doc_3--Folder" gives docPath[0] "Doc_3",
                            // then ["Doc","3"], and the id gains "_3".
                            reportid = SAPBOServiceContext.Instance.GetReportID(report.BICONN_ID_ONE, report.Source_SAP_REPORT_CUID);

                            string[] docPath = defaultPath.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries);
                            string[] array = docPath[0].Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);

                            if (array.Count() > 1)
                            {
                                reportid += "_" + array[1];
                            }
                        }
                        else if (report_type.ToUpper() == ReportType.TARGET_REPORT.ToString())
                        {
                            reportid = SAPBOServiceContext.Instance.GetReportID(report.BICONN_ID_TWO, report.Target_SAP_REPORT_CUID);

                            string[] docPath = defaultPath.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries);
                            string[] array = docPath[0].Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);

                            if (array.Count() > 1)
                            {
                                reportid += "_" + array[1];
                            }
                        }
                        // WebI and BIRST documents use the report document call, and Crystal
                        // Reports use their own call. Any other model type leaves file null.
                        if (report.Model_type == BIModelType.WebI || report.Model_type == BIModelType.BIRST)
                        {
                            Logger4Net.Write(LogLevel.Info, "In Report Benchmark");
                            file = SAPBOServiceContext.Instance.GetReportDocumentData(bIModel, reportid, report.DefaultFormat, defaultParameters, maxRows, report.Model_type, report.Is_New, Settings.TimeOut);

                        }
                        else if (report.Model_type == BIModelType.CrystalReport)
                        {
                            Logger4Net.Write(LogLevel.Info, "In Crystal Report Benchmark");
                            file = SAPBOServiceContext.Instance.GetCrystalReportData(bIModel, reportid, report.DefaultFormat, defaultParameters, maxRows, report.Is_New, Settings.TimeOut);
                        }
                    }
                }
                else if (bIModel.BI_Type.softwareType == BISoftware.COGNOS)
                {
                    if (!string.IsNullOrEmpty(defaultPath))
                    {
                        // A missing CUID is looked up from the path first. The parameter string is
                        // passed by ref, so whatever Cognos writes back replaces
                        // defaultParameters.
                        if (string.IsNullOrEmpty(path_SAP))
                        {
                            path_SAP = CognosServiceContext.Instance.GetInfoObjectCUID(bIModel, defaultPath);
                        }

                        string id = defaultParameters;
                        file = CognosServiceContext.Instance.GetReportDocumentData(bIModel, defaultPath, path_SAP, report.DefaultFormat, ref id, maxRows, Settings.TimeOut, report.Is_New);
                        defaultParameters = id;
                    }
                }
                else if (bIModel.BI_Type.softwareType == BISoftware.POWER_BI)
                {
                    // The format is compared exactly with "PDF", with no upper-casing. Any other
                    // format, including lower case, takes the browser test case path further down.
                    if (report.DefaultFormat.Equals("PDF"))
                    {
                        try
                        {
                            if (report_type.ToUpper() == ReportType.SOURCE_REPORT.ToString())
                            {
                                Guid reportId = new Guid(report.Source_Workbook_id);
                                Guid groupId = new Guid(report.Source_Project_Id);
                                // A new CancellationToken() can never be cancelled, so the export
                                // waits up to the step's timeout. The blocking Wait makes the
                                // bytes available before this branch ends, and they are stored on
                                // report.Source_Data.
                                Task<byte[]> task = PowerBIServiceContext.Instance.ExportPowerBIReport(reportId, groupId, "PDF", Settings.TimeOut, new CancellationToken(), bIModel, report.SourceBookmarkData, report.SourceBookmark_Name, true, null, false,report.Source_PageNames);
                                task.Wait();
                                report.Source_Data = task.Result;
                            }
                            else if (report_type.ToUpper() == ReportType.TARGET_REPORT.ToString())
                            {
                                Guid reportId = new Guid(report.Target_Workbook_id);
                                Guid groupId = new Guid(report.Target_Project_Id);

                                bool rls = false;
                                List<Microsoft.PowerBI.Api.Models.EffectiveIdentity> effectiveIdentities = new List<Microsoft.PowerBI.Api.Models.EffectiveIdentity>();

                                // Row-level identities are used only for BIModelApp connections
                                // whose target has a user and roles set. rls then tells the export
                                // calls to send effectiveIdentities.
                                if (bIModel.App_Type.Equals(PowerBiAppType.BIModelApp) && report.Target_UserandRoles != null)
                                {
                                    rls = true;
                                    Microsoft.PowerBI.Api.Models.EffectiveIdentity effectiveIdentity = new Microsoft.PowerBI.Api.Models.EffectiveIdentity();
                                    if (!report.Model_type.Equals(BIModelType.PowerBIReportRDL))
                                    {
                                        List<string> roleNames = new List<string>();
                                        // For non-RDL reports, roles are split on commas and
                                        // trimmed. Empties and the "Choose Role(s)..." placeholder
                                        // are dropped, e.g. "Sales, East," gives ["Sales","East"].
                                        // The identity carries the user, the target dataset id and
                                        // those roles, and is added only when the Roles text is
                                        // non-empty.
                                        if (report.Target_UserandRoles.Roles.Count() > 0)
                                        {
                                            foreach (string role in report.Target_UserandRoles.Roles.Split(','))
                                            {
                                                if (!report.Target_UserandRoles.Roles.Equals("Choose Role(s)...") && !string.IsNullOrEmpty(role.Trim()))
                                                {
                                                    roleNames.Add(role.Trim());
                                                }
                                            }
                                            effectiveIdentity = new Microsoft.PowerBI.Api.Models.EffectiveIdentity(report.Target_UserandRoles.UserName, null, new List<string> { report.Target_DatasetId }, roleNames, null, null, null);
                                            effectiveIdentities.Add(effectiveIdentity);
                                        }
                                    }
                                    else
                                    {
                                        // Paginated RDL reports get an identity with the user name
                                        // only, with no dataset or roles.
                                        effectiveIdentity = new Microsoft.PowerBI.Api.Models.EffectiveIdentity(report.Target_UserandRoles.UserName, null, null, null, null, null, null);
                                        effectiveIdentities.Add(effectiveIdentity);
                                    }
                                }

                                CancellationToken cancellationToken = new CancellationToken();
                                try
                                {
                                    // Paginated RDL reports use the paginated export, and other
                                    // reports use the standard export with bookmark and page
                                    // names. Both fill Target_Data and file with the same bytes.
                                    if (report.Model_type.Equals(BIModelType.PowerBIReportRDL))
                                    {
                                        Task<byte[]> task = PowerBIServiceContext.Instance.Export_Paginated_Report(reportId, groupId, "PDF", Settings.TimeOut, cancellationToken, bIModel, effectiveIdentities, rls);
                                        task.Wait();
                                        report.Target_Data = task.Result;
                                        file = report.Target_Data;
                                    }
                                    else
                                    {
                                        Task<byte[]> task = PowerBIServiceContext.Instance.ExportPowerBIReport(reportId, groupId, "PDF", Settings.TimeOut, cancellationToken, bIModel, report.TargetBookmarkData, report.TargetBookmark_Name, true, effectiveIdentities, rls, report.Target_PageNames);
                                        task.Wait();
                                        report.Target_Data = task.Result;
                                        file = report.Target_Data;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // An inner message containing PowerBIEntityNotFound triggers
                                    // Retry_For_Report_Id with the stored workbook, project, name,
                                    // pages and identities, and its result becomes both file and
                                    // Target_Data. A message left on report afterwards is shown on
                                    // the UI thread.
                                    if (ex.InnerException.Message.Contains("PowerBIEntityNotFound"))
                                    {
                                        file = null;
                                        report.Message = ex.InnerException.Message;
                                        file = Retry_For_Report_Id(report, report.Target_Workbook_id, report.Target_PageNames, report.Target_Project_Id, bIModel, report.Target_Name, cancellationToken, effectiveIdentities, rls, report_type, report.TargetBookmarkData, report.TargetBookmark_Name);
                                        report.Target_Data = file;

                                        if (!string.IsNullOrEmpty(report.Message))
                                        {
                                            Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                                            {
                                                UIMessageHelper.Instance.ShowMessage(report.Message);
                                            });
                                        }
                                    }
                                    else
                                    {
                                        // Other export failures clear file, store the inner
                                        // message on report and show it prefixed with "Error
                                        // loading report -".
                                        file = null;
                                        report.Message = ex.InnerException.Message;
                                        Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                                        {
                                            UIMessageHelper.Instance.ShowMessage($"Error loading report -{report.Message}");
                                        });
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors that escape the target branch, or any source export error,
                            // clear that side's stored data and show the innermost available
                            // message.
                            if (report_type.ToUpper() == ReportType.SOURCE_REPORT.ToString())
                                report.Source_Data = null;
                            else
                                report.Target_Data = null;

                            report.Message = (ex.InnerException ?? ex).Message;
                            Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                UIMessageHelper.Instance.ShowMessage($"Error loading report -{report.Message}");
                            });
                        }

                    }
                    else
                    {
                        if (report_type.ToUpper() == ReportType.SOURCE_REPORT.ToString())
                        {
                            try
                            {
                                // For non-PDF formats the source side runs the Power BI test case
                                // in the source browser control with the source dataset and roles.
                                // The filters it found are copied into DataCompare_Model, and
                                // report.Source_Data becomes the file.
                                await report.Get_Power_BI_TestCase(Test_Plan, report_type, Settings.Data_ResultSet,
                                maxRows, true, false, DataCompare_Model.Source_BrowserControl, dataset_id: DataCompare_Model.Source_DatasetId, Roles_User: DataCompare_Model.Source_UserandRoles);

                                DataCompare_Model.SourceFiltersData = report.SourceFiltersData;
                                file = report.Source_Data;
                            }
                            catch (Exception ex)
                            {
                                // A failed source load shows whatever message report already holds
                                // and logs the exception. file keeps its value, so EvaluateData
                                // still runs.
                                Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    UIMessageHelper.Instance.ShowMessage($"Error loading report -{report.Message}");
                                });
                                Logger4Net.WriteException(ex);
                            }
                        }

                        if (report_type.ToUpper() == ReportType.TARGET_REPORT.ToString())
                        {
                            try
                            {
                                // The target side does the same with the target browser control,
                                // dataset and roles, then copies the target filters and data.
                                await report.Get_Power_BI_TestCase(Test_Plan, report_type, Settings.Data_ResultSet,
                                    maxRows, true, false, DataCompare_Model.Target_BrowserControl, dataset_id: DataCompare_Model.Target_DatasetId, Roles_User: DataCompare_Model.Target_UserandRoles);

                                DataCompare_Model.TargetFiltersData = report.TargetFiltersData;
                                file = report.Target_Data;
                            }
                            catch (Exception ex)
                            {
                                // The exception text is stored first, so the user sees it unless
                                // the retry below clears or replaces report.Message.
                                report.Message = ex.Message.ToString();
                                try
                                {
                                    // The whole exception string is searched, so a
                                    // PowerBIEntityNotFound anywhere in the chain starts
                                    // Retry_For_Report_Id_Data. If that leaves report.Message
                                    // non-empty it is shown. Otherwise the browser control it set
                                    // on report is copied in and the test case is run again
                                    // synchronously.
                                    if (ex.ToString().Contains("PowerBIEntityNotFound"))
                                    {
                                        file = null;
                                        Retry_For_Report_Id_Data(report, report.Target_Workbook_id, report.Target_Project_Id, bIModel, report.Target_Name, report_type);
                                        if (!string.IsNullOrEmpty(report.Message))
                                        {
                                            Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                                            {
                                                UIMessageHelper.Instance.ShowMessage(report.Message);
                                            });
                                        }
                                        else
                                        {
                                            DataCompare_Model.Target_BrowserControl = report.Target_BrowserControl;
                                            Task retryTask = report.Get_Power_BI_TestCase(Test_Plan, report_type, Settings.Data_ResultSet,
                                                maxRows, true, false, DataCompare_Model.Target_BrowserControl, dataset_id: report.Target_DatasetId, Roles_User: report.Target_UserandRoles);
                                            retryTask.Wait();
                                            DataCompare_Model.TargetFiltersData = report.TargetFiltersData;
                                            file = report.Target_Data;
                                        }
                                    }
                                    else
                                    {
                                        // Failures other than a missing entity are shown with the
                                        // exception message and not retried.
                                        Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                                        {
                                            UIMessageHelper.Instance.ShowMessage($"Error loading report -{ex.Message}");
                                        });
                                    }
                                }
                                catch (Exception retryEx)
                                {
                                    // An error during the retry is thrown again. The outer catch
                                    // of Load_Report_Data then logs it, and EvaluateData is
                                    // skipped.
                                    throw retryEx;
                                }
                            }
                        }
                    }

                }
                else if (bIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                {
                    if (!string.IsNullOrEmpty(defaultPath))
                    {
                        Boolean isTabCmdAccessible = false;
                        // The UseTabCMD setting chooses between the tabcmd command-line export and
                        // the browser or HTTP paths. Text that is not a boolean counts as false.
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings[BICONFIG.UseTabCMD.ToString()].ToString(), out isTabCmdAccessible);
                        if (isTabCmdAccessible)
                        {

                            // The path is split on "/" keeping empty pieces, and pieces 2 and 4
                            // form the view path. For example, "a/b/wb/sheets/view" gives
                            // "wb/view?:refresh=yes". A path with fewer than three pieces gives no
                            // view path and no refresh flag.
                            string[] arr = defaultPath.Split(new string[] { "/" }, StringSplitOptions.None);
                            string site = bIModel.Bi_namespace_display;
                            // A site whose trimmed, upper-cased display name equals the DEFAULT
                            // name is sent as an empty site.
                            if (site.ToUpper().Trim() == BICONFIG.DEFAULT.ToString())
                                site = string.Empty;

                            string url_report = string.Empty;
                            for (int p = 0; p < arr.Length; p++)
                            {
                                if (p == 2)
                                {
                                    url_report = arr[p];
                                }

                                if (p == 4)
                                {
                                    url_report = url_report + "/" + arr[p];
                                }
                            }

                            if (!string.IsNullOrEmpty(url_report))
                            {
                                url_report += "?:refresh=yes";
                            }

                            // The stored parameters are URL-decoded and appended after the refresh
                            // flag. The undecoded value is written back to defaultParameters after
                            // the export.
                            string extension = defaultParameters;
                            if (!string.IsNullOrEmpty(extension))
                            {
                                url_report = url_report + "&" + HttpUtility.UrlDecode(extension);
                            }

                            string fileextension = ".csv";
                            // PDF format saves as .pdf and DATA as .csv. Any other format is
                            // changed on the report to PDF and saved as .pdf.
                            if (report.DefaultFormat.ToUpper().Trim().ToUpper() == ReportFormat.PDF.ToString())
                                fileextension = ".pdf";
                            else if (report.DefaultFormat.ToUpper().Trim().ToUpper() == ReportFormat.DATA.ToString())
                                fileextension = ".csv";
                            else
                            {
                                report.DefaultFormat = ReportFormat.PDF.ToString();
                                fileextension = ".pdf";
                            }

                            string savePath = string.Empty;
                            string directoryPath = System.IO.Path.Combine(Common.Configuration.ConfigurationHelper.AppDirectory, TestPlanType.DataCompare.ToString());
                            if (!System.IO.Directory.Exists(directoryPath))
                            {
                                System.IO.Directory.CreateDirectory(directoryPath);
                            }

                            // Each export goes to a new GUID-named file in the DataCompare folder
                            // under the app directory, so runs never overwrite each other's
                            // output.
                            Guid guid = Guid.NewGuid();
                            string path = guid.ToString() + fileextension;
                            savePath = System.IO.Path.Combine(directoryPath, path);

                            Uri ur = new Uri(bIModel.Url);

                            // Connections that use Selenium with custom credentials log in against
                            // Additional_url instead of Url.
                            if (bIModel.IsSeleniumConnection && bIModel.UseCustomCredentials)
                            {
                                ur = new Uri(bIModel.Additional_url);
                            }
                            else
                            {
                                ur = new Uri(bIModel.Url);
                            }



                            string serverUrl = ur.Scheme + Uri.SchemeDelimiter + ur.Host + ":" + ur.Port;

                            // Every value is passed through EscapeCmdArgument because the commands
                            // are run through cmd. The logged copies below replace the password
                            // with "<password>".
                            string tabLoginCmd = "tabcmd login -s " + EscapeCmdArgument(serverUrl) + " -u " + EscapeCmdArgument(bIModel.UserName) + " -p " + EscapeCmdArgument(bIModel.Password);
                            Logger4Net.Write(LogLevel.Info, "tabcmd login -s " + serverUrl + " -u " + bIModel.UserName + " -p <password> ");
                            string tabCmd = string.Empty;
                            tabCmd = "tabcmd export -t " + EscapeCmdArgument(site)
                                + " " + EscapeCmdArgument(url_report) + " --csv  -f " + EscapeCmdArgument(savePath) + " --password " + EscapeCmdArgument(bIModel.Password) + " --timeout " + Settings.TimeOut;

                            Logger4Net.Write(LogLevel.Info, "tabcmd export -t \"" + site
                                + "\" \"" + url_report + "\" --csv  -f \"" + savePath + "\" --password \"<password>\" --timeout " + Settings.TimeOut);

                            string logFile = System.IO.Path.Combine(Common.Configuration.ConfigurationHelper.ExecutingDirectory, "Log.log");
                            Logger4Net.Write(LogLevel.Info, "TabCMD Log :");

                            // Login and export run in one cmd /C line from the repository's tabcmd
                            // path, with both outputs appended to Log.log in the executing
                            // directory. The saved file is then read back as the report bytes.
                            TableauServiceContext.Instance.ExecuteCommand("cmd", "/C " + tabLoginCmd + " >> \"" + logFile + "\" & " + tabCmd + " >> \"" + logFile + "\" &  exit ", TreeModelData.Instance.SelectedRepository.TabCmdPath, true);
                            Logger4Net.Write(LogLevel.Info, "TabCMD Log :");

                            file = File.ReadAllBytes(savePath);
                            defaultParameters = extension;
                        }
                        else
                        {
                            // Outside tabcmd, the model type and refresh flag come from the source
                            // side unless the target is being loaded.
                            BIModelType currentModelType = report.Source_ModelType;
                            string refresh = report.RefreshSourceReportData ? "yes" : "no";
                            if (report_type.ToUpper() == ReportType.TARGET_REPORT.ToString())
                            {
                                currentModelType = report.Target_ModelType;
                                refresh = report.RefreshTargetReportData ? "yes" : "no";
                            }

                            string[] arr = defaultPath.Split(new char[] { '/' });
                            string path = arr.Last();


                            // Tableau models are driven through a browser or viz session. Other
                            // model types fall to the HTML download at the end.
                            if (currentModelType == BIModelType.Tableau)
                            {
                                // The clone lets this load set the content URL without changing
                                // the stored connection. The query carries the side's parameters,
                                // the URL-encoded sheet name, maxRows and the refresh flag.
                                BIModel bIModelClone = (BIModel)report.BICONN_ID_ONE.Clone();

                                string uriQuery = string.Format("{0}&sheetName={1}&maxrows={2}&:refresh={3}", report.Source_Parameters, HttpUtility.UrlEncode(path), maxRows, refresh);
                                if (report_type.ToUpper() == ReportType.TARGET_REPORT.ToString())
                                {
                                    bIModelClone = (BIModel)report.BICONN_ID_TWO.Clone();
                                    uriQuery = string.Format("{0}&sheetName={1}&maxrows={2}&:refresh={3}", report.Target_Parameters, HttpUtility.UrlEncode(path), maxRows, refresh);
                                }

                                //Strip off the "/sheets" or ".../sheets/<sheet-name>" part from the Tableau Url to pass the Content Url
                                bIModelClone.tableau_content_url = defaultPath.Substring(0, defaultPath.LastIndexOf('/'));
                                // IndexOf plus 8 skips "/sheets/". When three segments follow it,
                                // the last is dropped as well. For example, "p/sheets/a/b/c/Sheet"
                                // gives content URL "p/sheets/a/b/c", tempUri "a/b/c", and so
                                // "p/sheets/a/b".
                                int index = bIModelClone.tableau_content_url.IndexOf("/sheets/") + 8; //".../sheets/<sheet-name>"
                                string tempUri = bIModelClone.tableau_content_url.Substring(index, bIModelClone.tableau_content_url.Length - index);
                                if (tempUri.Split('/').Length == 3)
                                {
                                    bIModelClone.tableau_content_url = bIModelClone.tableau_content_url.Substring(0, bIModelClone.tableau_content_url.LastIndexOf('/')); //".../sheets"
                                }

                                TableauDataService _tableauService = new TableauDataService();
                                // The Selenium steps for this side and action are built once and
                                // passed to whichever browser runner is chosen below.
                                var steps = GetSeleniumStepsForRun(bIModelClone, report_type, action, uriQuery);

                                object data = null;
                                // The connection's browser choice selects the runner: headless
                                // CefSharp, Edge with the target post-message callback, or the WPF
                                // CefSharp browser. Any other choice reads the sheet from the viz
                                // directly.
                                if (bIModelClone.SelectedBrowser == Common.Browser.CefSharp)
                                {
                                    string name = report_type.ToUpper() == ReportType.TARGET_REPORT.ToString() ? report.Target_Name : report.Source_Name;
                                    data = _tableauService.ExecuteUsing_Cefsharp_HeadlessBrowser(bIModelClone, steps, string.Format("{0}_{1}_{2}", Test_Plan.Id, report.TestCaseId, name), null);
                                }
                                else if (bIModelClone.SelectedBrowser == Common.Browser.EdgeBrowser)
                                {
                                    string name = report_type.ToUpper() == ReportType.TARGET_REPORT.ToString() ? report.Target_Name : report.Source_Name;
                                    report.Target_PostCallBack = new Common.DelegateFactory.PostMessageDelegate(report.Target_PostMessage);
                                    // The run name is "<plan id>_<test case id>_<report name>"
                                    // followed by a new GUID. The GUID is joined to the format
                                    // string before Format runs, so it is appended as is.
                                    data = _tableauService.ExecuteUsing_EdgeBrowser(bIModelClone, steps, string.Empty, string.Format("{0}_{1}_{2}" + Guid.NewGuid().ToString(), Test_Plan.Id, report.TestCaseId, name), false, report.Target_BrowserControl, report.Target_PostCallBack);
                                }
                                else if (bIModelClone.SelectedBrowser == Common.Browser.cefextendedwpf)
                                {
                                    string name = report_type.ToUpper() == ReportType.TARGET_REPORT.ToString() ? report.Target_Name : report.Source_Name;
                                    report.Target_PostCallBack = new Common.DelegateFactory.PostMessageDelegate(report.Target_PostMessage);
                                    Guid guid = Guid.NewGuid();
                                    BrowserProperties browserProperties = new BrowserProperties(guid.ToString(), bIModelClone.SelectedBrowser, 30, bIModelClone.Mapping);
                                    data = _tableauService.ExecuteUsing_Cefsharp_WPFBrowser(bIModelClone, browserProperties, steps, string.Empty, false, report.Target_PostCallBack);
                                }
                                else
                                {
                                    data = _tableauService.GetSheetDataFromViz(bIModelClone, uriQuery, steps, true, null);
                                }

                                if (data != null)
                                {
                                    var vizData = data as Dictionary<string, object>;
                                    vizData.ContainsKey("Error");

                                    Dictionary<string, object> responseData = new Dictionary<string, object>();
                                    if (vizData.ContainsKey("responseData"))
                                    {
                                        // The branch is chosen from the browser of the side being
                                        // loaded. Edge returns responseData as JSON text; other
                                        // browsers return a key/value collection.
                                        if (bIModelClone.SelectedBrowser == Common.Browser.EdgeBrowser)
                                        {
                                            try
                                            {
                                                // If the Edge text does not parse as JSON, it is
                                                // read as a key/value collection. If that also
                                                // fails, responseData stays empty and none of the
                                                // lookups below match.
                                                responseData = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(vizData["responseData"].ToString());
                                            }
                                            catch
                                            {
                                                try
                                                {
                                                    ICollection<KeyValuePair<string, object>> collection = vizData["responseData"] as ICollection<KeyValuePair<string, object>>;
                                                    responseData = collection.ToDictionary(e => e.Key, e => e.Value);
                                                }
                                                catch { }
                                            }

                                        }
                                        else
                                        {
                                            ICollection<KeyValuePair<string, object>> collection = vizData["responseData"] as ICollection<KeyValuePair<string, object>>;
                                            responseData = collection.ToDictionary(e => e.Key, e => e.Value);
                                        }
                                    }

                                    string result_type = DataCompare_Model.Data_ResultSet.ToString().ToLower();
                                    byte[] marksData = null;
                                    byte[] filtersData = null;
                                    List<TableauParameter> parametersValue = new List<TableauParameter>();

                                    // The data key is the URL-decoded sheet name, then the
                                    // lower-cased result set name of DataCompare_Model, then
                                    // "_Data". The value is serialized back to JSON text, and an
                                    // empty array "[]" becomes an empty string, so file holds zero
                                    // bytes.
                                    if (responseData.ContainsKey(string.Format("{0}_{1}_Data", HttpUtility.UrlDecode(path), result_type)))
                                    {
                                        var dat = responseData[string.Format("{0}_{1}_Data", HttpUtility.UrlDecode(path), result_type)];
                                        if (dat != null)
                                        {
                                            try
                                            {
                                                string dataString = Newtonsoft.Json.JsonConvert.SerializeObject(dat);
                                                if (dataString.Trim() == "[]")
                                                    dataString = string.Empty;

                                                file = Encoding.UTF8.GetBytes(dataString);
                                            }
                                            catch (Exception ex)
                                            {
                                                Logger4Net.WriteException(ex);
                                            }
                                        }
                                    }

                                    if (responseData.ContainsKey("Workbook_Parameters"))
                                    {
                                        // Edge returns the parameters as JSON that is parsed and
                                        // written out again as text before deserializing into the
                                        // TableauParameter list.
                                        dynamic dat = responseData["Workbook_Parameters"];
                                        if (dat != null && !string.IsNullOrEmpty(dat.ToString()))
                                        {
                                            if (bIModelClone.SelectedBrowser == Common.Browser.EdgeBrowser)
                                            {
                                                dat = JToken.Parse(dat.ToString());
                                                dat = dat.ToString();
                                            }

                                            parametersValue = Newtonsoft.Json.JsonConvert.DeserializeObject<List<TableauParameter>>(dat);
                                        }
                                    }

                                    if (responseData.ContainsKey("Marks"))
                                    {
                                        dynamic dat = responseData["Marks"];
                                        if (dat != null && !string.IsNullOrEmpty(dat.ToString()))
                                        {
                                            if (bIModelClone.SelectedBrowser == Common.Browser.EdgeBrowser)
                                            {
                                                dat = JToken.Parse(dat.ToString());
                                                dat = dat.ToString();
                                            }
                                            // The marks JSON is kept as UTF-8 bytes, normalized
                                            // the same way for Edge.
                                            marksData = Encoding.UTF8.GetBytes(dat);
                                        }
                                    }

                                    if (responseData.ContainsKey(string.Format("{0}_Filters", HttpUtility.UrlDecode(path))))
                                    {
                                        dynamic dat = responseData[string.Format("{0}_Filters", HttpUtility.UrlDecode(path))];
                                        if (dat != null && !string.IsNullOrEmpty(dat.ToString()))
                                        {
                                            List<TableauFilter> filters = new List<TableauFilter>();
                                            List<TableauFilter> receivedFilters = Newtonsoft.Json.JsonConvert.DeserializeObject<List<TableauFilter>>(dat.ToString(), new Selvivik.CommonControls.Converter.FilterValueConverter());
                                            // Filters are deduplicated by name, keeping the first
                                            // of each name, before being stored as UTF-8 JSON.
                                            foreach (var filter in receivedFilters)
                                            {
                                                var filteredFilter = filters.Where(tempfilter => tempfilter.Name == filter.Name);
                                                if (filteredFilter.Count() == 0)
                                                    filters.Add(filter);
                                            }

                                            string test = JsonConvert.SerializeObject(filters);
                                            filtersData = Encoding.UTF8.GetBytes(test);
                                        }
                                    }

                                    if (report_type.ToUpper() == ReportType.SOURCE_REPORT.ToString())
                                    {
                                        // Marks, parameters and filters read from the viz fill a
                                        // side only where DataCompare_Model holds nothing yet, so
                                        // previously stored selections are kept.
                                        if (DataCompare_Model.SourceMarksData == null || (DataCompare_Model.SourceMarksData != null && DataCompare_Model.SourceMarksData.Length == 0))
                                        {
                                            DataCompare_Model.SourceMarksData = marksData;
                                        }
                                        if (DataCompare_Model.SourceParametersCollection == null || (DataCompare_Model.SourceParametersCollection != null && DataCompare_Model.SourceParametersCollection.Count == 0))
                                        {
                                            DataCompare_Model.SourceParametersCollection = parametersValue;
                                        }
                                        if (DataCompare_Model.SourceFiltersData == null || (DataCompare_Model.SourceFiltersData != null && DataCompare_Model.SourceFiltersData.Length == 0))
                                        {
                                            DataCompare_Model.SourceFiltersData = filtersData;
                                        }
                                    }
                                    else if (report_type.ToUpper() == ReportType.TARGET_REPORT.ToString())
                                    {
                                        if (DataCompare_Model.TargetMarksData == null || (DataCompare_Model.TargetMarksData != null && DataCompare_Model.TargetMarksData.Length == 0))
                                        {
                                            DataCompare_Model.TargetMarksData = marksData;
                                        }
                                        if (DataCompare_Model.TargetParametersCollection == null || (DataCompare_Model.TargetParametersCollection != null && DataCompare_Model.TargetParametersCollection.Count == 0))
                                        {
                                            DataCompare_Model.TargetParametersCollection = parametersValue;
                                        }
                                        if (DataCompare_Model.TargetFiltersData == null || (DataCompare_Model.TargetFiltersData != null && DataCompare_Model.TargetFiltersData.Length == 0))
                                        {
                                            DataCompare_Model.TargetFiltersData = filtersData;
                                        }
                                    }

                                    // "Results" is read from vizData, not responseData. Each entry
                                    // names a filter, mark or parameter of the stored data and
                                    // reports its outcome.
                                    if (vizData.ContainsKey("Results"))
                                    {
                                        dynamic dat = vizData["Results"];
                                        if (dat != null)
                                        {
                                            byte[] filtersAndParameters = null;
                                            byte[] marks = null;
                                            List<TableauParameter> parameters = new List<TableauParameter>();

                                            if (report_type.ToUpper() == ReportType.SOURCE_REPORT.ToString())
                                            {
                                                filtersAndParameters = DataCompare_Model.SourceFiltersData;
                                                marks = DataCompare_Model.SourceMarksData;
                                                parameters = DataCompare_Model.SourceParametersCollection;
                                            }
                                            else if (report_type.ToUpper() == ReportType.TARGET_REPORT.ToString())
                                            {
                                                filtersAndParameters = DataCompare_Model.TargetFiltersData;
                                                marks = DataCompare_Model.TargetMarksData;
                                                parameters = DataCompare_Model.TargetParametersCollection;
                                            }

                                            ObservableCollection<TableauFilter> filters = new ObservableCollection<TableauFilter>();
                                            ObservableCollection<TableauMark> mars = new ObservableCollection<TableauMark>();

                                            // The stored filters and marks are deserialized from
                                            // their bytes so that each result can be matched to
                                            // them by name. A decode error is only logged and
                                            // leaves that collection empty.
                                            List<TableauResultObject> data_result = JsonConvert.DeserializeObject<List<TableauResultObject>>(dat);

                                            if (filtersAndParameters != null && filtersAndParameters.Length > 0)
                                            {
                                                try
                                                {
                                                    string filterString = Encoding.UTF8.GetString(filtersAndParameters);
                                                    filters = JsonConvert.DeserializeObject<ObservableCollection<TableauFilter>>(filterString, new Selvivik.CommonControls.Converter.FilterValueConverter());
                                                }
                                                catch (Exception ex)
                                                {
                                                    Logger4Net.WriteException(ex);
                                                }

                                            }

                                            if (marks != null && marks.Length > 0)
                                            {
                                                try
                                                {
                                                    string marksString = Encoding.UTF8.GetString(marks);
                                                    mars = JsonConvert.DeserializeObject<ObservableCollection<TableauMark>>(marksString, new Selvivik.CommonControls.Converter.MarkValueConverter());
                                                }
                                                catch (Exception ex)
                                                {
                                                    Logger4Net.WriteException(ex);
                                                }

                                            }

                                            if (data_result != null && data_result.Count > 0)
                                            {
                                                foreach (var item in data_result)
                                                {
                                                    // For filter and parameter results, the Result text
                                                    // is parsed case-insensitively into RunStatus, and
                                                    // it is set with the message on the item of the same
                                                    // name.
                                                    if (item.Type == "Filter")
                                                    {
                                                        var filter = filters.Where(ele => ele.Name == item.Name).FirstOrDefault();
                                                        RunStatus status = RunStatus.InProgress;
                                                        Enum.TryParse<RunStatus>(item.Result, true, out status);
                                                        filter.Status = status;
                                                        filter.StatusMessage = item.Message;
                                                    }
                                                    else if (item.Type == "Mark")
                                                    {
                                                        var mark = mars.Where(ele => ele.Name == item.Name).FirstOrDefault();
                                                    }
                                                    else if (item.Type == "Parameter")
                                                    {
                                                        var parameter = parameters.Where(ele => ele.Name == item.Name).FirstOrDefault();
                                                        RunStatus status = RunStatus.InProgress;
                                                        Enum.TryParse<RunStatus>(item.Result, true, out status);
                                                        parameter.Status = status;
                                                        parameter.StatusMessage = item.Message;
                                                    }
                                                }
                                            }


                                            // The updated filters and marks are serialized back to
                                            // UTF-8 JSON and, with the parameters, replace that
                                            // side's stored data in DataCompare_Model.
                                            if (report_type.ToUpper() == ReportType.SOURCE_REPORT.ToString())
                                            {
                                                DataCompare_Model.SourceFiltersData = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(filters));
                                                DataCompare_Model.SourceMarksData = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(mars));
                                                DataCompare_Model.SourceParametersCollection = parameters;
                                            }
                                            else if (report_type.ToUpper() == ReportType.TARGET_REPORT.ToString())
                                            {
                                                DataCompare_Model.TargetFiltersData = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(filters));
                                                DataCompare_Model.TargetMarksData = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(mars));
                                                DataCompare_Model.TargetParametersCollection = parameters;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // When the browser returns nothing, only a warning is logged
                                    // and file keeps its value for EvaluateData.
                                    Logger4Net.Write(LogLevel.Warn, "Report Data returned null from browser");
                                }
                            }
                            else
                            {
                                byte[] filtersAndParameters = null;
                                List<TableauParameter> parameters = new List<TableauParameter>();
                                if (report_type.ToUpper() == ReportType.SOURCE_REPORT.ToString())
                                {
                                    filtersAndParameters = DataCompare_Model.SourceFiltersData;
                                    parameters = DataCompare_Model.SourceParametersCollection;
                                }
                                else if (report_type.ToUpper() == ReportType.TARGET_REPORT.ToString())
                                {
                                    filtersAndParameters = DataCompare_Model.TargetFiltersData;
                                    parameters = DataCompare_Model.TargetParametersCollection;
                                }

                                //Add Filters to the url if selected
                                if (filtersAndParameters != null && filtersAndParameters.Length > 0)
                                {
                                    string filterString = Encoding.UTF8.GetString(filtersAndParameters);
                                    var filtersList = JsonConvert.DeserializeObject<List<TableauFilter>>(filterString, new Selvivik.CommonControls.Converter.FilterValueConverter());
                                    var selectedFilters = filtersList.Where(f => f.Selected).ToList();

                                    if (selectedFilters.Count > 0)
                                    {
                                        StringBuilder stringBuilder = new StringBuilder(url);

                                        foreach (var tableauFilter in selectedFilters)
                                        {
                                            var value = tableauFilter.GetValues();
                                            if (!string.IsNullOrEmpty(value))
                                            {
                                                stringBuilder.Append(string.Format("&{0}={1}", tableauFilter.Name, value));
                                            }
                                        }

                                        url = stringBuilder.ToString();
                                    }
                                }

                                if (parameters != null)
                                {
                                    StringBuilder parametersStringBuilder = new StringBuilder(url);
                                    // Selected parameters with a current value are appended the
                                    // same way, after the filters.
                                    foreach (var param in parameters.Where(p => p.Selected).ToList())
                                    {
                                        if (param.CurrentValue != null && !string.IsNullOrEmpty(param.CurrentValue.value))
                                        {
                                            parametersStringBuilder.Append(string.Format("&{0}={1}", param.Name, param.CurrentValue.value));

                                        }
                                    }

                                    url = parametersStringBuilder.ToString();
                                }

                                string appendedstring = string.Empty;
                                if (report_type.ToUpper() == ReportType.SOURCE_REPORT.ToString())
                                {
                                    // The HTML report is fetched with the side's own connection,
                                    // the step's timeout and the loaded connection's
                                    // Additional_cookie.
                                    file = TableauServiceContext.Instance.GetHTMLReportDocumentData(report.BICONN_ID_ONE, url, Settings.TimeOut, bIModel.Additional_cookie, ref appendedstring, false);
                                }
                                else if (report_type.ToUpper() == ReportType.TARGET_REPORT.ToString())
                                {
                                    file = TableauServiceContext.Instance.GetHTMLReportDocumentData(report.BICONN_ID_TWO, url, Settings.TimeOut, bIModel.Additional_cookie, ref appendedstring, false);

                                }
                            }
                        }
                    }
                }
                // Runs after every software branch, and file is null where no branch produced
                // bytes. It is skipped only when an exception reaches the catch below.
                EvaluateData(report, report_type, file);
            }
            catch (Exception ex)
            {
                // Every failure that reaches this catch is only logged, so the caller's await
                // completes normally.
                Logger4Net.WriteException(ex);
            }
        }
    }
}
