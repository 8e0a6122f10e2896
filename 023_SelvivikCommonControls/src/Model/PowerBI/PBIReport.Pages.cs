using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Microsoft.PowerBI.Api.Models;
using Newtonsoft.Json;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBIReport : PBITestCaseBase
    {
        /// <summary>
        /// Exports the report (or the named pages) to PDF as BenchmarkData, or RunData on a run,
        /// when Get_Report_PDF is on; an ON_PREMIUM report that needs an effective identity is
        /// exported again with the identities. A failed export leaves the node a Warning.
        /// </summary>
        public void GetPDf(List<EffectiveIdentity> identities, bool isRun = false, List<string> pageNames = null)
        {
            if (!isRun)
                BenchmarkStartTime = DateTime.Now;
            else
                RunStartTime = DateTime.Now;
            try
            {
                if (!Get_Report_PDF)
                {
                    if (!isRun)
                        BenchmarkData = null;
                    Access = RunStatus.Success;
                    return;
                }
                BusyModel.SetBusyIndicator(true, $"Exporting \"{Name}\" Report to Pdf...");
                string pages = pageNames == null || pageNames.Count == 0 ? null : string.Join(",", pageNames);
                byte[] pdfData;
                try
                {
                    pdfData = PowerBIServiceContext.Instance.ExportPowerBIReport(new Guid(ReportId), new Guid(GroupId), "PDF", Settings.TimeOut,
                        CancellationToken.None, BIModel, BookmarkData, Bookmark_Id, ApplyBookmark, identities, false, pages).Result;
                }
                catch (Exception ex) when (BIModel.App_Type.Equals(PowerBiAppType.ON_PREMIUM) && ex.InnerException != null
                    && ex.InnerException.Message.Contains("Export report requires effective identity to be provided for the report's dataset"))
                {
                    pdfData = PowerBIServiceContext.Instance.ExportPowerBIReport(new Guid(ReportId), new Guid(GroupId), "PDF", Settings.TimeOut,
                        CancellationToken.None, BIModel, BookmarkData, Bookmark_Id, ApplyBookmark, identities, true, pages).Result;
                }
                if (isRun)
                    RunData = pdfData;
                else
                    BenchmarkData = pdfData;
                Process_Result(true, isRun);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                string message = "PDF Export Issue: " + (ex.InnerException ?? ex).Message;
                if (!isRun)
                {
                    final_status = RunStatus.Warning;
                    Message += message;
                }
                else
                {
                    Run_status = RunStatus.Warning;
                    Run_Message += message;
                }
            }
            finally
            {
                if (!isRun)
                    BenchmarkEndTime = DateTime.Now;
                else
                    RunEndTime = DateTime.Now;
            }
        }

        /// <summary>
        /// Keeps the report's pages (name, display name, order) as the benchmark page list when
        /// the page list is compared.
        /// </summary>
        public void GetPages(bool IsDragged = false, bool IsSearch = false)
        {
            if (Comp_Page_List)
                Page_List_Json = ReadPageList();
        }

        /// <summary>Keeps the report's pages as the run's page list when the page list is compared.</summary>
        public void GetPages_Run()
        {
            if (Comp_Page_List)
                Run_Page_List_Json = ReadPageList();
        }

        private byte[] ReadPageList()
        {
            List<PageValidation> pages = PowerBIServiceContext.Instance.GetPageList_OriginalCollection(BIModel, GroupId, ReportId);
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(pages));
        }
    }
}
