/*
 * Refills the grids beside the run tree when a node is selected: the report, page and visual
 * lists, the visual counts and the rule list. The selected node's model type picks the branch that
 * runs and the tab index that is set. For dataset, report and page nodes, selected visuals are
 * checked against two comma-separated exclusion lists from shared configuration, and matching
 * visuals get ValidationFailed status. The visuals are then split by that status into a
 * without-data collection and a with-data collection, each with a count label. Most lookups search
 * from the first root in RunModelCollection, and any exception is swallowed, so grids not yet
 * assigned keep their previous contents.
 */
#region NameSpaces

using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.PowerBIRTP.Views;
using Selvivik.Data;
using Selvivik.CommonControls.Model.PowerBI;  

#endregion

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    public partial class RunViewmodel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// Item is the node just selected. Root and workspace nodes use Item's own children and
        /// visual nodes use Item's own rule results; every other type finds its matching node under
        /// RunModelCollection[0] by group, report, page name and run IDs.
        /// </summary>
        internal void Change_Grid_Selection (PBITestCaseBaseRunModel Item)
        {
            try
            {
                RunModelCollection[0].Children.FindItem(p => p.Children).Select(p => { p.Model.IsExpanded = false; return p; });
                var collec = RunModelCollection[0].Children.FindItem(p => p.Children).Where(p=>p.IsSelected).Select(p => p.TestCaseId).ToList();
                // Both settings are read on every selection. A visual whose type is in
                // PowerBIExcludeVisualTypes is always marked failed; a visual whose type is in
                // PowerBIExclude_Full_VisualTypes is marked failed only when its result set is a
                // single cell value.
                string ExcludeVisual = Common.ConfigSharedData.Instance.ConfigSettings["PowerBIExcludeVisualTypes"].ToString();

                // The split is on commas only, so entries keep their spaces; the comparisons below
                // trim and lowercase both sides. For example, the setting 'Card, Slicer' gives '
                // Slicer', which still matches a visual type of 'slicer'.
                string[] Exclude_visual_arr = ExcludeVisual.Split(',');

                string ExcludeFullVisual = Common.ConfigSharedData.Instance.ConfigSettings["PowerBIExclude_Full_VisualTypes"].ToString();

                string[] Exclude_Full_Visual_arr = ExcludeFullVisual.Split(',');  


                // Tab 0 goes with the report grid, tab 1 with the page grid and tab 2 with the
                // visual grids; a visual node leaves the tab unchanged.
                switch (Item.ModelType)
                {
                    // Only reports found under Item itself are listed, so a workspace shows just
                    // its own reports.
                    case BIModelType.Test_Plan_Root:
                    case BIModelType.WorkSpace:
                        // The run's or a workspace's reports.
                        ReportRunCollection = new PBITestCaseRunModelCollection(Item.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.Report)));
                        TabSelectedIndex = 0;
                        break;
                    // These nodes list every report and Xlsx analyzer sheet under the root, not
                    // only those under Item.
                    case BIModelType.BIDataset:
                    case BIModelType.XlsxAnalyzerCasedPBIReport:
                        ReportRunCollection = new PBITestCaseRunModelCollection(RunModelCollection[0].Children.FindItem(p => p.Children).Where(p=>p.ModelType.Equals(BIModelType.Report) || p.ModelType.Equals(BIModelType.XlsxAnalyzerSheet)));
                        TabSelectedIndex = 0;
                        break;
                    case BIModelType.DataSet:
                        // Takes the first DataSet node that shares Item's GroupId; its children
                        // become the report grid. If none matches, FirstOrDefault gives null, the
                        // next line throws, and the outer catch leaves the grids unchanged.
                        var PbiDataSetItem = RunModelCollection[0].Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.DataSet) && p.Model.GroupId.Equals(Item.Model.GroupId)).FirstOrDefault();
                        ReportRunCollection = PbiDataSetItem.Children;
                        TabSelectedIndex = 0;

                        // Exceptions in the visual split are swallowed here, so the report grid
                        // and tab index already set stay in place.
                        try
                        {
                            PageRunCollection = new PBITestCaseRunModelCollection(PbiDataSetItem.Children.FindItem(p => p.Children).Where(p=>p.ModelType.Equals(BIModelType.ReportPage)));
                            // Only selected visuals are checked, and ToList takes them before
                            // their status changes. Status is set here but never cleared, so a
                            // visual marked on one selection stays in the without-data group on
                            // later selections.
                            foreach (var visual in PbiDataSetItem.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.Visual)).Where(p=>p.IsSelected).ToList())
                            {
                                var check = Array.FindAll(Exclude_visual_arr, s => s.ToLower().Trim().Equals(visual.Visual_Type.ToLower().Trim()));
                                if (check.Count( )>0)
                                    visual.final_runStatus = ArchitectedInterfaces.RunStatus.ValidationFailed;  
                                else if (visual.Data_ResultSet.Equals(PBIResultDataType.Single_CellValue))
                                {
                                    // Reached only for single-cell-value visuals whose type is not
                                    // in the first list.
                                    var check_full_visual = Array.FindAll(Exclude_Full_Visual_arr, s => s.ToLower().Trim().Equals(visual.Visual_Type.ToLower().Trim()));
                                    if(check_full_visual.Count() > 0 )
                                        visual.final_runStatus = ArchitectedInterfaces.RunStatus.ValidationFailed;
                                }

                            }
                            // Unlike the check above, this takes every visual under the dataset,
                            // selected or not, whose status is ValidationFailed. The with-data
                            // collection below takes the remaining visuals, so the two counts add
                            // up to the dataset's visual total.
                            VisualWithNoDataCollection = new PBITestCaseRunModelCollection(PbiDataSetItem.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.Visual)).Where(p => p.final_runStatus.Equals(ArchitectedInterfaces.RunStatus.ValidationFailed)).ToList());
                            if (VisualWithNoDataCollection.Count( ) > 0)
                            {
                                // For example, 3 failed visuals give the text '3 Visual(s) with
                                // out Data'.
                                VisualwithoutDataText = VisualWithNoDataCollection.Count() + " Visual(s) with out Data";
                            }
                            else
                            {
                                VisualwithoutDataText = "0 Visual(s) with out Data";
                            }
                            VisualRunCollection = new PBITestCaseRunModelCollection(PbiDataSetItem.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.Visual)).Where(p => !p.final_runStatus.Equals(ArchitectedInterfaces.RunStatus.ValidationFailed)));

                            if (VisualRunCollection.Count( ) > 0)
                            {
                                VisualwithDataText = VisualRunCollection.Count() + " Visual(s) with Data";
                            }
                            else
                            {
                                VisualwithDataText = "0 Visual(s) with Data";
                            }

                        }
                        catch (Exception)
                        {
                        }
                        

                        break;
                    case BIModelType.Report:
                        // A report or Xlsx analyzer sheet node is matched on report ID, group ID
                        // and test-case run ID, and its children fill the page grid.
                        var ReportItem = RunModelCollection[0].Children.FindItem(p => p.Children).Where(p => (p.ModelType.Equals(BIModelType.Report) || p.ModelType.Equals(BIModelType.XlsxAnalyzerSheet)) && p.Model.ReportId.Equals(Item.Model.ReportId) && p.Model.GroupId.Equals(Item.Model.GroupId) && p.TcRunId.Equals(Item.TcRunId)).FirstOrDefault();
                        PageRunCollection = ReportItem.Children;
                        TabSelectedIndex = 1;
                        // Failures in the visual split are swallowed, so the page grid and tab 1
                        // stay set.
                        try
                        {
                            // The dataset is found by GroupId alone, taking the first DataSet node
                            // in the group, so every report in that group shows the same dataset's
                            // visuals.
                            var XlsxAnalyserdataset = RunModelCollection[0].Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.DataSet) && p.Model.GroupId.Equals(Item.Model.GroupId)).FirstOrDefault();
                            // This uses the same exclusion rules as the dataset branch.
                            foreach (var visual in XlsxAnalyserdataset.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.Visual)).Where(p => p.IsSelected).ToList())
                            {
                                var check = Array.FindAll(Exclude_visual_arr, s => s.ToLower().Trim().Equals(visual.Visual_Type.ToLower().Trim()));
                                if (check.Count() > 0)
                                    visual.final_runStatus = ArchitectedInterfaces.RunStatus.ValidationFailed;
                                else if (visual.Data_ResultSet.Equals(PBIResultDataType.Single_CellValue))
                                {
                                    var check_full_visual = Array.FindAll(Exclude_Full_Visual_arr, s => s.ToLower().Trim().Equals(visual.Visual_Type.ToLower().Trim()));
                                    if (check_full_visual.Count() > 0)
                                        visual.final_runStatus = ArchitectedInterfaces.RunStatus.ValidationFailed;
                                }

                            }
                            VisualWithNoDataCollection = new PBITestCaseRunModelCollection(XlsxAnalyserdataset.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.Visual)).Where(p => p.final_runStatus.Equals(ArchitectedInterfaces.RunStatus.ValidationFailed)).ToList());

                            if (VisualWithNoDataCollection.Count() > 0)
                            {
                                VisualwithoutDataText = VisualWithNoDataCollection.Count() + " Visual(s) with out Data";
                            }
                            else
                            {
                                VisualwithoutDataText = "0 Visual(s) with out Data";
                            }
                            VisualRunCollection = new PBITestCaseRunModelCollection(XlsxAnalyserdataset.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.Visual)).Where(p => !p.final_runStatus.Equals(ArchitectedInterfaces.RunStatus.ValidationFailed)));

                            if (VisualRunCollection.Count() > 0)
                            {
                                VisualwithDataText = VisualRunCollection.Count() + " Visual(s) with Data";
                            }
                            else
                            {
                                VisualwithDataText = "0 Visual(s) with Data";
                            }

                        }
                        catch 
                        {
                        }

                        break;
                    case BIModelType.ReportPage:
                        // A page is matched on its name plus report, group and run IDs. If none
                        // matches, VisualItem is null; the tab still switches to 2, but the loop
                        // below throws to the outer catch before any grid changes.
                        var VisualItem = RunModelCollection[0].Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.ReportPage) && p.Model.Name.Equals(Item.Model.Name) && p.Model.ReportId.Equals(Item.Model.ReportId) && p.Model.GroupId.Equals(Item.Model.GroupId) && p.TcRunId.Equals(Item.TcRunId)).FirstOrDefault();
                        TabSelectedIndex = 2;
                        // Only the page's direct children are checked here, not items reached
                        // through FindItem.
                        foreach (var visual in VisualItem.Children.Where(p => p.ModelType.Equals(BIModelType.Visual)).Where(p => p.IsSelected).ToList())
                        {
                            var check = Array.FindAll(Exclude_visual_arr, s => s.ToLower().Trim().Equals(visual.Visual_Type.ToLower().Trim()));
                            if (check.Count() > 0)
                                visual.final_runStatus = ArchitectedInterfaces.RunStatus.ValidationFailed;
                            else if (visual.Data_ResultSet.Equals(PBIResultDataType.Single_CellValue))
                            {
                                var check_full_visual = Array.FindAll(Exclude_Full_Visual_arr, s => s.ToLower().Trim().Equals(visual.Visual_Type.ToLower().Trim()));
                                if (check_full_visual.Count() > 0)
                                    visual.final_runStatus = ArchitectedInterfaces.RunStatus.ValidationFailed;
                            }

                        }
                        // This takes any direct child with ValidationFailed status, with no Visual
                        // type filter, and the with-data collection takes all other children.
                        VisualWithNoDataCollection = new PBITestCaseRunModelCollection(VisualItem.Children.Where(p => p.final_runStatus.Equals(ArchitectedInterfaces.RunStatus.ValidationFailed)).ToList());

                        if (VisualWithNoDataCollection.Count() > 0)
                        {
                            VisualwithoutDataText = VisualWithNoDataCollection.Count() + " Visual(s) with out Data";
                        }
                        else
                        {
                            VisualwithoutDataText = "0 Visual(s) with out Data";
                        }
                        VisualRunCollection = new PBITestCaseRunModelCollection(VisualItem.Children.Where(p => !p.final_runStatus.Equals(ArchitectedInterfaces.RunStatus.ValidationFailed)));
                        if (VisualRunCollection.Count() > 0)
                        {
                            // For example, 5 children not marked failed give the text '5 Visual(s)
                            // with Data'.
                            VisualwithDataText = VisualRunCollection.Count() + " Visual(s) with Data";
                        }
                        else
                        {
                            VisualwithDataText = "0 Visual(s) with Data";
                        }
                        break;
                    case BIModelType.Visual:
                        // A visual node swaps in only its rule results; the tab and the other
                        // grids stay as they are.
                        Visual_Rule_Run_Collection = Item.Rule_Run_Collection;
                        break;
                    // Other model types leave every grid and the tab unchanged.
                    default:
                        break;
                }


              
            }
            catch (Exception)
            {
               
            }
        }
    }
}
