/*
 * Fetches the benchmark content of one side, source or target, of a data-compare report from the
 * BI platform its connection points to, and passes the bytes to EvaluateData. The side is chosen
 * by report_type, which selects that side's connection, parameters, path, catalog id and model
 * type; a platform URL is then built and the code branches on the connection's software type.
 * Business Objects and MicroStrategy use HTTP downloads, BI Publisher, Cognos and Power BI go
 * through their service contexts, and Tableau runs either tabcmd on the command line or a scripted
 * browser. Several branches also write results back into the report (side data, parameters,
 * Message) and into the shared DataCompare_Model (filters, marks, parameters).
 * QuoteCommandArgument wraps each value placed into the tabcmd command line.
 */
namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Web;
    using Selvivik.ArchitectedInterfaces;
    using Selvivik.Common;
    using Selvivik.Common.Behaviors;
    using Selvivik.Common.Configuration;
    using Selvivik.Common.Events;
    using Selvivik.Common.Logging;
    using Selvivik.CommonControls.Converter;
    using Selvivik.CommonControls.Model.DataCompare;
    using Selvivik.Data;
    using Selvivik.Entities;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;

    public partial class ReportViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// report_type is compared after ToUpper against "SOURCE_REPORT" and "TARGET_REPORT". Any
        /// other value leaves modal null, so the first modal.BI_Type read throws and the outer
        /// catch only logs it. action is used only when Selenium steps are built for the Tableau
        /// browser path. Exceptions that reach the outer catch skip EvaluateData entirely.
        /// </summary>
        public async Task Get_Data_Async(DataCompareModel report, string report_type, string action)
        {
            try
            {
                // Sets the row cap. A positive Settings.DisplayRowsCount wins; otherwise the
                // config value is used. For example, DisplayRowsCount 0 with config "500" gives
                // 500. The cap feeds BI Publisher, Business Objects, Cognos, Power BI and the
                // Tableau sheet parameters.
                int maxRowsCount = Settings.DisplayRowsCount;
                if (maxRowsCount <= 0)
                {
                    // A value that does not parse leaves maxRowsCount at 0, because TryParse
                    // writes 0 when it fails.
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out maxRowsCount);
                }
                ConfigurationHelper.SetCultureSettings();

                // These defaults stay in place only if report_type matches neither case in the
                // switch below.
                BIModel modal = null;
                string Parameter_string = string.Empty;
                BIModelType model_type = BIModelType.WEB_INTELLIGENCE;
                string path = string.Empty;
                string catalog = string.Empty;

                byte[] reportData = null;

                // The busy indicator and the busy-cursor event are raised before any fetch. In
                // this method the indicator is switched off only in the Power BI failure branches,
                // through the dispatcher. The success paths and the outer catch leave it on.
                this.Is_BusyModel.SetBusyIndicator(true, "Loading Source Report...");
                TestPlan busy = this.Test_Plan;
                CommonEventArgs e = new CommonEventArgs();
                e.Data = this.Test_Plan;
                e.IsBusy = true;
                EventsHandler.RaiseOnBusyCursorChanged(busy, e);
                // Each case copies the matching side's connection, parameter string, path, catalog
                // CUID and model type into locals, so the platform branches below do not depend on
                // the side.
                switch (report_type.ToUpper())
                {
                    case "SOURCE_REPORT":
                        modal = report.BICONN_ID_ONE;
                        Parameter_string = report.Source_Parameters;
                        path = report.Source_Path;
                        catalog = report.Source_SAP_REPORT_CUID;
                        model_type = report.Source_ModelType;
                        break;
                    case "TARGET_REPORT":
                        modal = report.BICONN_ID_TWO;
                        Parameter_string = report.Target_Parameters;
                        path = report.Target_Path;
                        catalog = report.Target_SAP_REPORT_CUID;
                        model_type = report.Target_ModelType;
                        break;
                }

                // The URL is used only by the Business Objects and MicroStrategy downloads and by
                // the Tableau PDF benchmark. BI Publisher, Cognos and Power BI fetch through their
                // own service calls and ignore it.
                string url = string.Empty;
                if (modal.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                {
                    // This branch tests report.Model_type, not the side's model_type. Publications
                    // get a published-report URL, and every other model type gets the regular
                    // document URL.
                    if (report.Model_type != BIModelType.BO_Publication)
                        url = GetUrl(modal, path, report.DefaultFormat);
                    else
                        url = GetPublishedReportUrl(modal, path, report.DefaultFormat);
                }
                else if (modal.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                {
                    url = GetSAPUrl(modal, catalog, report.DefaultFormat);
                }
                else if (modal.BI_Type.softwareType == BISoftware.TABLEAU)
                {
                    // The Tableau URL is built from the whole report and the side name, not only
                    // from the path.
                    url = DataCompareLib.Instance.GetTableauUrl(modal, report, report_type, report.DefaultFormat);
                }
                else if (modal.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                {
                    // MicroStrategy receives the parameter string while its URL is built. This is
                    // why the append below skips this platform.
                    url = GetMicroStrategyUrl(modal, catalog, Parameter_string, report.DefaultFormat);
                }

                // Micro Strategy and Tableau handle their parameters themselves
                if (modal.BI_Type.softwareType != BISoftware.MICROSTRATEGY && modal.BI_Type.softwareType != BISoftware.TABLEAU && !string.IsNullOrEmpty(Parameter_string))
                {
                    // The string is appended exactly as stored, without encoding. For example, url
                    // "X" and parameters "p=1&q=2" give "X&p=1&q=2".
                    url = url + "&" + Parameter_string; //Add the user-defined parameters to the url
                }

                if (modal.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                {
                    #region Getting data from Web
                    // The format check ignores case. "DATA" goes through DownloadCsvData with the
                    // connection's main Cookie, and any other format is downloaded as file bytes
                    // with that same cookie.
                    if (report.DefaultFormat.ToUpper().Equals("DATA"))
                    {
                        reportData = DownloadCsvData(report, url, modal.Cookie, report_type);
                    }
                    else
                    {
                        reportData = Entities.Cookie_Container.Download11GFileBytes(url, modal.Cookie, Settings.TimeOut, modal, model_type);
                    }
                    #endregion
                }
                else if (modal.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                {
                    #region Getting data from Web
                    // A whitespace-only parameter string counts as empty. In that case the
                    // prompt-answer XML is fetched from the MicroStrategy service and appended
                    // with promptAnswerMode=1.
                    if (string.IsNullOrEmpty(Parameter_string.Trim()))
                    {
                        string message = string.Empty;
                        // The service reports through the ref message, which is logged at Info
                        // whether the fetch succeeded or not.
                        Parameter_string = MicroStrategyServiceContext.Instance.GetMicroStrategyParametersXML(modal, false, catalog, ref message);
                        Logger4Net.Write(LogLevel.Info, message);
                        if (Parameter_string != null && !string.IsNullOrEmpty(Parameter_string.ToString()))
                            url = url + "&promptAnswerMode=1&promptsAnswerXML=" + Parameter_string;

                        // The fetched XML is stored back on the side's parameters. A later call
                        // then finds the string non-empty and skips this lookup, unless the
                        // service returned null or empty.
                        if (report_type.ToUpper() == "SOURCE_REPORT")
                            report.Source_Parameters = Parameter_string;
                        else if (report_type.ToUpper() == "TARGET_REPORT")
                            report.Target_Parameters = Parameter_string;
                    }

                    if (report.DefaultFormat.ToUpper().Equals("DATA"))
                    {
                        // Unlike Business Objects, MicroStrategy downloads use Additional_cookie
                        // in both the DATA and file branches.
                        reportData = DownloadCsvData(report, url, modal.Additional_cookie, report_type);
                    }
                    else
                    {
                        reportData = Entities.Cookie_Container.Download11GFileBytes(url, modal.Additional_cookie, Settings.TimeOut, modal, model_type);
                    }
                    #endregion
                }
                else if (modal.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                {
                    #region Getting data from Bi Publisher
                    // BI Publisher returns the document bytes directly from its service, using the
                    // path, format, raw parameter string, row cap and timeout.
                    reportData = BIPublisherServiceContext.Instance.GetReportDocumentData(modal, path, report.DefaultFormat, Parameter_string, maxRowsCount, Settings.TimeOut);
                    #endregion
                }
                else if (modal.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                {
                    #region Getting data from BusinessObjects
                    Logger4Net.Write(LogLevel.Info, "In Benchmark");
                    if (!string.IsNullOrEmpty(path))
                    {
                        // The document id starts from the CUID lookup on the side's connection and
                        // may get a suffix taken from the path. For example, path "Sales_2021--Q1"
                        // splits on "--" into "Sales_2021", then on "_" into ["Sales","2021"],
                        // giving id + "_2021". A path with no "_" in its first part leaves the id
                        // unchanged.
                        string sapDocumentId = string.Empty;

                        if (report_type.ToUpper() == "SOURCE_REPORT")
                        {
                            sapDocumentId = SAPBOServiceContext.Instance.GetReportID(report.BICONN_ID_ONE, report.Source_SAP_REPORT_CUID);
                            // Empty pieces are dropped, so a path made only of "--" yields an
                            // empty array. Indexing it throws, and the outer catch handles the
                            // exception.
                            string _catalogue_name = path.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];
                            string[] words = _catalogue_name.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
                            if (words.Count() > 1)
                            { sapDocumentId = sapDocumentId + "_" + words[1]; }

                        }
                        else if (report_type.ToUpper() == "TARGET_REPORT")
                        {
                            sapDocumentId = SAPBOServiceContext.Instance.GetReportID(report.BICONN_ID_TWO, report.Target_SAP_REPORT_CUID);
                            string _catalogue_name = path.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];
                            string[] words = _catalogue_name.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
                            if (words.Count() > 1)
                            { sapDocumentId = sapDocumentId + "_" + words[1]; }
                        }

                        // The choice follows report.Model_type. Web Intelligence and workspaces
                        // use the report document call, and Crystal reports use the Crystal call.
                        // Any other model type leaves reportData null.
                        if (report.Model_type == BIModelType.WEB_INTELLIGENCE || report.Model_type == BIModelType.BO_WorkSpaces)
                        {
                            Logger4Net.Write(LogLevel.Info, "In Report Benchmark");
                            reportData = SAPBOServiceContext.Instance.GetReportDocumentData(modal, sapDocumentId, report.DefaultFormat, Parameter_string, maxRowsCount, report.Model_type, report.Is_New, Settings.TimeOut);
                        }
                        else if (report.Model_type == BIModelType.BO_Crystal_Report)
                        {
                            Logger4Net.Write(LogLevel.Info, "In Crystal Report Benchmark");
                            reportData = SAPBOServiceContext.Instance.GetCrystalReportData(modal, sapDocumentId, report.DefaultFormat, Parameter_string, maxRowsCount, report.Is_New, Settings.TimeOut);
                        }

                    }
                    #endregion
                }
                else if (modal.BI_Type.softwareType == BISoftware.COGNOS)
                {
                    #region Getting data from Cognos
                    // With an empty path nothing is fetched and reportData stays null. A missing
                    // catalog CUID is looked up from the path before the document call.
                    if (!string.IsNullOrEmpty(path))
                    {
                        if (string.IsNullOrEmpty(catalog))
                            catalog = CognosServiceContext.Instance.GetInfoObjectCUID(modal, path);

                        // Parameter_string is passed by ref, so the Cognos service may rewrite the
                        // local copy.
                        reportData = CognosServiceContext.Instance.GetReportDocumentData(modal, path, catalog, report.DefaultFormat, ref Parameter_string, maxRowsCount, Settings.TimeOut, report.Is_New);
                    }
                    #endregion
                }
                else if (modal.BI_Type.softwareType == BISoftware.POWER_BI)
                {
                    #region Getting data from PowerBI
                    // This comparison is case-sensitive, unlike the format checks elsewhere. Only
                    // the exact text "PDF" takes the export route; every other value runs
                    // Get_Power_BI_TestCase against the side's browser control.
                    if (report.DefaultFormat.Equals("PDF"))
                    {
                        try
                        {
                            if (report_type.ToUpper() == "SOURCE_REPORT")
                            {
                                // Message is cleared first, because after the retry below a
                                // non-empty Message is what decides whether the busy indicator is
                                // turned off.
                                report.Message = string.Empty;

                                // Effective identities apply only to EMBED connections whose
                                // source side has users and roles. isRestrictedUser is set as soon
                                // as that holds, even if the role handling below adds no identity.
                                var isRestrictedUser = false;
                                var identities = new List<Microsoft.PowerBI.Api.Models.EffectiveIdentity>();
                                if (modal.App_Type.Equals(PowerBiAppType.EMBED) && report.Source_UserandRoles != null)
                                {
                                    isRestrictedUser = true;
                                    Microsoft.PowerBI.Api.Models.EffectiveIdentity identity = new Microsoft.PowerBI.Api.Models.EffectiveIdentity();
                                    if (!report.Model_type.Equals(BIModelType.PaginatedReport))
                                    {
                                        List<string> roles = new List<string>();
                                        // Count() on a string counts characters, so this only
                                        // checks that the role text is non-empty. Empty role text
                                        // adds no identity, while isRestrictedUser stays true.
                                        if (report.Source_UserandRoles.Roles.Count() > 0)
                                        {
                                            var rolestrArray = report.Source_UserandRoles.Roles.Split(',');

                                            foreach (var item in rolestrArray)
                                            {
                                                // The whole Roles string is compared, not each item.
                                                // The placeholder text therefore produces an empty
                                                // role list, but the identity is still added. For
                                                // example, "Sales, Admin" gives ["Sales","Admin"].
                                                if (!report.Source_UserandRoles.Roles.Equals("Choose Role(s)..."))
                                                {
                                                    roles.Add(item.Trim());
                                                }
                                            }

                                            var username = report.Source_UserandRoles.UserName;
                                            var additionalRoles = roles;

                                            identity = new Microsoft.PowerBI.Api.Models.EffectiveIdentity(username: username, datasets: new List<string> { report.Source_DatasetId }, roles: additionalRoles);

                                            identities.Add(identity);
                                        }
                                    }
                                    else
                                    {
                                        identity = new Microsoft.PowerBI.Api.Models.EffectiveIdentity(username: report.Source_UserandRoles.UserName);
                                        identities.Add(identity);
                                    }
                                }

                                // A default-constructed token never signals cancellation, so each
                                // export ends only when it completes or when the service applies
                                // Settings.TimeOut.
                                CancellationToken cancellationToken = new CancellationToken();
                                try
                                {
                                    // Paginated reports use the paginated export with identities
                                    // only. Other reports also pass bookmark data, bookmark name
                                    // and page names. Each task is waited on synchronously, so a
                                    // failure arrives wrapped in an AggregateException; this is
                                    // why the catch reads InnerException.
                                    if (report.Model_type.Equals(BIModelType.PaginatedReport))
                                    {
                                        var sourceDataTask = PowerBIServiceContext.Instance.Export_Paginated_Report(new Guid(report.Source_Workbook_id), new Guid(report.Source_Project_Id), "PDF", Settings.TimeOut, cancellationToken, modal, identities, isRestrictedUser);
                                        sourceDataTask.Wait();

                                        report.Source_Data = sourceDataTask.Result;
                                        reportData = report.Source_Data;
                                    }
                                    else
                                    {
                                        var sourceDataTask = PowerBIServiceContext.Instance.ExportPowerBIReport(new Guid(report.Source_Workbook_id), new Guid(report.Source_Project_Id), "PDF", Settings.TimeOut, cancellationToken, modal, report.SourceBookmarkData, report.SourceBookmark_Name, true, identities, isRestrictedUser, report.Source_PageNames);
                                        sourceDataTask.Wait();

                                        report.Source_Data = sourceDataTask.Result;
                                        reportData = report.Source_Data;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // If the caught exception has no inner exception, reading its
                                    // Message throws inside this catch. The enclosing catch then
                                    // clears Source_Data.
                                    if (ex.InnerException.Message.Contains("PowerBIEntityNotFound"))
                                    {
                                        reportData = null;
                                        report.Message = ex.InnerException.Message;
                                        // On "PowerBIEntityNotFound", Retry_For_Report_Id gets the
                                        // ids, the report name, the identities and the bookmark
                                        // values. Its result replaces Source_Data even when it is
                                        // null.
                                        reportData = Retry_For_Report_Id(report, report.Source_Workbook_id, report.Source_PageNames, report.Source_Project_Id, modal, report.Source_Name, cancellationToken, identities, isRestrictedUser, report_type, report.SourceBookmarkData, report.SourceBookmark_Name);
                                        report.Source_Data = reportData;
                                        if (!string.IsNullOrEmpty(report.Message))
                                            ApplicationDispatcher.Instance.Dispatch(delegate ()
                                            {
                                                this.Is_BusyModel.SetBusyIndicator(false, "");
                                            });
                                    }
                                    else
                                    {
                                        reportData = null;
                                        report.Message = ex.InnerException.Message;
                                        ApplicationDispatcher.Instance.Dispatch(delegate ()
                                        {
                                            this.Is_BusyModel.SetBusyIndicator(false, "");
                                        });
                                    }
                                }
                            }
                            // The target export passes only bookmark data, with no bookmark name,
                            // identities, restriction flag or page names. The bytes land in
                            // report.Target_Data, and the local reportData given to EvaluateData
                            // stays null.
                            if (report_type.ToUpper() == "TARGET_REPORT")
                            {
                                var targetDataTask = PowerBIServiceContext.Instance.ExportPowerBIReport(new Guid(report.Target_Workbook_id), new Guid(report.Target_Project_Id), "PDF", Settings.TimeOut, new CancellationToken(), modal, report.TargetBookmarkData, null, true, null, false, null);
                                targetDataTask.Wait();

                                report.Target_Data = targetDataTask.Result;
                            }
                        }
                        catch (Exception ex)
                        {
                            // If this catch is reached, the side's stored data is cleared.
                            if (report_type.ToUpper() == "SOURCE_REPORT")
                                report.Source_Data = null;
                            else
                                report.Target_Data = null;

                            // Unwraps the AggregateException that Wait throws, so Message shows
                            // the service's own error when there is one.
                            report.Message = (ex.InnerException ?? ex).Message;
                            ApplicationDispatcher.Instance.Dispatch(delegate ()
                            {
                                this.Is_BusyModel.SetBusyIndicator(false, "");
                            });
                        }
                    }
                    else
                    {
                        // The side's browser control is copied into DataCompare_Model before the
                        // run. Get_Power_BI_TestCase fills report.Source_Data and
                        // SourceFiltersData, and these are then read back into the shared model
                        // and into reportData.
                        if (report_type.ToUpper() == "SOURCE_REPORT")
                        {
                            try
                            {
                                DataCompare_Model.Source_BrowserControl = report.Source_BrowserControl;

                                var taskData = Get_Power_BI_TestCase(report, Test_Plan, report_type, Settings.Data_ResultSet, maxRowsCount, true, false, DataCompare_Model.Source_BrowserControl, dataset_id: report.Source_DatasetId, Roles_User: report.Source_UserandRoles);
                                await taskData;
                                DataCompare_Model.SourceFiltersData = report.SourceFiltersData;

                                reportData = report.Source_Data;
                                Logger4Net.Write(LogLevel.Info, "source data length: " + report.Source_Data.Length);
                            }
                            catch (Exception exc)
                            {
                                // The check runs on the full ToString of the exception, which
                                // includes inner exceptions. On "PowerBIEntityNotFound" the id
                                // lookup is retried; if Message is then empty, the test case runs
                                // again synchronously. Any other error only clears the busy
                                // indicator.
                                Logger4Net.WriteException(exc);
                                report.Message = exc.Message.ToString();
                                try
                                {
                                    if (exc.ToString().Contains("PowerBIEntityNotFound"))
                                    {
                                        reportData = null;
                                        Retry_For_Report_Id_Data(report, report.Source_Workbook_id, report.Source_Project_Id, modal, report.Source_Name, report_type);


                                        if (!string.IsNullOrEmpty(report.Message))
                                            ApplicationDispatcher.Instance.Dispatch(delegate ()
                                            {
                                                this.Is_BusyModel.SetBusyIndicator(false, "");
                                            });
                                        else
                                        {
                                            DataCompare_Model.Source_BrowserControl = report.Source_BrowserControl;
                                            Task taskData = Get_Power_BI_TestCase(report, Test_Plan, report_type, Settings.Data_ResultSet, maxRowsCount, true, false, DataCompare_Model.Source_BrowserControl, dataset_id: report.Source_DatasetId, Roles_User: report.Source_UserandRoles);
                                            taskData.Wait();
                                            DataCompare_Model.SourceFiltersData = report.SourceFiltersData;
                                            reportData = report.Source_Data;

                                        }
                                    }
                                    else
                                        ApplicationDispatcher.Instance.Dispatch(delegate ()
                                        {
                                            this.Is_BusyModel.SetBusyIndicator(false, "");
                                        });
                                }
                                catch (Exception ex)
                                {
                                    // A rethrow here reaches the outer catch, which logs it and
                                    // skips EvaluateData.
                                    throw ex;
                                }
                            }
                        }

                        // Mirrors the source branch with the Target fields, but does not log the
                        // exception or the data length.
                        if (report_type.ToUpper() == "TARGET_REPORT")
                        {
                            try
                            {
                                DataCompare_Model.Target_BrowserControl = report.Target_BrowserControl;

                                var taskData = Get_Power_BI_TestCase(report, Test_Plan, report_type, Settings.Data_ResultSet, maxRowsCount, true, false, DataCompare_Model.Target_BrowserControl, dataset_id: report.Target_DatasetId, Roles_User: report.Target_UserandRoles);
                                await taskData;

                                DataCompare_Model.TargetFiltersData = report.TargetFiltersData;


                                reportData = report.Target_Data;
                            }
                            catch (Exception exc)
                            {
                                report.Message = exc.Message.ToString();
                                try
                                {
                                    if (exc.ToString().Contains("PowerBIEntityNotFound"))
                                    {
                                        reportData = null;
                                        Retry_For_Report_Id_Data(report, report.Target_Workbook_id, report.Target_Project_Id, modal, report.Target_Name, report_type);


                                        if (!string.IsNullOrEmpty(report.Message))
                                            ApplicationDispatcher.Instance.Dispatch(delegate ()
                                            {
                                                this.Is_BusyModel.SetBusyIndicator(false, "");
                                            });
                                        else
                                        {
                                            DataCompare_Model.Target_BrowserControl = report.Target_BrowserControl;
                                            Task taskData = Get_Power_BI_TestCase(report, Test_Plan, report_type, Settings.Data_ResultSet, maxRowsCount, true, false, DataCompare_Model.Target_BrowserControl, dataset_id: report.Target_DatasetId, Roles_User: report.Target_UserandRoles);
                                            taskData.Wait();
                                            DataCompare_Model.TargetFiltersData = report.TargetFiltersData;
                                            reportData = report.Target_Data;

                                        }
                                    }
                                    else
                                        ApplicationDispatcher.Instance.Dispatch(delegate ()
                                        {
                                            this.Is_BusyModel.SetBusyIndicator(false, "");
                                        });
                                }
                                catch (Exception ex)
                                {
                                    throw ex;
                                }
                            }
                        }
                    }
                    #endregion
                }
                else if (modal.BI_Type.softwareType == BISoftware.TABLEAU && !string.IsNullOrEmpty(path))
                {
                    #region Getting data from Tableau
                    // Tableau is handled only when the path is non-empty. A missing or unparsable
                    // "UseTabCMD" value leaves the flag false and selects the in-browser route.
                    bool useTabCMD = false;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseTabCMD"].ToString(), out useTabCMD);

                    if (useTabCMD)
                    {
                        #region tabCmd
                        // Only segments 2 and 4 of the "/" split are kept. For example,
                        // "/site/Book/views/Sheet" splits into ["", "site", "Book", "views",
                        // "Sheet"] and gives "Book/Sheet?:refresh=yes". A path with fewer than
                        // three segments leaves report_path empty, with no refresh suffix.
                        var pathArray = path.Split(new string[] { "/" }, StringSplitOptions.None);

                        // A namespace shown as "DEFAULT" (case and spaces ignored) becomes an
                        // empty string, which is passed quoted to -t.
                        var scheme = modal.Bi_namespace_display;
                        if (scheme.ToUpper().Trim() == "DEFAULT")
                        {
                            scheme = string.Empty;
                        }
                        var report_path = string.Empty;
                        for (int i = 0; i < pathArray.Length; i++)
                        {
                            if (i == 2)
                            {
                                report_path = pathArray[i];
                            }
                            if (i == 4)
                            {
                                report_path = report_path + "/" + pathArray[i];
                            }
                        }

                        if (!string.IsNullOrEmpty(report_path))
                        {
                            report_path = report_path + "?:refresh=yes";
                        }

                        string parameterString = Parameter_string;
                        if (!string.IsNullOrEmpty(parameterString))
                        {
                            // Parameters are URL-decoded before they are added, so the command
                            // line receives them as plain text after the refresh flag.
                            report_path = report_path + "&" + System.Web.HttpUtility.UrlDecode(parameterString);
                        }

                        // PDF maps to .pdf and DATA to .csv. Any other format is rewritten on the
                        // report itself to "PDF" with a .pdf name. Only the file extension
                        // changes: the export command below passes --csv in every case.
                        string fileFormat = ".csv";
                        if (report.DefaultFormat.ToUpper().Trim().ToUpper() == "PDF")
                            fileFormat = ".pdf";
                        else if (report.DefaultFormat.ToUpper().Trim().ToUpper() == "DATA")
                            fileFormat = ".csv";
                        else
                        {
                            report.DefaultFormat = "PDF";
                            fileFormat = ".pdf";
                        }
                        var saveToFilepath = string.Empty;

                        // Each export goes to AppDirectory/DataCompare under a new GUID file name,
                        // so repeated runs never overwrite one another's files. The folder is
                        // created if it is missing.
                        var dataCompareDataPath = Path.Combine(ConfigurationHelper.AppDirectory, "DataCompare");
                        if (!Directory.Exists(dataCompareDataPath))
                        {
                            Directory.CreateDirectory(dataCompareDataPath);
                        }

                        var xlsFileName = (string.Format("{0}{1}", Guid.NewGuid(), fileFormat));
                        saveToFilepath = Path.Combine(dataCompareDataPath, xlsFileName);

                        var uri = new Uri(modal.Url);

                        // Selenium connections with custom credentials take the server from
                        // Additional_url; all others from Url.
                        if (modal.IsSeleniumConnection && modal.UseCustomCredentials)
                        {
                            uri = new Uri(modal.Additional_url);
                        }
                        else
                        {
                            uri = new Uri(modal.Url);
                        }


                        var serverUrl = string.Format("{0}{1}{2}:{3}", uri.Scheme, Uri.SchemeDelimiter, uri.Host, uri.Port);
                        // Every value is wrapped by QuoteCommandArgument. The logged copy of this
                        // command and of the export below replaces the password with a
                        // placeholder.
                        string loginCommand = "tabcmd login -s " + QuoteCommandArgument(serverUrl) + " -u " + QuoteCommandArgument(modal.UserName) + " -p " + QuoteCommandArgument(modal.Password);
                        Logger4Net.Write(LogLevel.Info, "tabcmd login -s " + serverUrl + " -u " + modal.UserName + " -p " + "<password> ");
                        var command = string.Empty;

                        command = string.Format("tabcmd export -t {0} {1} --csv  -f {2} --password {3} --timeout {4}", QuoteCommandArgument(scheme), QuoteCommandArgument(report_path), QuoteCommandArgument(saveToFilepath), QuoteCommandArgument(modal.Password), Settings.TimeOut);
                        Logger4Net.Write(LogLevel.Info, string.Format("tabcmd export -t \"{0}\" \"{1}\" --csv  -f \"{2}\" --password \"{3}\" --timeout {4}", scheme, report_path, saveToFilepath, "<password>", Settings.TimeOut));


                        string tabCmdLog = System.IO.Path.Combine(ConfigurationHelper.ExecutingDirectory, "Log.log");
                        Logger4Net.Write(LogLevel.Info, "TabCMD Log :");
                        // Both commands run in a single cmd /C line joined by "&", so the export
                        // runs even if login fails. Both outputs are appended to Log.log in the
                        // executing directory. The process runs from the repository's TabCmdPath.
                        TableauServiceContext.Instance.ExecuteCommand("cmd", "/C " + loginCommand + " >> \"" + tabCmdLog + "\" & " + command + " >> \"" + tabCmdLog + "\" &  exit ", TreeModelData.Instance.SelectedRepository.TabCmdPath, true);
                        Logger4Net.Write(LogLevel.Info, "TabCMD Log :");
                        // If the export wrote no file, ReadAllBytes throws and the outer catch
                        // logs the exception without evaluating anything.
                        reportData = System.IO.File.ReadAllBytes(saveToFilepath);


                        Parameter_string = parameterString;
                        #endregion
                    }
                    else
                    {
                        #region In Browser
                        // The side's model type and refresh flag are chosen first. The flag
                        // becomes "yes" or "no" for the :refresh parameter of the sheet request.
                        var reportModelType = report.Source_ModelType;
                        var refreshReportData = report.RefreshSourceReportData ? "yes" : "no";
                        if (report_type.ToUpper() == "TARGET_REPORT")
                        {
                            reportModelType = report.Target_ModelType;
                            refreshReportData = report.RefreshTargetReportData ? "yes" : "no";
                        }

                        if (reportModelType == BIModelType.WEB_INTELLIGENCE)
                        {
                            // Uses a clone of the side's connection, which later receives the
                            // edited content URL. The sheet name is the last path segment.
                            var currentModal = (BIModel)report.BICONN_ID_ONE.Clone();
                            var sheetName = path.Split('/').Last();
                            // For example, parameters "a=1", sheet "Sales Map", 500 rows and
                            // refresh on give "a=1&sheetName=Sales+Map&maxrows=500&:refresh=yes".
                            // UrlEncode turns the space into "+".
                            var sheetParameters = string.Format("{0}&sheetName={1}&maxrows={2}&:refresh={3}", report.Source_Parameters, HttpUtility.UrlEncode(sheetName), maxRowsCount, refreshReportData);
                            if (report_type.ToUpper() == "TARGET_REPORT")
                            {
                                currentModal = (BIModel)report.BICONN_ID_TWO.Clone();
                                sheetParameters = string.Format("{0}&sheetName={1}&maxrows={2}&:refresh={3}", report.Target_Parameters, HttpUtility.UrlEncode(sheetName), maxRowsCount, refreshReportData);
                            }

                            // The content URL is the path without its last segment. For example,
                            // "a/sheets/wb/v/x/Sheet1" gives "a/sheets/wb/v/x". The text after
                            // "/sheets/" is "wb/v/x", which has three parts, so the last one is
                            // dropped, leaving "a/sheets/wb/v".
                            currentModal.tableau_content_url = path.Substring(0, path.LastIndexOf('/'));
                            int sheetsIndex = currentModal.tableau_content_url.IndexOf("/sheets/") + 8;
                            string sheetsPath = currentModal.tableau_content_url.Substring(sheetsIndex, currentModal.tableau_content_url.Length - sheetsIndex);
                            if (sheetsPath.Split('/').Length == 3)
                            {
                                currentModal.tableau_content_url = currentModal.tableau_content_url.Substring(0, currentModal.tableau_content_url.LastIndexOf('/'));
                            }

                            var tableauDataService = new TableauDataService();
                            // The Selenium steps are built from the edited clone, the side, the
                            // caller's action and the sheet parameters.
                            DataTable seleniumSteps = GetSeleniumStepsForRun(currentModal, report_type, action, sheetParameters);
                            object browserResult = null;

                            // Headless is checked on the clone, while Edge and CefSharp are
                            // checked on the side's connection. Any other browser reads the viz
                            // directly through GetSheetDataFromViz.
                            if (currentModal.SelectedBrowser == Common.Browser.Headless)
                            {
                                var reportName = report_type.ToUpper() == "TARGET_REPORT" ? report.Target_Name : report.Source_Name;
                                // The run is named "{planId}_{testCaseId}_{reportName}", using the
                                // name of the side being fetched.
                                browserResult = tableauDataService.ExecuteUsing_Cefsharp_HeadlessBrowser(currentModal, seleniumSteps, string.Format("{0}_{1}_{2}", Test_Plan.Id, report.TestCaseId, reportName), null);
                            }
                            else if (modal.SelectedBrowser == Common.Browser.Edge)
                            {
                                var reportName = report_type.ToUpper() == "TARGET_REPORT" ? report.Target_Name : report.Source_Name;
                                report.Source_PostCallBack = new DelegateFactory.PostMessageDelegate(report.Source_PostMessage);
                                // The GUID is joined to the format string, so it follows the name
                                // with no separator. For example, plan 7, case 3 and report
                                // "Sales" give "7_3_Sales" followed by the GUID. This call and the
                                // CefSharp call use the Source browser control and callback for
                                // either side.
                                browserResult = tableauDataService.ExecuteUsing_EdgeBrowser(currentModal, seleniumSteps, string.Empty, string.Format("{0}_{1}_{2}" + Guid.NewGuid().ToString(), Test_Plan.Id, report.TestCaseId, reportName), false, report.Source_BrowserControl, report.Source_PostCallBack);
                            }
                            else if (modal.SelectedBrowser == Common.Browser.CefSharp)
                            {
                                report.Source_PostCallBack = new DelegateFactory.PostMessageDelegate(report.Source_PostMessage);
                                int browserTimeOut = 0;
                                // A missing or unparsable "SeleniumBrowserTimeOut" gives a timeout
                                // of 0 in the browser properties.
                                int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out browserTimeOut);
                                var browserProperties = new BrowserProperties(Guid.NewGuid().ToString(), modal.SelectedBrowser, browserTimeOut, currentModal.Mapping);
                                browserResult = tableauDataService.ExecuteUsing_Cefsharp_WPFBrowser(currentModal, browserProperties, seleniumSteps, string.Empty, false, report.Source_PostCallBack);
                            }
                            else
                            {
                                browserResult = tableauDataService.GetSheetDataFromViz(currentModal, sheetParameters, seleniumSteps, true, null);
                            }

                            if (browserResult != null)
                            {
                                // A result that is not a string-to-object dictionary becomes null
                                // here. The ContainsKey call below then throws, and the outer
                                // catch logs the exception.
                                var resultData = browserResult as Dictionary<string, object>;
                                var responseData = new Dictionary<string, object>();
                                // The Edge check reads the connection of the side being
                                // fetched. Edge returns responseData as JSON text, and other
                                // browsers return it as a key/value collection. The Edge path
                                // tries both, and if both fail, responseData is left empty.
                                if (modal.SelectedBrowser == Common.Browser.Edge)
                                {
                                    if (resultData.ContainsKey("responseData"))
                                    {
                                        try
                                        {
                                            responseData = JsonConvert.DeserializeObject<Dictionary<string, object>>(resultData["responseData"].ToString());
                                        }
                                        catch
                                        {
                                            try
                                            {
                                                var responseCollection = resultData["responseData"] as ICollection<KeyValuePair<string, object>>;
                                                responseData = responseCollection.ToDictionary(pair => pair.Key, pair => pair.Value);
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                }
                                else if (resultData.ContainsKey("responseData"))
                                {
                                    var responseCollection = resultData["responseData"] as ICollection<KeyValuePair<string, object>>;
                                    responseData = responseCollection.ToDictionary(pair => pair.Key, pair => pair.Value);
                                }

                                // Sheet data is looked up under "{decoded sheet}_{result set in
                                // lowercase}_Data". For example, if the result set prints as
                                // Summary and the sheet is "Sales Map", the key is "Sales
                                // Map_summary_Data".
                                string resultSetType = DataCompare_Model.Data_ResultSet.ToString().ToLower();
                                byte[] marksData = null;
                                byte[] filtersData = null;
                                var parameters = new List<TableauParameter>();

                                if (responseData.ContainsKey(string.Format("{0}_{1}_Data", HttpUtility.UrlDecode(sheetName), resultSetType)))
                                {
                                    dynamic sheetData = responseData[string.Format("{0}_{1}_Data", HttpUtility.UrlDecode(sheetName), resultSetType)];
                                    if (sheetData != null)
                                    {
                                        try
                                        {
                                            string jsonData = JsonConvert.SerializeObject(sheetData);
                                            // An empty JSON array is turned into an empty string,
                                            // so an empty sheet yields zero bytes instead of the
                                            // two characters "[]".
                                            if (jsonData.Trim() == "[]")
                                            {
                                                jsonData = string.Empty;
                                            }
                                            reportData = Encoding.UTF8.GetBytes(jsonData);
                                        }
                                        catch (Exception dataException)
                                        {
                                            Logger4Net.WriteException(dataException);
                                        }
                                    }
                                }

                                if (responseData.ContainsKey("Workbook_Parameters"))
                                {
                                    dynamic workbookParameters = responseData["Workbook_Parameters"];
                                    if (workbookParameters != null && !string.IsNullOrEmpty(workbookParameters.ToString()))
                                    {
                                        if (modal.SelectedBrowser == Common.Browser.Edge)
                                        {
                                            // Edge returns the parameters as JSON text, so they
                                            // are parsed and reformatted before deserializing.
                                            // Other browsers pass their value straight to
                                            // DeserializeObject.
                                            JToken parametersToken = JToken.Parse(workbookParameters);
                                            workbookParameters = parametersToken.ToString();
                                        }
                                        parameters = JsonConvert.DeserializeObject<List<TableauParameter>>(workbookParameters);
                                    }
                                }

                                // Marks are kept as UTF-8 JSON bytes, reformatted first when Edge
                                // supplied them.
                                if (responseData.ContainsKey("Marks"))
                                {
                                    dynamic marks = responseData["Marks"];
                                    if (marks != null && !string.IsNullOrEmpty(marks.ToString()))
                                    {
                                        if (modal.SelectedBrowser == Common.Browser.Edge)
                                        {
                                            JToken marksToken = JToken.Parse(marks);
                                            marks = marksToken.ToString();
                                        }
                                        marksData = Encoding.UTF8.GetBytes(marks);
                                    }
                                }

                                if (responseData.ContainsKey(string.Format("{0}_Filters", HttpUtility.UrlDecode(sheetName))))
                                {
                                    dynamic sheetFilters = responseData[string.Format("{0}_Filters", HttpUtility.UrlDecode(sheetName))];
                                    if (sheetFilters != null && !string.IsNullOrEmpty(sheetFilters.ToString()))
                                    {
                                        // Duplicate filters are dropped by FieldName, keeping the
                                        // first. For example, [Region, Year, Region] becomes
                                        // [Region, Year].
                                        var uniqueFilters = new List<TableauFilter>();
                                        List<TableauFilter> filters = JsonConvert.DeserializeObject<List<TableauFilter>>(sheetFilters.ToString(), new FilterValueConverter());
                                        foreach (var filter in filters)
                                        {
                                            if (uniqueFilters.Where(f => f.FieldName == filter.FieldName).Count() == 0)
                                            {
                                                uniqueFilters.Add(filter);
                                            }
                                        }
                                        string filtersJson = JsonConvert.SerializeObject(uniqueFilters);
                                        filtersData = Encoding.UTF8.GetBytes(filtersJson);
                                    }
                                }

                                // Each shared field is filled only when it is null or empty, so
                                // values stored by an earlier fetch of the same side are kept.
                                if (report_type.ToUpper() == "SOURCE_REPORT")
                                {
                                    if (DataCompare_Model.SourceMarksData == null || (DataCompare_Model.SourceMarksData != null && DataCompare_Model.SourceMarksData.Length == 0))
                                        DataCompare_Model.SourceMarksData = marksData;
                                    if (DataCompare_Model.SourceParametersCollection == null || (DataCompare_Model.SourceParametersCollection != null && DataCompare_Model.SourceParametersCollection.Count == 0))
                                        DataCompare_Model.SourceParametersCollection = parameters;
                                    if (DataCompare_Model.SourceFiltersData == null || (DataCompare_Model.SourceFiltersData != null && DataCompare_Model.SourceFiltersData.Length == 0))
                                        DataCompare_Model.SourceFiltersData = filtersData;
                                }
                                else if (report_type.ToUpper() == "TARGET_REPORT")
                                {
                                    if (DataCompare_Model.TargetMarksData == null || (DataCompare_Model.TargetMarksData != null && DataCompare_Model.TargetMarksData.Length == 0))
                                        DataCompare_Model.TargetMarksData = marksData;
                                    if (DataCompare_Model.TargetParametersCollection == null || (DataCompare_Model.TargetParametersCollection != null && DataCompare_Model.TargetParametersCollection.Count == 0))
                                        DataCompare_Model.TargetParametersCollection = parameters;
                                    if (DataCompare_Model.TargetFiltersData == null || (DataCompare_Model.TargetFiltersData != null && DataCompare_Model.TargetFiltersData.Length == 0))
                                        DataCompare_Model.TargetFiltersData = filtersData;
                                }

                                // "Results" is read from the outer browser result, not from
                                // responseData. Each result's status is applied onto the stored
                                // filters and parameters, and these are then written back to the
                                // shared model.
                                if (resultData.ContainsKey("Results"))
                                {
                                    dynamic results = resultData["Results"];
                                    if (results != null)
                                    {
                                        byte[] existingFilters = null;
                                        byte[] existingMarks = null;
                                        var existingParameters = new List<TableauParameter>();
                                        if (report_type.ToUpper() == "SOURCE_REPORT")
                                        {
                                            existingFilters = DataCompare_Model.SourceFiltersData;
                                            existingMarks = DataCompare_Model.SourceMarksData;
                                            existingParameters = DataCompare_Model.SourceParametersCollection;
                                        }
                                        else if (report_type.ToUpper() == "TARGET_REPORT")
                                        {
                                            existingFilters = DataCompare_Model.TargetFiltersData;
                                            existingMarks = DataCompare_Model.TargetMarksData;
                                            existingParameters = DataCompare_Model.TargetParametersCollection;
                                        }

                                        var filterCollection = new ObservableCollection<TableauFilter>();
                                        var markCollection = new ObservableCollection<TableauMark>();
                                        // results is used as JSON text here, and each entry
                                        // carries a Type, Name, Result and Message.
                                        List<TableauResultObject> resultObjects = JsonConvert.DeserializeObject<List<TableauResultObject>>(results);

                                        // If the stored filters or marks fail to parse, the error
                                        // is logged and the empty collection remains. That empty
                                        // collection is then serialized back over the stored bytes
                                        // below.
                                        if (existingFilters != null && existingFilters.Length > 0)
                                        {
                                            try
                                            {
                                                filterCollection = JsonConvert.DeserializeObject<ObservableCollection<TableauFilter>>(Encoding.UTF8.GetString(existingFilters), new FilterValueConverter());
                                            }
                                            catch (Exception filterException)
                                            {
                                                Logger4Net.WriteException(filterException);
                                            }
                                        }
                                        if (existingMarks != null && existingMarks.Length > 0)
                                        {
                                            try
                                            {
                                                markCollection = JsonConvert.DeserializeObject<ObservableCollection<TableauMark>>(Encoding.UTF8.GetString(existingMarks), new MarkValueConverter());
                                            }
                                            catch (Exception markException)
                                            {
                                                Logger4Net.WriteException(markException);
                                            }
                                        }

                                        if (resultObjects != null && resultObjects.Count > 0)
                                        {
                                            foreach (var item in resultObjects)
                                            {
                                                if (item.Type == "Filter")
                                                {
                                                    // A result whose name has no matching filter is
                                                    // skipped. One with no matching parameter makes
                                                    // FirstOrDefault return null, and the assignment
                                                    // below throws into the outer catch.
                                                    // A result text that does not parse leaves the
                                                    // status at the enum default.
                                                    var matchedFilter = filterCollection.Where(f => f.FieldName == item.Name).FirstOrDefault();
                                                    RunStatus filterStatus;
                                                    // Parsing ignores case, so "passed" and "Passed"
                                                    // give the same status.
                                                    Enum.TryParse(item.Result, true, out filterStatus);
                                                    if (matchedFilter != null)
                                                    {
                                                        matchedFilter.Status = filterStatus;
                                                        matchedFilter.StatusMessage = item.Message;
                                                    }
                                                }
                                                else if (item.Type == "Mark")
                                                {
                                                    markCollection.Where(m => m.Name == item.Name).FirstOrDefault();
                                                }
                                                else if (item.Type == "Parameter")
                                                {
                                                    var matchedParameter = existingParameters.Where(p => p.Name == item.Name).FirstOrDefault();
                                                    RunStatus parameterStatus;
                                                    Enum.TryParse(item.Result, true, out parameterStatus);
                                                    matchedParameter.Status = parameterStatus;
                                                    matchedParameter.StatusMessage = item.Message;
                                                }
                                            }
                                        }

                                        // All three side fields are replaced. Filters carry the
                                        // updated statuses, marks are re-serialized as parsed, and
                                        // parameters are the same list that was updated in place.
                                        if (report_type.ToUpper() == "SOURCE_REPORT")
                                        {
                                            DataCompare_Model.SourceFiltersData = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(filterCollection));
                                            DataCompare_Model.SourceMarksData = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(markCollection));
                                            DataCompare_Model.SourceParametersCollection = existingParameters;
                                        }
                                        else if (report_type.ToUpper() == "TARGET_REPORT")
                                        {
                                            DataCompare_Model.TargetFiltersData = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(filterCollection));
                                            DataCompare_Model.TargetMarksData = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(markCollection));
                                            DataCompare_Model.TargetParametersCollection = existingParameters;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // reportData stays null here and is still passed to EvaluateData
                                // below.
                                Logger4Net.Write(LogLevel.Error, "Report Data returned null from browser");
                            }
                        }
                        else
                        {
                            // Tableau model types other than Web Intelligence render a PDF
                            // benchmark from the URL built at the start.
                            reportData = CreateBenchmark_Tableau_PDF(report, report_type, modal, url);
                        }
                        #endregion
                    }
                    #endregion
                }

                // reportData can be null here: for unmatched model types, an empty path, a failed
                // Power BI fetch, a target PDF export, or a missing browser result.
                EvaluateData(report, report_type, reportData);
            }
            catch (Exception ex)
            {
                // Exceptions are only logged. EvaluateData is skipped, and the busy indicator set
                // at the start is not cleared here.
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Wraps the value in double quotes and doubles any quote inside it; null becomes an empty
        /// quoted pair. For example, ab"c becomes "ab""c".
        /// </summary>
        private static string QuoteCommandArgument(string value)
        {
            return "\"" + (value ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }
    }
}
