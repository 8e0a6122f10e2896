/*
 * Runs one timed stress request for one simulated user against a BI page. It picks an account and
 * builds a request URL and a login label from the BI software type, the credential mode in the
 * settings and the page's model type. It then fetches the content through the matching
 * per-platform path, which is a generic download for OBIEE and MicroStrategy and a service context
 * for Business Objects, Cognos, Tableau and BI Publisher. It marks each fetch Pass, Fail or Error
 * and subtracts any ignored time from its duration. The result goes into instance state shared
 * with the rest of the class: StartTime, EndTime, Ignore_time, ByteCount, InitialResponseTime, the
 * ResponseCode tally, WebResponseModelCollection, Parameters, RunStatus and Message. OBIEE CMC
 * pages then get a document-part pass, and Tableau HTML pages get a second bootstrap request whose
 * time is added to EndTime.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Principal;
using Selvivik.Lib;
using Selvivik.Data;
using Selvivik.Entities;
using Newtonsoft.Json;
using System.Web;
using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;

#endregion

namespace Selvivik.CommonControls.Model.Stress
{
    public partial class StressModel : SelvivikViewModelBase
    {
        /// <summary>
        /// Executes one request cycle for the user numbered userNumber, which is stored as
        /// UserCount on each recorded response. runId selects the response counter to increment and
        /// is passed to the OBIEE and MicroStrategy downloads. parameters supplies the account, the
        /// run identifiers and the run start time used for TotalRunTime. Nothing is returned: every
        /// outcome is left in instance properties and, when enabled, in the recorded response
        /// details.
        /// </summary>
        public void Run(StressSettings settings, CookieContainer cookieContainer, StressRunParameters parameters, int userNumber, int runId = 0)
        {
            // Filled by reference by the Tableau service call further down, then appended as the
            // session segment of the Tableau bootstrap URL; it stays empty for the other
            // platforms.
            string script_string = string.Empty;
            // This outer try only logs. Failures inside the inner try are also turned into a
            // RunStatus and a Message.
            try
            {
                Logger4Net.Write(LogLevel.Info, "Running " + this.PageName);
                // Copied onto the instance because the Cognos, Tableau, BI Publisher and Crystal
                // Report calls below read this.TimeOut rather than the settings.
                this.TimeOut = settings.TimeOut;
                // Set before anything else that can throw. If an exception escapes to the outer
                // catch before the inner try starts, the status stays Running.
                RunStatus = EStatus.Running;
                // A fresh dictionary on every call, so the tally covers only this cycle's
                // requests: the initial request and, for Tableau HTML, the bootstrap request.
                ResponseCode = new Dictionary<string, int>();
                // The OBIEE purge settings are applied before the timer starts, so they never
                // count toward the measured time.
                if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                    ApplyPurgeSettings(settings, parameters);
                // Provisional start time. The request's own start time overwrites it after the
                // fetch, and it only remains if an exception stops the run before that point.
                this.StartTime = DateTime.Now;
                // May hold several comma-separated names. The UsersOnly branches below use only
                // the first, trimmed, in the login label.
                var userName = parameters.UserName;
                List<eGroup> activeGroup;
                try
                {
                    // Only the selected groups are kept. WebResponseCodes enables the ResponseCode
                    // tally, and WebResponseDetails enables storing each response model and adding
                    // it to WebResponseModelCollection.
                    activeGroup = settings.GroupCollection.Where(w => w.IsSelected).Select(s => s.GroupType).ToList();
                    // Without a BIModel on the parameters no request is made, and control goes
                    // straight to the SLA check.
                    if (parameters.BIModel != null)
                    {
                        // Both values stay empty when no branch below assigns them, for example in
                        // UsersWithPassword mode with an empty user name. In that case the request
                        // is still attempted with an empty URL.
                        string url = string.Empty;
                        string userToLogin = string.Empty;
                        // OBIEE and BI Publisher share this branch. Each platform branch below
                        // handles three credential modes the same way: UsersOnly uses the admin
                        // account on behalf of the listed user, UsersWithPassword uses the user's
                        // own BIModel, and any other setting uses parameters.BIModel with optional
                        // impersonation or act-as.
                        if (BIModel.BI_Type.softwareType == BISoftware.OBIEE || BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                        {
                            if (settings.UsersOnly == true)
                            {                                
                                // Dashboard gets a dashboard URL and PublishedReport gets a
                                // published-report URL. Every other model type falls into the
                                // middle branch and gets a report URL.
                                if (Model_type == BIModelType.Dashboard)
                                {
                                    url = GetDashboardUrl(settings.AdminUser, settings, userName);
                                }
                                else if (Model_type != BIModelType.PublishedReport)
                                {
                                    url = GetReportUrl(settings.AdminUser, settings, userName);
                                }
                                else
                                {
                                    url = GetPublishedReportUrl(settings.AdminUser, settings, userName);
                                }
                                // The label is the trimmed admin name, a colon, and the first
                                // trimmed entry of userName. For example, admin name "adm " with
                                // userName "u1, u2" gives "adm:u1".
                                userToLogin = settings.AdminUser.ActualUserName.Trim() + ":" + userName.Split(',').FirstOrDefault().Trim();
                            }
                            else if (settings.UsersWithPassword == true)
                            {
                                // An empty user name skips both the URL and the login label,
                                // leaving both empty.
                                if (parameters != null && !string.IsNullOrEmpty(userName))
                                {                                    
                                    if (Model_type == BIModelType.Dashboard)
                                    {
                                        url = GetDashboardUrl(parameters.BIModel, settings, userName);
                                    }
                                    else if (Model_type != BIModelType.PublishedReport)
                                    {
                                        url = GetReportUrl(parameters.BIModel, settings, userName);
                                    }
                                    else
                                    {
                                        url = GetPublishedReportUrl(parameters.BIModel, settings, userName);
                                    }
                                    // In this mode the login label is only the user's own trimmed
                                    // name, without an admin prefix.
                                    userToLogin = parameters.BIModel.ActualUserName.Trim();
                                }

                            }
                            else
                            {                               
                                if (Model_type == BIModelType.Dashboard)
                                {
                                    url = GetDashboardUrl(parameters.BIModel, settings, userName);
                                }
                                else if (Model_type != BIModelType.PublishedReport)
                                {
                                    url = GetReportUrl(parameters.BIModel, settings, userName);
                                }
                                else
                                {
                                    url = GetPublishedReportUrl(parameters.BIModel, settings, userName);
                                }
                                // The label is the untrimmed UserName. Impersonation is checked
                                // before act-as, so when both flags are set only the impersonated
                                // name is appended. For example, UserName "svc" with
                                // ImpersonateUserName " u1 " gives "svc:u1".
                                userToLogin = parameters.BIModel.UserName;
                                if (parameters.BIModel.IsImpersonate)
                                {
                                    userToLogin = userToLogin + ":" + parameters.BIModel.ImpersonateUserName.Trim();
                                }
                                else if (parameters.BIModel.IsActAs)
                                {
                                    userToLogin = userToLogin + ":" + parameters.BIModel.ActAsUserName.Trim();
                                }
                            }
                        }
                        else if (BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                        {
                            if (settings.UsersOnly == true)
                            {
                                if (Model_type == BIModelType.Dashboard || Model_type == BIModelType.Report || Model_type == BIModelType.PublishedReport || Model_type == BIModelType.CrystalReport)
                                {
                                    url = GetSAPParameters(settings.AdminUser, settings, userName);
                                }
                                userToLogin = settings.AdminUser.ActualUserName.Trim() + ":" + userName.Split(',').FirstOrDefault().Trim();

                            }
                            else if (settings.UsersWithPassword == true)
                            {
                                if (parameters != null && !string.IsNullOrEmpty(userName))
                                {
                                    if (Model_type == BIModelType.Dashboard || Model_type == BIModelType.Report || Model_type == BIModelType.PublishedReport || Model_type == BIModelType.CrystalReport)
                                    {
                                        url = GetSAPParameters(parameters.BIModel, settings, userName);
                                    }
                                    userToLogin = parameters.BIModel.ActualUserName.Trim();
                                }

                            }
                            else
                            {
                                if (Model_type == BIModelType.Dashboard || Model_type == BIModelType.Report || Model_type == BIModelType.PublishedReport || Model_type == BIModelType.CrystalReport)
                                {
                                    url = GetSAPParameters(parameters.BIModel, settings, userName);
                                }
                                userToLogin = parameters.BIModel.UserName;
                                if (parameters.BIModel.IsImpersonate)
                                {
                                    userToLogin = userToLogin + ":" + parameters.BIModel.ImpersonateUserName.Trim();
                                }
                                else if (parameters.BIModel.IsActAs)
                                {
                                    userToLogin = userToLogin + ":" + parameters.BIModel.ActAsUserName.Trim();
                                }
                            }
                        }
                        else if (BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                        {
                            if (settings.UsersOnly == true)
                            {
                                if (Model_type == BIModelType.Dashboard || Model_type == BIModelType.Report || Model_type == BIModelType.PublishedReport || Model_type == BIModelType.CrystalReport)
                                {
                                    url = GetCognosParameters(settings.AdminUser, settings, userName);
                                }
                                userToLogin = settings.AdminUser.ActualUserName.Trim() + ":" + userName.Split(',').FirstOrDefault().Trim();

                            }
                            else if (settings.UsersWithPassword == true)
                            {
                                if (parameters != null && !string.IsNullOrEmpty(userName))                                {                               
                                    if (Model_type == BIModelType.Dashboard || Model_type == BIModelType.Report || Model_type == BIModelType.PublishedReport || Model_type == BIModelType.CrystalReport)
                                    {
                                        url = GetCognosParameters(parameters.BIModel, settings, userName);
                                    }
                                    userToLogin = parameters.BIModel.ActualUserName.Trim();                               
                                }
                            }
                            else
                            {                               
                                if (Model_type == BIModelType.Dashboard || Model_type == BIModelType.Report || Model_type == BIModelType.PublishedReport || Model_type == BIModelType.CrystalReport)
                                {
                                    url = GetCognosParameters(parameters.BIModel, settings, userName);
                                }
                                userToLogin = parameters.BIModel.UserName;
                                if (parameters.BIModel.IsImpersonate)
                                {
                                    userToLogin = userToLogin + ":" + parameters.BIModel.ImpersonateUserName.Trim();
                                }
                                else if (parameters.BIModel.IsActAs)
                                {
                                    userToLogin = userToLogin + ":" + parameters.BIModel.ActAsUserName.Trim();
                                }
                            }
                        }
                        else if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                        {
                            if (settings.UsersOnly == true)
                            {
                                if (Model_type == BIModelType.TableauView || Model_type == BIModelType.TableauWorkbook)
                                {
                                    url = GetTableauParameters(settings.AdminUser, settings, userName);
                                }
                                Tableau_sitename = settings.AdminUser.Bi_namespace_display;
                                userToLogin = settings.AdminUser.ActualUserName.Trim() + ":" + userName.Split(',').FirstOrDefault().Trim();

                            }
                            else if (settings.UsersWithPassword == true)
                            {
                                if (parameters != null && !string.IsNullOrEmpty(userName))
                                {

                                    if (Model_type == BIModelType.TableauView || Model_type == BIModelType.TableauWorkbook)
                                    {
                                        url = GetTableauParameters(parameters.BIModel, settings, userName);
                                    }

                                    userToLogin = parameters.BIModel.ActualUserName.Trim();
                                    Tableau_sitename = parameters.BIModel.Bi_namespace_display;
                                }
                            }
                            else
                            {
                                if (Model_type == BIModelType.TableauView || Model_type == BIModelType.TableauWorkbook)
                                {
                                    url = GetTableauParameters(parameters.BIModel, settings, userName);
                                }
                                userToLogin = parameters.BIModel.UserName;
                                Tableau_sitename = parameters.BIModel.Bi_namespace_display;
                                if (parameters.BIModel.IsImpersonate)
                                {
                                    userToLogin = userToLogin + ":" + parameters.BIModel.ImpersonateUserName.Trim();
                                }
                                else if (parameters.BIModel.IsActAs)
                                {
                                    userToLogin = userToLogin + ":" + parameters.BIModel.ActAsUserName.Trim();
                                }
                            }
                        }
                        else if (BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                        {
                            if (settings.UsersOnly == true)
                            {
                                url = GetMicrostrategyUrl(settings.AdminUser, settings, userName);
                                userToLogin = settings.AdminUser.ActualUserName.Trim() + ":" + userName.Split(',').FirstOrDefault().Trim();

                            }
                            else if (settings.UsersWithPassword == true)
                            {
                                if (parameters != null && !string.IsNullOrEmpty(userName))
                                {
                                    url = GetMicrostrategyUrl(parameters.BIModel, settings, userName);
                                    userToLogin = parameters.BIModel.ActualUserName.Trim();
                                }
                            }
                            else
                            {
                                url = GetMicrostrategyUrl(parameters.BIModel, settings, userName);
                                userToLogin = parameters.BIModel.UserName;
                                if (parameters.BIModel.IsImpersonate)
                                {
                                    userToLogin = userToLogin + ":" + parameters.BIModel.ImpersonateUserName.Trim();
                                }
                                else if (parameters.BIModel.IsActAs)
                                {
                                    userToLogin = userToLogin + ":" + parameters.BIModel.ActAsUserName.Trim();
                                }
                            }
                        }
                        // This model is the record of the initial request. For OBIEE and
                        // MicroStrategy it is replaced by the value DownloadFileBytes returns,
                        // which is why Bi_soft_type is set again after the fetch.
                        WebResponseModel webResponseModel = new WebResponseModel
                        {
                            Url = url,
                            StartTime = DateTime.Now,
                            Model_type = this.Model_type,
                            Format = this.SelectedFormat,
                        };
                        webResponseModel.Bi_soft_type = BIModel.BI_Type.softwareType;
                        if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                        {
                            // OBIEE downloads with the cookie container passed in by the caller,
                            // while MicroStrategy uses the additional cookie stored on the BI
                            // model.
                            webResponseModel = DownloadFileBytes(url, cookieContainer, BIModel, true, runId, Model_type);
                        }
                        else if (BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                        {
                            webResponseModel = DownloadFileBytes(url, BIModel.Additional_cookie, BIModel, true, runId, Model_type);
                        }
                        else if (BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                        {
                            // The shared per-run response counter is increased before the request.
                            // A runId with no matching entry is simply not counted.
                            var runResponseCount = StressRun_Details.Response_Counts.Where(r => r.Run_Id == runId).FirstOrDefault();
                            if (runResponseCount != null)
                                runResponseCount.ResponseCount += 1;
                            byte[] report_data = null;
                            // Restarted here so that the counter lookup is not part of the
                            // measured time.
                            webResponseModel.StartTime = DateTime.Now;
                            // When PagePath is empty no request is made: Data stays null and
                            // StatusCode is left unset by this branch.
                            if (!string.IsNullOrEmpty(this.PagePath))
                            {
                                // The report ID comes from the stored CUID. If the text of
                                // PagePath before the first "--" splits on "_" into two or more
                                // pieces, the second piece is appended. For example, "Sales_2--x"
                                // gives the path "Sales_2", then the pieces ["Sales", "2"], so
                                // "_2" is added to the ID.
                                string reportId = Selvivik.Data.SAPBOServiceContext.Instance.GetReportID(BIModel, this.SAP_REPORT_CUID);
                                var path = this.PagePath.Split(new[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];
                                var file = path.Split(new[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
                                if (file.Count() > 1)
                                {
                                    reportId = reportId + "_" + file[1];

                                }
                                try
                                {
                                    int maxRowsCount = 0;
                                    // A MaxRowsCount setting that cannot be parsed leaves the
                                    // limit at 0.
                                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out maxRowsCount);
                                    // Report and DesignStudio use the document service and
                                    // CrystalReport uses the Crystal service. Any other model type
                                    // leaves report_data null, so the request is marked Fail.
                                    if (Model_type == BIModelType.Report || Model_type == BIModelType.DesignStudio)
                                    {
                                        report_data = Selvivik.Data.SAPBOServiceContext.Instance.GetHtmlReportDocumentData(BIModel, reportId, this.Parameters, maxRowsCount, Model_type, Is_New, settings.TimeOut, this.SelectedFormat);
                                    }
                                    else if (Model_type == BIModelType.CrystalReport)
                                    {
                                        report_data = Selvivik.Data.SAPBOServiceContext.Instance.GetHtmlCrystalReportData(BIModel, reportId, this.Parameters, maxRowsCount, this.TimeOut, Is_New, this.SelectedFormat);
                                    }

                                    // A non-empty payload means Pass and a null or zero-length
                                    // payload means Fail. An exception is logged and marked Error
                                    // without being rethrown, so timing and recording still go
                                    // ahead.
                                    if (report_data != null && report_data.Length > 0)
                                    {
                                        webResponseModel.StatusCode = "Pass";
                                    }
                                    else
                                    {
                                        webResponseModel.StatusCode = "Fail";
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Logger4Net.WriteException(ex);
                                    webResponseModel.StatusCode = "Error";
                                }
                            }
                            webResponseModel.PageName = this.PageName;
                            webResponseModel.Data = report_data;
                            webResponseModel.EndTime = DateTime.Now;
                            // TotalTime is the elapsed seconds minus Ignore_time, which this
                            // branch does not set. For example, a start at 0 s and an end at 3.5 s
                            // with no ignored time give 3.5.
                            webResponseModel.TotalTime = ((webResponseModel.EndTime - webResponseModel.StartTime).TotalSeconds) - webResponseModel.Ignore_time;
                        }
                        else if (BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                        {
                            var runResponseCount = StressRun_Details.Response_Counts.Where(r => r.Run_Id == runId).FirstOrDefault();
                            if (runResponseCount != null)
                                runResponseCount.ResponseCount += 1;
                            byte[] report_data = null;
                            webResponseModel.StartTime = DateTime.Now;
                            double ignore_time = 0;
                            if (!string.IsNullOrEmpty(this.PagePath))
                            {
                                // The CUID is looked up from PagePath only when it is missing, and
                                // then kept on the instance so later runs of this page skip the
                                // lookup.
                                if (string.IsNullOrEmpty(this.SAP_REPORT_CUID))
                                {
                                    this.SAP_REPORT_CUID = Selvivik.Data.CognosServiceContext.Instance.GetInfoObjectCUID(this.BIModel, this.PagePath);
                                }
                                // The parameter string is passed by reference and may be rewritten
                                // by the service. It is copied back to this.Parameters afterwards
                                // so the next run and the recorded response use the updated
                                // values.
                                String Paramvalues = this.Parameters;
                                try
                                {
                                    // ignore_time is also filled by reference. It is the part of
                                    // the call the service reports as not to be counted.
                                    report_data = Selvivik.Data.CognosServiceContext.Instance.GetHTMLReportDocumentData(BIModel, this.PagePath, this.SAP_REPORT_CUID, ref Paramvalues, this.TimeOut, ref ignore_time, Is_New, this.SelectedFormat);
                                    if (report_data != null && report_data.Length > 0)
                                    {
                                        webResponseModel.StatusCode = "Pass";
                                    }
                                    else
                                    {
                                        webResponseModel.StatusCode = "Fail";
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Logger4Net.WriteException(ex);
                                    webResponseModel.StatusCode = "Error";
                                }
                                this.Parameters = Paramvalues;
                            }
                            webResponseModel.PageName = this.PageName;
                            webResponseModel.Data = report_data;
                            webResponseModel.EndTime = DateTime.Now;
                            // The ignored time reported by the service is subtracted from the
                            // elapsed time. For example, 5.2 s elapsed with 1.2 s ignored gives a
                            // TotalTime of 4.0.
                            webResponseModel.Ignore_time = ignore_time;
                            var total = (webResponseModel.EndTime - webResponseModel.StartTime).TotalSeconds;
                            webResponseModel.TotalTime = total - webResponseModel.Ignore_time;
                        }
                        else if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                        {
                            var runResponseCount = StressRun_Details.Response_Counts.Where(r => r.Run_Id == runId).FirstOrDefault();
                            if (runResponseCount != null)
                                runResponseCount.ResponseCount += 1;
                            byte[] report_data = null;
                            webResponseModel.StartTime = DateTime.Now;
                            if (!string.IsNullOrEmpty(this.PagePath))
                            {
                                String Paramvalues = this.Parameters;
                                // Starts as an empty container. If reading the model's additional
                                // cookie throws, that exception is swallowed and the empty
                                // container is used.
                                CookieContainer ck = new CookieContainer();
                                try
                                {
                                    try
                                    {
                                        ck = parameters.BIModel.Additional_cookie;
                                    }
                                    catch { }
                                    // Fetches the URL built earlier for the Tableau account and
                                    // fills script_string, which the bootstrap request further
                                    // down needs.
                                    report_data = Selvivik.Data.TableauServiceContext.Instance.GetHTMLReportDocumentData(parameters.BIModel, url, this.TimeOut, ck, ref script_string, false);
                                    if (report_data != null && report_data.Length > 0)
                                    {
                                        webResponseModel.StatusCode = "Pass";
                                    }
                                    else
                                    {
                                        webResponseModel.StatusCode = "Fail";
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Logger4Net.WriteException(ex);
                                    webResponseModel.StatusCode = "Error";
                                }
                                this.Parameters = Paramvalues;
                            }
                            webResponseModel.PageName = this.PageName;
                            webResponseModel.Data = report_data;
                            webResponseModel.EndTime = DateTime.Now;
                            webResponseModel.TotalTime = ((webResponseModel.EndTime - webResponseModel.StartTime).TotalSeconds) - webResponseModel.Ignore_time;
                        }
                        else if (BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                        {
                            // BI Publisher uses the same counter, status and timing scheme as the
                            // other service-based platforms, fetching by PagePath in the selected
                            // format.
                            var runResponseCount = StressRun_Details.Response_Counts.Where(r => r.Run_Id == runId).FirstOrDefault();
                            if (runResponseCount != null)
                                runResponseCount.ResponseCount += 1;
                            byte[] report_data = null;
                            webResponseModel.StartTime = DateTime.Now;
                            if (!string.IsNullOrEmpty(this.PagePath))
                            {
                                String Paramvalues = this.Parameters;
                                try
                                {
                                    report_data = Selvivik.Data.BIPublisherServiceContext.Instance.GetReportDocumentData(parameters.BIModel, this.PagePath, this.SelectedFormat, Paramvalues, 500, this.TimeOut);
                                    if (report_data != null && report_data.Length > 0)
                                    {
                                        webResponseModel.StatusCode = "Pass";
                                    }
                                    else
                                    {
                                        webResponseModel.StatusCode = "Fail";
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Logger4Net.WriteException(ex);
                                    webResponseModel.StatusCode = "Error";
                                }
                                this.Parameters = Paramvalues;
                            }
                            webResponseModel.PageName = this.PageName;
                            webResponseModel.Data = report_data;
                            webResponseModel.EndTime = DateTime.Now;
                            webResponseModel.TotalTime = ((webResponseModel.EndTime - webResponseModel.StartTime).TotalSeconds) - webResponseModel.Ignore_time;
                        }
                        // Shared bookkeeping for all platforms starts here. The instance timing
                        // fields are set from the initial request only.
                        webResponseModel.Parameters = this.Parameters;
                        this.StartTime = webResponseModel.StartTime;
                        this.EndTime = webResponseModel.EndTime;
                        this.Ignore_time = webResponseModel.Ignore_time;
                        // Seconds from the overall run start to this request's start, rounded to
                        // two places. For example, a request that starts 7.456 s after the run
                        // start gives 7.46.
                        webResponseModel.TotalRunTime = Math.Round((StartTime.Value - parameters.RunStartTime).TotalSeconds, 2);
                        webResponseModel.RunStartTime = parameters.RunStartTime;
                        webResponseModel.UserCount = userNumber;
                        webResponseModel.CurrentRunId = parameters.RunId;
                        // The label combines the model's display name with the login label built
                        // above, separated by " : ".
                        webResponseModel.User = BIModel.DisplayName + " : " + userToLogin;
                        webResponseModel.Bi_soft_type = BIModel.BI_Type.softwareType;
                        // OBIEE responses are tallied under their numeric HTTP code as text, such
                        // as "200". The other platforms are tallied under their StatusCode text:
                        // Pass, Fail or Error for the service-based ones, and whatever
                        // DownloadFileBytes set for MicroStrategy.
                        if (activeGroup.Contains(eGroup.WebResponseCodes))
                        {
                            if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                            {
                                int http_Respcode = (int)webResponseModel.HttpResponseCode;
                                if (ResponseCode.ContainsKey(http_Respcode.ToString()))
                                {
                                    ResponseCode[http_Respcode.ToString()] = ResponseCode[http_Respcode.ToString()] + 1;
                                }
                                else
                                    ResponseCode.Add(http_Respcode.ToString(), 1);
                            }
                            else
                            {
                                string status_code = webResponseModel.StatusCode;
                                if (ResponseCode.ContainsKey(status_code))
                                {
                                    ResponseCode[status_code.ToString()] = ResponseCode[status_code.ToString()] + 1;
                                }
                                else
                                    ResponseCode.Add(status_code, 1);
                            }
                        }
                        // ByteCount starts from the initial payload length, or 0 when there is no
                        // payload. The Tableau bootstrap request may add to it later.
                        if (webResponseModel.Data != null)
                        {
                            ByteCount = webResponseModel.Data.Length;
                        }
                        else
                        {
                            ByteCount = 0;
                        }
                        webResponseModel.RequestType = "Initial request";
                        // Taken before any bootstrap request, so it always holds the initial
                        // request's time alone.
                        InitialResponseTime = webResponseModel.TotalTime;
                        // Without the WebResponseDetails group the response model is neither
                        // stored nor added to the collection, and only the instance fields keep
                        // its results.
                        if (activeGroup.Contains(eGroup.WebResponseDetails))
                        {
                            InsertWebResponseDetails(parameters.BIModel, parameters.TestPlanId,
                                parameters.TestCaseId, parameters.TestPlanRunId, parameters.RunId, webResponseModel);
                            this.WebResponseModelCollection.Add(webResponseModel);
                        }
                        if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                        {
                            // The document-part pass runs only for CMC-version models whose
                            // initial response returned data. That data is wrapped in a
                            // MemoryStream and handed over together with the same cookies, groups
                            // and settings.
                            if (parameters.BIModel.ModelVersion == BIModelVersion.CMC && webResponseModel.Data != null && webResponseModel.Data.Length > 0)
                            {
                                GetMaxTimeForDocPart(cookieContainer, new MemoryStream(webResponseModel.Data),
                            activeGroup, parameters, webResponseModel, userNumber, settings);
                            }
                        }
                        else if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                        {
                            // The bootstrap request is sent only for Tableau views and workbooks
                            // in HTML format, compared case-insensitively.
                            if (Model_type == BIModelType.TableauView || Model_type == BIModelType.TableauWorkbook)
                            {
                                if (this.SelectedFormat.ToUpper() == "HTML")
                                {
                                    string domain = string.Empty;
                                    // The base address comes from the model URL, unless the
                                    // connection is both a Selenium connection and uses custom
                                    // credentials, in which case the additional URL is used. It is
                                    // lower-cased and cut at "#/signin". After trimming slashes
                                    // and backslashes, a single "/" and then "vizql/" are
                                    // appended.
                                    if (!BIModel.IsSeleniumConnection || !BIModel.UseCustomCredentials)
                                    {
                                        domain = BIModel.Url.ToLower().Split(new string[] { "#/signin" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                                    }
                                    else
                                    {
                                        domain = BIModel.Additional_url.ToLower().Split(new string[] { "#/signin" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                                    }

                                    domain = domain.TrimEnd(new char[] { '/', '\\' }) + "/";
                                    domain = domain + "vizql/";
                                    string workBookName = string.Empty;
                                    // The view name defaults to the page name. The path parsing
                                    // below may replace it when the configuration allows.
                                    string viewName = this.PageName;
                                    if (Model_type == BIModelType.TableauView)
                                    {
                                        if (!string.IsNullOrEmpty(this.tableau_content_url))
                                        {
                                            string workSheetId = string.Empty;

                                            // When the content URL contains "//", the part after
                                            // the first "//" is parsed. Otherwise the whole value
                                            // is parsed as a path.
                                            string[] workSheetIdList = this.tableau_content_url.Split(new string[] { "//" }, StringSplitOptions.RemoveEmptyEntries);
                                            if (workSheetIdList.Length > 1)
                                            {
                                                // The text before "sheets/" becomes the worksheet ID
                                                // and the last segment after it yields the workbook
                                                // or view name. For example, "w1/sheets/v1/cv1"
                                                // gives the ID "w1" and the workbook name "cv1".
                                                // With "w1/sheets/v1" there is no workbook name, and
                                                // "v1" becomes the view name only if
                                                // TableauUseViewNameFromPath is true.
                                                workSheetId = workSheetIdList[1].Split(new string[] { "sheets/" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault().TrimEnd(new char[] { '/' }).TrimEnd(new char[] { '\\' });

                                                // Any failure while extracting names puts the view
                                                // name back to the page name. A workbook name set
                                                // before the failure is kept.
                                                try
                                                {
                                                    string view = workSheetIdList[1].Split(new string[] { "sheets/" }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault().TrimEnd(new char[] { '/' }).TrimEnd(new char[] { '\\' });
                                                    string[] listOfWorkbook = view.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                                                    if (listOfWorkbook.Length > 1)
                                                    {
                                                        workBookName = listOfWorkbook.LastOrDefault();
                                                    }
                                                    else
                                                    {
                                                        bool useViewName = false;
                                                        // A value that cannot be parsed counts as false,
                                                        // which keeps the page name as the view name.
                                                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["TableauUseViewNameFromPath"].ToString(), out useViewName);
                                                        if (useViewName)
                                                        {
                                                            viewName = listOfWorkbook.FirstOrDefault();
                                                        }
                                                    }
                                                }
                                                catch
                                                {
                                                    viewName = this.PageName;
                                                }
                                            }
                                            else
                                            {
                                                workSheetId = workSheetIdList[0].Split(new string[] { "sheets/" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault().TrimEnd(new char[] { '/' }).TrimEnd(new char[] { '\\' });

                                                try
                                                {
                                                    string view = workSheetIdList[0].Split(new string[] { "sheets/" }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault().TrimEnd(new char[] { '/' }).TrimEnd(new char[] { '\\' });
                                                    string[] listOfWorkbook = view.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                                                    if (listOfWorkbook.Length > 1)
                                                    {
                                                        workBookName = listOfWorkbook.LastOrDefault();
                                                    }
                                                    else
                                                    {
                                                        bool useViewName = false;
                                                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["TableauUseViewNameFromPath"].ToString(), out useViewName);
                                                        if (useViewName)
                                                        {
                                                            viewName = listOfWorkbook.FirstOrDefault();
                                                        }
                                                    }
                                                }
                                                catch
                                                {
                                                    viewName = this.PageName;
                                                }
                                            }

                                            // The site segment "t/<site>/" is added only when the
                                            // namespace is set and its display name is not
                                            // "DEFAULT", compared case-insensitively after
                                            // trimming. The untrimmed display name is what goes
                                            // into the path.
                                            if (!string.IsNullOrEmpty(BIModel.Bi_namespace))
                                            {
                                                string siteName = BIModel.Bi_namespace_display;
                                                if (siteName.ToUpper().Trim() == "DEFAULT")
                                                {
                                                    siteName = string.Empty;
                                                }
                                                if (!string.IsNullOrEmpty(siteName))
                                                {
                                                    domain = domain + "t/" + BIModel.Bi_namespace_display + "/" + "w/" + workSheetId + "/v/" + viewName;
                                                }
                                                else
                                                {
                                                    domain = domain + "w/" + workSheetId + "/v/" + viewName;
                                                }
                                            }
                                            else
                                            {
                                                domain = domain + "w/" + workSheetId + "/v/" + viewName;
                                            }

                                            // The session ID returned by the initial Tableau call
                                            // completes the bootstrap URL for views.
                                            domain = domain + "/" + "bootstrapSession" + "/" + "sessions/" + script_string;
                                        }
                                    }
                                    else if (Model_type == BIModelType.TableauWorkbook)
                                    {
                                        if (!string.IsNullOrEmpty(this.tableau_content_url))
                                        {
                                            string workSheetId = string.Empty;
                                            // Workbooks are parsed exactly as views are: the
                                            // worksheet ID, an optional workbook name, and an
                                            // optional view name taken from the path.
                                            string[] workSheetIdList = this.tableau_content_url.Split(new string[] { "//" }, StringSplitOptions.RemoveEmptyEntries);
                                            if (workSheetIdList.Length > 1)
                                            {
                                                workSheetId = workSheetIdList[1].Split(new string[] { "sheets/" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault().TrimEnd(new char[] { '/' }).TrimEnd(new char[] { '\\' });

                                                try
                                                {
                                                    string view = workSheetIdList[1].Split(new string[] { "sheets/" }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault().TrimEnd(new char[] { '/' }).TrimEnd(new char[] { '\\' });
                                                    string[] listOfWorkbook = view.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                                                    if (listOfWorkbook.Length > 1)
                                                    {
                                                        workBookName = listOfWorkbook.LastOrDefault();
                                                    }
                                                    else
                                                    {
                                                        bool useViewName = false;
                                                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["TableauUseViewNameFromPath"].ToString(), out useViewName);
                                                        if (useViewName)
                                                        {
                                                            viewName = listOfWorkbook.FirstOrDefault();
                                                        }
                                                    }
                                                }
                                                catch
                                                {
                                                    viewName = this.PageName;
                                                }
                                            }
                                            else
                                            {
                                                workSheetId = workSheetIdList[0].Split(new string[] { "sheets/" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault().TrimEnd(new char[] { '/' }).TrimEnd(new char[] { '\\' });

                                                try
                                                {
                                                    string view = workSheetIdList[0].Split(new string[] { "sheets/" }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault().TrimEnd(new char[] { '/' }).TrimEnd(new char[] { '\\' });
                                                    string[] listOfWorkbook = view.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                                                    if (listOfWorkbook.Length > 1)
                                                    {
                                                        workBookName = listOfWorkbook.LastOrDefault();
                                                    }
                                                    else
                                                    {
                                                        bool useViewName = false;
                                                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["TableauUseViewNameFromPath"].ToString(), out useViewName);
                                                        if (useViewName)
                                                        {
                                                            viewName = listOfWorkbook.FirstOrDefault();
                                                        }
                                                    }
                                                }
                                                catch
                                                {
                                                    viewName = this.PageName;
                                                }
                                            }

                                            if (!string.IsNullOrEmpty(BIModel.Bi_namespace))
                                            {
                                                string siteName = BIModel.Bi_namespace_display;
                                                if (siteName.ToUpper().Trim() == "DEFAULT")
                                                {
                                                    siteName = string.Empty;
                                                }
                                                if (!string.IsNullOrEmpty(siteName))
                                                {
                                                    domain = domain + "t/" + BIModel.Bi_namespace_display + "/" + "w/" + workSheetId + "/v/" + viewName;
                                                }
                                                else
                                                {
                                                    domain = domain + "w/" + workSheetId + "/v/" + viewName;
                                                }
                                            }
                                            else
                                            {
                                                domain = domain + "w/" + workSheetId + "/v/" + viewName;
                                            }
                                        }
                                        // For workbooks the bootstrap suffix is appended whether
                                        // or not a content URL was set.
                                        domain = domain + "/" + "bootstrapSession" + "/" + "sessions/" + script_string;
                                    }
                                    // The tab name is looked up in the user tree for this model's
                                    // mapping. It takes the node of the matching user, then the
                                    // TableauView among its descendants with the same content URL.
                                    // A failed lookup, such as a missing user or node, is
                                    // swallowed and the page name is used instead.
                                    string tab_Name = string.Empty;
                                    try
                                    {
                                        var tree_coll = TreeModelData.Instance.GetUserCollection(BIModel.Mapping);
                                        var userNode = tree_coll.Where(u => u.ActualUserName == BIModel.ActualUserName).FirstOrDefault();
                                        var objNode = userNode.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.TableauView) && p.tableau_content_url.Equals(this.tableau_content_url)).FirstOrDefault();
                                        tab_Name = objNode.Tab_Name;
                                    }
                                    catch
                                    {

                                    }
                                    if (string.IsNullOrEmpty(tab_Name))
                                    {
                                        tab_Name = this.PageName;
                                    }
                                    // The tab name is URL-encoded; the workbook name is appended
                                    // as it is. For example, tab "Sales Map" with no workbook
                                    // name, Parameters "a=yes&b=0" and StressBootStrapParams "A,
                                    // C" give sheet_id=Sales+Map&showParams={"a" : true}.
                                    string key = "sheet_id=" + System.Web.HttpUtility.UrlEncode(tab_Name);
                                    if (!string.IsNullOrEmpty(workBookName))
                                    {
                                        key = key + "&customizedViewName=" + workBookName + "&";
                                    }
                                    string params_list = string.Empty;
                                    // Parameters are URL-decoded and split into name=value pairs.
                                    // The configured bootstrap names are split on newlines and
                                    // commas, upper-cased and trimmed before matching.
                                    string[] listOfHeadings = HttpUtility.UrlDecode(Parameters).Split(new string[] { "&" }, StringSplitOptions.RemoveEmptyEntries);
                                    string[] CLFParams = { System.Environment.NewLine, ",", };
                                    var bootstrap_param = ConfigSharedData.Instance.ConfigSettings["StressBootStrapParams"].ToString().ToUpper().Trim();
                                    var bootstrap_param_list = bootstrap_param.Split(CLFParams, System.StringSplitOptions.RemoveEmptyEntries);
                                    foreach (string param in listOfHeadings)
                                    {
                                        string[] list1 = param.Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);
                                        if (list1.Length > 0)
                                        {
                                            // Only listed names that have a value are used;
                                            // leading and trailing colons are stripped from the
                                            // name. Values Y, YES or TRUE in any case become true,
                                            // and every other value becomes false.
                                            if (bootstrap_param_list.ToList().Select(r => r.ToUpper().Trim()).ToList().Contains(list1[0].Trim(':').ToUpper().Trim()) && list1.Length > 1)
                                            {
                                                if (list1[1].Trim().ToUpper() == "Y" || list1[1].Trim().ToUpper() == "YES" || list1[1].Trim().ToUpper() == "TRUE")
                                                {
                                                    params_list = params_list + "\"" + list1[0].Trim(':') + "\" : true,";
                                                }
                                                else
                                                {
                                                    params_list = params_list + "\"" + list1[0].Trim(':') + "\" : false,";
                                                }
                                            }
                                        }
                                    }
                                    // Removes the trailing comma so the braces hold a valid list
                                    // of entries, or nothing at all when no parameter matched.
                                    params_list = params_list.Trim(',');
                                    key = key + "&showParams=" + "{" + params_list + "}";
                                    // The bootstrap request uses the model's additional cookie and
                                    // sends the key built above to the vizql address.
                                    var webResponseModel1 = DownloadFileBytesTableau(domain, parameters.BIModel.Additional_cookie, parameters.BIModel, key);

                                    webResponseModel1.Parameters = this.Parameters;
                                    webResponseModel1.TotalTime = ((webResponseModel1.EndTime - webResponseModel1.StartTime).TotalSeconds) - webResponseModel1.Ignore_time;
                                    webResponseModel1.TotalRunTime = Math.Round((webResponseModel1.StartTime - parameters.RunStartTime).TotalSeconds, 2);
                                    webResponseModel1.RunStartTime = parameters.RunStartTime;
                                    webResponseModel1.UserCount = userNumber;
                                    webResponseModel1.CurrentRunId = parameters.RunId;
                                    webResponseModel1.User = parameters.BIModel.DisplayName + " : " + userToLogin;
                                    // PageId links this bootstrap record to the initial request's
                                    // model, and it takes the same page name and model type.
                                    webResponseModel1.PageId = webResponseModel.Id;
                                    webResponseModel1.PageName = webResponseModel.PageName;
                                    webResponseModel1.Model_type = webResponseModel.Model_type;
                                    webResponseModel1.Format = this.SelectedFormat;
                                    webResponseModel1.Bi_soft_type = parameters.BIModel.BI_Type.softwareType;
                                    // Bootstrap responses are always tallied under their numeric
                                    // HTTP code, even though the initial Tableau request was
                                    // tallied under its Pass, Fail or Error status.
                                    if (activeGroup.Contains(eGroup.WebResponseCodes))
                                    {
                                        int http_Respcode = (int)webResponseModel1.HttpResponseCode;
                                        if (ResponseCode.ContainsKey(http_Respcode.ToString()))
                                        {
                                            ResponseCode[http_Respcode.ToString()] = ResponseCode[http_Respcode.ToString()] + 1;
                                        }
                                        else
                                            ResponseCode.Add(http_Respcode.ToString(), 1);
                                    }
                                    if (webResponseModel1.Data != null)
                                    {
                                        // Adds the bootstrap payload to the initial payload so
                                        // ByteCount covers both requests.
                                        ByteCount += webResponseModel1.Data.Length;
                                    }
                                    else
                                    {
                                        ByteCount = 0;
                                    }
                                    webResponseModel1.RequestType = "BootStrap request";
                                    if (activeGroup.Contains(eGroup.WebResponseDetails))
                                    {
                                        InsertWebResponseDetails(parameters.BIModel, parameters.TestPlanId,
                                            parameters.TestCaseId, parameters.TestPlanRunId, parameters.RunId, webResponseModel1);
                                        this.WebResponseModelCollection.Add(webResponseModel1);
                                    }
                                    // EndTime is extended by the bootstrap time so the page's span
                                    // covers both requests. For example, an initial end 3.0 s
                                    // after the start plus a 1.5 s bootstrap gives 4.5 s.
                                    this.EndTime = this.EndTime.Value.AddSeconds(webResponseModel1.TotalTime);
                                }
                            }
                        }
                    }
                    // This check also runs when no request was made. Exceeding the SLA gives
                    // TimedOut plus a coded message; otherwise the status is Pass, even if a fetch
                    // was marked Fail or Error, because RunStatus reflects time only.
                    if (this.TotalTime > settings.SLA)
                    {
                        RunStatus = EStatus.TimedOut;
                        Message = Message +
                            GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV242");
                    }
                    else
                    {
                        RunStatus = EStatus.Pass;
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                    this.EndTime = DateTime.Now;

                    // Only a message containing "timed out", matched case-sensitively, maps to
                    // TimedOut; any other exception gives Error. Message accumulates text across
                    // calls rather than being reset.
                    RunStatus = ex.Message.Contains("timed out") ? EStatus.TimedOut : EStatus.Error;
                    Message = Message + ex.Message;
                }
            }
            catch (Exception ex)
            {
                // Exceptions reaching this point are only logged. RunStatus, EndTime and Message
                // are left as they were at the moment of failure.
                Logger4Net.WriteException(ex);
            }
        }
    }
}
