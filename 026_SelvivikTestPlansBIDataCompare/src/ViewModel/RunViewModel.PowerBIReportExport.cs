/*
 * Fetches one side (source or target) of a data-compare report from the BI platform named by its
 * connection and returns it as raw bytes or as a DataTable. PowerBIReport first picks the
 * side-specific connection, path, parameters and identifiers by report_type. It then builds a
 * download URL per software type and fetches the content through that platform's service context,
 * a tabcmd command line or a scripted browser run. For the DATA format the bytes are normalised
 * through a temporary CSV file into a DataTable. Along the way the method writes status back into
 * the shared DataCompareModel (Message, Source_/Target_ data and messages, DefaultFormat,
 * callbacks). QuoteCommandArgument wraps values placed on the tabcmd command line.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Converter;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Data;
using Selvivik.Data.Helper;
using Selvivik.Entities;
using Selvivik.Lib;
using Microsoft.PowerBI.Api.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.UI;
using System.Windows;
using System.Windows.Input;
using System.Xml.Serialization;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class RunViewModel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// Returns a list whose first item is the data (a DataTable when DefaultFormat is DATA,
        /// otherwise a byte array that may be null) and whose optional second item is a non-empty
        /// message string. report_type is compared upper-cased, so "source_report" and
        /// "SOURCE_REPORT" match alike. The method relies on report_type being one of the two side
        /// names, because bIModel is only assigned in those branches and is dereferenced right
        /// after.
        /// </summary>
        public async Task<List<object>> PowerBIReport(DataCompareModel report, string report_type)
        {
            DataTable dataTable;
            List<object> r;

            // r collects the return values; dataTable starts empty so the DATA path can still
            // return a named table when parsing fails.
            r = new List<object>();
            dataTable = new DataTable();
            // The per-report row limit wins when positive. Otherwise the shared "MaxRowsCount"
            // setting is used; int.TryParse writes 0 when that value does not parse. Example:
            // ReportRowsCount 0 with a setting of "5000" gives 5000.
            int MaxRowsCount = report.Settings.ReportRowsCount;
            if (MaxRowsCount <= 0)
                int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out MaxRowsCount);

            BIModel bIModel = null;
            // These defaults hold until the side branch below replaces them; parameters and cuid
            // can be reassigned again later by the platform branches.
            BIModelType bIModel_type = BIModelType.SAPWebIReport;
            string parameters = string.Empty;
            string path = string.Empty;
            string cuid = string.Empty;
            byte[] reportData = null;
            string msg = string.Empty;
            // Copies the side-specific fields into shared locals so that the rest of the method
            // can work on either side without repeating the branch.
            if (report_type.ToUpper() == "SOURCE_REPORT")
            {
                bIModel = report.BICONN_ID_ONE;
                parameters = report.Source_Parameters;
                path = report.Source_Path;
                cuid = report.Source_SAP_REPORT_CUID;
                dataTable.TableName = "SOURCE_REPORT";
                bIModel_type = report.Source_ModelType;
            }
            else if (report_type.ToUpper() == "TARGET_REPORT")
            {
                bIModel = report.BICONN_ID_TWO;
                parameters = report.Target_Parameters;
                path = report.Target_Path;
                cuid = report.Target_SAP_REPORT_CUID;
                dataTable.TableName = "TARGET_REPORT";
                bIModel_type = report.Target_ModelType;
            }

            // build the URL to download the report
            string url = string.Empty;
            // url is only filled for COGNOS, BUSINESS_OBJECTS, TABLEAU and MICROSTRATEGY. The
            // BI_PUBLISHER and POWER_BI downloads below do not read it.
            if (bIModel.BI_Type.softwareType == BISoftware.COGNOS)
            {
                // Published COGNOS reports use their own URL builder; every other COGNOS model
                // type shares GetUrl.
                if (bIModel_type != BIModelType.CognosBIPublishedReport)
                {
                    url = DataCompareLib.Instance.GetUrl(bIModel, path, report.DefaultFormat);
                }
                else
                {
                    url = DataCompareLib.Instance.GetPublishedReportUrl(bIModel, path, report.DefaultFormat);
                }
            }
            else if (bIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
            {
                url = DataCompareLib.Instance.GetSAPUrl(bIModel, cuid, report.DefaultFormat);
            }
            else if (bIModel.BI_Type.softwareType == BISoftware.TABLEAU)
            {
                url = DataCompareLib.Instance.GetTableauUrl(bIModel, report, report_type, report.DefaultFormat);
            }
            else if (bIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
            {
                // MICROSTRATEGY gets the parameters and the PDF export type from the view model's
                // Settings inside its URL builder, which is why it is excluded from the append
                // below.
                url = DataCompareLib.Instance.GetMicroStrategyUrl(bIModel, cuid, parameters, report.DefaultFormat, Settings.MicroExportPDF_Type.ID);
            }
            // Raw parameters are appended as extra query text. Example: url "…?fmt=CSV" with
            // parameters "p_year=2020" becomes "…?fmt=CSV&p_year=2020". TABLEAU adds its filters
            // and parameters separately further down.
            if ((bIModel.BI_Type.softwareType != BISoftware.MICROSTRATEGY) && (bIModel.BI_Type.softwareType != BISoftware.TABLEAU) && !string.IsNullOrEmpty(parameters))
            {
                url = url + "&" + parameters;
            }

            // Second stage: turn the URL or path into bytes. Each branch leaves reportData null
            // when it cannot produce data.
            if (bIModel.BI_Type.softwareType == BISoftware.COGNOS)
            {
                // DATA downloads go through the model's CSV helper using the connection's Cookie;
                // other formats fetch the file bytes with the view model's timeout.
                if (report.DefaultFormat.ToUpper().Equals("DATA"))
                {
                    reportData = report.DownloadCsvData(report, url, bIModel.Cookie, report_type); 
                }
                else
                {
                    reportData = Cookie_Container.Download11GFileBytes(url, bIModel.Cookie, Settings.TimeOut, bIModel, bIModel_type);
                }
            }
            else if (bIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
            {
                // Same split as COGNOS, but the MICROSTRATEGY session lives in Additional_cookie
                // rather than Cookie.
                if (report.DefaultFormat.ToUpper().Equals("DATA"))
                {
                    reportData = report.DownloadCsvData(report, url, bIModel.Additional_cookie, report_type); 
                }
                else
                {
                    reportData = Cookie_Container.Download11GFileBytes(url, bIModel.Additional_cookie, Settings.TimeOut, bIModel, bIModel_type);
                }
            }
            else if (bIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
            {
                // BI_PUBLISHER is addressed by path, not by URL, and uses the report's own timeout
                // rather than the view model's Settings.TimeOut.
                reportData = BIPublisherServiceContext.Instance.GetReportDocumentData(bIModel, path, report.DefaultFormat, parameters, MaxRowsCount, report.Settings.TimeOut);
            }
            else if (bIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
            {
                Logger4Net.Write(LogLevel.Debug, "In Benchmark");
                // With an empty path nothing is fetched and reportData stays null.
                if (!string.IsNullOrEmpty(path))
                {
                    string report_id = string.Empty;
                    if (report_type.ToUpper() == "SOURCE_REPORT")
                    {
                        // The service report id comes from the CUID. A suffix is then taken from
                        // the path: the text before the first "--" is split on "_", and its second
                        // piece is appended. Example: path "Sales_Q1--v2" gives left "Sales_Q1",
                        // pieces ["Sales","Q1"], and report_id "<id>_Q1". A path without "_"
                        // leaves the id unchanged.
                        report_id = SAPBOServiceContext.Instance.GetReportID(report.BICONN_ID_ONE, report.Source_SAP_REPORT_CUID);

                        string left = path.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];
                        string[] bo_name = left.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);


                        if (bo_name.Count() > 1)
                        {
                            report_id += "_" + bo_name[1];
                        }
                    }
                    else if (report_type.ToUpper() == "TARGET_REPORT")
                    {
                        // Same derivation as the source branch, using the second connection and
                        // the target CUID.
                        report_id = SAPBOServiceContext.Instance.GetReportID(report.BICONN_ID_TWO, report.Target_SAP_REPORT_CUID);

                        string left = path.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];
                        string[] bo_name = left.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);


                        if (bo_name.Count() > 1)
                        {
                            report_id += "_" + bo_name[1];
                        }
                    }
                    // Only the two WebI model types and CrystalReport are fetched. Any other model
                    // type leaves reportData null.
                    if (bIModel_type == BIModelType.SAPWebIReport || bIModel_type == BIModelType.BO_40_CR_WEBI_XE_R2)
                    {
                        Logger4Net.Write(LogLevel.Debug, "In Report Benchmark");
                        reportData = SAPBOServiceContext.Instance.GetReportDocumentData(bIModel, report_id, report.DefaultFormat, parameters, MaxRowsCount, bIModel_type, report.Is_New, Settings.TimeOut);

                    }
                    else if (bIModel_type == BIModelType.CrystalReport)
                    {
                        Logger4Net.Write(LogLevel.Debug, "In Crystal Report Benchmark");
                        reportData = SAPBOServiceContext.Instance.GetCrystalReportData(bIModel, report_id, report.DefaultFormat, parameters, MaxRowsCount, report.Is_New, Settings.TimeOut);
                    }
                }
            }
            else if (bIModel.BI_Type.softwareType == BISoftware.COGNOS)
            {
                if (!string.IsNullOrEmpty(path))
                {
                    if (string.IsNullOrEmpty(cuid))
                    {
                        cuid = CognosServiceContext.Instance.GetInfoObjectCUID(bIModel, path);
                    }
                    string additionalOutput = parameters;
                    reportData = CognosServiceContext.Instance.GetReportDocumentData(bIModel, path, cuid, report.DefaultFormat, ref additionalOutput, report.Settings.ReportRowsCount, report.Settings.TimeOut, report.Is_New);
                    parameters = additionalOutput;
                }
            }
            else if (bIModel.BI_Type.softwareType == BISoftware.POWER_BI)
            {
                // The comparison is case-sensitive, so only the exact "PDF" takes the export path.
                // Every other format, including "pdf", goes to the dataset query path further
                // down.
                if (report.DefaultFormat.Equals("PDF"))
                {
                    try
                    {
                        if (report_type.ToUpper() == "SOURCE_REPORT")
                        {
                            // isServer becomes true only for an EMBED app with user/role data set
                            // on this side. It is passed to the export calls together with the
                            // identity list.
                            bool isServer      = false;
                            List<EffectiveIdentity> roles = new List<EffectiveIdentity>();
                            EffectiveIdentity effectiveIdentity      = new EffectiveIdentity();
                            if (bIModel.App_Type.Equals(PowerBiAppType.EMBED) && report.Source_UserandRoles != null)
                            {
                                isServer = true;
                                List<string> roleNames = new List<string>();
                                // Roles is a string (it is split on ','), so Count() counts its
                                // characters and this only tests that it is non-empty.
                                if (report.Source_UserandRoles.Roles.Count() > 0)
                                {
                                    // Paginated reports get an identity with the user name only.
                                    // Other reports also carry the dataset id and role names.
                                    if (!report.Model_type.Equals(BIModelType.PaginatedReport))
                                    {
                                        foreach (var item in report.Source_UserandRoles.Roles.Split(','))
                                        {
                                            // The whole Roles string is compared with the
                                            // placeholder, not each item. So a placeholder value
                                            // yields an empty roleNames list, yet an identity is
                                            // still added. Example: "Admin, Viewer" gives
                                            // ["Admin","Viewer"].
                                            if (!report.Source_UserandRoles.Roles.Equals("Choose Role(s)..."))
                                            {
                                                roleNames.Add(item.Trim());
                                            }

                                        }
                                        effectiveIdentity = new EffectiveIdentity(report.Source_UserandRoles.UserName, null, new List<string>()
                                        {
                                           report.Source_DatasetId
                                        }, roleNames);
                                        roles.Add(effectiveIdentity);
                                    }
                                    else
                                    {
                                        effectiveIdentity = new EffectiveIdentity(report.Source_UserandRoles.UserName, null, null, null);

                                        roles.Add(effectiveIdentity);
                                    }
                                }
                            }
                            // A default CancellationToken can never be cancelled, so these exports
                            // run until they finish or the timeout passed in ends them.
                            CancellationToken cancellationToken = new CancellationToken();

                            try
                            {
                                if (report.Model_type.Equals(BIModelType.PaginatedReport))
                                {
                                    // The workbook and project ids must be GUID strings. Wait
                                    // blocks this call until the export task completes, so the
                                    // failure arrives wrapped in an AggregateException.
                                    var target = PowerBIServiceContext.Instance.Export_Paginated_Report(new Guid(report.Source_Workbook_id), new Guid(report.Source_Project_Id), "PDF",Settings.TimeOut, cancellationToken, bIModel, roles, isServer);

                                    target.Wait();
                                    report.Target_Data = target.Result;
                                    reportData = report.Target_Data;


                                }
                                else
                                {
                                    // Non-paginated exports also pass the bookmark state and page
                                    // names chosen for this side.
                                    var target = PowerBIServiceContext.Instance.ExportPowerBIReport(new Guid(report.Source_Workbook_id), new Guid(report.Source_Project_Id), "PDF",Settings.TimeOut, cancellationToken, bIModel, report.SourceBookmarkData, report.SourceBookmark_Name, true, roles, isServer, report.Source_PageNames);

                                    target.Wait();
                                    reportData = target.Result;
                                }
                            }
                            catch (Exception ex)
                            {
                                // Because Wait wraps failures, the service error is read from
                                // InnerException. A "PowerBIEntityNotFound" message is treated as
                                // a stale report id: Retry_For_Report_Id gets the report name
                                // together with the stored ids, and its result replaces
                                // reportData.
                                if (ex.InnerException.Message.Contains("PowerBIEntityNotFound"))
                                {
                                    reportData = null;
                                    report.Message = ex.InnerException.Message;
                                    reportData = Retry_For_Report_Id(report,report.Source_Workbook_id, report.Source_PageNames, report.Source_Project_Id, bIModel,report.Source_Name,cancellationToken, roles, isServer,report_type, report.SourceBookmarkData, report.SourceBookmark_Name);

                                    // When report.Message is still set after the retry,
                                    // Update_Report_Id is handed to ApplicationDispatcher rather
                                    // than run inline on this path.
                                    if (!string.IsNullOrEmpty(report.Message))
                                    {
                                        ApplicationDispatcher.Instance.Dispatch(() =>
                                        {
                                            Update_Report_Id(report, report_type, bIModel);
                                           
                                        });
                                    }

                                }
                                else
                                {
                                    // Any other export error leaves no data, and the service
                                    // message is stored on the report for the caller to show.
                                    reportData = null;
                                    report.Message = ex.InnerException.Message;
                                }
                            }
                        }

                        else if (report_type.ToUpper() == "TARGET_REPORT")
                        {
                            // Target side of the PDF export; it mirrors the source branch with the
                            // Target_ fields.
                            bool isServer = false;
                            List<EffectiveIdentity> roles = new List<EffectiveIdentity>(); 
                            EffectiveIdentity effectiveIdentity = new EffectiveIdentity();
                            if (bIModel.App_Type.Equals(PowerBiAppType.EMBED) && report.Target_UserandRoles != null)
                            {
                                isServer = true;
                                List<string> roleNames = new List<string>();
                                if (report.Target_UserandRoles.Roles.Count() > 0)
                                {
                                    if (!report.Model_type.Equals(BIModelType.PaginatedReport))
                                    {
                                        foreach (var item in report.Target_UserandRoles.Roles.Split(','))
                                        {
                                            if (!report.Target_UserandRoles.Roles.Equals("Choose Role(s)..."))
                                            {
                                                roleNames.Add(item.Trim());
                                            }

                                        }


                                        effectiveIdentity = new EffectiveIdentity(report.Target_UserandRoles.UserName, null, new List<string>()
                                        {
                                            report.Target_DatasetId
                                        }, roleNames);
                                        roles.Add(effectiveIdentity);
                                    }
                                    else
                                    {
                                        effectiveIdentity = new EffectiveIdentity(report.Target_UserandRoles.UserName, null, null, null);

                                        roles.Add(effectiveIdentity);
                                    }
                                }
                                   
                            }
                            CancellationToken cancellationToken = new CancellationToken();

                          
                            try
                            {
                               if (report.Model_type.Equals(BIModelType.PaginatedReport))
                                {
                                    var target = PowerBIServiceContext.Instance.Export_Paginated_Report(new Guid(report.Target_Workbook_id), new Guid(report.Target_Project_Id), "PDF",Settings.TimeOut, cancellationToken, bIModel, roles, isServer);

                                    target.Wait();
                                    report.Target_Data = target.Result;
                                    reportData = report.Target_Data;

                                }
                                else
                                {
                                    var target = PowerBIServiceContext.Instance.ExportPowerBIReport(new Guid(report.Target_Workbook_id), new Guid(report.Target_Project_Id), "PDF",Settings.TimeOut, cancellationToken, bIModel, report.TargetBookmarkData, report.TargetBookmark_Name, true, roles, isServer, report.Target_PageNames);

                                    target.Wait();
                                    reportData = target.Result;
                                }
                            }
                            catch (Exception ex)
                            {
                                // Unlike the source branch, the target branch logs every export
                                // exception before classifying it.
                                Logger4Net.WriteException(ex);
                                if (ex.InnerException.Message.Contains("PowerBIEntityNotFound"))
                                {
                                    reportData = null;
                                    report.Message = ex.InnerException.Message;

                                    // Same stale-id retry as the source side, with the target
                                    // workbook, project, page names, name and bookmarks.
                                    reportData = Retry_For_Report_Id(report, report.Target_Workbook_id, report.Target_PageNames, report.Target_Project_Id, bIModel, report.Target_Name, cancellationToken, roles, isServer, report_type, report.TargetBookmarkData, report.TargetBookmark_Name);

                                    if (!string.IsNullOrEmpty(report.Message))
                                    {
                                        ApplicationDispatcher.Instance.Dispatch(() =>
                                        {
                                            Update_Report_Id(report, report_type, bIModel);
                                           
                                        });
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
                        // Both branches clear the data in the same way; the message is taken as
                        // described in the comment below.
                        if (report_type.ToUpper() == "SOURCE_REPORT")
                        {
                            reportData = null;
                        }
                        else
                        {
                            reportData = null;
                        }
                        // This is reached for failures outside the inner try, for example a Guid
                        // that cannot be parsed from the workbook or project id, which has no
                        // inner exception.
                        report.Message = (ex.InnerException ?? ex).Message;
                    }
                }
                else
                {
                    // The non-PDF POWER_BI path queries data through Get_Power_BI_TestCase. That
                    // call stores its output in report.Source_Data and report.Source_Message,
                    // which are cleared first so that a result from an earlier run cannot be
                    // returned.
                    if (report_type.ToUpper() == "SOURCE_REPORT")
                    {
                        try
                        {
                            report.Source_Message = string.Empty;
                            report.Source_Data = null;

                            await report.Get_Power_BI_TestCase(Test_Plan, report_type, report.Data_ResultSet, MaxRowsCount, false, true, report.Source_BrowserControl, report.Source_UserandRoles, report.Source_DatasetId);

                            reportData = report.Source_Data;
                            msg = report.Source_Message;
                        }
                        catch (Exception ex)
                        {
                            // report.Message is set before the retry. In this path the re-run only
                            // happens if Retry_For_Report_Id_Data clears that message, which is
                            // the opposite of the PDF path, where a remaining message triggers
                            // Update_Report_Id.
                            Logger4Net.WriteException(ex);
                            report.Message = ex.Message.ToString();


                            try
                            {
                                // ex.ToString() includes inner exceptions, so the marker is found
                                // even when the service error is wrapped.
                                if (ex.ToString().Contains("PowerBIEntityNotFound"))
                                {
                                    reportData = null;
                                    Retry_For_Report_Id_Data(report, report.Source_Workbook_id, report.Source_Project_Id, bIModel, report.Source_Name, report_type);

                                    if (string.IsNullOrEmpty(report.Message))
                                    {
                                    Task task = report.Get_Power_BI_TestCase(Test_Plan, report_type, report.Data_ResultSet, MaxRowsCount, false, true, report.Source_BrowserControl, report.Source_UserandRoles, report.Source_DatasetId);
                                    // The retry blocks on the task instead of awaiting it, inside
                                    // this catch block.
                                    task.Wait();

                                    reportData = report.Source_Data;
                                    msg = report.Source_Message;
                                    }

                                }
                            }
                            catch (Exception ex2)
                            {
                                // Failures of the retry itself leave the method and reach the
                                // caller; no message is set here.
                                throw ex2;
                            }


                        }
                    }
                    // This is a separate if, not an else-if, but only one side name can match, so
                    // at most one of the two blocks runs.
                    if (report_type.ToUpper() == "TARGET_REPORT")
                    {
                        try
                        {
                            report.Target_Message = string.Empty;
                            report.Target_Data = null;

                            await report.Get_Power_BI_TestCase(Test_Plan, report_type, report.Data_ResultSet, MaxRowsCount, false, true, report.Target_BrowserControl, report.Target_UserandRoles, report.Target_DatasetId);

                            reportData = report.Target_Data;
                            // msg is still empty here, so += gives the same result as assignment.
                            msg += report.Target_Message;
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                            try
                            {
                               

                                if (ex.ToString().Contains("PowerBIEntityNotFound"))
                                {
                                    reportData = null;
                                    // The target side records the exception message only when the
                                    // stale-id marker is found. Other target data errors are just
                                    // logged.
                                    report.Message = ex.Message.ToString();
                                    Retry_For_Report_Id_Data(report, report.Target_Workbook_id, report.Target_Project_Id, bIModel, report.Target_Name, report_type);

                                    if (string.IsNullOrEmpty(report.Message))
                                    {
                                        Task task = report.Get_Power_BI_TestCase(Test_Plan, report_type, report.Data_ResultSet, MaxRowsCount, false, true, report.Target_BrowserControl, report.Target_UserandRoles, report.Target_DatasetId);
                                        task.Wait();
                                        reportData = report.Target_Data;
                                        msg = report.Target_Message;
                                    }
                                }
                            }
                            catch (Exception ex2)
                            {
                                throw ex2;
                            }
                        }
                    }
                }
            }


            else if (bIModel.BI_Type.softwareType == BISoftware.TABLEAU)
            {
                // TABLEAU needs a path. Without one, reportData stays null.
                if (!string.IsNullOrEmpty(path))
                {
                    bool toggleON = false;
                    // A missing or unparsable "UseTabCMD" value leaves toggleON false, which
                    // selects the service/browser export below.
                    bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["UseTabCMD"].ToString(), out toggleON);
                    if (toggleON)
                    {
                        // Empty entries are kept, so the segment indices count from the leading
                        // slash. Example: "/views/Superstore/sheets/Overview" splits into ["",
                        // "views", "Superstore", "sheets", "Overview"]. Segments 2 and 4 give
                        // "Superstore/Overview", then "Superstore/Overview?:refresh=yes". A path
                        // with fewer than three segments leaves the view empty and adds no refresh
                        // flag.
                        string[] parsedURL = path.Split(new string[] { @"/" }, StringSplitOptions.None);
                        string schema = bIModel.Bi_namespace_display;
                        // A namespace shown as "DEFAULT" maps to an empty site name for tabcmd's
                        // -t option.
                        if (schema.ToUpper().Trim() == "DEFAULT")
                        {
                            schema = string.Empty;
                        }
                        string combinedParsedUrl = string.Empty;
                        for (int i = 0; i < parsedURL.Length; i++)
                        {
                            if (i == 2)
                            {
                                combinedParsedUrl = parsedURL[i];
                            }
                            if (i == 4)
                            {
                                combinedParsedUrl = combinedParsedUrl + "/" + parsedURL[i];
                            }
                        }
                        if (!string.IsNullOrEmpty(combinedParsedUrl))
                        {
                            combinedParsedUrl = combinedParsedUrl + @"?:refresh=yes";
                        }
                        string reportParameters = parameters;
                        if (!string.IsNullOrEmpty(reportParameters))
                        {
                            // Stored parameters are URL-encoded, so they are decoded before being
                            // placed into the tabcmd view argument.
                            combinedParsedUrl = combinedParsedUrl + @"&" + HttpUtility.UrlDecode(reportParameters);
                        }
                        // Unknown formats are forced to PDF and written back to
                        // report.DefaultFormat. This also means the DATA conversion at the end of
                        // the method is skipped for them.
                        string format = ".csv";

                        if (report.DefaultFormat.ToUpper().Trim().ToUpper() == "PDF")
                        {
                            format = ".pdf";
                        }
                        else if (report.DefaultFormat.ToUpper().Trim().ToUpper() == "DATA")
                        {
                            format = ".csv";
                        }
                        else
                        {
                            report.DefaultFormat = "PDF";
                            format = ".pdf";
                        }

                        string outputFilePath = string.Empty;
                        // Each export writes to a new GUID-named file under
                        // AppDirectory\DataCompare, so concurrent runs do not share an output
                        // file.
                        string tempCXPath = System.IO.Path.Combine(ConfigurationHelper.AppDirectory, "DataCompare");
                        if (!Directory.Exists(tempCXPath))
                        {
                            Directory.CreateDirectory(tempCXPath);
                        }
                        String newfilename = Guid.NewGuid() + format;

                        outputFilePath = System.IO.Path.Combine(tempCXPath, newfilename);

                        // Selenium connections with custom credentials log in against
                        // Additional_url; all others use Url.
                        Uri serverUri = new Uri(bIModel.Url);
                        if (bIModel.IsSeleniumConnection && bIModel.UseCustomCredentials)
                        {
                            serverUri = new Uri(bIModel.Additional_url);
                        } 
                        else
                        {
                            serverUri = new Uri(bIModel.Url);
                        }
                        string server_url = serverUri.Scheme + Uri.SchemeDelimiter + serverUri.Host + ":" + serverUri.Port;

                        // User name and password pass through QuoteCommandArgument. The debug log
                        // lines repeat the commands with the password masked.
                        string command = "tabcmd login -s " + server_url + " -u " + QuoteCommandArgument(bIModel.UserName) + " -p " + QuoteCommandArgument(bIModel.Password);
                        Logger4Net.Write(LogLevel.Debug, "tabcmd login -s " + server_url + " -u " + bIModel.UserName + " -p <password> ");
                        string exportComand = string.Empty;
                        exportComand = "tabcmd export -t " + QuoteCommandArgument(schema) + " " + QuoteCommandArgument(combinedParsedUrl) + " --csv " + " -f " + QuoteCommandArgument(outputFilePath) + " --password " + QuoteCommandArgument(bIModel.Password) + " --timeout " + Settings.TimeOut;
                        Logger4Net.Write(LogLevel.Debug, "tabcmd export -t \"" + schema + "\" \"" + combinedParsedUrl + "\" --csv " + " -f \"" + outputFilePath + "\" --password \"<password>\" --timeout " + Settings.TimeOut);


                        var Log_filePath = System.IO.Path.Combine(ConfigurationHelper.ExecutingDirectory, "Log.log");
                        Logger4Net.Write(LogLevel.Debug, "TabCMD Log :");
                        // Login and export run in one cmd /C line joined by "&", so the export
                        // starts even if login fails. Both append their console output to Log.log
                        // in the executing directory, and the repository's TabCmdPath is passed to
                        // ExecuteCommand.
                        TableauServiceContext.Instance.ExecuteCommand("cmd", @"/C " + command + " >> \"" + Log_filePath + "\" & " + exportComand + " >> \"" + Log_filePath + "\" &  exit ", TreeModelData.Instance.SelectedRepository.TabCmdPath, true);
                        Logger4Net.Write(LogLevel.Debug, "TabCMD Log :");
                        // If tabcmd produced no file, ReadAllBytes throws FileNotFoundException,
                        // which is not caught in this method.
                        reportData = System.IO.File.ReadAllBytes(outputFilePath);
                        parameters = reportParameters;
                    }
                    else//Export call
                    {
                        // The model type is taken per side, because source and target can be
                        // different Tableau object types.
                        BIModelType model_type = report.Source_ModelType;
                        if (report_type.ToUpper() == "TARGET_REPORT")
                        {
                            model_type = report.Target_ModelType;
                        }
                        string contextValue = string.Empty;
                        // TableauView: selected filters and parameters are added to the URL built
                        // earlier by GetTableauUrl, then the view is fetched with the
                        // Additional_cookie session.
                        if (model_type == BIModelType.TableauView)//export
                        {
                            byte[] FiltersData = null;
                            List<TableauParameter> TableauParameters = new List<TableauParameter>();
                            if (report_type.ToUpper() == "SOURCE_REPORT")
                            {
                                FiltersData = report.SourceFiltersData;
                                TableauParameters = report.SourceParametersCollection;

                            }
                            else if (report_type.ToUpper() == "TARGET_REPORT")
                            {
                                FiltersData = report.TargetFiltersData;
                                TableauParameters = report.TargetParametersCollection;
                            }
                            if (FiltersData != null && FiltersData.Length > 0)
                            {
                                string filtersJSON = Encoding.UTF8.GetString(FiltersData);

                                // Filters are stored as UTF-8 JSON and read with
                                // FilterValueConverter. Only entries marked Selected with a
                                // non-empty GetValues() result are appended, as "&name=values",
                                // without further escaping here.
                                List<TableauFilter> content = JsonConvert.DeserializeObject<List<TableauFilter>>(filtersJSON, new FilterValueConverter());
                                List<TableauFilter> filters = content.Where(f => f.Selected).ToList();
                                if (filters.Count > 0)
                                {
                                    StringBuilder sb = new StringBuilder(url);
                                    foreach (TableauFilter filter in filters)
                                    {
                                        string filterValues = filter.GetValues();
                                        if (!string.IsNullOrEmpty(filterValues))
                                            sb.Append(string.Format("&{0}={1}", filter.Name, filterValues));
                                    }
                                    url = sb.ToString();
                                }
                            }
                            if (TableauParameters != null)
                            {

                                StringBuilder sb = new StringBuilder(url);
                                // Parameter values are escaped with Uri.EscapeDataString. Example:
                                // Region = "North East" appends "&Region=North%20East". Parameters
                                // with a null CurrentValue or an empty value are skipped.
                                foreach (TableauParameter parameter in TableauParameters.Where(p => p.Selected).ToList())
                                {
                                    if (parameter.CurrentValue != null && !string.IsNullOrEmpty(parameter.CurrentValue.value.ToString()))
                                        sb.Append(string.Format("&{0}={1}", parameter.Name, Uri.EscapeDataString(parameter.CurrentValue.value.ToString())));
                                }
                                url = sb.ToString();
                            }
                            reportData = TableauServiceContext.Instance.GetHTMLReportDocumentData(bIModel, url, Settings.TimeOut, bIModel.Additional_cookie, ref contextValue);
                        }
                        else if (model_type == BIModelType.SAPWebIReport)
                        {
                            // SAPWebIReport under a TABLEAU connection is read by a browser-driven
                            // run. tableau_content_url is then assigned on the object returned by
                            // Clone(), not on the report's stored connection reference.
                            BIModel myDBConnection = (BIModel)report.BICONN_ID_ONE.Clone();
                            string[] url_param = path.Split('/');

                            // The sheet name is the last path segment. Example: Source_Parameters
                            // "a=1", sheet "Sales Map", 5000 rows and refresh on give
                            // "a=1&sheetName=Sales+Map&maxrows=5000&:refresh=yes", because
                            // UrlEncode turns the space into "+".
                            string sheetName = url_param.Last();
                            string parameter = string.Format("{0}&sheetName={1}&maxrows={2}&:refresh={3}", report.Source_Parameters, HttpUtility.UrlEncode(sheetName), MaxRowsCount, (report.RefreshSourceReportData ? "yes" : "no"));
                            if (report_type.ToUpper() == "TARGET_REPORT")
                            {
                                myDBConnection = (BIModel)report.BICONN_ID_TWO.Clone();
                                parameter = string.Format("{0}&sheetName={1}&maxrows={2}&:refresh={3}", report.Target_Parameters, HttpUtility.UrlEncode(sheetName), MaxRowsCount, (report.RefreshTargetReportData ? "yes" : "no"));
                            }
                                
                            // The content URL is the path without the sheet. If the part after
                            // "/sheets/" has three segments, the last one is dropped as well.
                            // Example: ".../sheets/A/B/C/Sheet1" becomes ".../sheets/A/B/C" and
                            // then ".../sheets/A/B". Without "/sheets/", IndexOf returns -1 and
                            // the offset becomes 7.
                            myDBConnection.tableau_content_url = path.Substring(0, path.LastIndexOf('/'));

                            int startIndex = myDBConnection.tableau_content_url.IndexOf("/sheets/") + 8;
                            var restParameters = myDBConnection.tableau_content_url.Substring(startIndex, myDBConnection.tableau_content_url.Length - startIndex);
                            if (restParameters.Split('/').Length == 3)
                            {
                                myDBConnection.tableau_content_url = myDBConnection.tableau_content_url.Substring(0, myDBConnection.tableau_content_url.LastIndexOf('/'));
                            }

                            TableauDataService dataSource = new TableauDataService();


                            // The step table for the browser run is built from this connection,
                            // side and parameter string before any browser is chosen.
                            DataTable csvOuptutParams = GetSeleniumStepsForRun(report, myDBConnection, report_type, parameter);
                            object criticalDataContainer = null;
                           
                            
                            // The engine follows the connection's SelectedBrowser: headless
                            // CefSharp, Edge or the WPF browser. Any other value calls
                            // GetSheetDataFromViz. Each engine is expected to return a
                            // Dictionary<string, object>.
                            if (myDBConnection.SelectedBrowser == Browser.CefSharp)
                            {
                                var reportName = report_type.ToUpper() == "TARGET_REPORT" ? report.Target_Name : report.Source_Name;
                                criticalDataContainer = dataSource.ExecuteUsing_Cefsharp_HeadlessBrowser(myDBConnection, csvOuptutParams, $"{Test_Plan.Id}_{report.TestCaseId }_{reportName}", null);
                            }
                            else if (myDBConnection.SelectedBrowser == Browser.Edge)
                            {
                                // Edge and WPF runs register BrowserPoolCallbackMessage and a
                                // side-specific PostMessage callback. Edge run names also get a
                                // new GUID, so every run name is unique.
                                report.BrowserPoolDelegate = BrowserPoolCallbackMessage;
                                var reportName = report_type.ToUpper() == "TARGET_REPORT" ? report.Target_Name : report.Source_Name;
                                if (report_type.ToUpper() == "TARGET_REPORT")
                                {
                                    report.Target_PostCallBack = new Selvivik.Common.DelegateFactory.PostMessageDelegate(report.Target_PostMessage);
                                    criticalDataContainer = dataSource.ExecuteUsing_EdgeBrowser(myDBConnection, csvOuptutParams, string.Empty, $"{Test_Plan.Id}_{report.TestCaseId }_{reportName + Guid.NewGuid().ToString()}", false, report.Target_BrowserControl, report.Target_PostCallBack);
                                }
                                else
                                {
                                    report.Source_PostCallBack = new Selvivik.Common.DelegateFactory.PostMessageDelegate(report.Source_PostMessage);
                                    criticalDataContainer = dataSource.ExecuteUsing_EdgeBrowser(myDBConnection, csvOuptutParams, string.Empty, $"{Test_Plan.Id}_{report.TestCaseId }_{reportName + Guid.NewGuid().ToString()}", false, report.Source_BrowserControl, report.Source_PostCallBack);

                                }
                            }
                            else if (myDBConnection.SelectedBrowser == Browser.WPFBrowser)
                            {
                                report.BrowserPoolDelegate = BrowserPoolCallbackMessage;
                                var reportName = report_type.ToUpper() == "TARGET_REPORT" ? report.Target_Name : report.Source_Name;
                                int timeout = 0;
                                // The WPF browser timeout comes from "SeleniumBrowserTimeOut". It
                                // becomes 0 when the value does not parse.
                                int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out timeout);
                                BrowserProperties browserProperties = new BrowserProperties(Guid.NewGuid().ToString(), myDBConnection.SelectedBrowser, timeout, myDBConnection.Mapping);
                                if (report_type.ToUpper() == "TARGET_REPORT")
                                {

                                    report.Target_PostCallBack = new Selvivik.Common.DelegateFactory.PostMessageDelegate(report.Target_PostMessage);
                                    criticalDataContainer = dataSource.ExecuteUsing_Cefsharp_WPFBrowser(myDBConnection, browserProperties, csvOuptutParams, string.Empty, false, report.Target_PostCallBack);
                                }
                                else
                                {
                                    report.Source_PostCallBack = new Selvivik.Common.DelegateFactory.PostMessageDelegate(report.Source_PostMessage);
                                    criticalDataContainer = dataSource.ExecuteUsing_Cefsharp_WPFBrowser(myDBConnection, browserProperties, csvOuptutParams, string.Empty, false, report.Source_PostCallBack);

                                }

                            }
                            else
                            {
                                criticalDataContainer = dataSource.GetSheetDataFromViz(myDBConnection, parameter, csvOuptutParams);
                            }

                            // The code relies on the container being a Dictionary, and reads only
                            // its "responseData" entry for the data.
                            Dictionary<string, object> tempresponse = criticalDataContainer as Dictionary<string, object>;
                            var serviceCallError = tempresponse.ContainsKey("Error") ? true : false;

                            

                            Dictionary<string, object> csvDataResponse = new Dictionary<string, object>();
                            if (tempresponse.ContainsKey("responseData"))
                            {

                                // Edge may return responseData as JSON text or as key/value pairs.
                                // JSON is tried first, then the pair collection. If both fail,
                                // csvDataResponse stays empty and the missing-data message below
                                // is produced.
                                if (myDBConnection.SelectedBrowser == Browser.Edge)
                                {
                                    try
                                    {
                                        csvDataResponse = JsonConvert.DeserializeObject<Dictionary<string, object>>(tempresponse["responseData"].ToString());
                                    }
                                    catch
                                    {
                                        try
                                        {
                                            var responseData = tempresponse["responseData"] as ICollection<KeyValuePair<string, object>>;

                                            csvDataResponse = responseData.ToDictionary(e => e.Key, e => e.Value);
                                        }
                                        catch { }
                                    }
                                }
                                else
                                {
                                    var responseData = tempresponse["responseData"] as ICollection<KeyValuePair<string, object>>;

                                    csvDataResponse = responseData.ToDictionary(e => e.Key, e => e.Value);
                                }
                            }

                            // The data key is "<decoded sheet>_<result set in lower case>_Data".
                            // Example: sheet "Sales%20Map" with Data_ResultSet Summary looks up
                            // "Sales Map_summary_Data".
                            var result = report.Data_ResultSet.ToString().ToLower();
                            List<TableauParameter> updatedParams = new List<TableauParameter>();
                            if (csvDataResponse.ContainsKey(string.Format("{0}_{1}_Data", HttpUtility.UrlDecode(sheetName), result)))
                            {

                                var data = csvDataResponse[string.Format("{0}_{1}_Data", HttpUtility.UrlDecode(sheetName), result)];
                                if (data != null)
                                {
                                    try
                                    {
                                        // The value is serialised back to JSON. An empty array
                                        // "[]" counts as no data and leaves reportData null;
                                        // anything else becomes UTF-8 bytes.
                                        string temp = JsonConvert.SerializeObject(data);
                                        if (temp.Trim() == "[]")
                                        {
                                            temp = string.Empty;
                                        }

                                        if (!string.IsNullOrEmpty(temp))
                                        {
                                            reportData = Encoding.UTF8.GetBytes(temp);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger4Net.WriteException(ex);
                                    }
                                }

                            }
                            else
                            {
                                // Messages are appended with += and no separator, so repeated
                                // failures concatenate, e.g. "SUMMARY Data not downloaded for
                                // Sales Map".
                                report.Message += result.ToUpperInvariant() + " Data not downloaded for " + sheetName;
                            }

                        }
                    }

                }
            }

            // Convert the data array to a datatable
            if (report.DefaultFormat.ToUpper().Equals("DATA"))
            {
                // Non-empty DATA bytes are written to a GUID-named file under AppDirectory\TEMP,
                // read back, parsed into a DataTable capped at MaxRowsCount, and re-emitted as
                // fully quoted CSV.
                if (reportData != null && reportData.Length > 0)
                {
                    string filePath = System.IO.Path.Combine(ConfigurationHelper.AppDirectory, "TEMP");
                    string csvFilePath = System.IO.Path.Combine(filePath, Guid.NewGuid()+ ".csv");

                    // The GUID name makes a clash unlikely. If the file already exists, the bytes
                    // skip normalisation and go straight to parsing.
                    if (!System.IO.File.Exists(csvFilePath))
                    {
                        if (!Directory.Exists(filePath))
                        {
                            Directory.CreateDirectory(filePath);
                        }
                        try
                        {

                            using (FileStream _outputDateFileStream = new FileStream(csvFilePath, FileMode.Create, FileAccess.Write))
                            {
                                _outputDateFileStream.Write(reportData, 0, reportData.Length);
                                _outputDateFileStream.Close();
                            }
                        reportData = System.IO.File.ReadAllBytes(csvFilePath);

                        // The table is parsed with the row limit, and the loop below enforces the
                        // same limit again while writing.
                        DataTable returnDataTable = ByteDataHelper.ReadToDataTable(reportData, MaxRowsCount);
                            StringBuilder sb = new StringBuilder("");
                            // Header names are wrapped in quotes with inner quotes doubled.
                            // Example: He said "hi" becomes "He said ""hi""".
                            IEnumerable<string> columnNames = returnDataTable.Columns.Cast<DataColumn>().
                                              Select(column => "\"" + column.ColumnName.ToString().Replace("\"", "\"\"") + "\"");
                       
                            bool fieldWithComma = true;
                            // bool.TryParse writes false on failure, so a missing or unparsable
                            // "Replacecommaincsv" value turns the initial true into false.
                            bool.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["Replacecommaincsv"].ToString(), out fieldWithComma);
                            if(fieldWithComma)
                        {
                            // Only header names are changed. Commas become underscores after
                            // quoting, e.g. "Sales, Net" becomes "Sales_ Net"; field values keep
                            // their commas inside quotes.
                            columnNames = columnNames.Select(name => name.Replace(',', '_'));
                        }
                        // A table with no columns leaves the builder empty, so reportData becomes
                        // a zero-length array.
                        if (columnNames.Count() > 0)
                        {
                            sb.AppendLine(string.Join(",", columnNames));

                            int count = 0;
                            foreach (DataRow row in returnDataTable.Rows)
                            {
                                // Every field is quoted and its quotes doubled; DBNull converts to
                                // an empty string.
                                IEnumerable<string> fields = row.ItemArray.Select(field =>
                                  "\"" + field.ToString().Replace("\"", "\"\"") + "\"");
                                sb.AppendLine(string.Join(",", fields));
                                count++;
                                // count is checked after each row is written. Example:
                                // MaxRowsCount 2 writes the header plus two rows.
                                if (count >= MaxRowsCount)
                                    break;
                            }
                        }

                        // On any failure above, the exception is only logged, and reportData keeps
                        // whatever bytes it held at that moment.
                        reportData = Encoding.UTF8.GetBytes(sb.ToString());
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                        }
                    }

                }
                else
                {
                    // Null or empty DATA results return the raw value directly, without a
                    // DataTable.
                    r.Add(reportData);
                    if (!string.IsNullOrEmpty(msg))
                    {
                        r.Add(msg);
                    }
                    return r;

                }
                if (reportData != null)
                {
                    try
                    {

                        // The normalised CSV is parsed again. On failure the empty table created
                        // at the start is kept, so the caller still gets a table.
                        dataTable = ByteDataHelper.ReadToDataTable(reportData, MaxRowsCount);
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                }

                // The table name is set again because dataTable may have been replaced by the
                // parsed table, which does not carry the name set earlier.
                if (report_type.ToUpper() == "SOURCE_REPORT")
                {
                    dataTable.TableName = "SOURCE_REPORT";
                }
                else if (report_type.ToUpper() == "TARGET_REPORT")
                {
                    dataTable.TableName = "TARGET_REPORT";
                }

                if (dataTable != null)
                {
                    foreach (DataColumn col in dataTable.Columns)
                    {
                        // Column names are trimmed, e.g. " Region " becomes "Region". DataTable
                        // throws DuplicateNameException if two columns trim to the same name.
                        col.ColumnName = col.ColumnName.Trim();
                    }
                }

                // The DATA result is the table, followed by the message only when one exists.
                r.Add(dataTable);
                if (!string.IsNullOrEmpty(msg))
                {
                    r.Add(msg);
                }
                return r;
            }

            // PDF and other non-DATA formats return the bytes as fetched, which can be null.
            r.Add(reportData);
            if (!string.IsNullOrEmpty(msg))
            {
                r.Add(msg);
            }
            return r;
        }

        /// <summary>
        /// Double quotes inside the value are removed rather than escaped, and null becomes an
        /// empty quoted argument. Example: ab"c gives "abc", and null gives "".
        /// </summary>
        private static string QuoteCommandArgument(string value)
        {
            return "\"" + (value ?? string.Empty).Replace("\"", string.Empty) + "\"";
        }
    }
}
