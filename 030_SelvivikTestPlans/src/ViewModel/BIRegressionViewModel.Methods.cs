namespace Selvivik.TestPlans.ViewModel
{
    using System;
    using System.Collections;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Threading;

    using Selvivik.Common;
    using Selvivik.Common.Behaviors;
    using Selvivik.Common.Logging;
    using Selvivik.CommonControls.Model.Dashboard;
    using Selvivik.Data;
    using Selvivik.Entities;
    using Selvivik.Lib;
    using Telerik.Windows.Controls;

    public partial class BIRegressionViewModel
    {
        /// <summary>
        /// The dispatcher of the application's UI thread.
        /// </summary>
        private Dispatcher Dispatcher
        {
            get { return Application.Current.Dispatcher; }
        }

        /// <summary>
        /// Shows the message the last failed validation left, and logs it.
        /// </summary>
        private void ShowValidationMessage()
        {
            RadWindow.Alert(new DialogParameters()
            {
                Content = _message,
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
            Logger4Net.Write(LogLevel.Info, _message);
        }

        /// <summary>
        /// False, after an alert, when no dashboard is selected.
        /// </summary>
        private bool ValidateDashboardSelection()
        {
            if (DashboardCollection.Any(IsDashboardSelected))
            {
                return true;
            }
            AlertNoDashboardSelected();
            return false;
        }

        /// <summary>
        /// Marks the current step dirty again after its data was reloaded.
        /// </summary>
        private void SetIsDirty()
        {
            if (SelectedProgressItem != null)
            {
                SelectedProgressItem.IsDirty = true;
            }
        }

        /// <summary>
        /// Shows the selectors extracted for a dashboard (a MicroStrategy dashboard's in their own
        /// collection) in a read-only grid; a dashboard without selectors shows nothing.
        /// </summary>
        private void ViewSelectorsData(DashboardModel model)
        {
            IList selectors = model.BIModel != null && model.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY
                ? (IList)model.MicroSelector_ModelCollection
                : model.SelectorModel_Collection;
            if (selectors == null || selectors.Count == 0)
            {
                return;
            }
            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                RadWindow win = new RadWindow();
                win.Content = new RadGridView { ItemsSource = selectors, IsReadOnly = true };
                win.Height = 600;
                win.Width = 670;
                win.Header = "Dashboard Selectors";
                win.Owner = Application.Current.MainWindow;
                win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                win.ShowDialog();
            });
        }

        /// <summary>
        /// The run or benchmark going on is cancelled: a run marks its cases not done as stopped
        /// and saves the run, a benchmark marks its dashboards aborted.
        /// </summary>
        private void StopAction()
        {
            Task_Canceller.Cancel();
            IsStopEnable = false;
            Logger4Net.Write(LogLevel.Info, TestPlan.Name + " stopped.");
        }

        /// <summary>
        /// The ticked dashboards are removed off the UI thread, as the removal waits for the
        /// confirmation and the list changes it dispatches.
        /// </summary>
        private async void RemoveDashboardPages()
        {
            On_PreProcess_DropDashboardCommandExecuted();
            await Task.Run(() => OnDropDashboardCommandExecuted());
        }

        private async void RefreshRunHistory()
        {
            await DashboardLoad();
        }

        /// <summary>
        /// "All" removes every run of the plan, anything else the chosen run, each once the user
        /// confirms.
        /// </summary>
        private void RemoveTestPlanRuns(object param)
        {
            bool all = param != null && param.ToString() == "All";
            if (all ? RunHistoryCollection.Count == 0 : SelectedRunHistory == null)
            {
                return;
            }
            RadWindow.Confirm(new DialogParameters
            {
                Owner = Application.Current.MainWindow,
                DialogStartupLocation = WindowStartupLocation.CenterOwner,
                Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage(all ? "0xBIV205" : "0xBIV206").ToString(),
                Closed = all ? (EventHandler<WindowClosedEventArgs>)OnClearAllRunsDialogClosed : OnRemoveRunDialogClosed
            });
        }

        /// <summary>
        /// Opens the file the run result read (a result read from the repository is written to a
        /// file first); without one the user is told there is no result.
        /// </summary>
        private void ViewResultAction(object item)
        {
            DashboardsRunModel run = item as DashboardsRunModel;
            if (run == null)
            {
                return;
            }
            if (run.CheckResultFileLocation())
            {
                Process.Start(run.SourceFile);
            }
            else
            {
                RadWindow.Alert(new DialogParameters { Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV038"), Header = "Alert", Owner = Application.Current.MainWindow });
            }
        }

        /// <summary>
        /// Opens the benchmark of the dashboard given, or of the run result's dashboard.
        /// </summary>
        private void ViewBenchmarkData(object item)
        {
            DashboardModel model = item is DashboardsRunModel ? ((DashboardsRunModel)item).Model : item as DashboardModel;
            if (model == null)
            {
                return;
            }
            if (model.CheckBenchmarkLocation())
            {
                Process.Start(model.BenchmarkLocation);
            }
            else
            {
                RadWindow.Alert(new DialogParameters { Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV037"), Header = "Alert", Owner = Application.Current.MainWindow });
            }
        }

        /// <summary>
        /// The plan is saved first (so a new plan has its id), then its contacts are stored.
        /// </summary>
        public async void SaveNotify()
        {
            try
            {
                if (!GlobalSharedData.Instance.IsServer && await Task.Run(() => SaveTestPlan()))
                {
                    await TreeModelData.Instance.SaveNotifyList(TestPlan, Notify);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
