/*
 * Fetches the report output for one side of a source-versus-target comparison and returns it
 * either as a parsed table or as raw bytes. The report_type argument picks which connection, path,
 * parameters, model type and stored bytes of the DataCompareModel are used. A URL is built per BI
 * software type, and the stored bytes are reused unless configuration forces a rerun or nothing is
 * stored. Otherwise a software-specific service downloads the output; for Tableau sheets, marks,
 * parameters and filters are also written back onto the model. For the DATA format the bytes are
 * normalised into quoted CSV, capped at the row limit and parsed into a DataTable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Web;
using Selvivik.ArchitectedInterfaces;
using Selvivik.CommonControls.Converter;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Controls.EdgeBrowser.Views;
using Selvivik.Data;
using Selvivik.Data.Helper;
using Selvivik.Entities;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using static Selvivik.Common.DelegateFactory;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Lib;
using System.Threading.Tasks;
using Microsoft.PowerBI.Api.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class RunTestCaseViewModel : SchedulerViewModelBase, IViewModel
    {
        
        /// <summary>
        /// Returns a one-element list holding a DataTable when DefaultFormat is DATA, or the raw
        /// byte array (which may be null) for any other format. For DATA with no bytes it returns
        /// null rather than a list, so callers must handle both shapes.
        /// </summary>
        public async Task<List<object>> GetReportData(DataCompareModel report, string report_type)
        {
            List<object> reportDataList = new List<object>();
            DataTable reportTable = new DataTable();
            // A positive per-report row count wins; zero or a negative value falls back to the
            // MaxRowsCount setting. If that setting does not parse, TryParse leaves the cap at 0.
            int report_Rows_Count = report.Settings.ReportRowsCount;
            if (report_Rows_Count <= 0)
            {
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out report_Rows_Count);
            }

            // These defaults stay in place unless one of the two recognised report_type values
            // below overwrites them.
            BIModel Report_Connection = null;
            BIModelType modelType = BIModelType.Report;
            string parameters = string.Empty;
            string reportPath = string.Empty;
            string reportCuid = string.Empty;
            byte[] reportData = null;

            // The side is chosen by comparing the upper-cased report_type, so "source_report" and
            // "SOURCE_REPORT" both select the source fields.
            if (report_type.ToUpper() == "SOURCE_REPORT")
            {
                Report_Connection = report.BICONN_ID_ONE;
                parameters = report.Source_Parameters;
                reportPath = report.Source_Path;
                reportCuid = report.Source_SAP_REPORT_CUID;
                // The table name set here only matters if parsing fails later and this empty table
                // is returned; the name is set again before returning.
                reportTable.TableName = "SOURCE_REPORT";
                modelType = report.Source_ModelType;
                // Bytes already stored on the model for this side; they are reused below unless a
                // rerun is configured.
                reportData = report.Source_Data;
            }
            else if (report_type.ToUpper() == "TARGET_REPORT")
            {
                Report_Connection = report.BICONN_ID_TWO;
                parameters = report.Target_Parameters;
                reportPath = report.Target_Path;
                reportCuid = report.Target_SAP_REPORT_CUID;
                reportTable.TableName = "TARGET_REPORT";
                modelType = report.Target_ModelType;
                reportData = report.Target_Data;
            }

            string reportURL = string.Empty;
            // Only OBIEE, BUSINESS_OBJECTS, TABLEAU and MICROSTRATEGY get a URL here;
            // BI_PUBLISHER, COGNOS and POWER_BI leave reportURL empty and fetch their data through
            // service calls instead.
            if (Report_Connection.BI_Type.softwareType == BISoftware.OBIEE)
            {
                // OBIEE published reports need a different URL builder from analyses and other
                // model types.
                if (modelType != BIModelType.PublishedReport)
                {
                    reportURL = DataCompareLib.Instance.GetUrl(Report_Connection, reportPath, report.DefaultFormat);
                }
                else
                {
                    reportURL = DataCompareLib.Instance.GetPublishedReportUrl(Report_Connection, reportPath, report.DefaultFormat);
                }
            }
            else if (Report_Connection.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
            {
                reportURL = DataCompareLib.Instance.GetSAPUrl(Report_Connection, reportCuid, report.DefaultFormat);
            }
            else if (Report_Connection.BI_Type.softwareType == BISoftware.TABLEAU)
            {
                // The Tableau builder receives the whole model and the side name, so it reads the
                // side-specific fields itself.
                reportURL = DataCompareLib.Instance.GetTableauUrl(Report_Connection, report, report_type, report.DefaultFormat);
            }
            else if (Report_Connection.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
            {
                // MicroStrategy gets its parameters and the PDF export type passed straight into
                // its URL builder.
                reportURL = DataCompareLib.Instance.GetMicroStrategyUrl(Report_Connection, reportCuid, parameters, report.DefaultFormat, Settings.MicroExportPDF_Type.ID);
            }

            // Parameters are appended for every software type except MICROSTRATEGY and TABLEAU,
            // which already took them into account above. For example a URL ending "?a=1" with
            // parameters "p=2" becomes "?a=1&p=2".
            if (Report_Connection.BI_Type.softwareType != BISoftware.MICROSTRATEGY && Report_Connection.BI_Type.softwareType != BISoftware.TABLEAU && !string.IsNullOrEmpty(parameters))
            {
                reportURL = reportURL + "&" + parameters;
            }

            bool reRunReports = false;
            // If the setting's text is not a valid boolean, TryParse leaves reRunReports false and
            // stored bytes are reused.
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["ReRunReportsForDCTPTest"].ToString(), out reRunReports);

            // A download happens when a rerun is forced or when no bytes, or an empty array, are
            // stored. When neither applies, the stored bytes go straight to the formatting step at
            // the end.
            if (reRunReports || reportData == null || reportData.Length == 0)
            {
                if (Report_Connection.BI_Type.softwareType == BISoftware.OBIEE)
                {
                    // OBIEE uses the connection's main Cookie for both CSV downloads and file
                    // downloads.
                    if (report.DefaultFormat.ToUpper().Equals("DATA"))
                    {
                        reportData = report.DownloadCsvData(report, reportURL, Report_Connection.Cookie, report_type);
                    }
                    else
                    {
                        reportData = Cookie_Container.Download11GFileBytes(reportURL, Report_Connection.Cookie, Settings.TimeOut, Report_Connection, modelType);
                    }
                }
                else if (Report_Connection.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                {
                    // MicroStrategy follows the same DATA-versus-file split as OBIEE, but
                    // authenticates with Additional_cookie instead of Cookie.
                    if (report.DefaultFormat.ToUpper().Equals("DATA"))
                    {
                        reportData = report.DownloadCsvData(report, reportURL, Report_Connection.Additional_cookie, report_type);
                    }
                    else
                    {
                        reportData = Cookie_Container.Download11GFileBytes(reportURL, Report_Connection.Additional_cookie, Settings.TimeOut, Report_Connection, modelType);
                    }
                }
                else if (Report_Connection.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                {
                    // BI Publisher is given the resolved row cap, which may have come from
                    // MaxRowsCount, whereas the BusinessObjects and Cognos calls below receive
                    // report.Settings.ReportRowsCount unchanged.
                    reportData = BIPublisherServiceContext.Instance.GetReportDocumentData(Report_Connection, reportPath, report.DefaultFormat, parameters, report_Rows_Count, report.Settings.TimeOut);
                }
                else if (Report_Connection.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                {
                    Logger4Net.Write(LogLevel.Info, "In Benchmark");
                    // Without a path nothing is downloaded and reportData keeps whatever was
                    // stored on the model.
                    if (!string.IsNullOrEmpty(reportPath))
                    {
                        string reportId = string.Empty;
                        if (report_type.ToUpper() == "SOURCE_REPORT")
                        {
                            reportId = SAPBOServiceContext.Instance.GetReportID(report.BICONN_ID_ONE, report.Source_SAP_REPORT_CUID);
                            // The report id is extended with the second underscore-separated token
                            // of the part before "--". For example, a path "Sales_EU--x" gives
                            // "Sales_EU", then tokens "Sales" and "EU", so the id becomes id +
                            // "_EU". A path with a single token leaves the id unchanged.
                            string pathName = reportPath.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];
                            string[] pathParts = pathName.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
                            if (pathParts.Count() > 1)
                            {
                                reportId = reportId + "_" + pathParts[1];
                            }
                        }
                        else if (report_type.ToUpper() == "TARGET_REPORT")
                        {
                            // Same id derivation as the source side, using the second connection
                            // and the target CUID.
                            reportId = SAPBOServiceContext.Instance.GetReportID(report.BICONN_ID_TWO, report.Target_SAP_REPORT_CUID);
                            string pathName = reportPath.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];
                            string[] pathParts = pathName.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
                            if (pathParts.Count() > 1)
                            {
                                reportId = reportId + "_" + pathParts[1];
                            }
                        }

                        // Report and Document models share one service call and CrystalReport has
                        // its own; any other model type downloads nothing and leaves reportData
                        // unchanged.
                        if (modelType == BIModelType.Report || modelType == BIModelType.Document)
                        {
                            Logger4Net.Write(LogLevel.Info, "In Report Benchmark");
                            reportData = SAPBOServiceContext.Instance.GetReportDocumentData(Report_Connection, reportId, report.DefaultFormat, parameters, report.Settings.ReportRowsCount, modelType, report.Is_New, Settings.TimeOut);
                        }
                        else if (modelType == BIModelType.CrystalReport)
                        {
                            Logger4Net.Write(LogLevel.Info, "In Crystal Report Benchmark");
                            reportData = SAPBOServiceContext.Instance.GetCrystalReportData(Report_Connection, reportId, report.DefaultFormat, parameters, report.Settings.ReportRowsCount, report.Is_New, Settings.TimeOut);
                        }
                    }
                }
                else if (Report_Connection.BI_Type.softwareType == BISoftware.COGNOS)
                {
                    if (!string.IsNullOrEmpty(reportPath))
                    {
                        // A missing CUID is looked up from the path before the download.
                        if (string.IsNullOrEmpty(reportCuid))
                        {
                            reportCuid = CognosServiceContext.Instance.GetInfoObjectCUID(Report_Connection, reportPath);
                        }
                        // The service takes the parameters by ref and may rewrite them, so a copy
                        // is passed and then assigned back to the local parameters.
                        string cognosParameters = parameters;
                        reportData = CognosServiceContext.Instance.GetReportDocumentData(Report_Connection, reportPath, reportCuid, report.DefaultFormat, ref cognosParameters, report.Settings.ReportRowsCount, report.Settings.TimeOut, report.Is_New);
                        parameters = cognosParameters;
                    }
                }
                else if (Report_Connection.BI_Type.softwareType == BISoftware.POWER_BI)
                {
                    // This comparison is case-sensitive, unlike the ToUpper checks used elsewhere,
                    // so only an exact "PDF" takes the export path. Every other format goes
                    // through Get_Power_BI_TestCase.
                    if (report.DefaultFormat.Equals("PDF"))
                    {
                        try
                        {
                            if (report_type.ToUpper() == "SOURCE_REPORT")
                            {
                                // An effective identity is sent only for App_Owns_Data connections
                                // that have user and roles set. The flag becomes true even when
                                // the roles string is empty, and in that case the identities list
                                // stays empty.
                                bool isEffectiveIdentity = false;
                                List<EffectiveIdentity> identities = new List<EffectiveIdentity>();
                                if (Report_Connection.App_Type.Equals(PowerBiAppType.App_Owns_Data) && report.Source_UserandRoles != null)
                                {
                                    isEffectiveIdentity = true;
                                    List<string> roles = new List<string>();
                                    // Count() on the roles string counts characters, so this only
                                    // checks that the string is not empty. "Admin, Viewer" is
                                    // split on commas and trimmed into "Admin" and "Viewer".
                                    if (report.Source_UserandRoles.Roles.Count() > 0)
                                    {
                                        foreach (string role in report.Source_UserandRoles.Roles.Split(','))
                                        {
                                            roles.Add(role.Trim());
                                        }
                                        // The identity is scoped to the source dataset, so
                                        // row-level roles apply to that dataset only.
                                        EffectiveIdentity identity = new EffectiveIdentity(username: report.Source_UserandRoles.UserName, roles: roles, datasets: new List<string> { report.Source_DatasetId });
                                        identities.Add(identity);
                                    }
                                }
                                try
                                {
                                    CancellationToken cancellationToken = default(CancellationToken);
                                    // The paginated check reads report.Model_type, not the
                                    // side-specific modelType chosen earlier. Paginated exports
                                    // take no bookmark data, and their result is also stored in
                                    // Source_Data.
                                    if (report.Model_type.Equals(BIModelType.PaginatedReport))
                                    {
                                        Task<byte[]> exportTask = PowerBIServiceContext.Instance.Export_Paginated_Report(new Guid(report.Source_Workbook_id), new Guid(report.Source_Project_Id), "PDF", Settings.TimeOut, cancellationToken, Report_Connection, identities, isEffectiveIdentity);
                                        // Wait blocks this thread and wraps any failure in an
                                        // AggregateException, which is why the handler below
                                        // inspects ex.InnerException for the service's own
                                        // message.
                                        exportTask.Wait();
                                        report.Source_Data = exportTask.Result;
                                        reportData = report.Source_Data;
                                    }
                                    else
                                    {
                                        // Non-paginated exports pass the source bookmark data.
                                        // Their result is not written back to Source_Data, so a
                                        // later run without rerun downloads again.
                                        Task<byte[]> exportTask = PowerBIServiceContext.Instance.ExportPowerBIReport(new Guid(report.Source_Workbook_id), new Guid(report.Source_Project_Id), "PDF", Settings.TimeOut, cancellationToken, Report_Connection, report.SourceBookmarkData, null, true, identities, isEffectiveIdentity, null);
                                        exportTask.Wait();
                                        reportData = exportTask.Result;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A PowerBIEntityNotFound error triggers a lookup through
                                    // Retry_For_Report_Id. Message is set first, so if the retry
                                    // leaves it non-empty the retry is treated as failed and
                                    // reportData stays null.
                                    if (ex.InnerException.Message.Contains("PowerBIEntityNotFound"))
                                    {
                                        reportData = null;
                                        report.Message = ex.InnerException.Message;
                                        this.Retry_For_Report_Id(report, report.Source_Workbook_id, report.Source_PageNames, report.Source_Project_Id, Report_Connection, report.Source_Name, identities, isEffectiveIdentity, report_type, report.SourceBookmarkData);
                                        if (!string.IsNullOrEmpty(report.Message))
                                        {
                                            ApplicationDispatcher.Instance.Dispatch(
                                                () =>
                                                {
                                                });
                                        }
                                        else
                                        {
                                            // The retry export reads report.Source_Workbook_id and
                                            // Source_Project_Id again after Retry_For_Report_Id
                                            // has run with the same report object.
                                            Task<byte[]> retryTask = PowerBIServiceContext.Instance.ExportPowerBIReport(new Guid(report.Source_Workbook_id), new Guid(report.Source_Project_Id), "PDF", Settings.TimeOut, default(CancellationToken), Report_Connection, report.SourceBookmarkData, null, true, identities, isEffectiveIdentity, null);
                                            retryTask.Wait();
                                            reportData = retryTask.Result;
                                        }
                                    }
                                    else
                                    {
                                        // Any other export failure yields no data, and the service
                                        // message is kept on the model for display.
                                        reportData = null;
                                        report.Message = ex.InnerException.Message;
                                    }
                                }
                            }
                            else if (report_type.ToUpper() == "TARGET_REPORT")
                            {
                                // Mirrors the source branch, using the target user, roles and
                                // dataset.
                                bool isEffectiveIdentity = false;
                                List<EffectiveIdentity> identities = new List<EffectiveIdentity>();
                                if (Report_Connection.App_Type.Equals(PowerBiAppType.App_Owns_Data) && report.Target_UserandRoles != null)
                                {
                                    isEffectiveIdentity = true;
                                    List<string> roles = new List<string>();
                                    if (report.Target_UserandRoles.Roles.Count() > 0)
                                    {
                                        foreach (string role in report.Target_UserandRoles.Roles.Split(','))
                                        {
                                            roles.Add(role.Trim());
                                        }
                                        EffectiveIdentity identity = new EffectiveIdentity(username: report.Target_UserandRoles.UserName, roles: roles, datasets: new List<string> { report.Target_DatasetId });
                                        identities.Add(identity);
                                    }
                                }
                                try
                                {
                                    CancellationToken cancellationToken = default(CancellationToken);
                                    // As on the source side, the paginated check reads
                                    // report.Model_type; paginated results are also stored in
                                    // Target_Data.
                                    if (report.Model_type.Equals(BIModelType.PaginatedReport))
                                    {
                                        Task<byte[]> exportTask = PowerBIServiceContext.Instance.Export_Paginated_Report(new Guid(report.Target_Workbook_id), new Guid(report.Target_Project_Id), "PDF", Settings.TimeOut, cancellationToken, Report_Connection, identities, isEffectiveIdentity);
                                        exportTask.Wait();
                                        report.Target_Data = exportTask.Result;
                                        reportData = report.Target_Data;
                                    }
                                    else
                                    {
                                        Task<byte[]> exportTask = PowerBIServiceContext.Instance.ExportPowerBIReport(new Guid(report.Target_Workbook_id), new Guid(report.Target_Project_Id), "PDF", Settings.TimeOut, cancellationToken, Report_Connection, report.TargetBookmarkData, null, true, identities, isEffectiveIdentity, null);
                                        exportTask.Wait();
                                        reportData = exportTask.Result;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // The target branch logs the export failure before classifying
                                    // it; the source branch does not.
                                    Logger4Net.WriteException(ex);
                                    if (ex.InnerException.Message.Contains("PowerBIEntityNotFound"))
                                    {
                                        reportData = null;
                                        report.Message = ex.InnerException.Message;
                                        // As on the source side, an empty Message after the retry
                                        // is the signal that the export can be run again.
                                        this.Retry_For_Report_Id(report, report.Target_Workbook_id, report.Target_PageNames, report.Target_Project_Id, Report_Connection, report.Target_Name, identities, isEffectiveIdentity, report_type, report.TargetBookmarkData);
                                        if (!string.IsNullOrEmpty(report.Message))
                                        {
                                            ApplicationDispatcher.Instance.Dispatch(
                                                () =>
                                                {
                                                });
                                        }
                                        else
                                        {
                                            Task<byte[]> retryTask = PowerBIServiceContext.Instance.ExportPowerBIReport(new Guid(report.Target_Workbook_id), new Guid(report.Target_Project_Id), "PDF", Settings.TimeOut, default(CancellationToken), Report_Connection, report.TargetBookmarkData, null, true, identities, isEffectiveIdentity, null);
                                            retryTask.Wait();
                                            reportData = retryTask.Result;
                                        }
                                    }
                                    else
                                    {
                                        reportData = null;
                                        report.Message = ex.InnerException.Message;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            reportData = null;
                            report.Message = (ex.InnerException ?? ex).Message;
                        }
                    }
                    else
                    {
                        if (report_type.ToUpper() == "SOURCE_REPORT")
                        {
                            try
                            {
                                // Get_Power_BI_TestCase is awaited and fills report.Source_Data,
                                // which is then taken as this side's bytes.
                                await report.Get_Power_BI_TestCase(Test_Plan, report_type, Settings.Data_ResultSet, report_Rows_Count, false, true, null, report.Source_UserandRoles, report.Source_DatasetId);
                                reportData = report.Source_Data;
                            }
                            catch (Exception err)
                            {
                                // The source failure is logged and its message kept on the model
                                // before it is classified.
                                Logger4Net.WriteException(err);

                                report.Message = err.Message.ToString();
                                try
                                {
                                    // err.ToString() includes inner exceptions, so the
                                    // entity-not-found marker is found however deeply it is
                                    // nested. The PDF path checks only InnerException.Message.
                                    if (err.ToString().Contains("PowerBIEntityNotFound"))
                                    {
                                        reportData = null;

                                        // Retry_For_Report_Id_Data, like the PDF retry, is
                                        // expected to clear report.Message when it succeeds.
                                        this.Retry_For_Report_Id_Data(report, report.Source_Workbook_id, report.Source_Project_Id, Report_Connection, report.Source_Name, report_type);
                                        if (!string.IsNullOrEmpty(report.Message))
                                        {
                                            ApplicationDispatcher.Instance.Dispatch(
                                                () =>
                                                {
                                                });
                                        }
                                        else
                                        {
                                            // On the retry the model's browser control is passed
                                            // in. The filters it collects are copied into
                                            // DataCompare_Model, where the Tableau dashboard
                                            // branch reads SourceFiltersData.
                                            this.DataCompare_Model.Source_BrowserControl = report.Source_BrowserControl;
                                            // The retry blocks with Wait instead of awaiting, so
                                            // it finishes before the filters and Source_Data are
                                            // read.
                                            report.Get_Power_BI_TestCase(Test_Plan, report_type, Settings.Data_ResultSet, report_Rows_Count, true, false, this.DataCompare_Model.Source_BrowserControl, dataset_id: report.Source_DatasetId, Roles_User: report.Source_UserandRoles).Wait();
                                            this.DataCompare_Model.SourceFiltersData = report.SourceFiltersData;
                                            reportData = report.Source_Data;
                                        }
                                    }
                                    else
                                    {
                                        // For other errors reportData is not changed here, so it
                                        // keeps the stored bytes if any existed, and the message
                                        // set above stays on the model.
                                        ApplicationDispatcher.Instance.Dispatch(() =>
                                        {
                                        });
                                    }
                                }
                                catch (Exception error)
                                {
                                    // Anything thrown while handling the first failure propagates
                                    // out of GetReportData.
                                    throw error;
                                }
                            }
                        }

                        // This is a separate if rather than an else-if, but report_type can match
                        // only one of the two names, so at most one of these blocks runs.
                        if (report_type.ToUpper() == "TARGET_REPORT")
                        {
                            try
                            {
                                await report.Get_Power_BI_TestCase(Test_Plan, report_type, Settings.Data_ResultSet, report_Rows_Count, false, true, null, report.Target_UserandRoles, report.Target_DatasetId);
                                reportData = report.Target_Data;
                            }
                            catch (Exception err)
                            {
                                // Unlike the source side, the target failure is not logged here;
                                // only its message is kept.
                                report.Message = err.Message.ToString();
                                try
                                {
                                    if (err.ToString().Contains("PowerBIEntityNotFound"))
                                    {
                                        reportData = null;

                                        this.Retry_For_Report_Id_Data(report, report.Target_Workbook_id, report.Target_Project_Id, Report_Connection, report.Target_Name, report_type);
                                        if (!string.IsNullOrEmpty(report.Message))
                                        {
                                            ApplicationDispatcher.Instance.Dispatch(
                                                () =>
                                                {
                                                });
                                        }
                                        else
                                        {
                                            // The target retry mirrors the source one, and its
                                            // filters go to DataCompare_Model.TargetFiltersData.
                                            this.DataCompare_Model.Target_BrowserControl = report.Target_BrowserControl;
                                            report.Get_Power_BI_TestCase(Test_Plan, report_type, Settings.Data_ResultSet, report_Rows_Count, true, false, this.DataCompare_Model.Target_BrowserControl, dataset_id: report.Target_DatasetId, Roles_User: report.Target_UserandRoles).Wait();
                                            this.DataCompare_Model.TargetFiltersData = report.TargetFiltersData;
                                            reportData = report.Target_Data;
                                        }
                                    }
                                    else
                                    {
                                        ApplicationDispatcher.Instance.Dispatch(() =>
                                        {
                                        });
                                    }
                                }
                                catch (Exception error)
                                {
                                    throw error;
                                }
                            }
                        }
                    }
                }
                else if (Report_Connection.BI_Type.softwareType == BISoftware.TABLEAU)
                {
                    // Tableau output is fetched only when a path is set; otherwise reportData
                    // keeps its stored value.
                    if (!string.IsNullOrEmpty(reportPath))
                    {
                        bool useTabCmd = false;
                        // UseTabCMD selects the command-line export. Any other value, or one that
                        // does not parse, uses browser-driven extraction.
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseTabCMD"].ToString(), out useTabCmd);
                        if (useTabCmd)
                        {
                            // The view path takes segment 2 and segment 4 of the slash-split
                            // report path. For example "a/b/Workbook/c/Sheet" gives
                            // "Workbook/Sheet", then "?:refresh=yes" is added. With only three
                            // segments just segment 2 is used, and with fewer the path stays
                            // empty.
                            string[] pathParts = reportPath.Split(new string[] { "/" }, StringSplitOptions.None);
                            string siteName = Report_Connection.Bi_namespace_display;
                            // A site named DEFAULT, in any case and with surrounding spaces, is
                            // passed to the command as an empty site name.
                            if (siteName.ToUpper().Trim() == "DEFAULT")
                            {
                                siteName = string.Empty;
                            }
                            string viewPath = string.Empty;
                            for (int index = 0; index < pathParts.Length; index++)
                            {
                                if (index == 2)
                                {
                                    viewPath = pathParts[index];
                                }
                                if (index == 4)
                                {
                                    viewPath = viewPath + "/" + pathParts[index];
                                }
                            }
                            if (!string.IsNullOrEmpty(viewPath))
                            {
                                viewPath += "?:refresh=yes";
                            }
                            string tabParameters = parameters;
                            if (!string.IsNullOrEmpty(tabParameters))
                            {
                                // Stored parameters may be URL-encoded, so they are decoded before
                                // being appended after the refresh flag.
                                viewPath = viewPath + "&" + HttpUtility.UrlDecode(tabParameters);
                            }

                            string extension = ".csv";
                            // PDF maps to .pdf and DATA to .csv. Any other format is rewritten to
                            // PDF on the model itself, which also makes the method return raw
                            // bytes instead of a table at the end.
                            if (report.DefaultFormat.ToUpper().Trim().ToUpper() == "PDF")
                            {
                                extension = ".pdf";
                            }
                            else if (report.DefaultFormat.ToUpper().Trim().ToUpper() == "DATA")
                            {
                                extension = ".csv";
                            }
                            else
                            {
                                report.DefaultFormat = "PDF";
                                extension = ".pdf";
                            }

                            string exportFilePath = string.Empty;
                            // Exports go into a DataCompare folder under the application
                            // directory, created on demand. The GUID file name keeps concurrent
                            // runs from overwriting each other's files.
                            string exportDirectory = Path.Combine(ConfigurationHelper.AppDirectory, "DataCompare");
                            if (!Directory.Exists(exportDirectory))
                            {
                                Directory.CreateDirectory(exportDirectory);
                            }
                            string exportFileName = Guid.NewGuid().ToString() + extension;
                            exportFilePath = Path.Combine(exportDirectory, exportFileName);

                            Uri serverUri = new Uri(Report_Connection.Url);
                            // Additional_url is used only when the connection is both a Selenium
                            // connection and set to custom credentials; otherwise the main Url is
                            // kept.
                            if (!Report_Connection.IsSeleniumConnection || !Report_Connection.UseCustomCredentials)
                            {
                                serverUri = new Uri(Report_Connection.Url);
                            }
                            else
                            {
                                serverUri = new Uri(Report_Connection.Additional_url);
                            }
                            string serverUrl = serverUri.Scheme + Uri.SchemeDelimiter + serverUri.Host + ":" + serverUri.Port;

                            // User name and password are passed through EscapeCommandValue, which
                            // strips double quotes so a value cannot end its surrounding quotes.
                            // The log line shows a placeholder instead of the password.
                            string loginCommand = "tabcmd login -s " + serverUrl + " -u \"" + EscapeCommandValue(Report_Connection.UserName) + "\" -p \"" + EscapeCommandValue(Report_Connection.Password) + "\"";
                            Logger4Net.Write(LogLevel.Info, "tabcmd login -s " + serverUrl + " -u " + Report_Connection.UserName + " -p <password> ");

                            string exportCommand = string.Empty;
                            // The export targets the site and view built above, writes to the GUID
                            // file, and uses the configured timeout.
                            exportCommand = "tabcmd export -t \"" + EscapeCommandValue(siteName) + "\" \"" + EscapeCommandValue(viewPath) + "\" --csv  -f \"" + exportFilePath + "\" --password \"" + EscapeCommandValue(Report_Connection.Password) + "\" --timeout " + Settings.TimeOut;
                            Logger4Net.Write(LogLevel.Info, "tabcmd export -t \"" + siteName + "\" \"" + viewPath + "\" --csv  -f \"" + exportFilePath + "\" --password \"<password>\" --timeout " + Settings.TimeOut);

                            string logFilePath = Path.Combine(ConfigurationHelper.ExecutingDirectory, "Log.log");
                            Logger4Net.Write(LogLevel.Info, "TabCMD Log :");
                            // Both commands run in a single cmd /C invocation joined by "&". With
                            // "&", cmd runs the export whether or not the login succeeded. The
                            // output of both is appended to Log.log in the executing directory,
                            // and tabcmd is run from the current workschema's TabCmdPath.
                            TableauServiceContext.Instance.ExecuteCommand("cmd", "/C " + loginCommand + " >> \"" + logFilePath + "\" & " + exportCommand + " >> \"" + logFilePath + "\" &  exit ", ((Repository)TreeModelData.Instance.CurrentWorkschema).TabCmdPath, true);
                            Logger4Net.Write(LogLevel.Info, "TabCMD Log :");

                            // If the export produced no file, ReadAllBytes throws and the
                            // exception leaves this method.
                            reportData = File.ReadAllBytes(exportFilePath);
                            parameters = tabParameters;
                        }
                        else
                        {
                            // Without tabcmd, the side's model type decides between dashboard HTML
                            // capture and sheet data extraction; other model types fetch nothing.
                            BIModelType tableauModelType = report.Source_ModelType;
                            if (report_type.ToUpper() == "TARGET_REPORT")
                            {
                                tableauModelType = report.Target_ModelType;
                            }
                            string cookie = string.Empty;

                            if (tableauModelType == BIModelType.Dashboard)
                            {
                                byte[] filtersData = null;
                                List<TableauParameter> parametersCollection = new List<TableauParameter>();
                                if (report_type.ToUpper() == "SOURCE_REPORT")
                                {
                                    // Filters and parameters come from DataCompare_Model, which
                                    // earlier runs and the Power BI retry fill in, not from the
                                    // report argument.
                                    filtersData = this.DataCompare_Model.SourceFiltersData;
                                    parametersCollection = this.DataCompare_Model.SourceParametersCollection;
                                }
                                else if (report_type.ToUpper() == "TARGET_REPORT")
                                {
                                    filtersData = this.DataCompare_Model.TargetFiltersData;
                                    parametersCollection = this.DataCompare_Model.TargetParametersCollection;
                                }

                                if (filtersData != null && filtersData.Length > 0)
                                {
                                    string filtersJson = Encoding.UTF8.GetString(filtersData);
                                    List<TableauFilter> filters = JsonConvert.DeserializeObject<List<TableauFilter>>(filtersJson, new FilterValueConverter());
                                    // Only selected filters that produce a non-empty value string
                                    // are appended. For example, a selected filter named Region
                                    // whose GetValues returns "EU" adds "&Region=EU".
                                    List<TableauFilter> selectedFilters = filters.Where(f => f.Selected).ToList();
                                    if (selectedFilters.Count > 0)
                                    {
                                        StringBuilder urlBuilder = new StringBuilder(reportURL);
                                        foreach (TableauFilter filter in selectedFilters)
                                        {
                                            string values = filter.GetValues();
                                            if (!string.IsNullOrEmpty(values))
                                            {
                                                urlBuilder.Append(string.Format("&{0}={1}", filter.Name, values));
                                            }
                                        }
                                        reportURL = urlBuilder.ToString();
                                    }
                                }

                                if (parametersCollection != null)
                                {
                                    StringBuilder parameterBuilder = new StringBuilder(reportURL);
                                    // Parameters are appended the same way, only when selected and
                                    // when their current value is non-empty.
                                    foreach (TableauParameter parameter in parametersCollection.Where(p => p.Selected).ToList())
                                    {
                                        if (parameter.CurrentValue != null && !string.IsNullOrEmpty(parameter.CurrentValue.value.ToString()))
                                        {
                                            parameterBuilder.Append(string.Format("&{0}={1}", parameter.Name, parameter.CurrentValue.value.ToString()));
                                        }
                                    }
                                    reportURL = parameterBuilder.ToString();
                                }

                                // The cookie is passed by ref, but its updated value is not used
                                // after this call.
                                reportData = TableauServiceContext.Instance.GetHTMLReportDocumentData(Report_Connection, reportURL, Settings.TimeOut, Report_Connection.Additional_cookie, ref cookie, false);
                            }
                            else if (tableauModelType == BIModelType.Report)
                            {
                                // The method works on a clone of the connection, so setting
                                // tableau_content_url below does not change the connection stored
                                // on the report.
                                BIModel connection = (BIModel)report.BICONN_ID_ONE.Clone();
                                string sheetName = reportPath.Split('/').Last();
                                // The sheet query adds the side's parameters, the encoded sheet
                                // name, the row cap and the refresh flag. For example, parameters
                                // "x=1", sheet "Sales", 500 rows and refresh on give
                                // "x=1&sheetName=Sales&maxrows=500&:refresh=yes".
                                string sheetQuery = string.Format("{0}&sheetName={1}&maxrows={2}&:refresh={3}", report.Source_Parameters, HttpUtility.UrlEncode(sheetName), report_Rows_Count, report.RefreshSourceReportData ? "yes" : "no");
                                if (report_type.ToUpper() == "TARGET_REPORT")
                                {
                                    connection = (BIModel)report.BICONN_ID_TWO.Clone();
                                    sheetQuery = string.Format("{0}&sheetName={1}&maxrows={2}&:refresh={3}", report.Target_Parameters, HttpUtility.UrlEncode(sheetName), report_Rows_Count, report.RefreshTargetReportData ? "yes" : "no");
                                }

                                // The content URL is the path without its last segment. The part
                                // after "/sheets/" (8 characters, hence +8) is then checked. For
                                // ".../sheets/a/b/c/Sheet1" the content URL is ".../sheets/a/b/c",
                                // its remainder "a/b/c" has three segments, and the last one is
                                // dropped to give ".../sheets/a/b".
                                connection.tableau_content_url = reportPath.Substring(0, reportPath.LastIndexOf('/'));
                                int sheetsIndex = connection.tableau_content_url.IndexOf("/sheets/") + 8;
                                string sheetsPath = connection.tableau_content_url.Substring(sheetsIndex, connection.tableau_content_url.Length - sheetsIndex);
                                if (sheetsPath.Split('/').Length == 3)
                                {
                                    connection.tableau_content_url = connection.tableau_content_url.Substring(0, connection.tableau_content_url.LastIndexOf('/'));
                                }

                                TableauDataService tableauDataService = new TableauDataService();
                                // Automation steps are built for this connection, side and query,
                                // and are then run by whichever browser the connection selects.
                                DataTable seleniumSteps = this.GetSeleniumStepsForRun(connection, report_type, sheetQuery);
                                object response = null;
                                if (connection.SelectedBrowser == Browser.Headless)
                                {
                                    response = tableauDataService.ExecuteUsing_Cefsharp_HeadlessBrowser(connection, seleniumSteps, string.Format("{0}_{1}", Test_Plan.Id, this.DataCompare_Model.TestCaseId), null);
                                }
                                else if (connection.SelectedBrowser == Browser.Edge)
                                {
                                    // Edge and CefSharp runs post progress through
                                    // BrowserPoolCallbackMessage and through a side-specific
                                    // post-message delegate stored on the report.
                                    report.BrowserPoolDelegate = new PostMessageDelegate(this.BrowserPoolCallbackMessage);
                                    string reportName = report_type.ToUpper() == "TARGET_REPORT" ? report.Target_Name : report.Source_Name;
                                    if (report_type.ToUpper() == "TARGET_REPORT")
                                    {
                                        report.Target_PostCallBack = new PostMessageDelegate(report.Target_PostMessage);
                                        // The GUID is joined to the format string itself, so the
                                        // run name reads plan_case_name followed directly by the
                                        // GUID, with no separator.
                                        response = tableauDataService.ExecuteUsing_EdgeBrowser(connection, seleniumSteps, string.Empty, string.Format("{0}_{1}_{2}" + Guid.NewGuid().ToString(), Test_Plan.Id, report.TestCaseId, reportName), false, report.Target_BrowserControl, report.Target_PostCallBack);
                                    }
                                    else
                                    {
                                        report.Source_PostCallBack = new PostMessageDelegate(report.Source_PostMessage);
                                        response = tableauDataService.ExecuteUsing_EdgeBrowser(connection, seleniumSteps, string.Empty, string.Format("{0}_{1}_{2}" + Guid.NewGuid().ToString(), Test_Plan.Id, report.TestCaseId, reportName), false, report.Source_BrowserControl, report.Source_PostCallBack);
                                    }
                                }
                                else if (connection.SelectedBrowser == Browser.CefSharp)
                                {
                                    report.BrowserPoolDelegate = new PostMessageDelegate(this.BrowserPoolCallbackMessage);
                                    int browserTimeOut = 0;
                                    // If the timeout setting does not parse, the browser gets a
                                    // timeout of 0. Each CefSharp run gets a fresh GUID
                                    // identifier.
                                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out browserTimeOut);
                                    BrowserProperties browserProperties = new BrowserProperties(Guid.NewGuid().ToString(), connection.SelectedBrowser, browserTimeOut, connection.Mapping);
                                    if (report_type.ToUpper() == "TARGET_REPORT")
                                    {
                                        report.Target_PostCallBack = new PostMessageDelegate(report.Target_PostMessage);
                                        response = tableauDataService.ExecuteUsing_Cefsharp_WPFBrowser(connection, browserProperties, seleniumSteps, string.Empty, false, report.Target_PostCallBack);
                                    }
                                    else
                                    {
                                        report.Source_PostCallBack = new PostMessageDelegate(report.Source_PostMessage);
                                        response = tableauDataService.ExecuteUsing_Cefsharp_WPFBrowser(connection, browserProperties, seleniumSteps, string.Empty, false, report.Source_PostCallBack);
                                    }
                                }
                                else
                                {
                                    // Without a recognised browser choice the sheet data is read
                                    // directly from the viz with the query and steps.
                                    response = tableauDataService.GetSheetDataFromViz(connection, sheetQuery, seleniumSteps, true, null);
                                }

                                // Every runner is expected to return a dictionary whose
                                // "responseData" entry holds the extracted values.
                                Dictionary<string, object> responseDictionary = response as Dictionary<string, object>;
                                Dictionary<string, object> responseData = new Dictionary<string, object>();
                                // Edge returns responseData as JSON text, which is deserialised.
                                // If that fails it is read as a key-value collection, and if both
                                // fail responseData stays empty, so no key below matches and
                                // reportData keeps its previous value.
                                if (connection.SelectedBrowser == Browser.Edge)
                                {
                                    try
                                    {
                                        responseData = JsonConvert.DeserializeObject<Dictionary<string, object>>(responseDictionary["responseData"].ToString());
                                    }
                                    catch
                                    {
                                        try
                                        {
                                            ICollection<KeyValuePair<string, object>> responseCollection = responseDictionary["responseData"] as ICollection<KeyValuePair<string, object>>;
                                            responseData = responseCollection.ToDictionary(e => e.Key, e => e.Value);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                                else
                                {
                                    ICollection<KeyValuePair<string, object>> responseCollection = responseDictionary["responseData"] as ICollection<KeyValuePair<string, object>>;
                                    responseData = responseCollection.ToDictionary(e => e.Key, e => e.Value);
                                }

                                // Keys are built from the decoded sheet name and the lower-cased
                                // result-set type; for sheet "Sales" and result set "X" the data
                                // key is "Sales_x_Data".
                                string resultSetType = report.Data_ResultSet.ToString().ToLower();
                                byte[] marksData = null;
                                byte[] filtersResult = null;
                                List<TableauParameter> workbookParameters = new List<TableauParameter>();

                                if (responseData.ContainsKey(string.Format("{0}_{1}_Data", HttpUtility.UrlDecode(sheetName), resultSetType)))
                                {
                                    dynamic sheetData = responseData[string.Format("{0}_{1}_Data", HttpUtility.UrlDecode(sheetName), resultSetType)];
                                    if (sheetData != null)
                                    {
                                        try
                                        {
                                            string sheetJson = JsonConvert.SerializeObject(sheetData);
                                            // An empty JSON array becomes an empty byte array,
                                            // which the DATA step below returns as null.
                                            if (sheetJson.Trim() == "[]")
                                            {
                                                sheetJson = string.Empty;
                                            }
                                            reportData = Encoding.UTF8.GetBytes(sheetJson);
                                        }
                                        catch (Exception ex)
                                        {
                                            Logger4Net.WriteException(ex);
                                        }
                                    }
                                }

                                if (responseData.ContainsKey("Workbook_Parameters"))
                                {
                                    dynamic parametersData = responseData["Workbook_Parameters"];
                                    if (parametersData != null && !string.IsNullOrEmpty(parametersData.ToString()))
                                    {
                                        // Edge delivers parameters as JSON text, so it is parsed
                                        // and re-serialised before being deserialised into
                                        // TableauParameter objects.
                                        if (connection.SelectedBrowser == Browser.Edge)
                                        {
                                            JToken parametersToken = JToken.Parse(parametersData);
                                            parametersData = parametersToken.ToString();
                                        }
                                        workbookParameters = JsonConvert.DeserializeObject<List<TableauParameter>>(parametersData);
                                    }
                                }

                                if (responseData.ContainsKey("Marks"))
                                {
                                    dynamic marks = responseData["Marks"];
                                    if (marks != null && !string.IsNullOrEmpty(marks.ToString()))
                                    {
                                        // Marks are normalised the same way for Edge before being
                                        // stored as UTF-8 bytes.
                                        if (connection.SelectedBrowser == Browser.Edge)
                                        {
                                            JToken marksToken = JToken.Parse(marks);
                                            marks = marksToken.ToString();
                                        }
                                        marksData = Encoding.UTF8.GetBytes(marks);
                                    }
                                }

                                if (responseData.ContainsKey(string.Format("{0}_{1}_Filters", HttpUtility.UrlDecode(sheetName), resultSetType)))
                                {
                                    dynamic filtersValue = responseData[string.Format("{0}_{1}_Filters", HttpUtility.UrlDecode(sheetName), resultSetType)];
                                    if (filtersValue != null && !string.IsNullOrEmpty(filtersValue.ToString()))
                                    {
                                        // Filters are de-duplicated by name, and the first
                                        // occurrence wins: two entries named Region leave only the
                                        // first.
                                        List<TableauFilter> distinctFilters = new List<TableauFilter>();
                                        List<TableauFilter> sheetFilters = JsonConvert.DeserializeObject<List<TableauFilter>>(filtersValue.ToString(), new FilterValueConverter());
                                        foreach (TableauFilter filter in sheetFilters)
                                        {
                                            if (distinctFilters.Where(f => f.Name == filter.Name).Count() == 0)
                                            {
                                                distinctFilters.Add(filter);
                                            }
                                        }
                                        string filtersJson = JsonConvert.SerializeObject(distinctFilters);
                                        filtersResult = Encoding.UTF8.GetBytes(filtersJson);
                                    }
                                }

                                // Marks, parameters and filters are written for this side even
                                // when absent, so null or empty values replace those from any
                                // earlier run.
                                if (report_type.ToUpper() == "SOURCE_REPORT")
                                {
                                    report.SourceMarksData = marksData;
                                    report.SourceParametersCollection = workbookParameters;
                                    report.SourceFiltersData = filtersResult;
                                }
                                else if (report_type.ToUpper() == "TARGET_REPORT")
                                {
                                    report.TargetMarksData = marksData;
                                    report.TargetParametersCollection = workbookParameters;
                                    report.TargetFiltersData = filtersResult;
                                }
                            }
                        }
                    }
                }
            }

            // Only the DATA format is converted into a table. PDF and other formats are returned
            // as the downloaded bytes.
            if (report.DefaultFormat.ToUpper().Equals("DATA"))
            {
                if (reportData == null || reportData.Length == 0)
                {
                    // With no bytes the method returns null instead of a list with an empty table.
                    return null;
                }

                string tempDirectory = Path.Combine(ConfigurationHelper.AppDirectory, "TEMP");
                // The bytes are written to a GUID-named CSV under the application's TEMP folder,
                // then read back and parsed with the row cap.
                string tempFilePath = Path.Combine(tempDirectory, Guid.NewGuid().ToString() + ".csv");
                if (!File.Exists(tempFilePath))
                {
                    if (!Directory.Exists(tempDirectory))
                    {
                        Directory.CreateDirectory(tempDirectory);
                    }
                    try
                    {
                        using (FileStream fileStream = new FileStream(tempFilePath, FileMode.Create, FileAccess.Write))
                        {
                            fileStream.Write(reportData, 0, reportData.Length);
                        }
                        reportData = File.ReadAllBytes(tempFilePath);
                        DataTable csvTable = ByteDataHelper.ReadToDataTable(reportData, report_Rows_Count, true, false, ".csv");
                        StringBuilder csvBuilder = new StringBuilder("");
                        // Each header is wrapped in quotes with inner quotes doubled, so He said
                        // "hi" becomes "He said ""hi""".
                        IEnumerable<string> columnNames = csvTable.Columns.Cast<DataColumn>().Select(column => "\"" + column.ColumnName.ToString().Replace("\"", "\"\"") + "\"");
                        bool replaceComma = true;
                        // bool.TryParse sets replaceComma to false when the setting's text is not
                        // a valid boolean, so the initial true does not survive a missing or
                        // invalid value.
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["Replacecommaincsv"].ToString(), out replaceComma);
                        if (replaceComma)
                        {
                            // Commas in header names become underscores, so "Sales, EU" is written
                            // as "Sales_ EU" in quotes. Row values keep their commas.
                            columnNames = columnNames.Select(r => r.Replace(',', '_'));
                        }
                        // A table with no columns produces an empty string, so reportData becomes
                        // an empty array.
                        if (columnNames.Count() > 0)
                        {
                            csvBuilder.AppendLine(string.Join(",", columnNames));
                            int rowIndex = 0;
                            foreach (DataRow row in csvTable.Rows)
                            {
                                // Row values use the same quoting as headers. DBNull's ToString is
                                // empty, so null cells are written as "".
                                IEnumerable<string> fields = row.ItemArray.Select(field => "\"" + field.ToString().Replace("\"", "\"\"") + "\"");
                                csvBuilder.AppendLine(string.Join(",", fields));
                                rowIndex++;
                                // The row cap is applied again here, stopping once rowIndex
                                // reaches report_Rows_Count.
                                if (rowIndex >= report_Rows_Count)
                                {
                                    break;
                                }
                            }
                        }
                        reportData = Encoding.UTF8.GetBytes(csvBuilder.ToString());
                    }
                    catch (Exception ex)
                    {
                        // If rewriting fails, the exception is logged and reportData keeps
                        // whatever it held at that point, usually the bytes as downloaded.
                        Logger4Net.WriteException(ex);
                    }
                }

                if (reportData != null)
                {
                    try
                    {
                        // The normalised CSV is parsed into the returned table. On failure the
                        // empty table created at the start is kept.
                        reportTable = ByteDataHelper.ReadToDataTable(reportData, report_Rows_Count, true, false, ".csv");
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                }

                // The name is set again because ReadToDataTable returns a new table without it.
                if (report_type.ToUpper() == "SOURCE_REPORT")
                {
                    reportTable.TableName = "SOURCE_REPORT";
                }
                else if (report_type.ToUpper() == "TARGET_REPORT")
                {
                    reportTable.TableName = "TARGET_REPORT";
                }

                if (reportTable != null)
                {
                    foreach (DataColumn column in reportTable.Columns)
                    {
                        // Column names are trimmed so that headers differing only in surrounding
                        // spaces match between source and target.
                        column.ColumnName = column.ColumnName.Trim();
                    }
                }
                reportDataList.Add(reportTable);
            }
            else
            {
                // For non-DATA formats the bytes are returned untouched, including null when no
                // download happened.
                reportDataList.Add(reportData);
            }

            return reportDataList;
        }

        /// <summary>
        /// Returns an empty string for null and removes every double quote from the value, so ab"c
        /// becomes abc, before it is placed inside quotes in a tabcmd command.
        /// </summary>
        private static string EscapeCommandValue(string value)
        {
            return value == null ? string.Empty : value.Replace("\"", string.Empty);
        }
    }
}
