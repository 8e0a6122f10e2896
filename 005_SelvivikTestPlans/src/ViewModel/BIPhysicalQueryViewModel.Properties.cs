using Selvivik.CommonControls.Model.PhysicalQuery;
using Selvivik.CommonControls.Views;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.Common.Controls;
using Selvivik.Common.Events;
using Selvivik.TestPlans.Data;
using EStatus = Selvivik.CommonControls.Model.PhysicalQuery.EStatus;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIPhysicalQueryViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// The "Home" node of the plan's menu; its children are Run, Run History and Properties.
        /// </summary>
        public PQMenuItem Root
        {
            get { return _root; }
            set
            {
                _root = value;
                OnPropertyChanged(() => Root);
            }
        }

        private PQMenuItem _selectedDCITEM;
        /// <summary>
        /// The menu node chosen; the wizard opens the step of the same tag (the root is Home) as
        /// the step bar does, unless that step is already open.
        /// </summary>
        public PQMenuItem SelectedDCITEM
        {
            get { return _selectedDCITEM; }
            set
            {
                _selectedDCITEM = value;
                OnPropertyChanged(() => SelectedDCITEM);
                if (_selectedDCITEM != null && TestPlanSteps != null)
                {
                    string tag = _selectedDCITEM == Root ? "Home" : _selectedDCITEM.Header;
                    ProgressBarItem step = TestPlanSteps.Where(s => string.Equals(s.Tag, tag, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                    if (step != null && step != SelectedProgressItem)
                    {
                        TestPlanStepAction(step);
                    }
                }
            }
        }

        /// <summary>
        /// False while a check keeps the wizard on its step.
        /// </summary>
        public bool Can_navigate
        {
            get { return _can_navigate; }
            set
            {
                _can_navigate = value;
                OnPropertyChanged(() => Can_navigate);
            }
        }

        /// <summary>
        /// Checks the plan's properties and saves the plan (a new one is added, else updated).
        /// False, with the reasons shown, when a check fails or the save throws.
        /// </summary>
        public bool Savecommand(object parameter)
        {
            StringBuilder builder = new StringBuilder();
            if (TestPlan == null || string.IsNullOrEmpty(TestPlan.Name) || string.IsNullOrEmpty(TestPlan.Name.Trim()))
            {
                builder.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV197").ToString());
            }
            if (TestPlan != null && TestPlan.BIModel == null)
            {
                builder.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV003").ToString());
            }
            if (!GlobalSharedData.Instance.IsServer && (GroupsCollection == null || !GroupsCollection.Any(g => g.IsSelected)))
            {
                builder.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV137").ToString());
            }
            if (builder.Length > 0)
            {
                _message = builder.ToString();
                if (!GlobalSharedData.Instance.IsServer)
                {
                    ApplicationDispatcher.Instance.Dispatch(ShowMessageAlert);
                }
                Can_navigate = false;
                return false;
            }
            try
            {
                TestPlan.Settings = Settings.ToString();
                if (TestPlan.IsNew || TestPlan.Id <= 0)
                {
                    TestPlanManager.SaveToDataBase(TestPlan);
                    TestPlan.IsNew = false;
                }
                else
                {
                    TestPlanManager.UpdateToDatabase(TestPlan);
                }
                Can_navigate = true;
                return true;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                return false;
            }
        }

        private void SavecommandNormal(object parameter)
        {
            Savecommand(parameter);
        }

        private bool IsThisPlanInTab(CommonEventArgs e, Func<TabModel, bool> isTab)
        {
            TestPlan plan = e.Plan as TestPlan;
            TabModel tab = TreeModelData.Instance.TabsData.Where(isTab).FirstOrDefault();
            return plan != null && TestPlan != null && plan.Id == TestPlan.Id && tab != null && tab.TestPlan.Name == TestPlan.Name;
        }

        private void EventsHandler_OnDescriptionSave(object sender, CommonEventArgs e)
        {
            Instance_OnReportProgress(sender, e);
        }

        private void EventsHandler_OnImportTestCase(object sender, CommonEventArgs e)
        {
            if (IsThisPlanInTab(e, IsImportTabSelected))
            {
                ApplicationDispatcher.Instance.Dispatch(InvokeImportGoUrls);
            }
        }

        private void EventsHandler_OnExportTestCase(object sender, CommonEventArgs e)
        {
            if (IsThisPlanInTab(e, IsExportTabSelected))
            {
                ApplicationDispatcher.Instance.Dispatch(InvokeExportGoUrls);
            }
        }

        private void EventsHandler_OnRemoveTestCase(object sender, CommonEventArgs e)
        {
            if (IsThisPlanInTab(e, IsRemoveTabSelected))
            {
                ApplicationDispatcher.Instance.Dispatch(InvokeRemoveAction);
            }
        }

        /// <summary>
        /// A catalog item dropped on this plan's report view is added as test cases.
        /// </summary>
        private void EventsHandler_OnChanged(object sender, CommonEventArgs e)
        {
            if (e.TypeId == EventArgType.Drop && TestPlan != null && e.Name == TestPlan.Name && e.Data is BIModel)
            {
                DragDropAsync(sender, (BIModel)e.Data);
            }
        }

        /// <summary>
        /// Moves the menu to the node named by the event's tag ("Home" is the root) when the event
        /// is for this plan.
        /// </summary>
        private void EventsHandler_OnMenuSelectionChanged(object sender, CommonEventArgs e)
        {
            TestPlan plan = e.Data as TestPlan;
            if (plan == null || TestPlan == null || plan.Id != TestPlan.Id || Root == null || e.Tag == null)
            {
                return;
            }
            string tag = e.Tag.ToString();
            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                SelectedDCITEM = string.Equals(tag, Root.Header, StringComparison.OrdinalIgnoreCase)
                    ? Root
                    : Root.Children.Where(r => string.Equals(r.Header, tag, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            });
        }

        /// <summary>
        /// Saves the run results gathered so far while a run goes on (RunDataSaveTimer seconds).
        /// </summary>
        private void OnTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            SaveOrUpdateTcRuns();
        }

        /// <summary>
        /// Saves the test cases benchmarked so far while a benchmark goes on.
        /// </summary>
        private async void OnBMTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                List<PhysicalQueryModel> dirty = PhyQuery_ModelCollection.ToList().Where(m => m.IsSelected && m.IsDirty).ToList();
                if (dirty.Count > 0)
                {
                    await SaveReportsCollection(dirty);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Inserts the run result of each test case not yet stored and updates the others.
        /// </summary>
        private void SaveOrUpdateTcRuns()
        {
            foreach (PhysicalQueryRunModel run in PhyQuery_RunModelCollection.ToList())
            {
                try
                {
                    if (run.TcRunId == 0)
                    {
                        DBHelper.SaveTestCaseRun(run, BIModel, TestPlan);
                    }
                    else
                    {
                        DBHelper.UpdateTestCaseRun(run, BIModel, TestPlan);
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
        }

        /// <summary>
        /// True while the plan is saved from its Properties step, so the menu event reopens it there.
        /// </summary>
        public bool From_properties
        {
            get { return _from_properties; }
            set
            {
                _from_properties = value;
                OnPropertyChanged(() => From_properties);
            }
        }

        private void ClearBusyIndicator()
        {
            Is_BusyModel.SetBusyIndicator(false);
        }

        /// <summary>
        /// Ends a drop: the popup flag and the busy indicator are cleared.
        /// </summary>
        private void ResetState()
        {
            popup = false;
            Is_BusyModel.SetBusyIndicator(false);
        }

        /// <summary>
        /// The overall status is derived again from the three benchmark statuses.
        /// </summary>
        private void ReloadBenchmarkFinalStatus(PhysicalQueryModel model)
        {
            ApplicationDispatcher.Instance.Dispatch(() => model.final_status = EStatus.None);
        }

        private bool VerifyCancellationToken()
        {
            return Task_Canceller != null && Task_Canceller.IsCancellationRequested;
        }

        /// <summary>
        /// The BI users of the test cases, one per connection id.
        /// </summary>
        private static List<BIModel> GetDistinctBIUsers(List<PhysicalQueryModel> models)
        {
            return models.Where(m => m.BIModel != null).GroupBy(m => m.BIModel.Id).Select(g => g.First().BIModel).ToList();
        }

        /// <summary>
        /// Checks the session of the plan's BI user.
        /// </summary>
        private async Task<bool> CheckConnections()
        {
            if (BIModel == null || BIModel.BI_Type == null)
            {
                return false;
            }
            return await BIOperationsManager.Instance.CheckConnectionSession(BIModel.BI_Type.softwareType, new List<BIModel> { BIModel }, Settings.TimeOut);
        }

        /// <summary>
        /// Selects the groups the plan is shared with (all of them for a plan with none stored).
        /// </summary>
        private void SetGroupsSelection()
        {
            if (GlobalSharedData.Instance.IsServer)
                return;

            GroupsCollection = new AccessGroupsModelCollection(TreeModelData.Instance.LoginCredentials.AccessGroups.ToList());
            AccessGroupsModelCollection grouplist = new AccessGroupsModelCollection();
            if (TestPlan != null && TestPlan.Id != 0)
            {
                if (TestPlan.BIModel == null) TestPlan.BIModel = new BIModel();
                TestPlan.BIModel.Repository = TreeModelData.Instance.SelectedRepository;
                grouplist = DBManager.GetTestPlanGroups(TestPlan);
            }
            foreach (AccessGroupsModel model in GroupsCollection)
            {
                model.IsSelected = grouplist.Count == 0 || grouplist.Any(g => g.GroupId == model.GroupId);
            }
            OnPropertyChanged(() => GroupsCollection);
        }

        /// <summary>
        /// Saves the plan and its settings, then hands the notification list on to be stored.
        /// </summary>
        public async void SaveNotify()
        {
            try
            {
                if (!GlobalSharedData.Instance.IsServer && Savecommand(null))
                {
                    await SaveTestPlanSettings();
                    EventsHandler.RaiseOnNotifySave(this, new CommonEventArgs { Tag = Notify, Plan = TestPlan });
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private async void LoadRunHistory()
        {
            try
            {
                await LoadRecentRunHistoryNewAsync();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        private void RefreshSelectedRun()
        {
            Is_BusyModel.SetBusyIndicator(true, "Loading run history ...");
            LoadRunHistory();
        }

        private async void RefreshBenchmark()
        {
            try
            {
                await LoadPhysicalQueryModelNewAsync();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// "All" deletes every run of the plan, anything else the selected run, each after the
        /// user confirms.
        /// </summary>
        private void RemoveTestPlanRuns(object param)
        {
            bool all = param != null && param.ToString() == "All";
            if (all ? PhyQuery_HistoryModelCollection.Count == 0 : SelectedRunHistory == null)
            {
                return;
            }
            RadWindow.Confirm(new DialogParameters
            {
                Owner = Application.Current.MainWindow,
                DialogStartupLocation = WindowStartupLocation.CenterOwner,
                Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage(all ? "0xBIV205" : "0xBIV206").ToString(),
                Closed = all ? (EventHandler<WindowClosedEventArgs>)OnclearAllRuns_PopupClosed : OnRemoveSelected_PopupClosed
            });
        }

        private async void OnRunHistorySelectionChanged_normal(object param)
        {
            await OnRunHistorySelectionChanged(param);
        }

        private async void ResultsSelectionAction_normal(object param)
        {
            await ResultsSelectionAction(param);
        }

        private async Task RunAction(object param)
        {
            await RunPhyQuery();
        }

        private async void RunActionOne_normal(object param)
        {
            try
            {
                await RunAction(param);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Back from the report step: the wizard returns to the plan's properties.
        /// </summary>
        private void ViewTestPlanSettings()
        {
            ProgressBarItem first = TestPlanSteps.Where(s => s.Id == 1).FirstOrDefault();
            if (first != null)
            {
                SelectedProgressItem = first;
            }
        }

        /// <summary>
        /// Saves the plan's test cases.
        /// </summary>
        private Task SaveTestPlans()
        {
            return SaveReportsCollection(PhyQuery_ModelCollection.ToList());
        }

        /// <summary>
        /// The plan is saved: it has no unsaved data and the tree hears of the update.
        /// </summary>
        private void OnSave(object parameter)
        {
            TestPlan.Has_UnsavedData = false;
            IsDirty = false;
            EventsHandler.RaiseOnSave(TestPlan, new CommonEventArgs { Data = new TestPlanActionDetails { TPAction = TestPlanAction.Update, TestPlan = TestPlan } });
        }

        /// <summary>
        /// Moves the wizard to the step after the current one.
        /// </summary>
        private void NextSelect(object parameter)
        {
            ProgressBarItem next = SelectedProgressItem == null ? null : TestPlanSteps.Where(s => s.Id == SelectedProgressItem.Id + 1).FirstOrDefault();
            if (next != null)
            {
                SelectedProgressItem = next;
            }
        }

        /// <summary>
        /// Deletes the checked test cases after the user confirms.
        /// </summary>
        private void RemoveAction(object parameter)
        {
            List<PhysicalQueryModel> selected = PhyQuery_ModelCollection.Where(IsQuerySelected).ToList();
            if (selected.Count == 0)
            {
                ShowBIV273Alert();
                return;
            }
            if (!RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV029").ToString()))
            {
                return;
            }
            foreach (PhysicalQueryModel model in selected)
            {
                try
                {
                    if (model.TestCaseId > 0)
                    {
                        DBHelper.DropReport(model.TestCaseId, BIModel);
                    }
                    PhyQuery_ModelCollection.Remove(model);
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
            OnPropertyChanged(() => PhyQuery_ModelCollection);
        }

        /// <summary>
        /// Benchmarks the test cases (session check, then each one in parallel); a stop request
        /// ends it with OperationCanceledException.
        /// </summary>
        private async Task BenchmarkSelectedModels(List<PhysicalQueryModel> models, bool isCreate)
        {
            if (models == null || models.Count == 0)
            {
                return;
            }
            await Preparemodel(models);
            Task_Canceller.Token.ThrowIfCancellationRequested();
        }

        private void AddSelectedReports(PhysicalQueryModelCollection reports)
        {
            PhyQuery_ModelCollection.Add(reports);
            OnPropertyChanged(() => PhyQuery_ModelCollection);
        }

        private Task AutoBenchmarkReports(PhysicalQueryModelCollection reports)
        {
            return BenchmarkSelectedModels(reports.ToList(), true);
        }

        private Task SaveReportsAsync(PhysicalQueryModelCollection reports)
        {
            return SaveReportsCollection(reports.ToList());
        }

        private void RefreshReportList()
        {
            OnPropertyChanged(() => PhyQuery_ModelCollection);
        }

        /// <summary>
        /// Runs and compares every run row, ParallelReports at a time; a stop request ends it with
        /// OperationCanceledException.
        /// </summary>
        private void RunPhyQueries()
        {
            ParallelOptions options = new ParallelOptions
            {
                MaxDegreeOfParallelism = Settings.ParallelReports == 0 ? 1 : Settings.ParallelReports,
                CancellationToken = Task_Canceller.Token
            };
            Parallel.ForEach(PhyQuery_RunModelCollection.ToList(), options, run => RunAndCompareTest(run).Wait());
        }

        /// <summary>
        /// One row per run result: the report, its dashboard, the run status and the status of each
        /// comparison, for the e-mail and the ALM upload.
        /// </summary>
        private DataTable Format_Run_Data(PhysicalQueryRunModelCollection runs)
        {
            DataTable table = new DataTable();
            table.Columns.Add(new DataColumn("Report"));
            table.Columns.Add(new DataColumn("Dashboard"));
            table.Columns.Add(new DataColumn("Run Status"));
            table.Columns.Add(new DataColumn("Catalog XML"));
            table.Columns.Add(new DataColumn("Physical Query"));
            table.Columns.Add(new DataColumn("Logical Query"));
            table.Columns.Add(new DataColumn("Message"));
            foreach (PhysicalQueryRunModel run in runs)
            {
                DataRow row = table.NewRow();
                row["Report"] = run.PreRunModel != null ? run.PreRunModel.Name : run.Unique_name;
                row["Dashboard"] = run.PreRunModel != null ? run.PreRunModel.Dashboard : string.Empty;
                row["Run Status"] = run.final_runStatus.ToString();
                row["Catalog XML"] = run.ReportXML_CompareRunStatus.ToString();
                row["Physical Query"] = run.PhyQuery_CompareRunStatus.ToString();
                row["Logical Query"] = run.LogQuery_CompareRunStatus.ToString();
                row["Message"] = run.Message;
                table.Rows.Add(row);
            }
            return table;
        }

        /// <summary>
        /// Builds the physical query benchmark of one test case on the calling thread.
        /// </summary>
        private void CreatePhyQueryBenchmark(PhysicalQueryModel model)
        {
            model.IsDirty = true;
            model.Settings = Settings;
            model.PhyQuery_Benchmark();
            ReloadBenchmarkFinalStatus(model);
            ApplicationDispatcher.Instance.Dispatch(() => OnPropertyChanged(() => PhyQuery_ModelCollection));
        }

        /// <summary>
        /// Builds the logical query benchmark of one test case on the calling thread.
        /// </summary>
        private void CreateLogQueryBenchmark(PhysicalQueryModel model)
        {
            model.IsDirty = true;
            model.Settings = Settings;
            model.LogQuery_Benchmark();
            ReloadBenchmarkFinalStatus(model);
            ApplicationDispatcher.Instance.Dispatch(() => OnPropertyChanged(() => PhyQuery_ModelCollection));
        }

        private void OnPhyQueryBenchmarkCreated()
        {
            OnPropertyChanged(() => PhyQuery_ModelCollection);
        }

        /// <summary>
        /// Shows the logical query benchmark just retrieved.
        /// </summary>
        private void LogQueryRetreive(PhysicalQueryModel model)
        {
            ViewBenchmarkData(model.LogQuery_benchmarkData, false, "Logical Query");
        }

        /// <summary>
        /// Next: from the properties the plan is saved and its test cases loaded; from the test
        /// cases, with one checked, they are saved and the run step opens; from the run step the
        /// run history opens.
        /// </summary>
        private async Task ProcessNextClick()
        {
            if (SelectedProgressItem == null)
            {
                return;
            }
            switch (SelectedProgressItem.Id)
            {
                case 1:
                    if (!Savecommand(null))
                    {
                        return;
                    }
                    SaveSettingsAndGroups();
                    await LoadPhysicalQueryModelNewAsync();
                    ApplicationDispatcher.Instance.Dispatch(MoveToStepTwo);
                    break;
                case 2:
                    if (!PhyQuery_ModelCollection.Any(IsQuerySelected2))
                    {
                        ApplicationDispatcher.Instance.Dispatch(ShowBiv331Alert);
                        IsNext = false;
                        return;
                    }
                    try
                    {
                        await SaveAllQueries();
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                        ApplicationDispatcher.Instance.Dispatch(ShowBiv263AlertAndStop);
                        return;
                    }
                    ApplicationDispatcher.Instance.Dispatch(MoveToStepThree);
                    break;
                case 3:
                    ApplicationDispatcher.Instance.Dispatch(MoveToStepFour);
                    ApplicationDispatcher.Instance.Dispatch(LoadRunHistoryWithBusyIndicator);
                    break;
            }
        }

        /// <summary>
        /// The test cases of a report picked in the browser: each report of a dashboard page, or
        /// the report itself.
        /// </summary>
        private async Task<PhysicalQueryModelCollection> GetPhysicalQueries(PhysicalQueryModel model)
        {
            if (!string.IsNullOrEmpty(model.Page) && !string.IsNullOrEmpty(model.Dashboard))
            {
                return await ExtractDashboardReports(model);
            }
            return new PhysicalQueryModelCollection(model);
        }

        /// <summary>
        /// Benchmarks the checked test cases.
        /// </summary>
        private void BenchmarkAction(object parameter)
        {
            RunPhysicalQuery();
        }

        /// <summary>
        /// Saves the test case step: the settings and every test case.
        /// </summary>
        private async void SaveScreenTwo(object parameter)
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Saving ...");
                await SaveTestPlanSettings();
                await SaveAllQueries();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Shows stored benchmark or run data; empty data gives an alert.
        /// </summary>
        private void ViewBenchmarkData(byte[] data, bool isText = false, string header = "")
        {
            if (data == null || data.Length == 0)
            {
                RadWindow.Alert(new DialogParameters { Content = "No data to show.", Header = header, Owner = Application.Current.MainWindow });
                return;
            }
            ViewXml(isText, Encoding.UTF8.GetString(data), header);
        }

        /// <summary>
        /// Shows text in an 850x640 dialog owned by the main window. When isText is false the XML
        /// schema window is tried first; XML that does not parse is shown as text.
        /// </summary>
        private void ViewXml(bool isText, string xml, string header = "")
        {
            try
            {
                if (!isText)
                {
                    try
                    {
                        var doc = new XmlDocument();
                        doc.LoadXml(xml);
                        ViewSchemaWindow view = new ViewSchemaWindow { xmlDocument = doc };
                        view.Title = header;
                        view.Height = 600;
                        view.Width = 800;
                        view.Owner = Application.Current.MainWindow;
                        view.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        view.ResizeMode = ResizeMode.NoResize;
                        view.ShowDialog();
                        return;
                    }
                    catch (XmlException)
                    {
                    }
                }
                RadWindow xmlViewer = new RadWindow();
                xmlViewer.Header = header;
                xmlViewer.Height = 640;
                xmlViewer.Width = 850;
                xmlViewer.Owner = Application.Current.MainWindow;
                xmlViewer.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                xmlViewer.ResizeMode = ResizeMode.NoResize;
                TextBox text = new TextBox { Text = xml, TextWrapping = TextWrapping.Wrap, VerticalContentAlignment = VerticalAlignment.Top, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
                text.Height = 600;
                text.Width = 800;
                xmlViewer.Content = new ScrollViewer { Content = text };
                xmlViewer.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
