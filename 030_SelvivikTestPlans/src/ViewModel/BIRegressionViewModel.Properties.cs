/*
 * Holds the bindable state of the BI regression view: plans, connections, dashboard and run
 * collections, chart data, user and dashboard choices, result filter flags and a command, and each
 * setter raises OnPropertyChanged. Setting TestPlan rebuilds the access group selection, and
 * setting BIModel reloads UserCollection. The private helpers save plan settings, group mappings,
 * dashboards and run data, filter the chosen run's results by status, mark runs cancelled, and
 * build the table used for the ALM upload.
 */
namespace Selvivik.TestPlans.ViewModel
{
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Threading.Tasks;

    using Selvivik.Common;
    using Selvivik.Common.Behaviors;
    using Selvivik.Common.Events;
    using Selvivik.Common.Logging;
    using Selvivik.TestPlans.Data;

    using Selvivik.Lib;
    using Selvivik.Data;
    using Selvivik.Entities;
    using Selvivik.CommonControls.Model.Dashboard;

    public partial class BIRegressionViewModel : SchedulerViewModelBase, System.IDisposable
    {
        private ProgressBarItem _selectedProgressItem;
        private DashboardRunHistory _selectedRunHistory;
        private DashboardsRunModelCollection _history_collection;
        /// <summary>
        /// Starts true, so the Run action is available before any run has been made.
        /// </summary>
        private bool _isRunEnable = true;
        private string _columnsToHide;
        private bool _can_navigate;
        private string _message;

        /// <summary>
        /// The plan shown; its groups (GroupsCollection) are the login user's, those the plan is
        /// mapped to selected, or all of them while it is mapped to none.
        /// </summary>
        public TestPlan TestPlan
        {
            get { return _testPlan; }
            set
            {
                _testPlan = value;
                // The group list is rebuilt from the login credentials on every assignment, so
                // selections made on the previous plan are discarded.
                GroupsCollection = new AccessGroupsModelCollection(TreeModelData.Instance.LoginCredentials.AccessGroups.ToList());
                // Mappings are read only for a stored plan (Id not 0) whose connection has a
                // repository; any other plan counts as mapped to none.
                AccessGroupsModelCollection mapped = value != null && value.Id != 0 && value.BIModel?.Repository != null ? DBManager.GetTestPlanGroups(value) : new AccessGroupsModelCollection();
                // For example, if the plan is mapped to groups 2 and 5, only those two are
                // selected; if it is mapped to none, every group is selected.
                foreach (AccessGroupsModel group in GroupsCollection)
                    group.IsSelected = mapped.Count == 0 || mapped.Any(g => g.GroupId == group.GroupId);
                OnPropertyChanged(() => TestPlan);
            }
        }

        /// <summary>
        /// The BI items under the first root of the tree; an empty collection while the tree has none.
        /// </summary>
        public BIModelCollection BICollection
        {
            get
            {
                // A new empty collection is returned on each call while the tree is empty, so
                // callers never get null here.
                if (TreeModelData.Instance.Collection.Count > 0)
                    return TreeModelData.Instance.Collection.FirstOrDefault().Children;
                else
                    return new BIModelCollection();
            }
        }

        /// <summary>
        /// The plan's connection; its users (UserCollection) are the ones whose sessions are checked
        /// before dashboards are added.
        /// </summary>
        public BIModel BIModel
        {
            get { return _bIModel; }
            set
            {
                _bIModel = value;
                // A null connection gives a null UserCollection. Otherwise, a failed lookup by
                // Mapping gives an empty collection, so the users are set before BIModel's change
                // is announced.
                UserCollection = value == null ? null : TreeModelData.Instance.GetUserCollection(value.Mapping) ?? new BIModelCollection();
                OnPropertyChanged(() => BIModel);
            }
        }

        public BIModelCollection UserCollection
        {
            get { return _userCollection; }
            set
            {
                _userCollection = value;
                OnPropertyChanged(() => UserCollection);
            }
        }

        public ProgressBarItem SelectedProgressItem
        {
            get { return _selectedProgressItem; }
            set
            {
                _selectedProgressItem = value;
                OnPropertyChanged(() => SelectedProgressItem);
            }
        }

        public DashboardModelCollection DashboardCollection
        {
            get { return _dashboardCollection; }
            set
            {
                _dashboardCollection = value;
                OnPropertyChanged(() => DashboardCollection);
            }
        }

        public DashboardRunHistoryCollection RunHistoryCollection
        {
            get { return _runHistoryCollection; }
            set
            {
                _runHistoryCollection = value;
                OnPropertyChanged(() => RunHistoryCollection);
            }
        }

        public DashboardsRunModelCollection DashboardsRunResultCollection
        {
            get { return _dashboardsRunResultCollection; }
            set
            {
                _dashboardsRunResultCollection = value;
                OnPropertyChanged(() => DashboardsRunResultCollection);
            }
        }

        /// <summary>
        /// The test cases of the run chosen in the run history.
        /// </summary>
        public DashboardsRunModelCollection History_collection
        {
            get { return _history_collection; }
            set
            {
                _history_collection = value;
                OnPropertyChanged(() => History_collection);
            }
        }

        public AccessGroupsModelCollection GroupsCollection
        {
            get { return _groupsCollection; }
            set
            {
                _groupsCollection = value;
                OnPropertyChanged(() => GroupsCollection);
            }
        }

        public BIModelCollection BICollectionOpt
        {
            get { return _BICollectionOpt; }
            set
            {
                _BICollectionOpt = value;
                OnPropertyChanged(() => BICollectionOpt);
            }
        }

        public BIModel SelectedModelOpt
        {
            get { return _SelectedModelOpt; }
            set
            {
                _SelectedModelOpt = value;
                OnPropertyChanged(() => SelectedModelOpt);
            }
        }

        public DashboardSettings Settings
        {
            get { return _settings; }
            set
            {
                _settings = value;
                OnPropertyChanged(() => Settings);
            }
        }

        public bool IsStopEnable
        {
            get { return _isStopEnable; }
            set
            {
                _isStopEnable = value;
                OnPropertyChanged(() => IsStopEnable);
            }
        }

        public bool IsRunEnable
        {
            get { return _isRunEnable; }
            set
            {
                _isRunEnable = value;
                OnPropertyChanged(() => IsRunEnable);
            }
        }

        public ChartModelCollection ChartCollection
        {
            get { return _chartCollection; }
            set
            {
                _chartCollection = value;
                OnPropertyChanged(() => ChartCollection);
            }
        }

        public ChartModelCollection PieChartCollection
        {
            get { return _pieChartCollection; }
            set
            {
                _pieChartCollection = value;
                OnPropertyChanged(() => PieChartCollection);
            }
        }

        public DashboardRunHistory SelectedRunHistory
        {
            get { return _selectedRunHistory; }
            set
            {
                _selectedRunHistory = value;
                OnPropertyChanged(() => SelectedRunHistory);
            }
        }

        public DashboardsRunModelCollection StatistcsRunModelCollection
        {
            get { return _statistcsRunModelCollection; }
            set
            {
                _statistcsRunModelCollection = value;
                OnPropertyChanged(() => StatistcsRunModelCollection);
            }
        }

        public List<string> StatisticsUsers
        {
            get { return _statisticsUsers; }
            set
            {
                _statisticsUsers = value;
                OnPropertyChanged(() => StatisticsUsers);
            }
        }

        public string SelectedUser
        {
            // A null selection is read as an empty string; the same holds for SelectedDashboard
            // and SelectedDashboardUser.
            get { return _selectedUser ?? string.Empty; }
            set
            {
                _selectedUser = value;
                OnPropertyChanged(() => SelectedUser);
            }
        }

        public List<string> AvailableDashboards
        {
            get { return _availableDashboards; }
            set
            {
                _availableDashboards = value;
                OnPropertyChanged(() => AvailableDashboards);
            }
        }

        public string SelectedDashboard
        {
            get { return _selectedDashboard ?? string.Empty; }
            set
            {
                _selectedDashboard = value;
                OnPropertyChanged(() => SelectedDashboard);
            }
        }

        public List<string> AvailableUsers
        {
            get { return _availableUsers; }
            set
            {
                _availableUsers = value;
                OnPropertyChanged(() => AvailableUsers);
            }
        }

        public string SelectedDashboardUser
        {
            get { return _selectedDashboardUser ?? string.Empty; }
            set
            {
                _selectedDashboardUser = value;
                OnPropertyChanged(() => SelectedDashboardUser);
            }
        }

        public ChartModelCollection DashboardAvarageDataCollection
        {
            get
            {
                // Created on first read, so the getter never returns null. Assigning null makes
                // the next read create a fresh empty collection, and that creation raises no
                // notification.
                if (_dashboardAvarageDataCollection == null)
                {
                    _dashboardAvarageDataCollection = new ChartModelCollection();
                }
                return _dashboardAvarageDataCollection;
            }
            set
            {
                _dashboardAvarageDataCollection = value;
                OnPropertyChanged(() => DashboardAvarageDataCollection);
            }
        }

        public ChartModelCollection DashboardHistoryCollection
        {
            get
            {
                // Created lazily in the same way as DashboardAvarageDataCollection, so the getter
                // never returns null.
                if (_dashboardHistoryCollection == null)
                {
                    _dashboardHistoryCollection = new ChartModelCollection();
                }
                return _dashboardHistoryCollection;
            }
            set
            {
                _dashboardHistoryCollection = value;
                OnPropertyChanged(() => DashboardHistoryCollection);
            }
        }

        /// <summary>
        /// ResultsSelectionAction sets these six filter flags, and at most one of them is true
        /// after it runs.
        /// </summary>
        public bool Is_All_Checked
        {
            get { return _Is_All_Checked; }
            set { _Is_All_Checked = value; OnPropertyChanged(() => Is_All_Checked); }
        }

        public bool Is_Pass_Checked
        {
            get { return _Is_Pass_Checked; }
            set { _Is_Pass_Checked = value; OnPropertyChanged(() => Is_Pass_Checked); }
        }

        public bool Is_Fail_Checked
        {
            get { return _Is_Fail_Checked; }
            set { _Is_Fail_Checked = value; OnPropertyChanged(() => Is_Fail_Checked); }
        }

        public bool Is_Warning_Checked
        {
            get { return _Is_Warning_Checked; }
            set { _Is_Warning_Checked = value; OnPropertyChanged(() => Is_Warning_Checked); }
        }

        public bool Is_Error_Checked
        {
            get { return _Is_Error_Checked; }
            set { _Is_Error_Checked = value; OnPropertyChanged(() => Is_Error_Checked); }
        }

        public bool Is_Running_Checked
        {
            get { return _Is_Running_Checked; }
            set { _Is_Running_Checked = value; OnPropertyChanged(() => Is_Running_Checked); }
        }

        public ALMConnectionModel SelectedALMConnection
        {
            get { return _SelectedALMConnection; }
            set
            {
                _SelectedALMConnection = value;
                OnPropertyChanged(() => SelectedALMConnection);
            }
        }
        /// <summary>
        /// Adds a connection of the BI kind named by the menu item chosen (its parameter).
        /// </summary>
        public Telerik.Windows.Controls.DelegateCommand AddConnectionCommand
        {
            get
            {
                // The command is created on first access and then reused for every later binding.
                if (_addConnectionCommand == null)
                {
                    _addConnectionCommand = new Telerik.Windows.Controls.DelegateCommand(AddConnectionAction);
                }
                return _addConnectionCommand;
            }
        }

        private void AddConnectionAction(object obj)
        {
            // The first root of the tree is the entry whose BI kind is set and which is raised as
            // the new connection.
            var con = TreeModelData.Instance.Collection.FirstOrDefault();

            if (con != null)
            {
                // Upper-casing makes the match case-insensitive: "Power BI" becomes "POWER BI" and
                // selects POWER_BI. A name matching no case leaves softwareType unchanged, and a
                // null parameter throws before the switch.
                switch (obj.ToString().ToUpper())
                {
                    case "OBIEE":
                        con.BI_Type.softwareType = BISoftware.OBIEE;
                        break;
                    case "TABLEAU":
                        con.BI_Type.softwareType = BISoftware.TABLEAU;
                        break;
                    case "BUSINESSOBJECTS":
                        con.BI_Type.softwareType = BISoftware.BUSINESS_OBJECTS;
                        break;
                    case "COGNOS":
                        con.BI_Type.softwareType = BISoftware.COGNOS;
                        break;
                    case "MICROSTRATEGY":
                        con.BI_Type.softwareType = BISoftware.MICROSTRATEGY;
                        break;
                    case "BI PUBLISHER":
                        con.BI_Type.softwareType = BISoftware.BI_PUBLISHER;
                        break;
                    case "POWER BI":
                        con.BI_Type.softwareType = BISoftware.POWER_BI;
                        break;
                }
                con.IsEnabled = true;
                // The entry is enabled before the add event is raised with Data true and the tag
                // "AddBIConnection".
                EventsHandler.RaiseOnAdd(con, new CommonEventArgs() { Data = true, Tag = "AddBIConnection" });
            }
            else
            {
                // With no tree root, the message for code "0xBIV039" is shown in an alert owned by
                // the main window and logged at Info level.
                string message = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV039").ToString();
                Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters()
                {
                    Content = message,
                    Header = "Alert",
                    Owner = System.Windows.Application.Current.MainWindow
                });
                Logger4Net.Write(LogLevel.Info, message);
            }
        }

        /// <summary>
        /// The plan keeps the chosen connection and the settings; the tree saves the plan. The
        /// dashboards stored before a new plan's first save (a run's, under no plan) are stored under it.
        /// </summary>
        private async Task SaveTestPlanSettings()
        {
            // Nothing is saved when running as the server.
            if (GlobalSharedData.Instance.IsServer) return;

            try
            {
                // Whether the plan is new must be captured before the save event, because handling
                // that event is expected to give the plan a positive Id.
                bool isNew = TestPlan.Id <= 0;
                TestPlan.BIModel = BIModel;
                TestPlan.Settings = Settings.ToString();
                // The body has no await, so the save event and the dashboard updates run on the
                // calling thread before the returned task completes.
                EventsHandler.RaiseOnSave(TestPlan, new CommonEventArgs());
                // For example, a plan whose Id goes from 0 to 12 during the save gets every stored
                // dashboard (Id > 0) updated under it. Dashboards that are not stored, and plans
                // that were already saved, are skipped here.
                if (isNew && TestPlan.Id > 0)
                    DashboardCollection.Where(d => d.Id > 0).ToList().ForEach(d => DBHelper.UpdateDashboard(TestPlan, BIModel, d));
            }
            catch (System.Exception ex)
            {
                // Exceptions are logged and swallowed, so the returned task still completes
                // successfully.
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// The plan's group mappings become the groups selected.
        /// </summary>
        private async Task SaveTestPlanGroups()
        {
            // Nothing is written when running as the server.
            if (GlobalSharedData.Instance.IsServer) return;

            try
            {
                // Mappings are replaced by deleting then saving. If the save throws after the
                // delete, the plan is left with no mappings, and the TestPlan setter then shows
                // every group as selected.
                DBManager.DeleteTPGroupMapping(TestPlan);
                var selectedGroups = GroupsCollection.Where(g => g.IsSelected).ToList();
                DBManager.SaveTPGroupMapping(TestPlan, selectedGroups);
            }
            catch (System.Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// New dashboards are inserted and changed ones updated, off the calling thread.
        /// </summary>
        private Task SaveDashboardCollection(List<DashboardModel> collection)
        {
            // The dashboards are processed one after another on a single thread-pool thread. An
            // exception stops the remaining items and faults the returned task.
            return Task.Run(() => collection.ForEach(CreateSingleDashboard));
        }

        /// <summary>
        /// The run's results and settings are written under its run id.
        /// </summary>
        private Task SaveRunData(int runId)
        {
            return Save(runId);
        }

        /// <summary>
        /// The dashboard's overall status is derived again from its benchmark statuses.
        /// </summary>
        private static void ReloadBenchmarkFinalStatus(DashboardModel model)
        {
            // The reset of final_status to None is handed to the application dispatcher rather
            // than written directly from the calling thread.
            ApplicationDispatcher.Instance.Dispatch(() => model.final_status = EStatus.None);
        }

        private bool VerifyCancellationToken()
        {
            // A missing canceller counts as not cancelled.
            return Task_Canceller != null && Task_Canceller.IsCancellationRequested;
        }

        /// <summary>
        /// The first BI model of each distinct model Id, in order of first appearance; dashboards
        /// without a model are skipped.
        /// </summary>
        private static List<BIModel> GetDistinctBIUsers(List<DashboardModel> models)
        {
            // For example, dashboards with model Ids 3, 5 and 3 give the models of Id 3 and Id 5,
            // taken from the first dashboard of each.
            return models.Where(d => d.BIModel != null)
                .GroupBy(d => d.BIModel.Id)
                .Select(g => g.First().BIModel)
                .ToList();
        }

        /// <summary>
        /// Shows the results of the run chosen with the status named (Pass, Fail, Warning, Error,
        /// Running), or all of them for "All"; the flag of the status shown is the one set.
        /// </summary>
        private void ResultsSelectionAction(object param)
        {
            // A null parameter changes neither the flags nor the shown results.
            if (param == null) return;
            string selection = param.ToString().ToUpper();
            Is_All_Checked = selection == "ALL";
            Is_Pass_Checked = selection == "PASS";
            Is_Fail_Checked = selection == "FAIL";
            Is_Warning_Checked = selection == "WARNING";
            Is_Error_Checked = selection == "ERROR";
            Is_Running_Checked = selection == "RUNNING";
            // Without a selected run history, History_collection keeps its previous contents.
            if (SelectedRunHistory != null)
            {
                var runs = SelectedRunHistory.Collection.ToList();
                // Runs match when their status name, upper-cased, equals the selection; for
                // example, "fail" matches a status named Fail. A value that is not "ALL" and
                // matches no status name clears every flag and shows only runs whose status name
                // equals it.
                History_collection = new DashboardsRunModelCollection(Is_All_Checked ? runs : runs.Where(r => r.RunStatus.ToString().ToUpper() == selection).ToList());
            }
        }

        private static bool IsRunToCancel(DashboardsRunModel run)
        {
            // Every run that has not completed is cancelled, whatever its current status.
            return !run.run_completed;
        }

        private static void CancelRun(DashboardsRunModel run)
        {
            // The "Cancelled" text is the TestExecutionStatus that Format_Run_Data writes to the
            // Error column.
            run.RunStatus = EStatus.Stopped;
            run.TestExecutionStatus = "Cancelled";
        }

        /// <summary>
        /// One row per run result, for the ALM upload.
        /// </summary>
        private DataTable Format_Run_Data(DashboardsRunModelCollection runs)
        {
            // Columns are added without a type, so each one holds values of the default string
            // type.
            DataTable table = new DataTable();
            table.Columns.Add(new DataColumn("Id"));
            table.Columns.Add(new DataColumn("Page"));
            table.Columns.Add(new DataColumn("User"));
            table.Columns.Add(new DataColumn("Run Status"));
            table.Columns.Add(new DataColumn("Differences"));
            table.Columns.Add(new DataColumn("Run Duration (Sec)"));
            table.Columns.Add(new DataColumn("Error"));
            foreach (DashboardsRunModel run in runs)
            {
                DataRow row = table.NewRow();
                row["Id"] = run.TestCaseId;
                // When a run has no linked model, the page name stored on the run itself is used
                // instead.
                row["Page"] = run.Model != null ? run.Model.PageName : run.PageName;
                row["User"] = run.RunUser;
                row["Run Status"] = run.RunStatus.ToString();
                row["Differences"] = run.Differences.ToString();
                row["Run Duration (Sec)"] = run.RunDuration;
                row["Error"] = run.TestExecutionStatus;
                table.Rows.Add(row);
            }
            // An empty collection gives a table with all seven columns and no rows.
            return table;
        }
    }
}
