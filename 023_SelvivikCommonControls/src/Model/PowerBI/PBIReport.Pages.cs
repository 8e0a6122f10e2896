using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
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

        /// <summary>
        /// Loads the report the run is mapped to (its connection, ids and filters) in the browser
        /// and reads its load times, bookmark and filters.
        /// </summary>
        public Task<bool> Execute_Mandatory_Steps_Run_Mapping(bool isRun, bool GetFilters = false, bool takesnapshot = false, string browser_name = "", string pagename = null, bool CaptureBookmarks = false, bool CaptureBookmarksWindow = false)
        {
            return Load_PowerBi_Report_ApplyFilters(null, CaptureBookmarks, browser_name, takesnapshot, isRun, pagename, GetFilters);
        }

        /// <summary>
        /// The stress load of the report (or the named page) for one repeat, measured as
        /// RunFilter_Validation_Stress does; lastRun (the thread's last repeat) does not change the load.
        /// </summary>
        public Task<PBI_Stress_output> Execute_Mandatory_Steps_Stress(bool isRun, bool GetFilters, bool takesnapshot, string browser_name, string pagename, bool lastRun)
        {
            return RunFilter_Validation_Stress(isRun, GetFilters, browser_name, pagename, takesnapshot);
        }

        /// <summary>The filters of the mapped report, read from its script details.</summary>
        internal void Extract_Filters_Run_Mapping(dynamic details, bool isRun, bool getFilters)
        {
            Extract_Filters((object)details, Mapping_Name, isRun, getFilters);
        }

        /// <summary>Each page (not missing) whose data the scripts returned keeps the filters read with it.</summary>
        internal void Extract_Page_Filters(Dictionary<string, object> results)
        {
            foreach (PBITestCaseBase page in Children.Where(p => !p.IsMissing && results.ContainsKey(string.Format("{0}_{1}", p.Name, "Data"))))
            {
                page.FiltersData = null;
                page.Extract_Filters(results[string.Format("{0}_{1}", page.Name, "Data")], false, true);
            }
        }

        /// <summary>Each page whose data the scripts returned reads its load times, filters and visual list from it.</summary>
        internal void Extract_Visuals_List(Dictionary<string, object> results, bool IsDragged)
        {
            foreach (PBIPage page in Children.OfType<PBIPage>().Where(p => results.ContainsKey(string.Format("{0}_{1}", p.Name, "Data"))).ToList())
            {
                page.Extract_Visuals_List(results, this);
            }
        }

        /// <summary>The page's load times read from the script data.</summary>
        void Read_Durations_Times(PBIPage page, dynamic data, bool isRun)
        {
            page.Read_Durations_Times((object)data, isRun);
        }

        /// <summary>The page's visual list as the script read it, for the visual-list comparison.</summary>
        byte[] Extract_Visuals_List_Valiadtion_New(PBIPage page, dynamic visualList)
        {
            return page.Extract_Visuals_List_Valiadtion_New((object)visualList);
        }

        /// <summary>The page's visuals made from the visual list the script read, when it has none.</summary>
        void Extract_Visuals_List_New(PBIPage page, dynamic visualList)
        {
            page.Extract_Visuals_List_New((object)visualList);
        }

        /// <summary>The visual's data (or data error) and row count read from the script data.</summary>
        void Read_Data_New(PBIVisual visual, dynamic data, dynamic dataError, bool isRun, string dataCount)
        {
            visual.Read_Data_New((object)data, (object)dataError, isRun, dataCount);
        }

        private byte[] ReadPageList()
        {
            List<PageValidation> pages = PowerBIServiceContext.Instance.GetPageList_OriginalCollection(BIModel, GroupId, ReportId);
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(pages));
        }
    }
}
