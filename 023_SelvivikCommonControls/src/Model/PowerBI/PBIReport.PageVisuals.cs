/*
 * Runs a Power BI report, or one of its pages, through the data service and records whether the
 * run failed. It uses the report definition's data service or builds one over the REST API, then
 * finds the report in the connection's workspace or in "me". It narrows to a named page, adjusts
 * Task from the drill-down mode, applies drill-down filters, runs, and copies the results back
 * into the definition.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using FontAwesome.WPF;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBIReport : PBITestCaseBase
    {
        /// <summary>
        /// The return value flags failure: false after a completed run, true if any step throws.
        /// </summary>
        async System.Threading.Tasks.Task<bool> getVisualsFromPage(bool isRun, bool GetFilters, string browser_name, string pagename, bool takesnapshot, bool CaptureBookmarks)
        {
            try
            {
                bool  hasReportDefinition = Reportdefinition.IsNotNull();
                Selvivik.Data.PowerBiDataService pbiDataService;
                if (hasReportDefinition)
                {
                    pbiDataService = Reportdefinition.pData.pBiDataService;
                }
                else
                {
                    pbiDataService = new Selvivik.Data.PowerBiDataService(new PowerBIRestAPI(this.RunningConnection));
                }

                // The lookup blocks on Result and returns a dictionary keyed by report id, whose
                // value is cast to a DataTable.
                var workspaceReportList = pbiDataService.getAllReports(this.RunningConnection.WorkspaceOid).Result;
                workspaceReportList.TryGetValue(this.Id, out object reportEntry);
                DataTable reportTable = null;
                string workspaceId = this.RunningConnection.WorkspaceOid;

                if (reportEntry != null)
                    reportTable = (DataTable)reportEntry;
                else
                {
                    // workspaceId stays "me" for the visuals lookup below; if neither workspace
                    // has the report, reportTable remains null and is still passed on.
                    workspaceId = "me";
                    var myReportList = pbiDataService.getAllReports(workspaceId).Result;
                    myReportList.TryGetValue(this.Id, out reportEntry);

                    if (reportEntry != null)
                        reportTable = (DataTable)reportEntry;
                    else
                    {
                        reportTable = null;
                    }
                        
                }



                PBITestCaseBase ReportToRun = this;

                // Narrowing happens only for Task 3 with a non-blank page name; the name match
                // ignores case, and if no page matches, ReportToRun becomes null.
                if (this.Task == 3 && pagename != null && !pagename.IsNullOrEmptyOrWhiteSpaces())
                {
                    var visuplist = pbiDataService.getAllVisuals(reportTable, this.Id, workspaceId);
                    if (visuplist.Result.TryGetValue(pagename, out reportEntry) && reportEntry != null)
                    {
                        Func<PBITestCaseBase, bool> pageNameMatches = r => r.Name.ToUpper() == pagename.ToUpper();
                        ReportToRun = ((List<PBITestCaseBase>)reportEntry).Where(pageNameMatches).FirstOrDefault();
                    }
                }

                if (Reportdefinition.IsNotNull())
                {
                    // Drill-down mode 3 forces Task 3; any other positive mode resets Task to 0
                    // unless this is a run; mode 0 leaves it unchanged.
                    if (Selvivik.MainWindow.DrillDownMode == 3)
                    {
                        ReportToRun.Task = 3;
                    }
                    else if(!isRun && Selvivik.MainWindow.DrillDownMode > 0)
                    {
                        ReportToRun.Task = 0;
                    }

                    // A new dictionary is built before any entries are added; table visuals from
                    // the definition are copied in by visual Id only when Task is 2.
                    this.TestCaseRunVisualResult = new SerializableDictionary<string, PBITestCaseBase>(TestCaseRunVisualResult, s => s);
					foreach (var result1 in Reportdefinition.pData.RunResult.Where(x1 => (ReportToRun.Task == 2 && (x1.Value is PBIVisual) && ((PBIVisual)x1.Value).SubType == "table")))
					{
						TestCaseRunVisualResult[((PBIVisual)result1.Value).Id] = (PBITestCaseBase)result1.Value;
					}
				}

                // Filters are applied before RunAs so that the run uses them.
                Selvivik.Data.PowerBiDataService.UpdateDrillDownFilters(ReportToRun, Selvivik.MainWindow.md.master_drillparam);

                await pbiDataService.RunAs(ReportToRun, isRun, GetFilters, browser_name, takesnapshot, this.RunningConnection, CaptureBookmarks, hasReportDefinition);
				this.IsApiError = ReportToRun.IsApiError;
				if (hasReportDefinition)
                {
                    // RunResult is rebuilt as a new dictionary before renameRunResults works on
                    // it.
                    Reportdefinition.pData.RunResult = new SerializableDictionary<string, PBITestCaseBase>(Reportdefinition.pData.RunResult, s => s);
                    Selvivik.Data.PowerBiDataService.renameRunResults(pagename, this.RunningConnection.WorkspaceOid, ReportToRun, Reportdefinition);
                }

                // The service's results are cleared so that its next run starts empty.
                pbiDataService.RunResult.Clear();

                return false;
            }
            catch (Exception ex)
            {
                return true;
            }
        }
    }
}
