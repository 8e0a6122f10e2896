/*
 * Represents a Power BI workspace node in a test plan tree. It is built from a BIModel project and
 * fills its Children with PBIReport nodes, and beneath those PBIPage and PBIVisual nodes, through
 * AddReports. AddReports uses the BIModel tree it is given, or the PowerBIServiceContext report
 * list when that tree holds no reports or dashboards. Test options are copied from Parent onto
 * each non-dashboard report. Benchmark awaits each child report's benchmark in turn, then
 * TaskStatus_Finalize rolls the children's final_status up into this node's.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Controls.EdgeBrowser.Views;
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using BIModel = Selvivik.Entities.BIModel;
using Selvivik.Data;
using System.Windows.Controls;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using System.Web;
using Microsoft.Win32;
using Telerik.Windows.Controls;
using Rule = Selvivik.Entities.Rule;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public class PBIWorkspace : PBITestCaseBase
    {
        /// <summary>
        /// Cached results of the three count properties; 0 means not yet computed, so a workspace
        /// that really has none is rescanned on every read.
        /// </summary>
        private int _ReportCount = 0;
        private int _PageCount = 0;
        private int _VisualCount = 0;
        /// <summary>
        /// Backing fields for the notifying flags below; unlike the counts, they have no computed
        /// fallback and change only through their setters.
        /// </summary>
        private bool _ReportFilters = false;
        private bool _ReportPdf = false;
        private bool _ReportPermissions = false;
        private bool _PageFilters = false;
        private bool _VisualList = false;
        /// <summary>
        /// The three counts are excluded from JSON, so after deserialization each is recomputed
        /// from Children on its first read.
        /// </summary>
        [JsonIgnore]
        public int ReportCount
        {
            get
            {
                // Once non-zero the value stays cached, so reports added later are not counted
                // until the setter resets it, for example ReportCount = 0 forces the next read to
                // rescan.
                if (_ReportCount == 0)
                {
                    _ReportCount = 0;
                    try
                    {
                        // Counts Report nodes among those FindItem gathers from Children by
                        // following each node's Children; any exception leaves the count at 0.
                        _ReportCount = Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.Report))
                            .Count();
                    }
                    catch
                    {
                        //ignore
                    }
                }
                return _ReportCount;
            }
            set
            {
                _ReportCount = value;

                // Only the setter raises change notification; a recount in the getter does not.
                OnPropertyChanged(() => ReportCount);
            }
        }
        [JsonIgnore]
        public int PageCount
        {
            get
            {
                if (_PageCount == 0)
                {
                    _PageCount = 0;
                    try
                    {
                        // Same lazy scheme as ReportCount, counting ReportPage nodes only, so
                        // nodes typed Page are not included.
                        _PageCount = Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.ReportPage))
                            .Count();
                    }
                    catch
                    {
                        //ignore
                    }
                }
                return _PageCount;
            }
            set
            {
                _PageCount = value;

                OnPropertyChanged(() => PageCount);
            }
        }
        [JsonIgnore]
        public int VisualCount
        {
            get
            {
                if (_VisualCount == 0)
                {
                    _VisualCount = 0;
                    try
                    {
                        // Same scheme for Visual nodes: with three reports of four visuals each,
                        // the first read returns 12 and caches it.
                        _VisualCount = Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.Visual))
                            .Count();
                    }
                    catch
                    {
                        //ignore
                    }
                }
                return _VisualCount;
            }
            set
            {
                _VisualCount = value;

                OnPropertyChanged(() => VisualCount);
            }
        }
        public bool ReportFilters
        {
            get
            {
                return _ReportFilters;
            }
            set
            {
                _ReportFilters = value;
                OnPropertyChanged(() => ReportFilters);
            }
        }
        public bool ReportPDF
        {
            get
            {
                return _ReportPdf;
            }
            set
            {
                _ReportPdf = value;
                OnPropertyChanged(() => ReportPDF);
            }
        }
        public bool ReportPermissions
        {
            get
            {
                return _ReportPermissions;
            }
            set
            {
                _ReportPermissions = value;
                OnPropertyChanged(() => ReportPermissions);
            }
        }
        public bool PageFilters
        {
            get
            {
                return _PageFilters;
            }
            set
            {
                _PageFilters = value;
                OnPropertyChanged(() => PageFilters);
            }
        }
        public bool VisualList
        {
            get
            {
                return _VisualList;
            }
            set
            {
                _VisualList = value;
                OnPropertyChanged(() => VisualList);
            }
        }

        /// <summary>
        /// Takes the workspace identity from the project fields and marks the node as a Group; a
        /// failure, such as a null bIModel, is logged and leaves those properties at their
        /// defaults.
        /// </summary>
        public PBIWorkspace(BIModel bIModel)
        {
            try
            {
                GroupId = bIModel.Project_Id;
                Name = bIModel.Project_Name;
                ModelType = BIModelType.Group;
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }
        }
        public PBIWorkspace()
        {


        }


        /// <summary>
        /// Copies the PDF, filter, visual data and page/visual list comparison options from the
        /// source onto the target; every other option on the target keeps its value.
        /// </summary>
        private void CopySettings(PBITestCaseBase workspacenode, PBITestCaseBase pBITestCaseBase)
        {
            workspacenode.Get_Report_PDF = pBITestCaseBase.Get_Report_PDF;
            workspacenode.Get_Report_Filters = pBITestCaseBase.Get_Report_Filters;
            workspacenode.Compare_Report_Filters = pBITestCaseBase.Compare_Report_Filters;

            workspacenode.Get_Page_Filters = pBITestCaseBase.Get_Page_Filters;
            workspacenode.Compare_Page_Filters = pBITestCaseBase.Compare_Page_Filters;

            workspacenode.Get_Visual_Filters = pBITestCaseBase.Get_Visual_Filters;
            workspacenode.Compare_Visual_Filters = pBITestCaseBase.Compare_Visual_Filters;

            workspacenode.Get_Visual_Data = pBITestCaseBase.Get_Visual_Data;

            workspacenode.Comp_Page_List = pBITestCaseBase.Comp_Page_List;
            workspacenode.Comp_Visual_List = pBITestCaseBase.Comp_Visual_List;
        }
        /// <summary>
        /// Builds report, page and visual nodes from the reports and dashboards under bIModel and
        /// adds them to Children. The RLS user goes onto each report when its UserName is
        /// non-empty. Each report is handled in its own try block, so one failure skips only that
        /// report.
        /// </summary>
        public void AddReports(BIModel bIModel, bool isSearch, UserandRoles RLSUSer)
        {
            try
            {
                BusyModel.SetBusyIndicator(true, "Add Reports...");
                // With no reports or dashboards in the given tree, the list is fetched from the
                // service instead; that path adds bare report nodes with no pages, visuals or RLS
                // user.
                if (bIModel.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.Report) || p.ModelType.Equals(BIModelType.Dashboard)).Count() == 0)
                {
                    BusyModel.SetBusyIndicator(true, "Retrieving Reports for Selected Workspace...");
                    Get_Workspace_Children(bIModel);
                }
                else
                {
                    foreach (var report in bIModel.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.Report) || p.ModelType.Equals(BIModelType.Dashboard)))
                    {
                        try
                        {

                            PBIReport Report;
                            // A report whose ReportId is already among Children is still added
                            // again, as a second node with a distinguishing name suffix.
                            if (Children.Where(p => (p.ModelType.Equals(BIModelType.Report) || p.ModelType.Equals(BIModelType.Dashboard)) && p.ReportId.Equals(report.Report_Id)).Count() > 0)
                            {
                                Report = new PBIReport(report) { TestPlan = TestPlan, BIModel = BIModel, Parent = this, Is_Search_Benchmark = isSearch, Data_ResultSet = Data_ResultSet};
                                var rnd = new Random();
                                // Next(0, 9999) gives 0 to 9998 and D4 pads it, so a repeated
                                // report Sales becomes, for example, Sales_0042; two repeats can
                                // draw the same suffix.
                                var dupReportId = rnd.Next(0, 9999).ToString("D4");
                                Report.Name = Report.Name + "_" + dupReportId;
                                // Dashboards do not take the copied test options; reports copy
                                // them from this workspace's Parent.
                                if (report.ModelType != BIModelType.Dashboard)
                                {
                                    CopySettings(Report, Parent);
                                }

                            }
                            else
                            {
                                Report = new PBIReport(report) { TestPlan = TestPlan, BIModel = BIModel, Parent = this, Is_Search_Benchmark = isSearch, Data_ResultSet = Data_ResultSet};
                                if (report.ModelType != BIModelType.Dashboard)
                                {
                                    CopySettings(Report, Parent);
                                }
                            }
                            // The connection tree names a report's pages Page; they are the report pages of the plan.
                            foreach (var Page in report.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.ReportPage) || p.ModelType.Equals(BIModelType.Page)))
                            {
                                PBIPage pbPage;
                                // A page already held by the report with the same PageId is reused
                                // and only its Data_ResultSet is refreshed; otherwise a new
                                // ReportPage node is built.
                                if (Report.Children.Where(p => p.ModelType.Equals(BIModelType.ReportPage) && p.PageId.Equals(Page.Page_Id)).Count() > 0)
                                {
                                    pbPage = (PBIPage)Report.Children.Where(p => p.ModelType.Equals(BIModelType.ReportPage) && p.PageId.Equals(Page.Page_Id)).FirstOrDefault();
                                    pbPage.Data_ResultSet = Report.Data_ResultSet;
                                }
                                else
                                {
                                    // New pages take only Get_Page_Filters from Parent and carry
                                    // the group and report ids of the source report.
                                    pbPage = new PBIPage(Page) { ModelType = BIModelType.ReportPage, TestPlan = TestPlan, Parent = Report, GroupId = report.Group_Id, ReportId = report.Report_Id, BIModel = BIModel, Get_Page_Filters = Parent.Get_Page_Filters, Data_ResultSet = Report.Data_ResultSet};
                                    // The search flag is set on the page only when the report does
                                    // not already have it, and on a visual only when neither
                                    // ancestor has it.
                                    if (!Report.Is_Search_Benchmark)
                                    {
                                        pbPage.Is_Search_Benchmark = isSearch;
                                    }
                                }
                                foreach (var Visual in Page.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.Visual)))
                                {
                                    PBIVisual pbVisual;
                                    if (pbPage.Children.Where(p => p.ModelType.Equals(BIModelType.Visual) && p.VisualId.Equals(Visual.Visual_Id)).Count() > 0)
                                    {
                                        pbVisual = (PBIVisual)pbPage.Children.Where(p => p.ModelType.Equals(BIModelType.Visual) && p.VisualId.Equals(Visual.Visual_Id)).FirstOrDefault();
                                        pbVisual.Data_ResultSet = pbPage.Data_ResultSet;
                                    }
                                    else
                                    {
                                        pbVisual = new PBIVisual(Visual) { BIModel = BIModel, GroupId = Visual.Group_Id, ReportId = Visual.Report_Id, PageId = Visual.Page_Id, Parent = pbPage, TestPlan = TestPlan, Data_ResultSet = pbPage.Data_ResultSet};
                                        if (!(Report.Is_Search_Benchmark || pbPage.Is_Search_Benchmark))
                                        {
                                            pbVisual.Is_Search_Benchmark = isSearch;
                                        }
                                        // Collection additions go through
                                        // ApplicationDispatcher.Instance.Dispatch, while property
                                        // assignments on the nodes happen directly on the calling
                                        // thread.
                                        ApplicationDispatcher.Instance.Dispatch(() => { pbPage.Children.Add(pbVisual); });
                                    }
                                }
                                // The page is added only when no child of the report has the same
                                // PageId, whatever its type, so a reused page is not added twice.
                                if (Report.Children.Where(p => p.PageId.Equals(pbPage.PageId)).Count() == 0)
                                {
                                    ApplicationDispatcher.Instance.Dispatch(() => { Report.Children.Add(pbPage); });
                                }
                            }

                            // A null RLSUSer throws here, and the catch below then logs it and
                            // drops this report before it is added.
                            if (!string.IsNullOrEmpty(RLSUSer.UserName))
                            {
                                Report.UsersRoleList = RLSUSer;
                            }
                          
                            // The report is added after its pages and visuals are attached, and
                            // only when nothing above threw.
                            ApplicationDispatcher.Instance.Dispatch(() => { Children.Add(Report); });

                        }
                        catch (Exception exception)
                        {
                            Logger4Net.WriteException(exception);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Fetches the workspace's reports by GroupId and adds one bare report node each, without
        /// the dispatcher. Dashboards always get Get_Report_PDF; other reports take it and
        /// Get_Report_Filters from Parent. Any exception, including one from the fetch, is
        /// swallowed and leaves Children as it was.
        /// </summary>
        private void Get_Workspace_Children(BIModel bIModel)
        {
            try
            {
                var Reports = new List<BIModel>();
                var Reportstask = Task.Run(() =>
                {
                    return PowerBIServiceContext.Instance.GetReportList(bIModel, GroupId);
                });
                // Wait blocks the caller until the fetch finishes; a fault in GetReportList
                // surfaces as an AggregateException, which the empty catch absorbs.
                Reportstask.Wait();
                Reports = Reportstask.Result;

                BusyModel.SetBusyIndicator(true, "Adding Reports to Testplan...");
                foreach (var report in Reports)
                {
                    var Report = new PBIReport(report) { TestPlan = TestPlan, BIModel = BIModel, Parent = this, Get_Report_PDF = report.ModelType == BIModelType.Dashboard || Parent.Get_Report_PDF, Get_Report_Filters = Parent.Get_Report_Filters };
                    Children.Add(Report);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Runs each child report's benchmark one after another, awaiting each before the next. The
        /// browser control and page names are not passed on. A failing report is logged and the
        /// rest still run. The workspace status is always rolled up in the finally block, even
        /// after an error.
        /// </summary>
        public override async Task Benchmark(bool IsDragged, bool IsSearch, bool IsPBIStress, EdgeBrowserControl browserControl = null, string pageNames = null)
        {
            BusyModel.SetBusyIndicator(true, "Benchmark Started...");
            try
            {
                // The foreach casts each child to PBIReport, so a child of another type throws
                // here, which the outer catch logs, ending the loop for the remaining reports.
                foreach (PBIReport report in Children)
                {
                    try
                    {
                        // The workspace takes each report's BusyModel in turn, so after the loop
                        // it holds the last report's.
                        BusyModel = report.BusyModel;
                        await report.Benchmark(IsDragged, IsSearch, IsPBIStress);
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                TaskStatus_Finalize();
            }
        }
        /// <summary>
        /// Derives this node's final_status from its children's statuses, with Error taking
        /// precedence over Failed, and Failed over Warning.
        /// </summary>
        public void TaskStatus_Finalize()
        {
            RunStatus final_status1 = RunStatus.Passed;

            var passedcount = Children.Where(t => t.final_status == RunStatus.Passed || t.final_status == RunStatus.NA).Count();
            if (Children.Count() == passedcount)
            {
                this.final_status = RunStatus.NA;
            }
            else
            {
                var success = Children.Where(t => t.final_status == RunStatus.Success).Count();
                var error = Children.Where(t => t.final_status == RunStatus.Error).Count();
                var failed = Children.Where(t => t.final_status == RunStatus.Failed).Count();
                var warning = Children.Where(t => t.final_status == RunStatus.Warning).Count();

                // Example: children Passed, Failed and Warning give 1 passed of 3, then error 0
                // and failed 1, so the result is Failed; Success with Passed gives no match below
                // and stays Passed.
                if (error > 0)
                {
                    final_status1 = RunStatus.Error;
                }
                else if (failed > 0 && error == 0)
                {
                    final_status1 = RunStatus.Failed;
                }
                else if (failed == 0 && error == 0 && warning > 0)
                {
                    final_status1 = RunStatus.Warning;
                }
            }

            // final_status1 starts as Passed, so that is what is stored whenever no branch changes
            // it, including when Children is empty.
            this.final_status = final_status1;
        }

        /// <summary>
        /// Workspace-level filter and table retrieval does nothing; these overrides return a
        /// completed task without touching the children.
        /// </summary>
        public override async Task GetFilters()
        {
        }

        public override async Task GetAllFilters()
        {
        }

        public override async Task GetTablesandColumns()
        {
        }

        public override async Task GetFilters_New()
        {
        }
    }
}
