/*
 * Builds and runs the Power BI test-case tree of a test plan page. It also handles the page's
 * commands for searching, capturing, filtering, removing, renaming and benchmarking.
 * WorkspaceCollection always starts with one root node, and most commands walk that root's
 * descendants with FindItem to collect ticked nodes, change them and save the tree through
 * SaveReportsCollection. Adding a connection item reads any missing children from the Power BI
 * service on a worker thread and then finds or creates the workspace node through
 * ApplicationDispatcher. It benchmarks the new nodes in turn when automatic benchmarking is on.
 * The constructor subscribes to EventsHandler.OnChanged, and DisposeViewModel removes that handler
 * together with the filter and rules save handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.CommonControls.Views;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Selvivik.TestPlans.PowerBIRTP.Views;
using Telerik.Windows.Controls;
using Selvivik.CommonControls.Converter;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    /// <summary>
    /// The Add Reports step's load and the page's commands: search and capture add reports from
    /// the connection, the benchmark commands benchmark the ticked test cases and save them.
    /// </summary>
    public partial class PowerBIReportPageViewModel : SchedulerViewModelBase, IViewModel
    {
        private RadWindow _window = new RadWindow();

        /// <summary>
        /// Seeds the tree with an "All Reports" root so that code indexing WorkspaceCollection[0]
        /// has a node before any data is loaded. The timer is created with a 1000 ms interval but
        /// is not started here. The single cancellation source is shared by every benchmark run.
        /// </summary>
        public PowerBIReportPageViewModel()
        {
            bm_timer = new System.Timers.Timer(1000);
            BusyModel = new IsBusyModel();
            Settings = new PBISettings();
            Task_Canceller = new System.Threading.CancellationTokenSource();
            WorkspaceCollection = new PBITestCaseBaseCollection();
            WorkspaceCollection.Add(new PBIWorkspace { Name = "All Reports", ModelType = BIModelType.WorkSpace });
            // The event holds a delegate to this instance, so the subscription lasts until
            // DisposeViewModel removes it.
            EventsHandler.OnChanged += EventsHandler_OnChanged;
        }

        /// <summary>
        /// A connection item dropped on the page (raised by the view under the plan's name) is
        /// added as a double-clicked one is.
        /// </summary>
        private void EventsHandler_OnChanged(object sender, CommonEventArgs e)
        {
            // Only Behaviour events that carry a BIModel are forwarded. They are re-raised as
            // DoubleClick with the same Name and Data, so a dropped item takes exactly the
            // double-click path.
            if (e.TypeId == EventArgType.Behaviour && e.Data is BIModel)
                OnDoubleClickedEvent(sender, new CommonEventArgs { TypeId = EventArgType.DoubleClick, Name = e.Name, Data = e.Data });
        }

        private TestPlan _testPlan;
        /// <summary>
        /// Hides the base TestPlan. The setter also writes Test_Plan so both names point at the
        /// same plan, and it notifies only when the reference actually changes.
        /// </summary>
        public new TestPlan TestPlan
        {
            get { return _testPlan; }
            set
            {
                if (_testPlan != value)
                {
                    _testPlan = value;
                    Test_Plan = value;
                    RaisePropertyChanged("TestPlan");
                }
            }
        }

        private PBIVisual _reportModel_Selected;
        /// <summary>The visual whose run settings and rules are edited (RunSettingView).</summary>
        public PBIVisual ReportModel_Selected
        {
            get { return _reportModel_Selected; }
            // Notifies on every assignment, including when the same visual is assigned again.
            set { _reportModel_Selected = value; RaisePropertyChanged("ReportModel_Selected"); }
        }

        private Telerik.Windows.Controls.DelegateCommand _openTestCaseCommand;
        /// <summary>Opens a test case of the grid: it becomes the selected node.</summary>
        public Telerik.Windows.Controls.DelegateCommand OpenCommand
        {
            get
            {
                // The command is built on the first read and reused after that. A parameter that
                // is not a PBITestCaseBase does nothing.
                if (_openTestCaseCommand == null)
                    _openTestCaseCommand = new Telerik.Windows.Controls.DelegateCommand(o => { if (o is PBITestCaseBase) Change_Grid_Selection((PBITestCaseBase)o); });
                return _openTestCaseCommand;
            }
        }

        public void OnViewModelLoaded()
        {
            // Runs the shared load with empty arguments; RefreshModelLoaded below does the same.
            Base_OnLoad(this, new CommonEventArgs());
        }

        public void RefreshModelLoaded()
        {
            Base_OnLoad(this, new CommonEventArgs());
        }

        public void DisposeViewModel()
        {
            // Removing a handler that was never added has no effect, so this can be called even if
            // a subscription did not happen.
            EventsHandler.OnPBIFiltersSave -= EventsHandler_onFiltersSave;
            EventsHandler.OnVisualRulesSave -= EventsHandler_OnVisualRulesSave;
            EventsHandler.OnChanged -= EventsHandler_OnChanged;
        }

        private PBITestCaseBaseCollection Load_Data()
        {
            // Reads the plan's saved test cases for the current connection. When nothing is
            // stored, a root carrying the connection and plan is added so index 0 is always valid
            // for callers.
            PBITestCaseBaseCollection collection = DBHelper.LoadTestCases(BIModel, TestPlan);
            if (collection.Count == 0)
                collection.Add(new PBIWorkspace { Name = "All Reports", ModelType = BIModelType.WorkSpace, BIModel = BIModel, TestPlan = TestPlan });
            return collection;
        }

        /// <summary>Shows only the plan's Power BI connection in the connection tree.</summary>
        private void Change_Connections_Tree()
        {
            // Nothing is hidden while the tree is empty or no connection is set.
            if (TreeData.Collection.Count == 0 || BIModel == null)
                return;
            // Only the first root's children are touched. A connection stays visible when its Id
            // equals BIModel.Id, and every other one is collapsed.
            TreeData.Collection[0].Children.ToList().ForEach(c => c.ShowInTree = c.Id == BIModel.Id ? Visibility.Visible : Visibility.Collapsed);
        }

        private void EventsHandler_OnVisualRulesSave(object sender, CommonEventArgs e)
        {
            // Rules saves take the same path as filter saves.
            EventsHandler_onFiltersSave(sender, e);
        }

        #region Commands
        /// <summary>Searches the connection and adds the reports and workspaces chosen.</summary>
        private void Search(object o)
        {
            btnOpenWorkspace_Click(this, new CommonEventArgs());
        }

        /// <summary>Searches the connection again for the test case handed in.</summary>
        private void Search_Capture(object[] o)
        {
            // Only the first element is used, and only if it is a test case; a null or empty array
            // is ignored.
            if (o != null && o.Length > 0 && o[0] is PBITestCaseBase)
                GetReportsEvent(o[0], new CommonEventArgs());
        }

        private void CaptureConnection()
        {
            btnCaptureBenchmark_Click(this, new CommonEventArgs());
        }

        private void captureBenchmarkReports()
        {
            OnExecuteBenchmark(null);
        }

        private void createOrViewBenchmark()
        {
            // Opens the selected node's benchmark; nothing happens with no selection.
            if (PBI_selected != null)
                OnLoad(PBI_selected);
        }

        private void updateBenchmark()
        {
            // Only a selected report can refresh its bookmark; pages and visuals are ignored.
            if (PBI_selected is PBIReport)
                OnCaptureBookmark(PBI_selected);
        }

        private void CaptureBookMark(object[] o)
        {
            if (o != null && o.Length > 0 && o[0] is PBIReport)
                OnCaptureBookmark(o[0]);
        }

        private void refreshBenchmark()
        {
            OnExecuteForceRefreshSaveNow(null);
        }

        private void refreshReport()
        {
            Change_Grid_Selection(PBI_selected);
        }

        private void viewFilters()
        {
            Show_Report_Filters();
        }

        private void removeBenchmark()
        {
            RemoveAction(null);
        }

        private void BackButtonClicked()
        {
            NavigateCommandMethod("Back");
        }

        private void SaveAction(object o)
        {
            Save();
        }

        /// <summary>Saves the plan and its report tree.</summary>
        private async void Save()
        {
            // The plan is saved first, and the tree is saved only after that await finishes, on a
            // thread-pool thread.
            await SaveTestPlanData();
            await Task.Run(() => SaveReportsCollection());
        }

        private void ViewRunSettings()
        {
            // Falls back to the selected node when it is a visual. With neither a set visual nor a
            // selected visual, no window opens.
            if (ReportModel_Selected == null && PBI_selected is PBIVisual)
                ReportModel_Selected = (PBIVisual)PBI_selected;
            if (ReportModel_Selected == null)
                return;
            // ShowDialog makes the window modal over the main window, so the page waits until it
            // closes.
            new RadWindow { Header = "Run Settings", Content = new RunSettingView(this), Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner }.ShowDialog();
        }

        private void ViewErrorMessage()
        {
            // Nothing is shown without a selection or when its message is null or empty.
            if (PBI_selected == null || string.IsNullOrEmpty(PBI_selected.Message))
                return;
            RadWindow.Alert(new DialogParameters { Header = "Error", Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = PBI_selected.Message }, Owner = Application.Current.MainWindow });
        }

        private void ViewText(object o)
        {
            // A null argument is shown as empty text. The read-only TextBox lets the user select
            // and copy the text, which a TextBlock would not.
            string text = o == null ? string.Empty : o.ToString();
            RadWindow.Alert(new DialogParameters { Header = "Text", Content = new TextBox { Text = text, IsReadOnly = true, TextWrapping = TextWrapping.Wrap, MaxWidth = 500, MaxHeight = 400 }, Owner = Application.Current.MainWindow });
        }

        private void ShowBrowserList()
        {
            if (RefreshBrowsersListBoxDelegate != null)
                RefreshBrowsersListBoxDelegate();
        }

        /// <summary>Makes a copy of the saved plan in the repository.</summary>
        private async void OpenCloneTab()
        {
            // A plan without a positive Id has not been saved yet and is not duplicated. The copy
            // is made off the UI thread in the repository selected in the tree.
            if (TestPlan == null || TestPlan.Id <= 0)
                return;
            await Task.Run(() => DBManager.Duplicate_TestPlan(TreeData.SelectedRepository, TestPlan));
        }

        /// <summary>The plan's settings are copied onto the ticked test cases, which are saved.</summary>
        private void OverWriteoptionstoReport(PBI_OverwriteCloneSettings options)
        {
            // Every ticked descendant of the root receives the page's Settings and is marked
            // unsaved before the tree is saved.
            WorkspaceCollection[0].Children.FindItem(p => p.Children).Where(p => p.IsSelected).ToList().ForEach(p => { p.Settings = Settings; p.IsSaved = false; });
            SaveReportsCollection();
        }

        /// <summary>Adds a measure filter to the selected test case's saved filters.</summary>
        private void AddNew(PBI_AddMeasureFilter filter)
        {
            // Needs both a selected test case and a filter; otherwise nothing changes.
            if (PBI_selected == null || filter == null)
                return;
            ObservableCollection<PowerBIFilter> filters = ReadFilters(PBI_selected);
            filters.Add(filter.Filter);
            // The list, now including the new filter, is written back as UTF-8 JSON. The node is
            // flagged unsaved, and the filter panel is rebuilt from the stored bytes.
            PBI_selected.FiltersData = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(filters));
            PBI_selected.IsSaved = false;
            Show_Report_Filters();
        }

        private static ObservableCollection<PowerBIFilter> ReadFilters(PBITestCaseBase model)
        {
            // Null or empty bytes give an empty list, and JSON that deserializes to null also
            // gives an empty list. Callers therefore always get a list they can add to.
            // PowerBIFilterValueConverter is used to read the filter values.
            if (model.FiltersData == null || model.FiltersData.Length == 0)
                return new ObservableCollection<PowerBIFilter>();
            return JsonConvert.DeserializeObject<ObservableCollection<PowerBIFilter>>(Encoding.UTF8.GetString(model.FiltersData), new PowerBIFilterValueConverter()) ?? new ObservableCollection<PowerBIFilter>();
        }

        /// <summary>Shows the selected test case's saved filters.</summary>
        private void Show_Report_Filters()
        {
            if (PBI_selected == null)
                return;
            // The panel is chosen by node kind. A report page fills the page panel, a visual fills
            // the visual panel, and any other node fills the report panel.
            FilterControl_All control = new FilterControl_All(ReadFilters(PBI_selected)) { TestCase = PBI_selected };
            if (PBI_selected.ModelType == BIModelType.ReportPage)
                FiltersControl_ReportPage = control;
            else if (PBI_selected is PBIVisual)
                FiltersControl_Visual = control;
            else
                FiltersControl_Report = control;
        }

        /// <summary>Removes the ticked test cases from the plan and the tree.</summary>
        private void RemoveAction(object o)
        {
            // Collects ticked nodes at any depth but never workspaces, so workspace nodes and the
            // root stay in the tree.
            List<PBITestCaseBase> selected = WorkspaceCollection[0].Children.FindItem(p => p.Children).Where(p => p.IsSelected && p.ModelType != BIModelType.WorkSpace).ToList();
            if (selected.Count == 0)
                return;
            foreach (PBITestCaseBase model in selected)
            {
                // Each node is dropped from the store first and then removed from its parent's
                // children. A node without a parent is looked up in the root's children.
                DBHelper.DropReport(model, BIModel);
                PBITestCaseBaseCollection owner = model.Parent != null ? model.Parent.Children : WorkspaceCollection[0].Children;
                owner.Remove(model);
            }
            // The grid returns to the root after removal, since the node that was shown may no
            // longer exist.
            Change_Grid_Selection(WorkspaceCollection[0]);
        }

        /// <summary>The breadcrumb's id: 0 is All Reports, else the test case with that id.</summary>
        public void Bread_Crumb_Click(string testCaseId)
        {
            // "0" means the root. An unknown id also falls back to the root, and when ids repeat
            // the first match in walk order is used.
            PBITestCaseBase model = testCaseId == "0" ? WorkspaceCollection[0] : WorkspaceCollection[0].Children.FindItem(p => p.Children).FirstOrDefault(p => p.Test_CaseId == testCaseId);
            Change_Grid_Selection(model ?? WorkspaceCollection[0]);
        }

        public void Save_Report_Name(string testCaseId, string name)
        {
            // An unknown id is ignored. A rename is saved immediately, not left for the next save.
            PBITestCaseBase report = WorkspaceCollection[0].Children.FindItem(p => p.Children).FirstOrDefault(p => p.Test_CaseId == testCaseId);
            if (report == null)
                return;
            report.Name = name;
            report.IsSaved = false;
            SaveReportsCollection();
        }
        #endregion

        #region Adding reports
        /// <summary>
        /// Adds a report, page or workspace of the connection to the plan's tree under its
        /// workspace node, benchmarks it when automatic benchmarking is on, and saves the tree.
        /// </summary>
        private async Task AddReportsToPage(BIModel model, bool isSearch)
        {
            // Does nothing for a null item or an empty tree.
            if (model == null || WorkspaceCollection.Count == 0)
                return;
            HideWaterMarkText = Visibility.Collapsed;
            // The connection tree names a workspace PowerBIProject; its reports and their pages
            // are read from the connection when they are not yet in the tree.
            await Task.Run(() => LoadReportsAndPages(model));
            BIModel workspaceModel = model;
            // Walks up to the nearest workspace or project, or to the topmost node if there is
            // none. For example, a page goes to its report, then the Reports folder, and stops at
            // the PowerBIProject.
            while (workspaceModel != null && workspaceModel.ModelType != BIModelType.WorkSpace && workspaceModel.ModelType != BIModelType.PowerBIProject && workspaceModel.Parent != null)
                workspaceModel = workspaceModel.Parent;
            PBITestCaseBase root = WorkspaceCollection[0];
            PBIWorkspace workspace = null;
            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                // Workspaces are matched by GroupId against the project's Project_Id, so adding a
                // second report of the same workspace reuses its node. A new node takes the page's
                // Settings and result set.
                workspace = root.Children.OfType<PBIWorkspace>().FirstOrDefault(w => w.GroupId == workspaceModel.Project_Id);
                if (workspace == null)
                {
                    workspace = new PBIWorkspace(workspaceModel) { TestPlan = TestPlan, BIModel = BIModel, Parent = root, ModelType = BIModelType.WorkSpace, Settings = Settings, Data_ResultSet = Settings.Data_ResultSet };
                    root.Children.Add(workspace);
                }
            });
            // The children already present are counted so that the nodes appended by AddReports
            // can be picked out. For example, with 3 existing children and 2 added, Skip(3) yields
            // the two new ones.
            int before = workspace.Children.Count;
            // The reports are added to the bound tree, so on the UI thread.
            ApplicationDispatcher.Instance.Dispatch(() => workspace.AddReports(model.ModelType == BIModelType.WorkSpace || model.ModelType == BIModelType.PowerBIProject ? model : Wrap(model), isSearch, Settings.UserandRoles));
            List<PBITestCaseBase> added = workspace.Children.Skip(before).ToList();
            // An added report is chosen to run with its pages and visuals.
            added.ForEach(p => { p.Settings = Settings; p.IsSelected = true; p.Children.FindItem(c => c.Children).ToList().ForEach(c => c.IsSelected = true); });
            // Automatic benchmarking runs only when the global flag is on and at least one node
            // was added.
            if (TreeModelData.Instance.AutoBenchmarkOrVerify && added.Count > 0)
            {
                await BenchmarkSelectedModels(added, true, isSearch);
            }
            await Task.Run(() => SaveReportsCollection());
            // Shows the workspace in the grid once the save has finished.
            ApplicationDispatcher.Instance.Dispatch(() => Change_Grid_Selection(workspace));
        }

        /// <summary>
        /// Reads what the connection tree has not read yet: a workspace's folders and the reports
        /// of its Reports folder, and each report's pages.
        /// </summary>
        private static void LoadReportsAndPages(BIModel model)
        {
            // For a project, its folders are read first, then each ProjectReport folder's reports,
            // then each of those reports' pages. For a report, only its pages are read. Other
            // kinds are left as they are.
            if (model.ModelType == BIModelType.PowerBIProject)
            {
                LoadChildren(model);
                // ToList copies the folders before the loop, because LoadChildren adds to
                // collections through the dispatcher.
                foreach (BIModel folder in model.Children.Where(c => c.ModelType == BIModelType.ProjectReport).ToList())
                {
                    LoadChildren(folder);
                    folder.Children.Where(r => r.ModelType == BIModelType.Report).ToList().ForEach(LoadChildren);
                }
            }
            else if (model.ModelType == BIModelType.Report)
                LoadChildren(model);
        }

        private static void LoadChildren(BIModel model)
        {
            // A node that already has children is never read again, so repeated adds cost no
            // service calls. A node whose read came back empty will be read again next time.
            if (model.Children.Count > 0)
                return;
            List<BIModel> children = PowerBIServiceContext.Instance.GetBIModelChildren(model);
            if (children != null)
                ApplicationDispatcher.Instance.Dispatch(() => children.ForEach(c => { c.Parent = model; model.Children.Add(c); }));
        }

        /// <summary>A report or page handed alone is added through a workspace holding it.</summary>
        private static BIModel Wrap(BIModel model)
        {
            // The holder takes its Project_Id from the item's Group_Id.
            BIModel holder = new BIModel { ModelType = BIModelType.WorkSpace, Project_Id = model.Group_Id };
            // A report, or any node without a parent, goes in as it is. A page goes in through its
            // parent report.
            holder.Children.Add(model.ModelType == BIModelType.Report || model.Parent == null ? model : model.Parent);
            return holder;
        }
        #endregion

        #region Benchmark
        private static bool IsSelectedForBenchmark(PBITestCaseBase model)
        {
            // Only ticked reports and dashboards count; a ticked page or visual is not benchmarked
            // on its own.
            return model.IsSelected && (model.ModelType == BIModelType.Report || model.ModelType == BIModelType.Dashboard);
        }

        private bool IsStressTestCase(PBITestCaseBase model)
        {
            return TestPlan != null && TestPlan.IsStressRun;
        }

        /// <summary>Writes the line to the log and to the plan's Log panel.</summary>
        private void PublishLog(LogLevel level, string message)
        {
            Logger4Net.Write(level, message);
            // The log panel receives the plan and the message as Name.
            EventsHandler.RaiseLoggingEvent(this, new CommonEventArgs { Plan = TestPlan, Name = message });
        }

        private void PrepareForBenchmark(PBITestCaseBase model)
        {
            model.Settings = Settings;
            model.TestPlan = TestPlan;
            // Running marks the node as in progress. ReloadBenchmarkFinalStatus later turns only
            // that state into Passed or Failed.
            model.final_status = Selvivik.ArchitectedInterfaces.RunStatus.Running;
        }

        private void MarkAsAborted(PBITestCaseBase model)
        {
            model.final_status = Selvivik.ArchitectedInterfaces.RunStatus.Aborted;
        }

        /// <summary>Benchmarks each test case in turn; a stop request ends it.</summary>
        private async Task BenchmarkSelectedModels(List<PBITestCaseBase> models, bool isCreate, bool isSearch)
        {
            // Models run one after another, each awaited before the next starts.
            foreach (PBITestCaseBase model in models)
            {
                // A stop request throws OperationCanceledException before the next model starts.
                // It is not caught here, so it ends the whole loop while models already finished
                // keep their results.
                Task_Canceller.Token.ThrowIfCancellationRequested();
                PrepareForBenchmark(model);
                try
                {
                    await model.Benchmark(isCreate, isSearch, TestPlan.IsStressRun);
                }
                catch (Exception ex)
                {
                    // A failing model keeps the error as its Message and the loop continues with
                    // the next one. That message later turns its status into Failed.
                    model.Message = ex.Message;
                    Logger4Net.WriteException(ex);
                }
                ReloadBenchmarkFinalStatus(model);
                // Every processed model is flagged unsaved, whatever its outcome.
                model.IsSaved = false;
            }
        }

        /// <summary>A benchmark left running ends as failed when a message was recorded, else passed.</summary>
        private static void ReloadBenchmarkFinalStatus(PBITestCaseBase model)
        {
            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                // A status that Benchmark already set, such as Aborted, is kept. For example, a
                // model still Running with the Message "timeout" becomes Failed, and one with an
                // empty Message becomes Passed.
                if (model.final_status == Selvivik.ArchitectedInterfaces.RunStatus.Running)
                    model.final_status = string.IsNullOrEmpty(model.Message) ? Selvivik.ArchitectedInterfaces.RunStatus.Passed : Selvivik.ArchitectedInterfaces.RunStatus.Failed;
            });
        }

        private void RunForceRefreshAndSaveNow()
        {
            // Takes every ticked report or dashboard in the tree. When none are ticked, the
            // selected node is used, but only if it is itself a ticked report or dashboard.
            List<PBITestCaseBase> models = WorkspaceCollection[0].Children.FindItem(p => p.Children).Where(IsSelectedForBenchmark).ToList();
            if (PBI_selected != null && models.Count == 0 && IsSelectedForBenchmark(PBI_selected))
                models.Add(PBI_selected);
            // Wait blocks the calling thread until every model has been benchmarked, and only then
            // is the tree saved.
            BenchmarkSelectedModels(models, false, false).Wait();
            SaveBenchmarkedReports();
        }

        private void SaveBenchmarkedReports()
        {
            SaveReportsCollection();
        }

        private static void ShowOperationInProgressMessage()
        {
            // The alert text is looked up by its code in the shared message collection.
            RadWindow.Alert(new DialogParameters { Header = "Alert", Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString() }, Owner = Application.Current.MainWindow });
        }

        private void RefreshAfterBenchmark()
        {
            // Notifies that the whole collection changed so bound views re-read the tree and its
            // statuses.
            OnPropertyChanged(() => WorkspaceCollection);
        }

        private void UpdateViewAfterBenchmark()
        {
            if (PBI_selected != null)
                Change_Grid_Selection(PBI_selected);
        }

        private void reportTestCase_OnBrowserChanged(object sender, CommonEventArgs e)
        {
            // Data that is not a ContentControl sets the browser host to null.
            PdfBrowserControl = e.Data as ContentControl;
        }

        private void report_Capture_OnBrowserChanged(object sender, CommonEventArgs e)
        {
            PdfBrowserControl = e.Data as ContentControl;
        }
        #endregion
    }

    /// <summary>The options that overwrite the cloned reports' settings.</summary>
    public class PBI_OverwriteCloneSettings
    {
    }

    /// <summary>A measure filter added to a test case's filters.</summary>
    public class PBI_AddMeasureFilter
    {
        public PowerBIFilter Filter { get; set; }
    }

    /// <summary>The page's alerts about the test cases to run.</summary>
    public static class MessageBoxWindow
    {
        /// <summary>
        /// Both alerts look up their text by code through Show below.
        /// </summary>
        public static void Alert()
        {
            Show("0xBIV032");
        }

        public static void NoVisualCaseSelected()
        {
            Show("0xBIV331");
        }

        private static void Show(string code)
        {
            RadWindow.Alert(new DialogParameters { Header = "Alert", Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage(code).ToString() }, Owner = Application.Current.MainWindow });
        }
    }

    /// <summary>Error message codes the page reports by name.</summary>
    public enum ErrorMessageCode
    {
        UvBiWrongMapping
    }
}
