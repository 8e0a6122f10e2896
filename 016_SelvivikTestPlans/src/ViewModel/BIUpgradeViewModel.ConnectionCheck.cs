/*
 * Handles connection-check events and runs the report search flow for an upgrade test plan.
 * ChkConnection_Event passes on only events whose plan matches this view model's plan and the
 * selected tab, then runs BenchmarkModels_Event on a worker thread. BenchmarkModels_Search checks
 * connections and shows a modal search dialog. It turns each selection into a compare model, can
 * benchmark and verify the models and wait for them to settle, then saves them and flags the plan
 * as changed. The busy indicator stays up throughout and is cleared at the end.
 */
#region

using System;
using System.Threading;
using System.Threading.Tasks;
using Telerik.Windows.Controls;
using Selvivik.TestPlans.Views;
using Selvivik.Entities;
using System.Windows;
using System.Linq;
using Selvivik.Lib;
using Selvivik.Data;
using Selvivik.Common;

using Selvivik.Common.Behaviors;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Upgrade;
using Microsoft.Win32;
using EStatus = Selvivik.CommonControls.Model.Upgrade.EStatus;

#endregion

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIUpgradeViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Being async void, this handler can only report errors through its own catch block, which
        /// logs them.
        /// </summary>
        private async void ChkConnection_Event(object sender, CommonEventArgs e)
        {
            try
            {   
                // A null or non-TestPlan payload makes the next checks throw, so the catch block
                // logs it and nothing runs.
                TestPlan plan=e.Plan as TestPlan;
                var tab = TreeModelData.Instance.TabsData.Where(x => x.IsSelected).FirstOrDefault();
                // Both the plan id and the selected tab's plan name must match, so the event does
                // nothing for other plans or when no tab is selected.
                if (plan.Id == TestPlan.Id && tab != null && tab.TestPlan.Name == TestPlan.Name)
                {
                    await Task.Run(() =>
                    {
                        BenchmarkModels_Event();
                    });
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Nothing is added or saved unless CheckConnections returns true.
        /// </summary>
        private async void BenchmarkModels_Search()
        {
            try
            {
                UpgradeCompareModelCollection _collection;

                Is_BusyModel.SetBusyIndicator(true, $"Checking Connection ...");
                var response = await CheckConnections();
                if (response)
                {
                    Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                    RadWindow radWindow = new RadWindow();
                    radWindow.Header = "Tableau Search";
                    radWindow.Height = 500;
                    radWindow.Width = 750;
                    radWindow.Owner = Application.Current.MainWindow;
                    radWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    radWindow.ResizeMode = ResizeMode.NoResize;
                    radWindow.VerticalAlignment = VerticalAlignment.Top;
                    TableauSearch f = new TableauSearch(Selvivik.Entities.TPType.Upgrade, BIConnectionOne, "DATA");
                    radWindow.Content = f;
                    // ShowDialog blocks until the user closes the search window, so Selected_List
                    // is final when read below.
                    radWindow.ShowDialog();
                    Is_BusyModel.SetBusyIndicator(true, $"Loading...");
                    _collection = new UpgradeCompareModelCollection();
                    if (f.Selected_List.Count > 0)
                    {
                        foreach (var item in f.Selected_List)
                        {
                            // Selections are processed one at a time, each awaited before the next
                            // starts, so the collection keeps the dialog's selection order.
                            var task = await Task.Run(() =>
                            {
                                return AddReportsToPage_search(item);
                            });
                            _collection.Add(task);
                        }
                    }
                    else
                    {
                        // With no selection only the grid is refreshed, on the dispatcher because
                        // the grid is a UI element; an empty collection is still saved below.
                        Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() => UcReports.grid.Items.Refresh());
                    }
                    if (TreeModelData.Instance.AutoBenchmarkOrVerify)
                    {
                        var count = 0;
                        // Benchmarking runs only for Power BI connections; verification runs for
                        // every connection type.
                        if (BIConnectionOne.BI_Type.softwareType == BISoftware.POWER_BI)
                        {
                            await BenchmarkModels(_collection.ToList());
                        }
                        await Verify(_collection.ToList(), false);
                        count = _collection.ToList().Where(r => r.Status == EStatus.Running || r.Status == EStatus.NotStarted).ToList().Count();
                        await Task.Run(() =>
                        {
                            // Polls every 5 seconds on a worker thread so the UI stays responsive;
                            // for example, with one of three items Running, count is 1 and the
                            // loop sleeps and checks again.
                            while (count > 0)
                            {
                                Thread.Sleep(5000);
                                count = _collection.ToList().Where(r => r.Status == EStatus.Running || r.Status == EStatus.NotStarted).ToList().Count();
                            }
                        });
                    }
                    // On a server the save runs on the calling thread; otherwise it runs on a
                    // worker thread and is awaited.
                    if (GlobalSharedData.Instance.IsServer)
                    {
                        SaveReportsCollection(_collection.ToList());
                    }
                    else
                    {
                        await Task.Run(() =>
                        {
                            return SaveReportsCollection(_collection.ToList());
                        });
                    }
                    TestPlan.Has_UnsavedData = true;
                }

            }
            catch(Exception)
            {

            }
            finally
            {
                // Dispatched to the UI thread because this point may be reached after awaits and
                // worker-thread steps; it runs on success, failure or cancelled search.
                Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() => Is_BusyModel.SetBusyIndicator(false, string.Empty));
            }
        }
    }
}
