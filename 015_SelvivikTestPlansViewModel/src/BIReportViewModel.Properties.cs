using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Report;
using EStatus = Selvivik.CommonControls.Model.Report.EStatus;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIReportViewModel : SchedulerViewModelBase
    {
        private MenuItemCollection _contextMenuCollection_Group;
        private String _columnsToHide;
        private String _Report_Benchmark_Message;
        private String _Report_Run_Message;
        private ObservableCollection<String> _formatCollection = new ObservableCollection<String>();
        private Visibility _TabTextBox_Visibility;
        private Visibility _SITEVisibilty = Visibility.Collapsed;

        /// <summary>
        /// Sets a tracked field and marks the plan as edited; the caller raises the change.
        /// </summary>
        private void SetDirtyProperty<T>(ref T field, T value, string propertyName)
        {
            field = value;
            IsDirty = true;
        }

        private ReportRunHistory _selectedRunHistory;
        /// <summary>
        /// The run chosen in the run history; its results, exports and removal act on it.
        /// </summary>
        public ReportRunHistory SelectedRunHistory
        {
            get { return _selectedRunHistory; }
            set
            {
                _selectedRunHistory = value;
                OnPropertyChanged(() => SelectedRunHistory);
            }
        }

        private ReportRunModelCollection _history_collection;
        /// <summary>
        /// The report runs of the chosen run history.
        /// </summary>
        public ReportRunModelCollection History_collection
        {
            get { return _history_collection; }
            set
            {
                _history_collection = value;
                OnPropertyChanged(() => History_collection);
            }
        }

        private bool _can_navigate = true;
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
        /// True while the properties step raises the menu event.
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

        private bool _isRunEnable = true;
        /// <summary>
        /// False while a run is going on, so no second run starts.
        /// </summary>
        public bool IsRunEnable
        {
            get { return _isRunEnable; }
            set
            {
                _isRunEnable = value;
                OnPropertyChanged(() => IsRunEnable);
            }
        }

        /// <summary>
        /// The ids of the browsers the run has opened.
        /// </summary>
        public List<string> Browser_List
        {
            get { return _browser_list ?? (_browser_list = new List<string>()); }
            set
            {
                _browser_list = value;
                OnPropertyChanged(() => Browser_List);
            }
        }

        private string alm_Message = "";

        private bool VerifyCancellationToken()
        {
            return Task_Canceller != null && Task_Canceller.IsCancellationRequested;
        }

        /// <summary>
        /// Lists the user's access groups, checked as saved for the plan; a plan with none saved
        /// (or a new plan) has every group checked.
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
        /// Replaces the plan's group mapping with the checked groups (not on a server).
        /// </summary>
        private async Task SaveTestPlanGroups()
        {
            if (GlobalSharedData.Instance.IsServer)
                return;
            try
            {
                await Task.Run(() =>
                {
                    DBManager.DeleteTPGroupMapping(TestPlan);
                    DBManager.SaveTPGroupMapping(TestPlan, GroupsCollection.Where(g => g.IsSelected).ToList());
                });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// True when the users' sessions on the connection's BI server are open (logging in where
        /// needed).
        /// </summary>
        private async Task<bool> CheckConnections(List<BIModel> users)
        {
            if (BIModel == null || BIModel.BI_Type == null)
            {
                return false;
            }
            return await BIOperationsManager.Instance.CheckConnectionSession(BIModel.BI_Type.softwareType, users, Settings.TimeOut);
        }

        /// <summary>
        /// Writes the connection and settings into the plan and saves it (not on a server).
        /// </summary>
        public async Task SaveTestPlanSettings()
        {
            if (GlobalSharedData.Instance.IsServer) return;

            try
            {
                TestPlan.BIModel = BIModel;
                TestPlan.Settings = Settings.ToString();
                EventsHandler.RaiseOnSave(TestPlan, new CommonEventArgs());
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// The browser pool's messages (a report's browser opened or closed) for this plan.
        /// </summary>
        public void BrowserPoolCallbackMessage(CustomDelegateArgs args)
        {
            if (args != null)
            {
                ApplicationDispatcher.Instance.Dispatch(() => HandleCustomMessageCallBack(this, args));
            }
        }

        /// <summary>
        /// Checks the plan's properties and saves the plan (a new one is added, else updated),
        /// then its new and changed reports.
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
                string message = builder.ToString();
                Logger4Net.Write(LogLevel.Error, message);
                if (!GlobalSharedData.Instance.IsServer)
                {
                    ApplicationDispatcher.Instance.Dispatch(() => RadWindow.Alert(new DialogParameters
                    {
                        Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = message },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    }));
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
                // The reports are written off the UI thread: their save hands log lines back to it.
                List<ReportModel> reports = ReportModelCollection.Where(r => r.TestCaseId == 0 || r.IsDirty).ToList();
                if (reports.Count > 0)
                {
                    Task.Run(() => SaveReportsCollection(reports));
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

        /// <summary>
        /// Derives a report's final status from its data benchmark (Access) and the report XML and
        /// logical query benchmarks its settings take, on the UI thread. Precedence: Running (while
        /// no step is Stopped), Stopped, Error, Fail, Warning, None; Pass only when every step
        /// passed.
        /// </summary>
        private void ReloadBenchmarkFinalStatus(ReportModel model)
        {
            if (model == null)
                return;
            List<EStatus> steps = new List<EStatus> { model.Access };
            if (model.Settings != null && model.Settings.Is_Report_xml)
                steps.Add(model.REPORTXML_BENCHMARK_STATUS);
            if (model.Settings != null && model.Settings.Is_Logical_Query)
                steps.Add(model.LOGQUERY_BENCHMARK_STATUS);
            EStatus status = EStatus.Pass;
            if (steps.Contains(EStatus.Running) && !steps.Contains(EStatus.Stopped))
                status = EStatus.Running;
            else if (steps.Contains(EStatus.Stopped))
                status = EStatus.Stopped;
            else if (steps.Contains(EStatus.Error))
                status = EStatus.Error;
            else if (steps.Contains(EStatus.Fail))
                status = EStatus.Fail;
            else if (steps.Contains(EStatus.Warning))
                status = EStatus.Warning;
            else if (steps.Contains(EStatus.None))
                status = EStatus.None;
            ApplicationDispatcher.Instance.Dispatch(() => model.final_status = status);
        }

        /// <summary>
        /// Lists the reports as test cases of the plan (those not listed yet), on the UI thread.
        /// </summary>
        private void AddToTestCaseCollection(ReportModelCollection models)
        {
            if (models == null)
                return;
            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                if (ReportModelCollection == null)
                {
                    ReportModelCollection = new ReportModelCollection();
                }
                foreach (ReportModel model in models.ToList())
                {
                    if (!ReportModelCollection.Contains(model))
                    {
                        ReportModelCollection.Add(model);
                    }
                }
                OnPropertyChanged(() => ReportModelCollection);
            });
        }

        /// <summary>
        /// A report's logical query benchmark was rebuilt.
        /// </summary>
        private void OnLogicalQueryBenchmarkUpdated()
        {
            Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV269").ToString());
        }

        /// <summary>
        /// The logical query benchmark update ended (done, failed or no session): the grid is
        /// refreshed and the busy indicator cleared.
        /// </summary>
        private void OnLogicalQueryBenchmarkFinished()
        {
            OnPropertyChanged(() => ReportModelCollection);
            Is_BusyModel.SetBusyIndicator(false);
        }

        /// <summary>
        /// Shows the chosen run's report runs of one final status ("All" shows every one; the name
        /// is compared ignoring case). Nothing is shown without a filter or a chosen run.
        /// </summary>
        private async Task ResultsSelectionAction(object param)
        {
            try
            {
                if (param == null || SelectedRunHistory == null || SelectedRunHistory.Collection == null)
                {
                    History_collection = new ReportRunModelCollection();
                    return;
                }
                string filter = param.ToString();
                if (filter.ToUpper() != "ALL")
                {
                    History_collection = new ReportRunModelCollection(SelectedRunHistory.Collection.Where(r => r.final_runStatus.ToString().ToUpper() == filter.ToUpper()));
                }
                else
                {
                    History_collection = new ReportRunModelCollection(SelectedRunHistory.Collection);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            await Task.CompletedTask;
        }
    }
}
