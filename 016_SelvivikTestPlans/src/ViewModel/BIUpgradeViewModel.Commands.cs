using System.Linq;
using System.Windows;
using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Selvivik.TestPlans.Views;
using Telerik.Windows.Controls;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;

namespace Selvivik.TestPlans.ViewModel
{
    /// <summary>
    /// The commands the plan's screens bind, over the command fields declared in
    /// BIUpgradeViewModel.cs, each created on first read and joined to its action.
    /// </summary>
    public partial class BIUpgradeViewModel : SchedulerViewModelBase
    {
        /// <summary>A step of the step bar, by its tag.</summary>
        public Selvivik.Common.Command.DelegateCommand<string> TestPlanCommand
        {
            get { return _testPlanCommand ?? (_testPlanCommand = new Selvivik.Common.Command.DelegateCommand<string>(TestPlanStepAction)); }
        }

        /// <summary>Back and Next.</summary>
        public Selvivik.Common.Command.DelegateCommand<string> NavigationCommand
        {
            get { return _navigationCommand ?? (_navigationCommand = new Selvivik.Common.Command.DelegateCommand<string>(NavigationAction)); }
        }

        /// <summary>Drops the ticked report pairs, with their saved test cases.</summary>
        public DelegateCommand RemoveReportsCommand
        {
            get { return _removeReportsCommand ?? (_removeReportsCommand = new DelegateCommand(() => UpgradeActionDropReports())); }
        }

        /// <summary>Saves the report pairs with the plan.</summary>
        public DelegateCommand SaveDataCommand
        {
            get { return _saveDataCommand ?? (_saveDataCommand = new DelegateCommand(() => SaveReportsCollection(ReportsCollection.ToList()))); }
        }

        /// <summary>Saves the plan's upgrade settings.</summary>
        public DelegateCommand SaveSettingsCommand
        {
            get { return _saveSettingsCommand ?? (_saveSettingsCommand = new DelegateCommand(() => SaveTestPlanSettings())); }
        }

        /// <summary>Stops the run in progress.</summary>
        public DelegateCommand StopCommand
        {
            get { return _stopCommand ?? (_stopCommand = new DelegateCommand(StopAction)); }
        }

        /// <summary>Reads the plan's runs again.</summary>
        public DelegateCommand RefreshRunHistoryCommand
        {
            get { return _refreshRunHistoryCommand ?? (_refreshRunHistoryCommand = new DelegateCommand(() => NavigateToConfigurationTab())); }
        }

        /// <summary>Reads the report runs of the past run chosen in the run history.</summary>
        public Telerik.Windows.Controls.DelegateCommand SelectedRunHistoryChangeCommand
        {
            get { return _selectedRunHistoryChangeCommand ?? (_selectedRunHistoryChangeCommand = new Telerik.Windows.Controls.DelegateCommand(RunHistorySelectionChangedAction)); }
        }

        /// <summary>Shows the chosen run's report runs of one status.</summary>
        public Selvivik.Common.Command.DelegateCommand<string> ResultsSelectionCommand
        {
            get { return _resultsSelectionCommand ?? (_resultsSelectionCommand = new Selvivik.Common.Command.DelegateCommand<string>(p => ResultsSelectionAction(p))); }
        }

        /// <summary>Deletes the chosen past run and reads the runs again.</summary>
        public Selvivik.Common.Command.DelegateCommand<object> RemoveTestPlanRunsCommand
        {
            get { return _removeTestPlanRunsCommand ?? (_removeTestPlanRunsCommand = new Selvivik.Common.Command.DelegateCommand<object>(RemoveTestPlanRunAction)); }
        }

        /// <summary>Saves the plan and shows its properties.</summary>
        public DelegateCommand PropertiesCommand
        {
            get { return _PropertiesCommand ?? (_PropertiesCommand = new DelegateCommand(OnAnalysisInfoClick)); }
        }

        /// <summary>Opens the run settings (compared and key columns) of the report run chosen.</summary>
        public Telerik.Windows.Controls.DelegateCommand ViewRunSettingsCommand
        {
            get { return _ViewRunSettingsCommand ?? (_ViewRunSettingsCommand = new Telerik.Windows.Controls.DelegateCommand(ViewRunSettingsAction)); }
        }

        private void StopAction()
        {
            if (Task_Canceller != null && !Task_Canceller.IsCancellationRequested)
                Task_Canceller.Cancel();
        }

        private void RemoveTestPlanRunAction(object param)
        {
            UpgradeRunHistoryModel run = (param as UpgradeRunHistoryModel) ?? SelectedRunHistory;
            if (run == null || BIConnectionOne == null)
                return;
            DBHelper.RemoveSelectedTestPlanRun(run, BIConnectionOne);
            RunHistoryCollection.Remove(run);
            NavigateToConfigurationTab();
        }

        private void ViewRunSettingsAction(object param)
        {
            if (param is UpgradeRunModel)
                ReportModel_Selected = (UpgradeRunModel)param;
            if (ReportModel_Selected == null)
                return;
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
    }
}
