using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Report;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Views;
using Telerik.Windows.Controls;
using ChartModelCollection = Selvivik.CommonControls.Model.PowerBI.ChartModelCollection;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIReportViewModel
    {
        /// <summary>
        /// The plan's four steps by Id (1 properties, 2 reports, 3 run, 4 run history), each with
        /// its screen, the empty lists the screens bind, the plan's settings and timers, and its
        /// save, run, properties and run history commands.
        /// </summary>
        public BIReportViewModel()
        {
            _settings = new ReportSettings();
            _reportModelCollection = new ReportModelCollection();
            _runModelCollection = new ReportRunModelCollection();
            _reportsRunHistoryCollection = new ReportRunHistoryCollection();
            _pieChartCollection = new ChartModelCollection();
            _chartCollection = new ChartModelCollection();
            timer = new System.Timers.Timer(1000);
            bm_timer = new System.Timers.Timer(1000);
            string[] tags = { "Properties", "Reports", "Run", "Run History" };
            System.Windows.Controls.UserControl[] screens = { new StartView(), new SelectReportsView(), new ResultsView(), new RunHistoryView() };
            for (int i = 0; i < tags.Length; i++)
            {
                TestPlanSteps.Add(new ProgressBarItem
                {
                    Id = i + 1,
                    Tab_id = i,
                    IsEnabled = true,
                    IsSelected = i == 0,
                    Tag = tags[i],
                    Text = tags[i],
                    Command = TestPlanCommand,
                    Control = screens[i],
                    Back = i == 0 ? Visibility.Collapsed : Visibility.Visible,
                    Next = i == tags.Length - 1 ? Visibility.Collapsed : Visibility.Visible,
                    Progress = (i + 1) * 25
                });
                TestPlanSteps_Tab.Add(new ProgressBarItem { Id = i + 1, Tab_id = i, IsEnabled = true, IsSelected = i == 0, Tag = tags[i], Text = tags[i], Command = TestPlanCommand });
            }
            InitializeSaveCommand();
            InitializeRunCommand();
            InitializePropertiesCommand();
            SelectedRunHistoryChangeCommand = new DelegateCommand(async t => await LoadRunHistoryGraph(t));
            OpenRunHistoryCommand = new Selvivik.Common.Command.DelegateCommand<object>(async t => await OnLoadHistoryAction(t));
            ResultsSelectionCommand = new Selvivik.Common.Command.DelegateCommand<string>(async t => await ResultsSelectionAction(t));
            RemoveTestPlanRunsCommand = new DelegateCommand(RemoveTestPlanRunsAction);
            ViewRunSettingsCommand = new DelegateCommand(ViewRunSettingsAction);
            EventsHandler.OnSendEmail += EventsHandler_OnSendEmail;
            EventsHandler.OnMenuSelectionChanged += EventsHandler_OnMenuSelectionChanged;
            EventsHandler.OnTPClosed += EventsHandler_OnTPClosed;
        }

        /// <summary>
        /// Closing this plan's tab leaves the application events.
        /// </summary>
        private void EventsHandler_OnTPClosed(object sender, CommonEventArgs e)
        {
            TestPlan plan = e.Data as TestPlan;
            if (plan != null && TestPlan != null && plan.Id == TestPlan.Id && plan.Name == TestPlan.Name)
            {
                EventsHandler.OnSendEmail -= EventsHandler_OnSendEmail;
                EventsHandler.OnMenuSelectionChanged -= EventsHandler_OnMenuSelectionChanged;
                EventsHandler.OnTPClosed -= EventsHandler_OnTPClosed;
            }
        }

        /// <summary>
        /// A screen this plan asks for (its run, its properties) is shown as its step.
        /// </summary>
        private void EventsHandler_OnMenuSelectionChanged(object sender, CommonEventArgs e)
        {
            if (sender != this || e.Tag == null)
                return;
            string tag = e.Tag.ToString();
            if (SelectedProgressItem != null && SelectedProgressItem.Tag == tag)
                return;
            var selecting = SelectStep(tag);
        }

        /// <summary>
        /// A step chosen on the bar (or its tag) is shown; the reports step of a saved plan reads
        /// its reports, the run history step its runs.
        /// </summary>
        private async Task SelectStep(string tag)
        {
            ProgressBarItem step = TestPlanSteps.Where(s => s.Tag == tag).FirstOrDefault();
            if (step == null)
                return;
            SelectedProgressItem = step;
            if (TestPlan == null || TestPlan.Id <= 0)
                return;
            if (step.Id == 2)
            {
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                await Task.Run(() => LoadSavedRecords());
            }
            else if (step.Id == 4)
            {
                await OnLoadHistoryAction(null);
            }
        }

        private bool CanSave(object parameter)
        {
            return TestPlan != null;
        }

        private bool CanRun(object parameter)
        {
            return TestPlan != null;
        }

        private bool CanProperties(object parameter)
        {
            return TestPlan != null;
        }

        /// <summary>
        /// The reports are written to the repository: new ones added, saved ones updated.
        /// </summary>
        private Task SaveReportsCollection(List<ReportModel> collection)
        {
            return SaveRecords(collection);
        }

        /// <summary>
        /// After a save the named screen's list shows the saved reports.
        /// </summary>
        private void RefreshSavedReports(string screen)
        {
            OnPropertyChanged(() => ReportModelCollection);
        }

        private Task LoadBIReports()
        {
            return LoadSavedRecords();
        }

        private Task RefreshAfterSaveAsync()
        {
            return LoadSavedRecords();
        }

        private void RefreshCommands()
        {
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// The chosen run of the history and its reports' runs.
        /// </summary>
        private Task LoadRunHistoryReport(ReportRunHistory runHistory)
        {
            return OnLoadHistoryDetailsAction(runHistory);
        }

        public Task OnRunHistorySelectionChanged(object param)
        {
            return LoadRunHistoryGraph(param);
        }

        /// <summary>
        /// Asks before the chosen run is deleted from the history.
        /// </summary>
        private void RemoveTestPlanRunsAction(object parameter)
        {
            if (SelectedRunHistory == null)
                return;
            RadWindow.Confirm(new DialogParameters
            {
                Content = "Remove the selected run?",
                Header = "Confirm",
                Owner = Application.Current.MainWindow,
                Closed = OnRemoveRunHistoryDialogClosed
            });
        }

        /// <summary>
        /// The report's benchmark data written to a temporary file of the given extension; empty
        /// when it has none.
        /// </summary>
        private string CreateBenchmarkFile(byte[] data, string extension)
        {
            if (data == null)
                return string.Empty;
            string fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + extension);
            File.WriteAllBytes(fileName, data);
            return fileName;
        }

        /// <summary>
        /// The run settings (compared and key columns, variances) of the report given, or of the
        /// one chosen in the grid, which its next run compares with; a report that has none yet
        /// takes them from its benchmark data.
        /// </summary>
        private void ViewRunSettingsAction(object param)
        {
            if (param is ReportModel)
                ReportModel_Selected = (ReportModel)param;
            if (ReportModel_Selected == null)
                return;
            if (ReportModel_Selected.Run_Settings.Count == 0)
                ReportModel_Selected.CreateRunSettings();
            RadWindow window = new RadWindow
            {
                Header = "Run Settings",
                Width = 600,
                Height = 450,
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Content = new RunSettingView { DataContext = this }
            };
            window.ShowDialog();
        }

        private void ViewBenchmarkData(ReportModel model)
        {
            ViewBenchmarkData(model.BenchmarkData, true, "Benchmark Data");
        }

        /// <summary>
        /// The report's connection for a capture, pointed at the report's path.
        /// </summary>
        private BIModel GetBiModelForCapture(ReportModel model)
        {
            BIModel connModel = (BIModel)(model.BIModel ?? BIModel).Clone();
            connModel.tableau_content_url = model.ReportPath;
            return connModel;
        }

        /// <summary>
        /// One row per report run: the report, its path, run status and message, for the e-mail
        /// and the ALM upload.
        /// </summary>
        private DataTable Format_Run_Data(ReportRunModelCollection runs)
        {
            DataTable table = new DataTable();
            table.Columns.Add(new DataColumn("Report"));
            table.Columns.Add(new DataColumn("Path"));
            table.Columns.Add(new DataColumn("Run Status"));
            table.Columns.Add(new DataColumn("Message"));
            foreach (ReportRunModel run in runs)
            {
                DataRow row = table.NewRow();
                row["Report"] = run.Model != null ? run.Model.Name : string.Empty;
                row["Path"] = run.Model != null ? run.Model.ReportPath : string.Empty;
                row["Run Status"] = run.final_runStatus.ToString();
                row["Message"] = run.Message;
                table.Rows.Add(row);
            }
            return table;
        }
    }
}
