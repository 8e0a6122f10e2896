/*
 * Shows a test run's history as a tree of Power BI items (run, workspaces, reports, pages,
 * visuals) with a breadcrumb panel over the detail tabs. Tree selections set the view model's tab
 * index and grid selection. Breadcrumb links, grid "open" links and tree selection changes all end
 * in Build_BreadCrumb. It clears the Breadcrumb panel and refills it from the chosen item's Parent
 * chain, with every ancestor as a hyperlink and the item itself as plain text. The view model must
 * be in place through InitializeViewSource before any handler runs, since each one casts
 * DataSource to RunHistoryViewModel.
 */
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Entities;
using Selvivik.TestPlans.PowerBIRTP.ViewModel;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Charting;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using Selvivik.Common.Logging;
using System;
using System.Data.OleDb;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;


namespace Selvivik.TestPlans.PowerBIRTP.Views
{
    /// <summary>
    /// Interaction logic for RunHistoryView.xaml
    /// </summary>
    public partial class RunHistoryView : UserControl, IView
    {
        /// <summary>
        /// Breadcrumb elements are kept as fields so they live across calls. Build_BreadCrumb
        /// replaces most of them on each call, while the separators and the report, page and visual
        /// end blocks are reused and only restyled.
        /// </summary>
        Hyperlink Hyper_All_Workspace = new Hyperlink();
        Hyperlink Hyper_Workspace = new Hyperlink();
        Hyperlink Hyper_Report = new Hyperlink();
        Hyperlink Hyper_Page = new Hyperlink();

        TextBlock Inline_Textblock_All_Workspace = new TextBlock();
        TextBlock Inline_Textblock_Workspace = new TextBlock();
        TextBlock Inline_Textblock_Report = new TextBlock();
        TextBlock Inline_Textblock_Page = new TextBlock();
        TextBlock Inline_Textblock_Visual = new TextBlock();

        TextBlock Outline_Textblock_All_Workspace = new TextBlock();
        TextBlock Outline_Textblock_Workspace = new TextBlock();
        TextBlock Outline_Textblock_Report = new TextBlock();
        TextBlock Outline_Textblock_Page = new TextBlock();
        TextBlock Outline_Textblock_Visual = new TextBlock();

        /// <summary>
        /// Separator sits between the workspace and the report, Separator1 between the report and
        /// the page, and Separator2 between the page and the visual. Separator0 follows "All
        /// Reports" and is recreated on every non-null build.
        /// </summary>
        TextBlock Separator = new TextBlock();
        TextBlock Separator1 = new TextBlock();
        TextBlock Separator2 = new TextBlock();
        TextBlock Separator0 = new TextBlock();
        public RunHistoryView()
        {
            InitializeComponent();
        }

        public IViewModel DataSource
        {
            // Returns null when the DataContext is unset or does not implement IViewModel, so a
            // foreign DataContext reads as no view model.
            get { if (this.DataContext != null && this.DataContext is IViewModel) return (IViewModel)this.DataContext; return null; }
            set { this.DataContext = value; }
        }

        public void InitializeViewSource()
        {
            // Every handler below casts DataSource to RunHistoryViewModel, so this must run before
            // the view receives input.
            this.DataSource = new RunHistoryViewModel();
        }
        
        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            // Does nothing when no RunHistoryViewModel is attached, so a step can arrive before
            // InitializeViewSource without failing.
            if (DataSource != null && DataSource is RunHistoryViewModel)
            {
                ((RunHistoryViewModel)DataSource).CurrentStep = currentStep;
            }
        }

        private void grid_RunHistoryDetails_DataLoading(object sender, GridViewDataLoadingEventArgs e)
        {
        }

        private void xTreeView_Selected(object sender, RadRoutedEventArgs e)
        {
            // This handler has no try/catch, unlike the others. A missing view model or a tree
            // item whose Item is not a PBITestCaseBaseRunModel throws out of the event.
            RunHistoryViewModel viewModel = ((RunHistoryViewModel)DataSource);

            var selected = (PBITestCaseBaseRunModel)((RadTreeViewItem)e.OriginalSource).Item;
            // Tab indices are 0 for the run or a workspace, 1 for a report, 2 for a page and 3 for
            // a visual. All-workspace selections leave the current tab unchanged.
            switch (selected.ModelType)
            {
                case BIModelType.Root:
                case BIModelType.WorkSpace:
                    viewModel.TabSelectedIndex = 0;
                    break;
                case BIModelType.Report:
                    viewModel.TabSelectedIndex = 1;
                    break;
                case BIModelType.Page:
                case BIModelType.ReportPage:
                    viewModel.TabSelectedIndex = 2;
                    break;
                case BIModelType.Visual:
                    viewModel.TabSelectedIndex = 3;
                    break;
                case BIModelType.PowerBIAllWorkspace:
                    break;
            }

            // Runs after the tab index is set, for every model type, including
            // PowerBIAllWorkspace, which keeps the current tab.
            viewModel.Change_Grid_Selection(selected);
        }

        private void Open_Click_Action(object sender, RoutedEventArgs e)
        {
            try
            {
                // Grid links carry the model object itself as CommandParameter, while breadcrumb
                // links carry only a TestCaseId, which goes to the view model as a string.
                var obj = (PBITestCaseBaseRunModel)(sender as Hyperlink).CommandParameter;
                RunHistoryViewModel viewModel = ((RunHistoryViewModel)DataSource);
                // The command runs first. The breadcrumb is then built from obj directly, not from
                // PBI_selected, so it follows the clicked row whatever selection the command
                // leaves behind.
                viewModel.OpenCommand.Execute(obj);
                // A visual opened from a grid shows its assertions, as one picked in the tree does.
                if (obj.ModelType == BIModelType.Visual)
                    viewModel.TabSelectedIndex = 3;
                Build_BreadCrumb(obj);
            }
            catch (Exception exception)
            {
                // Any failure is logged and swallowed, so a bad click leaves the tabs and
                // breadcrumb as they were before the failing step.
                Logger4Net.WriteException(exception);
            }
        }

        private void xTreeView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                RunHistoryViewModel viewModel = ((RunHistoryViewModel)DataSource);

                // The event arguments are ignored; the breadcrumb follows the view model's
                // PBI_selected, which is expected to be updated by the time this fires.
                Build_BreadCrumb(viewModel.PBI_selected);
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }
        }

        /// <summary>
        /// Ancestors are reached by depth. The workspace is Parent for a report, Parent.Parent for
        /// a page and Parent.Parent.Parent for a visual. For a visual V under page P, report R and
        /// workspace W, the panel reads "All Reports &gt; W &gt; R &gt; P &gt; V", and the links
        /// carry W, R and P's TestCaseId.
        /// </summary>
        private void Build_BreadCrumb(PBITestCaseBaseRunModel testcase)
        {
            try
            {

                // A null item empties the panel but leaves its Visibility as it was.
                if (testcase == null)
                {
                    Breadcrumb.Children.Clear();
                    return;
                }

                // Rebuilt on each call because it is added in every non-null case right after
                // Children.Clear.
                Separator0 = new TextBlock();
                Separator0.FontSize = 10;
                Separator0.Text = " > ";
                Separator0.VerticalAlignment = VerticalAlignment.Center;

                // Set before the switch, so a Root or any other unlisted type leaves the panel
                // visible with its previous children unchanged.
                Breadcrumb.Visibility = Visibility.Visible;
                switch (testcase.ModelType)
                {
                    case BIModelType.PowerBIAllWorkspace:

                        // The "All Reports" link is built only here, and the panel is collapsed at
                        // this level. Deeper levels re-add this same block, so it shows only text
                        // after an all-workspace item has been built once. Before that it is the
                        // empty block from the field initializer.
                        Breadcrumb.Children.Clear();
                        Breadcrumb.Visibility = Visibility.Collapsed;
                        Hyper_All_Workspace = new Hyperlink();
                        Inline_Textblock_All_Workspace = new TextBlock();
                        Outline_Textblock_All_Workspace = new TextBlock();

                        // 0 is the id that Bread_Crumb_Click sends to the view model for the top
                        // level.
                        Hyper_All_Workspace.CommandParameter = 0;
                        Hyper_All_Workspace.Click += Bread_Crumb_Click;
                        Inline_Textblock_All_Workspace.Text = "All Reports";
                        Hyper_All_Workspace.Inlines.Add(Inline_Textblock_All_Workspace);
                        Outline_Textblock_All_Workspace.Inlines.Add(Hyper_All_Workspace);
                        Breadcrumb.Children.Add(Outline_Textblock_All_Workspace);

                        break;


                    case BIModelType.WorkSpace:

                        // Children.Clear comes first in every case. A WPF element may belong to
                        // only one parent, and the reused blocks and separators are added again
                        // below.
                        Breadcrumb.Children.Clear();
                        Breadcrumb.Children.Add(Outline_Textblock_All_Workspace);
                        Breadcrumb.Children.Add(Separator0);
                        Outline_Textblock_Workspace = new TextBlock();
                        Outline_Textblock_Workspace.VerticalAlignment = VerticalAlignment.Center;
                        Outline_Textblock_Workspace.FontSize = 12;
                        // The current level is plain text rather than a link, so the last crumb is
                        // never clickable.
                        Outline_Textblock_Workspace.Text = testcase.Name;
                        Breadcrumb.Children.Add(Outline_Textblock_Workspace);

                        break;


                    case BIModelType.Report:
                    // Dashboards share the report layout, so their immediate Parent is taken as
                    // the workspace.
                    case BIModelType.PBIDashboard:

                        Breadcrumb.Children.Clear();
                        Breadcrumb.Children.Add(Outline_Textblock_All_Workspace);
                        Breadcrumb.Children.Add(Separator0);
                        Hyper_Workspace = new Hyperlink();
                        Inline_Textblock_Workspace = new TextBlock();
                        Outline_Textblock_Workspace = new TextBlock();
                        // A null Parent throws here. The catch below logs it, leaving "All
                        // Reports" and the separator already added to the panel.
                        Hyper_Workspace.CommandParameter = testcase.Parent.TestCaseId;
                        Hyper_Workspace.Click += Bread_Crumb_Click;
                        Inline_Textblock_Workspace.Text = testcase.Parent.Name;
                        Hyper_Workspace.Inlines.Add(Inline_Textblock_Workspace);
                        Outline_Textblock_Workspace.Inlines.Add(Hyper_Workspace);
                        Breadcrumb.Children.Add(Outline_Textblock_Workspace);

                        Separator.FontSize = 10;
                        Separator.Text = " > ";
                        Separator.VerticalAlignment = VerticalAlignment.Center;

                        Breadcrumb.Children.Add(Separator);

                        // This block is reused rather than recreated. Assigning Text replaces any
                        // hyperlink inline that an earlier page or visual build placed in it.
                        Outline_Textblock_Report.VerticalAlignment = VerticalAlignment.Center;
                        Outline_Textblock_Report.FontSize = 12;
                        Outline_Textblock_Report.Text = testcase.Name;
                        Breadcrumb.Children.Add(Outline_Textblock_Report);

                        break;


                    case BIModelType.Page:
                    case BIModelType.ReportPage:

                        Breadcrumb.Children.Clear();
                        Breadcrumb.Children.Add(Outline_Textblock_All_Workspace);
                        Breadcrumb.Children.Add(Separator0);
                        Hyper_Workspace = new Hyperlink();
                        Inline_Textblock_Workspace = new TextBlock();
                        Outline_Textblock_Workspace = new TextBlock();
                        // A page is two levels below its workspace, so the workspace link uses the
                        // grandparent.
                        Hyper_Workspace.CommandParameter = testcase.Parent.Parent.TestCaseId;
                        Hyper_Workspace.Click += Bread_Crumb_Click;
                        Inline_Textblock_Workspace.Text = testcase.Parent.Parent.Name;
                        Hyper_Workspace.Inlines.Add(Inline_Textblock_Workspace);
                        Outline_Textblock_Workspace.Inlines.Add(Hyper_Workspace);
                        Breadcrumb.Children.Add(Outline_Textblock_Workspace);

                        Separator.FontSize = 10;
                        Separator.Text = " > ";
                        Separator.VerticalAlignment = VerticalAlignment.Center;
                        Breadcrumb.Children.Add(Separator);

                        Hyper_Report = new Hyperlink();
                        Inline_Textblock_Report = new TextBlock();
                        Outline_Textblock_Report = new TextBlock();
                        // The report link targets the page's immediate parent.
                        Hyper_Report.CommandParameter = testcase.Parent.TestCaseId;
                        Hyper_Report.Click += Bread_Crumb_Click;
                        Inline_Textblock_Report.Text = testcase.Parent.Name;
                        Hyper_Report.Inlines.Add(Inline_Textblock_Report);
                        Outline_Textblock_Report.Inlines.Add(Hyper_Report);
                        Breadcrumb.Children.Add(Outline_Textblock_Report);

                        Separator1.FontSize = 10;
                        Separator1.Text = " > ";
                        Separator1.VerticalAlignment = VerticalAlignment.Center;
                        Breadcrumb.Children.Add(Separator1);

                        Outline_Textblock_Page.VerticalAlignment = VerticalAlignment.Center;
                        Outline_Textblock_Page.FontSize = 12;
                        Outline_Textblock_Page.Text = testcase.Name;
                        Breadcrumb.Children.Add(Outline_Textblock_Page);

                        break;


                    case BIModelType.Visual:

                        Breadcrumb.Children.Clear();
                        Breadcrumb.Children.Add(Outline_Textblock_All_Workspace);
                        Breadcrumb.Children.Add(Separator0);
                        Hyper_Workspace = new Hyperlink();
                        Inline_Textblock_Workspace = new TextBlock();
                        Outline_Textblock_Workspace = new TextBlock();
                        // A visual is three levels below its workspace, so the workspace link uses
                        // Parent.Parent.Parent.
                        Hyper_Workspace.CommandParameter = testcase.Parent.Parent.Parent.TestCaseId;
                        Hyper_Workspace.Click += Bread_Crumb_Click;
                        Inline_Textblock_Workspace.Text = testcase.Parent.Parent.Parent.Name;
                        Hyper_Workspace.Inlines.Add(Inline_Textblock_Workspace);
                        Outline_Textblock_Workspace.Inlines.Add(Hyper_Workspace);
                        Breadcrumb.Children.Add(Outline_Textblock_Workspace);

                        Separator.FontSize = 10;
                        Separator.Text = " > ";
                        Separator.VerticalAlignment = VerticalAlignment.Center;
                        Breadcrumb.Children.Add(Separator);

                        Hyper_Report = new Hyperlink();
                        Inline_Textblock_Report = new TextBlock();
                        Outline_Textblock_Report = new TextBlock();
                        Hyper_Report.CommandParameter = testcase.Parent.Parent.TestCaseId;
                        Hyper_Report.Click += Bread_Crumb_Click;
                        Inline_Textblock_Report.Text = testcase.Parent.Parent.Name;
                        Hyper_Report.Inlines.Add(Inline_Textblock_Report);
                        Outline_Textblock_Report.Inlines.Add(Hyper_Report);
                        Breadcrumb.Children.Add(Outline_Textblock_Report);

                        Separator1.FontSize = 10;
                        Separator1.Text = " > ";
                        Separator1.VerticalAlignment = VerticalAlignment.Center;
                        Breadcrumb.Children.Add(Separator1);

                        Hyper_Page = new Hyperlink();
                        Inline_Textblock_Page = new TextBlock();
                        Outline_Textblock_Page = new TextBlock();
                        // The page link targets the visual's immediate parent, which makes the
                        // page the deepest clickable crumb.
                        Hyper_Page.CommandParameter = testcase.Parent.TestCaseId;
                        Hyper_Page.Click += Bread_Crumb_Click;
                        Inline_Textblock_Page.Text = testcase.Parent.Name;
                        Hyper_Page.Inlines.Add(Inline_Textblock_Page);
                        Outline_Textblock_Page.Inlines.Add(Hyper_Page);
                        Breadcrumb.Children.Add(Outline_Textblock_Page);

                        Separator2.FontSize = 10;
                        Separator2.Text = " > ";
                        Separator2.VerticalAlignment = VerticalAlignment.Center;
                        Breadcrumb.Children.Add(Separator2);

                        Outline_Textblock_Visual.VerticalAlignment = VerticalAlignment.Center;
                        Outline_Textblock_Visual.FontSize = 12;
                        // The visual's title is shown when set. A null or empty title falls back
                        // to the model's Name.
                        if (!String.IsNullOrEmpty(testcase.Visual_Title))
                        {
                            Outline_Textblock_Visual.Text = testcase.Visual_Title;
                        }
                        else
                        {
                            Outline_Textblock_Visual.Text = testcase.Name;
                        }
                        Breadcrumb.Children.Add(Outline_Textblock_Visual);

                        break;
                }
            }
            catch (Exception exception)
            {
                // Exceptions are logged and swallowed, so the panel can stay partly filled up to
                // the step that threw.
                Logger4Net.WriteException(exception);
            }
        }

        private void Bread_Crumb_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                RunHistoryViewModel viewModel = ((RunHistoryViewModel)DataSource);
                // The view model receives the id as a string, for example "0" from the "All
                // Reports" link. A link without a CommandParameter throws at ToString and is only
                // logged.
                viewModel.Bread_Crumb_Click((sender as Hyperlink).CommandParameter.ToString());

                // The breadcrumb is rebuilt from the selection the view model chose for that id,
                // not from the clicked link, so it always matches PBI_selected.
                Build_BreadCrumb(viewModel.PBI_selected);
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }
        }
    }
}
