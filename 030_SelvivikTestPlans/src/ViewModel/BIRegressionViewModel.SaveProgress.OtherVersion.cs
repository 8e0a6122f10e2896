/*
 * Acts on the step chosen in the progress bar, by its Id. It loads the reports screen once, checks
 * that there are dashboards to run, or loads the run history or the statistics. It then refreshes
 * the matching view on the UI thread. Any error is logged and shown as an alert on the main
 * window.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Constants;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Dashboard;
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Microsoft.Win32;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIRegressionViewModel : SchedulerViewModelBase, IDisposable
    {
        public async Task ShowSaveProgressAction()
        {
            try
            {
                if (SelectedProgressItem == null)
                    return;

                // Id 1 loads the reports screen only while the item is not yet initialized, so a
                // later visit reuses it.
                if (SelectedProgressItem.Id == 1)
                {
                    if (SelectedProgressItem.Isinitialized == false)
                        await LoadReportsScreen();
                }
                else if (SelectedProgressItem.Id == 2)
                {
                    // Off the server, the dashboards step stops with a message when the plan has
                    // no dashboards, or has none marked active; on the server, both checks are
                    // passed over.
                    if (DashboardCollection.Count == 0 && !GlobalSharedData.Instance.IsServer)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() => ApplicationMessageBox.ShowInformation("No dashboard identified. Please check the Regression Analysis section."));
                        return;
                    }

                    else if (DashboardCollection.Where(d => d.Is_Active).Count() == 0 && !GlobalSharedData.Instance.IsServer)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() => ApplicationMessageBox.ShowInformation("No dashboard is active. Please select the dashboard."));
                        return;
                    }

                    try
                    {
                        // Passing this step's checks clears the schedule's benchmark flag; any
                        // exception from setting it is ignored.
                        ScheduleConfiguration.Is_Benchmark = false;
                    }
                    catch
                    {
                    }
                }
                else if (SelectedProgressItem.Id == 3)
                {
                    try
                    {
                        // A failed history load is logged, and the progress view is still
                        // refreshed below.
                        await LoadRunHistoryDashboard();
                    }
                    catch (Exception exception)
                    {
                        Logger4Net.Write(LogLevel.Error, "Error: Dashboard Load Run History.");
                        Logger4Net.WriteException(exception);
                    }

                }
                else if (SelectedProgressItem.Id == 4)
                {
                    await LoadStatistics();
                }

                // Id 2 refreshes the dashboard view, and only when there are dashboards; every
                // other Id refreshes the progress view.
                if (SelectedProgressItem.Id != 2)
                    ApplicationDispatcher.Instance.Dispatch(() => RefreshProgressView());
                else if (DashboardCollection.Count != 0)
                    ApplicationDispatcher.Instance.Dispatch(() => RefreshDashboardView());
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);

                ApplicationDispatcher.Instance.Dispatch(() => RadWindow.Alert(new DialogParameters()
                {
                    Content = exception.Message,
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                }));
            }
        }
    }
}
