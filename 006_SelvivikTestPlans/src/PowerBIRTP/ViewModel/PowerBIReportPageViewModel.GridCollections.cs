/*
 * Builds the grid and tab state for whichever test-case node is selected in the Power BI tree,
 * which is walked from the first workspace entry. Setting PBI_selected stores the node, raises a
 * change notice, then resets indices, counts filters, sets PDF tab visibility and picks the header
 * text. Change_Grid_Selection reads the same selection to show one of four grids and fill the
 * report, page and visual collections with their count texts. Failures in both paths are caught
 * and ignored, so any state set before the fault stays.
 */
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Entities;
using Selvivik.Lib;
using System;
using System.Windows;
using Selvivik.CommonControls.Model;
using System.Linq;
using Selvivik.CommonControls;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common.Helper;
using Selvivik.CommonControls.Converter;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.Data;
using System.Text;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    public partial class PowerBIReportPageViewModel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// Status texts for the two visual lists, always written as "N Visual(s) with out Data" and
        /// "N Visual(s) with Data", with 0 when a list is empty.
        /// </summary>
        public string VisualwithoutDataText { get; set; }
        public string VisualwithDataText { get; set; }
        public PBITestCaseBaseCollection ReportCollection { get; set; }
        public PBITestCaseBaseCollection PageCollection { get; set; }
        /// <summary>
        /// Holds visuals whose final_status is SinglePassed; VisualCollection holds every other
        /// visual from the same source, so the two lists never share an item.
        /// </summary>
        public PBITestCaseBaseCollection VisualWithNoDataCollection { get; set; }
        public PBITestCaseBaseCollection VisualCollection { get; set; }
        /// <summary>
        /// Raises a change notice so the bound tab control follows changes made in code.
        /// </summary>
        private int _TabSelectedIndex = 0; public int TabSelectedIndex
        { get { return _TabSelectedIndex; } set { _TabSelectedIndex = value; OnPropertyChanged(() => TabSelectedIndex); } }
        public PBISettings Settings { get; set; }
        /// <summary>
        /// The filter count kept as text, reset to "0" on each selection change.
        /// </summary>
        public string filterscount { get; set; }

        public PBITestCaseBase PBI_selected
        {
            // Lazily picks the first WorkSpace-type node among the items FindItem returns from the
            // Children of WorkspaceCollection[0], so the page has a selection before the user
            // clicks anything.
            get { if (_PBI_selected == null) { _PBI_selected = WorkspaceCollection[0].Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.WorkSpace)).FirstOrDefault(); } return _PBI_selected; }
            // The value is stored before the method call because PDf_Tab_Visibility_Method reads
            // PBI_selected.
            set { _PBI_selected = value; OnPropertyChanged(() => PBI_selected); PDf_Tab_Visibility_Method(); }
        }
        public Visibility DeleteButtonVisibility { get; set; }
        public int ReportSelectedIndex { get; set; }
        public int ReportPageSelectedIndex { get; set; }

        void PDf_Tab_Visibility_Method()
        {
            try
            {
                // Sends both pickers back to their first entry each time the selection changes.
                ReportSelectedIndex = 0; ReportPageSelectedIndex = 0;
                filterscount = "0";
                if (PBI_selected.FiltersData != null && PBI_selected.FiltersData.Length > 0)
                {
                    // FiltersData holds UTF-8 JSON bytes, deserialised into PowerBIFilter items
                    // with PowerBIFilterValueConverter; only the item count is kept.
                    var JsonData = System.Text.Encoding.UTF8.GetString(PBI_selected.FiltersData);
                    ObservableCollection<PowerBIFilter> FilterData = new ObservableCollection<PowerBIFilter>();
                    FilterData = JsonConvert.DeserializeObject<ObservableCollection<PowerBIFilter>>(JsonData, new PowerBIFilterValueConverter());
                    filterscount = FilterData.Count.ToString();
                }

                // Starts from the Get_Report_PDF setting; the checks below may then override it by
                // node type.
                Pdf_Tab_Visibility = Visibility.Collapsed;
                if (Settings.Get_Report_PDF)
                {
                    Pdf_Tab_Visibility = Visibility.Visible;
                }

                // A Report that has not been executed keeps the setting value; for example, with
                // Get_Report_PDF true it stays Visible. An executed Report needs benchmark bytes
                // to show the tab.
                if (PBI_selected.ModelType.Equals(BIModelType.Report) && !PBI_selected.final_status.Equals(ArchitectedInterfaces.RunStatus.NotExecuted))
                {
                    if (PBI_selected.BenchmarkData != null && PBI_selected.BenchmarkData.Length > 0)
                    {
                        Pdf_Tab_Visibility = Visibility.Visible;
                    }
                    else
                    {
                        Pdf_Tab_Visibility = Visibility.Collapsed;
                    }
                }
                else if (PBI_selected.ModelType.Equals(BIModelType.ReportPage))
                {
                    // A ReportPage depends only on benchmark bytes, whatever its run status.
                    if (PBI_selected.BenchmarkData != null && PBI_selected.BenchmarkData.Length > 0)
                    {

                        Pdf_Tab_Visibility = Visibility.Visible;
                    }
                    else
                    {
                        Pdf_Tab_Visibility = Visibility.Collapsed;
                    }
                }
                else if (!PBI_selected.ModelType.Equals(BIModelType.Report)) { Pdf_Tab_Visibility = Visibility.Collapsed; }
            }
            catch { }
            // A separate try block, so a fault above (for example malformed filter JSON) still
            // leaves the header set below.
            try
            {
                switch (PBI_selected.ModelType)
                {
                    case BIModelType.Summary: { Header_Name = PBI_selected.Name; break; }
                    case BIModelType.Report: case BIModelType.WorkSpace: case BIModelType.ReportPage: { Header_Name = PBI_selected.Name; break; }
                    // A Visual uses its Title, or its VisualId when the title is null or empty.
                    case BIModelType.Visual: { if (!string.IsNullOrEmpty((PBI_selected as PBIVisual).Title)) { Header_Name = (PBI_selected as PBIVisual).Title; } else { Header_Name = (PBI_selected as PBIVisual).VisualId; } break; }
                }
            }
            catch { }
        }

        public void Change_Grid_Selection()
        {
            try
            {
                var x = WorkspaceCollection[0].Children.FindItem(p => p.Children).Select(p => { p.IsExpanded = false; return p; });
                var s = string.Join(", ", WorkspaceCollection[0].Children.FindItem(p => p.Children).Where(p => p.IsSelected == true).Select(p => p.TestCaseId));
                // Every grid is hidden first, so only the branch that matches shows one grid;
                // Visual shows none. If a lookup below finds no match, the null access jumps to
                // the outer catch and all grids stay hidden.
                ReportGridVisibility = Visibility.Collapsed; PageGridVisibility = Visibility.Collapsed; VisualGridVisibility = Visibility.Collapsed; SummaryGridVisibility = Visibility.Collapsed;
                DeleteButtonVisibility = Visibility.Visible;
                switch (PBI_selected.ModelType)
                {
                    #region Workspace
                    case BIModelType.WorkSpace:
                        ReportGridVisibility = Visibility.Visible;
                        // Finds the workspace node with the same GroupId; its direct children
                        // become the report list, assigned by reference.
                        var a = WorkspaceCollection[0].Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.WorkSpace) && p.GroupId.Equals(PBI_selected.GroupId)).FirstOrDefault();
                        ReportCollection = a.Children;
                        try
                        {
                            // Pages and visuals are collected from all the workspace's descendants
                            // returned by FindItem, not only its direct children.
                            PageCollection = new PBITestCaseBaseCollection(a.Children.FindItem(i => i.Children).Where(p => p.ModelType.Equals(BIModelType.ReportPage)));
                            VisualWithNoDataCollection = new PBITestCaseBaseCollection(a.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.Visual)).Where(p => p.final_status.Equals(ArchitectedInterfaces.RunStatus.SinglePassed)).ToList());
                            // For example, 3 SinglePassed visuals and 5 others give "3 Visual(s)
                            // with out Data" and "5 Visual(s) with Data".
                            if (VisualWithNoDataCollection.Count() > 0)
                            { VisualwithoutDataText = $"{VisualWithNoDataCollection.Count()} Visual(s) with out Data"; }
                            else { VisualwithoutDataText = $"{0} Visual(s) with out Data"; }
                            VisualCollection = new PBITestCaseBaseCollection(a.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.Visual)).Where(p => !p.final_status.Equals(ArchitectedInterfaces.RunStatus.SinglePassed)));
                            if (VisualCollection.Count() > 0)
                            { VisualwithDataText = $"{VisualCollection.Count()} Visual(s) with Data"; }
                            else { VisualwithDataText = $"{0} Visual(s) with Data"; }
                        }
                        catch { }

                        // Set outside the inner try, so the report count still shows even if
                        // building the page or visual lists fails.
                        StatusText = $"{ReportCollection.Count()} Reports Found.";
                        break;
                    #endregion
                    #region Report
                    case BIModelType.Report:
                        PageGridVisibility = Visibility.Visible;
                        // Matches on both ReportId and GroupId; the report's direct children
                        // become the page list.
                        var r = WorkspaceCollection[0].Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.Report) && p.ReportId.Equals(PBI_selected.ReportId) && p.GroupId.Equals(PBI_selected.GroupId)).FirstOrDefault();
                        PageCollection = r.Children;
                        try
                        {
                            // The visual lists for a Report come from the whole workspace with the
                            // same GroupId, not from this report alone.
                            var r1 = WorkspaceCollection[0].Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.WorkSpace) && p.GroupId.Equals(PBI_selected.GroupId)).FirstOrDefault();
                            VisualWithNoDataCollection = new PBITestCaseBaseCollection(r1.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.Visual)).Where(p => p.final_status.Equals(ArchitectedInterfaces.RunStatus.SinglePassed)).ToList());
                            if (VisualWithNoDataCollection.Count() > 0)
                            { VisualwithoutDataText = $"{VisualWithNoDataCollection.Count()} Visual(s) with out Data"; }
                            else { VisualwithoutDataText = $"{0} Visual(s) with out Data"; }
                            VisualCollection = new PBITestCaseBaseCollection(r1.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.Visual)).Where(p => !p.final_status.Equals(ArchitectedInterfaces.RunStatus.SinglePassed)));
                            if (VisualCollection.Count() > 0)
                            { VisualwithDataText = $"{VisualCollection.Count()} Visual(s) with Data"; }
                            else { VisualwithDataText = $"{0} Visual(s) with Data"; }
                        }
                        catch { }
                        StatusText = $"{PageCollection.Count()} Pages Found.";
                        break;
                    #endregion
                    #region Page
                    case BIModelType.ReportPage:
                        // The page must match on name, report, group and test-case id, and its
                        // visuals are taken only from its direct children.
                        var y = WorkspaceCollection[0].Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.ReportPage) && p.Name.Equals(PBI_selected.Name) && p.ReportId.Equals(PBI_selected.ReportId) && p.GroupId.Equals(PBI_selected.GroupId) && p.TestCaseId.Equals(PBI_selected.TestCaseId)).FirstOrDefault();
                        VisualGridVisibility = Visibility.Visible;
                        VisualWithNoDataCollection = new PBITestCaseBaseCollection(y.Children.Where(p => p.final_status.Equals(ArchitectedInterfaces.RunStatus.SinglePassed)).ToList());
                        if (VisualWithNoDataCollection.Count() > 0)
                        { VisualwithoutDataText = $"{VisualWithNoDataCollection.Count()} Visual(s) with out Data"; }
                        else { VisualwithoutDataText = $"{0} Visual(s) with out Data"; }
                        VisualCollection = new PBITestCaseBaseCollection(y.Children.Where(p => !p.final_status.Equals(ArchitectedInterfaces.RunStatus.SinglePassed)));
                        if (VisualCollection.Count() > 0)
                        { VisualwithDataText = $"{VisualCollection.Count()} Visual(s) with Data"; }
                        else { VisualwithDataText = $"{0} Visual(s) with Data"; }
                        // Page view clears the status text.
                        StatusText = $"";
                        break;
                    case BIModelType.Summary:
                        SummaryGridVisibility = Visibility.Visible;
                        // Summary is the only case that hides the delete button.
                        DeleteButtonVisibility = Visibility.Collapsed;
                        break;
                    #endregion
                    #region Visual
                    case BIModelType.Visual:
                        // A Visual selection fills no collection, so every grid stays collapsed.
                        break;
                    #endregion
                };
            }
            catch (Exception)
            {

            }
        }
    }
}
