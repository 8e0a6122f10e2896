/*
 * Exports a report's mapped counterpart to PDF, either as a benchmark or as a run, and records
 * status, start and end times, messages and the resulting bytes on this report. The isRun flag
 * picks which fields each step writes: final_status, BenchmarkStartTime, BenchmarkEndTime, Message
 * and BenchmarkData for a benchmark, or Run_status, RunStartTime, RunEndTime, Run_Message and
 * RunData for a run. After a benchmark export, Process_Result grades the stored bytes into
 * BenchmarkResult, BenchmarkUpdate and Access. The same partial class also holds the Mapping_
 * properties that feed the export (report id, group id, connection), bookmark capture from a
 * browser, and routing of browser and result messages.
 */
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using Selvivik.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Selvivik.ArchitectedInterfaces;
using Selvivik.CommonControls.ViewModel;
using System.Windows.Controls;
using Microsoft.Practices.Prism;
using System.Windows.Markup;
using System.Threading;
using Selvivik.Common.Logging;
using Selvivik.Common;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Globalization;
using CefSharp;
using CefSharp.DevTools;
using Selvivik.Common.Events;
using Microsoft.PowerBI.Api;
using Microsoft.PowerBI.Api.Models;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBIReport : PBITestCaseBase
    {
        /// <summary>
        /// Runs the PDF export for the mapped report through ExportPowerBIReport, passing the
        /// bookmark fields and the caller's identities. The order is fixed: mark in progress, stamp
        /// the start time, short-circuit if PDF fetching is off, export (with at most one retry),
        /// store the bytes, then stamp the end time in finally. Any exception reaching the outer
        /// catch becomes a Warning rather than propagating. Only in benchmark mode is
        /// Process_Result called, with ispdf true and isRun left false.
        /// </summary>
        public void GetPDf_Mapping_Run(List<EffectiveIdentity> identities, bool isRun = false)
        {
            try
            {
                if (!isRun)
                    final_status = RunStatus.InProgress;
                else
                    Run_status = RunStatus.InProgress;

                if (!isRun)
                    BenchmarkStartTime = DateTime.Now;
                else
                    RunStartTime = DateTime.Now; 

                //if pdf fetching is not enabled, simply return success
                if (!Get_Report_PDF)
                {
                    // Clearing BenchmarkData sends Process_Result down its empty-data branch; with
                    // ispdf true and Get_Report_PDF false neither inner case matches, so it sets
                    // no result there and Access becomes Success on the next lines. The return
                    // below skips the Process_Result call at the end of the method, but finally
                    // still overwrites the end time.
                    if (!isRun) 
                        BenchmarkData = null;

                    if (!isRun) 
                        Process_Result(true);
                    Access = RunStatus.Success;

                    if (!isRun)
                    {
                        BenchmarkEndTime = DateTime.Now;
                        final_status = RunStatus.Success;
                    }
                    else
                    {
                        RunEndTime = DateTime.Now;
                        Run_status = RunStatus.Success;
                    }
                    return;
                }                 

                BusyModel.SetBusyIndicator(true, $"Exporting \"{Name}\" Report to Pdf...");

                // A new CancellationToken() is the same as CancellationToken.None, so the export
                // calls below can never be cancelled through it.
                System.Threading.CancellationToken cancellationToken = new System.Threading.CancellationToken();

                // Only the ON_PREMIUM app type enables the effective-identity retry below; for any
                // other type a first failure goes straight to the outer catch or leaves no data.
                bool IsEffective_Identities_Required = false;
                
                if(BIModel.App_Type.Equals(PowerBiAppType.ON_PREMIUM))
                {
                    IsEffective_Identities_Required = true;
                }

                if (GlobalSharedData.Instance.IsServer)
                {
                    byte[] pdfData = null;
                    try
                    {
                        // Result blocks until the export task ends; if the task faults it throws
                        // AggregateException, which is why the handlers read InnerException to get
                        // the service's message.
                        pdfData = PowerBIServiceContext.Instance.ExportPowerBIReport(
                                                new System.Guid(Mapping_ReportId),
                                                new System.Guid(Mapping_GroupId), "PDF",
                                                Settings.TimeOut,
                                                cancellationToken, BIModel, BookmarkData, Bookmark_Id, ApplyBookmark, identities).Result;
                    }
                    catch (Exception ex1)
                    {
                        //if Export fails with an exception related to Effective_Identities,
                        //try exporting again with the BI Model's Effective_Identities
                        try
                        {
                            // The retry runs only when the app type is ON_PREMIUM and the inner
                            // message contains this exact text; it repeats the same call with a
                            // trailing true argument. Any other failure is swallowed here without
                            // retry or rethrow, so pdfData stays null and is stored as empty data.
                            if (IsEffective_Identities_Required && ex1.InnerException.Message.Contains("Export report requires effective identity to be provided for the report's dataset"))
                            {
                                pdfData = PowerBIServiceContext.Instance.ExportPowerBIReport(
                                               new System.Guid(Mapping_ReportId),
                                               new System.Guid(Mapping_GroupId), "PDF",
                                               Settings.TimeOut,
                                               cancellationToken, BIModel, BookmarkData, Bookmark_Id, ApplyBookmark, identities, true).Result;
                            }
                        }
                        catch (Exception ex2)
                        {
                            // A failed retry (or an exception while checking the condition) stamps
                            // the end time and appends the message before rethrowing. The outer
                            // catch then appends the message a second time in benchmark mode.
                            if (!isRun)
                            {
                                BenchmarkEndTime = DateTime.Now;
                                Message += "PDF Export Issue: " + ex2.InnerException.Message + ". ";
                            } 
                            else 
                            {
                                RunEndTime = DateTime.Now;
                                Run_Message += "PDF Export Issue: " + ex2.InnerException.Message + ". ";
                            }
                            throw ex2;
                        }
                    }

                    // Reached after a successful export, a successful retry or a swallowed first
                    // failure; in the last case null is stored, and Process_Result later grades it
                    // as empty PDF data (code 0xBIV257, Access Failed).
                    if (isRun)
                        RunData = pdfData;
                    else
                        BenchmarkData = pdfData;
                }
                else
                {
                    // Outside server mode the task itself is kept and waited on. Wait also throws
                    // AggregateException on a fault, and pdfData keeps pointing at the faulted
                    // task after a failure.
                    Task<byte[]> pdfData = null;
                    try
                    {
                        pdfData = PowerBIServiceContext.Instance.ExportPowerBIReport(
                                                new System.Guid(Mapping_ReportId),
                                                new System.Guid(Mapping_GroupId), "PDF",
                                                Settings.TimeOut, cancellationToken, BIModel, BookmarkData, Bookmark_Id, ApplyBookmark, identities);
                        pdfData.Wait();
                    }
                    catch (Exception ex1)
                    {
                        //if Export fails with an exception related to Effective_Identities,
                        //try exporting again with the BI Model's Effective_Identities
                        try
                        {
                            // Same retry rule as the server branch: ON_PREMIUM plus the
                            // effective-identity message text, repeating the call with a trailing
                            // true argument.
                            if (IsEffective_Identities_Required && ex1.InnerException.Message.Contains("Export report requires effective identity to be provided for the report's dataset"))
                            {
                                pdfData = PowerBIServiceContext.Instance.ExportPowerBIReport(
                                               new System.Guid(Mapping_ReportId),
                                               new System.Guid(Mapping_GroupId), "PDF",
                                               Settings.TimeOut,
                                               cancellationToken, BIModel, BookmarkData, Bookmark_Id, ApplyBookmark, identities, true);
                                pdfData.Wait();
                            }
                        }
                        catch (Exception ex2)
                        {
                            // Same bookkeeping as the server branch: stamp the end time, append
                            // the message for the active mode, and rethrow to the outer catch.
                            if (!isRun)
                            {
                                BenchmarkEndTime = DateTime.Now;
                                Message += "PDF Export Issue: " + ex2.InnerException.Message + ". ";
                            }
                            else
                            {
                                RunEndTime = DateTime.Now;
                                Run_Message += "PDF Export Issue: " + ex2.InnerException.Message + ". ";
                            }
                            throw ex2;
                        }
                    }

                    // If the first export failed and no retry ran, pdfData is still the faulted
                    // task and Result throws again, which moves control to the outer catch and a
                    // Warning. The server branch leaves null data in the same case instead, so the
                    // two branches end with different statuses.
                    if (isRun)
                        RunData = pdfData.Result;
                    else
                        BenchmarkData = pdfData.Result;
                }

            }
            catch (Exception ex)
            {
                // In benchmark mode the failure becomes a Warning and the literal "Create" is
                // stored in BenchmarkResult; Process_Result after finally then grades whatever
                // BenchmarkData holds, which only a successful export replaces.
                if (!isRun)
                {
                    this.final_status = RunStatus.Warning;
                    Message += "PDF Export Issue: " + ex.InnerException.Message;
                    this.BenchmarkResult = "Create";
                }
                else
                {
                    this.Run_status = RunStatus.Warning;
                    // In run mode the message is appended unless Run_Message already equals
                    // exactly "PDF Export Issue: <message>." with nothing before or after it.
                    if (!this.Run_Message.Equals("PDF Export Issue: " + ex.InnerException.Message + "."))
                        this.Run_Message += "PDF Export Issue: " + ex.InnerException.Message;
                }
            }
            finally
            {
                // Runs on every path, including the early return, so the end time always reflects
                // the moment the method left the try block.
                if (!isRun)
                    BenchmarkEndTime = DateTime.Now;
                else
                    RunEndTime = DateTime.Now;
            }

            // Not reached on the early return, so a disabled PDF fetch calls Process_Result only
            // once.
            if (!isRun)
                Process_Result(true);
        }

        /// <summary>
        /// Same flow as GetPDf_Mapping_Run, but it exports through Export_Paginated_Report, which
        /// takes no bookmark arguments. On the server path the retry repeats the first call with
        /// identical arguments. Outside server mode both calls pass IsEffective_Identities_Required
        /// as the last argument.
        /// </summary>
        public void GetPDf_Mapping_Run_Paginated(List<EffectiveIdentity> identities, bool isRun = false)
        {
            try
            {
                if (!isRun)
                    final_status = RunStatus.InProgress;
                else
                    Run_status = RunStatus.InProgress;

                if (!isRun)
                    BenchmarkStartTime = DateTime.Now;
                else
                    RunStartTime = DateTime.Now;

                //if pdf fetching is not enabled, simply return success
                if (!Get_Report_PDF)
                {
                    // As in GetPDf_Mapping_Run, empty BenchmarkData with ispdf true and PDF
                    // fetching off leaves Process_Result with nothing to set, and Access is set to
                    // Success directly.
                    if (!isRun)
                        BenchmarkData = null;

                    if (!isRun)
                        Process_Result(true);
                    Access = RunStatus.Success;

                    if (!isRun)
                    {
                        BenchmarkEndTime = DateTime.Now;
                        final_status = RunStatus.Success;
                    }
                    else
                    {
                        RunEndTime = DateTime.Now;
                        Run_status = RunStatus.Success;
                    }
                    return;
                }

                BusyModel.SetBusyIndicator(true, $"Exporting \"{Name}\" Report to Pdf...");

                // Equivalent to CancellationToken.None; nothing can cancel the paginated export
                // through it.
                System.Threading.CancellationToken cancellationToken = new System.Threading.CancellationToken();

                bool IsEffective_Identities_Required = false;

                if (BIModel.App_Type.Equals(PowerBiAppType.ON_PREMIUM))
                {
                    IsEffective_Identities_Required = true;
                }

                if (GlobalSharedData.Instance.IsServer)
                {
                    byte[] pdfData = null;
                    try
                    {
                        // Blocking on Result turns a fault into AggregateException, so the handler
                        // below inspects InnerException.Message.
                        pdfData = PowerBIServiceContext.Instance.Export_Paginated_Report(
                                                new System.Guid(Mapping_ReportId),
                                                new System.Guid(Mapping_GroupId), "PDF",
                                                Settings.TimeOut,
                                                cancellationToken, BIModel, identities).Result;
                    }
                    catch (Exception ex1)
                    {
                        //if Export fails with an exception related to Effective_Identities,
                        //try exporting again with the BI Model's Effective_Identities
                        try
                        {
                            // Retries once, with the same arguments as the first call, only for
                            // ON_PREMIUM and the effective-identity message; other failures leave
                            // pdfData null without a rethrow.
                            if (IsEffective_Identities_Required && ex1.InnerException.Message.Contains("Export report requires effective identity to be provided for the report's dataset"))
                            {
                                pdfData = PowerBIServiceContext.Instance.Export_Paginated_Report(
                                               new System.Guid(Mapping_ReportId),
                                               new System.Guid(Mapping_GroupId), "PDF",
                                               Settings.TimeOut,
                                               cancellationToken, BIModel, identities).Result;
                            }
                        }
                        catch (Exception ex2)
                        {
                            // Stamps the end time and appends the message for the active mode,
                            // then rethrows so the outer catch records the Warning.
                            if (!isRun)
                            {
                                BenchmarkEndTime = DateTime.Now;
                                Message += "PDF Export Issue: " + ex2.InnerException.Message + ". ";
                            }
                            else
                            {
                                RunEndTime = DateTime.Now;
                                Run_Message += "PDF Export Issue: " + ex2.InnerException.Message + ". ";
                            }
                            throw ex2;
                        }
                    }

                    // A swallowed first failure stores null here, which Process_Result grades as
                    // empty data.
                    if (isRun)
                        RunData = pdfData;
                    else
                        BenchmarkData = pdfData;
                }
                else
                {
                    Task<byte[]> pdfData = null;
                    try
                    {
                        // Here IsEffective_Identities_Required is passed on the first attempt as
                        // well as on the retry.
                        pdfData = PowerBIServiceContext.Instance.Export_Paginated_Report(
                                                new System.Guid(Mapping_ReportId),
                                                new System.Guid(Mapping_GroupId), "PDF",
                                                Settings.TimeOut, cancellationToken, BIModel, identities, IsEffective_Identities_Required);
                        pdfData.Wait();
                    }
                    catch (Exception ex1)
                    {
                        //if Export fails with an exception related to Effective_Identities,
                        //try exporting again with the BI Model's Effective_Identities
                        try
                        {
                            // Retry condition matches the other branches: ON_PREMIUM plus the
                            // effective-identity message in the inner exception.
                            if (IsEffective_Identities_Required && ex1.InnerException.Message.Contains("Export report requires effective identity to be provided for the report's dataset"))
                            {
                                pdfData = PowerBIServiceContext.Instance.Export_Paginated_Report(
                                               new System.Guid(Mapping_ReportId),
                                               new System.Guid(Mapping_GroupId), "PDF",
                                               Settings.TimeOut,
                                               cancellationToken, BIModel, identities, IsEffective_Identities_Required);
                                pdfData.Wait();
                            }
                        }
                        catch (Exception ex2)
                        {
                            // Records the end time and the message, then rethrows to the outer
                            // catch.
                            if (!isRun)
                            {
                                BenchmarkEndTime = DateTime.Now;
                                Message += "PDF Export Issue: " + ex2.InnerException.Message + ". ";
                            }
                            else
                            {
                                RunEndTime = DateTime.Now;
                                Run_Message += "PDF Export Issue: " + ex2.InnerException.Message + ". ";
                            }
                            throw ex2;
                        }
                    }

                    // If no retry ran after a failure, pdfData is the faulted task and Result
                    // throws into the outer catch.
                    if (isRun)
                        RunData = pdfData.Result;
                    else
                        BenchmarkData = pdfData.Result;
                }

            }
            catch (Exception ex)
            {
                // Benchmark failures become Warning with "Create" stored in BenchmarkResult; run
                // failures become a Warning with the message appended unless Run_Message is
                // already exactly that text plus a period.
                if (!isRun)
                {
                    this.final_status = RunStatus.Warning;
                    Message += "PDF Export Issue: " + ex.InnerException.Message;
                    this.BenchmarkResult = "Create";
                }
                else
                {
                    this.Run_status = RunStatus.Warning;
                    if (!this.Run_Message.Equals("PDF Export Issue: " + ex.InnerException.Message + "."))
                        this.Run_Message += "PDF Export Issue: " + ex.InnerException.Message;
                }
            }
            finally
            {
                // Always stamps the end time for the active mode, whether the export succeeded,
                // failed or returned early.
                if (!isRun)
                    BenchmarkEndTime = DateTime.Now;
                else
                    RunEndTime = DateTime.Now;
            }

            // Grades BenchmarkData for benchmark mode only; run mode leaves grading to the caller.
            if (!isRun)
                Process_Result(true);
        }
        /// <summary>
        /// Grades the stored export bytes: BenchmarkData when isRun is false, RunData otherwise.
        /// Non-empty data sets BenchmarkResult and BenchmarkUpdate from message codes 0xBIV218 and
        /// 0xBIV217, and sets Access to Success only if Message is empty. Empty data depends on the
        /// EmptyDataAsWarning setting, ispdf and Get_Report_PDF. Exceptions, for example from the
        /// settings lookup, are logged and not rethrown, so a failed grading leaves earlier values
        /// in place.
        /// </summary>
        private void Process_Result(bool ispdf = false, bool isRun=false)
        {
            try
            {
                if (!isRun)
                {
                    // A non-empty byte array counts as success; the else-if below is reached only
                    // for null or zero-length data.
                    if (BenchmarkData != null && BenchmarkData.Length > 0)
                    {
                        BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                        BenchmarkUpdate = "/ " + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                        if (String.IsNullOrEmpty(Message))
                            Access = RunStatus.Success;
                    }
                    else if (BenchmarkData == null || BenchmarkData.Count() <= 0)
                    {
                        bool EmptyDataAsWarning = false;
                        // TryParse leaves EmptyDataAsWarning false unless the setting's text is
                        // "true" (case-insensitive), so an unparsable value is treated as no
                        // warning.
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["EmptyDataAsWarning"].ToString(), out EmptyDataAsWarning);

                        // PDF callers pass ispdf true, so for them empty data never becomes a
                        // warning; it can only be marked Failed when Get_Report_PDF is on.
                        if (EmptyDataAsWarning && !ispdf)
                        {
                            Logger4Net.Write(LogLevel.Warn, string.Format(CultureInfo.InvariantCulture, "Empty Data returned for : {0} ", this.Name));
                            BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                            BenchmarkUpdate = "/ " + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                            Access = RunStatus.PassedWithWarning;
                            // Appends after a newline, so earlier Message text is kept.
                            Message += System.Environment.NewLine + string.Format(CultureInfo.InvariantCulture, "Empty Data returned for : {0} ", this.Name);
                        }
                        else if (Get_Report_PDF)
                        {
                            // When neither case applies (PDF fetching off), BenchmarkResult,
                            // BenchmarkUpdate and Access keep whatever they held before.
                            BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV257").ToString();
                            BenchmarkUpdate = string.Empty;
                            Access = RunStatus.Failed;
                        }
                    }
                }
                else
                {
                    if (RunData != null && RunData.Length > 0)
                    {
                        // The run branch also writes BenchmarkResult and BenchmarkUpdate, while
                        // Access becomes Success only if Message, not Run_Message, is empty.
                        BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                        BenchmarkUpdate = "/ " + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                        if (String.IsNullOrEmpty(Message))
                            Access = RunStatus.Success;
                    }
                    else if (RunData == null || RunData.Count() <= 0)
                    {
                        bool EmptyDataAsWarning = false;
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["EmptyDataAsWarning"].ToString(), out EmptyDataAsWarning);

                        if (EmptyDataAsWarning && !ispdf)
                        {
                            Logger4Net.Write(LogLevel.Warn, string.Format(CultureInfo.InvariantCulture, "Empty Data returned for : {0} ", this.Name));
                            // For runs, empty data with the warning setting changes Access and
                            // Run_Message and leaves BenchmarkResult and BenchmarkUpdate
                            // untouched.
                            Access = RunStatus.PassedWithWarning;
                            Run_Message += System.Environment.NewLine + string.Format(CultureInfo.InvariantCulture, "Empty Data returned for : {0} ", this.Name);
                        }
                        else if (Get_Report_PDF)
                        {
                            // An empty run marks Run_status Failed rather than Access, unlike the
                            // benchmark branch.
                            Run_status = RunStatus.Failed;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        public string WorkspaceName
        {
            get
            {
                // Replaces a null backing field with an empty string on read, so bindings and
                // callers never get null; the setter raises a change notification on every
                // assignment.
                if (this._WorkspaceName == null)
                {
                    this._WorkspaceName = string.Empty;
                }

                return this._WorkspaceName;
            }
            set
            {
                this._WorkspaceName = value;
                OnPropertyChanged(() => WorkspaceName);
            }
        }
        public void PageBenchmark()
        {
        }

        public override async Task GetAllFilters()
        {
            bool istableauorpowerbi = true;

            if (istableauorpowerbi)
            {
                return;
            }
        }

        /// <summary>
        /// The report's benchmark runs the report over its pages (all of them, or the
        /// comma-separated pageNames); a browser control handed in is the one the run uses.
        /// </summary>
        public override async Task Benchmark(bool IsDragged, bool IsSearch, bool IsPBIStress, Selvivik.Controls.EdgeBrowser.Views.EdgeBrowserControl browserControl = null, string pageNames = null)
        {
            if (browserControl != null)
            {
                BrowserControl = browserControl;
            }
            // Splits on commas and trims each name: " A, B " becomes ["A", "B"]; "A,,B" yields an
            // empty entry between them. A null or empty pageNames passes null to Run.
            List<string> pages = string.IsNullOrEmpty(pageNames) ? null : pageNames.Split(',').Select(p => p.Trim()).ToList();
            await Run(pages, IsDragged, IsPBIStress, IsSearch);
        }

        /// <summary>
        /// Reads the report-level filters again through the mandatory steps; FiltersData is
        /// cleared first so a failed read leaves it empty instead of stale.
        /// </summary>
        public override async Task GetFilters()
        {
            BusyModel.SetBusyIndicator(true, "Downloading Filters...");
            // Clearing FiltersData before the mandatory steps means a read that fails partway
            // leaves it empty.
            FiltersData = null;
            await Execute_Mandatory_Steps();
            BusyModel.SetBusyIndicator(false);
        }

        /// <summary>Reads the report-level filters with the filter script of this report.</summary>
        public override async Task GetFilters_New()
        {
            BusyModel.SetBusyIndicator(true, "Downloading Filters...");
            await Execute_Scripts(null, Name, ReportId, null, EmbedUrl, null);
            BusyModel.SetBusyIndicator(false);
        }

        internal string SelectedUserListText()
        {
            StringBuilder result = new StringBuilder();
            List<string> names = new List<string>();

            // Produces "UserName(Roles)" from UsersRoleList when Roles has any items, using Roles'
            // string form inside the parentheses; with no roles the result is an empty string.
            if (UsersRoleList.Roles.Count() > 0)
            {
                result.Append(UsersRoleList.UserName + "(" + UsersRoleList.Roles + ")");
            }
            return result.ToString();
        }

        #region Mapping Page Action related code

        /// <summary>
        /// Like the other Mapping_ string properties below, a null backing field is turned into an
        /// empty string on read, and every set raises a change notification.
        /// </summary>
        public string Mapping_WorkspaceName
        {
            get
            {
                if (this._Mapping_WorkspaceName == null)
                {
                    this._Mapping_WorkspaceName = string.Empty;
                }               
                return this._Mapping_WorkspaceName;
            }
            set
            {
                this._Mapping_WorkspaceName = value;
                OnPropertyChanged(() => Mapping_WorkspaceName);
            }
        }

    

        /// <summary>
        /// Excluded from Json serialization, unlike Mapping_ConnectionId. A null backing field is
        /// replaced on read by a new BIModel, so callers always get an instance.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
         public BIModel Mapping_Connection
        {
            get
            {
                if (this._Mapping_Connection == null)
                {
                    this._Mapping_Connection = new BIModel();
                }               
                return this._Mapping_Connection;
            }
            set
            {
                this._Mapping_Connection = value;
                OnPropertyChanged(() => Mapping_Connection);
            }
        }

        /// <summary>
        /// A plain int with no lazy default; it is copied alongside Mapping_Connection in
        /// CopyMapping.
        /// </summary>
        public int Mapping_ConnectionId
        {
            get
            {               
                return this._Mapping_ConnectionId;
            }
            set
            {
                this._Mapping_ConnectionId = value;
                OnPropertyChanged(() => Mapping_ConnectionId);
            }
        }

        public string Mapping_EmbedUrl
        {
            get
            {
                if (this._Mapping_EmbedUrl == null)
                {
                    this._Mapping_EmbedUrl = string.Empty;
                }
                return this._Mapping_EmbedUrl;
            }
            set
            {
                this._Mapping_EmbedUrl = value;
                OnPropertyChanged(() => Mapping_EmbedUrl);
            }
        }

        public string Mapping_Name
        {
            get
            {
                if (this._Mapping_Name == null)
                {
                    this._Mapping_Name = string.Empty;
                }
                return this._Mapping_Name;
            }
            set
            {
                this._Mapping_Name = value;
                OnPropertyChanged(() => Mapping_Name);
            }
        }

        /// <summary>
        /// The export methods turn this value into a Guid, so an empty or malformed id makes the
        /// export throw and end as a Warning.
        /// </summary>
        public string Mapping_ReportId
        {
            get
            {
                if (this._Mapping_ReportId == null)
                {
                    this._Mapping_ReportId = string.Empty;
                }               
                return this._Mapping_ReportId;
            }
            set
            {
                // The backing field is written before IconVisibility is set, so the IconVisibility
                // getter recomputes from the new id. Setting it raises the icon's change
                // notification for any non-null value; the getter still returns Collapsed for an
                // empty string.
                this._Mapping_ReportId = value;
                if(value!=null)
                    IconVisibility = Visibility.Visible;

                OnPropertyChanged(() => Mapping_ReportId);
            }
        }

        public string Mapping_Dataset_Id
        {
            get
            {
                if (this._Mapping_Dataset_Id == null)
                {
                    this._Mapping_Dataset_Id = string.Empty;
                }               
                return this._Mapping_Dataset_Id;
            }
            set
            {
                this._Mapping_Dataset_Id = value;
                OnPropertyChanged(() => Mapping_Dataset_Id);
            }
        }

        /// <summary>
        /// Passed with Mapping_ReportId as a Guid to both export calls, so it needs the same Guid
        /// format.
        /// </summary>
        public string Mapping_GroupId
        {
            get
            {
                if (this._Mapping_GroupId == null)
                {
                    this._Mapping_GroupId = string.Empty;
                }
                
                return this._Mapping_GroupId;
            }
            set
            {
                this._Mapping_GroupId = value;
                OnPropertyChanged(() => Mapping_GroupId);
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public Visibility IconVisibility
        {
            get
            {
                // The getter ignores any stored value and recomputes from Mapping_ReportId on
                // every read: Collapsed when the id is null or empty, otherwise Visible. Its
                // setter therefore mostly serves to raise the change notification.
                if (string.IsNullOrEmpty(Mapping_ReportId))
                    _IconVisibility = Visibility.Collapsed;
                else
                    _IconVisibility = Visibility.Visible;
                return _IconVisibility;
            }
            set
            {
                this._IconVisibility = value;
                OnPropertyChanged(() => IconVisibility);
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public Visibility IconVisibility_Edit
        {
            get
            {
                // Recomputed on every read: Collapsed with no mapped report id or when ModelType
                // is POWERBI_METADATA, Visible otherwise.
                if (string.IsNullOrEmpty(Mapping_ReportId))
                    _IconVisibility_Edit = Visibility.Collapsed;
                else if(ModelType.Equals(BIModelType.POWERBI_METADATA))
                    _IconVisibility_Edit = Visibility.Collapsed;
                else
                    _IconVisibility_Edit = Visibility.Visible;
                return _IconVisibility_Edit;
            }
            set
            {
                this._IconVisibility_Edit = value;
                OnPropertyChanged(() => IconVisibility_Edit);
            }
        }

        /// <summary>
        /// Copies the mapping through the property setters, so each one raises its change
        /// notification and the report id setter refreshes the icon. Mapping_Dataset_Id is not
        /// copied. An exception (for example a null FirstReport) is logged and stops the copy at
        /// that point, leaving the earlier assignments in place.
        /// </summary>
        public void CopyMapping(PBIReport FirstReport)
        {
            try
            {
                Mapping_EmbedUrl = FirstReport.Mapping_EmbedUrl;
                Mapping_GroupId = FirstReport.Mapping_GroupId;
                Mapping_Name = FirstReport.Mapping_Name;
                Mapping_ReportId = FirstReport.Mapping_ReportId;
                Mapping_WorkspaceName = FirstReport.Mapping_WorkspaceName;
                Mapping_ConnectionId = FirstReport.Mapping_ConnectionId;
                Mapping_Connection = FirstReport.Mapping_Connection;
            }
            catch (Exception exp)
            {
                Logger4Net.WriteException(exp);
            }
        }
        #endregion

        /// <summary>
        /// Declared async void, so callers cannot await it and get no signal when the bookmark is
        /// stored. The captured Bookmark_Id and BookmarkData are what GetPDf_Mapping_Run later
        /// passes to ExportPowerBIReport along with ApplyBookmark.
        /// </summary>
        internal async void Read_Capture_Bookmark(string browserID)
        {
            RunStatus tableResult = RunStatus.Success;
            string errorMessage = string.Empty;

            BusyModel.SetBusyIndicator(true, $"Reading bookmark details from '{Name}' report...");
                      
            System.Threading.CancellationToken cancellationToken = new System.Threading.CancellationToken();

            var bookmarkData = await BrowserHostWrapper.Instance.CreateBookmarkAsync(browserID);
            // A null result from the browser host counts as failure: the existing Bookmark_Id and
            // BookmarkData are kept, Access becomes Warning, and an error is logged.
            if (bookmarkData != null)
            {
                Bookmark_Id = bookmarkData.Id;
                BookmarkData = bookmarkData.Data;               
                Message = "Bookmark Id and Data were retrieved successfully";
                Access = RunStatus.Success;
                BusyModel.SetBusyIndicator(false, "");

                string message = $"Bookmark ID: {Bookmark_Id} Data updated for Testcase: {Name}";
                Logger4Net.Write(LogLevel.Info, message);
            }
            else
            {
                Message = "Bookmark failure.";
                Access = RunStatus.Warning;
                BusyModel.SetBusyIndicator(false, "");

                string message = $"Bookmark creation Failed. Bookmark ID and Data couldn't be updated for Testcase: {Name}";
                Logger4Net.Write(LogLevel.Error, message);
            }
            
        }

        /// <summary>
        /// Dispatches on args.Type; a null args or the NONE type does nothing. For a REPORTOBJECT
        /// named "browser" (case-insensitive), the data is stored as the report's browser control
        /// and, if a pool delegate is set, forwarded as an "Add" message. That message carries the
        /// report name, the control, UniqueId as the message, TestCaseId and the plan id.
        /// </summary>
        public void PostMessage(CustomDelegateArgs args)
        {
            if (args != null)
            {
                if (args.Type == CustomEventArgType.NONE)
                {
                    return;
                }
                else if (args.Type == CustomEventArgType.REPORTOBJECT)
                {
                    if (args.Data != null && args.Name.Equals("browser", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The "as" cast yields null if the data is not an EdgeBrowserControl, and
                        // that null is still stored and forwarded.
                        this.BrowserControl = args.Data as Selvivik.Controls.EdgeBrowser.Views.EdgeBrowserControl;
                        if (BrowserPoolDelegate != null)
                        {
                            BrowserPoolDelegate(new CustomDelegateArgs() { Name = Name, Data = BrowserControl, Message = UniqueId,Action="Add", Type = CustomEventArgType.REPORTOBJECT, Id = TestCaseId, PlanId=TestPlan.Id });
                            return;
                        }
                    }
                }
                else if(args.Type==CustomEventArgType.TESTCASERESULT)
                {
                    // GetType() equality accepts only Dictionary<string, object> itself, not a
                    // derived type.
                    if (args.Data != null && args.Data.GetType() == typeof(Dictionary<string, object>))
                    {
                        var dict = args.Data as Dictionary<string, object>;
                        if (dict.ContainsKey(args.Name))
                        {
                            // The entry is dynamic, so JObject.Parse needs it to be a JSON string
                            // at run time; a non-string or invalid JSON makes this call throw out
                            // of PostMessage.
                            dynamic item = dict[args.Name];
                            JObject result = JObject.Parse(item);
                            if (args.Name.Equals($"{Name}_Details"))
                            {
                                var kvp = result;                               
                                var deserializedOuput = JsonConvert.DeserializeObject<KeyValuePair<string,object>>(item);
                                var desiralized = kvp.Property($"{Name}_Load_StartTime");
                                if (desiralized != null)
                                {
                                    var data = new KeyValuePair<string, object>(desiralized.Name, desiralized.Value);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
