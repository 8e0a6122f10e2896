using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Selvivik.Common.Command;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Status = Selvivik.ArchitectedInterfaces.RunStatus;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    /// <summary>
    /// The run history step's loading, selection and drill-down: the plan's runs are read from
    /// the repository, the newest is selected and its results loaded.
    /// </summary>
    public partial class RunHistoryViewModel
    {
        public void OnViewModelLoaded()
        {
            InitializeRunHistory();
        }

        public void RefreshModelLoaded()
        {
            LoadRunHistories();
        }

        public void DisposeViewModel()
        {
            EventsHandler.OnTPClosed -= EventsHandler_OnTPClosed;
            EventsHandler.OnSendEmail -= EventsHandler_OnSendEmail;
        }

        /// <summary>
        /// Reads the plan's runs, newest first, selects the newest and loads its results.
        /// </summary>
        private async Task LoadRunHistory()
        {
            if (Test_Plan == null || BIModel == null)
                return;
            PBITestCaseRunHistoryCollection runs = DBHelper.LoadRunHistory(Test_Plan, BIModel);
            ReportsRunHistoryCollection = new PBITestCaseRunHistoryCollection(runs.OrderByDescending(r => r.Time).ToList());
            PBITestCaseRunHistory newest = ReportsRunHistoryCollection.FirstOrDefault();
            if (newest == null)
                return;
            // Chosen before its load is awaited, so the selection below does not load it again.
            _selectedRunHistory = newest;
            await LoadData(newest);
            SelectedRunHistory = newest;
        }

        /// <summary>
        /// Makes a result of the selected run the one shown in the grids.
        /// </summary>
        public void Change_Grid_Selection(object item)
        {
            PBITestCaseBaseRunModel run = item as PBITestCaseBaseRunModel;
            if (run != null)
            {
                PBI_selected = run;
            }
        }

        public DelegateCommand<object> OpenCommand
        {
            get
            {
                if (_openCommand == null)
                {
                    _openCommand = new DelegateCommand<object>(Change_Grid_Selection);
                }
                return _openCommand;
            }
        }

        /// <summary>
        /// A crumb carries the test-case id of a level above the shown result; 0 is the run's top.
        /// </summary>
        public void Bread_Crumb_Click(string testCaseId)
        {
            if (SelectedRunHistory == null || SelectedRunHistory.Collection.Count == 0)
                return;
            PBITestCaseBaseRunModel item = SelectedRunHistory.Collection[0];
            if (testCaseId != "0")
            {
                item = PBI_selected;
                while (item != null && item.TestCaseId.ToString() != testCaseId)
                {
                    item = item.Parent;
                }
            }
            Change_Grid_Selection(item);
        }

        /// <summary>
        /// Counts the results of the loaded stress run by their run status.
        /// </summary>
        private void UpdateStressIndicator()
        {
            var results = SelectedRunHistory == null ? new PBITestCaseBaseRunModel[0] : SelectedRunHistory.Collection.ToArray();
            All_Value = results.Length;
            Pass_Value = results.Count(r => r.final_runStatus == Status.Passed || r.final_runStatus == Status.Success);
            Fail_Value = results.Count(r => r.final_runStatus == Status.Failed);
            Warning_Value = results.Count(r => r.final_runStatus == Status.Warning || r.final_runStatus == Status.PassedWithWarning);
            Error_Value = results.Count(r => r.final_runStatus == Status.Error);
            Running_Value = results.Count(r => r.final_runStatus == Status.Running || r.final_runStatus == Status.InProgress);
        }

        /// <summary>
        /// A closed plan stops its pending history loads and leaves the application events.
        /// </summary>
        private void EventsHandler_OnTPClosed(object sender, CommonEventArgs e)
        {
            TestPlan plan = e.Data as TestPlan;
            if (plan != null && Test_Plan != null && plan.Id == Test_Plan.Id && plan.Name == Test_Plan.Name)
            {
                Task_Canceller.Cancel();
                DisposeViewModel();
            }
        }

        /// <summary>
        /// Mails the shown results of the run the request names, when the request is this plan's
        /// and its tab is the selected one.
        /// </summary>
        private void EventsHandler_OnSendEmail(object sender, CommonEventArgs e)
        {
            try
            {
                TestPlan plan = e.Plan as TestPlan;
                TabModel tab = TreeModelData.Instance.TabsData.Where(r => r.IsSelected).FirstOrDefault();
                if (plan == null || plan.Id != Test_Plan.Id || tab == null || tab.TestPlan.Name != Test_Plan.Name || e.Tag == null || !e.IsEmail)
                    return;
                DataTable table = new DataTable();
                foreach (string column in new[] { "Name", "Report Type", "Run Status", "Run Duration (Sec)", "Error" })
                {
                    table.Columns.Add(new DataColumn(column));
                }
                foreach (PBITestCaseBaseRunModel run in History_collection)
                {
                    table.Rows.Add(run.Model.Name, run.Model.ModelType.ToString(), run.final_runStatus.ToString(), run.RunDuration, run.Message);
                }
                TreeModelData.Instance.SendNotificationEmail(table, Test_Plan, e.Tag.ToString().Trim(), e.Id);
                Logger4Net.Write(LogLevel.Debug, string.Format("[report] {0} Email Notifications sent.", Test_Plan.Name));
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
