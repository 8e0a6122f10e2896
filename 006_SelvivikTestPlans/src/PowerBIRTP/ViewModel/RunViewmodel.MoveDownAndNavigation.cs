/*
 * Moves a report's mapping one step down among reports of the same model type, and handles opening
 * items from the run tree and breadcrumbs. MovedownClickAction swaps mapping data between the
 * clicked report and the next Power BI or web-source report in ReportsCollection, comparing
 * Test_CaseId values parsed as integers. OpenCommand and ShowBrowserCommand are built on first
 * read and cached in backing fields. Bread_Crumb_Click resolves an id to a node under
 * RunModelCollection and routes it through OpenCommand, so grid selection goes through OpenAction.
 * Exceptions in these handlers are logged, not rethrown.
 */
using System;
using System.Linq;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.Common.Logging;
using Selvivik.Common.Command;
using Selvivik.Common.Helper;
using Selvivik.CommonControls.Model.PowerBI;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    public partial class RunViewmodel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// Only mapping data moves; the reports keep their place in the collection and their ids.
        /// Worked case for the swap path: Power BI ids 3, 5, 7 with mappings A, B, C; clicking 3
        /// leaves 3:B, 5:A, 7:C. Model types other than the two handled fall through with no
        /// change.
        /// </summary>
        private void MovedownClickAction(object Value)
        {
            try
            {
                // If Value is not a PBIReport, the cast yields null and the ModelType read throws,
                // which the outer catch logs.
                var orginal_Report = Value as PBIReport;
                if (orginal_Report.ModelType.Equals(BIModelType.BIRPT_POWERBI))
                {
                    // With no report of the same type above the clicked one there is nothing to
                    // swap with, so every mapping stays as it is. Every Test_CaseId is parsed
                    // here, so a non-numeric id throws and ends in the log.
                    if (ReportsCollection.Where(p => int.Parse(p.Test_CaseId) > int.Parse(orginal_Report.Test_CaseId) && p.ModelType.Equals(BIModelType.BIRPT_POWERBI)).Count() == 0)
                        return;
                    PBIReport SwipeReport = new PBIReport();
                    PBIReport ToReport;
                    PBIReport ChangedReport_SegundaVuelta;
                    PBIReport SwipeReport_Right = new PBIReport();
                    // This check looks at every report in the collection, not only Power BI ones.
                    // An empty mapping anywhere selects the swap that also moves the edit icon.
                    if (ReportsCollection.Where(p => string.IsNullOrEmpty((p as PBIReport).Mapping_Name)).Count() > 0)
                    {
                        // FirstOrDefault takes the first match in collection order, which is the
                        // next higher id only when ReportsCollection is ordered by id.
                        ToReport = ReportsCollection.Where(p => int.Parse(p.Test_CaseId) > int.Parse(orginal_Report.Test_CaseId) && p.ModelType.Equals(BIModelType.BIRPT_POWERBI)).FirstOrDefault() as PBIReport;
                        // SwipeReport_Right is a scratch holder, so these three CopyMapping calls
                        // exchange the two mappings without losing ToReport's.
                        SwipeReport_Right.CopyMapping(ToReport);
                        ToReport.CopyMapping(orginal_Report);
                        orginal_Report.CopyMapping(SwipeReport_Right);
                        // The edit icon moves with the swap: it is hidden on the clicked report
                        // and shown on the report that now holds its old mapping.
                        orginal_Report.IconVisibility_Edit = System.Windows.Visibility.Collapsed;
                        ToReport.IconVisibility_Edit = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        // Swap: the clicked report receives the mapping of the next report of its
                        // type, and the single pass below hands the clicked report's old mapping
                        // to that next report.
                        ToReport = orginal_Report;
                        // Same lookup as the guard above, so a match exists; its mapping is the
                        // one the clicked report takes.
                        ChangedReport_SegundaVuelta = ReportsCollection.Where(p => int.Parse(p.Test_CaseId) > int.Parse(orginal_Report.Test_CaseId) && p.ModelType.Equals(BIModelType.BIRPT_POWERBI)).FirstOrDefault() as PBIReport;
                        // SwipeReport keeps the clicked report's old mapping and id before it is
                        // overwritten. The id acts as the cursor for the pass.
                        SwipeReport.CopyMapping(ToReport);
                        SwipeReport.Test_CaseId = ToReport.Test_CaseId;
                        ToReport.CopyMapping(ChangedReport_SegundaVuelta);
                        // Runs once, moving the carried mapping to the next report.
                        for (int i = 0; i < 1; i++)
                        {
                            // Looks up the report whose id equals ToReport's id, which on this
                            // single pass is the clicked report itself.
                            ChangedReport_SegundaVuelta = ReportsCollection.
                                Where(p => int.Parse(p.Test_CaseId).Equals(int.Parse(ToReport.Test_CaseId)) &&
                                p.ModelType.Equals(BIModelType.BIRPT_POWERBI)).OrderBy(p => int.Parse(p.Test_CaseId)).FirstOrDefault() as PBIReport;
                            try
                            {
                                // The next higher report receives the carried mapping, and its
                                // old mapping is kept in SwipeReport.
                                ToReport = ReportsCollection.Where(p => int.Parse(p.Test_CaseId) > int.Parse(SwipeReport.Test_CaseId) && p.ModelType.Equals(BIModelType.BIRPT_POWERBI)).FirstOrDefault() as PBIReport;
                                SwipeReport_Right = new PBIReport();
                                SwipeReport_Right.CopyMapping(ToReport);
                                SwipeReport_Right.Test_CaseId = ToReport.Test_CaseId;
                                ToReport.CopyMapping(SwipeReport);
                                // SwipeReport now holds the next report's old mapping and id,
                                // leaving the cursor on the report just updated.
                                SwipeReport.CopyMapping(SwipeReport_Right);
                                SwipeReport.Test_CaseId = SwipeReport_Right.Test_CaseId;
                            }
                            catch (Exception)
                            {
                                // An exception in the pass, such as ToReport being null at the id
                                // read, ends it without logging; copies made before it stay
                                // applied.
                                continue;
                            }
                        }
                    }
                }
                else if (orginal_Report.ModelType.Equals(BIModelType.BIRPT_WEBSRC))
                {
                    if (ReportsCollection.Where(p => int.Parse(p.Test_CaseId) > int.Parse(orginal_Report.Test_CaseId) && p.ModelType.Equals(BIModelType.BIRPT_WEBSRC)).Count() == 0)
                        return;
                    PBIReport SwipeReport = new PBIReport();
                    PBIReport ToReport;
                    PBIReport ChangedReport_SegundaVuelta;
                    PBIReport SwipeReport_Right = new PBIReport();
                    // Unlike the Power BI branch, the empty-mapping check here looks only at
                    // web-source reports. This path swaps mappings without changing edit icons.
                    if (ReportsCollection.Where(p => p.ModelType.Equals(BIModelType.BIRPT_WEBSRC) && ((p as PBIReport).Mapping_Name == null || (p as PBIReport).Mapping_Name == string.Empty)).Count() > 0)
                    {
                        ToReport = ReportsCollection.Where(p => int.Parse(p.Test_CaseId) > int.Parse(orginal_Report.Test_CaseId) && p.ModelType.Equals(BIModelType.BIRPT_WEBSRC)).FirstOrDefault() as PBIReport;
                        SwipeReport_Right.CopyMapping(ToReport);
                        ToReport.CopyMapping(orginal_Report);
                        orginal_Report.CopyMapping(SwipeReport_Right);
                    }
                    else
                    {
                        // Swap with the next report, as described above for Power BI.
                        ToReport = orginal_Report;
                        ChangedReport_SegundaVuelta = ReportsCollection.Where(p => int.Parse(p.Test_CaseId) > int.Parse(orginal_Report.Test_CaseId) && p.ModelType.Equals(BIModelType.BIRPT_WEBSRC)).FirstOrDefault() as PBIReport;
                        SwipeReport.CopyMapping(ToReport);
                        SwipeReport.Test_CaseId = ToReport.Test_CaseId;
                        ToReport.CopyMapping(ChangedReport_SegundaVuelta);
                        for (int i = 0; i < 1; i++)
                        {
                            ChangedReport_SegundaVuelta = ReportsCollection.
                                Where(p => int.Parse(p.Test_CaseId).Equals(int.Parse(ToReport.Test_CaseId)) &&
                                p.ModelType.Equals(BIModelType.BIRPT_WEBSRC)).OrderBy(p => int.Parse(p.Test_CaseId)).FirstOrDefault() as PBIReport;
                            try
                            {
                                ToReport = ReportsCollection.Where(p => int.Parse(p.Test_CaseId) > int.Parse(SwipeReport.Test_CaseId) && p.ModelType.Equals(BIModelType.BIRPT_WEBSRC)).FirstOrDefault() as PBIReport;
                                SwipeReport_Right = new PBIReport();
                                SwipeReport_Right.CopyMapping(ToReport);
                                SwipeReport_Right.Test_CaseId = ToReport.Test_CaseId;
                                ToReport.CopyMapping(SwipeReport);
                                SwipeReport.CopyMapping(SwipeReport_Right);
                                SwipeReport.Test_CaseId = SwipeReport_Right.Test_CaseId;
                            }
                            catch (Exception)
                            {
                                continue;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including id parse errors, is logged and swallowed; mapping copies
                // finished before it stay applied.
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Created on first read and cached in _openCommand, so bindings and Bread_Crumb_Click
        /// share one command instance.
        /// </summary>
        public DelegateCommand<object> OpenCommand
        {
            get
            {
                if (_openCommand == null)
                {
                    _openCommand = new DelegateCommand<object>(OpenAction);
                }
                return _openCommand;
            }
        }
        void OpenAction(object obj)
        {
            try
            {
                // Arguments of other types are ignored, with no change to the selection.
                if (obj != null && obj is PBITestCaseBaseRunModel)
                {
                    PBI_selected = obj as PBITestCaseBaseRunModel;
                    // The grid is updated only after PBI_selected is set, using the same node.
                    Change_Grid_Selection(PBI_selected);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        public string Header_Name
        {
            get { return _Header_Name; }
            // Raises the change notice on every set, even when the value is unchanged.
            set
            {
                _Header_Name = value;
                OnPropertyChanged(() => Header_Name);
            }
        }
        public PBITestCaseRunModelCollection Report_Tree_Collection
        {
            get { return _Report_Tree_Collection; }
            set
            {
                // Like Header_Name, this notifies on every assignment, so replacing the collection
                // refreshes bindings.
                _Report_Tree_Collection = value;
                OnPropertyChanged(() => Report_Tree_Collection);
            }
        }
        internal void Bread_Crumb_Click(string testcaseId)
        {
            try
            {
                // The id "0" selects the first entry of RunModelCollection instead of searching
                // its children; an empty collection throws there, and that is logged.
                if (testcaseId == "0")
                {
                    // PBI_selected is set here and again inside OpenAction with the same node.
                    PBI_selected = RunModelCollection[0];
                    OpenCommand.Execute(RunModelCollection[0]);
                }
                else
                {

                    // If no node has this id, PBI_selected becomes null and the ModelType read
                    // below throws; that is logged and the selection stays null.
                    PBI_selected = RunModelCollection[0].Children.FindItem(p => p.Children).Where(p => p.Test_CaseId == testcaseId).FirstOrDefault();
                    // Only report nodes are opened. Other nodes change PBI_selected without the
                    // grid selection step.
                    if (PBI_selected.ModelType.Equals(BIModelType.BIRPT_POWERBI_REPORT) || PBI_selected.ModelType.Equals(BIModelType.BIRPT_WEBSRC_REPORT))
                        OpenCommand.Execute(PBI_selected);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Same lazy pattern as OpenCommand, cached in _showBrowserCommand.
        /// </summary>
        public DelegateCommand<object> ShowBrowserCommand
        {
            get
            {
                if (_showBrowserCommand == null)
                {
                    _showBrowserCommand = new DelegateCommand<object>(ShowBrowserAction);
                }
                return _showBrowserCommand;
            }
        }
    }
}
